/*
 * Clears the selected cells of the active sheet, either contents, formats, hyperlinks or
 * everything; a select-all selection is replaced by the worksheet's used range. ApplyClear checks
 * protection, sets the request type and fires the begin event. It then shows the spinner, passes
 * the split ranges to ClearSelectedRangeAsync and fires the complete event. That method works on a
 * background task inside one history transaction. For each range it pushes a ClearCommand, clears
 * the cells through DeleteCellValueAsync, raises cell-save events and refreshes charts. Clearing
 * contents or everything first removes an active image overlay, and when one is removed the cells
 * of that range are left unchanged.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Syncfusion.XlsIO;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// The ClearController for handling cell clear operations in the Spreadsheet.
    /// </summary>
    internal class ClearController
    {
        #region Fields
        /// <summary>
        /// Set by the constructor and nulled by Dispose; every method dereferences it, so none may
        /// run after Dispose.
        /// </summary>
        private SfSpreadsheet _spreadsheet;
        #endregion

        #region Constructor
        internal ClearController(SfSpreadsheet spreadsheet)
        {
            _spreadsheet = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        #endregion

        /// <summary>
        /// Apply clear values in cell
        /// </summary>
        internal async void ApplyClear(ClearOperationType clearOperation)
        {
            Sheet activeSheet = _spreadsheet.GetActiveSheet();

            IWorksheet activeWorkSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            string range = activeSheet.SelectedRange;
            // An empty selection, or a protected sheet that refuses the range, ends the call
            // before any event fires.
            if (string.IsNullOrEmpty(range) || !_spreadsheet.ProtectionController.IsOperationAllowedOnProtectedsheet(range, false, null))
            {
                return;
            }
            // Contents and hyperlinks report "Delete"; ClearAll and ClearFormats report "Clear".
            _spreadsheet.RequestType = clearOperation == ClearOperationType.ClearContents || clearOperation == ClearOperationType.ClearHyperlinks ? "Delete" : "Clear";
            // A false result from the begin event cancels the clear before the spinner is shown.
            if (!_spreadsheet.TriggerActionBegin("Clear"))
            {
                return;
            }
            await _spreadsheet.SpinnerRef.ShowAsync().ConfigureAwait(false);
            // The selection holds space-separated addresses, so "A1:B2 D4" yields two ranges. With
            // select-all, the used range's address is split instead of the whole grid.
            string[] selectedRanges = SpreadsheetUtils.IsSelectAll(range, activeSheet.RowCount, activeSheet.ColumnCount) ? activeWorkSheet.UsedRange.AddressLocal.Split(" ", StringSplitOptions.RemoveEmptyEntries) : range.Split(" ", StringSplitOptions.RemoveEmptyEntries);
            await ClearSelectedRangeAsync(clearOperation, activeWorkSheet, activeSheet, selectedRanges).ConfigureAwait(false);
            await _spreadsheet.SpinnerRef.HideAsync().ConfigureAwait(false);
            _spreadsheet.TriggerActionComplete("Clear");
        }

        internal async Task ClearSelectedRangeAsync(ClearOperationType clearOperation, IWorksheet activeWorkSheet, Sheet activeSheet, string[] ranges)
        {
            await Task.Run(async () =>
            {
                // Every ClearCommand pushed in the loop below is recorded under this "Clear Cells"
                // transaction.
                _spreadsheet.HistoryManagerModule.BeginTransaction("Clear Cells");
                foreach (string selectedRange in ranges)
                {
                    // The rearranged address is used for the cell lookup, the history command and
                    // the index array alike.
                    string range = SpreadsheetUtils.RearrangingSelectedRange(selectedRange);
                    IRange[] cells = activeWorkSheet.Range[range].Cells;
                    Dictionary<string, object?>? oldValues = _spreadsheet.CellSaved != null ? cells.ToDictionary(c => c.AddressLocal, c => c.Value2) : null;
                    int[] rangeIndexes = SpreadsheetUtils.GetRangeIndexes(range);
                    // The command is built from the range before DeleteCellValueAsync changes it.
                    // It also records the sheet index, active cell and scroll offsets.
                    _spreadsheet.HistoryManagerModule.Push(new ClearCommand(_spreadsheet, activeWorkSheet.Range[range], range, activeWorkSheet.Index, activeSheet.ActiveCell, _spreadsheet.VirtualScrollController.ScrollTop, _spreadsheet.VirtualScrollController.ScrollLeft));
                    await DeleteCellValueAsync(SpreadsheetUtils.GetRangeIndexes(range), clearOperation, activeWorkSheet).ConfigureAwait(false);
                    if (_spreadsheet.CellSaved != null)
                    {
                        // ClearHyperlinks raises no cell-save events.
                        if (clearOperation == ClearOperationType.ClearAll || clearOperation == ClearOperationType.ClearContents || clearOperation == ClearOperationType.ClearFormats)
                        {
                            foreach (IRange c in cells)
                            {
                                _spreadsheet.TriggerCellSaveEvent(activeWorkSheet.Name + "!" + c.AddressLocal, oldValues![c.AddressLocal], c.Value2, c.DisplayText, "Clear");
                            }
                        }
                    }
                    IWorksheet excelWorksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
                    if (excelWorksheet.Charts.Count > 0)
                    {
                        // The indexes run first row, first column, last row, last column. For
                        // example, [1,1,4,3] refreshes charts for 4 rows (4-1+1) and 3 columns
                        // (3-1+1).
                        await _spreadsheet.ChartController.RefreshChartAsync(activeWorkSheet.Index, rangeIndexes[0], rangeIndexes[1], ChartSeriesChange.RangeCleared, rangeIndexes[2] - rangeIndexes[0] + 1, rangeIndexes[3] - rangeIndexes[1] + 1, 1, null).ConfigureAwait(false);
                    }
                }
            }).ConfigureAwait(false);
            // Runs only after the background task, and so every range, has finished.
            _spreadsheet.EventAggregator.Notify("ContentRefresh", "updateActivecellPosition");
        }

        internal async Task DeleteCellValueAsync(int[]? rangeIndexes, ClearOperationType clearOperation, IWorksheet activeWorkSheet)
        {
            // Anything but exactly four indexes is ignored without clearing.
            if (rangeIndexes == null || rangeIndexes.Length != 4)
            {
                return;
            }
            IRange cellRange = activeWorkSheet[rangeIndexes[0], rangeIndexes[1], rangeIndexes[2], rangeIndexes[3]];
            switch (clearOperation)
            {
                case ClearOperationType.ClearContents:
                    // While an image overlay is active, the overlay is removed instead of the
                    // cells being cleared.
                    if (await RemoveActiveOverlay().ConfigureAwait(false))
                    {
                        return;
                    }
                    await ExcelLibrary.HandleClearContents(cellRange, activeWorkSheet.AutoFilters.FilterRange, rangeIndexes, activeWorkSheet).ConfigureAwait(false);
                    break;
                case ClearOperationType.ClearAll:
                    if (await RemoveActiveOverlay().ConfigureAwait(false))
                    {
                        return;
                    }
                    await _spreadsheet.ExcelLibrary.HandleClearAll(cellRange, activeWorkSheet.AutoFilters.FilterRange, rangeIndexes, activeWorkSheet).ConfigureAwait(false);
                    break;
                case ClearOperationType.ClearFormats:
                    _spreadsheet.ExcelLibrary.HandleClearFormats(cellRange, rangeIndexes, activeWorkSheet);
                    break;
                case ClearOperationType.ClearHyperlinks:
                    ExcelLibrary.HandleClearHyperlinks(activeWorkSheet, rangeIndexes);
                    break;
            }
        }

        private async Task<bool> RemoveActiveOverlay()
        {
            if (_spreadsheet.ImageController.IsOverlayActive)
            {
                await _spreadsheet.InvokeMethod("sfBlazor.Spreadsheet.removeActiveOverlay", _spreadsheet.DataId).ConfigureAwait(false);
                return true;
            }
            return false;
        }

        internal static bool ShouldRemoveAutoFilter(IRange filterRange, int[] rangeIndexes)
        {
            // True when the cleared columns start at or left of the filter's first column and end
            // at or past its last column. For a filter on columns 2–5, columns 1–5 give true and
            // 1–4 give false. A null filter gives false.
            return filterRange != null && rangeIndexes[1] <= filterRange.Column && !(rangeIndexes[3] < filterRange.LastColumn);
        }

        internal void Dispose()
        {
            // Later calls on this instance would throw NullReferenceException.
            _spreadsheet = null!;
        }
    }
}
