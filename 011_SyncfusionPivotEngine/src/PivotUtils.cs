/*
 * Conversions and small list, dictionary, colour and format helpers that the engine and the
 * exports share. Texts are read and written with the invariant culture, so a number becomes
 * "1234.5" and reads back the same whatever the machine's culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.XlsIO;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Shared helpers of the pivot engine.
    /// </summary>
    public static class PivotUtils
    {
        /// <summary>
        /// The value as invariant text; null stays null.
        /// </summary>
        public static string ConvertToString<T>(this T value)
        {
            object item = value;
            switch (item)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case DateTime date:
                    return date.ToString(CultureInfo.InvariantCulture);
                case IConvertible convertible:
                    return convertible.ToString(CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return item.ToString();
            }
        }

        /// <summary>
        /// The value as a number. Null gives 0; a text is read with the invariant culture and any
        /// number style, and a text that is no number (such as "NaN", "True" or "abc") gives NaN.
        /// </summary>
        public static double ConvertToDouble(object value)
        {
            switch (value)
            {
                case null:
                case DBNull:
                    return 0;
                case double number:
                    return number;
                case string text:
                    return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
                case bool:
                    return double.NaN;
                case DateTime date:
                    return date.ToOADate();
                case IConvertible convertible:
                    try
                    {
                        return convertible.ToDouble(CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                    {
                        return double.NaN;
                    }
                default:
                    return ConvertToDouble(value.ToString());
            }
        }

        /// <summary>
        /// The value as a whole number (rounded); null or a value that is no number gives 0.
        /// </summary>
        public static int ConvertToInt32(this object value)
        {
            double number = ConvertToDouble(value);
            return double.IsNaN(number) || double.IsInfinity(number) ? 0 : Convert.ToInt32(number, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value as a date; a text is read with the invariant culture, then the current one.
        /// Null or a text that is no date gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertToDateTime(this object value)
        {
            switch (value)
            {
                case null:
                    return DateTime.MinValue;
                case DateTime date:
                    return date;
                case DateTimeOffset offset:
                    return offset.DateTime;
                default:
                    string text = ConvertToString(value);
                    if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed)
                        || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
                    {
                        return parsed;
                    }
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// A filter's text value as a number; null or a text that is no number gives NaN.
        /// </summary>
        public static double GetParsedValue(string value)
        {
            return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
        }

        /// <summary>
        /// Sets the entry for the key, adding it when it is missing.
        /// </summary>
        public static void AddOrUpdateItem<TKey, TItem>(this IDictionary<TKey, TItem> dictionary, TKey key, TItem value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Records a raw-data position: the position is both key and value.
        /// </summary>
        public static void AddOrUpdateItem(this IDictionary<int, int> dictionary, int key)
        {
            dictionary[key] = key;
        }

        /// <summary>
        /// A copy of the header. With isDeepClone its members are copied too (recursively), and
        /// with isDeepClone or copyKeys its Index, IndexObject and ValueSort are new collections
        /// holding the same entries; otherwise the copy shares them with the header.
        /// </summary>
        public static AxisSet FrameHeaderWithKeys(AxisSet header, bool isDeepClone = false, bool copyKeys = false)
        {
            if (header == null)
            {
                return null;
            }
            AxisSet copy = new AxisSet
            {
                ActualText = header.ActualText,
                ActualValue = header.ActualValue,
                Axis = header.Axis,
                ColIndex = header.ColIndex,
                ColOrdinal = header.ColOrdinal,
                ColSpan = header.ColSpan,
                ColumnHeaders = header.ColumnHeaders,
                CssClass = header.CssClass,
                DateText = header.DateText,
                EnableHyperlink = header.EnableHyperlink,
                FormattedText = header.FormattedText,
                HasChild = header.HasChild,
                Hierarchy = header.Hierarchy,
                Index = header.Index,
                IndexObject = header.IndexObject,
                IsDrilled = header.IsDrilled,
                IsGrandSum = header.IsGrandSum,
                IsLevelFiltered = header.IsLevelFiltered,
                IsNamedSet = header.IsNamedSet,
                IsSum = header.IsSum,
                Level = header.Level,
                LevelUniqueName = header.LevelUniqueName,
                MemberType = header.MemberType,
                Members = header.Members,
                Ordinal = header.Ordinal,
                ParentUniqueName = header.ParentUniqueName,
                RowHeaders = header.RowHeaders,
                RowIndex = header.RowIndex,
                RowOrdinal = header.RowOrdinal,
                ShowSubTotals = header.ShowSubTotals,
                RowSpan = header.RowSpan,
                Style = header.Style,
                Type = header.Type,
                Value = header.Value,
                ValueSort = header.ValueSort
            };
            if (isDeepClone || copyKeys)
            {
                copy.Index = header.Index != null ? new List<int>(header.Index) : null;
                copy.IndexObject = header.IndexObject != null ? new SortedList<int, int>(header.IndexObject) : null;
                copy.ValueSort = header.ValueSort != null ? new Dictionary<string, object>(header.ValueSort) : null;
            }
            if (isDeepClone && header.Members != null)
            {
                copy.Members = CloneSet(header.Members, true);
            }
            return copy;
        }

        /// <summary>
        /// A new list of header copies (see FrameHeaderWithKeys): with isDeepClone the members
        /// are copied too, otherwise each copy keeps its header's members.
        /// </summary>
        public static List<AxisSet> CloneSet(List<AxisSet> headers, bool isDeepClone)
        {
            if (headers == null)
            {
                return null;
            }
            return headers.Select(header => FrameHeaderWithKeys(header, isDeepClone, true)).ToList();
        }

        /// <summary>
        /// A new list with the same items.
        /// </summary>
        public static List<T> CloneList<T>(List<T> list)
        {
            return list == null ? null : new List<T>(list);
        }

        /// <summary>
        /// The item, or the default when the item is null.
        /// </summary>
        public static T GetDefinedItem<T>(T item, T defaultValue) where T : class
        {
            return item ?? defaultValue;
        }

        /// <summary>
        /// The first field of the given name, or null.
        /// </summary>
        public static FieldOptions GetFieldByName(List<FieldOptions> fields, string name)
        {
            return fields?.FirstOrDefault(field => field != null && field.Name == name);
        }

        /// <summary>
        /// The first format setting of the given field name, or null.
        /// </summary>
        public static FormatSettings GetFieldByName(List<FormatSettings> formats, string name)
        {
            return formats?.FirstOrDefault(format => format != null && format.Name == name);
        }

        /// <summary>
        /// The names of the fields that grouping adds for the given fields: a custom group adds
        /// the base name plus "_custom_group", and a date group adds one field per interval but
        /// the last (base name plus "_date_group_years", "_months"...). Names already present
        /// are not added again.
        /// </summary>
        public static List<string> GetCustomFields(List<string> fields, List<GroupSettings> groupSettings)
        {
            var customFields = new List<string>();
            if (fields == null || groupSettings == null)
            {
                return customFields;
            }
            foreach (string field in fields)
            {
                bool hasMatching = false;
                foreach (GroupSettings group in groupSettings)
                {
                    if (group?.Name == null || !group.Name.Replace(PivotConstant.CUSTOM_GROUP, string.Empty, StringComparison.Ordinal).Equals(field, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    if (group.Type == GroupType.Custom && group.CustomGroups?.Count > 0 && !fields.Contains(field + PivotConstant.CUSTOM_GROUP))
                    {
                        string suffix = hasMatching ? PivotConstant.CUSTOM_GROUP + string.Concat(Enumerable.Repeat(PivotConstant.CUSTOM_GROUP, customFields.Count)) : PivotConstant.CUSTOM_GROUP;
                        customFields.Add(field + suffix);
                    }
                    if (group.Type == GroupType.Date && group.GroupInterval?.Count > 0)
                    {
                        for (int i = 0; i < group.GroupInterval.Count - 1; i++)
                        {
                            string name = field + GetDateGroupSuffix(group.GroupInterval[i]);
                            if (!fields.Contains(name) && !customFields.Contains(name))
                            {
                                customFields.Add(name);
                            }
                        }
                    }
                    hasMatching = true;
                }
            }
            return customFields;
        }

        private static string GetDateGroupSuffix(DateGroup group)
        {
            switch (group)
            {
                case DateGroup.Years:
                    return "_date_group_years";
                case DateGroup.Quarters:
                    return "_date_group_quarters";
                case DateGroup.QuarterYear:
                    return "_date_group_quarterYear";
                case DateGroup.Months:
                    return "_date_group_months";
                case DateGroup.Days:
                    return "_date_group_days";
                case DateGroup.Hours:
                    return "_date_group_hours";
                case DateGroup.Minutes:
                    return "_date_group_minutes";
                case DateGroup.Seconds:
                    return "_date_group_seconds";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The member names and value types of a dynamic object, in the order it gives them.
        /// </summary>
        public static Dictionary<string, Type> GetDynamicDataType(DynamicObject dynamicObject)
        {
            var types = new Dictionary<string, Type>();
            if (dynamicObject == null)
            {
                return types;
            }
            foreach (string name in dynamicObject.GetDynamicMemberNames())
            {
                object value = DataUtil.GetDynamicValue(dynamicObject, name);
                types[name] = value?.GetType() ?? typeof(object);
            }
            return types;
        }

        /// <summary>
        /// Whether a cell value meets a conditional-format condition; a cell with no value meets
        /// none. Between and NotBetween include both ends in the range.
        /// </summary>
        public static bool CheckCondition(double? value, Condition condition, double value1, double value2)
        {
            if (!value.HasValue)
            {
                return false;
            }
            double cellValue = value.Value;
            switch (condition)
            {
                case Condition.LessThan:
                    return cellValue < value1;
                case Condition.GreaterThan:
                    return cellValue > value1;
                case Condition.LessThanOrEqualTo:
                    return cellValue <= value1;
                case Condition.GreaterThanOrEqualTo:
                    return cellValue >= value1;
                case Condition.Equals:
                    return cellValue == value1;
                case Condition.NotEquals:
                    return cellValue != value1;
                case Condition.Between:
                    return cellValue >= value1 && cellValue <= value2;
                case Condition.NotBetween:
                    return !(cellValue >= value1 && cellValue <= value2);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Whether the text is a colour in hexadecimal digits: 3, 6 or 8 of them.
        /// </summary>
        public static bool IsHex(string value)
        {
            return !string.IsNullOrEmpty(value) && (value.Length == 3 || value.Length == 6 || value.Length == 8) && value.All(Uri.IsHexDigit);
        }

        /// <summary>
        /// A colour name ("red", "DarkBlue") as "#rrggbb"; a name that is no known colour is
        /// returned unchanged.
        /// </summary>
        public static string ColorNameToHex(string colorName)
        {
            System.Drawing.Color color = System.Drawing.Color.FromName(colorName ?? string.Empty);
            return color.IsKnownColor ? string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B) : colorName;
        }

        /// <summary>
        /// A number format of the engine ("N2", "P1", "C0", "N"...) as an Excel number format
        /// code: N gives "#,##0" ("0" when the culture has no group separator) with the decimals,
        /// P "0" with the decimals as a percentage and C the number after the culture's currency
        /// symbol. The digits are what rexExpression (non-digits) leaves; without digits the
        /// culture's decimal digits for the code are taken. Any other code is returned unchanged.
        /// The cell is not read; it may be null.
        /// </summary>
        public static string GetNumberFormat(string format, IRange cell, CultureInfo culture, Regex rexExpression)
        {
            if (string.IsNullOrEmpty(format))
            {
                return format;
            }
            char code = char.ToUpperInvariant(format[0]);
            if (code != 'N' && code != 'P' && code != 'C')
            {
                return format;
            }
            string digits = rexExpression != null ? rexExpression.Replace(format, string.Empty) : Regex.Replace(format, @"\D+", string.Empty);
            NumberFormatInfo info = (culture ?? CultureInfo.CurrentCulture).NumberFormat;
            int decimals = digits.Length > 0 ? int.Parse(digits, CultureInfo.InvariantCulture) : (code == 'P' ? info.PercentDecimalDigits : code == 'C' ? info.CurrencyDecimalDigits : info.NumberDecimalDigits);
            string number = (info.NumberGroupSeparator.Length > 0 ? "#,##0" : "0") + (decimals > 0 ? "." + new string('0', decimals) : string.Empty);
            switch (code)
            {
                case 'P':
                    return (decimals > 0 ? "0." + new string('0', decimals) : "0") + "%";
                case 'C':
                    string symbol = info.CurrencySymbol;
                    return "\"" + symbol + "\"" + number;
                default:
                    return number;
            }
        }
    }
}
