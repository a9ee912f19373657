/*
 * Exercises sorting, filtering, find and replace, CSV loading and saving on a four-item Prices
 * sheet. It calls the component's controllers, filter module and script adaptor as the UI would,
 * then checks cell text and hidden rows. Column and HiddenRows turn sheet state into comma-joined
 * strings, so a whole column or the set of hidden rows is compared in one assertion. Filter tests
 * first call FilterOn, which selects A1:C5 and turns filtering on; ApplyFilter then opens a
 * history transaction before each filter it applies. Browser replies the tests need, such as file
 * bytes, are set up on bUnit's JSInterop, and downloads are read back from its recorded
 * invocations.
 */
using System.Text;
using Bunit;
using ClosedXML.Excel;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.Blazor.Spreadsheet.Internal;

namespace Components.Tests;

/// <summary>Sort, filter, find and replace, open and save, through the calls the ribbon, dialogs and browser script make.</summary>
public class SpreadsheetDataTests : SpreadsheetTestContext
{
    /// <summary>Items with quantities (Pens 5, Books 12, Folders 20, Inks 8) and a total formula per row.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("B1").Value = "Quantity";
        sheet.Cell("C1").Value = "Total";
        string[] items = { "Pens", "Books", "Folders", "Inks" };
        int[] quantities = { 5, 12, 20, 8 };
        for (int i = 0; i < items.Length; i++)
        {
            sheet.Cell(i + 2, 1).Value = items[i];
            sheet.Cell(i + 2, 2).Value = quantities[i];
            // Each row's total is twice its quantity: 10, 24, 40 and 16 for rows 2 to 5.
            sheet.Cell(i + 2, 3).FormulaA1 = "B" + (i + 2) + "*2";
        }
    });

    private IRenderedComponent<SfSpreadsheet> Open() => Open(Workbook(), 12, 6);

    /// <summary>
    /// Joins the display text of rows 2 through 5 of the first sheet, the four data rows, for the
    /// given column letter.
    /// </summary>
    private static string Column(SfSpreadsheet s, char column) =>
        string.Join(",", Enumerable.Range(2, 4).Select(row => s.WorkBook.Worksheets[0].Range[column + row.ToString()].DisplayText));

    /// <summary>
    /// Gives sorted row numbers as they appear on the sheet, so Books, in row 3, hides as 3. The
    /// result is an empty string when no row is hidden.
    /// </summary>
    private static string HiddenRows(SfSpreadsheet s) => string.Join(",", s.GetActiveSheet().HiddenRow.OrderBy(r => r));

    /// <summary>Sort &amp; Filter &gt; Filter over A1:C5.</summary>
    private static async Task FilterOn(IRenderedComponent<SfSpreadsheet> spreadsheet)
    {
        var s = spreadsheet.Instance;
        // The header row is included, so A1:C5 is the whole range the filter works on.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.UpdateSelectedRange("A1:C5", "CellSelected", 0));
        // Passing the localized Filter text is how the Sort & Filter menu choice reaches the
        // handler.
        await spreadsheet.InvokeAsync(() => s.FilterModule.FilterUIHandler(s.Localizer.GetText(SpreadsheetLocaleKeys.Filter)));
    }

    /// <summary>A filter of one column, recorded and applied as the custom filter dialog does.</summary>
    private static Task ApplyFilter(IRenderedComponent<SfSpreadsheet> spreadsheet, SpreadsheetColumn column, string operator1, object value1, string operator2 = null, object value2 = null) =>
        spreadsheet.InvokeAsync(async () =>
        {
            // Each filter applied through this helper is recorded under its own transaction. The
            // undo tests rely on this to step back one filter at a time.
            await spreadsheet.Instance.FilterModule.BeginFilterTransactionAsync("Filter Operation");
            await spreadsheet.Instance.FilterModule.ApplyFilterAsync(column, operator1, value1, operator2, value2);
        });

    /// <summary>A column's filter button: its popup opens where the script places it.</summary>
    private static async Task OpenFilterPopup(IRenderedComponent<SfSpreadsheet> spreadsheet, SpreadsheetColumn column)
    {
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.FilterModule.FilterIconClickedAsync(column));
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance._jsAdaptor.GetFilterIconPosition("10", "20"));
    }

    [Fact]
    public async Task Sorting_a_selected_range_reorders_its_rows_with_their_formulas_and_undo_restores_them()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        // Only the data rows are selected, so the header stays in row 1.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.UpdateSelectedRange("A2:C5", "CellSelected", 1));

        // Sorts descending by the first column, giving Pens, Inks, Folders, Books. Each row takes
        // its total along, so column C reads 10, 16, 40, 24.
        await spreadsheet.InvokeAsync(() => s.SortController.ApplySorting(SortDirection.Descending));
        Assert.Equal(("Pens,Inks,Folders,Books", "10,16,40,24"), (Column(s, 'A'), Column(s, 'C')));

        // The z key with its modifier flag set undoes the sort, restoring both the original order
        // and the quantities.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.KeyActionHandler("z", true));
        Assert.Equal(("Pens,Books,Folders,Inks", "5,12,20,8"), (Column(s, 'A'), Column(s, 'B')));
    }

    [Fact]
    public async Task The_filter_popup_hides_unchecked_values_reapply_follows_an_edit_clear_shows_all_and_a_number_filter_hides_smaller_values()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        await FilterOn(spreadsheet);

        // The Item column's popup: uncheck Books and press OK.
        await OpenFilterPopup(spreadsheet, SpreadsheetUtils.GetSpreadsheetColumn(0, s.GetActiveSheet()));
        // The script focuses the popup's search box once it shows (focusExcelInput).
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-excelfilter .e-searchinput").Focus());
        // The checkbox list fills in after the popup renders, so the test waits for Books to be
        // present before clicking it.
        spreadsheet.WaitForAssertion(() => Assert.Contains("Books", spreadsheet.Find(".e-excelfilter .e-checkboxlist").TextContent));
        await spreadsheet.InvokeAsync(() => spreadsheet.FindAll(".e-excelfilter .e-ftrchk").Single(row => row.TextContent.Trim() == "Books").Click());
        await spreadsheet.InvokeAsync(() => spreadsheet.FindAll(".e-excelfilter button").Single(b => b.TextContent.Contains("Ok", StringComparison.OrdinalIgnoreCase)).Click());
        // Books sits in row 3, so row 3 alone is hidden.
        spreadsheet.WaitForAssertion(() => Assert.Equal("3", HiddenRows(s)));

        // Inks becomes Books: Reapply hides it too; Clear shows every row again.
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!A5", "Books"));
        await spreadsheet.InvokeAsync(() => s.FilterModule.FilterUIHandler(s.Localizer.GetText(SpreadsheetLocaleKeys.Reapply)));
        // Reapply runs the same filter again over the current values, so rows 3 and 5 now hide.
        Assert.Equal("3,5", HiddenRows(s));
        await spreadsheet.InvokeAsync(() => s.FilterModule.FilterUIHandler(s.Localizer.GetText(SpreadsheetLocaleKeys.Clear)));
        // Clear removes the filter's effect, leaving no row hidden.
        Assert.Equal(string.Empty, HiddenRows(s));

        // Quantity greater than 7, as the custom filter dialog applies it.
        var quantity = SpreadsheetUtils.GetSpreadsheetColumn(1, s.GetActiveSheet());
        // Of the quantities 5, 12, 20 and 8, only Pens' 5 in row 2 fails greater than 7.
        await spreadsheet.InvokeAsync(() => s.FilterModule.ApplyFilterAsync(quantity, "Greater", 7.0, null, null));
        Assert.Equal("2", HiddenRows(s));
    }

    [Fact]
    public async Task Undoing_a_number_filter_brings_back_the_one_before_and_undoing_the_first_shows_every_row_again()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        await FilterOn(spreadsheet);
        var quantity = SpreadsheetUtils.GetSpreadsheetColumn(1, s.GetActiveSheet());
        // Quantity greater than 7, then than 10, as the custom filter dialog records and applies them.
        foreach (double least in new[] { 7.0, 10.0 })
        {
            await ApplyFilter(spreadsheet, quantity, "Greater", least);
        }
        // Greater than 10 replaces greater than 7 on the same column, so 5 in row 2 and 8 in row 5
        // now fail.
        Assert.Equal("2,5", HiddenRows(s));

        await spreadsheet.InvokeAsync(() => s.Undo());
        // The first undo goes back to greater than 7, which hides row 2 alone.
        spreadsheet.WaitForAssertion(() => Assert.Equal("2", HiddenRows(s)));
        await spreadsheet.InvokeAsync(() => s.Undo());
        // The second undo removes the column's filter entirely, not just the hiding of its rows.
        spreadsheet.WaitForAssertion(() => Assert.Equal((string.Empty, 0), (HiddenRows(s), s.GetActiveSheet().FilteredColumns.Count)));
    }

    [Fact]
    public async Task Undoing_a_number_filter_keeps_the_values_filter_of_another_column()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        await FilterOn(spreadsheet);
        // Items Pens and Folders, then quantity greater than 3, then than 10.
        var item = SpreadsheetUtils.GetSpreadsheetColumn(0, s.GetActiveSheet());
        var quantity = SpreadsheetUtils.GetSpreadsheetColumn(1, s.GetActiveSheet());
        // Pens or Folders keeps rows 2 and 4, hiding Books in row 3 and Inks in row 5.
        await ApplyFilter(spreadsheet, item, "equal", "Pens", "equal", "Folders");
        foreach (double least in new[] { 3.0, 10.0 })
        {
            await ApplyFilter(spreadsheet, quantity, "Greater", least);
        }
        // Greater than 3 hides nothing more; greater than 10 then adds Pens' 5 in row 2.
        Assert.Equal("2,3,5", HiddenRows(s));
        await spreadsheet.InvokeAsync(() => s.Undo());
        // Undo goes back to greater than 3 on Quantity, while the Item filter still hides rows 3
        // and 5.
        spreadsheet.WaitForAssertion(() => Assert.Equal("3,5", HiddenRows(s)));
    }

    [Fact]
    public async Task The_custom_filter_dialog_closed_by_its_close_icon_stays_closed_and_opens_again_from_the_filter_button()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        await FilterOn(spreadsheet);
        var quantity = SpreadsheetUtils.GetSpreadsheetColumn(1, s.GetActiveSheet());
        // The Quantity column's filter button, then Number Filter > Equal in its popup.
        async Task OpenEqual()
        {
            await OpenFilterPopup(spreadsheet, quantity);
            // Each menu level appears only after the previous click, so every item is waited for
            // before it is clicked. First picks the item whose text starts with the wanted label.
            foreach (var text in new[] { "Number Filter", "Equal" })
            {
                spreadsheet.WaitForAssertion(() => Assert.Contains(spreadsheet.FindAll(".e-excelfilter li > div"), item => item.TextContent.StartsWith(text, StringComparison.Ordinal)));
                await spreadsheet.InvokeAsync(() => spreadsheet.FindAll(".e-excelfilter li > div").First(item => item.TextContent.StartsWith(text, StringComparison.Ordinal)).Click());
            }
        }
        // The dialog counts as shown when its parent's inline style holds visibility:visible; any
        // element whose id ends in -xlfldlg qualifies.
        bool Shown() => spreadsheet.FindAll("[id$='-xlfldlg']").Any(dialog => dialog.ParentElement!.GetAttribute("style")!.Contains("visibility:visible", StringComparison.Ordinal));

        await OpenEqual();
        spreadsheet.WaitForAssertion(() => Assert.True(Shown()));
        // The dialog is closed by its close icon rather than by one of its buttons.
        await spreadsheet.InvokeAsync(() => spreadsheet.Find("[id$='-xlfldlg'] .e-dlg-closeicon-btn").Click());
        spreadsheet.WaitForAssertion(() => Assert.False(Shown()));

        // A press on the filter button closes the popup that the dialog left (the script's outside press).
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.FilterPopupClose());
        // Going through the filter button again must show the dialog a second time.
        await OpenEqual();
        spreadsheet.WaitForAssertion(() => Assert.True(Shown()));
    }

    [Fact]
    public async Task Find_next_moves_to_each_match_and_replace_changes_the_current_one_then_all()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        // Opens the dialog as the script does; its two inputs then receive the search text s and
        // the replacement z.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.FindAndReplaceDialogOpen());
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-find-dlg input[id^='find-input']").Input("s"));
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-find-dlg input[id^='replace-input']").Input("z"));
        // Finds a dialog button by the start of its trimmed text. Because StartsWith lets Replace
        // also match Replace All, button("Replace") relies on Replace coming first among the
        // buttons.
        var button = (string text) => spreadsheet.FindAll(".e-find-dlg button").First(b => b.TextContent.Trim().StartsWith(text, StringComparison.Ordinal));

        // No header contains an s, so the search reaches Pens in A2 first, then Books in A3.
        await spreadsheet.InvokeAsync(() => button("Find Next").Click());
        spreadsheet.WaitForAssertion(() => Assert.Equal("A2", s.GetActiveSheet().ActiveCell));
        await spreadsheet.InvokeAsync(() => button("Find Next").Click());
        spreadsheet.WaitForAssertion(() => Assert.Equal("A3", s.GetActiveSheet().ActiveCell));

        // Replace changes only the current match, A3, turning Books into Bookz.
        await spreadsheet.InvokeAsync(() => button("Replace").Click());
        spreadsheet.WaitForAssertion(() => Assert.Equal("Pens,Bookz,Folders,Inks", Column(s, 'A')));
        // Replace All changes the remaining matches, so Pens, Folders and Inks each end in z.
        await spreadsheet.InvokeAsync(() => button("Replace All").Click());
        spreadsheet.WaitForAssertion(() => Assert.Equal("Penz,Bookz,Folderz,Inkz", Column(s, 'A')));
    }

    [Fact]
    public async Task Opening_a_csv_file_from_the_browser_shows_its_values_and_computes_its_formulas()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        // The quoted field keeps its comma inside one cell, and the last row holds a formula
        // summing B2 and B3.
        byte[] csv = Encoding.UTF8.GetBytes("Name,Score\r\n\"Lee, Ann\",12\r\nBen,7\r\nSum,=B2+B3\r\n");
        // The getBytes reply is the whole file, whatever arguments the call is made with.
        JSInterop.Setup<byte[]>("sfBlazor.Spreadsheet.getBytes", _ => true).SetResult(csv);

        // Loading goes through the browser path, which fetches the file's bytes through the
        // getBytes call set up above.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.LoadDocumentFromClientSide(new FileSizeInfo { Id = "file1", Size = csv.Length, ChunkSize = 1 }, "scores.csv"));

        // The load finishes asynchronously, so the first check waits. After that, B4 must show 12
        // + 7 = 19 and keep its formula.
        spreadsheet.WaitForAssertion(() => Assert.Equal("Lee, Ann", s.WorkBook.Worksheets[0].Range["A2"].DisplayText));
        Assert.Equal(("7", "19", "=B2+B3"), (s.WorkBook.Worksheets[0].Range["B3"].DisplayText, s.WorkBook.Worksheets[0].Range["B4"].DisplayText, s.WorkBook.Worksheets[0].Range["B4"].Formula));
    }

    [Fact]
    public async Task Saving_as_xlsx_and_csv_downloads_files_with_the_edits_and_a_circular_formula_computes_the_others()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        // C2 follows B2, giving 50 * 2 = 100.
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!B2", 50));
        // D2 now refers to itself. The sheet shows 0 for it while other formulas still compute, so
        // C3 becomes 13 * 2 = 26.
        await spreadsheet.InvokeAsync(() => s.WorkBook.Worksheets[0].Range["D2"].Formula = "=D2*2");
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!B3", 13));
        Assert.Equal(("0", "26"), (s.WorkBook.Worksheets[0].Range["D2"].DisplayText, s.WorkBook.Worksheets[0].Range["C3"].DisplayText));

        // Each save reaches the browser through exportSave, with the file name and the Base64
        // content as its first two arguments.
        await spreadsheet.InvokeAsync(() => s.PopupController.SaveFile("book", SaveType.Xlsx));
        await spreadsheet.InvokeAsync(() => s.PopupController.SaveFile("book", SaveType.Csv));

        // Pairs each download's file name with its decoded bytes, in call order.
        var downloads = JSInterop.Invocations["sfBlazor.Spreadsheet.exportSave"].Select(i => ((string)i.Arguments[0]!, Convert.FromBase64String((string)i.Arguments[1]!))).ToList();
        Assert.Equal(new[] { "book.xlsx", "book.csv" }, downloads.Select(d => d.Item1));
        // The xlsx is read back with ClosedXML to check the stored value and both formulas, the
        // circular one included.
        using var saved = new XLWorkbook(new MemoryStream(downloads[0].Item2));
        var sheet = saved.Worksheet("Prices");
        Assert.Equal((50.0, "B2*2", "D2*2"), (sheet.Cell("B2").GetDouble(), sheet.Cell("C2").FormulaA1, sheet.Cell("D2").FormulaA1));
        string[] lines = Encoding.UTF8.GetString(downloads[1].Item2).Split("\r\n");
        // The CSV is split on CRLF. Trailing separators are trimmed from the rows with no D value
        // before comparing, while the Pens row keeps D2's 0.
        Assert.Equal(("Item,Quantity,Total", "Pens,50,100,0", "Books,13,26"), (lines[0].TrimEnd(','), lines[1], lines[2].TrimEnd(',')));
    }
}
