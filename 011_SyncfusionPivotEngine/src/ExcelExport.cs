/*
 * Builds a spreadsheet or comma-separated file from the pivot engine's cell matrix (PivotValues).
 * ExportToExcel creates a one-sheet workbook and calls UpdateWorkSheet, then saves it to a memory
 * stream and returns it as a download. UpdateWorkSheet writes the optional header rows, then one
 * sheet row per non-empty matrix row, then the optional footer rows, and finally sets column
 * widths. ApplyCellStyle styles each written cell, applies number formats and raises the per-cell
 * callbacks. The isCSVExport field is set inside UpdateWorkSheet and read afterwards by
 * ExportToExcel, so the worksheet must be filled before the save mode is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Syncfusion.Drawing;
using Syncfusion.XlsIO;
using System.Text.RegularExpressions;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// It exports .NET Core Pivot Table  to excel format
    /// </summary>
    public class ExcelExport
    {
        /// <summary>
        /// Set by every UpdateWorkSheet call and read later by ExportToExcel to pick the save mode
        /// and file extension, so the most recent call on this instance decides both.
        /// </summary>
        private bool isCSVExport;
        /// <summary>
        /// 	It updated the excel work sheet with export properties available in .NET Core pivot table
        /// </summary>
        /// <param name="exportType">It represents type csv or excel.</param>
        /// <param name="engineProp">It represents data source engine.</param>
        /// <param name="workSheet">It represents the worksheet to be updated.</param>
        /// <param name="exportEvents">It represents PivotView Events.</param>
        /// <param name="excelExportProperties">It represents the optional properties such as header or footer details to be exnported.</param>
        /// <returns>It returns excel worksheet.</returns>
        public void UpdateWorkSheet(string exportType, EngineProperties engineProp, IWorksheet workSheet, PivotViewEvents exportEvents = null, ExcelExportProperties excelExportProperties = null)
        {
            // The comparison is exact and case-sensitive: only "CSV" selects CSV output, and any
            // other value, including "csv", produces xlsx.
            isCSVExport = (exportType == "CSV");
            var locale = engineProp.Locale;
            var st = engineProp.PivotValues;
            var fieldObj = engineProp.FormatFields;
            IRange copycell;
            // Find the columns label row cnt
            int columsLbl = 0;
            // Finds the first matrix row whose first cell is on the row axis; the count of rows
            // above it, minus one, becomes the height of the empty top-left corner block. For
            // example, row-axis cells first appearing at index 3 give columsLbl 2; if none is
            // found it stays 0.
            for (int i = 0; i < st.Count(); i++)
            {
                if (st[i] != null && st[i][0] != null && (st[i][0].Axis) == "row")
                {
                    columsLbl = i - 1;
                    break;
                }
            }
            // Column count comes from the first matrix row, so st[0] must be non-null.
            int columnCount = st[0].Count();
            int cellCnt = 0;
            int rowCnt = 0;
            int maxLevel = 0;
            int stLen = st.Count();
            int headerRows = 0;
            // If a value format contains any of these letters, it is converted by
            // PivotUtils.GetNumberFormat; otherwise it is used directly as an Excel format code.
            char[] formats = { 'N', 'P', 'C', 'n', 'p', 'c' };
            // Matches runs of non-digit characters; built once here and passed to every
            // ApplyCellStyle call for number-format conversion.
            Regex rexExpression = new Regex(@"\D+", RegexOptions.Compiled);
            // to add header content.
            if (excelExportProperties?.Header != null)
            {
                // headerRows only shifts the loop variable k, which is passed to the callbacks as
                // the row index; the sheet row itself continues from the value returned by
                // ApplyHeaderOrFooterToWorksheet.
                headerRows = excelExportProperties.Header.HeaderRows;
                // update excel worksheet to find actual untouched cell index
                rowCnt = ApplyHeaderOrFooterToWorksheet(workSheet, excelExportProperties.Header.Rows, excelExportProperties.Header.HeaderRows, rowCnt);
            }
            // to add pivot content
            bool isColSpanNotAvail = ((stLen) > 0) ? (columnCount - engineProp.PivotCount.ColumnCount) > 1 : false;
            // k runs from headerRows to stLen + headerRows - 1, so k - headerRows covers every
            // matrix index. isColSpanNotAvail is true when the matrix has more than one column
            // beyond PivotCount.ColumnCount (e.g. 10 against 8), and it only matters for drilled
            // cells in CSV output.
            for (int k = headerRows; k < stLen + headerRows; k++)
            {
                int colCnt = 0;
                Matrix<AxisSet> axisSet = st[k - headerRows];
                if (axisSet != null && axisSet.Count() > 0)
                {
                    // rowCnt is the 1-based sheet row and advances only for non-null, non-empty
                    // matrix rows, so null rows leave no blank line in the sheet.
                    rowCnt = rowCnt + 1;
                    // Overwritten on every row; after the loop it holds the last non-empty row's
                    // cell count, which decides how many columns get a width.
                    cellCnt = axisSet.Count();
                    for (int l = 0; l < cellCnt; l++)
                    {

                        // Advanced for every matrix cell, including null and skipped ones, so
                        // sheet columns stay aligned with matrix positions.
                        colCnt = colCnt + 1;

                        AxisSet pivotCell = axisSet[l];
                        if (pivotCell != null)
                        {
                            bool hasCustomText = false;
                            bool noFormattedTextFound = string.IsNullOrEmpty(pivotCell.FormattedText);
                            // Cells with Level -1 and RowSpan 0 are not written, unless their text
                            // is "Grand Total"; they keep whatever an earlier merge placed over
                            // them.
                            if ((pivotCell.Level != -1 || pivotCell.RowSpan != 0 || pivotCell.FormattedText == "Grand Total"))
                            {
                                object formattedtext = pivotCell.FormattedText;
                                if (pivotCell.Type != null)
                                {
                                    string t;
                                    // The "grand sum" label is replaced entirely by the locale's
                                    // GrandTotal text, falling back to "Grand Total" when the key
                                    // is absent.
                                    if (pivotCell.Type.Equals("grand sum", StringComparison.Ordinal))
                                    {
                                        formattedtext = locale.TryGetValue("GrandTotal", out t) ? t : "Grand Total";
                                    }
                                    else if (pivotCell.Type.Equals("sum", StringComparison.Ordinal) && ((pivotCell.Axis == "row" && pivotCell.MemberType != 3) || pivotCell.Axis == "column"))
                                    {
                                        // For subtotal headers only the word "Total" is swapped,
                                        // so "Q1 Total" keeps its "Q1 " prefix; row cells with
                                        // MemberType 3 keep their text unchanged.
                                        string t1;
                                        formattedtext = pivotCell.FormattedText.Replace("Total", locale.TryGetValue("Total", out t1) ? t1 : "Total", StringComparison.Ordinal);
                                    }
                                }
                                else if (pivotCell.Axis.Equals("value", StringComparison.Ordinal))
                                {

                                    // Text is written instead of a number when there is neither a
                                    // value nor text (empty cell), when exporting CSV, when only
                                    // text exists, or when the value is 0 but the formatted text
                                    // differs from "0" (e.g. a dash). Otherwise the raw number is
                                    // written so the sheet's number format can apply.
                                    if ((!pivotCell.Value.HasValue & noFormattedTextFound) || isCSVExport || (!pivotCell.Value.HasValue && !noFormattedTextFound ||
                                        (pivotCell.Value.GetValueOrDefault() == 0d && pivotCell.FormattedText != PivotUtils.ConvertToString(pivotCell.Value.GetValueOrDefault()))))
                                    {
                                        hasCustomText = true;
                                        formattedtext = (!pivotCell.Value.HasValue & noFormattedTextFound) ? string.Empty : pivotCell.FormattedText;
                                    }
                                    else
                                    {
                                        hasCustomText = false;
                                        formattedtext = pivotCell.Value;
                                    }
                                }
                                // In CSV output, drilled row cells with RowSpan 0 and column cells
                                // with ColSpan 0 are blanked, so the label is printed only in the
                                // cell that starts the span.
                                if ((isCSVExport && isColSpanNotAvail && pivotCell.IsDrilled))
                                {
                                    if((pivotCell.Axis == "row" && pivotCell.RowSpan == 0) || (pivotCell.Axis == "column" && pivotCell.ColSpan == 0))
                                    {
                                        formattedtext = "";
                                    }
                                }
                                // Numeric value cells go through Value, which lets XlsIO store a
                                // number; everything else goes through Text and is kept literally.
                                if (pivotCell.Axis.Equals("value", StringComparison.Ordinal) && !hasCustomText)
                                    {

                                        workSheet.Range[rowCnt, colCnt].Value = PivotUtils.ConvertToString(formattedtext);
                                    }
                                    else
                                    {

                                        workSheet.Range[rowCnt, colCnt].Text = PivotUtils.ConvertToString(formattedtext);
                                    }
                                
                                // The top-left cell is kept before merging; styles and callbacks
                                // are applied to it.
                                copycell = workSheet.Range[rowCnt, colCnt];
                                // RowSpan -1 or 0 and ColSpan 0 all mean a single cell. For
                                // example, ColSpan 3 at row 4, column 2 merges row 4, columns 2 to
                                // 4.
                                int rowSpan = pivotCell.RowSpan == -1 || pivotCell.RowSpan == 0 ? 1 : PivotUtils.ConvertToInt32(pivotCell.RowSpan);
                                int colSpan = pivotCell.ColSpan == 0 ? 1 : pivotCell.ColSpan;
                                // Only cells with a positive ColSpan and column-axis cells are
                                // merged; a row or value cell with ColSpan 0 stays unmerged even
                                // when its RowSpan is above 1.
                                if (pivotCell.ColSpan > 0 || pivotCell.Axis == "column")
                                {

                                    workSheet.Range[rowCnt, colCnt, rowCnt + rowSpan - 1, colCnt + colSpan - 1].Merge();
                                }
                                // The callbacks receive k and l, the matrix position shifted by
                                // headerRows, not the sheet coordinates.
                                this.ApplyCellStyle(copycell, pivotCell, fieldObj, engineProp.FieldList, formats, rexExpression, locale, isCSVExport, noFormattedTextFound, exportEvents, k, l, ref maxLevel, hasCustomText);
                            }
                        }
                        else
                        {
                            // Null matrix cells are written as empty so the sheet keeps its column
                            // layout.
                            copycell = workSheet.Range[rowCnt, colCnt];
                            copycell.Value = string.Empty;
                            if (k == headerRows)
                            {
                                if (l == 0)
                                {
                                    // The first null cell of the first pivot row becomes the
                                    // top-left corner block. For example, columsLbl 2 and
                                    // columnCount 6 with 4 column headers merge 2 rows by 2
                                    // columns; a columsLbl of 0 or less still yields one row.
                                    int lastRow = ((columsLbl > 0) ? columsLbl : 1);
                                    int nextCol = columnCount - engineProp.PivotCount.ColumnHeadersCount;
                                    workSheet.Range[rowCnt, colCnt, rowCnt + lastRow - 1, colCnt + nextCol - 1].Merge();
                                }
                                // Only null cells in the first pivot row get borders; null cells
                                // further down stay unstyled.
                                if (this.isStyleIncluded)
                                {
                                    copycell.CellStyle.Borders.Color = ExcelKnownColors.Black;
                                    copycell.CellStyle.Borders.LineStyle = ExcelLineStyle.Thin;
                                    copycell.Borders[ExcelBordersIndex.DiagonalDown].ShowDiagonalLine = false;
                                    copycell.Borders[ExcelBordersIndex.DiagonalUp].ShowDiagonalLine = false;
                                }
                            }
                            // Every null cell raises the header callback, whichever row it is in.
                            TriggerExcelHeaderQueryCellInfoEvent(exportEvents, copycell, k, l);
                        }
                    }
                }
            }
            // to add footer content.
            if (excelExportProperties?.Footer != null)
            {
                // The footer starts right after the last pivot row; its returned row count is not
                // used.
                ApplyHeaderOrFooterToWorksheet(workSheet, excelExportProperties.Footer.Rows, excelExportProperties.Footer.FooterRows, rowCnt);
            }
			// Apply column width
			for (int i = 1; i <= cellCnt; i++)
			{
				// Every column up to the last row's cell count gets a fixed 100 px width.
				workSheet.SetColumnWidthInPixels(i, 100);
			}
			// Extra width for rowSelection
			if (maxLevel > 0)
			{
				// The first column gains 20 px per level of the deepest row member, e.g. maxLevel
				// 3 gives 160 px.
				workSheet.SetColumnWidthInPixels(1, 100 + (maxLevel * 20));
			}
        }

        /// <summary>
        /// Public switch, true by default. When false, fonts, fills, alignment and borders are
        /// skipped, but values, merges, number formats and indents are still written.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool isStyleIncluded = true;

        /// <summary>
        /// Raises ExcelHeaderQueryCellInfo with the cell already written and styled, so a handler
        /// can override its style or content; it does nothing when the events object or the handler
        /// is null.
        /// </summary>
        private static void TriggerExcelHeaderQueryCellInfoEvent(PivotViewEvents exportEvents, IRange currentCell, int rowCnt, int colCnt)
        {
            Action<ExcelHeaderQueryCellInfoEventArgs> customEvent = exportEvents?.ExcelHeaderQueryCellInfo;
            if (customEvent != null)
            {
                ExcelHeaderQueryCellInfoEventArgs args = new ExcelHeaderQueryCellInfoEventArgs
                {
                    Style = currentCell.CellStyle,
                    Cell = currentCell,
                    RowIndex = rowCnt,
                    ColumnIndex = colCnt,
                };
                customEvent(args);
            }
        }

        /// <summary>
        /// hasCustomText is a copy, so changes made here do not reach the caller; maxLevel is
        /// passed by ref so the deepest row level builds up across all cells.
        /// </summary>
        private void ApplyCellStyle(IRange currentCell, AxisSet pivotCell, Dictionary<string, FormatSettings> formatFields, Dictionary<string, Field> fieldList, char[] formats, Regex rexExpression, Dictionary<string, string> locale, bool isCSVExport, bool noFormattedTextFound, PivotViewEvents exportEvents, int rowCnt, int colCnt, ref int maxLevel, bool hasCustomText)
        {
            if (this.isStyleIncluded)
            {
                if (pivotCell.Style != null)
                {

                    // Substring(1) drops the leading character (expected to be '#'). A hex
                    // remainder is parsed as an HTML colour with alpha discarded; otherwise the
                    // whole string must be an ExcelKnownColors name, or Enum.Parse throws. An
                    // empty string makes Substring throw.
                    if (PivotUtils.IsHex(pivotCell.Style.BackgroundColor.Substring(1)))
                    {
                        Syncfusion.Drawing.Color backcolor = ColorTranslator.FromHtml(pivotCell.Style.BackgroundColor);
                        (currentCell.CellStyle).Color = Syncfusion.Drawing.Color.FromArgb(backcolor.R, backcolor.G, backcolor.B);
                    }
                    else
                    {
                        (currentCell.CellStyle).ColorIndex = (ExcelKnownColors)Enum.Parse(typeof(ExcelKnownColors), pivotCell.Style.BackgroundColor);
                    }
                    // Font colour follows the same hex-or-name rule. The font size that follows
                    // keeps only the text before "px", so "12px" becomes 12.
                    if (PivotUtils.IsHex(pivotCell.Style.Color.Substring(1)))
                    {
                        Syncfusion.Drawing.Color forecolor = ColorTranslator.FromHtml(pivotCell.Style.Color);
                        (currentCell.CellStyle).Font.RGBColor = Syncfusion.Drawing.Color.FromArgb(forecolor.R, forecolor.G, forecolor.B);
                    }
                    else
                    {

                        (currentCell.CellStyle).Font.Color = (ExcelKnownColors)Enum.Parse(typeof(ExcelKnownColors), pivotCell.Style.Color);
                    }

                    (currentCell.CellStyle).Font.FontName = pivotCell.Style.FontFamily;
                    (currentCell.CellStyle).Font.Size = PivotUtils.ConvertToInt32(pivotCell.Style.FontSize.Split("px", StringSplitOptions.None)[0]);
                }
                else
                {
                    (currentCell.CellStyle).Font.Color = ExcelKnownColors.Black;
                    (currentCell.CellStyle).Font.FontName = "Calibri";
                    (currentCell.CellStyle).Font.Size = 10d;
                }
            }
            // Value cells use ActualText, which must be a non-null string here, as the key into
            // the field format settings.
            if (pivotCell.Axis.Equals("value", StringComparison.Ordinal))
            {
                var actualText = pivotCell.ActualText as string;
                var hasFormat = formatFields.TryGetValue(actualText, out FormatSettings format);
                // A percentage summary without a format of its own shows as "P" in the grid.
                if (!hasFormat && fieldList?.TryGetValue(actualText, out Field field) == true && field.AggregateType?.StartsWith("PercentageOf", StringComparison.Ordinal) == true)
                {
                    hasFormat = true;
                    format = new FormatSettings { Format = "P" };
                }
                // A zero value that has both a format and text is checked by formatting 0 with
                // that format: if the result matches the shown text, the number is kept so Excel
                // formats it; otherwise the shown text is written as is.
                if (pivotCell.Value == 0 && pivotCell.Value != null && hasFormat && !noFormattedTextFound && !isCSVExport)
                {
                    if (Intl.GetNumericFormat(Convert.ToDouble(pivotCell.Value, CultureInfo.InvariantCulture), format.Format, format) == pivotCell.FormattedText)
                    {
                        hasCustomText = false;
                        currentCell.Value = (PivotUtils.ConvertToString(pivotCell.Value));
                    }
                    else
                    {
                        hasCustomText = true;
                        currentCell.Value = (pivotCell.FormattedText);
                    }
                }
                // A value cell with no formatted text always ends up blank, overriding the zero
                // handling above.
                if (noFormattedTextFound)
                {
                    hasCustomText = true;
                    currentCell.Value = string.Empty;
                }
                // The number format is applied only to cells that still hold a plain number. For
                // example, "#,##0.00" contains no N/P/C letter and is used as is, while "N2" is
                // converted using the culture from Intl.GetFormatCulture.
                if (hasFormat && !hasCustomText)
                {
                    (currentCell.CellStyle).NumberFormat = format.Format.IndexOfAny(formats) == -1 ? format.Format : PivotUtils.GetNumberFormat(format.Format, currentCell, Intl.GetFormatCulture(format), rexExpression);
                }
                // Value cells are right-aligned, not bold, and wrapped.
                if (this.isStyleIncluded)
                {
                    (currentCell.CellStyle).HorizontalAlignment = ExcelHAlign.HAlignRight;
                    (currentCell.CellStyle).Font.Bold = false;
                    (currentCell.CellStyle).WrapText = true;
                }
            }
            else
            {
                // Header and row-label cells are bold, vertically centred and wrapped.
                if (this.isStyleIncluded)
                {
                    (currentCell.CellStyle).Font.Bold = true;
                    (currentCell.CellStyle).VerticalAlignment = ExcelVAlign.VAlignCenter;
                    (currentCell.CellStyle).WrapText = true;
                }
                (currentCell.CellStyle).IndentLevel = colCnt == 0 ? pivotCell.Level * 10 : 0;
                // Column-0 cells first get an indent of Level × 10; row-axis cells in column 0
                // replace it with Level × 2 and are left-aligned.
                if (pivotCell.Axis.Equals("row", StringComparison.Ordinal) && colCnt == 0)
                {
                    (currentCell.CellStyle).IndentLevel = pivotCell.Level * 2;
                    // Tracks the deepest row level, which UpdateWorkSheet uses to widen the first
                    // column.
                    maxLevel = pivotCell.Level > maxLevel ? pivotCell.Level : maxLevel;
                    if (this.isStyleIncluded)
                    {
                        (currentCell.CellStyle).HorizontalAlignment = ExcelHAlign.HAlignLeft;
                    }
                }
                else if (pivotCell.Axis.Equals("value", StringComparison.Ordinal))
                {
                    if (this.isStyleIncluded)
                    {
                        (currentCell.CellStyle).HorizontalAlignment = ExcelHAlign.HAlignRight;
                    }

                }
            }
            // Thin black borders on all sides, with diagonal lines explicitly turned off.
            if (this.isStyleIncluded)
            {
                (currentCell.CellStyle).Borders.Color = ExcelKnownColors.Black;
                (currentCell.CellStyle).Borders.LineStyle = ExcelLineStyle.Thin;
                currentCell.Borders[ExcelBordersIndex.DiagonalDown].ShowDiagonalLine = false;
                currentCell.Borders[ExcelBordersIndex.DiagonalUp].ShowDiagonalLine = false;
            }
            // Column-header cells raise the header callback; all other cells raise
            // ExcelQueryCellInfo with the cell's final value, so a handler sees exactly what was
            // written.
            if (!pivotCell.Axis.Equals("column", StringComparison.Ordinal))
            {
                Action<ExcelQueryCellInfoEventArgs> customEvent = exportEvents?.ExcelQueryCellInfo;
                if (customEvent != null)
                {
                    ExcelQueryCellInfoEventArgs args = new ExcelQueryCellInfoEventArgs
                    {
                        Style = currentCell.CellStyle,
                        ColumnIndex = colCnt,
                        RowIndex = rowCnt,
                        Value = currentCell.Value,
                        Cell = currentCell,
                    };
                    customEvent(args);
                }
            }
            else
            {
                TriggerExcelHeaderQueryCellInfoEvent(exportEvents, currentCell, rowCnt, colCnt);
            }
        }
        /// <summary>
        /// Writes up to totalRows rows after row actualrCnt and returns the last row position
        /// reached. A non-zero ExcelRow.Index is a 1-based offset from the start row: a larger
        /// offset jumps forward, and one at or behind the current row skips that row. Rows beyond
        /// rows.Count are left blank but still counted, so HeaderRows 3 with one row defined
        /// returns 3.
        /// </summary>
        private static int ApplyHeaderOrFooterToWorksheet(IWorksheet workSheet, List<ExcelRow> rows, int totalRows, int actualrCnt)
        {
            var previousActualrCnt = actualrCnt;
            for (int r = 0; r < totalRows; r++)
            {
                actualrCnt = actualrCnt + 1;
                int actualCcnt = 0;
                int cLen = 0;
                // excel exported rows
                if (rows.Count > r)
                {
                    var excelRow = rows[r];
                    if (excelRow.Index != 0)
                    {
                        // skip the already updated rows
                        if ((excelRow.Index + previousActualrCnt) != actualrCnt)
                        {
                            // skip the already updated or intentionally reserved rows
                            if((excelRow.Index + previousActualrCnt) <= actualrCnt)
                            {
                                // A skipped row still uses up one of totalRows, and the row
                                // counter stays advanced.
                                continue;
                            }
                            else
                            {
                                actualrCnt = excelRow.Index + previousActualrCnt;
                            }
                        }
                    }
                    // excel exported columns
                    cLen = excelRow?.Cells != null ? excelRow.Cells.Count : 0;
                    if (cLen > 0)
                    {
                        // The column counter moves one step per cell and jumps forward to a larger
                        // cell Index; a smaller Index is ignored. After a merge it also skips the
                        // span, so a ColSpan 2 cell in column 1 puts the next cell in column 3.
                        for (int l = 0; l < rows[r].Cells.Count; l++)
                        {
                            actualCcnt = actualCcnt + 1;
                            if ((excelRow?.Cells[l]?.Index) > actualCcnt)
                            {
                                actualCcnt = excelRow.Cells[l].Index;
                            }
                            ExcelCell propCell = excelRow?.Cells[l];
                            var currentCell = workSheet.Range[actualrCnt, actualCcnt];
                            int rowSpan = (propCell.RowSpan == -1 || propCell.RowSpan == 0) ? 1 : PivotUtils.ConvertToInt32(propCell.RowSpan);
                            int colSpan = (propCell.ColSpan == 0) ? 1 : propCell.ColSpan;
                            workSheet.Range[actualrCnt, actualCcnt, actualrCnt + rowSpan - 1, actualCcnt + colSpan - 1].Merge();
                            // Image cells carry base64 picture data in Value instead of text and
                            // get no text styling.
                            if(propCell.Style != null && propCell.Style.Type == "image")
                            {
                                addImage(workSheet, propCell, actualrCnt, actualCcnt);
                            } else
                            {
                                SetCellStyle(currentCell, propCell);
                            }
                            actualCcnt = actualCcnt + ((propCell.ColSpan != 0) ? propCell.ColSpan - 1 : 0);
                        }
                    }
                }
            }
            return actualrCnt;
        }
        /// <summary>
        /// Decodes the base64 Value (Convert.FromBase64String throws FormatException on invalid
        /// input) and places the picture at the cell. Its size is ColSpan times the start column's
        /// width and RowSpan times the start row's height, with 0 treated as 1. A null Value adds
        /// nothing.
        /// </summary>
        private static void addImage(IWorksheet workSheet, ExcelCell cellObj, int rIndex, int cIndex)
        {

            if (cellObj.Value != null)
            {
                using (var fileStream = new MemoryStream(Convert.FromBase64String(cellObj.Value.ToString())))
                {
                    var image = workSheet.Pictures.AddPicture(rIndex, cIndex, fileStream);
                    image.Width = (int)Math.Floor((cellObj.ColSpan == 0 ? 1 : cellObj.ColSpan) * workSheet.GetColumnWidth(cIndex));
                    image.Height = (int)Math.Floor((cellObj.RowSpan == 0 ? 1 : cellObj.RowSpan) * workSheet.GetRowHeight(rIndex));
                }
            }
        }
        /// <summary>
        /// Writes the cell text and applies the optional style. When a hyperlink is given, the
        /// value becomes anchor markup text that uses DisplayText, or the Target when DisplayText
        /// is empty, in place of the plain value.
        /// </summary>
        private static void SetCellStyle(IRange currentCell, ExcelCell propCell)
        {
            currentCell.Value = PivotUtils.ConvertToString(propCell.Value);
            if (propCell.Hyperlink != null)
            {
                currentCell.Value = "<a href=" + propCell.Hyperlink.Target + ">" + ((!string.IsNullOrEmpty(propCell.Hyperlink.DisplayText)) ? propCell.Hyperlink.DisplayText : propCell.Hyperlink.Target) + " </a>";
            }
            if (propCell.Style != null)
            {
                // An empty font colour falls back to black. Otherwise it follows the same
                // hex-or-known-name rule as pivot cells, where an unknown name throws.
                if (!((string.IsNullOrEmpty(propCell.Style.FontColor))))
                {
                    if (PivotUtils.IsHex(propCell.Style.FontColor.Substring(1)))
                    {
                        Syncfusion.Drawing.Color forecolor = ColorTranslator.FromHtml(propCell.Style.FontColor);
                        (currentCell.CellStyle).Font.RGBColor = Syncfusion.Drawing.Color.FromArgb(forecolor.R, forecolor.G, forecolor.B);
                    }
                    else
                    {
                        (currentCell.CellStyle).Font.Color = (ExcelKnownColors)Enum.Parse(typeof(ExcelKnownColors), propCell.Style.FontColor);
                    }
                }
                else
                {
                    (currentCell.CellStyle).Font.Color = ExcelKnownColors.Black;
                }
                (currentCell.CellStyle).Font.Size = (propCell.Style.FontSize > 0) ? ((int)propCell.Style.FontSize) : 10;
                (currentCell.CellStyle).Font.FontName = (propCell.Style.FontName != null) ? propCell.Style.FontName.ToString() : "Calibri";
                // HAlign 0 leaves alignment untouched; a name that matches no case also leaves it
                // unchanged.
                if (propCell.Style.HAlign != 0)
                {
                    switch (propCell.Style.HAlign.ToString())
                    {
                        case "Left":
                            currentCell.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                            break;
                        case "Right":
                            currentCell.HorizontalAlignment = ExcelHAlign.HAlignRight;
                            break;
                        case "Center":
                            currentCell.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            break;
                        case "Fill":
                            currentCell.HorizontalAlignment = ExcelHAlign.HAlignFill;
                            break;
                    }
                }
                // Top is treated as the default and not applied; the other listed names map to the
                // matching XlsIO vertical alignment.
                if (propCell.Style.VAlign != ExcelVerticalAlign.Top)
                {
                    switch (propCell.Style.VAlign.ToString())
                    {
                        case "Bottom":
                            currentCell.VerticalAlignment = ExcelVAlign.VAlignBottom;
                            break;
                        case "Top":
                            currentCell.VerticalAlignment = ExcelVAlign.VAlignTop;
                            break;
                        case "Center":
                            currentCell.VerticalAlignment = ExcelVAlign.VAlignCenter;
                            break;
                        case "Justify":
                            currentCell.VerticalAlignment = ExcelVAlign.VAlignJustify;
                            break;
                    }
                }
                // The back colour is always parsed as an HTML colour, and its alpha is discarded.
                if (!string.IsNullOrEmpty(propCell.Style.BackColor))
                {
                    Syncfusion.Drawing.Color backcolor = ColorTranslator.FromHtml(propCell.Style.BackColor);
                    (currentCell.CellStyle).Color = Syncfusion.Drawing.Color.FromArgb(backcolor.R, backcolor.G, backcolor.B);
                }
                (currentCell.CellStyle).Font.Bold = propCell.Style.Bold;
                (currentCell.CellStyle).Font.Underline = propCell.Style.Underline ? ExcelUnderline.Single : ExcelUnderline.None;
                (currentCell.CellStyle).Font.Italic = propCell.Style.Italic;
                (currentCell.CellStyle).WrapText = propCell.Style.WrapText;
                (currentCell.CellStyle).IndentLevel = propCell.Style.Indent;
            }
        }
        /// <summary>
        /// Maps an alignment name to its XlsIO value; any unmatched name gives HAlignGeneral.
        /// </summary>
        private static ExcelHAlign GetAlingment(string alingConst)
        {
            switch (alingConst)
            {
                case "Left":
                    return ExcelHAlign.HAlignLeft;
                case "Right":
                    return ExcelHAlign.HAlignRight;
                case "Center":
                    return ExcelHAlign.HAlignCenter;
                case "Fill":
                    return ExcelHAlign.HAlignFill;
                default:
                    return ExcelHAlign.HAlignGeneral;
            }
        }
        /// <summary>
        /// Returns the input unchanged when it contains '#' followed by six hex digits. Otherwise
        /// it resolves a named colour and formats its ARGB integer as hex with at least six digits,
        /// so an opaque colour such as "Red" yields eight digits, "ffff0000".
        /// </summary>
        private static string GetHexValueFromColor(string ColorName)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"[#]([0-9]|[a-f]|[A-F]){6}\b");
            if (r.IsMatch(ColorName))
            {
                return ColorName;
            }
            var intValue = Syncfusion.Drawing.Color.FromName(ColorName).ToArgb();
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:x6}", intValue);
        }

        /// <summary>
        /// 	It exports the .NET Core pivot table  into excel.
        /// </summary>
        /// <param name="exportType">It represents type csv or excel.</param>
        /// <param name="engineProp">It represents data source engine.</param>
        /// <param name="exportEvents">It represents PivotView events.</param>
        /// <param name="excelExportProperties">It represents the optional properties such as header or footer details to be exnported.</param>
        public ActionResult ExportToExcel(string exportType, EngineProperties engineProp, PivotViewEvents exportEvents = null, ExcelExportProperties excelExportProperties = null)
        {
            // One engine and a one-sheet xlsx workbook are created per call.
            ExcelEngine excelEngine = new ExcelEngine();
            excelEngine.ThrowNotSavedOnDestroy = true;
            IApplication application = excelEngine.Excel;
            //Setting default version
            application.DefaultVersion = ExcelVersion.Xlsx;
            // Creates a new Excel workbook and a sheet
            IWorkbook workbook = application.Workbooks.Create(1);
            IWorksheet sheet = workbook.Worksheets[0];
            // Falls back to "default" when no file name is given.
            string fileName = !string.IsNullOrEmpty(excelExportProperties?.FileName) ? excelExportProperties.FileName : "default";
            this.UpdateWorkSheet(exportType, engineProp, sheet, exportEvents, excelExportProperties);
            MemoryStream stream = new MemoryStream();
            if (isCSVExport)
            {
               // The comma argument saves the sheet as comma-separated text instead of xlsx.
               workbook.SaveAs(stream, ",");
            }
            else
            {
                workbook.SaveAs(stream);
            }
            // Rewinds the stream so the download is read from the first byte.
            stream.Position = 0;
            string contentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            FileStreamResult fileStreamResult = new FileStreamResult(stream, contentType);
            // Everything from the first dot on is dropped, so "sales.q1.xlsx" becomes "sales" plus
            // the chosen extension.
            fileStreamResult.FileDownloadName = fileName.Split('.')[0] + (isCSVExport ? ".csv" : ".xlsx");
            return fileStreamResult;
        }

    }
}
