/*
 * Builds the value cells of the pivot grid and applies value filters to row or column headers.
 * FillRowData fills child rows and then calls InsertRowSubTotals, which appends subtotal rows to
 * both the data matrix and RowHeaders. UpdateRowData writes each cell from GetValue, which chooses
 * between index, percentage-of-total and plain aggregation. The shared rawDataIndexPosition
 * collects the raw rows behind one aggregation and is reset after every cell and every filter
 * test, so it never carries over to the next one. ApplyValueFilter walks the header tree through
 * UpdateFilteredData, keeps members that pass, strips the raw indexes of failing members from
 * their ancestors and the grand total, and appends the grand total.
 */
#region Namespace
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
#endregion

namespace Syncfusion.Pivot.Engine
{
    public partial class PivotEngine<TValue>
    {
        #region PivotGridInternal Variables

        /// <summary>
        /// Acts only when the header at dataCount shows subtotals, is drilled and has children.
        /// With values on the row axis it appends one subtotal row per value field. Otherwise it
        /// appends a single "Total" row through FillTableData. New rows always go at data.Count(),
        /// so they land after everything already written.
        /// </summary>
        private void InsertRowSubTotals(
           Matrix<AxisSet> reformAxis,
           Matrix<AxisSet> columns,
           int dataCount,
           Matrix<Matrix<AxisSet>> data,
           int valueCount,
           AxisSet rowGrandTotal = null,
           AxisSet columnGrandTotal = null)
        {
            if (reformAxis[dataCount].ShowSubTotals && reformAxis[dataCount].IsDrilled && reformAxis[dataCount].HasChild)
            {
                // The comparison is ordinal, so only the exact lowercase "row" selects the
                // per-field subtotal layout.
                if (DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal))
                {
                    List<FieldOptions> values = GetValidFields(DataSourceSettings.Values, false);
                    // dataLen is re-read on each pass because the previous field's subtotal row
                    // has just been appended.
                    for (int fieldIndex = 0; fieldIndex < valueCount; fieldIndex++)
                    {
                        int dataLen = data.Count();
                        // Maps a data row to its RowHeaders slot by subtracting the first key of
                        // reformAxis. For example, 10 data rows with a first key of 2 give
                        // RowHeaders index 8.
                        int i = dataLen - reformAxis.Keys()[0];
                        // An empty or null caption falls back to the field name, and the subtotal
                        // label and sort key both use the result.
                        string caption = !string.IsNullOrEmpty(values[fieldIndex].Caption) ? values[fieldIndex].Caption : values[fieldIndex].Name;
                        AxisSet sum = CreateAxisSet("row", values[fieldIndex].Name, caption, 0, dataCount, 0, new Dictionary<string, object>(), "value", false, 0);
                        AxisSet prev = data[dataCount][0];
                        // The sort key joins the parent's level name, the header delimiter and the
                        // caption, so each value field's subtotal gets its own value-sort key
                        // under the same parent.
                        string key = prev.ValueSort["levelName"] + DataSourceSettings.ValueSortSettings.HeaderDelimiter + caption;
                        sum.ValueSort[key] = 1;
                        sum.ValueSort["levelName"] = key;
                        // The data row and its RowHeaders row are created together, so both
                        // matrices stay aligned on the same slot.
                        if (data[dataLen] == null)
                        {
                            data[dataLen] = new Matrix<AxisSet>();
                            RowHeaders[i] = new ContentMatrix<AxisSet>();
                        }
                        AxisSet sumObj = PivotUtils.FrameHeaderWithKeys(sum, true);
                        PivotUtils.FrameHeaderWithKeys(reformAxis[dataCount], true);
                        // The label becomes the parent's text, a space, and the field caption.
                        sumObj.FormattedText = prev.FormattedText + " " + sumObj.FormattedText;
                        // The subtotal is a leaf that cannot be drilled. IsSum lets UpdateRowData
                        // mark its cells as sums when subtotals are shown at the bottom.
                        sumObj.IsDrilled = false;
                        sumObj.HasChild = false;
                        sumObj.IsSum = true;
                        reformAxis[dataLen] = sumObj;
                        AxisSet set = PivotUtils.FrameHeaderWithKeys(sumObj, false, true);
                        // Column 0 holds the header. The same object is stored in both the data
                        // row and RowHeaders.
                        data[dataLen][0] = RowHeaders[i][0] = set;
                        // Value cells start at column 1. After each write, columnIndex is re-read
                        // from the row's Count(), so the next column's cell follows the last one
                        // written.
                        for (int j = 0, columnIndex = 1; j < columns.Count(); j++)
                        {
                            // The cell is aggregated against the parent header
                            // reformAxis[dataCount], not the new subtotal header, so it totals the
                            // parent's raw rows for this field.
                            UpdateRowData(dataLen, data, values[fieldIndex].Name, reformAxis[dataCount], columns[j], columnIndex, i, rowGrandTotal, columnGrandTotal);
                            columnIndex = data[dataLen].Count();
                        }
                    }
                }
                else
                {
                    // With values on the column axis, one subtotal row copies the parent header
                    // without its children, with " Total" added to its text and Type set to "sum".
                    List<AxisSet> data1 = new List<AxisSet>();
                    AxisSet key = PivotUtils.FrameHeaderWithKeys(reformAxis[dataCount], true);
                    key.FormattedText = key.FormattedText + " Total";
                    key.IsDrilled = false;
                    key.HasChild = false;
                    key.Members = new List<AxisSet>();
                    key.IsSum = true;
                    key.Type = "sum";
                    data1.Add(key);
                    FillTableData(data1, reformAxis, columns, data, valueCount, rowGrandTotal, columnGrandTotal);
                    // The parent's own row keeps only its header text at ColIndex 0. Its value
                    // cells are blanked, so the numbers show only on the Total row just filled.
                    Matrix<AxisSet> newSummaryData = data[dataCount];
                    for (int i = 0; i < newSummaryData.Count(); i++)
                    {
                        newSummaryData[i].FormattedText = newSummaryData[i].ColIndex == 0 ? newSummaryData[i].FormattedText : string.Empty;
                    }
                }

            }
        }

