/*
 * Undoes and redoes an underline change. The constructor keeps the underline style of the given
 * range. Execute pushes a complementary command, built from the current cell's present style, onto
 * the opposite stack. It then writes the stored style to Range, so successive runs alternate
 * between the two styles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class HistoryUnderlineCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Toggle Underline";
            }
        }

        /// <summary>
        /// This holds an ExcelUnderline value rather than a flag, so the exact style, such as
        /// single or double, is restored.
        /// </summary>
        private ExcelUnderline IsUnderline { get; set; }

        internal HistoryUnderlineCommand(SfSpreadsheet sfSpreadsheet, Syncfusion.XlsIO.IRange range, string selectedRange,
            string currentCellAddress,
            int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
        {
            SfSpreadsheet = sfSpreadsheet;
            Range = range;
            IsUnderline = range.CellStyle.Font.Underline;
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
            IRange currentCell = worksheet[CurrentCellAddress] as IRange;
            string cellAddress = (worksheet[CurrentCellAddress] as IRange).AddressLocal;
            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo ? SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;
            commandStack.Push(new HistoryUnderlineCommand(SfSpreadsheet, currentCell, SelectedRange,
            cellAddress, currentCell.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft));
            // When Range is null the complementary command has already been pushed, but no style
            // is written and the view is not restored.
            if (Range == null)
            {
                return;
            }

            // The style is applied to the whole stored Range. Complementary commands store only
            // the current cell as their Range, so later runs change that one cell.
            Range.CellStyle.Font.Underline = IsUnderline;
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }
    }
}
