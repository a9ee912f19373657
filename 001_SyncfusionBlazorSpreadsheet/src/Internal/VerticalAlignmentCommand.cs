/*
 * Undoes and redoes a vertical alignment change on the current cell. The constructor reads the
 * cell's alignment. Execute pushes a complementary command holding the present alignment onto the
 * opposite stack, then writes the stored alignment back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class VerticalAlignmentCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Change Vertical Alignment";
            }
        }

        private ExcelVAlign VerticalAlignment { get; set; }

        public VerticalAlignmentCommand(SfSpreadsheet sfSpreadsheet, IRange range, string selectedRange, string currentCellAddress,
            int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
        {
            Range = range;
            // The alignment is read from the cell at currentCellAddress within range, not from the
            // range as a whole.
            VerticalAlignment = range[currentCellAddress].CellStyle.VerticalAlignment;
            SfSpreadsheet = sfSpreadsheet;
            SelectedRange = selectedRange ?? string.Empty;
            CurrentCellAddress = currentCellAddress ?? string.Empty;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell ?? string.Empty;
        }

        public override void Execute(CommandMode mode)
        {
            SfSpreadsheet.ActiveSheet = SheetIndex;
            Syncfusion.XlsIO.IWorksheet worksheet = SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            // CurrentCellAddress is converted to indexes and back to an address before the lookup.
            // The complementary command takes this cell as its range and the cell's worksheet
            // index as its sheet.
            IRange currentCell = worksheet[SpreadsheetUtils.getRangeAddress(SpreadsheetUtils.GetRangeIndexes(CurrentCellAddress))] as IRange;
            string cellAddress = (worksheet[CurrentCellAddress] as IRange).AddressLocal;
            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo ? SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;
            commandStack.Push(new VerticalAlignmentCommand(SfSpreadsheet, currentCell, SelectedRange,
            cellAddress, currentCell.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft));
            // This is written after the push, so the complementary command keeps the alignment
            // being replaced.
            Range[CurrentCellAddress].CellStyle.VerticalAlignment = VerticalAlignment;
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }
    }
}