        /// <summary>
        /// Children are filled before the subtotal, so with showSubTotalsAtBottom the subtotal
        /// lands below them. When neither paging nor virtualization is on, the header's members are
        /// cleared after use, which leaves only the flattened rows.
        /// </summary>
        private void FillRowData(Matrix<AxisSet> reformAxis, Matrix<AxisSet> columns, int dataCount, Matrix<Matrix<AxisSet>> data,
            int valueCount, bool isLeastNode, int i, AxisSet rowGrandTotal, AxisSet columnGrandTotal)
        {
            if (!isLeastNode)
            {
                // A leaf node has no members to expand, so only non-leaf nodes recurse through
                // FillTableData.
                FillTableData(reformAxis[dataCount - i].Members, reformAxis, columns, data, valueCount, rowGrandTotal, columnGrandTotal);
            }
            if (showSubTotalsAtBottom)
            {
                InsertRowSubTotals(reformAxis, columns, dataCount, data, valueCount, rowGrandTotal, columnGrandTotal);
            }
            if (!enablePaging && !enableVirtualization)
                reformAxis[dataCount - i].Members = new List<AxisSet>();
        }

        /// <summary>
        /// Computes one value cell, lets the optional getValueCellInfo callback override the value
        /// and its formatting, formats the text, and writes the same AxisSet into data and
        /// RowHeaders at [dataCount][columnIndex].
        /// </summary>
        private void UpdateRowData(int dataCount, Matrix<Matrix<AxisSet>> data, string fieldName, AxisSet rowInfo, AxisSet columnInfo, int columnIndex, int actualCount, AxisSet rowGrandTotal, AxisSet columnGrandTotal)
        {
            double? value = GetValue(FieldList[fieldName], rowInfo, columnInfo, rowGrandTotal, columnGrandTotal);
            bool allowFormatting = true;
            // The callback is async, but here it is waited on synchronously, and its Value and
            // AllowFormatting replace the computed ones.
            if (getValueCellInfo != null)
            {
                SummaryTypes enumValue;
                // The parse result is ignored. An aggregate name that isn't a SummaryTypes member
                // leaves enumValue at its default.
                Enum.TryParse(FieldList[fieldName].AggregateType, out enumValue);
                AggregateEventArgs args = new AggregateEventArgs();
                args.FieldName = fieldName;
                args.Row = rowInfo;
                args.Column = columnInfo;
                args.Value = value;
                // CellSets lists the raw records behind this value, taken from the positions that
                // the aggregation just recorded in rawDataIndexPosition.
                args.CellSets = GetCellSet(rawDataIndexPosition);
                // A drilled header with children is a subtotal, a "grand sum" header is a grand
                // total, and anything else is a plain value. Columns are classified the same way.
                args.RowCellType = (rowInfo.HasChild && rowInfo.IsDrilled) ? "subTotal"
                    : (rowInfo.Type == "grand sum") ? "grandTotal" : "value";
                args.ColumnCellType = (columnInfo.HasChild && columnInfo.IsDrilled) ? "subTotal"
                    : (columnInfo.Type == "grand sum") ? "grandTotal" : "value";
                args.AggregateType = enumValue;
                args.AllowFormatting = true;

                args = getValueCellInfo(args).GetAwaiter().GetResult();
                value = args.Value;
                allowFormatting = args.AllowFormatting;
            }

            // This matches the case where GetValue returns null. A parent row with members whose
            // subtotals are switched off gets empty text.
            bool isMemberNotExists = (rowInfo.Members != null && rowInfo.Members.Count > 0
                    && !(rowInfo.ShowSubTotals && DataSourceSettings.ShowSubTotals && DataSourceSettings.ShowRowSubTotals));
            // Count and datetime aggregates are shown as the plain number. Other values use the
            // field's format, and a null value shows EmptyCellsTextContent, or empty text when
            // that is null.
            var formattedText = isMemberNotExists ? string.Empty
                : (value != null) ? ((FieldList[fieldName].AggregateType == "Count" || FieldList[fieldName].Type == "datetime") ? PivotUtils.ConvertToString(value) : GetFormattedValue(value, fieldName).FormattedText)
                : this.DataSourceSettings.EmptyCellsTextContent ?? string.Empty;

            // Percentage aggregates without a custom format for the field are shown in percent
            // format "P", so a ratio such as 0.25 displays as a percentage.
            if (value != null && !double.IsNaN((double)value) && !double.IsInfinity((double)value)
                && ((!FormatFields.ContainsKey(fieldName) && new string[] { "PercentageOfGrandTotal", "PercentageOfColumnTotal", "PercentageOfRowTotal" }.Contains(FieldList[fieldName].AggregateType))))
            {
                formattedText = Intl.GetNumericFormat(value, "P");
            }
            else if (!isMemberNotExists && value != null && double.IsNaN((double)value) && (new string[] { "PopulationStDev", "SampleStDev", "PopulationVar", "SampleVar" }).Contains(FieldList[fieldName].AggregateType))
            {
                // A NaN result from a standard deviation or variance aggregate is shown as
                // "#DIV/0!" instead of a number.
                formattedText = "#DIV/0!";
            }
            // When the callback turns formatting off, this overrides every rule above and gives
            // the raw number, or the empty-cell text when there is no value.
            formattedText = !allowFormatting
                ? ((value != null) ? PivotUtils.ConvertToString(value) : this.DataSourceSettings.EmptyCellsTextContent ?? string.Empty)
            : formattedText;
            // Value stores 0 for a null result. IsSum is set for any cell under a header with
            // children, any grand-total cell, or a bottom subtotal row. IndexObject keeps the raw
            // positions only when drill-through is enabled.
            data[dataCount][columnIndex] = RowHeaders[actualCount][columnIndex] = new AxisSet
            {
                Axis = "value",
                ActualText = fieldName,
                IndexObject = enableDrillThrough ? rawDataIndexPosition : new SortedList<int, int>(),
                RowHeaders = rowInfo.ValueSort != null ? rowInfo.ValueSort["levelName"] : string.Empty,
                ColumnHeaders = columnInfo.ValueSort != null ? columnInfo.ValueSort["levelName"] : string.Empty,
                FormattedText = formattedText,
                Value = !value.HasValue ? 0 : (double)value,
                RowIndex = dataCount,
                ColIndex = columnIndex,
                IsSum = rowInfo.HasChild || columnInfo.HasChild || rowInfo.Type == "grand sum" || columnInfo.Type == "grand sum" || (showSubTotalsAtBottom && rowInfo.IsSum),
                IsGrandSum = rowInfo.Type == "grand sum" || columnInfo.Type == "grand sum"
            };
            // Resets the shared raw-position list so the next cell's aggregation starts from
            // empty.
            rawDataIndexPosition = new SortedList<int, int>();
        }

