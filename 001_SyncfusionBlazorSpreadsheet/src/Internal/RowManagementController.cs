using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
#if !READONLY
#endif
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.XlsIO;
using Syncfusion.Blazor.Lists;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Controls spreadsheet row management operations including insertions, resizing, and row-level actions.
    /// </summary>
    internal class RowManagementController
    {
        #region Fields

        /// Parent spreadsheet component instance for accessing shared functionality.
        private SfSpreadsheet _parent;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the RowManagementController class.
        /// </summary>
        /// <param name="spreadsheet">Parent spreadsheet component instance.</param>
        /// <exception cref="ArgumentNullException">Thrown when spreadsheet parameter is null.</exception>
        internal RowManagementController(SfSpreadsheet spreadsheet)
        {
            _parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        #endregion
        /// <summary>
        /// Inserts rows above the specified row index asynchronously.
        /// </summary>
        /// <param name="rowIndex">Zero based row index.</param>
        /// <param name="count">Number of rows to insert.</param>
        /// <returns>A <see cref="Task" /> that represents the asynchronous insert operation (rows inserted above the specified row index).</returns>
        internal async Task InsertingRowAsync(int rowIndex, int count, Sheet sheet, RowPosition position = RowPosition.Above)
        {
            if (sheet == null || count <= 0 || rowIndex < 0)
            {
                return;
            }

            if (!_parent.TriggerActionBegin("InsertRow"))
            {
                return;
            }

            await _parent.SpinnerRef.ShowAsync().ConfigureAwait(false);
            PushHistoryRowCommand(sheet, rowIndex, count);
            _parent.ExcelLibrary.InsertRows(sheet.Index, rowIndex, count, position);
            if (_parent.NamedRanges?.Count > 0)
            {
                _parent.NamedRangeController.LoadNamedRanges();
            }
            await UpdateSheetRows(sheet, rowIndex, count, position).ConfigureAwait(false);
            await _parent.ImageController.UpdateImagesAfterRowColumnActions(rowIndex).ConfigureAwait(false);
            _parent.EventAggregator.Notify("ContentRendering", null);
            _parent.EventAggregator.Notify("CellValueChanged", _parent.ExcelLibrary.GetActiveWorksheet()[sheet.ActiveCell].Value);
            if (_parent.ExcelLibrary.GetActiveWorksheet().Charts.Count > 0)
            {
                await _parent.ChartController.RefreshChartAsync(
                        sheet.Index,
                        rowIndex + 1,
                        1,
                        ChartSeriesChange.RowInserted,
                        count).ConfigureAwait(false);
            }
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", _parent.DataId, _parent.GetClientOption(), false, true).ConfigureAwait(false);
            await _parent.SpinnerRef.HideAsync().ConfigureAwait(false);
            _parent.TriggerActionComplete("InsertRow");
        }

        /// <summary>
        /// Pushes the history row command.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="count">The count.</param>
        private void PushHistoryRowCommand(Sheet sheet, int rowIndex, int count)
        {
            _parent.HistoryManagerModule.BeginTransaction("Add Rows");
            HistoryAddRowCommand command = new HistoryAddRowCommand(_parent, rowIndex + 1, count, sheet.RowCount, sheet.Index, sheet.ActiveCell, _parent.VirtualScrollController.ScrollTop, _parent.VirtualScrollController.ScrollLeft, sheet.SelectedRange);
            _parent.HistoryManagerModule.Push(command);
        }

        /// <summary>
        /// Updates sheet structure and state after inserting rows.
        /// Also handles hidden rows, resized rows, selection state, and virtual scroll updates.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="count">Number of rows inserted.</param>
        /// <param name="position">Position where the rows are inserted.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task UpdateSheetRows(Sheet sheet, int rowIndex, int count, RowPosition position = RowPosition.Above)
        {
            _parent.VirtualScrollController.UpdateVirtualScrollForRowInsert(sheet, count);
            // Update sheet state
            sheet.RowCount += count;
            // Update hidden rows
            await UpdateHiddenRows(sheet, rowIndex, count).ConfigureAwait(false);

            // Shift manually resized rows
            UpdateManuallyResizedRows(sheet, rowIndex, count);

            // Update selection if needed
            UpdateSelectionAfterInsertion(sheet, count, position);

        }

        /// <summary>
        /// Updates the hidden rows after insertion.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="count">The count.</param>
        private async Task UpdateHiddenRows(Sheet sheet, int rowIndex, int count)
        {
            if (rowIndex >= sheet.HiddenRows.Count)
            {
                // If the inserted row is beyond the current hidden rows list, just add new entries.
                sheet.HiddenRows.AddRange(new List<bool>(new bool[count]));
            }
            else
            {
                sheet.HiddenRows.InsertRange(rowIndex, new List<bool>(new bool[count]));
            }
            await _parent.FilterModule.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
        }


        /// <summary>
        /// Updates the manually resized rows after insert.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="count">The count.</param>
        private static void UpdateManuallyResizedRows(Sheet sheet, int rowIndex, int count)
        {
            if (sheet.ManuallyResizedRows.Any(x => x > rowIndex))
            {
                sheet.ManuallyResizedRows = sheet.ManuallyResizedRows.Select(x => (x > rowIndex) ? (x + count) : x).ToHashSet();
            }
        }

        /// <summary>
        /// Determines whether is valid insert row.
        /// </summary>
        /// <param name="sheetIndex">The sheet index.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="count">The count.</param>
        /// <returns><c>true</c> if [is valid insert row] [the specified sheet index]; otherwise, <c>false</c>.</returns>
        internal bool IsValidInsertRow(int sheetIndex, int rowIndex, int count)
        {
            return count > 0 && sheetIndex >= 0 && sheetIndex < _parent.WorkBook.Worksheets.Count && rowIndex >= 0 && _parent.Spreadsheets[sheetIndex].RowCount >= rowIndex;
        }

        /// <summary>
        /// Updates the selection after insertion.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="count">The count.</param>
        /// <param name="position">Position where the rows are inserted.</param>
        private static void UpdateSelectionAfterInsertion(Sheet sheet, int count, RowPosition position)
        {
            if (sheet != null && position == RowPosition.Above)
            {
                sheet.SelectedRange = UpdateSelectedRange(sheet.SelectedRange, count);
                sheet.ActiveCell = sheet.SelectedRange.Split(' ').LastOrDefault()?.Split(':').FirstOrDefault();
            }
        }

        private static string UpdateSelectedRange(string selectedRange, int insertedRowCount)
        {
            var rangeParts = selectedRange.Split(' ');

            var updatedParts = new List<string>();

            foreach (var part in rangeParts)
            {
                var bounds = part.Split(':');
                string startCell = bounds[0];
                string endCell = bounds.Length > 1 ? bounds[1] : bounds[0];

                var startIndexes = SpreadsheetUtils.GetCellIndexes(startCell);
                var endIndexes = SpreadsheetUtils.GetCellIndexes(endCell);

                int startRow = startIndexes[0];
                int startCol = startIndexes[1];
                int endRow = endIndexes[0];
                int endCol = endIndexes[1];

                startRow += insertedRowCount;
                endRow += insertedRowCount;

                string newStartCell = SpreadsheetUtils.GetCellAddress(startRow, startCol);
                string newEndCell = SpreadsheetUtils.GetCellAddress(endRow, endCol);

                updatedParts.Add(newStartCell == newEndCell ? newStartCell : $"{newStartCell}:{newEndCell}");
            }

            return string.Join(" ", updatedParts);
        }


        /// <summary>
        /// Gets the active sheet index.
        /// </summary>
        /// <returns></returns>
        internal static int GetActiveSheetIndex(SfSpreadsheet parent, object sheet)
        {
            if (sheet == null)
            {
                return parent.ActiveSheet;
            }
            else if (sheet is int sheetIndex)
            {
                return sheetIndex;
            }
            else if (sheet is string sheetName)
            {
                return parent.Spreadsheets.FindIndex(e => string.Equals(e.Name, sheetName, StringComparison.OrdinalIgnoreCase));
            }
            return -1;
        }

        /// <summary>
        /// Gets selected row indexes.
        /// </summary>
        /// <param name="selectedRange">The selected range.</param>
        internal List<int> GetSelectedRowsIndexes(string selectedRange)
        {
            if (string.IsNullOrWhiteSpace(selectedRange))
            {
                return new List<int>();
            }

            SortedSet<int> rowIndexes = new SortedSet<int>();
            string[] ranges = selectedRange.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            foreach (string range in ranges)
            {
                string[] cellBounds = range.Split(':');

                int colCount = _parent.GetActiveSheet().ColumnCount;
                int[] startIndex = SpreadsheetUtils.GetRangeIndexes(cellBounds[0]);
                int[] endIndex = SpreadsheetUtils.GetRangeIndexes(cellBounds[1]);

                if (endIndex[1] == colCount)
                {
                    // Is full row selection
                    int firstRow = Math.Min(startIndex[0], endIndex[0]);
                    int lastRow = Math.Max(startIndex[0], endIndex[0]);

                    for (int row = firstRow; row <= lastRow; row++)
                    {
                        rowIndexes.Add(row);
                    }
                }
            }

            return rowIndexes.ToList();
        }

        #region Row Resizing

        #region Event Handling
        /// <summary>
        /// Handles row resize started event asynchronously.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        internal async ValueTask HandleRowResizeStartedAsync(int rowIndex)
        {
            if (rowIndex < 0)
            {
                return;
            }

            if (!_parent.TriggerActionBegin("RowResize"))
            {
                await PreventResizeOperation("row").ConfigureAwait(false);
                return;
            }
            else
            {
                if (_parent is not null && _parent.RowResizing.HasDelegate)
                {
                    Syncfusion.XlsIO.IRange range = _parent.ExcelLibrary.GetActiveWorksheet()[rowIndex, 1];
                    RowResizingEventArgs args = new RowResizingEventArgs
                    {
                        RowIndex = rowIndex - 1,
                        RowHeight = range.RowHeight,
                    };
                    await _parent.RowResizing.InvokeAsync(args).ConfigureAwait(false);
                    if (args.Cancel)
                    {
                        await PreventResizeOperation("row").ConfigureAwait(false);
                        return;
                    }
                }

                await AllowResizeOperation("row").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles the complete workflow for executing a row resize operation.
        /// Includes recording history and applying changes.
        /// </summary>
        /// <param name="sheet">The currently active Spreadsheet.</param>
        /// <param name="worksheet">The underlying XlsIO worksheet.</param>
        /// <param name="rowIndex">The row index to be resized.</param>
        /// <param name="height">The new row height in pixels.</param>
        /// <returns>A task that represents the asynchronous row resize operation.</returns>
        private async Task ExecuteResizeWorkflowAsync(Sheet sheet, IWorksheet worksheet, int rowIndex, double height)
        {
            // Record history for undo/redo
            await PushHistoryResizeRowCommand(sheet, worksheet, rowIndex).ConfigureAwait(false);

            // Apply height change to Excel worksheet
            await ApplyRowHeightChanges(rowIndex, height, worksheet).ConfigureAwait(false);
        }

        /// <summary>
        /// Applies an explicit row height programmatically.
        /// </summary>
        /// <param name="rowIndex">Zero-based row index.</param>
        /// <param name="height">Height in pixels.</param>
        /// <param name="sheetIndex">Zero-based sheet index.</param>
        internal async Task ApplyRowHeightAsync(int rowIndex, double height, int sheetIndex)
        {
            await _parent.SpinnerRef.ShowAsync().ConfigureAwait(false);
            Sheet sheet = _parent.Spreadsheets[sheetIndex];
            IWorksheet worksheet = _parent.WorkBook.Worksheets[sheetIndex];
            double newResizedRowHeight = height - worksheet.GetRowHeightInPixels(rowIndex);
            if (rowIndex < _parent.VirtualScrollController.RowStartIndex)
            {
                _parent.VirtualScrollController.TranslateY += (int)newResizedRowHeight;
            }
            // Execute resize workflow
            await ExecuteResizeWorkflowAsync(sheet, worksheet, rowIndex, height).ConfigureAwait(false);

            // Update spreadsheet state
            await UpdateSpreadsheetRowState(sheet, rowIndex, height).ConfigureAwait(false);

            // Refresh UI components
            await RefreshUIAsync().ConfigureAwait(false);
            await _parent.SpinnerRef.HideAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Handles row resize completed event asynchronously.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="newResizedRowHeight">The delta height applied by the user interaction.</param>
        internal async ValueTask HandleRowResizeCompletedAsync(int rowIndex, double newResizedRowHeight)
        {

            if (rowIndex >= 0)
            {
                double height = _parent.ExcelLibrary.GetActiveWorksheet().GetRowHeightInPixels(rowIndex) + newResizedRowHeight;
                Sheet activeSheet = _parent.GetActiveSheet();
                IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();

                // Execute resize workflow
                await ExecuteResizeWorkflowAsync(activeSheet, worksheet, rowIndex, height).ConfigureAwait(false);

                // Send event notifications
                if (_parent is not null && _parent.RowResized.HasDelegate)
                {
                    RowResizedEventArgs args = new RowResizedEventArgs
                    {
                        RowIndex = rowIndex - 1,
                        RowHeight = _parent.ExcelLibrary.GetActiveWorksheet().GetRowHeightInPixels(rowIndex),
                    };
                    await _parent.RowResized.InvokeAsync(args).ConfigureAwait(false);
                }

                // Update spreadsheet state
                await UpdateSpreadsheetRowState(activeSheet, rowIndex, height).ConfigureAwait(false);
                await RefreshUIAsync().ConfigureAwait(false);

                _parent.TriggerActionComplete("RowResize");
            }
        }

        /// <summary>
        /// Prevents a resize operation for the specified resize type.
        /// </summary>
        /// <param name="resizeType">The type of resize operation ("row" or "column").</param>
        /// <returns>A task that represents the prevent operation.</returns>
        private async Task PreventResizeOperation(string resizeType)
        {
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.preventResizeAction", _parent.DataId, true, resizeType).ConfigureAwait(false);
        }

        /// <summary>
        /// Allows a resize operation for the specified resize type.
        /// </summary>
        /// <param name="resizeType">The type of resize operation ("row" or "column").</param>
        /// <returns>A task that represents the allow operation.</returns>
        private async Task AllowResizeOperation(string resizeType)
        {
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.preventResizeAction", _parent.DataId, false, resizeType).ConfigureAwait(false);
        }
        #endregion

        #region Core Operations
        /// <summary>
        /// Pushes the history resize row command.
        /// </summary>
        /// <param name="activeSheet">The active sheet.</param>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="rowIndex">The row index.</param>
        private async Task PushHistoryResizeRowCommand(Sheet activeSheet, IWorksheet worksheet, int rowIndex)
        {
            _parent.HistoryManagerModule.BeginTransaction("Resize Row");
            _parent.HistoryManagerModule.Push(new ResizeRowCommand(_parent, activeSheet.SelectedRange, rowIndex, worksheet.GetRowHeightInPixels(rowIndex), worksheet.Index, activeSheet.ActiveCell, _parent.VirtualScrollController.ScrollTop, _parent.VirtualScrollController.ScrollLeft));
        }

        /// <summary>
        /// Applies the row height changes.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="newHeight">The new height.</param>
        /// <param name="worksheet">The worksheet.</param>
        private async Task ApplyRowHeightChanges(int rowIndex, double newHeight, IWorksheet worksheet)
        {
            worksheet.SetRowHeightInPixels(rowIndex, newHeight);
            await _parent.ImageController.UpdateImagesAfterRowColumnActions(rowIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates the spreadsheet row state.
        /// </summary>
        /// <param name="sheet">The sheet whose row was resized.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="newHeight">The new height.</param>
        private async Task UpdateSpreadsheetRowState(Sheet sheet, int rowIndex, double newHeight)
        {
            Dictionary<int, double> resizedRows = sheet.ResizedRowHeights;
            sheet.ManuallyResizedRows.Add(rowIndex);
            if (!resizedRows.TryAdd(rowIndex, newHeight))
            {
                resizedRows[rowIndex] = newHeight;
            }
        }

        /// <summary>
        /// Refreshes UI components after row resize operation.
        /// </summary>
        private async Task RefreshUIAsync()
        {
            // Calculate new total spreadsheet height
            double totalSpreadsheetHeight = _parent.VirtualScrollController.CalculateRowHeights();

            // Notify UI components of changes
            _parent.EventAggregator.Notify("RowStateChanged", null);
            _parent.EventAggregator.Notify("VirtualRowHeaderRefresh", null);

            // Update JavaScript client
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.refreshTrackHeight", _parent.DataId, totalSpreadsheetHeight).ConfigureAwait(false);
        }
        #endregion
        #endregion

        #region Clean Up Resources

        /// <summary>
        /// Cleans up resources used by the RowManagementController.
        /// </summary>
        internal void Dispose()
        {
            _parent = null;
        }

        #endregion
    }
}
