/*
 * Builds and runs the spreadsheet's right-click menu in two phases. Before the menu opens,
 * ProcessMenuItems reads the active sheet's selection, the click target (Header, Content or
 * Footer), whether the clicked cell has a hyperlink, and the protection state. It then appends
 * item texts to the caller's hiddenItems and disabledItems lists, with ShouldHideItem and
 * EnsureDisabledStatus deciding per item and the protection helpers adding more disabled texts
 * afterwards. After a click, ProcessMenuItemClick turns the item Id back into a locale-independent
 * key and sends it to footer, dialog, clipboard, sort, filter, insert or protection code on the
 * parent spreadsheet. All state is read and changed through that parent; the controller keeps none
 * of its own.
 */
using Syncfusion.Blazor.Navigations;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class ContextMenuController : IDisposable
    {
        /// <summary>
        /// The owning spreadsheet component; the active sheet, selection, clipboard state, feature
        /// flags and workbook are all read through it. Disposing this controller drops the
        /// reference; the spreadsheet itself is left to its own disposal.
        /// </summary>
        private SfSpreadsheet _parent;
        /// <summary>
        /// Supplies localized item texts; the hiding and protection rules compare each item's Text
        /// against these, so they only match items whose texts came from the same localizer.
        /// </summary>
        private readonly ISyncfusionStringLocalizer _localizer;
 
        /// <summary>
        /// Both arguments are required; null for either throws ArgumentNullException.
        /// </summary>
        internal ContextMenuController(SfSpreadsheet spreadsheet, ISyncfusionStringLocalizer localizer)
        {
            _parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
            _localizer = localizer ?? throw new ArgumentNullException(nameof(localizer));
        }

        /// <summary>
        /// Dispatches a clicked item by its key, not its localized text. targetRowData identifies
        /// the clicked cell (RowIndex and a zero-based CellIndex) and is passed on to the hyperlink
        /// and filter actions. Keys that match no case do nothing.
        /// </summary>
        internal async Task ProcessMenuItemClick(MenuEventArgs<MenuItem> args, RowInfo targetRowData, int sheetIndex)
        {
            string item = GetKeyFromId(args.Item.Id.ToString());
            IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // These actions change content, hyperlinks, filters or protection; when one runs while
            // a cut or copy is pending, the client-side copy indicator is cleared before the
            // action runs.
            HashSet<string> resetClipboardItems = new HashSet<string> { "Hyperlink", "Remove Hyperlink", "Edit Hyperlink", "sort_asc", "sort_desc", "Clear Content", "Protect Sheet", "Unprotect Sheet", "reapplyfilter", "clearfilter", "filtercellvalue" };
            HashSet<string> clipboardStates = new HashSet<string> { "Copy", "Cut", "CopyPaste" };
            if (resetClipboardItems.Contains(item) && clipboardStates.Contains(_parent.ClipboardState))
            {
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.clearCopyIndicator", _parent.DataId).ConfigureAwait(false);
            }
            switch (item)
            {
                // Sheet-tab actions are not carried out here; they are sent as
                // FooterComponentUpdate notifications carrying the action name.
                case "Insert":
                    NotifyFooterUpdate("Insert");
                    break;
                case "Delete":
                    // Delete is not applied directly; it raises the validation dialog with the
                    // "Delete" message.
                    _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "Delete"));
                    break;               
                case "Hide":
                    NotifyFooterUpdate("Hide");
                    break;
                case "Duplicate":
                    NotifyFooterUpdate("Duplicate");
                    break;
                case "Rename":
                    NotifyFooterUpdate("Rename");
                    break;
                case "Move Left":
                    // Moves the active sheet one position toward the start; EnsureDisabledStatus
                    // disables this entry at index 0.
                    await _parent.InsertModule.MoveSheet(_parent.ActiveSheet - 1).ConfigureAwait(false);
                    break;
                case "Move Right":
                    // Moves the active sheet one position toward the end; EnsureDisabledStatus
                    // disables this entry at the last index.
                    await _parent.InsertModule.MoveSheet(_parent.ActiveSheet + 1).ConfigureAwait(false);
                    break;
                case "Hyperlink":
                    // The first array element separates the two dialog uses: false here for adding
                    // a link, true for Edit Hyperlink.
                    _parent.EventAggregator.Notify("HyperlinkDialogOpen", new object[] { false, targetRowData });
                    break;
                case "Open Hyperlink":
                    _parent.HyperlinkController.HandleOpenHyperlinkAsync(targetRowData);
                    break;
                case "Remove Hyperlink":
                    _parent.HyperlinkController.RemoveHyperlink(null, null);
                    break;
                case "Edit Hyperlink":
                    _parent.EventAggregator.Notify("HyperlinkDialogOpen", new object[] { true, targetRowData });
                    break;
                case "Cut":
                    await _parent.ClipboardController.ClipboardAction("Cut").ConfigureAwait(false);
                    break;
                case "Copy":
                    await _parent.ClipboardController.ClipboardAction("Copy").ConfigureAwait(false);
                    break;
                case "Paste":
                    await _parent.ClipboardController.ClipboardAction("Paste").ConfigureAwait(false);
                    break;
                case "sort_desc":
                case "sort_asc":
                    // Both sort keys share one case; only "sort_asc" gives ascending, the other
                    // key descending.
                    SortDirection sortOrder = item == "sort_asc" ? SortDirection.Ascending : SortDirection.Descending;
                    await HandleSorting(sortOrder).ConfigureAwait(false);
                    break;
                case "Clear Content":
                    _parent.ClearController.ApplyClear(ClearOperationType.ClearContents);
                    break;
                case "Insert Left":
                case "Insert Right":
                    await InsertColumnsAsync(item).ConfigureAwait(false);
                    break;
                case "Insert Rows Above":
                case "Insert Rows Below":
                    await InsertRowsAsync(item).ConfigureAwait(false);
                    break;
                case "Protect Sheet":
                    await HandleProtectSheetAsync(worksheet).ConfigureAwait(false);
                    break;
                case "Unprotect Sheet":
                    await HandleUnprotectSheetAsync(worksheet).ConfigureAwait(false);
                    break;
                case "reapplyfilter":
                    await _parent.ReapplyFiltersAsync().ConfigureAwait(false);
                    break;
                case "clearfilter":
                    // CellIndex is zero-based while the filter call takes a one-based column, so a
                    // click in the first column (CellIndex 0) clears the filter on column 1.
                    await _parent.ClearFilterAsync(targetRowData.CellIndex + 1).ConfigureAwait(false);
                    break;    
                case "filtercellvalue":
                    await ApplyFilterByCellValueAsync(worksheet).ConfigureAwait(false);
                    break;                 
            }
        }

        /// <summary>
        /// Filters by the active cell's displayed value. Two guards show a validation dialog and
        /// stop: a selection of several ranges ("Filter"), and a selection starting below the last
        /// used row or right of the last used column ("FilterRange"). Example: the used range ends
        /// at row 10 and the selection starts at row 12, so 12 &gt; 10 and the FilterRange message
        /// appears.
        /// </summary>
        private async Task ApplyFilterByCellValueAsync(IWorksheet worksheet)
        {
            var sheet = _parent.GetActiveSheet();
            if(SpreadsheetUtils.IsMultiRange(sheet.SelectedRange))
            {
                var activecellExceptionMessageArgs = new Tuple<bool, string>(true, "Filter");
                _parent.EventAggregator.Notify("ShowValidationDialog", activecellExceptionMessageArgs);
                return;
            }
            // GetRangeIndexes gives the row at index 0 and the column at index 1; these are
            // compared with UsedRange's last row and last column.
            var range = SpreadsheetUtils.GetRangeIndexes(sheet.SelectedRange);
            if (range[0] > worksheet.UsedRange.LastRow || range[1] > worksheet.UsedRange.LastColumn)
            {
                var activecellExceptionMessageArgs = new Tuple<bool, string>(true, "FilterRange");
                _parent.EventAggregator.Notify("ShowValidationDialog", activecellExceptionMessageArgs);
                return;
            }
            // DisplayText is the formatted text XlsIO shows for the cell, so the filter matches
            // what the user sees; the null-conditional leaves cellValue null when the indexer
            // yields nothing.
            var cellValue = worksheet[sheet.ActiveCell]?.DisplayText;
            // FilterByCellValueAsync receives the active cell address, not a column number.
            var columnName = sheet.ActiveCell;
            await _parent.FilterByCellValueAsync(columnName, cellValue).ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing unless the sheet is password protected. After the action-begin hook, it
        /// tries to unprotect with string.Empty, then logs telemetry, updates the client, resets
        /// the protection settings and fires the complete event. If any step throws
        /// ArgumentException, UnauthorizedAccessException or InvalidOperationException, the
        /// unprotect dialog opens instead.
        /// </summary>
        private async Task HandleUnprotectSheetAsync(IWorksheet worksheet)
        {
            if (worksheet.IsPasswordProtected)
            {
                try
                {
                    // A false return from the action-begin event cancels the whole operation
                    // before the worksheet is touched.
                    if (!_parent.TriggerActionBegin("UnprotectSheet"))
                        return;
                    worksheet.Unprotect(string.Empty);
                    SpreadsheetTelemetry.LogTelemetry(_parent, true, "Protection");

                    // Runs only after Unprotect has returned, so a failed attempt never re-enables
                    // selection on the client.
                    await UnprotectWorksheetAsync().ConfigureAwait(false);
                    _parent.EventAggregator.Notify("ResetProtectionSettings", null);

                    _parent.TriggerActionComplete("UnprotectSheet");
                }
                catch (ArgumentException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectDialog", null);
                }
                catch (UnauthorizedAccessException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectDialog", null);
                }
                catch (InvalidOperationException)
                {
                    _parent.EventAggregator.Notify("ShowUnprotectDialog", null);
                }
            }
        }

        /// <summary>
        /// Puts the client back into the unprotected state: it announces a content-state change,
        /// allows selecting any cell again in the client options, shows the selection elements
        /// through JS interop, and finally refreshes the content.
        /// </summary>
        private async Task UnprotectWorksheetAsync()
        {
            _parent.EventAggregator.Notify("ContentStateChange", "Unprotect");
            var option = _parent.GetClientOption();
            option.isSelectionAllowed = true;
            option.selectUnlockedCellsOnly = false;
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.showSelectionElements", _parent.DataId, option).ConfigureAwait(false);
            _parent.EventAggregator.Notify("ContentRefresh", null);
        }

        /// <summary>
        /// One menu entry serves both directions: a password-protected sheet opens the unprotect
        /// dialog, an unprotected one the protection dialog.
        /// </summary>
        private async Task HandleProtectSheetAsync(IWorksheet worksheet)
        {
            if (worksheet.IsPasswordProtected)
            {
                _parent.EventAggregator.Notify("ShowUnprotectDialog", null);
            }
            else
            {
                _parent.EventAggregator.Notify("ShowProtectionDialog", null);
            }
        }

        /// <summary>
        /// Inserts as many rows as are selected, next to the selection. For Above the index is one
        /// less than the first selected row; for Below it is the last selected row. Example: with
        /// rows 3 to 5 selected, Above gives index 2 and Below gives index 5, with count 3 in both
        /// cases. The index list needs at least one entry.
        /// </summary>
        private async Task InsertRowsAsync(string item)
        {
            string range = _parent.Spreadsheets[_parent.ActiveSheet].SelectedRange;
            bool isInsertAbove = item == "Insert Rows Above";
            List<int> selectedRowsIndexes = _parent.RowManagementController.GetSelectedRowsIndexes(range);
            int index = isInsertAbove ? selectedRowsIndexes[0] - 1 : selectedRowsIndexes[selectedRowsIndexes.Count - 1];
            int count = selectedRowsIndexes.Count;
            RowPosition rowPosition = isInsertAbove ? RowPosition.Above : RowPosition.Below;
            Sheet sheet = _parent.GetActiveSheet();
            // The sheet's Index is set to its position before the call, so the row controller gets
            // the sheet together with its index.
            sheet.Index = _parent.ActiveSheet;
            await _parent.RowManagementController.InsertingRowAsync(index, count, sheet, rowPosition).ConfigureAwait(false);
        }

        /// <summary>
        /// Same pattern for columns: Left uses the first selected column minus one, Right uses the
        /// last, and count is the number of selected columns. For example, columns 2 to 4 give
        /// index 1 or 4, with count 3.
        /// </summary>
        private async Task InsertColumnsAsync(string item)
        {
            string range = _parent.Spreadsheets[_parent.ActiveSheet].SelectedRange;
            bool isInsertLeft = item == "Insert Left";
            List<int> selectedColumnIndexes = _parent.ColumnManagementController.GetSelectedColumnIndexes(range);
            int index = isInsertLeft ? selectedColumnIndexes[0] - 1 : selectedColumnIndexes[selectedColumnIndexes.Count - 1];
            int count = selectedColumnIndexes.Count;
            ColumnPosition columnPosition = isInsertLeft ? ColumnPosition.Left : ColumnPosition.Right;
            Sheet sheet = _parent.GetActiveSheet();
            sheet.Index = _parent.ActiveSheet;
            await _parent.ColumnManagementController.InsertingColumnAsync(index, count, sheet, columnPosition).ConfigureAwait(false);
        }

        private async Task HandleSorting(SortDirection sortOrder)
        {
            await _parent.SortController.ApplySorting(sortOrder).ConfigureAwait(false);
        }

        private void NotifyFooterUpdate(string action)
        {
            _parent.EventAggregator.Notify("FooterComponentUpdate", action);
        }

        /// <summary>
        /// Removes every occurrence of the spreadsheet ID followed by "_cmenu_", using ordinal
        /// comparison, leaving the key the switches use. For example, ID "ss" and Id
        /// "ss_cmenu_Copy" give "Copy".
        /// </summary>
        internal string GetKeyFromId(string id)
        {
            return id.Replace(_parent.ID + "_cmenu_", "", StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true when every space-separated range ends in the sheet's last column, which
        /// counts as a whole-row selection. A range covering the whole sheet (starting at row 1 and
        /// ending in the last row and column) returns false. The start column is not checked. An
        /// empty selection skips the loop and gives true.
        /// </summary>
        internal bool IsRowSelected()
        {
            string[] multipleRanges = _parent.GetActiveSheet().SelectedRange.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            foreach (string range in multipleRanges)
            {
                string[] rangeParts = range.Split(':');
                int[] startPos = SpreadsheetUtils.GetRangeIndexes(rangeParts[0]);
                // An entry without ':' is a single cell, so it is used as both start and end.
                int[] endPos = SpreadsheetUtils.GetRangeIndexes(rangeParts.Length > 1 ? rangeParts[1] : rangeParts[0]);

                if (endPos[1] != _parent.GetActiveSheet().ColumnCount ||
                    (startPos[0] == 1 && endPos[1] == _parent.GetActiveSheet().ColumnCount && endPos[0] == _parent.GetActiveSheet().RowCount))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Mirror of IsRowSelected: each range must end in the sheet's last row to count as a
        /// whole-column selection, and a range covering the full sheet from column 1 returns false.
        /// </summary>
        internal bool IsColumnSelected()
        {
            string[] multipleRanges = _parent.GetActiveSheet().SelectedRange.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            foreach (string range in multipleRanges)
            {
                string[] rangeParts = range.Split(':');
                int[] startPos = SpreadsheetUtils.GetRangeIndexes(rangeParts[0]);
                int[] endPos = SpreadsheetUtils.GetRangeIndexes(rangeParts.Length > 1 ? rangeParts[1] : rangeParts[0]);

                if (endPos[0] != _parent.GetActiveSheet().RowCount ||
                    (startPos[1] == 1 && endPos[0] == _parent.GetActiveSheet().RowCount && endPos[1] == _parent.GetActiveSheet().ColumnCount))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Matches the three items that apply only to a cell that already has a hyperlink: edit,
        /// open and remove.
        /// </summary>
        internal bool IsHyperlinkItem(string text)
        {
            return text == _localizer.GetText(SpreadsheetLocaleKeys.EditHyperlink) ||
                   text == _localizer.GetText(SpreadsheetLocaleKeys.OpenHyperlink) ||
                   text == _localizer.GetText(SpreadsheetLocaleKeys.RemoveHyperlink);
        }
   
        /// <summary>
        /// Fills the caller's lists in place, recording items by their localized Text.
        /// contextMenuItemCollections must contain "disabledItems", "hiddenItems", "headerItems",
        /// "contentItems" and "footerItems", or the dictionary lookup throws. Per-item rules run
        /// first; the sheet and workbook protection passes then only add more disabled texts.
        /// </summary>
        internal void ProcessMenuItems(List<MenuItem> menuItems, List<string> allDefaultItems, Dictionary<string, List<string>> contextMenuItemCollections, string contextMenuTarget, bool isWorkbookProtected, RowInfo targetRowData, int sheetIndex)
        {
            var disabledItems = contextMenuItemCollections["disabledItems"];
            var hiddenItems = contextMenuItemCollections["hiddenItems"];
            bool isColumnSelected = IsColumnSelected();
            bool isRowSelected = IsRowSelected();
            bool isMultipleRange = _parent.GetActiveSheet().SelectedRange.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length > 1;
            bool isInFooter = contextMenuTarget == "Footer";
            bool isInHeader = contextMenuTarget == "Header";
            bool isWorksheetProtected = _parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected;
            // Reads the worksheet at RowIndex and CellIndex + 1, converting the zero-based cell
            // index. The check is skipped in the footer and when RowIndex is 0 or less or
            // CellIndex is negative.
            bool isHyperlink = !isInFooter && targetRowData.RowIndex > 0 && targetRowData.CellIndex >= 0 &&
                               _parent.ExcelLibrary.GetActiveWorksheet()[targetRowData.RowIndex, targetRowData.CellIndex + 1].Hyperlinks.Count > 0;
            bool isActiveCellLocked = false;
            // Whether the active cell is locked matters only on a protected sheet outside the
            // header and footer; elsewhere it stays false.
            if (isWorksheetProtected && !isInFooter && !isInHeader)
            {
                string activeCellAddress = _parent.GetActiveSheet().ActiveCell;
                isActiveCellLocked = _parent.ExcelLibrary.GetActiveWorksheet()[activeCellAddress].CellStyle.Locked;
            }
            // Settings are read only for a protected sheet; the null case is never used because
            // the protection pass below requires both conditions.
            ProtectionSettings protectionSettings = isWorksheetProtected ? SpreadsheetUtils.GetCurrentProtectionSettings(_parent, null) : null;

            foreach (var item in menuItems)
            {
                string text = item.Text;
                string key = GetKeyFromId(item.Id);

                // Only default items go through EnsureDisabledStatus, and Unprotect Sheet is
                // exempt from it.
                if (allDefaultItems.Contains(key) && text != _localizer.GetText(SpreadsheetLocaleKeys.UnprotectSheet) && EnsureDisabledStatus(key, sheetIndex))
                {
                    disabledItems.Add(text);
                }

                if (ShouldHideItem(item, key, contextMenuTarget, isColumnSelected, isRowSelected, isMultipleRange, isInFooter, isHyperlink, contextMenuItemCollections))
                {
                    hiddenItems.Add(text);
                }
            }

            if (isWorksheetProtected && protectionSettings != null)
            {
                if (isInHeader)
                {
                    HandleHeaderContextMenuProtection(disabledItems, protectionSettings);
                }
                else if (contextMenuTarget == "Content")
                {
                    HandleContentContextMenuProtection(disabledItems, protectionSettings, isActiveCellLocked);
                }
            }

            // Workbook protection affects only the sheet-tab menu opened from the footer.
            if (isWorkbookProtected && isInFooter)
            {
                HandleFooterContextMenuWorkbookProtection(disabledItems);
            }

        }

        private bool ShouldHideItem(MenuItem item, string key, string contextMenuTarget, bool isColumnSelected,bool isRowSelected, bool isMultipleRange, bool isInFooter, bool isHyperlink,Dictionary<string, List<string>> collections)
        {
            string text = item.Text;
            // In the content area, a selection of whole rows or columns uses the header list
            // instead of the content list, so row and column actions appear as they would on a
            // header click.
            var headerItems = collections["headerItems"];
            var contentItems = collections["contentItems"];
            var footerItems = collections["footerItems"];

            // Hide if item is not relevant to the context menu location
            if ((contextMenuTarget == "Header" && !headerItems.Contains(text)) || (contextMenuTarget == "Content" && ((!contentItems.Contains(text) && !isColumnSelected && !isRowSelected) || (!headerItems.Contains(text) && (isColumnSelected || isRowSelected)))) || (contextMenuTarget == "Footer" && !footerItems.Contains(text)))
            {
                return true;
            }
            if(key == "Insert Left" || key == "Insert Right")
            {
                if (!isColumnSelected)
                    return true;
            }
            if(key == "Copy" || key == "Cut" || key == "Paste")
            {
                if (!_parent.EnableClipboard)
                    return true;
            }

            if (!isInFooter)
            {
                // && binds tighter than ||: the plain Hyperlink item is hidden when the cell
                // already has a link, and edit, open and remove are hidden when it has none, so
                // only one of the two groups is shown.
                if ((text == _localizer.GetText(SpreadsheetLocaleKeys.Hyperlink)) && !IsHyperlinkItem(text) && isHyperlink || (IsHyperlinkItem(text) && !isHyperlink))
                {
                    return true;
                }
                if(!_parent.AllowHyperlink && (text == _localizer.GetText(SpreadsheetLocaleKeys.Hyperlink) || IsHyperlinkItem(text)))
                {
                    return true;
                }

                // Non-short-circuit &: all four conditions must hold, so this hides hyperlink
                // items only for several ranges that count as both whole-row and whole-column
                // selections.
                if (isMultipleRange & IsHyperlinkItem(text) & isColumnSelected & isRowSelected)
                {
                    return true;
                }
            }

            if (IsSortItem(text))
            {
                // Sorting is hidden while IsSelection is set, for a selection of several ranges,
                // or when sorting is turned off.
                if (_parent.IsSelection | isMultipleRange || !_parent.AllowSorting)
                {
                    return true;
                }
            }

            // Row-insert items are matched by both localized text and key; column-insert items
            // below are matched by text only.
            if (IsInsertRowItem(text, key) && !isRowSelected)
            {
                return true;
            }

            if (IsInsertColumnItem(text) && !isColumnSelected)
            {
                return true;
            }
            if (IsFilterItem(text) && !_parent.AllowFiltering)
            {
                return true;
            }
            return false;
        }

        private bool IsSortItem(string text)
        {
            return text == _localizer.GetText(SpreadsheetLocaleKeys.Sort);
        }

        private bool IsFilterItem(string text)
        {
            return text == _localizer.GetText(SpreadsheetLocaleKeys.Filter);
        }

        private bool IsInsertRowItem(string text, string key)
        {
            return text == _localizer.GetText(SpreadsheetLocaleKeys.InsertRowsBelow) ||
                   text == _localizer.GetText(SpreadsheetLocaleKeys.InsertRowsAbove) ||
                   key == "Insert Rows Above" ||
                   key == "Insert Rows Below";
        }

        private bool IsInsertColumnItem(string text)
        {
            return text == _localizer.GetText(SpreadsheetLocaleKeys.InsertRight) ||
                   text == _localizer.GetText(SpreadsheetLocaleKeys.InsertLeft);
        }

        /// <summary>
        /// Header menu on a protected sheet. Cut is always disabled. Paste and both column inserts
        /// are disabled unless locked and unlocked cells are both selectable. Column inserts also
        /// follow InsertColumns, and row inserts follow InsertRows. Each text is added at most
        /// once.
        /// </summary>
        private void HandleHeaderContextMenuProtection(List<string> disabledItems, ProtectionSettings protectionSettings)
        {
            var cutText = _localizer.GetText(SpreadsheetLocaleKeys.Cut);
            var pasteText = _localizer.GetText(SpreadsheetLocaleKeys.Paste);
            var insertLeftText = _localizer.GetText(SpreadsheetLocaleKeys.InsertLeft);
            var insertRightText = _localizer.GetText(SpreadsheetLocaleKeys.InsertRight);
            var insertRowsAboveText = _localizer.GetText(SpreadsheetLocaleKeys.InsertRowsAbove);
            var insertRowsBelowText = _localizer.GetText(SpreadsheetLocaleKeys.InsertRowsBelow);

            if (!disabledItems.Contains(cutText))
                disabledItems.Add(cutText);

            if (!protectionSettings.SelectLockedCells || !protectionSettings.SelectUnlockedCells)
            {
                if (!disabledItems.Contains(pasteText))
                    disabledItems.Add(pasteText);
                if (!disabledItems.Contains(insertLeftText))
                    disabledItems.Add(insertLeftText);
                if (!disabledItems.Contains(insertRightText))
                    disabledItems.Add(insertRightText);
            }
            if (!protectionSettings.InsertColumns)
            {
                if (!disabledItems.Contains(insertLeftText))
                    disabledItems.Add(insertLeftText);
                if (!disabledItems.Contains(insertRightText))
                    disabledItems.Add(insertRightText);
            }
            if (!protectionSettings.InsertRows)
            {
                if (!disabledItems.Contains(insertRowsAboveText))
                    disabledItems.Add(insertRowsAboveText);
                if (!disabledItems.Contains(insertRowsBelowText))
                    disabledItems.Add(insertRowsBelowText);
            }
        }

        /// <summary>
        /// Content menu on a protected sheet. Cut is always disabled, and Paste follows the same
        /// selectability rule as the header. The add, edit and remove hyperlink items are disabled
        /// when hyperlinks are not permitted, the active cell is locked, or the selection fails the
        /// protection controller's range check; Open Hyperlink stays enabled. Example: with
        /// InsertHyperlinks true but a locked active cell, all three are still disabled.
        /// </summary>
        private void HandleContentContextMenuProtection(List<string> disabledItems, ProtectionSettings protectionSettings, bool isActiveCellLocked)
        {
            var cutText = _localizer.GetText(SpreadsheetLocaleKeys.Cut);
            var pasteText = _localizer.GetText(SpreadsheetLocaleKeys.Paste);
            var hyperlink = _localizer.GetText(SpreadsheetLocaleKeys.Hyperlink);
            var sort = _localizer.GetText(SpreadsheetLocaleKeys.Sort);
            var filter = _localizer.GetText(SpreadsheetLocaleKeys.Filter);
            var clearContents = _localizer.GetText(SpreadsheetLocaleKeys.ClearContents);
            var editHyperlink = _localizer.GetText(SpreadsheetLocaleKeys.EditHyperlink);
            var removeHyperlink = _localizer.GetText(SpreadsheetLocaleKeys.RemoveHyperlink);

            if (!disabledItems.Contains(cutText))
                disabledItems.Add(cutText);

            if(!protectionSettings.SelectLockedCells || !protectionSettings.SelectUnlockedCells)
            {
                if (!disabledItems.Contains(pasteText))
                    disabledItems.Add(pasteText);
            }
            if(!protectionSettings.InsertHyperlinks || isActiveCellLocked || !_parent.ProtectionController.IsOperationAllowedOnProtectedsheet(_parent.GetActiveSheet().SelectedRange))
            {
                if (!disabledItems.Contains(hyperlink))
                    disabledItems.Add(hyperlink);
                if (!disabledItems.Contains(editHyperlink))
                    disabledItems.Add(editHyperlink);
                if (!disabledItems.Contains(removeHyperlink))
                    disabledItems.Add(removeHyperlink);
            }
            // Sort and Filter follow their own settings, and Clear Contents follows the same range
            // check used for hyperlinks.
            if (!protectionSettings.Sort && !disabledItems.Contains(sort))
                disabledItems.Add(sort);
            if (!protectionSettings.Filter && !disabledItems.Contains(filter))
                disabledItems.Add(filter);
            if (!disabledItems.Contains(clearContents) && !_parent.ProtectionController.IsOperationAllowedOnProtectedsheet(_parent.GetActiveSheet().SelectedRange))
                disabledItems.Add(clearContents);

        }

        /// <summary>
        /// Disables every sheet-structure action on the tabs (insert, delete, duplicate, rename,
        /// hide and both moves), in addition to what EnsureDisabledStatus already added, without
        /// creating duplicates.
        /// </summary>
        private void HandleFooterContextMenuWorkbookProtection(List<string> disabledItems)
        {
            var footerActions = new List<string>
            {
                _localizer.GetText(SpreadsheetLocaleKeys.Insert),
                _localizer.GetText(SpreadsheetLocaleKeys.Delete),
                _localizer.GetText(SpreadsheetLocaleKeys.Duplicate),
                _localizer.GetText(SpreadsheetLocaleKeys.Rename),
                _localizer.GetText(SpreadsheetLocaleKeys.Hide),
                _localizer.GetText(SpreadsheetLocaleKeys.MoveLeft),
                _localizer.GetText(SpreadsheetLocaleKeys.MoveRight)
            };

            foreach (var action in footerActions)
            {
                if (!disabledItems.Contains(action))
                    disabledItems.Add(action);
            }
        }

        /// <summary>
        /// Decides by key whether a default item starts disabled for the sheet at
        /// currentSheetIndex; keys not listed return false.
        /// </summary>
        private bool EnsureDisabledStatus(string item, int currentSheetIndex)
        {
            int sheetCount = _parent.Spreadsheets.Count;
            switch (item)
            {
                case "Paste":
                    string clipboardState = _parent.ClipboardState;
                    // Paste is enabled only while the clipboard state is Cut, Copy or CopyPaste.
                    return clipboardState != "Cut" && clipboardState != "Copy" && clipboardState != "CopyPaste";

                case "Delete":
                    // Delete is blocked with one sheet, when SkipHiddenSpreadsheets returns 1, or
                    // when AllowDelete is off; Hide uses the first two conditions only.
                    return sheetCount <= 1 || _parent.SkipHiddenSpreadsheets() == 1 || !_parent.AllowDelete;

                case "Hide":
                    return sheetCount <= 1 || _parent.SkipHiddenSpreadsheets() == 1;

                case "Move Left":
                    // Move Left is blocked at index 0, with a single sheet, or on the first
                    // visible sheet; Move Right is blocked at the last index or on the last
                    // visible sheet.
                    return currentSheetIndex == 0 || sheetCount <= 1 || _parent.IsFirstVisibleSheet(currentSheetIndex);

                case "Move Right":
                    return currentSheetIndex == sheetCount - 1 || _parent.IsLastVisibleSheet(currentSheetIndex);

                case "Insert Rows Above":
                case "Insert Rows Below":
                    // Row and column inserts are disabled only for a whole-row or whole-column
                    // selection with inserting off; otherwise ShouldHideItem hides them. The
                    // sheet-tab Insert follows AllowInsert alone.
                    return IsRowSelected() && !_parent.AllowInsert;

                case "Insert":
                    return !_parent.AllowInsert;

                case "Insert Left":
                case "Insert Right":
                    return IsColumnSelected() && !_parent.AllowInsert;
            }

            return false;
        }

        /// <summary>
        /// Disposes the controller, releasing its reference to the parent.
        /// </summary>
        public void Dispose()
        {
            // The spreadsheet owns this controller, not the other way round, so only the
            // reference is dropped; later calls on this instance would throw
            // NullReferenceException.
            _parent = null!;
        }
    }
}