        /// <summary>
        /// Row headers contribute their Index and column headers their IndexObject to every
        /// GetAggregatedValue call. A parent row with members and subtotals off always yields null.
        /// </summary>
        private double? GetValue(Field field, AxisSet row, AxisSet column, AxisSet rowGrandTotal, AxisSet columnGrandTotal)
        {
            Dictionary<string, double?> total = new Dictionary<string, double?>();
            // The index is (cell × grand total) / (row total × column total). For example, cell
            // 10, grand total 200, row total 40 and column total 25 give 2000 / 1000 = 2.
            if (field.AggregateType == "Index")
            {
                // The four pairs, in order, give the cell, the row total, the column total and the
                // grand total, stored under the keys listed next.
                List<AxisSet[]> set = new List<AxisSet[]>() { new AxisSet[] { row, column }, new AxisSet[] { row, columnGrandTotal }, new AxisSet[] { rowGrandTotal, column }, new AxisSet[] { rowGrandTotal, columnGrandTotal } };
                List<string> key = new List<string>() { "cVal", "rTotalVal", "cTotalVal", "gTotalVal" };
                for (int i = 0; i < set.Count; i++)
                {
                    PivotUtils.AddOrUpdateItem(total, key[i], GetAggregatedValue(set[i][0].Index, set[i][1].IndexObject, field.Index, field.AggregateType, field.Type));
                }
                double? cVal = total["cVal"];
                double? gTotalVal = total["gTotalVal"];
                // The non-short-circuit & only checks both HasValue flags, so any null part makes
                // the product null.
                double? eQValue = cVal.HasValue & gTotalVal.HasValue ? cVal.GetValueOrDefault() * gTotalVal.GetValueOrDefault() : (double?)null;
                double? rTotalVal = total["rTotalVal"];
                double? cTotalVal = total["cTotalVal"];
                double? nRValue = rTotalVal.HasValue & cTotalVal.HasValue ? rTotalVal.GetValueOrDefault() * cTotalVal.GetValueOrDefault() : (double?)null;
                double? result = eQValue.HasValue & nRValue.HasValue ? eQValue.GetValueOrDefault() / nRValue.GetValueOrDefault() : (double?)null;
                // This returns null when the cell itself has no value. A NaN or infinite ratio,
                // for example from a zero total, becomes 0.
                return row.Members != null && row.Members.Count > 0 && !(row.ShowSubTotals && DataSourceSettings.ShowRowSubTotals && DataSourceSettings.ShowSubTotals) ? null : total["cVal"] != null ? (result != null && !double.IsNaN((double)result) && !double.IsInfinity((double)result) ? result : 0) : total["cVal"];
            }

            // Divides the cell by a total chosen by type: the grand total, the column's total
            // (rowGrandTotal with this column), or the row's total (this row with
            // columnGrandTotal). For example, 30 out of 120 gives 0.25.
            if ((new string[] { "PercentageOfGrandTotal", "PercentageOfColumnTotal", "PercentageOfRowTotal" }).Contains(field.AggregateType))
            {
                List<AxisSet[]> set = new List<AxisSet[]>() { new AxisSet[] { row, column } };
                set.Add(field.AggregateType == "PercentageOfGrandTotal" ? new AxisSet[] { rowGrandTotal, columnGrandTotal } : field.AggregateType == "PercentageOfColumnTotal" ? new AxisSet[] { rowGrandTotal, column } : new AxisSet[] { row, columnGrandTotal });
                List<string> key = new List<string>() { "cVal", "gTotalVal" };
                for (int i = 0; i < set.Count; i++)
                {
                    PivotUtils.AddOrUpdateItem(total, key[i], GetAggregatedValue(set[i][0].Index, set[i][1].IndexObject, field.Index, field.AggregateType, field.Type));
                }

                double? cVal = total["cVal"];
                double? gTotalVal = total["gTotalVal"];
                double? result = cVal.HasValue & gTotalVal.HasValue ? cVal.GetValueOrDefault() / gTotalVal.GetValueOrDefault() : (double?)null;
                return row.Members != null && row.Members.Count > 0 && !(row.ShowSubTotals && DataSourceSettings.ShowRowSubTotals && DataSourceSettings.ShowSubTotals) ? null : total["cVal"] != null ? (result != null && !double.IsNaN((double)result) && !double.IsInfinity((double)result) ? result : 0) : total["cVal"];
            }
            else
            {
                // All other aggregate types are computed directly from the row's raw indexes and
                // the column's index object.
                return row.Members != null && row.Members.Count > 0 && !(row.ShowSubTotals && DataSourceSettings.ShowRowSubTotals && DataSourceSettings.ShowSubTotals) ? null : GetAggregatedValue(row.Index, column.IndexObject, field.Index, field.AggregateType, field.Type);
            }
        }

