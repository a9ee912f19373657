/*
 * Records one column insertion as an undoable history entry and replays it in either direction.
 * Execute first pushes a mirror entry onto the opposite stack, capturing the sheet's current
 * column count, selection, active cell and virtual-scroll window. It then deletes the columns when
 * undoing and inserts them otherwise, so each entry reverses the one that created it. Images,
 * column widths, the virtual scroll state and any charts are refreshed next, and the scroll
 * position, selection and virtual-scroll window this entry saved are put back last.
 * UpdateResizedColumnWidth records the width of the column now at the insert index and pushes the
 * change to the client.
 */
using Syncfusion.XlsIO;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Handles the command for adding columns within the spreadsheet.
    /// Supports undo, inserting, and refreshing relevant views/state after the operation.
    /// </summary>
    internal class HistoryAddColumnCommand : HistoryCommandBase
    {
        /// <summary>
        /// Gets the human-readable description of this history command.
        /// Used for displaying purposes.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Add Columns";
            }
        }

        /// <summary>
        /// Gets or sets the index where the columns will be inserted.
        /// </summary>
        internal int InsertingIndex { get; set; }

        /// <summary>
        /// Gets or sets the number of columns to be inserted.
        /// </summary>
        internal int InsertingCount { get; set; }

        /// <summary>
        /// Gets or sets the starting column index in the virtual scroll area.
        /// </summary>
        internal int ColumnStartIndex { get; set; }

        /// <summary>
        /// Gets or sets the ending column index in the virtual scroll area.
        /// </summary>
        internal int ColumnEndIndex { get; set; }

        /// <summary>
        /// Gets or sets the horizontal translation offset.
        /// </summary>
        internal int TranslateX { get; set; }

        /// <summary>
        /// Gets or sets the vertical translation offset.
        /// </summary>
        internal int TranslateY { get; set; }

        /// <summary>
        /// Gets or sets the previous column count of the active sheet.
        /// </summary>
        internal int ColumnCount { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryAddColumnCommand"/> class.
        /// </summary>
        /// <param name="sfSpreadsheet">Target <see cref="SfSpreadsheet"/> instance.</param>
        /// <param name="insertingIndex">Index where columns will be inserted.</param>
        /// <param name="insertingCount">Number of columns to insert.</param>
        /// <param name="columnCount">Previous column count of the active sheet.</param>
        /// <param name="sheetIndex">Target worksheet index.</param>
        /// <param name="activeCell">Active cell address before the operation.</param>
        /// <param name="scrollTop">Vertical scroll position before the operation.</param>
        /// <param name="scrollLeft">Horizontal scroll position before the operation.</param>
        /// <param name="currentSelectedRange">Current selection range before the operation.</param>
        /// <param name="columnStartIndex">Virtual scroll starting column index.</param>
        /// <param name="columnEndIndex">Virtual scroll ending column index.</param>
        /// <param name="translateX">Horizontal translation value.</param>
        /// <param name="translateY">Vertical translation value.</param>
        internal HistoryAddColumnCommand(
            SfSpreadsheet sfSpreadsheet,
            int insertingIndex,
            int insertingCount,
            int columnCount,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft,
            string currentSelectedRange,
            int columnStartIndex,
            int columnEndIndex,
            int translateX,
            int translateY)
        {
            SfSpreadsheet = sfSpreadsheet;
            this.InsertingIndex = insertingIndex;
            ColumnCount = columnCount;
            this.InsertingCount = insertingCount;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            // A null active cell or selection is stored as an empty string, so later restores
            // never receive null.
            ActiveCell = activeCell ?? string.Empty;
            SelectedRange = currentSelectedRange ?? string.Empty;
            ColumnStartIndex = columnStartIndex;
            ColumnEndIndex = columnEndIndex;
            TranslateX = translateX;
            TranslateY = translateY;
        }

        /// <summary>
        /// Executes or undoes the column insertion, restores/adjusts related UI and data state
        /// (virtual scroll, images, charts, width updates), and updates history props.
        /// </summary>
        /// <param name="mode">
        /// <see cref="CommandMode.Undo"/> to revert the insertion;
        /// </param>
        public override void Execute(CommandMode mode)
        {
            // Switches to the sheet the entry was recorded on before anything else, so
            // GetActiveSheet and the controllers below work on that sheet even if another one is
            // showing.
            SfSpreadsheet.ActiveSheet = SheetIndex;
            IWorksheet worksheet = SfSpreadsheet.WorkBook.Worksheets[SheetIndex];
            // An undo's mirror goes to the redo stack and any other mode's mirror to the undo
            // stack, so the two stacks alternate between deleting and inserting the same columns.
            Stack<HistoryCommandBase> stack = mode == CommandMode.Undo
                ? SfSpreadsheet.HistoryManagerModule.RedoStack
                : SfSpreadsheet.HistoryManagerModule.UndoStack;

            Sheet activeSheet = this.SfSpreadsheet.GetActiveSheet();

            // Read before the columns change; both the mirror entry and the new count below are
            // computed from this value.
            int columnCount = activeSheet.ColumnCount;

            string selectedRange = activeSheet.SelectedRange;

            int columnStartIndex = this.SfSpreadsheet.VirtualScrollController.StartColumnIndex;
            int columnEndIndex = this.SfSpreadsheet.VirtualScrollController.EndColumnIndex;
            int translateX = this.SfSpreadsheet.VirtualScrollController.TranslateX;
            int translateY = this.SfSpreadsheet.VirtualScrollController.TranslateY;

            // The mirror keeps this entry's scroll offsets but takes the current selection, active
            // cell and virtual-scroll window, so executing it later returns the view to how it
            // looks right now.
            stack.Push(new HistoryAddColumnCommand(
                this.SfSpreadsheet,
                this.InsertingIndex,
                this.InsertingCount,
                columnCount,
                worksheet.Index,
                this.SfSpreadsheet.GetActiveSheet().ActiveCell,
                this.ScrollTop,
                this.ScrollLeft,
                selectedRange,
                columnStartIndex,
                columnEndIndex,
                translateX,
                translateY));

            // Example: index 3, count 2, current count 12; undo deletes two columns starting at 3
            // and sets the count to 10, and replaying the mirror inserts them again and sets it
            // back to 12.
            if (mode == CommandMode.Undo)
            {
                worksheet.DeleteColumn(this.InsertingIndex, this.InsertingCount);
                activeSheet.ColumnCount = columnCount - this.InsertingCount;
            }
            else
            {
                // FormatAsBefore gives the new columns the formatting of the column before the
                // insert point.
                worksheet.InsertColumn(this.InsertingIndex, this.InsertingCount, ExcelInsertOptions.FormatAsBefore);
                activeSheet.ColumnCount = columnCount + this.InsertingCount;
            }

            this.SfSpreadsheet.ImageController.UpdateImagesAfterRowColumnActions(this.InsertingIndex).ConfigureAwait(false);
            SpreadsheetUtils.ConfigureColumnWidth(this.SfSpreadsheet, true, null);

            // An undo deletes the columns, so the track and scroller shrink by the negative count.
            this.SfSpreadsheet.VirtualScrollController.UpdateVirtualScrollForColumnInsert(this.SfSpreadsheet.GetActiveSheet(), mode == CommandMode.Undo ? -this.InsertingCount : this.InsertingCount);

            // Reads the width of whichever column now sits at InsertingIndex, which is a new
            // column after an insert and the former right-hand neighbour after an undo.
            UpdateResizedColumnWidth(this.InsertingIndex, worksheet.GetColumnWidthInPixels(this.InsertingIndex));

            // The chart refresh is skipped when there are no charts.
            if (this.SfSpreadsheet.ChartController.GetAllCharts().Count > 0) {
                this.SfSpreadsheet.ChartController.RefreshChartAsync(worksheet.Index, 1, InsertingIndex, ChartSeriesChange.ColumnInserted, 1, 1, mode == CommandMode.Undo ? -InsertingCount : InsertingCount, null);
            }
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, this.SelectedRange, this.ActiveCell);
            // These assignments run last so they override the window that
            // UpdateVirtualScrollForColumnInsert just computed; the view ends on the state saved
            // when this entry was created.
            this.SfSpreadsheet.VirtualScrollController.StartColumnIndex = ColumnStartIndex;
            this.SfSpreadsheet.VirtualScrollController.EndColumnIndex = ColumnEndIndex;
            this.SfSpreadsheet.VirtualScrollController.TranslateX = TranslateX;
            this.SfSpreadsheet.VirtualScrollController.TranslateY = TranslateY;
        }

        /// <summary>
        /// Updates the <c>ResizedColumnWidths</c> dictionary for the specified column,
        /// re-notifies the client and the width controller, and adjusts track/scroller width.
        /// </summary>
        /// <param name="columnIndex">The column index whose width should be updated.</param>
        /// <param name="columnWidth">The new column width in pixels.</param>
        /// <remarks>
        /// Forces a non-encoded write to the client via <c>sfBlazor.Spreadsheet.updateOptions</c> to ensure column widths propagate,
        /// notifies <c>UpdateWidthController</c>, and adjusts virtual track/scroller widths approximately by the width change.
        /// </remarks>
        private void UpdateResizedColumnWidth(int columnIndex, double columnWidth)
        {
            // The width map belongs to the currently active sheet, which Execute has already set
            // to this entry's sheet.
            Dictionary<int, double> resizedWidths =
                    this.SfSpreadsheet.Spreadsheets[this.SfSpreadsheet.ActiveSheet].ResizedColumnWidths;

            // TryAdd followed by an indexer write acts as an upsert: a new key is added and an
            // existing one is overwritten.
            if (!resizedWidths.TryAdd(columnIndex, columnWidth))
            {
                resizedWidths[columnIndex] = columnWidth;
            }

            // Sends the current client options so the browser side picks up the updated width map.
            this.SfSpreadsheet.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", this.SfSpreadsheet.DataId, this.SfSpreadsheet.GetClientOption(), true, false).GetAwaiter();
            this.SfSpreadsheet.EventAggregator.Notify("UpdateWidthController", null);
            // Both widths change by the difference between the new column width and 64 pixels: for
            // a 100-pixel column both grow by 36, and for a 48-pixel column they shrink by 16.
            this.SfSpreadsheet.VirtualScrollController.VirtualTrackWidth = this.SfSpreadsheet.VirtualScrollController.VirtualTrackWidth - 64 + (int)columnWidth;
            this.SfSpreadsheet.VirtualScrollController.ScrollerWidth = this.SfSpreadsheet.VirtualScrollController.ScrollerWidth - 64 + (int)columnWidth;
        }
    }
}
