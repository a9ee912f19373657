// Stand-in helper: the 97-2003 (.xls) format through NPOI's HSSF workbook. The data is handed
// across between the stand-in's ClosedXML workbook and an HSSF workbook: sheets (name, order),
// cell values, formulas, number formats, cell styles (font name, size, bold, italic, underline,
// strikethrough and colour, fill, borders, alignment, wrap), merged cells, column widths and row heights.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Syncfusion.XlsIO.Implementation
{
    /// <summary>
    /// Copies a workbook between ClosedXML and NPOI's HSSF model in both directions, carrying only
    /// the sheet, cell, style, merge, size and active-tab data that each method copies explicitly.
    /// Write creates every HSSF sheet first. It then copies each used cell's formula and cached
    /// value, and gives the cell a style from a cache keyed by a string of every copied style
    /// property, so equal styles share one HSSF style. Colours are matched against the HSSF
    /// palette; a missing colour overwrites palette entries from 0x3F downward, and once index 8
    /// has been used, the nearest existing colour is taken instead. Read walks the rows and cells
    /// back into a new ClosedXML workbook: formula cells get only their formula, and column widths
    /// are read only up to the last used column.
    /// </summary>
    internal static class XlsFile
    {
        /// <summary>Writes the workbook as an .xls file.</summary>
        internal static void Write(XLWorkbook book, Stream stream)
        {
            var xls = new HSSFWorkbook();
            var worksheets = book.Worksheets.OrderBy(s => s.Position).ToList();
            // Every sheet exists before any formula is parsed, as a formula may name a later one.
            foreach (IXLWorksheet worksheet in worksheets)
            {
                xls.CreateSheet(worksheet.Name);
            }
            var styles = new Dictionary<string, ICellStyle>();
            var palette = xls.GetCustomPalette();
            short nextColor = 0x3F;
            short ColorIndex(XLColor color)
            {
                var rgb = color.Color;
                var found = palette.FindColor(rgb.R, rgb.G, rgb.B);
                if (found != null)
                {
                    return found.Indexed;
                }
                // A colour the palette lacks takes a palette entry while there are any left.
                if (nextColor < 8)
                {
                    return palette.FindSimilarColor(rgb.R, rgb.G, rgb.B).Indexed;
                }
                palette.SetColorAtIndex(nextColor, rgb.R, rgb.G, rgb.B);
                return nextColor--;
            }
            ICellStyle StyleOf(IXLStyle style)
            {
                string key = string.Join("|", style.Font.FontName, style.Font.FontSize, style.Font.Bold, style.Font.Italic, style.Font.Underline, style.Font.Strikethrough, Key(style.Font.FontColor),
                    style.Fill.PatternType, Key(style.Fill.BackgroundColor), style.Alignment.Horizontal, style.Alignment.Vertical, style.Alignment.WrapText,
                    style.NumberFormat.NumberFormatId, style.NumberFormat.Format,
                    style.Border.LeftBorder, Key(style.Border.LeftBorderColor), style.Border.RightBorder, Key(style.Border.RightBorderColor),
                    style.Border.TopBorder, Key(style.Border.TopBorderColor), style.Border.BottomBorder, Key(style.Border.BottomBorderColor));
                if (styles.TryGetValue(key, out var made))
                {
                    return made;
                }
                var font = (HSSFFont)xls.CreateFont();
                font.FontName = style.Font.FontName;
                font.FontHeightInPoints = style.Font.FontSize;
                font.IsBold = style.Font.Bold;
                font.IsItalic = style.Font.Italic;
                font.IsStrikeout = style.Font.Strikethrough;
                font.Underline = Enum.Parse<FontUnderlineType>(style.Font.Underline.ToString());
                if (KnownColors.HasRgb(style.Font.FontColor))
                {
                    font.Color = ColorIndex(style.Font.FontColor);
                }
                var cellStyle = xls.CreateCellStyle();
                cellStyle.SetFont(font);
                if (style.Fill.PatternType == XLFillPatternValues.Solid && KnownColors.HasRgb(style.Fill.BackgroundColor))
                {
                    cellStyle.FillPattern = FillPattern.SolidForeground;
                    cellStyle.FillForegroundColor = ColorIndex(style.Fill.BackgroundColor);
                }
                cellStyle.Alignment = Enum.Parse<HorizontalAlignment>(style.Alignment.Horizontal.ToString().Replace("CenterContinuous", "CenterSelection", StringComparison.Ordinal));
                cellStyle.VerticalAlignment = Enum.Parse<VerticalAlignment>(style.Alignment.Vertical.ToString());
                cellStyle.WrapText = style.Alignment.WrapText;
                cellStyle.DataFormat = string.IsNullOrEmpty(style.NumberFormat.Format) ? (short)style.NumberFormat.NumberFormatId : xls.CreateDataFormat().GetFormat(style.NumberFormat.Format);
                cellStyle.BorderLeft = Border(style.Border.LeftBorder);
                cellStyle.BorderRight = Border(style.Border.RightBorder);
                cellStyle.BorderTop = Border(style.Border.TopBorder);
                cellStyle.BorderBottom = Border(style.Border.BottomBorder);
                if (KnownColors.HasRgb(style.Border.LeftBorderColor)) cellStyle.LeftBorderColor = ColorIndex(style.Border.LeftBorderColor);
                if (KnownColors.HasRgb(style.Border.RightBorderColor)) cellStyle.RightBorderColor = ColorIndex(style.Border.RightBorderColor);
                if (KnownColors.HasRgb(style.Border.TopBorderColor)) cellStyle.TopBorderColor = ColorIndex(style.Border.TopBorderColor);
                if (KnownColors.HasRgb(style.Border.BottomBorderColor)) cellStyle.BottomBorderColor = ColorIndex(style.Border.BottomBorderColor);
                styles[key] = cellStyle;
                return cellStyle;
            }

            for (int index = 0; index < worksheets.Count; index++)
            {
                IXLWorksheet worksheet = worksheets[index];
                var sheet = xls.GetSheetAt(index);
                foreach (IXLCell source in worksheet.CellsUsed(XLCellsUsedOptions.All))
                {
                    var row = sheet.GetRow(source.Address.RowNumber - 1) ?? sheet.CreateRow(source.Address.RowNumber - 1);
                    var cell = row.CreateCell(source.Address.ColumnNumber - 1);
                    if (source.HasFormula)
                    {
                        cell.SetCellFormula(source.FormulaA1);
                    }
                    // A formula cell keeps its computed value as its cached result.
                    XLCellValue value = source.CachedValue;
                    if (value.IsNumber) cell.SetCellValue(value.GetNumber());
                    else if (value.IsDateTime) cell.SetCellValue(value.GetDateTime().ToOADate());
                    else if (value.IsTimeSpan) cell.SetCellValue(value.GetTimeSpan().TotalDays);
                    else if (value.IsBoolean) cell.SetCellValue(value.GetBoolean());
                    else if (value.IsText && value.GetText().Length > 0) cell.SetCellValue(value.GetText());
                    cell.CellStyle = StyleOf(source.Style);
                }
                foreach (IXLRange merged in worksheet.MergedRanges)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(merged.FirstRow().RowNumber() - 1, merged.LastRow().RowNumber() - 1, merged.FirstColumn().ColumnNumber() - 1, merged.LastColumn().ColumnNumber() - 1));
                }
                foreach (IXLColumn column in worksheet.Columns())
                {
                    sheet.SetColumnWidth(column.ColumnNumber() - 1, (int)Math.Round(column.Width * 256));
                }
                foreach (IXLRow row in worksheet.Rows().Where(r => r.Height != worksheet.RowHeight))
                {
                    (sheet.GetRow(row.RowNumber() - 1) ?? sheet.CreateRow(row.RowNumber() - 1)).HeightInPoints = (float)row.Height;
                }
                if (worksheet.TabActive)
                {
                    xls.SetActiveSheet(index);
                    xls.SetSelectedTab(index);
                }
            }
            xls.Write(stream, true);
        }

        /// <summary>The ClosedXML workbook holding what the .xls workbook holds.</summary>
        internal static XLWorkbook Read(HSSFWorkbook xls)
        {
            var book = new XLWorkbook();
            var palette = xls.GetCustomPalette();
            XLColor ColorAt(short index)
            {
                byte[] rgb = palette.GetColor(index)?.GetTriplet();
                return rgb == null || index == HSSFColor.Automatic.Index ? null : XLColor.FromArgb(rgb[0], rgb[1], rgb[2]);
            }
            for (int index = 0; index < xls.NumberOfSheets; index++)
            {
                var sheet = xls.GetSheetAt(index);
                var worksheet = book.AddWorksheet(sheet.SheetName);
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    var row = sheet.GetRow(r);
                    if (row == null)
                    {
                        continue;
                    }
                    if (row.Height != sheet.DefaultRowHeight)
                    {
                        worksheet.Row(r + 1).Height = row.HeightInPoints;
                    }
                    foreach (ICell cell in row.Cells)
                    {
                        var target = worksheet.Cell(r + 1, cell.ColumnIndex + 1);
                        switch (cell.CellType)
                        {
                            case CellType.Formula:
                                target.FormulaA1 = cell.CellFormula;
                                break;
                            case CellType.Numeric:
                                target.Value = cell.NumericCellValue;
                                break;
                            case CellType.String:
                                target.Value = cell.StringCellValue;
                                break;
                            case CellType.Boolean:
                                target.Value = cell.BooleanCellValue;
                                break;
                        }
                        var cellStyle = cell.CellStyle;
                        var font = (HSSFFont)cellStyle.GetFont(xls);
                        var style = target.Style;
                        style.Font.FontName = font.FontName;
                        style.Font.FontSize = font.FontHeightInPoints;
                        style.Font.Bold = font.IsBold;
                        style.Font.Italic = font.IsItalic;
                        style.Font.Strikethrough = font.IsStrikeout;
                        style.Font.Underline = Enum.Parse<XLFontUnderlineValues>(font.Underline.ToString());
                        if (ColorAt(font.Color) is XLColor fontColor)
                        {
                            style.Font.FontColor = fontColor;
                        }
                        if (cellStyle.FillPattern == FillPattern.SolidForeground && ColorAt(cellStyle.FillForegroundColor) is XLColor fill)
                        {
                            style.Fill.BackgroundColor = fill;
                        }
                        style.Alignment.Horizontal = Enum.Parse<XLAlignmentHorizontalValues>(cellStyle.Alignment.ToString().Replace("CenterSelection", "CenterContinuous", StringComparison.Ordinal));
                        style.Alignment.Vertical = Enum.Parse<XLAlignmentVerticalValues>(cellStyle.VerticalAlignment.ToString());
                        style.Alignment.WrapText = cellStyle.WrapText;
                        style.NumberFormat.Format = cellStyle.GetDataFormatString();
                        style.Border.LeftBorder = Border(cellStyle.BorderLeft);
                        style.Border.RightBorder = Border(cellStyle.BorderRight);
                        style.Border.TopBorder = Border(cellStyle.BorderTop);
                        style.Border.BottomBorder = Border(cellStyle.BorderBottom);
                        if (ColorAt(cellStyle.LeftBorderColor) is XLColor left) style.Border.LeftBorderColor = left;
                        if (ColorAt(cellStyle.RightBorderColor) is XLColor right) style.Border.RightBorderColor = right;
                        if (ColorAt(cellStyle.TopBorderColor) is XLColor top) style.Border.TopBorderColor = top;
                        if (ColorAt(cellStyle.BottomBorderColor) is XLColor bottom) style.Border.BottomBorderColor = bottom;
                    }
                }
                for (int i = 0; i < sheet.NumMergedRegions; i++)
                {
                    var merged = sheet.GetMergedRegion(i);
                    worksheet.Range(merged.FirstRow + 1, merged.FirstColumn + 1, merged.LastRow + 1, merged.LastColumn + 1).Merge();
                }
                int lastColumn = worksheet.LastColumnUsed(XLCellsUsedOptions.All)?.ColumnNumber() ?? 0;
                for (int c = 0; c < lastColumn; c++)
                {
                    if (sheet.GetColumnWidth(c) != sheet.DefaultColumnWidth * 256)
                    {
                        worksheet.Column(c + 1).Width = sheet.GetColumnWidth(c) / 256.0;
                    }
                }
                if (index == xls.ActiveSheetIndex)
                {
                    worksheet.SetTabActive();
                }
            }
            return book;
        }

        private static string Key(XLColor color) => KnownColors.HasRgb(color) ? color.Color.ToArgb().ToString() : "-";

        private static BorderStyle Border(XLBorderStyleValues style) => Enum.Parse<BorderStyle>(style.ToString().Replace("SlantDashDot", "SlantedDashDot", StringComparison.Ordinal));

        private static XLBorderStyleValues Border(BorderStyle style) => Enum.Parse<XLBorderStyleValues>(style.ToString().Replace("SlantedDashDot", "SlantDashDot", StringComparison.Ordinal));
    }
}
