/*
 * Records a data validation change as two per-cell snapshots, before and after, for the affected
 * range. Execute switches to the recorded sheet and pushes an equivalent command onto the opposite
 * history stack. It then writes back the before snapshot on undo, or the after snapshot otherwise,
 * one cell at a time through the data validation controller. Finally it asks for a content refresh
 * and puts back scroll, selection and active cell.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Stores the validation state of a single cell.
    /// </summary>
    internal class CellValidationState
    {
        /// <summary>
        /// A null Validation stands for a cell that had no validation; restoring such a cell passes
        /// null to the controller for that address.
        /// </summary>
        internal string CellAddress { get; set; }

        internal ValidationRule Validation { get; set; }
    }

    /// <summary>
    /// Stores a snapshot of validation states for a cell range.
    /// </summary>
    internal class ValidationStateSnapshot
    {
        internal string Range { get; set; }

        /// <summary>
        /// Restoring walks only this list, so cells missing from it keep whatever validation they
        /// currently have.
        /// </summary>
        internal List<CellValidationState> CellStates { get; set; } = new();

        internal int CellCount => this.CellStates.Count;

        internal bool IsEmpty => this.CellStates.Count == 0;
    }

    /// <summary>
    /// Represents a data validation history command supporting undo/redo operations.
    /// </summary>
    internal class DataValidationCommand : HistoryCommandBase
    {
        #region Properties

        public override string Description
        {
            get
            {
                return "Data Validation Operation";
            }
        }

        internal DataValidationOperationType OperationType { get; set; }

        internal ValidationStateSnapshot PreviousState { get; set; } = new();

        internal ValidationStateSnapshot CurrentState { get; set; } = new();

        internal string AffectedRange { get; set; }

        #endregion

        #region Constructors

        internal DataValidationCommand(
            SfSpreadsheet spreadsheet,
            string affectedRange,
            ValidationStateSnapshot previousState,
            ValidationStateSnapshot currentState,
            string selectedRange,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft)
        {
            // Every command built through this constructor is marked Add; restoring never reads
            // the operation type.
            this.OperationType = DataValidationOperationType.Add;
            this.SfSpreadsheet = spreadsheet;
            this.AffectedRange = affectedRange;
            // Null snapshots are replaced by empty ones, so Execute never meets null from this
            // path, and an empty snapshot simply changes no cells.
            this.PreviousState = previousState ?? new ValidationStateSnapshot();
            this.CurrentState = currentState ?? new ValidationStateSnapshot();
            this.SelectedRange = selectedRange;
            this.SheetIndex = sheetIndex;
            this.ActiveCell = activeCell;
            this.ScrollTop = scrollTop;
            this.ScrollLeft = scrollLeft;
        }

        #endregion

        #region Methods

        public override void Execute(CommandMode mode)
        {
            this.SfSpreadsheet.ActiveSheet = SheetIndex;
            var dataValidationController = this.SfSpreadsheet.DataValidationController;
            var worksheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();

            // The inverse carries the same two snapshots unchanged, because the mode picks which
            // one to apply: undo uses PreviousState and any other mode CurrentState. For example,
            // undo restores the before rules and pushes a copy to redo, and that copy's redo
            // restores the after rules.
            var inverseCommand = CreateInverseCommand();
            if (mode == CommandMode.ExecuteUndo)
            {
                this.SfSpreadsheet.HistoryManagerModule.RedoStack.Push(inverseCommand);
            }
            else
            {
                this.SfSpreadsheet.HistoryManagerModule.UndoStack.Push(inverseCommand);
            }

            ValidationStateSnapshot targetState = mode == CommandMode.ExecuteUndo ? this.PreviousState : this.CurrentState;
            RestoreValidationState(dataValidationController, worksheet, targetState);

            this.SfSpreadsheet.EventAggregator.Notify("ContentRefresh", null);
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, this.ActiveCell);
        }

        /// <summary>
        /// Static, it takes the controller and the worksheet as arguments instead of reading them
        /// from a command; a null snapshot does nothing.
        /// </summary>
        internal static void RestoreValidationState(
            DataValidationController dataValidationController,
            Syncfusion.XlsIO.IWorksheet worksheet,
            ValidationStateSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }

            foreach (var cellState in snapshot.CellStates)
            {
                // Both branches make the same controller call; the null case passes null
                // explicitly for that cell.
                if (cellState.Validation == null)
                {
                    dataValidationController.RestoreValidationState(worksheet, cellState.CellAddress, null);
                }
                else
                {
                    dataValidationController.RestoreValidationState(worksheet, cellState.CellAddress, cellState.Validation);
                }
            }
        }

        private DataValidationCommand CreateInverseCommand()
        {
            // The object initializer overwrites the Add value set by the constructor with this
            // command's OperationType.
            return new DataValidationCommand(
                this.SfSpreadsheet,
                this.AffectedRange,
                this.PreviousState,
                this.CurrentState,
                this.SelectedRange,
                this.SheetIndex,
                this.ActiveCell,
                this.ScrollTop,
                this.ScrollLeft)
            {
                OperationType = this.OperationType
            };
        }

        #endregion
    }
}
