/*
 * Tests the spreadsheet's core workbook behaviour: opening an xlsx built with ClosedXML, computing
 * its formulas, editing cells, formatting and saving back. The Prices sheet sums 4 and 6 into A4,
 * and Notes doubles that sum, so every expected figure follows from A2 and A3. A4 shows 10 and
 * Notes!B3 shows 20 until an edit changes them. One test rewrites the saved package to add stored
 * formula results, so a workbook looks like one saved by a spreadsheet program. Edits go through
 * `InvokeAsync` so they run on the renderer's dispatcher.
 */
using System.IO.Compression;
using Bunit;
using ClosedXML.Excel;
using Syncfusion.Blazor.Spreadsheet;

namespace Components.Tests;

/// <summary>
/// Each test opens its own copy of the workbook, so no edit carries over to another test.
/// </summary>
public class SpreadsheetTests : SpreadsheetTestContext
{
    /// <summary>A workbook of its own: two numbers, their sum as a formula, a bold red-filled heading; twice the sum on Notes.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("A1").Style.Font.Bold = true;
        sheet.Cell("A1").Style.Fill.BackgroundColor = XLColor.Red;
        sheet.Cell("A2").Value = 4;
        sheet.Cell("A3").Value = 6;
        sheet.Cell("A4").FormulaA1 = "SUM(A2:A3)";
        // Notes!B3 refers across sheets to A4, so it changes whenever A2 or A3 changes.
        book.AddWorksheet("Notes").Cell("B3").FormulaA1 = "Prices!A4*2";
    });

    [Fact]
    public void Opening_a_workbook_shows_its_values_computed_formulas_and_styles()
    {
        var spreadsheet = Open(Workbook());

        var sheet = spreadsheet.Instance.WorkBook.Worksheets[0];
        Assert.Equal("Prices", sheet.Name);
        Assert.Equal("Item", sheet.Range["A1"].DisplayText);
        // The formula result is computed on opening, because the file written here stores formulas
        // without results.
        Assert.Equal("10", sheet.Range["A4"].DisplayText);
        Assert.True(sheet.Range["A1"].CellStyle.Font.Bold);
        // A red component of 255 shows the red fill was read from the file.
        Assert.Equal(255, sheet.Range["A1"].CellStyle.Color.R);
    }

    [Fact]
    public async Task Editing_a_cell_recalculates_its_dependents_and_saving_keeps_the_edit()
    {
        var spreadsheet = Open(Workbook());

        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.UpdateCellAsync("Prices!A2", 14));
        // A2 is now 14, so A4 = 14 + 6 = 20.
        Assert.Equal("20", spreadsheet.Instance.WorkBook.Worksheets[0].Range["A4"].DisplayText);

        using var saved = await spreadsheet.InvokeAsync(() => spreadsheet.Instance.SaveAsStreamAsync());
        using var reopened = new XLWorkbook(saved);
        Assert.Equal(14, reopened.Worksheet("Prices").Cell("A2").GetDouble());
        Assert.Equal(20, reopened.Worksheet("Prices").Cell("A4").GetDouble());
    }

    [Fact]
    public async Task A_cell_format_keeps_the_bold_and_italic_of_the_cells_unless_it_names_them()
    {
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        (bool, bool) BoldItalic() => (s.WorkBook.Worksheets[0].Range["A1"].CellStyle.Font.Bold, s.WorkBook.Worksheets[0].Range["A1"].CellStyle.Font.Italic);

        await spreadsheet.InvokeAsync(() => s.CellFormatAsync(new CellFormat { FontStyle = FontStyle.Italic }, "A1"));
        // A format that names neither weight nor style must keep both the bold from the file and
        // the italic added just above.
        await spreadsheet.InvokeAsync(() => s.CellFormatAsync(new CellFormat { Color = "#0000FF", TextAlign = TextAlign.Center }, "A1"));
        Assert.Equal((true, true), BoldItalic());

        // Naming the weight as normal removes bold but still keeps the italic.
        await spreadsheet.InvokeAsync(() => s.CellFormatAsync(new CellFormat { FontWeight = FontWeight.Normal }, "A1"));
        Assert.Equal((false, true), BoldItalic());
    }

    [Fact]
    public async Task A_formula_that_refers_to_its_own_cell_does_not_break_editing_or_rendering()
    {
        var spreadsheet = Open(Workbook());
        var sheet = spreadsheet.Instance.WorkBook.Worksheets[0];
        // The self-referring formula is set on the model directly. It must neither block the edit
        // below nor break the render that follows.
        sheet.Range["B3"].Formula = "=B3*2";

        await spreadsheet.InvokeAsync(() => spreadsheet.Instance.UpdateCellAsync("Prices!A2", 14));
        spreadsheet.Render();

        Assert.Equal("=B3*2", sheet.Range["B3"].Formula);
        Assert.Equal("20", sheet.Range["A4"].DisplayText);
        // The self-referring cell shows 0, and its formula text is left as it was.
        Assert.Equal("0", sheet.Range["B3"].DisplayText);
    }

    [Fact]
    public async Task Formulas_of_an_opened_workbook_compute_over_their_stored_results_and_follow_their_inputs()
    {
        // As a spreadsheet program saves them: each formula with its last result (stale here, 99; empty on Notes).
        using var file = new MemoryStream();
        file.Write(Workbook());
        // The package is rewritten in place, and `leaveOpen` keeps the stream usable for `ToArray`
        // after the archive is disposed.
        using (var zip = new ZipArchive(file, ZipArchiveMode.Update, leaveOpen: true))
        {
            // Sheet1 gets a stale result of 99 after each formula, and sheet2 gets an empty one.
            foreach (var (part, result) in new[] { ("sheet1", "99"), ("sheet2", "") })
            {
                var entry = zip.GetEntry($"xl/worksheets/{part}.xml")!;
                string xml;
                using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
                // Each entry is read fully and then deleted and written again under the same name.
                // The text after each `</x:f>` is what gets the added value element.
                entry.Delete();
                using var writer = new StreamWriter(zip.CreateEntry(entry.FullName).Open());
                writer.Write(xml.Replace("</x:f>", $"</x:f><x:v>{result}</x:v>"));
            }
        }
        var spreadsheet = Open(file.ToArray());
        var s = spreadsheet.Instance;
        // Opening must compute the formulas and not show the stored results: A4 is 10 and Notes!B3
        // is 10 * 2 = 20.
        Assert.Equal(("10", "20"), (Text(s, "A4"), s.WorkBook.Worksheets[1].Range["B3"].DisplayText));

        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!A3", 16));
        // A3 becomes 16, so A4 = 4 + 16 = 20 and Notes!B3 = 40.
        Assert.Equal(("20", "40"), (Text(s, "A4"), s.WorkBook.Worksheets[1].Range["B3"].DisplayText));
    }
}
