// Stand-in: a worksheet's conditional formats and data validations handed between the stand-in's
// model (ConditionalFormatImpl, DataValidationImpl, which the spreadsheet evaluates) and the
// ClosedXML worksheet: taken from it when an opened sheet is first wrapped, and written into it
// only for the time of a save. Rule kinds that ClosedXML cannot write (above/below average, the
// three-stars, three-triangles and five-boxes icon sets) stay in memory; those that the model
// cannot hold stay in the ClosedXML sheet as they were read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;
using Color = Syncfusion.Drawing.Color;

namespace Syncfusion.XlsIO.Implementation
{
    public partial class WorksheetImpl
    {
        private readonly List<IXLConditionalFormat> writtenFormats = new List<IXLConditionalFormat>();
        private readonly List<IXLDataValidation> writtenValidations = new List<IXLDataValidation>();

        /// <summary>Moves the ClosedXML sheet's conditional formats and data validations into the model.</summary>
        private void TakeRulesFromSheet()
        {
            var taken = new List<IXLConditionalFormat>();
            foreach (IXLConditionalFormat source in Sheet.ConditionalFormats)
            {
                var formats = conditionalFormats.For(string.Join(" ", source.Ranges.Select(r => r.RangeAddress.ToStringRelative())));
                var rule = (ConditionalFormatImpl)formats.AddCondition();
                if (ReadRule(source, rule))
                {
                    taken.Add(source);
                }
                else
                {
                    formats.Items.Remove(rule);
                }
            }
            Sheet.ConditionalFormats.Remove(f => taken.Contains(f));

            foreach (IXLDataValidation source in Sheet.DataValidations)
            {
                foreach (IXLRange range in source.Ranges)
                {
                    var target = (RangeImpl)Range[range.RangeAddress.ToStringRelative()];
                    var validation = (DataValidationImpl)target.DataValidation;
                    ReadValidation(source, validation, target);
                }
            }
            Sheet.DataValidations.Delete(_ => true);
        }

        /// <summary>Writes the model's rules into the ClosedXML sheet for a save.</summary>
        internal void WriteRulesToSheet()
        {
            foreach (var formats in conditionalFormats)
            {
                foreach (ConditionalFormatImpl rule in formats.Items.Where(CanWrite))
                {
                    string[] areas = formats.Address.Split(' ');
                    IXLConditionalFormat target = Sheet.Range(areas[0]).AddConditionalFormat();
                    foreach (string area in areas.Skip(1))
                    {
                        target.Ranges.Add(Sheet.Range(area));
                    }
                    WriteRule(target, rule);
                    writtenFormats.Add(target);
                }
            }
            foreach (var pair in dataValidations.Where(v => v.Value.AllowType != ExcelDataType.Any))
            {
                IXLDataValidation target = Sheet.Range(pair.Key).CreateDataValidation();
                WriteValidation(pair.Value, target);
                writtenValidations.Add(target);
            }
        }

        /// <summary>Takes the rules written for a save out of the ClosedXML sheet again.</summary>
        internal void RemoveWrittenRules()
        {
            Sheet.ConditionalFormats.Remove(f => writtenFormats.Contains(f));
            Sheet.DataValidations.Delete(v => writtenValidations.Contains(v));
            writtenFormats.Clear();
            writtenValidations.Clear();
        }

        /// <summary>
        /// Above/below average rules, and icon sets that ClosedXML has no style for, are left out
        /// of the saved file in this stub, whereas Syncfusion XlsIO writes every conditional format
        /// kind it supports into the file.
        /// </summary>
        private static bool CanWrite(ConditionalFormatImpl rule) =>
            rule.FormatType != ExcelCFType.AboveBelowAverage && (rule.FormatType != ExcelCFType.IconSet || Enum.TryParse<XLIconSetStyle>(((IIconSet)rule).IconSet.ToString(), out _));

