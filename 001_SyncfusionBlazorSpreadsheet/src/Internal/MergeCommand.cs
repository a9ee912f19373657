/*
 * Records a merge so it can be undone and redone. At construction the command snapshots each
 * cell's value, formula and horizontal alignment in the target range, plus every existing merged
 * region that overlaps it. Execute serves both undo and redo. It first pushes a fresh MergeCommand onto
 * the opposite stack, which captures the sheet as it is now. It then clears every overlapping
 * merge, writes the snapshot cells back and re-merges the snapshot regions. Each run therefore
 * returns the range to the state captured when the command was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class MergeCommand : HistoryCommandBase
    {

        public override string Description
        {
            get
            {
                return "Merge";
            }
        }

        // Address of the intended merge range (normalized).
        internal string TargetRangeAddress { get; set; }

        // Snapshot of cells in the intended merge range (so we can restore them on Undo and re-apply on Redo).
        internal List<CellState> CellStates { get; set; } = new List<CellState>();

        // Snapshot of existing merged regions that intersected the intended range (so we can restore them on Undo).
        internal List<MergeRegionState> MergedRegionStates { get; set; } = new List<MergeRegionState>();

        /// <summary>
        /// The selection, active cell and scroll offsets are captured along with the range
        /// contents, so running this command later also puts the view back as it was at
        /// construction.
        /// </summary>
        internal MergeCommand(SfSpreadsheet spreadsheet, IWorksheet worksheet, string normalizedRangeAddress)
        {
            SfSpreadsheet = spreadsheet;
            SheetIndex = worksheet.Index;
            TargetRangeAddress = normalizedRangeAddress;

            SelectedRange = spreadsheet.GetActiveSheet().SelectedRange;
            ActiveCell = spreadsheet.GetActiveSheet().ActiveCell;
            ScrollTop = spreadsheet.VirtualScrollController.ScrollTop;
            ScrollLeft = spreadsheet.VirtualScrollController.ScrollLeft;

            GetRangeState(worksheet, normalizedRangeAddress);
        }

        /// <summary>
        /// Captures the state of cells and merged regions within the given range.
        /// </summary>
        /// <param name="worksheet">Target worksheet.</param>
        /// <param name="normalizedRange">Normalized range address (sheet-qualified optional).</param>
        private void GetRangeState(IWorksheet worksheet, string normalizedRange)
        {
            // The loops below walk the resolved range from Row to LastRow and from Column to
            // LastColumn inclusive, so a single-cell address yields exactly one CellState.
            IRange range = worksheet.Range[normalizedRange];
            int lastRow = range.LastRow;
            int lastColumn = range.LastColumn;
            IRange[] mergedCells = worksheet.MergedCells;

            // Capture the value and align property for each cell in the range.
            for (int rowIndex = range.Row; rowIndex <= lastRow; rowIndex++)
            {
                for (int columnIndex = range.Column; columnIndex <= lastColumn; columnIndex++)
                {
                    string cellAddress = SpreadsheetUtils.GetCellAddress(rowIndex, columnIndex);
                    IRange cellRange = worksheet.Range[rowIndex, columnIndex];

                    // Value2 and the formula are read here because RestoreCells writes both back.
                    CellStates.Add(new CellState
                    {
                        Address = cellAddress,
                        Value = cellRange.Value2,
                        Formula = cellRange.Formula,
                        HorizontalAlignment = cellRange.CellStyle.HorizontalAlignment
                    });
                }
            }

            // Snapshot any existing merged ranges that intersect our range
            // so we can restore them when Undo is invoked.
            if (mergedCells == null)
                return;

            foreach (IRange merged in mergedCells)
            {
                // Both column spans and both row spans must overlap. For a range B2:D4, a merge
                // A1:B2 intersects, because its last column 2 reaches column 2 and its last row 2
                // reaches row 2. E1:F1 does not intersect, because its first column 5 lies past
                // column 4.
                bool intersects = merged.LastColumn >= range.Column
                                  && merged.Column <= lastColumn
                                  && merged.LastRow >= range.Row
                                  && merged.Row <= lastRow;

                if (!intersects)
                    continue;

                // Only the top-left cell of the region is recorded, and the region itself may
                // extend beyond the target range.
                IRange topLeft = worksheet.Range[merged.Row, merged.Column];
                MergedRegionStates.Add(new MergeRegionState
                {
                    Address = merged.AddressLocal ?? string.Empty,
                    TopLeftValue = topLeft.Value2,
                    HorizontalAlignment = topLeft.CellStyle.HorizontalAlignment
                });
            }
        }

        /// <summary>
        /// The same routine serves undo and redo; mode only selects which stack receives the
        /// complementary command.
        /// </summary>
        public override void Execute(CommandMode mode)
        {
            SfSpreadsheet.ActiveSheet = SheetIndex;
            IWorksheet worksheet = SfSpreadsheet.WorkBook.Worksheets[SheetIndex];

            Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo
                ? SfSpreadsheet.HistoryManagerModule.RedoStack
                : SfSpreadsheet.HistoryManagerModule.UndoStack;

            // Push complementary command so the reverse action can be executed later.
            commandStack.Push(new MergeCommand(SfSpreadsheet, worksheet, TargetRangeAddress));

            // The order matters. The complementary command is built before any change, so it
            // snapshots the current state. All overlapping merges are removed so that only the
            // snapshot's regions end up merged. Cells are written before re-merging, so the
            // top-left values set by RestoreMergedRegions are the last ones written.
            UnmergeRange(worksheet, TargetRangeAddress);
            RestoreCells(worksheet, CellStates);
            RestoreMergedRegions(worksheet, MergedRegionStates);

            // Restore sheet UI state (selected range / scroll positions).
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);

            // Refresh charts if any exist to reflect the unmerge.
            if (SfSpreadsheet.ChartController.GetAllCharts().Count > 0)
            {
                // The counts passed to the chart refresh are range[2] - range[0] + 1 and range[3]
                // - range[1] + 1; for example, indexes 1, 1, 3, 2 give counts of 3 and 2.
                int[] range = SpreadsheetUtils.GetRangeIndexes(SpreadsheetUtils.RearrangingSelectedRange(TargetRangeAddress));
                SfSpreadsheet.ChartController.RefreshChartAsync(
                    worksheet.Index,
                    range[0],
                    range[1],
                    ChartSeriesChange.MergeCells,
                    range[2] - range[0] + 1,
                    range[3] - range[1] + 1,
                    1);
            }

            // Handlers registered on the EventAggregator under ContentStateChange are notified
            // with a null argument.
            SfSpreadsheet.EventAggregator.Notify("ContentStateChange", null);
        }

        /// <summary>
        /// Unmerges all merged regions that intersect the given range.
        /// </summary>
        /// <param name="worksheet">Worksheet containing the ranges.</param>
        /// <param name="normalizedRangeAddress">Normalized range address (optionally sheet-qualified).</param>
        private static void UnmergeRange(IWorksheet worksheet, string normalizedRangeAddress)
        {
            // A null worksheet or an empty address makes this a no-op, as does a sheet with no
            // merged cells.
            if (worksheet == null || string.IsNullOrEmpty(normalizedRangeAddress))
                return;

            IRange[] mergedCells = worksheet.MergedCells;
            if (mergedCells == null || mergedCells.Length == 0)
                return;

            IRange targetRange = worksheet.Range[normalizedRangeAddress];
            int left = targetRange.Column;
            int right = targetRange.LastColumn;
            int top = targetRange.Row;
            int bottom = targetRange.LastRow;

            // Unmerge every merged region that overlaps the target range.
            IRange[] clonedMerges = (IRange[])mergedCells.Clone();
            // The loop walks a copy of the array, so unmerging regions never changes which entries
            // it visits.
            foreach (IRange merged in clonedMerges)
            {
                bool intersects = merged.LastColumn >= left && merged.Column <= right && merged.LastRow >= top && merged.Row <= bottom;

                if (!intersects)
                    continue;

                // Each overlapping region is unmerged whole, by its own address, even where it
                // extends beyond the target range.
                worksheet.Range[merged.AddressLocal].UnMerge();
            }
        }

        /// <summary>
        /// Restores recorded cell values, formulas and alignment for the given state list.
        /// </summary>
        /// <param name="worksheet">Worksheet where cells exist.</param>
        /// <param name="cellStates">Previously captured cell states.</param>
        private static void RestoreCells(IWorksheet worksheet, List<CellState> cellStates)
        {
            if (worksheet == null || cellStates == null)
                return;

            foreach (CellState state in cellStates)
            {
                // Cells are looked up by the addresses captured in GetRangeState, so exactly the
                // snapshotted cells are written, in the same row-by-row order.
                IRange cell = worksheet.Range[state.Address];
                cell.Value2 = state.Value;
                if (!string.IsNullOrEmpty(state.Formula))
                {
                    cell.Formula = state.Formula;
                }
                cell.CellStyle.HorizontalAlignment = state.HorizontalAlignment;
            }
        }

        /// <summary>
        /// Re-applies merged regions using the recorded snapshots. The top-left cell
        /// value and alignment are restored; other cell contents were already restored
        /// via <see cref="RestoreCells" />.
        /// </summary>
        /// <param name="worksheet">Worksheet where ranges exist.</param>
        /// <param name="mergedRegionStates">Captured merged-region snapshots.</param>
        private static void RestoreMergedRegions(IWorksheet worksheet, List<MergeRegionState> mergedRegionStates)
        {
            if (worksheet == null || mergedRegionStates == null)
                return;

            foreach (MergeRegionState state in mergedRegionStates)
            {
                // Re-apply merge using the stored address.
                worksheet.Range[state.Address].Merge();

                // Restore formatting/value on the top-left cell.
                string topLeftAddress = state.Address.Split(':')[0];
                // The text before the colon is the first corner of the stored address; for a
                // region stored as A1:C3 this is A1.
                IRange topLeft = worksheet.Range[topLeftAddress];

                topLeft.CellStyle.HorizontalAlignment = state.HorizontalAlignment;
                // The value is set after Merge and after RestoreCells, so the region shows the
                // snapshot value whatever was written to its top-left cell earlier.
                topLeft.Value2 = state.TopLeftValue;
            }
        }
    }
}
