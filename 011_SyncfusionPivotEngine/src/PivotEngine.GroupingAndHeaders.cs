/*
 * Builds derived grouping fields and wires them into the live axis lists, FieldMapping,
 * FormatSettings and GroupingFieldsInfo. A custom group inserts or refreshes one field beside its
 * base field. A date group replaces the source field with one field per date part. A number group
 * rewrites cached source values into range labels. GenerateHeaders then builds the row and column
 * header trees in parallel: GetIndexedHeaders walks row positions into valueMatrix one level at a
 * time, merging equal members and honouring ShowNoDataItems, empty headers and field filters.
 * UpdateHeaders rebuilds a filtered, drilled tree while counting scroll sizes, and
 * GenerateHeaderData flattens the column tree into level-by-column matrices.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// PivotEngine contains all the methods used to process particular type of data source.
    /// </summary>
    #pragma warning disable 
    public partial class PivotEngine<TValue>
    {
        /// <summary>
        /// Create the new field and update the field information in field list and field mapping.
        /// </summary>
        private void UpdateCustomGroupField(GroupSettings customGroup, string customFieldName)
        {
            //Grouping based on field name
            bool isTrue = false;
            // axisFields holds the live axis lists, so the Insert and assignment below change
            // DataSourceSettings directly. The order Rows, Columns, Values, Filters decides which
            // axis is handled first when the name appears on several.
            var axisFields = new List<List<FieldOptions>>();
            axisFields.Add(DataSourceSettings.Rows);
            axisFields.Add(DataSourceSettings.Columns);        
            axisFields.Add(DataSourceSettings.Values);
            axisFields.Add(DataSourceSettings.Filters);
            List<FieldOptions> allField = new List<FieldOptions>(this.DataSourceSettings.Rows)
                .Concat(this.DataSourceSettings.Columns)
                .Concat(this.DataSourceSettings.Values)
                .Concat(this.DataSourceSettings.Filters)
                .ToList();
            // Name matches are collected only when the group has no caption; their count numbers
            // the default caption. For example, two matches on a base field captioned Product give
            // the caption Product3.
            MatchCollection customFieldNames = string.IsNullOrEmpty(customGroup.Caption) ? Regex.Matches(customFieldName, CUSTOM_GROUP_REGEX, RegexOptions.CultureInvariant) : null;
            // The base field is found by removing the CUSTOM_GROUP_REGEX text from the group name
            // as a literal ordinal string, whereas the line above treats the same text as a
            // pattern.
            FieldOptions baseField = PivotUtils.GetFieldByName(allField, customGroup.Name.Replace(CUSTOM_GROUP_REGEX, string.Empty, StringComparison.Ordinal));
            // A non-null customField means the group field already exists on some axis; this
            // chooses between the insert branch and the refresh branch below.
            FieldOptions customField = PivotUtils.GetFieldByName(allField, customFieldName);
            foreach (List<FieldOptions> fields in axisFields)
            {
                // Once isTrue is set, later axes are skipped, so only the first axis holding the
                // base field gets the new field.
                if (!isTrue && fields.Count > 0)
                {
                    for (int innerIndex = 0; innerIndex < fields.Count; innerIndex++)
                    {
                        // First branch: the base field is on this axis and no group field exists
                        // yet.
                        if (fields[innerIndex].Name.Equals(customGroup.Name, StringComparison.Ordinal) && customField == null)
                        {
                            isTrue = true;
                            // An explicit group caption wins; otherwise the caption is the base
                            // caption, or the base name when the caption is empty, followed by the
                            // match count plus one.
                            string fieldCaption = string.IsNullOrEmpty(customGroup.Caption) ? ((string.IsNullOrEmpty(baseField.Caption) ? baseField.Name : baseField.Caption) + ((customFieldNames != null ? customFieldNames.Count : 0) + 1).ToString()) : (customGroup.Caption);
                            // Inserting at innerIndex puts the group field just before the base
                            // field and shifts the base field one place right. The break that
                            // follows keeps the loop from meeting the shifted base field again.
                            fields.Insert(innerIndex, CreateNewField(fields[innerIndex], customFieldName, fieldCaption));
                            Field field;
                            //Update calculated field member info
                            if (FieldList != null && FieldList.TryGetValue(customFieldName, out field))
                            {
                                // A field already known in FieldList has IsMembersFilled cleared,
                                // so its member list is flagged as stale.
                                field.IsMembersFilled = false;
                            }
                            // Both the group field and its base name map to the group name, so
                            // either can be traced back to the group.
                            GroupingFieldsInfo[customFieldName] = customGroup.Name;
                            GroupingFieldsInfo[customGroup.Name] = customGroup.Name;
                            break;
                        }
                        else if (fields[innerIndex].Name.Equals(customFieldName, StringComparison.Ordinal) && customField != null)
                        {
                            // Second branch: the group field is already on this axis. It is
                            // replaced by a fresh copy that keeps its own summary type instead of
                            // the default Count. It takes the settings caption when given,
                            // otherwise its old caption. isTrue is not set here, so later axes are
                            // still scanned.
                            fields[innerIndex] = CreateNewField(customField, customField.Name, string.IsNullOrEmpty(customGroup.Caption) ? customField.Caption : customGroup.Caption, customField.Type);
                            Field field;
                            //Update calculated field member info
                            if (FieldList != null && FieldList.TryGetValue(customFieldName, out field))
                            {
                                field.IsMembersFilled = false;
                            }
                            GroupingFieldsInfo[customFieldName] = customGroup.Name;
                            GroupingFieldsInfo[customGroup.Name] = customGroup.Name;
                            break;
                        }
                    }

                    if (isTrue)
                    {
                        break;
                    }
                }
            }

            // The format entry found under the base field's name is renamed to the group field's
            // name and appended to FormatSettings.
            FormatSettings formatSettings = PivotUtils.GetFieldByName(PivotUtils.GetDefinedItem(DataSourceSettings.FormatSettings, null), customGroup.Name);
            if (formatSettings != null)
            {
                formatSettings.Name = customFieldName;
                DataSourceSettings.FormatSettings.Add(formatSettings);
            }
        }

        /// <summary>
        /// Copies the display, icon, subtotal and drag flags of actualField into a new field. Type
        /// defaults to Count, which is what newly inserted group fields receive.
        /// </summary>
        private static FieldOptions CreateNewField(FieldOptions actualField, string fieldName, string caption, SummaryTypes type = SummaryTypes.Count)
        {
            return new FieldOptions()
            {
                Name = fieldName,
                Caption = caption,
                Type = type,
                ShowNoDataItems = actualField.ShowNoDataItems,
                BaseField = actualField.BaseField,
                BaseItem = actualField.BaseItem,
                ShowFilterIcon = actualField.ShowFilterIcon,
                ShowSortIcon = actualField.ShowSortIcon,
                ShowRemoveIcon = actualField.ShowRemoveIcon,
                ShowEditIcon = actualField.ShowEditIcon,
                ShowValueTypeIcon = actualField.ShowValueTypeIcon,
                ShowSubTotals = actualField.ShowSubTotals,
                AllowDragAndDrop = actualField.AllowDragAndDrop,
                ExpandAll = actualField.ExpandAll,
                GroupName = actualField.GroupName
            };
        }

        /// <summary>
        /// groupFields maps each new field name to a date part name such as Years or Months. The
        /// first axis holding dateGroup.Name loses that field, which is replaced at the same index
        /// by one field per key not already on any axis.
        /// </summary>
        private void UpdateDateGroupField(GroupSettings dateGroup, Dictionary<string, string> groupFields, GroupSettings groupField)
        {
            bool isTrue = false;
            var axisFields = new List<List<FieldOptions>>();
            axisFields.Add(DataSourceSettings.Rows);
            axisFields.Add(DataSourceSettings.Columns);
            axisFields.Add(DataSourceSettings.Values);
            axisFields.Add(DataSourceSettings.Filters);
            // Keys are walked backwards while each is inserted at the same index, so the fields
            // end up in key order: keys A, B, C are inserted as C, then B, then A, leaving A, B,
            // C.
            string[] groupKeys = groupFields.Keys.ToArray();
            foreach (List<FieldOptions> fields in axisFields)
            {
                if (!isTrue && fields.Count > 0)
                {
                    for (int innerIndex = 0; innerIndex < fields.Count; innerIndex++)
                    {
                        if (fields[innerIndex].Name == dateGroup.Name)
                        {
                            isTrue = true;
                            FieldOptions actualField = fields[innerIndex];
                            // The source field is removed before the snapshot below is taken, so a
                            // key equal to the source name is treated as absent and inserted
                            // again.
                            fields.RemoveAt(innerIndex);
                            // A copy, so the inserts below leave the list checked here unchanged.
                            List<FieldOptions> availableAxises = new List<FieldOptions>(DataSourceSettings.Rows);
                            availableAxises = availableAxises.Concat(DataSourceSettings.Columns)
                                .Concat(DataSourceSettings.Values)
                                .Concat(DataSourceSettings.Filters)
                                .ToList();
                            for (int groupIndex = groupKeys.Length - 1; groupIndex > -1; groupIndex--)
                            {
                                // Keys already present on any axis are skipped, which avoids
                                // duplicate fields when grouping is applied again.
                                if (PivotUtils.GetFieldByName(availableAxises, groupKeys[groupIndex]) == null)
                                {
                                    //Convert date to month,quarter and year format
                                    string actualCaption = string.IsNullOrEmpty(actualField.Caption) ? actualField.Name : actualField.Caption;
                                    // The caption becomes the Locale text for the part (or the
                                    // part's name), a space and the field caption in parentheses;
                                    // for example, Years with Order Date gives "Years (Order Date)".
                                    // The StartsWith check keeps a caption that already carries
                                    // the prefix from being wrapped twice.
                                    string group = (Locale.GetValueOrDefault(groupFields[groupKeys[groupIndex]]) ?? groupFields[groupKeys[groupIndex]]) + " (";
                                    actualCaption = actualCaption.StartsWith(group, StringComparison.Ordinal) ? actualCaption : group + actualCaption + ")";
                                    fields.Insert(innerIndex, CreateNewField(actualField, groupKeys[groupIndex], actualCaption));
                                    Field field;
                                    //Update calculated field member info
                                    if (FieldList != null && FieldList.TryGetValue(groupKeys[groupIndex], out field))
                                    {
                                        field.IsMembersFilled = false;
                                    }
                                    GroupingFieldsInfo[groupKeys[groupIndex]] = actualField.Name;
                                }
                            }

                            break;
                        }
                    }

                    if (isTrue)
                    {
                        break;
                    }
                }
            }

            // Settings are refreshed whether or not the date field was found; isTrue tells the
            // next method that the fields already sit on an axis.
            UpdateDateGroupFieldSettings(groupKeys, groupFields, groupField, isTrue);
        }

        /// <summary>
        /// For each date-part key, replaces its format entry with a DateTime pattern, skipping
        /// Quarters and QuarterYear. When the date field is on no axis, it also keeps the captions
        /// of the group fields and the source field in FieldMapping.
        /// </summary>
        private void UpdateDateGroupFieldSettings(string[] groupKeys, Dictionary<string, string> groupFields, GroupSettings groupInfo, bool dateGroupExist)
        {
            for (int groupIndex = groupKeys.Length - 1; groupIndex > -1; groupIndex--)
            {
                string group = groupFields[groupKeys[groupIndex]];
                // A null FormatSettings makes Count null, so the comparison is false and the loop
                // does not run. The break means only the first entry with the key's name is
                // removed.
                for (int formatIndex = 0; formatIndex < DataSourceSettings.FormatSettings?.Count; formatIndex++)
                {
                    if (this.DataSourceSettings.FormatSettings[formatIndex].Name.Equals(groupKeys[groupIndex], StringComparison.Ordinal))
                    {
                        this.DataSourceSettings.FormatSettings.RemoveAt(formatIndex);
                        break;
                    }
                }

                //Update format value
                if (group != "Quarters" && group != "QuarterYear")
                {
                    // The pattern is yyyy for Years, MMM for Months, d-MMM for Days, hh tt for
                    // Hours, :mm for Minutes and :ss for Seconds, and null for any other part. For
                    // example, 14:05 in an Hours field formats as "02 PM".
                    FormatSettings formatSettings = new FormatSettings()
                    {
                        Name = groupKeys[groupIndex],
                        Type = FormatType.DateTime,
                        Format = group == "Years" ? "yyyy" : (group == "Months" ? "MMM" : (group == "Days" ? "d-MMM" : (group == "Hours" ? "hh tt" : group == "Minutes" ? ":mm" : group == "Seconds" ? ":ss" : null)))
                    };
                    this.DataSourceSettings.FormatSettings.Add(formatSettings);
                }
                // Fields that were never placed on an axis are recorded in FieldMapping instead,
                // so they still get their framed captions.
                if (!dateGroupExist)
                {
                    FieldOptions field = PivotUtils.GetFieldByName(DataSourceSettings.FieldMapping, groupKeys[groupIndex]);
                    //Update field mapping info
                    string caption = FrameFieldCaption(groupFields, groupInfo, groupKeys[groupIndex]);
                    // The key equal to the group's own name is left out here and handled after the
                    // loop along with the source field.
                    if (groupKeys[groupIndex] != groupInfo.Name && field == null)
                    {
                        AddOrUpdateFieldMapping(groupKeys[groupIndex], groupFields, groupInfo, caption);
                    }
                    else if (groupKeys[groupIndex] != groupInfo.Name)
                    {
                        field.Caption = caption;
                    }
                }
            }

            //Update group field info
            if (!dateGroupExist)
            {
                // The source field gets a mapping entry only when none exists or the existing one
                // has an empty name; otherwise only its caption is refreshed.
                FieldOptions field = PivotUtils.GetFieldByName(DataSourceSettings.FieldMapping, groupInfo.Name);
                string caption = FrameFieldCaption(groupFields, groupInfo, groupInfo.Name);
                if (string.IsNullOrEmpty(field?.Name))
                {
                    AddOrUpdateFieldMapping(groupInfo.Name, groupFields, groupInfo, caption);
                }
                else
                {
                    field.Caption = caption;
                }
            }
        }

        /// <summary>
        /// Always appends a new mapping entry rather than looking for an existing one, and records
        /// the key under the group name in GroupingFieldsInfo.
        /// </summary>
        private void AddOrUpdateFieldMapping(string key, Dictionary<string, string> groupFields, GroupSettings groupInfo, string fieldCaption)
        {
            FieldOptions field = new FieldOptions()
            {
                Name = key,
                Caption = fieldCaption
            };
            this.DataSourceSettings.FieldMapping.Add(field);
            GroupingFieldsInfo[key] = groupInfo.Name;
        }

        /// <summary>
        /// Uses the same prefix rule as the date field captions, but starts from the group's
        /// caption, or its name when the caption is empty.
        /// </summary>
        private string FrameFieldCaption(Dictionary<string, string> groupFields, GroupSettings groupInfo, string key)
        {
            string fieldCaption = string.IsNullOrEmpty(groupInfo.Caption) ? groupInfo.Name : groupInfo.Caption;
            var title = (Locale.GetValueOrDefault(groupFields[key]) ?? groupFields[key]) + " (";
            return fieldCaption.StartsWith(title, StringComparison.Ordinal) ? fieldCaption : title + fieldCaption + ")";
        }

        /// <summary>
        /// Walks CastData in stored order and rewrites each row's numeric value into a label for a
        /// RangeInterval-wide range capped at maximumLength. Ranges count from StartingAt, or from
        /// the first (smallest) value without it: with an interval of 5, a cap of 100 and a start
        /// of 10, values 10 to 14 become "10-14" and 27 becomes "25-29".
        /// </summary>
        private void SetRangeValue(GroupSettings numberGroup, int maximumLength)
        {
            int? actualMinimum = null;
            // Registering the field in GroupedFields is what makes GetIndexedHeaders caption its
            // empty members with the GroupOutOfRange text.
            PivotUtils.AddOrUpdateItem(this.GroupedFields, numberGroup.Name, numberGroup.Name);
            int numberIndex = Fields.FindIndex(a => a == numberGroup.Name);
            for (int i = 0, count = CastData.Count; i < count; i++)
            {
                object data = CastData[i];
                object cellValue = GetHeaderValue(data, numberGroup.Name, numberIndex);
                if (data != null && cellValue != null)
                {
                    // Convert.ToInt32 rounds fractional values to the nearest even integer and
                    // throws for text that is not numeric.
                    int value = Convert.ToInt32(cellValue, System.Globalization.CultureInfo.InvariantCulture);
                    actualMinimum = actualMinimum ?? (string.IsNullOrEmpty(numberGroup.StartingAt) ? value : int.Parse(numberGroup.StartingAt, System.Globalization.CultureInfo.InvariantCulture));
                    int start = value - ((value - actualMinimum.Value) % numberGroup.RangeInterval);
                    int end = Math.Min(start + numberGroup.RangeInterval - 1, maximumLength);
                    // A range of width one, or one clamped down to a single number, is labelled
                    // with the number alone, such as "7".
                    SetHeaderValue(data, numberGroup.Name, numberIndex, start == end ? PivotUtils.ConvertToString(start) : start + "-" + end, true);
                }
            }
        }

        /// <summary>
        /// Returns true when val lies outside StartingAt or EndingAt; an empty bound leaves that
        /// side open. With bounds "10" and "50", 5 and 60 give true and 30 gives false. For date
        /// groups, val must be non-null and parse in the current culture. For other groups, val
        /// must be a boxed int or null, and null compares as inside.
        /// </summary>
        private static bool CheckRange(GroupSettings group, object val)
        {
            if (group.Type == GroupType.Date)
            {
                DateTime value = Convert.ToDateTime(val.ToString(), System.Globalization.CultureInfo.CurrentCulture);
                DateTime? start = !string.IsNullOrEmpty(group.StartingAt) ? PivotUtils.ConvertToDateTime(group.StartingAt) : (DateTime?)null;
                DateTime? end = !string.IsNullOrEmpty(group.EndingAt) ? PivotUtils.ConvertToDateTime(group.EndingAt) : (DateTime?)null;
                return (start != null && DateTime.Compare(value, (DateTime)start) < 0) || (end != null && DateTime.Compare(value, (DateTime)end) > 0);
            }
            else
            {
                string startField = string.IsNullOrEmpty(group.StartingAt) ? null : group.StartingAt;
                // Number bounds are parsed with the invariant culture and throw if the text is not
                // an integer.
                string endField = string.IsNullOrEmpty(group.EndingAt) ? null : group.EndingAt;
                return (startField != null && (int?)val < int.Parse(startField, System.Globalization.CultureInfo.InvariantCulture)) || (endField != null && (int?)val > int.Parse(endField, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        // Generates headers only for the row and column axis fields.
        private async Task GenerateHeaders(int[] filterMembers, bool valueFilter)
        {
            // Valid fields are resolved once on this thread, before the two tasks start, so both
            // tasks read fixed lists.
            List<FieldOptions> rows = GetValidFields(DataSourceSettings.Rows, false);
            List<FieldOptions> columns = GetValidFields(DataSourceSettings.Columns, false);
            List<FieldOptions> values = GetValidFields(DataSourceSettings.Values, false);
            // Row and column headers are built concurrently over the same CastData, and each task
            // writes only its own RowMembers or ColumnMembers. An axis with no fields, or no value
            // fields, gets an empty list. ShowNoDataItems on the axis's first field selects a copy
            // of the filterMembers argument instead of the instance list.
            await Task.WhenAll(new List<Task<List<AxisSet>>> {
                Task.Run(() => { List<AxisSet> rowHeaders = rows.Count == 0 || values.Count == 0 ? new List<AxisSet>() : GetIndexedHeaders(rows, CastData, 0, rows[0].ShowNoDataItems ? filterMembers.ToList() : this.filterMembers, "row", string.Empty, valueFilter); List<AxisSet> rowTask = rowHeaders; RowMembers = rowHeaders; return rowTask; }),
                Task.Run(() => { List<AxisSet> columnHeaders = columns.Count == 0 || values.Count == 0 ? new List<AxisSet>() : GetIndexedHeaders(columns, CastData, 0, columns[0].ShowNoDataItems ? filterMembers.ToList() : this.filterMembers, "column", string.Empty, valueFilter); List<AxisSet> columnTask = columnHeaders; ColumnMembers = columnHeaders; return columnTask; })
            });
        }

        /// <summary>
        /// position lists row indexes into valueMatrix for the current level. Rows sharing an
        /// ordinal for keys[keyIndex] merge into one AxisSet whose Index and IndexObject collect
        /// those rows, and the level is then handed to UpdateHeadersBySort with the remaining keys.
        /// </summary>
        private List<AxisSet> GetIndexedHeaders(List<FieldOptions> keys, List<object> data, int keyIndex, List<int> position, string axis, string parentMember, bool valueFilter = false)
        {
            var memberTree = new List<AxisSet>();
            if (keys != null && keys.Count > 0)
            {
                // keyPosition maps an ordinal's string form to its iterator, so repeated members
                // merge instead of producing duplicate headers.
                var keyPosition = new Dictionary<string, Iterator>();
                var field = keys[keyIndex];
                var dimension = this.FieldList[field.Name];
                var valueIndex = dimension.Index;
                var isValEmpty = false;
                var isDateType = this.FormatFields.ContainsKey(field.Name) && this.FormatFields[field.Name].Type.Equals(FormatType.DateTime);
                // Member mode is used when the field shows no-data items, or when a child level
                // received no positions. All dimension members then become candidates, and the
                // "null" member is dropped unless ShowHeaderWhenEmpty is set.
                var axisMembers = position.Count < 1 && keyIndex > 0 || field.ShowNoDataItems;
                List<string> membersCollection = new List<string>();
                if (axisMembers)
                {
                    List<string> memberCollection = new List<string>(dimension.Members.Keys);
                    membersCollection = memberCollection.Where(item => this.DataSourceSettings.ShowHeaderWhenEmpty || item != "null").ToList();
                    if (position.Count < 1)
                    {
                        isValEmpty = true;
                        position = new List<int>(new int[membersCollection.Count]);
                    }
                }
                // Empty values are recognised by the localized Null text, or "Null" when Locale
                // has none.
                var emptyText = Locale.GetValueOrDefault("Null") == null ? "Null" : Locale.GetValueOrDefault("Null");
                // Empty members of grouped fields are captioned with the GroupOutOfRange text, or
                // "OutOfRange"; other fields use the Null text.
                var outOfRange = this.GroupedFields.ContainsKey(field.Name) ? (Locale.GetValueOrDefault("GroupOutOfRange") == null ? "OutOfRange" : Locale.GetValueOrDefault("GroupOutOfRange")) : (Locale.GetValueOrDefault("Null") == null ? "Null" : Locale.GetValueOrDefault("Null"));
                var hasChild = keyIndex < keys.Count - 1;
                var fieldMembers = dimension.Members.Values.ToList();
                for (int i = 0, positionCount = position.Count; i < positionCount; i++)
                {
                    AxisSet member = new AxisSet() { HasChild = hasChild, Level = keyIndex, Axis = axis, ColSpan = 1 };
                    // Only the row pass writes rowMaxLevel, which keeps the deepest row level
                    // seen; UpdateHeaders adds it to column counts in tabular layout.
                    this.rowMaxLevel = axis == "row" && this.rowMaxLevel < keyIndex ? keyIndex : this.rowMaxLevel;
                    if (!field.ShowSubTotals)
                    {
                        member.ShowSubTotals = false;
                    }

                    int index = position[i];
                    int ordinal;
                    object value;
                    // In member mode, the first remaining entry is always taken; the removal
                    // further down moves the next member to the front for the following pass.
                    if (isValEmpty)
                    {
                        ordinal = dimension.Members[membersCollection[0]].Ordinal;
                        value = membersCollection[0];
                    }
                    else
                    {
                        // valueMatrix[row][field index] holds that row's member and its ordinal
                        // for this field.
                        ordinal = this.valueMatrix[index][valueIndex].Ordinal;
                        value = this.valueMatrix[index][valueIndex].Member;
                    }

                    // Date-time dimensions use ToString for their header text; other types go
                    // through PivotUtils.ConvertToString.
                    string headerValue = dimension.Type == "datetime" ? (value != null ? value.ToString() : null) : (value != null ? PivotUtils.ConvertToString(value) : null);
                    if (value == null || headerValue == emptyText)
                    {
                        if (!this.DataSourceSettings.ShowHeaderWhenEmpty)
                        {
                            // When an empty header is skipped at the last real position and unused
                            // members remain, i is set to -1 so the loop restarts at 0 over
                            // membersCollection.Count members. For example, 3 positions whose last
                            // is empty, with 2 unused members, give 2 further passes.
                            if (axisMembers && !isValEmpty && keyIndex > 0 && i + 1 == position.Count && membersCollection.Count > 0)
                            {
                                positionCount = membersCollection.Count;
                                isValEmpty = true;
                                i = -1;
                            }

                            continue;
                        }
                    }

                    if (value != null)
                    {
                        // Removing the shown member from membersCollection keeps the no-data pass
                        // from emitting it a second time.
                        membersCollection.Remove(headerValue);
                        member.ActualText = value;
                        member.FormattedText = headerValue;
                    }
                    else
                    {
                        // This branch only runs when ShowHeaderWhenEmpty is set, because null
                        // values are skipped above otherwise.
                        member.ActualText = outOfRange;
                        member.FormattedText = outOfRange;
                    }
                    // In member mode, a member stored in the field's filter info as mapping to
                    // itself is left out of the tree.
                    if (axisMembers && this.fieldBasedFilterInfo != null && this.fieldBasedFilterInfo.TryGetValue(field.Name, out FilterInfo filterInfo) && filterInfo.Member.TryGetValue(headerValue, out string excludedValue) && excludedValue == headerValue)
                    {
                        continue;
                    }
                    if (isDateType)
                    {
                        // Date members take their caption and date text from fieldMembers[ordinal
                        // - 1], so ordinals count from 1 in the order of dimension.Members.Values.
                        member = PivotEngine<TValue>.GetHeaderInfo(isDateType, value, headerValue, member, fieldMembers[ordinal - 1], outOfRange);
                    }
                    string identifier = PivotUtils.ConvertToString(ordinal);
                    // A row index is recorded only outside member mode, or when the index is in
                    // filterMembersPosition and the member comes from a real row; members made up
                    // for no-data display carry no rows.
                    bool values = !axisMembers || filterMembersPosition.ContainsKey(PivotUtils.ConvertToString(index)) && !isValEmpty;
                    // The first occurrence of an ordinal creates both the iterator and the member,
                    // which share the same Index and IndexObject. Rows added later through the
                    // iterator therefore show up on the member already in the tree.
                    if (!keyPosition.TryGetValue(identifier, out Iterator iterator))
                    {
                        keyPosition.Add(identifier, new Iterator() { Index = new List<int>(), IndexObject = new SortedList<int, int>() });
                        iterator = keyPosition[identifier];
                        member.Index = iterator.Index;
                        member.IndexObject = iterator.IndexObject;
                        if (values)
                        {
                            iterator.Index = new List<int>() { index };
                            member.Index = iterator.Index;
                            iterator.IndexObject[index] = index;
                            member.IndexObject = iterator.IndexObject;
                        }
                        // The AxisSet returned by UpdateValueSortInfo is the one added to the
                        // tree.
                        member = UpdateValueSortInfo(value, headerValue, member, dimension, ordinal, field.Name, keyIndex, parentMember, valueFilter);
                        memberTree.Add(member);
                    }
                    else if (values)
                    {
                        // A repeated ordinal only adds its row. SortedList.Add throws on a
                        // duplicate key, so a row index must not appear twice for the same
                        // ordinal.
                        var positions = iterator;
                        positions.Index.Add(index);
                        positions.IndexObject.Add(index, index);
                    }

                    // Same restart as above: after the last real position, any unused members of a
                    // no-data child level are processed in member mode.
                    if (axisMembers && !isValEmpty && keyIndex > 0 && i + 1 == position.Count && membersCollection.Count > 0)
                    {
                        isValEmpty = true;
                        positionCount = membersCollection.Count;
                        i = -1;
                    }
                }

                // Number-group sorting is decided per dimension from its id and type before the
                // level is sorted.
                bool number = IsNumberGroupSorting(dimension.Id, dimension.Type?.ToString());
                return UpdateHeadersBySort(field, dimension, memberTree, keys, data, keyIndex, axis, parentMember, axisMembers, isDateType, emptyText, number);
            }

            return memberTree;
        }

        /// <summary>
        /// ActualText keeps the raw value, FormattedText takes the date member's Caption and
        /// DateText its Name.
        /// </summary>
        private static AxisSet GetHeaderInfo(bool isDateType, object headerValue, string headerText, AxisSet member, Members dateMembers, string localeText)
        {
            member.ActualText = headerValue;
            member.FormattedText = dateMembers.Caption;
            member.DateText = dateMembers.Name;
            return member;
        }

        /// <summary>
        /// Copies into headers each framed header that passes ValidateFilteredHeaders, plus the
        /// grand sum, and recurses into drilled members that have children. Every kept header grows
        /// the scroll size: a row adds RowValuesLength plus one when values sit on the row axis, so
        /// 3 values on rows add 4. A column adds ColumnValuesLength, plus rowMaxLevel in tabular
        /// layout.
        /// </summary>
        private List<AxisSet> UpdateHeaders(List<AxisSet> framedHeaders, List<AxisSet> filteredHeaders, List<AxisSet> headers, string type)
        {
            for (int index = 0; index < framedHeaders.Count; index++)
            {
                var member = framedHeaders[index];
                if (PivotEngine<TValue>.ValidateFilteredHeaders(member, filteredHeaders, type, false) || member.Type == "grand sum")
                {
                    if (type == "row")
                    {
                        ScrollPageInfo.RowCount += ScrollPageInfo.RowValuesLength + (this.DataSourceSettings.ValueAxis == "row" ? 1 : 0);
                    }
                    else
                    {
                        ScrollPageInfo.ColumnCount += isTabular ? rowMaxLevel + ScrollPageInfo.ColumnValuesLength : ScrollPageInfo.ColumnValuesLength;
                    }

                    headers.Add(PivotUtils.FrameHeaderWithKeys(member, false, true));
                    // The copy's Members start empty and are only filled when the source member is
                    // drilled and has children; its children are filtered into a fresh list by the
                    // same rules.
                    headers[headers.Count - 1].Members = new List<AxisSet>();
                    if (member.HasChild && member.IsDrilled && member.Members.Count > 0)
                    {
                        headers[headers.Count - 1].Members = UpdateHeaders(member.Members, filteredHeaders, new List<AxisSet>(), type);
                    }
                }
            }

            return headers;
        }

        /// <summary>
        /// Header lists are refreshed from HeaderInfo first, and the axis is looked up from the
        /// field name when none is given. Position is the field's index among the valid fields of
        /// that axis; a field not found also reports 0, the same as the first field.
        /// </summary>
        private HeadersInfo GetHeadersInfo(string fieldName, string axis = null)
        {
            this.RowMembers = this.HeaderInfo.RowHeaders;
            this.ColumnMembers = this.HeaderInfo.ColumnHeaders;
            axis = string.IsNullOrEmpty(axis) ? GetAxisByFieldName(fieldName) : axis;
            List<FieldOptions> headerFields = GetValidFields(axis == "row" ? this.DataSourceSettings.Rows : this.DataSourceSettings.Columns, false);
            for (int index = 0; index < headerFields.Count; index++)
            {
                if (headerFields[index].Name == fieldName)
                {
                    return new HeadersInfo()
                    {
                        Axis = axis,
                        Fields = headerFields,
                        Headers = axis == "row" ? this.RowMembers : this.ColumnMembers,
                        Position = index
                    };
                }
            }

            return new HeadersInfo()
            {
                Axis = axis,
                Fields = headerFields,
                Headers = axis == "row" ? this.RowMembers : this.ColumnMembers,
                Position = 0
            };
        }

        /// <summary>
        /// Flattens the column tree depth-first. reformAxis gets one slot per leaf or subtotal
        /// column, and data and ColumnHeaders get one row per level with valueCount cells per slot.
        /// Children are placed before their parent, so a parent's subtotal column follows its
        /// children unless showSubTotalsAtTop is set.
        /// </summary>
        private void GenerateHeaderData(List<AxisSet> axis, Matrix<AxisSet> reformAxis, Matrix<Matrix<AxisSet>> data, int axisCount, int valueCount)
        {
            List<FieldOptions> columnHeaders = GetValidFields(this.DataSourceSettings.Columns, false);
            List<FieldOptions> valueSortMembers = GetValidFields(this.DataSourceSettings.Values, false);
            for (int index = 0, count = axis.Count; index < count; index++)
            {
                AxisSet item = axis[index];
                if (item.Members?.Count > 0)
                {
                    // With subtotals on top, children start one slot to the right, leaving the
                    // parent's slot free for its subtotal.
                    GenerateHeaderData(item.Members, reformAxis, data, this.showSubTotalsAtTop && item.ShowSubTotals ? axisCount + 1 : axisCount, valueCount);
                }
                bool isValid = true;
                // Without top subtotals, each item's slot is the next free one, taken from
                // reformAxis's current size.
                axisCount = this.showSubTotalsAtTop ? axisCount : reformAxis.Count();
                // A parent gets a slot of its own only when it, the report and the column subtotal
                // settings all allow subtotals.
                if (item.ShowSubTotals && this.DataSourceSettings.ShowSubTotals && this.DataSourceSettings.ShowColumnSubTotals)
                {
                    reformAxis[axisCount] = PivotUtils.FrameHeaderWithKeys(item, false, true);
                }
                else
                {
                    // Leaves always get a slot. A parent without a subtotal gets none, increments
                    // RemoveCount and is marked invalid for the value headers.
                    if (item.Members.Count <= 0)
                    {
                        reformAxis[showSubTotalsAtTop ? axisCount : reformAxis.Count()] = PivotUtils.FrameHeaderWithKeys(item, false, true);
                    }
                    else
                    {
                        ScrollPageInfo.RemoveCount++;
                        isValid = false;
                    }
                    // Without top subtotals, axisCount now points at the last slot filled.
                    axisCount = this.showSubTotalsAtTop ? axisCount : reformAxis.Count() - 1;
                }

                item.RowIndex = item.Level;
                // With axisCount 2 and valueCount 3, ColIndex is 2 * 3 + 3 = 9.
                item.ColIndex = axisCount * valueCount + valueCount;
                if (data[item.Level] == null)
                {
                    data[item.Level] = new Matrix<AxisSet>();
                    this.ColumnHeaders[item.Level] = new ContentMatrix<AxisSet>();
                }

                // The caption cell is the item's slot times valueCount plus valueCount, or plus 1
                // with top subtotals: slot 2 with 3 values gives 9, or 7 on top.
                int caption = axisCount * valueCount + (showSubTotalsAtTop ? 1 : valueCount);
                AxisSet clone = PivotUtils.FrameHeaderWithKeys(item, false, true);
                // Headers carrying a value-sort axis field that has a format entry are
                // re-formatted through that field's format.
                if (clone.ValueSort.TryGetValue("axis", out object val) && FormatFields.TryGetValue(val as string, out FormatSettings format))
                {
                    clone.FormattedText = GetFormattedValue(clone.ActualText, val as string).FormattedText;
                }
                // The same clone object is stored in both data and ColumnHeaders.
                data[item.Level][caption] = this.ColumnHeaders[item.Level][caption] = clone;
                data = UpdateValuesHeaders(columnHeaders, valueSortMembers, isValid, data, axisCount, valueCount, item);

                if (!this.enablePaging && !this.enableVirtualization)
                {
                    reformAxis[axisCount].Members = new List<AxisSet>();
                }

                if (this.showSubTotalsAtTop)
                {
                    // With top subtotals, the next item starts at the current slot count. After
                    // the last top-level item, reformAxisCount becomes slots times valueCount plus
                    // 1; for example, 4 slots and 2 values give 9.
                    axisCount = reformAxis.Count();
                    if (item.Level == 0 && index + 1 == count)
                    {
                        this.reformAxisCount = reformAxis.Count() * valueCount + 1;
                    }
                }
            }
        }
    }
}
