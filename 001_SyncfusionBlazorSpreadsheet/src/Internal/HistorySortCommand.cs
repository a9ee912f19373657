/*
 * Represents a sort in the undo history; all of its recording happens in the constructor.
 */
using System;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class HistorySortCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Clear Cells";
            }
        }

        /// <summary>
        /// The constructor stores the range and view state, then passes this command with that
        /// state to HistoryManagerModuleHelper.PushClipBoardCommands.
        /// </summary>
        internal HistorySortCommand(SfSpreadsheet sfSpreadsheet, Syncfusion.XlsIO.IRange range, string selectedRange,
            int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
        {
            SfSpreadsheet = sfSpreadsheet;
            Range = range;
            SelectedRange = selectedRange;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell;
            HistoryManagerModuleHelper.PushClipBoardCommands(this, SelectedRange, Range, SheetIndex, ScrollTop, ScrollLeft, activeCell);
        }

        public override void Execute(CommandMode mode)
        {
        }
    }
}
