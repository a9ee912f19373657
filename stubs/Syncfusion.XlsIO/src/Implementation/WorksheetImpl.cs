// Stand-in: the worksheet, range, style, font, border and picture classes of Syncfusion.XlsIO
// (replace the vendor's WorksheetImpl/RangeImpl/ExtendedFormatImpl/FontImpl...). Each wraps the
// matching ClosedXML object, so values, number formats, fills, fonts, alignment, borders, merges,
// column widths, row heights and pictures land in the saved xlsx.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using Syncfusion.XlsIO.Implementation.PivotTables;

namespace Syncfusion.XlsIO.Implementation
{
    /// <summary>A worksheet over a ClosedXML worksheet.</summary>
    public partial class WorksheetImpl : IWorksheet, IPictures, ICharts
    {
        private readonly List<ChartShapeImpl> charts = new List<ChartShapeImpl>();

        internal WorksheetImpl(WorkbookImpl workbook, IXLWorksheet sheet)
        {
            WorkbookImpl = workbook;
            Sheet = sheet;
            PivotTablesImpl = new PivotTablesImpl(this);
            TakeRulesFromSheet();
        }

        internal WorkbookImpl WorkbookImpl { get; }

        /// <summary>The ClosedXML worksheet behind this one.</summary>
        internal IXLWorksheet Sheet { get; }

        internal PivotTablesImpl PivotTablesImpl { get; }

        public IWorkbook Workbook => WorkbookImpl;

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public IRange Range => new RangeImpl(this, Sheet.Range(1, 1, 1, 1));

        public IRange this[int row, int column] => Range[row, column];

        public IRange this[int row, int column, int lastRow, int lastColumn] => Range[row, column, lastRow, lastColumn];

        public bool IsGridLinesVisible
        {
            get => Sheet.ShowGridLines;
            set => Sheet.ShowGridLines = value;
        }

        public IPictures Pictures => this;

        public IPivotTables PivotTables => PivotTablesImpl;

        public ICharts Charts => this;

        public void Move(int iNewIndex)
        {
            Sheet.Position = iNewIndex + 1;
        }

        public void SetColumnWidthInPixels(int iColumnIndex, int value)
        {
            // A column of n characters is about 7 n + 5 pixels wide in the default font.
            Sheet.Column(iColumnIndex).Width = Math.Max(0, (value - 5) / 7.0);
        }

        public double GetColumnWidth(int iColumnIndex) => Sheet.Column(iColumnIndex).Width;

        public double GetRowHeight(int iRow) => Sheet.Row(iRow).Height;

        int IPictures.Count => Sheet.Pictures.Count;

        public IPictureShape AddPicture(int topRow, int leftColumn, Stream stream)
        {
            var picture = Sheet.AddPicture(stream).MoveTo(Sheet.Cell(topRow, leftColumn));
            return new PictureShapeImpl(picture);
        }

        int ICharts.Count => charts.Count;

        IChartShape ICharts.this[int index] => charts[index];

        public IChartShape Add()
        {
            // The chart is only added to this list. No chart is placed on the sheet or written to
            // the saved file, unlike Syncfusion XlsIO, which adds a chart to the worksheet.
            var chart = new ChartShapeImpl();
            charts.Add(chart);
            return chart;
        }

        internal void BuildPivotTables() => PivotTablesImpl.Build();
    }

    /// <summary>A picture on a worksheet; sizes in pixels.</summary>
    public partial class PictureShapeImpl : IPictureShape
    {
        private readonly IXLPicture picture;

        internal PictureShapeImpl(IXLPicture picture)
        {
            this.picture = picture;
        }

        public int Width
        {
            get => picture.Width;
            set => picture.Width = value;
        }

        public int Height
        {
            get => picture.Height;
            set => picture.Height = value;
        }
    }

    /// <summary>A block of cells over a ClosedXML range. Indexers address the worksheet (1-based).</summary>
    public partial class RangeImpl : IRange
    {
        internal RangeImpl(WorksheetImpl worksheet, IXLRange range)
        {
            WorksheetImpl = worksheet;
            XLRange = range;
        }