        /// <summary>
        /// The grand total is a copy of the matching axis grand total, or of the last element of
        /// rows when that total is null. If any member at the filter level was tested, the filtered
        /// list with the grand total appended replaces rows. Otherwise rows comes back unchanged.
        /// </summary>
        private async Task<List<AxisSet>> ApplyValueFilter(FieldOptions rowData, int level, List<AxisSet> rows,
            AxisSet columns, Dictionary<string, Filter> valueFilter,
            List<AxisSet> rowFilterData, string type)
        {
            AxisSet grandTotal = PivotUtils.FrameHeaderWithKeys(((type == "row" && rowGrandTotal != null)
                ? rowGrandTotal : ((type == "column" && columnGrandTotal != null) ? columnGrandTotal : rows[rows.Count - 1])), false, true);
            if (await this.UpdateFilteredData(false, rows, columns, valueFilter, rowFilterData, level, rowData.Name, grandTotal, type))
            {
                rowFilterData.Add(grandTotal);
                rows = rowFilterData;
            }
            UpdateCalcExpressionInfo(true);
            return rows;
        }

        /// <summary>
        /// Walks the headers recursively and returns true once any header at the target level has
        /// been tested. Ancestors above the level are copied with empty member lists that the
        /// recursion fills with surviving descendants.
        /// </summary>
        private async Task<bool> UpdateFilteredData(bool isValueFiltered, List<AxisSet> rows,
           AxisSet columns, Dictionary<string, Filter> filterSettings, List<AxisSet> rowFilterData,
           int level, string fieldName, AxisSet grandTotal, string type)
        {
            for (int i = 0, rowCount = rows.Count; i < rowCount; i++)
            {
                Filter filter;
                // When fieldName has no filter entry, nothing is copied and the incoming flag is
                // returned unchanged.
                if (filterSettings.TryGetValue(fieldName, out filter))
                {
                    AxisSet row = rows[i];
                    if (row.Level == level)
                    {
                        isValueFiltered = true;
                        FieldList[fieldName].IsExcelFilter = true;
                        Filter filterElement = filter;
                        double? data;
                        // The condition is tested against the filter's measure field, aggregated
                        // for this header against the single columns header.
                        Field fieldValues = FieldList[filterElement.Measure];
                        rawDataIndexPosition = new SortedList<int, int>();
                        if (type == "row")
                        {
                            // For rows, the row's Index is crossed with the column's IndexObject.
                            // For columns, the roles swap.
                            data = GetAggregatedValue(row.Index, columns.IndexObject, fieldValues.Index, fieldValues.AggregateType, fieldValues.Type);
                        }
                        else
                        {
                            data = GetAggregatedValue(columns.Index, row.IndexObject, fieldValues.Index, fieldValues.AggregateType, fieldValues.Type);
                        }
                        SummaryTypes enumValue;
                        Enum.TryParse(fieldValues.AggregateType, out enumValue);
                        AggregateEventArgs args = new AggregateEventArgs();
                        args.FieldName = fieldValues.Id;
                        args.Row = row;
                        args.Column = columns;
                        args.Value = data;
                        args.CellSets = GetCellSet(rawDataIndexPosition);
                        args.RowCellType = (row.HasChild && row.IsDrilled) ? "subTotal"
                            : (row.Type == "grand sum") ? "grandTotal" : "value";
                        args.ColumnCellType = (columns.HasChild && columns.IsDrilled) ? "subTotal"
                            : (columns.Type == "grand sum") ? "grandTotal" : "value";
                        args.AggregateType = enumValue;
                        args.AllowFormatting = true;
                        if (getValueCellInfo != null)
                        {
                            // The filter tests args.Value, so a getValueCellInfo override changes
                            // which members pass.
                            args = await getValueCellInfo(args);
                        }
                        rawDataIndexPosition = new SortedList<int, int>();
                        // Condition is parsed by name into ValueOperators. Failing members are
                        // taken out of valueFilteredHeaders, and their raw indexes are removed
                        // from their ancestors and the grand total. "grand sum" headers are never
                        // removed or added.
                        if (!ValidateFilterValue(args.Value, (ValueOperators)Enum.Parse(typeof(ValueOperators), filterElement.Condition.ToString()), PivotUtils.GetParsedValue(filterElement.Value1), PivotUtils.GetParsedValue(filterElement.Value2)) && row.Type != "grand sum")
                        {
                            AxisSet RemoveFilteredRow = RemoveFilteredData(row, valueFilteredHeaders);
                            ValidateParentData(RemoveFilteredRow != null ? RemoveFilteredRow : row, valueFilteredHeaders, grandTotal, 0, level, type);
                        }
                        else if (row.Type != "grand sum")
                        {
                            // Passing members are copied and flagged IsLevelFiltered, which
                            // RemoveFilteredData later requires for a match.
                            rowFilterData.Add(PivotUtils.FrameHeaderWithKeys(row, false, true));
                            rowFilterData[rowFilterData.Count - 1].IsLevelFiltered = true;
                        }
                    }
                    else if (row.HasChild && row.Members.Count > 0 && row.Type != "grand sum")
                    {
                        // Copies the ancestor with an empty member list, then recurses so that
                        // only the surviving descendants are added to it.
                        rowFilterData.Add(PivotUtils.FrameHeaderWithKeys(row, false, true));
                        AxisSet lastEle = rowFilterData[rowFilterData.Count - 1];
                        lastEle.Members = new List<AxisSet>();
                        lastEle.IsLevelFiltered = true;
                        isValueFiltered = await UpdateFilteredData(isValueFiltered, row.Members, columns, filterSettings,
                            lastEle.Members, level, fieldName, grandTotal, type);
                    }
                }
            }
            return isValueFiltered;
        }

