#region Header
// <summary>The PivotEngine class has been perform to initialize, framing axis info and filtering etc.</summary>
#endregion

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;

namespace Syncfusion.Pivot.Engine
{    
    /// <summary>
    /// Class to handle the engine.
    /// </summary>
    public partial class PivotEngine<TValue>
    {
        #region Private methods

        /// <summary>
        /// Updates the members.
        /// </summary>
        /// <param name="fieldPosition">The field position.</param>
        private bool UpdateMembers(int fieldPosition)
        {
            // Only the member dictionary of the field at this position is touched; the Fields
            // entry supplies the key into FieldList.
            string fieldName = this.Fields[fieldPosition];
            Field field = this.FieldList[fieldName];
            List<Members> arrayMember = field.Members.Values.ToList();
            int totalMemCount = arrayMember.Count;
            if (totalMemCount > 0)
            {
                for (int i = 0, length = totalMemCount; i < length; i++)
                {
                    if (i < totalMemCount)
                    {
                        // Each member is marked as drilled when either the engine-wide isExpandAll
                        // or the field's ExpandAll is set. Otherwise the flag is cleared, so an
                        // earlier drill state is never kept.
                        arrayMember[i].IsDrilled = this.isExpandAll || field.ExpandAll;
                    }
                }
            }

            // The result is always true; callers get no signal of whether any member changed.
            return true;
        }

        #endregion

        #region Public methods

        internal void FetchFieldMembers(string fieldName)
        {
            // Member generation starts from the field's Index with an empty set.
            this.GenerateMembers(this.FieldList[fieldName].Index, new HashSet<int>());
        }

        internal async Task OnFilter(
            Filter filterItem,
            List<Filter> filterSettings
            )
        {
            // A null settings list is stored as an empty list, so later loops over FilterSettings
            // never see null.
            DataSourceSettings.FilterSettings = filterSettings ?? new List<Filter>();
            // An include filter that lists as many items as the field has members selects
            // everything. It is stored as no filter: an empty list and an empty FilterType.
            if (filterItem.Type.ToString() == "Include" && filterItem.Items != null && filterItem.Items.Length == this.FieldList[filterItem.Name].Members.Count)
            {
                this.FieldList[filterItem.Name].Filter = new List<string>();
                this.FieldList[filterItem.Name].FilterType = string.Empty;
            }
            else
            {
                // A null item list becomes an empty filter, and the enum name of the filter type
                // is kept as the field's FilterType string.
                this.FieldList[filterItem.Name].Filter = filterItem.Items != null ? filterItem.Items.ToList() :
                    new List<string>();
                this.FieldList[filterItem.Name].FilterType = filterItem.Type.ToString();
            }

            // The set of row indices that passed the filters before this change is captured first.
            // GetFilterPosition compares the new set against it after filterMembers is rebuilt
            // below.
            var prevPositionInfo = new SortedList<int, int>(filterMembers.Distinct().ToDictionary(x => x, x => x));
            // Both collections are cleared before UpdateFilterMembers refills them, so results
            // from the previous filter pass cannot leak into this one.
            this.filterMembers = new List<int>();
            this.fieldBasedFilterInfo = new Dictionary<string, FilterInfo>();

            this.UpdateFilterMembers();
            // ProcessFilter receives only the rows that became visible with this change, unless
            // no-data items are shown.
            await this.ProcessFilter(filterItem, this.GetHeadersInfo(filterItem.Name), this.GetFilterPosition(prevPositionInfo));

            // Header framing state is cleared only after ProcessFilter has used framedHeadersInfo,
            // so the next framing starts empty.
            this.isHeadersFramed = false;
            this.framedHeadersInfo = new Dictionary<string, List<AxisSet>>();
            this.UpdateEngine();
        }

