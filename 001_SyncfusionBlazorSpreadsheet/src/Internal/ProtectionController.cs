/*
 * Enforces protection for the spreadsheet component through XlsIO. It locks and unlocks the
 * workbook with an optional password, and it protects and unprotects sheets after first rewriting
 * the Locked flag of cells. It also decides whether a cell or range may be selected or edited.
 * Every operation wraps its work in the parent's TriggerActionBegin, TriggerActionComplete and
 * TriggerActionFailure hooks, then informs the rest of the component through EventAggregator
 * notifications and browser-side InvokeMethod calls. Editable areas come either from the
 * protection dialog's stored list or from a row-by-row scan of the used range that groups adjacent
 * unlocked cells into rectangles. All state lives in the parent SfSpreadsheet and its workbook;
 * the controller holds only that reference, which Dispose clears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Controller class to handle protection-related operations for the Spreadsheet component.
    /// </summary>
    internal class ProtectionController
    {
        /// <summary>
        /// Owning spreadsheet that supplies the workbook, action hooks, client interop, history and
        /// event aggregator; non-null from construction until Dispose sets it to null.
        /// </summary>
        private SfSpreadsheet _parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtectionController"/> class.
        /// </summary>
        /// <param name="parent">The parent SfSpreadsheet instance.</param>
        public ProtectionController(SfSpreadsheet parent)
        {
            // Rejecting null here lets every instance method dereference _parent without further
            // checks while the controller is live.
            _parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        /// <summary>
        /// Applies workbook-level protection with optional password.
        /// </summary>
        /// <param name="password">Optional password for workbook protection.</param>
        internal bool ApplyWorkbookProtection(string password)
        {
            // If a begin handler returns false the workbook is left untouched and the method still
            // reports true, whereas RemoveWorkbookProtection reports false in the same case.
            if(!_parent.TriggerActionBegin("ProtectWorkbook"))
            {
                return true;
            }
            var workbook = _parent.WorkBook;
            // With no loaded workbook there is nothing to protect, so false is returned before any
            // other hook fires.
            if(workbook == null)
            {
                return false;
            }

            try
            {
                // A null or empty password protects with an empty string and leaves PasswordToOpen
                // unchanged; a real password is used both for the lock and as the workbook's open
                // password, so a saved file asks for it when opened.
                if(string.IsNullOrEmpty(password))
                {
                    workbook.Protect(true, true, "");
                }
                else
                {
                    workbook.Protect(true, true, password);
                    workbook.PasswordToOpen = password;
                }
                SpreadsheetTelemetry.LogTelemetry(_parent, true, "Protection");
                // Sends the workbook's IsCellProtection flag to the browser side so client options
                // follow the workbook, and listeners are then told protection is on.
                _parent.InvokeMethod("sfBlazor.Spreadsheet.updateWorkbookOptions", _parent.DataId, _parent.WorkBook.IsCellProtection).ConfigureAwait(true);
                _parent.EventAggregator.Notify("WorkbookProtectionChanged", true);
                _parent.TriggerActionComplete("ProtectWorkbook");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure reaches the failure hook first, then is rethrown as
                // InvalidOperationException carrying the localized book error text, with the
                // original as inner exception.
                _parent.TriggerActionFailure(ex, "ProtectWorkbook");
                throw new InvalidOperationException(_parent.Localizer.GetText(SpreadsheetLocaleKeys.BookError), ex);
            }
        }

        /// <summary>
        /// Removes workbook-level protection.
        /// </summary>
        /// <param name="password">Password for removing workbook protection.</param>
        internal bool RemoveWorkbookProtection(string password)
        {
            // A declined begin hook yields false, as do a missing workbook and the three caught
            // exception types below; only a completed unprotect returns true.
            if(!_parent.TriggerActionBegin("UnprotectWorkbook"))
            {
                return false;
            }
            var workbook = _parent.WorkBook;
            if(workbook == null)
            {
                return false;
            }

            // An empty or null password is passed as an empty string; PasswordToOpen is cleared
            // only when a password was given, matching ApplyWorkbookProtection, which only sets it
            // in that case.
            try
            {
                // Attempt to unprotect the workbook using the provided password
                if(string.IsNullOrEmpty(password))
                {
                    workbook.Unprotect("");
                }
                else
                {
                    workbook.Unprotect(password);
                    workbook.PasswordToOpen = string.Empty;
                }
                SpreadsheetTelemetry.LogTelemetry(_parent, true, "Protection");
                _parent.InvokeMethod("sfBlazor.Spreadsheet.updateWorkbookOptions", _parent.DataId, _parent.WorkBook.IsCellProtection).ConfigureAwait(true);
                // Listeners receive false so the UI can reflect the unlocked state; the complete
                // hook fires only after they have been told.
                _parent.EventAggregator.Notify("WorkbookProtectionChanged", false);
                _parent.TriggerActionComplete("UnprotectWorkbook");
                return true;
            }
            catch (ArgumentException)
            {
                // These three cases return false without calling the failure hook, so callers see
                // only the result; exceptions of any other type propagate unchanged.
                return false;
            }
            catch (UnauthorizedAccessException) // Handle invalid password
            {
                return false;
            }
            catch (InvalidOperationException)   // Handle cases where the worksheet is not protected
            {
                return false;
            }
        }

        /// <summary>
        /// Applies worksheet protection with specified settings and unlocked ranges.
        /// </summary>
        /// <param name="settings">Protection settings to apply.</param>
        /// <param name="password">Optional password for protection.</param>
        /// <param name="unlockedRanges">Ranges that should remain unlocked.</param>
        internal async Task ApplySheetProtection(ProtectionSettings settings, 
                                                    string password, 
                                                    List<UnlockedRange> unlockedRanges, 
                                                    IWorksheet targetWorksheet = null)
        {
            // A declined begin hook returns without touching the sheet or sending notifications.
            if(!_parent.TriggerActionBegin("ProtectSheet"))
            {
                return;
            }
            // Without an explicit target, the active sheet is the one protected.
            var worksheet = targetWorksheet ?? _parent.ExcelLibrary.GetActiveWorksheet();

            // Locked flags are rewritten before Protect so the chosen ranges are already editable
            // when protection takes effect; selection handling runs after the notifications so the
            // UI already holds the new options.
            try
            {
                // Handle unlocked ranges
                ApplyUnlockedRanges(worksheet, unlockedRanges);

                // Apply protection
                worksheet.Protect(password, settings.ToExcelSheetProtection());

                SpreadsheetTelemetry.LogTelemetry(_parent, true, "Protection");
                // Clear undo/redo history when protecting sheet
                _parent.HistoryManagerModule.UndoStack.Clear();
                _parent.HistoryManagerModule.RedoStack.Clear();

                // ModifyUndoRedoState follows the clearing so the undo and redo controls reflect
                // the now-empty stacks.
                _parent.EventAggregator.Notify("ModifyUndoRedoState", null);

                // Update UI state
                _parent.EventAggregator.Notify("ProtectionOptionsChanged", settings);
                // The state sent is the sheet's IsPasswordProtected value read after Protect, not
                // a constant.
                _parent.EventAggregator.Notify("ProtectionStateChanged", worksheet.IsPasswordProtected);

                // ContentStateChange and the complete hook fire only after the selection rules
                // have been applied.
                await HandleSelectionAfterProtection(worksheet, settings, unlockedRanges).ConfigureAwait(false);
                _parent.EventAggregator.Notify("ContentStateChange", "Protect");
                _parent.TriggerActionComplete("ProtectSheet");
            }
            catch(Exception ex)
            {
                // Any failure, including one from the selection step, goes to the failure hook and
                // is rethrown as InvalidOperationException; Locked flags and history already
                // changed are not restored.
                _parent.TriggerActionFailure(ex, "ProtectSheet");
                throw new InvalidOperationException("Error applying protection.", ex);
            }
        }

        /// <summary>
        /// Removes worksheet protection.
        /// </summary>
        /// <param name="password">Password for removing protection.</param>
        internal async Task RemoveSheetProtection(string password, IWorksheet targetWorksheet = null)
        {
            // A declined begin hook leaves the sheet protected and sends nothing.
            if(!_parent.TriggerActionBegin("UnprotectSheet"))
            {
                return;
            }
            var worksheet = targetWorksheet ?? _parent.ExcelLibrary.GetActiveWorksheet();
            try
            {
                // Null, empty and whitespace-only passwords are all sent as an empty string.
                worksheet.Unprotect(string.IsNullOrWhiteSpace(password) ? string.Empty : password);
                SpreadsheetTelemetry.LogTelemetry(_parent, true, "Protection");
               
                // After a successful unprotect the browser receives options with selection allowed
                // and not limited to unlocked cells, reversing what HandleSelectionAfterProtection
                // set up.
                var clientOption = _parent.GetClientOption();

                // Restore selection configuration so that  user can  interact with ranges
                clientOption.isSelectionAllowed = true;
                clientOption.selectUnlockedCellsOnly = false;
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.showSelectionElements", _parent.DataId, clientOption).ConfigureAwait(false);
                // Listeners are told the sheet is no longer protected, settings are reset and the
                // content is refreshed, in that order, before the complete hook fires.
                _parent.EventAggregator.Notify("ContentStateChange", "Unprotect");
                _parent.EventAggregator.Notify("ProtectionStateChanged", false);
                _parent.EventAggregator.Notify("ResetProtectionSettings", null);
                _parent.EventAggregator.Notify("ContentRefresh", null);
                _parent.TriggerActionComplete("UnprotectSheet");
            }
            catch (Exception ex)
            {
                // Every failure, whatever its cause, surfaces as UnauthorizedAccessException with
                // the localized invalid-password text, after the failure hook has seen the
                // original exception.
                _parent.TriggerActionFailure(ex, "UnprotectSheet");
                throw new UnauthorizedAccessException(_parent.Localizer.GetText(SpreadsheetLocaleKeys.InvalidPassword), ex);
            }
        }

        /// <summary>
        /// Loads all unlocked ranges from a worksheet by scanning cells with consistent unlocked formatting.
        /// </summary>
        /// <param name="worksheet">The worksheet to scan for unlocked ranges.</param>
        /// <returns>List of UnlockedRange objects representing all unlocked areas.</returns>
        internal List<UnlockedRange> LoadUnlockedRanges(IWorksheet worksheet)
        {
            // The list is returned empty rather than null when nothing is found, so callers can
            // test Count directly.
            var unlockedRanges = new List<UnlockedRange>();
            
            try
            {
                var usedRange = worksheet.UsedRange;
                // A null used range, one at row and column zero, or one whose address is exactly
                // A1 is treated as empty and yields no ranges, even if that single cell is
                // unlocked.
                if(usedRange == null || (usedRange.Row == 0 && usedRange.Column == 0) || usedRange.AddressLocal == "A1")
                {
                    return unlockedRanges; // Empty worksheet
                }
                
                // Addresses already placed in a range are collected here so the scan does not
                // start a new range on a cell it has already covered.
                var processedRanges = new HashSet<string>();
                ScanForUnlockedRanges(worksheet, usedRange, processedRanges, unlockedRanges);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Only these two exception types are reported to the failure hook, under the
                // ProtectSheet action, and written to debug output before being rethrown; others
                // propagate without either.
                _parent.TriggerActionFailure(ex, "ProtectSheet");
                Debug.WriteLine($"Error loading unlocked ranges: {ex.Message}");
                throw;
            }
            catch (InvalidOperationException ex)
            {
                _parent.TriggerActionFailure(ex, "ProtectSheet");
                Debug.WriteLine($"Error loading unlocked ranges: {ex.Message}");
                throw;
            }
            
            return unlockedRanges;
        }

        /// <summary>
        /// Scans the worksheet for unlocked cells and groups them into ranges.
        /// </summary>
        /// <param name="worksheet">The worksheet to scan.</param>
        /// <param name="usedRange">The used range to scan within.</param>
        /// <param name="processedRanges">Set of already processed cell addresses.</param>
        /// <param name="unlockedRanges">List to add discovered unlocked ranges to.</param>
        private static void ScanForUnlockedRanges(IWorksheet worksheet, 
                                            IRange usedRange, 
                                            HashSet<string> processedRanges, 
                                            List<UnlockedRange> unlockedRanges)
        {
            // Cells are visited row by row, left to right, so each new range starts at its
            // top-left cell. Example: with B2, C2, D2, B3 and C3 unlocked and D3 locked, B2 yields
            // B2:D2; C2 and D2 are then skipped, and B3 yields B3:C3.
            for (int row = usedRange.Row; row <= usedRange.LastRow; row++)
            {
                for (int col = usedRange.Column; col <= usedRange.LastColumn; col++)
                {
                    var cell = worksheet.Range[row, col];
                    // The AddressLocal string is the key stored in processedRanges, so it must be
                    // produced the same way as in MarkRangeAsProcessed; a null CellStyle counts as
                    // locked, as in both expansion helpers.
                    var cellAddress = cell.AddressLocal;

                    // Skip already processed cells or cells that are locked
                    if (processedRanges.Contains(cellAddress) || cell.CellStyle == null || cell.CellStyle.Locked)
                    {
                        continue;
                    }
                    ProcessUnlockedCell(worksheet, usedRange, row, col, processedRanges, unlockedRanges);
                }
            }
        }

        /// <summary>
        /// Processes an unlocked cell and attempts to group it with adjacent unlocked cells into a larger range.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the cell.</param>
        /// <param name="usedRange">The used range boundary.</param>
        /// <param name="startRow">The starting row of the current cell.</param>
        /// <param name="startCol">The starting column of the current cell.</param>
        /// <param name="processedRanges">Set of already processed cell addresses.</param>
        /// <param name="unlockedRanges">List to add discovered unlocked ranges to.</param>
        private static void ProcessUnlockedCell(IWorksheet worksheet, 
                                                    IRange usedRange,
                                                    int startRow, 
                                                    int startCol, 
                                                    HashSet<string> processedRanges, 
                                                    List<UnlockedRange> unlockedRanges)
        {
            // Ranges grow greedily. The width is fixed first from the start row alone, then rows
            // are added only while every cell across that width is unlocked, so the result is a
            // full rectangle of unlocked cells. Example: from C4 with D4 and E4 unlocked, endCol
            // is E; if C5:E5 is unlocked and D6 is locked, endRow is 5 and the range is C4:E5.
            int endRow = startRow;
            int endCol = startCol;

            // First scan horizontally to find the maximum column extent
            endCol = ExpandRangeHorizontally(worksheet, usedRange, startRow, startCol);

            // Then scan vertically to find the maximum row extent
            endRow = ExpandRangeVertically(worksheet, usedRange, startRow, startCol, endCol);

            // Create range info and mark all cells as processed
            CreateUnlockedRange(worksheet, startRow, startCol, endRow, endCol, processedRanges, unlockedRanges);
        }

        /// <summary>
        /// Expands a cell range horizontally to find the maximum width of unlocked cells.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the cells.</param>
        /// <param name="usedRange">The used range boundary.</param>
        /// <param name="row">The row to expand horizontally.</param>
        /// <param name="startCol">The starting column position.</param>
        /// <returns>The ending column of the horizontal expansion.</returns>
        private static int ExpandRangeHorizontally(IWorksheet worksheet, 
                                                        IRange usedRange, 
                                                        int row, 
                                                        int startCol)
        {
            // The loop stops one column before LastColumn because it inspects col + 1, so the
            // result never passes the used range's last column; a locked or style-less neighbor
            // ends it. Example: starting at column 3 with columns 4 and 5 unlocked and column 6
            // locked returns 5.
            int endCol = startCol;
            for (int col = startCol; col < usedRange.LastColumn; col++)
            {
                var nextCell = worksheet.Range[row, col + 1];
                if (nextCell.CellStyle == null || nextCell.CellStyle.Locked)
                {
                    break;
                }
                endCol = col + 1;
            }
            return endCol;
        }

        /// <summary>
        /// Expands a cell range vertically to find the maximum height of unlocked cells.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the cells.</param>
        /// <param name="usedRange">The used range boundary.</param>
        /// <param name="startRow">The starting row position.</param>
        /// <param name="startCol">The starting column position.</param>
        /// <param name="endCol">The ending column boundary.</param>
        /// <returns>The ending row of the vertical expansion.</returns>
        private static int ExpandRangeVertically(IWorksheet worksheet,
                                                    IRange usedRange, 
                                                    int startRow, 
                                                    int startCol, 
                                                    int endCol)
        {
            // A row is added only if every cell from startCol to endCol in it is unlocked; the
            // first failing cell ends the whole expansion, and endRow never exceeds the used
            // range's last row.
            int endRow = startRow;
            bool canExpandVertically = true;
            
            while (canExpandVertically && endRow < usedRange.LastRow)
            {
                for (int col = startCol; col <= endCol; col++)
                {
                    var nextCell = worksheet.Range[endRow + 1, col];
                    if (nextCell.CellStyle == null || nextCell.CellStyle.Locked)
                    {
                        canExpandVertically = false;
                        break;
                    }
                }
                if (canExpandVertically)
                {
                    endRow++;
                }
            }
            
            return endRow;
        }

        /// <summary>
        /// Creates an UnlockedRange object from the specified cell boundaries and marks all cells as processed.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the cells.</param>
        /// <param name="startRow">The starting row of the range.</param>
        /// <param name="startCol">The starting column of the range.</param>
        /// <param name="endRow">The ending row of the range.</param>
        /// <param name="endCol">The ending column of the range.</param>
        /// <param name="processedRanges">Set of already processed cell addresses.</param>
        /// <param name="unlockedRanges">List to add the created range to.</param>
        private static void CreateUnlockedRange(IWorksheet worksheet, 
                                                    int startRow, 
                                                    int startCol, 
                                                    int endRow, 
                                                    int endCol, 
                                                    HashSet<string> processedRanges, 
                                                    List<UnlockedRange> unlockedRanges)
        {
            // Both corner addresses come from the worksheet indexer, so they use the same
            // AddressLocal form as the scan; a one-cell range is stored as a single address such
            // as B2, not B2:B2.
            var startCellAddress = worksheet.Range[startRow, startCol].AddressLocal;
            var endCellAddress = worksheet.Range[endRow, endCol].AddressLocal;
            var rangeAddress = startCellAddress == endCellAddress ? startCellAddress : $"{startCellAddress}:{endCellAddress}";

            // Mark all cells in this range as processed
            MarkRangeAsProcessed(worksheet, startRow, startCol, endRow, endCol, processedRanges);

            // Name uses the count before adding, so ranges are numbered Range_1, Range_2 and so on
            // in scan order; Id is a fresh GUID, so repeated loads of the same sheet give
            // different Ids.
            unlockedRanges.Add(new UnlockedRange
            {
                Id = Guid.NewGuid().ToString(),
                Name = $"Range_{unlockedRanges.Count + 1}",
                Value = rangeAddress
            });
        }

        /// <summary>
        /// Marks all cells within the specified range as processed to avoid duplicate processing.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the cells.</param>
        /// <param name="startRow">The starting row of the range.</param>
        /// <param name="startCol">The starting column of the range.</param>
        /// <param name="endRow">The ending row of the range.</param>
        /// <param name="endCol">The ending column of the range.</param>
        /// <param name="processedRanges">Set of already processed cell addresses.</param>
        private static void MarkRangeAsProcessed(IWorksheet worksheet, 
                                                int startRow, 
                                                int startCol, 
                                                int endRow, 
                                                int endCol, 
                                                HashSet<string> processedRanges)
        {
            // Every cell of the rectangle is recorded, not only its corners, because the scan
            // checks individual cell addresses against this set.
            for (int r = startRow; r <= endRow; r++)
            {
                for (int c = startCol; c <= endCol; c++)
                {
                    var cellInRange = worksheet.Range[r, c];
                    processedRanges.Add(cellInRange.AddressLocal);
                }
            }
        }

        /// <summary>
        /// Applies the unlocked ranges to the worksheet and ensures the rest is locked.
        /// </summary>
        /// <param name="worksheet">The worksheet to apply locking settings on.</param>
        /// <param name="unlockedRanges">The list of unlocked ranges.</param>
        private void ApplyUnlockedRanges(IWorksheet worksheet, List<UnlockedRange> unlockedRanges)
        {
            // Lock all cells first
            worksheet.UsedRange.CellStyle.Locked = true;
            
            // Unlock specified ranges
            foreach (var unlockedRange in unlockedRanges)
            {
                // Only the used range is locked first, and cells outside it keep their own Locked
                // value; locking comes before unlocking so the listed ranges end up unlocked where
                // they overlap it. An entry whose address fails the boundary check is skipped
                // without error and stays locked.
                if (RangeValidator.IsWithinWorksheetBoundaries(unlockedRange.Value,
                                                                worksheet,
                                                                out _,
                                                                _parent))
                {
                    // The stored address string is used directly as the range index, so it must be
                    // one XlsIO accepts, such as A1 or B2:D5.
                    worksheet.Range[unlockedRange.Value].CellStyle.Locked = false;
                }
            }
        }

        /// <summary>
        /// Handles selection behavior after protection is applied.
        /// </summary>
        /// <param name="worksheet">The worksheet instance.</param>
        /// <param name="settings">Protection settings applied.</param>
        /// <param name="unlockedRanges">User-defined unlocked ranges.</param>
        private async Task HandleSelectionAfterProtection(IWorksheet worksheet, 
                                                            ProtectionSettings settings,
                                                            List<UnlockedRange> unlockedRanges)
        {
            // When neither locked nor unlocked cells may be selected, the selection elements are
            // hidden and nothing else is sent.
            if (!settings.SelectLockedCells && !settings.SelectUnlockedCells)
            {
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.hideSelectionElements", _parent.DataId).ConfigureAwait(false);
                return;
            }
                
            if (settings.SelectUnlockedCells)
            {
                // Support multiple unlocked ranges
                string[] unlockedRangeValues = unlockedRanges.Select(r => r.Value).ToArray();
                // The full list of unlocked addresses goes to the browser together with the
                // current client options, so the client can confine selection to them.
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.storeUnlockedRanges", _parent.DataId, unlockedRangeValues, _parent.GetClientOption()).ConfigureAwait(false);

                if (unlockedRanges.Count > 0)
                {
                    // The active cell moves to the first range's top-left cell only if neither the
                    // current active cell nor any area of the current selection is editable;
                    // otherwise the user's position is kept. Example: with ranges B2:D5 and F1:F3
                    // and only A1 selected, the active cell moves to B2.
                    var firstCell = GetFirstCellFromRange(unlockedRanges.First().Value);
                    var initialActiveCell = _parent.GetActiveSheet().ActiveCell;
                    var initialSelectedRange = _parent.GetActiveSheet().SelectedRange;
                    bool isActiveCellInRange = IsActiveCellInUnlockedRange(initialActiveCell, unlockedRangeValues);
                    bool isInitialSelectionInRange = IsSelectedRangeMatchingUnlockedRanges(initialSelectedRange, unlockedRangeValues);

                    if (!isActiveCellInRange && !isInitialSelectionInRange)
                    {
                        await _parent.InvokeMethod("sfBlazor.Spreadsheet.setActiveCell", _parent.DataId, firstCell).ConfigureAwait(false);
                    }
                }
                else if (!settings.SelectLockedCells)
                {
                    // With no unlocked ranges and locked cells not selectable, selection is
                    // hidden; when SelectLockedCells is set, selection is left as it is.
                    var clientOption = _parent.GetClientOption();
                    await _parent.InvokeMethod("sfBlazor.Spreadsheet.hideSelectionElements", _parent.DataId, clientOption).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns the text before the first colon, so B2:D5 gives B2; a single address such as C3
        /// comes back unchanged, and null or empty gives an empty string.
        /// </summary>
        private static string GetFirstCellFromRange(string range)
        {
            if (string.IsNullOrEmpty(range))
            {
                return string.Empty;
            }
            
            if (!range.Contains(':', StringComparison.OrdinalIgnoreCase))
            {
                return range;
            }
            var parts = range.Split(':');
            return parts[0];
        }

        /// <summary>
        /// Checks if the current operation is allowed on a protected sheet.
        /// </summary>
        /// <param name="rangeAddress">Range to check.</param>
        /// <param name="showDialog">Shows dialog box when select protected cell.</param>
        /// <returns>True if operation is allowed.</returns>
        internal bool IsOperationAllowedOnProtectedsheet(string rangeAddress = null, bool showDialog = true, IWorksheet activeWorksheet = null)
        {
            // An unprotected sheet allows every operation, so no range lookup happens.
            var worksheet = activeWorksheet ?? _parent.ExcelLibrary.GetActiveWorksheet();
            if(!worksheet.IsPasswordProtected)
            {
                return true;
            }
            // Without an explicit address the active cell is checked; its indexes pass through
            // GetSwapRange before comparison.
            string activeCell = rangeAddress ?? _parent.GetActiveSheet().ActiveCell;
            var rangeIndexes = SpreadsheetUtils.GetSwapRange(SpreadsheetUtils.GetRangeIndexes(activeCell));

            // Ranges held by the protection dialog take priority; when it has none, the sheet is
            // scanned with LoadUnlockedRanges on every call.
            var unlockedRanges = SpreadsheetProtectionDialog.GetUnlockedRanges(_parent);
            var worksheetUnlockedRanges = (unlockedRanges != null && unlockedRanges.Count > 0) ? unlockedRanges : LoadUnlockedRanges(worksheet);

            // Check if cell is within any unlocked range
            bool isOperationAllow = worksheetUnlockedRanges.Any(unlockedRange =>
            {
                // The checked range must lie wholly inside one unlocked range: its indexes 0 and 1
                // must be at or after that range's first pair, and its indexes 2 and 3 at or
                // before its second pair. Example: C3:D4 fits inside B2:E10 and is allowed, but
                // against B2:C10 and D2:D10 it is refused even though the two together cover it.
                var unlockedRangeIndex = SpreadsheetUtils.GetRangeIndexes(unlockedRange.Value);
                bool isWithinUnlockedRange = rangeIndexes[0] >= unlockedRangeIndex[0] &&
                                           rangeIndexes[2] <= unlockedRangeIndex[2] &&
                                           rangeIndexes[1] >= unlockedRangeIndex[1] &&
                                           rangeIndexes[3] <= unlockedRangeIndex[3];

                return isWithinUnlockedRange;
            });

            if (!isOperationAllow && showDialog)
            {
                // The dialog request is the pair true and ProtectionError; it is raised only when
                // the check fails and showDialog is set, so calls passing false stay silent.
                Tuple<bool, string> args = new Tuple<bool, string>(true, "ProtectionError");
                _parent.EventAggregator.Notify("ShowValidationDialog", args);
            }
            return isOperationAllow;
        }

        /// <summary>
        /// Checks whether the current active cell is within or matches a user-defined unlocked range.
        /// </summary>
        /// <param name="activeCell">The currently active cell reference (e.g., "C2").</param>
        /// <param name="unlockedRanges">List of unlocked ranges (e.g., ["A1:D20", "E1:H10"]).</param>
        /// <returns>True if active cell is in unlocked range, otherwise false.</returns>
        private bool IsActiveCellInUnlockedRange(string activeCell, string[] unlockedRanges)
        {
            // Null or empty input returns false before the sheet is consulted. The array is only
            // tested for being empty; the actual check goes through
            // IsOperationAllowedOnProtectedsheet, which reads the dialog's ranges or scans the
            // sheet.
            if (string.IsNullOrEmpty(activeCell) || unlockedRanges == null || unlockedRanges.Length == 0)
            {
                return false;
            }
            var worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // An unprotected active sheet counts as editable everywhere.
            if(!worksheet.IsPasswordProtected)
            {
                return true;
            }
            // Passing false keeps the protection error dialog from appearing during this check.
            return IsOperationAllowedOnProtectedsheet(activeCell, false, worksheet);
        }

        /// <summary>
        /// Checks whether the current selected range matches or is entirely within any of the user-defined unlocked ranges.
        /// </summary>
        /// <param name="selectedRange">The selected range string (e.g., "C2:D3" or "C2 D3").</param>
        /// <param name="unlockedRanges">List of unlocked ranges defined by the user (e.g., ["A1:D20", "E1:H10"]).</param>
        /// <returns>True if selected range is exactly match an unlocked range., otherwise false.</returns>
        private bool IsSelectedRangeMatchingUnlockedRanges(string selectedRange, string[] unlockedRanges)
        {
            if (string.IsNullOrEmpty(selectedRange) || unlockedRanges == null || unlockedRanges.Length == 0)
            {
                return false;
            }
            var worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            if(!worksheet.IsPasswordProtected)
            {
                return true;
            }
            // A selection with several areas is split on spaces, for example C2:D3 E5 into C2:D3
            // and E5. A single area is enough for true if it matches a listed range exactly,
            // ignoring case, or fits inside an unlocked range.
            var selectedAddresses = selectedRange.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            foreach (var selectedAddress in selectedAddresses)
            {
                if (unlockedRanges.Contains(selectedAddress, StringComparer.OrdinalIgnoreCase) ||
                    IsOperationAllowedOnProtectedsheet(selectedAddress,false, worksheet))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the worksheet with the specified name or returns the first available worksheet.
        /// </summary>
        /// <param name="sheetName">Name of the worksheet to find.</param>
        /// <returns>The worksheet instance or null if not found.</returns>
        internal IWorksheet GetWorksheetByName(string sheetName)
        {
            // Names compare case-insensitively and the first match wins; when none matches the
            // result is null, with no fallback to another sheet.
            return _parent.WorkBook.Worksheets.FirstOrDefault(c => c.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Performs cleanup operations for the controller.
        /// </summary>
        internal void Dispose()
        {
            // After this the controller must not be used again: every instance method reads
            // _parent and would throw NullReferenceException.
            _parent = null;
        }
    }
}
