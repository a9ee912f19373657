/*
 * Records a row insertion as an undoable history entry. Execute pushes a mirror entry holding the
 * current row count, active cell and selection onto the opposite stack, then deletes the rows when
 * undoing and inserts them otherwise, and applies the signed change to the sheet's row count.
 * Images, the virtual scroll window and track height, filter-hidden rows and charts are then
 * brought in line, and the saved scroll position, selection and active cell are restored last.
 * UpdateVirtualScrollProperties reads the row count, so it runs after the count has changed.
 */
using Syncfusion.XlsIO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a command in the spreadsheet's history that handles the addition of rows.
    /// </summary>
    internal class HistoryAddRowCommand : HistoryCommandBase
    {
        /// <summary>
        /// Gets the description of the command.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Add Columns";
            }
        }

        /// <summary>
        /// Represents the row index where new rows are to be inserted.
        /// </summary>
        internal int InsertingIndex { get; set; }

        /// <summary>
        /// Specifies the number of rows to be inserted into the spreadsheet.
        /// </summary>
        /// <remarks>Used in spreadsheet operations to determine how many new rows will be added at a
        /// specified location. The value must be a positive integer; setting it to zero or a negative value may result
        /// in no rows being inserted or an error depending on the implementation.</remarks>
        internal int InsertingCount { get; set; }

        /// <summary>
        /// Represents the total number of rows in the spreadsheet.
        /// </summary>
        internal int RowCount { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryAddRowCommand"/> class.
        /// </summary>
        /// <param name="sfSpreadsheet">The <see cref="SfSpreadsheet"/> instance to which the row will be added.</param>
        /// <param name="insertingIndex">The index at which the new row(s) will be inserted.</param>
        /// <param name="insertingCount">The number of rows to insert.</param>
        /// <param name="rowCount">The total number of rows in the sheet before insertion.</param>
        /// <param name="sheetIndex">The index of the sheet where the rows will be inserted.</param>
        internal HistoryAddRowCommand(
            SfSpreadsheet sfSpreadsheet,
            int insertingIndex,
            int insertingCount,
            int rowCount,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft,
            string currentSelectedRange)
        {
            SfSpreadsheet = sfSpreadsheet;
            this.InsertingIndex = insertingIndex;
            RowCount = rowCount;
            this.InsertingCount = insertingCount;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell ?? string.Empty;
            SelectedRange = currentSelectedRange ?? string.Empty;
        }

        /// <summary>
        /// Executes a command to insert or delete rows in the specified worksheet.
        /// </summary>
        /// <param name="mode">
        /// Specifies the execution mode. Use <see cref="CommandMode.Undo"/> to remove rows or <see
        /// cref="CommandMode.Normal"/> to insert rows. The operation will either undo previous changes or apply new
        /// changes based on this mode.
        /// </param>
        public override void Execute(CommandMode mode)
        {
            // Set first so that GetActiveSheet and the filter and scroll helpers act on this
            // entry's sheet.
            this.SfSpreadsheet.ActiveSheet = SheetIndex;
            IWorksheet worksheet = this.SfSpreadsheet.WorkBook.Worksheets[SheetIndex];
            Stack<HistoryCommandBase> stack = mode == CommandMode.Undo
                ? this.SfSpreadsheet.HistoryManagerModule.RedoStack
                : this.SfSpreadsheet.HistoryManagerModule.UndoStack;

            Sheet activeSheet = this.SfSpreadsheet.GetActiveSheet();

            // Captured before the rows change; both the mirror entry and the new count come from
            // it.
            int rowCount = activeSheet.RowCount;

            stack.Push(new HistoryAddRowCommand(
                this.SfSpreadsheet,
                this.InsertingIndex,
                InsertingCount,
                rowCount,
                worksheet.Index,
                activeSheet.ActiveCell,
                this.ScrollTop,
                this.ScrollLeft,
                activeSheet.SelectedRange));

            // Signed delta: undoing a 5-row insert gives -5, so a sheet of 100 rows becomes 95;
            // replaying the mirror gives +5 and brings it back to 100.
            int rowCountChange = mode == CommandMode.Undo ? -this.InsertingCount : this.InsertingCount;

            if (mode == CommandMode.Undo)
            {
                worksheet.DeleteRow(this.InsertingIndex, this.InsertingCount);
            }
            else
            {
                worksheet.InsertRow(this.InsertingIndex, this.InsertingCount, ExcelInsertOptions.FormatAsBefore);
            }

            this.SfSpreadsheet.ImageController.UpdateImagesAfterRowColumnActions(this.InsertingIndex).ConfigureAwait(false);

            // Must run before UpdateVirtualScrollProperties, which compares the window end against
            // this new count.
            activeSheet.RowCount = rowCount + rowCountChange;

            UpdateVirtualScrollProperties(rowCountChange);

            // Only filtered sheets need their hidden-row list recomputed after rows shift.
            if (activeSheet.HasFilter)
            {
                this.SfSpreadsheet.FilterModule.UpdateHiddenRowsFromFilterAsync().GetAwaiter();
                this.SfSpreadsheet.FilterModule.ReduceVirtualTrackAsync().GetAwaiter();
            }

            if (this.SfSpreadsheet.ChartController.GetAllCharts().Count > 0)
            {
                this.SfSpreadsheet.ChartController.RefreshChartAsync(worksheet.Index, InsertingIndex, 1, ChartSeriesChange.RowInserted, 1, 1, rowCountChange, null);
            }

            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, this.SelectedRange, this.ActiveCell);
        }

        /// <summary>
        /// Adjusts the virtual scroll properties by shifting the visible row window when inserting/deleting rows.
        /// </summary>
        private void UpdateVirtualScrollProperties(int rowCountDelta)
        {
            VirtualScrollController virtualScrollController = this.SfSpreadsheet.VirtualScrollController;
            // The standard row height of this entry's sheet, converted from points to pixels at 96
            // dpi; every inserted or removed row is counted at this height.
            double defaultRowSize = SpreadsheetUtils.PointsToPixels(this.SfSpreadsheet.WorkBook.Worksheets[this.SheetIndex].StandardHeight, 96);

            // The window only moves when its end sits one past the last row of the already-updated
            // count; otherwise only the track height changes.
            if (virtualScrollController.RowEndIndex == this.SfSpreadsheet.GetActiveSheet().RowCount + 1)
            {
                // Positive deltas shift the indices by at most 20 rows, while negative deltas
                // shift by their full size; with 20-pixel rows and a delta of 5, the window moves
                // 5 rows and both TranslateY and the track height grow by 100.
                int shift = System.Math.Min(rowCountDelta, 20);
                virtualScrollController.RowStartIndex += shift;
                virtualScrollController.RowEndIndex += shift;
                virtualScrollController.TranslateY += shift * (int)defaultRowSize;
            }

            virtualScrollController.VirtualTrackHeight += rowCountDelta * defaultRowSize;
        }
    }
}
