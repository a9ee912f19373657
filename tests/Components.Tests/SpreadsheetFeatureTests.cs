using Bunit;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.XlsIO;

namespace Components.Tests;

/// <summary>Conditional formats, data validation, hyperlinks, names and protection, through the calls the spreadsheet's dialogs make.</summary>
public class SpreadsheetFeatureTests : BunitContext
{
    public SpreadsheetFeatureTests()
    {
        Services.AddSyncfusionBlazor();
        Services.AddSingleton(new HttpClient());
        JSInterop.Mode = JSRuntimeMode.Loose;
        SetRendererInfo(new Microsoft.AspNetCore.Components.RendererInfo("Server", isInteractive: true));
    }

    /// <summary>Two sheets: Prices with quantities 5, 12, 20 in A2:A4, and Summary.</summary>
    private static byte[] Workbook()
    {
        using var book = new XLWorkbook();
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Quantity";
        sheet.Cell("A2").Value = 5;
        sheet.Cell("A3").Value = 12;
        sheet.Cell("A4").Value = 20;
        book.AddWorksheet("Summary");
        using var stream = new MemoryStream();
        book.SaveAs(stream);
        return stream.ToArray();
    }

    private IRenderedComponent<SfSpreadsheet> Open() => Render<SfSpreadsheet>(p => p.Add(s => s.DataSource, Workbook()));

    [Fact]
    public async Task A_link_is_stored_in_the_cell_and_a_sheet_link_jumps_to_its_cell()
    {
        var spreadsheet = Open();
        var s = spreadsheet.Instance;
        var sheet = s.WorkBook.Worksheets[0];

        await spreadsheet.InvokeAsync(() => s.HyperlinkController.AddOrUpdateHyperlink("B6", sheet, "www.example.invalid", ExcelHyperLinkType.Url, "Site"));
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.AddOrUpdateHyperlink("B7", sheet, "Summary!C3", ExcelHyperLinkType.Workbook, "Go"));

        Assert.Equal("https://www.example.invalid", sheet.Range["B6"].Hyperlinks[0].Address);
        Assert.Equal("Site", sheet.Range["B6"].DisplayText);
        var link = sheet.Range["B7"].Hyperlinks[0];
        Assert.Equal(ExcelHyperLinkType.Workbook, link.Type);
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.ProcessHyperlinkClick(link.Address, "B7", "Go", link.Type));
        Assert.Equal(1, s.ActiveSheet);
        Assert.Equal("C3", s.GetActiveSheet().ActiveCell);

        s.ActiveSheet = 0;
        await spreadsheet.InvokeAsync(() => s.HyperlinkController.RemoveHyperlink("B6"));
        Assert.Empty(sheet.Range["B6"].Hyperlinks);
        Assert.Equal("Site", sheet.Range["B6"].DisplayText);
    }
}