        private List<int> GetFilterPosition(SortedList<int, int> positionInfo)
        {
            List<FieldOptions> rows = GetValidFields(this.DataSourceSettings.Rows);
            List<FieldOptions> columns = GetValidFields(this.DataSourceSettings.Columns);
            // Keeps the rows that pass the new filters but did not pass before. Example: previous
            // {0,1,2} and new filterMembers [1,2,5] give [5].
            List<int> addPosition = this.filterMembers.Where(x => !positionInfo.ContainsKey(x)).ToList();

            // Only the first valid row field or first valid column field is checked for
            // ShowNoDataItems.
            if ((rows.Count != 0 && rows[0].ShowNoDataItems) || (columns.Count != 0 && columns[0].ShowNoDataItems))
            {
                // With no-data items shown, the newly visible rows are remembered in
                // filterMembersPosition, keyed by their string form.
                this.filterMembersPosition = new Dictionary<string, int>();
                for (int i = 0; i < addPosition.Count; i++)
                {
                    PivotUtils.AddOrUpdateItem(this.filterMembersPosition, PivotUtils.ConvertToString(addPosition[i]), addPosition[i]);
                }

                // The result is then replaced by every index below valueMatrix.Length, so headers
                // are framed over all rows and not just the new ones.
                addPosition = new List<int>();
                for (int i = 0; i < valueMatrix.Length; i++)
                {
                    addPosition.Add(i);
                }
            }

            return addPosition;
        }

        private async Task ProcessFilter(
            Filter filterItem,
            HeadersInfo headersInfo,
            List<int> addPosition)
        {
            // The row and column branch patches the existing headers of the filtered axis in
            // place. Any other axis, such as a filter-only field, rebuilds both axes in the else
            // branch.
            if (headersInfo.Axis == "row" || headersInfo.Axis == "column")
            {
                List<AxisSet> actualHeaders = headersInfo.Axis == "row" ? this.RowMembers : this.ColumnMembers;
                // fieldBasedFilterInfo holds an entry for every field that passed GetFilters. For
                // an include filter that entry is the complement of the selected members, so both
                // filter kinds prune headers through ProcessExcludeFilter.
                if (this.fieldBasedFilterInfo != null && this.fieldBasedFilterInfo.ContainsKey(filterItem.Name))
                {
                    actualHeaders = this.ProcessExcludeFilter(headersInfo.Headers, filterItem, headersInfo, 0);
                }

                // Newly visible rows need headers that the current tree lacks, so they are framed
                // separately and merged in.
                if (addPosition.Count > 0)
                {
                    // isHeadersFramed is raised before GetIndexedHeaders runs.
                    // ProcessIncludeFilter then looks up framedHeadersInfo by each header's
                    // levelName, and the top-level result is kept under the "parent" key.
                    this.isHeadersFramed = true;
                    this.framedHeadersInfo["parent"] = this.GetIndexedHeaders(
                        headersInfo.Fields,
                        this.CastData,
                        0,
                        addPosition,
                        headersInfo.Axis,
                        string.Empty,
                        false);

                    // Merges framed child headers into the existing tree below the top level.
                    actualHeaders = this.ProcessIncludeFilter(actualHeaders, headersInfo);

                    // Collects the levelName of every existing top-level header, so the framed
                    // "parent" headers already present are not added twice.
                    Dictionary<string, string> headerNames = new Dictionary<string, string>();
                    for (int i = 0; i < actualHeaders.Count; i++)
                    {
                        headerNames[PivotUtils.ConvertToString(actualHeaders[i].ValueSort["levelName"])] = PivotUtils.ConvertToString(actualHeaders[i].ValueSort["levelName"]);
                    }

                    // Grand total headers are held aside so sorting cannot move them. The last
                    // header is removed on the assumption that it is the grand total, and the
                    // held-aside list is appended after the sort.
                    List<AxisSet> grandTotalHeaders = actualHeaders.Where(item => item.Type == "grand sum").ToList();
                    if (grandTotalHeaders.Count > 0)
                    {
                        actualHeaders.RemoveAt(actualHeaders.Count - 1);
                    }

                    // The existing top-level headers plus the framed ones missing from headerNames
                    // are sorted with the Sort setting of the axis's first field.
                    actualHeaders = this.GetSortedHeaders(
                                    actualHeaders.Concat(this.framedHeadersInfo["parent"].Where(header => (!headerNames.ContainsKey(PivotUtils.ConvertToString(header.ValueSort["levelName"]))
                                   )).ToList()).ToList(),
                                    this.FieldList[headersInfo.Fields[0].Name].Sort,
                                    false).Concat(grandTotalHeaders).ToList();

                    // This uses the full new filterMembers set, not only the rows added in this
                    // pass.
                    SortedList<int, int> positionInfo = new SortedList<int, int>(filterMembers.Distinct().ToDictionary(x => x, x => x));

                    // The opposite axis is rebuilt from scratch over every visible row, because
                    // the rows beneath each of its headers change whenever this axis is filtered.
                    if (headersInfo.Axis == "row")
                    {
                        this.HeaderInfo.ColumnHeaders = this.ColumnMembers = this.GetIndexedHeaders(this.DataSourceSettings.Columns, this.CastData, 0, filterMembers, "column", string.Empty, false);
                        this.InsertAllMembers(this.ColumnMembers, filterMembers, positionInfo, "column");
                    }
                    else
                    {
                        this.HeaderInfo.RowHeaders = this.RowMembers = this.GetIndexedHeaders(this.DataSourceSettings.Rows, this.CastData, 0, filterMembers, "row", string.Empty, false);

                        this.InsertAllMembers(this.RowMembers, filterMembers, positionInfo, "row");
                    }
                }

                if (headersInfo.Axis == "row")
                {
                    // The scroll count of the filtered axis is zeroed, because UpdateHeadersCount
                    // with "plus" adds to it and UpdateHeaderPosition copies the total into
                    // HeaderInfo.
                    this.ScrollPageInfo.RowCount = 0;
                }
                else
                {
                    this.ScrollPageInfo.ColumnCount = 0;
                }

                this.UpdateHeadersCount(actualHeaders, headersInfo.Axis, 0, headersInfo.Fields, "plus");
                this.UpdateHeaderPosition(headersInfo, actualHeaders);
            }
            else
            {
                // For a field that is on neither axis, both axes are generated again from the
                // filtered positions, honoring the AllowValueFilter setting.
                int[] Position = this.UpdateFilterPosition();
                await this.GenerateHeaders(Position, this.DataSourceSettings.AllowValueFilter);
                this.InsertAllMembersCommon();
                this.ScrollPageInfo.RowCount = 0;
                this.ScrollPageInfo.ColumnCount = 0;
                this.UpdateHeadersCount(this.RowMembers, "row", 0, headersInfo.Fields, "plus");
                this.UpdateHeadersCount(this.ColumnMembers, "column", 0, headersInfo.Fields, "plus");
                // headersInfo.Axis is overwritten so that one UpdateHeaderPosition call handles
                // each axis; the object leaves this method with Axis set to "column".
                headersInfo.Axis = "row";
                this.UpdateHeaderPosition(headersInfo, this.RowMembers);
                headersInfo.Axis = "column";
                this.UpdateHeaderPosition(headersInfo, this.ColumnMembers);
            }

            // The value sort is applied last, after both header lists are final.
            this.ApplyValueSort();
        }

