/*
 * Snapshots hyperlink, font, fill, alignment and value for every cell in a range, so a hyperlink
 * edit can be undone and redone. The constructor captures the state before the change. Execute
 * switches to the recorded sheet and pushes onto the opposite stack a new command whose
 * constructor captures the state now in the same cells. It then writes the stored snapshot back.
 * Capture and restore use the same address keys, so each restored cell is found under the address
 * it was recorded with.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using static Syncfusion.XlsIO.Implementation.XlsSerialization;

/// <summary>
/// Represents a command that encapsulates the underlying data of hyperlink styles.
/// </summary>
internal class HyperlinkCommand : HistoryCommandBase
{
    /// <summary>
    /// Gets a description about the command.
    /// </summary>
    public override string Description => "Edit Hyperlink";
    /// <summary>
    /// Keyed by cell address. It is filled once in the constructor and afterwards only read by
    /// RestoreHyperlinkStates.
    /// </summary>
    private Dictionary<string, HyperlinkState> PreviousHyperlinkStates { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HyperlinkCommand"/> class.
    /// </summary>
    /// <param name="sfSpreadsheet">The Spreadsheet instance.</param>
    /// <param name="range">The range applied with properties.</param>
    /// <param name="sheetIndex">The index of the worksheet.</param>
    /// <param name="activeCell">The address of the active cell.</param>
    /// <param name="selectedRange">The selected range in the spreadsheet.</param>
    /// <param name="scrollTop">The vertical scroll position of the worksheet.</param>
    /// <param name="scrollLeft">The horizontal scroll position of the worksheet.</param>
    internal HyperlinkCommand(
        SfSpreadsheet sfSpreadsheet,
        IRange range,
        int sheetIndex,
        string activeCell,
        string selectedRange,
        double scrollTop,
        double scrollLeft)
    {
        this.SfSpreadsheet = sfSpreadsheet;
        this.Range = range;
        this.SheetIndex = sheetIndex;
        this.ActiveCell = activeCell;
        this.SelectedRange = selectedRange;
        this.ScrollTop = scrollTop;
        this.ScrollLeft = scrollLeft;
        // Taken before the hyperlink change is applied, so callers must create the command first.
        this.PreviousHyperlinkStates = this.CaptureHyperlinkStates(range, sheetIndex); // Capture initial state
    }
    /// <summary>
    /// Executes the recent hyperlink applied to the undo/redo stack based on the specified command mode.
    /// </summary>
    /// <param name="mode">Specifies whether to execute the operation as an undo or redo action.</param>
    public override void Execute(CommandMode mode)
    {
        this.SfSpreadsheet.ActiveSheet = this.SheetIndex;
        var sheets = this.SfSpreadsheet.GetActiveSheet();
        IWorksheet sheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
        IRange currentRange = sheet[this.SelectedRange];
        Stack<HistoryCommandBase> stack = mode == CommandMode.Undo ? this.SfSpreadsheet.HistoryManagerModule.RedoStack : this.SfSpreadsheet.HistoryManagerModule.UndoStack;
        var reverseStates = this.CaptureHyperlinkStates(this.Range, this.SheetIndex);
        // The inverse must be created before the restore below, because its constructor reads the
        // cells that are about to be overwritten.
        stack.Push(new HyperlinkCommand(this.SfSpreadsheet, this.Range, this.SheetIndex, this.ActiveCell, this.SelectedRange, this.ScrollTop, this.ScrollLeft));
        // The restore writes onto the active worksheet, which is the recorded sheet after the
        // switch above.
        this.RestoreHyperlinkStates(sheet);
        this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, this.SelectedRange, this.ActiveCell);
    }
    /// <summary>
    /// Reads from the worksheet at the given index in the workbook rather than from the active
    /// sheet. Each address is built from the row number and a one-based column number.
    /// </summary>
    private Dictionary<string, HyperlinkState> CaptureHyperlinkStates(IRange range, int index)
    {
        var state = new Dictionary<string, HyperlinkState>();
        IWorksheet sheet = this.SfSpreadsheet.WorkBook.Worksheets[index];
        foreach (IRange row in range.Rows)
        {
            // Rows numbered 0 are skipped and get no entries.
            if (row.Row != 0)
            {
                int columnCount = row.Cells.Length;
                for (int j = 0; j < columnCount; j++)
                {
                    // Converts to a zero-based column that is turned back into one-based below.
                    // Example: a row starting at column 3 gives indices 2, 3 and so on, and
                    // addresses for columns 3, 4 and so on.
                    int columnIndex = row.Column + j - 1;
                    if (columnIndex < 0)
                    {
                        // Skip negative column indices.
                        continue;
                    }

                    string currentCellAddress = SpreadsheetUtils.GetCellAddress(row.Row, columnIndex + 1);
                    IRange cell = sheet.Range[currentCellAddress];
                    // A cell that cannot be resolved gets no entry, so restore later leaves it
                    // untouched.
                    if (cell != null)
                    {
                        HyperlinkState cellState = new HyperlinkState
                        {
                            FontStyle = cell.CellStyle.Font.FontName,
                            FontSize = cell.CellStyle.Font.Size,
                            FontBold = cell.CellStyle.Font.Bold,
                            FontItalic = cell.CellStyle.Font.Italic,
                            FontStrikethrough = cell.CellStyle.Font.Strikethrough,
                            FontUnderline = cell.CellStyle.Font.Underline,
                            FontColor = cell.CellStyle.Font.Color,
                            BackgroundColor = cell.CellStyle.Color,
                            HorizontalAlignment = cell.CellStyle.HorizontalAlignment,
                            VerticalAlignment = cell.CellStyle.VerticalAlignment,
                            HasHyperlinks = cell.Hyperlinks.Count > 0,
                            ValueCache = cell.Value
                        };

                        // Only the first hyperlink of a cell is recorded, so restore recreates at
                        // most one.
                        if (cellState.HasHyperlinks)
                        {
                            IHyperLink hyperlink = cell.Hyperlinks[0];
                            cellState.LinkType = hyperlink.Type;
                            cellState.Address = hyperlink.Address;
                            cellState.TextToDisplay = hyperlink.TextToDisplay;
                        }

                        // A repeated address overwrites the earlier entry.
                        state[currentCellAddress] = cellState;
                    }
                }
            }
        }
        return state;
    }
    /// <summary>
    /// For each recorded address, all hyperlinks are removed first and at most one is added back,
    /// so a cell that had no link before ends up with none.
    /// </summary>
    private void RestoreHyperlinkStates(IWorksheet worksheet)
    {
        var sheets = this.SfSpreadsheet.GetActiveSheet();
        // Restore previously captured hyperlink and cell properties
        foreach (KeyValuePair<string, HyperlinkState> item in this.PreviousHyperlinkStates)
        {
            string storedCellAddress = item.Key;
            HyperlinkState storedState = item.Value;
            // Addresses are resolved on the passed worksheet, which Execute takes from the active
            // sheet after switching to SheetIndex.
            IRange cell = worksheet.Range[storedCellAddress];
            if (cell == null)
            {
                continue;
            }
            // Remove all hyperlinks
            while (cell.Hyperlinks.Count > 0)
                cell.Hyperlinks.RemoveAt(0);
            // Restore hyperlink if present
            if (storedState.HasHyperlinks)
            {
                // The link is added through the worksheet's hyperlink collection for this cell,
                // then given the recorded type, address and display text.
                IHyperLink newHyperlink = worksheet.HyperLinks.Add(cell);
                newHyperlink.Type = storedState.LinkType;
                newHyperlink.Address = storedState.Address;
                newHyperlink.TextToDisplay = storedState.TextToDisplay;
            }
            // Restore cell styles and value
            cell.CellStyle.Font.FontName = storedState.FontStyle;
            // The font, fill and alignment values are written back one property at a time, from
            // the snapshot taken at construction.
            cell.CellStyle.Font.Size = storedState.FontSize;
            cell.CellStyle.Font.Bold = storedState.FontBold;
            cell.CellStyle.Font.Italic = storedState.FontItalic;
            cell.CellStyle.Font.Strikethrough = storedState.FontStrikethrough;
            cell.CellStyle.Font.Underline = storedState.FontUnderline;
            cell.CellStyle.Font.Color = storedState.FontColor;
            cell.CellStyle.Color = storedState.BackgroundColor;
            cell.CellStyle.HorizontalAlignment = storedState.HorizontalAlignment;
            cell.CellStyle.VerticalAlignment = storedState.VerticalAlignment;
            // The value is written back as the string form of the recorded value.
            cell.Value = storedState.ValueCache.ToString();
        }
    }

}
