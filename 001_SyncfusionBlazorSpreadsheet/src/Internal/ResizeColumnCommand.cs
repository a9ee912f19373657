/*
 * Undoes and redoes a column width change. Execute reads the column's current pixel width and
 * pushes a complementary command holding that width onto the opposite stack. It then applies the
 * stored width to the worksheet and records it in the sheet's ResizedColumnWidths. Finally it
 * refreshes the client options and scroll sizes, repositions images and restores the view. Each
 * run swaps the column between two widths.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class ResizeColumnCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Resize Column";
            }
        }

        private int ColumnIndex { get; set; }

        private double ResizedColumnWidth { get; set; }

        internal ResizeColumnCommand(SfSpreadsheet sfSpreadsheet, string selectedRange, int columnIndex, double resizedColumnWidth, int sheetIndex,
            string activeCell, double scrollTop, double scrollLeft)
        {
            SfSpreadsheet = sfSpreadsheet;
            SelectedRange = selectedRange ?? string.Empty;
            ColumnIndex = columnIndex;
            ResizedColumnWidth = resizedColumnWidth;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell ?? string.Empty;
        }

        public override void Execute(CommandMode mode)
        {
            SfSpreadsheet.ActiveSheet = SheetIndex;
            // The width is read before the new one is set, so the complementary command remembers
            // the width being replaced.
            double columnWidth = SfSpreadsheet.ExcelLibrary.GetActiveWorksheet().GetColumnWidthInPixels(ColumnIndex);
            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo ? SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;
            commandStack.Push(new ResizeColumnCommand(SfSpreadsheet, SelectedRange, ColumnIndex, columnWidth, SheetIndex,
                SfSpreadsheet.GetActiveSheet().ActiveCell, ScrollTop, ScrollLeft));
            // The cast truncates: a stored width of 80.7 is applied as 80 pixels, while
            // ResizedColumnWidths still records 80.7.
            SfSpreadsheet.ExcelLibrary.GetActiveWorksheet().SetColumnWidthInPixels(ColumnIndex, (int)ResizedColumnWidth);

            //Restoring or adjusting the column width.
            UpdateResizedColumnWidth(ColumnIndex, ResizedColumnWidth, columnWidth);
            SfSpreadsheet.ImageController.UpdateImagesAfterRowColumnActions(ColumnIndex).ConfigureAwait(false);
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }

        private void UpdateResizedColumnWidth(int columnIndex, double columnWidth, double replacedColumnWidth)
        {
            Dictionary<int, double> resizedColumnWidthDict = SfSpreadsheet.Spreadsheets[SfSpreadsheet.ActiveSheet].ResizedColumnWidths;
            // TryAdd fails when the column already has an entry, and the entry is then
            // overwritten, so the dictionary always ends with the latest width.
            if (!resizedColumnWidthDict.TryAdd(columnIndex, columnWidth))
            {
                resizedColumnWidthDict[columnIndex] = columnWidth;
            }

            //Updating the DOM-Rendering in fest-mode.
            SfSpreadsheet.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", new object[] { SfSpreadsheet.DataId,
                        SfSpreadsheet.GetClientOption(), true, false }).GetAwaiter();

            //Calling the width controller private method to resizing the column width.
            SfSpreadsheet.EventAggregator.Notify("UpdateWidthController", null);
            // Both sizes drop by the replaced width and grow by the truncated width; with a track
            // width of 1000, a replaced width of 64 and a column width of 100.6, the new track
            // width is 1036.
            SfSpreadsheet.VirtualScrollController.VirtualTrackWidth = SfSpreadsheet.VirtualScrollController.VirtualTrackWidth - (int)replacedColumnWidth + (int)columnWidth;
            SfSpreadsheet.VirtualScrollController.ScrollerWidth = SfSpreadsheet.VirtualScrollController.ScrollerWidth - (int)replacedColumnWidth + (int)columnWidth;
        }
    }
}
