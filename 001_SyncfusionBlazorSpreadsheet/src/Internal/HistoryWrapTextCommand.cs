/*
 * Undoes and redoes a wrap-text change on the current cell. Execute pushes a complementary command
 * holding the cell's present wrap setting onto the opposite stack and writes the stored setting.
 * It then refits the row height, unless the row was resized manually or its storage is flagged
 * with a bad font height. Last, it restores the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class HistoryWrapTextCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Toggle Wrap Text";
            }
        }

        private bool IsWrapText { get; set; }

        internal HistoryWrapTextCommand(SfSpreadsheet sfSpreadsheet, Syncfusion.XlsIO.IRange range, string selectedRange, string currentCellAddress,
            int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
        {
            SfSpreadsheet = sfSpreadsheet;
            Range = range;
            // The setting is read from the range's style, while Execute writes it only to the cell
            // at CurrentCellAddress.
            IsWrapText = range.CellStyle.WrapText;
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
            Syncfusion.XlsIO.IRange currentCell = worksheet[CurrentCellAddress] as Syncfusion.XlsIO.IRange;
            string cellAddress = (worksheet[CurrentCellAddress] as Syncfusion.XlsIO.IRange).AddressLocal;
            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo ? SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;
            commandStack.Push(new HistoryWrapTextCommand(SfSpreadsheet, currentCell, SelectedRange, cellAddress, currentCell.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft));
            Range[CurrentCellAddress].CellStyle.WrapText = IsWrapText;
            Sheet ss = SfSpreadsheet.GetActiveSheet();
            // Row storage is looked up by the cell's zero-based row without being created; a
            // missing row counts as not flagged, so the refit may still run.
            bool IsFontInvalid = (worksheet as Syncfusion.XlsIO.Interfaces.IInternalWorksheet).GetOrCreateRow(Range[CurrentCellAddress].Row - 1, false) is Syncfusion.XlsIO.Implementation.Collections.RowStorage row && row.IsBadFontHeight;
            // Any row listed in ManuallyResizedRows keeps its height; for example, if row 5 is
            // listed, toggling wrap in C5 leaves its height unchanged.
            if (!SfSpreadsheet.GetActiveSheet().ManuallyResizedRows.Any(x => x == Range[CurrentCellAddress].Row) && !IsFontInvalid)
            {
                // Fitting runs after WrapText is set, so the height is computed for the new wrap
                // state.
                SpreadsheetUtils.FitRowHeight(CurrentCellAddress, worksheet, ss);
            }
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }
    }
}
