// Stand-in: Syncfusion.XlsIO.Calculate (CalcEngine, RangeInfo), Syncfusion.XlsIORenderer (PDF of a
// workbook through the PDF stand-in), and the exception and namespace markers the 001 spreadsheet
// names (replace the vendor's calculation engine, renderer and internals). Formulas are computed
// by ClosedXML's evaluator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.XlsIO.Calculate
{
    /// <summary>A block of cells (1-based) whose formulas are to be computed again.</summary>
    public class RangeInfo
    {
        public RangeInfo(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int Top { get; }

        public int Left { get; }

        public int Bottom { get; }

        public int Right { get; }
    }

    /// <summary>The calculation engine of a worksheet, over ClosedXML's formula evaluator.</summary>
    public class CalcEngine
    {
        private static readonly string[] FunctionNames =
        {
            "ABS", "AND", "AVERAGE", "AVERAGEIF", "AVERAGEIFS", "CEILING", "CHAR", "CHOOSE", "CLEAN", "CODE", "CONCAT", "CONCATENATE", "COUNT", "COUNTA", "COUNTBLANK", "COUNTIF", "COUNTIFS",
            "DATE", "DATEVALUE", "DAY", "DAYS", "EDATE", "EOMONTH", "EXACT", "EXP", "FALSE", "FIND", "FLOOR", "HLOOKUP", "HOUR", "IF", "IFERROR", "IFS", "INDEX", "INT", "ISBLANK", "ISERROR",
            "ISNUMBER", "ISTEXT", "LEFT", "LEN", "LN", "LOG", "LOG10", "LOOKUP", "LOWER", "MATCH", "MAX", "MEDIAN", "MID", "MIN", "MINUTE", "MOD", "MONTH", "NOT", "NOW", "OR", "PI",
            "POWER", "PRODUCT", "PROPER", "RAND", "RANDBETWEEN", "RANK", "REPLACE", "REPT", "RIGHT", "ROUND", "ROUNDDOWN", "ROUNDUP", "SEARCH", "SECOND", "SIGN", "SQRT", "STDEV",
            "SUBSTITUTE", "SUBTOTAL", "SUM", "SUMIF", "SUMIFS", "SUMPRODUCT", "TEXT", "TIME", "TODAY", "TRIM", "TRUE", "TRUNC", "UPPER", "VALUE", "VAR", "VLOOKUP", "WEEKDAY", "YEAR",
        };

        private readonly WorksheetImpl sheet;

        private bool useFormulaValues;

        internal CalcEngine(WorksheetImpl sheet)
        {
            this.sheet = sheet;
            LibraryFunctions = FunctionNames.ToDictionary(name => (object)name, name => (object)name);
        }

        /// <summary>The deepest nesting the engine follows.</summary>
        public static int MaxStackDepth { get; set; } = 100;

        public bool ExcelLikeComputations { get; set; } = true;

        public bool IsBlazor { get; set; }

        public int IterationMaxCount { get; set; }

        public int MaximumRecursiveCalls { get; set; } = 100;

        public bool ThrowCircularException { get; set; }

        public bool UseDependencies { get; set; } = true;

        /// <summary>
        /// Whether formulas give the values computed from their inputs rather than the results a
        /// file stored with them: switching it on for the workbook's first sheet computes the
        /// workbook's formulas, after which they follow their inputs.
        /// </summary>
        public bool UseFormulaValues
        {
            get => useFormulaValues;
            set
            {
                if (value && !useFormulaValues && !sheet.WorkbookImpl.Worksheets.Any(other => other.CalcEngine?.UseFormulaValues == true))
                {
                    sheet.WorkbookImpl.Recalculate();
                }
                useFormulaValues = value;
            }
        }

        /// <summary>Cached formula information; kept empty, as ClosedXML keeps its own.</summary>
        public Hashtable FormulaInfoTable { get; } = new Hashtable();

        /// <summary>The functions the engine knows, by upper-case name.</summary>
        public Dictionary<object, object> LibraryFunctions { get; }

        /// <summary>Computes a formula (with or without the leading '=') on this worksheet and gives its value as text.</summary>
        public string ParseAndComputeFormula(string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return string.Empty;
            }
            XLCellValue value = sheet.Sheet.Evaluate(formula.StartsWith('=') ? formula.Substring(1) : formula);
            return value.IsNumber ? value.GetNumber().ToString(CultureInfo.InvariantCulture) : value.IsBoolean ? (value.GetBoolean() ? "TRUE" : "FALSE") : value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Computes the formulas of the workbook again (ClosedXML follows the dependencies).</summary>
        public void RefreshRange(RangeInfo range)
        {
            // A circular reference stays uncomputed (its cells read 0), as in a spreadsheet.
            sheet.WorkbookImpl.Recalculate();
        }
    }
}

namespace Syncfusion.XlsIORenderer
{
    /// <summary>Settings of the PDF conversion.</summary>
    public class XlsIORendererSettings
    {
        public GridLinesDisplayStyle DisplayGridLines { get; set; } = GridLinesDisplayStyle.Invisible;

        public LayoutOptions LayoutOptions { get; set; }
    }

    /// <summary>Converts a workbook to PDF: each worksheet's used range as a table of its shown texts.</summary>
    public class XlsIORenderer : IDisposable
    {
        public PdfDocument ConvertToPDF(IWorkbook workbook, XlsIORendererSettings settings)
        {
            var document = new PdfDocument();
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 9);
            var pen = new PdfPen(new PdfColor(0xC0, 0xC0, 0xC0), 0.5f);
            foreach (IWorksheet sheet in workbook.Worksheets)
            {
                if (sheet.Visibility != WorksheetVisibility.Visible)
                {
                    continue;
                }
                document.PageSettings.Orientation = sheet.PageSetup.Orientation == ExcelPageOrientation.Landscape ? PdfPageOrientation.Landscape : PdfPageOrientation.Portrait;
                var page = document.Pages.Add();
                var size = page.GetClientSize();
                var used = sheet.UsedRange;
                var widths = Enumerable.Range(used.Column, used.LastColumn - used.Column + 1).Select(c => sheet.GetColumnWidthInPixels(c) * 0.75f).ToArray();
                float scale = settings.LayoutOptions == LayoutOptions.FitSheetOnOnePage ? Math.Min(1f, size.Width / Math.Max(1f, widths.Sum())) : 1f;
                float y = 0;
                for (int row = used.Row; row <= used.LastRow; row++)
                {
                    float height = sheet.GetRowHeightInPixels(row) * 0.75f * scale;
                    if (y + height > size.Height)
                    {
                        page = document.Pages.Add();
                        y = 0;
                    }
                    float x = 0;
                    for (int column = used.Column; column <= used.LastColumn; column++)
                    {
                        float width = widths[column - used.Column] * scale;
                        if (settings.DisplayGridLines != GridLinesDisplayStyle.Invisible && sheet.PageSetup.PrintGridlines)
                        {
                            page.Graphics.DrawRectangle(pen, new RectangleF(x, y, width, height));
                        }
                        string text = sheet[row, column].DisplayText;
                        if (!string.IsNullOrEmpty(text))
                        {
                            page.Graphics.DrawString(text, font, PdfBrushes.Black, new PointF(x + 2, y + 1));
                        }
                        x += width;
                    }
                    y += height;
                }
            }
            return document;
        }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.XlsIO.Implementation.Exceptions
{
    /// <summary>A formula could not be parsed.</summary>
    public class ParseException : Exception
    {
        public ParseException()
        {
        }

        public ParseException(string message)
            : base(message)
        {
        }
    }
}

namespace Syncfusion.Compression.Zip
{
    /// <summary>The data is not a valid zip (xlsx) package.</summary>
    public class ZipException : Exception
    {
        public ZipException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}

// Namespaces of the vendor package that the spreadsheet imports but takes no type from.
namespace Syncfusion.XlsIO.Implementation.XmlSerialization { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.Implementation.Security { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.Implementation.Charts { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.Implementation.CellStructure { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.Implementation.CellStyle { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.Implementation.Formatting { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.Implementation.ConditionalFormattings { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.Implementation.Interfaces { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.FormulaUtil { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.FormatParser { internal static class NamespaceMarker { } }
namespace Syncfusion.XlsIO.CompoundFile.DocIO.Net { internal static class NamespaceMarker { } }

namespace Syncfusion.XlsIO.Implementation.Shapes
{
    /// <summary>A shape on a worksheet; position and size in pixels. Pictures derive from it.</summary>
    public class ShapeImpl : IShape
    {
        private string name;
        private int left, top, width, height;

        public string Name { get => ShapeName; set => ShapeName = value; }

        public int Left { get => ShapeLeft; set => ShapeLeft = value; }

        public int Top { get => ShapeTop; set => ShapeTop = value; }

        public int Width { get => ShapeWidth; set => ShapeWidth = value; }

        public int Height { get => ShapeHeight; set => ShapeHeight = value; }

        /// <summary>The 1-based column of the top-left corner.</summary>
        public int LeftColumn { get => ShapeLeftColumn; set => ShapeLeftColumn = value; }

        /// <summary>The 1-based row of the top-left corner.</summary>
        public int TopRow { get => ShapeTopRow; set => ShapeTopRow = value; }

        public void Remove() => ShapeRemove();

        protected virtual string ShapeName { get => name; set => name = value; }

        protected virtual int ShapeLeft { get => left; set => left = value; }

        protected virtual int ShapeTop { get => top; set => top = value; }

        protected virtual int ShapeWidth { get => width; set => width = value; }

        protected virtual int ShapeHeight { get => height; set => height = value; }

        protected virtual int ShapeLeftColumn { get; set; } = 1;

        protected virtual int ShapeTopRow { get; set; } = 1;

        protected virtual void ShapeRemove()
        {
        }
    }
}