        private static void WriteRule(IXLConditionalFormat target, ConditionalFormatImpl rule)
        {
            string first = rule.FirstFormula, second = rule.SecondFormula;
            IXLStyle style = rule.FormatType switch
            {
                ExcelCFType.CellValue => rule.Operator switch
                {
                    ExcelComparisonOperator.Between => target.WhenBetween(first, second),
                    ExcelComparisonOperator.NotBetween => target.WhenNotBetween(first, second),
                    ExcelComparisonOperator.NotEqual => target.WhenNotEquals(first),
                    ExcelComparisonOperator.Greater => target.WhenGreaterThan(first),
                    ExcelComparisonOperator.Less => target.WhenLessThan(first),
                    ExcelComparisonOperator.GreaterOrEqual => target.WhenEqualOrGreaterThan(first),
                    ExcelComparisonOperator.LessOrEqual => target.WhenEqualOrLessThan(first),
                    ExcelComparisonOperator.ContainsText => target.WhenContains(rule.Text),
                    _ => target.WhenEquals(first),
                },
                ExcelCFType.SpecificText => target.WhenContains(rule.Text),
                ExcelCFType.Blank => target.WhenIsBlank(),
                ExcelCFType.NoBlanks => target.WhenNotBlank(),
                ExcelCFType.ContainsErrors => target.WhenIsError(),
                ExcelCFType.NotContainsErrors => target.WhenNotError(),
                ExcelCFType.TimePeriod => target.WhenDateIs(Enum.Parse<XLTimePeriod>(rule.TimePeriodType == CFTimePeriods.Last7Days ? "InTheLast7Days" : rule.TimePeriodType.ToString())),
                ExcelCFType.Duplicate or ExcelCFType.DuplicateValues => target.WhenIsDuplicate(),
                ExcelCFType.Unique or ExcelCFType.UniqueValues => target.WhenIsUnique(),
                ExcelCFType.Formula => target.WhenIsTrue(first),
                ExcelCFType.TopBottom => ((ITopBottom)rule).Type == ExcelCFTopBottomType.Top
                    ? target.WhenIsTop(rule.Rank, rule.Percent ? XLTopBottomType.Percent : XLTopBottomType.Items)
                    : target.WhenIsBottom(rule.Rank, rule.Percent ? XLTopBottomType.Percent : XLTopBottomType.Items),
                _ => null,
            };
            if (rule.FormatType == ExcelCFType.DataBar)
            {
                // The data bar is always saved as running from the lowest to the highest cell
                // value, in the bar colour only, whereas Syncfusion XlsIO saves a data bar's own
                // minimum and maximum points.
                target.DataBar(ToXL(rule.BarColor), !rule.ShowValue).LowestValue().HighestValue();
            }
            else if (rule.FormatType == ExcelCFType.ColorScale)
            {
                var criteria = rule.Criteria;
                IXLCFColorScaleMin scale = target.ColorScale();
                IXLCFColorScaleMid middle = criteria[0].Type == ConditionValueType.LowestValue ? scale.LowestValue(ToXL(criteria[0].FormatColorRGB)) : scale.Minimum(ContentType(criteria[0].Type), criteria[0].Value, ToXL(criteria[0].FormatColorRGB));
                var last = criteria[criteria.Count - 1];
                XLColor lastColor = ToXL(last.FormatColorRGB);
                if (criteria.Count == 3)
                {
                    var end = middle.Midpoint(ContentType(criteria[1].Type), criteria[1].Value, ToXL(criteria[1].FormatColorRGB));
                    if (last.Type == ConditionValueType.HighestValue) end.HighestValue(lastColor); else end.Maximum(ContentType(last.Type), last.Value, lastColor);
                }
                else if (last.Type == ConditionValueType.HighestValue)
                {
                    middle.HighestValue(lastColor);
                }
                else
                {
                    middle.Maximum(ContentType(last.Type), last.Value, lastColor);
                }
            }
            else if (rule.FormatType == ExcelCFType.IconSet)
            {
                string name = ((IIconSet)rule).IconSet.ToString();
                // The icon order is always saved as not reversed, and ReadRule reads no order
                // back, whereas Syncfusion XlsIO keeps an icon set's reverse-order setting through
                // a save.
                var icons = target.IconSet(Enum.Parse<XLIconSetStyle>(name), false, rule.ShowIconOnly);
                // A file holds one threshold per icon; thresholds the rule lacks split 0-100 % evenly.
                int count = name.StartsWith("Three", StringComparison.Ordinal) ? 3 : name.StartsWith("Four", StringComparison.Ordinal) ? 4 : 5;
                for (int i = 0; i < count; i++)
                {
                    var criterion = i < rule.IconCriteria.Count && rule.IconCriteria[i].Value != null ? rule.IconCriteria[i] : null;
                    icons.AddValue(XLCFIconSetOperator.EqualOrGreaterThan, criterion?.Value ?? (100 * i / count).ToString(CultureInfo.InvariantCulture), criterion == null ? XLCFContentType.Percent : ContentType(criterion.Type));
                }
            }
            if (style != null)
            {
                if (!rule.BackColorRGB.IsEmpty)
                {
                    style.Fill.BackgroundColor = ToXL(rule.BackColorRGB);
                }
                if (!rule.FontColorRGB.IsEmpty)
                {
                    style.Font.FontColor = ToXL(rule.FontColorRGB);
                }
                style.Font.Bold = rule.IsBold;
                style.Font.Italic = rule.IsItalic;
            }
        }

