/*
 * Covers hyperlinks, go-to, conditional formats, undo history, data validation, defined names, and
 * sheet and workbook protection. Each is reached through the spreadsheet's controllers and public
 * methods as its dialogs use them, and the tests then check the workbook model and the rendered
 * cells. Most tests open the two-sheet workbook from Workbook; the opened-workbook tests build
 * their own with ClosedXML to check how stored links and formats are read. Type sets the active
 * cell and selection, opens the editor and commits text, so validation and protection are checked
 * along the same path as a typed edit.
 */
using Bunit;
using ClosedXML.Excel;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;

namespace Components.Tests;

/// <summary>Conditional formats, data validation, hyperlinks, names and protection, through the calls the spreadsheet's dialogs make.</summary>
public class SpreadsheetFeatureTests : SpreadsheetTestContext
{
    /// <summary>Two sheets: Prices with quantities 5, 12, 20 in A2:A4, and Summary.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Quantity";
        sheet.Cell("A2").Value = 5;
        sheet.Cell("A3").Value = 12;
        sheet.Cell("A4").Value = 20;
        // Summary stays empty; it is the target of the sheet link and sits at sheet index 1.
        book.AddWorksheet("Summary");
    });

    private IRenderedComponent<SfSpreadsheet> Open() => Open(Workbook());

    [Fact]
    public async Task A_link_is_stored_in_the_cell_and_a_sheet_link_jumps_to_its_cell()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];

        // The URL is given without a scheme. B6 and B7 are empty, so they show the given texts.
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.AddOrUpdateHyperlink("B6", sheet, "www.example.invalid", ExcelHyperLinkType.Url, "Site"));
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.AddOrUpdateHyperlink("B7", sheet, "Summary!C3", ExcelHyperLinkType.Workbook, "Go"));

        Assert.Equal("https://www.example.invalid", sheet.Range["B6"].Hyperlinks[0].Address);
        Assert.Equal("Site", sheet.Range["B6"].DisplayText);
        var link = sheet.Range["B7"].Hyperlinks[0];
        Assert.Equal(ExcelHyperLinkType.Workbook, link.Type);
        // Following the workbook link switches to Summary, at index 1, and makes C3 the active
        // cell.
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.ProcessHyperlinkClick(link.Address, "B7", "Go", link.Type));
        Assert.Equal(1, s.ActiveSheet);
        Assert.Equal("C3", s.GetActiveSheet().ActiveCell);

        // RemoveHyperlink takes only an address, so Prices is made active again first.
        s.ActiveSheet = 0;
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.RemoveHyperlink("B6"));
        Assert.Empty(sheet.Range["B6"].Hyperlinks);
        Assert.Equal("Site", sheet.Range["B6"].DisplayText);
    }

    [Fact]
    public void A_link_of_an_opened_workbook_whose_address_runs_script_gets_no_href()
    {
        var spreadsheet = Open(Xlsx(book =>
        {
            var sheet = book.AddWorksheet("Prices");
            sheet.Cell("A2").Value = "Run";
            // A2's link uses the javascript scheme, while A3's is an https address.
            sheet.Cell("A2").SetHyperlink(new ClosedXML.Excel.XLHyperlink(new Uri("javascript:void(0)")));
            sheet.Cell("A3").Value = "Site";
            sheet.Cell("A3").SetHyperlink(new ClosedXML.Excel.XLHyperlink(new Uri("https://www.example.invalid/")));
        }));

        // Both cells render an anchor, but only the https one keeps its href.
        Assert.Equal("https://www.example.invalid/", spreadsheet.Find("td.e-cell[data-uid='A3'] a").GetAttribute("href"));
        Assert.Null(spreadsheet.Find("td.e-cell[data-uid='A2'] a").GetAttribute("href"));
    }

    [Fact]
    public void A_link_of_an_opened_workbook_on_a_cell_without_a_value_shows_its_address()
    {
        var spreadsheet = Open(Xlsx(book => book.AddWorksheet("Prices").Cell("A2").SetHyperlink(new ClosedXML.Excel.XLHyperlink(new Uri("https://www.example.invalid/")))));

        // The link's address becomes both the cell's value and the anchor's text.
        Assert.Equal("https://www.example.invalid/", spreadsheet.Instance.WorkBook.Worksheets[0].Range["A2"].Value2);
        Assert.Equal("https://www.example.invalid/", spreadsheet.Find("td.e-cell[data-uid='A2'] a").TextContent);
    }

    [Fact]
    public async Task Go_to_with_a_plain_address_selects_that_cell_of_the_active_sheet()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;

        // The address carries no sheet name, so the Prices sheet stays active and A3 becomes a
        // one-cell selection.
        await spreadsheet.InvokeAsync(() => s.GoTo("A3"));

        Assert.Equal((0, "A3", "A3:A3"), (s.ActiveSheet, s.GetActiveSheet().ActiveCell, s.GetActiveSheet().SelectedRange));
    }

    [Fact]
    public async Task Conditional_format_rules_style_the_cells_they_match_and_follow_edits_until_cleared()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];
        // Reads a rendered cell's inline style, or an empty string if it has none.
        string StyleOf(string address) => spreadsheet.Find($"td.e-cell[data-uid='{address}']").GetAttribute("style") ?? "";

        // Greater than 10 matches 12 in A3 and 20 in A4.
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.GreaterThan, PrimaryValue = "10", Range = "A2:A4", ConditionalFormatColor = ConditionalFormatColor.RedFillWithDarkRedText }));
        // A top 1 rule matches the largest value, 20 in A4.
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.Top10Items, PrimaryValue = "1", Range = "A2:A4", ConditionalFormatColor = ConditionalFormatColor.YellowFillWithDarkYellowText }));
        // The average is (5 + 12 + 20) / 3 ≈ 12.33, so only A4 is above it and turns bold.
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.AboveAverage, Range = "A2:A4", Format = new CellFormat { FontWeight = FontWeight.Bold } }));

        // All three rules span A3, so it holds three formats even though only the first one styles
        // it.
        Assert.Equal(3, sheet.Range["A3"].ConditionalFormats.Count);
        Assert.DoesNotContain("background", StyleOf("A2"));
        Assert.Contains("#FFC7CE", StyleOf("A3"));
        // A4 matches both colour rules; its style carries the yellow fill of the top 1 rule.
        Assert.Contains("#FFEB9C", StyleOf("A4"));
        Assert.Contains("bold", StyleOf("A4"));

        // A2 becomes 50, the new largest value, so the top 1 rule now styles it.
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!A2", 50));
        Assert.Contains("#FFEB9C", StyleOf("A2"));

        // Clearing A2:A4 removes every rule there and the styles they drew.
        await spreadsheet.InvokeAsync(() => s.ClearConditionalFormatsAsync("A2:A4"));
        Assert.Equal(0, sheet.Range["A3"].ConditionalFormats.Count);
        Assert.DoesNotContain("background", StyleOf("A3"));
    }

    [Fact]
    public async Task Conditional_formats_of_an_opened_workbook_against_a_text_or_a_cell_keep_their_formulas_when_a_clear_is_undone()
    {
        var spreadsheet = Open(Xlsx(book =>
        {
            var sheet = book.AddWorksheet("Prices");
            sheet.Cell("A2").Value = "Pens";
            sheet.Cell("A3").Value = "Ink";
            // One condition compares against text and one against a cell reference; both are
            // stored in the opened file.
            sheet.Range("A2:A3").AddConditionalFormat().WhenEquals("Pens").Fill.SetBackgroundColor(XLColor.FromHtml("#FFC0CB"));
            sheet.Range("C2:C3").AddConditionalFormat().WhenGreaterThan("=$B$1").Fill.SetBackgroundColor(XLColor.FromHtml("#FFC0CB"));
        }));
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];
        // The formulas as first read: the text is quoted and the reference is kept as $B$1.
        var before = (sheet.Range["A2"].ConditionalFormats[0].FirstFormula, sheet.Range["C2"].ConditionalFormats[0].FirstFormula);

        // A space separates the two ranges, making one selection of both.
        await spreadsheet.InvokeAsync(() => s.ClearConditionalFormatsAsync("A2:A3 C2:C3"));
        await spreadsheet.InvokeAsync(() => s.Undo());

        Assert.Equal(("\"Pens\"", "$B$1"), before);
        Assert.Equal(before, (sheet.Range["A2"].ConditionalFormats[0].FirstFormula, sheet.Range["C2"].ConditionalFormats[0].FirstFormula));
        // The restored rule still draws its fill on A2, which equals Pens.
        Assert.Contains("#FFC0CB", spreadsheet.Find("td.e-cell[data-uid='A2']").GetAttribute("style"));
    }

    [Fact]
    public async Task A_conditional_format_value_written_with_a_thousands_separator_goes_into_the_formula_as_text()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;

        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.GreaterThan, PrimaryValue = "1,000", Range = "A2:A4", ConditionalFormatColor = ConditionalFormatColor.RedFillWithDarkRedText }));

        // The value is quoted, so it is kept as text with its comma rather than read as one
        // thousand.
        Assert.Equal("\"1,000\"", s.WorkBook.Worksheets[0].Range["A3"].ConditionalFormats[0].FirstFormula);
    }

    [Fact]
    public async Task Clearing_conditional_formats_of_a_selection_of_two_ranges_clears_both_and_undo_brings_both_back()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];
        // Adds one rule to each of two separate ranges.
        foreach (string range in new[] { "A2:A3", "C2:C3" })
        {
            await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.GreaterThan, PrimaryValue = "10", Range = range, ConditionalFormatColor = ConditionalFormatColor.RedFillWithDarkRedText }));
        }

        await spreadsheet.InvokeAsync(() => s.ClearConditionalFormatsAsync("A2:A3 C2:C3"));
        Assert.Equal((0, 0), (sheet.Range["A3"].ConditionalFormats.Count, sheet.Range["C3"].ConditionalFormats.Count));

        await spreadsheet.InvokeAsync(() => s.Undo());
        // Undo restores one rule to each range.
        Assert.Equal((1, 1), (sheet.Range["A3"].ConditionalFormats.Count, sheet.Range["C3"].ConditionalFormats.Count));
    }

    [Fact]
    public async Task Undoing_an_added_rule_removes_that_rule_after_a_clear_and_its_undo_wrote_the_formats_back_in_another_order()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.GreaterThan, PrimaryValue = "10", Range = "A2:A4", ConditionalFormatColor = ConditionalFormatColor.RedFillWithDarkRedText }));
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.LessThan, PrimaryValue = "10", Range = "A2:A4", ConditionalFormatColor = ConditionalFormatColor.YellowFillWithDarkYellowText }));
        // Clearing the range and undoing, then clearing all and undoing, writes Less before Greater.
        await spreadsheet.InvokeAsync(() => s.ClearConditionalFormatsAsync("A2:A4"));
        await spreadsheet.InvokeAsync(() => s.Undo());
        await spreadsheet.InvokeAsync(() => s.ClearConditionalFormatsAsync());
        await spreadsheet.InvokeAsync(() => s.Undo());

        // Undoes the Less Than rule's add.
        await spreadsheet.InvokeAsync(() => s.Undo());
        // Only the Greater Than rule may remain, so the undo has to remove the Less Than rule even
        // though the formats were written back in another order.
        Assert.Equal(ExcelComparisonOperator.Greater, sheet.Range["A3"].ConditionalFormats.Single().Operator);
    }

    [Fact]
    public async Task Undo_redo_and_undo_of_clearing_a_range_with_a_rule_leave_that_rule_once()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.GreaterThan, PrimaryValue = "10", Range = "A2:A4", ConditionalFormatColor = ConditionalFormatColor.RedFillWithDarkRedText }));
        // ClearAll on A2:A4 removes both the values and the rule.
        await spreadsheet.InvokeAsync(() => s.ClearController.ClearSelectedRangeAsync(ClearOperationType.ClearAll, sheet, s.GetActiveSheet(), ["A2:A4"]));

        // After undo, redo and undo, the rule must come back once, not once per undo.
        await spreadsheet.InvokeAsync(() => s.Undo());
        await spreadsheet.InvokeAsync(() => s.Redo());
        await spreadsheet.InvokeAsync(() => s.Undo());

        // A3 shows its 12 again and holds a single rule.
        Assert.Equal(("12", 1), (sheet.Range["A3"].DisplayText, sheet.Range["A3"].ConditionalFormats.Count));
    }

    [Fact]
    public async Task An_undo_or_redo_cancelled_in_ActionBeginning_leaves_both_history_stacks_as_they_were()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var history = s.HistoryManagerModule;
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.GreaterThan, PrimaryValue = "10", Range = "A2:A3", ConditionalFormatColor = ConditionalFormatColor.RedFillWithDarkRedText }));
        // The first pass cancels an undo and the second cancels a redo.
        foreach (bool undo in new[] { true, false })
        {
            var before = (history.UndoStack.Count, history.RedoStack.Count);
            // Cancelling in ActionBeginning must stop the action before either history stack
            // changes.
            s.ActionBeginning = args => args.Cancel = true;
            await spreadsheet.InvokeAsync(() => { if (undo) s.Undo(); else s.Redo(); });
            Assert.Equal(before, (history.UndoStack.Count, history.RedoStack.Count));
            // Undone for real, so that the redo has something to cancel.
            s.ActionBeginning = null;
            await spreadsheet.InvokeAsync(() => s.Undo());
        }
    }

    /// <summary>Types <paramref name="text"/> into a cell and ends the edit as Enter does.</summary>
    private static Task Type(IRenderedComponent<SfSpreadsheet> spreadsheet, string address, string text)
    {
        var s = spreadsheet.Instance;
        var cell = s.WorkBook.Worksheets[s.ActiveSheet].Range[address];
        s.GetActiveSheet().ActiveCell = address;
        s.GetActiveSheet().SelectedRange = address + ":" + address;
        return spreadsheet.InvokeAsync(async () =>
        {
            // StartEdit takes zero-based indices, so one is subtracted from the cell's one-based
            // Row and Column.
            await s._jsAdaptor.StartEdit(true, cell.Row - 1, cell.Column - 1, false);
            // Passing the default first argument with isFormulaTextEdited set commits the typed
            // text to the active cell.
            await s.EditController.UpdateCellAsync(default, text, isFormulaTextEdited: true);
        });
    }

    [Fact]
    public async Task A_list_validation_refuses_a_value_outside_its_list_and_takes_one_from_it()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];

        await spreadsheet.InvokeAsync(() => s.AddDataValidationAsync(new ValidationRule { Range = "B2:B4", Type = ValidationType.List, ListSource = "Yes,No" }));
        // A list rule is stored with the User allow type.
        Assert.Equal(ExcelDataType.User, sheet.Range["B3"].DataValidation.AllowType);

        await Type(spreadsheet, "B3", "Maybe");
        // Maybe is not on the list, so the edit is flagged invalid and B3, empty before, stays
        // without a value.
        Assert.True(s.EditController.IsInvalidValidationEdit);
        Assert.Null(sheet.Range["B3"].Value2);

        // The flag stays set after a refusal, so it is cleared before the next edit.
        s.EditController.IsInvalidValidationEdit = false;
        await Type(spreadsheet, "B3", "No");
        // No is on the list, so it is stored.
        Assert.Equal("No", sheet.Range["B3"].DisplayText);
    }

    [Fact]
    public async Task A_defined_name_resolves_in_a_formula()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];

        // Quantities names A2:A4 on the sheet.
        await spreadsheet.InvokeAsync(() => s.AddDefinedNameAsync("Quantities", "A2:A4"));
        await Type(spreadsheet, "C1", "=SUM(Quantities)");

        // SUM over the name gives 5 + 12 + 20 = 37.
        Assert.Equal("37", sheet.Range["C1"].DisplayText);
    }

    [Fact]
    public async Task A_protected_sheet_refuses_edits_to_locked_cells_until_unprotected_with_its_password()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];

        // Protects the sheet with default settings and a password; C1:C3 stays editable as an
        // unlocked range.
        await spreadsheet.InvokeAsync(() => s.ProtectionController.ApplySheetProtection(new ProtectionSettings(), "secret", new List<UnlockedRange> { new UnlockedRange { Name = "Open", Value = "C1:C3" } }));
        await Type(spreadsheet, "A2", "99");
        await Type(spreadsheet, "C2", "7");
        // A2 is locked and keeps 5, while C2 lies in the unlocked range and takes 7.
        Assert.Equal("5", sheet.Range["A2"].DisplayText);
        Assert.Equal("7", sheet.Range["C2"].DisplayText);

        // A wrong password throws and leaves the sheet protected.
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => spreadsheet.InvokeAsync(() => s.ProtectionController.RemoveSheetProtection("wrong")));
        Assert.True(sheet.IsPasswordProtected);
        await spreadsheet.InvokeAsync(() => s.ProtectionController.RemoveSheetProtection("secret"));
        await Type(spreadsheet, "A2", "99");
        // Once protection is removed, the same edit to A2 goes through.
        Assert.Equal("99", sheet.Range["A2"].DisplayText);
    }

    [Fact]
    public async Task The_unlocked_ranges_of_one_spreadsheet_leave_the_locked_cells_of_another_locked()
    {
        var first = Open();
        var second = Open();
        var (s1, s2) = (first.Instance, second.Instance);
        // The second spreadsheet unlocks A2:A4 and opens its protection dialog.
        await second.InvokeAsync(() => s2.ProtectionController.ApplySheetProtection(new ProtectionSettings(), "secret", new List<UnlockedRange> { new UnlockedRange { Name = "Open", Value = "A2:A4" } }));
        await second.InvokeAsync(() => s2.EventAggregator.Notify("ShowProtectionDialog", null));
        // The first spreadsheet has no unlocked range, so its A2 must stay locked despite the
        // second's ranges.
        await first.InvokeAsync(() => s1.ProtectionController.ApplySheetProtection(new ProtectionSettings(), "secret", new List<UnlockedRange>()));

        await first.InvokeAsync(() => s1.UpdateCellAsync("Prices!A2", 99));

        Assert.Equal("5", s1.WorkBook.Worksheets[0].Range["A2"].DisplayText);
    }

    [Fact]
    public async Task A_protected_workbook_keeps_its_sheets_until_unprotected_with_its_password()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;

        // Protecting returns true. While the workbook is protected, inserting a sheet leaves the
        // count at 2.
        Assert.True(await spreadsheet.InvokeAsync(() => s.ProtectionController.ApplyWorkbookProtection("book")));
        await spreadsheet.InvokeAsync(() => s.InsertSheetAsync());
        Assert.Equal(2, s.WorkBook.Worksheets.Count);

        // A wrong password returns false rather than throwing, and the workbook stays protected.
        Assert.False(await spreadsheet.InvokeAsync(() => s.ProtectionController.RemoveWorkbookProtection("wrong")));
        Assert.True(s.WorkBook.IsCellProtection);
        Assert.True(await spreadsheet.InvokeAsync(() => s.ProtectionController.RemoveWorkbookProtection("book")));
        // With protection removed, a third sheet can be inserted.
        await spreadsheet.InvokeAsync(() => s.InsertSheetAsync());
        Assert.Equal(3, s.WorkBook.Worksheets.Count);
    }
}
