/*
 * Records the horizontal alignment of one cell before it changes and swaps it back on undo or
 * redo. The constructor reads the alignment at the given address. Execute switches to the recorded
 * sheet and pushes onto the opposite stack a fresh command holding the alignment now in the cell.
 * It then writes the stored alignment and restores scroll, selection and active cell. Example: a
 * cell aligned Left is set to Center; undo pushes a Center command onto redo and writes Left, and
 * redo reverses this.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using static Syncfusion.XlsIO.Implementation.XlsSerialization;

/// <summary>
/// Represents a command that encapsulates the underlying data of horizontal alignment.
/// </summary>
internal class HorizontalAlignmentCommand : HistoryCommandBase
{
    /// <summary>
    /// Gets a description about the command.
    /// </summary>
    public override string Description => "Change Horizontal Alignment";

    /// <summary>
    /// Gets or sets the positioning of the text horizontally in the cell.
    /// </summary>
    private ExcelHAlign HorizontalAlignment { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HorizontalAlignmentCommand"/> class.
    /// </summary>
    /// <param name="sfSpreadsheet">The Spreadsheet instance.</param>
    /// <param name="range">The range applied with properties.</param>
    /// <param name="selectedRange">The selected range in the spreadsheet.</param> 
    /// <param name="currentCellAddress">The current cell address where the operation is performed.</param>
    /// <param name="sheetIndex">The index of the worksheet.</param>
    /// <param name="activeCell">The address of the active cell.</param>
    /// <param name="scrollTop">The vertical scroll position of the worksheet.</param>
    /// <param name="scrollLeft">The horizontal scroll position of the worksheet.</param>
    public HorizontalAlignmentCommand(SfSpreadsheet sfSpreadsheet, IRange range, string selectedRange, string currentCellAddress, int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
    {
        this.Range = range;
        // Captured at construction, so the command must be built before the new alignment is
        // applied.
        this.HorizontalAlignment = range[currentCellAddress].CellStyle.HorizontalAlignment;
        this.SfSpreadsheet = sfSpreadsheet;
        this.SelectedRange = selectedRange ?? string.Empty;
        this.CurrentCellAddress = currentCellAddress ?? string.Empty;
        this.SheetIndex = sheetIndex;
        this.ScrollTop = scrollTop;
        this.ScrollLeft = scrollLeft;
        this.ActiveCell = activeCell ?? string.Empty;
    }

    /// <summary>
    /// Executes the recent style applied to the undo/redo stack based on the specified command mode.
    /// </summary>
    /// <param name="mode">Specifies whether to execute the operation as an undo or redo action.</param>
    public override void Execute(CommandMode mode)
    {
        this.SfSpreadsheet.ActiveSheet = this.SheetIndex;
        IWorksheet sheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
        IRange currentRange = sheet[this.CurrentCellAddress];
        string address = sheet[this.CurrentCellAddress].AddressLocal;
        // Undo feeds the redo stack and redo feeds the undo stack, so each replay can itself be
        // reversed.
        Stack<HistoryCommandBase> stack = mode == CommandMode.Undo ? this.SfSpreadsheet.HistoryManagerModule.RedoStack : this.SfSpreadsheet.HistoryManagerModule.UndoStack;
        // The inverse is built before the write below, so it captures the value about to be
        // replaced, read from the recorded sheet after switching to it.
        stack.Push(new HorizontalAlignmentCommand(this.SfSpreadsheet, currentRange, this.SelectedRange, address, currentRange.Worksheet.Index, this.ActiveCell, this.ScrollTop, this.ScrollLeft));
        this.Range[this.CurrentCellAddress].CellStyle.HorizontalAlignment = this.HorizontalAlignment;
        // Scroll, selection and active cell return to their values from when the change was
        // recorded.
        this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, this.SelectedRange, this.ActiveCell);
    }
}