        /// <summary>Reads a ClosedXML rule into the model's rule; false for a kind the model cannot hold.</summary>
        private static bool ReadRule(IXLConditionalFormat source, ConditionalFormatImpl rule)
        {
            string Value(int index) => source.Values.TryGetValue(index, out var formula) ? formula?.Value : null;
            switch (source.ConditionalFormatType)
            {
                case XLConditionalFormatType.CellIs:
                    rule.FormatType = ExcelCFType.CellValue;
                    rule.Operator = source.Operator switch
                    {
                        XLCFOperator.Between => ExcelComparisonOperator.Between,
                        XLCFOperator.NotBetween => ExcelComparisonOperator.NotBetween,
                        XLCFOperator.NotEqual => ExcelComparisonOperator.NotEqual,
                        XLCFOperator.GreaterThan => ExcelComparisonOperator.Greater,
                        XLCFOperator.LessThan => ExcelComparisonOperator.Less,
                        XLCFOperator.EqualOrGreaterThan => ExcelComparisonOperator.GreaterOrEqual,
                        XLCFOperator.EqualOrLessThan => ExcelComparisonOperator.LessOrEqual,
                        _ => ExcelComparisonOperator.Equal,
                    };
                    (rule.FirstFormula, rule.SecondFormula) = (Value(1), Value(2));
                    break;
                case XLConditionalFormatType.ContainsText:
                    (rule.FormatType, rule.Operator, rule.Text) = (ExcelCFType.SpecificText, ExcelComparisonOperator.ContainsText, Value(1));
                    break;
                case XLConditionalFormatType.IsBlank:
                    rule.FormatType = ExcelCFType.Blank;
                    break;
                case XLConditionalFormatType.NotBlank:
                    rule.FormatType = ExcelCFType.NoBlanks;
                    break;
                case XLConditionalFormatType.IsError:
                    rule.FormatType = ExcelCFType.ContainsErrors;
                    break;
                case XLConditionalFormatType.NotError:
                    rule.FormatType = ExcelCFType.NotContainsErrors;
                    break;
                case XLConditionalFormatType.TimePeriod:
                    rule.FormatType = ExcelCFType.TimePeriod;
                    rule.TimePeriodType = source.TimePeriod == XLTimePeriod.InTheLast7Days ? CFTimePeriods.Last7Days : Enum.Parse<CFTimePeriods>(source.TimePeriod.ToString());
                    break;
                case XLConditionalFormatType.IsDuplicate:
                    rule.FormatType = ExcelCFType.Duplicate;
                    break;
                case XLConditionalFormatType.IsUnique:
                    rule.FormatType = ExcelCFType.Unique;
                    break;
                case XLConditionalFormatType.Expression:
                    (rule.FormatType, rule.FirstFormula) = (ExcelCFType.Formula, Value(1));
                    break;
                case XLConditionalFormatType.Top10:
                    rule.FormatType = ExcelCFType.TopBottom;
                    ((ITopBottom)rule).Type = source.Bottom ? ExcelCFTopBottomType.Bottom : ExcelCFTopBottomType.Top;
                    (rule.Percent, rule.Rank) = (source.Percent, int.Parse(Value(1), CultureInfo.InvariantCulture));
                    break;
                case XLConditionalFormatType.DataBar:
                    (rule.FormatType, rule.BarColor, rule.ShowValue) = (ExcelCFType.DataBar, FromXL(source.Colors[1]), !source.ShowBarOnly);
                    break;
                case XLConditionalFormatType.ColorScale:
                    rule.FormatType = ExcelCFType.ColorScale;
                    rule.SetConditionCount(source.ContentTypes.Count);
                    for (int i = 1; i <= source.ContentTypes.Count; i++)
                    {
                        (rule.Criteria[i - 1].Type, rule.Criteria[i - 1].Value, rule.Criteria[i - 1].FormatColorRGB) = (ConditionType(source.ContentTypes[i]), Value(i), FromXL(source.Colors[i]));
                    }
                    break;
                case XLConditionalFormatType.IconSet when Enum.TryParse(source.IconSetStyle.ToString(), out ExcelIconSetType iconSet):
                    rule.FormatType = ExcelCFType.IconSet;
                    ((IIconSet)rule).IconSet = iconSet;
                    rule.ShowIconOnly = source.ShowIconOnly;
                    rule.IconCriteria.Clear();
                    for (int i = 1; i <= source.ContentTypes.Count; i++)
                    {
                        rule.IconCriteria.Add(new ConditionValueImpl { Type = ConditionType(source.ContentTypes[i]), Value = Value(i) });
                    }
                    break;
                default:
                    return false;
            }
            // Colour scales, data bars and icon sets carry no cell format.
            if (rule.FormatType != ExcelCFType.ColorScale && rule.FormatType != ExcelCFType.DataBar && rule.FormatType != ExcelCFType.IconSet)
            {
                if (source.Style.Fill.PatternType != XLFillPatternValues.None)
                {
                    rule.BackColorRGB = FromXL(source.Style.Fill.BackgroundColor);
                }
                rule.FontColorRGB = FromXL(source.Style.Font.FontColor);
                (rule.IsBold, rule.IsItalic) = (source.Style.Font.Bold, source.Style.Font.Italic);
            }
            return true;
        }

