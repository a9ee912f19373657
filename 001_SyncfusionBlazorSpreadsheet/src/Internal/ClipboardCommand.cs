/*
 * Records a copy or cut paste step: the target range, selection, active cell, sheet and scroll
 * offsets, with a null selection or active cell stored as an empty string. It then registers
 * itself through HistoryManagerModuleHelper.PushClipBoardCommands.
 */
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a command for clipboard operations in the spreadsheet, supporting undo and redo functionality.
    /// </summary>
    internal class ClipboardCommand : HistoryCommandBase
    {
        /// <inheritdoc/>
        public override string Description => "Clipboard Operation";

        /// <summary>
        /// Gets or sets the selected range before cut operation.
        /// Used to track cut operations separately from regular selection.
        /// </summary>
        internal string CutSelectedRange { get; set; } = string.Empty;

        internal ClipboardCommand(SfSpreadsheet sfSpreadsheet, Syncfusion.XlsIO.IRange range, string selectedRange, int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
        {
            this.SfSpreadsheet = sfSpreadsheet;
            Range = range;
            SelectedRange = selectedRange ?? string.Empty;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell ?? string.Empty;
            // Registration reads the properties assigned above, so those assignments must come
            // first.
            HistoryManagerModuleHelper.PushClipBoardCommands(this, SelectedRange, Range, SheetIndex, ScrollTop, ScrollLeft, activeCell, null);
        }

        /// <inheritdoc/>
        public override void Execute(CommandMode mode)
        {
        }
    }
}
