/*
 * Builds the pivot table in one pass. GenerateTableInfo resets per-pass state and regenerates row
 * and column members unless an existing value filter makes the previous headers reusable. It then
 * applies value filtering and sorting and fills PivotValues, RowHeaders and ColumnHeaders through
 * FillTableData. For the tabular layout it reshapes every row through GetTabularPivotValues,
 * ProcessTabularRow and SetColumnSpan, and afterwards merges vertically with SetRowSpan.
 * SetRowSpan reads TabularPivotValues and rowMaxLevel, so it must run after the reshaping.
 * UpdateTableInfo applies record edits, empties and refills field members, and reruns
 * GenerateTableInfo with isEditing set so the headers are rebuilt from the edited data.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Generates pivot rows, columns, and values information from the given data source.
    /// </summary>  
    public partial class PivotEngine<TValue>
    {
        #region Methods

        /// <summary>
        /// Holds the async info about pivot table information.
        /// </summary>
        /// <param name="headerCollection">Collection of row and column headers information to perform drilldown or scrolling.</param>
        /// <param name="isScrolled">True if the scroll is performed.</param>
        internal async Task GenerateTableInfo(HeaderCollection headerCollection = null, bool isScrolled = false)
        {
            // A full build in tabular mode (no header collection passed) resets rowMaxLevel to
            // zero. A drilldown or scroll keeps the depth already reached.
            if (headerCollection == null && this.isTabular)
            {
                this.rowMaxLevel = 0;
            }
            // RemoveCount starts from zero on every pass.
            ScrollPageInfo.RemoveCount = 0;
            this.isExpandAll = DataSourceSettings.ExpandAll;
            // Subtotals go at the top only when subtotals are on, the position is Top and column
            // subtotals are enabled, all three together.
            this.showSubTotalsAtTop = this.DataSourceSettings.ShowSubTotals && this.DataSourceSettings.SubTotalsPosition == SubTotalsPosition.Top &&
                this.DataSourceSettings.ShowColumnSubTotals;
            // Subtotals go at the bottom either under the matching switches (Bottom position plus
            // row subtotals) or unconditionally in tabular mode, whose layout emits a summary row
            // under each expanded parent.
            this.showSubTotalsAtBottom = (DataSourceSettings.ShowSubTotals && this.DataSourceSettings.SubTotalsPosition == SubTotalsPosition.Bottom && this.DataSourceSettings.ShowRowSubTotals) || this.isTabular;
            List<DrillOptions> drilledItems;
            // DrilledMembers must not be null, because GetTabularPivotValues and SetColumnSpan
            // iterate over it with foreach.
            DataSourceSettings.DrilledMembers = DataSourceSettings.DrilledMembers ?? (drilledItems = new List<DrillOptions>());
            int[] filterMembers = this.UpdateFilterPosition();
            List<FieldOptions> fields;
            bool rowFirst;
            // Any column index left on the value sort settings from an earlier pass is cleared
            // before sorting runs again.
            DataSourceSettings.ValueSortSettings.ColumnIndex = null;
            this.GenerateDrillCollection();
            // Headers are regenerated only when no value filter is applied yet or when an edit is
            // in progress. Otherwise the members from the previous pass are kept.
            if (!this.isValueFilterApplied || this.isEditing)
            {
                // A null header collection means a full build. Drilldown and scroll passes keep
                // the current member lists.
                if (headerCollection == null)
                {
                    // Page counts and member lists are emptied before GenerateHeaders refills
                    // them.
                    ScrollPageInfo.ColumnCount = 0;
                    ScrollPageInfo.RowCount = 0;
                    this.ColumnMembers = new List<AxisSet>();
                    this.RowMembers = new List<AxisSet>();
                    await this.GenerateHeaders(filterMembers, this.DataSourceSettings.AllowValueFilter);
                    this.InsertAllMembersCommon();
                    this.saveDataHeaders = new Dictionary<string, List<AxisSet>>();
                    // When value filters exist and are allowed, clones of the freshly built
                    // members are kept under "rowHeaders" and "columnHeaders".
                    if (this.isValueFiltersAvail && this.DataSourceSettings.AllowValueFilter)
                    {
                        this.saveDataHeaders.Add("rowHeaders", PivotUtils.CloneSet(this.RowMembers, false));
                        this.saveDataHeaders.Add("columnHeaders", PivotUtils.CloneSet(this.ColumnMembers, false));
                    }
                }
            }
            if(isTabular)
            {
                showSubTotalsAtBottom = true; 
            }
            // The output matrices are recreated each pass. rowheads and columheads are local
            // working axes passed to GenerateHeaderData and FillTableData.
            this.PivotValues = new Matrix<Matrix<AxisSet>>();
            this.ColumnHeaders = new Matrix<ContentMatrix<AxisSet>>();
            this.RowHeaders = new Matrix<ContentMatrix<AxisSet>>();
            Matrix<AxisSet> rowheads = new Matrix<AxisSet>();
            Matrix<AxisSet> columheads = new Matrix<AxisSet>();
            // Value filtering runs before value sorting, and both act on the member lists before
            // any aggregation.
            await this.UpdateHeadersWithValueFiltering(filterMembers, headerCollection);
            this.UpdateHeadersWithValueSorting(headerCollection);
            fields = this.GetValidFields(this.DataSourceSettings.Values, false);
            this.ProcessAggregatedHeaders(this.GetValidFields(this.DataSourceSettings.Rows, false), this.GetValidFields(this.DataSourceSettings.Columns, false), this.RowMembers, this.ColumnMembers, fields);
            // The last argument is the number of value cells per column member. It is 1 when
            // values lie on the row axis, otherwise the number of value fields, so 3 value fields
            // on the column axis give 3.
            this.GenerateHeaderData(this.ColumnMembers, columheads, this.PivotValues, 0, (this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) ? 1 : fields.Count));
            this.InsertSubTotals();
            // With grand totals at the bottom, the fallback grand-total members are the last items
            // of the member lists (index ^1); otherwise they are the first. The fallback is used
            // only when rowGrandTotal or columnGrandTotal is null.
            rowFirst = this.DataSourceSettings.GrandTotalsPosition == GrandTotalsPosition.Bottom;
            this.FillTableData(this.RowMembers, rowheads, columheads, this.PivotValues, fields.Count, this.rowGrandTotal ?? this.RowMembers[rowFirst ? ^1 : 0], this.columnGrandTotal ?? this.ColumnMembers[rowFirst ? ^1 : 0]);
            this.PerformAdvancedAggregation(rowheads, columheads, this.PivotValues, fields);
            // The tabular matrix replaces PivotValues. SetRowSpan comes second because it reads
            // the TabularPivotValues just built.
            if(isTabular)
            {
                PivotValues = GetTabularPivotValues(false, isScrolled);
                SetRowSpan();
            }
            // The pass is marked updated before the empty-data check and calculated-field update,
            // and ClearProperties runs last.
            this.IsEngineUpdated = true;
            this.CheckEmptyData(this.RowMembers, this.ColumnMembers);
            this.UpdateCalcExpressionInfo(true);
            this.ClearProperties();
        }

        /// <summary>
        /// Generate the Tabular pivot members.
        /// </summary>
        /// <param name="isDrilled">Determines whether the member is drilled or not.</param>
        /// <param name="isScrolled">Determines whether the member is scrolled or not.</param>
        /// <returns>Tabular pivot member.</returns>
        internal Matrix<Matrix<AxisSet>> GetTabularPivotValues(bool isDrilled = false, bool isScrolled = false)
        {
            // A new tabular matrix is built on every call. It is both stored and returned, and
            // GenerateTableInfo assigns it to PivotValues.
            this.TabularPivotValues = new Matrix<Matrix<AxisSet>>();
            int colIndex = 0;
            bool isGrouping = DataSourceSettings.GroupSettings.Count > 0;
            // With values on the row axis and a value header shown (more than one value field, or
            // AlwaysShowValueHeader), the row area gains one column for the value names, so a
            // depth of 2 becomes 3. Drill and scroll calls skip this so the depth is not raised
            // again.
            if (this.DataSourceSettings.ValueAxis == "row")
            {
                if (this.DataSourceSettings.Values.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader)
                {
                    if (!isDrilled && !isScrolled)
                    {
                        this.rowMaxLevel++;
                    }
                }
            }
            // The outer index i is also advanced by the inner loop below, so rows already consumed
            // there are not visited twice.
            for (int i = 0; i < this.PivotValues.Count(); i++)
            {
                Matrix<AxisSet> rowPivotValues = null;
                bool valueFlag = true;
                string valueAxisName = string.Empty;
                bool drillMem = false;
                // Leading null rows are copied to the same index unchanged, and the scan continues
                // at the first non-null row.
                for (; i < this.PivotValues.Count() && this.PivotValues[i] == null; i++)
                {
                    this.TabularPivotValues[i] = this.PivotValues[i];
                }

                // If the nulls ran to the end, rowPivotValues stays null and firstRow below is
                // null.
                if (i < this.PivotValues.Count())
                {
                    rowPivotValues = this.PivotValues[i];
                }

                // The first cell of each row is its row header, and it drives how the row is
                // expanded into tabular columns.
                AxisSet firstRow = rowPivotValues?[0];
                if (firstRow != null)
                {
                    // levelName is the member path split by the header delimiter, so
                    // "France.Paris.Sales" with "." gives [France, Paris, Sales]. len2Index
                    // rejoins the parts with spaces ("France Paris Sales") for the comparison with
                    // value field names.
                    string[] levelNameParts = PivotUtils.ConvertToString(firstRow.ValueSort["levelName"]).Split(this.DataSourceSettings.ValueSortSettings.HeaderDelimiter);
                    string len2Index = string.Join(" ", levelNameParts);
                    // When subtotals are hidden for non-value rows, or column subtotals are on
                    // while row subtotals are off, summary rows other than "Grand Total" get
                    // valueFlag false and ProcessTabularRow emits nothing for them.
                    if ((!this.DataSourceSettings.ShowSubTotals && firstRow.Type != "value") ||
                        (this.DataSourceSettings.ShowColumnSubTotals && !this.DataSourceSettings.ShowRowSubTotals))
                    {
                        if (firstRow.FormattedText != "Grand Total" && firstRow.IsSum)
                        {
                            valueFlag = false;
                        }
                    }
                    // With grouping, the axis name for the row's cells is chosen. It looks at the
                    // first cell of the previous PivotValues row and at the cell in column
                    // rowMaxLevel-1 of the last tabular row. If either came from a "custom_group"
                    // axis and its text matches this path's part at rowMaxLevel-1 (the previous
                    // cell not being this path's leaf), that axis is reused; otherwise the row's
                    // own "axis" entry is used.
                    if (isGrouping)
                    {
                        AxisSet previousAxisSet = i > 0 ? this.PivotValues[i - 1][0] : null;
                        AxisSet previousHeader = this.TabularPivotValues.List.Count > 0 ? this.TabularPivotValues.List.Last()[rowMaxLevel - 1] : null;

                        if (previousAxisSet != null || previousHeader != null)
                        {
                            string previousAxis = previousAxisSet?.ValueSort != null && previousAxisSet.ValueSort.ContainsKey("axis") ? previousAxisSet?.ValueSort["axis"].ToString() : null;
                            string prevHead = previousHeader?.ValueSort != null && previousHeader.ValueSort.ContainsKey("axis") ? previousHeader?.ValueSort["axis"].ToString() : null;
                            if ((previousAxis?.Contains("custom_group") ?? false) || (previousHeader != null && (prevHead?.Contains("custom_group") ?? false)))
                            {
                                if (rowMaxLevel > 0 && rowMaxLevel <= levelNameParts.Length && ((previousAxisSet?.FormattedText == levelNameParts[rowMaxLevel - 1] && previousAxisSet.FormattedText != levelNameParts[^1]) || previousHeader?.FormattedText == levelNameParts[rowMaxLevel - 1]))
                                {
                                    valueAxisName = previousAxis ?? prevHead;
                                }
                                else
                                {
                                    valueAxisName = (firstRow != null && firstRow.ValueSort != null && firstRow.ValueSort.ContainsKey("axis")) ? firstRow.ValueSort["axis"].ToString() : null;
                                }
                            }
                            else
                            {
                                valueAxisName = (firstRow != null && firstRow.ValueSort != null && firstRow.ValueSort.ContainsKey("axis")) ? firstRow.ValueSort["axis"].ToString() : null;
                            }
                        }
                    }
                    if (this.DataSourceSettings.ValueAxis == "row")
                    {
                        if (this.DataSourceSettings.Values.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader)
                        {
                            // A value row above full depth, outside the grand total, whose whole
                            // joined path equals a value field name is suppressed and marked as
                            // having no child.
                            if (firstRow.Type == "value" && levelNameParts.Length - 1 != rowMaxLevel && levelNameParts[0] != "Grand Total")
                            {
                                foreach (FieldOptions value in this.DataSourceSettings.Values)
                                {
                                    if (len2Index == value.Name)
                                    {
                                        valueFlag = false;
                                        firstRow.HasChild = false;
                                        break;
                                    }
                                }
                            }
                            // Rows shallower than the full depth are marked drilled. Plain headers
                            // and grand-sum grand totals get HasChild, and other typed rows get
                            // Level set to their depth. Rows at full depth only get their Level.
                            if (levelNameParts.Length - 1 != rowMaxLevel)
                            {
                                firstRow.IsDrilled = true;
                                if (!firstRow.HasChild && string.IsNullOrEmpty(firstRow.Type))
                                {
                                    firstRow.HasChild = true;
                                }
                                else if (levelNameParts[0] == "Grand Total" && firstRow.Type == "grand sum")
                                {
                                    firstRow.HasChild = true;
                                }
                                else
                                {
                                    firstRow.Level = levelNameParts.Length - 1;
                                }
                            }
                            else
                            {
                                firstRow.Level = levelNameParts.Length - 1;
                            }
                            // drillMem becomes true when a drilled item, split by its delimiter,
                            // starts with the row's first path part and ends with a space-joined
                            // prefix of the path. For example, item "France" and path [France,
                            // Sales] match on the prefix "France".
                            foreach (DrillOptions drill in this.DataSourceSettings.DrilledMembers)
                            {
                                foreach (string item in drill.Items)
                                {
                                    string[] splittedMem = item.Split(drill.Delimiter);
                                    List<string> drillItems = new List<string>();
                                    string len2Value = string.Empty;
                                    for (int ind = 0; ind < levelNameParts.Length; ind++)
                                    {
                                        drillItems.Add(levelNameParts[ind]);
                                        len2Value = string.Join(" ", drillItems);
                                        if (splittedMem.Last() == len2Value &&
                                            splittedMem.First() == levelNameParts.First())
                                        {
                                            drillMem = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // Sum rows whose last two path parts are identical are also skipped.
                    if (valueFlag)
                    {
                        if (levelNameParts != null && levelNameParts.Length > 1 && firstRow.Type == "sum"
                            && levelNameParts[levelNameParts.Length - 1] == levelNameParts[levelNameParts.Length - 2])
                        {
                            valueFlag = false;
                        }
                    }
                    // Only rows whose first cell lies on the row axis are reshaped. Other rows are
                    // not added to the tabular matrix.
                    if (firstRow.Axis == "row")
                    {
                        this.ProcessTabularRow(rowPivotValues, firstRow, levelNameParts, drillMem, colIndex, isGrouping, valueAxisName, valueFlag);
                    }
                }
                else
                {
                    // When the first cell is missing, the row gets rowMaxLevel null placeholders
                    // plus the null first cell, and the remaining cells follow. With rowMaxLevel
                    // 2, the placeholders sit at 0 to 2 and the value cells get ColIndex 3, 4 and
                    // so on.
                    Matrix<AxisSet> updatedRowPivotValues = new Matrix<AxisSet>();
                    int colInd = this.rowMaxLevel + 1;
                    for (int j = 0; j < this.rowMaxLevel; j++)
                    {
                        updatedRowPivotValues[updatedRowPivotValues.Count()] = null;
                    }

                    updatedRowPivotValues[updatedRowPivotValues.Count()] = firstRow;

                    Matrix<AxisSet> newRowPivotValue = new Matrix<AxisSet>();
                    for (int j = 1; j < rowPivotValues.Count(); j++)
                    {
                        newRowPivotValue[j - 1] = rowPivotValues[j];
                    }

                    for (int j = 0; j < newRowPivotValue.Count(); j++)
                    {
                        newRowPivotValue[j].ColIndex = colInd;
                        // RowIndex is the current count of the tabular matrix, which is the index
                        // this row receives when appended below.
                        newRowPivotValue[j].RowIndex = this.TabularPivotValues.Count();
                        colInd++;
                    }

                    int newListCount = updatedRowPivotValues.Count();
                    for (int j = 0; j < newRowPivotValue.Count(); j++)
                    {
                        updatedRowPivotValues[newListCount + j] = newRowPivotValue[j];
                    }
                    this.TabularPivotValues[this.TabularPivotValues.Count()] = updatedRowPivotValues;
                }
            }

            return this.TabularPivotValues;
        }


        /// <summary>
        /// Process tabular pivot members for drilldown actions.
        /// </summary>
        /// <param name="rowPivotValues">Composite row members based on row fields.</param>
        /// <param name="firstRow">First row members information.</param>
        /// <param name="levelNameParts">Level name parts split by the header delimiter.</param>
        /// <param name="drillMem">Whether the field is drilled or not.</param>
        /// <param name="colIndex">Column index value to fill the cell.</param>
        /// <param name="isGrouping">True if the fields has group by field otherwise false.</param>
        /// <param name="valueAxis">Value axis name.</param>
        /// <param name="isValue">Value for aggregated member.</param>
        internal void ProcessTabularRow(Matrix<AxisSet> rowPivotValues, AxisSet firstRow, string[] levelNameParts, bool drillMem, int colIndex, bool isGrouping, string valueAxis, bool isValue)
        {
            // Output is produced only when the row has a second cell, is not an expanded parent
            // (HasChild and IsDrilled together), and was not suppressed by the caller through
            // isValue. Otherwise nothing is appended.
            if (rowPivotValues[1] != null && (!firstRow.HasChild || !firstRow.IsDrilled) && isValue)
            {
                string[] uniqueLevelNameParts = new string[levelNameParts.Length];
                // For value-header summary rows above full depth, and for every grand total, the
                // path is rewritten so that the value name is paired with its parent. [A, B,
                // Sales] becomes [A, "B Sales", "B Sales"], and [Grand Total, Sales] becomes
                // ["Grand Total Sales", "Grand Total Sales"]. A single part stays as it is.
                if ((this.DataSourceSettings.ValueAxis == "row" && firstRow.IsSum &&
                    (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader) &&
                    ((!drillMem && levelNameParts.Length - 1 < this.rowMaxLevel) ||
                    (drillMem && levelNameParts.Length <= this.rowMaxLevel)) &&
                    firstRow.Type == "value" && ((!(this.DataSourceSettings.ExpandAll) && drillMem) ||
                    (this.DataSourceSettings.ExpandAll && !drillMem))) || levelNameParts[0] == "Grand Total")
                {
                    for (int j = (levelNameParts.Length - 1); j >= 0; j--)
                    {
                        if (levelNameParts.Length >= 2 && levelNameParts[j] == levelNameParts[levelNameParts.Length - 2])
                        {
                            uniqueLevelNameParts[j] = levelNameParts[levelNameParts.Length - 2] + " " + levelNameParts[levelNameParts.Length - 1];
                            if (j == 0)
                            {
                                break;
                            }
                            for (; j > 0; j--)
                            {
                                uniqueLevelNameParts[j - 1] = levelNameParts[j - 1];
                            }
                            break;
                        }
                        else if (levelNameParts.Length >= 2)
                        {
                            uniqueLevelNameParts[j] = levelNameParts[levelNameParts.Length - 2] + " " + levelNameParts[levelNameParts.Length - 1];
                        }
                        else
                        {
                            uniqueLevelNameParts[j] = levelNameParts[0];
                        }
                    }

                    levelNameParts = uniqueLevelNameParts.ToArray();
                }

                // The incoming colIndex is replaced by the first cell's ColIndex. From here it is
                // a running counter, incremented once per emitted cell.
                colIndex = firstRow.ColIndex;
                Matrix<AxisSet> updatedRowPivotValues = new Matrix<AxisSet>();
                int level = 0;
                string level2Index = levelNameParts[0];
                // The loop runs until both the path's ancestors and the tabular depth are covered.
                // j is both the path position and the tabular column.
                for (int j = 0; j < levelNameParts.Count() - 1 || j < this.rowMaxLevel; j++)
                {
                    bool hasChildFlag = false;
                    bool drilledFlag = false;
                    bool isDrilled = firstRow.IsDrilled;
                    bool hasChild = firstRow.HasChild;
                    if (this.DataSourceSettings.ValueAxis == "row" &&
                        (this.DataSourceSettings.Values.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader))
                    {
                        // With value headers, flags are set only when the last two parts differ.
                        // If the row is at full depth and the row field count equals rowMaxLevel,
                        // the child limit is parts-2, else parts-1. For [A, B, Sales] with
                        // rowMaxLevel 2 and 2 row fields, only column 0 gets hasChildFlag and
                        // drilledFlag.
                        if (levelNameParts[levelNameParts.Length - 1] != levelNameParts[levelNameParts.Length - 2])
                        {
                            int count = levelNameParts.Length - 1 == this.rowMaxLevel &&
                                this.DataSourceSettings.Rows.Count() == this.rowMaxLevel ?
                                (levelNameParts.Length - 2) : (levelNameParts.Length - 1);
                            if (j < count)
                            {
                                hasChildFlag = true;
                            }
                            if (j < levelNameParts.Length - 2)
                            {
                                drilledFlag = true;
                            }
                        }
                    }
                    else
                    {
                        // Without value headers, every column below rowMaxLevel has children, and
                        // a column is drilled when the path has several parts or it is the first
                        // column.
                        if (j < this.rowMaxLevel)
                        {
                            hasChild = true;
                        }

                        if (levelNameParts.Length > 1 || j == 0)
                        {
                            isDrilled = true;
                        }
                    }
                    // One ancestor cell is emitted per path part except the last. level2Index
                    // accumulates the parts with ".", giving "A" and then "A.B", and is stored as
                    // that cell's levelName.
                    if (j < levelNameParts.Count() - 1)
                    {
                        if (j > 0)
                        {
                            level2Index = level2Index + "." + levelNameParts[j];
                        }
                        // Without grouping the axis is the j-th row field. With grouping, a
                        // custom-group valueAxis wins, any other non-empty valueAxis falls back to
                        // the row field, and an empty valueAxis uses the first cell's "axis"
                        // entry.
                        string axis = isGrouping ? (!string.IsNullOrEmpty(valueAxis) ? (valueAxis.Contains("custom_group") ? valueAxis : this.DataSourceSettings.Rows[j].Name) :
                            ((firstRow.ValueSort.TryGetValue("axis", out var axisValue)) ? PivotUtils.ConvertToString(axisValue) : this.DataSourceSettings.Rows[j].Name)) : this.DataSourceSettings.Rows[j].Name;
                        string formattedValue = levelNameParts[j];
                        // Only fields with format settings are formatted, and a FormatException
                        // falls back to the raw part text.
                        if (this.FormatFields.TryGetValue(axis, out FormatSettings fieldFormat))
                        {
                            try
                            {
                                formattedValue = this.GetFormattedValue(formattedValue, axis).FormattedText;
                            }
                            catch (System.FormatException)
                            {
                                formattedValue = levelNameParts[j];
                            }
                        }
                        updatedRowPivotValues[updatedRowPivotValues.Count()] = new AxisSet
                        {
                            ActualText = levelNameParts[j],
                            Axis = firstRow.Axis,
                            FormattedText = formattedValue,
                            RowIndex = this.TabularPivotValues.Count(),
                            HasChild = (this.DataSourceSettings.ValueAxis == "row" && (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader) && firstRow.Type != "grand sum") ?
                                hasChildFlag : hasChild,
                            IsDrilled = (this.DataSourceSettings.ValueAxis == "row" && (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader) && firstRow.Type != "grand sum") ?
                                drilledFlag : isDrilled,
                            Level = level,
                            ValueSort = new Dictionary<string, object>
                                        {
                                        { "levelName", level2Index },
                                        { "axis", (isGrouping ? (!string.IsNullOrEmpty(valueAxis) ? (valueAxis.Contains("custom_group") ? valueAxis : this.DataSourceSettings.Rows[j].Name) : ((firstRow.ValueSort.TryGetValue("axis", out var sortAxisValue)) ? PivotUtils.ConvertToString(sortAxisValue) : null)) : this.DataSourceSettings.Rows[j].Name) }
                                        },
                            ColIndex = colIndex++,
                            ColSpan = 1,
                            RowSpan = 1
                        };
                    }

                    // From the first cell's level onward, the row's own label cell fills the
                    // remaining columns. ColSpan is rowMaxLevel in column 0 and rowMaxLevel-1
                    // later; SetColumnSpan then adjusts repeated labels.
                    if (j >= firstRow.Level)
                    {
                        // The EndsWith check keeps " Total" from being appended again when the
                        // same AxisSet is reshaped on a later call, because the suffix is written
                        // onto firstRow itself.
                        if (firstRow.IsSum && !firstRow.IsGrandSum && !firstRow.FormattedText.EndsWith(" Total"))
                        {
                            firstRow.FormattedText += " Total";
                        }
                        int tabularRowMaxLevel = (j == 0) ? this.rowMaxLevel : this.rowMaxLevel - 1;
                        updatedRowPivotValues[updatedRowPivotValues.Count()] = new AxisSet
                        {
                            ActualText = (this.DataSourceSettings.ValueAxis == "row" && (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader) && firstRow.Type != "grand sum") ?
                                    (j >= levelNameParts.Length ? levelNameParts[levelNameParts.Length - 1] : levelNameParts[j]) : firstRow.FormattedText,
                            Axis = firstRow.Axis,
                            FormattedText = (this.DataSourceSettings.ValueAxis == "row" && (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader) && firstRow.Type != "grand sum") ?
                                    (j >= levelNameParts.Length ? levelNameParts[levelNameParts.Length - 1] : levelNameParts[j]) : firstRow.FormattedText,
                            RowIndex = this.TabularPivotValues.Count(),
                            HasChild = (this.DataSourceSettings.ValueAxis == "row" && (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader) && firstRow.Type != "grand sum") ?
                                    hasChildFlag : firstRow.HasChild,
                            IsDrilled = (this.DataSourceSettings.ValueAxis == "row" && (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader) && firstRow.Type != "grand sum") ?
                                    drilledFlag : firstRow.IsDrilled,
                            Level = level,
                            Type = firstRow.Type,
                            ValueSort = new Dictionary<string, object>
                                    {
                                        { "levelName", PivotUtils.ConvertToString(firstRow.ValueSort["levelName"]) },
                                        { "axis", (isGrouping ? (!string.IsNullOrEmpty(valueAxis) ? (valueAxis.Contains("custom_group") ? valueAxis : this.DataSourceSettings.Rows[j].Name) : ((firstRow.ValueSort.TryGetValue("axis", out var axisValue)) ? PivotUtils.ConvertToString(axisValue) : null)) : this.DataSourceSettings.Rows[j].Name) }
                                    },
                            ColIndex = colIndex++,
                            ColSpan = tabularRowMaxLevel,
                            RowSpan = 1
                        };
                    }
                    level++;
                }

                // The original first cell is placed after the generated header cells, with spans
                // reset to 1. With value headers on rows, its text becomes the last path part,
                // which is the value name.
                firstRow.ColIndex = colIndex;
                firstRow.RowIndex = this.TabularPivotValues.Count();
                firstRow.ColSpan = 1;
                firstRow.RowSpan = 1;
                if (this.DataSourceSettings.ValueAxis == "row")
                {
                    if (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader)
                    {
                        firstRow.FormattedText = levelNameParts[levelNameParts.Length - 1];
                    }
                }

                updatedRowPivotValues[updatedRowPivotValues.Count()] = firstRow;

                // Spans are merged before the value cells are appended, so only header cells take
                // part.
                this.SetColumnSpan(updatedRowPivotValues, firstRow);

                Matrix<AxisSet> newRowPivotValue = new Matrix<AxisSet>();

                for (int j = 1; j < rowPivotValues.Count(); j++)
                {
                    newRowPivotValue[j - 1] = rowPivotValues[j];
                }

                // The copied list holds the same AxisSet objects, so these index updates also
                // apply to the appended cells. The first value cell gets colIndex+1.
                for (int j = 1; j < rowPivotValues.Count(); j++)
                {
                    rowPivotValues[j].ColIndex = colIndex + 1;
                    rowPivotValues[j].RowIndex = this.TabularPivotValues.Count();
                    colIndex++;
                }

                int newListCount = updatedRowPivotValues.Count();
                for (int j = 0; j < newRowPivotValue.Count(); j++)
                {
                    updatedRowPivotValues[newListCount + j] = newRowPivotValue[j];
                }
                this.TabularPivotValues[this.TabularPivotValues.Count()] = updatedRowPivotValues;
            }
        }

        /// <summary>
        /// Set column span for the matrix of tabular pivot values.
        /// </summary>
        /// <param name="currentRow">Current row to update column span.</param>
        /// <param name="firstRow">First row information available.</param>
        internal void SetColumnSpan(Matrix<AxisSet> currentRow, AxisSet firstRow)
        {
            // The scan runs right to left, merging each cell into its left neighbour when their
            // texts are equal. Two untyped header cells merge only on the same Level, while typed
            // cells merge on text alone. [A, A, A] ends as A with ColSpan 3 and two cells with
            // ColSpan 0, blanked when rowMaxLevel > 0.
            int colSpan = 1;
            for (int i = (currentRow.Count() - 1); i >= 0; i--)
            {
                if (i != 0)
                {
                    bool changeLevelOrNot = string.IsNullOrEmpty(currentRow[i].Type) &&
                        string.IsNullOrEmpty(currentRow[i - 1].Type);
                    if (currentRow[i].FormattedText == currentRow[i - 1].FormattedText)
                    {
                        if (!changeLevelOrNot || (changeLevelOrNot && currentRow[i].Level == currentRow[i - 1].Level))
                        {
                            currentRow[i].ColSpan = 0;
                            if (this.rowMaxLevel > 0)
                            {
                                currentRow[i].FormattedText = "";
                            }
                            colSpan++;
                            currentRow[i - 1].ColSpan = colSpan;
                        }
                    }
                    else
                    {
                        colSpan = 1;
                    }
                }

                // cellIndex leaves out the last cell, or the last two when value headers are on
                // rows. Cells left of it get HasChild on non-summary rows whose last two cells
                // differ in text.
                int cellIndex = ((this.DataSourceSettings.ValueAxis == "row" &&
                    (this.DataSourceSettings.Values.Count() > 1 || this.DataSourceSettings.AlwaysShowValueHeader))) ? (currentRow.Count() - 2) :
                    (currentRow.Count() - 1);
                if (i < cellIndex && !firstRow.IsSum && currentRow[currentRow.Count() - 1].FormattedText != currentRow[currentRow.Count() - 2].FormattedText
                    && firstRow.Type != "grand sum")
                {
                    currentRow[i].HasChild = true;
                    foreach (DrillOptions drill in this.DataSourceSettings.DrilledMembers)
                    {
                        foreach (string item in drill.Items)
                        {
                            if (item == currentRow[i].FormattedText)
                            {
                                currentRow[i].IsDrilled = currentRow[i].IsDrilled;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set row span for the matrix of tabular pivot values.
        /// </summary>
        internal void SetRowSpan()
        {
            // Each tabular header column below rowMaxLevel is scanned bottom-up to the last
            // column-header row, and only when there are more rows than header rows plus
            // rowMaxLevel. The scan stops at the first null row above.
            int colHeaderCount = this.ColumnHeaders.Count();
            for (int j = 0; j < rowMaxLevel; j++)
            {
                int rowSpanInc = 1;
                if (this.TabularPivotValues.Count() > rowMaxLevel + colHeaderCount)
                {
                    for (int i = this.TabularPivotValues.Count() - 1; i >= colHeaderCount - 1; i--)
                    {
                        if (i != colHeaderCount - 1)
                        {
                            Matrix<Matrix<AxisSet>> pivotMatrixBlock = this.TabularPivotValues;
                            Matrix<AxisSet> currMatrix = this.TabularPivotValues[i];
                            Matrix<AxisSet> prevMatrix = this.TabularPivotValues[i - 1];

                            if (pivotMatrixBlock[i - 1] == null)
                            {
                                break;
                            }

                            if (pivotMatrixBlock[i - 1][j] != null)
                            {
                                // Cells merge only when their text matches and their levelName up
                                // to the last delimiter is the same, so equal labels under
                                // different parents stay separate. A levelName without a delimiter
                                // is compared whole.
                                string currIndex = PivotUtils.ConvertToString(currMatrix[j].ValueSort["levelName"]);
                                int len = currIndex.LastIndexOf(this.DataSourceSettings.ValueSortSettings.HeaderDelimiter);
                                string len2Index = len != -1 ? currIndex.Substring(0, len) : currIndex;
                                string prevIndex = PivotUtils.ConvertToString(prevMatrix[j].ValueSort["levelName"]);
                                int len3 = prevIndex.LastIndexOf(this.DataSourceSettings.ValueSortSettings.HeaderDelimiter);
                                string prevLen2Index = len3 != -1 ? prevIndex.Substring(0, len3) : prevIndex;
                                // On a match the lower cell gets RowSpan 0 and the upper cell the
                                // running count, so three stacked "France" cells leave the top one
                                // with RowSpan 3. A mismatch or a null cell restarts the count at
                                // 1.
                                if (pivotMatrixBlock[i][j].FormattedText == pivotMatrixBlock[i - 1][j].FormattedText && len2Index == prevLen2Index)
                                {
                                    pivotMatrixBlock[i][j].RowSpan = 0;
                                    rowSpanInc++;
                                    pivotMatrixBlock[i - 1][j].RowSpan = rowSpanInc;
                                }
                                else
                                {
                                    rowSpanInc = 1;
                                }
                            }
                            else
                            {
                                rowSpanInc = 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hold the async information for updating the pivot table information in pivot grid.
        /// </summary>
        /// <param name="dataSourceSettings">Configuring the pivot table configuration.</param>
        /// <param name="editArgs">Based on EditArgs updating the data source for pivot grid.</param>
        internal async Task UpdateTableInfo(DataOptions dataSourceSettings, EditArgs editArgs)
        {
            // Updates, removals and additions are applied in this order, before the new settings
            // are taken over.
            this.ModifyData(editArgs.UpdatedData, editArgs.IndexObject);
            this.RemoveData(editArgs.RemovedData);
            this.AddData(editArgs.AddedData);
            this.UpdateDataSourceSettings(dataSourceSettings);
            // Compressed data is regenerated from the edited records whenever compression is on.
            if (this.allowDataCompression)
            {
                this.CastData = this.GenerateCompressedData();
            }
            // Every field's member dictionary is emptied and marked unfilled, so
            // FillFieldMembers(true) rebuilds it from the edited data.
            for (int i = 0; i < this.Fields.Count; i++)
            {
                this.FieldList[this.Fields[i]].Members = new Dictionary<string, Members>();
                this.FieldList[this.Fields[i]].IsMembersFilled = false;
            }
            await this.FillFieldMembers(true);
            // Filter members and axis member lists are reset before UpdateFilterMembers recomputes
            // the filter.
            this.filterMembers = new List<int>();
            this.ColumnMembers = new List<AxisSet>();
            this.RowMembers = new List<AxisSet>();
            this.UpdateFilterMembers();
            // isEditing forces GenerateTableInfo to regenerate headers even when a value filter is
            // already applied, and it is cleared once that pass returns.
            this.isEditing = true;
            this.enableDrillThrough = true;
            await this.GenerateTableInfo();
            this.isEditing = false;
        }

        /// <summary>
        /// Fills pivot data based on row and column info.
        /// </summary>
        /// <param name="rows">Collection of row.</param>
        /// <param name="reformAxis">Header collection.</param>
        /// <param name="columns">Column collection.</param>
        /// <param name="data">Values collection.</param>
        /// <param name="valueCount">Number of the values added.</param>
        /// <param name="rowGrandTotal">AxisSet of row grand totals count, sum, average, minimum, maximum values.</param>
        /// <param name="columnGrandTotal">AxisSet of column grand totals count, sum, average, minimum, maximum values.</param>
        private void FillTableData(List<AxisSet> rows, Matrix<AxisSet> reformAxis, Matrix<AxisSet> columns, Matrix<Matrix<AxisSet>> data, int valueCount, AxisSet rowGrandTotal = null, AxisSet columnGrandTotal = null)
        {
            int rowHeadersCount, headerCount;
            List<FieldOptions> valueFields = this.GetValidFields(this.DataSourceSettings.Values, false);
            int rowCount = rows.Count;
            // The bound j is re-read from rows.Count after each iteration, so members added to
            // rows during the loop are processed as well.
            for (int rowPos = 0, j = rowCount; rowPos < j; j = rows.Count, rowPos++)
            {
                // The current size of data serves as this member's row index in the value matrix.
                headerCount = data.Count();
                AxisSet currentAxis = rows[rowPos];
                reformAxis[headerCount] = currentAxis;
                // RowHeaders is indexed from zero relative to the first key of reformAxis, so a
                // member stored at row 3 with first key 3 gets row-header index 0.
                rowHeadersCount = headerCount - reformAxis.Keys()[0];
                // A member with no Members is treated as the first row for FillRowData.
                bool isFirstRow = (reformAxis[headerCount].Members == null || reformAxis[headerCount].Members.Count == 0);
                currentAxis.ColIndex = 0;
                currentAxis.RowIndex = headerCount;
                // Row containers are created only when the row does not exist yet, so an existing
                // row keeps its cells.
                if (data[headerCount] == null)
                {
                    data[headerCount] = new Matrix<AxisSet>();
                    this.RowHeaders[rowHeadersCount] = new ContentMatrix<AxisSet>();
                }

                AxisSet rowHeaderCells = PivotUtils.FrameHeaderWithKeys(currentAxis, false, true);
                // The header text is reformatted only when its "axis" names a field that has
                // format settings.
                if (rowHeaderCells.ValueSort.TryGetValue("axis", out var axisValue) && this.FormatFields.TryGetValue(axisValue as string, out var fieldFormat))
                {
                    rowHeaderCells.FormattedText = this.GetFormattedValue(rowHeaderCells.ActualText, axisValue as string).FormattedText;
                }
                // The same header cell object is stored in data, RowHeaders and reformAxis, so
                // later changes to it show in all three.
                AxisSet axisSetData = data[headerCount][0] = this.RowHeaders[rowHeadersCount][0] = reformAxis[headerCount] = rowHeaderCells;
                if (this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal))
                {
                    if (valueFields.Count > 1 || this.DataSourceSettings.AlwaysShowValueHeader)
                    {
                        // With value headers on rows, leaves and members showing subtotals get
                        // value rows. The tabular test is stricter: a parent is excluded only when
                        // its own flag and both subtotal settings are all off.
                        if (!currentAxis.HasChild || !(this.isTabular ? (!currentAxis.ShowSubTotals && !this.DataSourceSettings.ShowSubTotals && !this.DataSourceSettings.ShowRowSubTotals) :
                            (!currentAxis.ShowSubTotals || !this.DataSourceSettings.ShowSubTotals || !this.DataSourceSettings.ShowRowSubTotals)))
                        {
                            int temp = headerCount;
                            int rowHeaderCountTemp = rowHeadersCount;
                            // An expanded parent with bottom subtotals gets blank "value"
                            // placeholder cells, one per column, on its own row. FillRowData is
                            // then called with a value count of 0.
                            if (showSubTotalsAtBottom && currentAxis.HasChild && currentAxis.IsDrilled)
                            {
                                for (int colIndex = 0, lenInner = columns.Count(); colIndex < lenInner; colIndex++)
                                {
                                    int rowHeaderIndex = data[headerCount].Count();
                                    data[temp][rowHeaderIndex] = this.RowHeaders[rowHeaderCountTemp][rowHeaderIndex] = axisSetData = PivotEngine<TValue>.CreateAxisSet("value", string.Empty, string.Empty, rowHeaderIndex, 0, 0, null, null, false, 1);
                                }
                                this.FillRowData(reformAxis, columns, headerCount, data, valueCount, isFirstRow, 0, rowGrandTotal, columnGrandTotal);
                            }
                            else
                            {
                                // Otherwise one extra row per value field goes beneath the member,
                                // so with 2 values a member at row 5 has Sales and Units at rows 6
                                // and 7. The member's own row receives a blank placeholder for
                                // each column filled.
                                for (int i = 0; i < valueCount; i++)
                                {
                                    headerCount++;
                                    rowHeadersCount++;
                                    data = this.GetValueHeaderInfo(valueFields, data, rowHeadersCount, headerCount, i);
                                    reformAxis[headerCount] = data[headerCount][0];
                                    int colIndex = 0, rowSpanIndex = 1, lenInner = columns.Count();
                                    for (; colIndex < lenInner; ++colIndex)
                                    {
                                        this.UpdateRowData(headerCount, data, valueFields[i].Name, rows[rowPos], columns[colIndex], rowSpanIndex, rowHeadersCount, rowGrandTotal, columnGrandTotal);
                                        rowSpanIndex = data[headerCount].Count();
                                        int rowHeaderIndex = rowSpanIndex - 1;
                                        data[temp][rowHeaderIndex] = this.RowHeaders[rowHeaderCountTemp][rowHeaderIndex] = axisSetData = PivotEngine<TValue>.CreateAxisSet("value", string.Empty, string.Empty, rowSpanIndex, 0, 0, null, null, false, 1);
                                    }
                                }
                                this.FillRowData(reformAxis, columns, headerCount, data, valueCount, isFirstRow, valueCount, rowGrandTotal, columnGrandTotal);
                            }
                            // continue skips the general fill below, because the value rows above
                            // were already filled.
                            continue;
                        }
                    }
                }
                // In the general case each column gets valueCount cells side by side, appended at
                // the row's end, so 3 columns with 2 values add 6 cells after the header.
                for (int colIndex = 0, lenInner = columns.Count(); colIndex < lenInner; ++colIndex)
                {
                    for (int i = 0; i < valueCount; ++i)
                    {
                        this.UpdateRowData(headerCount, data, valueFields[i].Name, rows[rowPos], columns[colIndex], data[headerCount].Count(), rowHeadersCount, rowGrandTotal, columnGrandTotal);
                    }
                }
                this.FillRowData(reformAxis, columns, headerCount, data, valueCount, isFirstRow, 0, rowGrandTotal, columnGrandTotal);
            }
        }

        #endregion
    }
}
