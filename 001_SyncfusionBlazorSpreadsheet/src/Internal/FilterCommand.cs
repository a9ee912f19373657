/*
 * Records the filter state of the active sheet for undo and redo: whether the filter was on, the
 * hidden rows, the filtered columns, their text or date values, and the custom conditions read
 * from each column's XlsIO auto filter. Execute first re-shows rows that the stored state marks
 * visible but that have zero height. It then snapshots the live filter state into an inverse
 * command on the opposite stack. After that it turns the filter on or off as stored, clears every
 * current filter, reapplies the stored conditions, recomputing hidden rows after each one, adds
 * back the stored text or date values per column and reads the hidden rows back. It finishes by
 * refreshing the content and restoring scroll and selection.
 */
using Syncfusion.Blazor.Inputs;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// History command for filter operations.
	/// </summary>
	///<exclude/>
    internal class FilterCommand : HistoryCommandBase
    {
        #region Variables
        /// <summary>
        /// Whether the sheet's filter was on when this state was captured.
        /// </summary>
        private readonly bool FilterState;
        private readonly HashSet<int> HiddenRows;
        /// <summary>
        /// One flag per row, with list index 0 standing for worksheet row 1; true marks a hidden
        /// row.
        /// </summary>
        private readonly List<bool> HiddenRowsList;
        private readonly IDictionary<int, SpreadsheetColumn> FilterColumns;
        /// <summary>
        /// Per column, the selected values; a first entry that is a date-time operator marks a date
        /// filter instead of text values.
        /// </summary>
        private readonly Dictionary<int, List<string>> FilterValues;
        /// <summary>
        /// Built once in the constructor from the auto filters as they are at that moment.
        /// </summary>
        private readonly Dictionary<int, ConditionalFilterInfo> ConditionalFilters;
        #endregion
        #region Properities

        public override string Description
        {
            get
            {
                return "Filter Operation";
            }
        }

        #endregion

        #region Constructor

        internal FilterCommand(SfSpreadsheet sfSpreadsheet,IRange range, bool filterState, HashSet<int> hiddenRow,List<bool> hiddenRows, IDictionary<int, SpreadsheetColumn> filterColumn, IDictionary<int, List<string>> filterValue,string selectedRange, int sheetIndex, string activeCell,double scrollTop, double scrollLeft)
        {
            this.SfSpreadsheet = sfSpreadsheet;
            this.Range = range;
            this.FilterState = filterState;
            // The top-level collections are copied, so later changes to the filter module's live
            // collections do not alter this snapshot. The lists held as dictionary values are the
            // same instances as the caller's.
            this.HiddenRows = new HashSet<int>(hiddenRow);
            this.HiddenRowsList = new List<bool>(hiddenRows);
            this.FilterColumns = new Dictionary<int, SpreadsheetColumn>(filterColumn);
            this.FilterValues = new Dictionary<int, List<string>>(filterValue);
            this.SelectedRange = selectedRange;
            this.SheetIndex = sheetIndex;
            this.ActiveCell = activeCell;
            this.ScrollTop = scrollTop;
            this.ScrollLeft = scrollLeft;
            // This must follow the FilterColumns assignment, because CaptureConditionalFilters
            // iterates the stored field; it reads each column's live auto filter at construction
            // time.
            this.ConditionalFilters = CaptureConditionalFilters(this.FilterColumns);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepares conditional filter information from the AutoFilter columns of the stored filter columns.
        /// </summary>
        /// <param name="filterColumns">Filter columns passed by the caller; the stored filter columns are enumerated.</param>
        /// <returns>Dictionary of conditional filter info by column index.</returns>
        internal Dictionary<int, ConditionalFilterInfo> CaptureConditionalFilters(IDictionary<int, SpreadsheetColumn> filterColumns = null)
        {
            // Keyed by the same column index used in FilterColumns, so Execute can look up the
            // matching auto filter.
            var conditionalFilters = new Dictionary<int, ConditionalFilterInfo>();
            foreach (var column in FilterColumns)
            {
                var columnIndex = column.Key;
                var autoFilter = SfSpreadsheet.FilterModule.GetAutoFilterByColumnIndex(columnIndex);
                
                // Columns with no auto filter, or with no first condition, get no entry.
                if (autoFilter?.FirstCondition != null)
                {
                    var filterInfo = new ConditionalFilterInfo();
                    // The AutoFilterImpl cast supplies IsFirstCondition and IsSecondCondition,
                    // which tell whether each condition slot is in use.
                    var impl = (autoFilter as Syncfusion.XlsIO.Implementation.AutoFilterImpl);

                    if (impl.IsFirstCondition)
                    {
                        filterInfo.Operator1 = FilterController.GetOperatorString(autoFilter.FirstCondition.ConditionOperator);
                        // A condition holds either text or a number. The string is taken when
                        // present; otherwise the double is boxed, so String null with Double 100
                        // stores 100.0.
                        filterInfo.Value1 = autoFilter.FirstCondition.String ?? (object)autoFilter.FirstCondition.Double;
                    }
                    if(impl.IsSecondCondition)
                    {
                        filterInfo.Operator2 = FilterController.GetOperatorString(autoFilter.SecondCondition.ConditionOperator);
                        filterInfo.Value2 = autoFilter.SecondCondition.String ?? (object)autoFilter.SecondCondition.Double;
                        // IsAnd is turned into "and" or "or", the strings ApplyConditionalFilter
                        // later compares against "and".
                        filterInfo.Predicate = autoFilter.IsAnd ? "and" : "or";
                    }
                    
                    // The info is kept only when the first condition is in use, so a second
                    // condition on its own is not recorded.
                    if (impl.IsFirstCondition)
                    {
                        conditionalFilters[columnIndex] = filterInfo;
                    }
                }
            }
            return conditionalFilters;
        }

        public override async void Execute(CommandMode mode)
        {
            var sheet = SfSpreadsheet.GetActiveSheet();
            var worksheet = SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            // The row fix is awaited before the inverse snapshot is taken and before any filter is
            // reapplied.
            await FixZeroHeightRowsInHiddenCollection();
            // The inverse is built from the filter module's live state, not from this command's
            // fields. Its filter state is whether the sheet's filter is currently on, and its
            // collections are the module's current hidden rows, filter columns and values,
            // which the new command copies.
            if (mode == CommandMode.ExecuteUndo)
            {
                this.SfSpreadsheet.HistoryManagerModule.RedoStack.Push(
                    new FilterCommand(
                        this.SfSpreadsheet,
                        this.Range,
                        sheet.HasFilter,
                        this.SfSpreadsheet.FilterModule.FilteredHiddenRows,
                        this.SfSpreadsheet.FilterModule.HiddenRows,
                         this.SfSpreadsheet.FilterModule.FilterColumns,
                         this.SfSpreadsheet.FilterModule.FilterValues,this.SelectedRange,this.SheetIndex,this.ActiveCell,this.ScrollTop, this.ScrollLeft)
                        );
            }
            else
            {
                this.SfSpreadsheet.HistoryManagerModule.UndoStack.Push(
                     new FilterCommand(
                        this.SfSpreadsheet,
                        this.Range,
                        sheet.HasFilter,
                        this.SfSpreadsheet.FilterModule.FilteredHiddenRows,
                        this.SfSpreadsheet.FilterModule.HiddenRows,
                         this.SfSpreadsheet.FilterModule.FilterColumns,
                         this.SfSpreadsheet.FilterModule.FilterValues,
                         this.SelectedRange,
                         this.SheetIndex,this.ActiveCell,this.ScrollTop, this.ScrollLeft
                        )
                    );
            }

            // The stored state replaces the live one: the filter goes back on or off as it was,
            // and every current condition, value and filtered column is cleared before the stored
            // ones are written.
            sheet.HasFilter = this.FilterState;
            this.SfSpreadsheet.FilterModule.ClearAllFilters();

            // Restore conditional filter values - apply conditions to overwrite values
            if (this.ConditionalFilters != null && this.ConditionalFilters.Count > 0)
            {
                // Conditions are applied first, and each application recomputes the hidden rows
                // from the filter.
                foreach (var conditionalFilter in this.ConditionalFilters)
                {
                    await ApplyConditionalFilter(worksheet, conditionalFilter.Key, conditionalFilter.Value);
                }
            }
            // Text and date values are added next for every stored column, including columns that
            // also had a condition.
            foreach (var column in this.FilterColumns)
            {
                sheet.FilteredColumns[column.Key] = column.Value;
                RestoreColumnFilter(worksheet, column.Key);
            }
            // The hidden rows are read back from the worksheet once every stored filter is
            // written, and sent to the browser.
            await SfSpreadsheet.FilterModule.FilterCompletionUpdate();

            // The refresh comes only after every column is restored, followed by the recorded
            // scroll, selection and active cell.
            this.SfSpreadsheet.EventAggregator.Notify("ContentRefresh");
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, SelectedRange, ActiveCell);


        }

        // Helper method to fix rows with zero height that should be visible
        private async Task FixZeroHeightRowsInHiddenCollection()
        {
            var activeSheet = this.SfSpreadsheet.GetActiveSheet();
            var activeWorksheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();

            // HiddenRowsList is zero-based and worksheet rows are one-based. For example, [true,
            // false] yields row 2, which is picked if it is marked visible but its pixel height is
            // 0 or less.
            var rowsToUnhide = HiddenRowsList
                    .Select((isHidden, index) => new { isHidden, rowIndex = index + 1 })
                    .Where(x => !x.isHidden && activeWorksheet.GetRowHeightInPixels(x.rowIndex) <= 0)
                    .ToList();

            if (rowsToUnhide.Count > 0)
            {
                // Each picked row is unhidden and its height set again to row.Height / 20.
                // GetOrCreateRow takes the zero-based index, so row 2 is fetched as index 1.
                foreach (var item in rowsToUnhide)
                {
                    var row = WorksheetHelper.GetOrCreateRow(
                        activeWorksheet as Syncfusion.XlsIO.Interfaces.IInternalWorksheet,
                        item.rowIndex - 1,
                        false);
                    row.IsHidden = false;
                    double height = row.Height / 20d;
                    activeWorksheet.SetRowHeight(item.rowIndex, height);
                }
            }
        }

        // Helper method to check if this is the first non-null FilterCommand
        internal bool IsFirstNonNullCommandFilter(CommandMode mode)
        {
            // Undo mode inspects the undo stack; any other mode inspects the redo stack.
            var stack = mode == CommandMode.ExecuteUndo
                ? SfSpreadsheet.HistoryManagerModule.UndoStack
                : SfSpreadsheet.HistoryManagerModule.RedoStack;

            // Null entries are skipped. The answer depends only on the first non-null command,
            // compared by type name ignoring case, and an empty or all-null stack gives false.
            foreach (var command in stack)
            {
                if (command != null)
                {
                    return command.GetType().Name.Equals(nameof(FilterCommand), StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the stored conditions to the AutoFilter of the column and updates the hidden rows.
        /// </summary>
        private async Task ApplyConditionalFilter(Syncfusion.XlsIO.IWorksheet worksheet, int columnIndex, ConditionalFilterInfo conditionalInfo)
        {
            IAutoFilter autoFilter = null;
            // The stored key is a sheet column index, while auto filters are numbered from the
            // filter range's first column. For example, a filter range starting at column 2 with
            // key 4 gives auto filter 2.
            var filterColumnIndex = columnIndex - worksheet.AutoFilters.FilterRange.Column;

            // A column left of the filter range, or past its last auto filter, leaves the column
            // untouched.
            if (filterColumnIndex >= 0 && filterColumnIndex < worksheet.AutoFilters.Count)
            {
                autoFilter = worksheet.AutoFilters[filterColumnIndex];
            }

            if (autoFilter == null)
            {
                return;
            }
            
            // Apply the stored conditions to the auto filter; their operators are the lowercase
            // names GetOperatorString wrote, which SetFilterConditions reads.
            if (!string.IsNullOrEmpty(conditionalInfo.Operator1) && conditionalInfo.Value1 != null)
            {
                // Each condition is written only when both its operator and its value are present.
                FilterController.SetFilterConditions(autoFilter.FirstCondition, conditionalInfo.Operator1, conditionalInfo.Value1);
            }
            if(!string.IsNullOrEmpty(conditionalInfo.Operator2) && conditionalInfo.Value2 != null)
            {
                // The join is set before the second condition is written; any predicate other than
                // "and" leaves IsAnd false.
                autoFilter.IsAnd = conditionalInfo.Predicate == "and";
                FilterController.SetFilterConditions(autoFilter.SecondCondition, conditionalInfo.Operator2, conditionalInfo.Value2);
            }
            
            // Hidden rows are recomputed right after the conditions are set, once for each column
            // with a condition.
            await SfSpreadsheet.FilterModule.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
        }

        // Restores the text or date filter values of a column
        private void RestoreColumnFilter(Syncfusion.XlsIO.IWorksheet worksheet, int columnIndex)
        {
            IAutoFilter autoFilter = null;
            var filterColumnIndex = columnIndex - worksheet.AutoFilters.FilterRange.Column;

            if (filterColumnIndex >= 0 && filterColumnIndex < worksheet.AutoFilters.Count)
            {
                autoFilter = worksheet.AutoFilters[filterColumnIndex];
            }

            if (autoFilter == null)
            {
                return;
            }
            // A column without stored values, such as one filtered by a condition, gives an empty
            // list, so no values are added for the column.
            var filterValues = this.FilterValues.TryGetValue(columnIndex, out List<string> storedValues) ? storedValues : new List<string>();
            if (filterValues.Count > 0)
            {
                // The first value decides the kind of filter: a date-time operator sends the
                // column through the date-time filter with that single value; otherwise every
                // value is added as a text filter.
                if(FilterController.IsDateTimeOperator(filterValues[0]))
                {
                    // The column passed here is one less than the stored key.
                    var column = SpreadsheetUtils.GetSpreadsheetColumn(columnIndex - 1, this.SfSpreadsheet.GetActiveSheet());
                    this.SfSpreadsheet.FilterModule.ApplyDateTimeFilterAsync(column, filterValues[0]);
                }
                else
                {
                    foreach (var item in filterValues)
                    {
                        autoFilter.AddTextFilter(item.ToString());
                    }
                }
            }
        }

        #endregion
    }
}