        private void UpdateHeaderPosition(HeadersInfo headersInfo, List<AxisSet> headers)
        {
            if (headersInfo.Axis == "row")
            {
                // InsertPosition runs only when the filtered field is below the first level of the
                // axis. It passes the valid fields and the visible rows.
                if (headersInfo.Position > 0)
                {
                    InsertPosition(GetValidFields(this.DataSourceSettings.Rows), 0, filterMembers, string.Empty, headers);
                }

                // The header list is published to both RowMembers and HeaderInfo, so the two stay
                // the same instance.
                this.InsertTotalPosition(headers);
                this.RowMembers = this.HeaderInfo.RowHeaders = headers;
                // The count must already have been accumulated by UpdateHeadersCount, because it
                // is copied from ScrollPageInfo here.
                this.HeaderInfo.RowHeadersCount = this.ScrollPageInfo.RowCount;
            }
            else
            {
                if (headersInfo.Position > 0)
                {
                    InsertPosition(GetValidFields(this.DataSourceSettings.Columns), 0, filterMembers, string.Empty, headers);
                }

                this.InsertTotalPosition(headers);
                this.ColumnMembers = this.HeaderInfo.ColumnHeaders = headers;
                this.HeaderInfo.ColumnHeadersCount = this.ScrollPageInfo.ColumnCount;
            }
        }

