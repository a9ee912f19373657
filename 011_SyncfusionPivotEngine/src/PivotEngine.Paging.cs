/*
 * Splits the built row and column headers into the slice for the current page or scroll window,
 * recounts headers after a drill, and assigns raw data rows to header members. CalculatePageSize
 * works out page counts and start and end positions in ScrollPageInfo, then calls PerformSlicing
 * once for rows and once for columns. PerformSlicing recurses through the header tree and keeps a
 * running MemberCount, along with the PageInLimit and isLastMemberAdded flags, that every level of
 * one pass shares, so these must be reset between the two passes. UpdateHeadersCount adds or
 * removes one member's worth of cells per header in RowCount or ColumnCount when members expand or
 * collapse. InsertPosition and UpdateMembers recurse one field key at a time: raw row positions
 * are matched to headers by ordinal and text, and UpdateSlicedHeaders records each header's sort
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using Syncfusion.XlsIO;
using System.Globalization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Pivot Engine
    /// </summary>
    /// <typeparam name="TValue">dataSource entity</typeparam>
    public partial class PivotEngine<TValue>
    {
        /// <summary>
        /// variables
        /// </summary>
        internal PropertyInfoHelper<TValue> PropHelper { get; set; } = new PropertyInfoHelper<TValue>();

        /// <summary>
        /// grouped fields.
        /// </summary>
        internal Dictionary<string, string> GroupedFields { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// field formats
        /// </summary>
        internal Dictionary<string, FormatSettings> FormatFields { get; set; } = new Dictionary<string, FormatSettings>();

        /// <summary>
        /// Represents the calculated fields
        /// </summary>
        private Dictionary<string, CalculatedFields> calculatedFields = new Dictionary<string, CalculatedFields>();

        /// <summary>
        /// Represents the calculated formulas
        /// </summary>
        private Dictionary<string, List<CalculatedFormulas>> calculatedFormulas = new Dictionary<string, List<CalculatedFormulas>>();

        /// <summary>
        /// TRUE if empty Data.
        /// </summary>
        internal bool IsEmptyData { get; set; } = true;

        /// <summary>
        /// Member keys(unique names) which should be drilled down.
        /// </summary>
        private List<string> drilledMembersInfo = new List<string>();

        /// <summary>
        /// GroupingField for fields which should be grouped.
        /// </summary>
        internal Dictionary<string, string> GroupingFieldsInfo { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// RawDataIndex of the grouped field members.
        /// </summary>
        internal Dictionary<int, List<int>> GroupRawDataIndex { get; set; } = new Dictionary<int, List<int>>();

        /// <summary>
        /// RawDataIndex of the row and column members.
        /// </summary>
        private SortedList<int, int> rawDataIndexPosition = new SortedList<int, int>();

        /// <summary>
        /// Partial data of the row and column headers
        /// </summary>
        private Dictionary<string, List<AxisSet>> framedHeadersInfo = new Dictionary<string, List<AxisSet>>();

        /// <summary>
        /// Comprised data of the row and column headers
        /// </summary>
        private Dictionary<string, List<AxisSet>> saveDataHeaders = new Dictionary<string, List<AxisSet>>();

        /// <summary>
        /// RowHeaders with row and value cells.
        /// </summary>
        internal Matrix<ContentMatrix<AxisSet>> RowHeaders { get; set; } = new Matrix<ContentMatrix<AxisSet>>();

        /// <summary>
        /// Page size calculation
        /// </summary>
        private void CalculatePageSize()
        {
            // Nothing is sliced unless PageSettings exists and either paging or virtualization is
            // on; otherwise RowMembers and ColumnMembers keep every header.
            if (this.PageSettings != null)
            {
                if (enablePaging || enableVirtualization)
                {
                    // The number of value fields is the number of cells each header member takes
                    // on the axis that carries the values.
                    var values = this.GetValidFields(this.DataSourceSettings.Values);
                    // Any ValueAxis other than "row" counts as columns. Only one of the two value
                    // lengths is set here, and the other keeps whatever value it already had.
                    if (this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal))
                    {
                        this.ScrollPageInfo.RowValuesLength = values.Count;
                    }
                    else
                    {
                        this.ScrollPageInfo.ColumnValuesLength = values.Count;
                    }

                    // Page counts round up, so a partial last page still counts: 25 columns with a
                    // page size of 10 gives 3 pages.
                    this.ScrollPageInfo.ColumnPageCount = (int)Math.Ceiling((double)this.ScrollPageInfo.ColumnCount / (double)this.PageSettings.ColumnPageSize);
                    this.ScrollPageInfo.RowPageCount = (int)Math.Ceiling((double)this.ScrollPageInfo.RowCount / (double)this.PageSettings.RowPageSize);
                    // A requested page past the end is pulled back to the last page. With
                    // optimized rendering, any page after the first also jumps to the last page
                    // once (page + 1) × value length reaches the page count: page 3 with 2 values
                    // and 8 pages gives 4 × 2 = 8, so the page becomes 8.
                    this.PageSettings.CurrentColumnPage = this.PageSettings.CurrentColumnPage >= this.ScrollPageInfo.ColumnPageCount ||
                        (this.enableOptimizedRendering && this.PageSettings.CurrentColumnPage > 1 && (this.PageSettings.CurrentColumnPage + 1) * this.ScrollPageInfo.ColumnValuesLength >= this.ScrollPageInfo.ColumnPageCount) ? this.ScrollPageInfo.ColumnPageCount : this.PageSettings.CurrentColumnPage;
                    this.PageSettings.CurrentRowPage = this.PageSettings.CurrentRowPage >= this.ScrollPageInfo.RowPageCount ||
                        (this.enableOptimizedRendering && this.PageSettings.CurrentRowPage > 1 && (this.PageSettings.CurrentRowPage + 1) * this.ScrollPageInfo.RowValuesLength >= this.ScrollPageInfo.RowPageCount) ? this.ScrollPageInfo.RowPageCount : this.PageSettings.CurrentRowPage;
                    // Virtual scrolling without optimized rendering renders three page-sizes of
                    // headers as a buffer. Paging and optimized rendering render exactly one.
                    int orientationFactor = enablePaging || enableOptimizedRendering ? 1 : 3;

                    // Under virtualization the running count starts negative, one value-width
                    // back, plus one more when values sit on rows, so the first header brings it
                    // to zero or one. Paging starts the count at zero.
                    this.ScrollPageInfo.MemberCount = this.enablePaging ? 0 : -(this.DataSourceSettings.ValueAxis == "row" ?
                        this.ScrollPageInfo.RowValuesLength + 1 : this.ScrollPageInfo.RowValuesLength);
                    // Start position is (page − 1) × page size. Under virtualization it is scaled
                    // by the value length; paging adds 1 so the position is one-based. Paging page
                    // 3 with size 10 gives 21. Virtual page 3 with size 10 and 2 values gives 40.
                    this.ScrollPageInfo.RowStartPosition = ((this.PageSettings.CurrentRowPage * this.PageSettings.RowPageSize) - this.PageSettings.RowPageSize) * (enablePaging ? 1 : this.ScrollPageInfo.RowValuesLength) + (enablePaging ? 1 : 0);
                    // Under virtualization, a window that would run past RowCount is shifted back
                    // so it ends at RowCount. Start 40, size 10, factor 3 and 2 values give a
                    // 60-wide window; with RowCount 80, 100 > 80, so the start becomes 20.
                    var tempPosition = enablePaging ? this.ScrollPageInfo.RowStartPosition : (this.ScrollPageInfo.RowStartPosition + (this.PageSettings.RowPageSize * orientationFactor * this.ScrollPageInfo.RowValuesLength) > this.ScrollPageInfo.RowCount) ? (this.ScrollPageInfo.RowCount - (this.PageSettings.RowPageSize * orientationFactor * this.ScrollPageInfo.RowValuesLength)) : this.ScrollPageInfo.RowStartPosition;

                    // A negative start means the whole axis is smaller than one window, so the
                    // view resets to the top and to page 1.
                    if (tempPosition < 0)
                    {
                        tempPosition = this.ScrollPageInfo.RowStartPosition = 0;
                        this.PageSettings.CurrentRowPage = 1;
                    }

                    // The first-level offset keeps how far the start was shifted, modulo the page
                    // size (40 − 20 = 20, and 20 % 10 = 0). PerformSlicing later adds the level of
                    // the first header it takes.
                    this.ScrollPageInfo.RowFirstLevel = (this.ScrollPageInfo.RowStartPosition - tempPosition) % this.PageSettings.RowPageSize;
                    this.ScrollPageInfo.RowStartPosition = tempPosition;
                    // The end of the window is start plus window width. Paging subtracts 1 so the
                    // end is inclusive: start 21 and size 10 end at 30.
                    this.ScrollPageInfo.EndPosition = (this.ScrollPageInfo.RowStartPosition + (this.PageSettings.RowPageSize * orientationFactor * (this.enablePaging ? 1 : this.ScrollPageInfo.RowValuesLength)) - (enablePaging ? 1 : 0));
                    // The row end may reach RowCount + 1 at most, one beyond the column limit used
                    // below.
                    this.ScrollPageInfo.EndPosition = (this.ScrollPageInfo.EndPosition > this.ScrollPageInfo.RowCount + 1) ? this.ScrollPageInfo.RowCount + 1 : this.ScrollPageInfo.EndPosition;
                    // PerformSlicing reads EndPosition, MemberCount and PageInLimit as they were
                    // just set, so every assignment above must come before this call.
                    this.RowMembers = this.PerformSlicing(this.RowMembers, new List<AxisSet>(), this.ScrollPageInfo.RowStartPosition, "row");

                    // The running count, PageInLimit and the column buffer flag are reset so the
                    // column pass does not inherit state left by the row pass.
                    this.ScrollPageInfo.MemberCount = this.enablePaging ? 0 : -this.ScrollPageInfo.ColumnValuesLength;
                    this.ScrollPageInfo.PageInLimit = false;
                    this.ScrollPageInfo.ColumnHeaderBufferCalculated = false;
#pragma warning disable
                    // Uses the same start formula as rows, with column page size and column value
                    // length.
                    this.ScrollPageInfo.ColumnStartPosition = ((this.PageSettings.CurrentColumnPage * this.PageSettings.ColumnPageSize) - this.PageSettings.ColumnPageSize) * (enablePaging ? 1 : this.ScrollPageInfo.ColumnValuesLength) + (enablePaging ? 1 : 0);
#pragma warning restore
                    // Uses the same shift-back as rows, so a virtual column window never runs past
                    // ColumnCount.
                    tempPosition = enablePaging ? this.ScrollPageInfo.ColumnStartPosition : (this.ScrollPageInfo.ColumnStartPosition + (this.PageSettings.ColumnPageSize * orientationFactor * this.ScrollPageInfo.ColumnValuesLength)) > this.ScrollPageInfo.ColumnCount ? (this.ScrollPageInfo.ColumnCount - (this.PageSettings.ColumnPageSize * orientationFactor * this.ScrollPageInfo.ColumnValuesLength)) : this.ScrollPageInfo.ColumnStartPosition;

                    if (tempPosition < 0)
                    {
                        tempPosition = this.ScrollPageInfo.ColumnStartPosition = 0;
                        this.PageSettings.CurrentColumnPage = 1;
                    }

                    // Column first-level offset, derived exactly as for rows.
                    this.ScrollPageInfo.ColumnFirstLevel = (this.ScrollPageInfo.ColumnStartPosition - tempPosition) % this.PageSettings.ColumnPageSize;
                    this.ScrollPageInfo.ColumnStartPosition = tempPosition;
                    this.ScrollPageInfo.EndPosition = (this.ScrollPageInfo.ColumnStartPosition + (this.PageSettings.ColumnPageSize * orientationFactor * (this.enablePaging ? 1 : this.ScrollPageInfo.ColumnValuesLength)) - (enablePaging ? 1 : 0));
                    // The column end is clamped to ColumnCount itself.
                    this.ScrollPageInfo.EndPosition = (this.ScrollPageInfo.EndPosition > this.ScrollPageInfo.ColumnCount) ? this.ScrollPageInfo.ColumnCount : this.ScrollPageInfo.EndPosition;
                    // EndPosition was overwritten for columns just above, so the row value it held
                    // is gone by this call.
                    this.ColumnMembers = this.PerformSlicing(this.ColumnMembers, new List<AxisSet>(), this.ScrollPageInfo.ColumnStartPosition, "column");
                    // The shared counters are left at their idle values after both passes.
                    this.ScrollPageInfo.MemberCount = -1;
                    this.ScrollPageInfo.PageInLimit = false;

                    ValidateValueFields();

                    // For advanced aggregates, the grand-total header is put back at the end of a
                    // sliced axis when slicing dropped it but the full header list ends with one.
                    if (this.IsValueHasAdvancedAggregate)
                    {
                        if (this.RowMembers[this.RowMembers.Count - 1].Type != "grand sum" && this.HeaderInfo.RowHeaders[this.HeaderInfo.RowHeaders.Count - 1].Type == "grand sum")
                        {
                            this.RowMembers.Add(this.HeaderInfo.RowHeaders[this.HeaderInfo.RowHeaders.Count - 1]);
                        }

                        if (this.ColumnMembers[this.ColumnMembers.Count - 1].Type != "grand sum" && this.HeaderInfo.ColumnHeaders[this.HeaderInfo.ColumnHeaders.Count - 1].Type == "grand sum")
                        {
                            this.ColumnMembers.Add(this.HeaderInfo.ColumnHeaders[this.HeaderInfo.ColumnHeaders.Count - 1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Slice the row and column arranged headers
        /// </summary>
        /// <param name="headers">The row and column axis headers</param>
        /// <param name="slicedHeaders">The row and column sliced headers</param>
        /// <param name="startPosition">The current page starting position</param>
        /// <param name="axis">is it row or column header</param>
        /// <returns>Returns the header and axis set </returns>
        private List<AxisSet> PerformSlicing(List<AxisSet> headers, List<AxisSet> slicedHeaders, double startPosition, string axis)
        {
            // Column fields are keyed by name so a column header's own ShowSubTotals can be looked
            // up from the field name stored in its ValueSort "axis" entry.
            var fields = this.GetValidFields(this.DataSourceSettings.Columns).ToDictionary(x => x.Name, x => x);
            // The loop runs until the first index with no element, which is the end of the list or
            // the first null entry.
            for (int i = 0; headers.ElementAtOrDefault(i) != null; i++)
            {
                // With paging, the walk stops once the page end is reached, but the first header
                // of each list is always taken.
                if (this.enablePaging && this.ScrollPageInfo.EndPosition <= this.ScrollPageInfo.MemberCount && i != 0)
                {
                    break;
                }

                // Each header moves the running count by the axis's value length: with 3 values on
                // columns, each column member counts 3.
                this.ScrollPageInfo.MemberCount += axis.Equals("column", StringComparison.Ordinal) ? this.ScrollPageInfo.ColumnValuesLength : this.ScrollPageInfo.RowValuesLength;

                // update the firstlevel count
                if (startPosition <= this.ScrollPageInfo.MemberCount && !this.ScrollPageInfo.PageInLimit)
                {
                    if (axis.Equals("column", StringComparison.Ordinal))
                    {
                        this.ScrollPageInfo.ColumnFirstLevel += headers[i].Level;
                    }
                    else
                    {
                        this.ScrollPageInfo.RowFirstLevel += headers[i].Level;
                    }

                    this.ScrollPageInfo.PageInLimit = true;
                }

                // update the buffer member and break condition.
                if (this.ScrollPageInfo.PageInLimit && this.ScrollPageInfo.EndPosition <= this.ScrollPageInfo.MemberCount && !this.enablePaging)
                {
                    if (!axis.Equals("column", StringComparison.Ordinal))
                    {
                        break;
                    }
                    else
                    {
                        if (headers[i].Members.Count == 0)
                        {
                            if (this.ScrollPageInfo.ColumnHeaderBufferCalculated)
                            {
                                break;
                            }
                            else
                            {
                                this.ScrollPageInfo.ColumnHeaderBufferCalculated = true;
                                this.ScrollPageInfo.EndPosition += headers[i].Level * this.ScrollPageInfo.ColumnValuesLength;
                            }
                        }
                        else
                        {
                            if (this.ScrollPageInfo.ColumnHeaderBufferCalculated)
                            {
                                break;
                            }
                        }
                    }
                }

                // A header with children is added as a copy with no children, so the recursion
                // below fills it only with children on the page. Leaf headers are added as the
                // same object.
                slicedHeaders.Add(headers[i].Members != null && headers[i].Members.Count > 0 ? RemoveChildMembers(headers[i]) : headers[i]);

                if (headers[i].Members.Count > 0)
                {
                    if (axis.Equals("column", StringComparison.Ordinal))
                    {
                        // When subtotals are off globally, for columns, or for this header's
                        // field, the parent column takes no cells of its own, so its value-width
                        // is taken back out of the count.
                        this.ScrollPageInfo.MemberCount -= !this.DataSourceSettings.ShowSubTotals || !this.DataSourceSettings.ShowColumnSubTotals || !fields[Convert.ToString(headers[i].ValueSort["axis"], System.Globalization.CultureInfo.InvariantCulture)].ShowSubTotals ? this.ScrollPageInfo.ColumnValuesLength : 0;
                        // If the end was already reached at this parent, one more value-width is
                        // removed and the flag is set. After the children are sliced, the flag
                        // hides this copy's subtotal.
                        if (this.isLastMemberAdded == false && this.ScrollPageInfo.EndPosition <= this.ScrollPageInfo.MemberCount)
                        {
                            this.ScrollPageInfo.MemberCount -= this.ScrollPageInfo.ColumnValuesLength;
                            this.isLastMemberAdded = true;
                        }
                    }

                    // With subtotals at the bottom in a non-tabular layout, a parent takes one
                    // extra position for its trailing total row.
                    if (showSubTotalsAtBottom && !this.isTabular)
                    {
                        this.ScrollPageInfo.MemberCount = this.ScrollPageInfo.MemberCount + 1;
                    }

                    // The recursion shares startPosition and all ScrollPageInfo counters, so
                    // children continue the same running count.
                    slicedHeaders[slicedHeaders.Count - 1].Members = this.PerformSlicing(headers[i].Members, new List<AxisSet>(), startPosition, axis);
                    // The flag is consumed here and cleared so the next sibling starts without it.
                    if (this.isLastMemberAdded)
                    {
                        slicedHeaders[slicedHeaders.Count - 1].ShowSubTotals = false;
                        this.isLastMemberAdded = false;
                    }
                }

                // With paging and column subtotals shown, a nested header that reaches the page
                // end and is not the last sibling takes one value-width back and sets the flag.
                // The caller one level up then hides its parent's subtotal.
                if (this.enablePaging && this.DataSourceSettings.ShowSubTotals && this.DataSourceSettings.ShowColumnSubTotals && axis.Equals("column", StringComparison.Ordinal) && this.ScrollPageInfo.EndPosition <= this.ScrollPageInfo.MemberCount && headers.Count > i + 1 && headers[i].Level > 0 && !this.isLastMemberAdded)
                {
                    this.ScrollPageInfo.MemberCount -= this.ScrollPageInfo.ColumnValuesLength;
                    this.isLastMemberAdded = true;
                }

                // Same rule for rows, only when row subtotals are placed at the bottom.
                if (this.enablePaging && this.DataSourceSettings.ShowSubTotals && this.DataSourceSettings.ShowRowSubTotals && this.DataSourceSettings.SubTotalsPosition == SubTotalsPosition.Bottom && axis.Equals("row", StringComparison.Ordinal) && this.ScrollPageInfo.EndPosition <= this.ScrollPageInfo.MemberCount && headers.Count > i + 1 && headers[i].Level > 0 && !this.isLastMemberAdded)
                {
                    this.ScrollPageInfo.MemberCount -= this.ScrollPageInfo.RowValuesLength;
                    this.isLastMemberAdded = true;
                }

                // Headers before the page start are still counted but are taken back out of the
                // result.
                if (!this.ScrollPageInfo.PageInLimit)
                {
                    slicedHeaders.RemoveAt(slicedHeaders.Count - 1);
                }

                // break the current row and column axis loop if current page is not in limit
                if (headers[i].Level == 0 && this.ScrollPageInfo.PageInLimit && this.ScrollPageInfo.EndPosition <= this.ScrollPageInfo.MemberCount)
                {
                    break;
                }
            }

            return slicedHeaders;
        }

        /// <summary>
        /// Method to remove child members
        /// </summary>
        /// <param name="member"> AxisSet</param>
        /// <returns>AxisSet</returns>
        private static AxisSet RemoveChildMembers(AxisSet member)
        {
            // Returns a copy with an empty Members list. Index and IndexObject are copied into new
            // collections, while ValueSort, Style, RowHeaders and ColumnHeaders stay shared with
            // the original header.
            return new AxisSet
            {
                ActualText = member.ActualText,
                Axis = member.Axis,
                ColIndex = member.ColIndex,
                ColOrdinal = member.ColOrdinal,
                ColSpan = member.ColSpan,
                ColumnHeaders = member.ColumnHeaders,
                CssClass = member.CssClass,
                DateText = member.DateText,
                EnableHyperlink = member.EnableHyperlink,
                FormattedText = member.FormattedText,
                HasChild = member.HasChild,
                Hierarchy = member.Hierarchy,
                Index = member.Index != null ? new List<int>(member.Index) : member.Index,
                IndexObject = member.IndexObject != null ? new SortedList<int, int>(member.IndexObject) : member.IndexObject,
                IsDrilled = member.IsDrilled,
                IsLevelFiltered = member.IsLevelFiltered,
                IsNamedSet = member.IsNamedSet,
                IsSum = member.IsSum,
                Level = member.Level,
                LevelUniqueName = member.LevelUniqueName,
                Members = new List<AxisSet>(),
                MemberType = member.MemberType,
                Ordinal = member.Ordinal,
                ParentUniqueName = member.ParentUniqueName,
                RowHeaders = member.RowHeaders,
                RowIndex = member.RowIndex,
                RowOrdinal = member.RowOrdinal,
                RowSpan = member.RowSpan,
                ShowSubTotals = member.ShowSubTotals,
                Style = member.Style,
                Type = member.Type,
                Value = member.Value,
                ValueSort = member.ValueSort
            };
        }

        /// <summary>
        /// Updates the rowCount, colCount after drill
        /// </summary>
        /// <param name="headers">axisCollection</param>
        /// <param name="axis">column or row</param>
        /// <param name="position">matrix length</param>
        /// <param name="fields">field list</param>
        /// <param name="action">drill up or drill down</param>
        /// <param name="isDrill">If the members are in drilled postiion</param>
        private void UpdateHeadersCount(List<AxisSet> headers, string axis, int position, List<FieldOptions> fields, string action, bool isDrill = false)
        {
            // Value fields decide how many cells one header adds or removes.
            var values = this.GetValidFields(this.DataSourceSettings.Values);

            // A drilled level shows subtotals only if they are on globally, for this axis, and for
            // the field at this depth. A depth past the field list counts as shown.
            bool showSubtotals = this.DataSourceSettings.ShowSubTotals && (axis.Equals("column", StringComparison.Ordinal) ? this.DataSourceSettings.ShowColumnSubTotals : this.DataSourceSettings.ShowRowSubTotals) && (fields.Count > position ? fields[position].ShowSubTotals : true);

            for (int i = 0; i < headers.Count; i++)
            {
                if (axis.Equals("row", StringComparison.Ordinal))
                {
                    // "plus" adds and any other action subtracts. Each row header is worth values
                    // + 1 rows when values are on rows, otherwise 1. Expanding two headers with 3
                    // values on rows adds 8.
                    this.ScrollPageInfo.RowCount -= action == "plus" ? -(this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) ? values.Count + 1 : 1) : this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) ? values.Count + 1 : 1;
                }
                else
                {
                    // Each column header is worth one cell per value field when values are on
                    // columns, otherwise a single column.
                    this.ScrollPageInfo.ColumnCount -= action == "plus" ? -(this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) ? 1 : values.Count) : this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) ? 1 : values.Count;
                }

                if (headers[i].Members.Count > 0)
                {
                    // Nested members are counted at the next field depth and marked as drilled.
                    this.UpdateHeadersCount(headers[i].Members, axis, position + 1, fields, action, true);
                }
            }

            // With subtotals hidden on a drilled column level, the parent takes no cells of its
            // own. Expanding takes one value-width off and collapsing gives it back. This uses
            // ColumnValuesLength as CalculatePageSize last set it.
            if (axis.Equals("column", StringComparison.Ordinal) && !showSubtotals && isDrill)
            {
                this.ScrollPageInfo.ColumnCount += action == "plus" ? -this.ScrollPageInfo.ColumnValuesLength : this.ScrollPageInfo.ColumnValuesLength;
            }
        }

        /// <summary>
        /// Ordering the axis members based on the ordinal
        /// </summary>
        /// <param name="headers">headers</param>
        private static Dictionary<double, int> GetOrderedIndex(List<AxisSet> headers)
        {
            // Maps each header's ordinal to its position in the list, leaving out the grand total.
            // When two headers share an ordinal, the later position is kept.
            Dictionary<double, int> orderInfo = new Dictionary<double, int>();
            for (int index = 0; index < headers.Count; index++)
            {
                if (headers[index].Type != "grand sum")
                {
                    orderInfo[headers[index].Ordinal] = index;
                }
            }

            return orderInfo;
        }

        /// <summary>
        /// Insert position for slicedHeaders
        /// </summary>
        /// <param name="headers">headers</param>
        private List<AxisSet> InsertTotalPosition(List<AxisSet> headers)
        {
            // The grand-total header at the end is given the filterMembers list itself as its
            // Index, and each of those row positions is added to its IndexObject.
            if (headers[headers.Count - 1] != null && headers[headers.Count - 1].Type == "grand sum")
            {
                headers[headers.Count - 1].Index = this.filterMembers;
                for (var j = 0; j < this.filterMembers.Count; j++)
                {
                    headers[headers.Count - 1].IndexObject[this.filterMembers[j]] = this.filterMembers[j];
                }
            }

            return headers;
        }

        /// <summary>
        /// Spreads the raw row positions in position over the headers of one level, keyed by
        /// keys[keyIndex], and then recurses into child levels. Null keys give an empty list.
        /// </summary>
        private List<AxisSet> InsertPosition(List<FieldOptions> keys, int keyIndex, List<int> position, string parentMember, List<AxisSet> slicedHeaders)
        {
            // Ordinal-to-position lookup so each raw row finds its header without scanning.
            var headerInfo = PivotEngine<TValue>.GetOrderedIndex(slicedHeaders);
            List<AxisSet> newPosition = new List<AxisSet>();
            if (keys != null)
            {
                Dictionary<string, Iterator> decisionCollection = new Dictionary<string, Iterator>();
                var fieldName = keys[keyIndex].Name;
                var key = this.FieldList[fieldName].Index;
                // Rows with no member value are shown with the localized out-of-range text for
                // grouped fields and the localized null text otherwise. English defaults are used
                // when the locale has no entry.
                string defaultHeaderText = this.GroupedFields != null && this.GroupedFields.ContainsKey(fieldName) ? (Locale.GetValueOrDefault("GroupOutOfRange") == null ? "OutOfRange" : Locale.GetValueOrDefault("GroupOutOfRange")) : (Locale.GetValueOrDefault("Null") == null ? "Null" : Locale.GetValueOrDefault("Null"));
                for (int j = 0, cnt = position.Count; j < cnt; j++)
                {
                    // The cell for this field in the row's valueMatrix entry gives the member
                    // ordinal that is matched against the header ordinals.
                    var posOrdinal = this.valueMatrix[position[j]][key].Ordinal;
                    if (headerInfo.TryGetValue((double)posOrdinal, out var index))
                    {
                        var fieldIndex = Fields.FindIndex(a => a == fieldName);
                        object memberName = this.valueMatrix[position[j]][key].Member;
                        // Datetime members use the value's own ToString. Other members are
                        // converted with the invariant culture, so the text matches the header's
                        // FormattedText.
                        string headerText = this.FieldList.TryGetValue(fieldName, out var field) && field.Type == "datetime" ? (memberName == null ? defaultHeaderText : memberName.ToString()) : (memberName == null ? defaultHeaderText : Convert.ToString(memberName, System.Globalization.CultureInfo.InvariantCulture));
                        // Text must also match, so a row whose ordinal happens to equal another
                        // header's ordinal is not wrongly assigned.
                        if (slicedHeaders[index] != null && slicedHeaders[index].FormattedText == headerText)
                        {
                            // Rows are grouped per header by ordinal. The first row creates an
                            // Iterator, and later rows are appended to it.
                            string hierarchyKey = Convert.ToString(posOrdinal, System.Globalization.CultureInfo.InvariantCulture);
                            if (decisionCollection.TryGetValue(hierarchyKey, out var decisionObject))
                            {
                                decisionObject.Index.Add(position[j]);
                                decisionObject.IndexObject[position[j]] = position[j];
                            }
                            else
                            {
                                decisionCollection[hierarchyKey] = new Iterator();
                                decisionObject = decisionCollection[hierarchyKey];
                                // The header's Index and the iterator's Index are one list, so
                                // rows appended later also appear on the header.
                                slicedHeaders[index].Index = decisionObject.Index = new List<int>() { position[j] };
                                if (decisionObject.IndexObject == null)
                                {
                                    decisionObject.IndexObject = new SortedList<int, int>();
                                }

                                decisionObject.IndexObject[position[j]] = position[j];
                                // Sort information is written once per header, when its first row
                                // is found.
                                slicedHeaders = this.UpdateSlicedHeaders(index, decisionObject, keys, keyIndex, parentMember, slicedHeaders);
                                newPosition.Add(new AxisSet { Members = new List<AxisSet>() });
                            }
                        }
                    }
                }

                // Child levels are filled next, using the row lists just collected.
                return UpdateMembers(newPosition, slicedHeaders, keys, keyIndex);
            }

            return newPosition;
        }

        private List<AxisSet> UpdateSlicedHeaders(int index, Iterator decisionObject, List<FieldOptions> keys, int keyIndex, string parentMember, List<AxisSet> slicedHeaders)
        {
            // IndexObject is shared with the iterator, so positions added later for this header
            // show up here as well.
            slicedHeaders[index].IndexObject = decisionObject.IndexObject;
            slicedHeaders[index].ValueSort = null;      // To add the sorting field and ordering based on the hierarchy
            if (slicedHeaders[index].ValueSort == null)
            {
                slicedHeaders[index].ValueSort = new Dictionary<string, object>();
            }

            // ValueSort holds the field name under "axis", the level path under "levelName", and
            // the path itself as a key with value 1. PerformSlicing reads the "axis" entry to find
            // the field's subtotal setting.
            slicedHeaders[index].ValueSort["axis"] = keys[keyIndex].Name;
            if (keyIndex != 0)
            {
                // Nested levels build the path as parent path + header delimiter + text, so child
                // "Q1" under parent path "2020" gets "2020", then the delimiter, then "Q1".
                slicedHeaders[index].ValueSort["levelName"] = parentMember + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + slicedHeaders[index].FormattedText;
                slicedHeaders[index].ValueSort[parentMember + this.DataSourceSettings.ValueSortSettings.HeaderDelimiter + slicedHeaders[index].FormattedText] = 1;
            }
            else
            {
                // Top-level headers use their own text as the path.
                slicedHeaders[index].ValueSort[slicedHeaders[index].FormattedText] = 1;
                slicedHeaders[index].ValueSort["levelName"] = slicedHeaders[index].FormattedText;
            }

            return slicedHeaders;
        }

        private List<AxisSet> UpdateMembers(List<AxisSet> hierarchy, List<AxisSet> slicedHeaders, List<FieldOptions> keys, int keyIndex)
        {
            // Empty placeholder entries are added to hierarchy before the loop below, which pairs
            // them with slicedHeaders by index.
            for (var k = hierarchy.Count; k < slicedHeaders.Count; k++)
            {
                hierarchy.Add(new AxisSet { Members = new List<AxisSet>() });
            }

            for (int y = 0, len = hierarchy.Count; y < len; y++)
            {
                // Only headers with children recurse. Each child level receives this header's raw
                // rows, and its level path as the parent, falling back to its text when there is
                // no path.
                if (slicedHeaders[y].Members.Count > 0)
                {
                    string parent = null;
                    if (slicedHeaders[y].ValueSort != null && slicedHeaders[y].ValueSort["levelName"] != null)
                    {
                        parent = Convert.ToString(slicedHeaders[y].ValueSort["levelName"], System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // InsertPosition writes Index and ValueSort straight onto the child headers
                    // passed in, so the real tree is updated. The returned list is stored only on
                    // the placeholder.
                    hierarchy[y].Members = this.InsertPosition(keys, keyIndex + 1, slicedHeaders[y].Index, parent ?? slicedHeaders[y].FormattedText, slicedHeaders[y].Members);
                }
            }

            return hierarchy;
        }
    }
}
