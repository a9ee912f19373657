/*
 * Toggles gridline visibility for undo and redo. Each command holds the visibility to apply;
 * Execute pushes a new command holding the current visibility onto the opposite stack and then
 * applies the stored one. Alternating undo and redo therefore flips the sheet back and forth. It
 * then raises a ContentStateChange notification and restores scroll, selection and active cell.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
	/// History command for toggling gridlines visibility.
	/// </summary>
	///<exclude/>
    internal class GridlinesCommand : HistoryCommandBase
    {
        #region Properties

        public override string Description
        {
            get
            {
                return "Toggle Gridlines";
            }
        }

        #endregion

        #region Variables
        /// <summary>
        /// Gets the previous gridlines visibility state.
        /// </summary>
        /// <value>Previous visibility state.</value>
        private bool PreviousVisibility { get; set; }

        #endregion

        #region Constructor
        internal GridlinesCommand(SfSpreadsheet sfSpreadsheet,bool previousVisibility,string selectedRange,int sheetIndex,string activeCell, double scrollTop, double scrollLeft)
        {
            this.SfSpreadsheet=sfSpreadsheet;
            this.PreviousVisibility=previousVisibility;
            this.SelectedRange=selectedRange??string.Empty;
            this.SheetIndex=sheetIndex;
            this.ActiveCell=activeCell??string.Empty;
            this.ScrollTop=scrollTop;
            this.ScrollLeft=scrollLeft;
            // CurrentCellAddress takes the activeCell argument as given, while ActiveCell above is
            // set to empty when the argument is null.
            this.CurrentCellAddress=activeCell;
        }

        #endregion

        #region Methods

        public override void Execute(CommandMode mode)
        {
            this.SfSpreadsheet.ActiveSheet = SheetIndex;
            var worksheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();

            // Store current visibility state
            var currentVisibility = worksheet.IsGridLinesVisible;

            // Create inverse action
            var stack = (mode == CommandMode.ExecuteUndo ? this.SfSpreadsheet.HistoryManagerModule.RedoStack : this.SfSpreadsheet.HistoryManagerModule.UndoStack);
            // For example, with gridlines shown and PreviousVisibility false, the inverse stores
            // true and the sheet hides them.
            var inverseCommand = new GridlinesCommand(
                this.SfSpreadsheet, 
                currentVisibility,
                SelectedRange,SheetIndex,ActiveCell,ScrollTop, ScrollLeft);
            stack.Push(inverseCommand);

            worksheet.IsGridLinesVisible = PreviousVisibility;
            // The notification is sent only after the new visibility is set on the worksheet.
            this.SfSpreadsheet.EventAggregator.Notify("ContentStateChange");
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
        }

        #endregion
    }
}
