/*
 * Saves the spreadsheet's workbook into memory as .xlsx, .xls, .csv or PDF and passes the bytes to
 * a browser script as base64 for download. It can also reset the component to a new blank workbook
 * and tell the sheet tabs that a sheet was deleted. For PDF output it uses the layout settings,
 * can download font files over HTTP and answers the workbook's font-substitution requests from
 * them. The parent component's action-begin and action-complete hooks wrap each save and
 * new-workbook operation, and a false result from the begin hook cancels it.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor.Spinner;
    using Syncfusion.Pdf;
    using Syncfusion.XlsIO;
    using Syncfusion.XlsIORenderer;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// component controller class.
    /// </summary>
    internal class PopupController
    {
        private SfSpreadsheet? parent;
        private ISyncfusionStringLocalizer? localizer;
        /// <summary>
        /// True only while SubstituteFont is attached to the workbook application. If PDF
        /// conversion throws before the handler is detached, this stays true and Dispose detaches
        /// it.
        /// </summary>
        private bool substituteFontRegistered;

        /// <summary>
        /// Read only by the PDF branch of SaveFile, which uses its orientation and its
        /// fit-to-one-page option.
        /// </summary>
        internal PdfLayoutSettings? LayoutSettings { get; set; } = new PdfLayoutSettings();

        /// <summary>
        /// Maps a font name (a file name without its extension) to the downloaded font bytes. Keys
        /// ignore case, so "calibri" finds an entry stored as "Calibri".
        /// </summary>
        internal Dictionary<string, MemoryStream>? FallbackFontCollection { get; set; } = new Dictionary<string, MemoryStream>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupController"/> class.
        /// Initializes the popup controller with parent and localizer.
        /// </summary>
        /// <param name="parent">The spreadsheet component instance</param>
        /// <param name="localizer">The string localizer for UI text</param>
        internal PopupController(SfSpreadsheet parent, ISyncfusionStringLocalizer localizer)
        {
            this.parent = parent;
            this.localizer = localizer;
        }

        internal async Task SaveFile(string fileName, SaveType saveType)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(this.localizer!.GetText(SpreadsheetLocaleKeys.EmptyFileName));
            }

            // Invalid characters are stripped before the ending check. For example "a/b " becomes
            // "ab".
            fileName = GetFileName(fileName);

            if (IsInvalidEnding(fileName))
            {
                throw new ArgumentException(this.localizer!.GetText(SpreadsheetLocaleKeys.InvalidFileNameMessage));
            }

            // A false return from the begin hook cancels the save with nothing written or
            // downloaded.
            if (!this.parent!.TriggerActionBegin("Save"))
            {
                return;
            }

            IWorkbook workbook = this.parent.WorkBook;

            // When data validation is switched off, its rules are cleared from the workbook so
            // they are left out of the exported file.
            if (!this.parent.AllowDataValidation)
            {
                this.parent.DataValidationController.ClearDataValidationForExport();
            }

            SpreadsheetUtils.UpdateSelectedRange(this.parent);
            // Each format writes the component's current sheet as the workbook's active sheet.
            workbook.ActiveSheetIndex = this.parent.ActiveSheet;
            MemoryStream stream = new MemoryStream();
            string fileExt = ".xlsx";
            switch (saveType)
            {
                case SaveType.Xlsx:
                    // A workbook opened from an .xls file carries the older Version.
                    workbook.Version = ExcelVersion.Xlsx;
                    workbook.SaveAs(stream);
                    fileExt = ".xlsx";
                    break;
                case SaveType.Xls:
                    // The Version is set before SaveAs so the older binary format is written. The
                    // earlier setting is put back on the workbook afterwards.
                    ExcelVersion previousVersion = workbook.Version;
                    workbook.Version = ExcelVersion.Excel97to2003;
                    try
                    {
                        workbook.SaveAs(stream);
                    }
                    finally
                    {
                        workbook.Version = previousVersion;
                    }

                    fileExt = ".xls";
                    break;
                case SaveType.Csv:
                    // CSV holds only the active sheet, with commas between the fields.
                    workbook.Worksheets[this.parent.ActiveSheet].SaveAs(stream, ",");
                    fileExt = ".csv";
                    break;
                case SaveType.Pdf:
                    int count = workbook.Worksheets.Count;
                    XlsIORendererSettings settings = new XlsIORendererSettings();
                    // Every sheet that shows gridlines also prints them. DisplayGridLines sits on
                    // the single shared settings object, so one such sheet turns it on for the
                    // whole conversion.
                    for (int i = 0; i < count; i++)
                    {
                        if (workbook.Worksheets[i].IsGridLinesVisible)
                        {
                            workbook.Worksheets[i].PageSetup.PrintGridlines = true;
                            settings.DisplayGridLines = GridLinesDisplayStyle.Auto;
                        }

                        // Orientation value 0 maps to Portrait and any other value maps to
                        // Landscape, for every sheet.
                        this.parent!.WorkBook.Worksheets[i].PageSetup.Orientation = (int)this.LayoutSettings!.Orientation == 0 ? ExcelPageOrientation.Portrait : ExcelPageOrientation.Landscape;
                    }

                    if (this.LayoutSettings!.FitSheetOnOnePage)
                    {
                        settings.LayoutOptions = LayoutOptions.FitSheetOnOnePage;
                    }

                    IJSRuntime? jsRuntime = this.parent?.JSRuntime;
                    bool isInProcessRuntime = jsRuntime is IJSInProcessRuntime;

                    // Custom fonts are fetched only when the JS runtime is in-process, at least
                    // one font path is configured and an HttpClient is available.
                    if (isInProcessRuntime && this.parent?.CustomFonts?.Count > 0 && this.parent.Http != null)
                    {
                        await this.LoadCustomFontsAsync(this.parent.CustomFonts).ConfigureAwait(false);
                    }

                    if (isInProcessRuntime)
                    {
                        if (this.parent?.WorkBook?.Application != null)
                        {
                            // The handler is attached only for the duration of ConvertToPDF and is
                            // detached in the block below.
                            this.parent.WorkBook.Application.SubstituteFont += this.SubstituteFont;
                            this.substituteFontRegistered = true;
                        }
                    }

                    IWorksheet sheet = workbook.Worksheets[this.parent!.ActiveSheet];
                    // Includes formatting-only cells in the active sheet's used range while
                    // rendering, then turns this off again after saving.
                    sheet.UsedRangeIncludesFormatting = true;

                    using (XlsIORenderer renderer = new XlsIORenderer())
                    {
                        PdfDocument pdfDocument = renderer.ConvertToPDF(this.parent.WorkBook, settings);
                        pdfDocument.Save(stream);
                        pdfDocument.Close(true);
                        fileExt = ".pdf";
                        sheet.UsedRangeIncludesFormatting = false;
                        if (isInProcessRuntime && this.substituteFontRegistered)
                        {
                            if (this.parent?.WorkBook?.Application != null)
                            {
                                this.parent.WorkBook.Application.SubstituteFont -= this.SubstituteFont;
                            }

                            this.substituteFontRegistered = false;
                        }
                    }

                    break;
                default:
                    throw new ArgumentException($"Unsupported save type: {saveType}");
            }

            await stream.FlushAsync().ConfigureAwait(false);
            // The stream is rewound to the start because the writers leave its position at the
            // end. Its whole length is then copied into a byte array.
            stream.Position = 0;
            byte[] data = new byte[stream.Length];
            Memory<byte> buffer = new Memory<byte>(data);

            await stream.ReadExactlyAsync(buffer, CancellationToken.None).ConfigureAwait(false);
            await stream.DisposeAsync().ConfigureAwait(false);

            string fileDownloadName = string.Concat(fileName, fileExt);

            SpreadsheetTelemetry.LogTelemetry(this.parent!, true, "Save File");

            // The file name and the base64 content are passed to the browser script that performs
            // the download. The complete hook is raised only after this call returns.
            await this.parent!.InvokeMethod("sfBlazor.Spreadsheet.exportSave", fileDownloadName, Convert.ToBase64String(data)).ConfigureAwait(false);
            this.parent.TriggerActionComplete("Save");
        }

        /// <summary>
        /// Removes every character that Path.GetInvalidFileNameChars reports for the current
        /// platform and then trims surrounding whitespace.
        /// </summary>
        private static string GetFileName(string fileName)
        {
            foreach (char item in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(item.ToString(), string.Empty, StringComparison.Ordinal);
            }

            return fileName.Trim();
        }

        /// <summary>
        /// The order of steps is: build the new sheet, reset the view, refresh the footer tabs,
        /// re-render, report the "New" model change, and only then clear IsNewWorkbook.
        /// </summary>
        internal async Task CreateNewWorkBook()
        {
            if (!this.parent!.TriggerActionBegin("New"))
            {
                return;
            }

            this.parent.FileHandlingController.CreateWorkSheet(true);
            this.parent.FileHandlingController.InitializeSpreadsheetView(true);
            this.parent.EventAggregator!.Notify("UpdateFooterTabItems", null);

            await this.parent.CallStateHasChangedAsync().ConfigureAwait(false);
            await this.parent.ModelChanged("New").ConfigureAwait(false);
            this.parent.IsNewWorkbook = false;
            this.parent.TriggerActionComplete("New");
        }

        /// <summary>
        /// Only the "Delete" action does anything here. If a sheet index is given, the payload is
        /// an object with Operation and SheetIndex; otherwise it is the plain string "Delete".
        /// </summary>
        internal async Task HandleValidationAction(string action, int? sheetIndex)
        {
            if (action == "Delete")
            {
                this.parent!.EventAggregator!.Notify("FooterComponentUpdate", sheetIndex.HasValue ? new { Operation = "Delete", SheetIndex = sheetIndex } : (object)"Delete");
            }

            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true when the name ends with a path separator, a wildcard, a quote, an angle
        /// bracket, a pipe, a colon or a dot. For example "report." is rejected. An empty or
        /// whitespace name returns false, so it is not rejected by this check.
        /// </summary>
        private static bool IsInvalidEnding(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            char[] invalidEndings = { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '.' };
            return Array.Exists(invalidEndings, c => fileName.EndsWith(c));
        }

        internal async Task LoadCustomFontsAsync(List<string> customFontPaths)
        {
            if (customFontPaths == null || customFontPaths.Count == 0)
            {
                return;
            }

            HttpClient? http = this.parent?.Http;
            if (http == null)
            {
                return;
            }

            // The collection is cleared first, so each call replaces the fonts loaded by any
            // earlier call.
            this.FallbackFontCollection!.Clear();

            foreach (var path in customFontPaths)
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    continue;
                }

                string url = path.Trim();
                try
                {
                    byte[] fontBytes = await http.GetByteArrayAsync(new Uri(url, UriKind.RelativeOrAbsolute)).ConfigureAwait(false);
                    if (fontBytes != null && fontBytes.Length > 0)
                    {
                        // The key is the URL's file name without its extension, so
                        // "fonts/Calibri.ttf" is stored as "Calibri". A later path with the same
                        // name overwrites the earlier entry.
                        string? name = Path.GetFileNameWithoutExtension(url);
                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            this.FallbackFontCollection[name!] = new MemoryStream(fontBytes);
                        }
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is ArgumentException || ex is UriFormatException || ex is InvalidOperationException || ex is TaskCanceledException)
                {
                    // A failed download is reported through the failure hook under the "Save"
                    // action, and the loop moves on to the next path.
                    this.parent!.TriggerActionFailure(ex, "Save");
                }
            }
        }

        /// <summary>
        /// Handles substitution only for fonts in the fixed name set, compared without regard to
        /// case. Other font names return without setting any alternate.
        /// </summary>
        private void SubstituteFont(object? sender, XlsIO.Implementation.SubstituteFontEventArgs? args)
        {
            if (string.IsNullOrWhiteSpace(args!.OriginalFontName))
            {
                return;
            }

            string original = args.OriginalFontName;
            // Only substitute if the font is part of our known-be-working fallback list.
            HashSet<string> universalFallbackFonts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Algerian",
                "Arial",
                "Calibri",
                "Cambria",
                "Cambria Math",
                "Courier New",
                "Candara",
                "Georgia",
                "Impact",
                "Segoe Print",
                "Segoe Script",
                "Segoe UI",
                "Symbol",
                "Times New Roman",
                "Verdana",
                "Wingdings"
            };
            try
            {
                if (!universalFallbackFonts.Contains(original))
                {
                    return;
                }

                if (this.FallbackFontCollection != null && this.FallbackFontCollection.TryGetValue(original, out MemoryStream? stream) && stream != null && stream.Length > 0)
                {
                    // Rewinding is needed because the same stream is handed out each time this
                    // font is requested, and an earlier read may have left it at the end.
                    stream.Position = 0;
                    args.AlternateFontStream = stream;
                }
                else
                {
                    // With no downloaded bytes for this font, the original name itself is given as
                    // the alternate name.
                    args.AlternateFontName = original;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is NotSupportedException || ex is ArgumentException || ex is InvalidOperationException)
            {
                this.parent!.TriggerActionFailure(ex, "Save");
                // After reporting the failure, the font falls back to "Calibri".
                args.AlternateFontName = "Calibri";
            }
        }

        /// <summary>
        /// Detaches the font handler if it is still attached, empties the font map and drops the
        /// references to the parent component and the localizer.
        /// </summary>
        internal void Dispose()
        {
            if (this.substituteFontRegistered)
            {
                if (this.parent?.WorkBook?.Application != null)
                {
                    this.parent.WorkBook.Application.SubstituteFont -= this.SubstituteFont;
                }

                this.substituteFontRegistered = false;
            }

            this.FallbackFontCollection?.Clear();
            this.localizer = null;
            this.parent = null;
            this.LayoutSettings = null;
        }
    }
}
