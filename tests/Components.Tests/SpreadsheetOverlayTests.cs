/*
 * Tests that pictures and charts reach the workbook through the same adaptor calls the browser
 * side makes. Each test opens the shared three-row Prices workbook and drives `_jsAdaptor` inside
 * `InvokeAsync`, so the calls run on the renderer's dispatcher. It then reads the result from
 * `instance.WorkBook` or from `ChartController`. The picture test runs a fixed order of steps:
 * insert, move, save, undo twice, redo. The first undo has to revert the move before the second
 * can remove the insertion.
 */
using Bunit;
using ClosedXML.Excel;
using Syncfusion.Blazor.Spreadsheet;

namespace Components.Tests;

/// <summary>Pictures and charts of the spreadsheet, through the calls its browser side makes.</summary>
public class SpreadsheetOverlayTests : SpreadsheetTestContext
{
    // A 1x1 PNG, as the browser sends a chosen picture (base64).
    private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==";

    /// <summary>
    /// Row 1 holds headers and rows 2 and 3 hold a quantity each, so a chart over A1:B3 has two
    /// data points.
    /// </summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("B1").Value = "Quantity";
        sheet.Cell("A2").Value = "Pencils";
        sheet.Cell("B2").Value = 120;
        sheet.Cell("A3").Value = "Folders";
        sheet.Cell("B3").Value = 30;
    });

    [Fact]
    public async Task An_inserted_picture_lands_in_the_workbook_moves_undoes_and_is_saved()
    {
        var spreadsheet = Open(Workbook());
        var instance = spreadsheet.Instance;

        await spreadsheet.InvokeAsync(async () =>
        {
            // The picture arrives in two pieces, split at character 40 of the string. The first
            // call passes true and the second false, and both name the same picture so the pieces
            // join.
            await instance._jsAdaptor.SetImageChunks(Png[..40], "Picture_1", true);
            await instance._jsAdaptor.SetImageChunks(Png[40..], "Picture_1", false);
            // The assertion below maps these arguments: top 40, left 64, height 30, width 50.
            await instance._jsAdaptor.FinalizeImageUpload("Picture_1", 40, 64, 30, 50, 2, 1);
        });
        var sheet = instance.WorkBook.Worksheets[0];
        var picture = sheet.Pictures["Picture_1"];
        Assert.NotNull(picture);
        Assert.Equal((50, 30, 40, 64), (picture.Width, picture.Height, picture.Top, picture.Left));

        // By the same argument order, this moves the picture to top 100 and left 200 and resizes
        // it to height 60 and width 90.
        await spreadsheet.InvokeAsync(() => instance._jsAdaptor.RearrangeImage("Picture_1", 100, 200, 60, 90, 5, 3));
        Assert.Equal((90, 60, 100, 200), (sheet.Pictures["Picture_1"].Width, sheet.Pictures["Picture_1"].Height, sheet.Pictures["Picture_1"].Top, sheet.Pictures["Picture_1"].Left));

        // The save comes after the move and before any undo, so the file holds the one picture.
        using (var saved = await spreadsheet.InvokeAsync(() => instance.SaveAsStreamAsync()))
        using (var reopened = new XLWorkbook(saved))
        {
            Assert.Single(reopened.Worksheet("Prices").Pictures);
        }

        // Undo steps back one action at a time. The first undo only reverts the move (Top is back
        // to 40), and the second removes the insertion.
        await spreadsheet.InvokeAsync(() => instance.Undo());
        Assert.Equal(40, sheet.Pictures["Picture_1"].Top);
        await spreadsheet.InvokeAsync(() => instance.Undo());
        Assert.Null(sheet.Pictures["Picture_1"]);
        await spreadsheet.InvokeAsync(() => instance.Redo());
        Assert.NotNull(sheet.Pictures["Picture_1"]);
    }

    [Fact]
    public async Task An_inserted_chart_keeps_its_range_follows_its_cells_and_undoes()
    {
        var spreadsheet = Open(Workbook());
        var instance = spreadsheet.Instance;

        // The chart's Name is its ID both in the markup and in `ChartController`.
        await spreadsheet.InvokeAsync(() => instance._jsAdaptor.InsertChart("Column", "A1:B3", null, "Material", false));
        var sheet = instance.WorkBook.Worksheets[0];
        Assert.Equal(1, sheet.Charts.Count);
        Assert.Equal("A1:B3", sheet.Charts[0].DataRange.AddressLocal);
        string id = sheet.Charts[0].Name;
        Assert.Contains(id, spreadsheet.Markup);

        // An edit of B3 in the cell editor (zero-based row 2, column 1).
        instance.EditController.EditedRowIndex = 2;
        instance.EditController.EditedCellIndex = 1;
        await spreadsheet.InvokeAsync(() => instance.EditController.UpdateCellAsync(default, "75", true));
        // `points[1]` is the second data point, row 3 (B3). Its element type is only known as
        // object here, so `YValue` is read by reflection.
        var points = instance.ChartController.GetChartData(id).Series.First().Data.Cast<object>().ToList();
        Assert.Equal(75d, points[1].GetType().GetProperty("YValue")!.GetValue(points[1]));

        // Undo after the delete must restore both the sheet's chart and the controller's chart
        // info for the same ID.
        await spreadsheet.InvokeAsync(() => instance._jsAdaptor.DeleteChart(id));
        Assert.Equal(0, sheet.Charts.Count);
        await spreadsheet.InvokeAsync(() => instance.Undo());
        Assert.Equal(1, sheet.Charts.Count);
        Assert.NotNull(instance.ChartController.GetChartInfo(id));
    }
}
