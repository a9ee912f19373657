/*
 * The edit controller takes the text typed into the cell editor and writes it to the active XlsIO
 * worksheet, as a plain value or as a formula. It records the change for undo, raises save events
 * and refreshes dependent cells, charts and row height. A commit flows from HandleKeyDown to
 * HandlePostEditNavigation to UpdateCellAsync, which reads the editor text and checks data
 * validation. It then opens a history transaction and converts the value through
 * ProcessCellValueAsync, or through ProcessFormulaAsync for formulas. EditedRowIndex and
 * EditedCellIndex are zero-based and must be set before a commit. When validation fails,
 * ValidateEditedValue fills the Pending fields, and HandleEditValidationRetry or
 * HandleEditValidationCancel later clears them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.Exceptions;
using Syncfusion.XlsIO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using Syncfusion.XlsIO.Implementation.Collections;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Controller for editing the cell.
    /// </summary>
    internal class EditController
    {
        #region Fields

        /// <summary>
        /// Owning spreadsheet: set once by the constructor, which rejects null, and reset to
        /// default by Dispose, after which no other member may be called.
        /// </summary>
        private SfSpreadsheet _parent { get; set; }

        internal string EditedValue { get; set; } = string.Empty;

        /// <summary>
        /// Zero-based row of the cell being edited; every use adds 1 to address the one-based XlsIO
        /// worksheet.
        /// </summary>
        internal int EditedRowIndex { get; set; }

        /// <summary>
        /// Zero-based column of the cell being edited, turned into a one-based worksheet column the
        /// same way as the row.
        /// </summary>
        internal int EditedCellIndex { get; set; }

        /// <summary>
        /// True while the editor is open; HandleKeyDown runs post-edit navigation and the commit
        /// only once this is false.
        /// </summary>
        internal bool IsEdit { get; set; }

        /// <summary>
        /// Set to true when Tab, Enter, Shift+Enter or Shift+Tab ends an edit.
        /// </summary>
        internal bool IsFormulaEditComplete { get; set; }

        /// <summary>
        /// While true, Escape only closes the formula suggestion list and the editor stays open.
        /// </summary>
        internal bool IsFormulaSuggestionsVisible { get; set; }

        /// <summary>
        /// user's Invalid (#NAME!) formulas is kept for displaying in the next edit to help the user correct it.
        /// </summary>
        internal Dictionary<string, string> InvalidFormulaCache { get; } = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Gets or sets the editor div reference needed to continue
        /// the cell-save flow after the validation error dialog's 'Try Again' is clicked.
        /// Null when no validation dialog is pending.
        /// </summary>
        internal ElementReference? PendingEditorDiv { get; set; }

        /// <summary>
        /// Gets or sets the pre-edit cell value saved while the validation error dialog is pending.
        /// Used by the Cancel revert path.
        /// </summary>
        internal object? PendingOldValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the validation error dialog is currently showing for an edit commit.
        /// </summary>
        internal bool IsValidationErrorDialogShowing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current commit was aborted because the
        /// edited value violated the active data validation rule. Cleared on retry or cancel.
        /// </summary>
        internal bool IsInvalidValidationEdit { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EditController"/> class.
        /// </summary>
        public EditController(SfSpreadsheet spreadsheet)
        {
            // Every other member dereferences the parent, so a null spreadsheet fails here rather
            // than on first use.
            _parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        #endregion

        #region Cell edit methods

        /// <summary>
        /// Invokes when the value is updated to the cell.
        /// </summary>
        /// <param name="editorDiv">Reference of the editor div element.</param>
        /// <param name="value">Value of the editor div element.</param>
        /// <param name="isFormulaTextEdited">Update value only when formulaText is edited</param>
        internal async Task UpdateCellAsync(ElementReference editorDiv, string value = "", bool isFormulaTextEdited = false)
        {
            // Reads the text either from the editor element through JS interop or, for formula-bar
            // edits, straight from the value argument.
            string? result = await GetEditedValueAsync(editorDiv, value, isFormulaTextEdited).ConfigureAwait(false);
            // No text could be read (the script did not run), so nothing is committed.
            if (result == null)
            {
                return;
            }

            // Example: "True" or "fALSE" lower-cases to a match and is stored as "TRUE" or
            // "FALSE"; any other text keeps its casing.
            string lowerResult = result.ToLower(System.Globalization.CultureInfo.CurrentCulture);

            // Boolean values are stored in upper case, so convert 'true' and 'false' accordingly.
            if (lowerResult == "true" || lowerResult == "false")
            {
                result = result.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
            }

            IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // The stored indexes are zero-based, so edited row 0, column 2 maps to worksheet cell
            // [1, 3].
            int rowIndex = this.EditedRowIndex + 1;
            int cellIndex = this.EditedCellIndex + 1;

            IRange editedRow = worksheet[rowIndex, 1];

            IRange editedCell = worksheet[rowIndex, cellIndex];

            // The same cell is also reached through the whole used range of the active sheet; its
            // Value2 serves as the pre-edit value and its AddressLocal as the active cell for
            // history.
            IRange sheet = _parent.ExcelLibrary.GetRangeOfActiveSheet();

            IRange range = sheet[editedRow.Row, editedCell.Column];

            // A locked cell on a password-protected sheet leaves the method before anything is
            // written, tracked or raised.
            if (IsEditingRestricted(worksheet, editedCell))
            {
                return;
            }

            // This is used to update the formula result when some part of the formula is missing.
            // Eg: Formula = MIN(12:1
            // When exactly one closing parenthesis is missing, add it to the formula.
            if (!string.IsNullOrEmpty(result) && result.StartsWith('='))
            {
                // Example: "=MIN(12:1" has one opening and no closing parenthesis, so it becomes
                // "=MIN(12:1)". "=SUM((A1" differs by two and is left as typed.
                int numberOfOpeningParentheses = result.Count(c => c == '(');
                int numberOfClosingParentheses = result.Count(c => c == ')');
                if (numberOfOpeningParentheses - numberOfClosingParentheses == 1)
                {
                    result += ")";
                }
            }

            // Validation and undo tracking run when the text is non-empty, or when the cell lies
            // inside the used range. Clearing a cell outside the used range therefore writes
            // without a history entry.
            if (!string.IsNullOrEmpty(result) || (worksheet.UsedRange.Row <= editedRow.Row && editedRow.Row <= worksheet.UsedRange.LastRow
                && worksheet.UsedRange.Column <= editedCell.Column && editedCell.Column <= worksheet.UsedRange.LastColumn))
            {
                // The raw text, not the converted value, is checked against the rule; the pre-edit
                // value is kept so Cancel can restore it.
                if (!ValidateEditedValue(worksheet, editedCell, result, editorDiv, range.Value2))
                {
                    // Validation rule violated. Show the validation dialog and bail out
                    // before mutating worksheet state. On confirm, the cell will be re-entered
                    // in edit mode (see HandleEditValidationRetry).
                    IsInvalidValidationEdit = true;
                    // Keeps the active cell on the rejected cell and refocuses it. The worksheet
                    // has not been changed at this point, because the commit stops before the
                    // history transaction and the write.
                    _parent.GetActiveSheet().ActiveCell = editedCell.AddressLocal;
                    _parent.EventAggregator.Notify("CellValueChanged", (result, true));
                    await _parent.InvokeMethod("sfBlazor.Spreadsheet.focus", _parent.DataId, null, editedCell.AddressLocal, null, false, true, false).ConfigureAwait(false);
                    return;
                }
                // The command is pushed before the value is written, so it holds the pre-edit
                // value that undo restores.
                _parent.HistoryManagerModule.BeginTransaction("Edit Cell Value");
                TrackCellValueChange(range, worksheet.Index, range.AddressLocal);
            }

            // Captured before the write so the CellSave event can report both old and new values.
            object? oldValue = range.Value2;
            _parent.RequestType = "Edit";
            // Returns the stored value: an empty string, a number, the text itself, a formula
            // result, "#NAME!" or a circular-reference display text.
            object? convertedValue = await ProcessCellValueAsync(result, sheet, editedRow.Row, editedCell.Column).ConfigureAwait(false);

            // Stores the "#NAME!" text for invalid formulas and tells listeners the cell changed;
            // it must run before the save event so the event sees the final value.
            UpdateCellState(editedCell, editedRow, convertedValue);
            _parent.TriggerActionBegin("CellSave");
            // The event address is sheet-qualified, for example "Sheet1!B3", and carries the new
            // display text alongside old and new values.
            _parent.TriggerCellSaveEvent(worksheet.Name + "!" + editedCell.AddressLocal, oldValue, editedCell.Value2, editedCell.DisplayText, "Edit");
            await RefreshEditorAsync().ConfigureAwait(false);

            // A cell with no dependents only needs its own refresh, sent from a background task.
            // Otherwise the whole sheet is announced as changed so dependent cells redraw.
            if (editedCell.GetDependents() == null)
            {
                Task.Run(async () =>
                {
                    // No dependent cells, so notify the state change for the edited cell alone.
                    this._parent.EventAggregator.Notify("CellStateChanged", editedCell);
                });
            }
            else
            {
                NotifyContentStateChange(worksheet);
            }

            // Refresh chart backed by the edited cell.
            if (_parent.ExcelLibrary.GetActiveWorksheet()?.Charts?.Count > 0)
            {
                // Charts get the one-based row and column so only series that use the edited cell
                // are refreshed.
                await _parent.ChartController.RefreshChartAsync(
                    worksheet.Index, rowIndex, cellIndex, ChartSeriesChange.CellValueChanged).ConfigureAwait(false);
            }

            // Row height is recalculated last, after the value and its display text are final.
            await AdjustRowHeightIfNeeded(worksheet, rowIndex, cellIndex).ConfigureAwait(false);
            _parent.TriggerActionComplete("CellSave");
        }

        /// <summary>
        /// updating the ribbon and footer state.
        /// </summary>
        /// <param name="enableItems">The boolean value for enabling items.</param>
        internal void RibbonAndFooterStatechange(bool enableItems)
        {
            // Sends three notifications: refresh the footer, switch clipboard items on or off, and
            // pass the same flag to the undo/redo buttons.
            _parent.EventAggregator.Notify("FooterComponentUpdate", null);
            _parent.EventAggregator.Notify("ModifyClipboardState", enableItems ? "EnableItems" : "DisableItems");
            _parent.EventAggregator.Notify("ModifyUndoRedoState", enableItems);
        }

        #endregion

        #region Cell

        /// <summary>
        /// Validates a cell address and returns the sheet index if valid.
        /// </summary>
        internal int IsValidCellAddress(string cellAddress)
        {
            // Returns the index in Spreadsheets of the named sheet, or -1 when the address is
            // blank or has no sheet-name separator.
            if (string.IsNullOrWhiteSpace(cellAddress) || !cellAddress.Contains('!', StringComparison.Ordinal))
            {
                return -1;
            }

            string[] addressParts = cellAddress.Split('!');
            // Text with more than one '!', such as "a!b!c", splits into three parts and is
            // rejected.
            if (addressParts.Length != 2)
            {
                return -1;
            }

            string sheetName = addressParts[0];
            string cellAddr = addressParts[1];

            // Sheet names are matched case-insensitively, so "sheet1!A1" finds "Sheet1".
            int sheetIndex = _parent.Spreadsheets.FindIndex(e => e.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase));

            if (sheetIndex == -1)
            {
                return -1;
            }

            if (!SpreadsheetUtils.IsValidCellReference(cellAddr))
            {
                // A reference that is not a single cell is still accepted when it holds exactly
                // one colon, so "Sheet1!A1:B5" returns the sheet index and "Sheet1!A1:B5:C9"
                // returns -1.
                bool isRange = cellAddr.Count(c => c == ':') == 1;

                return isRange ? sheetIndex : -1;
            }

            return sheetIndex;
        }

        /// <summary>
        /// Update the cell Value.
        /// </summary>
        /// <param name="worksheet">IWorksheet instance</param>
        /// <param name="cellAddress">Specifies the cell address.</param>
        /// <param name="cellValue">Specifies the value to be updated</param>
        internal async Task UpdateCellValueAsync(IWorksheet worksheet, string cellAddress, object cellValue)
        {
            // Opens an undo transaction, pushes the cell's prior value, then writes; the save
            // event is raised only when the old and new values compare as different objects.
            _parent.HistoryManagerModule.BeginTransaction("Update Cell Value");
            // The address is resolved into row and column indexes, which then pick the single cell
            // to change.
            var (rowIndex, colIndex) = SpreadsheetUtils.GetIndexesByCellAddress(cellAddress);
            var cell = worksheet.Range[rowIndex, colIndex];
            object? oldValue = cell.Value2;
            TrackCellValueChange(cell, worksheet.Index);
            cell.Value2 = cellValue;
            if (ExcelFilterDialog.IsFractionNumber(cellValue.ToString() ?? string.Empty, out _, false))
            {
                // Here, we have considered a minimum two-place bound for the fractional numbers
                // as XLSIO has that. 
                cell.NumberFormat = "# ?/?";
            }
            if (oldValue != cell.Value2)
            {
                _parent.TriggerCellSaveEvent(worksheet.Name + "!" + cellAddress, oldValue, cell.Value2, cell.DisplayText, "Edit");
            }
        }

        /// <summary>
        /// Update the cell Range Value.
        /// </summary>
        /// <param name="worksheet">IWorksheet instance</param>
        /// <param name="sheetIndex">Specifies the sheet index</param>
        /// <param name="rangeAddress">Specifies the range address.</param>
        /// <param name="cellValue">Specifies the value to be updated</param>
        internal async Task UpdateCellRangeAsync(IWorksheet worksheet, int sheetIndex, string rangeAddress, object cellValue)
        {
            // Writes one value into every cell of the range as a single undoable step. Failures
            // are reported through the action-failure event and rethrown.
            _parent.HistoryManagerModule.BeginTransaction("Update Cell Range");
            try
            {
                var cellRange = worksheet.Range[rangeAddress];
                // Old values are snapshotted per cell only when a CellSaved handler is attached,
                // because they are used for nothing but those events.
                Dictionary<string, object?>? oldValue = _parent.CellSaved != null ? cellRange.Cells.ToDictionary(c => c.AddressLocal, c => c.Value2) : null;
                // The undo snapshot keeps each cell's value and number format, so undo restores
                // formats changed by the fraction rule below.
                List<CellUpdateItem> previousValues = CollectPreviousValues(worksheet, cellRange.Row, cellRange.Column, cellRange.LastRow, cellRange.LastColumn);
                TrackCellRangeChange(cellRange, previousValues, worksheet.Index, rangeAddress);
                cellRange.Value2 = cellValue;
                if (ExcelFilterDialog.IsFractionNumber(cellValue.ToString() ?? string.Empty, out _, false))
                {
                    // Here, we have considered a minimum two-place bound for the fractional numbers
                    // as XLSIO has that. 
                    cellRange.NumberFormat = "# ?/?";
                }
                if (_parent.CellSaved != null && oldValue != null)
                {
                    foreach (var cell in cellRange.Cells)
                    {
                        // One CellSave event is raised per cell whose value changed; cells whose
                        // old and new values compare equal raise none.
                        if (oldValue.TryGetValue(cell.AddressLocal, out object? value) && value != cell.Value2)
                        {
                            _parent.TriggerCellSaveEvent(worksheet.Name + "!" + cell.AddressLocal, value, cell.Value2, cell.DisplayText, "Edit");
                        }
                    }
                }

                NotifyContentStateChange(worksheet);
            }
            catch (Exception ex)
            {
                _parent.TriggerActionFailure(ex, "Edit");
                throw;
            }
        }

        /// <summary>
        /// Returns the user's original invalid formula for the given cell address when appropriate.
        /// The caller should only invoke this when the underlying XLSIO formula returned
        /// a Name error (#NAME!), because that's the only case where XLSIO discards
        /// the user's formula.
        /// </summary>
        /// <param name="cellAddress">Cell address (e.g. "A1").</param>
        /// <param name="displayText">Display text already resolved from the cell (must be "#NAME!").</param>
        /// <returns>Original formula text, or null to fall back to XLSIO's Formula.</returns>
        internal string? TryGetInvalidFormula(string cellAddress, string? displayText)
        {
            // The cached text is returned only when the cell shows exactly "#NAME!" and the cache
            // holds a non-empty entry for that local address. Every other case returns null, and
            // the caller then uses XlsIO's own formula.
            if (string.Equals(displayText, "#NAME!", StringComparison.Ordinal) &&
                !string.IsNullOrEmpty(cellAddress) &&
                InvalidFormulaCache.TryGetValue(cellAddress, out var original) &&
                !string.IsNullOrEmpty(original))
            {
                return original;
            }
            return null;
        }

        /// <summary>
        /// Turns typed text into the value stored in the cell. Examples: "42" becomes int 42, "4.5"
        /// becomes double 4.5 (parsed with the current culture), "abc" stays a string, and empty
        /// text becomes null.
        /// </summary>
        private static object? GetConvertedValue(string? dataValue, string? numberFormat)
        {
            // If the cell's Number Format is "@" (Text), return the original string
            // so XLSIO will NOT convert it to a number.
            if (numberFormat == "@")
            {
                return dataValue;
            }

            if (string.IsNullOrEmpty(dataValue))
            {
                return null;
            }

            // Normal numeric conversion
            if (int.TryParse(dataValue, out int result))
            {
                // Integers are tried before doubles, so whole numbers are stored as int rather
                // than double.
                return result;
            }
            if (double.TryParse(dataValue, out double resultDouble))
            {
                return resultDouble;
            }
            return dataValue;
        }

        /// <summary>
        /// Fixes Excel formulas with reversed range references by swapping them to the correct order.
        /// Examples: B2:A2 → A2:B2, A5:A3 → A3:A5
        /// </summary>
        /// <param name="formula">The formula containing potential reversed ranges.</param>
        /// <returns>The formula with corrected range references.</returns>
        private static string FixReversedRangesInFormula(string formula)
        {
            // Regex pattern to find range references like B2:A2, A5:A3, etc.
            // Matches: [Letters][Digits]:[Letters][Digits]
            return System.Text.RegularExpressions.Regex.Replace(
                formula,
                @"([A-Z]+)(\d+):([A-Z]+)(\d+)",
                match =>
                {
                    string startCol = match.Groups[1].Value;
                    int startRow = int.Parse(match.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
                    string endCol = match.Groups[3].Value;
                    int endRow = int.Parse(match.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture);

                    // Check if ranges are reversed
                    bool shouldSwap =
                        (startCol == endCol && startRow > endRow) ||  // Same column, reversed rows (A5:A3)
                        (startRow == endRow && string.Compare(startCol, endCol, StringComparison.Ordinal) > 0) ||  // Same row, reversed columns (B2:A2)
                        (string.Compare(startCol, endCol, StringComparison.Ordinal) > 0 && startRow > endRow);  // Both reversed (C10:A5)

                    if (shouldSwap)
                    {
                        // Swap to correct order: start should be less than end
                        return $"{endCol}{endRow}:{startCol}{startRow}";
                    }

                    return match.Value;  // Return original if no swap needed
                });
        }

        /// <summary>
        /// Cell value process based on data types
        /// </summary>
        /// <param name="result">Specifies the cell value</param>
        /// <param name="range">Specifies the active range</param>
        /// <param name="editedRowIndex">Specifies the edited row index</param>
        /// <param name="editedCellIndex">Specifies the edited cell index</param>
        /// <returns>task</returns>
        private async Task<object?> ProcessCellValueAsync(string? result, IRange range, int editedRowIndex, int editedCellIndex)
        {
            // Empty string Handling
            if (string.IsNullOrEmpty(result))
            {
                // Clearing a cell also drops any remembered invalid formula for it, so a later
                // #NAME! lookup cannot bring back stale text.
                if (InvalidFormulaCache.Count > 0)
                {
                    InvalidFormulaCache.Remove(range[editedRowIndex, editedCellIndex].AddressLocal);
                }
                range[editedRowIndex, editedCellIndex].Value2 = string.Empty;
                return string.Empty;
            }

            string? numFormat = range[editedRowIndex, editedCellIndex].NumberFormat;
            object? convertedValue = GetConvertedValue(result, numFormat);

            // Formulas skip numeric conversion; after their ranges are reordered they are handed
            // to the formula path, which sets and calculates them.
            if (result.StartsWith('='))
            {
                result = FixReversedRangesInFormula(result);
                return await ProcessFormulaAsync(result, range, editedRowIndex, editedCellIndex).ConfigureAwait(false);
            }

            if ((ExcelFilterDialog.IsFractionNumber(convertedValue.ToString() ?? string.Empty, out _, false)))
            {
                // Here, we have considered a minimum two-place bound for the fractional numbers
                // as XLSIO has that. 
                range[editedRowIndex, editedCellIndex].NumberFormat = "# ?/?";
            }
            if (InvalidFormulaCache.Count > 0)
            {
                InvalidFormulaCache.Remove(range[editedRowIndex, editedCellIndex].AddressLocal);
            }
            // The wrap-text setting is read before the value is assigned and written back
            // afterwards, so the assignment leaves it as it was.
            bool wrapText = range[editedRowIndex, editedCellIndex].CellStyle.WrapText;
            range[editedRowIndex, editedCellIndex].Value2 = convertedValue ?? string.Empty;
            range[editedRowIndex, editedCellIndex].CellStyle.WrapText = wrapText;
            // The value returned is what the edit commit treats as the stored value.
            return convertedValue;
        }

        /// <summary>
        /// Process formula calculations
        /// </summary>
        /// <param name="formula">Specifies the formula</param>
        /// <param name="range">Specifies the active range</param>
        /// <param name="editedRowIndex">Specifies the edited row index</param>
        /// <param name="editedCellIndex">Specifies the edited cell index</param>
        /// <returns>task</returns>
        private async Task<object?> ProcessFormulaAsync(string formula, IRange range, int editedRowIndex, int editedCellIndex)
        {
            try
            {
                // Sets the formula on the cell and then reads its computed value. A formula that
                // XlsIO cannot parse throws ParseException and lands in the cache branch below.
                ExcelLibrary.SetWorkSheetFormula(range, editedRowIndex, editedCellIndex, formula);
                if (InvalidFormulaCache.Count > 0)
                {
                    // A formula that parses removes any earlier invalid entry for the cell, so the
                    // next #NAME! lookup does not show old text.
                    InvalidFormulaCache.Remove(range[editedRowIndex, editedCellIndex].AddressLocal);
                }
                return ExcelLibrary.GetCalculatedValueFromWorksheet(range, editedRowIndex, editedCellIndex);
            }
            catch (ParseException)
            {
                // Invalid formula — store the original user input in the cache so that
                // the cell’s DisplayText can show it the next time this cell gets computed (e.g. after
                // an undo or a dependent-cell refresh). Return "#NAME!" as an in-session sentinel so
                // XLSIO stores the string value directly instead of trying to re-parse the formula.
                // TryGetInvalidFormula will later match DisplayText == "#NAME!" and serve the cached text.
                InvalidFormulaCache[range[editedRowIndex, editedCellIndex].AddressLocal] = formula;
                return "#NAME!";
            }
            catch (Exception ex) when (ex.Message.Contains("circular reference:", StringComparison.OrdinalIgnoreCase))
            {
                // The iteration limit is raised to 10000 and a circular-reference dialog is shown.
                // The cell's current display text is returned, so the commit continues instead of
                // failing.
                range.Worksheet.CalcEngine.IterationMaxCount = 10000;
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string, string>(true, "CircularReference", "CircularReference"));
                return range[editedRowIndex, editedCellIndex].DisplayText;
            }
            catch (Exception ex)
            {
                // Any other failure is reported through the action-failure event with the "Edit"
                // request type and then rethrown to the caller.
                _parent.TriggerActionFailure(ex, "Edit");
                throw;
            }
        }

        /// <summary>
        /// Notifies the content state change for context menu updates.
        /// </summary>
        private void NotifyContentStateChange(IWorksheet? worksheet)
        {
            // A null worksheet sends no notification.
            if (worksheet == null)
            {
                return;
            }

            // The notification carries the sheet's name, looked up in Spreadsheets by the
            // worksheet's index.
            _parent.EventAggregator.Notify("ContentStateChange", _parent.Spreadsheets[worksheet.Index].Name);
        }

        /// <summary>
        /// Retrieves the edited value from the cell editor based on the editing context.
        /// </summary>
        private async Task<string?> GetEditedValueAsync(ElementReference editorDiv, string value, bool isFormulaTextEdited)
        {
            if (isFormulaTextEdited)
            {
                return value;
            }

            // The JS call returns an array whose first element is the editor text; that element's
            // string form is returned, or an empty string when ToString yields null. When the
            // script cannot run, the call yields no array and null is returned.
            object?[]? edited = await _parent.InvokeMethod<object?[]>("sfBlazor.Spreadsheet.getEditedValue", false, _parent.DataId, editorDiv).ConfigureAwait(false);
            return edited == null ? null : edited[0]!.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Refreshes the cell editor by updating its content with the current range value.
        /// </summary>
        internal async Task RefreshEditorAsync()
        {
            // The editor element is addressed by the component ID plus "_edit" and refreshed for
            // the current active cell of the client-side sheet.
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.refreshEditor", _parent.DataId, _parent.ID + "_edit", null, false, _parent.GetClientOption().currentSheet.ActiveCell).ConfigureAwait(false);
        }

        /// <summary>
        ///  Handles post-edit state management and cell refresh notifications.
        /// </summary>
        private void UpdateCellState(IRange editedCell, IRange editedRow, object? convertedValue)
        {
            // Store the #NAME! sentinel as the cell value for invalid formulas
            if (convertedValue != null)
            {
                // Only the "#NAME!" result of an invalid formula is written back here; numbers and
                // other results were already stored by the value or formula path.
                if (convertedValue as string == "#NAME!")
                {
                    editedCell.Value2 = convertedValue.ToString();
                }
            }
            _parent.EventAggregator.Notify("CellStateChanged", editedCell);
        }

        /// <summary>
        ///  Check if editing is restricted for the given worksheet and cell.
        /// </summary>
        private static bool IsEditingRestricted(IWorksheet worksheet, IRange cell)
        {
            return worksheet.IsPasswordProtected && cell.CellStyle.Locked;
        }

        /// <summary>
        /// Tracks a cell value change by capturing the previous cell value
        /// and pushing a CellValueCommand to the history manager.
        /// </summary>
        /// <param name="cell">Cell range for which the value has changed.</param>
        /// <param name="sheetIndex">Worksheet index where the change occurred.</param>
        /// <param name="currentActiveCell">Specifies the current active cell.</param>
        internal void TrackCellValueChange(IRange? cell, int sheetIndex, string? currentActiveCell = null)
        {
            if (cell == null)
            {
                return;
            }

            // The previous value is stored as a string, or null when the cell was empty, with the
            // number format, scroll offsets and active cell, so undo can restore both content and
            // view.
            string? previousValue = cell.Value2?.ToString();
            double scrollTop = _parent.VirtualScrollController.ScrollTop;
            double scrollLeft = _parent.VirtualScrollController.ScrollLeft;

            // When no active cell is given, the sheet's current active cell is recorded for both
            // the before and after selection of the command.
            string? actCell = currentActiveCell ?? _parent.GetActiveSheet().ActiveCell;
            string numFormat = cell.Worksheet.Range[cell.AddressLocal].NumberFormat;
            _parent.HistoryManagerModule.Push(new CellValueCommand(_parent, cell, previousValue, numFormat, null, sheetIndex, scrollTop, scrollLeft, actCell, cell.AddressLocal, actCell));
        }

        /// <summary>
        /// Tracks a cell range value change by capturing previous values of all cells in the range
        /// and pushing a CellValueCommand to the history manager.
        /// </summary>
        /// <param name="range">Cell range whose values have changed.</param>
        /// <param name="previousValues">Previous values of the cells within the range.</param>
        /// <param name="sheetIndex">Worksheet index where the change occurred.</param>
        /// <param name="rangeAddress">string rangeAddress</param>
        internal void TrackCellRangeChange(IRange range, List<CellUpdateItem> previousValues, int sheetIndex, string rangeAddress)
        {
            double scrollTop = _parent.VirtualScrollController.ScrollTop;
            double scrollLeft = _parent.VirtualScrollController.ScrollLeft;
            // Range commands carry no single previous value or format; undo works from the
            // per-cell list instead.
            string actCell = _parent.GetActiveSheet().ActiveCell;
            _parent.HistoryManagerModule.Push(new CellValueCommand(_parent, range, null, string.Empty, previousValues, sheetIndex, scrollTop, scrollLeft, actCell, rangeAddress, actCell));
        }

        /// <summary>
        /// Collects the current cell values for the specified range.
        /// </summary>
        internal static List<CellUpdateItem> CollectPreviousValues(IWorksheet worksheet, int startRow, int startColumn, int endRow, int endColumn)
        {
            // Builds one item per cell, row by row. Rows 1–2 and columns 1–2 give four items: the
            // first row's two cells, then the second row's.
            var previousValues = new List<CellUpdateItem>();

            for (int r = startRow; r <= endRow; r++)
            {
                for (int c = startColumn; c <= endColumn; c++)
                {
                    string cellAddress = SpreadsheetUtils.GetCellAddress(r, c);
                    IRange cell = worksheet.Range[r, c];
                    previousValues.Add(new CellUpdateItem { CellAddress = cellAddress, Value = cell.Value2, NumberFormat = cell.NumberFormat });
                }
            }

            return previousValues;
        }

        /// <summary>
        /// Adjusts the row height if the cell has wrap text enabled.
        /// </summary>
        private async Task AdjustRowHeightIfNeeded(IWorksheet worksheet, int rowIndex, int cellIndex)
        {
            IStyle cellStyle = worksheet.Range[rowIndex, cellIndex].CellStyle;
            Sheet activeSheet = _parent.GetActiveSheet();
            // Row storage is looked up with a zero-based row index, so the one-based row number
            // has 1 subtracted.
            RowStorage? rows = WorksheetHelper.GetOrCreateRow(_parent.ExcelLibrary.GetActiveWorksheet() as IInternalWorksheet, worksheet.Range[rowIndex, cellIndex].Row - 1, false);
            bool fontFlag = rows != null && rows.IsBadFontHeight;

            // Autofit runs only for wrapped text, when the row has no bad font height flag, and
            // when the user has not resized the row by hand.
            if (cellStyle.WrapText && !fontFlag
                && !activeSheet.ManuallyResizedRows.Any(x => x == rowIndex))
            {
                // Autofit runs on a background task, so the commit does not wait for the new
                // height.
                Task.Run(() =>
                {
                    worksheet.AutofitRow(rowIndex);
                    // The autofitted height in points is turned into pixels and stored for the
                    // row, replacing any earlier entry, before the active-cell position is
                    // refreshed.
                    double rowHeight = SpreadsheetUtils.PointsToPixels(worksheet[rowIndex, 1].RowHeight);
                    if (!activeSheet.ResizedRowHeights.TryAdd(rowIndex, rowHeight))
                    {
                        //If the row height already exists, then update the row height
                        activeSheet.ResizedRowHeights[rowIndex] = rowHeight;
                    }
                    this._parent.EventAggregator.Notify("ContentRefresh", "updateActivecellPosition");
                });
            }
        }

        /// <summary>
        /// Handles keyboard key down events during cell editing.
        /// </summary>
        internal async Task HandleKeyDown(KeyboardEventArgs e, ElementReference editorDiv)
        {
            string pressedKeyCombination = SpreadSheetKeyUtilExtension.GetKeyCombination(e);

            int rowIndex = EditedRowIndex + 1;
            int cellIndex = EditedCellIndex + 1;

            // These keys end the edit: the formula edit is marked complete and IsEdit is cleared
            // so the post-edit step below commits and moves on.
            if (e.Key == "Tab" || e.Key == "Enter" || pressedKeyCombination == "ShiftEnter" || pressedKeyCombination == "ShiftTab")
            {
                _parent.IgnoreDivBlur = true;
                if (e.Key.Length > 0)
                {
                    IsFormulaEditComplete = true;
                    _parent.IgnoreDivBlur = false;
                }
                IsEdit = false;
            }

            if (e.Key == "Escape")
            {
                // Escape either closes the suggestion list and keeps editing, or reverts the
                // editor and clears IsEdit, in which case the navigation step below also runs.
                await HandleEscapeKey(rowIndex, cellIndex, editorDiv).ConfigureAwait(false);
            }

            // Handle navigation and cell update after editing
            if (!IsEdit)
            {
                // Runs for keys that ended the edit and for an Escape that closed the editor;
                // while IsEdit is still true, keystrokes are left to the editor.
                await HandlePostEditNavigation(e, pressedKeyCombination, editorDiv).ConfigureAwait(false);
                // The edit has ended (a rejected value keeps it open): the ribbon and footer take
                // back their states, as when the script ends an edit through StartEdit.
                if (!IsEdit)
                {
                    RibbonAndFooterStatechange(true);
                }
            }
        }

        /// <summary>
        /// Gets the next cell address for navigation.
        /// </summary>
        private string GetNextCellForNavigation(KeyboardEventArgs e)
        {
            Sheet activeSheet = _parent.GetActiveSheet();
            // Only the last space-separated range of the selection sets the bounds the active cell
            // moves within.
            var selectedRange = activeSheet.SelectedRange.Split(' ').Last();
            var activeCell = activeSheet.ActiveCell;
            var rIdx = SpreadsheetUtils.GetRangeIndexes(selectedRange);

            // Taking min and max makes the bounds independent of the direction the selection was
            // dragged.
            int minRow = Math.Min(rIdx[0], rIdx[2]); // startRow
            int minCol = Math.Min(rIdx[1], rIdx[3]); // startCol
            int maxRow = Math.Max(rIdx[0], rIdx[2]); // endRow
            int maxCol = Math.Max(rIdx[1], rIdx[3]); // endCol
            int[] cIdx = SpreadsheetUtils.GetCellIndexes(activeCell);
            int row = cIdx[0], col = cIdx[1];

            bool isSingleCell = (minRow == maxRow && minCol == maxCol);
            bool backward = e.ShiftKey;

            // With one cell selected, Enter moves one row down and Tab one column right; Shift
            // reverses either. Other keys, such as Escape, leave the position unchanged.
            if (isSingleCell)
            {
                if (e.Key == "Enter")
                {
                    row += backward ? -1 : 1;
                }
                else if (e.Key == "Tab")
                {
                    col += backward ? -1 : 1;
                }
            }
            else
            {
                if (e.Key == "Enter")
                {
                    if (backward)
                    {
                        row--;
                        if (row < minRow)
                        {
                            row = maxRow;
                            col--;
                            if (col < minCol)
                            {
                                col = maxCol;
                            }
                        }
                    }
                    else
                    {
                        // Inside a multi-cell selection Enter runs down each column. Past the last
                        // row it wraps to the first row of the next column, and past the last
                        // column back to the first, so the bottom-right cell leads to the
                        // top-left.
                        row++;
                        if (row > maxRow)
                        {
                            row = minRow;
                            col++;
                            if (col > maxCol)
                            {
                                col = minCol;
                            }
                        }
                    }
                }
                else if (e.Key == "Tab")
                {
                    if (backward)
                    {
                        col--;
                        if (col < minCol)
                        {
                            col = maxCol;
                            row--;
                            if (row < minRow)
                            {
                                row = maxRow;
                            }
                        }
                    }
                    else
                    {
                        // Tab runs along rows in the same way. Past the last column it wraps to
                        // the next row's first column, and past the last row back to the top.
                        col++;
                        if (col > maxCol)
                        {
                            col = minCol;
                            row++;
                            if (row > maxRow)
                            {
                                row = minRow;
                            }
                        }
                    }
                }
            }

            // The result is clamped to between 0 and the sheet's row and column counts before it
            // is turned into an address.
            row = Math.Max(0, Math.Min(activeSheet.RowCount, row));
            col = Math.Max(0, Math.Min(activeSheet.ColumnCount, col));
            return SpreadsheetUtils.GetCellAddress(row, col);
        }

        /// <summary>
        /// Handles the Escape key during cell editing.
        /// </summary>
        private async Task HandleEscapeKey(int editedRowIndex, int editedCellIndex, ElementReference editorDiv)
        {
            if (IsFormulaSuggestionsVisible)
            {
                // Close suggestions only - keep edit mode active
                _parent.EventAggregator.Notify("ShowFormulaSuggestions", null);
                IsFormulaSuggestionsVisible = false;
                return;
            }

            // Close editor and restore the original cell value
            IRange range = _parent.ExcelLibrary.GetRangeOfActiveSheet()[editedRowIndex, editedCellIndex];
            // The editor is refilled with the cell's formula, or with its display text when there
            // is none, so the typed text is discarded.
            object? originalValue = range.Formula ?? range.DisplayText;
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.exitEditMode", _parent.DataId, editorDiv, originalValue).ConfigureAwait(true);
            _parent.EventAggregator.Notify("ShowFormulaSuggestions", null);
            IsEdit = false;
            // IsEdit is cleared so HandleKeyDown's navigation step runs, and the blur that follows
            // closing the editor is ignored.
            _parent.IgnoreDivBlur = true;
        }

        /// <summary>
        /// Handles post-edit navigation and cell update.
        /// </summary>
        private async Task HandlePostEditNavigation(KeyboardEventArgs e, string pressedKeyCombination, ElementReference editorDiv)
        {
            if (e.Key != "Escape")
            {
                // The commit is awaited, so the check below sees the state the commit left.
                await UpdateCellAsync(editorDiv).ConfigureAwait(false);

                // If validation rule was violated, UpdateCellAsync re-entered edit mode
                // and posted the dialog. Preserve that edit mode by skipping the navigation
                // step that would otherwise focus a new cell.
                if (IsValidationErrorDialogShowing)
                {
                    // Edit mode is kept and the active cell stays put while the validation dialog
                    // waits for Retry or Cancel.
                    IsEdit = true;
                    return;
                }

                // With keyboard navigation turned off, the value is committed but the active cell
                // does not move.
                if (!_parent.EnableKeyboardNavigation)
                {
                    return;
                }
            }

            // Calculate next cell for navigation
            string activeCell = GetNextCellForNavigation(e);
            int[] cellIndex = SpreadsheetUtils.GetCellIndexes(activeCell);

            Sheet activeSheet = _parent.GetActiveSheet();
            // With a filter applied, Enter that lands on a hidden row is moved on to the nearest
            // visible row in the same direction.
            if (e.Key == "Enter" && activeSheet.HasFilter && activeSheet.HiddenRows[cellIndex[0] - 1])
            {
                // Find the next visible row
                // At times, there are hidden rows and we need to consider the below row index until we find a visible row.
                int nextVisibleRow = GetNextVisibleRowIndex(cellIndex[0], e.ShiftKey);
                cellIndex[0] = nextVisibleRow;
                activeCell = SpreadsheetUtils.GetCellAddress(cellIndex[0], cellIndex[1]);
            }

            _parent.GetActiveSheet().ActiveCell = activeCell;

            // The new address is also stored in ComboBoxVal.
            _parent.ComboBoxVal = activeCell;
            // Focus next cell
            bool isArrowKey = e.Key.Contains("Arrow");
            // The focus call is told whether an arrow key or one of the Tab/Enter keys caused the
            // move.
            bool isTabOrEnter = e.Key == "Tab" || e.Key == "Enter" || pressedKeyCombination == "ShiftEnter" || pressedKeyCombination == "ShiftTab";

            await _parent.InvokeMethod("sfBlazor.Spreadsheet.focus", _parent.DataId, null, activeCell, null, isArrowKey, true, isTabOrEnter).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the next visible row index when there are hidden rows.
        /// </summary>
        /// <param name="currentRowIndex">The current row index (1-based).</param>
        /// <param name="isShiftKey">Indicates if shift key is pressed (for up navigation).</param>
        /// <returns>The index of the next visible row (1-based).</returns>
        private int GetNextVisibleRowIndex(int currentRowIndex, bool isShiftKey)
        {
            Sheet activeSheet = _parent.GetActiveSheet();
            List<bool>? hiddenRows = activeSheet.HiddenRows;

            if (hiddenRows == null || hiddenRows.Count == 0)
            {
                // No hidden rows, return next sequential row
                return isShiftKey ? currentRowIndex - 1 : currentRowIndex + 1;
            }

            int nextRowIndex = currentRowIndex;
            int direction = isShiftKey ? -1 : 1;
            int totalRows = activeSheet.RowCount;

            // Search for next visible row
            nextRowIndex += direction; // Move to the next/previous row
            // Example: moving down from row 5 with rows 6 and 7 hidden checks 6, then 7, and
            // returns 8. If every row up to the first or last is hidden, the current row is
            // returned.
            while (nextRowIndex >= 1 && nextRowIndex <= totalRows)
            {
                int hiddenIndex = nextRowIndex - 1;
                if (hiddenIndex < hiddenRows.Count && !hiddenRows[hiddenIndex])
                {
                    // Found a visible row
                    return nextRowIndex;
                }
                else if (hiddenIndex >= hiddenRows.Count)
                {
                    // Row is beyond hidden rows array, consider it visible
                    return nextRowIndex;
                }
                nextRowIndex += direction;
            }
            return currentRowIndex;
        }

        /// <summary>
        /// Validates the edited value against an active data validation rule.
        /// When the rule is violated, stores the data needed by <see cref="HandleEditValidationRetry"/>
        /// (the editor div, the pre-edit cell value, the dialog flag and message) and triggers the
        /// validation error dialog. Returns true if the commit may proceed, false if the dialog
        /// has been posted and the commit must be aborted so the cell value is not overwritten.
        /// </summary>
        /// <param name="worksheet">Specifies the current worksheet.</param>
        /// <param name="cellRange">Specifies the edited cell range.</param>
        /// <param name="convertedValue">Specifies the raw string typed by the user before type conversion.</param>
        /// <param name="editorDiv">Specifies the editor div element reference, kept for retry flow.</param>
        /// <param name="oldValue">Specifies the original cell value before the edit, kept for cancel-revert flow.</param>
        /// <returns>True if validation passed or no validation applies; otherwise false.</returns>
        private bool ValidateEditedValue(IWorksheet worksheet, IRange cellRange, object? convertedValue, ElementReference editorDiv, object? oldValue)
        {
            IDataValidation? dataValidation = cellRange.DataValidation;

            // No rule, or a rule that allows any data type, lets the commit go ahead without
            // evaluation.
            if (dataValidation == null || dataValidation.AllowType == ExcelDataType.Any)
            {
                return true;
            }

            if (!cellRange.HasDataValidation)
            {
                return true;
            }
            // Temporarily set cell value and evaluate the validation rule against it
            var oldValue2 = cellRange.Value2;
            // The rule is evaluated against the proposed value, so it is written briefly and the
            // previous value is put back straight away, before the result is acted on.
            cellRange.Value2 = convertedValue;
            bool isInvalid = DataValidationHighlightEvaluator.IsValidationInvalid(_parent, cellRange);
            cellRange.Value2 = oldValue2;
            // On a violation the editor, the pre-edit value and the dialog flag are stored for
            // HandleEditValidationRetry or HandleEditValidationCancel.
            if (isInvalid)
            {
                // Store data for the retry and cancel flows
                PendingEditorDiv = editorDiv;
                PendingOldValue = oldValue;
                IsValidationErrorDialogShowing = true;

                // Notify the dialog to show with error message
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "EditValidationError"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs after Try Again: reopens edit mode, clears the pending state and selects the editor
        /// text so the user can type a new value. It does nothing when no validation dialog is
        /// pending.
        /// </summary>
        internal async Task HandleEditValidationRetry()
        {
            if (PendingEditorDiv != null)
            {
                IsEdit = true;
                PendingOldValue = null;
                IsValidationErrorDialogShowing = false;
                // Select all the content and focus the editor so the user can re-type immediately.
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.selectAllAndFocusEditor", _parent.DataId).ConfigureAwait(false);
                PendingEditorDiv = null;
                IsInvalidValidationEdit = false;
            }
        }

        /// <summary>
        /// Handles the Cancel revert path for an edit-mode validation rejection.
        /// Reverts the cell's value to its pre-edit state, then exits edit mode
        /// so the editor closes and the cell shows the original value.
        /// </summary>
        internal void HandleEditValidationCancel()
        {
            IWorksheet currentSheet = _parent.ExcelLibrary.GetActiveWorksheet();
            int rowIndex = EditedRowIndex + 1;
            int cellIndex = EditedCellIndex + 1;
            IRange editedCell = currentSheet[rowIndex, cellIndex];
            // A null pending value means nothing is restored and the cell keeps whatever it holds.
            if (PendingOldValue != null)
            {
                editedCell.Value2 = PendingOldValue;
            }
            // With no pending editor this yields a default reference, and the exit call still runs
            // with it.
            ElementReference pendingEditorDiv = PendingEditorDiv.GetValueOrDefault();
            // The editor is refilled with the formula, or with the display text when the cell has
            // none, so the closed editor matches the restored cell.
            object? formulaValue = editedCell.Formula ?? editedCell.DisplayText;
            // All pending validation state is reset before the editor is closed, so a later commit
            // starts clean.
            IsEdit = false;
            _parent.IgnoreDivBlur = true;
            PendingEditorDiv = null;
            PendingOldValue = null;
            IsValidationErrorDialogShowing = false;
            IsInvalidValidationEdit = false;
            _parent.InvokeMethod("sfBlazor.Spreadsheet.exitEditMode", _parent.DataId, pendingEditorDiv, formulaValue).ConfigureAwait(true);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        internal void Dispose()
        {
            // Clears the parent reference; after this call the other members cannot be used.
            _parent = default!;
        }
        #endregion
    }
}
