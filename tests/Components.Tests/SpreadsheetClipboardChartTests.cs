/*
 * Drives a rendered SfSpreadsheet through the entry points that the ribbon and the browser script
 * use: clearing hyperlinks, cut and copy paste of formulas, autofill and the chart element menus.
 * It then checks the workbook model and the rendered markup. Every test builds the Prices sheet
 * from Workbook and runs each action inside InvokeAsync, so the action executes on the renderer's
 * dispatcher. Values are read back through Text, so a check of a formula cell also shows whether
 * recalculation ran after the change.
 */
using System.Globalization;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.XlsIO;

namespace Components.Tests;

/// <summary>Clear Hyperlinks, cut and paste of formulas, text series autofill and the chart element menu.</summary>
public class SpreadsheetClipboardChartTests : SpreadsheetTestContext
{
    /// <summary>Prices: Item1 in A2, quantities 5 and 12 in B2:B3, 2 in C2, D2 =B2*C2 and E2 =D2+1.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("A2").Value = "Item1";
        sheet.Cell("B1").Value = "Quantity";
        sheet.Cell("B2").Value = 5;
        sheet.Cell("B3").Value = 12;
        sheet.Cell("C2").Value = 2;
        // D2 evaluates to 5 * 2 = 10 and E2 to 10 + 1 = 11, and the paste tests rely on both
        // values.
        sheet.Cell("D2").FormulaA1 = "B2*C2";
        sheet.Cell("E2").FormulaA1 = "D2+1";
    });

    private IRenderedComponent<SfSpreadsheet> Open() => Open(Workbook(), 8, 9);

    [Fact]
    public async Task Clear_hyperlinks_removes_the_link_and_keeps_the_text()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];
        // E3 is empty in the workbook, so once the link is added its displayed text is the given
        // Site label.
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.AddOrUpdateHyperlink("E3", sheet, "www.example.invalid", ExcelHyperLinkType.Url, "Site"));

        await spreadsheet.InvokeAsync(() => s.ClearAsync(ClearOperationType.ClearHyperlinks, "E3"));

        // The clear runs off the dispatcher, after ClearAsync returns.
        spreadsheet.WaitForAssertion(() => Assert.Equal(0, sheet.Range["E3"].Hyperlinks.Count));
        // Only the link is removed; the display text the link was added with stays in the cell.
        Assert.Equal("Site", Text(s, "E3"));
    }

    [Fact]
    public async Task A_cut_formula_keeps_its_references_and_formulas_pointing_at_it_follow()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];

        // Cuts D2 and pastes it at H2 on the same sheet; the trailing element names the copied
        // range, D2.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.UpdateCellByCopyRange("cutpaste", "D2", "H2", "Prices", "Prices", false, JsonSerializer.SerializeToElement(new { range = "D2" })));

        // A cut moves the formula unchanged, so H2 still reads =B2*C2 and shows 5 * 2 = 10. E2
        // pointed at D2, so it is rewritten to =H2+1 and still shows 11.
        Assert.Equal(("=B2*C2", "10"), (sheet.Range["H2"].Formula, Text(s, "H2")));
        Assert.Equal(("=H2+1", "11"), (sheet.Range["E2"].Formula, Text(s, "E2")));
        // The cut source is left empty.
        Assert.Equal("", Text(s, "D2"));
    }

    /// <summary>
    /// A copy shifts relative references by the offset from D2 to H3, one row and four columns, so
    /// B2*C2 becomes F3*G3. A cut keeps the references as they were.
    /// </summary>
    [Theory]
    [InlineData("copypaste", "H3", "=F3*G3")]
    [InlineData("cutpaste", "H2", "=B2*C2")]
    public async Task Redo_of_a_paste_puts_the_pasted_formula_back(string action, string target, string formula)
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.UpdateCellByCopyRange(action, "D2", target, "Prices", "Prices", false, JsonSerializer.SerializeToElement(new { range = "D2" })));

        // Undo followed by Redo must replay the paste itself rather than leave the cell as undo
        // left it.
        await spreadsheet.InvokeAsync(s.Undo);
        await spreadsheet.InvokeAsync(s.Redo);

        Assert.Equal(formula, sheet.Range[target].Formula);
    }

    [Fact]
    public async Task Dragging_the_fill_handle_continues_text_with_a_number()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var js = s._jsAdaptor;

        // The selection covers both the source cell and the two cells to be filled.
        await spreadsheet.InvokeAsync(() => js.UpdateSelectedRange("A2:A4", "CellSelected", 1));
        await spreadsheet.InvokeAsync(() => js.UpdateCellCopyRange("Autofill", "A2:A4", "Prices!A2:A2", "Prices!A3:A4", [2, 1, 2, 1], [3, 1, 4, 1], 0, "Down", false));

        // Text ending in a number continues as a series, so Item1 in A2 gives Item2 and Item3
        // below it.
        Assert.Equal(("Item2", "Item3"), (Text(s, "A3"), Text(s, "A4")));
    }

    [Fact]
    public async Task Add_chart_element_offers_the_elements_of_the_selected_chart()
    {
        // Renders the component with the ribbon as child content, because the add chart element
        // button is found in the ribbon's markup.
        var spreadsheet = Render<SfSpreadsheet>(p => p.Add(s => s.DataSource, Workbook()).Add(s => s.RowCount, 8).Add(s => s.ColumnCount, 9).AddChildContent<SpreadsheetRibbon>());
        var s = spreadsheet.Instance;
        // Both charts use the same A1:B3 data, a pie first and a column second; their names are
        // read back by index.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.InsertChart("Pie", "A1:B3", null, "Material", false));
        string pie = s.WorkBook.Worksheets[0].Charts[0].Name;
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.InsertChart("Column", "A1:B3", null, "Material", false));
        string column = s.WorkBook.Worksheets[0].Charts[1].Name;

        // Marks the chart's overlay active as the script does when a chart is picked, opens the
        // button's menu and reads its item texts. It then presses the button again to close the
        // menu before the next call.
        async Task<List<string>> ElementsOf(string chart)
        {
            await spreadsheet.InvokeAsync(() => s._jsAdaptor.CheckOverlayActive(true, chart + "_overlay"));
            await spreadsheet.InvokeAsync(() => spreadsheet.Find("#addchartelementbutton_container button").ClickAsync(new MouseEventArgs()));
            // This menu is told apart from other menus by its localized Legends item; Single fails
            // if no menu, or more than one, carries it.
            var menu = spreadsheet.FindComponents<SfMenu<MenuItem>>().Single(m => m.Instance.Items?.Any(i => i.Text == s.Localizer.GetText(SpreadsheetLocaleKeys.Legends)) == true);
            var texts = menu.Instance.Items.Select(i => i.Text).ToList();
            await spreadsheet.InvokeAsync(() => spreadsheet.Find("#addchartelementbutton_container button").ClickAsync(new MouseEventArgs()));
            return texts;
        }

        // A pie chart offers no Axes item, while a column chart does.
        string axes = s.Localizer.GetText(SpreadsheetLocaleKeys.Axes);
        Assert.DoesNotContain(axes, await ElementsOf(pie));
        Assert.Contains(axes, await ElementsOf(column));
    }

    [Fact]
    public async Task Legends_right_draws_the_column_chart_legend_right_of_the_plot()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.InsertChart("Column", "A1:B3", null, "Material", false));
        string chart = s.WorkBook.Worksheets[0].Charts[0].Name;

        // The menu item's text, as the Legends menu hands it on.
        await spreadsheet.InvokeAsync(() => s.ChartController.UpdateAddChartAsync(chart, s.Localizer.GetText(SpreadsheetLocaleKeys.ChartRight), "LegendsRight"));

        // The legend appears only after the chart re-renders, so the check retries until the
        // markup has it.
        spreadsheet.WaitForAssertion(() =>
        {
            // SVG attributes use a dot as the decimal separator, which is why the invariant
            // culture is used.
            double At(string selector, string name) => double.Parse(spreadsheet.Find(selector).GetAttribute(name)!, CultureInfo.InvariantCulture);
            // The legend's left edge must lie past the plot's right edge, which is the chart area
            // border's x plus its width.
            Assert.True(At(".e-chart-legend rect", "x") > At("[id$=_ChartAreaBorder]", "x") + At("[id$=_ChartAreaBorder]", "width"));
        });
    }
}