        /// <summary>
        /// Only the kind, blanks flag, dropdown flag, operator and values are saved, and
        /// ReadValidation reads back only those, so the prompt and error box texts and settings do
        /// not survive a save through this stub, unlike in Syncfusion XlsIO.
        /// </summary>
        private static void WriteValidation(DataValidationImpl validation, IXLDataValidation target)
        {
            target.AllowedValues = Paired(AllowTypes, validation.AllowType, XLAllowedValues.Custom);
            target.IgnoreBlanks = validation.IsEmptyCellAllowed;
            target.InCellDropdown = !validation.IsSuppressDropDownArrow;
            if (validation.AllowType == ExcelDataType.User)
            {
                // A list of values is written quoted; a list taken from a range or formula as that formula.
                string[] values = validation.ListOfValues ?? Array.Empty<string>();
                target.Value = validation.FirstFormula ?? (values.Length == 1 && values[0].StartsWith('=') ? values[0].Substring(1) : "\"" + string.Join(",", values) + "\"");
                return;
            }
            if (validation.AllowType == ExcelDataType.Formula)
            {
                target.Value = validation.FirstFormula?.TrimStart('=');
                return;
            }
            target.Operator = Paired(Operators, validation.CompareOperator, XLOperator.Between);
            bool isDate = validation.AllowType == ExcelDataType.Date || validation.AllowType == ExcelDataType.Time;
            string first = isDate && validation.FirstFormula == null ? DateValue(validation.FirstDateTime, validation.AllowType) : validation.FirstFormula?.TrimStart('=');
            string second = isDate && validation.SecondFormula == null ? DateValue(validation.SecondDateTime, validation.AllowType) : validation.SecondFormula?.TrimStart('=');
            if (first != null)
            {
                target.MinValue = first;
            }
            if (second != null)
            {
                target.MaxValue = second;
            }
        }

