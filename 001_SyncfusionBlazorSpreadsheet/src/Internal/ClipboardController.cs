/*
 * Runs the server side of spreadsheet copy, cut and paste. ClipboardHandler, ClipboardAction and
 * HandleClipboardAction raise the cancellable cut/copy event, then send the action to charts,
 * images or cells, or to JavaScript through InvokeMethod. When the browser reports the copied
 * block, UpdateCopyStyleValues sends cell values and HTML back to the client.
 * PerformClipboardRange later applies a paste to the XlsIO workbook: each target range is
 * announced through Pasting, recorded in history before it changes, then filled by an internal
 * copy or move or from parsed external HTML. Every member reads the shared Parent, which Dispose
 * clears, so no method may run after disposal.
 */
using System.Threading.Tasks;
using System;
using Microsoft.AspNetCore.Components;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using static Syncfusion.Blazor.Spreadsheet.Internal.SpreadsheetUtils;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Syncfusion.XlsIO.Implementation.XmlSerialization;
using Syncfusion.XlsIO.Implementation.Collections;
using Syncfusion.XlsIO.Interfaces;
using System.Text.RegularExpressions;
using Syncfusion.Blazor.Spreadsheet.Internal;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Stateless apart from Parent: copied image and chart data, clipboard state and pending
    /// external paste text all live on the spreadsheet instance, so this class only reads and
    /// resets them.
    /// </summary>
    internal class ClipboardController
    {
        /// <summary>
        /// Gets or sets the Spreadsheet Component instance.
        /// </summary>
        private SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Initializes the Clipboard controller.
        /// </summary>
        /// <param name="spreadsheet">Specifies the spreadsheet instance.</param>
        internal ClipboardController(SfSpreadsheet spreadsheet)
        {
            // A null spreadsheet fails here, so every later Parent! dereference can assume a live
            // instance until Dispose runs.
            Parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }
        /// <summary>
        /// Decides whether external clipboard text can go straight to the table parser. It accepts
        /// HTML that contains table, row and cell tags, or text whose tabbed lines form a grid.
        /// Anything else is rebuilt by UpdateFormat first.
        /// </summary>
        private static bool IsPlainExternalContent(string content)
        {
            // Empty or null text is never plain content, so the caller sends it through
            // UpdateFormat, which returns it unchanged.
            if (string.IsNullOrEmpty(content)) return false;
            // All three tags must appear, ignoring case, so a fragment holding only <td> pieces
            // does not count as a table.
            bool htmlTable = content.Contains("<table", StringComparison.OrdinalIgnoreCase)
                             && content.Contains("<tr", StringComparison.OrdinalIgnoreCase)
                             && content.Contains("<td", StringComparison.OrdinalIgnoreCase);
            // The pattern needs a line break, a line with a tab, another line break, then a line
            // with a tab. "h\na\tb\nc\td" matches, but the two-line "a\tb\nc\td" does not, because
            // its first tabbed line has no break before it.
            bool tabbedGrid = content.Contains('\t', StringComparison.Ordinal)
                              && Regex.IsMatch(content, "\\r?\\n[^\\r\\n]*\\t[^\\r\\n]*\\r?\\n[^\\r\\n]*\\t");
            return htmlTable || tabbedGrid;
        }
        /// <summary>
        /// Turns non-table HTML into a one-column table that ParseHtmlTable can read. List items or
        /// blank-line-separated paragraphs each become one row.
        /// </summary>
        private static string UpdateFormat(string htmlContent)
        {

            // Null or empty input is returned as is, with no table wrapper.
            if (string.IsNullOrEmpty(htmlContent))
            {
                return htmlContent;
            }
            // Handle ordered and unordered lists (<ol>, <ul>, <li>)
            if ((htmlContent.Contains("<ol", StringComparison.Ordinal) && htmlContent.Contains("<li", StringComparison.Ordinal)) ||
                (htmlContent.Contains("<ul", StringComparison.Ordinal) && htmlContent.Contains("<li", StringComparison.Ordinal)))
            {
                // Each <li> becomes its own row with inner tags stripped.
                // "<ul><li>A</li><li><b>B</b></li></ul>" gives
                // "<table><tr><td>A</td></tr><tr><td>B</td></tr></table>". Items that are empty
                // after stripping are dropped.
                var listItems = new List<string>();
                // Singleline lets an item's text span line breaks. The lazy .*? stops each match
                // at the nearest </li>.
                foreach (Match match in Regex.Matches(htmlContent, @"<li[^>]*>(.*?)<\/li>", RegexOptions.Singleline))
                {
                    // Only the text of the item is kept, so styling inside the list is lost.
                    var itemText = Regex.Replace(match.Groups[1].Value, "<[^>]*>", "").Trim();
                    if (!string.IsNullOrEmpty(itemText))
                        listItems.Add($"<tr><td>{itemText}</td></tr>");
                }
                // A list with no nonblank items yields "<table></table>".
                return $"<table>{string.Join("", listItems)}</table>";
            }
            // Handle plain text with line breaks
            var plainText = Regex.Replace(htmlContent, @"<[^>]*>", "", RegexOptions.Singleline).Trim();

            // Split by blank lines
            var lines = Regex.Split(plainText, @"(\r?\n){2,}")
                             .Where(line => !string.IsNullOrWhiteSpace(line))
                             .Select(line => line.Trim()) // trim any surrounding whitespace
                             .ToList();

            // Only runs of two or more line breaks split rows. A single break stays inside one
            // cell, so "a\nb\n\nc" becomes the rows "a\nb" and "c".
            var tableRows = new List<string>();
            foreach (var line in lines)
            {
                // The text is placed between the tags without HTML escaping.
                tableRows.Add($"<tr><td>{line}</td></tr>");
            }

            // If only one line, just add <td> and <tr>
            if (tableRows.Count == 1)
            {
                // Unwraps the single row and wraps it again. The output has the same shape as the
                // general join below, for example "<table><tr><td>hello</td></tr></table>".
                var prev = tableRows[0].Replace("<tr><td>", "", StringComparison.Ordinal)
                                       .Replace("</td></tr>", "", StringComparison.Ordinal);
                return $"<table><tr><td>{prev}</td></tr></table>";
            }

            // The captured line-break group from Regex.Split also appears in the split results.
            // The whitespace filter above removes those entries before they reach this join.
            return $"<table>{string.Join("", tableRows)}</table>";
        }
        /// <summary>
        /// Processes custom clipboard actions in the spreadsheet.
        /// </summary>
        /// <param name="action">Specifies the clipboard action.</param>
        /// <param name="cellRange">Specifies the range to perform the action.</param>
        /// <param name="sheetID">Specifies the sheet ID.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal async Task ClipboardAction(string action, string cellRange = "", int sheetID = 0)
        {
            // A blank action does nothing and raises no events.
            if (string.IsNullOrWhiteSpace(action!))
            {
                return;
            }
            // Only the exact "Copy" and "Cut" raise the begin events here. Other names go straight
            // to JavaScript with no begin or complete event.
            if (action == "Copy" || action == "Cut")
            {
                // The handler sees the active sheet's current selection, not cellRange, as the
                // copied range.
                if (!await RaiseCutCopyBeginAsync(action, Parent!.GetActiveSheet().SelectedRange).ConfigureAwait(false))
                {
                    return;
                }

                // TriggerActionBegin acts as a second veto after CutCopyActionBegin. Returning
                // false skips the JavaScript call and the complete event.
                if (!Parent!.TriggerActionBegin(action)) return;
            }
            // Cut is matched without regard to case here, while the event block above needs exact
            // case.
            if (action.Equals("Cut", StringComparison.OrdinalIgnoreCase))
            {
                var currentSelectedRange = Parent!.GetActiveSheet().SelectedRange;
                // A selection made of several ranges cannot be cut. The user gets a validation
                // dialog and nothing is sent to the client.
                if (SpreadsheetUtils.IsMultiRange(currentSelectedRange))
                {
                    Parent.EventAggregator.Notify("ShowValidationDialog", Tuple.Create(true, "Filter"));
                    return;
                }
            }
            // The browser performs the actual copy or cut. Its results come back later through
            // UpdateCopyStyleValues or PerformClipboardRange.
            await Parent!.InvokeMethod("sfBlazor.Spreadsheet.clipboardActions", Parent.DataId, action, cellRange, sheetID).ConfigureAwait(false);
            if (action == "Copy" || action == "Cut")
            {
                // The complete event fires once the JavaScript call has been awaited.
                Parent.TriggerActionComplete(action);
            }
        }
        /// <summary>
        /// Handles clipboard operations like copy, cut, and paste.
        /// </summary>
        /// <param name="action">Specifies the clipboard action.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal async Task ClipboardHandler(string action)
        {

            // A blank action does nothing and raises no events.
            if (string.IsNullOrWhiteSpace(action))
            {
                return; // Exit early if the action is null or empty
            }
            if (action == "Copy" || action == "Cut")
            {
                // Copy and cut can be cancelled before anything is chosen below. Paste is not
                // checked here; its veto is the Pasting event in PerformClipboardRange.
                if (!await RaiseCutCopyBeginAsync(action, Parent!.GetActiveSheet().SelectedRange).ConfigureAwait(false))
                {
                    return;
                }
            }
            if (action == "Paste")
            {
                // A chart paste needs both a copied chart and a selected chart. It takes priority
                // over image and cell paste and ends the call early.
                if (Parent!.ChartController.CopiedChartInfo?.ChartInfo != null && !string.IsNullOrEmpty(Parent.ChartController.SelectedChartId))
                {
                    // Chart paste raises no action begin or complete events on this path.
                    await Parent.InvokeMethod("sfBlazor.Spreadsheet.clipboardChartActions", Parent.DataId, "PasteChart").ConfigureAwait(false);
                    UpdateClipboardStateAfterAction(action);
                    return;
                }
            }
            // With an image or chart overlay active, copy and cut target the overlay. Paste raises
            // begin and complete here but changes nothing, because HandleOverlayClipboardAsync
            // only handles copy and cut.
            if (Parent!.ImageController.IsOverlayActive)
            {
                if (!Parent.TriggerActionBegin(action)) return;
                await HandleOverlayClipboardAsync(action).ConfigureAwait(false);
                Parent.TriggerActionComplete(action);
            }
            else
            {
                // Cell actions raise their own begin events inside the Parent methods or the image
                // paste branch.
                await HandleCellClipboardAsync(action).ConfigureAwait(false);
            }
            // The clipboard state reported to listeners is the action name, or CutPaste when a cut
            // image is pasted.
            UpdateClipboardStateAfterAction(action);
        }
        /// <summary>
        /// Handles clipboard operations like copy, cut, and paste.
        /// </summary>
        /// <param name="action">Specifies the clipboard action.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal async Task HandleClipboardAction(string action ,string cellAddress)
        {

            // A blank action does nothing.
            if (string.IsNullOrWhiteSpace(action))
            {
                return; // Exit early if the action is null or empty
            }
            // An address such as "Sheet2!A1:B3" selects the sheet by the text before '!'. If no
            // sheet has that name, FindIndex gives -1 and that index is passed on as is.
            if (cellAddress is not null && cellAddress.Contains('!', StringComparison.Ordinal))
            {
                string sheetName = cellAddress.Split('!')[0];
                int sheetIndex = Parent!.Spreadsheets.FindIndex(e => e.Name == sheetName);
                await ClipboardAction(action, cellAddress, sheetIndex).ConfigureAwait(false);
            }
            else
            {
                // Without a sheet prefix the action targets sheet index 0, and a null address
                // becomes an empty string.
                await ClipboardAction(action, cellAddress ?? string.Empty, 0).ConfigureAwait(false);
            }

        }
        /// <summary>
        /// Updates clipboard style values based on the copied range.
        /// </summary>
        /// <param name="rowIndex">Specifies the row indexes.</param>
        /// <param name="colIndex">Specifies the column indexes.</param>
        /// <param name="args">Specifies the event arguments.</param>
        /// <param name="action">Specifies the action type.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal async Task UpdateCopyStyleValues(int[] rowIndex, int[] colIndex, object? args, string action)
        {
            // Returns quietly when no rows, columns or copied-info payload came from the client.
            // Then nothing is cleared and no event fires.
            if (rowIndex == null || colIndex.Length == 0 || args == null)
            {
                return;
            }
            // Clearing copied image and chart info means a later paste takes the cell path.
            // ClipboardHandler tests CopiedChartInfo and HandleCellClipboardAsync tests
            // CopiedImageInfo.
            Parent!.ImageController.CopiedImageInfo = null;
            Parent.ChartController.CopiedChartInfo = null;
            // args carries the JSON of a CopiedInfo object. Only its Range is used here, prefixed
            // with the active sheet name, such as "Sheet1!A1:B2".
            var copiedInfo = JsonSerializer.Deserialize<CopiedInfo>(args!.ToString()!);
            if (Parent.CutCopyActionBegin.HasDelegate)
            {
                var activeSheet = Parent.GetActiveSheet();
                var beginArgs = new CutCopyActionBeginEventArgs
                {
                    ClipboardAction = action,
                    Cancel = false,
                    CopiedRange = activeSheet.Name + "!" + copiedInfo?.Range
                };

                // This event fires again here after the browser reports the copied block.
                // Cancelling now still leaves the copied image and chart info cleared above.
                await Parent.CutCopyActionBegin.InvokeAsync(beginArgs).ConfigureAwait(false);

                if (beginArgs.Cancel)
                {
                    return;
                }
            }

            // Reads the cells from the active sheet's current workbook state before the state
            // change is announced.
            List<SheetRowStyle> copiedStyleRows = BuildCopiedRows(rowIndex, colIndex);
            // State goes both to subscribers and to Parent.ClipboardState, which the paste logic
            // also sets.
            Parent.EventAggregator.Notify("ModifyClipboardState", action);
            Parent.ClipboardState = action;

            // Sends the rows of value and HTML pairs to the browser so the client clipboard holds
            // formatted content.
            await Parent.InvokeMethod("sfBlazor.Spreadsheet.updateClipboardValue", Parent.DataId, copiedStyleRows).ConfigureAwait(false);

        }
        /// <summary>
        /// Processes clipboard operations for a range of cells.
        /// </summary>
        /// <param name="action">Specifies the action type.</param>
        /// <param name="copySelectedRange">Specifies the source range.</param>
        /// <param name="pasteSelectedRange">Specifies the destination range.</param>
        /// <param name="copySheetName">Specifies the name of the copied sheet.</param>
        /// <param name="pasteSheetName">Specifies the name of the pasted sheet.</param>
        /// <param name="externalCopy">Indicates if it is an external copy.</param>
        /// <param name="copiedInfoArgs">Specifies copied info arguments.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal async Task PerformClipboardRange(string action, string copySelectedRange, string pasteSelectedRange, string copySheetName, string pasteSheetName, bool externalCopy, object copiedInfoArgs)
        {
            // Applies a paste that the browser has resolved. A veto from TriggerActionBegin stops
            // everything before any check or change.
            if (!Parent!.TriggerActionBegin("Paste")) return;
            // On a protected active sheet the paste stops if the target is locked. For internal
            // copies the clipboard state is first reset to CopyPaste.
            if (((ITabSheet)Parent.ExcelLibrary.GetActiveWorksheet()).IsPasswordProtected && !Parent.ProtectionController!.IsOperationAllowedOnProtectedsheet(pasteSelectedRange, true, null))
            {
                if (!externalCopy)
                {
                    Parent.EventAggregator.Notify("ModifyClipboardState", "CopyPaste");
                }
                return;
            }
            // External content is not pasted into a selection made of several ranges; only
            // internal copies may use space-separated targets.
            if (externalCopy && pasteSelectedRange.Contains(' ', StringComparison.Ordinal))
            {
                return;
            }
            // Unknown sheet names fall back to the first sheet, so a renamed or deleted source
            // never fails the index lookup.
            var copySheetIndex = NormalizeSheetIndex(copySheetName);
            var pasteSheetIndex = NormalizeSheetIndex(pasteSheetName);
            IWorksheet copySheet = Parent.WorkBook.Worksheets[copySheetIndex];
            IWorksheet pasteSheet = Parent.WorkBook.Worksheets[pasteSheetIndex];
            var pasteRanges = GetPasteRanges(pasteSelectedRange);
            // Every history push below, merges included, belongs to one "Clipboard Operation"
            // transaction.
            Parent.HistoryManagerModule!.BeginTransaction("Clipboard Operation");
            await Parent.SpinnerRef!.ShowAsync().ConfigureAwait(false);
            // Source cells are read once and reused for every target range. Each target gets the
            // same content.
            IRange[] copyCells = copySheet.Range[copySelectedRange].Cells;
            var activeSheet = Parent.GetActiveSheet();
            var workSheet = Parent.ExcelLibrary.GetActiveWorksheet();
            foreach (var singlePasteRange in pasteRanges)
            {
                // The Pasting handler may cancel each target range separately. Cancelling hides
                // the spinner and returns, so ranges already pasted stay applied and no complete
                // event fires.
                if (!await RaisePastingIfNeededAsync(externalCopy, copiedInfoArgs, copySheetName, pasteSheetName, singlePasteRange).ConfigureAwait(false))
                {
                    await Parent.SpinnerRef.HideAsync().ConfigureAwait(false);
                    return;
                }
                IRange[] pasteCells = pasteSheet.Range[singlePasteRange].Cells;
                IRange previousPasteRange = pasteSheet.Range[singlePasteRange];
                IRange previousCopyRange = pasteSheet.Range[singlePasteRange];
                IRange previousCutCells = copySheet.Range[copySelectedRange];
                bool isSelectAll = SpreadsheetUtils.IsSelectAll(copySelectedRange, Parent.Spreadsheets[copySheetIndex]!.RowCount, Parent.Spreadsheets[copySheetIndex]!.ColumnCount);
                IRange activeWorkSheetRange = GetActiveRangeForHistory(copySheet, pasteSheet, isSelectAll, previousCopyRange);
                // History is pushed before the cells change, so undo has the range as it was
                // before the paste.
                PushClipboardHistory(action, activeWorkSheetRange, singlePasteRange, copySheetIndex, pasteSheetIndex, previousCutCells);
                if (!externalCopy)
                {
                    // Internal paste repeats for each target range. With "A1:B2 D4:E5" the same
                    // source is written to both blocks.
                    ExecuteInternalCopyOrCut(action, copySheet, copySelectedRange, previousPasteRange, copyCells, pasteCells, activeSheet, workSheet);
                }
                else
                {
                    // External paste uses Parent.ExternalPasteValues, which
                    // ExecuteExternalPasteAsync clears after the first range. This path only ever
                    // sees one target, because of the space check above.
                    await ExecuteExternalPasteAsync(pasteCells, activeSheet, workSheet).ConfigureAwait(false);
                }
            }
            if (!externalCopy)
            {
                if (action == "copypaste" || action == "cutpaste")
                {
                    // Row heights recorded during the paste go to the browser in pixels. Point
                    // heights convert at 96 DPI, so 15 points become 20 pixels.
                    await Parent.InvokeMethod("sfBlazor.Spreadsheet.updateRowHeights", Parent.DataId, activeSheet.ResizedRowHeights, SpreadsheetUtils.PointsToPixels(workSheet.StandardHeight, 96d), activeSheet.RowCount).ConfigureAwait(false);
                    // Reusing the flag makes the refresh below reposition the active cell for
                    // internal copy and cut pastes too.
                    externalCopy = true;
                }
            }
            await Parent.SpinnerRef.HideAsync().ConfigureAwait(false);
            // The content refresh only asks to reposition the active cell when the flag is true.
            // The clear actions leave it false.
            Parent.EventAggregator.Notify("ContentRefresh", externalCopy ? "updateActivecellPosition" : null);

            // Charts on the active sheet are refreshed so series that overlap the pasted block
            // pick up new data.
            if (((ITabSheet)Parent.ExcelLibrary.GetActiveWorksheet())?.Charts?.Count > 0)
            {
                int[] sheetIndexes = GetRangeIndexes(pasteSelectedRange);
                int[] copySheetIndexes = null!;
                if (action == "cutpaste")
                {
                    // For a move, the source indexes are passed as well, so charts that referenced
                    // the vacated cells can be updated.
                    copySheetIndexes = GetRangeIndexes(copySelectedRange);
                }

                if (sheetIndexes is not null && sheetIndexes.Length == 4)
                {
                    // Row and column counts come from the index span. Indexes [1,1,4,3] give
                    // (4-1)+1 = 4 rows and (3-1)+1 = 3 columns.
                    await Parent.ChartController.RefreshChartAsync(pasteSheetIndex, sheetIndexes[0], sheetIndexes[1], ChartSeriesChange.RangePasted, (sheetIndexes[2] - sheetIndexes[0]) + 1, (sheetIndexes[3] - sheetIndexes[1]) + 1, 1, copySheetIndexes).ConfigureAwait(false);
                }
            }
            // The complete event fires only when every target range finished without a Pasting
            // veto.
            Parent.TriggerActionComplete("Paste");
        }
        /// <summary>
        /// Returns true when no handler is attached. Otherwise it returns false only if the handler
        /// set Cancel.
        /// </summary>
        private async Task<bool> RaiseCutCopyBeginAsync(string action, string copiedRange)
        {
            if (!Parent!.CutCopyActionBegin.HasDelegate)
            {
                return true;
            }

            var beginArgs = new CutCopyActionBeginEventArgs
            {
                ClipboardAction = action,
                CopiedRange = copiedRange,
                Cancel = false
            };

            await Parent.CutCopyActionBegin.InvokeAsync(beginArgs).ConfigureAwait(false);
            return !beginArgs.Cancel;
        }
        /// <summary>
        /// Chart commands are chosen when a chart is selected; otherwise the overlay is treated as
        /// an image. Paste and other actions do nothing here.
        /// </summary>
        private async Task HandleOverlayClipboardAsync(string action)
        {
            var isImagePasteOperation = Parent!.ImageController.IsOverlayActive && !string.IsNullOrEmpty(Parent.ChartController.SelectedChartId);
            if (action == "Cut" || action == "Copy")
            {
                if (isImagePasteOperation)
                {
                    await Parent.InvokeMethod("sfBlazor.Spreadsheet.clipboardChartActions", Parent.DataId, action == "Cut" ? "CutChart" : "CopyChart", "").ConfigureAwait(false);
                }
                else
                {
                    await Parent.ImageController.ClipboardImageAction(action == "Cut" ? "CutImage" : "CopyImage").ConfigureAwait(false);
                }
            }
        }
        /// <summary>
        /// The cell path handles copy and cut without regard to case. Any other action counts as a
        /// paste.
        /// </summary>
        private async Task HandleCellClipboardAsync(string action)
        {
            if (action.Equals("Cut", StringComparison.OrdinalIgnoreCase))
            {
                await Parent!.CutCellAsync("").ConfigureAwait(false);
            }
            else if (action.Equals("Copy", StringComparison.OrdinalIgnoreCase))
            {
                await Parent!.CopyCellAsync("").ConfigureAwait(false);
            }
            else
            {
                // A pending copied image is pasted as an image, wrapped in its own Paste begin and
                // complete events. Otherwise the ordinary cell paste runs.
                if (Parent!.ImageController.CopiedImageInfo != null)
                {
                    if (!Parent.TriggerActionBegin("Paste")) return;
                    await Parent.ImageController.ClipboardImageAction("PasteImage").ConfigureAwait(false);
                    Parent.TriggerActionComplete("Paste");
                }
                else
                {
                    await Parent.PasteCellAsync("").ConfigureAwait(false);
                }

            }
        }
        /// <summary>
        /// Reports CutPaste only when the copied image was cut and the action name is exactly
        /// "PasteImage"; otherwise it forwards the action name unchanged.
        /// </summary>
        private void UpdateClipboardStateAfterAction(string action)
        {
            if (Parent!.ImageController.CopiedImageInfo != null && Parent.ImageController.CopiedImageInfo.IsCut && action == "PasteImage")
            {
                Parent.EventAggregator.Notify("ModifyClipboardState", "CutPaste");
            }
            else
            {
                Parent.EventAggregator.Notify("ModifyClipboardState", action);
            }
        }
        /// <summary>
        /// Builds one SheetRowStyle per row of the block. Only the first and last entries of each
        /// index array are read, and +1 converts to XlsIO's 1-based addressing. rowIndex [2,4] with
        /// colIndex [0,1] reads rows 3 to 5 and columns 1 to 2, giving three rows of two cells.
        /// </summary>
        private List<SheetRowStyle> BuildCopiedRows(int[] rowIndex, int[] colIndex)
        {
            List<SheetRowStyle> rows = [];
            IRange rangeOfActiveSheet = Parent!.ExcelLibrary.GetRangeOfActiveSheet();
            for (int i = rowIndex[0]; i <= rowIndex[rowIndex.Length - 1]; i++)
            {
                SheetRowStyle rowStyle = new();
                for (int j = colIndex[0]; j <= colIndex[colIndex.Length - 1]; j++)
                {
                    IRange localRange = rangeOfActiveSheet[i + 1, j + 1];

                    rowStyle.Cells.Add(new SheetCellStyle
                    {
                        Value = localRange.Value.ToString(),
                        CellStyles = new CellStyles { HTMLString = localRange.HtmlString },
                    });
                }

                rows.Add(rowStyle);
            }

            return rows;
        }
        /// <summary>
        /// Unknown or empty names map to index 0, so a bad name pastes into the first sheet rather
        /// than failing.
        /// </summary>
        private int NormalizeSheetIndex(string sheetName)
        {
            var index = Parent!.Spreadsheets.FindIndex(e => e.Name == sheetName);
            return index != -1 ? index : 0;
        }
        /// <summary>
        /// "A1:B2 D4:E5" gives two ranges. RemoveEmptyEntries drops gaps left by repeated spaces,
        /// and text without spaces comes back as a one-item array.
        /// </summary>
        private static string[] GetPasteRanges(string pasteSelectedRange)
        {
            if (!pasteSelectedRange.Contains(' ', StringComparison.Ordinal))
            {
                return [pasteSelectedRange];
            }
            else
            {
                return pasteSelectedRange.Split([' '], StringSplitOptions.RemoveEmptyEntries);
            }
        }
        /// <summary>
        /// Picks the range handed to history. A select-all into a blank sheet uses the source's
        /// used-range address on the target sheet. A select-all into a sheet with data uses the
        /// target's used range. Any other copy uses the paste range.
        /// </summary>
        private static IRange GetActiveRangeForHistory(IWorksheet copySheet, IWorksheet pasteSheet, bool isSelectAll, IRange previousPaste)
        {
            if (pasteSheet.UsedRange.IsBlank && isSelectAll)
            {
                return pasteSheet[copySheet.UsedRange.AddressLocal];
            }
            else if (isSelectAll)
            {
                return pasteSheet.UsedRange;
            }
            else
            {
                return previousPaste;
            }
        }
        /// <summary>
        /// Scroll offsets and the active cell are saved with each command so undo can restore the
        /// view and selection.
        /// </summary>
        private void PushClipboardHistory(string action, IRange activeWorkSheetRange, string selectedRange, int copySheetIndex, int pasteSheetIndex, IRange previousCutCells)
        {
            var activeSheet = Parent!.GetActiveSheet();
            double top = Parent.VirtualScrollController.ScrollTop;
            double left = Parent.VirtualScrollController.ScrollLeft;

            Parent.HistoryManagerModule!.Push(new ClipboardCommand(Parent, activeWorkSheetRange, selectedRange, pasteSheetIndex, activeSheet.ActiveCell, top, left));
            if (action == "cutpaste")
            {
                // A move changes the source as well, so a second command holds the cut cells on
                // the source sheet.
                Parent.HistoryManagerModule!.Push(new ClipboardCommand(Parent, previousCutCells, selectedRange, copySheetIndex, activeSheet.ActiveCell, top, left));
            }
        }
        /// <summary>
        /// The copied-info payload is only parsed when a Pasting handler exists. A null payload
        /// then throws ArgumentNullException, and JSON that parses to null throws JsonException.
        /// </summary>
        private async Task<bool> RaisePastingIfNeededAsync(bool externalCopy, object copiedInfoArgs, string copySheetName, string pasteSheetName, string singlePasteRange)
        {
            if (!Parent!.Pasting.HasDelegate)
            {
                return true;
            }

            string copiedInfoArgsStr = copiedInfoArgs?.ToString() ?? throw new ArgumentNullException(nameof(copiedInfoArgs));
            var copiedInfo = JsonSerializer.Deserialize<CopiedInfo>(copiedInfoArgsStr!)
              ?? throw new JsonException("Failed to deserialize ActionArgs.");

            string[]? externalClipboardData = null;
            if (externalCopy)
            {
                // External text is split on CR, LF and tab with empty entries removed. "a\tb\r\nc"
                // becomes ["a","b","c"], so row and column structure and empty cells are lost in
                // the event data.
                externalClipboardData = Parent.ExternalPasteValues.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            }
            var eventArgs = new PastingEventArgs
            {
                ExternalClipboardData = externalClipboardData,
                Cancel = false,
                CopiedRange = externalClipboardData is not null ? null : copySheetName + "!" + copiedInfo.Range,
                PasteRange = pasteSheetName + "!" + singlePasteRange
            };
            // CopiedRange is null for external data, which lets a handler tell the two sources
            // apart.
            await Parent.Pasting.InvokeAsync(eventArgs).ConfigureAwait(false);
            return !eventArgs.Cancel;
        }
        private void ExecuteInternalCopyOrCut(string action, IWorksheet copySheet, string copySelectedRange, IRange destination, IRange[] copyCells, IRange[] pasteCells, Sheet activeSheet, IWorksheet workSheet)
        {
            // Old values are only taken when a CellSaved listener exists. They are read before the
            // cells change, keyed by local address, and later paired with the new values.
            var oldPasteValues = new Dictionary<string, object>();
            var oldCutValues = new Dictionary<string, object>();
            if (Parent!.CellSaved != null)
            {
                if (action == "copypaste" || action == "cutpaste")
                {
                    oldPasteValues = pasteCells.ToDictionary(c => c.AddressLocal, c => c.Value2);
                    if (action == "cutpaste")
                    {
                        oldCutValues = copyCells.ToDictionary(c => c.AddressLocal, c => c.Value2);
                    }
                }
            }
            // The destination address is normalized before being used for merge history and the
            // unmerge scan.
            string destinationRange = RearrangingSelectedRange(destination.AddressLocal!);
            MergeCommand mergecommand;
            // For a move the source merges are recorded first and then the destination's, all
            // inside the history transaction started by PerformClipboardRange.
            if (action == "cutpaste")
            {
                var rearrangeRange = RearrangingSelectedRange(copySelectedRange);
                mergecommand = new MergeCommand(Parent, copySheet, rearrangeRange);
                Parent.HistoryManagerModule!.Push(mergecommand);
            }
            mergecommand = new MergeCommand(Parent, workSheet, destinationRange);
            Parent.HistoryManagerModule!.Push(mergecommand);
            //Unmerge the merged cells which is intersect with destination range.
            UnmergeIntersectingMergedRanges(workSheet, destinationRange);
            switch (action)
            {
                // CopyTo leaves the source as is; the state switches to CopyPaste for both
                // subscribers and ClipboardState.
                case "copypaste":
                    copySheet.Range[copySelectedRange].CopyTo(destination);
                    Parent.EventAggregator.Notify("ModifyClipboardState", "CopyPaste");
                    Parent.ClipboardState = "CopyPaste";
                    break;
                case "cutpaste":
                    // A move can change references, so named ranges are reloaded and the calc
                    // engine's formula table is cleared for rebuilding.
                    copySheet.Range[copySelectedRange].MoveTo(destination);
                    Parent.NamedRangeController.LoadNamedRanges();
                    workSheet.CalcEngine?.FormulaInfoTable.Clear();
                    Parent.EventAggregator.Notify("ModifyClipboardState", "CutPaste");
                    Parent.ClipboardState = "CutPaste";
                    break;
                // The clear variants work pairwise up to the shorter of the two cell arrays. They
                // return early, skipping cell-save events, row heights and the named-range reload.
                case "copypasteclear":
                    for (var i = 0; i < copyCells.Length && i < pasteCells.Length; i++)
                    {
                        pasteCells[i].Value = "";
                    }
                    return;
                case "cutpasteclear":
                    for (var i = 0; i < copyCells.Length && i < pasteCells.Length; i++)
                    {
                        // Puts each pasted value back into its source cell and empties the target.
                        copyCells[i].Value = pasteCells[i].Value;
                        pasteCells[i].Value = null;
                    }
                    return;
            }
            // Cell-save events fire after the write, pairing each captured old value with the
            // cell's new Value2 and display text.
            if (Parent.CellSaved != null)
            {
                if (action == "copypaste" || action == "cutpaste")
                {
                    foreach (var cell in pasteCells)
                    {
                        if (oldPasteValues.TryGetValue(cell.AddressLocal, out var old))
                        {
                            // The event type is Paste for a copy and CutPaste for a move.
                            Parent.TriggerCellSaveEvent($"{workSheet.Name}!{cell.AddressLocal}", old, cell.Value2!, cell.DisplayText!, action == "copypaste" ? "Paste" : "CutPaste");
                        }
                    }
                    // For a move the source cells were emptied too, so each one reports its change
                    // as a CutPaste.
                    if (action == "cutpaste")
                    {
                        foreach (var cell in copyCells)
                        {
                            if (oldCutValues.TryGetValue(cell.AddressLocal, out var old))
                            {
                                Parent.TriggerCellSaveEvent($"{workSheet.Name}!{cell.AddressLocal}", old, cell.Value2 ?? null!, cell.DisplayText ?? string.Empty, "CutPaste");
                            }
                        }
                    }
                }
            }
            if (action == "copypaste" || action == "cutpaste")
            {
                // Rows of the source are refit only for a move, because a copy leaves the source
                // as it was.
                UpdateRowHeightsForAffectedRows(copyCells, pasteCells, activeSheet, workSheet, includeCopyRows: action == "cutpaste");
            }
            // Named ranges are reloaded after any copy or move when the workbook defines some.
            // After a move they are then loaded twice.
            if (Parent.NamedRanges?.Count > 0) Parent.NamedRangeController.LoadNamedRanges();
        }
        /// <summary>
        /// Writes external clipboard content into the target cells one parsed table cell at a time,
        /// merging cells for spans. It then applies styles, fixes row heights and clears the
        /// pending text.
        /// </summary>
        private async Task ExecuteExternalPasteAsync(IRange[] pasteCells, Sheet activeSheet, IWorksheet workSheet)
        {
            var clipboardValues = Parent!.ExternalPasteValues;
            // Table HTML and tabbed grids go to the parser as they are. Other text is turned into
            // a one-column table first.
            if (!IsPlainExternalContent(clipboardValues))
            {
                clipboardValues = UpdateFormat(clipboardValues);
            }
            // Fragment markers, inline span styling, or a lack of any table tag send the text
            // through WrapAsTableIfNeeded before parsing.
            if (clipboardValues.Contains("ScriptorStartFragment", StringComparison.CurrentCulture) || clipboardValues.Contains("span style=", StringComparison.CurrentCulture)
              || (!clipboardValues.Contains("<table", StringComparison.CurrentCulture) && !clipboardValues.Contains("</table>", StringComparison.CurrentCulture)))
            {
                clipboardValues = SpreadsheetUtils.WrapAsTableIfNeeded(clipboardValues);
            }

            // Each parsed entry holds a cell's text, class attribute and column and row span, in
            // table order.
            var parsed = SpreadsheetUtils.ParseHtmlTable(clipboardValues);
            var cloudTasks = new List<Task>(parsed.Count);
            int totalPasteCount = pasteCells.Length;
            // Holds the keys of cells covered by a merge created below. Those cells take no value
            // of their own, and the next parsed value goes to the next free target cell.
            HashSet<long> mergeSlaveKeys = [];
            int valueIdx = 0;
            for (int i = 0; i < totalPasteCount; i++)
            {
                var tCell = pasteCells[i];
                long cellKey = CellKey(tCell.Row, tCell.Column);
                if (mergeSlaveKeys.Contains(cellKey))
                {
                    continue;
                }

                var oldValue = tCell.Value2;

                // Stops once the parsed values run out. Extra target cells keep their old values
                // and raise no save event.
                if (valueIdx >= parsed.Count)
                {
                    break;
                }
                var (text, classAttr, colSpan, rowSpan) = parsed[valueIdx++];
                IRange styleTarget = tCell;
                // A span starting at B2 with colSpan 2 and rowSpan 1 merges B2:C2. C2's key is
                // stored, so the next value goes to the next free target cell.
                if (rowSpan > 1 || colSpan > 1)
                {
                    int sourceRow = tCell.Row;
                    int sourceCol = tCell.Column;
                    // Math.Max keeps a zero or negative span from producing a range that ends
                    // before it starts.
                    int lastRow = sourceRow + Math.Max(rowSpan, 1) - 1;
                    int lastCol = sourceCol + Math.Max(colSpan, 1) - 1;
                    IRange fullRange = workSheet.Range[sourceRow, sourceCol, lastRow, lastCol];
                    fullRange.Merge();
                    // Styles go to the whole merged block rather than its top-left cell alone.
                    styleTarget = fullRange;
                    for (int mergeRow = sourceRow; mergeRow <= lastRow; mergeRow++)
                    {
                        for (int mergeCol = sourceCol; mergeCol <= lastCol; mergeCol++)
                        {
                            if (mergeRow != sourceRow || mergeCol != sourceCol)
                            {
                                mergeSlaveKeys.Add(CellKey(mergeRow, mergeCol));
                            }
                        }
                    }
                }
                // Text that XlsIO cannot parse as a formula is kept in InvalidFormulaCache under
                // the cell's address. The cell itself shows "#NAME!".
                try
                {
                    tCell.Value = text;
                }
                catch (Syncfusion.XlsIO.Implementation.Exceptions.ParseException)
                {
                    Parent.EditController.InvalidFormulaCache[tCell[tCell.Row, tCell.Column].AddressLocal] = text;
                    tCell.Value = "#NAME!";
                }
                // The save event sends the value read before this write, and it fires for every
                // cell that got a parsed value.
                Parent.TriggerCellSaveEvent($"{workSheet.Name}!{tCell.AddressLocal}", oldValue, tCell.Value2, tCell.DisplayText, "Paste");
                // Style updates start per cell and run together. All of them finish before row
                // heights are measured below.
                cloudTasks.Add(SpreadsheetUtils.UpdateCellStyleProperties(Parent, classAttr, styleTarget));
            }
            await Task.WhenAll(cloudTasks).ConfigureAwait(false);
            UpdateRowHeightsForExternalPaste(pasteCells, activeSheet, workSheet);
            // The pending text is cleared once used, so a second call for the same paste finds
            // null.
            Parent.ExternalPasteValues = null!;

        }
        /// <summary>
        /// Refits and records heights for each row touched. Only the first cell found on a row,
        /// paste cells before copy cells, decides whether that row is refit.
        /// </summary>
        private static void UpdateRowHeightsForAffectedRows(IRange[] copyCells, IRange[] pasteCells, Sheet activeSheet, IWorksheet workSheet, bool includeCopyRows)
        {
            var rows = new HashSet<int>(pasteCells.Select(c => c.Row));

            if (includeCopyRows)
            {
                // Add copy rows to autofit set
                foreach (var cell in copyCells) rows.Add(cell.Row);
            }

            foreach (var rowIndex in rows)
            {
                var range = pasteCells.FirstOrDefault(c => c.Row == rowIndex) ?? copyCells.FirstOrDefault(c => c.Row == rowIndex);
                if (range != null)
                {
                    // Rows flagged with a bad font height are not refit on the wrap-text test,
                    // though the size and height test can still refit them.
                    var rowStorage = WorksheetHelper.GetOrCreateRow(workSheet as IInternalWorksheet, range.Row - 1, false);
                    bool isbadFontHeight = rowStorage != null && rowStorage.IsBadFontHeight;
                    // A row is refit if it is not manually resized and its first cell wraps text,
                    // or if that cell's font is over 11 points or the row is over 20 pixels and it
                    // has no recorded height. A row with 14-point text and no recorded height is
                    // refit.
                    if ((!activeSheet.ManuallyResizedRows.Contains(rowIndex)
                            && (range.CellStyle.WrapText && !isbadFontHeight))
                        || (((range.CellStyle.Font.Size > 11.0) || (workSheet.GetRowHeightInPixels(rowIndex) > 20))
                            && !activeSheet.ResizedRowHeights.ContainsKey(rowIndex)))
                    {
                        workSheet.AutofitRow(rowIndex);
                    }

                    // The height after any refit is recorded unless the user sized the row by
                    // hand. Those rows keep their manual height out of ResizedRowHeights.
                    var rowHeight = workSheet.GetRowHeightInPixels(rowIndex);
                    if (!activeSheet.ManuallyResizedRows.Contains(rowIndex))
                    {
                        activeSheet.ResizedRowHeights[rowIndex] = rowHeight;
                    }
                }
            }
        }
        /// <summary>
        /// The external-paste version drops the wrap-text test. Only a manual resize blocks
        /// refitting, and the font size or current height decides the rest.
        /// </summary>
        private static void UpdateRowHeightsForExternalPaste(IRange[] pasteCells, Sheet activeSheet, IWorksheet workSheet)
        {
            // Track unique affected rows
            var affectedRows = new HashSet<int>(pasteCells.Select(c => c.Row));
            foreach (var rowIndex in affectedRows)
            {
                var range = pasteCells.FirstOrDefault(c => c.Row == rowIndex);
                if (range != null)
                {
                    if (!activeSheet.ManuallyResizedRows.Contains(rowIndex))
                    {
                        // Font over 11 points or a row taller than 20 pixels triggers a refit;
                        // smaller rows keep their current height.
                        if (range.CellStyle.Font.Size > 11 || workSheet.GetRowHeightInPixels(rowIndex) > 20)
                        {
                            workSheet.AutofitRow(rowIndex);
                        }
                    }

                    var rowHeight = workSheet.GetRowHeightInPixels(rowIndex);
                    // Heights are recorded for every touched row the user did not size by hand,
                    // refit or not.
                    if (!activeSheet.ManuallyResizedRows.Contains(rowIndex))
                    {
                        activeSheet.ResizedRowHeights[rowIndex] = rowHeight;
                    }
                }
            }
        }
        /// <summary>
        /// Unmerges every merged block that overlaps the given range, including blocks that only
        /// partly overlap and reach outside it.
        /// </summary>
        private static void UnmergeIntersectingMergedRanges(IWorksheet worksheet, string normalizedRange)
        {
            IRange[] mergedCells = worksheet.MergedCells;
            // With no merged cells on the sheet nothing is parsed or changed.
            if (mergedCells is null || mergedCells.Length == 0)
            {
                return;
            }
            int mergedCellCount = mergedCells.Length;

            // The bounds come from XlsIO's 1-based row and column numbers of the normalized range.
            var parsedRange = worksheet.Range[normalizedRange];
            int firstColumn = parsedRange.Column;
            int lastColumn = parsedRange.LastColumn;
            int firstRow = parsedRange.Row;
            int lastRow = parsedRange.LastRow;

            string[]? mergedRangesToUnmerge = null;
            int mergedRangesToUnmergeCount = 0;

            // For destination B2:D4, a merge at E1:F2 is skipped because column 5 is past column
            // 4. A merge at A3:B3 overlaps, so it is collected.
            for (int i = 0; i < mergedCellCount; i++)
            {
                var mergedRange = mergedCells[i];

                // Fast rejection: merged range entirely outside destination bounds
                if (mergedRange.LastColumn < firstColumn
                    || mergedRange.Column > lastColumn
                    || mergedRange.LastRow < firstRow
                    || mergedRange.Row > lastRow)
                {
                    continue;
                }

                // Allocate the buffer lazily, only when an intersection is actually found
                mergedRangesToUnmerge ??= new string[mergedCellCount];
                // The buffer is sized to the total merge count, so it can never overflow even if
                // every merge overlaps.
                mergedRangesToUnmerge[mergedRangesToUnmergeCount++] = mergedRange.AddressLocal;
            }

            // Unmerging starts only after the scan, so every bounds test reads the same
            // MergedCells array.
            for (int i = 0; i < mergedRangesToUnmergeCount; i++)
            {
                worksheet.Range[mergedRangesToUnmerge![i]].UnMerge();
            }
        }
        /// <summary>
        /// Drops the spreadsheet reference. Any later call fails when it dereferences Parent.
        /// </summary>
        internal void Dispose()
        {
            Parent = null!;
        }
        /// <summary>
        /// Separators for splitting external paste text into the value list passed to the Pasting
        /// event.
        /// </summary>
        internal static readonly char[] separator = ['\r', '\n', '\t'];

        /// <summary>
        /// Composite key for a 1-based cell coordinate. High bits = row,
        /// low 20 bits = column.
        /// </summary>
        internal static long CellKey(int row, int col) => ((long)row << 20) | (uint)col;
    }
}
