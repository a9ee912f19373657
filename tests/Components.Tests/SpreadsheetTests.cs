using Bunit;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Spreadsheet;

namespace Components.Tests;

public class SpreadsheetTests : BunitContext
{
    public SpreadsheetTests()
    {
        Services.AddSyncfusionBlazor();
        Services.AddSingleton(new HttpClient());
        JSInterop.Mode = JSRuntimeMode.Loose;
        SetRendererInfo(new Microsoft.AspNetCore.Components.RendererInfo("Server", isInteractive: true));
    }

    /// <summary>A workbook of its own: two numbers, their sum as a formula, a bold red-filled heading.</summary>
    private static byte[] Workbook()
    {
        using var book = new XLWorkbook();
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("A1").Style.Font.Bold = true;
        sheet.Cell("A1").Style.Fill.BackgroundColor = XLColor.Red;
        sheet.Cell("A2").Value = 4;
        sheet.Cell("A3").Value = 6;
        sheet.Cell("A4").FormulaA1 = "SUM(A2:A3)";
        using var stream = new MemoryStream();
        book.SaveAs(stream);
        return stream.ToArray();
    }

    [Fact]
    public void Opening_a_workbook_shows_its_values_computed_formulas_and_styles()
    {
        var spreadsheet = Render<SfSpreadsheet>(p => p.Add(s => s.DataSource, Workbook()).Add(s => s.RowCount, 8).Add(s => s.ColumnCount, 4));

        var sheet = spreadsheet.Instance.WorkBook.Worksheets[0];
        Assert.Equal("Prices", sheet.Name);
        Assert.Equal("Item", sheet.Range["A1"].DisplayText);
        Assert.Equal("10", sheet.Range["A4"].DisplayText);
        Assert.True(sheet.Range["A1"].CellStyle.Font.Bold);
        Assert.Equal(255, sheet.Range["A1"].CellStyle.Color.R);
    }

    [Fact]
    public async Task Editing_a_cell_recalculates_its_dependents_and_saving_keeps_the_edit()
    {
        var spreadsheet = Render<SfSpreadsheet>(p => p.Add(s => s.DataSource, Workbook()).Add(s => s.RowCount, 8).Add(s => s.ColumnCount, 4));

        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.UpdateCellAsync("Prices!A2", 14));
        Assert.Equal("20", spreadsheet.Instance.WorkBook.Worksheets[0].Range["A4"].DisplayText);

        using var saved = await spreadsheet.InvokeAsync(() => spreadsheet.Instance.SaveAsStreamAsync());
        using var reopened = new XLWorkbook(saved);
        Assert.Equal(14, reopened.Worksheet("Prices").Cell("A2").GetDouble());
        Assert.Equal(20, reopened.Worksheet("Prices").Cell("A4").GetDouble());
    }

    [Fact]
    public async Task A_formula_that_refers_to_its_own_cell_does_not_break_editing_or_rendering()
    {
        var spreadsheet = Render<SfSpreadsheet>(p => p.Add(s => s.DataSource, Workbook()).Add(s => s.RowCount, 8).Add(s => s.ColumnCount, 4));
        var sheet = spreadsheet.Instance.WorkBook.Worksheets[0];
        sheet.Range["B3"].Formula = "=B3*2";

        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.UpdateCellAsync("Prices!A2", 14));
        spreadsheet.Render();

        Assert.Equal("=B3*2", sheet.Range["B3"].Formula);
        Assert.Equal("20", sheet.Range["A4"].DisplayText);
        Assert.Equal("0", sheet.Range["B3"].DisplayText);
    }

    [Fact]
    public void The_ribbon_renders_its_tabs_inside_the_spreadsheet()
    {
        var spreadsheet = Render<SfSpreadsheet>(p => p
            .Add(s => s.DataSource, Workbook())
            .AddChildContent<SpreadsheetRibbon>());

        Assert.Contains("Home", spreadsheet.Markup);
        Assert.Contains("Formulas", spreadsheet.Markup);
    }
}