        /// <summary>
        /// Starting at level i, every item whose level name is contained in the removed row's level
        /// name, and which is not at the filter level, loses the row's raw indexes. The grand total
        /// always loses them. It descends one level at a time until the filter level is reached.
        /// </summary>
        private static void ValidateParentData(AxisSet row, List<AxisSet> rows, AxisSet grandTotal, int i, int level, string type)
        {
            if (rows.Count > 0)
            {
                for (int j = 0, rowCount = rows.Count; j < rowCount; j++)
                {
                    AxisSet item = rows[j];
                    if (item.Level == i)
                    {
                        if (type == "row")
                        {
                            for (int index = 0, indexCount = row.Index.Count; index < indexCount; index++)
                            {
                                int value = row.Index[index];
                                // List.IndexOf with RemoveAt drops only the first occurrence of
                                // each index value.
                                if (grandTotal.Index.IndexOf(value) >= 0)
                                {
                                    grandTotal.Index.RemoveAt(grandTotal.Index.IndexOf(value));
                                }
                                if (PivotUtils.ConvertToString(row.ValueSort["levelName"]).Contains(PivotUtils.ConvertToString(item.ValueSort["levelName"]), StringComparison.Ordinal)
                                    && item.Level != level && (item.Index.IndexOf(value) >= 0))
                                {
                                    item.Index.RemoveAt(item.Index.IndexOf(value));
                                }
                            }
                        }
                        else
                        {
                            // For columns, the raw positions are the keys of IndexObject.
                            // SortedList.Remove does nothing when a key is absent.
                            List<int> indexValues = row.IndexObject.Keys.ToList();
                            for (int index = 0, indexCount = indexValues.Count; index < indexCount; index++)
                            {
                                int value = indexValues[index];
                                grandTotal.IndexObject.Remove(value);
                                if (PivotUtils.ConvertToString(row.ValueSort["levelName"]).Contains(PivotUtils.ConvertToString(item.ValueSort["levelName"]), StringComparison.Ordinal)
                                    && item.Level != level)
                                {
                                    item.IndexObject.Remove(value);
                                }
                            }
                        }
                        // It recurses only when the children sit exactly one level deeper and are
                        // not at the filter level itself.
                        if (item.Members.Count > 0 && item.Members[0].Level == (i + 1) && item.Members[0].Level != level)
                        {
                            ValidateParentData(row, item.Members, grandTotal, i + 1, level, type);
                        }
                    }
                }
            }
            else
            {
                // With no headers to walk, only the grand total is reduced. The change is made to
                // the grand total object passed in.
                grandTotal = RemoveIndexFromGrandTotal(row, grandTotal, type);
            }
        }

