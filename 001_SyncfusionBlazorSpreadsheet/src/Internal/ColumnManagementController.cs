/*
 * Coordinates column insertion and column resizing for the spreadsheet component, keeping the
 * Excel model, the per-sheet column metadata, the undo history and the browser view in step. An
 * insert runs a fixed chain: action-begin check, spinner, history snapshot, library insert, named
 * range reload, width-map shift, selection shift, image and chart refresh, client update, then
 * action-complete. A drag resize starts with HandleColumnResizeStartedAsync, which tells the
 * client whether to continue, and ends with HandleColumnResizeCompletedAsync.
 * ApplyColumnWidthAsync sets a given width directly. Both resize paths share one workflow that
 * records history, writes the width, and then updates the width map and scroll sizes. All state
 * lives on the parent SfSpreadsheet passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Holds no state of its own besides the parent reference. Every method reads and writes
    /// sheets, controllers and the workbook through that reference.
    /// </summary>
    internal class ColumnManagementController
    {
        /// <summary>
        /// Set once by the constructor and cleared by Dispose. Every member dereferences it, so
        /// none may run after Dispose.
        /// </summary>
        private SfSpreadsheet _parent;
        /// <summary>
        /// Rejects a null spreadsheet at once, so the field stays non-null until Dispose.
        /// </summary>
        internal ColumnManagementController(SfSpreadsheet spreadsheet)
        {
            _parent = spreadsheet ?? throw new System.ArgumentNullException(nameof(spreadsheet));
        }

        /// <summary>
        /// Inserts count columns next to columnIndex. A null sheet, a count of zero or less, or a
        /// negative index returns before the spinner is shown, and so does a refused ActionBegin,
        /// so nothing is recorded or changed in those cases. position is passed to the library
        /// insert and also decides whether the selection moves: only Left shifts it.
        /// </summary>
        internal async Task InsertingColumnAsync(int columnIndex, int count, Sheet sheet, ColumnPosition position = ColumnPosition.Right)
        {
            if (sheet == null || count <= 0 || columnIndex < 0)
            {
                return;
            }
            if (!_parent.TriggerActionBegin("InsertColumn"))
            {
                return;
            }
            await _parent.SpinnerRef.ShowAsync().ConfigureAwait(false);

            // Push undo history command
            PushHistoryColumnCommand(sheet, columnIndex, count);

            // The history command was pushed first so that it snapshots the column count,
            // selection and scroll state from before this call changes them.
            _parent.ExcelLibrary.InsertColumns(sheet.Index, columnIndex, count, position);

            // Named ranges are reloaded only when some exist. The reload runs after the library
            // insert, so it sees the workbook as it is once the columns have been added.
            if (_parent.NamedRanges?.Count > 0)
            {
                _parent.NamedRangeController.LoadNamedRanges();
            }

            // Update column metadata in sheet
            UpdateSheetColumns(sheet, columnIndex, count, position);

            // Images are updated with columnIndex only after the width map and column count have
            // been shifted.
            await _parent.ImageController.UpdateImagesAfterRowColumnActions(columnIndex).ConfigureAwait(false);

            // Update UI and fire events
            await UpdateUIAfterColumnInsertion(sheet).ConfigureAwait(false);

            // Charts are refreshed only when the active worksheet has any. The chart call takes
            // columnIndex + 1, the same offset used for the history command.
            if (_parent.ExcelLibrary.GetActiveWorksheet()?.Charts?.Count > 0)
            {
                await _parent.ChartController.RefreshChartAsync(sheet.Index, 1, columnIndex + 1,
                    ChartSeriesChange.ColumnInserted, count, 1, 1, null).ConfigureAwait(false);
            }
            // The spinner is hidden and ActionComplete is raised only on this full path. The early
            // returns above do neither.
            await _parent.SpinnerRef.HideAsync().ConfigureAwait(false);
            _parent.TriggerActionComplete("InsertColumn");
        }

        /// <summary>
        /// Opens an "Add Columns" transaction and pushes one command. The command carries the
        /// insert position (columnIndex + 1), the count, the current column count, the active cell,
        /// the selection, and the virtual scroll offsets and rendered window, so undo has the view
        /// state from before the insert.
        /// </summary>
        private void PushHistoryColumnCommand(Sheet sheet, int columnIndex, int count)
        {
            _parent.HistoryManagerModule.BeginTransaction("Add Columns");
            HistoryAddColumnCommand command = new(_parent, columnIndex + 1, count, sheet.Columns.Count, sheet.Index, _parent.GetActiveSheet().ActiveCell, _parent.VirtualScrollController.ScrollTop, _parent.VirtualScrollController.ScrollLeft, sheet.SelectedRange, _parent.VirtualScrollController.StartColumnIndex, _parent.VirtualScrollController.EndColumnIndex, _parent.VirtualScrollController.TranslateX, _parent.VirtualScrollController.TranslateY);
            _parent.HistoryManagerModule.Push(command);
        }

        /// <summary>
        /// Order matters here. The virtual scroll is adjusted and ColumnCount is raised first, then
        /// the width map is rebuilt and widths are reconfigured, and the selection is moved last.
        /// </summary>
        private void UpdateSheetColumns(Sheet sheet, int columnIndex, int count, ColumnPosition position = ColumnPosition.Right)
        {
            _parent.VirtualScrollController.UpdateVirtualScrollForColumnInsert(sheet, count);
            sheet.ColumnCount += count;

            // Update ResizedColumnWidths
            UpdateColumnWidthData(sheet, columnIndex, count, sheet.Index);

            // Update selection
            UpdateSelectionAfterInsertion(sheet, count, position);
        }
        /// <summary>
        /// Rebuilds the resized-width map instead of editing it in place, because keys change while
        /// it is being enumerated. Keys greater than columnIndex move up by count and the others
        /// stay. Example: with columnIndex 2 and count 3, the entries {2:80, 5:120} become {2:80,
        /// 8:120}. Unshifted keys are at most columnIndex and shifted ones exceed columnIndex +
        /// count, so no two entries collide.
        /// </summary>
        private void UpdateColumnWidthData(Sheet sheet, int columnIndex, int count, int sheetIndex)
        {
            Dictionary<int, double> newResizedWidths = new Dictionary<int, double>(sheet.ResizedColumnWidths.Count);

            foreach (KeyValuePair<int, double> entry in sheet.ResizedColumnWidths)
            {
                int originalIndex = entry.Key;
                int newIndex = originalIndex > columnIndex ? originalIndex + count : originalIndex;
                newResizedWidths[newIndex] = entry.Value;
            }

            sheet.ResizedColumnWidths = newResizedWidths;

            // Widths are reconfigured for the sheet only after the rebuilt map has replaced the
            // old one.
            SpreadsheetUtils.ConfigureColumnWidth(_parent, true, sheetIndex);
        }
        /// <summary>
        /// Only an insert on the Left moves the selection. Every range in it shifts right by
        /// columnCount, and the active cell becomes the first cell of the first range. Right
        /// inserts leave both the selection and the active cell untouched.
        /// </summary>
        private static void UpdateSelectionAfterInsertion(Sheet sheet, int columnCount, ColumnPosition position)
        {
            if (sheet == null || position != ColumnPosition.Left)
            {
                return;
            }
            sheet.SelectedRange = GetRangeAddressColumnInsert(sheet.SelectedRange, columnCount, true);
            // Taking the first space-separated range of a list such as "C1:D4 F2" and then its part
            // before ':' yields "C1", the start of the first range.
            sheet.ActiveCell = sheet.SelectedRange.Split(' ')[0].Split(':')[0];
        }

        /// <summary>
        /// Notifies the content and cell-value listeners, then pushes the client options to the
        /// browser. The scroller is refreshed only when the rendered window's end column equals the
        /// new column count.
        /// </summary>
        private async Task UpdateUIAfterColumnInsertion(Sheet sheet)
        {
            // Update UI and fire events
            _parent.EventAggregator.Notify("ContentStateChange", sheet.Name);
            // Sends the value of the worksheet cell at the sheet's current ActiveCell address,
            // read after the insert and after any selection shift.
            _parent.EventAggregator.Notify("CellValueChanged", _parent.ExcelLibrary.GetActiveWorksheet()[sheet.ActiveCell].Value);
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", _parent.DataId, _parent.GetClientOption(), false, true).ConfigureAwait(false);
            if (_parent.VirtualScrollController.EndColumnIndex == sheet.ColumnCount)
            {
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.updateScroller", _parent.DataId, sheet.ActiveCell).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Applies the column shift to each space-separated range and joins the results back with
        /// single spaces, keeping their order.
        /// </summary>
        private static string GetRangeAddressColumnInsert(string selectedRange, int insertedCount = 0, bool isColumnInsert = false)
        {

            string[] ranges = selectedRange.Split(' ');
            List<string> updated = [];

            foreach (string range in ranges)
            {
                updated.Add(GetAdjustedRangeAddress(range, insertedCount, isColumnInsert));
            }

            return string.Join(" ", updated);
        }

        /// <summary>
        /// Shifts both ends of one range right by insertedCount columns and keeps the rows. The
        /// range comes back unchanged when the count is zero or less, the flag is false, or the
        /// range is empty. Example: ends [1,1] and [3,2] with a count of 2 become [1,3] and [3,4].
        /// A single cell is treated as a start equal to its end, and the colon is dropped whenever
        /// both ends give the same address.
        /// </summary>
        private static string GetAdjustedRangeAddress(string range, int insertedCount, bool isColumnInsert)
        {
            if (insertedCount <= 0 || !isColumnInsert || string.IsNullOrEmpty(range))
            {
                return range;
            }

            string[] bounds = range.Split(':');
            string startCell = bounds[0];
            string endCell = bounds.Length > 1 ? bounds[1] : startCell;

            int[] start = SpreadsheetUtils.GetCellIndexes(startCell); // [row, col]
            int[] end = SpreadsheetUtils.GetCellIndexes(endCell);     // [row, col]
            int startRow = start[0];
            int startCol = start[1] + insertedCount; // column part
            int endRow = end[0];
            int endCol = end[1] + insertedCount;   // column part
            string newStart = SpreadsheetUtils.GetCellAddress(startRow, startCol);
            string newEnd = SpreadsheetUtils.GetCellAddress(endRow, endCol);

            return newStart == newEnd ? newStart : $"{newStart}:{newEnd}";
        }

        /// <summary>
        /// The insert is valid when count is positive, the sheet index lies within the workbook's
        /// worksheets, and columnIndex is between 0 and the sheet's ColumnCount inclusive. Because
        /// the upper bound is inclusive, inserting right at the end is allowed.
        /// </summary>
        internal bool IsValidInsertColumn(int sheetIndex, int columnIndex, int count)
        {
            return !(count <= 0 || sheetIndex < 0 || sheetIndex >= _parent.WorkBook.Worksheets.Count || columnIndex < 0 ||
                     _parent.Spreadsheets[sheetIndex].ColumnCount < columnIndex);
        }

        /// <summary>
        /// Returns the sorted indexes of the active sheet's columns whose whole height is selected.
        /// Null or empty input gives an empty list. Each range that does not span every row adds
        /// -1, so callers can detect a partial selection by finding -1, which sorts first.
        /// Overlapping ranges can add the same index more than once, since nothing removes
        /// duplicates.
        /// </summary>
        internal List<int> GetSelectedColumnIndexes(string selectedRange)
        {
            if (string.IsNullOrEmpty(selectedRange))
                return [];

            var result = new List<int>();
            var rowCount = _parent.GetActiveSheet().RowCount;
            var columns = _parent.Spreadsheets[_parent.ActiveSheet].Columns;

            var ranges = selectedRange.Split(' ');
            foreach (var range in ranges)
            {
                ProcessRangeForColumnSelection(range, rowCount, columns, result);
            }

            result.Sort();
            return result;
        }

        /// <summary>
        /// Normalises each range with Min and Max, so a reversed range such as bottom-right to
        /// top-left counts the same as its forward form. A range counts as whole columns only when
        /// its row span equals rowCount exactly. Example: with rowCount 1000, rows 0 to 999 give a
        /// span of 1000 and qualify. In that case every existing column whose Index falls inside
        /// the column span is added, and indexes absent from the collection are skipped.
        /// </summary>
        private static void ProcessRangeForColumnSelection(string range, int rowCount, IEnumerable<SpreadsheetColumn> columns, List<int> result)
        {
            var bounds = range.Split(':');
            var start = bounds[0];
            var end = bounds.Length > 1 ? bounds[1] : start;

            var startCell = SpreadsheetUtils.GetCellIndexes(start);
            var endCell = SpreadsheetUtils.GetCellIndexes(end);

            var rawStartRow = Math.Min(startCell[0], endCell[0]);
            var rawEndRow = Math.Max(startCell[0], endCell[0]);
            var rawStartCol = Math.Min(startCell[1], endCell[1]);
            var rawEndCol = Math.Max(startCell[1], endCell[1]);

            // Spanning full row height (i.e., selected columns)
            if (rawEndRow - rawStartRow + 1 == rowCount)
            {
                foreach (var col in columns)
                {
                    if (col.Index >= rawStartCol && col.Index <= rawEndCol)
                        result.Add(col.Index);
                }
            }
            else
            {
                // One -1 is added per partial range, whatever the size of that range.
                result.Add(-1); // Partial selection
            }
        }

        /// <summary>
        /// Gets the active sheet index from the provided sheet parameter. If sheet is null, returns the current active sheet index; if it is neither an index nor a name, returns -1.
        /// </summary>
        /// <param name="parent">Spreadsheet</param>
        /// <param name="sheet">The sheet can be passed as an index (int) or as a sheet name (string)</param>
        /// <returns></returns>
        internal static int GetActiveSheetIndex(SfSpreadsheet parent, object sheet)
        {
            // An int is returned as given, without range checking. A name with no case-insensitive
            // match gives -1 from FindIndex, and any other type also gives -1.
            return sheet == null ? parent.ActiveSheet :
                (sheet is int index) ? index :
                (sheet is string name) ? parent.Spreadsheets.FindIndex(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)) : -1;
        }
        #region Column Resize Operations

        /// <summary>
        /// Handles column resizing started event asynchronously.
        /// </summary>
        /// <param name="columnUid">The unique identifier of the column being resized.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async ValueTask HandleColumnResizeStartedAsync(string columnUid)
        {
            // An unknown Uid ends the method without any reply to the client.
            SpreadsheetColumn column = GetColumnByUid(columnUid);
            if (column != null)
            {
                // A refused ActionBegin and a cancelled ColumnResizing event both tell the client
                // to stop the drag, and neither raises ActionComplete. The event reports a
                // zero-based ColumnIndex (column.Index - 1) together with the width from before
                // the resize.
                if (_parent.TriggerActionBegin("ColumnResize"))
                {
                    if (_parent.ColumnResizing.HasDelegate)
                    {
                        ColumnResizingEventArgs args = new ColumnResizingEventArgs
                        {
                            ColumnIndex = column.Index - 1,
                            ColumnWidth = column.Width,
                            ColumnName = SpreadsheetUtils.GetHeaderTextByColumnIndex(column.Index)
                        };
                        await _parent.ColumnResizing.InvokeAsync(args).ConfigureAwait(false);
                        if (args.Cancel)
                        {
                            await PreventResizeOperation("column").ConfigureAwait(false);
                            return;
                        }
                    }
                    // Reached when no handler is attached or when the handler did not cancel.
                    await AllowResizeOperation("column").ConfigureAwait(false);
                }
                else
                {
                    await PreventResizeOperation("column").ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Applies new column widths based on user selection through JS interop.
        /// </summary>
        /// <param name="index">The column index to resize.</param>
        /// <param name="width">The new width to apply.</param>
        /// <param name="sheetIndex">The sheet index containing the column.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task ApplyColumnWidthAsync(int index, double width, int sheetIndex)
        {
            // Only a negative sheet index is rejected here. index is one-based, since the column
            // is read at index - 1.
            if (sheetIndex < 0) return;
            await _parent.SpinnerRef.ShowAsync().ConfigureAwait(false);
            var currentSheet = _parent.Spreadsheets[sheetIndex];
            var column = currentSheet.Columns[index - 1];
            if (column == null)
            {
                await _parent.SpinnerRef.HideAsync().ConfigureAwait(false);
                return;
            }
            var widthDelta = width - column.Width;
            var worksheet = _parent.WorkBook.Worksheets[sheetIndex];
            // When the first rendered column lies after the resized column, the rendered block's X
            // translation grows by the width change. Example: a width of 150 on a column of 100
            // adds 50 to TranslateX. Fractional deltas are truncated by the int cast.
            if (_parent.VirtualScrollController.StartColumnIndex > index)
            {
                _parent.VirtualScrollController.TranslateX += (int)widthDelta;
            }
            // Reuses the same workflow as a drag resize, but raises no ColumnResized event and no
            // ActionComplete.
            await ExecuteColumnResizeWorkflowAsync(column, currentSheet, worksheet, width).ConfigureAwait(false);
            await RefreshUIAsync(currentSheet).ConfigureAwait(false);
            await _parent.SpinnerRef.HideAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the complete column resize workflow asynchronously.
        /// </summary>
        /// <param name="column">The column being resized.</param>
        /// <param name="activeSheet">The active spreadsheet.</param>
        /// <param name="worksheet">The active worksheet.</param>
        /// <param name="newWidth">The new width to apply.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task ExecuteColumnResizeWorkflowAsync(SpreadsheetColumn column, Sheet activeSheet, Syncfusion.XlsIO.IWorksheet worksheet, double newWidth)
        {
            // Push to history
            await PushHistoryResizeColumnCommand(column, activeSheet, worksheet).ConfigureAwait(false);

            // Apply width changes to both data model and UI
            await ApplyColumnWidthChanges(column, newWidth, worksheet).ConfigureAwait(false);

            // Update spreadsheet state
            await UpdateSpreadsheetState(column, activeSheet).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles column resize completion event asynchronously.
        /// </summary>
        /// <param name="columnUid">The unique identifier of the column being resized.</param>
        /// <param name="widthDelta">The change in column width.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async ValueTask HandleColumnResizeCompletedAsync(string columnUid, int widthDelta)
        {
            // Drag-end handler. widthDelta is the pixel change reported by the client, and the new
            // width is computed from the column's current model width.
            SpreadsheetColumn column = GetColumnByUid(columnUid);
            if (column != null)
            {
                Sheet activeSheet = _parent.GetActiveSheet();
                Syncfusion.XlsIO.IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
                double newWidth = CalculateNewColumnWidth(column, widthDelta);

                // The workflow updates column.Width, so the ColumnResized event below reports the
                // new width, whereas ColumnResizing reported the old one.
                await ExecuteColumnResizeWorkflowAsync(column, activeSheet, worksheet, newWidth).ConfigureAwait(false);

                // Trigger column resized event
                if (_parent.ColumnResized.HasDelegate)
                {
                    ColumnResizedEventArgs args = new ColumnResizedEventArgs()
                    {
                        ColumnIndex = column.Index - 1,
                        ColumnWidth = column.Width,
                        ColumnName = SpreadsheetUtils.GetHeaderTextByColumnIndex(column.Index)
                    };
                    await _parent.ColumnResized.InvokeAsync(args).ConfigureAwait(false);
                }

                // Refresh UI
                await RefreshUIAsync(activeSheet).ConfigureAwait(false);

                // Raised only when the column was found, so an unknown Uid leaves the ColumnResize
                // action without a completion call.
                _parent.TriggerActionComplete("ColumnResize");
            }
        }

        /// <summary>
        /// Prevents the resize operation.
        /// </summary>
        /// <param name="resizeType">The type of resize operation ("row" or "column").</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task PreventResizeOperation(string resizeType)
        {
            // Both this method and AllowResizeOperation call the same client function and differ
            // only in the boolean flag: true here, false there.
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.preventResizeAction", _parent.DataId, true, resizeType).ConfigureAwait(false);
        }

        /// <summary>
        /// Allows the resize operation.
        /// </summary>
        /// <param name="resizeType">The type of resize operation ("row" or "column").</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task AllowResizeOperation(string resizeType)
        {
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.preventResizeAction", _parent.DataId, false, resizeType).ConfigureAwait(false);
        }

        /// <summary>
        /// Pushes the column resize operation to the history manager for undo/redo functionality.
        /// </summary>
        /// <param name="column">The column being resized.</param>
        /// <param name="activeSheet">The active spreadsheet.</param>
        /// <param name="worksheet">The active worksheet.</param>
        /// <returns>A task representing the asynchronous history operation.</returns>
        private async Task PushHistoryResizeColumnCommand(SpreadsheetColumn column, Sheet activeSheet, Syncfusion.XlsIO.IWorksheet worksheet)
        {
            _parent.HistoryManagerModule.BeginTransaction("Resize Column");
            // The old width is read from the worksheet before ApplyColumnWidthChanges writes the
            // new one. Calling them in the other order would record the new width for undo.
            int oldWidth = worksheet.GetColumnWidthInPixels(column.Index);
            _parent.HistoryManagerModule.Push(new ResizeColumnCommand(_parent, activeSheet.SelectedRange, column.Index, oldWidth, worksheet.Index, activeSheet.ActiveCell, _parent.VirtualScrollController.ScrollTop, _parent.VirtualScrollController.ScrollLeft));
        }

        /// <summary>
        /// Calculates the new column width based on the provided width delta.
        /// </summary>
        /// <param name="column">The column being resized.</param>
        /// <param name="widthDelta">The width change value.</param>
        /// <returns>The calculated new column width.</returns>
        private static double CalculateNewColumnWidth(SpreadsheetColumn column, int widthDelta)
        {
            // Adds the delta to the model width. Only a shrink that would go below zero is
            // replaced by 10.0; a result of exactly zero, or one between 0 and 10, is returned as
            // computed. Example: width 30 with delta -50 gives -20, which is returned as 10.0,
            // while delta -25 gives 5.
            double newWidth = column.Width + widthDelta;
            return widthDelta < 0 && newWidth < 0 ? 10.0 : newWidth;
        }

        /// <summary>
        /// Applies column width changes to both data model and spreadsheet UI.
        /// </summary>
        /// <param name="column">The column to resize.</param>
        /// <param name="newWidth">The new width to apply.</param>
        /// <param name="worksheet">The active worksheet.</param>
        /// <returns>A task representing the asynchronous UI update.</returns>
        private async Task ApplyColumnWidthChanges(SpreadsheetColumn column, double newWidth, Syncfusion.XlsIO.IWorksheet worksheet)
        {
            // The worksheet stores whole pixels while the model keeps the double. For example,
            // 120.7 is written to the worksheet as 120, but column.Width becomes 120.7.
            worksheet.SetColumnWidthInPixels(column.Index, (int)newWidth);
            column.Width = newWidth;
            // Images are updated only after the new width is in both the worksheet and the model.
            await _parent.ImageController.UpdateImagesAfterRowColumnActions(column.Index).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates spreadsheet state and metadata after column resize.
        /// </summary>
        /// <param name="column">The resized column.</param>
        /// <param name="activeSheet">The active spreadsheet.</param>
        /// <returns>A task representing the asynchronous state update.</returns>
        private async Task UpdateSpreadsheetState(SpreadsheetColumn column, Sheet activeSheet)
        {
            double previousWidth = activeSheet.ResizedColumnWidths.TryGetValue(column.Index, out double storedWidth) ? storedWidth : 64.0;
            // Update resized column widths dictionary
            if (!activeSheet.ResizedColumnWidths.TryAdd(column.Index, column.Width))
            {
                // TryAdd followed by this assignment sets the entry whether or not the column had
                // been resized before.
                activeSheet.ResizedColumnWidths[column.Index] = column.Width;
            }

            // Update virtual scroll properties
            _parent.VirtualScrollController.VirtualTrackWidth = _parent.VirtualScrollController.VirtualTrackWidth - (int)previousWidth + (int)column.Width;
            // Both the track width and the scroller width drop the previous width (the stored
            // resized width, or 64 when none) and add the new width truncated to an int. Example:
            // a track of 5000, no earlier resize and a new width of 100.9 give 5000 - 64 + 100 =
            // 5036.
            _parent.VirtualScrollController.ScrollerWidth = _parent.VirtualScrollController.ScrollerWidth - (int)previousWidth + (int)column.Width;
        }

        /// <summary>
        /// Refreshes the spreadsheet UI after column operations.
        /// </summary>
        /// <param name="activeSheet">The active spreadsheet.</param>
        /// <returns>A task representing the asynchronous UI refresh.</returns>
        private async Task RefreshUIAsync(Sheet activeSheet)
        {
            // Pushes the client options with flags that differ from the insert path, then signals
            // the width and content listeners.
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", _parent.DataId, _parent.GetClientOption(), true, false).ConfigureAwait(false);
            _parent.EventAggregator.Notify("UpdateWidthController", null);
            _parent.EventAggregator.Notify("ContentStateChange", activeSheet.Name);
        }

        /// <summary>
        /// Retrieves a spreadsheet column by its unique identifier.
        /// </summary>
        /// <param name="columnUid">The unique identifier of the column.</param>
        /// <returns>The spreadsheet column with the specified Uid, or null if not found.</returns>
        private SpreadsheetColumn GetColumnByUid(string columnUid)
        {
            // Searches only the active sheet's columns, so the Uid must belong to a column there.
            // The first match wins, and no match gives null.
            var column = _parent.GetActiveSheet().Columns.FirstOrDefault(col => col.Uid == columnUid);
            return column;
        }

        internal void Dispose()
        {
            // Drops the parent reference. Any later call on this instance would dereference null.
            _parent = null;
        }

        #endregion
    }
}
