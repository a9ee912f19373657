/*
 * Undoes and redoes a strikethrough change on the current cell. The constructor reads the flag
 * from the range's font. Execute pushes a complementary command, built from the current cell's
 * present flag, onto the opposite stack. It then writes the stored flag back, so repeated runs
 * swap between the two values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class HistoryStrikethroughCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Toggle Strikethrough";
            }
        }

        private bool IsStrikethrough { get; set; }

        internal HistoryStrikethroughCommand(SfSpreadsheet sfSpreadsheet, Syncfusion.XlsIO.IRange range, string selectedRange, string currentCellAddress,
            int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
        {
            SfSpreadsheet = sfSpreadsheet;
            Range = range;
            // The flag is read from the whole range's font, while Execute writes it only to the
            // cell at CurrentCellAddress.
            IsStrikethrough = range.CellStyle.Font.Strikethrough;
            SheetIndex = sheetIndex;
            SelectedRange = selectedRange ?? string.Empty;
            CurrentCellAddress = currentCellAddress ?? string.Empty;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell ?? string.Empty;
        }

        public override void Execute(CommandMode mode)
        {
            SfSpreadsheet.ActiveSheet = SheetIndex;
            Syncfusion.XlsIO.IWorksheet worksheet = SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            Syncfusion.XlsIO.IRange currentCell = worksheet[CurrentCellAddress] as Syncfusion.XlsIO.IRange;
            // The cell is resolved on the sheet that Execute has just made active, and
            // AddressLocal gives its address without a sheet name.
            string cellAddress = (worksheet[CurrentCellAddress] as Syncfusion.XlsIO.IRange).AddressLocal;
            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo ? SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;
            commandStack.Push(new HistoryStrikethroughCommand(SfSpreadsheet, currentCell, SelectedRange,
            cellAddress, currentCell.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft));
            // This runs after the push, so the complementary command holds the value being
            // overwritten.
            Range[CurrentCellAddress].CellStyle.Font.Strikethrough = IsStrikethrough;
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }
    }
}
