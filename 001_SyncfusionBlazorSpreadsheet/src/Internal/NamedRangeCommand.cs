/*
 * Undoes and redoes adding, updating or deleting a named range. OldNamedRange holds the definition
 * before the change and NewNamedRange the one after it. Execute pushes this same instance onto the
 * opposite stack. It then applies the reverse change for undo, or repeats the original change for
 * redo, through NamedRangeController on the sheet at SheetIndex.
 */
using System;
using System.Collections.Generic;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class NamedRangeCommand : HistoryCommandBase
    {
        public override string Description
        {
            get
            {
                return "Named Range Operation";
            }
        }

        /// <summary>
        /// Only "Add", "Update" and "Delete" match a case in Execute. Any other string, including
        /// the empty string that a null becomes, only moves the command between stacks.
        /// </summary>
        internal string Operation { get; set; }

        internal NamedRangeInfo OldNamedRange { get; set; }

        internal NamedRangeInfo NewNamedRange { get; set; }

        internal NamedRangeCommand(SfSpreadsheet sfSpreadsheet, string operation, NamedRangeInfo oldNamedRange,
            NamedRangeInfo newNamedRange, int sheetIndex,
            string activeCell, double scrollTop, double scrollLeft, string selectedRange)
        {
            SfSpreadsheet = sfSpreadsheet;
            Operation = operation ?? string.Empty;
            OldNamedRange = oldNamedRange;
            NewNamedRange = newNamedRange;
            SheetIndex = sheetIndex;
            ActiveCell = activeCell ?? string.Empty;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            SelectedRange = selectedRange ?? string.Empty;
        }

        public override async void Execute(CommandMode mode)
        {
            SfSpreadsheet.ActiveSheet = SheetIndex;
            Sheet activeSheet = SfSpreadsheet.GetActiveSheet();

            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo
                ? SfSpreadsheet.HistoryManagerModule.RedoStack
                : SfSpreadsheet.HistoryManagerModule.UndoStack;

            // Pushing this instance rather than a new one works because the same Operation and the
            // same old and new values reverse each other depending on mode.
            commandStack.Push(this);

            if (mode == CommandMode.Undo)
            {
                switch (Operation)
                {
                    case "Add":
                        SfSpreadsheet.NamedRangeController.DeleteNamedRange(NewNamedRange, activeSheet);
                        break;

                    case "Update":
                        if (OldNamedRange != null)
                        {
                            // Undoing an update deletes the new definition before adding the old
                            // one back; redo does the same with the roles swapped.
                            SfSpreadsheet.NamedRangeController.DeleteNamedRange(NewNamedRange, activeSheet);
                            SfSpreadsheet.NamedRangeController.AddNamedRange(OldNamedRange, activeSheet);
                        }
                        break;

                    case "Delete":
                        if (OldNamedRange != null)
                        {
                            SfSpreadsheet.NamedRangeController.AddNamedRange(OldNamedRange, activeSheet);
                        }
                        break;
                }
            }
            else
            {
                switch (Operation)
                {
                    case "Add":
                        SfSpreadsheet.NamedRangeController.AddNamedRange(NewNamedRange, activeSheet);
                        break;

                    case "Update":
                        if (OldNamedRange != null)
                        {
                            SfSpreadsheet.NamedRangeController.DeleteNamedRange(OldNamedRange, activeSheet);
                            SfSpreadsheet.NamedRangeController.AddNamedRange(NewNamedRange, activeSheet);
                        }
                        break;

                    case "Delete":
                        SfSpreadsheet.NamedRangeController.DeleteNamedRange(OldNamedRange, activeSheet);
                        break;
                }
            }
        }
    }
}
