/*
 * Undoes and redoes a row height change. Execute records the row's current pixel height in a
 * complementary command pushed onto the opposite stack. It then applies the stored height if the
 * row is visible, repositions images and restores the view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class ResizeRowCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Resize Column";
            }
        }

        private int RowIndex { get; set; }

        private double ResizedRowHeights { get; set; }

        internal ResizeRowCommand(SfSpreadsheet sfSpreadsheet, string selectedRange, int rowIndex, double resizedRowHeights, int sheetIndex,
            string activeCell, double scrollTop, double scrollLeft)
        {
            SfSpreadsheet = sfSpreadsheet;
            SelectedRange = selectedRange;
            RowIndex = rowIndex;
            ResizedRowHeights = resizedRowHeights;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell;
        }

        public override void Execute(CommandMode mode)
        {
            SfSpreadsheet.ActiveSheet = SheetIndex;
            IWorksheet worksheet = SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            double rowHeight = worksheet.GetRowHeightInPixels(RowIndex);
            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo ? SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;
            commandStack.Push(new ResizeRowCommand(SfSpreadsheet, SelectedRange, RowIndex, rowHeight, SheetIndex,
                ActiveCell, ScrollTop, ScrollLeft));
            // Row storage is looked up at RowIndex - 1 without being created. When no storage
            // exists or the row is hidden, the height stays unchanged, but the complementary
            // command is still pushed and the view is still restored.
            Syncfusion.XlsIO.Implementation.Collections.RowStorage rows = (worksheet as Syncfusion.XlsIO.Interfaces.IInternalWorksheet).GetOrCreateRow(RowIndex - 1, false);
            if (rows != null && !rows.IsHidden)
            {
                worksheet.SetRowHeightInPixels(RowIndex, ResizedRowHeights);
            }
            // UpdateImagesAfterRowColumnActions receives RowIndex after the height has been set.
            SfSpreadsheet.ImageController.UpdateImagesAfterRowColumnActions(RowIndex).ConfigureAwait(false);
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }
    }
}
