/*
 * Reacts to clicks on spreadsheet cells by reading the clicked cell from the active worksheet and
 * deciding what text the editing surfaces should show. A single click publishes one value as
 * CellValueChanged through the event aggregator: the cell's formula, a stored invalid formula, a
 * pending formula edit or the plain value. A double click checks editing permission and sheet
 * protection, then calls the client-side refreshEditor script with the formula and value. Both
 * paths read shared state from the owning spreadsheet, and Dispose clears that reference so later
 * calls return early.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components.Web;
    using Syncfusion.XlsIO;

    /// <summary>
    /// Cell event handlers.
    /// </summary>
    internal class CellEventHandlers
    {
        /// <summary>
        /// Owning component, set in the constructor and cleared by Dispose, which is why each
        /// handler checks it for null.
        /// </summary>
        private SfSpreadsheet _spreadsheet;

        public CellEventHandlers(SfSpreadsheet spreadsheet)
        {
            _spreadsheet = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        /// <summary>
        /// OnCellClick.
        /// </summary>
        /// <param name="args">DomEventArgs.</param>
        /// <param name="row">Range.</param>
        /// <param name="cell">Range.</param>
        /// <returns>Task.</returns> 
        internal async Task HandleCellClick(MouseEventArgs args, IRange row, IRange cell)
        {
            if (this._spreadsheet == null || (args.ShiftKey && args.Type == "click"))
            {
                return;
            }

            // While a validation error dialog is open, clicks leave the current edit state
            // untouched.
            if (this._spreadsheet.EditController.IsValidationErrorDialogShowing)
            {
                return;
            }

            this._spreadsheet.VirtualScrollController.CurrentRowIndex = row.Row;
            var range = this._spreadsheet.ExcelLibrary.GetRangeOfActiveSheet()[row.Row, cell.Column];
            string formulaCell = range.Formula;
            var editController = this._spreadsheet.EditController;
            // True when the value being edited starts with '=', e.g. "=A1+1", so UpdateCellFormula
            // can keep that pending edit instead of the clicked cell's value.
            bool isFormulaEdit = editController.EditedValue != null && editController.EditedValue.StartsWith('=');
            this._spreadsheet.IsNameRange = true;
            // The formula or value is published only when selection is allowed and the request
            // type is not SheetCellReference.
            if (this._spreadsheet.GetClientOption().isSelectionAllowed && this._spreadsheet.RequestType != "SheetCellReference")
                {
                    this.UpdateCellFormula(cell, formulaCell, isFormulaEdit);
                }
            
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// HandleCellDoubleClick.
        /// </summary>
        /// <param name="row">Range.</param>
        /// <param name="cell">Range.</param>
        /// <param name="editableCellRef">Object.</param>
        /// <returns>Task.</returns> 
        internal async Task HandleCellDoubleClick(IRange row, IRange cell, object editableCellRef)
        {
            if (this._spreadsheet == null || !this._spreadsheet.AllowEditing)
            {
                return;
            }

            // A locked cell on a password-protected sheet raises a ProtectionError validation
            // dialog instead of opening the editor.
            if (((ITabSheet)this._spreadsheet.ExcelLibrary.GetActiveWorksheet()).IsPasswordProtected && cell.CellStyle.Locked)
            {
                Tuple<bool, string> args = new Tuple<bool, string>(true, "ProtectionError");
                _spreadsheet.EventAggregator.Notify("ShowValidationDialog", args);
                return;
            }

            var range = this._spreadsheet.ExcelLibrary.GetRangeOfActiveSheet();
            string formulaCell = range[row.Row, cell.Column].Formula;
            string displayText = range[row.Row, cell.Column].Value;
            var invalidFormula = _spreadsheet.EditController.TryGetInvalidFormula(cell.AddressLocal, range[row.Row, cell.Column].DisplayText);
            // A stored invalid formula is used only when the cell has no formula, so the editor
            // opens with that stored text.
            if (formulaCell == null && invalidFormula != null)
            {
                formulaCell = invalidFormula;
            }
            // The boolean after ActiveCell tells the script whether a formula exists; the formula
            // and the display text follow as separate arguments.
            await _spreadsheet.InvokeMethod("sfBlazor.Spreadsheet.refreshEditor", this._spreadsheet.DataId, null, editableCellRef, true, this._spreadsheet.GetClientOption().currentSheet.ActiveCell, formulaCell != null, formulaCell, false, displayText).ConfigureAwait(false);
        }

        /// <summary>
        /// Publishes the text to show for the clicked cell; nothing is published for a locked cell
        /// on a protected sheet.
        /// </summary>
        private void UpdateCellFormula(IRange cell, string formulaCell, bool isFormulaEdit)
        {
            bool isProtected = ((ITabSheet)this._spreadsheet.ExcelLibrary.GetActiveWorksheet()).IsPasswordProtected;
            var invalidFormula = _spreadsheet.EditController.TryGetInvalidFormula(cell.AddressLocal, cell.DisplayText);

            if (isProtected && cell.CellStyle.Locked)
            {
                return;
            }

            object editedValue;

            // Priority is a non-empty formula, then a stored invalid formula, then a pending
            // formula edit, then the cell's value; e.g. an empty cell clicked while "=SUM(" is
            // being edited publishes "=SUM(".
            if (!string.IsNullOrEmpty(formulaCell))
            {
                editedValue = formulaCell;
            }
            else if (invalidFormula != null)
            {
                editedValue = invalidFormula;
            }
            else if (isFormulaEdit && _spreadsheet.EditController.EditedValue != null)
            {
                editedValue = _spreadsheet.EditController.EditedValue;
            }
            else
            {
                editedValue = cell.Value;
            }
            _spreadsheet.EventAggregator.Notify("CellValueChanged", editedValue);
        }

        /// <summary>
        /// After this call both handlers return at once, because the spreadsheet reference is null.
        /// </summary>
        internal void Dispose()
        {
            this._spreadsheet = null;
        }
    }
}
