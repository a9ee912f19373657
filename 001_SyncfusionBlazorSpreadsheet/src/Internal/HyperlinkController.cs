/*
 * Adds, removes and follows cell hyperlinks in the workbook held by the parent spreadsheet. Adding
 * and removing both record a HyperlinkCommand in the history through HandleUndoRedo. Both then
 * walk every cell of the address through ProcessCells and notify the view of each cell they touch.
 * Following a link starts at ProcessHyperlinkClick, which sends workbook-type addresses containing
 * '!' to ProcessWorkbookHyperlink and everything else to ProcessWebHyperlink.
 * ProcessWorkbookHyperlink validates the sheet and then moves selection and scroll with
 * NavigateToSheetReference. ProcessWebHyperlink opens a browser window through script interop.
 * Changing operations run inside the parent's action-begin and action-complete events, and a false
 * action-begin result stops them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using static Syncfusion.Blazor.Spreadsheet.Internal.Constants;
using static Syncfusion.Blazor.Spreadsheet.Internal.SpreadsheetUtils;
using Syncfusion.XlsIO.Implementation;
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Provides functionality for managing hyperlinks in a Spreadsheet.
    /// </summary>
    internal class HyperlinkController
    {
        /// <summary>
        /// Parent spreadsheet
        /// </summary>
        private SfSpreadsheet? _parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="HyperlinkController"/> class.
        /// </summary>
        /// <param name="parent">Parent SfSpreadsheet.</param>
        internal HyperlinkController(SfSpreadsheet? parent) { _parent = parent; }

        /// <summary>
        /// Removes hyperlinks from a specified cell or range in the worksheet.
        /// </summary>
        /// <param name="cellAddress">Cell address to remove hyperlink</param>
        /// <param name="worksheet">Worksheet to remove the hyperlinks from.</param>
        internal void RemoveHyperlink(string? cellAddress = null, IWorksheet? worksheet = null)
        {
            // The worksheet argument wins; without it the active worksheet is used.
            IWorksheet? targetWorksheet = worksheet ?? _parent?.ExcelLibrary.GetActiveWorksheet();
            string? cellAddr = cellAddress;

            // With no address given, the first space-separated area of the current selection is
            // used, normalized by RearrangingSelectedRange, so with several selected areas only
            // the first is processed.
            if (string.IsNullOrEmpty(cellAddr))
            {
                cellAddr = RearrangingSelectedRange(_parent?.GetActiveSheet().SelectedRange.Split(' ')?.First());
            }

            // Records the cells' current state in the history before they change, so undo can
            // bring the links back.
            HandleUndoRedo(targetWorksheet, cellAddr);

            // A false result from the action-begin event, or no parent, ends the call before any
            // cell changes.
            if (!(this._parent?.TriggerActionBegin(Constants.ActionBeginArgs.Hyperlink) ?? false))
            {
                return;
            }

            ProcessCells(cellAddr, targetWorksheet, (cell, rowIndex, columnIndex) =>
            {
                // Only the first hyperlink of each cell is removed, and the value is first
                // rewritten as its string form so the cell keeps showing plain text.
                if (cell.Hyperlinks.Count > 0)
                {
                    cell.Value2 = cell.Value2?.ToString();
                    targetWorksheet?.Range[cell.AddressLocal].Hyperlinks.RemoveAt(0);
                }

                // Every cell in the range is reported, linked or not, so the view redraws all of
                // them.
                _parent?.EventAggregator.Notify(EventTypes.CellStateChanged, cell);
            });

            SpreadsheetTelemetry.LogTelemetry(_parent, true, "Hyperlinks");

            this._parent?.TriggerActionComplete(Constants.ActionBeginArgs.Hyperlink);
        }

        /// <summary>
        /// Adds or updates a hyperlink in a cell or a range within the worksheet.
        /// </summary>
        /// <param name="cellAddress">The cell address where the hyperlink needs to be added or updated (e.g., "A1" or "A1:B2").</param>
        /// <param name="sheet">The worksheet where the hyperlink needs to be inserted.</param>
        /// <param name="uri">The URL or file path for the hyperlink.</param>
        /// <param name="hyperlinkType">The type of hyperlink (e.g., Url, File, or Email).</param>
        /// <param name="displayText">The text displayed within the cell. If null, uses the existing cell content.</param>
        /// <param name="targetRowData">Rowdata details of every alter action</param>
        internal async Task AddOrUpdateHyperlink(
                                  string cellAddress,
                                  IWorksheet sheet,
                                  string uri,
                                  ExcelHyperLinkType hyperlinkType,
                                  string? displayText = null,
                                  RowInfo? targetRowData = null)
        {
            // Only the first space-separated area of the address is used, normalized by
            // RearrangingSelectedRange; for "A1:B2 D4" only the A1:B2 area is linked.
            cellAddress = RearrangingSelectedRange(cellAddress.Split(' ')?.First());

            if (this._parent?.HyperlinkCreating.HasDelegate == true)
            {
                // The creating handler sees the top-left cell of a range as its address and, when
                // no display text was passed, the current value of that cell.
                HyperlinkCreatingEventArgs args = new()
                {
                    CellAddress = cellAddress.Contains(':', StringComparison.Ordinal) ? cellAddress.Split(Constants.InputFormulaConstant.Range)[0] : cellAddress,
                    Uri = uri ?? string.Empty,
                    DisplayText = displayText ?? sheet.Range[cellAddress.Split(Constants.InputFormulaConstant.Range)[0]].Value2?.ToString() ?? string.Empty,
                };
                // Kept so that only a display text changed by the handler replaces the caller's
                // value; an unchanged default does not copy the first cell's value onto every cell
                // of the range.
                string? getDisplayText = args.DisplayText;
                await this._parent.HyperlinkCreating.InvokeAsync(args).ConfigureAwait(false);

                if (args.Cancel)
                {
                    return;
                }

                // The handler may rewrite the address, and the rest of the method uses its value.
                uri = args.Uri!;
                displayText = args.DisplayText != getDisplayText ? args.DisplayText : displayText;
                // For a workbook link the address must contain '!' and pass IsValidSheetReference
                // (an existing sheet and an in-bounds cell, such as Sheet2!B4); otherwise nothing
                // is added and no event is raised.
                if (hyperlinkType == ExcelHyperLinkType.Workbook && !uri.Contains('!', StringComparison.OrdinalIgnoreCase))
                {
                    // Do not proceed if workbook type hyperlink doesn't contain sheet.
                    return;
                }
                else if (hyperlinkType == ExcelHyperLinkType.Workbook && uri.Contains('!', StringComparison.OrdinalIgnoreCase))
                {
                    // Do not proceed if workbook type hyperlink doesn't contain valid sheet reference.
                    if (!IsValidSheetReference(uri))
                    {
                        return;
                    }
                }
            }

            // A false result from the action-begin event stops the call before history is recorded
            // or any cell changes.
            if (!(this._parent?.TriggerActionBegin(Constants.ActionBeginArgs.Hyperlink) ?? false))
            {
                return;
            }

            // The snapshot is taken before any cell is touched, so undo restores the previous
            // links and values.
            HandleUndoRedo(sheet, cellAddress);

            if (hyperlinkType == ExcelHyperLinkType.Url)
            {
                uri = FormatUrl(uri);
            }

            ProcessCells(cellAddress, sheet, (cell, rowIndex, columnIndex) =>
            {
                // The font settings are read before the link is added and written back afterwards,
                // so each cell keeps its own font name, weight, slant, size and strike-through.
                IStyle style = sheet!.Range[cell.AddressLocal].CellStyle;
                string fontFamily = style.Font.FontName;
                bool bold = style.Font.Bold;
                bool italic = style.Font.Italic;
                double fontSize = style.Font.Size;
                bool strikethrough = style.Font.Strikethrough;

                // Kept to decide below whether the cell save event fires.
                object? prevValue = cell.Value2;

                // Each cell in the range gets its own hyperlink object pointing to the same
                // address.
                IHyperLink hyperlink = sheet.HyperLinks.Add(sheet.Range[cell.AddressLocal]);
                hyperlink.Type = hyperlinkType;
                hyperlink.Address = uri;
                // The target cell is the one named by the RowInfo, matched on row and column; its
                // CellValue is preferred to what the worksheet holds.
                bool isTargetCell = targetRowData != null && rowIndex == targetRowData.RowIndex
                                    && cell.Column == targetRowData.CellIndex;

                // Text order: explicit display text, then the target cell's CellValue or the
                // cell's current value, then an empty string.
                string textToDisplay = !string.IsNullOrEmpty(displayText)
                        ? displayText
                        : (isTargetCell ? targetRowData?.CellValue?.ToString() : cell.Value2 == null ? string.Empty : cell.Value2.ToString()) ?? string.Empty;

                if (cell.Formula == null)
                {
                    string text = string.IsNullOrEmpty(textToDisplay) ? hyperlink.Address : textToDisplay;
                    hyperlink.TextToDisplay = text;
                    cell.Value2 = text;
                }

                style.Font.FontName = fontFamily;
                style.Font.Bold = bold;
                style.Font.Italic = italic;
                style.Font.Size = fontSize;
                style.Font.Strikethrough = strikethrough;

                // Update WrapText if it was ON
                if (cell.CellStyle.WrapText && !this._parent!.GetActiveSheet()!.ManuallyResizedRows.Any(x => x == rowIndex))
                {
                    sheet.AutofitRow(rowIndex);
                    double height = SpreadsheetUtils.PointsToPixels(sheet[rowIndex, 1].RowHeight);

                    if (!this._parent!.GetActiveSheet()!.ResizedRowHeights.TryAdd(rowIndex, height))
                    {
                        this._parent!.GetActiveSheet()!.ResizedRowHeights[rowIndex] = height;
                    }
                }

                // The save event gets a sheet-qualified address such as Sheet1!A1, along with the
                // old and new values.
                if (prevValue != cell.Value2)
                {
                    _parent.TriggerCellSaveEvent(sheet.Name + "!" + cell.AddressLocal, prevValue, cell.Value2, cell.DisplayText, Constants.ActionBeginArgs.Hyperlink);
                }

                _parent.EventAggregator.Notify(EventTypes.CellStateChanged, cell);
            });

            // The created event reports the whole normalized address and the final link address;
            // its display text is the caller's or handler's value, else the top-left cell's value.
            if (this._parent!.HyperlinkCreated.HasDelegate == true)
            {
                var e = new HyperlinkCreatedEventArgs()
                {
                    CellAddress = cellAddress,
                    Uri = uri.ToString() ?? string.Empty,
                    DisplayText = displayText ?? sheet.Range[cellAddress.Split(Constants.InputFormulaConstant.Range)[0]].Value2?.ToString() ?? string.Empty
                };
                await this._parent.HyperlinkCreated.InvokeAsync(e).ConfigureAwait(false);
            }

            this._parent?.TriggerActionComplete(Constants.ActionBeginArgs.Hyperlink);

            SpreadsheetTelemetry.LogTelemetry(_parent, true, "Hyperlinks");
        }

        /// <summary>
        /// Opens the hyperlink associated with a cell by navigating to the appropriate URL or cell reference.
        /// </summary>
        /// <param name="targetRowData">Rowdata details of every alter action</param>
        internal void HandleOpenHyperlinkAsync(RowInfo targetRowData)
        {
            // The RowInfo column index is shifted by one before GetCellAddress builds the address.
            IRange? cell = this._parent!.ExcelLibrary.GetActiveWorksheet()[SpreadsheetUtils.GetCellAddress(targetRowData.RowIndex, targetRowData.CellIndex + 1)];

            // Only the first hyperlink on the cell is followed, and a cell without links is
            // ignored.
            if (cell.Hyperlinks.Count > 0)
            {
                IHyperLink? hyperlink = cell.Hyperlinks[0];
                // The click task is not awaited, so this returns before navigation or the browser
                // window happens.
                _ = this.ProcessHyperlinkClick(hyperlink.Address, cell.AddressLocal, hyperlink.TextToDisplay, hyperlink.Type);
            }
        }

        /// <summary>
        /// Navigates to a specified sheet and cell reference within the workbook.
        /// </summary>
        /// <param name="sheetIndex">The index of the sheet to navigate to.</param>
        /// <param name="cellReference">The cell reference (e.g., "A1") within the specified sheet.</param>
        internal void NavigateToSheetReference(int sheetIndex, string cellReference)
        {
            // The active sheet is switched first because GetActiveSheet and GetActiveWorksheet
            // below must return the target sheet.
            this._parent!.ActiveSheet = sheetIndex;
            Sheet sheet = this._parent!.GetActiveSheet()!;
            bool hasRange = cellReference.Contains(':', StringComparison.Ordinal);
            // For a range such as B3:D5 the active cell is B3 and the selection stays B3:D5; a
            // single cell C2 becomes a selection of C2 joined to itself with the range separator.
            string cellRef = hasRange ? cellReference.Split(':')[0] : cellReference;

            sheet.ActiveCell = cellRef;
            sheet.SelectedRange = hasRange ? cellReference : cellRef + Constants.InputFormulaConstant.Range + cellRef;

            (int row, int col) = SpreadsheetUtils.GetIndexesByCellAddress(cellRef);
            int rowIndex = row;
            // Only the row scroll position is taken from the reference; the column index is not
            // used.
            this._parent!.VirtualScrollController.CurrentRowIndex = rowIndex;

            this._parent.EventAggregator.Notify(EventTypes.RefreshTab, sheetIndex);
            this._parent.EventAggregator.Notify(EventTypes.ContentStateChange, sheet.Name);
            // The formula bar gets the cell's formula when it has one, else its displayed text.
            IRange cell = this._parent.ExcelLibrary.GetActiveWorksheet()![cellRef];
            string? content = cell.Formula ?? cell.DisplayText;
            this._parent.EventAggregator.Notify(EventTypes.CellValueChanged, content);
            this._parent.EventAggregator.Notify(EventTypes.ReflectCellStyleInRibbon, null);

            this._parent.RequestType = Constants.SheetCellReference;
        }

        /// <summary>
        /// Processes a hyperlink click by handling local sheet navigation or external URL opening.
        /// </summary>
        /// <param name="hyperlinkAddress">The hyperlink address to navigate to.</param>
        /// <param name="cellAddress">The cell address the hyperlink is attached to.</param>
        /// <param name="displayText">The text to be displayed for the hyperlink.</param>
        /// <param name="hyperlinkType">The type of hyperlink being clicked..</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task ProcessHyperlinkClick(string hyperlinkAddress, string cellAddress, string displayText, ExcelHyperLinkType hyperlinkType)
        {
            // An empty address opens the invalid-hyperlink dialog and skips the click event.
            if (string.IsNullOrEmpty(hyperlinkAddress))
            {
                this._parent!.EventAggregator.Notify(EventTypes.HyperlinkInvalidDialogOpen, Constants.InvalidHyperlink);
                return;
            }

            // The click handler runs and is awaited before any navigation.
            if (this._parent!.HyperlinkClick.HasDelegate == true)
            {
                HyperlinkClickEventArgs args = new() { Uri = hyperlinkAddress, CellAddress = cellAddress, DisplayText = displayText };
                await this._parent.HyperlinkClick.InvokeAsync(args).ConfigureAwait(false);
            }

            // Only workbook-type addresses containing '!' navigate inside the workbook. All
            // others, including a workbook address without '!', take the web path, where they must
            // still form an absolute URI.
            if (hyperlinkType == ExcelHyperLinkType.Workbook && hyperlinkAddress.Contains('!', StringComparison.Ordinal))
            {
                await this.ProcessWorkbookHyperlink(hyperlinkAddress).ConfigureAwait(false);
            }
            else
            {
                await this.ProcessWebHyperlink(hyperlinkAddress).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Processes a workbook-based hyperlink by navigating to the specified sheet and cell.
        /// </summary>
        /// <param name="hyperlinkAddress">The workbook hyperlink address in the format "SheetName!CellReference".</param>
        private async Task ProcessWorkbookHyperlink(string hyperlinkAddress)
        {
            // Exactly one '!' is accepted: Sheet1!A1 splits into two parts, while an address with
            // two '!' returns without a message.
            string[] parts = hyperlinkAddress.Split('!');

            if (parts.Length != 2)
            {
                return;
            }

            // Quotes around a spaced name are removed, so 'My Sheet'!A1 matches the sheet named My
            // Sheet.
            string sheetName = ProcessSheetName(parts[0]);

            // An unknown sheet, a malformed cell reference or one outside the worksheet opens the
            // invalid-reference dialog.
            if (!this.IsValidSheetReference(hyperlinkAddress))
            {
                this._parent!.EventAggregator.Notify(EventTypes.HyperlinkInvalidDialogOpen, Constants.InvalidCellReference);
                return;
            }

            // IsValidSheetReference has confirmed that the sheet exists, so the index is not -1
            // here.
            int sheetIndex = this._parent!.Spreadsheets.FindIndex(e => e.Name == sheetName);

            // Links into hidden sheets are ignored without a message.
            if (this._parent!.Spreadsheets[sheetIndex].State == "Hidden")
            {
                return;
            }

            // The flag is set only when the sheet changes, which is what makes
            // RenderImagesOnSheetSwitch redraw the pictures below.
            if (sheetName != this._parent!.GetActiveSheet()!.Name)
            {
                this._parent!.ImageController.IsSheetSwitch = true;
            }

            this.NavigateToSheetReference(sheetIndex, parts[1]);
            // Pictures are drawn after navigation so they belong to the newly active sheet.
            await this._parent!.ImageController.RenderImagesOnSheetSwitch().ConfigureAwait(false);
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Processes a web hyperlink by formatting and validating the URL before opening it in a new window.
        /// </summary>
        /// <param name="hyperlinkAddress">The web hyperlink address to process.</param>
        private async Task ProcessWebHyperlink(string hyperlinkAddress)
        {
            string address = FormatUrl(hyperlinkAddress);

            // The address must be an absolute URI whose scheme is not javascript, vbscript or
            // data; anything else opens the invalid-hyperlink dialog instead of a window.
            if (IsValidUrlFormat(address))
            {
                // Opens the address in a new browser tab or window via script interop.
                await this._parent!.InvokeMethod("sfBlazor.Spreadsheet.openWindow", address, "_blank").ConfigureAwait(false);
            }
            else
            {
                this._parent!.EventAggregator.Notify(EventTypes.HyperlinkInvalidDialogOpen, Constants.InvalidHyperlink);
            }
        }

        /// <summary>
        /// Calls the callback for every cell in the inclusive rectangle of the address, row by row
        /// and then column by column, passing the cell with its row and column index.
        /// </summary>
        private static void ProcessCells(string cellAddress, IWorksheet activeSheet, Action<IRange, int, int> processCell)
        {
            // Positions in the array returned by GetRangeIndexes: start row, start column, end
            // row, end column.
            const int StartRowIndex = 0;
            const int EndRowIndex = 2;
            const int StartColumnIndex = 1;
            const int EndColumnIndex = 3;

            (int startRowIndex, int endRowIndex, int startColumnIndex, int endColumnIndex) = (SpreadsheetUtils.GetRangeIndexes(cellAddress)[StartRowIndex], SpreadsheetUtils.GetRangeIndexes(cellAddress)[EndRowIndex], SpreadsheetUtils.GetRangeIndexes(cellAddress)[StartColumnIndex], SpreadsheetUtils.GetRangeIndexes(cellAddress)[EndColumnIndex]);

            // Bounds are inclusive, so for a single cell both loops run once.
            for (int rowIndex = startRowIndex; rowIndex <= endRowIndex; rowIndex++)
            {
                for (int columnIndex = startColumnIndex; columnIndex <= endColumnIndex; columnIndex++)
                {
                    processCell(activeSheet[rowIndex, columnIndex], rowIndex, columnIndex);
                }
            }
        }

        /// <summary>
        /// Formats a URL string by completing protocols and normalizing domain formats.
        /// Only auto-complete with https:// for domain-like patterns (e.g., domain.com, www.domain.org).
        /// This prevents unintended URLs from being created from plain text.
        /// </summary>
        /// <param name="url">The URL string to format.</param>
        private static string FormatUrl(string url)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            if (url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) || (Regex.IsMatch(url, @"^[a-zA-Z0-9][-a-zA-Z0-9]*(\.[a-zA-Z0-9][-a-zA-Z0-9]*)+$") && !url.Contains("://", StringComparison.OrdinalIgnoreCase)))
            {
                return "https://" + url;
            }

            return url;
        }

        /// <summary>
        /// Validates whether a URL string is in a valid format.
        /// </summary>
        /// <param name="url">The URL string to validate.</param>
        private static bool IsValidUrlFormat(string url) => !string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out Uri? parsedUri) && !IsScriptScheme(parsedUri.Scheme);

        /// <summary>
        /// Determines whether a URI scheme runs script or embeds content in the browser instead of navigating.
        /// </summary>
        /// <param name="scheme">The URI scheme to check.</param>
        internal static bool IsScriptScheme(string scheme) =>
            scheme.Equals("javascript", StringComparison.OrdinalIgnoreCase)
            || scheme.Equals("vbscript", StringComparison.OrdinalIgnoreCase)
            || scheme.Equals("data", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Validates whether a hyperlink address contains a valid sheet reference and cell reference.
        /// </summary>
        /// <param name="hyperlinkAddress">The hyperlink address to validate.</param>
        internal bool IsValidSheetReference(string hyperlinkAddress)
        {
            // Splitting on '!' must give exactly a sheet part and a cell part.
            string[] parts = hyperlinkAddress.Split('!');

            if (parts.Length != 2)
            {
                return false;
            }

            // Quoted names with spaces are unquoted before lookup, and names are compared exactly,
            // case included.
            string sheetName = ProcessSheetName(parts[0]);
            int sheetIndex = this._parent!.Spreadsheets.FindIndex(e => e.Name == sheetName);

            if (sheetIndex == -1)
            {
                return false;
            }

            string newAddress;

            // The cell part is upper-cased for the reference syntax check, so Sheet2!b4 passes as
            // B4, and is then checked against the target worksheet's limits. The adjusted address
            // from the bounds check is not used.
            return IsCellReference(parts[1].ToUpper(CultureInfo.InvariantCulture))
                && RangeValidator.IsWithinWorksheetBoundaries(parts[1], this._parent?.WorkBook?.Worksheets[sheetIndex], out newAddress, this._parent);
        }

        /// <summary>
        /// Processes sheet name by removing quotes if they exist.
        /// </summary>
        /// <param name="sheetName">The sheet name string to process.</param>
        internal static string ProcessSheetName(string sheetName)
        {
            // Quotes are removed only when the name both contains a space and is wrapped in single
            // quotes: 'My Sheet' becomes My Sheet, while 'Sheet1' keeps its quotes.
            if (sheetName.Contains(' ', StringComparison.Ordinal) && sheetName.StartsWith('\'') && sheetName.EndsWith('\''))
            {
                string name = sheetName;
                // Drops the first and last character.
                return name.Substring(1, name.Length - 1 - 1);
            }

            return sheetName;
        }

        /// <summary>
        /// Handles undo and redo operations for hyperlink changes.
        /// </summary>
        /// <param name="worksheet">The active worksheet</param>
        /// <param name="cellAddress">The cell address of the hyperlink</param>
        private void HandleUndoRedo(IWorksheet? worksheet, string cellAddress)
        {
            // Opens an Edit Hyperlink transaction. The command pushed next records the range
            // together with the active cell, selection and scroll offsets, so undo can also
            // restore the view.
            this._parent!.HistoryManagerModule.BeginTransaction("Edit Hyperlink");
            // The same first-area normalization as the callers, applied again so any address form
            // maps to one range.
            string range = RearrangingSelectedRange(cellAddress.Split(' ')?.First()!);
            // The worksheet must not be null here.
            IRange currentCell = worksheet!.Range[range];
            // Capture Scrolltop and ScrollLeft
            double scrollTop = this._parent!.VirtualScrollController.ScrollTop;
            double scrollLeft = this._parent!.VirtualScrollController.ScrollLeft;
            this._parent?.HistoryManagerModule.Push(new HyperlinkCommand(this._parent, currentCell, worksheet.Index, this._parent!.GetActiveSheet()!.ActiveCell, this._parent!.GetActiveSheet()!.SelectedRange, scrollTop, scrollLeft));
        }

        /// <summary>
        /// Releases all resources used by the <see cref="HyperlinkController"/> class.
        /// </summary>
        internal void Dispose()
        {
            // After this, methods that dereference the parent with the null-forgiving operator
            // throw NullReferenceException.
            this._parent = null;
        }
    }
}
