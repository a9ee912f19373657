/*
 * Applies merge, merge-and-center, merge-across and unmerge actions from the spreadsheet UI to the
 * active XlsIO worksheet, and reports whether a selection overlaps merged regions. UpdateMergeCell
 * drives a single action in a fixed order. It raises the begin event, resolves the selection to
 * one normalized range, opens a history transaction and pushes the undo command, and only then
 * changes the cells. It then refreshes the client view, footer aggregates, header highlight and
 * charts, and ends with the complete event and telemetry. All members reach the workbook, active
 * sheet model and client calls through the owning spreadsheet held in _parent.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    #region NameSpaces

    using Syncfusion.XlsIO;
    using Syncfusion.XlsIO.Implementation;
    using Syncfusion.XlsIO.Implementation.Collections;
    using Syncfusion.XlsIO.Implementation.XmlSerialization;
    using Syncfusion.XlsIO.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    #endregion

    /// <summary>
    /// Controls merging and unmerging cell ranges in the spreadsheet.
    /// </summary>
    internal class MergeCellController
    {
        /// <summary>
        /// Owning spreadsheet; every member uses it to reach the XlsIO workbook, the sheet model,
        /// history, localizer and client calls.
        /// </summary>
        private SfSpreadsheet _parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeCellController"/> class.
        /// </summary>
        /// <param name="spreadsheet">The spreadsheet instance.</param>
        internal MergeCellController(SfSpreadsheet spreadsheet)
        {
            // A null spreadsheet is rejected here, so the members below never check _parent before
            // use.
            _parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        /// <summary>
        /// The action is matched against localized menu labels, not fixed keys, so callers must
        /// pass the text shown to the user; when selectedRange is given it replaces the sheet's
        /// selection before anything else reads it.
        /// </summary>
        internal async Task UpdateMergeCell(string action, string? selectedRange = null)
        {
            if (string.IsNullOrEmpty(action))
            {
                return;
            }

            // A begin handler that returns false cancels the whole action before any selection,
            // history or cell change.
            if (!_parent.TriggerActionBegin("Merge"))
            {
                return;
            }
            if (!string.IsNullOrEmpty(selectedRange))
            {
                _parent.GetActiveSheet().SelectedRange = selectedRange;
            }
            IWorksheet sheet = _parent.ExcelLibrary.GetActiveWorksheet();
            Sheet sheetModel = _parent.GetActiveSheet();
            string address = sheetModel.SelectedRange;

            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            // For a multi-range selection only the first space-separated area is used, e.g. "A1:B2
            // D4:E5" gives "A1:B2".
            bool isMulti = SpreadsheetUtils.IsMultiRange(address);
            string selection = isMulti
                ? address.Split(' ', StringSplitOptions.RemoveEmptyEntries)[0]
                : address;
            
            // The normalized range is the one address used by the undo command, every XlsIO call
            // and the chart refresh below.
            string normalizedSelection = SpreadsheetUtils.RearrangingSelectedRange(selection);
            
            _parent.HistoryManagerModule.BeginTransaction("Merge");
            // The command is pushed before any XlsIO change is made, and it is pushed even when
            // the action matches none of the four labels below.
            _parent.HistoryManagerModule.Push(new MergeCommand(_parent, sheet, normalizedSelection));

            string mergeCellsText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.MergeCells);
            string mergeCenterText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.MergeCenter);
            string mergeAcrossText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.MergeAcross);
            string unmergeCellsText = _parent.Localizer.GetText(SpreadsheetLocaleKeys.UnMergeCells);

            // An action matching none of these labels leaves the cells untouched, but the refresh
            // steps after the branches still run.
            if (action == mergeCellsText || action == mergeCenterText)
            {
                // The top-left cell's range is taken before merging; merge-and-center sets center
                // alignment on that cell only, not on every cell in the selection.
                IRange selRange = sheet.Range[normalizedSelection];
                IRange activeRange = sheet.Range[selRange.Row, selRange.Column];
                // Handle Merge and Merge Center
                sheet.Range[normalizedSelection].Merge();

                if (action == mergeCenterText)
                {
                    activeRange.CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                }

                // If not multi-range, select the active cell
                if (!isMulti)
                {
                    // After merging a single range, the selection collapses to the active cell.
                    sheetModel.SelectedRange = sheetModel.ActiveCell;
                }
            }
            else if (action == mergeAcrossText)
            {
                // Handle Merge Across
                int[] rl = SpreadsheetUtils.GetSwapRange(SpreadsheetUtils.GetRangeIndexes(normalizedSelection));
                // r, c, lr and lc are the start row, start column, end row and end column of the
                // selection.
                int r = rl[0];
                int c = rl[1];
                int lr = rl[2];
                int lc = rl[3];

                // If any merged cell intersects the source range, unmerge it first
                if (RangeContainsMergedCells(normalizedSelection))
                {
                    // This will unmerge intersecting merged regions inside the selection
                    sheet.Range[normalizedSelection].UnMerge();
                }

                // Merge each row across
                for (int row = r; row <= lr; row++)
                {
                    // One merge per row over the same column span, e.g. rows 2 to 4 across columns
                    // B to D give three merges: B2:D2, B3:D3 and B4:D4.
                    sheet.Range[row, c, row, lc].Merge();
                }
            }
            else if (action == unmergeCellsText)
            {
                // Handle Unmerge
                HashSet<int> MergedCellRows = GetMergedRegionRows(sheet, normalizedSelection);
                sheet.Range[normalizedSelection].UnMerge();
                UpdateRowHeightOnUnmerge(sheet, MergedCellRows, sheetModel);

                // If not multi-range, preserve original selection
                if (!isMulti)
                {
                    // After an unmerge the selection stays on the whole normalized range instead
                    // of collapsing to the active cell.
                    sheetModel.SelectedRange = normalizedSelection;
                }
            }

            // A pending copy or cut marker is cleared, since the cells under it may have been
            // merged or split.
            if (_parent.ClipboardState == "Copy" || _parent.ClipboardState == "Cut" || _parent.ClipboardState == "CopyPaste")
            {
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.clearCopyIndicator", _parent.DataId).ConfigureAwait(false);
            }
            _parent.EventAggregator.Notify("ContentStateChange", null);
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", _parent.DataId, _parent.GetClientOption(), false, false, null, false).ConfigureAwait(false);
            // Footer totals are recomputed for the selection as it stands after the branch above
            // changed it.
            _parent.EventAggregator.Notify("UpdateFooterAggregate", _parent.GetActiveSheet().SelectedRange);
            if (_parent.RequestType == "VirtualRefresh")
            {
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.highlightHeaders", _parent.DataId, _parent.ActiveSheet, _parent.GetActiveSheet().SelectedRange).ConfigureAwait(false);
            }
            if (sheet.Charts.Count > 0)
            {
                int[] ra2 = SpreadsheetUtils.GetRangeIndexes(normalizedSelection);
                // Charts get the top-left indexes and the size, e.g. start row 1 to end row 4
                // gives 4 rows.
                await _parent.ChartController.RefreshChartAsync(sheet.Index, ra2[0], ra2[1], ChartSeriesChange.MergeCells, ra2[2] - ra2[0] + 1, ra2[3] - ra2[1] + 1).ConfigureAwait(false);
            }
            _parent.TriggerActionComplete("Merge");

            SpreadsheetTelemetry.LogTelemetry(_parent, true, "Merge Cells");
        }

        /// <summary>
        /// Returns true when any merged region on the target sheet overlaps the range even partly;
        /// invalid, lowercase, unknown-sheet or out-of-bounds input returns false instead of
        /// throwing.
        /// </summary>
        internal bool RangeContainsMergedCells(string range)
        {
            if (string.IsNullOrWhiteSpace(range))
            {
                return false;
            }

            // Resolve worksheet:
            IWorksheet sheet = _parent.ExcelLibrary.GetActiveWorksheet();

            string rangeAddress = range;
            if (rangeAddress.Contains('!'))
            {
                var parts = rangeAddress.Split('!');
                // The sheet name is compared case-sensitively, and the found index is used
                // directly in WorkBook.Worksheets, so both lists must keep the same order.
                int index = _parent.Spreadsheets.FindIndex(s => s.Name.Equals(parts[0]));
                if (index < 0)
                {
                    return false;
                }
                sheet = _parent.WorkBook.Worksheets[index];
                rangeAddress = parts[1];
            }
            // Validate presence of a range
            if (string.IsNullOrWhiteSpace(rangeAddress) || rangeAddress.Any(char.IsLower))
            {
                return false;
            }

            // Normalize previously validated range string
            string normalized = SpreadsheetUtils.RearrangingSelectedRange(rangeAddress);
            // Validate bounds against sheet
            if (!RangeValidator.IsWithinWorksheetBoundaries(normalized, sheet, out _, _parent))
            {
                return false;
            }


            // quick check for any merged ranges on sheet
            IRange[] allMerged = sheet.MergedCells;

            if (allMerged == null || allMerged.Length == 0)
            {
                return false;
            }

            var sel = sheet.Range[normalized];
            int selStartRow = sel.Row;
            int selStartCol = sel.Column;
            int selEndRow = sel.LastRow;
            int selEndCol = sel.LastColumn;

            // Check intersection with any merged region
            for (int i = 0; i < allMerged.Length; i++)
            {
                IRange m = allMerged[i];
                int mStartCol = m.Column;
                int mEndCol = m.LastColumn;
                int mStartRow = m.Row;
                int mEndRow = m.LastRow;

                // Determine overlap: rectangle intersection
                bool colOverlap = mEndCol >= selStartCol && mStartCol <= selEndCol;
                // Two rectangles overlap when each one's end is at or past the other's start in
                // both axes; merged C3:E5 against A1:C3 gives 5 >= 1 and 3 <= 3 for columns and
                // rows alike, so it returns true.
                bool rowOverlap = mEndRow >= selStartRow && mStartRow <= selEndRow;

                if (colOverlap && rowOverlap)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Same address parsing and validation as RangeContainsMergedCells, but tests overlap
        /// against one given region using the parsed row and column indexes rather than XlsIO range
        /// properties.
        /// </summary>
        internal bool ContainsMergedCellInRange(string selectionRange, IRange mergedRegion)
        {
            // Resolve worksheet:
            if (string.IsNullOrWhiteSpace(selectionRange) || mergedRegion == null)
            {
                return false;
            }
            IWorksheet sheet = _parent.ExcelLibrary.GetActiveWorksheet();

            string rangeAddress = selectionRange;
            if (rangeAddress.Contains('!'))
            {
                var parts = rangeAddress.Split('!');
                int index = _parent.Spreadsheets.FindIndex(s => s.Name.Equals(parts[0]));
                if (index < 0)
                {
                    return false;
                }
                sheet = _parent.WorkBook.Worksheets[index];
                rangeAddress = parts[1];
            }
            // Validate presence of a range
            if (string.IsNullOrWhiteSpace(rangeAddress) || rangeAddress.Any(char.IsLower))
            {
                return false;
            }

            // Normalize previously validated range string
            string normalized = SpreadsheetUtils.RearrangingSelectedRange(rangeAddress);
            // Validate bounds against sheet
            if (!RangeValidator.IsWithinWorksheetBoundaries(normalized, sheet, out _, _parent))
            {
                return false;
            }

            int[] ra = SpreadsheetUtils.GetSwapRange(SpreadsheetUtils.GetRangeIndexes(normalized));
            int sr = ra[0];
            int sc = ra[1];
            int lr = ra[2];
            int lc = ra[3];

            int mStartRow = mergedRegion.Row;
            int mStartCol = mergedRegion.Column;
            int mEndRow = mergedRegion.LastRow;
            int mEndCol = mergedRegion.LastColumn;

            bool colOverlap = mEndCol >= sc && mStartCol <= lc;
            bool rowOverlap = mEndRow >= sr && mStartRow <= lr;

            return rowOverlap && colOverlap;
        }
        /// <summary>
        /// Returns false only when the selection's top-left cell lies past the used range's last
        /// row or last column; e.g. used range A1:C10 and selection D1:E2 give column 4 &gt; 3, so
        /// false. No sheet prefix is parsed here.
        /// </summary>
        internal bool ShouldShowMergeDialog(string rangeAddress)
        {
            string selection = SpreadsheetUtils.IsMultiRange(rangeAddress)
                ? rangeAddress.Split(' ', StringSplitOptions.RemoveEmptyEntries)[0]
                : rangeAddress;
            IWorksheet sheet = _parent.ExcelLibrary.GetActiveWorksheet();

            selection = SpreadsheetUtils.RearrangingSelectedRange(selection);
            IRange range = sheet.Range[selection];
            if (range.Row > sheet.UsedRange.LastRow || range.Column > sheet.UsedRange.LastColumn)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// For each collected row that the user has not resized manually and whose row storage is
        /// not flagged with a bad font height, the row is autofitted in XlsIO and its pixel height
        /// is stored in the sheet model.
        /// </summary>
        private static void UpdateRowHeightOnUnmerge(IWorksheet worksheet, HashSet<int> MergedCellRows, Sheet activeSheet)
        {
            if (MergedCellRows == null)
            {
                return;
            }

            foreach (int row in MergedCellRows)
            {
                //If the row is not manually resized by user and the row is shown as default height
                if (!activeSheet.ManuallyResizedRows.Contains(row))
                {
                    // Row storage is looked up with row - 1, while the XlsIO calls below take the
                    // row number unchanged.
                    RowStorage storage = WorksheetHelper.GetOrCreateRow(worksheet as IInternalWorksheet, row - 1, false);

                    //Return, if row with bad fontheight
                    if (storage != null && storage.IsBadFontHeight)
                    {
                        continue;
                    }

                    // Auto-fit row height in XlsIO
                    worksheet.AutofitRow(row);
                    double RowHeightPixel = worksheet.GetRowHeightInPixels(row);

                    // TryAdd followed by the indexer acts as an upsert, so a row that already has
                    // a recorded height gets the new value.
                    if (!activeSheet.ResizedRowHeights.TryAdd(row, RowHeightPixel))
                    {
                        activeSheet.ResizedRowHeights[row] = RowHeightPixel;
                    }
                    if (RowHeightPixel != worksheet.GetRowHeightInPixels(row))
                    {
                        worksheet.SetRowHeightInPixels(row, RowHeightPixel);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first row of each merged region that overlaps the selection is collected, e.g.
        /// merged A2:B4 adds 2 and not 3 or 4; no regions gives an empty set, never null.
        /// </summary>
        private static HashSet<int> GetMergedRegionRows(IWorksheet worksheet, string selection)
        {
            HashSet<int> rows = new HashSet<int>();

            IRange[] mergedRegions = worksheet.MergedCells;
            if (mergedRegions == null || mergedRegions.Length == 0)
            {
                return rows;
            }

            var sel = worksheet.Range[selection];
            int selStartRow = sel.Row;
            int selEndRow = sel.LastRow;
            int selStartCol = sel.Column;
            int selEndCol = sel.LastColumn;

            foreach (IRange m in mergedRegions)
            {
                bool colOverlap = m.LastColumn >= selStartCol && m.Column <= selEndCol;
                bool rowOverlap = m.LastRow >= selStartRow && m.Row <= selEndRow;
                if (colOverlap && rowOverlap)
                {
                    rows.Add(m.Row);
                }
            }

            return rows;
        }
        internal void Dispose()
        {
            // Drops the reference to the owning spreadsheet; the members above read _parent
            // without a null check.
            _parent = null;
        }
    }
}
