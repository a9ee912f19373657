/*
 * Swaps a cell's fill, font color and number format for undo and redo. Execute switches to the
 * recorded sheet and reads the cell's current fill color, fill color index, font RGB color, number
 * format and extended format index into a new FormatCommand on the opposite stack. It then writes
 * the stored values. With NoFill it clears the color index and puts back the stored extended
 * format index; otherwise it sets the color index and the fill color. Font color and number format
 * are written in both cases, followed by restoring scroll, selection and active cell.
 */
using Syncfusion.Drawing;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// History command for applying background fill and font background colors to a selected range.
	/// Handles both solid color fill and no-fill scenarios while storing previous
	/// colors for undo/redo support.
	/// </summary>
	///<exclude/>
    internal class FormatCommand : HistoryCommandBase
    {

        #region Properties
        /// <summary>
        /// Gets the description of the history command.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Change Format";
            }
        }

        /// <summary>
        /// Gets or sets the applied background color.
        /// </summary>
        internal Color BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the applied font background color.
        /// </summary>
        internal Color FontBackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the number format 
        /// </summary>
        internal string Format { get; set; }

        /// <summary>
        /// Gets or sets whether the No Fill option is selected.
        /// When true, removes existing background fill.
        /// </summary>
        internal bool NoFill{ get; set; }

        /// <summary>
        /// Gets or sets the excel color index for fill.
        /// </summary>
        internal ExcelKnownColors ColorIndex { get; set; }

        /// <summary>
        /// Gets or sets the extended format index of the range.
        /// </summary>
        internal ushort XfIndex { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FormatCommand"/> class for fill/background color operations.
        /// </summary>
        /// <param name="sfSpreadsheet">The active spreadsheet instance.</param>
        /// <param name="range">The range to which color/format will be applied.</param>
        /// <param name="selectedRange">The currently selected range address.</param>
        /// <param name="currentCellAddress">The active cell address at time of operation.</param>
        /// <param name="sheetIndex">The active worksheet index.</param>
        /// <param name="activeCell">The active cell.</param>
        /// <param name="scrollTop">Vertical scroll position.</param>
        /// <param name="scrollLeft">Horizontal scroll position.</param>
        /// <param name="backgroundColor">The background color to apply. ignored if <paramref name="noFill" /> is <c>true</c>.</param>
        /// <param name="fontBackgroundColor">The font background color to apply.</param>
        /// <param name="format">The number format to be applied.</param>
        /// <param name="noFill">If <c>true</c>, clears/removes background fill.</param>
        /// <param name="colorIndex">The Excel color index used for the fill.</param>
        /// <param name="xfIndex">The extended format index before applying the format.</param>
        public FormatCommand(SfSpreadsheet sfSpreadsheet,
            Syncfusion.XlsIO.IRange range, string selectedRange, string currentCellAddress, 
            int sheetIndex, string activeCell, double scrollTop, double scrollLeft, Color backgroundColor,
            Color fontBackgroundColor, string format, bool noFill, ExcelKnownColors colorIndex, ushort xfIndex)
        {
            // The constructor only stores values; Execute is what applies them to the cell.
            this.Range = range;
            this.BackgroundColor = backgroundColor;
            this.FontBackgroundColor = fontBackgroundColor;
            this.SfSpreadsheet = sfSpreadsheet;
            this.SelectedRange = selectedRange ?? string.Empty;
            this.Format  = format ?? string.Empty;
            this.CurrentCellAddress = currentCellAddress;
            this.SheetIndex = sheetIndex;
            this.ScrollTop = scrollTop;
            this.ScrollLeft = scrollLeft;
            this.ActiveCell = activeCell ?? string.Empty;
            this.NoFill=noFill;
            this.ColorIndex=colorIndex;
            this.XfIndex=xfIndex;
        }
        #endregion

        #region Methods

        public override void Execute(CommandMode mode)
        {
			//Sets the sheet to active.
            this.SfSpreadsheet.ActiveSheet = SheetIndex;

            var worksheet=this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            // This range from the active worksheet supplies the inverse's address, sheet index and
            // extended format index; the style values are read from this command's Range.
            var range=worksheet[CurrentCellAddress];
            // The variable named font holds the cell's fill color (CellStyle.Color), which becomes
            // the inverse's BackgroundColor; fontBackgroundColor is the font's RGB color.
            var font = ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Color;
            var fontBackgroundColor = ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Font.RGBColor;
            //Retrieves the number format in the current range.
            var numberFormat = Range[CurrentCellAddress].NumberFormat;
            var address=worksheet[CurrentCellAddress].AddressLocal;
            // A cell counts as having no fill exactly when its color index is None, which tells
            // the inverse which branch to take.
            bool noFill=((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).ColorIndex == ExcelKnownColors.None;
            var colorIndex=((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).ColorIndex;
            // The index is read through the RangeImpl cast and stored, so a later no-fill replay
            // can set the cell back to this extended format.
            var xfIndex=(range as RangeImpl).ExtendedFormatIndex;

            // Example: the undo entry for applying yellow has NoFill true and the pre-change index
            // X0. Undo pushes a redo entry with NoFill false, the yellow index and color, and
            // index X1, then sets None and puts X0 back. Redo then sets the yellow index and color
            // again.
            if (mode == CommandMode.ExecuteUndo)
            {
                this.SfSpreadsheet.HistoryManagerModule.RedoStack.Push(new FormatCommand(this.SfSpreadsheet, range, SelectedRange, address, range.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft, font, fontBackgroundColor, numberFormat, noFill, colorIndex, xfIndex));
            }
            else
            {
                this.SfSpreadsheet.HistoryManagerModule.UndoStack.Push(new FormatCommand(this.SfSpreadsheet, range, SelectedRange, address, range.Worksheet.Index, ActiveCell, ScrollTop, ScrollLeft, font, fontBackgroundColor, numberFormat, noFill, colorIndex, xfIndex));
            }
            //Checks if fill is removed.
            if(NoFill)
            {
                ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).ColorIndex = ExcelKnownColors.None;
                //Restores the previous extended format index.
                (Range[CurrentCellAddress] as RangeImpl).ExtendedFormatIndex = XfIndex;
            }
            else {
                ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).ColorIndex = ColorIndex;
                //Sets the background color to the selected cell.
                ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Color = BackgroundColor;
            }

            //Sets the font background color to the selected cell.
            ((Syncfusion.XlsIO.IExtendedFormat)Range[CurrentCellAddress].CellStyle).Font.RGBColor = FontBackgroundColor;
            //Sets the number format to the selected cell.
            Range[CurrentCellAddress].NumberFormat = Format;
            // The recorded viewport, selection and active cell are restored only after all style
            // writes are done.
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, SelectedRange, this.ActiveCell);


        }

        #endregion
    }
}
