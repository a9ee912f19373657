/*
 * Keeps undo and redo history as two stacks of commands, where a null entry marks the start of one
 * user action. Callers open an action with BeginTransaction, which pushes the marker, then Push
 * commands that each hold the earlier state. Undo and Redo pop and execute commands until they
 * reach a marker, and each executed command pushes its own inverse onto the opposite stack.
 * PushClipBoardCommands snapshots a whole range as a border command followed by a bulk cell-state
 * command. Push clears the redo stack and trims the undo stack to 25 transactions, and RefreshUI
 * updates the view after a replay.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using static Syncfusion.XlsIO.Implementation.XlsSerialization;

/// <summary>
/// Module for Handling Undo/Redo Functionalities.
/// </summary>
internal static class HistoryManagerModuleHelper
{
    /// <summary>
    /// Snapshots every cell of the range on the given sheet before a clipboard, autofill, clear or
    /// delete change, and records it as two undo commands. Each cell is keyed by its AddressLocal,
    /// for example "B3", and keeps its value, formula, number format, fill, font, alignment, wrap,
    /// data validation and hyperlink. Row heights are kept in pixels by row number. This method
    /// pushes no transaction marker itself.
    /// </summary>
    internal static void PushClipBoardCommands(HistoryCommandBase command, string selectedRange, IRange range, int sheetIndex, double scrollTop, double scrollLeft, string activeCell, string autofilldataRange = null)
    {
        var cellStates = new Dictionary<string, CellStyleAndContent>();
        var rowHeights = new Dictionary<int, double>();
        IWorksheet worksheet = command.SfSpreadsheet.WorkBook.Worksheets[sheetIndex];
        // Use provided range from caller when non-null to avoid potential lookup/copy differences.
        range = range ?? worksheet.Range[selectedRange];
        IRange[] rows = range.Rows;
        // The column count comes from the first row and is used for every row, so the range is
        // treated as a rectangle.
        int columnCount = rows[0].Cells.Length;
        // Any non-null autofill data range, even an empty one, marks the snapshot as autofill for
        // the border command.
        bool isAutofill = autofilldataRange != null;
        // Snapshot all cells once (main sheet range)
        foreach (IRange row in rows)
        {
            int rowNum = row.Row;
            // Stored once per row number, although the inner loop then visits many cells of that
            // row.
            rowHeights[rowNum] = worksheet.GetRowHeightInPixels(rowNum);
            IRange[] cells = row.Cells;
            for (int j = 0; j < columnCount; j++)
            {
                IRange cell = cells[j];
                string key = cell.AddressLocal;
                string formula = cell.Formula;
                // An empty formula is stored as null, so the snapshot can tell formula cells apart
                // from plain values.
                bool hasFormula = !string.IsNullOrEmpty(formula);
                IStyle cellStyle = cell.CellStyle;
                IFont cellFont = cellStyle.Font;
                cellStates[key] = new CellStyleAndContent
                {
                    Value = cell.Value2,
                    Formula = hasFormula ? formula : null,
                    Format = cell.NumberFormat,
                    Background = cellStyle.Color,
                    NoFill = cellStyle.ColorIndex == ExcelKnownColors.None,
                    ColorIndex = cellStyle.ColorIndex,
                    XfIndex = (cell as RangeImpl).ExtendedFormatIndex,
                    FontColor = cellFont.Color,
                    FontName = cellFont.FontName,
                    FontSize = cellFont.Size,
                    Bold = cellFont.Bold,
                    Italic = cellFont.Italic,
                    Underline = cellFont.Underline,
                    Strikethrough = cellFont.Strikethrough,
                    HorizontalAlignment = cellStyle.HorizontalAlignment,
                    VerticalAlignment = cellStyle.VerticalAlignment,
                    WrapText = cellStyle.WrapText,
                    HasHyperlinks = cell.Hyperlinks.Count > 0,
                    Validation = DataValidationController.GetValidationRuleForCell(cell)
                };
                // Only the first hyperlink of a cell is recorded.
                if (cellStates[key].HasHyperlinks)
                {
                    IHyperLink hyperlink = cell.Hyperlinks[0];
                    cellStates[key].LinkType = hyperlink.Type;
                    cellStates[key].HyperlinkAddress = hyperlink.Address;
                    cellStates[key].TextToDisplay = hyperlink.TextToDisplay;
                }
            }
        }
        // Push border command for the main clipboard/source range [boders needs to be push first, otherwise currentstates overrides new updated states]
        command.SfSpreadsheet.HistoryManagerModule.Push(new BorderCommand(command.SfSpreadsheet, range, selectedRange, sheetIndex, activeCell, scrollTop, scrollLeft, isAutofill));
        // Push bulk/state command [after border]
        var bulkCmd = new BulkCellStateCommand(command.SfSpreadsheet, cellStates, rowHeights, sheetIndex, selectedRange, activeCell, scrollTop, scrollLeft, autofilldataRange ?? "");
        // An autofill command also hands over its target range and merged regions so the bulk
        // command can restore them.
        if (command is AutofillCommand autofillCmd)
        {
            bulkCmd.TargetRange = autofillCmd.TargetRange;
            bulkCmd.MergedRegions = autofillCmd.MergedRegions;
            // The bulk command replaces the target's conditional-format rules with these on each
            // run; an autofill changes none, so it keeps the ones already there.
            bulkCmd.ClearedCFRules = command.SfSpreadsheet.ConditionalFormattingController.CaptureCFRulesForRange(worksheet, autofillCmd.TargetRange);
        }
        // ClearCommand: Capture cleared CF rules for undo/redo restoration
        if (command is ClearCommand clearCmd)
        {
            // For a clear, the target is the selected range itself. Cleared conditional-format
            // rules are copied only when the list is not empty, so an empty list leaves the bulk
            // command's own value in place.
            bulkCmd.TargetRange = selectedRange;
            bulkCmd.MergedRegions = clearCmd.MergedRegions;
            // Capture cleared CF rules if available
            if (clearCmd.ClearedCFRules.Count > 0)
            {
                bulkCmd.ClearedCFRules = clearCmd.ClearedCFRules;
            }
        }
        // The undo stack is last in, first out, so on undo this bulk state command runs first and
        // the border command pushed before it runs after.
        command.SfSpreadsheet.HistoryManagerModule.Push(bulkCmd);
        // Notify extended undo/redo state if needed
        if (command.SfSpreadsheet.RequestType == "Clear" || command.SfSpreadsheet.RequestType == "Delete")
            command.SfSpreadsheet.EventAggregator.Notify("ModifyUndoRedoState", "");
    }
}

/// <summary>
/// Main HistoryManager class
/// </summary>
internal class HistoryManager
{
    /// <summary>
    /// Maximum undo stack limit.
    /// </summary>
    private const int historyStackMaximumLimit = 25;
    /// <summary>
    /// Constructor for Creating the Module
    /// </summary>
    /// <param name="SfSpreadsheet">SfSpreadsheet</param>
    public HistoryManager(SfSpreadsheet SfSpreadsheet)
    {
        // Both stacks start empty, so Undo and Redo return at once until something has been
        // pushed.
        this.UndoStack = new Stack<HistoryCommandBase>();
        this.RedoStack = new Stack<HistoryCommandBase>();
        this.SfSpreadsheet = SfSpreadsheet;
    }

    /// <summary>
    /// A undo stack of HistoryCommandBase class.
    /// </summary>
    internal Stack<HistoryCommandBase> UndoStack { get; }

    /// <summary>
    /// A redo stack of HistoryCommandBase class.
    /// </summary>
    internal Stack<HistoryCommandBase> RedoStack { get; }

    /// <summary>
    /// Gets or sets the <see cref="SfSpreadsheet"/> component.
    /// </summary>
    public SfSpreadsheet SfSpreadsheet { get; internal set; }

    /// <summary>
    /// Undo the recent action.
    /// </summary>
    internal void Undo()
    {
        // Skip if there are no commands to undo.
        if (this.UndoStack.Count <= 0)
        {
            // An empty undo stack returns before the actionBegin trigger, so no events fire.
            return;
        }

        // Trigger actionBegin trigger.
        if (!this.SfSpreadsheet.TriggerActionBegin("Undo"))
        {
            // A false result from the actionBegin trigger cancels the undo before any command
            // runs. Every caller pushes a marker onto the redo stack first; it is withdrawn, and
            // the spinner hidden as RefreshUI would.
            this.RedoStack.Pop();
            this.SfSpreadsheet.SpinnerRef?.HideAsync().GetAwaiter();
            return;
        }

        // Process all commands available in the undo stack.
        for (HistoryCommandBase command = this.Pop(CommandMode.Undo); command != null; command = this.Pop(CommandMode.Undo))
        {
            // The `Execute` method will play the undo command.
            command.Execute(CommandMode.Undo);
        }

        // Refresh the UI to reflect the undone changes.
        this.RefreshUI();

        // Trigger actionComplete event.
        this.SfSpreadsheet.TriggerActionComplete("Undo");
    }

    /// <summary>
    /// Redo the recent action.
    /// </summary>
    internal void Redo()
    {
        // Skip if there are no commands to redo.
        if (this.RedoStack.Count <= 0)
        {
            // The redo path mirrors Undo: nothing to redo means no events and no refresh.
            return;
        }

        // Trigger actionBegin event.
        if (!this.SfSpreadsheet.TriggerActionBegin("Redo"))
        {
            // As in Undo, the caller's marker on the undo stack is withdrawn.
            this.UndoStack.Pop();
            this.SfSpreadsheet.SpinnerRef?.HideAsync().GetAwaiter();
            return;
        }

        // Process all the commands available in the redo stack.
        for (HistoryCommandBase command = this.Pop(CommandMode.Redo); command != null; command = this.Pop(CommandMode.Redo))
        {
            // The `Execute` method will play the redo command.
            command.Execute(CommandMode.Redo);
        }

        // Refresh the UI to reflect the redone changes.
        this.RefreshUI();

        // Trigger actionComplete event.
        this.SfSpreadsheet.TriggerActionComplete("Redo");
    }

    /// <summary>
    /// Function to get the desired stack.
    /// </summary>
    /// <param name="mode">Indicates the stack.</param>
    /// <returns>Returns a command from the obtained stack</returns>
    private HistoryCommandBase Pop(CommandMode mode)
    {
        // Pop returns null both when the chosen stack is empty and when the popped entry is a
        // transaction marker, and that null ends the replay loops in Undo and Redo after one
        // transaction. Example: an undo stack holding null, A, B from bottom to top yields B, then
        // A, then the marker, and the loop stops with anything below left in place.
        Stack<HistoryCommandBase> stack = this.UndoStack;
        switch (mode)
        {
            case CommandMode.Undo:
                if (stack.Count > 0)
                {
                    return stack.Pop();
                }

                break;
            case CommandMode.Redo:
                if (this.RedoStack.Count > 0)
                {
                    return this.RedoStack.Pop();
                }

                break;
        }

        // Any other mode also yields null.
        return null;
    }

    /// <summary>
    /// Function to initialize the push of the command
    /// </summary>
    /// <param name="s">string value</param>
    internal void BeginTransaction(string s) => this.Push(null);

    /// <summary>
    /// Function to push the command
    /// </summary>
    /// <param name="cmd">SpreadsheetCommand class object</param>
    public void Push(HistoryCommandBase cmd)
    {
        // With undo/redo turned off nothing is recorded, not even the marker from
        // BeginTransaction.
        if (!this.SfSpreadsheet.AllowUndoRedo)
        {
            return;
        }

        // A null cmd is stored as a transaction marker, and the commands pushed after it belong to
        // the same action.
        this.UndoStack.Push(cmd);

        // Clear the redo stack
        this.RedoStack.Clear();

        // For Clear and Delete the request type is kept, so PushClipBoardCommands still sees it
        // after both of its pushes and notifies once at the end. Other requests notify here and
        // reset the type to empty.
        if (this.SfSpreadsheet.RequestType != "Delete" && this.SfSpreadsheet.RequestType != "Clear")
        { 
            this.SfSpreadsheet.EventAggregator.Notify("ModifyUndoRedoState", "");
            this.SfSpreadsheet.RequestType = "";
        }

        // Maintain the undo stack limit.
        if (this.UndoStack.Count(item => item == null) > historyStackMaximumLimit)
        {
            // Only null markers are counted, so the limit is 25 transactions however many commands
            // each holds. Example: the 26th BeginTransaction leaves 26 markers and triggers
            // trimming.
            MaintainStackLimit(this.UndoStack);
        }
    }

    /// <summary>
    /// Maintains the limit of the stack.
    /// </summary>
    /// <param name="stack">The target stack.</param>
    private static void MaintainStackLimit(Stack<HistoryCommandBase> stack)
    {
        // Skip processing if the stack is empty.
        if (stack.Count == 0)
        {
            return;
        }

        // Entries are moved top-down into this temporary stack, which reverses them. Moving them
        // back reverses them again, so the kept entries return in their original order.
        var current = new Stack<HistoryCommandBase>();
        var transactionCount = 0;

        // Process stack until exceeding limit.
        while (stack.Count > 0)
        {
            // Markers are counted from the top. Reaching the 25th marker clears that marker and
            // everything below it. What stays is the 24 newest full transactions plus the commands
            // that sat above the 25th marker. Push calls this only with more than 25 markers, so
            // the walk always stops here.
            if (stack.Peek() is null)
            {
                // Track stack command count.
                transactionCount++;

                // Stop processing if the counter reaches the configured limit.
                if (transactionCount == historyStackMaximumLimit)
                {
                    stack.Clear();
                    break;
                }
            }

            // Move commands temporarily.
            current.Push(stack.Pop());
        }

        // Restore commands to the original stack in reverse order.
        while (current.Count > 0)
        {
            var nextCommand = current.Peek();
            if (transactionCount == 1 && nextCommand is null)
            {
                // Skip null transaction count if necessary.
                transactionCount--;
            }
            else
            {
                // Transfer commands back to the original stack.
                stack.Push(current.Pop());
            }
        }
    }

    /// <summary>
    /// Performs undo or redo actions based on key presses (e.g., Ctrl+Z or Ctrl+Y).
    /// </summary>
    /// <param name="e">The keyboard event arguments containing information about the key press.</param>
    internal void OnKeyDown(Microsoft.AspNetCore.Components.Web.KeyboardEventArgs e)
    {
        // Return if the spreadsheet is in edit mode.
        if (this.SfSpreadsheet.EditController.IsEdit)
        {
            // While a cell is being edited, the keys are left to the editor and no history is
            // replayed.
            return;
        }

        // The key comparison is exact, so only the lowercase "z" and "y" key values match.
        if (e.CtrlKey && e.Key == "z")
        {
            // Perform undo operation if Ctrl+Z is pressed.
            if (this.UndoStack.Count > 0)
            {
                // The spinner is shown only when there is something to undo. RefreshUI hides it
                // again.
                this.SfSpreadsheet.SpinnerRef?.ShowAsync().GetAwaiter();
                // A marker goes onto the redo stack first, so the inverse commands that Undo's
                // replay pushes there form one redo transaction.
                this.RedoStack.Push(null);
            }

            this.Undo();
        }
        else if (e.CtrlKey && e.Key == "y")
        {
            // Perform redo operation if Ctrl+Y is pressed.
            if (this.RedoStack.Count > 0)
            {
                this.SfSpreadsheet.SpinnerRef?.ShowAsync().GetAwaiter();
                // The mirror of the undo case: the inverses pushed during Redo are grouped after
                // this undo marker.
                this.UndoStack.Push(null);
            }

            this.Redo();
        }

        // This notification is sent for every key that reaches this point, not only Ctrl+Z and
        // Ctrl+Y.
        this.SfSpreadsheet.EventAggregator.Notify("ModifyUndoRedoState", "");
    }

    /// <summary>
    /// Refreshes the user interface to reflect data changes after undo or redo actions.
    /// </summary>
    private void RefreshUI()
    {
        // Hide the loading spinner to indicate completion of the undo or redo operation.
        this.SfSpreadsheet.SpinnerRef?.HideAsync().GetAwaiter();

        // Marks the request as UndoRedo. Push resets it to empty on its next call that is not for
        // Clear or Delete.
        this.SfSpreadsheet.RequestType = "UndoRedo";

        // Images are re-rendered because the replayed commands may have switched ActiveSheet. The
        // task is started without being awaited.
        this.SfSpreadsheet.ImageController.RenderImagesOnSheetSwitch(false).GetAwaiter();
        // Update the current sheet name in the sheet tabs.
        this.SfSpreadsheet.EventAggregator.Notify("RefreshTab", (object)this.SfSpreadsheet.ActiveSheet);

        // Update the spreadsheet content state based on the current sheet.
        this.SfSpreadsheet.EventAggregator.Notify("ContentStateChange", this.SfSpreadsheet.Spreadsheets[this.SfSpreadsheet.ActiveSheet].Name);

        // Sends the value of the active sheet's active cell, which the replayed commands set
        // through UpdateSheetProperties.
        this.SfSpreadsheet.EventAggregator.Notify("CellValueChanged", this.SfSpreadsheet.ExcelLibrary.GetRangeOfActiveSheet()[this.SfSpreadsheet.GetActiveSheet().ActiveCell].Value);
        // Reflect the cell styles corresponding to the active cell reference in the ribbon tab.
        this.SfSpreadsheet.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
        if (this.SfSpreadsheet.ShowAggregate)
        {
            // The footer aggregate is recomputed for the restored selection only when aggregates
            // are shown.
            this.SfSpreadsheet.EventAggregator.Notify("UpdateFooterAggregate", this.SfSpreadsheet.GetActiveSheet().SelectedRange);
        }
    }

    /// <summary>
    /// Updates spreadsheet properties for the current sheet, including virtual scrolling positions, selected range, and active cell reference.
    /// </summary>
    /// <param name="scrollTop">The top scroll position of the virtual scrollbar.</param>
    /// <param name="scrollLeft">The left scroll position of the virtual scrollbar.</param>
    /// <param name="selectedRange">The current selected range of cells in the sheet.</param>
    /// <param name="activeCell">The currently active cell reference in the sheet.</param>
    internal void UpdateSheetProperties(double scrollTop, double scrollLeft, string selectedRange, string activeCell)
    {
        // Commands call this after restoring their state, so the view returns to where the change
        // was made.
        this.SfSpreadsheet.VirtualScrollController.ScrollTop = scrollTop;
        this.SfSpreadsheet.VirtualScrollController.ScrollLeft = scrollLeft;
        this.SfSpreadsheet.GetActiveSheet().SelectedRange = selectedRange;
        this.SfSpreadsheet.GetActiveSheet().ActiveCell = activeCell;
        // The image overlay is switched off here. imageCommand sets the overlay flag itself and
        // does not call this method.
        this.SfSpreadsheet.ImageController.IsOverlayActive = false;
    }
}
