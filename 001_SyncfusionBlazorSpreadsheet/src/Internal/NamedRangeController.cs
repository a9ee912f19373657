/*
 * Keeps the spreadsheet's list of named ranges in step with the XlsIO workbook and the name box,
 * and moves the selection to a named range on request. The Process methods take the Name Manager's
 * deleted, updated and added entries, record each in the history module, and route them through
 * DeleteNamedRange and AddNamedRange. Those edit both the local NamedRanges collection and the
 * Excel library, then rebuild the name box. A name on another sheet is stored as pending, the
 * sheet is switched, and HandleSheetRenderComplete applies it after rendering.
 * IsSelectionInNamedRange does the reverse lookup from a selection to a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the controller class for handling named ranges.
    /// </summary>
    internal class NamedRangeController
    {
        /// <summary>
        /// Set when a selection is waiting for a sheet switch; HandleSheetRenderComplete applies
        /// the pending values below and then clears this flag.
        /// </summary>
        internal bool NamedRangeSelectionPending { get; set; }
        private SfSpreadsheet _parent;
        /// <summary>
        /// This field and the next two hold the range, active cell and name stored by
        /// SchedulePendingSelection. HandleSheetRenderComplete reads them once and then sets all
        /// three to null.
        /// </summary>
        private string pendingNamedRange { get; set; } = string.Empty;
        private string pendingActiveCell { get; set; } = string.Empty;
        private string activeName { get; set; } = string.Empty;
        /// <summary>
        /// Maps a sheet index (the parent's ActiveSheet value) to the name last selected on that
        /// sheet, so CheckLastSelectedNamedRange can report that name first while the selection
        /// still equals its range.
        /// </summary>
        private Dictionary<int, string> lastSelectedNamedRangeBySheet { get; set; } = new Dictionary<int, string>();
        /// <summary>
        /// Set by any Process method that receives entries, but only ProcessAddedRanges logs
        /// telemetry and clears it, so a change made by delete or update is logged when
        /// ProcessAddedRanges next runs.
        /// </summary>
        private bool IsRangeChanged { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedRangeController"/> class.
        /// </summary>
        /// <param name="spreadsheet">The spreadsheet instance.</param>
        internal NamedRangeController(SfSpreadsheet spreadsheet)
        {
            // Every method reaches the workbook, history and events through the parent, so a null
            // spreadsheet is rejected here rather than on first use.
            this._parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        /// <summary>
        /// Processes the deleted named ranges.
        /// </summary>
        /// <param name="deletedRanges">The list of deleted named ranges.</param>
        /// <param name="activeSheet">The active sheet.</param>
        /// <param name="sheetIndex">The index of the active sheet.</param>
        /// <param name="scrollTop">The scroll top value.</param>
        /// <param name="scrollLeft">The scroll left value.</param>
        /// <param name="currentSelectedRange">The current selected range.</param>
        internal void ProcessDeletedRanges(List<NamedRangeInfo> deletedRanges, Sheet activeSheet, int sheetIndex, double scrollTop, double scrollLeft, string currentSelectedRange)
        {
            if (deletedRanges != null && deletedRanges.Count > 0)
            {
                this.IsRangeChanged = true;
            }

            // Each deletion opens its own history transaction. The delete command is pushed before
            // the range is removed, capturing the sheet index, active cell, scroll position and
            // selection as they are now, and it is pushed whether or not DeleteNamedRange
            // succeeds.
            foreach (NamedRangeInfo namedRange in deletedRanges)
            {
                this._parent.HistoryManagerModule.BeginTransaction("Manage Named Ranges");
                this._parent.HistoryManagerModule.Push(new NamedRangeCommand(this._parent, "Delete", namedRange, null, sheetIndex, activeSheet.ActiveCell, scrollTop, scrollLeft, currentSelectedRange));
                this.DeleteNamedRange(namedRange, activeSheet);
            }
        }

        /// <summary>
        /// Processes the updated named ranges.
        /// </summary>
        /// <param name="updatedRanges">The list of updated named ranges.</param>
        /// <param name="activeSheet">The active sheet.</param>
        /// <param name="sheetIndex">The index of the active sheet.</param>
        /// <param name="scrollTop">The scroll top value.</param>
        /// <param name="scrollLeft">The scroll left value.</param>
        /// <param name="currentSelectedRange">The current selected range.</param>
        internal void ProcessUpdatedRanges(List<Tuple<NamedRangeInfo, NamedRangeInfo>> updatedRanges, Sheet activeSheet, int sheetIndex, double scrollTop, double scrollLeft, string currentSelectedRange)
        {
            if (updatedRanges != null && updatedRanges.Count > 0)
            {
                this.IsRangeChanged = true;
            }

            foreach (var updatedRange in updatedRanges)
            {
                NamedRangeInfo oldName = updatedRange.Item1;
                NamedRangeInfo newName = updatedRange.Item2;

                this._parent.HistoryManagerModule.BeginTransaction("Manage Named Ranges");
                this._parent.HistoryManagerModule.Push(new NamedRangeCommand(this._parent, "Update", oldName, newName, sheetIndex, activeSheet.ActiveCell, scrollTop, scrollLeft, currentSelectedRange));
                // The old entry is removed before the new one is added, so renaming or re-pointing
                // a name within the same scope does not trip the duplicate check in AddNamedRange;
                // the add result is not checked here.
                this.DeleteNamedRange(oldName, activeSheet);
                this.AddNamedRange(newName, activeSheet);
            }
        }

        /// <summary>
        /// Processes the added named ranges.
        /// </summary>
        /// <param name="addedRanges">The list of added named ranges.</param>
        /// <param name="activeSheet">The active sheet.</param>
        /// <param name="sheetIndex">The index of the active sheet.</param>
        /// <param name="scrollTop">The scroll top value.</param>
        /// <param name="scrollLeft">The scroll left value.</param>
        /// <param name="currentSelectedRange">The current selected range.</param>
        internal void ProcessAddedRanges(List<NamedRangeInfo> addedRanges, Sheet activeSheet, int sheetIndex, double scrollTop, double scrollLeft, string currentSelectedRange)
        {
            if (addedRanges != null && addedRanges.Count > 0)
            {
                this.IsRangeChanged = true;
            }

            foreach (NamedRangeInfo namedRange in addedRanges)
            {
                // History is recorded only for names that were actually added, so a blank or
                // duplicate entry leaves no undo step; unlike the delete and update paths, the
                // command is pushed after the change.
                if (this.AddNamedRange(namedRange, activeSheet))
                {
                    this._parent.HistoryManagerModule.BeginTransaction("Manage Named Ranges");
                    this._parent.HistoryManagerModule.Push(new NamedRangeCommand(this._parent, "Add", null, namedRange, sheetIndex, activeSheet.ActiveCell, scrollTop, scrollLeft, currentSelectedRange));
                }
            }

            // Telemetry is logged once per batch, covering flags set by earlier
            // ProcessDeletedRanges or ProcessUpdatedRanges calls too.
            if (this.IsRangeChanged)
            {
                SpreadsheetTelemetry.LogTelemetry(this._parent, true, "Name Manager");
                this.IsRangeChanged = false;
            }
        }

        /// <summary>
        /// Adds a named range to the spreadsheet.
        /// </summary>
        /// <param name="namedRange">The named range to add.</param>
        /// <param name="activeSheet">The active sheet of the spreadsheet.</param>
        /// <returns><c>true</c> if the named range is successfully added; otherwise, <c>false</c>.</returns>
        internal bool AddNamedRange(NamedRangeInfo namedRange, Sheet activeSheet)
        {
            // Blank names, blank ranges and names already present in the same scope are refused
            // before anything is changed.
            if (!this.ValidateNamedRange(namedRange.Name, namedRange.Range, namedRange.Scope))
            {
                return false;
            }

            return this.TryAddNamedRange(namedRange.Name, namedRange.Range, namedRange.Scope, namedRange.ActiveCell, activeSheet);
        }

        /// <summary>
        /// Attempts to add a named range to the spreadsheet.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        /// <param name="range">The range of the named range.</param>
        /// <param name="scope">The scope of the named range.</param>
        /// <param name="activeCellToUse">The active cell to use.</param>
        /// <param name="activeSheet">The active sheet of the spreadsheet.</param>
        /// <returns>True if the named range is added successfully; otherwise, false.</returns>
        private bool TryAddNamedRange(string name, string range, string scope, string activeCellToUse, Sheet activeSheet)
        {
            try
            {
                // Runs before the add, so if the current selection already equals the new range,
                // the IsNameRange flag is cleared.
                this.CheckAndResetNameRangeFlag(activeSheet, range);
                // The local collection stores the sheet-qualified address (A1:B2 on Sheet1 becomes
                // Sheet1!A1:B2), while the Excel library receives the range as given; the method
                // returns the library's result.
                string fullRange = NamedRangeController.CreateFullRangeAddress(range, activeSheet);
                this.AddNamedRangeToCollection(name, fullRange, scope, activeCellToUse);
                bool result = this._parent.ExcelLibrary.AddNamedRange(name, range, scope);
                // Rebuilding the name box after the library call makes the new name appear in the
                // list for the current sheet.
                this.UpdateNameBoxItems(activeSheet);
                return result;
            }
            catch (ArgumentException ex)
            {
                // Argument and invalid-operation failures from either step are reported through
                // TriggerActionFailure under the AddNamedRange action and turned into false; other
                // exception types propagate to the caller.
                this._parent.TriggerActionFailure(ex, "AddNamedRange");
                return false;
            }
            catch (InvalidOperationException ex)
            {
                this._parent.TriggerActionFailure(ex, "AddNamedRange");
                return false;
            }
        }

        /// <summary>
        /// Resets the <c>IsNameRange</c> flag when the current selection equals the given range.
        /// </summary>
        private void CheckAndResetNameRangeFlag(Sheet activeSheet, string range)
        {
            // The selection separates ranges with spaces, so they are turned into commas and
            // normalized before an exact, case-sensitive comparison with the range string.
            if (SfSpreadsheet.NormalizeMultipleRanges(activeSheet.SelectedRange.Replace(" ", ",", StringComparison.OrdinalIgnoreCase)) == range)
            {
                this._parent.IsNameRange = false;
            }
        }

        /// <summary>
        /// Adds the named range to the spreadsheet's NamedRanges collection.
        /// </summary>
        private void AddNamedRangeToCollection(string name, string fullRange, string scope, string activeCellToUse)
        {
            // ActiveCell is kept so that a later selection of this name can restore the same cell
            // instead of the first cell of the range.
            this._parent.NamedRanges.Add(new NamedRangeInfo { Name = name, Range = fullRange, Scope = scope, ActiveCell = activeCellToUse});
        }

        /// <summary>
        /// Deletes a named range from the spreadsheet.
        /// </summary>
        /// <param name="namedRange">The named range to delete.</param>
        /// <param name="activeSheet">The active sheet of the spreadsheet.</param>
        /// <returns>True if the named range was deleted successfully; otherwise, false.</returns>
        internal bool DeleteNamedRange(NamedRangeInfo namedRange, Sheet activeSheet)
        {
            if (namedRange == null || this._parent.NamedRanges == null)
            {
                return false;
            }

            // This lookup is exact and case-sensitive on both name and scope, whereas
            // IsNamedRangeDuplicate compares without regard to case.
            var existingRange = this._parent.NamedRanges.FirstOrDefault(nr => nr.Name == namedRange.Name && nr.Scope == namedRange.Scope);

            try
            {
                if (existingRange != null)
                {
                    this._parent.NamedRanges.Remove(existingRange);
                }

                // The library removal runs even when no local entry was found, so a name known
                // only to the workbook is still removed.
                this._parent.ExcelLibrary.RemoveNamedRangeFromExcel(namedRange.Name, namedRange.Scope);
                this.UpdateNameBoxItems(activeSheet);
                return true;
            }
            catch (ArgumentException ex)
            {
                // Failures are reported under the RemoveNamedRange action and returned as false;
                // the local entry may already have been removed by then.
                this._parent.TriggerActionFailure(ex, "RemoveNamedRange");
                return false;
            }
            catch (InvalidOperationException ex)
            {
                this._parent.TriggerActionFailure(ex, "RemoveNamedRange");
                return false;
            }
        }

        /// <summary>
        /// Validates the named range.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        /// <param name="range">The range of the named range.</param>
        /// <param name="scope">The scope of the named range.</param>
        /// <returns>True if the named range is valid; otherwise, false.</returns>
        private bool ValidateNamedRange(string name, string range, string scope)
        {
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(range))
            {
                return false;
            }

            // Example: with Sales scoped to Workbook, adding SALES to Workbook is refused because
            // names and scopes compare without case, while Sales scoped to Sheet1 is accepted
            // because the scope differs.
            return !this.IsNamedRangeDuplicate(name, scope);
        }

        /// <summary>
        /// Checks if a named range with the specified name already exists in the given scope.
        /// </summary>
        /// <param name="name">The name of the named range to check.</param>
        /// <param name="scope">The scope of the named range.</param>
        /// <returns>True if the named range already exists; otherwise, false.</returns>
        private bool IsNamedRangeDuplicate(string name, string scope)
        {
            return this._parent.NamedRanges.Any(nr => string.Equals(nr.Name, name, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(nr.Scope, scope, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Cleans range addresses by removing sheet names.
        /// </summary>
        /// <param name="range">The range address.</param>
        /// <returns>The cleaned range.</returns>
        internal static string CleanRangeAddress(string range)
        {
            // Null or empty input yields an empty string, so a missing range never equals a
            // non-empty selection.
            if (string.IsNullOrEmpty(range))
            {
                return string.Empty;
            }

            // Split multiple ranges by comma
            var ranges = range.Split(',').Select(r =>
            {
                // The last '!' of each part is used, so each part keeps only what follows its
                // sheet prefix: Sheet1!A1:B2,'My Sheet'!C3 becomes A1:B2,C3. A part with no '!' or
                // ending in '!' is kept unchanged, and spaces are not trimmed.
                int bangIndex = r.LastIndexOf('!');
                return bangIndex >= 0 && bangIndex < r.Length - 1
                    ? r.Substring(bangIndex + 1)
                    : r;
            });


            return string.Join(",", ranges);
        }

        /// <summary>
        /// Selects a named range by name.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        /// <param name="activeSheet">The active sheet.</param>
        /// <returns>True if the named range was found and selected; otherwise, false.</returns>
        internal bool SelectNamedRange(string name, Sheet activeSheet)
        {
            // FindNamedRange first looks for an exact-name entry whose scope is the active sheet,
            // or whose range prefix before '!' equals the active sheet name (compared with any
            // quotes still in it). Failing that, it takes the first entry with that name in any
            // scope. If no entry has the name, false is returned and the selection is unchanged.
            NamedRangeInfo namedRange = this.FindNamedRange(name, activeSheet.Name);
            if (namedRange == null)
            {
                return false;
            }

            return this.HandleNamedRangeSelection(namedRange, activeSheet);
        }

        /// <summary>
        /// Finds a named range by name and prioritizes sheet-scoped matches.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        /// <param name="activeSheetName">The active sheet name.</param>
        /// <returns>The found named range or null.</returns>
        internal NamedRangeInfo FindNamedRange(string name, string activeSheetName)
        {
            // Prioritize sheet-scoped name
            return this._parent.NamedRanges.FirstOrDefault(nr => nr.Name == name &&
                (nr.Scope == activeSheetName || activeSheetName == (nr.Range.Contains('!', StringComparison.OrdinalIgnoreCase) ?
                nr.Range.Split('!')[0] : nr.Scope))) ?? this._parent.NamedRanges.FirstOrDefault(nr => nr.Name == name);
        }

        /// <summary>
        /// Handles the selection of the named range.
        /// </summary>
        /// <param name="namedRange">The named range to handle.</param>
        /// <param name="activeSheet">The active sheet.</param>
        /// <returns>True if the selection is handled successfully.</returns>
        private bool HandleNamedRangeSelection(NamedRangeInfo namedRange, Sheet activeSheet)
        {
            // Starts as the active sheet and is replaced by DetermineIfSheetSwitchNeeded when the
            // name points to another sheet.
            var targetSheetName = activeSheet.Name;
            // Switch to the sheet only if scope is not "Workbook" and the sheet is different or range contains sheet name
            bool needsSheetSwitch = DetermineIfSheetSwitchNeeded(namedRange, activeSheet, ref targetSheetName);

            // The stored range may still carry its sheet prefix: ApplyRangeSelection passes it
            // through GetRangeAddressOnly, while the pending path stores it unchanged.
            string rangePart = namedRange.Range;
            string activeCell = DetermineActiveCellForSelection(namedRange, rangePart);

            if (needsSheetSwitch)
            {
                // The target sheet has not rendered yet, so the selection is deferred, and the
                // result reflects only whether a sheet with the target name exists.
                return this.SchedulePendingSelection(rangePart, activeCell, namedRange.Name, targetSheetName);
            }
            else
            {
                this.ApplyRangeSelection(activeSheet, rangePart, activeCell, namedRange.Name);
            }

            return true;
        }

        private static bool DetermineIfSheetSwitchNeeded(NamedRangeInfo namedRange, Sheet activeSheet, ref string targetSheetName)
        {
            // A sheet-scoped name always targets its scope sheet, even if its range names another
            // sheet; only Workbook names fall back to the prefix in the range.
            if (namedRange.Scope != "Workbook")
            {
                targetSheetName = namedRange.Scope;
                return targetSheetName != activeSheet.Name;
            }

            if (namedRange.Range.Contains('!', StringComparison.OrdinalIgnoreCase))
            {
                string[] rangeParts = namedRange.Range.Split('!');
                // Quotes are trimmed so that 'My Sheet'!A1 yields My Sheet to compare with
                // Sheet.Name; with several prefixed ranges, only the first prefix counts.
                targetSheetName = rangeParts[0].Trim('\'');
                return targetSheetName != activeSheet.Name;
            }

            // A Workbook name without a sheet prefix is selected on the active sheet.
            return false;
        }

        private static string DetermineActiveCellForSelection(NamedRangeInfo namedRange, string rangePart)
        {
            // A stored active cell wins; otherwise the first cell of the first range is derived.
            string? activeCell = namedRange.ActiveCell;
            if (string.IsNullOrEmpty(activeCell))
            {
                string cellPart = rangePart;
                int idx = rangePart.IndexOf('!', StringComparison.OrdinalIgnoreCase);
                if (idx >= 0)
                {
                    cellPart = rangePart.Substring(idx + 1).Trim();
                }
                // Example: 'Sheet 2'!B3:C4,E5 is cut after the first '!' to B3:C4,E5, then to
                // B3:C4, and finally to B3.
                activeCell = cellPart.Split(',')[0].Trim().Split(':')[0].Trim();
            }
            return activeCell;
        }

        private bool SchedulePendingSelection(string rangePart, string activeCell, string name, string targetSheetName)
        {
            // The pending values are stored before the sheet switch starts, so they are in place
            // when the new sheet reports that rendering is complete.
            this.NamedRangeSelectionPending = true;
            this.pendingNamedRange = rangePart ?? string.Empty;
            this.pendingActiveCell = activeCell ?? string.Empty;
            this.activeName = name ?? string.Empty;

            int targetIndex = this._parent.Spreadsheets.FindIndex(s => s.Name == targetSheetName);
            if (targetIndex >= 0)
            {
                // Setting ActiveSheet and raising RefreshTab, ContentStateChange and SheetChanged
                // switches the visible sheet; the stored selection waits for
                // HandleSheetRenderComplete.
                this._parent.RequestType = "Footer";
                this._parent.ActiveSheet = targetIndex;
                this._parent.EventAggregator.Notify("RefreshTab", targetIndex);
                this._parent.EventAggregator.Notify("ContentStateChange", targetSheetName);
                this._parent.EventAggregator.Notify("SheetChanged", targetIndex);
                return true;
            }
            // When no sheet has the target name, no switch happens and false is returned.
            return false;
        }

        private void ApplyRangeSelection(Sheet activeSheet, string rangePart, string activeCell, string name)
        {
            // The flag is cleared before the selection changes; UpdateNameBoxItems and
            // CheckAndResetNameRangeFlag clear it in the same way when a selection matches a name.
            this._parent.IsNameRange = false;
            activeSheet.SelectedRange = NameManagerContent.GetRangeAddressOnly(rangePart);
            activeSheet.ActiveCell = activeCell;
            // Remembering the name for this sheet index lets IsSelectionInNamedRange report this
            // exact name first, even if another name covers the same cells.
            this.lastSelectedNamedRangeBySheet[this._parent.ActiveSheet] = name;
            // The client call is started but its task is not awaited, so this method returns
            // before the browser has finished selecting.
            this._parent.InvokeMethod("sfBlazor.Spreadsheet.selectRange", new object[] { this._parent.DataId, this._parent.GetClientOption(), activeSheet.SelectedRange, activeCell, name }).GetAwaiter();
            // Sends the value of the new active cell, read from the Excel library's active
            // worksheet, to CellValueChanged listeners.
            this._parent.EventAggregator.Notify("CellValueChanged", this._parent.ExcelLibrary.GetActiveWorksheet()[activeSheet.ActiveCell].Value);
        }

        /// <summary>
        /// Updates the named range combo box items.
        /// </summary>
        /// <param name="currentSheet">The current sheet.</param>
        internal void UpdateNameBoxItems(Sheet currentSheet)
        {
            // The list is cleared and refilled before UpdateSelectionState and the refresh
            // notification, so listeners always see the finished list.
            this._parent.NameBoxItems.Clear();
            var sheetScopedNames = this.CollectSheetScopedNames(currentSheet);
            this.PopulateNameBoxItems(sheetScopedNames, currentSheet);
            this.UpdateSelectionState(currentSheet);
            this.NotifyNameBoxRefresh(currentSheet);
        }

        private HashSet<string> CollectSheetScopedNames(Sheet currentSheet)
        {
            // Only names are collected, compared exactly, so PopulateNameBoxItems can hide a
            // Workbook name that a sheet-scoped name with the same spelling shadows.
            return this._parent.NamedRanges
                .Where(nr => nr.Scope == currentSheet.Name)
                .Select(nr => nr.Name)
                .ToHashSet();
        }

        private void PopulateNameBoxItems(HashSet<string> sheetScopedNames, Sheet currentSheet)
        {
            // Example: with Total scoped to Workbook and to Sheet1, and Q1 scoped to Sheet2,
            // Sheet1 lists Total once and omits Q1. Names scoped to other sheets are never listed,
            // and items follow collection order.
            foreach (NamedRangeInfo namedRange in this._parent.NamedRanges)
            {
                if (namedRange.Scope == currentSheet.Name)
                {
                    this._parent.NameBoxItems.Add(namedRange.Name);
                }
                else if (namedRange.Scope == "Workbook" && !sheetScopedNames.Contains(namedRange.Name))
                {
                    this._parent.NameBoxItems.Add(namedRange.Name);
                }
            }
        }

        private void UpdateSelectionState(Sheet currentSheet)
        {
            // When the current selection equals a named range, IsNameRange is cleared; otherwise
            // the flag is left as it was.
            if (this.IsSelectionInNamedRange(currentSheet.SelectedRange, currentSheet, out _))
            {
                this._parent.IsNameRange = false;
            }
        }

        /// <summary>
        /// Loads named ranges from XlsIO names.
        /// </summary>
        internal void LoadNamedRanges()
        {
            // Replaces rather than merges, so entries added earlier, including their stored active
            // cells, are dropped.
            this._parent.NamedRanges.Clear();
            foreach (IName name in this._parent.WorkBook.Names)
            {
                NameImpl nameImpl = name as NameImpl;
                if (nameImpl != null && nameImpl.m_isTableName == nameImpl.m_isTableNamedRange)
                {
                    // Names whose RefersToRange or its address is null are skipped, so only names
                    // that resolve to a cell range are listed.
                    if (name.RefersToRange?.Address != null)
                    {
                        // Loaded entries get no ActiveCell, so selecting one later uses the first
                        // cell of its range.
                        this._parent.NamedRanges.Add(new NamedRangeInfo
                        {
                            Name = name.Name,
                            Range = name.RefersToRange.Address,
                            Scope = name.Scope
                        });
                    }
                }
            }

            // Update NameBox after loading named ranges
            this.UpdateNameBoxItems(this._parent.GetActiveSheet());
        }

        private void NotifyNameBoxRefresh(Sheet currentSheet)
        {
            // After the refresh notice, the value of the active cell is sent again, read from the
            // Excel library's active worksheet.
            this._parent.EventAggregator.Notify("RefreshNameBoxCombo", null);
            this._parent.EventAggregator.Notify("CellValueChanged", this._parent.ExcelLibrary.GetActiveWorksheet()[currentSheet.ActiveCell].Value);
        }

        /// <summary>
        /// Checks if the range has data.
        /// </summary>
        /// <param name="rangeString">The range string.</param>
        /// <param name="scope">The scope of the named range.</param>
        /// <returns>True if the range has data; otherwise, false.</returns>
        internal bool RangeHasData(string rangeString, string scope)
        {
            // Every comma-separated part must hold at least one cell with non-empty DisplayText;
            // the first part without any makes the whole check false.
            string[] namedRanges = rangeString.Split(',');
            // Workbook names are checked against the Excel library's active worksheet.
            // Sheet-scoped names are checked against the worksheet whose name equals the scope
            // exactly, and a missing sheet gives false.
            IWorksheet sheet = scope == "Workbook" ? this._parent.ExcelLibrary.GetActiveWorksheet() : this._parent.WorkBook.Worksheets.FirstOrDefault(ws => ws.Name == scope);
            if (sheet == null)
            {
                return false;
            }

            foreach (string namedRange in namedRanges)
            {
                // Each part is trimmed and then resolved on the chosen sheet.
                string trimmedRange = namedRange.Trim();
                IRange range = sheet.Range[trimmedRange];
                bool hasData = false;
                foreach (IRange cell in range.Cells)
                {
                    if (cell.DisplayText != null && !string.IsNullOrEmpty(cell.DisplayText.ToString()))
                    {
                        hasData = true;
                        break;
                    }
                }
                // Example: for A1:A3,C1 with A1:A3 empty, no cell has text, so false is returned
                // without looking at C1.
                if (!hasData)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shows the no data error.
        /// </summary>
        internal void ShowNoDataError()
        {
            // The true flag and the NoDataInRange key are passed together to ShowValidationDialog
            // listeners.
            Tuple<bool, string> errorMessage = new Tuple<bool, string>(true, "NoDataInRange");
            this._parent.EventAggregator.Notify("ShowValidationDialog", errorMessage);
        }

        /// <summary>
        /// Handles sheet render complete event.
        /// </summary>
        /// <param name="activeSheet">The active sheet.</param>
        internal async Task HandleSheetRenderComplete(Sheet activeSheet)
        {
            // Does nothing unless SchedulePendingSelection left a selection waiting.
            if (this.NamedRangeSelectionPending)
            {
                // The flag is cleared before the await, so another render completing during the
                // client call does not apply the same selection again.
                this.NamedRangeSelectionPending = false;
                this._parent.IsNameRange = false;
                activeSheet.SelectedRange = NameManagerContent.GetRangeAddressOnly(this.pendingNamedRange);
                activeSheet.ActiveCell = this.pendingActiveCell;
                // As in ApplyRangeSelection, the range address without its sheet prefix goes to
                // the client, but here the call is awaited; this path does not record the name in
                // lastSelectedNamedRangeBySheet.
                await this._parent.InvokeMethod("sfBlazor.Spreadsheet.selectRange", new object[] { this._parent.DataId, this._parent.GetClientOption(), activeSheet.SelectedRange, this.pendingActiveCell!, this.activeName! })!.ConfigureAwait(false);
                // Resetting the stored values after the client call means each pending selection
                // is used only once.
                this.activeName = null!;
                this.pendingNamedRange = null!;
                this.pendingActiveCell = null!;
            }
        }

        /// <summary>
        /// Checks if the selection is within a named range.
        /// </summary>
        internal bool IsSelectionInNamedRange(string selectedRange, Sheet currentSheet, out string matchingRangeName)
        {
            // Stays null on every path that returns false.
            matchingRangeName = null;

            if (string.IsNullOrEmpty(selectedRange))
            {
                return false;
            }

            string normalizedSelectedRange = NormalizeSelectedRange(selectedRange);

            // The order decides which name wins when several share a range: first the name last
            // chosen on this sheet, then the name box value, then the first match in collection
            // order.
            if (CheckLastSelectedNamedRange(normalizedSelectedRange, currentSheet, out matchingRangeName))
            {
                return true;
            }

            if (CheckComboBoxNamedRange(normalizedSelectedRange, currentSheet, out matchingRangeName))
            {
                return true;
            }

            return CheckAllNamedRanges(normalizedSelectedRange, currentSheet, out matchingRangeName);
        }

        private static string NormalizeSelectedRange(string selectedRange)
        {
            // Normalizes first and then turns spaces into commas, the reverse order of
            // CheckAndResetNameRangeFlag.
            return SfSpreadsheet.NormalizeMultipleRanges(selectedRange).Replace(" ", ",", StringComparison.OrdinalIgnoreCase);
        }

        private bool CheckLastSelectedNamedRange(string normalizedSelectedRange, Sheet currentSheet, out string matchingRangeName)
        {
            matchingRangeName = null;
            if (this.lastSelectedNamedRangeBySheet.TryGetValue(this._parent.ActiveSheet, out string lastSelectedName) && !string.IsNullOrEmpty(lastSelectedName))
            {
                // The name is looked up in any scope. The sheet prefix is removed only when
                // present, and the comparison is exact, so A1:B2 matches Sheet1!A1:B2 but not
                // a1:b2.
                var namedRange = this._parent.NamedRanges.FirstOrDefault(nr => nr.Name == lastSelectedName);
                if (namedRange != null)
                {
                    string rangeAddress = namedRange.Range;
                    if (rangeAddress?.Contains('!', StringComparison.OrdinalIgnoreCase) == true)
                    {
                        rangeAddress = CleanRangeAddress(rangeAddress);
                    }

                    if (normalizedSelectedRange == rangeAddress)
                    {
                        matchingRangeName = lastSelectedName;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool CheckComboBoxNamedRange(string normalizedSelectedRange, Sheet currentSheet, out string matchingRangeName)
        {
            matchingRangeName = null;
            // The name box value counts only if it is one of the names currently listed, which
            // leaves out names scoped to other sheets.
            if (!string.IsNullOrEmpty(this._parent.ComboBoxVal) && this._parent.NameBoxItems.Contains(this._parent.ComboBoxVal))
            {
                var namedRange = this._parent.NamedRanges.FirstOrDefault(nr => nr.Name == this._parent.ComboBoxVal);
                if (namedRange != null)
                {
                    string rangeAddress = namedRange.Range;
                    // An entry whose prefix names another sheet is skipped; an unprefixed range is
                    // treated as belonging to the current sheet.
                    string namedRangeSheetName = ExtractSheetNameFromRange(rangeAddress);

                    // Match only if the range has no sheet name or its sheet is the current sheet
                    if (namedRangeSheetName == null || namedRangeSheetName == currentSheet.Name)
                    {
                        string cleanedNamedRange = CleanRangeAddress(rangeAddress);
                        if (normalizedSelectedRange == cleanedNamedRange)
                        {
                            matchingRangeName = this._parent.ComboBoxVal;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool CheckAllNamedRanges(string normalizedSelectedRange, Sheet currentSheet, out string matchingRangeName)
        {
            matchingRangeName = null;
            foreach (var namedRange in this._parent.NamedRanges)
            {
                string rangeAddress = namedRange.Range;
                string namedRangeSheetName = ExtractSheetNameFromRange(rangeAddress);

                // Match only if the range has no sheet name or its sheet is the current sheet
                if (namedRangeSheetName == null || namedRangeSheetName == currentSheet.Name)
                {
                    // For workbook-scoped names, match regardless of sheet
                    // For sheet-scoped names, only match if the scope is the current sheet
                    if (namedRange.Scope == "Workbook" || namedRange.Scope == currentSheet.Name)
                    {
                        // The first entry in collection order whose cleaned address equals the
                        // selection is reported.
                        string cleanedNamedRange = CleanRangeAddress(rangeAddress);
                        if (normalizedSelectedRange == cleanedNamedRange)
                        {
                            matchingRangeName = namedRange.Name;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static string ExtractSheetNameFromRange(string rangeAddress)
        {
            if (rangeAddress != null && rangeAddress.Contains('!', StringComparison.OrdinalIgnoreCase))
            {
                // Cuts at the first '!' and trims quotes: 'My Sheet'!A1,B2 gives My Sheet. A range
                // without '!' gives null, which callers treat as the current sheet.
                return rangeAddress.Substring(0, rangeAddress.IndexOf('!', StringComparison.OrdinalIgnoreCase)).Trim('\'');
            }
            return null;
        }

        /// <summary>
        /// Determines the active cell for a named range.
        /// </summary>
        internal static string DetermineActiveCell(string range, string currentActiveCell)
        {
            // Keeps the current active cell when it lies inside any part; otherwise returns the
            // first cell of the first part. Example: for A1:B2, D4, the cell D4 is kept, while Z9
            // gives A1.
            List<string> cellRanges = range.Split(',').Select(r => r.Trim()).ToList();
            foreach (string currentRange in cellRanges)
            {
                if (SpreadsheetUtils.IsCellInRange(currentActiveCell, currentRange))
                {
                    return currentActiveCell;
                }
            }
            return cellRanges[0].Split(':')[0];
        }

        /// <summary>
        /// Creates a full range address with sheet name.
        /// </summary>
        internal static string CreateFullRangeAddress(string range, Sheet activeSheet)
        {
            // An already qualified range is returned unchanged. Otherwise the sheet name is
            // prefixed, quoted only when it contains a space: A1:B2 gives Sheet1!A1:B2 or 'My
            // Sheet'!A1:B2. Only the start of the string gets a prefix, so A1,C3 becomes
            // Sheet1!A1,C3.
            return range.Contains('!', StringComparison.OrdinalIgnoreCase) 
                ? range 
                : (activeSheet.Name.Contains(' ', StringComparison.OrdinalIgnoreCase) 
                    ? "'" + activeSheet.Name + "'" 
                    : activeSheet.Name) + "!" + range;
        }

        internal void Dispose()
        {
            // Drops the per-sheet memory and the parent reference, so methods that use the parent
            // cannot run after this.
            this.lastSelectedNamedRangeBySheet?.Clear();
            this.lastSelectedNamedRangeBySheet = null;
            this._parent = null;
        }
    }
}
