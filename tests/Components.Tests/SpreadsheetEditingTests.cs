/*
 * Drives editing of a small Prices sheet through the script adaptor's calls and the editor's key
 * handler. It covers committing a value from the formula bar, selecting from the name box and the
 * keyboard, deleting, escaping, and pressing Enter on a value that validation refuses. Text reads
 * the model, Shown reads the rendered cell and FormulaBar reads the formula bar's value attribute,
 * so tests can check both the workbook and what the page displays. StartEdit takes zero-based row
 * and column indices, so B2 is 1, 1 and B3 is 2, 1.
 */
using Bunit;
using Syncfusion.Blazor.Spreadsheet;

namespace Components.Tests;

/// <summary>The formula bar, the name box and the sheet's keys, through the calls the browser script makes.</summary>
public class SpreadsheetEditingTests : SpreadsheetTestContext
{
    /// <summary>Prices: Item in A1, quantities 5 and 12 in B2:B3 and their sum (over B1:B3) in B4.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("A2").Value = "Pens";
        sheet.Cell("B2").Value = 5;
        sheet.Cell("B3").Value = 12;
        // B1 holds no number, so the sum is 5 + 12 = 17.
        sheet.Cell("B4").FormulaA1 = "SUM(B1:B3)";
    });

    private IRenderedComponent<SfSpreadsheet> Open() => Open(Workbook());

    private static string Shown(IRenderedComponent<SfSpreadsheet> spreadsheet, string address) => spreadsheet.Find($"td.e-cell[data-uid='{address}']").TextContent;

    /// <summary>
    /// The attribute may be absent, in which case it is read as an empty string.
    /// </summary>
    private static string FormulaBar(IRenderedComponent<SfSpreadsheet> spreadsheet) => spreadsheet.Find("textarea.e-formula-bar").GetAttribute("value") ?? string.Empty;

    [Fact]
    public async Task Text_typed_in_the_formula_bar_goes_into_the_active_cell_its_sum_follows_and_undo_takes_it_back()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;

        // B2:B2 is a one-cell selection that makes B2 the active cell.
        await spreadsheet.InvokeAsync(() => js.UpdateSelectedRange("B2:B2", "CellSelected", 1));
        // Passing true opens the editor on B2. The later call with false closes it and commits the
        // text given to UpdateCell.
        await spreadsheet.InvokeAsync(() => js.StartEdit(true, 1, 1));
        await spreadsheet.InvokeAsync(() => js.UpdateCell("20"));
        await spreadsheet.InvokeAsync(() => js.StartEdit(false, 1, 1));

        // In the model, B4 recalculates at once to 20 + 12 = 32. The rendered cell follows only
        // after a render, hence the wait.
        Assert.Equal(("20", "32"), (Text(s, "B2"), Text(s, "B4")));
        Assert.False(s.EditController.IsEdit);
        spreadsheet.WaitForAssertion(() => Assert.Equal("32", Shown(spreadsheet, "B4")));

        // Undo returns B2 to 5 and the sum to 17.
        await spreadsheet.InvokeAsync(() => js.KeyActionHandler("z", true));
        spreadsheet.WaitForAssertion(() => Assert.Equal(("5", "17"), (Text(s, "B2"), Text(s, "B4"))));
    }

    [Fact]
    public async Task A_name_box_range_or_keyboard_selection_becomes_the_selection_and_the_formula_bar_shows_the_active_cell()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;

        // The range's first cell becomes the active cell, and the formula bar shows its text.
        await spreadsheet.InvokeAsync(() => js.UpdateSelectedRange("A1:B3", "CellSelected", 0));
        Assert.Equal(("A1:B3", "A1"), (s.GetActiveSheet().SelectedRange, s.GetActiveSheet().ActiveCell));
        spreadsheet.WaitForAssertion(() => Assert.Equal("Item", FormulaBar(spreadsheet)));

        // Keyboard navigation reports the new active cell and selection. The formula bar then
        // shows B4's formula with its leading equals sign.
        await spreadsheet.InvokeAsync(() => js.SheetKeyDown("B4", "B4:B4", ""));
        Assert.Equal(("B4:B4", "B4"), (s.GetActiveSheet().SelectedRange, s.GetActiveSheet().ActiveCell));
        spreadsheet.WaitForAssertion(() => Assert.Equal("=SUM(B1:B3)", FormulaBar(spreadsheet)));
    }

    [Fact]
    public async Task Delete_clears_the_selected_cells_contents_and_undo_restores_them()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;

        await spreadsheet.InvokeAsync(() => js.UpdateSelectedRange("A2:B2", "CellSelected", 1));
        // Clears A2's text and B2's 5, which leaves the sum at 12.
        await spreadsheet.InvokeAsync(() => js.ClearRangeSelection("A2:B2"));
        spreadsheet.WaitForAssertion(() => Assert.Equal(("", "", "12"), (Text(s, "A2"), Text(s, "B2"), Text(s, "B4"))));

        await spreadsheet.InvokeAsync(() => js.KeyActionHandler("z", true));
        spreadsheet.WaitForAssertion(() => Assert.Equal(("Pens", "5", "17"), (Text(s, "A2"), Text(s, "B2"), Text(s, "B4"))));
    }

    [Fact]
    public async Task Escape_in_the_cell_editor_ends_the_edit_and_keeps_the_value()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;

        await spreadsheet.InvokeAsync(() => s._jsAdaptor.StartEdit(true, 1, 1));
        // Escape is sent to the rendered editor element as a key press.
        await spreadsheet.Find("div.e-spreadsheet-edit").KeyDownAsync(new Microsoft.AspNetCore.Components.Web.KeyboardEventArgs { Key = "Escape" });

        Assert.False(s.EditController.IsEdit);
        Assert.Equal("5", Text(s, "B2"));
        // Besides ending the edit on the server side, Escape asks the script to leave edit mode.
        Assert.Contains(JSInterop.Invocations, i => i.Identifier == "sfBlazor.Spreadsheet.exitEditMode");
    }

    [Fact]
    public async Task Enter_on_a_value_its_validation_refuses_keeps_the_edit_on_that_cell()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        // B3 accepts only Yes or No.
        await spreadsheet.InvokeAsync(() => s.AddDataValidationAsync(new ValidationRule { Range = "B3", Type = ValidationType.List, ListSource = "Yes,No" }));
        // The pending getEditedValue reply is completed below, after the Enter press has started
        // waiting for it.
        var editorText = JSInterop.Setup<object[]>("sfBlazor.Spreadsheet.getEditedValue", _ => true);
        // The active cell and selection are set on the model directly, so the edit targets B3.
        s.GetActiveSheet().ActiveCell = "B3";
        s.GetActiveSheet().SelectedRange = "B3:B3";

        await spreadsheet.InvokeAsync(() => s._jsAdaptor.StartEdit(true, 2, 1));
        // The browser answers with the editor's text after the key press has been dispatched.
        var enter = spreadsheet.Find("div.e-spreadsheet-edit").KeyDownAsync(new Microsoft.AspNetCore.Components.Web.KeyboardEventArgs { Key = "Enter" });
        // Maybe is not on the list, so the value is refused.
        editorText.SetResult(new object[] { "Maybe" });
        await enter;

        // The refused edit stays open on B3, and the cell keeps 12.
        Assert.True(s.EditController.IsEdit);
        Assert.Equal("B3", s.GetActiveSheet().ActiveCell);
        Assert.Equal("12", Text(s, "B3"));
    }
}