        internal WorksheetImpl WorksheetImpl { get; }

        /// <summary>The ClosedXML range behind this one.</summary>
        internal IXLRange XLRange { get; }

        private IXLCell FirstCell => XLRange.FirstCell();

        public IWorksheet Worksheet => WorksheetImpl;

        public IRange this[int row, int column] => this[row, column, row, column];

        public IRange this[int row, int column, int lastRow, int lastColumn] =>
            new RangeImpl(WorksheetImpl, WorksheetImpl.Sheet.Range(row, column, lastRow, lastColumn));

        public int Row => XLRange.RangeAddress.FirstAddress.RowNumber;

        public int Column => XLRange.RangeAddress.FirstAddress.ColumnNumber;

        public int LastRow => XLRange.RangeAddress.LastAddress.RowNumber;

        public int LastColumn => XLRange.RangeAddress.LastAddress.ColumnNumber;

        public string Value
        {
            get
            {
                // A formula cell gives its formula, as a cell shows it in the formula bar.
                if (FirstCell.HasFormula)
                {
                    return "=" + FirstCell.FormulaA1;
                }
                XLCellValue value = FirstValue;
                return value.IsBlank ? string.Empty : value.IsNumber ? value.GetNumber().ToString(CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // A text that starts with '=' is a formula.
                if (value != null && value.Length > 1 && value[0] == '=')
                {
                    foreach (var cell in XLRange.Cells(false))
                    {
                        cell.FormulaA1 = value.Substring(1);
                    }
                    WorksheetImpl.WorkbookImpl.SetAsideCircularFormulas();
                    return;
                }
                XLCellValue parsed = Parse(value);
                foreach (var cell in XLRange.Cells(false))
                {
                    cell.Value = parsed;
                }
            }
        }

        public string Text
        {
            get => Formatted(FirstCell);
            set
            {
                foreach (var cell in XLRange.Cells(false))
                {
                    cell.Value = value == null ? Blank.Value : value;
                }
            }
        }

        public DateTime DateTime
        {
            get => FirstValue.IsDateTime ? FirstValue.GetDateTime() : DateTime.MinValue;
            set
            {
                foreach (var cell in XLRange.Cells(false))
                {
                    cell.Value = value;
                }
            }
        }

        public string NumberFormat
        {
            get => FirstCell.Style.NumberFormat.Format;
            set => XLRange.Style.NumberFormat.Format = value;
        }

        public IStyle CellStyle
        {
            get => new ExtendedFormatImpl(XLRange);
            set
            {
                if (value is ExtendedFormatImpl format)
                {
                    XLRange.Style = format.Range.Style;
                }
            }
        }

        public IBorders Borders => new BordersImpl(XLRange);

        public ExcelHAlign HorizontalAlignment
        {
            get => CellStyle.HorizontalAlignment;
            set => CellStyle.HorizontalAlignment = value;
        }

        public ExcelVAlign VerticalAlignment
        {
            get => CellStyle.VerticalAlignment;
            set => CellStyle.VerticalAlignment = value;
        }

        public double ColumnWidth
        {
            get => WorksheetImpl.Sheet.Column(Column).Width;
            set => WorksheetImpl.Sheet.Columns(Column, LastColumn).Width = value;
        }

        public double RowHeight
        {
            get => WorksheetImpl.Sheet.Row(Row).Height;
            set => WorksheetImpl.Sheet.Rows(Row, LastRow).Height = value;
        }

        public void Merge()
        {
            // A single cell is left as it is: there is nothing to merge. A block that lies inside
            // an area merged before keeps that area, as merging inside a merged area does in a
            // spreadsheet.
            if ((Row != LastRow || Column != LastColumn) && !WorksheetImpl.Sheet.MergedRanges.Any(merged => merged.Contains(XLRange)))
            {
                XLRange.Merge();
            }
        }

        public void AutofitColumns()
        {
            WorksheetImpl.Sheet.Columns(Column, LastColumn).AdjustToContents(Row, LastRow);
        }

        /// <summary>
        /// A text that reads as a number (invariant culture) is stored as a number, "TRUE"/"FALSE"
        /// as a boolean, a text with date separators that reads as a date as a date; any other
        /// text as text, and null or "" as an empty cell.
        /// </summary>
        internal static XLCellValue Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Blank.Value;
            }
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                return number;
            }
            if (bool.TryParse(value, out bool flag))
            {
                return flag;
            }
            if (value.IndexOfAny(new[] { '/', '-', ':' }) > 0 && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                return date;
            }
            return value;
        }
    }

    /// <summary>The format of a range's cells, over the ClosedXML style of the range.</summary>
    public partial class ExtendedFormatImpl : IStyle
    {
        internal ExtendedFormatImpl(IXLRange range)
        {
            Range = range;
        }

        internal IXLRange Range { get; }

        public Syncfusion.Drawing.Color Color
        {
            get => KnownColors.ToColor(Range.FirstCell().Style.Fill.BackgroundColor);
            set => Range.Style.Fill.BackgroundColor = XLColor.FromArgb(value.ToArgb());
        }

        public ExcelKnownColors ColorIndex
        {
            // The getter always gives ExcelKnownColors.None in this stub, whatever fill the cells
            // have, unlike Syncfusion XlsIO, where ColorIndex reads back the cell's fill colour.
            // Use Color to read the fill as RGB.
            get => ExcelKnownColors.None;
            set
            {
                if (value == ExcelKnownColors.None)
                {
                    Range.Style.Fill.PatternType = XLFillPatternValues.None;
                }
                else
                {
                    Range.Style.Fill.BackgroundColor = KnownColors.ToXLColor(value);
                }
            }
        }

        public IFont Font => new FontImpl(Range.Style.Font, Range.FirstCell().Style.Font);

        public string NumberFormat
        {
            get => Range.FirstCell().Style.NumberFormat.Format;
            set => Range.Style.NumberFormat.Format = value;
        }

        public ExcelHAlign HorizontalAlignment
        {
            get => Range.FirstCell().Style.Alignment.Horizontal switch
            {
                XLAlignmentHorizontalValues.Left => ExcelHAlign.HAlignLeft,
                XLAlignmentHorizontalValues.Center => ExcelHAlign.HAlignCenter,
                XLAlignmentHorizontalValues.Right => ExcelHAlign.HAlignRight,
                XLAlignmentHorizontalValues.Fill => ExcelHAlign.HAlignFill,
                XLAlignmentHorizontalValues.Justify => ExcelHAlign.HAlignJustify,
                XLAlignmentHorizontalValues.CenterContinuous => ExcelHAlign.HAlignCenterAcrossSelection,
                XLAlignmentHorizontalValues.Distributed => ExcelHAlign.HAlignDistributed,
                _ => ExcelHAlign.HAlignGeneral
            };
            set => Range.Style.Alignment.Horizontal = value switch
            {
                ExcelHAlign.HAlignLeft => XLAlignmentHorizontalValues.Left,
                ExcelHAlign.HAlignCenter => XLAlignmentHorizontalValues.Center,
                ExcelHAlign.HAlignRight => XLAlignmentHorizontalValues.Right,
                ExcelHAlign.HAlignFill => XLAlignmentHorizontalValues.Fill,
                ExcelHAlign.HAlignJustify => XLAlignmentHorizontalValues.Justify,
                ExcelHAlign.HAlignCenterAcrossSelection => XLAlignmentHorizontalValues.CenterContinuous,
                ExcelHAlign.HAlignDistributed => XLAlignmentHorizontalValues.Distributed,
                _ => XLAlignmentHorizontalValues.General
            };
        }

        public ExcelVAlign VerticalAlignment
        {
            get => Range.FirstCell().Style.Alignment.Vertical switch
            {
                XLAlignmentVerticalValues.Top => ExcelVAlign.VAlignTop,
                XLAlignmentVerticalValues.Center => ExcelVAlign.VAlignCenter,
                XLAlignmentVerticalValues.Justify => ExcelVAlign.VAlignJustify,
                XLAlignmentVerticalValues.Distributed => ExcelVAlign.VAlignDistributed,
                _ => ExcelVAlign.VAlignBottom
            };
            set => Range.Style.Alignment.Vertical = value switch
            {
                ExcelVAlign.VAlignTop => XLAlignmentVerticalValues.Top,
                ExcelVAlign.VAlignCenter => XLAlignmentVerticalValues.Center,
                ExcelVAlign.VAlignJustify => XLAlignmentVerticalValues.Justify,
                ExcelVAlign.VAlignDistributed => XLAlignmentVerticalValues.Distributed,
                _ => XLAlignmentVerticalValues.Bottom
            };
        }

        public bool WrapText
        {
            get => Range.FirstCell().Style.Alignment.WrapText;
            set => Range.Style.Alignment.WrapText = value;
        }

        public int IndentLevel
        {
            get => Range.FirstCell().Style.Alignment.Indent;
            set => Range.Style.Alignment.Indent = value;
        }

        public IBorders Borders => new BordersImpl(Range);
    }

    /// <summary>The font of a range's cells.</summary>
    public partial class FontImpl : IFont
    {
        private readonly IXLFont font;

        internal FontImpl(IXLFont font)
        {
            this.font = font;
        }

        public Syncfusion.Drawing.Color RGBColor
        {
            get => KnownColors.ToColor(Shown.FontColor);
            set => font.FontColor = XLColor.FromArgb(value.ToArgb());
        }

        public ExcelKnownColors Color
        {
            // The getter always gives ExcelKnownColors.None in this stub, unlike Syncfusion XlsIO,
            // where it gives the font's colour index. RGBColor reads the colour that is shown.
            get => ExcelKnownColors.None;
            set => font.FontColor = value == ExcelKnownColors.None ? XLColor.Black : KnownColors.ToXLColor(value);
        }

        public string FontName
        {
            get => Shown.FontName;
            set => font.FontName = value;
        }

        public double Size
        {
            get => Shown.FontSize;
            set => font.FontSize = value;
        }

        public bool Bold
        {
            get => Shown.Bold;
            set => font.Bold = value;
        }

        public bool Italic
        {
            get => Shown.Italic;
            set => font.Italic = value;
        }

        public ExcelUnderline Underline
        {
            get => Shown.Underline == XLFontUnderlineValues.Single ? ExcelUnderline.Single : Shown.Underline == XLFontUnderlineValues.Double ? ExcelUnderline.Double : ExcelUnderline.None;
            set => font.Underline = value == ExcelUnderline.Single ? XLFontUnderlineValues.Single : value == ExcelUnderline.Double ? XLFontUnderlineValues.Double : XLFontUnderlineValues.None;
        }
    }

    /// <summary>The borders of a range; Color and LineStyle here set the four outer edges of every cell.</summary>
    public partial class BordersImpl : IBorders
    {
        private readonly IXLRange range;

        internal BordersImpl(IXLRange range)
        {
            this.range = range;
        }

        public IBorder this[ExcelBordersIndex index] => new BorderImpl(range, index);

        public ExcelKnownColors Color
        {
            // The getter always gives ExcelKnownColors.None in this stub, even after the setter
            // below has coloured the edges.
            get => ExcelKnownColors.None;
            set
            {
                foreach (ExcelBordersIndex edge in BorderImpl.Edges)
                {
                    this[edge].Color = value;
                }
            }
        }

        public ExcelLineStyle LineStyle
        {
            get => this[ExcelBordersIndex.EdgeLeft].LineStyle;
            set
            {
                foreach (ExcelBordersIndex edge in BorderImpl.Edges)
                {
                    this[edge].LineStyle = value;
                }
            }
        }
    }

    /// <summary>One border of a range's cells.</summary>
    public partial class BorderImpl : IBorder
    {
        internal static readonly ExcelBordersIndex[] Edges = { ExcelBordersIndex.EdgeLeft, ExcelBordersIndex.EdgeTop, ExcelBordersIndex.EdgeRight, ExcelBordersIndex.EdgeBottom };

        private readonly IXLRange range;
        private readonly ExcelBordersIndex index;

        internal BorderImpl(IXLRange range, ExcelBordersIndex index)
        {
            this.range = range;
            this.index = index;
        }

        private IXLBorder Border => range.Style.Border;

        public ExcelKnownColors Color
        {
            // The getter always gives ExcelKnownColors.None in this stub, unlike Syncfusion XlsIO,
            // where it gives the border's colour index. ColorRGB reads the colour back.
            get => ExcelKnownColors.None;
            set => SetColor(KnownColors.ToXLColor(value == ExcelKnownColors.None ? ExcelKnownColors.Black : value));
        }

        public Syncfusion.Drawing.Color ColorRGB
        {
            get => KnownColors.ToColor(index switch
            {
                ExcelBordersIndex.EdgeLeft => Shown.LeftBorderColor,
                ExcelBordersIndex.EdgeTop => Shown.TopBorderColor,
                ExcelBordersIndex.EdgeRight => Shown.RightBorderColor,
                ExcelBordersIndex.EdgeBottom => Shown.BottomBorderColor,
                _ => Shown.DiagonalBorderColor
            });
            set => SetColor(XLColor.FromArgb(value.ToArgb()));
        }

        public ExcelLineStyle LineStyle
        {
            get => FromXL(index switch
            {
                ExcelBordersIndex.EdgeLeft => Shown.LeftBorder,
                ExcelBordersIndex.EdgeTop => Shown.TopBorder,
                ExcelBordersIndex.EdgeRight => Shown.RightBorder,
                ExcelBordersIndex.EdgeBottom => Shown.BottomBorder,
                _ => Shown.DiagonalBorder
            });
            set
            {
                XLBorderStyleValues style = ToXL(value);
                switch (index)
                {
                    case ExcelBordersIndex.EdgeLeft: Border.LeftBorder = style; break;
                    case ExcelBordersIndex.EdgeTop: Border.TopBorder = style; break;
                    case ExcelBordersIndex.EdgeRight: Border.RightBorder = style; break;
                    case ExcelBordersIndex.EdgeBottom: Border.BottomBorder = style; break;
                    // In this stub, both inside indexes set ClosedXML's InsideBorder, which draws
                    // the inner lines in both directions at once. Setting InsideVertical also
                    // draws the horizontal inner lines, unlike Syncfusion XlsIO, where each inside
                    // index sets one direction.
                    case ExcelBordersIndex.InsideVertical:
                    case ExcelBordersIndex.InsideHorizontal: Border.InsideBorder = style; break;
                    default: Border.DiagonalBorder = style; break;
                }
            }
        }

        public bool ShowDiagonalLine
        {
            get => index == ExcelBordersIndex.DiagonalUp ? Shown.DiagonalUp : index == ExcelBordersIndex.DiagonalDown && Shown.DiagonalDown;
            set
            {
                if (index == ExcelBordersIndex.DiagonalUp)
                {
                    Border.DiagonalUp = value;
                }
                else if (index == ExcelBordersIndex.DiagonalDown)
                {
                    Border.DiagonalDown = value;
                }
            }
        }

        private void SetColor(XLColor color)
        {
            switch (index)
            {
                case ExcelBordersIndex.EdgeLeft: Border.LeftBorderColor = color; break;
                case ExcelBordersIndex.EdgeTop: Border.TopBorderColor = color; break;
                case ExcelBordersIndex.EdgeRight: Border.RightBorderColor = color; break;
                case ExcelBordersIndex.EdgeBottom: Border.BottomBorderColor = color; break;
                // As with LineStyle, either inside index colours the inner lines in both
                // directions.
                case ExcelBordersIndex.InsideVertical:
                case ExcelBordersIndex.InsideHorizontal: Border.InsideBorderColor = color; break;
                default: Border.DiagonalBorderColor = color; break;
            }
        }

        /// <summary>
        /// Only these seven styles are kept. Any other ExcelLineStyle, such as the dash-dot or
        /// medium-dashed kinds, becomes no border in this stub, where Syncfusion XlsIO draws it.
        /// </summary>
        private static XLBorderStyleValues ToXL(ExcelLineStyle style) => style switch
        {
            ExcelLineStyle.Thin => XLBorderStyleValues.Thin,
            ExcelLineStyle.Medium => XLBorderStyleValues.Medium,
            ExcelLineStyle.Dashed => XLBorderStyleValues.Dashed,
            ExcelLineStyle.Dotted => XLBorderStyleValues.Dotted,
            ExcelLineStyle.Thick => XLBorderStyleValues.Thick,
            ExcelLineStyle.Double => XLBorderStyleValues.Double,
            ExcelLineStyle.Hair => XLBorderStyleValues.Hair,
            _ => XLBorderStyleValues.None
        };

        private static ExcelLineStyle FromXL(XLBorderStyleValues style) => style switch
        {
            XLBorderStyleValues.Thin => ExcelLineStyle.Thin,
            XLBorderStyleValues.Medium => ExcelLineStyle.Medium,
            XLBorderStyleValues.Dashed => ExcelLineStyle.Dashed,
            XLBorderStyleValues.Dotted => ExcelLineStyle.Dotted,
            XLBorderStyleValues.Thick => ExcelLineStyle.Thick,
            XLBorderStyleValues.Double => ExcelLineStyle.Double,
            XLBorderStyleValues.Hair => ExcelLineStyle.Hair,
            _ => ExcelLineStyle.None
        };
    }

    /// <summary>Colour conversions between the known colour names, Syncfusion.Drawing.Color and ClosedXML.</summary>
    internal static class KnownColors
    {
        internal static XLColor ToXLColor(ExcelKnownColors color)
        {
            // System.Drawing.Color.FromName matches only .NET's predefined colour names. A palette
            // name that is not one of them, such as one with an underscore, is not a known colour
            // and comes out black in this stub, unlike Syncfusion XlsIO, which takes it from the
            // workbook palette.
            System.Drawing.Color known = System.Drawing.Color.FromName(color.ToString());
            return known.IsKnownColor ? XLColor.FromColor(known) : XLColor.Black;
        }

        internal static Syncfusion.Drawing.Color ToColor(XLColor color)
        {
            if (color != null && color.ColorType == XLColorType.Theme && ThemeColors.TryGetValue(color.ThemeColor, out int rgb))
            {
                // A theme colour (such as the hyperlink colour a link sets) reads as the default Office theme's colour.
                return Syncfusion.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | rgb);
            }
            return color != null && color.ColorType == XLColorType.Color ? Syncfusion.Drawing.Color.FromArgb(color.Color.ToArgb()) : Syncfusion.Drawing.Color.Empty;
        }

        /// <summary>Whether the colour is an RGB or palette colour (not a theme or automatic one).</summary>
        internal static bool HasRgb(XLColor color) => color.ColorType == XLColorType.Color || (color.ColorType == XLColorType.Indexed && color.Indexed < 64);

        private static readonly Dictionary<XLThemeColor, int> ThemeColors = new Dictionary<XLThemeColor, int>
        {
            [XLThemeColor.Text1] = 0x000000, [XLThemeColor.Background1] = 0xFFFFFF, [XLThemeColor.Text2] = 0x44546A, [XLThemeColor.Background2] = 0xE7E6E6,
            [XLThemeColor.Accent1] = 0x4472C4, [XLThemeColor.Accent2] = 0xED7D31, [XLThemeColor.Accent3] = 0xA5A5A5, [XLThemeColor.Accent4] = 0xFFC000,
            [XLThemeColor.Accent5] = 0x5B9BD5, [XLThemeColor.Accent6] = 0x70AD47, [XLThemeColor.Hyperlink] = 0x0563C1, [XLThemeColor.FollowedHyperlink] = 0x954F72
        };
    }
}
