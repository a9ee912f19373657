/*
 * Records a bold toggle as a history entry that writes back a saved bold state. The constructor
 * reads the bold flag of the given range when the entry is built. Execute pushes a fresh entry for
 * the same range onto the opposite stack, then writes the saved flag to the cell at
 * CurrentCellAddress. Because the fresh entry reads the flag before it changes, each execution
 * leaves behind an entry that restores the state it replaced.
 */
using Syncfusion.XlsIO;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a command in the history of a spreadsheet that handles toggling the bold style.
    /// </summary>
    internal class HistoryBoldCommand : HistoryCommandBase
    {
        /// <summary>
        /// Gets a description of the command, which indicates that it toggles the bold style.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Toggle Bold Style";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the content is bold.
        /// </summary>
        /// <remarks>Use this property to specify whether text should be displayed in bold font style.
        /// This can be useful for emphasizing important information within the spreadsheet.</remarks>
        private bool IsBold { get; set; }

        /// <summary>
        /// HistoryBoldCommand constructor.
        /// </summary>
        internal HistoryBoldCommand(
            SfSpreadsheet sfSpreadsheet,
            IRange range,
            string selectedRange,
            string currentCellAddress,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft)
        {
            SfSpreadsheet = sfSpreadsheet;
            Range = range;
            // A snapshot of the range's bold flag at construction; this is the value Execute later
            // writes back.
            IsBold = range.CellStyle!.Font.Bold;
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
            Stack<HistoryCommandBase> stack = mode == CommandMode.Undo
                ? SfSpreadsheet.HistoryManagerModule.RedoStack
                : SfSpreadsheet.HistoryManagerModule.UndoStack;
            // Built before the write below, so its constructor captures the bold state being
            // replaced: if this entry holds false and the cell is bold, the mirror holds true and
            // the cell becomes not bold.
            HistoryBoldCommand command = new HistoryBoldCommand(this.SfSpreadsheet, this.Range, this.SelectedRange, this.CurrentCellAddress, this.SheetIndex, this.ActiveCell, this.ScrollTop, this.ScrollLeft);
            stack.Push(command);
            this.Range[this.CurrentCellAddress].CellStyle!.Font.Bold = IsBold;
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }
    }
}
