using Bunit;
using ClosedXML.Excel;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Spreadsheet;

namespace Components.Tests;

/// <summary>What the spreadsheet test classes share: the services and script calls the component needs, and the workbook and render helpers.</summary>
public abstract class SpreadsheetTestContext : BunitContext
{
    protected SpreadsheetTestContext()
    {
        Services.AddSyncfusionBlazor();
        Services.AddSingleton(new HttpClient());
        JSInterop.Mode = JSRuntimeMode.Loose;
        SetRendererInfo(new Microsoft.AspNetCore.Components.RendererInfo("Server", isInteractive: true));
    }

    /// <summary>The xlsx bytes of a new workbook, filled by the test.</summary>
    protected static byte[] Xlsx(Action<XLWorkbook> fill)
    {
        using var book = new XLWorkbook();
        fill(book);
        using var stream = new MemoryStream();
        book.SaveAs(stream);
        return stream.ToArray();
    }

    // A small sheet: the test renderer rebuilds the whole markup on each render.
    protected IRenderedComponent<SfSpreadsheet> Open(byte[] workbook, int rows = 8, int columns = 4) =>
        Render<SfSpreadsheet>(p => p.Add(s => s.DataSource, workbook).Add(s => s.RowCount, rows).Add(s => s.ColumnCount, columns));

    /// <summary>The shown text of a cell of the first sheet.</summary>
    protected static string Text(SfSpreadsheet s, string address) => s.WorkBook.Worksheets[0].Range[address].DisplayText;
}
