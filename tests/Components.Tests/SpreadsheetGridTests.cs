/*
 * Tests grid editing by calling the methods the browser script calls on the component's interop
 * adaptor (copy, paste, autofill, resize, selection and context menu clicks) and then reading cell
 * text, sizes or rendered markup. Most tests end with the z key action to check that the change
 * was recorded and is taken back in one undo step. Each test opens the same Prices and Summary
 * workbook unless it builds its own.
 */
using System.Text.Json;
using Bunit;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.Blazor.Spreadsheet.Internal;

namespace Components.Tests;

/// <summary>Clipboard, autofill, resize and the context menu, through the calls the browser script makes.</summary>
public class SpreadsheetGridTests : SpreadsheetTestContext
{
    /// <summary>Prices: names in A2:A4, quantities 5, 12, 20 in B2:B4, and a Summary sheet.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("A2").Value = "Pens";
        sheet.Cell("A3").Value = "Books";
        sheet.Cell("A4").Value = "Folders";
        sheet.Cell("B2").Value = 5;
        sheet.Cell("B3").Value = 12;
        sheet.Cell("B4").Value = 20;
        book.AddWorksheet("Summary");
    });

    private IRenderedComponent<SfSpreadsheet> Open() => Open(Workbook(), 12, 6);

    /// <summary>
    /// Copy and paste calls take the range as a JSON object with a single range property.
    /// </summary>
    private static JsonElement Info(string range) => JsonSerializer.SerializeToElement(new { range });

    [Fact]
    public async Task Copy_and_cut_paste_move_cells_outside_text_pastes_as_a_table_and_undo_takes_a_paste_back()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;

        // Copying leaves B2:B3 in place and records Copy as the clipboard state before the paste.
        await spreadsheet.InvokeAsync(() => js.CopyValuesUpdate([1, 2], [1, 1], Info("B2:B3"), "Copy"));
        Assert.Equal("Copy", s.ClipboardState);
        await spreadsheet.InvokeAsync(() => js.UpdateCellByCopyRange("copypaste", "B2:B3", "D2:D3", "Prices", "Prices", false, Info("B2:B3")));
        Assert.Equal(("5", "12", "5"), (Text(s, "D2"), Text(s, "D3"), Text(s, "B2")));

        // A cut paste moves A2:A3 to F5:F6 and empties the source cells.
        await spreadsheet.InvokeAsync(() => js.UpdateCellByCopyRange("cutpaste", "A2:A3", "F5:F6", "Prices", "Prices", false, Info("A2:A3")));
        Assert.Equal(("Pens", "Books", ""), (Text(s, "F5"), Text(s, "F6"), Text(s, "A2")));

        // HTML table text from outside is held first and then placed by the paste call with its
        // flag set; its =2*3 cell becomes a formula that shows 6.
        await spreadsheet.InvokeAsync(() => js.ExternalPasteValues("<table><tr><td>x</td><td>=2*3</td></tr></table>"));
        await spreadsheet.InvokeAsync(() => js.UpdateCellByCopyRange("paste", "H1:I1", "H1:I1", "Prices", "Prices", true, Info("H1:I1")));
        Assert.Equal(("x", "6"), (Text(s, "H1"), Text(s, "I1")));

        // The z key action with its flag set undoes only the last paste, clearing H1:I1.
        await spreadsheet.InvokeAsync(() => js.KeyActionHandler("z", true));
        Assert.Equal(("", ""), (Text(s, "H1"), Text(s, "I1")));
    }

    [Fact]
    public async Task Dragging_the_fill_handle_continues_a_number_series_and_undo_clears_it()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;

        // The script selects the source and filled range first, then asks for the fill.
        await spreadsheet.InvokeAsync(() => js.UpdateSelectedRange("B2:B6", "CellSelected", 1));
        // B2:B3 hold 5 and 12, a step of 7, so B4:B6 become 19, 26 and 33, overwriting the 20 in
        // B4.
        await spreadsheet.InvokeAsync(() => js.UpdateCellCopyRange("Autofill", "B2:B6", "Prices!B2:B3", "Prices!B4:B6", [2, 2, 3, 2], [4, 2, 6, 2], 0, "Down", false));
        Assert.Equal(("19", "26", "33"), (Text(s, "B4"), Text(s, "B5"), Text(s, "B6")));

        // Undo restores 20 in B4 and leaves B5 and B6 empty.
        await spreadsheet.InvokeAsync(() => js.KeyActionHandler("z", true));
        Assert.Equal(("20", "", ""), (Text(s, "B4"), Text(s, "B5"), Text(s, "B6")));
    }

    [Fact]
    public async Task Dragging_header_edges_resizes_a_column_and_a_row_and_undo_restores_the_sizes()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;
        var sheet = s.WorkBook.Worksheets[0];
        // Columns[1] in the view and width index 2 both refer to column B, since the assertions
        // compare the two.
        int width = sheet.GetColumnWidthInPixels(2);
        double height = sheet.GetRowHeightInPixels(3);

        await spreadsheet.InvokeAsync(async () => await js.ColumnResizeStarted(s.GetActiveSheet().Columns[1].Uid));
        // Each resize is a started and ended pair, and the ended call adds the dragged pixels to
        // the size.
        await spreadsheet.InvokeAsync(async () => await js.ColumnResizeEnded(s.GetActiveSheet().Columns[1].Uid, 40));
        await spreadsheet.InvokeAsync(async () => await js.RowResizeStarted(3));
        await spreadsheet.InvokeAsync(async () => await js.RowResizeEnded(3, 30));
        Assert.Equal(width + 40, sheet.GetColumnWidthInPixels(2));
        // Heights are compared at zero decimal places.
        Assert.Equal(height + 30, sheet.GetRowHeightInPixels(3), 0);

        // Two undo steps, one for each resize, restore both sizes.
        await spreadsheet.InvokeAsync(() => js.KeyActionHandler("z", true));
        await spreadsheet.InvokeAsync(() => js.KeyActionHandler("z", true));
        Assert.Equal(width, sheet.GetColumnWidthInPixels(2));
        Assert.Equal(height, sheet.GetRowHeightInPixels(3), 0);
    }

    [Fact]
    public async Task A_row_height_set_for_another_sheet_is_kept_by_that_sheet()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;

        // The last argument sends the height to sheet index 1, Summary, and Prices must get no
        // entry for that row.
        await spreadsheet.InvokeAsync(() => s.SetRowHeightAsync(40, 2, 1));

        Assert.Equal(40, s.Spreadsheets[1].ResizedRowHeights[3]);
        Assert.False(s.Spreadsheets[0].ResizedRowHeights.ContainsKey(3));
    }

    [Fact]
    public async Task Context_menu_on_a_row_header_inserts_a_row_above_and_undo_removes_it()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;
        int columns = s.GetActiveSheet().ColumnCount;

        // Selecting from A3 to the last column of row 3 as RowSelected makes the header click act
        // on a whole row.
        await spreadsheet.InvokeAsync(() => js.UpdateSelectedRange("A3:" + SpreadsheetUtils.GetCellAddress(3, columns), "RowSelected", 2));
        await spreadsheet.InvokeAsync(() => js.MouseDownHandler("Header", "Prices", null, true));
        // The menu item is identified by its Id, which is the spreadsheet's ID with the command
        // name appended.
        var item = new MenuItem { Id = s.ID + "_cmenu_Insert Rows Above" };
        await spreadsheet.InvokeAsync(() => s.ContextMenuController.ProcessMenuItemClick(new MenuEventArgs<MenuItem> { Item = item }, new RowInfo(), 0));
        // The new empty row lands at A3, and Books moves down to A4.
        Assert.Equal(("Pens", "", "Books"), (Text(s, "A2"), Text(s, "A3"), Text(s, "A4")));

        await spreadsheet.InvokeAsync(() => js.KeyActionHandler("z", true));
        Assert.Equal(("Pens", "Books"), (Text(s, "A2"), Text(s, "A3")));
    }

    [Fact]
    public async Task A_row_inserted_below_a_resized_row_leaves_that_row_its_height_when_its_font_grows()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;
        var sheet = s.WorkBook.Worksheets[0];
        await spreadsheet.InvokeAsync(async () => await js.RowResizeStarted(2));
        // Row 2 is made 30 pixels taller by hand before a row is inserted below it.
        await spreadsheet.InvokeAsync(async () => await js.RowResizeEnded(2, 30));
        double height = sheet.GetRowHeightInPixels(2);

        await spreadsheet.InvokeAsync(() => s.InsertRowAsync(1, 1, position: RowPosition.Below));
        // A larger font in A2 must not change row 2, whose height was set by hand.
        await spreadsheet.InvokeAsync(() => s.CellFormatAsync(new CellFormat { FontSize = "16pt" }, "A2"));

        Assert.Equal(("Pens", "", "Books"), (Text(s, "A2"), Text(s, "A3"), Text(s, "A4")));
        Assert.Equal(height, sheet.GetRowHeightInPixels(2), 0);
    }

    [Fact]
    public async Task A_merge_scrolled_past_its_top_row_shows_its_content_in_its_first_row_in_view()
    {
        var spreadsheet = Open(Xlsx(book =>
        {
            var sheet = book.AddWorksheet("Prices");
            sheet.Cell("A2").Value = "Pens";
            sheet.Range("A2:B5").Merge();
        }), 12, 6);
        var s = spreadsheet.Instance;

        // Scrolling moves the first rendered row past A2, the top row of the merge A2:B5.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.VirtualRefresh(JsonSerializer.Serialize(new { axis = "Y", virtualStartIndex = 3, virtualEndIndex = 12, translateY = 40 })));

        var cell = spreadsheet.Find("td.e-cell[data-uid='A3']");
        // A3, the first merged row in view, shows the content with rowspan 3 for rows 3 to 5 and
        // colspan 2 for columns A and B, while the model keeps the value in A2.
        Assert.Equal(("Pens", "3", "2"), (cell.TextContent.Trim(), cell.GetAttribute("rowspan"), cell.GetAttribute("colspan")));
        Assert.Equal("Pens", Text(s, "A2"));
    }

    [Fact]
    public async Task Disposing_the_context_menu_controller_leaves_its_spreadsheet_in_use()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;

        // Only the context menu controller is disposed here.
        s.ContextMenuController.Dispose();

        // The later edit checks that the spreadsheet still updates and renders.
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!B2", 7));
        Assert.Equal("7", Text(s, "B2"));
    }

    [Fact]
    public async Task Undoing_a_column_insert_narrows_the_scroller_back_to_its_width_before_the_insert()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        // The scroller width is read before the insert and compared again after the insert is
        // undone.
        var width = s.VirtualScrollController.ScrollerWidth;

        await spreadsheet.InvokeAsync(() => s.InsertColumnAsync(1, 2));
        await spreadsheet.InvokeAsync(() => s.Undo());

        Assert.Equal(width, s.VirtualScrollController.ScrollerWidth);
    }
}
