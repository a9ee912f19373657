/*
 * Tests the spreadsheet component's file round trips. Each test opens a workbook built in memory,
 * works on it through the component instance, its browser interop adaptor or clicks on rendered
 * dialogs, and then checks either the grid it shows or the bytes it saved. A saved file reaches
 * the test only as a base64 argument recorded on the export script call, so Downloads decodes
 * those recorded calls. Opened bytes come either straight through OpenAsync or through a mocked
 * getBytes script call that the client-side load reads from.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components.Web;
using NPOI.HSSF.UserModel;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.Blazor.Spreadsheet.Internal;

namespace Components.Tests;

/// <summary>What File > Save As writes and File > Open reads: 97-2003 workbooks, workbooks encrypted with a password, conditional formats and data validations.</summary>
public class SpreadsheetFileTests : SpreadsheetTestContext
{
    /// <summary>Items with quantities and a total formula per row.</summary>
    private static byte[] Workbook() => Xlsx(book =>
    {
        // C2 holds B2*2, so it reads 10 while B2 is 5; tests that change B2 read C2 to see
        // recalculation.
        var sheet = book.AddWorksheet("Prices");
        sheet.Cell("A1").Value = "Item";
        sheet.Cell("B1").Value = "Quantity";
        sheet.Cell("A2").Value = "Pens";
        sheet.Cell("B2").Value = 5;
        sheet.Cell("C2").FormulaA1 = "B2*2";
    });

    /// <summary>The name and bytes of each file the page downloaded.</summary>
    private List<(string Name, byte[] Bytes)> Downloads() =>
        JSInterop.Invocations["sfBlazor.Spreadsheet.exportSave"].Select(i => ((string)i.Arguments[0]!, Convert.FromBase64String((string)i.Arguments[1]!))).ToList();

    [Fact]
    public async Task Saving_as_excel_97_2003_writes_an_xls_workbook_with_the_values_formulas_and_bold_cells()
    {
        // B2 becomes 50, so the saved C2 must carry the computed value 100, and B1 is bolded to
        // check that fonts reach the xls.
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!B2", 50));
        await spreadsheet.InvokeAsync(() => s.CellFormatAsync(new CellFormat { FontWeight = FontWeight.Bold }, "A1:B1"));

        await spreadsheet.InvokeAsync(() => s.PopupController.SaveFile("book", SaveType.Xls));

        var (name, bytes) = Downloads().Single();
        // NPOI rows and cells are zero-based, so row 1 is sheet row 2, cell 1 is column B and cell
        // 2 is column C.
        var xls = new HSSFWorkbook(new MemoryStream(bytes));
        var row = xls.GetSheet("Prices").GetRow(1);
        Assert.Equal(("book.xls", 50.0, "B2*2", 100.0), (name, row.GetCell(1).NumericCellValue, row.GetCell(2).CellFormula, row.GetCell(2).NumericCellValue));
        Assert.True(xls.GetSheet("Prices").GetRow(0).GetCell(1).CellStyle.GetFont(xls).IsBold);
    }

    [Fact]
    public async Task Strikethrough_survives_saving_as_excel_97_2003_and_opening_the_xls()
    {
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        await spreadsheet.InvokeAsync(() => s.CellFormatAsync(new CellFormat { TextDecoration = TextDecoration.LineThrough }, "A2"));

        await spreadsheet.InvokeAsync(() => s.PopupController.SaveFile("book", SaveType.Xls));
        // The same downloaded bytes are first read with NPOI and then reopened in the component,
        // so strikethrough is checked on both the write and the read.
        var bytes = Downloads().Single().Bytes;
        var xls = new HSSFWorkbook(new MemoryStream(bytes));
        Assert.True(xls.GetSheet("Prices").GetRow(1).GetCell(0).CellStyle.GetFont(xls).IsStrikeout);

        await spreadsheet.InvokeAsync(() => s.OpenAsync(new MemoryStream(bytes)));
        Assert.True(s.WorkBook.Worksheets[0].Range["A2"].CellStyle.Font.Strikethrough);
    }

    [Fact]
    public async Task Opening_an_xls_workbook_shows_its_sheets_values_computed_formulas_and_formats()
    {
        // The xls is built with NPOI: a bold Pens in A1, 7 in B1, B2 = B1*3, and an empty second
        // sheet Notes that must still be listed after opening.
        var xls = new HSSFWorkbook();
        var sheet = xls.CreateSheet("Stock");
        var bold = xls.CreateCellStyle();
        var font = xls.CreateFont();
        font.IsBold = true;
        bold.SetFont(font);
        sheet.CreateRow(0).CreateCell(0).SetCellValue("Pens");
        sheet.GetRow(0).GetCell(0).CellStyle = bold;
        sheet.GetRow(0).CreateCell(1).SetCellValue(7);
        sheet.CreateRow(1).CreateCell(1).SetCellFormula("B1*3");
        xls.CreateSheet("Notes");
        var file = new MemoryStream();
        xls.Write(file, true);
        // A workbook is opened first so there is a rendered component to open the xls into.
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;

        await spreadsheet.InvokeAsync(() => s.OpenAsync(new MemoryStream(file.ToArray())));

        Assert.Equal(new[] { "Stock", "Notes" }, s.WorkBook.Worksheets.Select(w => w.Name));
        // B2 shows 21 (7 * 3), computed on open, while its Formula keeps the leading equals sign.
        Assert.Equal(("Pens", "21", "=B1*3", true), (Text(s, "A1"), Text(s, "B2"), s.WorkBook.Worksheets[0].Range["B2"].Formula, s.WorkBook.Worksheets[0].Range["A1"].CellStyle.Font.Bold));
    }

    [Fact]
    public async Task A_workbook_protected_with_a_password_is_saved_encrypted_and_opens_only_with_that_password()
    {
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        // ApplyWorkbookProtection returns true once the password is set, and the xlsx saved next
        // is written encrypted.
        Assert.True(await spreadsheet.InvokeAsync(() => s.ProtectionController.ApplyWorkbookProtection("secret")));
        await spreadsheet.InvokeAsync(() => s.PopupController.SaveFile("locked", SaveType.Xlsx));
        byte[] saved = Downloads().Single().Bytes;
        // A plain xlsx is a zip whose first bytes are PK; an encrypted workbook is wrapped in a
        // compound-file container, whose header starts with these two bytes.
        Assert.Equal(new byte[] { 0xD0, 0xCF }, saved.Take(2));
        // A2 is changed after saving, so seeing Pens again proves that the grid came from the
        // reopened file.
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!A2", "Edited"));
        // Every getBytes request is answered with the saved encrypted bytes, which the client-side
        // load reads as the file content.
        JSInterop.Setup<byte[]>("sfBlazor.Spreadsheet.getBytes", _ => true).SetResult(saved);

        // LoadDocumentFromClientSide is the call the browser script makes after a file is picked;
        // the file name given here reappears in the password dialog's label.
        await spreadsheet.InvokeAsync(() => s._jsAdaptor.LoadDocumentFromClientSide(new FileSizeInfo { Id = "file1", Size = saved.Length, ChunkSize = 1 }, "locked.xlsx"));
        // The dialog asks for the password of the file being opened.
        spreadsheet.WaitForAssertion(() => Assert.StartsWith("locked.xlsx ", spreadsheet.Find("label[for=workbook-unprotection-password]").TextContent));
        // A wrong password must show an error and leave the dialog open, so the correct password
        // can then be tried in the same dialog.
        spreadsheet.Find("#workbook-unprotection-password").Change("wrong");
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-unprotectworkbook-dlg .e-primary").ClickAsync(new MouseEventArgs()));
        spreadsheet.WaitForAssertion(() => Assert.NotEmpty(spreadsheet.FindAll(".e-protection-error-message")));
        spreadsheet.Find("#workbook-unprotection-password").Change("secret");
        await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-unprotectworkbook-dlg .e-primary").ClickAsync(new MouseEventArgs()));

        // C2 reads 10 because the reopened B2 is 5 again.
        spreadsheet.WaitForAssertion(() => Assert.Equal(("Pens", "10"), (Text(s, "A2"), Text(s, "C2"))));
    }

    [Fact]
    public async Task A_file_whose_pieces_the_browser_no_longer_holds_fails_its_open_call_and_the_shown_workbook_stays()
    {
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        // getBytes returns null, as when the browser no longer holds the file's chunks.
        JSInterop.Setup<byte[]>("sfBlazor.Spreadsheet.getBytes", _ => true).SetResult(null!);

        await Assert.ThrowsAnyAsync<Exception>(() => spreadsheet.InvokeAsync(() => s._jsAdaptor.LoadDocumentFromClientSide(new FileSizeInfo { Id = "file1", Size = 10, ChunkSize = 1 }, "book.xlsx")));

        // Setting B2 to 7 and reading C2 as 14 shows that the old workbook is still loaded and
        // still recalculating.
        await spreadsheet.InvokeAsync(() => s.UpdateCellAsync("Prices!B2", 7));
        Assert.Equal(("Pens", "14"), (Text(s, "A2"), Text(s, "C2")));
    }

    [Fact]
    public async Task A_file_over_the_size_limit_leaves_the_open_workbook_when_its_warning_is_cancelled_and_opens_when_it_is_accepted()
    {
        // A one-sheet workbook made larger than the 10 MB limit by a stored part of random bytes.
        var large = new MemoryStream();
        large.Write(Xlsx(book => book.AddWorksheet("Large").Cell("A1").Value = "Big"));
        // Update mode adds an entry to the existing xlsx zip; leaveOpen keeps the MemoryStream
        // usable, and the archive is disposed before ToArray so its central directory is written.
        using (var zip = new ZipArchive(large, ZipArchiveMode.Update, true))
        using (var part = zip.CreateEntry("customXml/padding.bin", CompressionLevel.NoCompression).Open())
        {
            // Ten million random bytes hardly compress and are stored uncompressed anyway, so the
            // file itself passes the limit.
            part.Write(RandomNumberGenerator.GetBytes(10_000_000));
        }
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        // OK is the primary button of the warning, and Cancel the button after it.
        async Task OpenAndAnswer(string button)
        {
            // OpenAsync returns with the size warning shown, and the following click decides
            // whether the file replaces the shown workbook.
            await spreadsheet.InvokeAsync(() => s.OpenAsync(new MemoryStream(large.ToArray())));
            await spreadsheet.InvokeAsync(() => spreadsheet.Find(".e-dlg-modal " + button).ClickAsync(new MouseEventArgs()));
        }

        // Cancel: Prices stays the first and active sheet, and A2 still shows Pens.
        await OpenAndAnswer("button.e-primary + button");
        Assert.Equal(("Prices", "Prices", "Pens"), (s.WorkBook.Worksheets[0].Name, s.GetActiveSheet().Name, Text(s, "A2")));

        // OK: the large workbook replaces the shown one.
        await OpenAndAnswer("button.e-primary");
        Assert.Equal(("Large", "Large", "Big"), (s.WorkBook.Worksheets[0].Name, s.GetActiveSheet().Name, Text(s, "A1")));
    }

    [Fact]
    public async Task Saving_as_xlsx_writes_the_conditional_formats_and_data_validations_made_in_the_page()
    {
        var spreadsheet = Open(Workbook());
        var s = spreadsheet.Instance;
        // The rule uses a preset colour from the page, so the saved fill is compared without its
        // alpha byte by masking the ARGB value with 0xFFFFFF.
        await spreadsheet.InvokeAsync(() => s.ConditionalFormatAsync(new ConditionalFormatRule { ConditionalFormatType = ConditionalFormatType.GreaterThan, PrimaryValue = "50", Range = "D2:D5", ConditionalFormatColor = ConditionalFormatColor.RedFillWithDarkRedText }));
        await spreadsheet.InvokeAsync(() => s.AddDataValidationAsync(new ValidationRule { Range = "B2:B5", Type = ValidationType.WholeNumber, Operator = ValidationOperator.Between, Value1 = "1", Value2 = "100" }));

        await spreadsheet.InvokeAsync(() => s.PopupController.SaveFile("book", SaveType.Xlsx));

        using var saved = new XLWorkbook(new MemoryStream(Downloads().Single().Bytes));
        // ClosedXML keys Values from 1, so Values[1] holds the threshold 50.
        var format = saved.Worksheet("Prices").ConditionalFormats.Single();
        Assert.Equal(("D2:D5", XLConditionalFormatType.CellIs, XLCFOperator.GreaterThan, "50", 0xFFC7CE), (format.Range.RangeAddress.ToString(), format.ConditionalFormatType, format.Operator, format.Values[1].Value, format.Style.Fill.BackgroundColor.Color.ToArgb() & 0xFFFFFF));
        var validation = saved.Worksheet("Prices").DataValidations.Single();
        Assert.Equal(("B2:B5", XLAllowedValues.WholeNumber, XLOperator.Between, "1", "100"), (validation.Ranges.Single().RangeAddress.ToString(), validation.AllowedValues, validation.Operator, validation.MinValue, validation.MaxValue));
    }

    [Fact]
    public async Task Opening_an_xlsx_applies_its_conditional_formats_and_data_validations()
    {
        var spreadsheet = Open(Xlsx(book =>
        {
            var sheet = book.AddWorksheet("Scores");
            // Scores 40, 75, 20, 90 go in D2:D5 and 1 to 4 in B2:B5, so only D3 and D5 pass the
            // greater-than-50 rule and B3 holds 2.
            int[] scores = { 40, 75, 20, 90 };
            for (int i = 0; i < scores.Length; i++)
            {
                sheet.Cell(i + 2, 2).Value = i + 1;
                sheet.Cell(i + 2, 4).Value = scores[i];
            }
            sheet.Range("D2:D5").AddConditionalFormat().WhenGreaterThan(50).Fill.SetBackgroundColor(XLColor.FromHtml("#FFC0CB"));
            sheet.Range("B2:B5").CreateDataValidation().WholeNumber.Between(1, 100);
        }));
        var s = spreadsheet.Instance;
        // Conditional colours show up in the rendered cell's style attribute; a missing attribute
        // counts as empty.
        string StyleOf(string address) => spreadsheet.Find($"td.e-cell[data-uid='{address}']").GetAttribute("style") ?? "";

        Assert.Contains("#FFC0CB", StyleOf("D3"));
        Assert.DoesNotContain("#FFC0CB", StyleOf("D2"));
        var cell = s.WorkBook.Worksheets[0].Range["B3"];
        // The active cell and the selection are set before editing so that the edit targets B3.
        s.GetActiveSheet().ActiveCell = "B3";
        s.GetActiveSheet().SelectedRange = "B3:B3";
        await spreadsheet.InvokeAsync(async () =>
        {
            // The cell's Row and Column are each reduced by one to give the indices StartEdit is
            // called with.
            await s._jsAdaptor.StartEdit(true, cell.Row - 1, cell.Column - 1, false);
            // 500 lies outside the whole-number range 1 to 100, so the edit is flagged invalid and
            // B3 keeps showing 2.
            await s.EditController.UpdateCellAsync(default, "500", isFormulaTextEdited: true);
        });
        Assert.True(s.EditController.IsInvalidValidationEdit);
        Assert.Equal("2", cell.DisplayText);
    }

    [Fact]
    public void A_two_colour_scale_of_an_opened_xlsx_whose_ends_are_numbers_or_percentiles_colours_its_lowest_and_highest_cells()
    {
        var spreadsheet = Open(Xlsx(book =>
        {
            var sheet = book.AddWorksheet("Scores");
            // Both columns hold 2 to 5 down rows 2 to 5, so in each range row 2 has the lowest
            // value and row 5 the highest.
            for (int row = 2; row <= 5; row++)
            {
                sheet.Cell(row, 2).Value = row;
                sheet.Cell(row, 3).Value = row;
            }
            // Column B uses number ends 0 and 10, which lie outside its data, while column C uses
            // the 10th and 90th percentiles; in both cases the test expects red on the lowest cell
            // and blue on the highest.
            sheet.Range("B2:B5").AddConditionalFormat().ColorScale().Minimum(XLCFContentType.Number, 0, XLColor.FromHtml("#FF0000")).Maximum(XLCFContentType.Number, 10, XLColor.FromHtml("#0000FF"));
            sheet.Range("C2:C5").AddConditionalFormat().ColorScale().Minimum(XLCFContentType.Percentile, 10, XLColor.FromHtml("#FF0000")).Maximum(XLCFContentType.Percentile, 90, XLColor.FromHtml("#0000FF"));
        }));
        string StyleOf(string address) => spreadsheet.Find($"td.e-cell[data-uid='{address}']").GetAttribute("style") ?? "";

        foreach (string column in new[] { "B", "C" })
        {
            Assert.Contains("#FF0000", StyleOf(column + "2"));
            Assert.Contains("#0000FF", StyleOf(column + "5"));
        }
    }
}
