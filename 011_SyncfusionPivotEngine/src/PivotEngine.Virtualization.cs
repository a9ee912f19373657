/*
 * Filters and sorts the pivot's row and column headers by aggregated values, and groups raw
 * records into summarised records. Value filtering takes each value filter on a selected field and
 * applies it to the axis holding that field, measured against the other axis's grand total. Each
 * filter works on the previous filter's output, and the filtered sets are then merged into freshly
 * generated headers. Value sorting splits the sort header text into a header path and a measure,
 * and finds the header whose "levelName" (stamped by UpdateValueSortInfo) matches that path. It
 * then reorders the opposite axis, recursively, by each header's aggregated value at that header.
 * Compression keys each raw record by its row, column and filter field values, merges the value
 * fields of records that share a key, and, for drill-through, records which raw indices fed each
 * merged record.
 */
namespace Syncfusion.Pivot.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;

    /// <summary>
    /// Defines engine we used to Generate Pivot table view data.
    /// </summary>
    /// <typeparam name="TValue">Defines the data type of the data items that populate this collection.</typeparam>
    public partial class PivotEngine<TValue>
    {
        #region Private Methods

        /// <summary>
        /// Update row and column headers with value filtering
        /// </summary>
        /// <param name="filterMembers">Specifies the filter members</param>
        /// <param name="headerCollection">HeaderCollection value</param>
        /// <returns>Void</returns>
        private async Task UpdateHeadersWithValueFiltering(int[] filterMembers, HeaderCollection headerCollection = null)
        {
            // Each list holds the latest output of a value filter on its axis; an empty list means
            // no filter has produced output for that axis yet.
            List<AxisSet> rowFilteredData = new List<AxisSet>();
            List<AxisSet> columnFilteredData = new List<AxisSet>();
            // Runs only when value filters exist, value filtering is allowed and no header
            // collection was passed in; otherwise it goes straight to clearing the applied flag.
            if (this.isValueFiltersAvail && this.DataSourceSettings.AllowValueFilter && headerCollection == null)
            {
                // The starting headers are the ones saved earlier under these keys; the loop below
                // replaces them with filtered results as filters are applied.
                var rowHeaders = this.saveDataHeaders["rowHeaders"];
                var columnHeaders = this.saveDataHeaders["columnHeaders"];
                if (this.DataSourceSettings.FilterSettings.Count != 0)
                {
                    Dictionary<string, Filter> valueFilters = new Dictionary<string, Filter>();
                    Dictionary<string, FieldOptions> valueFields = GetValidFields(this.DataSourceSettings.Values).ToDictionary(item => item.Name, item => item);
                    for (int i = 0; i < this.DataSourceSettings.FilterSettings.Count; i++)
                    {
                        // Chains the filters: a second value filter on rows receives the rows
                        // already filtered by the first, so the combined result only keeps headers
                        // that pass both.
                        rowHeaders = rowFilteredData.Count > 0 ? rowFilteredData : rowHeaders;
                        columnHeaders = columnFilteredData.Count > 0 ? columnFilteredData : columnHeaders;
                        // A fresh list is handed to each ApplyValueFilter call, so nothing
                        // collected for one filter carries into the next.
                        this.valueFilteredHeaders = new List<AxisSet>();
                        // Only value-type filters whose field is currently selected in the field
                        // list take part; other filter types are skipped here.
                        if (this.DataSourceSettings.FilterSettings[i].Type == FilterType.Value && this.FieldList[this.DataSourceSettings.FilterSettings[i].Name].IsSelected)
                        {
                            // Value filter names must be unique, because Dictionary.Add throws on
                            // a repeated key.
                            valueFilters.Add(this.DataSourceSettings.FilterSettings[i].Name, this.DataSourceSettings.FilterSettings[i]);
                            this.DataSourceSettings.FilterSettings[i].Items = new string[] { };
                            bool isExist = false;
                            List<FieldOptions> rowFields = GetValidFields(this.DataSourceSettings.Rows);
                            for (int j = 0; j < rowFields.Count; j++)
                            {
                                // A row field matches only if its measure is an active value
                                // field; setting isExist keeps the column search below from also
                                // applying the filter.
                                if (this.DataSourceSettings.FilterSettings[i].Name == rowFields[j].Name && valueFields.ContainsKey(this.DataSourceSettings.FilterSettings[i].Measure) && !isExist)
                                {
                                    isExist = true;
                                    // Row headers are measured against the column grand total, or
                                    // against the grand-total column header, first or last by
                                    // GrandTotalsPosition, when no grand total is kept; j passes the
                                    // field's level depth among the row fields.
                                    rowFilteredData = await this.ApplyValueFilter(rowFields[j], j, rowHeaders, this.columnGrandTotal ?? columnHeaders[this.DataSourceSettings.GrandTotalsPosition == GrandTotalsPosition.Top ? 0 : columnHeaders.Count - 1], valueFilters, this.valueFilteredHeaders, "row");
                                    break;
                                }
                            }

                            // Column fields are searched only when the filtered field was not
                            // found on rows, so each filter applies to one axis at most.
                            if (!isExist)
                            {
                                List<FieldOptions> columnFields = GetValidFields(this.DataSourceSettings.Columns);
                                for (int j = 0; j < columnFields.Count; j++)
                                {
                                    if (this.DataSourceSettings.FilterSettings[i].Name == columnFields[j].Name && valueFields.ContainsKey(this.DataSourceSettings.FilterSettings[i].Measure))
                                    {
                                        // Mirrors the row case: column headers are measured
                                        // against the row grand total, falling back to the
                                        // grand-total row header.
                                        columnFilteredData = await this.ApplyValueFilter(columnFields[j], j, columnHeaders, this.rowGrandTotal ?? rowHeaders[this.DataSourceSettings.GrandTotalsPosition == GrandTotalsPosition.Top ? 0 : rowHeaders.Count - 1], valueFilters, this.valueFilteredHeaders, "column");
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Axes that no filter touched fall back to the latest headers, so the merge below
                // always has a full set for both axes.
                rowFilteredData = rowFilteredData.Count > 0 ? rowFilteredData : rowHeaders;
                columnFilteredData = columnFilteredData.Count > 0 ? columnFilteredData : columnHeaders;
                this.CheckEmptyData(rowFilteredData, columnFilteredData);
                List<AxisSet> tempRow = null;
                List<AxisSet> tempColumn = null;
                // The full member lists and headers are regenerated first, in this order, so
                // UpdateHeaders can match the filtered sets against complete members.
                await this.FillFieldMembers(false);
                await this.GenerateHeaders(filterMembers, false);
                this.InsertAllMembersCommon();
                // Row and column counts are zeroed before the axes are rebuilt below.
                this.ScrollPageInfo.RowCount = this.ScrollPageInfo.ColumnCount = 0;
                // Both axes are rebuilt from the regenerated members and the filtered sets, and
                // assigned only after both are computed, so the column rebuild never sees the new
                // row list.
                tempRow = this.UpdateHeaders(this.RowMembers, rowFilteredData, new List<AxisSet>(), "row");
                tempColumn = this.UpdateHeaders(this.ColumnMembers, columnFilteredData, new List<AxisSet>(), "column");
                this.RowMembers = tempRow;
                this.ColumnMembers = tempColumn;
                this.isValueFilterApplied = true;
            }

            this.isValueFilterApplied = false;
        }

        /// <summary>
        /// Apply Value Sort
        /// </summary>
        /// <param name="rowMembers">workItem RowMembers</param>
        /// <param name="columnMembers">workItem ColumnMembers</param>
        /// <returns>SortedHeadersInfo</returns>
        internal SortedHeadersInfo ApplyValueSort(List<AxisSet> rowMembers = null, List<AxisSet> columnMembers = null)
        {
            // If either list is missing, both are taken from the engine, and the flag makes
            // GetSortedMembers write its result back to the engine.
            bool isNullArgument = false;
            if (rowMembers == null || columnMembers == null)
            {
                rowMembers = this.RowMembers;
                columnMembers = this.ColumnMembers;
                isNullArgument = true;
            }
            var tempValues = this.GetValidFields(this.DataSourceSettings.Values);
            // Sorting happens only when it is enabled, a header text is set and at least one value
            // field is active; UpdateCalcExpressionInfo below runs either way.
            if (this.EnableValueSorting && !string.IsNullOrEmpty(this.DataSourceSettings.ValueSortSettings.HeaderText) && tempValues.Count > 0)
            {
                // The delimiter sits inside a character class with "+", so each of its characters
                // splits and runs of delimiters collapse; with delimiter "." the text
                // "2015.Q1.Sales" gives ["2015", "Q1", "Sales"].
                string[] captionCollection = Regex.Split(this.DataSourceSettings.ValueSortSettings.HeaderText, "[" + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + "]+", RegexOptions.CultureInvariant).ToArray();
                string headerText = string.Empty;
                int indicesIndex;
                // Resolves the last segment to a value field name, matching by caption first, for
                // example caption "Total Sales" to name "Sales".
                var singleMemberName = this.GetCaption(captionCollection);
                string memberType;
                Field field = null;
                // The last segment is treated as a measure when there are several value fields, or
                // one value field with no column fields, and it names a known field. For
                // "2015.Q1.Sales" the header path becomes "2015.Q1" and the measure becomes
                // "Sales".
                if (((this.GetValidFields(this.DataSourceSettings.Columns).Count == 0 && tempValues.Count == 1) || tempValues.Count > 1) && !string.IsNullOrEmpty(singleMemberName) && this.FieldList.TryGetValue(singleMemberName, out field))
                {
                    for (int i = 0; i < captionCollection.Length - 1; i++)
                    {
                        headerText = string.IsNullOrEmpty(headerText) ? captionCollection[i] : headerText + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + captionCollection[i];
                    }

                    indicesIndex = field.Index;
                    memberType = field.AggregateType;
                }
                else
                {
                    // Otherwise the first value field is the measure. The whole text is used as
                    // the header path unless value headers are always shown and there are several
                    // segments, in which case the last segment is dropped.
                    if (!this.DataSourceSettings.AlwaysShowValueHeader || captionCollection.Length == 1)
                    {
                        headerText = this.DataSourceSettings.ValueSortSettings.HeaderText;
                    }
                    else
                    {
                        for (int i = 0; i < captionCollection.Length - 1; i++)
                        {
                            headerText = string.IsNullOrEmpty(headerText) ? captionCollection[i] : headerText + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + captionCollection[i];
                        }
                    }

                    indicesIndex = this.FieldList[tempValues[0].Name].Index;
                    memberType = this.FieldList[tempValues[0].Name].AggregateType;
                }

                // Passes the header path, the measure's field index and its aggregate type as the
                // sort key. The sort, with any value-cell callback, is waited on, and the sorted
                // lists come back in rowMembers and columnMembers.
                this.GetSortedMembers(isNullArgument, ref rowMembers, ref columnMembers, headerText, indicesIndex, memberType);
            }

            this.UpdateCalcExpressionInfo(true);
            return new SortedHeadersInfo { RowMembers = rowMembers, ColumnMembers = columnMembers };
        }

        /// <summary>
        /// Get Caption
        /// </summary>
        /// <param name="captionCollection">Givent the CaptionCollection</param>
        /// <returns>Get the string</returns>
        private string GetCaption(string[] captionCollection)
        {
            // Returns the Name of a value field whose caption equals the last segment, and
            // otherwise the segment itself. It returns an empty string when there are no value
            // fields, which makes the measure test in ApplyValueSort fail.
            string singleMemberName = string.Empty;
            bool nameExists = false;
            for (int i = 0; i < this.DataSourceSettings.Values.Count; i++)
            {
                if (this.DataSourceSettings.Values[i].Caption == captionCollection[captionCollection.Length - 1])
                {
                    // Once a match is found, later non-matching fields no longer overwrite it, but
                    // a later matching caption replaces it, so the last match wins.
                    nameExists = true;
                    singleMemberName = this.DataSourceSettings.Values[i].Name;
                }
                else if (!nameExists)
                {
                    singleMemberName = captionCollection[captionCollection.Length - 1];
                }
            }

            return singleMemberName;
        }

        /// <summary>
        /// Geth sorted Members
        /// </summary>
        /// <param name="isNullArgument">Given the isNullArgument</param>
        /// <param name="rowMembers">Given the row Member</param>
        /// <param name="columnMembers">Given the Columm Members</param>
        /// <param name="headerText">Given the Header Type</param>
        /// <param name="memberIndex">Given the memberIndex</param>
        /// <param name="memberType">Given the memberType</param>
        private void GetSortedMembers(bool isNullArgument, ref List<AxisSet> rowMembers, ref List<AxisSet> columnMembers, string headerText, int memberIndex, string memberType)
        {
            AxisSet member;
            // With values on columns, the sort header is looked up among the column headers and
            // the row axis is reordered; otherwise the roles swap. The comparison is
            // case-sensitive and ordinal.
            if (this.DataSourceSettings.ValueAxis.Equals("column", System.StringComparison.Ordinal))
            {
                member = GetMember(columnMembers, headerText);
                if (member != null)
                {
                    rowMembers = this.SortByRow(rowMembers, member, this.DataSourceSettings.ValueSortSettings.SortOrder, memberIndex, memberType).GetAwaiter().GetResult();
                }
            }
            else
            {
                member = GetMember(rowMembers, headerText);
                if (member != null)
                {
                    columnMembers = this.SortByRow(columnMembers, member, this.DataSourceSettings.ValueSortSettings.SortOrder, memberIndex, memberType).GetAwaiter().GetResult();
                }
            }

            // The engine's members are replaced only when ApplyValueSort was called without
            // arguments; with paging or virtualization, the page header info is refreshed as well.
            if (isNullArgument)
            {
                this.RowMembers = rowMembers;
                this.ColumnMembers = columnMembers;
                if (this.enablePaging || this.enableVirtualization)
                {
                    this.HeaderInfo.RowHeaders = this.RowMembers;
                    this.HeaderInfo.ColumnHeaders = this.ColumnMembers;
                }
            }
        }

        /// <summary>
        /// Get member from headers
        /// </summary>
        /// <param name="headers">Workitem the headers</param>
        /// <param name="headerText">Give the HeaderText</param>
        /// <returns>Returns the textType</returns>
        private static AxisSet GetMember(List<AxisSet> headers, string headerText)
        {
            // Depth-first search: each header is checked before its children, and the first header
            // whose "levelName" equals the text is returned, or null if none matches. Every
            // visited header must have a "levelName" entry, since the dictionary indexer throws on
            // a missing key.
            for (int i = 0, headerlen = headers.Count; i < headerlen; i++)
            {
                if (headers[i].ValueSort["levelName"].ConvertToString() == headerText)
                {
                    return headers[i];
                }
                else
                {
                    if (headers[i].Members.Count > 0)
                    {
                        AxisSet member = GetMember(headers[i].Members, headerText);
                        if (member != null)
                        {
                            return member;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Modify row pivot items order based on column members.
        /// </summary>
        /// <param name="rowMembers">Specifies Row Members List</param>
        /// <param name="member">header information</param>
        /// <param name="sortOrder">Sorting value</param>
        /// <param name="memberIndex">memberIndex number</param>
        /// <param name="memberType">memberType string</param>
        /// <returns>Returns newly arranged headers</returns>
        private async Task<List<AxisSet>> SortByRow(List<AxisSet> rowMembers, AxisSet member, Sorting sortOrder, int memberIndex, string memberType)
        {
            // The field type comes from the field at memberIndex in Fields and is passed to each
            // aggregate lookup.
            List<AggregatedColumnInfo> aggregateCollection = new List<AggregatedColumnInfo>();
            string fieldType = this.FieldList[this.Fields[memberIndex]].Type;
            AggregatedColumnInfo grandTotalInfo = null;
            for (int i = 0; i < rowMembers.Count; i++)
            {
                AxisSet header = rowMembers[i];
                // Children are sorted first by recursion, so every level is ordered by the same
                // measure within its own parent.
                if (header.Members.Count > 0)
                {
                    header.Members = await this.SortByRow(header.Members, member, sortOrder, memberIndex, memberType);
                }

                // The grand total row is held out of the sort and reinserted at its configured end
                // afterwards.
                if (header.Type == "grand sum")
                {
                    grandTotalInfo = new AggregatedColumnInfo { Header = header };
                }
                else
                {
                    double? value = null;
                    // The position list is reset before each aggregate call and read by
                    // GetCellSet, so a cell's cell sets reflect only its own lookup.
                    this.rawDataIndexPosition = new SortedList<int, int>();
                    // Aggregates the measure at the intersection of this header and the sort
                    // header.
                    value = this.GetAggregatedValue(header.Index, member.IndexObject, memberIndex, memberType, fieldType);
                    SummaryTypes aggregate;
                    // If the aggregate type name does not parse, the enum keeps its default value.
                    Enum.TryParse(memberType, out aggregate);
                    // A header is marked "subTotal" when it has children and is drilled,
                    // "grandTotal" when it is a grand sum, and "value" otherwise.
                    var aggregateCell = new AggregateEventArgs
                    {
                        FieldName = this.Fields[memberIndex],
                        Row = header,
                        Column = member,
                        Value = value,
                        CellSets = this.GetCellSet(this.rawDataIndexPosition),
                        RowCellType = header.HasChild && header.IsDrilled ? "subTotal" : header.Type == "grand sum" ? "grandTotal" : "value",
                        ColumnCellType = member.HasChild && member.IsDrilled ? "subTotal" : member.Type == "grand sum" ? "grandTotal" : "value",
                        AggregateType = aggregate,
                        AllowFormatting = true
                    };
                    // An optional callback may replace the value, and the sort uses the value
                    // after the callback.
                    if (this.getValueCellInfo != null)
                    {
                        aggregateCell = await this.getValueCellInfo.Invoke(aggregateCell);
                    }

                    this.rawDataIndexPosition = new SortedList<int, int>();
                    aggregateCollection.Add(new AggregatedColumnInfo { Header = header, Value = aggregateCell.Value });
                }
            }

            // Missing values map to double.MaxValue, so they sort last in ascending order and
            // first in descending order. For values 5, null and 2, ascending gives 2, 5, null and
            // descending gives null, 5, 2. LINQ ordering is stable, so equal values keep their
            // earlier order.
            aggregateCollection = sortOrder == Sorting.Descending ?
                aggregateCollection.OrderByDescending(o => (o.Header.Type != "grand sum" || !string.IsNullOrEmpty(o.Value.HasValue ? (o.Value.Value.ConvertToString()) : null)))
                .ThenByDescending(o => double.TryParse(o.Value.HasValue ? (o.Value.Value.ConvertToString()) : null, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double i) ? i : double.MaxValue).ToList() :
                aggregateCollection.OrderBy(o => (o.Header.Type == "grand sum" || string.IsNullOrEmpty(o.Value.HasValue ? (o.Value.Value.ConvertToString()) : null)))
                .ThenBy(o => double.TryParse(o.Value.HasValue ? (o.Value.Value.ConvertToString()) : null, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double i) ? i : double.MaxValue).ToList();
            // The grand total goes last when totals sit at the bottom, and first otherwise.
            if (grandTotalInfo != null)
            {
                if (this.DataSourceSettings.GrandTotalsPosition == GrandTotalsPosition.Bottom)
                {
                    aggregateCollection.Add(grandTotalInfo);
                }
                else
                {
                    aggregateCollection.Insert(0, grandTotalInfo);
                }
            }

            return aggregateCollection.Select(x => x.Header).ToList();
        }

        /// <summary>
        /// Update value sort info to headers
        /// </summary>
        /// <param name="headerValue">Specifies the Object Headervalue</param>
        /// <param name="headerText">Specifies the HeaderText</param>
        /// <param name="member">Specifies the AxisSet Member</param>
        /// <param name="children">Specifies the Field Children</param>
        /// <param name="memberIndex">Specifies the Member Index Value</param>
        /// <param name="fieldName">Specifies the FieldName Value</param>
        /// <param name="keyIndex">Specifies the KeyIndex Value</param>
        /// <param name="parentMember">Specifies the Parent Member Value</param>
        /// <param name="valueFilter">Specifies the Valuefilter</param>
        /// <returns>AxisSet</returns>
        private AxisSet UpdateValueSortInfo(object headerValue, string headerText, AxisSet member, Field children, int memberIndex, string fieldName, int keyIndex, string parentMember, bool valueFilter)
        {
            // Stamps the sort metadata that GetMember later matches: "axis" is the field name and
            // "levelName" is the full path from the top level.
            member.Ordinal = memberIndex;
            member.ValueSort = new Dictionary<string, object>
            {
                { "axis", fieldName }
            };
            if (keyIndex != 0)
            {
                // For a nested member the path is the parent path plus the delimiter plus the
                // member text; parent "2015", member "Q1" and delimiter "." give "2015.Q1", the
                // same form ApplyValueSort builds from the sort header text.
                string levelName = parentMember + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + member.FormattedText;
                member.ValueSort.Add("levelName", levelName);
                member.ValueSort.Add(levelName, 1);
            }
            else
            {
                member.ValueSort.Add(member.FormattedText, 1);
                member.ValueSort.Add("levelName", member.FormattedText);
            }

            // The default drill state follows expand-all, either engine-wide or set on the field.
            bool isDrill = this.isExpandAll || children.ExpandAll;
            // Without value filtering, a member with children that appears in drilledMembersInfo
            // as axis, delimiter, levelName gets the opposite of the default; with expand-all on,
            // a listed member is collapsed. Under value filtering every member is marked drilled.
            member.IsDrilled = !valueFilter || !this.isValueFiltersAvail ? member.HasChild && this.drilledMembersInfo.Contains(member.ValueSort["axis"]?.ToString() + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + member.ValueSort["levelName"]?.ToString()) ? !isDrill : isDrill : true;
            member.Members = new List<AxisSet>();
            return member;
        }

        /// <summary>
        /// Update row and column headers with value sorting applied headers
        /// </summary>
        /// <param name="headerCollection">Specifies the HeaderCollection</param>
        private void UpdateHeadersWithValueSorting(HeaderCollection headerCollection = null)
        {
            // Without a passed collection, sorting runs on the engine's members and the sorted
            // headers and counts are saved into HeaderInfo.
            if (headerCollection == null)
            {
                this.ApplyValueSort();
                this.HeaderInfo.RowHeaders = this.RowMembers;
                this.HeaderInfo.ColumnHeaders = this.ColumnMembers;
                this.HeaderInfo.RowHeadersCount = this.ScrollPageInfo.RowCount;
                this.HeaderInfo.ColumnHeadersCount = this.ScrollPageInfo.ColumnCount;
            }

            // With paging or virtualization, members and counts are restored from HeaderInfo and
            // the page size is recalculated, so a call with a passed collection reuses the last
            // saved headers.
            if (this.enablePaging || this.enableVirtualization)
            {
                this.RowMembers = this.HeaderInfo.RowHeaders;
                this.ColumnMembers = this.HeaderInfo.ColumnHeaders;
                this.ScrollPageInfo.RowCount = this.HeaderInfo.RowHeadersCount;
                this.ScrollPageInfo.ColumnCount = this.HeaderInfo.ColumnHeadersCount;
                this.CalculatePageSize();
            }
        }

        /// <summary>
        /// Generate count summary data
        /// </summary>
        /// <returns>Compress members based on headers</returns>
        private List<object> GenerateCompressedData()
        {
            // Names of value fields summarised by Count or DistinctCount; their values are turned
            // into 1s before grouping.
            var countFields = this.GetValidFields(this.DataSourceSettings.Values).Where(item => item.Type.Equals(SummaryTypes.Count) || item.Type.Equals(SummaryTypes.DistinctCount)).Select(item => item.Name).ToList().ToArray();

            // The grouping key fields are the row fields, then the column fields, then the filter
            // fields, in that order.
            string[] headerFields = this.GetValidFields(this.DataSourceSettings.Rows).Select(item => item.Name).Concat(this.GetValidFields(this.DataSourceSettings.Columns).Select(item => item.Name)).Concat(this.GetValidFields(this.DataSourceSettings.Filters).Select(item => item.Name)).ToArray();
            // With no header fields there is nothing to group on, so the cast data is returned as
            // it is.
            return headerFields.Length == 0 ? this.CastData : this.GetCompressedData(countFields, headerFields);
        }

        /// <summary>
        /// Groups the raw data records on their header fields and aggregates the value fields
        /// </summary>
        /// <param name="countFields">count Field containing string</param>
        /// <param name="headerFields">header Field containing string</param>
        /// <returns>Compressed data based on counfields and headerfields</returns>
        private List<object> GetCompressedData(string[] countFields, string[] headerFields)
        {
            Dictionary<string, object> headerCollection = new Dictionary<string, object>();
            List<object> hiddenCompressedData = new List<object>();
            // GroupRawDataIndex maps each compressed record's index to the raw record indices
            // merged into it; savedIndex maps a key string to that compressed index.
            this.GroupRawDataIndex = new Dictionary<int, List<int>>();
            Dictionary<string, int> savedIndex = new Dictionary<string, int>();
            int rawIndex = 0;
            // Fields is swapped for the non-calculated field ids while positions are resolved, and
            // the previous list is put back before returning.
            var savedFields = this.Fields;
            if (this.FieldList?.Count > 0)
            {
                savedFields = new List<string>(this.Fields);
                this.Fields = this.FieldList.Values.Where(field => !field.IsCalculatedField).Select(item => item.Id).ToList();
            }

            var validValueFields = this.GetValidFields(this.DataSourceSettings.Values, true);
            // Positions come from FindIndex, which gives -1 for a name missing from Fields.
            int[] countFieldPositions = countFields != null ? countFields.Select(item => this.Fields.FindIndex(a => a == item)).ToArray() : new int[] { };
            int[] headerFieldPositions = headerFields != null ? headerFields.Select(item => this.Fields.FindIndex(a => a == item)).ToArray() : new int[] { };
            int[] valueFieldPositions = validValueFields != null ? validValueFields.Select(item => this.Fields.FindIndex(a => a == item.Name)).ToArray() : new int[] { };
            // Collects headerfields and valuefields from raw data and prepare row and column fields with valuefields along with actual formatted value
            for (int j = 0, l = this.UncompressedData.Count; j < l; j++)
            {
                // Each raw record is cloned, and its non-null count fields are set to 1, so every
                // source record contributes one to a count field when records are merged.
                object item = this.SetNewData(countFields, countFieldPositions, this.GetCloneData((dynamic)this.UncompressedData[j], j));
                // Appends each headerfield with help of delimiter
                string headerString = string.Empty;
                for (int i = 0, len = headerFieldPositions.Length; i < len; i++)
                {
                    // Builds the group key by joining header values with "-"; for example "2015",
                    // "Q1" and "East" become "2015-Q1-East".
                    headerString += (i == 0 ? headerString : "-") + this.GetHeaderValue(item, headerFields[i], headerFieldPositions[i]).ConvertToString();
                }
                // To find uniqueness of each record headerString were prepared along with delimiter. Here, if a recored already exist we Go for aggregation else we add the item to collection
                object storedItem;
                // A repeated key merges this record's values into the stored record; a new key
                // starts a new group.
                if (headerCollection.TryGetValue(headerString, out storedItem))
                {
                    for (int i = 0, len = valueFieldPositions.Length; i < len; i++)
                    {
                        FieldOptions field = validValueFields[i];
                        int fieldPosition = valueFieldPositions[i];
                        object value = this.GetHeaderValue(item, field.Name, fieldPosition);
                        // Aggreagates values
                        object storedValue = this.GetHeaderValue(headerCollection[headerString], field.Name, fieldPosition);
                        // Null values are skipped and leave the stored value unchanged.
                        if (value != null)
                        {
                            double result;
                            // A non-numeric value, or a DistinctCount field, switches the field
                            // object's type to Count, which also applies to every later merge of
                            // that field.
                            if (!(double.TryParse(value.ConvertToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result)) || field.Type.Equals(SummaryTypes.DistinctCount))
                            {
                                field.Type = SummaryTypes.Count;
                            }

                            // The stored record is replaced by the one GetFieldValue returns after
                            // merging the value.
                            headerCollection[headerString] = this.GetFieldValue(field, headerCollection[headerString], storedValue, value, fieldPosition);
                        }
                    }
                    if (this.enableDrillThrough)
                    {
                        // Appends this raw index to its group's list; for keys A, B, A at raw
                        // indices 0, 1, 2 the map becomes {0: [0, 2], 1: [1]}.
                        this.GroupRawDataIndex[savedIndex[headerString]].Add(j);
                    }
                }
                else
                {
                    // The record is stored both as the key's representative and in the output
                    // list, so the output keeps the order in which keys first appear.
                    headerCollection.AddOrUpdateItem(headerString, item);
                    hiddenCompressedData.Add(item);
                    if (this.enableDrillThrough)
                    {
                        // With drill-through on, rawIndex grows in step with the output list, so
                        // each key equals the compressed record's position.
                        this.GroupRawDataIndex.AddOrUpdateItem(rawIndex, new List<int> { j });
                        savedIndex.AddOrUpdateItem(headerString, rawIndex);
                        rawIndex++;
                    }
                }
            }
            this.Fields = savedFields;
            return hiddenCompressedData;
        }

        /// <summary>
        /// For each listed field, a non-null value is replaced by 1 while null values stay as they
        /// are; the callers pass count fields and their positions.
        /// </summary>
        private object SetNewData(string[] valueFields, int[] valueFieldPositions, object item)
        {
            for (int i = 0, valuePositionLength = valueFieldPositions.Length; i < valuePositionLength; i++)
            {
                int fieldPosition = valueFieldPositions[i];
                string field = valueFields[i];
                object value = this.GetHeaderValue(item, field, fieldPosition);
                if (value != null)
                {
                    this.SetHeaderValue(item, field, fieldPosition, 1);
                }
            }

            return item;
        }

        #endregion Private Methods
    }
}
