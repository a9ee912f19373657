/*
 * Receives calls from the spreadsheet's page script and turns each one into work on the owning
 * SfSpreadsheet. Most methods either call one of the parent's controllers (virtual scroll, file
 * handling, editing, rows, columns, autofill, clipboard, images, charts, named ranges, filters) or
 * raise a named message on the parent's EventAggregator for other parts of the UI to react to.
 * Init must run first so that one DotNetObjectReference exists for the script to call back
 * through, and Dispose releases that reference and drops the parent. Selection, edit and scroll
 * state live on the parent and its controllers, so the order of script calls such as StartEdit,
 * SheetKeyDown and UpdateSelectedRange decides what that shared state holds. Assistant tool
 * commands arrive as JSON, are turned into plain .NET values, and are answered as camelCase JSON.
 */
using global::System.Text.Json;
using global::System.Threading.Tasks;
using global::Microsoft.AspNetCore.Components;
using global::Microsoft.JSInterop;
using global::Syncfusion.XlsIO;
using global::Syncfusion.Blazor.Spreadsheet.Internal;
using global::Microsoft.AspNetCore.Components.Web;
using global::System.Collections.Generic;
using global::System.Text.RegularExpressions;
using global::Syncfusion.Blazor.DropDowns;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// A class that enables bidirectional JS interop.
    /// </summary>
    internal class SpreadsheetJSInteropAdaptor : ComponentBase
    {
        /// <summary>
        /// Every call is routed through this parent. Dispose clears it, so the adaptor must not be
        /// used afterwards.
        /// </summary>
        private SfSpreadsheet _parent { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpreadsheetJSInteropAdaptor"/> class.
        /// </summary>
        /// <param name="parent">The Spreadsheet component.</param>
        public SpreadsheetJSInteropAdaptor(SfSpreadsheet parent)
        {
            this._parent = parent;
        }

        /// <summary>
        /// init .NET object - exposing property from ExT
        /// </summary>
        public void Init()
        {
            // Stores the reference so that GetRef hands out the same one and Dispose can release
            // it.
            _dotnetRef = this.Create();
        }

        /// <summary>
        /// Created once by Init and released by Dispose.
        /// </summary>
        private DotNetObjectReference<SpreadsheetJSInteropAdaptor> _dotnetRef { get; set; }

        /// <summary>
        /// Can be use to create dotnet object
        /// </summary>
        /// <returns>The DotNetObjectReference.</returns>
        public DotNetObjectReference<SpreadsheetJSInteropAdaptor> Create()
        {
            // Each call wraps this same instance in a new reference.
            return DotNetObjectReference.Create(this);
        }

        /// <summary>
        /// Can be use to raise the JS Invoke events.
        /// </summary>
        /// <returns>The DotNetObjectReference.</returns>
        public DotNetObjectReference<SpreadsheetJSInteropAdaptor> GetRef()
        {
            // Before Init has run, each call creates a fresh reference that is not stored, so
            // Dispose does not release it.
            return _dotnetRef ?? this.Create();
        }

        /// <summary>
        /// Method invoked when virtual scroll occurs in the Spreadsheet UI.
        /// </summary>
        /// <param name="args">The scroll action arguments.</param>
        /// <param name="scrollTop">The scroll top value.</param>
        [JSInvokable]
        public async Task VirtualRefresh(object args, int scrollTop = 0)
        {
            // A null payload is ignored without scrolling.
            if (args == null)
            {
                return;
            }

            // The script passes a JSON payload, and its text form is deserialized into ActionArgs.
            // A payload that deserializes to null raises JsonException instead of scrolling with
            // empty data.
            ActionArgs action = JsonSerializer.Deserialize<ActionArgs>(args.ToString() ?? throw new ArgumentNullException(nameof(args))) ?? throw new JsonException("Failed to deserialize ActionArgs.");
            var _spread = this._parent;
            // RequestType is set before scrolling, so code that reads it during the refresh sees a
            // virtual-scroll request.
            _spread.RequestType = "VirtualRefresh";
            // Axis picks the direction. Exactly "X" scrolls horizontally; any other value, null
            // included, scrolls vertically. The two branches never both run.
            if (action.Axis != "X")
            {
                await this._parent.VirtualScrollController.VerticalScroll(action).ConfigureAwait(false);
            }
            if (action.Axis == "X")
            {
                await this._parent.VirtualScrollController.HorizontalScroll(action).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Method invoked when the scroll container height and width is measured.
        /// </summary>
        /// <param name="args">The height and width information.</param>
        [JSInvokable]
        public async Task SetHeightAndWidth(object args)
        {
            var jsonArgs = args?.ToString();
            // Unlike VirtualRefresh, a missing payload here throws ArgumentNullException instead
            // of returning quietly.
            if (jsonArgs == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // The measured size arrives as ActionArgs JSON; a null result throws JsonException
            // before any setup runs.
            var action = JsonSerializer.Deserialize<ActionArgs>(jsonArgs) ?? throw new JsonException("Failed to deserialize ActionArgs.");
            await this._parent.VirtualScrollController.InitialVirtualizationSetup(action).ConfigureAwait(false);
        }

        /// <summary>
        /// This method will triggered from client side to server side to load the workbook.
        /// </summary>
        /// <param name="data">The uploaded file info.</param>
        /// <param name="fileName">The uploaded file name.</param>
        [JSInvokable]
        public async Task LoadDocumentFromClientSide(FileSizeInfo data, string fileName)
        {
            // The name is recorded before the bytes are read, so it is already set when the
            // workbook opens. A null name is stored as an empty string.
            this._parent.WorkbookNameDuringOpen = fileName ?? string.Empty;

            // The file arrives from the script in pieces described by data. GetAsChunk gathers
            // them into one byte array, which is wrapped in a MemoryStream for the workbook
            // opener.
            MemoryStream bytes = new MemoryStream(await this._parent.FileHandlingController.GetAsChunk(data).ConfigureAwait(true));

            await _parent.FileHandlingController.OpenWorkBookByMemoryStream(bytes, false).ConfigureAwait(false);
        }

        /// <summary>
        /// The method to do the substitutes after cell edit is finished.
        /// </summary>
        /// <param name="editedValue">The edited value.</param>
        [JSInvokable]
        public async Task UpdateCell(string editedValue)
        {
            // Only broadcasts the edited value under EditedcellValueChanged; nothing is written to
            // the workbook here.
            _parent.EventAggregator.Notify("EditedcellValueChanged", editedValue);
        }

        /// <summary>
        /// Validates the edited value for the target cell.
        /// </summary>
        /// <param name="targetCellAddress">The target cell address.</param>
        /// <param name="editedValue">The edited value.</param>
        /// <returns>True if the value is valid; otherwise, false.</returns>
        [JSInvokable]
        public bool ValidateEditedValueForCell(string targetCellAddress, string editedValue)
        {
            // Returns true (valid) when there is nothing to check: an empty address, no range
            // found, no validation rule, or a rule that allows any value.
            if (string.IsNullOrEmpty(targetCellAddress))
            {
                return true;
            }

            IRange targetCell = _parent.ExcelLibrary.GetActiveWorksheet().Range[targetCellAddress];
            if (targetCell == null)
            {
                return true;
            }

            IDataValidation validation = targetCell.DataValidation;
            if (validation == null || validation.AllowType == ExcelDataType.Any)
            {
                return true;
            }

            // The edited value is written into the cell only for the duration of the check,
            // because the evaluator reads the cell itself. The original Value2 is put back
            // straight after, so a rejected edit leaves the workbook unchanged.
            object originalValue = targetCell.Value2;

            targetCell.Value2 = editedValue;
            bool isInvalid = DataValidationHighlightEvaluator.IsValidationInvalid(_parent, targetCell);
            targetCell.Value2 = originalValue;

            // The evaluator reports invalidity, so its result is inverted to match this method's
            // true-means-valid contract.
            return !isInvalid;
        }

        /// <summary>
        /// Background editing is done.
        /// </summary>
        /// <param name="value">The value.</param>
        [JSInvokable]
        public void FormulaCellUpdate(string value)
        {
            // Stores the text without raising events. SheetKeyDown later treats a stored value
            // that begins with '=' as a formula being edited.
            _parent.EditController.EditedValue = value;
        }

        /// <summary>
        /// Triggers when the handle for the row resizer is double clicked.
        /// </summary>
        /// <param name="rowIndex">The index of the selected row.</param>
        [JSInvokable]
        public async ValueTask RowResizeStarted(int rowIndex)
        {
            // The row index is forwarded as received from the script; the row controller does all
            // the work.
            await _parent.RowManagementController.HandleRowResizeStartedAsync(rowIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers when the resize is completed for row resizer.
        /// </summary>
        /// <param name="rowIndex">The index of the selected row.</param>
        /// <param name="newResizedRowHeight">The newly resized height of the row.</param>
        [JSInvokable]
        public async ValueTask RowResizeEnded(int rowIndex, double newResizedRowHeight)
        {
            // The new height is forwarded together with the row index to the row controller.
            await _parent.RowManagementController.HandleRowResizeCompletedAsync(rowIndex, newResizedRowHeight).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers when the handle for the column resizer is double clicked.
        /// </summary>
        /// <param name="uid">The uid of the column.</param>
        [JSInvokable]
        public async ValueTask ColumnResizeStarted(string uid)
        {
            // Columns are identified by the uid the script sends, not by an index.
            await _parent.ColumnManagementController.HandleColumnResizeStartedAsync(uid).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers when the resize is completed for column resizer.
        /// </summary>
        /// <param name="uid">The uid of the column.</param>
        /// <param name="width">The newly resized width of the column.</param>
        [JSInvokable]
        public async ValueTask ColumnResizeEnded(string uid, int width)
        {
            // The width arrives as a whole number and is forwarded with the column uid.
            await _parent.ColumnManagementController.HandleColumnResizeCompletedAsync(uid, width).ConfigureAwait(false);
        }

        /// <summary>
        /// To update the cell font style.
        /// </summary>
        /// <param name="action">The font style string.</param>
        [JSInvokable]
        public async Task UpdateFontStyle(string action)
        {
            // Nothing changes when the action is blank, when cell formatting is switched off, or
            // when the active sheet is password protected without the FormatCells permission.
            if (string.IsNullOrWhiteSpace(action) || !_parent.AllowCellFormatting ||
                (_parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected && !SpreadsheetProtectionDialog.GetProtectedSettings(_parent).FormatCells))
            {
                return;
            }

            // Only the four exact, case-sensitive names are recognised; any other string passes
            // the checks above and then does nothing.
            if (action == "Bold")
            {
                _parent.FontStyleController.ToggleFontStyle(FontStyleAction.Bold);
            }
            else if (action == "Underline")
            {
                _parent.FontStyleController.ToggleFontStyle(FontStyleAction.Underline);
            }
            else if (action == "Italic")
            {
                _parent.FontStyleController.ToggleFontStyle(FontStyleAction.Italic);
            }
            else if (action == "Strikethrough")
            {
                _parent.FontStyleController.ToggleFontStyle(FontStyleAction.Strikethrough);
            }
        }

        /// <summary>
        /// To handle the mouse down event.
        /// </summary>
        /// <param name="target">The event target value.</param>
        /// <param name="sheetName">The sheet name.</param>
        /// <param name="cellUid">The cell uid.</param>
        /// <param name="isRightClick">A boolean specify whether it is right click.</param>
        /// <param name="rowIndexValue">The row index value.</param>
        /// <param name="formulaBarValue">The formula bar current value.</param>
        [JSInvokable]
        public async Task MouseDownHandler(
            string target,
            string sheetName,
            string? cellUid = null,
            bool isRightClick = false,
            int rowIndexValue = 0,
            string? formulaBarValue = null)
        {
            // sheetIndex stays 0 when sheetName is empty or when no sheet has that name.
            int sheetIndex = 0;
            var worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // The script's row index is stored plus one, matching the one-based rows of the
            // worksheet indexer used elsewhere in this class; row 4 from the script becomes 5.
            _parent.VirtualScrollController.CurrentRowIndex = rowIndexValue + 1;
            var currentSheet = _parent.GetActiveSheet();
            // With no selection nothing else runs, not even the formula bar update below.
            if (string.IsNullOrWhiteSpace(currentSheet.SelectedRange))
            {
                return;
            }

            // SelectedRange may hold several space-separated ranges, and only the last one is
            // tested. It counts as a single cell when its start and end match, so "B2:B2" gives
            // true and "B2:C5" gives false.
            bool isSingleCellSelection = currentSheet.SelectedRange.Split(' ').Last().Split(":").First() == currentSheet.SelectedRange.Split(' ').Last().Split(":").Last();
            // A formula bar value sent with the click is broadcast, and the ribbon and footer are
            // switched with true. This is the same call that StartEdit makes with false when
            // editing begins.
            if (!string.IsNullOrEmpty(formulaBarValue))
            {
                _parent.EventAggregator.Notify("FormulaBarValueChanged", formulaBarValue);
                _parent.EditController.RibbonAndFooterStatechange(true);
            }

            if (!string.IsNullOrEmpty(sheetName))
            {
                var sheet = _parent.Spreadsheets.Find(e => e.Name == sheetName);
                if (sheet != null)
                {
                    sheetIndex = _parent.Spreadsheets.IndexOf(sheet);
                }
            }

            // A right-click on content with a cell uid carries the cell itself. SplitCellReference
            // separates the column letters from the row, and GetColumnIndex turns the letters into
            // the column number for the worksheet indexer.
            if (isRightClick && !string.IsNullOrEmpty(cellUid) && target == "Content")
            {
                (string name, int rowIndex) = SpreadsheetUtils.SplitCellReference(cellUid);
                int colIndex = SpreadsheetUtils.GetColumnIndex(name);
                var cell = worksheet[rowIndex, colIndex];

                var mouseDown = new SpreadsheetMouseDown
                {
                    Target = target,
                    SheetIndex = sheetIndex,
                    Row = rowIndex,
                    Cell = cell,
                };

                _parent.EventAggregator.Notify("MouseDown", mouseDown);
            }

            if (isRightClick)
            {
                // Right-clicks on the header or footer raise MouseDown with only the target and
                // sheet index, and carry no row or cell.
                if (target == "Header" || target == "Footer")
                {
                    var mouseDown = new SpreadsheetMouseDown
                    {
                        Target = target,
                        SheetIndex = sheetIndex,
                    };

                    _parent.EventAggregator.Notify("MouseDown", mouseDown);
                }
            }

            // After a right-click on a single selected cell, focus is sent back to the grid. For
            // the footer this happens only when sheetName names the active sheet; for other
            // targets it happens only when no sheet name was sent.
            if (isRightClick && isSingleCellSelection && target != "Header" && target != "Header")
            {
                if ((target == "Footer" && _parent.GetActiveSheet().Name == sheetName) || (target != "Footer" && sheetName == null))
                {
                    await this._parent.InvokeMethod("sfBlazor.Spreadsheet.focus", this._parent.DataId, cellUid, this._parent.GetClientOption().currentSheet.ActiveCell).ConfigureAwait(false);
                }

                isRightClick = false;
            }
        }

        /// <summary>
        /// To handle the key up event.
        /// </summary>
        /// <param name="value">The target value.</param>
        [JSInvokable]
        public async Task KeyUpHandler(string value)
        {
            // The key value travels in the Target of a SpreadsheetMouseDown, the same payload type
            // used for mouse-down messages.
            var mouseDown = new SpreadsheetMouseDown
            {
                Target = value,
            };

            _parent.EventAggregator.Notify("KeyUp", mouseDown);
        }

        /// <summary>
        /// To start edit the cell.
        /// </summary>
        /// <param name="isEdit">A boolean specify whether to start edit or not.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="cellIndex">The cell index.</param>
        /// <param name="isMultiKeyPress">A bool value specify whether the multiple key was pressed or not.</param>
        /// <returns>The true if the editing started; otherwise, false.</returns>
        [JSInvokable]
        public async Task<bool> StartEdit(bool isEdit, int rowIndex, int cellIndex, bool isMultiKeyPress = false)
        {
            if (isEdit)
            {
                // The edited position is recorded before the CellEditing handler runs, and it
                // stays recorded even if the handler cancels.
                _parent.EditController.EditedCellIndex = cellIndex;
                _parent.EditController.EditedRowIndex = rowIndex;
                IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
                // Script indices are zero-based while the worksheet indexer is one-based, so row
                // 0, column 0 reads cell A1.
                var cell = worksheet[rowIndex + 1, cellIndex + 1];
                // The CellEditing handler is skipped when several keys are pressed together, so
                // those edit starts cannot be cancelled.
                if (_parent.CellEditing != null && !isMultiKeyPress)
                {
                    CellEditingEventArgs editingArgs = new CellEditingEventArgs
                    {
                        Address = $"{worksheet.Name}!{cell.AddressLocal}",
                        Value = cell.Value2,
                        RowIndex = rowIndex,
                        ColumnIndex = cellIndex,
                    };

                    _parent.CellEditing.Invoke(editingArgs);
                    // A cancelled edit leaves IsEdit false and returns false without touching the
                    // ribbon and footer state.
                    if (editingArgs.Cancel)
                    {
                        _parent.EditController.IsEdit = false;
                        return false;
                    }
                }

                // A list validation (AllowType User) whose dropdown arrow is not suppressed asks
                // for its dropdown as editing starts.
                if (cell.DataValidation != null && cell.HasDataValidation && !cell.DataValidation.IsSuppressDropDownArrow && cell.DataValidation.AllowType == ExcelDataType.User)
                {
                    _parent.EventAggregator.Notify("ShowDataValidationDropdown", cell.AddressLocal);
                }
            }

            // This is reached both when starting and when ending an edit. The ribbon and footer
            // state is always set to the opposite of isEdit.
            _parent.EditController.IsEdit = isEdit;
            _parent.EditController.RibbonAndFooterStatechange(!isEdit);
            return true;
        }

        /// <summary>
        /// To handle the sheet keydown event.
        /// </summary>
        /// <param name="activeCell">The activeCell address.</param>
        /// <param name="activeRange">The active range address.</param>
        /// <param name="EditValue">The edited value if any.</param>
        /// <param name="formulaValue">The formula value.</param>
        [JSInvokable]
        public async ValueTask SheetKeyDown(string activeCell, string activeRange, string EditValue, string formulaValue = "")
        {
            // IsNameRange is set and the autofill menu hidden on every key press, before the edit
            // value decides the rest.
            _parent.IsNameRange = true;
            _parent.EventAggregator.Notify("HideAutofillMenu", null);
            // With no edit value, the key press is handled as navigation: the active cell and
            // selection are taken from the script.
            if (string.IsNullOrEmpty(EditValue))
            {
                // The previous active cell is read before it is overwritten, so its list dropdown
                // state can still be refreshed.
                var previousCell = _parent.Spreadsheets[_parent.ActiveSheet].ActiveCell;
                _parent.Spreadsheets[_parent.ActiveSheet].ActiveCell = activeCell;
                _parent.GetActiveSheet().SelectedRange = activeRange;
                var activeCellRange = _parent.ExcelLibrary.GetRangeOfActiveSheet();
                // The previous cell is refreshed only when it has a list validation that shows an
                // arrow. The new cell is refreshed only when it has a list validation and the
                // previous cell also shows an arrow.
                if (HasListDataValidation(previousCell, true))
                {
                    _parent.EventAggregator.Notify("CellStateChanged", activeCellRange[previousCell]);
                }

                if (HasListDataValidation(activeCell) && HasListDataValidation(previousCell, true))
                {
                    _parent.EventAggregator.Notify("CellStateChanged", activeCellRange[activeCell]);
                }

                // The shown value is chosen in this order: an invalid-formula text from the edit
                // controller, then the cell's formula, then the stored edit value while it begins
                // with '=', then the cell's value. For a cell holding 5, with no formula and no
                // edit in progress, 5 is shown.
                var formulaValueInDisplayText = activeCellRange[activeCell].Formula;
                bool isInEditMode =
                _parent.EditController.EditedValue != null && _parent.EditController.EditedValue.StartsWith('=');

                // Protection options are sent again on a protected sheet only when that sheet has
                // unlocked ranges.
                if (_parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected &&
                   SpreadsheetProtectionDialog.GetUnlockedRanges(_parent).Count > 0)
                {
                    _parent.EventAggregator.Notify("ProtectionOptionsChanged", SpreadsheetProtectionDialog.GetProtectedSettings(_parent));
                }

                string? invalidFormula = _parent.EditController.TryGetInvalidFormula(
                    _parent.GetActiveSheet().ActiveCell,
                    activeCellRange[activeCell].DisplayText);

                if (invalidFormula != null)
                {
                    formulaValueInDisplayText = invalidFormula;
                }

                _parent.EventAggregator.Notify("CellValueChanged", !string.IsNullOrEmpty(formulaValueInDisplayText) ? formulaValueInDisplayText : (isInEditMode ? _parent.EditController.EditedValue : activeCellRange[activeCell].Value));
                _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
            }

            // A formula value switches the ribbon and footer with true, even when EditValue is
            // also present.
            if (!string.IsNullOrEmpty(formulaValue))
            {
                _parent.EditController.RibbonAndFooterStatechange(true);
            }

            // While a formula is being typed, suggestions follow the text. "=SU" has no '(' and
            // asks for formula suggestions; "=SUM(" asks for name-range suggestions. Any other
            // input sends null to ShowFormulaSuggestions.
            if (!string.IsNullOrEmpty(EditValue) && EditValue.StartsWith('='))
            {
                if (!EditValue.Contains('(', StringComparison.Ordinal))
                {
                    _parent.EventAggregator.Notify("ShowFormulaSuggestions", EditValue);
                }
                else if (EditValue.Contains('(', StringComparison.Ordinal))
                {
                    _parent.EventAggregator.Notify("ShowNameRangeSuggestions", EditValue);
                }
            }
            else
            {
                _parent.EventAggregator.Notify("ShowFormulaSuggestions", null);
            }
        }

        /// <summary>
        /// To open the hyperlink dialog.
        /// </summary>
        [JSInvokable]
        public async Task HyperlinkDlgOpen()
        {
            // Only raises HyperlinkDialogOpen; the dialog itself is handled by its listener.
            _parent.EventAggregator.Notify("HyperlinkDialogOpen", null);
        }

        /// <summary>
        /// To open the find and replace dialog.
        /// </summary>
        [JSInvokable]
        public async Task FindAndReplaceDialogOpen()
        {
            // Awaits the parent's own dialog method instead of raising a message.
            await _parent.ShowFindAndReplaceDialogAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// To update the JavaScript selected range into blazor.
        /// </summary>
        /// <param name="draggedRange">The range address.</param>
        /// <param name="isRowOrColumnSelected">Check whether it is row,column or cell selection.</param>
        /// <param name="rowIndexValue">The row index value.</param>
        /// <param name="isEnterKey">Whether selection moving perform by enter key or not.</param>
        [JSInvokable]
        public async Task UpdateSelectedRange(string draggedRange, string isRowOrColumnSelected, int? rowIndexValue = 0, bool isEnterKey = false)
        {
            // An empty range skips all selection work, but the footer aggregate below still
            // updates.
            if (!string.IsNullOrEmpty(draggedRange))
            {
                _parent.Spreadsheets[_parent.ActiveSheet].SelectedRange = draggedRange;
                Sheet sheetInstance = _parent.Spreadsheets[_parent.ActiveSheet];
                sheetInstance.SelectedRange = draggedRange;
                // previousCell is read before ActiveCell is replaced, so it still names the old
                // cell for the validation check further down.
                string previousCell = sheetInstance.ActiveCell;
                // The active cell is the first cell of the last range. "A1:B2 D4:E6" gives "D4",
                // and a single "C3" gives "C3".
                string currentCellAddress = draggedRange.Split(' ').LastOrDefault()?.Split(':').FirstOrDefault() ?? string.Empty;
                _parent.GetActiveSheet().ActiveCell = currentCellAddress;
                // The cell's Value is checked by the edit controller, and an invalid-formula text
                // replaces it when one is returned.
                string formulaValue = _parent.ExcelLibrary.GetRangeOfActiveSheet()[_parent.GetActiveSheet().ActiveCell].Value;
                string? invalidFormula = _parent.EditController.TryGetInvalidFormula(
                    _parent.GetActiveSheet().ActiveCell,
                    formulaValue);

                if (_parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected &&
                   SpreadsheetProtectionDialog.GetUnlockedRanges(_parent).Count > 0)
                {
                    _parent.EventAggregator.Notify("ProtectionOptionsChanged", SpreadsheetProtectionDialog.GetProtectedSettings(_parent));
                }

                if (invalidFormula != null)
                {
                    formulaValue = invalidFormula;
                }

                // While an invalid validation edit is pending, CellValueChanged is not raised.
                if (!_parent.EditController.IsInvalidValidationEdit)
                {
                    // The value is paired with the enter-key flag, so listeners can tell an Enter
                    // move from other selection changes.
                    _parent.EventAggregator.Notify("CellValueChanged", (formulaValue, isEnterKey));
                }

                _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
                _parent.EventAggregator.Notify("ModifyMergeIconState", draggedRange);

                // The zero-based row plus one; a null row counts as 0 and gives 1.
                int rowIndexNumber = rowIndexValue.GetValueOrDefault() + 1;
                string cellAddressOfCell = string.Empty;
                // Leaving a list-validated cell records that cell as the previous value in the
                // data validation controller. Entering a list-validated cell refreshes its state.
                if (HasListDataValidation(previousCell))
                {
                    _parent.DataValidationController.isPreviousValue = true;
                    _parent.DataValidationController.PreviousValue = previousCell;
                }

                if (HasListDataValidation(currentCellAddress))
                {
                    _parent.EventAggregator.Notify("CellStateChanged", _parent.ExcelLibrary.GetRangeOfActiveSheet()[currentCellAddress]);
                }

                // Row and column selections keep the active cell for refocusing and set
                // IsSelection. A column selection resets the current row to 1. A cell selection
                // only updates the row, and any other value just clears IsSelection.
                if (isRowOrColumnSelected == "RowSelected")
                {
                    _parent.VirtualScrollController.CurrentRowIndex = rowIndexNumber;
                    cellAddressOfCell = _parent.GetActiveSheet().ActiveCell ?? string.Empty;
                    _parent.IsSelection = true;
                }
                else if (isRowOrColumnSelected == "ColumnSelected")
                {
                    _parent.VirtualScrollController.CurrentRowIndex = 1;
                    cellAddressOfCell = _parent.GetActiveSheet().ActiveCell ?? string.Empty;
                    _parent.IsSelection = true;
                }
                else if (isRowOrColumnSelected == "CellSelected")
                {
                    _parent.VirtualScrollController.CurrentRowIndex = rowIndexNumber;
                    _parent.IsSelection = false;
                }
                else
                {
                    _parent.IsSelection = false;
                }

                // Focus is reapplied only for row or column selections, since only those fill
                // cellAddressOfCell.
                if (!string.IsNullOrEmpty(cellAddressOfCell))
                {
                    await this._parent.InvokeMethod("sfBlazor.Spreadsheet.focus", this._parent.DataId, cellAddressOfCell, currentCellAddress, this._parent.GetActiveSheet()).ConfigureAwait(false);
                }

                // The Selected callback receives the sheet name and the full range text joined by
                // '!'.
                if (this._parent.Selected.HasDelegate)
                {
                    var args = new SelectedEventArgs()
                    {
                        Range = sheetInstance.Name + "!" + draggedRange,
                    };
                    await this._parent.Selected.InvokeAsync(args).ConfigureAwait(false);
                }
            }

            // The footer aggregate is refreshed whenever it is shown, even for an empty range.
            if (this._parent.ShowAggregate)
            {
                _parent.EventAggregator.Notify("UpdateFooterAggregate", draggedRange);
            }
        }

        /// <summary>
        /// List validation is AllowType User. With requireDropdownArrow, a rule that suppresses its
        /// arrow also gives false; without it, any list rule gives true.
        /// </summary>
        private bool HasListDataValidation(string cellAddress, bool requireDropdownArrow = false)
        {
            var cell = _parent.ExcelLibrary.GetRangeOfActiveSheet()[cellAddress];
            var validation = cell.DataValidation;
            if (validation == null || validation.AllowType != ExcelDataType.User)
            {
                return false;
            }

            return !requireDropdownArrow || !validation.IsSuppressDropDownArrow;
        }

        /// <summary>
        /// Hides the autofill menu.
        /// </summary>
        [JSInvokable]
        public async void UpdateAutofillUI(string value)
        {
            // Only hides the autofill menu, whatever value is sent.
            _parent.EventAggregator.Notify("HideAutofillMenu", null);
        }

        /// <summary>
        /// To update the cell copy.
        /// </summary>
        /// <param name="action">The action string value.</param>
        /// <param name="selectedRange">The selected range address.</param>
        /// <param name="dataRange">Range of the data value.</param>
        /// <param name="fillRange">Range of the cell to be filled.</param>
        /// <param name="copydataRange">The data range index.</param>
        /// <param name="fillSelectedRange">The fill range index.</param>
        /// <param name="sheetIndex">The index of active sheet position.</param>
        /// <param name="isAutoFillShortcut">The boolean check whether is was triggered from shortcut key.</param>
        /// <param name="direction">The direction of the drag.</param>
        [JSInvokable]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S1172:Unused method parameters should be removed", Justification = "<Pending>")]
        public async Task UpdateCellCopyRange(string action, string selectedRange, string dataRange, string fillRange, int[] copydataRange, int[] fillSelectedRange, int sheetIndex, string direction, bool isAutoFillShortcut)
        {
            // A fill range that contains any merged cell stops the autofill before any event is
            // raised and shows the MergeAutofill message.
            if (_parent.ExcelLibrary.GetActiveWorksheet().Range[fillRange].Cells.Any(x => x.IsMerged))
            {
                _parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "MergeAutofill"));
                return;
            }

            // The begin event comes first and can cancel; TriggerActionBegin then gets its own
            // chance to stop the action. Both checks run before the spinner is shown, so an early
            // return leaves no spinner to hide.
            if (_parent.AutofillActionBegin.HasDelegate)
            {
                var beginArgs = new AutofillActionBeginEventArgs
                {
                    DataRange = dataRange,
                    FillRange = fillRange,
                    Direction = direction,
                };
                await _parent.AutofillActionBegin.InvokeAsync(beginArgs).ConfigureAwait(false);
                if (beginArgs.Cancel)
                {
                    return;
                }
            }

            if (!_parent.TriggerActionBegin("Autofill"))
            {
                return;
            }

            await _parent.SpinnerRef.ShowAsync().ConfigureAwait(false);
            // The index arrays, sheet index, direction and shortcut flag go to the controller; the
            // address strings are used only for the events and the autofill menu.
            await _parent.AutofillController.PerformAutofillAsync(copydataRange, fillSelectedRange, sheetIndex, direction, isAutoFillShortcut).ConfigureAwait(false);
            if (_parent.AutofillActionEnd.HasDelegate)
            {
                await _parent.AutofillActionEnd.InvokeAsync(new()
                {
                    DataRange = dataRange,
                    FillRange = fillRange,
                    Direction = direction,
                }).ConfigureAwait(false);
            }

            // The content is refreshed to update the active cell position after the end event has
            // run.
            _parent.EventAggregator.Notify("ContentRefresh", "updateActivecellPosition");

            // The tuple handed to the autofill menu keeps both the address and the index forms of
            // the data and fill ranges.
            var args = Tuple.Create(dataRange, fillRange, copydataRange, fillSelectedRange, sheetIndex, direction);
            _parent.RequestType = "AutoFillSeries";

            // Fills started from a shortcut key do not show the autofill menu.
            if (!isAutoFillShortcut)
            {
                _parent.EventAggregator.Notify("ShowAutofillMenu", args);
            }

            // The spinner is hidden and telemetry is logged only after a fill that actually ran.
            await _parent.SpinnerRef.HideAsync().ConfigureAwait(false);
            SpreadsheetTelemetry.LogTelemetry(_parent, true, "AutoFill");
        }

        /// <summary>
        /// Update the active cell address while dragging using mouse.
        /// </summary>
        /// <param name="activeCell">The cell address.</param>
        /// <param name="type">Type of move.</param>
        [JSInvokable]
        public async Task UpdateActiveCellWhileDrag(string activeCell, string type)
        {
            // Only "mousedown" moves the active cell; every other type is ignored.
            if (type == "mousedown")
            {
                _parent.GetActiveSheet().ActiveCell = activeCell;
            }
        }

        /// <summary>
        /// To Show the validation dialog.
        /// </summary>
        /// <param name="action">The action type.</param>
        [JSInvokable]
        public async Task ShowValidationDialog(string action)
        {
            // The pair (true, action) is the same payload that autofill and the named-range checks
            // send to the validation dialog.
            Tuple<bool, string> tupleArgs = new Tuple<bool, string>(true, action);
            _parent.EventAggregator.Notify("ShowValidationDialog", tupleArgs);
        }

        /// <summary>
        /// To clear the content in range selection.
        /// </summary>
        /// <param name="selectedRange">The selected range address.</param>
        [JSInvokable]
        public async Task ClearRangeSelection(string selectedRange)
        {
            // Clears only contents (ClearOperationType.ClearContents) through the clear
            // controller.
            _parent.ClearController.ApplyClear(ClearOperationType.ClearContents);
        }

        /// <summary>
        /// Update row height in excel workbook.
        /// </summary>
        /// <param name="range">The selected range.</param>
        /// <param name="rowHeight">The newly resized height.</param>
        [JSInvokable]
        public void UpdateRowHeight(string range, double rowHeight)
        {
            // The sheet is looked up by the active sheet's Index in the workbook's Worksheets, and
            // the height is applied to every row of range at once.
            int activeSheetIndex = _parent.GetActiveSheet().Index;
            _parent.WorkBook.Worksheets[activeSheetIndex].Range[range].RowHeight = rowHeight;
            // The row header is then refreshed with the new height.
            _parent.EventAggregator.Notify("VirtualRowHeaderRefresh", rowHeight);
        }

        /// <summary>
        /// To update the virtual scroll top and left in dotnet side.
        /// </summary>
        /// <param name="scrollTop">The scroll top.</param>
        /// <param name="scrollLeft">The scroll left.</param>
        [JSInvokable]
        public async Task ScrollTopAndLeftUpdation(double scrollTop = 0, double scrollLeft = 0)
        {
            // Only records the positions; nothing is redrawn here. CreateNamedRange reads these
            // values later.
            _parent.VirtualScrollController.ScrollTop = scrollTop;
            _parent.VirtualScrollController.ScrollLeft = scrollLeft;
        }

        /// <summary>
        /// To handle the key down on client.
        /// </summary>
        /// <param name="keyValue">The key down value.</param>
        /// <param name="isControlKey">The is control or meta key status.</param>
        [JSInvokable]
        public async Task KeyActionHandler(string keyValue, bool isControlKey)
        {
            // Only Key and the control flag are carried over, so the other modifier flags keep
            // their default of false.
            KeyboardEventArgs args = new KeyboardEventArgs
            {
                Key = keyValue,
                CtrlKey = isControlKey,
            };
            // The autofill menu is hidden before the history manager sees the key.
            _parent.EventAggregator.Notify("HideAutofillMenu", null);
            _parent.HistoryManagerModule.OnKeyDown(args);
        }

        /// <summary>
        /// Click event for client filter close.
        /// </summary>
        [JSInvokable]
        public void FilterPopupClose()
        {
            // Works only while a filter dialog instance exists. ExcelDialog is true just for the
            // FilterComponentUpdate notification and is set back to false afterwards.
            if (_parent.FilterModule.FilterDialogInstance != null)
            {
                _parent.FilterModule.ExcelDialog = true;
                _parent.FilterModule.IsFilterIconClicked = false;
                _parent.EventAggregator.Notify("FilterComponentUpdate", null);
                _parent.FilterModule.ExcelDialog = false;
            }
        }

        /// <summary>
        /// To get filter icon position.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">YPosition.</param>
        [JSInvokable]
        public void GetFilterIconPosition(string x, string y)
        {
            // The position is kept as the strings sent by the script. The dialog is marked as
            // shown before FilterPopupPositioned is raised.
            _parent.FilterModule.FilterDialogXposition = x;
            _parent.FilterModule.FilterDialogYposition = y;
            _parent.FilterModule.IsFilterDialogShow = true;
            _parent.EventAggregator.Notify("FilterPopupPositioned", null);
        }

        /// <summary>
        /// To Add the named range.
        /// </summary>
        /// <param name="name">The name of the range.</param>
        /// <param name="range">The range that to be named.</param>
        /// <param name="scope">The scope name.</param>
        [JSInvokable]
        public void CreateNamedRange(string name, string range, string scope)
        {
            // State is captured up front. The full reference address and the active cell come from
            // the range as sent, and the current scroll position and selection are kept for
            // ProcessAddedRanges.
            var newNamedRanges = new List<NamedRangeInfo>();
            Sheet activeSheet = _parent.GetActiveSheet();

            var referenceRange = NamedRangeController.CreateFullRangeAddress(range, activeSheet);
            var activeCellName = NamedRangeController.DetermineActiveCell(range, activeSheet.ActiveCell);
            int sheetIndex = _parent.ActiveSheet;
            double scrollTop = _parent.VirtualScrollController.ScrollTop;
            double scrollLeft = _parent.VirtualScrollController.ScrollLeft;
            // Whitespace between selected ranges becomes a comma, so "A1:B2 C3:D4" becomes
            // "A1:B2,C3:D4".
            string currentSelectedRange = Regex.Replace(activeSheet.SelectedRange, @"\s+", ",");
            // The scope argument is replaced, so every name created here is workbook-scoped, and
            // RangeHasData is checked against the workbook.
            scope = "Workbook";
            // An empty name or range returns quietly without any message.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(range))
            {
                return;
            }

            // A name rejected by RangeValidator shows the InvalidName message and nothing is
            // added.
            if (!RangeValidator.IsValidNamedRangeName(name))
            {
                ShowNamedRangeError("InvalidName");
                return;
            }

            // The normalized range is used only for the data check. The stored reference is
            // referenceRange, built earlier from the range as sent.
            range = SfSpreadsheet.NormalizeMultipleRanges(range);
            // A range without data is refused with the no-data message.
            if (!_parent.NamedRangeController.RangeHasData(range, scope))
            {
                _parent.NamedRangeController.ShowNoDataError();
                return;
            }

            var namedRange = new NamedRangeInfo
            {
                Name = name,
                Range = referenceRange,
                Scope = scope,
                ActiveCell = activeCellName,
            };

            newNamedRanges.Add(namedRange);

            // TriggerActionBegin can still stop the addition after all checks pass;
            // TriggerActionComplete is raised only when the name was actually added.
            if (!_parent.TriggerActionBegin("NameManager"))
            {
                return;
            }

            _parent.NamedRangeController.ProcessAddedRanges(newNamedRanges, activeSheet, sheetIndex, scrollTop, scrollLeft, currentSelectedRange);
            _parent.TriggerActionComplete("NameManager");
        }

        /// <summary>
        /// To prevent editer div before the dialog close.
        /// </summary>
        /// <param name="IsClose">Bool value.</param>
        [JSInvokable]
        public void IsPreventEditerDiv(bool IsClose)
        {
            // Keep edit mode while the validation error dialog is showing.
            if (_parent.EditController.IsValidationErrorDialogShowing)
            {
                _parent.EditController.IsEdit = true;
                return;
            }

            // Otherwise edit mode simply follows IsClose.
            _parent.EditController.IsEdit = IsClose;
        }

        /// <summary>
        /// To show named range error.
        /// </summary>
        /// <param name="errorType">The type of errory to be Show.</param>
        private void ShowNamedRangeError(string errorType)
        {
            // The dialog key sent is InvalidName in every case.
            Tuple<bool, string> tupleArgs = new Tuple<bool, string>(true, "InvalidName");
            _parent.EventAggregator.Notify("ShowValidationDialog", tupleArgs);
        }

        /// <summary>
        /// To update formula in cell on focus out.
        /// </summary>
        /// <param name="formulaValue">The formula value.</param>
        [JSInvokable]
        public void UpdateCellFormulaFocusOut(string formulaValue)
        {
            // Uses the same FormulaBarValueChanged message that MouseDownHandler sends.
            _parent.EventAggregator.Notify("FormulaBarValueChanged", formulaValue);
        }

        /// <summary>
        /// To insert a new sheet.
        /// </summary>
        /// <param name="index">The sheet index.</param>
        [JSInvokable]
        public async Task InsertNewSheet(int? index)
        {
            // sheetIndex is the last existing index. An index past it is ignored, and no index
            // inserts at the last position; with three sheets, 5 is ignored, 1 inserts at 1, and
            // null inserts at 2.
            int sheetIndex = _parent.Spreadsheets.Count - 1;
            if (index.HasValue && index.Value > sheetIndex)
            {
                return;
            }

            int positionIndex = index ?? sheetIndex;
            // The footer receives an anonymous object that asks for one sheet at positionIndex.
            _parent.EventAggregator.Notify("FooterComponentUpdate", new { Operation = "Insert", StartIndex = positionIndex, SheetsToInsert = 1 });
        }

        /// <summary>
        /// To Show the filter Icon.
        /// </summary>
        /// <param name="action">Filter Icon Click or Just refresh UI after Excel processing.</param>
        [JSInvokable]
        public async Task InitiateFilterUI(string action)
        {
            // The action string is passed through unchanged to the filter module.
            await _parent.FilterModule.FilterUIHandler(action).ConfigureAwait(false);
        }

        /// <summary>
        /// To show the save as dialog.
        /// </summary>
        [JSInvokable]
        public async Task ExportDialog()
        {
            // Only raises ShowSaveAsDialog.
            _parent.EventAggregator.Notify("ShowSaveAsDialog", null);
        }

        /// <summary>
        /// Update the state of the clipboard when closing tab.
        /// </summary>
        [JSInvokable]
        public async void PasteDisabled()
        {
            // Sends the clipboard state message with "Escape".
            _parent.EventAggregator.Notify("ModifyClipboardState", "Escape");
        }

        /// <summary>
        /// External paste values.
        /// </summary>
        /// <param name="externalValues">The external values to paste.</param>
        [JSInvokable]
        public void ExternalPasteValues(string externalValues)
        {
            // Each call appends, so text sent over several calls is joined in arrival order.
            _parent.ExternalPasteValues = _parent.ExternalPasteValues + externalValues;
        }

        /// <summary>
        /// Method used to copy column and row values to perform the paste operation for source workbook.
        /// </summary>
        /// <param name="rowIndex">Row index values of the copied range.</param>
        /// <param name="colIndex">Column index of the copied range.</param>
        /// <param name="args">Copied value.</param>
        /// <param name="action">Action of the copied range.</param>
        [JSInvokable]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S1172:Unused method parameters should be removed", Justification = "<Pending>")]
        public async Task CopyValuesUpdate(int[] rowIndex, int[] colIndex, object args, string action)
        {
            // The row and column index arrays, the copied value and the action are forwarded
            // together to the clipboard controller.
            await _parent.ClipboardController.UpdateCopyStyleValues(rowIndex, colIndex, args, action).ConfigureAwait(false);
        }

        /// <summary>
        /// To update the copied value based on the range.
        /// </summary>
        /// <param name="action">The action performed.</param>
        /// <param name="copySelectedRange">The copied range.</param>
        /// <param name="pasteSelectedRange">The pasted range.</param>
        /// <param name="copySheetName">The copied sheet name.</param>
        /// <param name="pasteSheetName">The pasted sheet name.</param>
        /// <param name="externalCopy">Method to identify if the copy is performed externally.</param>
        /// <param name="copiedInfoArgs">Copy pasted info.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task UpdateCellByCopyRange(string action, string copySelectedRange, string pasteSelectedRange, string copySheetName, string pasteSheetName, bool externalCopy, object copiedInfoArgs)
        {
            // Both sheet names and both ranges are passed, so copy and paste may be on different
            // sheets; externalCopy marks copies from outside the component.
            await _parent.ClipboardController.PerformClipboardRange(action, copySelectedRange, pasteSelectedRange, copySheetName, pasteSheetName, externalCopy, copiedInfoArgs).ConfigureAwait(false);
        }

        /// <summary>
        /// To set the image chunks based on the chunk id and the first chunk flag.
        /// </summary>
        /// <param name="id">The unique id to identify the image.</param>
        /// <param name="base64Chunk">The base64 chunk value.</param>
        /// <param name="isFirstChunk">The flag to identify the first chunk.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task SetImageChunks(string base64Chunk, string id, bool isFirstChunk)
        {
            // Pieces with an empty id are dropped. isFirstChunk is passed through to mark the
            // first piece of an image.
            if (!string.IsNullOrEmpty(id))
            {
                await _parent.ImageController.SaveImageChunks(base64Chunk, id, isFirstChunk).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Finalize the image upload process by processing the stored chunks.
        /// </summary>
        /// <param name="id">The unique id to identify the image.</param>
        /// <param name="top">The top position of the image.</param>
        /// <param name="left">The left position of the image.</param>
        /// <param name="height">The height of the image.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="rowIndexes">The starting row index of the image.</param>
        /// <param name="colIndexes">The starting column index of the image.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task FinalizeImageUpload(string id, int top, int left, int height, int width, int rowIndexes, int colIndexes)
        {
            // Finishing an id that has no stored chunks does nothing. Otherwise the gathered data
            // is inserted with the given position, size and starting cell.
            if (!_parent.ImageController.ImageChunks.TryGetValue(id, out var chunk))
            {
                return;
            }

            await _parent.ImageController.ImageInsertion(chunk, id, top, left, height, width, rowIndexes, colIndexes).ConfigureAwait(false);
        }

        /// <summary>
        /// Check if the YOverlay is active and update the selectedImageId accordingly.
        /// </summary>
        /// <param name="isOverlayActive">Indicates whether the overlay is active or not.</param>
        /// <param name="overlayId">The ID of the selected overlay element.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task CheckOverlayActive(bool isOverlayActive, string overlayId)
        {
            // The overlay flag is recorded and broadcast first, whatever kind of overlay it is.
            _parent.ImageController.IsOverlayActive = isOverlayActive;
            _parent.EventAggregator.Notify("OverlayStateChanged", null);
            // A chart is recognised from the overlay id: "_overlay" is removed ignoring case, and
            // the rest must contain "chart" in any case. "Chart1_overlay" gives "Chart1".
            var chartId = overlayId?.Replace("_overlay", string.Empty, StringComparison.OrdinalIgnoreCase);
            var isChart = !string.IsNullOrEmpty(chartId) && chartId.Contains("chart", StringComparison.OrdinalIgnoreCase);
            // Non-chart overlays clear SelectedChartId.
            _parent.ChartController.SelectedChartId = isChart ? chartId : null;
            var chartInfo = _parent.ChartController.GetChartInfo(chartId);

            // The chart selection is cleared when the overlay is inactive or is not a chart. An
            // active chart overlay announces its id and asks the script to remove the selection
            // for the chart's range.
            if (!isOverlayActive || !isChart)
            {
                _parent.EventAggregator.Notify("ChartSelectionChanged", null);
            }

            if (isOverlayActive && isChart)
            {
                _parent.EventAggregator.Notify("ChartSelectionChanged", chartId);
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.removeChartSelection", _parent.DataId, chartInfo.Range, false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Rearrange the image with new position and size values.
        /// </summary>
        /// <param name="id">The unique id to identify the image.</param>
        /// <param name="top">The top position of the image.</param>
        /// <param name="left">The left position of the image.</param>
        /// <param name="height">The height of the image.</param>
        /// <param name="width">The width of the image.</param>
        /// <param name="rowIndexes">The starting row index of the image.</param>
        /// <param name="colIndexes">The starting column index of the image.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task RearrangeImage(string id, int top, int left, int height, int width, int rowIndexes, int colIndexes)
        {
            // Position, size and starting cell are forwarded to ImageUndoRedoTracker.
            await _parent.ImageController.ImageUndoRedoTracker(id, top, left, height, width, rowIndexes, colIndexes).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete the image from the spreadsheet.
        /// </summary>
        /// <param name="id">The unique id to identify the image.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task DeleteImage(string id)
        {
            // The overlay is marked inactive and the controller deletes the image before
            // OverlayStateChanged is raised.
            _parent.ImageController.IsOverlayActive = false;
            await _parent.ImageController.DeleteImageAsync(id).ConfigureAwait(false);
            _parent.EventAggregator.Notify("OverlayStateChanged", null);
            // A null id stops after the controller call. Otherwise any picture with that name in
            // the active worksheet is also removed from the workbook.
            if (id == null)
            {
                return;
            }

            var worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            if (worksheet.Pictures[id] != null)
            {
                worksheet.Pictures[id].Remove();
            }
        }

        /// <summary>
        /// To perform the image cut or copy operation.
        /// </summary>
        /// <param name="imageId">The image id.</param>
        /// <param name="operation">The operation name.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task ImageCutCopyOperation(string imageId, string operation)
        {
            // The operation name is forwarded unchanged, together with the image id, to the image
            // controller.
            await _parent.ImageController.ImageClipboardOperation(imageId, operation).ConfigureAwait(false);
        }

        /// <summary>
        /// To perform the image paste operation.
        /// </summary>
        /// <param name="sourceId">The source image id.</param>
        /// <param name="newId">The newly pasted image id.</param>
        /// <param name="top">The image top position value.</param>
        /// <param name="left">The image left position value.</param>
        /// <param name="width">The image width value.</param>
        /// <param name="height">The image height value.</param>
        /// <param name="isCut">To identify whether the image is cut or copied.</param>
        /// <param name="scrollInfo">The scroll information.</param>
        /// <param name="rowIndex">The pasted row index.</param>
        /// <param name="colIndex">The pasted column index.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        public async Task ImagePasteOperation(string sourceId, string newId, double top, double left, double width, double height, bool isCut, object scrollInfo, int rowIndex, int colIndex)
        {
            // With nothing copied, a paste request does nothing.
            if (_parent.ImageController.CopiedImageInfo == null)
            {
                return;
            }

            await _parent.ImageController.PicturePasteOperation(sourceId, newId, top, left, width, height, isCut, scrollInfo, rowIndex, colIndex).ConfigureAwait(false);
        }

        #region Chart

        /// <summary>
        /// An event triggered when a new chart is inserted.
        /// </summary>
        /// <param name="chartType">The chart type.</param>
        /// <param name="range">The selected range.</param>
        /// <param name="chartId">The chart id.</param>
        /// <param name="theme">The chart theme.</param>
        /// <param name="isSeriesInRows">The chart series in rows.</param>
        /// <returns>A task representing the asynchronous insert operation.</returns>
        [JSInvokable]
        public async Task InsertChart(string chartType, string range, string chartId, string theme, bool isSeriesInRows)
        {
            // An empty chart type or range inserts nothing; chartId and theme are passed on
            // unchecked.
            if (string.IsNullOrEmpty(chartType) || string.IsNullOrEmpty(range))
            {
                return;
            }

            await _parent.ChartController.InsertChartAsync(chartType, range, chartId, theme, isSeriesInRows).ConfigureAwait(false);
        }

        /// <summary>
        /// An event triggered when chart is deleted.
        /// </summary>
        /// <param name="id">The chart id.</param>
        /// <returns>A task representing the asynchronous delete operation.</returns>
        [JSInvokable]
        public async Task DeleteChart(string id)
        {
            // As with DeleteImage, the overlay is marked inactive before deletion and the state is
            // broadcast afterwards.
            _parent.ImageController.IsOverlayActive = false;
            await _parent.ChartController.DeleteChartAsync(id).ConfigureAwait(false);
            _parent.EventAggregator.Notify("OverlayStateChanged", null);
        }

        /// <summary>
        /// An event triggered when chart is rearranged.
        /// </summary>
        /// <param name="id">The chart id.</param>
        /// <param name="top">The chart top.</param>
        /// <param name="left">The chart left.</param>
        /// <param name="height">The chart height.</param>
        /// <param name="width">The chart width.</param>
        /// <param name="rowIndexes">The chart rowIndex.</param>
        /// <param name="colIndexes">The chart colIndex.</param>
        /// <returns>A task representing the asynchronous rearrange operation.</returns>
        [JSInvokable]
        public async Task RearrangeChart(string id, int top, int left, double height, double width, int rowIndexes, int colIndexes)
        {
            // Unlike RearrangeImage, height and width arrive as doubles here.
            await _parent.ChartController.RearrangeChartAsync(id, top, left, height, width, rowIndexes, colIndexes).ConfigureAwait(false);
        }

        /// <summary>
        /// An event triggered when the chart is clipboard operation.
        /// </summary>
        /// <param name="chartId">The chart Id.</param>
        /// <param name="operation">The chart cut/copy operation.</param>
        /// <returns>A task representing the chart cut/copy operation.</returns>
        [JSInvokable]
        public async Task ChartClipCopyOperation(string chartId, string operation)
        {
            // The "_overlay" suffix is removed with ordinal, case-sensitive matching, so
            // "chart2_overlay" becomes "chart2". This differs from CheckOverlayActive, which
            // ignores case.
            var id = chartId.Replace("_overlay", "", StringComparison.Ordinal);
            await _parent.ChartController.ClipCopyOperationAsync(id, operation).ConfigureAwait(false);
        }

        /// <summary>
        /// To perform the chart paste operation.
        /// </summary>
        /// <param name="pasteCellAddress">The target cell address.</param>
        /// <param name="scrollTop">The scroll top value.</param>
        /// <param name="scrollLeft">The scroll left value.</param>
        /// <returns>A task representing the chart paste operation.</returns>
        [JSInvokable]
        public async Task ChartClipPasteOperation(string pasteCellAddress, int scrollTop, int scrollLeft)
        {
            // The target cell and the scroll offsets go straight to the chart controller.
            await _parent.ChartController.ClipPasteOperationAsync(pasteCellAddress, scrollTop, scrollLeft).ConfigureAwait(false);
        }
        #endregion

        /// <summary>
        /// Executes a WebMCP tool command and returns the serialized result.
        /// Called from JavaScript when navigator.modelContext.callTool() is invoked for an imperative-mode
        /// spreadsheet component.
        /// </summary>
        /// <param name="command">The command key (for example, <c>get_tool_info</c>).</param>
        /// <param name="argsJson">The JSON-serialized arguments dictionary supplied by the caller (may be null or empty).</param>
        /// <returns>A JSON string containing the result.</returns>
        [JSInvokable]
        public async Task<string> InvokeWebMcpToolExecute(string command, string argsJson)
        {
            // When the feature is off or no adapter exists, an error result is returned in the
            // same shape as tool replies: isError plus one text content item.
            if (!_parent.EnableWebMcp || _parent._webMcpAdapter == null)
            {
                return JsonSerializer.Serialize(
                    new
                    {
                        isError = true,
                        content = new[]
                        {
                            new { type = "text", text = "WebMCP is not enabled on this component." },
                        },
                    });
            }

            // args stays null for empty or whitespace input. Otherwise each top-level value, which
            // System.Text.Json delivers as a JsonElement, is turned into a plain .NET value.
            Dictionary<string, object?>? args = null;
            if (!string.IsNullOrWhiteSpace(argsJson))
            {
                try
                {
                    var sparse = JsonSerializer.Deserialize<Dictionary<string, object?>>(argsJson);
                    if (sparse != null)
                    {
                        args = new Dictionary<string, object?>(sparse.Count);
                        foreach (var kvp in sparse)
                        {
                            args[kvp.Key] = ConvertJsonElement(kvp.Value);
                        }
                    }
                }
                catch (JsonException)
                {
                    // Malformed JSON is not reported. The command runs with an empty dictionary
                    // instead, unlike empty input, which gives null.
                    args = new Dictionary<string, object?>();
                }
            }

            // ConfigureAwait(true) resumes on the captured context once the tool handler finishes.
            var response = await this._parent._webMcpAdapter.ExecuteHandler(command, args).ConfigureAwait(true);
            // Replies use camelCase property names.
            return JsonSerializer.Serialize(response, WebMcpJsonSerializerOptions);
        }

        /// <summary>
        /// One options instance is shared by every tool reply.
        /// </summary>
        private static readonly JsonSerializerOptions WebMcpJsonSerializerOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };

        /// <summary>
        /// Recursively converts a deserialized <see cref="JsonElement"/> node to a plain
        /// .NET type (string, double, long, bool, Dictionary&lt;string, object?&gt;, List&lt;object?&gt;, or null)
        /// suitable for passing to the adapter's coercion helpers.
        /// </summary>
        private static object? ConvertJsonElement(object? value)
        {
            // Dispatches by runtime type. A JsonElement goes to the typed overload, dictionaries
            // and lists are copied with their contents converted, and anything else is returned
            // unchanged.
            if (value == null)
            {
                return null;
            }

            if (value is JsonElement element)
            {
                return ConvertJsonElement(element);
            }

            if (value is Dictionary<string, object?> dict)
            {
                var converted = new Dictionary<string, object?>(dict.Count);
                foreach (var kvp in dict)
                {
                    converted[kvp.Key] = ConvertJsonElement(kvp.Value);
                }

                return converted;
            }

            if (value is List<object?> list)
            {
                var converted = new List<object?>(list.Count);
                foreach (var item in list)
                {
                    converted.Add(ConvertJsonElement(item));
                }

                return converted;
            }

            return value;
        }

        private static object? ConvertJsonElement(JsonElement element)
        {
            // Whole numbers that fit a long become long, and others become double, so 42 gives 42L
            // and 2.5 gives 2.5. Objects and arrays recurse through ConvertObject and
            // ConvertArray. Null, undefined and any other kind give null.
            return element.ValueKind switch
            {
                JsonValueKind.String => element.GetString(),
                JsonValueKind.Number => element.TryGetInt64(out long longValue)
                    ? longValue
                    : element.GetDouble(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Null or JsonValueKind.Undefined => null,
                JsonValueKind.Object => ConvertObject(element),
                JsonValueKind.Array => ConvertArray(element),
                _ => null,
            };
        }

        private static Dictionary<string, object?> ConvertObject(JsonElement element)
        {
            // A repeated property name keeps its last value, because the indexer assignment
            // overwrites earlier ones.
            var dict = new Dictionary<string, object?>();
            foreach (var prop in element.EnumerateObject())
            {
                dict[prop.Name] = ConvertJsonElement(prop.Value);
            }

            return dict;
        }

        private static List<object?> ConvertArray(JsonElement element)
        {
            // Items keep their order, and nested values are converted recursively.
            var list = new List<object?>();
            foreach (var item in element.EnumerateArray())
            {
                list.Add(ConvertJsonElement(item));
            }

            return list;
        }

        /// <summary>
        /// Releases the .NET object reference.
        /// </summary>
        internal void Dispose()
        {
            // Releasing the reference ends script calls through it. _parent is cleared, so the
            // adaptor must not be used afterwards.
            _dotnetRef?.Dispose();
            _parent = null!;
        }
    }
}