        /// <summary>
        /// Walks the header tree down to the level of the filtered field (headersInfo.Position) and
        /// removes its excluded members there. On the way back up, each list is pruned of headers
        /// that no longer cover any visible row.
        /// </summary>
        private List<AxisSet> ProcessExcludeFilter(List<AxisSet> headers, Filter filterItem, HeadersInfo headersInfo, int currentPosition)
        {
            for (int j = 0, hLength = headers.Count; j < hLength; j++)
            {
                AxisSet header = headers[j];
                // At the target level the whole list is filtered once and the loop ends. Example:
                // at Position 1, children "Q1" and "Q2" with "Q2" in the field's member set keep
                // only "Q1".
                if (headersInfo.Position == currentPosition)
                {
                    // Headers are matched on FormattedText against the field's filtered-out member
                    // names. A "grand sum" header is always kept.
                    headers = headers.Where(item => (!this.fieldBasedFilterInfo[filterItem.Name].Member.ContainsKey(item.FormattedText)) || (item.Type == "grand sum")).ToList();
                    break;
                }
                else
                {
                    if (header.Members.Count > 0)
                    {
                        // Above the target level, each header's children are filtered recursively,
                        // one level deeper.
                        header.Members = this.ProcessExcludeFilter(header.Members, filterItem, headersInfo, currentPosition + 1);
                    }
                }
            }

            // Visible row indices are keyed for lookup by MatchIndex.
            SortedList<int, int> filterMembersInfo = new SortedList<int, int>(filterMembers.Distinct().ToDictionary(x => x, x => x));
            // A header survives if it still has children, is a grand total, or has at least one
            // row index still visible.
            return headers.Where(item => (item.Members.Count > 0) || (item.Type == "grand sum") || MatchIndex(item.IndexObject, filterMembersInfo)).ToList();
        }

