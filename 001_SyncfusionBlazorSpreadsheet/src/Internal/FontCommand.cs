/*
 * Swaps the font name and size at a single cell address for undo and redo. Execute switches to the
 * recorded sheet, reads the cell's current font into a new FontCommand and pushes it onto the
 * opposite stack. It then writes the stored size and name, refits the row height and restores
 * scroll, selection and active cell. Because each inverse holds what the cell showed just before,
 * undo and redo can keep alternating.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// History command for applying font settings to a selected range. 
	/// Stores previous font name and size for UNDO/REDO operations.
	/// </summary>
	///<exclude/>
    internal class FontCommand : HistoryCommandBase
    {
        #region Properties
        /// <summary>
        /// Gets the description of the history command.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Change Font Style";
            }
        }

        /// <summary>
        /// Gets or sets the applied font name. 
        /// </summary>
        internal string FontName { get; set; }

        /// <summary>
        /// Gets or sets the applied font size. 
        /// </summary>
        internal double FontSize { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FontCommand"/> class for font application operations.
        /// </summary>
        /// <param name="sfSpreadsheet">The active spreadsheet instance.</param>
        /// <param name="range">The range to which font will be applied.</param>
        /// <param name="selectedRange">The currently selected range address.</param>
        /// <param name="currentCellAddress">The active cell address at time of operation.</param>
        /// <param name="sheetIndex">The active worksheet index.</param>
        /// <param name="activeCell">The active cell.</param>
        /// <param name="scrollTop">Vertical scroll position.</param>
        /// <param name="scrollLeft">Horizontal scroll position.</param>
        /// <param name="fontName">The font name to be applied.</param>
        /// <param name="fontSize">The font size to be applied.</param> 
        public FontCommand(SfSpreadsheet sfSpreadsheet, Syncfusion.XlsIO.IRange range, string selectedRange, string currentCellAddress, int sheetIndex,string activeCell,double scrollTop,double scrollLeft, string fontName, double fontSize)
        {
            // Nothing is applied here; FontName and FontSize are the values Execute will write.
            this.Range = range;
            this.FontName = fontName;
            this.FontSize = fontSize;
            this.SfSpreadsheet = sfSpreadsheet;
            this.SelectedRange = selectedRange ?? string.Empty;
            // Null addresses and selection strings are stored as empty strings.
            this.CurrentCellAddress = currentCellAddress??string.Empty;
            this.SheetIndex = sheetIndex;
            this.ScrollTop = scrollTop;
            this.ScrollLeft = scrollLeft;
            this.ActiveCell = activeCell ?? string.Empty;
        }
        #endregion

        #region Methods
        public override void Execute(CommandMode mode)
        {
            this.SfSpreadsheet.ActiveSheet = SheetIndex;
            var worksheet=this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            // This range from the active worksheet only feeds the inverse, giving its address and
            // sheet index. The font itself is read from and written to this command's Range at
            // CurrentCellAddress.
            var range=worksheet[CurrentCellAddress];
            var font = ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Font.Size;
            var fontName = ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Font.FontName;
            var address=Range[CurrentCellAddress].AddressLocal;
            // For example, undoing to Calibri 11 while the cell shows Arial 14 stores Arial 14 in
            // the redo entry and sets Calibri 11; redoing reverses both.
            if (mode == CommandMode.ExecuteUndo)
            {
                this.SfSpreadsheet.HistoryManagerModule.RedoStack.Push(new FontCommand(this.SfSpreadsheet, range, SelectedRange, address, range.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft, fontName, font));
            }
            else
            {
                this.SfSpreadsheet.HistoryManagerModule.UndoStack.Push(
                new FontCommand(this.SfSpreadsheet, range, SelectedRange, address, range.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft, fontName, font));
            }
            ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Font.Size = FontSize;
            ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Font.FontName = FontName;
            var sheet = this.SfSpreadsheet.GetActiveSheet();
            // The row height is refitted only after the new size and name are in place, for the
            // same address on the active sheet.
            SpreadsheetUtils.FitRowHeight(CurrentCellAddress, worksheet,sheet);
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, SelectedRange, this.ActiveCell);
        }
        #endregion
    }
}