        /// <summary>
        /// Removes the row's raw indexes from the grand total's Index list for rows, or from its
        /// IndexObject keys for columns, and returns the same object.
        /// </summary>
        private static AxisSet RemoveIndexFromGrandTotal(AxisSet row, AxisSet grandTotal, string type)
        {
            if (type == "row")
            {
                for (int index = 0, indexCount = row.Index.Count; index < indexCount; index++)
                {
                    int value = row.Index[index];
                    if (grandTotal.Index.IndexOf(value) >= 0)
                    {
                        grandTotal.Index.RemoveAt(grandTotal.Index.IndexOf(value));
                    }
                }
            }
            else
            {
                List<int> indexValues = row.IndexObject.Keys.ToList();
                for (int index = 0, indexCount = row.IndexObject.Count; index < indexCount; index++)
                {
                    int value = indexValues[index];
                    grandTotal.IndexObject.Remove(value);
                }
            }
            return grandTotal;
        }

        /// <summary>
        /// Finds the header matching the row by axis, level name, text, level and ordinal, and only
        /// if the row is IsLevelFiltered. It removes the match from the list and returns the
        /// matched item from the copy. A match deeper in the members is removed there, but null is
        /// returned, so the caller uses the original row.
        /// </summary>
        private static AxisSet RemoveFilteredData(AxisSet row, List<AxisSet> rowFilterData)
        {
            // The loop reads a copy of the list, while removals and recursion act on the live
            // list.
            List<AxisSet> clonedSet = PivotUtils.CloneSet(rowFilterData, false);
            for (int index = 0, dataCount = clonedSet.Count; index < dataCount; index++)
            {
                AxisSet item = clonedSet[index];
                if (row.IsLevelFiltered && row.Axis == item.Axis && row.ValueSort["levelName"] == item.ValueSort["levelName"]
                    && row.ActualText == item.ActualText && row.Axis == item.Axis && row.Level == item.Level && row.Ordinal == item.Ordinal)
                {
                    rowFilterData.RemoveAt(index);
                    return item;
                }
                else if (rowFilterData[index].HasChild && rowFilterData[index].Members.Count > 0)
                {
                    RemoveFilteredData(row, rowFilterData[index].Members);
                }
            }
            return null;
        }

        /// <summary>
        /// Turns raw-data positions, the keys of the sorted list, into the matching CastData
        /// records. A null list gives an empty result.
        /// </summary>
        private List<object> GetCellSet(SortedList<int, int> rawIndexObject)
        {
            List<object> rawCells = new List<object>();
            if (rawIndexObject != null)
            {
                int[] index = rawIndexObject.Keys.ToArray();
                for (int j = 0, indexCount = index.Length; j < indexCount; j++)
                {
                    int k = index[j];
                    if (!(k > -1 && k < (CastData.Count) || CastData[k] != null))
                    {
                        continue;
                    }
                    rawCells.Add(CastData[k]);
                }
            }
            return rawCells;
        }
        #endregion
    }
}
