/*
 * Tests sheet tabs, manual calculation, gridlines and the name box by driving the same footer
 * events, ribbon clicks and adaptor calls that the browser side and menus use. `Tabs` turns the
 * visible tab headers into strings, with a star before the selected one, so one array comparison
 * checks both order and selection. Tab and dialog changes render later, so most checks poll with
 * `WaitForAssertion` up to `Wait`. The calculation and name tests enter values through `Type`,
 * which sets the active cell and selection before starting the cell editor, as a real edit does.
 * Their expected numbers follow from the Prices data built in `Workbook`.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Spreadsheet;

namespace Components.Tests;

/// <summary>Sheet tabs, manual calculation, gridlines and the name box, through the footer, ribbon and script calls the spreadsheet makes.</summary>
public class SpreadsheetTabsCalculationTests : SpreadsheetTestContext
{
    /// <summary>
    /// This is the longest any `WaitForAssertion` or `WaitForElement` here polls before failing.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>Prices: quantities in B2:B5, unit prices in C2:C5, D2 = B2*C2; and a Summary sheet.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        double[] quantities = { 120, 45, 30, 60 };
        // Rows 2 to 5 take the quantities 120, 45, 30 and 60 in order. The quantities sum to 255,
        // and D2 is 120*0.45 = 54.
        for (int row = 2; row <= 5; row++)
        {
            sheet.Cell(row, 2).Value = quantities[row - 2];
            sheet.Cell(row, 3).Value = 0.45;
        }
        sheet.Cell("D2").FormulaA1 = "B2*C2";
        book.AddWorksheet("Summary").Cell("A1").Value = "Totals";
    });

    /// <summary>The tab headers in order, the selected one marked with a star.</summary>
    private static string[] Tabs(IRenderedComponent<SfSpreadsheet> spreadsheet) =>
        spreadsheet.FindAll(".e-sheet-tab .e-toolbar-item:not(.e-hidden)").Select(tab => (tab.ClassList.Contains("e-active") ? "*" : "") + tab.TextContent.Trim()).ToArray();

    /// <summary>
    /// This sends a context-menu action by name (Rename, Hide, Duplicate) through the event
    /// aggregator, as the footer's menu does.
    /// </summary>
    private static Task Footer(IRenderedComponent<SfSpreadsheet> spreadsheet, string action) =>
        spreadsheet.InvokeAsync(() => spreadsheet.Instance.EventAggregator.Notify("FooterComponentUpdate", action));

    [Fact]
    public async Task Tabs_read_the_opened_workbooks_sheets_and_follow_a_move()
    {
        var spreadsheet = Open(Workbook());
        // Rendering again with a new `DataSource` must replace the tabs completely. The first
        // sheet of the new workbook is selected.
        spreadsheet.Render(p => p.Add(s => s.DataSource, Xlsx(book =>
        {
            book.AddWorksheet("Fruit");
            book.AddWorksheet("Notes");
        })));
        spreadsheet.WaitForAssertion(() => Assert.Equal(new[] { "*Fruit", "Notes" }, Tabs(spreadsheet)), Wait);

        // Move Right on the context menu.
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.InsertModule.MoveSheet(1));

        spreadsheet.WaitForAssertion(() => Assert.Equal(new[] { "Notes", "*Fruit" }, Tabs(spreadsheet)), Wait);
    }

    [Fact]
    public async Task Moving_a_sheet_by_its_index_moves_its_tab_with_it()
    {
        var spreadsheet = Open(Workbook());

        // Moves the sheet at index 0 to index 1. The selected Prices keeps its selection after the
        // move.
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.MoveSheetAsync(0, 1));

        spreadsheet.WaitForAssertion(() => Assert.Equal(new[] { "Summary", "*Prices" }, Tabs(spreadsheet)), Wait);
    }

    [Fact]
    public async Task Deleting_the_selected_last_tab_selects_the_one_left_and_the_next_sheet_action_works()
    {
        var spreadsheet = Open(Workbook());
        // A click on the second tab selects Summary. `ActiveSheet` is a zero-based index, so it
        // becomes 1.
        await spreadsheet.InvokeAsync(() => spreadsheet.FindAll(".e-sheet-tab .e-toolbar-item")[1].ClickAsync(new MouseEventArgs()));
        Assert.Equal(1, spreadsheet.Instance.ActiveSheet);

        // Ok in the delete dialog, then Duplicate on the context menu.
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.PopupController.HandleValidationAction("Delete", null));
        spreadsheet.WaitForAssertion(() => Assert.Equal(new[] { "*Prices" }, Tabs(spreadsheet)), Wait);
        await Footer(spreadsheet, "Duplicate");

        // The duplicate is named "Prices (2)", placed after the original and selected.
        spreadsheet.WaitForAssertion(() => Assert.Equal(new[] { "Prices", "*Prices (2)" }, Tabs(spreadsheet)), Wait);
    }

    [Fact]
    public async Task The_delete_dialog_closed_by_its_close_icon_opens_again_on_the_next_delete()
    {
        var spreadsheet = Open(Workbook());
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.DeleteSheetAsync(1));
        spreadsheet.WaitForElement(".e-delete-dialog", Wait);

        // The dialog is closed by its icon and not by a button, and nothing may be deleted.
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-dialog .e-dlg-closeicon-btn").Click());
        spreadsheet.WaitForAssertion(() => Assert.Empty(spreadsheet.FindAll(".e-delete-dialog")), Wait);
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.DeleteSheetAsync(1));

        spreadsheet.WaitForElement(".e-delete-dialog", Wait);
        // After the second delete call the dialog is open again and both sheets are still there.
        Assert.Equal(new[] { "*Prices", "Summary" }, Tabs(spreadsheet));
    }

    [Fact]
    public async Task Rename_opened_again_after_a_refused_name_was_cancelled_offers_Update_for_the_current_name()
    {
        var spreadsheet = Open(Workbook());
        // `Single` fails if the dialog shows no button with this text or more than one.
        IElement Button(string text) => spreadsheet.FindAll(".e-edit-dialog button").Single(b => b.TextContent.Trim() == text);
        await Footer(spreadsheet, "Rename");
        spreadsheet.WaitForElement(".e-edit-dialog #Rename", Wait);
        // Q1/Q2 is a refused name, which disables Update.
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-edit-dialog #Rename").Input("Q1/Q2"));
        spreadsheet.WaitForAssertion(() => Assert.True(Button("Update").HasAttribute("disabled")), Wait);
        await spreadsheet.InvokeAsync(() => Button("Cancel").Click());

        await Footer(spreadsheet, "Rename");

        // Reopened on the unchanged current name, Update is enabled again, so the refusal from
        // before the cancel is not kept.
        spreadsheet.WaitForAssertion(() => Assert.False(Button("Update").HasAttribute("disabled")), Wait);
    }

    [Fact]
    public async Task Hiding_the_selected_sheet_selects_and_shows_the_next_visible_one()
    {
        var spreadsheet = Open(Workbook());

        // Prices is selected when the workbook opens, so Hide acts on it.
        await Footer(spreadsheet, "Hide");

        spreadsheet.WaitForAssertion(() => Assert.Equal(new[] { "*Summary" }, Tabs(spreadsheet)), Wait);
        Assert.Equal(1, spreadsheet.Instance.ActiveSheet);
        // The grid must also show Summary's cells, not only its tab.
        spreadsheet.WaitForAssertion(() => Assert.Equal("Totals", spreadsheet.Find("td.e-cell[data-uid='A1']").TextContent.Trim()), Wait);
    }

    [Fact]
    public async Task An_added_sheets_used_range_counts_contents_only_like_an_opened_sheets()
    {
        var spreadsheet = Open(Workbook());
        // The new sheet is inserted after the selected Prices and becomes selected, so it sits
        // between the two existing sheets.
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-add-sheet-tab").Click());
        spreadsheet.WaitForAssertion(() => Assert.Equal(new[] { "Prices", "*Sheet1", "Summary" }, Tabs(spreadsheet)), Wait);

        // Text in A1 and a bold but empty C4.
        var sheet = spreadsheet.Instance.WorkBook.Worksheets[1];
        // `Worksheets[1]` is the added sheet, because the workbook's order follows the tabs.
        sheet.Range["A1"].Text = "third";
        sheet.Range["C4"].CellStyle.Font.Bold = true;

        var options = spreadsheet.Instance.GetClientOption();
        // Only A1 holds content. C4 is formatted but empty, so the used range ends at row 1 and
        // column 1.
        Assert.Equal((1, 1), (options.usedRangeLastRow, options.usedRangeLastColumn));
    }

    /// <summary>The spreadsheet with its ribbon, on the ribbon's tab of the given ID.</summary>
    private IRenderedComponent<SfSpreadsheet> OpenWithRibbon(string tabId)
    {
        // Eight columns leave room for H2, which the name test writes into.
        var spreadsheet = Render<SfSpreadsheet>(p => p.Add(s => s.DataSource, Workbook()).Add(s => s.RowCount, 8).Add(s => s.ColumnCount, 8).AddChildContent<SpreadsheetRibbon>());
        spreadsheet.WaitForAssertion(() => Assert.NotEmpty(spreadsheet.FindAll("#e-item-" + tabId)), Wait);
        // This blocks until the ribbon tab is shown, so each test starts on the wanted tab.
        Click(spreadsheet, "#e-item-" + tabId).GetAwaiter().GetResult();
        return spreadsheet;
    }

    /// <summary>Clicks the first element of the selector (with the text, when given) once it is there and the renders queued before are done.</summary>
    private static async Task Click(IRenderedComponent<SfSpreadsheet> spreadsheet, string selector, string text = null)
    {
        // Unlike the ribbon formatting tests' `Click`, this polls until a matching element exists,
        // because tab content and menus render later here.
        spreadsheet.WaitForAssertion(() => Assert.Contains(spreadsheet.FindAll(selector), e => text == null || e.TextContent.Trim() == text), Wait);
        await spreadsheet.InvokeAsync(() => spreadsheet.FindAll(selector).First(e => text == null || e.TextContent.Trim() == text).ClickAsync(new MouseEventArgs()));
    }

    /// <summary>Types the text into the cell of the Prices sheet, as the cell editor does.</summary>
    private static Task Type(IRenderedComponent<SfSpreadsheet> spreadsheet, string address, string text)
    {
        var s = spreadsheet.Instance;
        var cell = s.WorkBook.Worksheets[0].Range[address];
        s.GetActiveSheet().ActiveCell = address;
        s.GetActiveSheet().SelectedRange = address + ":" + address;
        return spreadsheet.InvokeAsync(async () =>
        {
            // `StartEdit` takes zero-based indices, but `IRange.Row` and `Column` are one-based,
            // hence the minus one. For example, B2 becomes row 1 and column 1.
            await s._jsAdaptor.StartEdit(true, cell.Row - 1, cell.Column - 1, false);
            await s.EditController.UpdateCellAsync(default, text, isFormulaTextEdited: true);
        });
    }

    private static string Shown(IRenderedComponent<SfSpreadsheet> spreadsheet, string address) =>
        spreadsheet.Find($"td.e-cell[data-uid='{address}']").TextContent.Trim();

    [Fact]
    public async Task Manual_calculation_keeps_formula_results_until_Calculate_Sheet()
    {
        var spreadsheet = OpenWithRibbon("formulas");
        await Click(spreadsheet, "#calculationoption_container button");
        await Click(spreadsheet, "#calculationoption_container li", "Manual");

        await Type(spreadsheet, "B2", "200");
        // Under manual calculation D2 keeps its old result: 120 * 0.45 = 54, although B2 is now
        // 200.
        Assert.Equal("54", spreadsheet.Instance.WorkBook.Worksheets[0].Range["D2"].DisplayText);

        await Click(spreadsheet, "button#calculatesheet");
        // Calculate Sheet recomputes D2 to 200 * 0.45 = 90, and the rendered cell shows it.
        spreadsheet.WaitForAssertion(() => Assert.Equal("90", Shown(spreadsheet, "D2")), Wait);
    }

    [Fact]
    public async Task View_Gridlines_marks_the_sheet_content_to_hide_the_lines_and_keeps_cell_borders()
    {
        var spreadsheet = OpenWithRibbon("view");
        // The border is set on the model directly before the click, so the check below separates
        // cell borders from gridlines.
        spreadsheet.Instance.WorkBook.Worksheets[0].Range["B2"].CellStyle.Borders[Syncfusion.XlsIO.ExcelBordersIndex.EdgeBottom].LineStyle = Syncfusion.XlsIO.ExcelLineStyle.Thin;

        await Click(spreadsheet, "button#gridlinesButton");

        spreadsheet.WaitForAssertion(() => Assert.Contains("e-hide-gridlines", spreadsheet.Find(".e-sheet-content").ClassName), Wait);
        Assert.False(spreadsheet.Instance.WorkBook.Worksheets[0].IsGridLinesVisible);
        // With gridlines hidden, B2 still renders its own bottom border in its inline style.
        Assert.Contains("border-bottom", spreadsheet.Find("td.e-cell[data-uid='B2']").GetAttribute("style"));
    }

    [Fact]
    public async Task A_new_name_from_the_name_box_names_the_selection_and_an_invalid_one_is_refused()
    {
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        await spreadsheet.InvokeAsync(() => s.SelectRangeAsync("B2:B5"));

        await spreadsheet.InvokeAsync(() => s._jsAdaptor.CreateNamedRange("Qty", "B2:B5", "Workbook"));
        // This second name is refused. Only Qty is kept, as the last assertion shows.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.CreateNamedRange("1abc", "B2:B5", "Workbook"));
        // `SUM(Qty)` over B2:B5 is 120 + 45 + 30 + 60 = 255.
        await Type(spreadsheet, "H2", "=SUM(Qty)");

        Assert.Equal("255", s.WorkBook.Worksheets[0].Range["H2"].DisplayText);
        Assert.Contains("Qty", s.NameBoxItems);
        Assert.Equal(new[] { "Qty" }, s.NamedRanges.Select(n => n.Name));
    }
}