        /// <summary>
        /// True when the header has no row indices at all, or when any one of its index values is a
        /// visible row. Example: index {3,7} with visible rows {7} returns true.
        /// </summary>
        private static bool MatchIndex(SortedList<int, int> index, SortedList<int, int> filterMembersInfo)
        {
            int filteredValue;
            List<int> listKeys = index.Keys.ToList();
            if (listKeys.Count == 0)
            {
                return true;
            }
            else
            {
                for (int i = 0, length = listKeys.Count; i < length; i++)
                {
                    // The lookup uses the stored value, not the key. The lists built in this code
                    // store each index as both.
                    if (filterMembersInfo.TryGetValue(index[listKeys[i]], out filteredValue))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Attaches framed child headers to existing headers that share a levelName, recursing
        /// through the tree. The list is changed in place and the same instance is returned.
        /// </summary>
        private List<AxisSet> ProcessIncludeFilter(
            List<AxisSet> headers,
            HeadersInfo headersInfo)
        {
            for (int j = 0, hLength = headers.Count; j < hLength; j++)
            {
                AxisSet header = headers[j];
                List<AxisSet> setHeader;
                if (this.framedHeadersInfo.TryGetValue(PivotUtils.ConvertToString(header.ValueSort["levelName"]), out setHeader))
                {
                    // Existing child names are collected so only framed children not already
                    // present are appended.
                    Dictionary<string, string> memberNameObj = header.Members.ToDictionary(x => PivotUtils.ConvertToString(x.ValueSort["levelName"]), x => PivotUtils.ConvertToString(x.ValueSort["levelName"]));
                    header.Members = header.Members.Concat(setHeader.Where(member => (!memberNameObj.ContainsKey(PivotUtils.ConvertToString(member.ValueSort["levelName"]))))).ToList();
                    // The merged children are sorted with the Sort of the field at the children's
                    // level, which is taken from the first child's Level.
                    header.Members =
                            this.GetSortedHeaders(header.Members,
                            this.FieldList[headersInfo.Fields[header.Members[0].Level].Name].Sort, false);
                    // The entry is removed once merged, so a second header with the same levelName
                    // cannot add it again. Any entries left over, including "parent", stay in
                    // framedHeadersInfo.
                    this.framedHeadersInfo.Remove(PivotUtils.ConvertToString(header.ValueSort["levelName"]));
                }

                // Recursion also reaches the newly merged children.
                if (header.Members.Count > 0)
                {
                    header.Members = this.ProcessIncludeFilter(header.Members, headersInfo);
                }
            }

            return headers;
        }

        /// <summary>
        /// Sets isValueFiltersAvail when any value-type filter names a field placed on rows or
        /// columns. Both loops stop at the first match.
        /// </summary>
        private void ValidateFilters()
        {
            this.isValueFiltersAvail = false;
            // Only valid row and column fields are considered; value filters on other fields are
            // ignored.
            List<FieldOptions> filterList = new List<FieldOptions>(this.GetValidFields(this.DataSourceSettings.Rows));
            filterList = filterList.Concat(this.GetValidFields(this.DataSourceSettings.Columns)).ToList();

            for (int i = 0, length = this.DataSourceSettings.FilterSettings?.Count ?? 0; i < length; i++)
            {
                for (int j = 0, length1 = filterList.Count; j < length1; j++)
                {
                    if ((this.DataSourceSettings.FilterSettings[i].Name == filterList[j].Name) &&
                        this.DataSourceSettings.FilterSettings[i].Type == FilterType.Value)
                    {
                        this.isValueFiltersAvail = true;
                        break;
                    }
                }

                if (this.isValueFiltersAvail)
                {
                    break;
                }
            }
        }

        private void UpdateFilterMembers()
        {
            var list = new Dictionary<string, Iterator>();
            // GetFilters fills "include" and "exclude" entries with row indices and reports
            // whether any include filter applied.
            bool type = this.GetFilters(list);

            // The row count is the first dimension of valueMatrix, or zero when there is no
            // matrix.
            int count = this.valueMatrix != null ? this.valueMatrix.GetLength(0) : 0;
            var indexCollection = new SortedList<int, int>();
            // The excluded rows are collected across all exclude filters.
            if (list.TryGetValue("exclude", out Iterator members))
            {
                indexCollection = members.IndexObject;
            }

            // With include filters present, the visible rows are the included indices minus the
            // excluded ones, in include order.
            if (type)
            {
                var include = list["include"].Index;
                for (int i = 0, length = include.Count; i < length; i++)
                {
                    if (!list.ContainsKey("include") || !indexCollection.ContainsKey(include[i]))
                    {
                        this.filterMembers.Add(include[i]);
                    }
                }

                return;
            }

            // Without include filters, every row from 0 to count - 1 is visible unless excluded.
            // Example: count 5 and exclude {1,3} give [0,2,4].
            for (int i = 0; i < count; i++)
            {
                if (!list.ContainsKey("exclude") || !indexCollection.ContainsKey(i))
                {
                    this.filterMembers.Add(i);
                }
            }
        }

        /// <summary>
        /// Turns each applicable filter setting into row index sets in the list and writes the
        /// resulting filter state onto its field. The return value is true once any include filter
        /// has been processed.
        /// </summary>
        private bool GetFilters(Dictionary<string, Iterator> list)
        {
            List<Filter> filterSettings = (this.DataSourceSettings?.FilterSettings != null) ? this.DataSourceSettings.FilterSettings : new List<Filter>();
            bool isInclude = false;
            List<string> filters = new List<string>();

            for (int j = 0, fLength = filterSettings.Count; j < fLength; j++)
            {
                Filter fSetting = filterSettings[j];
                Field field = null;
                // A setting applies only if its field exists, is selected, and is accepted by
                // IsValidFilterField as a member filter or an allowed label filter.
                if (this.FieldList.TryGetValue(fSetting.Name, out field) && field.IsSelected &&
                    this.IsValidFilterField(fSetting, true, this.DataSourceSettings.AllowLabelFilter))
                {
                    this.ApplyLabelFilter(fSetting);
                    if (fSetting != null)
                    {
                        filters = fSetting.Items.ToList();
                    }

                    // A label, date or number filter keeps its matching members (And) or, for a
                    // negative condition, drops them (LabelOr).
                    if (fSetting.Type == FilterType.Include || fSetting.Type == FilterType.And)
                    {
                        // isInclude is false for the first include filter and true for later ones.
                        // UpdateFilter uses it to intersect a later include with the rows already
                        // included.
                        this.GenerateFilterList(filters, fSetting.Name, list, "include", fSetting.ShowLabelFilter, isInclude);
                        isInclude = true;
                    }
                    else
                    {
                        this.GenerateFilterList(filters, fSetting.Name, list, "exclude", fSetting.ShowLabelFilter, isInclude);
                    }

                    // For a label filter, the items are emptied after use and the type is set back
                    // to Date, Number or Label from the Show flags. The stored setting then keeps
                    // the label condition and not the generated member list.
                    if (fSetting.ShowLabelFilter)
                    {
                        fSetting.Items = Array.Empty<string>();

                        fSetting.Type = fSetting.ShowDateFilter ? FilterType.Date : fSetting.ShowNumberFilter ? FilterType.Number : FilterType.Label;
                    }
                }
            }

            return isInclude;
        }

        private void GenerateFilterList(
            List<string> filter,
            string name,
            Dictionary<string, Iterator> list,
            string type,
            bool isLabelFilter,
            bool isInclude)
        {
            // The entry for this filter kind is created once and then shared by every filter of
            // that kind in the pass.
            if (!list.ContainsKey(type))
            {
                list[type] = new Iterator()
                {
                    IndexObject = new SortedList<int, int>(),
                    Index = new List<int>(),
                };
            }

            this.UpdateFilter(filter, name, list, type, isLabelFilter, isInclude);
        }

        /// <summary>
        /// Records the filter on the field, then adds the rows of the listed members to the list
        /// entry. Exclude filters add to a union; include filters either start the set or narrow
        /// it.
        /// </summary>
        private void UpdateFilter(
            List<string> filterItems,
            string name,
            Dictionary<string, Iterator> list,
            string type,
            bool isLabelFilter,
            bool isIncludeType)
        {
            this.FieldList[name].Filter = filterItems;
            this.FieldList[name].FilterType = type;
            this.FieldList[name].IsExcelFilter = isLabelFilter;
            Dictionary<string, Members> members = this.FieldList[name].Members;
            var includeCollection = new Dictionary<string, Iterator>();
            includeCollection.Add(type, new Iterator()
            {
                IndexObject = new SortedList<int, int>(),
                Index = new List<int>(),
            });
            // The field's filtered member set is reset here. For an exclude filter it becomes the
            // listed members, and for an include filter it becomes their complement.
            PivotUtils.AddOrUpdateItem(this.fieldBasedFilterInfo, name, new FilterInfo() { Member = new Dictionary<string, string>() });

            for (int i = 0, length = filterItems.Count; i < length; i++)
            {
                string filterItem = filterItems[i];
                Members membersCollection;
                // Listed items that are not members of the field are skipped.
                if (members.TryGetValue(filterItem, out membersCollection))
                {
                    var temp = membersCollection.Index;

                    if (type == "include")
                    {
                        for (int j = 0, tLength = temp.Count; j < tLength; j++)
                        {
                            int t = temp[j];
                            int val;
                            // The first include filter takes all rows of its members. A later one
                            // keeps only rows already in the include set. Example: a first include
                            // on rows {0,1,2} followed by a member with rows {2,3} leaves {2}.
                            if (!isIncludeType || list[type].IndexObject.TryGetValue(t, out val))
                            {
                                includeCollection[type].Index.Add(t);
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0, tLength = temp.Count; j < tLength; j++)
                        {
                            int t = temp[j];
                            int val;
                            // Excluded rows from every exclude filter build up in one shared
                            // entry, skipping rows already present.
                            if (!list[type].IndexObject.TryGetValue(t, out val))
                            {
                                list[type].Index.Add(t);
                            }
                        }
                    }
                }
            }

            if (type == "include")
            {
                // IndexObject is deduplicated, while Index keeps a row once for each member that
                // lists it.
                includeCollection[type].IndexObject = new SortedList<int, int>(includeCollection[type].Index.Distinct().ToDictionary(x => x, x => x));
            }
            else
            {
                list[type].IndexObject = new SortedList<int, int>(list[type].Index.Distinct().ToDictionary(x => x, x => x));
                // Only items that are real members are kept as the excluded names used by
                // ProcessExcludeFilter.
                this.fieldBasedFilterInfo[name].Member = new Dictionary<string, string>(filterItems.Where(item => members.ContainsKey(item)).Distinct().ToDictionary(x => x, x => x));
            }

            if (type == "include")
            {
                this.UpdateFilterMembers(filterItems, name, list, type, includeCollection[type], members);
            }
        }

        /// <summary>
        /// Replaces the shared include entry with this filter's row set. It then stores the members
        /// not selected as the field's filtered-out names, so ProcessExcludeFilter can prune an
        /// include filter the same way as an exclude.
        /// </summary>
        private void UpdateFilterMembers(
            List<string> filter,
            string name,
            Dictionary<string, Iterator> list,
            string type,
            Iterator indexCollection,
            Dictionary<string, Members> members)
        {
            List<string> actualFilterMembers = new List<string>();
            // Replacing the entry is what makes the next include filter intersect with this one
            // instead of with the union.
            PivotUtils.AddOrUpdateItem(list, type, indexCollection);

            for (int i = 0; i < filter.Count; i++)
            {
                if (members.ContainsKey(filter[i]))
                {
                    actualFilterMembers.Add(filter[i]);
                }
            }

            // Duplicate items and items that are not members are dropped before the complement is
            // built.
            actualFilterMembers = actualFilterMembers.Distinct().ToList();
            List<string> memberKeys = new List<string>(members.Keys);
            Dictionary<string, string> filterMember = actualFilterMembers.ToDictionary(x => x, x => x);
            List<string> noFilterMembers = new List<string>();
            // Example: members {A,B,C} and items [A,A,X] give actual [A] and the complement {B,C}.
            for (int i = 0; i < memberKeys.Count; i++)
            {
                string member = memberKeys[i];
                if (!filterMember.ContainsKey(member))
                {
                    noFilterMembers.Add(member);
                }
            }

            this.fieldBasedFilterInfo[name].Member = noFilterMembers.Distinct().ToDictionary(x => x, x => x);
        }

        /// <summary>
        /// Tests a nullable value against a comparison rule. The result is always false when value1
        /// is NaN.
        /// </summary>
        private static bool ValidateFilterValue(double? filterValue, ValueOperators operators, double value1, double value2)
        {
            bool state = false;
            // A null filterValue makes every lifted comparison false. So Equals and the ordered
            // operators give false, while NotBetween and the default not-equal case give true.
            if (!double.IsNaN(value1))
            {
                switch (operators)
                {
                    case ValueOperators.Equals:
                        state = filterValue == value1;
                        break;
                    case ValueOperators.GreaterThan:
                        state = filterValue > value1;
                        break;
                    case ValueOperators.GreaterThanOrEqualTo:
                        state = filterValue >= value1;
                        break;
                    case ValueOperators.LessThan:
                        state = filterValue < value1;
                        break;
                    case ValueOperators.LessThanOrEqualTo:
                        state = filterValue <= value1;
                        break;
                    case ValueOperators.Between:
                        // Both ends of Between are inclusive. Example: 5 with 1 and 5 is true, so
                        // NotBetween gives false.
                        state = (filterValue >= value1 && filterValue <= value2);
                        break;
                    case ValueOperators.NotBetween:
                        state = !(filterValue >= value1 && filterValue <= value2);
                        break;
                    default:
                        // Any operator not listed above is treated as not-equal to value1.
                        state = filterValue != value1;
                        break;
                }
            }

            return state;
        }

        private bool IsValidFilterField(Filter filterElement, bool allowMemberFiltering, bool allowLabelFiltering)
        {
            bool validFilter = false;
            // The field must be in FieldList; GetFilters checks this before calling.
            var fieldDetails = this.FieldList[filterElement.Name];
            // A member filter is valid only when the field is selected, member filtering is
            // allowed, and the type is Include or Exclude.
            if (fieldDetails.IsSelected & allowMemberFiltering)
            {
                if (filterElement.Type == FilterType.Include || filterElement.Type == FilterType.Exclude)
                {
                    var members = fieldDetails.Members;
                    var isValueField = false;
                    var values = this.DataSourceSettings.Values;
                    // A field that is also used as a value field is rejected as a member filter.
                    for (int j = 0, vLength = values?.Count ?? 0; j < vLength; j++)
                    {
                        if ((filterElement.Name == values[j].Name) && this.FieldList.ContainsKey(values[j].Name))
                        {
                            isValueField = true;
                            break;
                        }
                    }

                    // At least one filter item must be a current member of the field.
                    bool memberContains = false;
                    var filterItems = filterElement.Items ?? Array.Empty<string>();
                    for (int i = 0; i < filterItems.Length; i++)
                    {
                        if (members.ContainsKey(filterItems[i]))
                        {
                            memberContains = true;
                            break;
                        }
                    }

                    if (!isValueField && memberContains)
                    {
                        validFilter = true;
                    }
                }
            }

            // A Label, Date or Number filter on a field placed on rows or columns is valid
            // whenever label filtering is allowed, regardless of the member checks above.
            if (allowLabelFiltering)
            {
                var fFields = new List<FieldOptions>(this.DataSourceSettings.Rows);
                fFields = fFields.Concat(this.DataSourceSettings.Columns).ToList();
                var availLabelFilterType = new List<FilterType> { FilterType.Label, FilterType.Date, FilterType.Number };
                for (int j = 0, fLength = fFields.Count; j < fLength; j++)
                {
                    if (filterElement.Name == fFields[j].Name && this.FieldList.ContainsKey(fFields[j].Name) &&
                        availLabelFilterType.Contains(filterElement.Type))
                    {
                        validFilter = true;
                        break;
                    }
                }
            }

            return validFilter;
        }

        /// <summary>
        /// Searches the filtered header tree for the header that matches actualHeader and copies
        /// its row indices onto actualHeader. The result reports whether a match with at least one
        /// row index was found.
        /// </summary>
        private static bool ValidateFilteredHeaders(
            AxisSet actualHeader,
            List<AxisSet> filteredHeaders,
            string type,
            bool isHeaderAvail = false)
        {
            for (int i = 0, length = filteredHeaders.Count; i < length; i++)
            {
                // Once a match has set isHeaderAvail, the remaining iterations do nothing.
                if (!isHeaderAvail)
                {
                    AxisSet filteredHeader = filteredHeaders[i];
                    // A match needs equal ActualText, Level and levelName, each compared as a
                    // string.
                    if (PivotUtils.ConvertToString(actualHeader.ActualText) == PivotUtils.ConvertToString(filteredHeader.ActualText) &&
                        actualHeader.Level == filteredHeader.Level &&
                        PivotUtils.ConvertToString(actualHeader.ValueSort["levelName"]) == PivotUtils.ConvertToString(filteredHeader.ValueSort["levelName"]))
                    {
                        // Row headers copy the Index list and column headers copy IndexObject. The
                        // result is whether the copied collection is non-empty.
                        if (type == "row")
                        {
                            actualHeader.Index = filteredHeader.Index;
                            return filteredHeader.Index.Count > 0;
                        }
                        else
                        {
                            actualHeader.IndexObject = filteredHeader.IndexObject;
                            return filteredHeader.IndexObject.Keys.Count > 0;
                        }
                    }

                    // The search goes into the children of non-grand-total headers. A false result
                    // from below lets the search continue with the next sibling.
                    if (filteredHeader.HasChild && filteredHeader.Members.Count > 0 && filteredHeader.Type != "grand sum")
                    {
                        isHeaderAvail = ValidateFilteredHeaders(actualHeader, filteredHeader.Members, type, isHeaderAvail);
                    }
                }
            }

            return isHeaderAvail;
        }

        #endregion
    }
}
