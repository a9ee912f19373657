/*
 * Tests the formatting ribbon end to end by clicking its rendered markup and reading the resulting
 * styles from the workbook's `IRange` cells. `RenderWithSelection` renders an 8x8 spreadsheet with
 * the ribbon and selects a range before any click. `Click` drains the render queue and then finds
 * and clicks its element inside one dispatcher call. A dropdown item therefore exists only after a
 * previous `Click` has opened its menu, and the tests click in that order. Some tests also save
 * and reopen the file, or check that the ribbon's own state (disabled buttons, active marks,
 * closed popups) follows the edits.
 */
using System.Globalization;
using Bunit;
using ClosedXML.Excel;
using Syncfusion.Blazor.Ribbon;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;
using Microsoft.AspNetCore.Components.Web;

namespace Components.Tests;

/// <summary>Formatting from the spreadsheet ribbon: a click on the ribbon's markup reaches the workbook.</summary>
public class SpreadsheetRibbonFormattingTests : SpreadsheetTestContext
{
    /// <summary>
    /// B2 and B3 hold whole numbers and C2 and C3 fractions, so number formats show distinct
    /// results. For example, C2's 0.45 shows as 45.00% under a percentage format.
    /// </summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("B2").Value = 120;
        sheet.Cell("C2").Value = 0.45;
        sheet.Cell("B3").Value = 45;
        sheet.Cell("C3").Value = 2.1;
    });

    /// <summary>A small sheet (8 x 8) keeps each re-render of the grid quick.</summary>
    private IRenderedComponent<SfSpreadsheet> RenderWithSelection(string range)
    {
        // `AddChildContent<SpreadsheetRibbon>` is what makes the ribbon's buttons exist in the
        // markup for `Click` to find.
        var spreadsheet = Render<SfSpreadsheet>(p => p
            .Add(s => s.DataSource, Workbook())
            .Add(s => s.RowCount, 8)
            .Add(s => s.ColumnCount, 8)
            .AddChildContent<SpreadsheetRibbon>());
        // This blocks until the selection is applied, so every test starts with its range selected
        // before its first click.
        spreadsheet.InvokeAsync(() => spreadsheet.Instance.SelectRangeAsync(range)).GetAwaiter().GetResult();
        return spreadsheet;
    }

    /// <summary>
    /// This reads the first worksheet and accepts a single cell or a range address, as the
    /// conditional-format test uses "B2:B3".
    /// </summary>
    private static IRange Cell(IRenderedComponent<SfSpreadsheet> spreadsheet, string address) => spreadsheet.Instance.WorkBook.Worksheets[0].Range[address];

    /// <summary>
    /// Clicks the first element of the selector (with the text, when given) once the renders queued
    /// before it are done, finding and clicking it on the dispatcher so no render comes between,
    /// and waits until the click is handled.
    /// </summary>
    private static async Task Click(IRenderedComponent<SfSpreadsheet> spreadsheet, string selector, string text = null)
    {
        // The empty call only completes after the renders queued before it, so the element found
        // next comes from the latest markup.
        await spreadsheet.InvokeAsync(() => { });
        // `First` throws when nothing matches, so a menu that failed to open fails the test here
        // instead of at an assertion.
        await spreadsheet.InvokeAsync(() => spreadsheet.FindAll(selector).First(e => text == null || e.TextContent.Trim() == text).ClickAsync(new MouseEventArgs()));
    }

    [Fact]
    public async Task Font_and_fill_colour_palettes_colour_the_selected_cells_and_the_saved_file_keeps_them()
    {
        var spreadsheet = RenderWithSelection("B2:C3");

        await Click(spreadsheet, "#fontcolor_container button[aria-label=dropdownbutton]");
        await Click(spreadsheet, "#fontcolor_container .e-tile[title='#ff0000']");
        await Click(spreadsheet, "#colorpicker_container button[aria-label=dropdownbutton]");
        await Click(spreadsheet, "#colorpicker_container .e-tile[title='#ffff00']");

        // The colour is masked with 0xFFFFFF to drop the alpha byte. Pure red is 0xFF0000, and C3
        // is a corner of B2:C3, so the whole selection was coloured.
        Assert.Equal(0xFF0000, Cell(spreadsheet, "C3").CellStyle.Font.RGBColor.ToArgb() & 0xFFFFFF);
        Assert.Equal(0xFFFF00, Cell(spreadsheet, "B2").CellStyle.Color.ToArgb() & 0xFFFFFF);
        // Picking a tile must also close the fill palette's popup.
        Assert.Empty(spreadsheet.FindAll("#colorpicker_container .e-dropdown-popup"));
        using var saved = await spreadsheet.InvokeAsync(() => spreadsheet.Instance.SaveAsStreamAsync());
        using var reopened = new XLWorkbook(saved);
        // The fill must survive a save and a reopen by a different library, ClosedXML.
        Assert.Equal(XLColor.Yellow.Color.ToArgb(), reopened.Worksheet("Prices").Cell("C3").Style.Fill.BackgroundColor.Color.ToArgb());
    }

    [Fact]
    public async Task Border_menu_applies_all_borders_and_a_thick_outside_border_only_on_the_edges()
    {
        var spreadsheet = RenderWithSelection("B2:C3");
        await Click(spreadsheet, "#borderpicker_container button.e-dropdown-btn");
        await Click(spreadsheet, "#borderpicker_container li#AllBorders > div");
        // The right edge of B2 is an inner edge of B2:C3, so "All Borders" draws inner lines too.
        Assert.Equal(ExcelLineStyle.Thin, Cell(spreadsheet, "B2").CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle);

        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.SelectRangeAsync("E2:F3"));
        await Click(spreadsheet, "#borderpicker_container button.e-dropdown-btn");
        // The style submenu is found by its visible label, which ends with a right-pointing
        // triangle. The thick line style has to be chosen before Outside Borders is applied.
        await Click(spreadsheet, "#borderpicker_container li > div", "Border Style \u25B8");
        await Click(spreadsheet, "#borderpicker_container li#LineStyleThick > div");
        await Click(spreadsheet, "#borderpicker_container li#OutsideBorders > div");

        // In E2:F3 the outer edges are F2's right edge and E3's bottom edge, so both are thick.
        Assert.Equal(ExcelLineStyle.Thick, Cell(spreadsheet, "F2").CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle);
        Assert.Equal(ExcelLineStyle.Thick, Cell(spreadsheet, "E3").CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle);
        // E2's right edge is inside the range, so the outside border leaves it unset.
        Assert.Equal(ExcelLineStyle.None, Cell(spreadsheet, "E2").CellStyle.Borders[ExcelBordersIndex.EdgeRight].LineStyle);
    }

    [Fact]
    public async Task Number_format_menu_formats_the_selection()
    {
        var spreadsheet = RenderWithSelection("B2:C3");

        await Click(spreadsheet, "#numberFormatbutton_container button.e-dropdown-btn");
        await Click(spreadsheet, "#numberFormatbutton_container li#Percentage > div");

        // C2 holds 0.45, which the percentage format `0.00%` shows as 45.00%.
        Assert.Equal("45.00%", Cell(spreadsheet, "C2").DisplayText);
        Assert.Equal("0.00%", Cell(spreadsheet, "C2").NumberFormat);
    }

    [Fact]
    public async Task Currency_under_the_invariant_culture_shows_the_number_with_its_symbol()
    {
        // The invariant culture (a process with no locale, LANG=C.UTF-8) has the currency symbol "¤".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The culture is set before rendering, so the currency item builds its format from the
        // invariant currency symbol. B2's 120 then shows as `¤120.00`.
        var spreadsheet = RenderWithSelection("B2");

        await Click(spreadsheet, "#numberFormatbutton_container button.e-dropdown-btn");
        await Click(spreadsheet, "#numberFormatbutton_container li#Currency > div");

        Assert.Equal(("¤#,##0.00", "¤120.00"), (Cell(spreadsheet, "B2").NumberFormat, Cell(spreadsheet, "B2").DisplayText));
    }

    [Fact]
    public async Task Alignment_group_buttons_wrap_merge_font_and_style_buttons_format_the_selection()
    {
        var spreadsheet = RenderWithSelection("E5:F6");

        // The assertions below show that the first horizontal group button gives centre alignment
        // and the second vertical one gives top alignment.
        await Click(spreadsheet, "#horizontalAlignmentGroup_grpbtn1");
        await Click(spreadsheet, "#verticalAlignmentGroup_grpbtn2");
        await Click(spreadsheet, "#wraptextbutton");
        await Click(spreadsheet, "#strikethroughbutton");
        await Click(spreadsheet, "#fontFamilybutton");
        await Click(spreadsheet, "#fontFamilybutton_container li", "Arial");
        // The merge button opens a list, and its first item is clicked without naming it. The
        // assertions only check that E5 is merged.
        await Click(spreadsheet, "#mergecellbutton");
        await Click(spreadsheet, "#mergecellbutton_container li");

        // F6 is the far corner of E5:F6, so it shows the formats reached every selected cell.
        IRange cell = Cell(spreadsheet, "F6");
        Assert.Equal(ExcelHAlign.HAlignCenter, cell.CellStyle.HorizontalAlignment);
        Assert.Equal(ExcelVAlign.VAlignTop, cell.CellStyle.VerticalAlignment);
        Assert.True(cell.CellStyle.WrapText);
        Assert.True(cell.CellStyle.Font.Strikethrough);
        Assert.Equal("Arial", cell.CellStyle.Font.FontName);
        Assert.True(Cell(spreadsheet, "E5").IsMerged);
        // The ribbon shows the active cell's state.
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance._jsAdaptor.UpdateSelectedRange("E5:F6", "CellSelected", 0));
        spreadsheet.WaitForAssertion(() => Assert.Contains("e-active", spreadsheet.Find("#strikethroughbutton").ClassName));
        spreadsheet.WaitForAssertion(() => Assert.Contains("Arial", spreadsheet.Find("#fontFamilybutton").TextContent));
    }

    [Fact]
    public async Task Merge_and_center_of_a_selection_dragged_upward_centres_the_merged_cell_and_the_next_press_is_handled()
    {
        // This test calls the merge controller directly, without rendering the ribbon.
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        // Dragged from C3 up to B2: C3 stays the active cell.
        s.GetActiveSheet().SelectedRange = "C3:B2";
        s.GetActiveSheet().ActiveCell = "C3";

        // The merge kind is passed as the localized "Merge & Center" text, so it has to match what
        // `Localizer` returns.
        await spreadsheet.InvokeAsync(() => s.MergeCellController.UpdateMergeCell(s.Localizer.GetText(SpreadsheetLocaleKeys.MergeCenter)));

        Assert.True(Cell(spreadsheet, "B2").IsMerged);
        Assert.Equal(ExcelHAlign.HAlignCenter, Cell(spreadsheet, "B2").CellStyle.HorizontalAlignment);
        // The selection is now the single active cell; the next press on a cell is handled.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.MouseDownHandler("Content", null, "D4", true));
    }

    [Fact]
    public async Task Conditional_format_menu_adds_a_data_bar_and_a_colour_scale_to_the_selection()
    {
        // B2:B3 holds the two whole numbers, and C2:C3 below gets the colour scale.
        var spreadsheet = RenderWithSelection("B2:B3");

        await Click(spreadsheet, "#conditionalFormattingbutton_container button.e-dropdown-btn");
        await Click(spreadsheet, "#conditionalFormattingbutton_container li#DataBars > div");
        // Each conditional format is three clicks in order: open the menu, open the submenu, then
        // pick the preset button.
        await Click(spreadsheet, "#conditionalFormattingbutton_container button#GreenDataBar");
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.SelectRangeAsync("C2:C3"));
        await Click(spreadsheet, "#conditionalFormattingbutton_container button.e-dropdown-btn");
        await Click(spreadsheet, "#conditionalFormattingbutton_container li#ColorScales > div");
        await Click(spreadsheet, "#conditionalFormattingbutton_container button#GYRColorScale");

        Assert.Equal(ExcelCFType.DataBar, Cell(spreadsheet, "B2:B3").ConditionalFormats[0].FormatType);
        Assert.Equal(ExcelCFType.ColorScale, Cell(spreadsheet, "C2:C3").ConditionalFormats[0].FormatType);
        // Picking a preset must close the conditional-format popup.
        Assert.Empty(spreadsheet.FindAll("#conditionalFormattingbutton_container .e-dropdown-popup"));
    }

    [Fact]
    public async Task Number_format_conditional_format_clear_and_sort_come_back_when_an_edit_ends_with_Enter()
    {
        var spreadsheet = RenderWithSelection("B2:B2");
        // The ribbon loads in steps after its first render; only then does it find items by ID and set their states.
        var ribbon = spreadsheet.FindComponent<SfRibbon>().Instance;
        await spreadsheet.WaitForStateAsync(() => !ribbon.IsLoading, TimeSpan.FromSeconds(10));
        string[] buttons = { "#numberFormatbutton_container button", "#conditionalFormattingbutton_container button", "#clearbutton", "#Sortbutton" };
        // Returns one flag per selector, in the order of `buttons`. `Find` throws if a button is
        // missing.
        var disabled = () => buttons.Select(b => spreadsheet.Find(b).HasAttribute("disabled")).ToArray();

        // Starts editing B2 by zero-based row 1 and column 1.
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance._jsAdaptor.StartEdit(true, 1, 1));
        // While the edit is open, all four buttons must be disabled. The markup is read inside
        // `InvokeAsync` so it is not read between renders.
        await spreadsheet.InvokeAsync(() => Assert.All(disabled(), Assert.True));
        // The Enter keydown goes to the editor element and ends the edit, after which all four
        // buttons are enabled again.
        await spreadsheet.InvokeAsync(() => spreadsheet.Find("div.e-spreadsheet-edit").KeyDownAsync(new KeyboardEventArgs { Key = "Enter" }));

        await spreadsheet.InvokeAsync(() => Assert.All(disabled(), Assert.False));
    }

    [Fact]
    public async Task Wrap_text_makes_the_row_as_tall_as_the_lines_of_the_text_in_its_column()
    {
        // Text in A5 of an 8x8 sheet lies below the data, so the wrap only affects this row.
        var spreadsheet = RenderWithSelection("A5:A5");
        var sheet = spreadsheet.Instance.WorkBook.Worksheets[0];
        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.UpdateCellAsync("Prices!A5", "Pens, pencils and markers"));
        // The unwrapped height is the single-line baseline for the range asserted below.
        int oneLine = sheet.GetRowHeightInPixels(5);

        await Click(spreadsheet, "#wraptextbutton");

        // Three or four lines in the column's 64 pixels, and the row shows at that height.
        int height = sheet.GetRowHeightInPixels(5);
        // For example, with a 20-pixel single line the wrapped row must be 60 to 90 pixels tall.
        Assert.InRange(height, 3 * oneLine, 4.5 * oneLine);
        var cell = spreadsheet.Find("td.e-cell[data-uid='A5']");
        Assert.Contains("e-wraptext", cell.ClassName);
        // The cell's parent row element must carry exactly the new height, so the rendered markup
        // matches the model.
        Assert.Equal($"height: {height}px;", cell.ParentElement!.GetAttribute("style"));
    }
}
