#if NET6_0 || NETCOREAPP3_0_OR_GREATER || NET5_0
using Microsoft.AspNetCore.Mvc;
#endif
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
#if !NET6_0 && !NETCORE3_0_OR_GREATER && !NET5_0
using System.Web;
#endif

#nullable disable
namespace Syncfusion.Pivot.Engine
{
    partial class PivotEngine<TValue>
    {
        private Matrix<Matrix<AxisSet>> UpdateValuesHeaders(List<FieldOptions> columns, List<FieldOptions> values, bool isSubTotalHidden, Matrix<Matrix<AxisSet>> data, int axisCount, int valueCount, AxisSet axis)
        {
            var valueSortSettings = DataSourceSettings.ValueSortSettings;
            if (((values.Count > 1 || DataSourceSettings.AlwaysShowValueHeader || (columns.Count == 0 && values.Count == 1)) && DataSourceSettings.ValueAxis.Equals("column", StringComparison.Ordinal)) && isSubTotalHidden)
            {
                for (int i = 0; i < valueCount; i++)
                {
                    var formattedText = !string.IsNullOrEmpty(values[i].Caption) ? values[i].Caption : values[i].Name;
                    var axisSet = new AxisSet() { Axis = "column", ActualText = values[i].Name, FormattedText = formattedText, Level = 0, ValueSort = new Dictionary<string, object>(), ColIndex = (axisCount * valueCount) + 1 + i, RowIndex = columns.Count };
                    if (data[columns.Count] == null)
                    {
                        data[columns.Count] = new Matrix<AxisSet>();
                        ColumnHeaders[columns.Count] = new ContentMatrix<AxisSet>();
                    }
                    data[columns.Count][(axisCount * valueCount) + 1 + i] = ColumnHeaders[columns.Count][(axisCount * valueCount) + 1 + i] = axisSet;
                    var valueSort = data[columns.Count][(axisCount * valueCount) + 1 + i].ValueSort;
                    valueSort[axis.ValueSort["levelName"]?.ToString() + valueSortSettings.HeaderDelimiter + formattedText] = 1;
                    valueSort["levelName"] = axis.ValueSort["levelName"]?.ToString() + valueSortSettings.HeaderDelimiter + formattedText;
                    if (valueSort != null && valueSortSettings.HeaderText != null && valueSort.ContainsKey(valueSortSettings.HeaderText))
                    {
                        valueSortSettings.ColumnIndex = (axisCount * valueCount) + 1 + i;
                    }
                }
            }
            else if (axis.ValueSort != null && valueSortSettings.HeaderText != null && axis.ValueSort.ContainsKey(valueSortSettings.HeaderText))
            {
                valueSortSettings.ColumnIndex = (axisCount * valueCount) + 1;
            }
            return data;
        }
        internal void OnSort(Sort sortItem, DataOptions dataOptions)
        {
            DataSourceSettings.SortSettings = dataOptions.SortSettings ?? new List<Sort>();
            var headersInfo = GetHeadersInfo(sortItem.Name, string.Empty);
            var field = FieldList[sortItem.Name];
            var order = sortItem.Order;
            field.Sort = order.ToString();
            headersInfo.Headers = PerformSort(headersInfo.Headers, sortItem, headersInfo, 0);
            if (headersInfo.Axis == "row")
            {
                HeaderInfo.RowHeaders = RowMembers = headersInfo.Headers;
            }
            else
            {
                HeaderInfo.ColumnHeaders = ColumnMembers = headersInfo.Headers;
            }
            UpdateEngine();
        }
        private List<AxisSet> PerformSort(List<AxisSet> headers, Sort sortItem, HeadersInfo headersInfo, int currentPosition)
        {
            for (int i = 0; i < headers.Count; i++)
            {
                var isNumberGroupSorting = IsNumberGroupSorting(sortItem.Name);
                if (headersInfo.Position == currentPosition)
                {
                    headers = GetSortedHeaders(headers, sortItem.Order.ToString(), isNumberGroupSorting);
                    break;
                }
                else if (headers[i].Members.Count > 0)
                {
                    headers[i].Members = PerformSort(headers[i].Members, sortItem, headersInfo, currentPosition + 1);
                }
            }
            return headers;
        }
        private void UpdateSortSettings()
        {
            for (int i = 0; DataSourceSettings?.SortSettings?.Count > i && DataSourceSettings.EnableSorting; i++)
            {
                if(FieldList.TryGetValue(DataSourceSettings.SortSettings[i].Name, out var field))
                {
                    field.Sort = DataSourceSettings.SortSettings[i].Order.ToString();
                }
            }
        }
        /// <summary>
        /// Update the sorting as plain text sorting in alpha numeric values
        /// </summary>
        /// <param name="members">The Members used to arrange sorting based on its value</param>
        /// <param name="sortOder">The Sort Order to arrange the value as Ascending and Descending</param>
        private static List<AxisSet> UpdateAlphaNumericSorting(List<AxisSet> members, string sortOder)
        {
            var axisSetsWithHash = new List<AxisSet>();
            var numericAxisSets = new List<AxisSet>();
            var emptyAxisSets = new List<AxisSet>();
            var numericRegex = new Regex("^\\d+$");

            // Single pass: classify members into non-numeric, numeric, and empty groups
            for (int i = 0; i < members.Count; i++)
            {
                var member = members[i];
                string firstChar = string.IsNullOrEmpty(PivotUtils.ConvertToString(member.ActualText))
                    ? PivotUtils.ConvertToString(member.ActualText)
                    : member.ActualText?.ToString().ToCharArray()[0].ToString();

                if (!numericRegex.IsMatch(firstChar))
                {
                    axisSetsWithHash.Add(member);
                }
                else if (string.IsNullOrEmpty(firstChar))
                {
                    emptyAxisSets.Add(member);
                }
                else
                {
                    numericAxisSets.Add(member);
                }
            }

            // Sort non-numeric items: place empty strings at the end
            if (axisSetsWithHash.Count > 0)
            {
                axisSetsWithHash = sortOder == "Ascending"
                    ? axisSetsWithHash.OrderBy(o => string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenBy(o => o.ActualText).ToList()
                    : sortOder == "Descending"
                    ? axisSetsWithHash.OrderByDescending(o => !string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenByDescending(o => o.ActualText).ToList()
                    : axisSetsWithHash;
            }

            // Sort numeric items: extract number and sort as decimal
            if (numericAxisSets.Count > 0)
            {
                numericRegex = new Regex("-?\\d+(\\.\\d+)?");
                numericAxisSets = sortOder == "Ascending"
                       ? numericAxisSets.OrderBy(o => double.TryParse(numericRegex.Match(PivotUtils
                       .ConvertToString(o.ActualText)).Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var value)
                        ? value
                        : double.MaxValue).ToList()
                       : sortOder == "Descending"
                       ? numericAxisSets.OrderByDescending(o => double.TryParse(numericRegex.Match(PivotUtils
                       .ConvertToString(o.ActualText)).Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var value)
                        ? value
                        : double.MaxValue).ToList()
                       : numericAxisSets;
            }

            // Concatenate: empty → numeric → non-numeric
            emptyAxisSets.AddRange(numericAxisSets);
            emptyAxisSets.AddRange(axisSetsWithHash);
            members = emptyAxisSets;
            return members;
        }
        private List<AxisSet> UpdateHeadersBySort(FieldOptions field, Field children, List<AxisSet> hierarchy, List<FieldOptions> keys, List<Object> data, int keyIndex,
            string axis, string parentMember, bool showNoDataItems, bool isDateType, string nullableText, bool isNumberGroupSorting)
        {
            var count = hierarchy.Count;
            var actualValue = children.Index;
            for (int j = 0; j < count; j++)
            {
                AxisSet set = hierarchy[j];
                if (!isHeadersFramed)
                {
                    if (axis == "row")
                    {
                        var subTotalCount = set.IsDrilled && set.HasChild ? (showSubTotalsAtBottom && !isTabular ? 1 : 0) : 0;
                        ScrollPageInfo.RowCount += (ScrollPageInfo.RowValuesLength) + subTotalCount;
                    }
                    else
                    {
                        ScrollPageInfo.ColumnCount += ScrollPageInfo.ColumnValuesLength;
                    }
                }
                object levelName = null;
                if (set.ValueSort != null && set.ValueSort.TryGetValue("levelName", out var levelNameValue))
                {
                    levelName = levelNameValue;
                }
                parentMember = levelName != null ? (string)levelName : set.FormattedText;
                if (!DataSourceSettings.ShowHeaderWhenEmpty && (keys.Count - 1) > keyIndex && set.Index != null && set.Index.Count > 0 && !showNoDataItems)
                {
                    var value = valueMatrix[set.Index[0]][actualValue].Member;
                    set.HasChild = value != null && PivotUtils.ConvertToString(value) != nullableText ? true : set.Index.Count != 1;
                }
                else if (!DataSourceSettings.ShowHeaderWhenEmpty && showNoDataItems && (keys.Count - 1) > keyIndex && keys[keyIndex + 1] != null && FieldList[keys[keyIndex + 1].Name].Members.Keys.Count > 0)
                {
                    set.HasChild = true;
                }
                if (((keys.Count - 1) > keyIndex) && set.IsDrilled)
                {
                    ScrollPageInfo.ColumnCount -= ((!DataSourceSettings.ShowSubTotals || !DataSourceSettings.ShowColumnSubTotals || !field.ShowSubTotals) && axis == "column" ? ScrollPageInfo.ColumnValuesLength : 0);
                    var index = set.Index;
                    set.Members = GetIndexedHeaders(keys, data, keyIndex + 1, index ?? new List<int>(), axis, parentMember, false);
                    if (isHeadersFramed)
                    {
                        framedHeadersInfo.Add(parentMember, set.Members);
                    }
                }
            }
            if (DataSourceSettings.EnableSorting)
            {
                if (isDateType)
                {
                    if (children.Sort == "Ascending")
                    {
                        return hierarchy.OrderBy(o => (DateTime.TryParse(o.DateText, CultureInfo.CurrentCulture, DateTimeStyles.None, out var v) ? v : DateTime.MaxValue)).ToList();
                    }
                    else if (children.Sort == "Descending")
                    {
                        return hierarchy.OrderByDescending(o => (DateTime.TryParse(o.DateText, CultureInfo.CurrentCulture, DateTimeStyles.None, out var v) ? v : DateTime.MaxValue)).ToList();
                    }
                }
                else
                {
                    if (isNumberGroupSorting)
                    {
                        hierarchy = ApplyNumberGroupSorting(hierarchy, children.Sort);
                    }
                    else if (children.Type == "number")
                    {
                        hierarchy = UpdateAlphaNumericSorting(hierarchy, children.Sort);
                    }
                    else
                    {
                        var isNullExist = count > 0 && FieldList[PivotUtils.ConvertToString(hierarchy[0].ValueSort["axis"])].Members.ContainsKey("null");
                        if (children.Sort == "Ascending")
                        {
                            return hierarchy.OrderBy(o => string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenBy(o => isNullExist ? PivotUtils.ConvertToString(o.ActualText) : o.ActualText).ToList();
                        }
                        else if (children.Sort == "Descending")
                        {
                            return hierarchy.OrderByDescending(o => !string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenByDescending(o => isNullExist ? PivotUtils.ConvertToString(o.ActualText) : o.ActualText).ToList();
                        }
                    }
                }
            }
            return hierarchy;
        }
        /// <summary>
        /// Update the sorting in data when sorting is applied.
        /// </summary>
        /// <param name="headers">The Headers used for sorting</param>
        /// <param name="sortOrder">The Sort order</param>
        /// <returns>The Sorted Headers</returns>
        private List<AxisSet> GetSortedHeaders(List<AxisSet> headers, string sortOrder, bool isNumberGroupSorting = false)
        {
            if (headers.Count > 1)
            {
                var set = headers[0];
                AxisSet grandTotalSet = null;
                var isGrandTotalAvail = false;
                if (set.Type == "grand sum" && PivotUtils.ConvertToString(set.ValueSort["levelName"]) == "Grand Total")
                {
                    isGrandTotalAvail = true;
                    grandTotalSet = headers[0];
                    headers.RemoveAt(0);
                    set = headers[0];
                }
                if (FormatFields == null || FormatFields.Count == 0 || !(FormatFields.ContainsKey(PivotUtils.ConvertToString(set.ValueSort["axis"])))
                    || !(FormatFields[PivotUtils.ConvertToString(set.ValueSort["axis"])].Type.Equals(FormatType.DateTime)))
                {
                    if (isNumberGroupSorting)
                    {
                        headers = ApplyNumberGroupSorting(headers, sortOrder);
                    }
                    else if (FieldList[PivotUtils.ConvertToString(set.ValueSort["axis"])].Type == "number")
                    {
                        headers = UpdateAlphaNumericSorting(headers, sortOrder);
                    }
                    else
                    {
                        var isNullExist = FieldList[PivotUtils.ConvertToString(set.ValueSort["axis"])].Members.ContainsKey("null");
                        headers = sortOrder == "Descending" ? headers.OrderByDescending(o => !string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenByDescending(o => isNullExist ? PivotUtils.ConvertToString(o.ActualText) : o.ActualText).ToList()
                            : headers.OrderBy(o => string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenBy(o => isNullExist ? PivotUtils.ConvertToString(o.ActualText) : o.ActualText).ToList();
                    }
                }
                else
                {
                    headers = sortOrder == "Descending" ? headers.OrderByDescending(o => !string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenByDescending(o => (DateTime.TryParse(o.DateText, CultureInfo.CurrentCulture, DateTimeStyles.None, out var v) ? v : DateTime.MaxValue)).ToList()
                    : headers.OrderBy(o => string.IsNullOrEmpty(o.ActualText == null ? null : PivotUtils.ConvertToString(o.ActualText))).ThenBy(o => (DateTime.TryParse(o.DateText, CultureInfo.CurrentCulture, DateTimeStyles.None, out var v) ? v : DateTime.MaxValue)).ToList();
                }
                if (isGrandTotalAvail)
                    headers.Insert(0, grandTotalSet);
            }
            return headers;
        }

        /// <summary>
        /// Applies numeric sorting for group members in range form (e.g., "2-3", "7-8").
        /// Sorts by the integer found before the dash.
        /// </summary>
        private List<AxisSet> ApplyNumberGroupSorting(List<AxisSet> items, string sortOrder)
        {
            if (items == null || items.Count <= 1)
            {
                return items;
            }
            if (sortOrder == "Ascending")
            {
                return items.OrderBy(o =>
                {
                    var text = o.ActualText?.ToString();
                    if (text == "Grand Total")
                        return int.MaxValue;
                    if (text == "Out of Range")
                        return int.MaxValue - 1;
                    if (!string.IsNullOrEmpty(text) && text.Contains("-") &&
                        int.TryParse(text.Split('-')[0], out int value))
                    {
                        return value;
                    }
                    return int.MaxValue - 2;
                }).ToList();
            }
            else if (sortOrder == "Descending")
            {
                return items.OrderByDescending(o =>
                {
                    var text = o.ActualText?.ToString();
                    if (text == "Grand Total")
                        return int.MinValue;
                    if (text == "Out of Range")
                        return int.MinValue + 1;
                    if (!string.IsNullOrEmpty(text) && text.Contains("-") &&
                        int.TryParse(text.Split('-')[0], out int value))
                    {
                        return value;
                    }
                    return int.MinValue + 2;
                }).ToList();
            }
            return items;
        }

        /// <summary>
        /// Determines whether number group sorting should be applied for the given field.
        /// Checks if the field has group settings with type=number and the child members are strings.
        /// </summary>
        private bool IsNumberGroupSorting(string fieldName, string childType = null)
        {
            if (DataSourceSettings?.GroupSettings == null || DataSourceSettings.GroupSettings.Count == 0)
            {
                return false;
            }

            var customGroup = DataSourceSettings.GroupSettings
                .FirstOrDefault(f => f.Name == fieldName);

            if (customGroup == null)
            {
                return false;
            }

            // Only apply for number-type group settings
            if (!string.Equals(customGroup.Type.ToString(), "number", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // If childType is specified, it must be "string"
            if (!string.IsNullOrEmpty(childType) && !string.Equals(childType, "string", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Apply the filtering for label operators in the field list.
        /// </summary>
        /// <param name="filterElement">The Filter to arrange members</param>
        private void ApplyLabelFilter(Filter filterElement)
        {
            if (filterElement.Type == FilterType.Label || filterElement.Type == FilterType.Date || filterElement.Type == FilterType.Number)
            {
                var members = FieldList[filterElement.Name].Members.Keys.ToList();
                filterElement.ShowLabelFilter = true;
                if (filterElement.Type == FilterType.Label)
                {
                    filterElement.Items = GetLabelFilterMembers(members, (LabelOperators)Enum.Parse(typeof(LabelOperators), filterElement.Condition.ToString()), filterElement.Value1, filterElement.Value2);
                }
                else if (filterElement.Type == FilterType.Date)
                {
                    filterElement.ShowDateFilter = true;
                    filterElement.Items = GetDateFilterMembers(members, filterElement.Name, (DateOperators)Enum.Parse(typeof(DateOperators), filterElement.Condition.ToString()), PivotUtils.ConvertToDateTime(filterElement.Value1), PivotUtils.ConvertToDateTime(filterElement.Value2));
                }
                else
                {
                    filterElement.ShowNumberFilter = true;
                    filterElement.Items = Array.Empty<string>();
                    var numberItems = new List<string>();
                    var value1 = PivotUtils.GetParsedValue(filterElement.Value1);
                    var value2 = PivotUtils.GetParsedValue(filterElement.Value2);
                    ValueOperators useableOperator = (ValueOperators)Enum.Parse(typeof(ValueOperators), filterElement.Condition.ToString());
                    for (int i = 0, count = members.Count; i < count; i++)
                    {
                        if (PivotEngine<TValue>.ValidateFilterValue(PivotUtils.ConvertToDouble(members[i]), useableOperator, value1, value2))
                        {
                            numberItems.Add(members[i]);
                        }
                    }
                    filterElement.Items = numberItems.ToArray();
                }
                var items = new List<Operators>(){ Operators.DoesNotBeginWith,
                                                    Operators.DoesNotContains, Operators.DoesNotEndsWith, Operators.DoesNotEquals, Operators.NotBetween};
                filterElement.Type = items.IndexOf(filterElement.Condition) > -1 && !filterElement.ShowNumberFilter ? FilterType.LabelOr : FilterType.And;
            }
            else
            {
                filterElement.ShowLabelFilter = false;
            }
        }
        /// <summary>
        /// Get the members filtered from the actual members
        /// </summary>
        /// <param name="members"> The Members as filtered members</param>
        /// <param name="operators">The Condition to filter the members</param>
        /// <param name="value1">The condition value to filter the members </param>
        /// <param name="value2">The condition value to filter the members</param>
        /// <returns></returns>
        private static string[] GetLabelFilterMembers(List<string> members, LabelOperators operators, string value1, string value2)
        {
            var tempMembers = new List<string>();
            for (int i = 0, count = members.Count; i < count; i++)
            {
                var member = members[i];
                if (value1 != null)
                {
                    switch (operators)
                    {
                        case LabelOperators.BeginWith:
                        case LabelOperators.DoesNotBeginWith:
                            if (member.ToLowerInvariant().StartsWith(value1.ToLowerInvariant(), StringComparison.Ordinal))
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        case LabelOperators.EndsWith:
                        case LabelOperators.DoesNotEndsWith:
                            if (Regex.IsMatch(member.ToLowerInvariant(), Regex.Escape(value1.ToLowerInvariant()) + "$"))
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        case LabelOperators.Contains:
                        case LabelOperators.DoesNotContains:
                            if (member.ToLowerInvariant().IndexOf(value1.ToLowerInvariant(), StringComparison.Ordinal) > -1)
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        case LabelOperators.GreaterThan:
                            if (string.Compare(member.ToLowerInvariant(), value1.ToLowerInvariant(), StringComparison.Ordinal) > 0)
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        case LabelOperators.GreaterThanOrEqualTo:
                            if (string.Compare(member.ToLowerInvariant(), value1.ToLowerInvariant(), StringComparison.Ordinal) >= 0)
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        case LabelOperators.LessThan:
                            if (string.Compare(member.ToLowerInvariant(), value1.ToLowerInvariant(), StringComparison.Ordinal) < 0)
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        case LabelOperators.LessThanOrEqualTo:
                            if (string.Compare(member.ToLowerInvariant(), value1.ToLowerInvariant(), StringComparison.Ordinal) <= 0)
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        case LabelOperators.Between:
                        case LabelOperators.NotBetween:
                            if (string.Compare(member.ToLowerInvariant(), value1.ToLowerInvariant(), StringComparison.Ordinal) >= 0 &&
                                string.Compare(member.ToLowerInvariant(), value2.ToLowerInvariant(), StringComparison.Ordinal) <= 0)
                            {
                                tempMembers.Add(member);
                            }
                            break;
                        default:
                            if (member.Equals(value1, StringComparison.OrdinalIgnoreCase))
                            {
                                tempMembers.Add(member);
                            }
                            break;
                    }
                }
            }
            return tempMembers.ToArray();
        }
    }
}
