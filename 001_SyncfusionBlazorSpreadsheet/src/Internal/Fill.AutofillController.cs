/*
 * Fills a target range on the active sheet from a source range, either as a continuing series or
 * as plain copies, and keeps undo history and charts in step. PerformAutofillAsync builds a
 * context from the two coordinate arrays and opens a history transaction with an AutofillCommand.
 * It then classifies the source cells with GetUniqueRangeTypes and saves a copy of the active
 * sheet into a temporary workbook and the target's computed values into FillRangeFormatData.
 * Finally it calls XlsIO AutoFill and refreshes charts if any exist. ClonedSheet and
 * FillRangeFormatData stay set after the call, and Dispose releases them along with the engine and
 * the temporary workbook.
 */
using Microsoft.AspNetCore.Components;
using Syncfusion.XlsIO;
using Syncfusion.Blazor.Spreadsheet;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Parser.Biff_Records;
using Syncfusion.XlsIO.Calculate;
using System.Net.Http;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class AutofillController
    {
        private SfSpreadsheet _spreadsheet { get; set; }
        private IWorkbook TempWorkbook { get; set; }
        private ExcelEngine _excelEngine { get; set; } = new ExcelEngine();

        internal AutofillController(SfSpreadsheet spreadsheet)
        {
            this._spreadsheet = spreadsheet;
        }

        internal DataTable FillRangeFormatData { get; set; }

        internal IWorksheet ClonedSheet { get; set; }

        /// <summary>
        /// Both arrays are [firstRow, firstColumn, lastRow, lastColumn]. Direction is matched
        /// against "Up", "Down", "Left" and "Right"; any other value, including the empty default,
        /// counts as horizontal and not reversed. isAutoFillShortcut forces a plain copy fill.
        /// </summary>
        internal async Task PerformAutofillAsync(int[] copySelectedRange, int[] pasteSelectedRange, int copySheetIndex, string direction = "", bool isAutoFillShortcut = false)
        {
            AutofillParameters request = new AutofillParameters
            {
                CopySelectedRange = copySelectedRange,
                PasteSelectedRange = pasteSelectedRange,
                CopySheetIndex = copySheetIndex,
                Direction = direction
            };
            await PerformAutofillAsync(request, isAutoFillShortcut).ConfigureAwait(false);
        }

        private async Task PerformAutofillAsync(AutofillParameters request, bool isAutoFillShortcut)
        {
            AutofillContext context = PrepareAutofillContext(request);

            // The transaction is opened and the AutofillCommand pushed before AutoFill runs, so
            // the command enters history ahead of any cell change.
            await BeginAutofillTransactionAsync(request.PasteSelectedRange, request.CopySelectedRange, context.Worksheet, context.ActiveSheet).ConfigureAwait(false);

            var worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            // Both coordinate arrays pass through GetSwapRange and getRangeAddress to become the
            // address strings used to index the XlsIO worksheet.
            var newRange = SpreadsheetUtils.getRangeAddress(SpreadsheetUtils.GetSwapRange(request.PasteSelectedRange));
            string selectedRange = SpreadsheetUtils.getRangeAddress(SpreadsheetUtils.GetSwapRange(request.CopySelectedRange));
            IRange copyRange = worksheet[selectedRange];

            // Every cell of the source is classified, so a single text cell among numbers adds
            // String alongside Number. The list is published as UpdateCellTypes before anything is
            // filled.
            System.Collections.Generic.List<CellType> cellType = GetUniqueRangeTypes(worksheet, SpreadsheetUtils.RearrangingSelectedRange(selectedRange));
            bool hasNumber = cellType.Contains(CellType.Number);
            bool hasString = cellType.Contains(CellType.String);
            bool hasTextWithNumber = cellType.Contains(CellType.TextWithNumber);
            bool hasDateTime = cellType.Contains(CellType.DateTime);
            // True only for a one-cell source such as A1:A1; a lone number is then copied rather
            // than continued.
            bool hasSingleCell = (copyRange.LastRow == copyRange.Row) && (copyRange.LastColumn == copyRange.Column);
            _spreadsheet.EventAggregator.Notify("UpdateCellTypes", cellType);
            IRange originalRange = worksheet.Range[newRange];

            // A new engine and a workbook created with a sheet count of 0 receive ClonedSheet, a
            // copy of the active sheet made before AutoFill changes anything. The target's current
            // values are also exported first, with formulas stored as their computed results.
            _excelEngine = new ExcelEngine();
            var application = _excelEngine.Excel;
            application.DefaultVersion = ExcelVersion.Xlsx;
            TempWorkbook = application.Workbooks.Create(0);

            ClonedSheet = this.TempWorkbook.Worksheets.AddCopy(_spreadsheet.WorkBook.ActiveSheet);
            FillRangeFormatData = worksheet.ExportDataTable(originalRange, ExcelExportDataTableOptions.ComputedFormulaValues);

            if (!isAutoFillShortcut)
            {
                // Series fill is used when the source holds any date, a number across more than
                // one cell, numbers mixed with text, or any text-with-number cell (a weekday, a
                // month, trailing digits, leading digits then a word). For example, A1=1 and A2=2
                // give Number over two cells, so a series; a single cell holding 5 or a lone
                // "Item" is copied; "Jan" continues as a series.
                if ((hasDateTime || (hasNumber && !hasSingleCell) || (hasNumber && hasString)) | hasTextWithNumber)
                {
                    // Refreshing the range so as to make the formulas to update itself
                    RangeInfo rangeInfo = new RangeInfo(originalRange.Row, originalRange.Column, originalRange.LastRow, originalRange.LastColumn);
                    worksheet.CalcEngine?.RefreshRange(rangeInfo);

                    copyRange.AutoFill(originalRange, ExcelAutoFillType.FillSeries);
                    SpreadsheetUtils.FitRowHeight(newRange, worksheet, _spreadsheet.GetActiveSheet());
                    if (_spreadsheet.ChartController.GetAllCharts().Count > 0)
                    {
                        var rangeArray = SpreadsheetUtils.GetSwapRange(request.PasteSelectedRange);
                        // Passes the target's top-left row and column, then its height and width
                        // computed as last minus first plus one. For target rows 2 to 5 in a
                        // single column, that is a height of 4 and a width of 1.
                        await this._spreadsheet.ChartController.RefreshChartAsync(worksheet.Index, rangeArray[0], rangeArray[1], ChartSeriesChange.CellValueChanged, (rangeArray[2] - rangeArray[0] + 1), (rangeArray[3] - rangeArray[1]) + 1, 1).ConfigureAwait(false);
                    }
                    // Returning here skips the copy fill below, so the two fill types never both
                    // run.
                    return;
                }
            }
			// Copy fill handles the shortcut and every source the rule above does not treat as a
			// series.
			copyRange.AutoFill(worksheet.Range[newRange], ExcelAutoFillType.FillCopy);
            SpreadsheetUtils.FitRowHeight(newRange, worksheet, _spreadsheet.GetActiveSheet());
            if (_spreadsheet.ChartController.GetAllCharts().Count > 0)
            {
                var rangeArray = SpreadsheetUtils.GetSwapRange(request.PasteSelectedRange);
                await this._spreadsheet.ChartController.RefreshChartAsync(worksheet.Index, rangeArray[0], rangeArray[1], ChartSeriesChange.CellValueChanged, (rangeArray[2] - rangeArray[0] + 1), (rangeArray[3] - rangeArray[1]) + 1, 1).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the distinct types found; callers only test which types are present. Cells whose
        /// XlsIO type is neither String nor Number, blanks included, count as String, and so does a
        /// string cell whose trimmed text is empty. suffixRegex matches trailing digits such as
        /// "Item 3", and digitSpaceLetterRegex matches a leading number followed by a word, such as
        /// "2 apples".
        /// </summary>
        internal static System.Collections.Generic.List<CellType> GetUniqueRangeTypes(IWorksheet workSheet, string rangeAddress)
        {
            IRange range = workSheet.Range[rangeAddress];
            int firstRow = range.Row;
            int lastRow = range.LastRow;
            int firstColumn = range.Column;
            int lastColumn = range.LastColumn;
            HashSet<CellType> cellTypeSet = new HashSet<CellType>();
            Regex suffixRegex = new Regex(@"\d+$", RegexOptions.Compiled);
            Regex digitSpaceLetterRegex = new Regex(@"^[0-9]+\s+[A-Za-z]+", RegexOptions.Compiled);
            for (int row = firstRow; row <= lastRow; row++)
            {
                for (int column = firstColumn; column <= lastColumn; column++)
                {
                    string currentCellType = ((WorksheetImpl)workSheet).GetCellType(row, column, false).ToString() ?? string.Empty;
                    CellType cellType = CellType.String;
                    if (currentCellType == "String")
                    {
                        string cellText = ((WorksheetImpl)workSheet).GetText(row, column)?.Trim() ?? "";
                        if (!string.IsNullOrEmpty(cellText))
                        {
                            CultureInfo culture = CultureInfo.CurrentCulture;
                            // Spaces are removed before comparing against the current culture's
                            // names. Day names are tested before month names and the patterns, so
                            // under an English culture "Mon" or "monday" is classified by the
                            // first check.
                            string normalized = cellText.Replace(" ", string.Empty, StringComparison.Ordinal);

                            if (IsDayNameOrAbbreviation(culture, normalized))
                            {
                                cellType = CellType.TextWithNumber;
                            }
                            else if (IsMonthNameOrAbbreviation(culture, normalized))
                            {
                                cellType = CellType.TextWithNumber;
                            }
                            else if (suffixRegex.IsMatch(cellText))
                            {
                                cellType = CellType.TextWithNumber;
                            }
                            else if (digitSpaceLetterRegex.IsMatch(cellText))
                            {
                                cellType = CellType.TextWithNumber;
                            }
                            else if (Regex.IsMatch(cellText, @"^Q[1-4]$", RegexOptions.IgnoreCase) || Regex.IsMatch(cellText, @"^H[1-2]$", RegexOptions.IgnoreCase))
                            {
                                cellType = CellType.TextWithNumber;
                            }
                            else
                            {
                                cellType = CellType.String;
                            }
                        }
                    }
                    else if (currentCellType == "Number")
                    {
                        // A number whose cell format is a date or time format counts as DateTime,
                        // so a column of dates fills as a date series rather than a numeric one.
                        if (workSheet[row, column] is RangeImpl cell && cell.InnerNumberFormat.GetFormatType(1) == Syncfusion.XlsIO.ExcelFormatType.DateTime)
                        {
                            cellType = CellType.DateTime;
                        }
                        else
                        {
                            cellType = CellType.Number;
                        }
                    }
                    cellTypeSet.Add(cellType);
                }
            }
            return cellTypeSet.ToList<CellType>();
        }

        /// <summary>
        /// Compares case-insensitively against both full and abbreviated day names, each with its
        /// spaces removed to match the already normalized input. Null culture or blank text returns
        /// false.
        /// </summary>
        private static bool IsDayNameOrAbbreviation(CultureInfo culture, string cellText)
        {
            if (culture == null || string.IsNullOrWhiteSpace(cellText))
                return false;

            DateTimeFormatInfo dateFormat = culture.DateTimeFormat;
            return Array.Exists(dateFormat.DayNames, d => string.Equals(d.Replace(" ", string.Empty, StringComparison.Ordinal), cellText, StringComparison.OrdinalIgnoreCase)) ||
                   Array.Exists(dateFormat.AbbreviatedDayNames, d => string.Equals(d.Replace(" ", string.Empty, StringComparison.Ordinal), cellText, StringComparison.OrdinalIgnoreCase));
        }

		/// <summary>
		/// Same rule as for day names, but blank entries are skipped because a culture's month-name
		/// arrays carry an empty thirteenth entry in twelve-month calendars.
		/// </summary>
		private static bool IsMonthNameOrAbbreviation(CultureInfo culture, string cellText)
        {
            if (culture == null || string.IsNullOrWhiteSpace(cellText))
                return false;

            DateTimeFormatInfo dateFormat = culture.DateTimeFormat;
            return Array.Exists(dateFormat.MonthNames, m => !string.IsNullOrWhiteSpace(m) && string.Equals(m.Replace(" ", string.Empty, StringComparison.Ordinal), cellText, StringComparison.OrdinalIgnoreCase)) ||
                   Array.Exists(dateFormat.AbbreviatedMonthNames, m => !string.IsNullOrWhiteSpace(m) && string.Equals(m.Replace(" ", string.Empty, StringComparison.Ordinal), cellText, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Prepares the autofill context by extracting range information and workbook details.
        /// </summary>
        /// <param name="request">The autofill request parameters.</param>
        /// <returns>The autofill context with all necessary workbook and range information.</returns>
        private AutofillContext PrepareAutofillContext(AutofillParameters request)
        {
            var (sourceFirstRow, sourceFirstCol, sourceLastRow, sourceLastCol) =
                ExtractRangeCoordinates(request.CopySelectedRange);

            var (targetFirstRow, targetFirstCol, targetLastRow, targetLastCol) =
                ExtractRangeCoordinates(request.PasteSelectedRange);

            // Worksheet, range and active sheet are read at call time, so the fill always targets
            // whichever sheet is active when autofill starts.
            var worksheet = this._spreadsheet.ExcelLibrary.GetActiveWorksheet();
            var worksheetRange = this._spreadsheet.ExcelLibrary.GetRangeOfActiveSheet();
            var activeSheet = this._spreadsheet.GetActiveSheet();

            var fillDirection = DetermineFillDirection(request.Direction, request);

            return new AutofillContext
            {
                SourceRange = (sourceFirstRow, sourceFirstCol, sourceLastRow, sourceLastCol),
                TargetRange = (targetFirstRow, targetFirstCol, targetLastRow, targetLastCol),
                Worksheet = worksheet,
                WorksheetRange = worksheetRange,
                ActiveSheet = activeSheet,
                FillDirection = fillDirection,
                PasteRangeIndexes = request.PasteSelectedRange
            };
        }

        /// <summary>
        /// Extracts the range coordinates from a selected range array.
        /// </summary>
        /// <param name="range">The range array containing [firstRow, firstColumn, lastRow, lastColumn].</param>
        /// <returns>A tuple containing the coordinates.</returns>
        private static (int firstRow, int firstColumn, int lastRow, int lastColumn) ExtractRangeCoordinates(int[] range)
        {
            // Expects at least four elements; a shorter array throws IndexOutOfRangeException.
            return (range[0], range[1], range[2], range[3]);
        }

        /// <summary>
        /// Determines the fill direction parameters based on user input.
        /// </summary>
        /// <param name="direction">The autofill direction (Up, Down, Left, Right).</param>
        /// <param name="request">The autofill request parameters.</param>
        /// <returns>A tuple containing the fill direction parameters.</returns>
        private static (bool isVertical, bool isReverseDirection, int maxIndex) DetermineFillDirection(string direction,
            AutofillParameters request)
        {
            // maxIndex is the source span across the fill direction. For example, a source in
            // columns 1 to 3 filled Down gives 3 − 1 = 2, and a source in rows 1 to 4 filled Right
            // gives 3.
            bool isVertical = direction == "Down" || direction == "Up";
            bool isReverseDirection = direction == "Up" || direction == "Left"; // Move to top row or left first column

            var (copyFirstRow, copyFirstColumn, copyLastRow, copyLastColumn) =
                ExtractRangeCoordinates(request.CopySelectedRange);

            // Calculate max index based on direction
            int maxIndex = isVertical
                ? copyLastColumn - copyFirstColumn          // For up/down, based on column span
                : copyLastRow - copyFirstRow;               // For left/right, based on row span

            return (isVertical, isReverseDirection, maxIndex);
        }

        private async Task BeginAutofillTransactionAsync(int[] pasteSelectedRange, int[] copySelectedRange, IWorksheet worksheet, Sheet activeSheet)
        {
            // The command is pushed straight after the transaction opens, while the cells are
            // still unchanged. Both addresses go through the same conversion as in
            // PerformAutofillAsync and then through RearrangingSelectedRange.
            this._spreadsheet.HistoryManagerModule.BeginTransaction("Autofill Operation");
            var newRange = SpreadsheetUtils.RearrangingSelectedRange(SpreadsheetUtils.getRangeAddress(SpreadsheetUtils.GetSwapRange(pasteSelectedRange)));
            var oldRange = SpreadsheetUtils.RearrangingSelectedRange(SpreadsheetUtils.getRangeAddress(SpreadsheetUtils.GetSwapRange(copySelectedRange)));
            var autofillCommand = new AutofillCommand(_spreadsheet, worksheet, newRange, oldRange);
            _spreadsheet.HistoryManagerModule.Push(autofillCommand);
        }

        /// <summary>
        /// Cleans up autofill resources and references for proper disposal.
        /// </summary>
        internal void Dispose()
        {
            // Each member is set to null after release, so a second call finds nothing left to
            // release. ClonedSheet is only dropped, because it lives inside TempWorkbook, which is
            // closed below.
            _spreadsheet = null;

            if (FillRangeFormatData != null)
            {
                FillRangeFormatData.Dispose();
                FillRangeFormatData = null;
            }

            if (ClonedSheet != null)
            {
                ClonedSheet = null;
            }

            if (this._excelEngine != null)
            {
                this._excelEngine.Dispose();
                this._excelEngine = null;
            }

            if (this.TempWorkbook != null)
            {
                this.TempWorkbook.Close();
                this.TempWorkbook = null;
            }
        }
    }
}
