/*
 * Captures the state needed to take back an autofill: the target range, the data range, the
 * selection, active cell and scroll offsets, and every merged region that touches the target. The
 * constructor does all the work, reading merged regions through GetRangeState and then handing the
 * entry to HistoryManagerModuleHelper.PushClipBoardCommands.
 */
using Syncfusion.XlsIO;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class AutofillCommand : HistoryCommandBase
    {
        public override string Description
        {
            get { return "Autofill"; }
        }

        internal string TargetRange { get; set; }

        private string _autofilldataRange { get; set; }

        internal List<MergeRegionState> MergedRegions { get; set; } = new List<MergeRegionState>();

        internal AutofillCommand(SfSpreadsheet parent, IWorksheet worksheet, string normalizedRange, string datarange)
        {
            this.SfSpreadsheet = parent;
            SheetIndex = worksheet.Index;
            TargetRange = normalizedRange;
            SelectedRange = SpreadsheetUtils.RearrangingSelectedRange(parent.GetActiveSheet().SelectedRange);
            ActiveCell = parent.GetActiveSheet().ActiveCell;
            ScrollTop = parent.VirtualScrollController.ScrollTop;
            ScrollLeft = parent.VirtualScrollController.ScrollLeft;
            this._autofilldataRange = datarange;

            // Runs before the push, so the entry already holds its merged regions when it is
            // handed on.
            GetRangeState(worksheet, normalizedRange);
            HistoryManagerModuleHelper.PushClipBoardCommands(this, SelectedRange, this.Range, SheetIndex, ScrollTop, ScrollLeft, ActiveCell, _autofilldataRange);
        }

        private void GetRangeState(IWorksheet worksheet, string normalizedRange)
        {
            IRange targetRange = worksheet.Range[normalizedRange];
            IRange[] mergedCells = worksheet.MergedCells;

            // A sheet with no merged cells leaves MergedRegions empty.
            if (mergedCells == null)
            {
                return;
            }

            foreach (IRange merge in mergedCells)
            {
                // Bounding-box test: a merge is skipped only when it lies wholly left of, right
                // of, above or below the target; for target B2:D4, F1:G2 is skipped and A3:B3 is
                // kept because it shares column B.
                if (merge.LastColumn < targetRange.Column || merge.Column > targetRange.LastColumn ||
                    merge.LastRow < targetRange.Row || merge.Row > targetRange.LastRow)
                {
                    continue;
                }

                // Value and alignment are read from the merge's top-left cell, which is where a
                // merged area keeps its content.
                IRange mergeRange = worksheet.Range[merge.Row, merge.Column];

                MergedRegions.Add(new MergeRegionState
                {
                    Address = merge.AddressLocal,
                    TopLeftValue = mergeRange.Value2,
                    HorizontalAlignment = mergeRange.CellStyle!.HorizontalAlignment
                });
            }
        }

        public override void Execute(CommandMode mode)
        { }
    }
}
