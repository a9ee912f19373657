/*
 * Rewrites the pivot engine's source rows so that grouped fields carry group values.
 * GenerateGroupData applies DataSourceSettings.GroupSettings one group at a time: it rewrites
 * every row of CastData in place for date, number or custom groups, then calls UpdateReport to
 * adjust the report's field lists, summary types and format settings. At the end it points Data
 * and Fields back at the rewritten rows. GetValue and GetValidDate turn one date cell into the
 * text for one date interval. For CSV sources, excluded columns are stripped from every row during
 * the first group's pass only. GroupedFields is filled at the end of UpdateReport, and later calls
 * check it to skip groups that were already applied.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Dynamic;
using System.Collections;
using Syncfusion.XlsIO;
using System.Globalization;

#endregion

namespace Syncfusion.Pivot.Engine
{
    public partial class PivotEngine<TValue>
    {
        #region GroupData
        /// <summary>
        /// Generates the group data
        /// </summary>
        private void GenerateGroupData()
        {
            // Positions of excluded CSV columns. The set stays empty unless the source is CSV with
            // ExcludeFields set, and an empty set turns off all column stripping below.
            HashSet<int> indexCollection = new HashSet<int>();
            List<string> tempFields = new List<string>();
            // Excluding fields only for case data source - CSV 

            if (PropHelper.DataType == DataType.CSV && Data != null && (Data as IList).Count > 0)
            {
                if (DataSourceSettings.ExcludeFields is { Length: > 0 })
                {
                    // tempFields becomes the field list without the excluded names. It replaces
                    // Fields only when at least one excluded position was collected.
                    tempFields = PivotUtils.CloneList(Fields);
                    // The first CSV row holds the header names, so each excluded name's position
                    // is looked up in that header row; a name the header lacks has no column to
                    // strip.
                    string[] fields = (Data as IList)[0] as string[];
                    for (int k = 0, n = DataSourceSettings.ExcludeFields.Length; k < n; k++)
                    {
                        var item = DataSourceSettings.ExcludeFields[k];
                        int position = Array.IndexOf(fields, item);
                        if (position > -1)
                        {
                            indexCollection.Add(position);
                        }
                        tempFields.Remove(item);
                    }

                    //Descending Order index collection for removing fields
                    indexCollection = new HashSet<int>(indexCollection.OrderByDescending(item => item));
                }
            }

            // Groups run in their listed order, and each pass rewrites every row before the next
            // group starts, so a later group reads the values an earlier one wrote.
            foreach (GroupSettings groupInfo in DataSourceSettings.GroupSettings)
            {
                // A group naming a field that is not in Fields ends the whole method. The
                // remaining groups, the rebuild of Data and the reset of IsGroupingUpdated are
                // then all skipped.
                if (Fields.IndexOf(groupInfo.Name) <= -1)
                {
                    return;
                }

                // Maps each generated date field name to its interval name; UpdateReport merges it
                // into GroupedFields.
                var groupFields = new Dictionary<string, string>();
                string customGroupFieldName = null;
                int index = Fields.FindIndex(a => a == groupInfo.Name);
                // Largest number seen so far in a range-grouped number field, or null until the
                // first non-null value.
                int? maximumLength = null;

                // Once UpdateReport has run for a date group, GroupedFields holds the field's own
                // name, because the last interval writes to that name. A repeated date group
                // therefore stops the method here.
                if (groupInfo.Type.Equals(GroupType.Date) && GroupedFields.ContainsKey(groupInfo.Name))
                {
                    return;
                }

                if (groupInfo.Type.Equals(GroupType.Number))
                {
                    // A number group is sorted before grouping when its field type is number or
                    // when it has not been grouped yet; otherwise the method returns.
                    if (GetFieldType(index).Equals("number", StringComparison.Ordinal) || !GroupedFields.ContainsKey(groupInfo.Name))
                    {
                        SortDataSet(groupInfo);
                    }
                    else
                    {
                        return;
                    }
                }

                if (indexCollection.Count > 0)
                {
                    // Rows lose their excluded columns below, so the field's position is taken
                    // from the reduced list. Fields is swapped to that list so that later IndexOf
                    // lookups match the shortened rows.
                    index = tempFields.FindIndex(a => a == groupInfo.Name);
                    Fields = tempFields;
                }

                for (int j = 0, n = CastData.Count; j < n; j++)
                {
                    object data = CastData[j];

                    // Removing excluded fields - CSV 
                    if (indexCollection.Count > 0)
                    {
                        // Example: header A,B,C,D with B and D excluded gives positions 3 then 1.
                        // Row a,b,c,d becomes a,b,c after removing position 3, then a,c after
                        // removing position 1. The short array is written back into CastData, so
                        // later code and later groups read it.
                        var list = (data as string[]).ToList();

                        foreach (var item in indexCollection)
                        {
                            list.RemoveAt(item);
                        }

                        data = CastData[j] = list.ToArray();
                    }

                    //Getting header value
                    var headerValue = GetHeaderValue(data, groupInfo.Name, index);

                    //Grouping for the Date columns
                    if (headerValue != null && groupInfo.Type.Equals(GroupType.Date) && DateTime.TryParse(
                            headerValue.ToString(),
                            CultureInfo.CurrentCulture,
                            DateTimeStyles.None,
                            out _) && groupInfo.GroupInterval.Count > 0)
                    {
                        // Each interval writes to a field named with that interval's suffix,
                        // except the last interval, which overwrites the original field. Example:
                        // intervals Years then Months on field Order write the year text to
                        // Order_date_group_years and the month text to Order itself.
                        for (int k = 0; k < groupInfo.GroupInterval.Count; k++)
                        {
                            DateGroup type = groupInfo.GroupInterval[k];

                            string fieldName = k == groupInfo.GroupInterval.Count - 1
                                                   ? groupInfo.Name
                                                   : groupInfo.Name
                                                     + (type.Equals(DateGroup.Years)
                                                            ? "_date_group_years"
                                                            : type.Equals(DateGroup.Quarters)
                                                                  ? "_date_group_quarters"
                                                                  : type.Equals(DateGroup.QuarterYear)
                                                                        ? "_date_group_quarterYear"
                                                                        : type.Equals(DateGroup.Months)
                                                                              ? "_date_group_months"
                                                                              : type.Equals(DateGroup.Days)
                                                                                    ? "_date_group_days"
                                                                                    : type.Equals(DateGroup.Hours)
                                                                                          ? "_date_group_hours"
                                                                                          : type.Equals(DateGroup.Minutes)
                                                                                                ? "_date_group_minutes"
                                                                                                : type.Equals(DateGroup.Seconds) ? "_date_group_seconds" : string.Empty);

                            if (!string.IsNullOrEmpty(fieldName))
                            {
                                // Fields.IndexOf gives the generated field's column. The value
                                // comes from GetValue, which is null when CheckRange reports true
                                // for the cell.
                                SetHeaderValue(
                                    data,
                                    fieldName,
                                    Fields.IndexOf(fieldName),
                                    GetValue(type, groupInfo, headerValue),
                                    true);

                                PivotUtils.AddOrUpdateItem(
                                    groupFields,
                                    fieldName,
                                    groupInfo.GroupInterval[k].ToString());
                            }
                        }
                    }
                    else if (groupInfo.Type.Equals(GroupType.Number))
                    {
                        // Number cells are converted to Int32 with the invariant culture, and a
                        // cell for which CheckRange reports true is stored as null.
                        headerValue = headerValue != null ? Convert.ToInt32(headerValue, CultureInfo.InvariantCulture) : null;

                        headerValue = CheckRange(groupInfo, headerValue) ? null : headerValue;

                        SetHeaderValue(data, groupInfo.Name, index, headerValue, true);

                        // With a range interval, the largest value is kept as the end of the last
                        // range.
                        if (groupInfo.RangeInterval > 0 && headerValue != null)
                        {
                            if ((int?)headerValue > maximumLength || !maximumLength.HasValue)
                            {
                                maximumLength = (int?)headerValue;
                            }
                        }
                    }
                    else if (groupInfo.Type.Equals(GroupType.Custom) && groupInfo.CustomGroups != null && groupInfo.CustomGroups.Count > 0 && headerValue != null)
                    {
                        // The custom field name is the group name plus CUSTOM_GROUP_REGEX.
                        // GroupingFieldsInfo maps both that name and the original field back to
                        // the original name.
                        string customGroupFieldName1 = groupInfo.Name + CUSTOM_GROUP_REGEX;
                        string groupName = null;
                        for (int groupCount = 0; groupCount < groupInfo.CustomGroups.Count; groupCount++)
                        {
                            CustomGroups customGroup = groupInfo.CustomGroups[groupCount];
                            // Only custom groups with at least two items take part, and the result
                            // is rewritten after each one.
                            if (customGroup.Items != null && customGroup.Items.Length > 1)
                            {
                                customGroupFieldName = customGroupFieldName1;
                                GroupingFieldsInfo[groupInfo.Name] = groupInfo.Name;
                                GroupingFieldsInfo[customGroupFieldName] = groupInfo.Name;
                                // A member gets its group's own name, or else the locale's Group
                                // text followed by the group's position; without a Group locale
                                // entry, plain Group is used with no number. For a non-member, the
                                // name set by an earlier matching group is kept, otherwise the
                                // cell's own text is used. Example: groups {a,b} and {c,d}: c
                                // first gets "c" and then the second group's name, while a keeps
                                // the first group's name.
                                groupName = customGroup.Items.Contains(headerValue)
                                                ? !string.IsNullOrEmpty(customGroup.GroupName) ? customGroup.GroupName : (Locale.GetValueOrDefault("Group") == null ? "Group" : Locale.GetValueOrDefault("Group") + " " + groupCount.ToString())
                                                : !string.IsNullOrEmpty(groupName) && !groupName.Equals(headerValue.ToString()) ? groupName : PivotUtils.ConvertToString(headerValue);
                                SetHeaderValue(data, customGroupFieldName1, Fields.IndexOf(customGroupFieldName1), groupName, true);
                            }
                        }
                    }
                }

                //To avoid removing Exclude fields after the first group field applied
                indexCollection = new HashSet<int>();

                // member field to be created and added to field list
                UpdateReport(groupInfo, groupFields, customGroupFieldName, maximumLength ?? 0, groupInfo);
            }

            // Data is rebuilt from the rewritten rows: as a list for plain objects and arrays, or
            // as the DataTable behind the views for DataRowView rows. CastData[0] is read without
            // a count check, so CastData must hold at least one row here.
            if (CastData[0] is not DataRowView)
            {
                Data = new List<object>(CastData);
            }
            else
            {
                Data = (CastData[0] as DataRowView).DataView.Table;
            }

            // Adding the excluded field as string[] - CSV 
            if (CastData[0] is string[])
            {
                (Data as List<object>).Insert(0, Fields.ToArray());
            }

            // For ExpandoObject and DynamicObject rows, the field list is rebuilt from the first
            // row's members after grouping.
            if (CastData[0] is ExpandoObject)
            {
                List<object> dynamicList = new List<object>();
                dynamicList.Add(CastData[0]);
                Fields = (DataUtil.GetColumnType(dynamicList, true, null)).Select<KeyValuePair<string, Type>, string>(item => item.Key).ToList();
            }

            else if (CastData[0] is DynamicObject)
            {
                Fields = PivotUtils.GetDynamicDataType(CastData[0] as DynamicObject).Select(item => item.Key).ToList();
            }
            else
            {
                Fields = Fields;
            }

            // This is reached only when every group ran to the end; an early return above leaves
            // the flag unchanged.
            IsGroupingUpdated = false;
        }

        /// <summary>
        /// Builds the text one date interval shows for a cell. The cell is parsed with the current
        /// culture, parts not taken from the cell are filled from today's date, and every interval
        /// returns null when CheckRange reports true for the cell.
        /// </summary>
        private object GetValue(DateGroup type, GroupSettings dateGroup, object currentValue)
        {
            DateTime sourceDate = System.Convert.ToDateTime(currentValue.ToString(), CultureInfo.CurrentCulture);
            DateTime currentDate = DateTime.Now.Date;

            bool canSet = CheckRange(dateGroup, currentValue);
            switch (type)
            {
                // Keeps the source year with today's month and day; GetValidDate repairs the
                // string when that day does not exist in that year.
                case DateGroup.Years:
                    if (!canSet)
                    {
                        return GetValidDate(
                            sourceDate.Year + "-" + currentDate.Month + "-" + currentDate.Day, type);
                    }

                    return null;
                // (Month + 2) / 3 is integer division, so months 1 to 3 give 1 and month 5 gives 7
                // / 3 = 2. The quarter is appended to the locale's Quarters text, or to "Quarter "
                // without that entry; QuarterYear adds the locale's Of text (or "of") and the year.
                case DateGroup.Quarters:
                    if (!canSet)
                    {
                        return (Locale.GetValueOrDefault("Quarters") ?? "Quarter ") + (int)Math.Ceiling(decimal.Parse(((sourceDate.Month + 2) / 3).ToString(), NumberStyles.Any, CultureInfo.InvariantCulture));
                    }

                    return null;
                case DateGroup.QuarterYear:
                    if (!canSet)
                    {
                        return (Locale.GetValueOrDefault("Quarters") ?? "Quarter ") + (int)Math.Ceiling(decimal.Parse(((sourceDate.Month + 2) / 3).ToString(), NumberStyles.Any, CultureInfo.InvariantCulture)) + " " + (Locale.GetValueOrDefault("Of") ?? "of") + " " + sourceDate.Year;
                    }

                    return null;
                // Keeps the source month with today's year and day. Example: today's day 31 with
                // source month 4 does not parse, and GetValidDate turns the day into 1.
                case DateGroup.Months:
                    if (!canSet)
                    {
                        return GetValidDate(
                            currentDate.Year + "-" + sourceDate.Month + "-" + currentDate.Day, type);
                    }

                    return null;
                // Keeps the source month and day with today's year, so only a day missing from
                // today's year needs GetValidDate.
                case DateGroup.Days:
                    if (!canSet)
                    {
                        return GetValidDate(
                            currentDate.Year + "-" + sourceDate.Month + "-" + sourceDate.Day, type);
                    }

                    return null;
                // Hours, Minutes and Seconds return a year-month-day,h:m:s string on today's date
                // with only the one source part set. For example, source hour 14 gives ",14:0:0"
                // after the date. These strings are not passed through GetValidDate.
                case DateGroup.Hours:
                    if (!canSet)
                    {
                        return currentDate.Year + "-" + currentDate.Month + "-" + currentDate.Day + ","
                               + sourceDate.Hour + ":" + 0 + ":" + 0;
                    }

                    return null;
                case DateGroup.Minutes:
                    if (!canSet)
                    {
                        return currentDate.Year + "-" + currentDate.Month + "-" + currentDate.Day + "," + 0 + ":"
                               + sourceDate.Minute + ":" + 0;
                    }

                    return null;
                case DateGroup.Seconds:
                    if (!canSet)
                    {
                        return currentDate.Year + "-" + currentDate.Month + "-" + currentDate.Day + "," + 0 + ":" + 0
                               + ":" + sourceDate.Second;
                    }

                    return null;
                // Any other interval passes the cell through unchanged.
                default:
                    return currentValue;
            }
        }

        /// <summary>
        /// Returns the string unchanged when it parses with the current culture; otherwise it
        /// splits it on hyphens into year, month and day parts.
        /// </summary>
        private static object GetValidDate(object currentDate, DateGroup groupType)
        {
            string currentSetDate = currentDate.ToString();
            if (currentDate != null && DateTime.TryParse(
                currentSetDate,
                CultureInfo.CurrentCulture,
                DateTimeStyles.None,
                out _))
            {
                return currentDate;
            }

            var dateSplitted = currentSetDate.Split("-", StringSplitOptions.None);

            // For Years, Quarters and Months the day becomes 1, which every month has, so the
            // year that Years shows is kept. For other intervals, month 2 gets the fixed year 2020
            // with the day kept, and any other month is left as is.
            if ((groupType == DateGroup.Years) || (groupType == DateGroup.Quarters) || (groupType == DateGroup.Months))
            {
                dateSplitted[2] = "1";
            }
            else
            {
                dateSplitted[0] = dateSplitted[1] == "2" ? "2020" : dateSplitted[0];
            }

            return string.Join("-", dateSplitted);
        }

        /// <summary>
        /// Applies one finished group to the report settings, then records its generated date
        /// fields in GroupedFields, which GenerateGroupData checks to skip groups already applied.
        /// </summary>
        private void UpdateReport(
            GroupSettings groupInfo,
            Dictionary<string, string> groupFields,
            string customGroupFieldName,
            int maximumLength,
            GroupSettings groupField)
        {
            if (groupInfo.Type.Equals(GroupType.Date))
            {
                UpdateDateGroupField(groupInfo, groupFields, groupField);
            }
            else if (groupInfo.Type.Equals(GroupType.Number) && groupInfo.RangeInterval > 0)
            {
                // SetRangeValue receives the largest value kept during the pass, or 0 when none
                // was kept.
                SetRangeValue(groupInfo, maximumLength);
                List<List<FieldOptions>> fieldsList = new List<List<FieldOptions>>();

                fieldsList.Add(DataSourceSettings.Rows);
                fieldsList.Add(DataSourceSettings.Columns);
                fieldsList.Add(DataSourceSettings.Values);
                fieldsList.Add(DataSourceSettings.Filters);

                // Only the first of rows, columns, values and filters that holds the field is
                // changed. Its summary becomes Count and its field-list entry is flagged to refill
                // members, and the loop ends there whether or not that entry exists.
                foreach (List<FieldOptions> fields in fieldsList)
                {
                    FieldOptions field = PivotUtils.GetFieldByName(fields, groupInfo.Name);

                    if (field != null)
                    {
                        field.Type = SummaryTypes.Count;

                        Field fieldListInfo;
                        if (FieldList == null || !FieldList.TryGetValue(groupInfo.Name, out fieldListInfo))
                        {
                            break;
                        }

                        fieldListInfo.IsMembersFilled = false;
                        break;
                    }
                }

                // Only the first format setting whose name matches the field exactly is removed;
                // later duplicates stay.
                for (int i = 0, n = DataSourceSettings.FormatSettings?.Count ?? 0; i < n; i++)
                {
                    if (DataSourceSettings.FormatSettings[i].Name.Equals(groupInfo.Name, StringComparison.Ordinal))
                    {
                        DataSourceSettings.FormatSettings.RemoveAt(i);
                        break;
                    }
                }
            }
            else if (groupInfo.Type.Equals(GroupType.Custom) && !string.IsNullOrEmpty(customGroupFieldName))
            {
                UpdateCustomGroupField(groupInfo, customGroupFieldName);
            }

            // Entries are copied into GroupedFields one by one, and existing keys are updated
            // rather than duplicated.
            for (int g = 0; g < groupFields.Keys.Count; g++)
            {
                var item = groupFields.ElementAt(g);
                PivotUtils.AddOrUpdateItem(GroupedFields, item.Key, item.Value);
            }
        }
        #endregion
    }
}
