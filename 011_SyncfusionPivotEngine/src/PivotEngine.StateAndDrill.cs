/*
 * Holds the engine's shared state for one data source and applies small changes to it in place.
 * Edited records arrive as ExpandoObjects, are converted to TValue and written back by position
 * into the working cache and, when the shapes line up, into the caller's Data as well.
 * GetCloneData copies single records, SortDataSet reorders CastData by a range-grouped field, and
 * GetDateFilterMembers keeps members that match a date operator. With paging or virtualization on,
 * OnDrill walks the stored header tree through PerformDrillUpDown, which adjusts ScrollPageInfo
 * counts, then copies the result into HeaderInfo before UpdateEngine; otherwise it rebuilds the
 * whole table.
 */
namespace Syncfusion.Pivot.Engine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Dynamic;
    using System.Globalization;
    using System.Reflection;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Text.Json;
    using System.Text.RegularExpressions;

    public partial class PivotEngine<TValue>
    {
        #region Internal Properties

        internal Dictionary<string, string> Locale { get; set; }
        internal Dictionary<string, Field> SavedFieldList { get; set; }
        internal DataOptions DataSourceSettings { get; set; }

        /// <summary>
        /// ModifyData writes edits into this list instead of CastData when allowDataCompression is
        /// on.
        /// </summary>
        internal List<object> UncompressedData { get; set; }
        internal List<string> Fields { get; set; }

        internal Dictionary<string, Field> FieldList { get; set; }

        internal Matrix<Matrix<AxisSet>> PivotValues { get; set; }

        internal Matrix<Matrix<AxisSet>> TabularPivotValues { get; set; }

        internal double[][] AggregateValueMatrix { get; set; }

        internal List<AxisSet> RowMembers { get; set; }

        internal List<AxisSet> ColumnMembers { get; set; }

        internal Matrix<ContentMatrix<AxisSet>> ColumnHeaders { get; set; }

        /// <summary>
        /// PerformDrillUpDown raises and lowers its RowCount and ColumnCount as headers expand and
        /// collapse, and OnDrill copies those counts into HeaderInfo.
        /// </summary>
        internal PageInfo ScrollPageInfo { get; set; }

        /// <summary>
        /// OnDrill replaces the row or column header list here with the drilled tree, along with
        /// both header counts.
        /// </summary>
        internal HeaderCollection HeaderInfo { get; set; }

        internal PageSettings PageSettings { get; set; }

        internal bool EnableValueSorting { get; set; }

        internal bool IsEngineUpdated { get; set; }

        internal bool IsGroupingUpdated { get; set; }

        internal bool IsValueHasAdvancedAggregate { get; set; }
        internal bool IsDataCompressed { get; set; }
        #endregion

        #region Internal Methods

        /// <summary>
        /// indexObject maps each edited record's key to its position in the data; its keys are
        /// taken in ascending order and paired by rank with modifiedData, so the i-th smallest key
        /// belongs to the i-th converted record.
        /// </summary>
        private void ModifyData(List<ExpandoObject> modifiedData, SortedList<int, int> indexObject)
        {
            if (modifiedData.Count > 0)
            {
                // With compression on, edits go to the uncompressed copy so positions match the
                // raw record order.
                List<object> cacheData = allowDataCompression ? this.UncompressedData : this.CastData;
                List<int> updatedData = indexObject.Keys.ToList();
                var modifiedList = GetEventArgsData(modifiedData, true);
                List<TValue> newData = modifiedList;
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(TValue));
                if (newData.Count > 0)
                {
                    // Walks from the last key to the first, and skips any key whose rank has no
                    // converted record when fewer records come back than keys.
                    for (int i = updatedData.Count - 1; i >= 0; i--)
                    {
                        if (newData.Count > i)
                        {
                            var index = indexObject[updatedData[i]];
                            if (Data is DataTable)
                            {
                                // A DataTable gets a fresh row filled column by column from the
                                // TValue properties with matching names, which then replaces the
                                // old row at the same position.
                                var dr = (this.Data as DataTable).NewRow();
                                foreach (PropertyDescriptor property in properties)
                                {
                                    dr[property.Name] = property.GetValue(newData[i]);
                                }

                                (this.Data as DataTable).Rows.RemoveAt(index);
                                (this.Data as DataTable).Rows.InsertAt(dr, index);
                                // Rebinds the local cache to the table's current default view rows
                                // after the swap.
                                cacheData = (this.Data as DataTable).DefaultView.Cast<object>().ToList();
                            }
                            else
                            {
                                // Row arrays are rebuilt as strings, one per TValue property in
                                // descriptor order; null values stay null rather than becoming
                                // text.
                                if (cacheData[0] is string[])
                                {
                                    List<string> drColl = new List<string>();
                                    foreach (PropertyDescriptor property in properties)
                                    {
                                        var value = property.GetValue(newData[i]);
                                        drColl.Add(value != null ? value.ConvertToString() : null);
                                    }
                                    cacheData[index] = drColl.ToArray();
                                    // Only when Data's runtime type is List<string[]> and it holds
                                    // exactly one more entry than the cache is the source also
                                    // written, and then at index + 1, so source entry 0 is never
                                    // overwritten.
                                    if (typeof(List<string[]>) == (this.Data as dynamic).GetType() && (this.Data as IList)?.Count == cacheData.Count + 1)
                                    {
                                        (this.Data as IList)[index + 1] = drColl.ToArray();
                                    }
                                }
                                else
                                {
                                    cacheData[index] = newData[i];
                                    // The edited object also goes into the caller's list only when
                                    // Data has the same runtime type as List<TValue> and the same
                                    // length as the cache, so that positions match one to one.
                                    if (newData.GetType() == (this.Data as dynamic).GetType() && (this.Data as IList)?.Count == cacheData.Count)
                                    {
                                        (this.Data as IList)[index] = newData[i];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// index is used only for DataRowView input, where it picks the row's position in the
        /// copied table's default view.
        /// </summary>
        private object GetCloneData(object data, int index)
        {
            if (data is string[])
            {
                // Array Clone is shallow, but string elements can't be changed in place, so the
                // copy is independent.
                return (data as string[]).Clone();
            }

            if (data is DataRowView)
            {
                // Copies the whole table on every call to detach the row from the source, so cost
                // grows with table size.
                return (data as DataRowView).DataView.Table.Copy().DefaultView.Cast<object>().ToList()[index];
            }

            // Needs TValue to have a public parameterless constructor; Activator.CreateInstance<T>
            // throws otherwise. Only the names in Fields are copied, and any other members keep
            // their default values.
            object singleObject = Activator.CreateInstance<TValue>();
            foreach (string field in this.Fields)
            {
                var value = this.GetHeaderValue(data, field, 0);
                this.SetHeaderValue(singleObject, field, 0, value, true);
            }

            return singleObject;
        }

        private void SortDataSet(GroupSettings dateGroup)
        {
            // Sorting happens only for range groups with a positive interval; any other setting
            // leaves CastData in its current order.
            if (dateGroup.RangeInterval > 0)
            {
                string fieldName = dateGroup.Name;
                // Returns -1 when the field is not in Fields; only the string[] branch indexes
                // with it directly.
                int fieldPosition = this.Fields.FindIndex(delegate (string field){return field == fieldName;});
                if (this.Data is DataTable)
                {
                    DataView cacheView = (this.Data as DataTable).DefaultView;
                    // Sets the sort on the table's shared DefaultView, so the new order stays on
                    // the table after this call.
                    cacheView.Sort = fieldName;
                    this.CastData = cacheView.Cast<object>().ToList();
                }
                else if (CastData[0] is ExpandoObject)
                {
                    this.CastData = this.CastData.OrderBy(item => ((IDictionary<string, object>)(item as dynamic))[fieldName]).ToList();
                }
                else if (CastData[0] is DynamicObject)
                {
                    this.CastData = this.CastData.OrderBy(item => DataUtil.GetDynamicValue(item as DynamicObject, fieldName)).ToList();
                }
                else if (CastData[0] is string[])
                {
                    // Text cells are compared as numbers, so "9" sorts before "10", which plain
                    // string order would reverse.
                    this.CastData = this.CastData.OrderBy(item => PivotUtils.ConvertToDouble(((string[])(item as dynamic))[fieldPosition])).ToList();
                }
                else
                {
                    this.CastData = this.CastData.OrderBy(item => this.GetHeaderValue(item as dynamic, fieldName, fieldPosition)).ToList();
                }
            }
        }

        /// <summary>
        /// Members are parsed with ConvertToDateTime. When value1 is null nothing matches and an
        /// empty array is returned.
        /// </summary>
        private string[] GetDateFilterMembers(List<string> members, string name, DateOperators operators, DateTime? value1, DateTime? value2)
        {
            List<string> filteredMembers = new List<string>();
            for (int i = 0; i < members.Count; i++)
            {
                string member = members[i];
                DateTime memberValue = member.ConvertToDateTime();
                if (value1.HasValue)
                {
                    switch (operators)
                    {
                        // After and Before are strict, so a member equal to value1 is dropped; the
                        // OrEqualTo variants keep it.
                        case DateOperators.After:
                            if (DateTime.Compare(memberValue, value1.Value) <= 0)
                            {
                                continue;
                            }

                            filteredMembers.Add(member);
                            break;
                        case DateOperators.AfterOrEqualTo:
                            if (DateTime.Compare(memberValue, value1.Value) < 0)
                            {
                                continue;
                            }

                            filteredMembers.Add(member);
                            break;
                        case DateOperators.Before:
                            if (DateTime.Compare(memberValue, value1.Value) >= 0)
                            {
                                continue;
                            }

                            filteredMembers.Add(member);
                            break;
                        case DateOperators.BeforeOrEqualTo:
                            if (DateTime.Compare(memberValue, value1.Value) > 0)
                            {
                                continue;
                            }

                            filteredMembers.Add(member);
                            break;
                        case DateOperators.Between:
                        // Both operators return the members inside the inclusive range from value1
                        // to value2 (ApplyLabelFilter makes NotBetween a LabelOr filter, which
                        // excludes them), and both need value2 to be set, since reading Value on a
                        // null DateTime? throws InvalidOperationException.
                        case DateOperators.NotBetween:
                            if (DateTime.Compare(memberValue, value1.Value) < 0 ||
                                DateTime.Compare(memberValue, value2.Value) > 0)
                            {
                                continue;
                            }

                            filteredMembers.Add(member);
                            break;
                        // Any other operator tests equality. Member and value1 are rendered in the
                        // same invariant pattern, then through the field's own formatting, and
                        // they match when the formatted texts are equal, so only the parts the
                        // field's format keeps decide the match.
                        default:
                            var value1Formatted = value1.Value.ToString("dd MMMM yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
                            string formattedValue =
                                memberValue.ToString("dd MMMM yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
                            var formattedMem = this.GetFormattedValue(formattedValue, name).FormattedText;
                            if (formattedMem == this.GetFormattedValue(value1Formatted, name).FormattedText)
                            {
                                filteredMembers.Add(member);
                            }

                            break;
                    }
                }
            }

            return filteredMembers.ToArray();
        }

        internal async Task OnDrill(DrilledItem drilledItem, DataOptions dataSourceSettings, bool enablePagingOrVirtualization)
        {
            // In tabular layout without paging or virtualization the row level depth is reset
            // before the full rebuild below recomputes it.
            if (!this.enableVirtualization && !this.enablePaging && this.isTabular)
            {
                this.rowMaxLevel = 0;
            }

            // The incoming drill state replaces the stored one; null becomes an empty list so
            // later loops need no null check.
            this.DataSourceSettings.DrilledMembers = dataSourceSettings.DrilledMembers ?? new List<DrillOptions>();
            if (enablePagingOrVirtualization)
            {
                // The string list of drilled items must be rebuilt before header generation so the
                // new drill state is used.
                this.GenerateDrillCollection();
                this.isExpandAll = dataSourceSettings.ExpandAll;
                HeadersInfo headersInfo = this.GetHeadersInfo(drilledItem.FieldName, drilledItem.Axis);
                // PerformDrillUpDown changes the header list in place and updates ScrollPageInfo,
                // so the counts copied next already include the drill.
                this.PerformDrillUpDown(headersInfo.Headers, drilledItem, headersInfo.Fields, headersInfo.Position, 0);
                this.HeaderInfo.RowHeadersCount = this.ScrollPageInfo.RowCount;
                this.HeaderInfo.ColumnHeadersCount = this.ScrollPageInfo.ColumnCount;
                if (headersInfo.Axis == "row")
                {
                    this.HeaderInfo.RowHeaders = headersInfo.Headers;
                }
                else
                {
                    this.HeaderInfo.ColumnHeaders = headersInfo.Headers;
                }

                this.UpdateEngine();
            }
            else
            {
                await this.GenerateTableInfo(null, false);
            }
        }

        private List<AxisSet> PerformDrillUpDown(List<AxisSet> headers, DrilledItem drilledItem, List<FieldOptions> fields, int position, int currentPosition)
        {
            // Falls back to "." when no header delimiter is set; it is used as a regex character
            // class, so every character in it acts as a separator.
            this.DataSourceSettings.ValueSortSettings.HeaderDelimiter = this.DataSourceSettings.ValueSortSettings.HeaderDelimiter ?? ".";

            for (int i = 0; i < headers.Count; i++)
            {
                // position is the drilled field's level; the method descends one level per
                // recursion until currentPosition reaches it.
                if (position == currentPosition)
                {
                    // Turns the stored level path into the client's form: with delimiter "." and
                    // no item delimiter, "A.B" becomes "A**B". Runs of separators collapse into
                    // one.
                    var levelNames = string.Join(drilledItem.Delimiter ?? "**", Regex.Split(headers[i].ValueSort["levelName"].ConvertToString(), "[" + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + "]+", RegexOptions.CultureInvariant).ToList());
                    if (drilledItem.MemberName == levelNames)
                    {
                        if (drilledItem.Action == "down")
                        {
                            headers[i].IsDrilled = true;
                            // Builds child headers only from the rows under this header's Index,
                            // at the next field level, with the member path changed back to the
                            // header delimiter.
                            headers[i].Members = this.GetIndexedHeaders(fields, this.CastData, position + 1, headers[i].Index, drilledItem.Axis, string.Join(this.DataSourceSettings.ValueSortSettings.HeaderDelimiter, Regex.Split(drilledItem.MemberName, "[" + (drilledItem.Delimiter ?? "**") + "]+", RegexOptions.CultureInvariant).ToList()), false);
                            SortedHeadersInfo sortedHeadersInfo;
                            if (drilledItem.Axis == "row")
                            {
                                sortedHeadersInfo = this.ApplyValueSort(headers[i].Members, this.ColumnMembers);
                                headers[i].Members = sortedHeadersInfo.RowMembers;
                                // A bottom subtotal gives the expanded parent one extra row, so
                                // the row count grows by one; collapsing removes it again below.
                                if (this.showSubTotalsAtBottom && !this.isTabular)
                                {
                                    this.ScrollPageInfo.RowCount += 1;
                                }
                            }
                            else
                            {
                                // Unless subtotals are shown overall, for columns and for this
                                // field, the parent's own value columns go away once it is
                                // expanded, so ColumnCount drops by ColumnValuesLength.
                                this.ScrollPageInfo.ColumnCount -= (this.DataSourceSettings.ShowSubTotals && this.DataSourceSettings.ShowColumnSubTotals && fields[position].ShowSubTotals) ? 0 : this.ScrollPageInfo.ColumnValuesLength;
                                sortedHeadersInfo = this.ApplyValueSort(this.RowMembers, headers[i].Members);
                                headers[i].Members = sortedHeadersInfo.ColumnMembers;
                            }

                            // Level paths are matched in full, so the first match is the only
                            // target and the loop stops there.
                            break;
                        }
                        else
                        {
                            headers[i].IsDrilled = false;
                            // Counts of all visible descendants are subtracted before the children
                            // are discarded; doing this after clearing Members would leave those
                            // counts in the totals.
                            this.UpdateHeadersCount(headers[i].Members, drilledItem.Axis, position, fields, "minus", true);
                            headers[i].Members = new List<AxisSet>();
                            if (drilledItem.Axis == "row" && this.showSubTotalsAtBottom && !this.isTabular)
                            {
                                this.ScrollPageInfo.RowCount -= 1;
                            }

                            break;
                        }
                    }
                }
                else
                {
                    // Only expanded headers have children to search, so collapsed branches are
                    // skipped.
                    if (headers[i].Members.Count > 0)
                    {
                        headers[i].Members = this.PerformDrillUpDown(headers[i].Members, drilledItem, fields, position, currentPosition + 1);
                    }
                }
            }

            return headers;
        }

        /// <summary>
        /// Helps to generate DrilledMembersInfo.
        /// </summary>
        private void GenerateDrillCollection()
        {
            this.drilledMembersInfo = new List<string>();
            List<DrillOptions> drilledMembers = this.DataSourceSettings.DrilledMembers;
            // A null DrilledMembers makes the lifted comparison false, leaving the list empty.
            for (int i = 0; i < drilledMembers?.Count; i++)
            {
                if (drilledMembers[i].Items != null && drilledMembers[i].Items.Count != 0)
                {
                    // Flattens every drill option's items into one list of strings; options with
                    // null or empty Items add nothing.
                    this.drilledMembersInfo.AddRange(drilledMembers[i].Items.Select(item => JsonValueExtension.GetValue(item).ConvertToString()));
                }
            }
        }
        #endregion
    }
}
