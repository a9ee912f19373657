/*
 * Sorts the active sheet's selection, or its used range when one cell is selected. ApplySorting
 * checks, in order, that there is one range, that protection allows it, that the action-begin hook
 * agrees and that merged cells fit. It then hands off to SortColumnAsync, which records undo
 * history before the workbook sorts the range, then refreshes charts and the view. Old cell values
 * are captured before the sort only when a CellSaved handler exists, so that each cell's save
 * event can report its before and after values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using Syncfusion.Blazor.Lists;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Controls sorting functionality in the Blazor Spreadsheet component.
    /// Manages ascending and descending sorting operations for worksheet data.
    /// </summary>

    internal class SortController
    {
        #region fields

        /// Parent spreadsheet component instance for accessing shared functionality.
        private SfSpreadsheet _parent;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the SortController class.
        /// </summary>
        /// <param name="spreadsheet">Parent spreadsheet component instance.</param>
        /// <exception cref="ArgumentNullException">Thrown when spreadsheet parameter is null.</exception>

        internal SortController(SfSpreadsheet spreadsheet)
        {
            _parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }
        #endregion

        /// <summary>
        /// Applies sorting to the sheet based on the selected direction.
        /// </summary>
        /// <param name="sortDirection">Specifies whether to sort in ascending or descending order.</param>
        internal async Task ApplySorting(SortDirection sortDirection)
        {
            Sheet? activeSheet = _parent.GetActiveSheet();
            IWorksheet activeWorksheet = _parent.ExcelLibrary.GetActiveWorksheet();

            // Update visibility of the sort icon based on filter presence
            activeSheet.ShowSortIcon = activeSheet.HasFilter;

            // Validate that multiple ranges are not selected
            if (activeSheet.SelectedRange?.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length > 1)
            {
                // A space in SelectedRange separates ranges, so "A1:B2 D1:D4" is rejected here
                // before any state changes.
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "Filter"));
                return;
            }

            // Determine the correct sort range
            string? sortingRange = CalculateSortRange(activeSheet, activeWorksheet);

            // A refusal here returns without a dialog and without raising action complete.
            if (!_parent.ProtectionController.IsOperationAllowedOnProtectedsheet(sortingRange, true))
            {
                return;
            }

            if (!_parent.TriggerActionBegin("Sort"))
            {
                return;
            }
            // The same cell array is read again after the sort to supply the new values for the
            // save events.
            Syncfusion.XlsIO.IRange[] cells = activeWorksheet.Range[sortingRange].Cells;
            bool hasEqualMergedCells = false;
            // With every cell merged, isMergedCells is true; with none merged, isNotMergedCells is
            // true; with a mix, both are false.
            bool isMergedCells = cells.All(cell => cell.IsMerged == true);
            bool isNotMergedCells = cells.All(cell => cell.IsMerged == false);
            if (isMergedCells)
            {
                // Only the merged areas that lie within the sort range are compared, each against
                // the first one found.
                List<IRange> mergedCell = activeWorksheet.MergedCells.Where(m => _parent.MergeCellController.ContainsMergedCellInRange(sortingRange, m)).ToList();
                foreach (IRange cell in mergedCell)
                {
                    int rows = cell.Rows.Length;
                    int columns = cell.Columns.Length;
                    // An area is flagged if it spans more than one row or differs in shape from
                    // the first. For example, A1:B1 and A2:B2 pass, but A1:A2 or a 1x3 area next
                    // to a 1x2 area fail.
                    if (rows > 1 || mergedCell[0].Rows.Length != rows || mergedCell[0].Columns.Length != columns)
                    {
                        hasEqualMergedCells = true;
                    }
                }
            }
            // Sorting is blocked when merged and unmerged cells are mixed, or when all cells are
            // merged but an area was flagged.
            if (!isNotMergedCells && (!isMergedCells || hasEqualMergedCells))
            {
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "MergeCellSort"));
                return;
            }
            else
            {
                // Values are keyed by local address, such as "B3", which is how they are looked up
                // again below.
                Dictionary<string, object>? oldValues = _parent.CellSaved != null
                    ? cells.ToDictionary(c => c.AddressLocal, c => (object)c.Value2)
                    : null;

                // The active cell's column, less one, is the key column passed to
                // ApplySortOperation.
                int sortColumnIndex = SpreadsheetUtils.GetColumnIndex(activeSheet.ActiveCell) - 1;
                await SortColumnAsync(sortDirection, sortingRange, activeSheet, activeWorksheet, sortColumnIndex).ConfigureAwait(false);

                if (_parent.CellSaved != null && oldValues != null)
                {
                    foreach (var c in cells)
                    {
                        // The address is qualified with the sheet name, and "Sort" is passed as
                        // the source of the change.
                        _parent.TriggerCellSaveEvent(
                            $"{activeWorksheet.Name}!{c.AddressLocal}",
                            oldValues[c.AddressLocal],
                            c.Value2,
                            c.DisplayText!,
                            "Sort");
                    }
                }

                SpreadsheetTelemetry.LogTelemetry(_parent, true, "Sorting");
                _parent.EventAggregator.Notify("CellValueChanged", activeWorksheet[activeSheet.ActiveCell].Value);
                _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
            }
            // Action complete is raised only when the sort actually ran, because every rejected
            // path returns earlier.
            _parent.TriggerActionComplete("Sort");
        }

        /// <summary>
        /// Sorts the given range and refreshes charts and the view.
        /// </summary>
        private async Task SortColumnAsync(SortDirection sortDirection, string sortingRange, Sheet activeSheet, IWorksheet activeWorksheet, int sortColumnIndex)
        {
            // The history command is pushed before ApplySortOperation, so it captures the range as
            // it was before sorting.
            await _parent.SpinnerRef.ShowAsync().ConfigureAwait(false);
            // Store the command for history tracking
            PushHistorySortCommand(sortingRange, activeSheet, activeWorksheet);

            // Determine sorting direction
            OrderBy orderBy = sortDirection == SortDirection.Ascending ? OrderBy.Ascending : OrderBy.Descending;

            // Apply sorting operation
            _parent.ExcelLibrary.ApplySortOperation(sortingRange, orderBy, activeSheet, activeWorksheet, sortColumnIndex);

            // Refresh chart if present
            if (_parent.ChartController.GetAllCharts().Count > 0)
            {
                // The normalised range's indexes give the start row and column. Each span is the
                // end index minus the start index plus one, so rows 2 through 5 give 4.
                int[] sortingCellIndex = SpreadsheetUtils.GetRangeIndexes(SpreadsheetUtils.RearrangingSelectedRange(sortingRange));
                await _parent.ChartController.RefreshChartAsync(activeWorksheet.Index, sortingCellIndex[0], sortingCellIndex[1], ChartSeriesChange.CellValueChanged, sortingCellIndex[2] - sortingCellIndex[0] + 1, sortingCellIndex[3] - sortingCellIndex[1] + 1).ConfigureAwait(false);
            }
            await RefreshUIAsync(activeSheet).ConfigureAwait(false);
            await _parent.SpinnerRef.HideAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Calculates the sorting range based on user selection.
        /// </summary>
        private static string CalculateSortRange(Sheet activeSheet, IWorksheet activeWorksheet)
        {
            // SelectedRange must contain a colon, or index [1] throws. Equal ends, such as
            // "C3:C3", mean one cell is selected, and the whole used range is sorted.
            return activeSheet.SelectedRange.Split(":")[0] == activeSheet.SelectedRange.Split(":")[1]
                ? activeWorksheet.UsedRange.AddressLocal
                : SpreadsheetUtils.RearrangingSelectedRange(activeSheet.SelectedRange);
        }

        /// <summary>
        /// Stores the sorting command in history for undo/redo functionality.
        /// </summary>
        private void PushHistorySortCommand(string sortingRange, Sheet activeSheet, IWorksheet activeWorksheet)
        {
            // The range is resolved from the pre-sort worksheet so that undo can restore it.
            IRange rangeRecord = activeWorksheet.Range[sortingRange];

            // The transaction is opened just before its command is pushed, labelled for the undo
            // list.
            _parent.HistoryManagerModule.BeginTransaction("Sort Cells");

            _parent.HistoryManagerModule.Push(new HistorySortCommand(
                _parent,
                rangeRecord,
                activeSheet.SelectedRange,
                activeWorksheet.Index,
                activeSheet.ActiveCell,
                _parent.VirtualScrollController.ScrollTop,
                _parent.VirtualScrollController.ScrollLeft
            ));
        }

        /// <summary>
        /// Refreshes the UI after sorting is applied.
        /// </summary>
        private async Task RefreshUIAsync(Sheet activeSheet)
        {
            _parent.EventAggregator.Notify("ContentRendering", null);
            // Focus goes back to the active cell after the content is re-rendered.
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.focus", _parent.DataId, null, activeSheet.ActiveCell, null).ConfigureAwait(false);
        }

        #region Clean Up Resources

        /// <summary>
        /// Cleans up resources used by the SortController.
        /// </summary>
        internal void Dispose()
        {
            // After this call any method that reaches _parent throws a NullReferenceException, so
            // nothing may be called once the controller is disposed.
            _parent = null;
        }

        #endregion
    }
}