        private static void ReadValidation(IXLDataValidation source, DataValidationImpl validation, RangeImpl range)
        {
            validation.AllowType = Paired(AllowTypes.Select(p => (p.File, p.Model)), source.AllowedValues, ExcelDataType.Any);
            validation.IsEmptyCellAllowed = source.IgnoreBlanks;
            validation.IsSuppressDropDownArrow = !source.InCellDropdown;
            if (source.AllowedValues == XLAllowedValues.List)
            {
                // A quoted list gives its values; a range or formula is kept as the part keeps one typed in.
                validation.ListOfValues = source.Value.StartsWith('"') ? source.Value.Trim('"').Split(',') : new[] { "=" + source.Value };
                return;
            }
            if (source.AllowedValues == XLAllowedValues.Custom)
            {
                validation.FirstFormula = "=" + source.Value;
                return;
            }
            validation.CompareOperator = Paired(Operators.Select(p => (p.File, p.Model)), source.Operator, ExcelDataValidationComparisonOperator.Between);
            validation.FirstFormula = string.IsNullOrEmpty(source.MinValue) ? null : source.MinValue;
            validation.SecondFormula = string.IsNullOrEmpty(source.MaxValue) ? null : source.MaxValue;
            if (double.TryParse(source.MinValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double first) && (validation.AllowType == ExcelDataType.Date || validation.AllowType == ExcelDataType.Time))
            {
                validation.FirstDateTime = DateTime.FromOADate(first);
                validation.SecondDateTime = double.TryParse(source.MaxValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double second) ? DateTime.FromOADate(second) : default;
            }
        }

        private static string DateValue(DateTime value, ExcelDataType type) =>
            value == default ? null : (type == ExcelDataType.Time ? value.TimeOfDay.TotalDays : value.ToOADate()).ToString(CultureInfo.InvariantCulture);

        // The model's kinds and ClosedXML's, each map serving both directions.
        private static readonly (ExcelDataType Model, XLAllowedValues File)[] AllowTypes =
        {
            (ExcelDataType.Integer, XLAllowedValues.WholeNumber), (ExcelDataType.Decimal, XLAllowedValues.Decimal), (ExcelDataType.User, XLAllowedValues.List),
            (ExcelDataType.Date, XLAllowedValues.Date), (ExcelDataType.Time, XLAllowedValues.Time), (ExcelDataType.TextLength, XLAllowedValues.TextLength),
            (ExcelDataType.Formula, XLAllowedValues.Custom),
        };

        private static readonly (ExcelDataValidationComparisonOperator Model, XLOperator File)[] Operators =
        {
            (ExcelDataValidationComparisonOperator.Between, XLOperator.Between), (ExcelDataValidationComparisonOperator.NotBetween, XLOperator.NotBetween),
            (ExcelDataValidationComparisonOperator.Equal, XLOperator.EqualTo), (ExcelDataValidationComparisonOperator.NotEqual, XLOperator.NotEqualTo),
            (ExcelDataValidationComparisonOperator.Greater, XLOperator.GreaterThan), (ExcelDataValidationComparisonOperator.Less, XLOperator.LessThan),
            (ExcelDataValidationComparisonOperator.GreaterOrEqual, XLOperator.EqualOrGreaterThan), (ExcelDataValidationComparisonOperator.LessOrEqual, XLOperator.EqualOrLessThan),
        };

        private static readonly (ConditionValueType Model, XLCFContentType File)[] ContentTypes =
        {
            (ConditionValueType.LowestValue, XLCFContentType.Minimum), (ConditionValueType.HighestValue, XLCFContentType.Maximum), (ConditionValueType.Percent, XLCFContentType.Percent),
            (ConditionValueType.Percentile, XLCFContentType.Percentile), (ConditionValueType.Formula, XLCFContentType.Formula),
        };

        /// <summary>What a map pairs with the value (its first item), or otherwise when it has none.</summary>
        private static TOther Paired<TValue, TOther>(IEnumerable<(TValue, TOther)> map, TValue value, TOther otherwise) =>
            map.Where(pair => EqualityComparer<TValue>.Default.Equals(pair.Item1, value)).Select(pair => pair.Item2).DefaultIfEmpty(otherwise).First();

        private static XLCFContentType ContentType(ConditionValueType type) => Paired(ContentTypes, type, XLCFContentType.Number);

        private static ConditionValueType ConditionType(XLCFContentType type) => Paired(ContentTypes.Select(p => (p.File, p.Model)), type, ConditionValueType.Number);

        private static XLColor ToXL(Color color) => XLColor.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>The colour of an RGB or palette colour; none (empty) for a theme colour.</summary>
        private static Color FromXL(XLColor color) =>
            color != null && KnownColors.HasRgb(color) ? Color.FromArgb(color.Color.ToArgb()) : Color.Empty;
    }
}
