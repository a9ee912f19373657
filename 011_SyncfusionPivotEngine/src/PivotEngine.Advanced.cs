/*
 * Computes the advanced summary types for the pivot grid in two passes that share the
 * aggregateHeaderInfo field. ProcessAggregatedHeaders walks the row and column member trees and,
 * for each value field with an advanced type, records which headers act as the base or parent.
 * PerformAdvancedAggregation then finds every grid cell of those value fields and passes them to
 * UpdateAggregation, which dispatches by type and writes FormattedText and AggregateValueMatrix.
 * Each routine removes the cells it handles from a shared index, and every cell left over is reset
 * afterwards, so header collection must run before aggregation.
 */
#region Namespace
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
#endregion

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Helper class for calculate PivotEngine
    /// </summary> 
    public partial class PivotEngine<TValue>
    {
        #region Private Methods

        /// <summary>
        /// Rebuilds aggregateHeaderInfo from scratch for the current layout. Every advanced value
        /// field's name goes into Values, and its base or parent headers go into SelectedHeader.
        /// The loop index i is passed on as the value position, which later becomes a row offset
        /// when value headers sit on the row axis.
        /// </summary>
        private void ProcessAggregatedHeaders(List<FieldOptions> rows, List<FieldOptions> columns, List<AxisSet> rowMembers, List<AxisSet> columnMembers, List<FieldOptions> values)
        {
            this.aggregateHeaderInfo = new AggregateHeader() { SelectedHeader = new List<SelectedHeader>(), Values = new List<string>() };
            for (int i = 0; i < values.Count; i++)
            {
                switch (values[i].Type)
                {
                    // These three types need a base field and base item, so they are resolved
                    // separately.
                    case SummaryTypes.PercentageOfParentTotal:
                    case SummaryTypes.DifferenceFrom:
                    case SummaryTypes.PercentageOfDifferenceFrom:
                        this.UpdateAggregateHeaders(rows, columns, rowMembers, columnMembers, values, i);
                        break;

                    case SummaryTypes.PercentageOfParentRowTotal:
                    case SummaryTypes.PercentageOfParentColumnTotal:
                        this.aggregateHeaderInfo.Values.Add(values[i].Name);
                        // Row-total percentages walk the row member tree and column-total
                        // percentages walk the column tree, with the axis tag set to match. No
                        // base item is used.
                        this.FillAggregatedHeaderInfo(values[i].Type == SummaryTypes.PercentageOfParentRowTotal ? rowMembers : columnMembers, values[i].Name, null, false, values[i].Type == SummaryTypes.PercentageOfParentRowTotal ? "row" : "column", values[i].Type, this.aggregateHeaderInfo.SelectedHeader, i);
                        break;

                    // Running totals take the column tree when values are shown as row headers
                    // (value axis "row" with more than one value or AlwaysShowValueHeader).
                    // Otherwise they take the row tree.
                    case SummaryTypes.RunningTotals:
                        this.aggregateHeaderInfo.Values.Add(values[i].Name);
                        this.FillAggregatedHeaderInfo((this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) && (values.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader)) ? columnMembers : rowMembers, values[i].Name, null, false, (this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) && (values.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader)) ? "column" : "row", values[i].Type, this.aggregateHeaderInfo.SelectedHeader, i);
                        break;
                }
            }
        }

        /// <summary>
        /// Resolves the base field and base item for one value field, finds which axis holds that
        /// field, and collects the matching headers from that axis. If the base field is on neither
        /// axis, the name is still recorded in Values but no SelectedHeader is added.
        /// </summary>
        private void UpdateAggregateHeaders(List<FieldOptions> rows, List<FieldOptions> columns, List<AxisSet> rowMembers, List<AxisSet> columnMembers, List<FieldOptions> values, int index)
        {
            this.aggregateHeaderInfo.Values.Add(values[index].Name);
            // An explicit BaseField wins. Otherwise the default is the first column field when
            // value headers sit on the row axis and columns exist, else the first row field, else
            // null.
            string baseField = !string.IsNullOrEmpty(values[index].BaseField) ? values[index].BaseField : ((this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) && (values.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader) && columns.Count != 0) ? columns[0].Name : (rows.Count > 0 ? rows[0].Name : null));
            // An explicit BaseItem wins. Otherwise the default is the first member key of the base
            // field in FieldList, or null if the field is unknown.
            string baseItem = !string.IsNullOrEmpty(values[index].BaseItem) ? values[index].BaseItem : (!string.IsNullOrEmpty(baseField) && this.FieldList.TryGetValue(baseField, out Field field)) ? field.Members.Keys.ToList()[0] : null;
            bool isFieldRow = false;
            // Rows are searched first, so a field present on both axes is treated as a row field.
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Name == baseField)
                {
                    // PercentageOfParentTotal needs no base item, and it passes the field's
                    // position in the row list as the level at which parent groups start. The
                    // difference types pass the base item with level 0, which they ignore.
                    this.FillAggregatedHeaderInfo(rowMembers, values[index].Name, values[index].Type.Equals(SummaryTypes.PercentageOfParentTotal) ? null : baseItem, false, "row", values[index].Type, this.aggregateHeaderInfo.SelectedHeader, index, values[index].Type.Equals(SummaryTypes.PercentageOfParentTotal) ? i : (int?)0);
                    isFieldRow = true;
                    break;
                }
            }

            // The column search runs only when the base field was not found among the row fields.
            if (!isFieldRow)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i].Name == baseField)
                    {
                        this.FillAggregatedHeaderInfo(columnMembers, values[index].Name, values[index].Type.Equals(SummaryTypes.PercentageOfParentTotal) ? null : baseItem, false, "column", values[index].Type, this.aggregateHeaderInfo.SelectedHeader, index, values[index].Type.Equals(SummaryTypes.PercentageOfParentTotal) ? i : (int?)0);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks a header tree recursively and appends SelectedHeader entries to selectedHeaders.
        /// The difference types match headers by base item. The parent and running types record
        /// every grand-sum header and every header with children. PercentageOfParentTotal delegates
        /// each header to FillHeadersByParentTotal. isChildren tells whether the call is already
        /// inside a matched base-item subtree.
        /// </summary>
        private void FillAggregatedHeaderInfo(List<AxisSet> headers, string name, string baseItem, bool isChildren, string type, SummaryTypes aggregateType, List<SelectedHeader> selectedHeaders, int vIndex, object level = null)
        {
            for (int i = 0; i < headers.Count; i++)
            {
                switch (aggregateType)
                {
                    case SummaryTypes.DifferenceFrom:
                    case SummaryTypes.PercentageOfDifferenceFrom:
                        // The levelName is split on '.' and compared part by part. For example, a
                        // levelName "2019.Q1" matches base item "Q1".
                        if (PivotUtils.ConvertToString(headers[i].ValueSort["levelName"]).Split('.').ToList().IndexOf(baseItem) != -1)
                        {
                            // At the top level, the entry keeps the whole sibling list as
                            // AggregateHeaders, because each sibling is compared against this
                            // base. Inside a matched subtree, only the header itself is kept.
                            // ValueCount stores vIndex + 1.
                            selectedHeaders.Add(CreateHeaderInfo(baseItem, headers[i].Level, type, isChildren, name, aggregateType, (string)headers[i].ValueSort["levelName"], isChildren ? new List<AxisSet>() { headers[i] } : headers, vIndex + 1));
                            if (headers[i].Members.Count > 0)
                            {
                                // Matches inside the base item's subtree are nested under the new
                                // entry's ChildMembers, so UpdateDifferenceFromTotals can process
                                // them as child headers.
                                this.FillAggregatedHeaderInfo(headers[i].Members, name, baseItem, true, type, aggregateType, selectedHeaders[selectedHeaders.Count - 1].ChildMembers, vIndex, null);
                            }
                        }
                        else if (headers[i].Members.Count > 0)
                        {
                            // A header that does not match still passes its children through at
                            // the same list level, so the base item can be found deeper in the
                            // tree.
                            this.FillAggregatedHeaderInfo(headers[i].Members, name, baseItem, false, type, aggregateType, selectedHeaders, vIndex, null);
                        }
                        break;

                    case SummaryTypes.PercentageOfParentRowTotal:
                    case SummaryTypes.PercentageOfParentColumnTotal:
                    case SummaryTypes.RunningTotals:
                        // A grand-sum header becomes one entry whose AggregateHeaders are its
                        // siblings, so each of them is divided by, or accumulated against, the
                        // grand total.
                        if (headers[i].Type == "grand sum")
                        {
                            selectedHeaders.Add(CreateHeaderInfo(null, headers[i].Level, type, false, name, aggregateType, (string)headers[i].ValueSort["levelName"], headers, vIndex + 1));
                        }
                        else if (headers[i].Members.Count > 0)
                        {
                            // Every header that has children becomes an entry whose
                            // AggregateHeaders are those children, and the recursion repeats this
                            // for nested groups. Leaf headers add nothing.
                            selectedHeaders.Add(CreateHeaderInfo(null, headers[i].Level, type, false, name, aggregateType, (string)headers[i].ValueSort["levelName"], headers[i].Members, vIndex + 1));
                            this.FillAggregatedHeaderInfo(headers[i].Members, name, null, false, type, aggregateType, selectedHeaders, vIndex, null);
                        }
                        break;

                    // The assignment returns the same list that was passed in, so later headers
                    // keep appending to it.
                    case SummaryTypes.PercentageOfParentTotal:
                        selectedHeaders = this.FillHeadersByParentTotal(headers[i], name, isChildren, type, aggregateType, selectedHeaders, vIndex, level);
                        break;
                }
            }
        }

        /// <summary>
        /// Groups headers for PercentageOfParentTotal. A header at the requested level that has
        /// children starts one entry. Its cloned children plus the header itself become the
        /// AggregateHeaders. All deeper descendants with children are then appended to that same
        /// entry. Headers above the level only pass the search down. Grand-sum headers are skipped
        /// entirely.
        /// </summary>
        private List<SelectedHeader> FillHeadersByParentTotal(AxisSet header, string name, bool isChildren, string type, SummaryTypes aggregateType, List<SelectedHeader> selectedHeaders, int vIndex, object level = null)
        {
            // level arrives as an object (an int, or null for the difference types) and is
            // compared through its invariant-culture string form. With level 1, a level-0 header
            // falls to the else branch, and each level-1 header with children starts its own
            // group.
            if (header.Type != "grand sum" && level != null && header.Level == int.Parse(PivotUtils.ConvertToString(level), CultureInfo.InvariantCulture))
            {
                if (header.Members.Count > 0)
                {
                    // Inside a group, the children are appended to the most recently added entry,
                    // which is the group's top header.
                    if (isChildren)
                    {
                        selectedHeaders[selectedHeaders.Count - 1].AggregateHeaders.AddRange(header.Members.Select(item => item));
                    }
                    else
                    {
                        // The header is added after its cloned children, so its own row or column
                        // is also matched and scaled against the same parent total.
                        selectedHeaders.Add(CreateHeaderInfo(null, header.Level, type, false, name, aggregateType, (string)header.ValueSort["levelName"], PivotUtils.CloneSet(header.Members, false), vIndex + 1));
                        selectedHeaders[selectedHeaders.Count - 1].AggregateHeaders.Add(header);
                    }

                    // Recursing with isChildren true and level + 1 keeps the next generation
                    // attached to this group instead of starting new ones.
                    this.FillAggregatedHeaderInfo(header.Members, name, null, true, type, aggregateType, selectedHeaders, vIndex, int.Parse(PivotUtils.ConvertToString(level), CultureInfo.InvariantCulture) + 1);
                }
                else if (!isChildren)
                {
                    selectedHeaders.Add(CreateHeaderInfo(null, header.Level, type, false, name, aggregateType, (string)header.ValueSort["levelName"], new List<AxisSet>() { header }, vIndex + 1));
                }
            }
            else if (header.Type != "grand sum" && header.Members.Count > 0)
            {
                this.FillAggregatedHeaderInfo(header.Members, name, null, false, type, aggregateType, selectedHeaders, vIndex, level);
            }

            return selectedHeaders;
        }

        /// <summary>
        /// Packs one collected header. index is stored as ValueCount, the one-based value position
        /// that UpdateAggregation may use as a row offset.
        /// </summary>
        private static SelectedHeader CreateHeaderInfo(string baseItem, int level, string type, bool isChildren, string name, SummaryTypes aggregateType, string levelName, List<AxisSet> headers, int index)
        {
            return new SelectedHeader()
            {
                Name = baseItem,
                Level = level,
                Axis = type,
                IsChild = isChildren,
                Value = name,
                Type = aggregateType,
                UniqueName = levelName,
                AggregateHeaders = headers,
                ChildMembers = new List<SelectedHeader>(),
                ValueCount = index
            };
        }

        /// <summary>
        /// Allocates AggregateValueMatrix with one lazily created row per PivotValues row. It then
        /// registers each grid cell of an advanced value field in pivotIndex under the key
        /// "row,column". Once the type routines have run, any key still left is reset, and every
        /// such cell's Value becomes the figure it shows. Without advanced values the matrix is
        /// set to null.
        /// </summary>
        private void PerformAdvancedAggregation(Matrix<AxisSet> rowheads, Matrix<AxisSet> colheads, Matrix<Matrix<AxisSet>> data, List<FieldOptions> values)
        {
            if (this.aggregateHeaderInfo.Values.Count > 0)
            {
                this.AggregateValueMatrix = new double[this.PivotValues.Count()][];
                Dictionary<string, int[]> pivotIndex = new Dictionary<string, int[]>();
                List<int> columnIndex = new List<int>() ;
                bool hasValueIndex = false;
                // Rows that are null, or whose first cell is null, are skipped. UpdateAggregation
                // treats the latter as column header rows.
                for (int i = 0, ln = data.Count(); i < ln; i++)
                {
                    Matrix<AxisSet> row = data[i];
                    if (row != null && row[0] != null)
                    {
                        // The column positions come only from the first row that holds such value
                        // cells. Every later row is assumed to use the same columns.
                        if (!hasValueIndex)
                        {
                            for (int j = 0, jln = row.Count(); j < jln; j++)
                            {
                                if (row[j].Axis == "value" && this.aggregateHeaderInfo.Values.IndexOf((string)row[j].ActualText) != -1)
                                {
                                    columnIndex.Add(j);
                                    hasValueIndex = true;
                                }
                            }
                        }

                        // A row is registered when its first recorded column holds one of the
                        // advanced value names. Every recorded column of that row is then added.
                        if (columnIndex.Count > 0 && row[columnIndex[0]].Axis == "value" && this.aggregateHeaderInfo.Values.IndexOf((string)row[columnIndex[0]].ActualText) != -1)
                        {
                            for (int j = 0, jln = columnIndex.Count; j < jln; j++)
                            {
                                pivotIndex.Add(PivotUtils.ConvertToString(i) + "," + columnIndex[j].ToString(), new int[] { i, columnIndex[j] });
                            }
                        }
                    }
                }

                // UpdateAggregation fills results and removes the keys of the cells it computed,
                // so this call must come before the reset loop below.
                this.UpdateAggregation(rowheads, colheads, data, this.aggregateHeaderInfo.SelectedHeader, columnIndex, pivotIndex, values);
                var indexCollection = pivotIndex.Keys.ToList();
                for (int i = 0, ln = indexCollection.Count; i < ln; i++)
                {
                    string indexKey = indexCollection[i];
                    int indexObject1 = pivotIndex[indexKey][0];
                    int indexObject2 = pivotIndex[indexKey][1];
                    AxisSet dataItem = data[indexObject1][indexObject2];
                    // Cells that no routine claimed show "#N/A" when no base or parent header was
                    // found at all. Otherwise they show the empty-cell text and store 0.
                    dataItem.FormattedText = this.aggregateHeaderInfo.SelectedHeader.Count == 0 ? "#N/A" : this.DataSourceSettings.EmptyCellsTextContent ?? string.Empty;
                    if (this.AggregateValueMatrix[indexObject1] == null)
                    {
                        this.AggregateValueMatrix[indexObject1] = new double[this.PivotValues[0].Count()];
                    }

                    this.AggregateValueMatrix[indexObject1][indexObject2] = 0;
                    this.advancedCellValues[dataItem] = 0;
                }

                // The cells take the figures they show only now, as the routines above read the
                // raw sums of their base and total cells.
                foreach (KeyValuePair<AxisSet, double> cell in this.advancedCellValues)
                {
                    cell.Key.Value = cell.Value;
                }

                this.advancedCellValues.Clear();
            }
            else
            {
                this.AggregateValueMatrix = null;
            }
        }
        /// <summary>
        /// Handles each collected header (and recursively its ChildMembers). It locates the base
        /// row or base column, then passes everything to UpdateDataByType. vCount shifts from a row
        /// header position to its data row when value headers occupy extra rows.
        /// </summary>
        private void UpdateAggregation(Matrix<AxisSet> rowheads, Matrix<AxisSet> colheads, Matrix<Matrix<AxisSet>> data, List<SelectedHeader> selectedHeaders, List<int> columnIndex, Dictionary<string, int[]> pivotIndex, List<FieldOptions> values)
        {
            for (int j = 0; j < selectedHeaders.Count; j++)
            {
                // For example, a header from the second value field has ValueCount 2. Its data row
                // is therefore taken two rows below the matching row header, but only when value
                // headers are on the row axis.
                int vCount = this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) && (values.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader) ? selectedHeaders[j].ValueCount : 0;
                AxisSet activeValues = null;
                Matrix<AxisSet> activeColumn = new Matrix<AxisSet>();
                List<int> rowindexCollection = new List<int>();
                Matrix<AxisSet> selectedRowValues = new Matrix<AxisSet>();
                ContentMatrix<AxisSet> selectedColumnValues = new ContentMatrix<AxisSet>();
                if (new SummaryTypes[] { SummaryTypes.DifferenceFrom, SummaryTypes.PercentageOfDifferenceFrom, SummaryTypes.PercentageOfParentRowTotal, SummaryTypes.PercentageOfParentColumnTotal, SummaryTypes.PercentageOfParentTotal, SummaryTypes.RunningTotals }.Contains(selectedHeaders[j].Type))
                {
                    // For row-axis headers other than running totals, the base is the first row
                    // header whose ValueSort has the header's UniqueName key. That row of data
                    // supplies the per-column base values.
                    if (selectedHeaders[j].Axis == "row")
                    {
                        if (selectedHeaders[j].Type != SummaryTypes.RunningTotals)
                        {
                            for (int i = 0; i < rowheads.Count(); i++)
                            {
                                if (rowheads[i] != null && rowheads[i].ValueSort.ContainsKey(selectedHeaders[j].UniqueName))
                                {
                                    activeValues = rowheads[i];
                                    selectedRowValues = data[i + vCount];
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The column header rows are the leading data rows whose first cell is
                        // null. Collection stops at the first null row or the first row with a
                        // first cell.
                        Matrix<Matrix<AxisSet>> columnHeaders = new Matrix<Matrix<AxisSet>>();
                        for (int i = 0, ln = data.Count(); i < ln; i++)
                        {
                            if (data[i] == null || data[i][0] != null)
                            {
                                break;
                            }

                            columnHeaders[columnHeaders.Count()] = data[i];
                        }

                        // Both helpers read columnIndex[0], so at least one value column must have
                        // been found by PerformAdvancedAggregation.
                        activeColumn = this.GetActiveColumns(columnIndex, columnHeaders, activeColumn);
                        activeValues = UpdateIndexCollection(selectedHeaders[j], activeColumn, data, selectedColumnValues, rowindexCollection);
                    }
                }

                this.UpdateDataByType(rowheads, colheads, data, selectedHeaders[j], activeColumn, activeValues, columnIndex, pivotIndex, selectedColumnValues, rowindexCollection, selectedRowValues, vCount, values);
            }
        }

        /// <summary>
        /// Finds the first active-column cell whose ValueSort contains the header's UniqueName and
        /// whose column holds at least one advanced value cell. Those cells are stored by row in
        /// selectedColumnValues, and their rows go into rowIndexCollection. The column header is
        /// returned, or null for running totals or when nothing matches.
        /// </summary>
        private AxisSet UpdateIndexCollection(SelectedHeader selectedHeader, Matrix<AxisSet> activeColumn, Matrix<Matrix<AxisSet>> data, ContentMatrix<AxisSet> selectedColumnValues, List<int> rowIndexCollection)
        {
            if (selectedHeader.Type != SummaryTypes.RunningTotals)
            {
                for (int i = 0; i < activeColumn.Count(); i++)
                {
                    bool isValueIndex = false;
                    if (activeColumn[i] != null && activeColumn[i].ValueSort.ContainsKey(selectedHeader.UniqueName))
                    {
                        for (int j = 0; j < data.Count(); j++)
                        {
                            if (data[j] != null && data[j][0] != null && data[j][i].Axis == "value" && this.aggregateHeaderInfo.Values.IndexOf((string)data[j][i].ActualText) != -1)
                            {
                                isValueIndex = true;
                                selectedColumnValues[j] = data[j][i];
                                rowIndexCollection.Add(j);
                            }
                        }

                        // A key match without any value cells below it keeps the scan going to the
                        // next column.
                        if (isValueIndex)
                        {
                            return activeColumn[i];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Routes by summary type. Running totals need neither the base row nor the base column
        /// located above.
        /// </summary>
        private void UpdateDataByType(Matrix<AxisSet> rowheads, Matrix<AxisSet> colheads, Matrix<Matrix<AxisSet>> data, SelectedHeader selectedHeader, Matrix<AxisSet> activeColumn, AxisSet activeValues, List<int> columnIndex, Dictionary<string, int[]> pivotIndex, ContentMatrix<AxisSet> selectedColumnValues, List<int> rowindexCollection, Matrix<AxisSet> selectedRowValues, int valueCount, List<FieldOptions> values)
        {
            switch (selectedHeader.Type)
            {
                case SummaryTypes.DifferenceFrom:
                case SummaryTypes.PercentageOfDifferenceFrom:
                    this.UpdateDifferenceFromTotals(selectedHeader, columnIndex, colheads, rowheads, data, valueCount, pivotIndex, activeColumn, selectedRowValues, rowindexCollection, selectedColumnValues, activeValues, values);
                    break;

                case SummaryTypes.PercentageOfParentRowTotal:
                case SummaryTypes.PercentageOfParentColumnTotal:
                case SummaryTypes.PercentageOfParentTotal:
                    this.UpdateParentTotals(selectedHeader, columnIndex, colheads, rowheads, data, valueCount, pivotIndex, activeColumn, selectedRowValues, rowindexCollection, selectedColumnValues, activeValues);
                    break;

                case SummaryTypes.RunningTotals:
                    this.UpdateRunningTotals(selectedHeader, columnIndex, rowheads, data, valueCount, pivotIndex, activeColumn);
                    break;
            }
        }

        /// <summary>
        /// Scans the header rows from the bottom up and takes the first row whose cell at the first
        /// value column is not a value name. This skips a value-caption row, leaving the deepest
        /// member row.
        /// </summary>
        private Matrix<AxisSet> GetActiveColumns(List<int> columnIndex, Matrix<Matrix<AxisSet>> columnHeaders, Matrix<AxisSet> activeColumn)
        {
            for (int i = columnHeaders.Count() - 1; i > -1; i--)
            {
                if (this.aggregateHeaderInfo.Values.IndexOf(columnHeaders[i][columnIndex[0]].ActualText as string) == -1)
                {
                    activeColumn = columnHeaders[i];
                    break;
                }
            }

            return activeColumn;
        }

        /// <summary>
        /// Collects the cells to compare against the base and writes their differences. Top-level
        /// entries match every sibling in AggregateHeaders, while child entries are matched once.
        /// Nested ChildMembers are then handled through UpdateAggregation.
        /// </summary>
        private void UpdateDifferenceFromTotals(SelectedHeader selectedHeader, List<int> columnIndex, Matrix<AxisSet> colheads, Matrix<AxisSet> rowheads, Matrix<Matrix<AxisSet>> data, int valueCount, Dictionary<string, int[]> pivotIndex, Matrix<AxisSet> activeColumn, Matrix<AxisSet> selectedRowValues, List<int> rowindexCollection, ContentMatrix<AxisSet> selectedColumnValues, AxisSet activeValues, List<FieldOptions> values)
        {
            List<int[]> indexCollection = new List<int[]>();
            if (!selectedHeader.IsChild)
            {
                for (int i = 0, ln = selectedHeader.AggregateHeaders.Count; i < ln; i++)
                {
                    UpdateIndexOnDifferenceFromTotals(selectedHeader, selectedHeader.AggregateHeaders[i], data, pivotIndex, selectedHeader.Axis == "row" ? rowheads : activeColumn, selectedHeader.Axis == "row" ? columnIndex : rowindexCollection, activeValues, indexCollection, valueCount);
                }
            }
            else
            {
                UpdateIndexOnDifferenceFromTotals(selectedHeader, null, data, pivotIndex, selectedHeader.Axis == "row" ? rowheads : activeColumn, selectedHeader.Axis == "row" ? columnIndex : rowindexCollection, activeValues, indexCollection, valueCount);
            }

            this.SetDifferenceFromValue(indexCollection, selectedHeader, colheads, rowheads, data, selectedRowValues, selectedColumnValues);
            if (selectedHeader.ChildMembers.Count > 0)
            {
                this.UpdateAggregation(rowheads, colheads, data, selectedHeader.ChildMembers, columnIndex, pivotIndex, values);
            }
        }

        /// <summary>
        /// Adds to indexCollection each data cell of selectedHeader.Value that lies under a
        /// matching header, given as [row, column]. It also removes that cell's key from pivotIndex
        /// so the reset pass leaves it alone.
        /// </summary>
        private static void UpdateIndexOnDifferenceFromTotals(SelectedHeader selectedHeader, AxisSet header, Matrix<Matrix<AxisSet>> data, Dictionary<string, int[]> pivotIndex, Matrix<AxisSet> headers, List<int> headerIndexCollection, AxisSet activeValues, List<int[]> indexCollection, int valueCount = 0)
        {
            bool isValueIndex;
            for (int index = 0, ln = headers.Count(); index < ln; index++)
            {
                isValueIndex = false;
                object headerValue = null;
                // At the top level, a candidate matches when its ValueSort has the sibling's
                // levelName key, it sits at the same level as the base header and it is not a
                // grand sum.
                if (headers[index] != null && (!selectedHeader.IsChild && header != null && headers[index].ValueSort.TryGetValue((string)header.ValueSort["levelName"], out headerValue) && headers[index].Level == activeValues.Level && headers[index].Type != "grand sum" || selectedHeader.IsChild && headers[index].ValueSort.TryGetValue("levelName", out headerValue) && PivotUtils.ConvertToString(headerValue).Split(".".ToCharArray()).Contains(selectedHeader.UniqueName.Split(".".ToCharArray()).Last()) && headers[index].Level == activeValues.Level))
                {
                    for (int j = 0; j < headerIndexCollection.Count; j++)
                    {
                        // Row axis: the header position plus the value offset gives the data row,
                        // and the collection gives the columns. Column axis: the collection gives
                        // the rows, and the header position is the column.
                        AxisSet indexObject = selectedHeader.Axis == "row" ? data[index + valueCount][headerIndexCollection[j]] : data[headerIndexCollection[j]][index];
                        if (indexObject.Axis == "value" && (string)indexObject.ActualText == selectedHeader.Value)
                        {
                            isValueIndex = true;
                            indexCollection.Add(selectedHeader.Axis == "row" ? new int[] { index + valueCount, headerIndexCollection[j] } : new int[] { headerIndexCollection[j], index });
                            // The key is rebuilt in the same "row,column" form used by
                            // PerformAdvancedAggregation.
                            pivotIndex.Remove(selectedHeader.Axis == "row" ? (index + valueCount).ToString() + "," + headerIndexCollection[j].ToString() : headerIndexCollection[j].ToString() + "," + index.ToString());
                        }
                    }

                    // On the column axis, only the first matching column that holds value cells is
                    // used.
                    if (selectedHeader.Axis != "row" && isValueIndex)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes cell − base for DifferenceFrom and (cell − base) / base for
        /// PercentageOfDifferenceFrom. On the row axis the base is the base row's cell in the same
        /// column. On the column axis it is the base column's cell in the same row, or an aggregate
        /// looked up through the column header when no base cells were collected.
        /// </summary>
        private void SetDifferenceFromValue(List<int[]> indexCollection, SelectedHeader selectedHeader, Matrix<AxisSet> colheads, Matrix<AxisSet> rowheads, Matrix<Matrix<AxisSet>> data, Matrix<AxisSet> selectedRowValues, ContentMatrix<AxisSet> selectedColumnValues)
        {
            var activeColumn = selectedHeader.Axis != "row" && selectedColumnValues.Count() == 0 ? GetSelectedColumn(selectedHeader.UniqueName, colheads.List) : null;
            for (int i = 0; i < indexCollection.Count; i++)
            {
                int[] indexObject = indexCollection[i];
                int indexObject1 = indexObject[0];
                int indexObject2 = indexObject[1];
                // For example, a cell of 150 against a base of 100 gives a difference of 50.
                double? difference = data[indexObject1][indexObject2].Value - (selectedHeader.Axis == "row" ? selectedRowValues[indexObject[1]].Value : (selectedColumnValues.Count() == 0 && activeColumn != null ? this.GetAggregatedValue(GetSelectedRow((string)data[indexObject1][indexObject2].RowHeaders, rowheads.List).Index, activeColumn.IndexObject, this.FieldList[selectedHeader.Value].Index, selectedHeader.Type.ToString(), this.FieldList[selectedHeader.Value].Type) : selectedColumnValues[indexObject1].Value));
                // NaN results are stored and shown as zero.
                difference = double.IsNaN((double)difference) ? 0 : difference;
                if (this.AggregateValueMatrix[indexObject1] == null)
                {
                    this.AggregateValueMatrix[indexObject1] = new double[this.PivotValues[0].Count()];
                }

                if (selectedHeader.Type == SummaryTypes.DifferenceFrom)
                {
                    // A zero difference shows the empty-cell text. Any other difference is
                    // formatted with the value field's own formatting.
                    data[indexObject1][indexObject2].FormattedText = (difference == 0) ? this.DataSourceSettings.EmptyCellsTextContent ?? string.Empty : this.GetFormattedValue(difference, selectedHeader.Value).FormattedText;
                    this.AggregateValueMatrix[indexObject1][indexObject2] = (double)(difference ?? 0);
                }
                else
                {
                    var total = selectedHeader.Axis == "row" ? selectedRowValues[indexObject[1]].Value : selectedColumnValues[indexObject1].Value;
                    // A zero base gives 0 instead of dividing. Continuing the example, 50 / 100 =
                    // 0.5.
                    var differenceFrom = (total == 0) ? 0 : (difference / (selectedHeader.Axis == "row" ? selectedRowValues[indexObject[1]].Value : selectedColumnValues[indexObject1].Value));
#pragma warning disable CA1304 // Specify CultureInfo
                    // The percentage uses the field's format from FormatFields when one is set,
                    // otherwise the "P" format. Zero shows the empty-cell text.
                    data[indexObject1][indexObject2].FormattedText = (differenceFrom == 0) ? this.DataSourceSettings.EmptyCellsTextContent ?? string.Empty : Intl.GetNumericFormat(differenceFrom, this.FormatFields.TryGetValue(selectedHeader.Value, out FormatSettings format) ? format.Format : "P", format);
#pragma warning restore CA1304 // Specify CultureInfo
                    this.AggregateValueMatrix[indexObject1][indexObject2] = (double)(differenceFrom ?? 0);
                }

                this.advancedCellValues[data[indexObject1][indexObject2]] = this.AggregateValueMatrix[indexObject1][indexObject2];
            }
        }

        /// <summary>
        /// Writes each collected cell as a share of its parent or grand total. The total comes from
        /// the row or column that UpdateAggregation located for the entry's UniqueName. For
        /// example, a child cell of 50 under a parent total of 200 gives 0.25.
        /// </summary>
        private void UpdateParentTotals(SelectedHeader selectedHeader, List<int> columnIndex, Matrix<AxisSet> colheads, Matrix<AxisSet> rowheads, Matrix<Matrix<AxisSet>> data, int valueCount, Dictionary<string, int[]> pivotIndex, Matrix<AxisSet> activeColumn, Matrix<AxisSet> selectedRowValues, List<int> rowindexCollection, ContentMatrix<AxisSet> selectedColumnValues, AxisSet activeValues)
        {
            List<int[]> indexCollection = new List<int[]>();
            // Row-axis entries match against the row headers and the grid's value columns.
            // Column-axis entries match against the active header row and the rows found by
            // UpdateIndexCollection.
            var headers = selectedHeader.Axis == "row" ? rowheads : activeColumn;
            var headerIndexCollection = selectedHeader.Axis == "row" ? columnIndex : rowindexCollection;
            for (int i = 0, ln = selectedHeader.AggregateHeaders.Count; i < ln; i++)
            {
                for (int j = 0, jln = headers.Count(); j < jln; j++)
                {
                    bool isValueIndex = false;
                    // Row axis: the candidate must carry the aggregate header's levelName in its
                    // ValueSort and share its level. Column axis: only the ValueSort key is
                    // checked.
                    if (headers[j] != null && (selectedHeader.Axis == "row" ? (headers[j] != null && headers[j].ValueSort.TryGetValue((string)selectedHeader.AggregateHeaders[i].ValueSort["levelName"], out object outValue) && headers[j].Level == selectedHeader.AggregateHeaders[i].Level) : activeColumn[j].ValueSort.ContainsKey((string)selectedHeader.AggregateHeaders[i].ValueSort["levelName"])))
                    {
                        for (int k = 0; k < headerIndexCollection.Count; k++)
                        {
                            AxisSet indexObject = selectedHeader.Axis == "row" ? data[j + valueCount][headerIndexCollection[k]] : data[headerIndexCollection[k]][j];
                            if (indexObject.Axis == "value" && (string)indexObject.ActualText == selectedHeader.Value)
                            {
                                isValueIndex = true;
                                indexCollection.Add(selectedHeader.Axis == "row" ? new int[] { j + valueCount, headerIndexCollection[k] } : new int[] { headerIndexCollection[k], j });
                                // Removing the key keeps this computed cell from being reset by
                                // PerformAdvancedAggregation.
                                pivotIndex.Remove(selectedHeader.Axis == "row" ? (j + valueCount).ToString() + "," + headerIndexCollection[k].ToString() : headerIndexCollection[k].ToString() + "," + j.ToString());
                            }
                        }

                        // As with difference-from, the column axis stops after the first matching
                        // column that yields value cells.
                        if (selectedHeader.Axis != "row" && isValueIndex)
                        {
                            break;
                        }
                    }
                }
            }

            // For column-axis entries without collected total cells, the total's column header is
            // looked up once by UniqueName.
            var activeValue = selectedHeader.Axis != "row" && selectedColumnValues.Count() == 0 ? GetSelectedColumn(selectedHeader.UniqueName, colheads.List) : null;
            for (int i = 0, ln = indexCollection.Count; i < ln; i++)
            {
                int[] indexObject = indexCollection[i];
                int indexObject1 = indexObject[0];
                int indexObject2 = indexObject[1];
                // The row-axis total is normally the same column of the total row. When that row
                // was not found in the grid, it is aggregated from activeValues and the column
                // header at indexObject2 - 1. The column axis works the same way with the row and
                // column roles swapped.
                var differenceFrom = data[indexObject1][indexObject2].Value / (selectedHeader.Axis == "row" ? (selectedRowValues.Count() == 0 && activeValues != null ? this.GetAggregatedValue(activeValues.Index, colheads[indexObject2 - 1].IndexObject, this.FieldList[selectedHeader.Value].Index, selectedHeader.Type.ToString(), this.FieldList[selectedHeader.Value].Type) : selectedRowValues[indexObject2].Value) : (selectedColumnValues.Count() == 0 && activeValue != null ? this.GetAggregatedValue(GetSelectedRow((string)data[indexObject1][indexObject2].RowHeaders, rowheads.List).Index, activeValue.IndexObject, this.FieldList[selectedHeader.Value].Index, selectedHeader.Type.ToString(), this.FieldList[selectedHeader.Value].Type) : selectedColumnValues[indexObject1].Value));
                // 0 / 0 yields NaN, which is stored as 0 and then shown as the empty-cell text.
                differenceFrom = double.IsNaN((double)differenceFrom) ? 0 : differenceFrom;
                data[indexObject1][indexObject2].FormattedText = (differenceFrom == 0) ? this.DataSourceSettings.EmptyCellsTextContent ?? string.Empty : Intl.GetNumericFormat(differenceFrom, this.FormatFields.TryGetValue(selectedHeader.Value, out FormatSettings format) ? format.Format : "P", format);
                if (this.AggregateValueMatrix[indexObject1] == null)
                {
                    this.AggregateValueMatrix[indexObject1] = new double[this.PivotValues[0].Count()];
                }

                this.AggregateValueMatrix[indexObject1][indexObject2] = (double)(differenceFrom ?? 0);
                this.advancedCellValues[data[indexObject1][indexObject2]] = this.AggregateValueMatrix[indexObject1][indexObject2];
            }
        }
        #endregion
    }
}
