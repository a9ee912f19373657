/*
 * Captures, before a cell clear runs, what the clear would remove: the merged regions overlapping
 * the cleared address, with each region's top-left value and horizontal alignment, and the
 * conditional formatting rules that the conditional formatting controller finds for that address,
 * keyed by cell. Both captures read the active worksheet at construction time, so the command must
 * be created before the clear changes it. The command then registers itself through
 * HistoryManagerModuleHelper.PushClipBoardCommands.
 */
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a command for clearing cells in the spreadsheet, supporting undo and redo functionality.
    /// </summary>
    internal class ClearCommand : HistoryCommandBase
    {
        /// <inheritdoc/>
        public override string Description => "Clear Cells";

        /// <summary>
        /// Gets or sets the merge regions overlapping the cleared range, captured BEFORE the clear.
        /// Used by the undo phase to restore merges and their top-left values.
        /// </summary>
        internal System.Collections.Generic.List<MergeRegionState> MergedRegions { get; set; } = new System.Collections.Generic.List<MergeRegionState>();

        /// <summary>
        /// Gets or sets the conditional formatting rules that were removed by the clear operation.
        /// Keyed by the affected cell address so undo / redo can restore them.
        /// CF rule data is non - serializable (IConditionalFormats is Syncfusion runtime state), which is
        /// why this is an in-process field and not a property on a serializable record.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, ConditionalFormatRule> ClearedCFRules { get; set; } = new System.Collections.Generic.Dictionary<string, ConditionalFormatRule>();

        /// <summary>
        /// The selected range string is used as the worksheet address for both captures.
        /// </summary>
        internal ClearCommand(SfSpreadsheet sfSpreadsheet, Syncfusion.XlsIO.IRange range, string selectedRange, int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
        {
            this.SfSpreadsheet = sfSpreadsheet;
            Range = range;
            SelectedRange = selectedRange;
            SheetIndex = sheetIndex;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            ActiveCell = activeCell;
            GetRangeState(sfSpreadsheet.ExcelLibrary.GetActiveWorksheet(), selectedRange); // Get the range details before the clear operation, to store in the command for undo and redo operations.
            CaptureCFRules(sfSpreadsheet.ExcelLibrary.GetActiveWorksheet(), selectedRange); // Capture any CF rules in the cleared range so undo / redo can restore them.
            // Registration uses the properties assigned above, so it has to come after them.
            HistoryManagerModuleHelper.PushClipBoardCommands(this, SelectedRange, Range, SheetIndex, ScrollTop, ScrollLeft, activeCell, null);
        }

        /// <summary>
        /// Two rectangles overlap when each one's last column is at or past the other's first
        /// column and the same holds for rows. For example, clearing B2:C3 and a merge at C3:E5
        /// overlap and the merge is recorded even though it extends past the cleared area, while a
        /// merge at D1:E1 fails the column test and is skipped.
        /// </summary>
        private void GetRangeState(Syncfusion.XlsIO.IWorksheet worksheet, string normalizedRange)
        {
            IRange cleared = worksheet.Range[normalizedRange];
            Syncfusion.XlsIO.IRange[] mergedCells = worksheet.MergedCells;
            // With no merged cells the list stays empty.
            if (mergedCells == null)
            {
                return;
            }

            // MergedRegions here is used only for undo/redo restore, not paste.
            foreach (Syncfusion.XlsIO.IRange region in mergedCells)
            {
                bool overlaps = region.LastColumn >= cleared.Column
                             && region.Column <= cleared.LastColumn
                             && region.LastRow >= cleared.Row
                             && region.Row <= cleared.LastRow;
                if (!overlaps)
                {
                    continue;
                }

                // The top-left cell is read because that is where a merged region's value and
                // alignment live.
                Syncfusion.XlsIO.IRange topLeftCell = worksheet.Range[region.Row, region.Column];
                MergedRegions.Add(new MergeRegionState
                {
                    Address = region.AddressLocal,
                    TopLeftValue = topLeftCell.Value2,
                    HorizontalAlignment = topLeftCell.CellStyle.HorizontalAlignment
                });
            }
        }

        /// <summary>
        /// Captures the CF rules whose selected range overlaps the target range.
        /// Called at construction time and stashed into ClearedCFRules.
        /// </summary>
        private void CaptureCFRules(Syncfusion.XlsIO.IWorksheet worksheet, string normalizedRange)
        {
            ConditionalFormattingController controller = SfSpreadsheet.ConditionalFormattingController;
            // Replaces the dictionary with the controller's result instead of adding to it.
            ClearedCFRules = controller.CaptureCFRulesForRange(worksheet, normalizedRange);
        }

        /// <inheritdoc/>
        public override void Execute(CommandMode mode)
        {
        }
    }
}
