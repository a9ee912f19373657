/*
 * Records whether text was italic before an italic toggle and swaps that value back on undo or
 * redo. Execute switches to the recorded sheet and pushes onto the opposite stack a new command
 * built from the single cell at CurrentCellAddress, which captures that cell's current italic
 * flag. It then writes the stored flag to that address in Range and restores scroll, selection and
 * active cell.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using static Syncfusion.XlsIO.Implementation.XlsSerialization;

/// <summary>
/// Represents a command that encapsulates the underlying data of italic styles.
/// </summary>
internal class HistoryItalicCommand : HistoryCommandBase
{
    /// <summary>
    /// Gets a description about the command.
    /// </summary>
    public override string Description => "Toggle Italic Style";

    /// <summary>
    /// Gets or sets a value indicating whether the font style is italic.
    /// </summary>
    private bool IsItalic { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HistoryItalicCommand"/> class.
    /// </summary>
    /// <param name="sfSpreadsheet">The Spreadsheet instance.</param> 
    /// <param name="range">The range applied with the italic style property.</param>
    /// <param name="selectedRange">The selected range in the spreadsheet.</param> 
    /// <param name="currentCellAddress">The current cell address where the italic style is applied.</param>
    /// <param name="sheetIndex">The index of the worksheet.</param>
    /// <param name="activeCell">The address of the active cell.</param>
    /// <param name="scrollTop">The vertical scroll position of the worksheet.</param>
    /// <param name="scrollLeft">The horizontal scroll position of the worksheet.</param>
    internal HistoryItalicCommand(SfSpreadsheet sfSpreadsheet, IRange range, string selectedRange, string currentCellAddress, int sheetIndex, string activeCell, double scrollTop, double scrollLeft)
    {
        this.SfSpreadsheet = sfSpreadsheet;
        this.Range = range;
        // Read from the style of the whole range passed in. Execute builds each inverse from a
        // single cell, so replayed commands hold that one cell's flag.
        this.IsItalic = range.CellStyle.Font.Italic;
        this.SelectedRange = selectedRange ?? string.Empty;
        this.CurrentCellAddress = currentCellAddress ?? string.Empty;
        this.SheetIndex = sheetIndex;
        this.ScrollTop = scrollTop;
        this.ScrollLeft = scrollLeft;
        this.ActiveCell = activeCell ?? string.Empty;
    }

    /// <summary>
    /// Executes the italic style applied to the undo/redo stack based on the specified command mode.
    /// </summary>
    /// <param name="mode">Specifies whether to execute the operation as an undo or redo action.</param>
    public override void Execute(CommandMode mode)
    {
        this.SfSpreadsheet.ActiveSheet = this.SheetIndex;
        IWorksheet sheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
        IRange currentRange = sheet[this.CurrentCellAddress];
        string address = sheet[this.CurrentCellAddress].AddressLocal;
        // Undo feeds the redo stack and redo feeds the undo stack.
        Stack<HistoryCommandBase> stack = mode == CommandMode.Undo ? this.SfSpreadsheet.HistoryManagerModule.RedoStack : this.SfSpreadsheet.HistoryManagerModule.UndoStack;
        // Built before the write so it captures the value being replaced. Example: italic was off
        // and the user turned it on; undo records true onto the redo stack and then writes false.
        stack.Push(new HistoryItalicCommand(this.SfSpreadsheet, currentRange, this.SelectedRange, address, currentRange.Worksheet.Index, this.ActiveCell, this.ScrollTop, this.ScrollLeft));
        this.Range[this.CurrentCellAddress].CellStyle.Font.Italic = this.IsItalic;
        // Scroll, selection and active cell return to their values from when the change was
        // recorded.
        this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, this.SelectedRange, this.ActiveCell);
    }
}
