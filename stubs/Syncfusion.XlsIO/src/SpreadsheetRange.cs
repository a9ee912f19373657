// Stand-in: the range, style, font, picture, chart, filter, sort, name, hyperlink, conditional-format
// and data-validation members of Syncfusion.XlsIO that the 001 spreadsheet calls (replaces more of
// the vendor's RangeImpl and its collections). Values, formulas (ClosedXML calculates them), formats,
// merges, borders, hyperlinks and names work on the ClosedXML workbook; charts, conditional formats,
// data validations and filter conditions are a plain model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using Syncfusion.Drawing;
using Syncfusion.XlsIO.Implementation.Collections;

namespace Syncfusion.XlsIO.Implementation
{
    public partial class RangeImpl
    {
        public IRange this[string name]
        {
            get
            {
                WorksheetImpl sheet = WorksheetImpl;
                string address = name;
                int bang = name.LastIndexOf('!');
                if (bang > 0)
                {
                    string sheetName = name.Substring(0, bang).Trim('\'');
                    sheet = (WorksheetImpl)WorksheetImpl.WorkbookImpl[sheetName] ?? sheet;
                    address = name.Substring(bang + 1);
                }
                address = address.Replace("$", string.Empty, StringComparison.Ordinal);
                return new RangeImpl(sheet, sheet.Sheet.Range(address));
            }
        }

        public string AddressLocal
        {
            get
            {
                string first = XLRange.RangeAddress.FirstAddress.ToStringRelative();
                return Row == LastRow && Column == LastColumn ? first : first + ":" + XLRange.RangeAddress.LastAddress.ToStringRelative();
            }
        }

        public string Address
        {
            get
            {
                string first = XLRange.RangeAddress.FirstAddress.ToStringFixed();
                string local = Row == LastRow && Column == LastColumn ? first : first + ":" + XLRange.RangeAddress.LastAddress.ToStringFixed();
                return WorksheetImpl.Name + "!" + local;
            }
        }

        public string CalculatedValue => FirstCell.HasFormula ? FormatValue(FirstValue) : null;

        public IRange[] Cells => XLRange.Cells(false).Select(c => (IRange)new RangeImpl(WorksheetImpl, c.AsRange())).ToArray();

        public IRange[] Rows => Enumerable.Range(Row, LastRow - Row + 1).Select(r => this[r, Column, r, LastColumn]).ToArray();

        public IRange[] Columns => Enumerable.Range(Column, LastColumn - Column + 1).Select(c => this[Row, c, LastRow, c]).ToArray();

        public IConditionalFormats ConditionalFormats => new RangeConditionalFormats(WorksheetImpl.conditionalFormats, AddressLocal, Row, Column, LastRow, LastColumn);

        public IDataValidation DataValidation
        {
            get
            {
                var existing = FindDataValidation();
                if (existing != null)
                {
                    return existing;
                }
                // A new validation joins the sheet once one of its settings is made, so reading a
                // cell's validation (as each rendered cell does) adds nothing to the sheet.
                return new DataValidationImpl(this, AddressLocal);
            }
        }

        public bool HasDataValidation => FindDataValidation() != null;

        private DataValidationImpl FindDataValidation()
        {
            if (WorksheetImpl.dataValidations.TryGetValue(AddressLocal, out var own))
            {
                return own;
            }
            return WorksheetImpl.dataValidations.Values.FirstOrDefault(v => v.Contains(Row, Column));
        }

        public string DisplayText => Formatted(FirstCell);

        public IRange EntireRow => this[Row, 1, LastRow, XLHelper.MaxColumnNumber];

        public string Formula
        {
            get => FirstCell.HasFormula ? "=" + FirstCell.FormulaA1 : WorksheetImpl.WorkbookImpl.CircularFormula(FirstCell) is string circular ? "=" + circular : null;
            set
            {
                foreach (var cell in XLRange.Cells(false))
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        cell.FormulaA1 = null;
                    }
                    else
                    {
                        cell.FormulaA1 = value.StartsWith('=') ? value.Substring(1) : value;
                    }
                }
                WorksheetImpl.WorkbookImpl.SetAsideCircularFormulas();
            }
        }

        public object FormulaValue => FirstCell.HasFormula ? ToObject(FirstValue) : null;

        public bool HasDateTime => FirstValue.IsDateTime || (FirstValue.IsNumber && InnerNumberFormat.GetFormatType(1) == ExcelFormatType.DateTime);

        public bool HasFormula => FirstCell.HasFormula || WorksheetImpl.WorkbookImpl.CircularFormula(FirstCell) != null;

        public bool HasFormulaBoolValue => FirstCell.HasFormula && FirstValue.IsBoolean;

        public bool HasFormulaNumberValue => FirstCell.HasFormula && FirstValue.IsNumber;

        /// <summary>
        /// A cell with rich text gives its runs' plain text joined together, with no markup, and
        /// any other cell gives null. XlsIO's HtmlString instead carries the cell's formatting as
        /// HTML tags.
        /// </summary>
        public string HtmlString => FirstCell.HasRichText ? string.Concat(FirstCell.GetRichText().Select(t => t.Text)) : null;

        public IHyperLinks Hyperlinks => new HyperLinksCollection(WorksheetImpl, XLRange);

        public bool IsBlank => XLRange.Cells(false).All(c => ValueOf(c).IsBlank && !c.HasFormula);

        public bool IsMerged => FirstCell.IsMerged();

        public IRange MergeArea
        {
            get
            {
                var merged = FirstCell.MergedRange();
                return merged == null ? null : new RangeImpl(WorksheetImpl, merged);
            }
        }

        public double Number
        {
            get => FirstValue.IsNumber ? FirstValue.GetNumber() : double.NaN;
            set
            {
                foreach (var cell in XLRange.Cells(false))
                {
                    cell.Value = value;
                }
            }
        }

        public object Value2
        {
            get => ToObject(FirstValue);
            set
            {
                XLCellValue cellValue = ToCellValue(value);
                foreach (var cell in XLRange.Cells(false))
                {
                    cell.Value = cellValue;
                }
            }
        }

        /// <summary>The index of a recorded copy of the first cell's format; setting it gives the cells that format back.</summary>
        public ushort ExtendedFormatIndex
        {
            get => WorksheetImpl.WorkbookImpl.StoreFormat(FirstCell.Style);
            set
            {
                var stored = WorksheetImpl.WorkbookImpl.StoredFormat(value);
                if (stored != null)
                {
                    XLRange.Style = stored.Style;
                }
            }
        }

        public FormatImpl InnerNumberFormat => new FormatImpl(FirstCell.Style.NumberFormat.Format, FirstCell.Style.NumberFormat.NumberFormatId);

        /// <summary>The colour a [Colour] section of the number format gives the first cell's value, or Empty.</summary>
        public Color GetNumberFormatColor(ExtendedFormatImpl format)
        {
            string numberFormat = format?.NumberFormat ?? NumberFormat;
            if (string.IsNullOrEmpty(numberFormat) || !FirstValue.IsNumber)
            {
                return Color.Empty;
            }
            string[] sections = numberFormat.Split(';');
            double value = FirstValue.GetNumber();
            string section = value < 0 && sections.Length > 1 ? sections[1] : value == 0 && sections.Length > 2 ? sections[2] : sections[0];
            var match = Regex.Match(section, @"\[(Black|Blue|Cyan|Green|Magenta|Red|White|Yellow)\]", RegexOptions.IgnoreCase);
            return match.Success ? Color.FromName(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(match.Groups[1].Value.ToLowerInvariant())) : Color.Empty;
        }

        public void Activate()
        {
            WorksheetImpl.SetActiveCell(AddressLocal);
            FirstCell.SetActive();
        }

        public void AutoFill(IRange destination, ExcelAutoFillType fillType)
        {
            var target = (RangeImpl)destination;
            bool vertical = target.Column == Column && target.LastColumn == LastColumn;
            int sourceCount = vertical ? LastRow - Row + 1 : LastColumn - Column + 1;
            int lines = vertical ? LastColumn - Column + 1 : LastRow - Row + 1;
            for (int line = 0; line < lines; line++)
            {
                var source = Enumerable.Range(0, sourceCount).Select(i => vertical ? WorksheetImpl.Sheet.Cell(Row + i, Column + line) : WorksheetImpl.Sheet.Cell(Row + line, Column + i)).ToList();
                bool numeric = fillType == ExcelAutoFillType.FillSeries && source.All(c => ValueOf(c).IsNumber && !c.HasFormula);
                // Text with a number (Item1, 1 Item) goes on as a series of its number when the cells share their text.
                var texts = source.Select(c => ValueOf(c).IsText && !c.HasFormula ? Regex.Match(ValueOf(c).GetText(), @"^(.*?)(\d+)(\s+[A-Za-z].*)?$") : Match.Empty).ToList();
                bool textual = fillType == ExcelAutoFillType.FillSeries && texts.All(t => t.Success && t.Groups[1].Value == texts[0].Groups[1].Value && t.Groups[3].Value == texts[0].Groups[3].Value);
                double Number(int i) => numeric ? source[i].Value.GetNumber() : double.Parse(texts[i].Groups[2].Value, CultureInfo.InvariantCulture);
                double step = (numeric || textual) && source.Count > 1 ? (Number(source.Count - 1) - Number(0)) / (source.Count - 1) : 1;
                int start = vertical ? target.Row : target.Column;
                int end = vertical ? target.LastRow : target.LastColumn;
                int first = vertical ? Row : Column;
                for (int position = start; position <= end; position++)
                {
                    var cell = vertical ? WorksheetImpl.Sheet.Cell(position, Column + line) : WorksheetImpl.Sheet.Cell(Row + line, position);
                    int offset = position - first;
                    if (offset >= 0 && offset < sourceCount)
                    {
                        continue;
                    }
                    var from = source[((offset % sourceCount) + sourceCount) % sourceCount];
                    bool values = fillType != ExcelAutoFillType.FillFormatting;
                    bool formats = fillType != ExcelAutoFillType.FillWithoutFormatting;
                    if (numeric)
                    {
                        cell.Value = source[0].Value.GetNumber() + (step * offset);
                    }
                    else if (textual)
                    {
                        cell.Value = texts[0].Groups[1].Value + Math.Abs(Number(0) + (step * offset)).ToString(new string('0', texts[0].Groups[2].Length), CultureInfo.InvariantCulture) + texts[0].Groups[3].Value;
                    }
                    else if (values)
                    {
                        from.CopyTo(cell);
                        if (!formats)
                        {
                            continue;
                        }
                    }
                    if (formats)
                    {
                        cell.Style = from.Style;
                    }
                }
            }
        }

        public void BorderAround(ExcelLineStyle borderLine) => BorderAround(borderLine, Color.Black);

        public void BorderAround(ExcelLineStyle borderLine, Color borderColor)
        {
            foreach (ExcelBordersIndex edge in BorderImpl.Edges)
            {
                // Each edge is set on the cells along that side only, not on every cell.
                IXLRange side = edge switch
                {
                    ExcelBordersIndex.EdgeLeft => XLRange.FirstColumn().AsRange(),
                    ExcelBordersIndex.EdgeTop => XLRange.FirstRow().AsRange(),
                    ExcelBordersIndex.EdgeRight => XLRange.LastColumn().AsRange(),
                    _ => XLRange.LastRow().AsRange()
                };
                var border = new BorderImpl(side, edge);
                border.LineStyle = borderLine;
                if (borderLine != ExcelLineStyle.None)
                {
                    border.ColorRGB = borderColor;
                }
            }
        }

        public void BorderInside(ExcelLineStyle borderLine) => BorderInside(borderLine, Color.Black);

        public void BorderInside(ExcelLineStyle borderLine, Color borderColor)
        {
            var border = new BorderImpl(XLRange, ExcelBordersIndex.InsideHorizontal);
            border.LineStyle = borderLine;
            if (borderLine != ExcelLineStyle.None)
            {
                border.ColorRGB = borderColor;
            }
        }

        public void Clear() => Clear(ExcelClearOptions.ClearAll);

        public void Clear(bool isClearFormat) => Clear(isClearFormat ? ExcelClearOptions.ClearAll : ExcelClearOptions.ClearContent);

        /// <summary>
        /// ClearComments has no branch here, so comments stay even under ClearAll. XlsIO removes a
        /// range's comments when that flag is set.
        /// </summary>
        public void Clear(ExcelClearOptions option)
        {
            if (option.HasFlag(ExcelClearOptions.ClearContent))
            {
                XLRange.Clear(XLClearOptions.Contents);
            }
            if (option.HasFlag(ExcelClearOptions.ClearFormat))
            {
                XLRange.Clear(XLClearOptions.NormalFormats);
            }
            if (option.HasFlag(ExcelClearOptions.ClearConditionalFormats))
            {
                ConditionalFormats.Remove();
            }
            if (option.HasFlag(ExcelClearOptions.ClearDataValidations))
            {
                foreach (var key in WorksheetImpl.dataValidations.Where(v => v.Value.Intersects(this)).Select(v => v.Key).ToList())
                {
                    WorksheetImpl.dataValidations.Remove(key);
                }
            }
        }

        public void CopyTo(IRange destination)
        {
            var target = (RangeImpl)destination;
            XLRange.CopyTo(target.XLRange.FirstCell());
        }

        /// <summary>The formula cells of the worksheet whose formula names this cell, alone or inside a range (B3, B1:B5), or null.</summary>
        public IRange[] GetDependents()
        {
            int row = FirstCell.Address.RowNumber, column = FirstCell.Address.ColumnNumber;
            bool names(string formula) => WorkbookImpl.FormulaReferences(formula).Any(r =>
                row >= r.Row1 && row <= r.Row2 && column >= r.Column1 && column <= r.Column2);
            var dependents = WorksheetImpl.Sheet.CellsUsed(XLCellsUsedOptions.Contents, c => c.HasFormula && names(c.FormulaA1))
                .Select(c => (IRange)new RangeImpl(WorksheetImpl, c.AsRange())).ToArray();
            return dependents.Length == 0 ? null : dependents;
        }

        /// <summary>Moves the cells: a moved formula keeps its references, and every reference to a moved cell follows it.</summary>
        public void MoveTo(IRange destination)
        {
            var target = (RangeImpl)destination;
            IXLWorksheet from = WorksheetImpl.Sheet, to = target.WorksheetImpl.Sheet;
            int rows = target.Row - Row, columns = target.Column - Column;
            var moved = XLRange.CellsUsed(c => c.HasFormula).Select(c => (Cell: to.Cell(c.Address.RowNumber + rows, c.Address.ColumnNumber + columns), c.FormulaA1)).ToList();
            // Where the moved formulas land on sheet to, looked up once per formula of the workbook below.
            var landed = moved.Select(m => (m.Cell.Address.RowNumber, m.Cell.Address.ColumnNumber)).ToHashSet();
            // Cells that move onto their own range go through a scratch sheet first, so none is overwritten before it is copied.
            bool overlap = from == to && XLRange.Intersects(target.XLRange);
            IXLWorksheet scratch = overlap ? from.Workbook.AddWorksheet() : null;
            IXLRange source = overlap ? scratch.Range(1, 1, LastRow - Row + 1, LastColumn - Column + 1) : XLRange;
            if (overlap)
            {
                XLRange.CopyTo(scratch.FirstCell());
                XLRange.Clear(XLClearOptions.All);
            }
            source.CopyTo(target.XLRange.FirstCell());
            if (overlap)
            {
                scratch.Delete();
            }
            else
            {
                XLRange.Clear(XLClearOptions.All);
            }
            foreach (IXLCell cell in WorksheetImpl.WorkbookImpl.Book.Worksheets.SelectMany(sheet => sheet.CellsUsed(c => c.HasFormula)).ToList())
            {
                if (cell.Worksheet != to || !landed.Contains((cell.Address.RowNumber, cell.Address.ColumnNumber)))
                {
                    cell.FormulaA1 = Follow(cell.FormulaA1, cell.Worksheet, cell.Worksheet);
                }
            }
            foreach (var (cell, formula) in moved)
            {
                cell.FormulaA1 = Follow(formula, from, to);
            }

            // The formula with each reference that lies inside the moved cells shifted to where they went;
            // home is the sheet its plain references name, and the formula now stands on sheet owner.
            string Follow(string formula, IXLWorksheet home, IXLWorksheet owner) =>
                Regex.Replace(formula, "\"(?:[^\"]|\"\")*\"|" + WorkbookImpl.Reference, m =>
                {
                    if (m.Value.StartsWith('"'))
                    {
                        return m.Value;
                    }
                    var (sheetName, row1, column1, row2, column2) = WorkbookImpl.FormulaReferences(m.Value).First();
                    IXLWorksheet sheet = home;
                    if (sheetName != null && !home.Workbook.Worksheets.TryGetWorksheet(sheetName, out sheet))
                    {
                        return m.Value;
                    }
                    bool inside = sheet == from && row1 >= Row && row2 <= LastRow && column1 >= Column && column2 <= LastColumn;
                    var parts = new[] { 3, 4, 5, 6 }.Select(g => m.Groups[g]).Where(g => g.Success).OrderByDescending(g => g.Index);
                    string text = m.Value;
                    foreach (Group part in parts)
                    {
                        int at = part.Index - m.Index;
                        string value = !inside ? part.Value : char.IsDigit(part.Value[0])
                            ? (int.Parse(part.Value, CultureInfo.InvariantCulture) + rows).ToString(CultureInfo.InvariantCulture)
                            : XLHelper.GetColumnLetterFromNumber(XLHelper.GetColumnNumberFromLetter(part.Value) + columns);
                        text = text.Substring(0, at) + value + text.Substring(at + part.Length);
                    }
                    IXLWorksheet now = inside ? to : sheet;
                    int bang = text.IndexOf('!');
                    if (bang > 0 && now == sheet)
                    {
                        return text;
                    }
                    text = bang > 0 ? text.Substring(bang + 1) : text;
                    return now == owner ? text : "'" + now.Name.Replace("'", "''", StringComparison.Ordinal) + "'!" + text;
                });
        }

        public void UnMerge() => XLRange.Unmerge();

        public IEnumerator<IRange> GetEnumerator() => ((IEnumerable<IRange>)Cells).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>A cell value as XlsIO hands it out: double, bool, DateTime, text, error text, or null.</summary>
        internal static object ToObject(XLCellValue value)
        {
            if (value.IsBlank) return null;
            if (value.IsNumber) return value.GetNumber();
            if (value.IsBoolean) return value.GetBoolean();
            if (value.IsDateTime) return value.GetDateTime();
            if (value.IsTimeSpan) return value.GetTimeSpan();
            return value.ToString(CultureInfo.InvariantCulture);
        }

        internal static XLCellValue ToCellValue(object value) => value switch
        {
            null => Blank.Value,
            string text => Parse(text),
            bool flag => flag,
            DateTime date => date,
            TimeSpan time => time,
            IConvertible number when value is not char => Convert.ToDouble(number, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        /// <summary>The first cell's value (see <see cref="ValueOf"/>).</summary>
        private XLCellValue FirstValue => ValueOf(FirstCell);

        /// <summary>A cell's value; a formula in a circular reference, which ClosedXML leaves blank or cannot compute, gives 0 as a spreadsheet shows it.</summary>
        internal static XLCellValue ValueOf(IXLCell cell)
        {
            if (Kept(cell))
            {
                return cell.CachedValue;
            }
            try { return cell.HasFormula && cell.Value.IsBlank ? 0 : cell.Value; } catch (InvalidOperationException) { return 0; }
        }

        /// <summary>A cell's formatted text; a formula in a circular reference gives "0".</summary>
        internal static string Formatted(IXLCell cell)
        {
            // ClosedXML's formatter takes a bare "¤" (the invariant culture's currency symbol) for no
            // literal and gives back the format text: the cell of its own formats it with "¤" escaped.
            string format = cell.Style.NumberFormat.Format;
            bool kept = Kept(cell), symbol = format.Contains('¤');
            if (kept || symbol)
            {
                // ClosedXML formats only a cell's current value: a cell of its own, styled alike, formats the kept one.
                lock (KeptFormatter)
                {
                    KeptFormatter.Style = cell.Style;
                    if (symbol)
                    {
                        KeptFormatter.Style.NumberFormat.Format = Regex.Replace(format, "(?<![\\\\\"$])¤", "\\¤");
                    }
                    try { KeptFormatter.Value = kept ? cell.CachedValue : cell.Value; } catch (InvalidOperationException) { return "0"; }
                    return KeptFormatter.GetFormattedString();
                }
            }
            try { return cell.HasFormula && cell.Value.IsBlank ? "0" : cell.GetFormattedString(); } catch (InvalidOperationException) { return "0"; }
        }

        private static readonly IXLCell KeptFormatter = new XLWorkbook().AddWorksheet().Cell(1, 1);

        /// <summary>
        /// Whether a formula keeps its last result instead of being computed on reading: in manual
        /// calculation, until the workbook is calculated (a formula never computed yet is computed).
        /// </summary>
        private static bool Kept(IXLCell cell) =>
            cell.HasFormula && cell.Worksheet.Workbook.CalculateMode == XLCalculateMode.Manual && cell.NeedsRecalculation && !cell.CachedValue.IsBlank;

        private static string FormatValue(XLCellValue value) => value.IsNumber ? value.GetNumber().ToString(CultureInfo.InvariantCulture) : ToObject(value)?.ToString() ?? string.Empty;
    }

    public partial class ExtendedFormatImpl : IExtendedFormat
    {
        public bool Locked
        {
            get => Range.FirstCell().Style.Protection.Locked;
            set => Range.Style.Protection.Locked = value;
        }
    }

    public partial class FontImpl
    {
        public bool Strikethrough
        {
            get => Shown.Strikethrough;
            set => font.Strikethrough = value;
        }
    }

    public partial class PictureShapeImpl : Syncfusion.XlsIO.Implementation.Shapes.ShapeImpl
    {
        protected override string ShapeName { get => Name; set => Name = value; }

        protected override int ShapeLeft { get => Left; set => Left = value; }

        protected override int ShapeTop { get => Top; set => Top = value; }

        protected override int ShapeWidth { get => Width; set => Width = value; }

        protected override int ShapeHeight { get => Height; set => Height = value; }

        protected override int ShapeLeftColumn
        {
            get => picture.TopLeftCell.Address.ColumnNumber;
            set => picture.MoveTo(picture.Worksheet.Cell(ShapeTopRow, value));
        }

        protected override int ShapeTopRow
        {
            get => picture.TopLeftCell.Address.RowNumber;
            set => picture.MoveTo(picture.Worksheet.Cell(value, ShapeLeftColumn));
        }

        protected override void ShapeRemove() => Remove();

        public string Name
        {
            get => picture.Name;
            set => picture.Name = value;
        }

        // Left and Top are pixels from the sheet's top-left corner: a picture anchored at a cell adds
        // the columns and rows before that cell to its offset. Setting them lets the picture float
        // free at that place (ClosedXML takes pixel offsets only so).
        public int Left
        {
            get => picture.Placement == XLPicturePlacement.FreeFloating ? picture.Left
                : picture.Left + Enumerable.Range(1, picture.TopLeftCell.Address.ColumnNumber - 1).Sum(c => picture.Worksheet.Column(c).IsHidden ? 0 : (int)Math.Round((picture.Worksheet.Column(c).Width * 7) + 5));
            set => picture.MoveTo(value, Top);
        }

        public int Top
        {
            get => picture.Placement == XLPicturePlacement.FreeFloating ? picture.Top
                : picture.Top + Enumerable.Range(1, picture.TopLeftCell.Address.RowNumber - 1).Sum(r => picture.Worksheet.Row(r).IsHidden ? 0 : (int)Math.Round(picture.Worksheet.Row(r).Height * 96 / 72));
            set => picture.MoveTo(Left, value);
        }

        public Image Picture
        {
            get
            {
                picture.ImageStream.Position = 0;
                using var copy = new MemoryStream();
                picture.ImageStream.CopyTo(copy);
                return new Image(copy.ToArray());
            }
        }

        public void Remove() => picture.Delete();
    }

    /// <summary>A chart's shape; charts are kept as a plain model, not drawn into the saved file.</summary>
    public partial class ChartShapeImpl : IChartLegend, IChartSeries
    {
        internal WorksheetImpl Parent { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; } = 480;

        public int Height { get; set; } = 288;

        public ExcelChartType ChartType { get; set; }

        public IRange DataRange { get; set; }

        public bool HasTitle { get; set; }

        public bool IsSeriesInRows { get; set; }

        public IChartLegend Legend => this;

        public ExcelLegendPosition Position { get; set; }

        public IChartCategoryAxis PrimaryCategoryAxis { get; } = new ChartAxisImpl();

        public IChartValueAxis PrimaryValueAxis { get; } = new ChartAxisImpl();

        public IChartSeries Series => this;

        /// <summary>One series per data column (or row when IsSeriesInRows) after the first.</summary>
        public int Count => DataRange == null ? 0 : Math.Max(1, IsSeriesInRows ? DataRange.LastRow - DataRange.Row : DataRange.LastColumn - DataRange.Column);

        private readonly List<ChartSerieImpl> series = new List<ChartSerieImpl>();

        public IChartSerie this[int index]
        {
            get
            {
                while (series.Count <= index)
                {
                    series.Add(new ChartSerieImpl());
                }
                return series[index];
            }
        }

        public IWorkbook Workbook => Parent?.Workbook;

        public int Index => -1;

        public bool IsPasswordProtected => false;

        public ExcelSheetProtection Protection => ExcelSheetProtection.None;

        public WorksheetVisibility Visibility { get; set; }

        public IPictures Pictures => Parent?.Pictures;

        public ICharts Charts => Parent?.Charts;

        public void Protect(string password, ExcelSheetProtection options)
        {
        }

        public void Unprotect(string password)
        {
        }

        public void Remove() => Parent?.RemoveChart(this);
    }

    /// <summary>A chart axis (plain model).</summary>
    public class ChartAxisImpl : IChartCategoryAxis, IChartValueAxis
    {
        public bool HasMajorGridLines { get; set; } = true;

        public bool HasMinorGridLines { get; set; }

        public string Title { get; set; }

        public bool Visible { get; set; } = true;
    }

    /// <summary>A chart series (plain model).</summary>
    public class ChartSerieImpl : IChartSerie, IChartDataPoints, IChartDataPoint, IChartDataLabels
    {
        public IChartDataPoints DataPoints => this;

        public IChartDataPoint DefaultDataPoint => this;

        public IChartDataLabels DataLabels => this;

        public bool IsValue { get; set; }

        public ExcelDataLabelPosition Position { get; set; }
    }

    /// <summary>The auto-filters of a worksheet over its filter range.</summary>
    public class AutoFiltersImpl : IAutoFilters
    {
        private readonly WorksheetImpl sheet;
        private readonly List<AutoFilterImpl> filters = new List<AutoFilterImpl>();
        private IRange filterRange;

        internal AutoFiltersImpl(WorksheetImpl sheet)
        {
            this.sheet = sheet;
        }

        public int Count => filterRange == null ? 0 : filterRange.LastColumn - filterRange.Column + 1;

        public IAutoFilter this[int index]
        {
            get
            {
                while (filters.Count <= index)
                {
                    filters.Add(new AutoFilterImpl(this, (filterRange?.Column ?? 1) - 1 + filters.Count));
                }
                return filters[index];
            }
        }

        /// <summary>The filtered block; setting it puts the filter buttons on its first row of the saved file.</summary>
        public IRange FilterRange
        {
            get => filterRange;
            set
            {
                if (filters.Any(f => f.IsFiltered))
                {
                    // The rows the old filters hid are shown again.
                    filters.Clear();
                    Apply();
                }
                filterRange = value;
                filters.Clear();
                if (value == null)
                {
                    if (sheet.Sheet.AutoFilter.IsEnabled)
                    {
                        sheet.Sheet.AutoFilter.Clear();
                    }
                }
                else
                {
                    ((RangeImpl)value).XLRange.SetAutoFilter();
                }
            }
        }

        /// <summary>Sorts the filter range below its header row; its sort fields stay for the sort icons.</summary>
        public IDataSort DataSorter
        {
            get
            {
                sorter ??= new DataSortImpl();
                sorter.SortRange = filterRange;
                sorter.HasHeader = true;
                return sorter;
            }
        }

        private DataSortImpl sorter;

        /// <summary>
        /// Filters the range as the vendor library does on each change of a column filter: a row
        /// below the header row is hidden when some column's filter rejects its cell, else shown.
        /// </summary>
        internal void Apply()
        {
            if (filterRange == null)
            {
                return;
            }
            IXLWorksheet xl = sheet.Sheet;
            for (int row = filterRange.Row + 1; row <= filterRange.LastRow; row++)
            {
                bool shown = filters.All(f => f.Matches(xl.Cell(row, f.m_colIndex)));
                if (shown && xl.Row(row).IsHidden)
                {
                    xl.Row(row).Unhide();
                }
                else if (!shown && !xl.Row(row).IsHidden)
                {
                    xl.Row(row).Hide();
                }
            }
        }
    }

    /// <summary>The filter of one column: its values, relative-date filter or conditions filter the owner's range.</summary>
    public class AutoFilterImpl : IAutoFilter
    {
        public int m_colIndex;

        private readonly AutoFiltersImpl owner;
        private bool isAnd = true;

        internal AutoFilterImpl(AutoFiltersImpl owner, int columnIndex)
        {
            this.owner = owner;
            m_colIndex = columnIndex + 1;
            FirstCondition = new AutoFilterConditionImpl(this);
            SecondCondition = new AutoFilterConditionImpl(this);
        }

        public IAutoFilterCondition FirstCondition { get; }

        public IAutoFilterCondition SecondCondition { get; }

        public bool IsAnd
        {
            get => isAnd;
            set { isAnd = value; Changed(); }
        }

        /// <summary>A condition is in use once it has a value.</summary>
        public bool IsFirstCondition => ((AutoFilterConditionImpl)FirstCondition).InUse;

        public bool IsSecondCondition => ((AutoFilterConditionImpl)SecondCondition).InUse;

        public bool IsFiltered => FilteredItems != null || IsFirstCondition || IsSecondCondition;

        public object FilteredItems { get; private set; }

        internal void Changed() => owner?.Apply();

        /// <summary>Whether the cell passes this column's filter.</summary>
        internal bool Matches(IXLCell cell)
        {
            string text = RangeImpl.Formatted(cell);
            if (FilteredItems is CombinationFilter combination)
            {
                string value = cell.Value.IsNumber ? cell.Value.GetNumber().ToString(CultureInfo.InvariantCulture) : cell.Value.ToString(CultureInfo.InvariantCulture);
                return text.Length == 0 ? combination.IsBlank : combination.TextFiltersCollection.Any(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Text, value, StringComparison.OrdinalIgnoreCase));
            }
            if (FilteredItems is DynamicFilter dynamic)
            {
                return cell.Value.IsDateTime && InPeriod(cell.Value.GetDateTime().Date, dynamic.DateFilterType);
            }
            bool first = ((AutoFilterConditionImpl)FirstCondition).Matches(cell, text);
            if (!IsSecondCondition)
            {
                return first;
            }
            bool second = ((AutoFilterConditionImpl)SecondCondition).Matches(cell, text);
            return IsAnd ? first && second : first || second;
        }

        private static bool InPeriod(DateTime date, DynamicFilterType type)
        {
            DateTime today = DateTime.Today;
            DateTime week = today.AddDays(-(int)today.DayOfWeek);
            int quarter = (today.Month - 1) / 3;
            DateTime quarterStart = new DateTime(today.Year, quarter * 3 + 1, 1);
            DateTime month = new DateTime(today.Year, today.Month, 1);
            (DateTime from, DateTime to) = type switch
            {
                DynamicFilterType.Today => (today, today.AddDays(1)),
                DynamicFilterType.Yesterday => (today.AddDays(-1), today),
                DynamicFilterType.Tomorrow => (today.AddDays(1), today.AddDays(2)),
                DynamicFilterType.ThisWeek => (week, week.AddDays(7)),
                DynamicFilterType.LastWeek => (week.AddDays(-7), week),
                DynamicFilterType.NextWeek => (week.AddDays(7), week.AddDays(14)),
                DynamicFilterType.ThisMonth => (month, month.AddMonths(1)),
                DynamicFilterType.LastMonth => (month.AddMonths(-1), month),
                DynamicFilterType.NextMonth => (month.AddMonths(1), month.AddMonths(2)),
                DynamicFilterType.ThisQuarter => (quarterStart, quarterStart.AddMonths(3)),
                DynamicFilterType.LastQuarter => (quarterStart.AddMonths(-3), quarterStart),
                DynamicFilterType.NextQuarter => (quarterStart.AddMonths(3), quarterStart.AddMonths(6)),
                DynamicFilterType.ThisYear => (new DateTime(today.Year, 1, 1), new DateTime(today.Year + 1, 1, 1)),
                DynamicFilterType.LastYear => (new DateTime(today.Year - 1, 1, 1), new DateTime(today.Year, 1, 1)),
                DynamicFilterType.NextYear => (new DateTime(today.Year + 1, 1, 1), new DateTime(today.Year + 2, 1, 1)),
                _ => (DateTime.MinValue, DateTime.MaxValue),
            };
            return date >= from && date < to;
        }

        public void AddTextFilter(string filterValue) => AddTextFilter(new[] { filterValue });

        public void AddTextFilter(IEnumerable<string> filterValues)
        {
            var combination = FilteredItems as CombinationFilter ?? new CombinationFilter();
            foreach (var value in filterValues)
            {
                if (string.IsNullOrEmpty(value))
                {
                    combination.IsBlank = true;
                }
                else
                {
                    combination.Items.Add(new TextFilter { Text = value });
                }
            }
            FilteredItems = combination;
            Changed();
        }

        public void AddDynamicFilter(DynamicFilterType dateFilterType)
        {
            FilteredItems = new DynamicFilter { DateFilterType = dateFilterType };
            Changed();
        }

        public void Clear()
        {
            FilteredItems = null;
            ((AutoFilterConditionImpl)FirstCondition).Reset();
            ((AutoFilterConditionImpl)SecondCondition).Reset();
            isAnd = true;
            Changed();
        }
    }

    /// <summary>One condition of a column filter.</summary>
    public class AutoFilterConditionImpl : IAutoFilterCondition
    {
        private readonly AutoFilterImpl filter;

        internal AutoFilterConditionImpl(AutoFilterImpl filter)
        {
            this.filter = filter;
        }

        private ExcelFilterCondition conditionOperator = ExcelFilterCondition.Equal;
        private string text;
        private double number;
        private string value;

        public ExcelFilterCondition ConditionOperator
        {
            get => conditionOperator;
            set { conditionOperator = value; filter.Changed(); }
        }

        public ExcelFilterDataType DataType { get; set; }

        /// <summary>A text value (the condition compares cell texts).</summary>
        public string String
        {
            get => text;
            set { text = value; DataType = value == null ? ExcelFilterDataType.NotUsed : ExcelFilterDataType.String; filter.Changed(); }
        }

        /// <summary>A number value (the condition compares cell numbers).</summary>
        public double Double
        {
            get => number;
            set { number = value; DataType = ExcelFilterDataType.FloatingPoint; filter.Changed(); }
        }

        public string Value
        {
            get => value;
            set { this.value = value; filter.Changed(); }
        }

        internal bool InUse => DataType != ExcelFilterDataType.NotUsed || value != null;

        public void Clear()
        {
            Reset();
            filter.Changed();
        }

        internal void Reset()
        {
            conditionOperator = ExcelFilterCondition.Equal;
            DataType = ExcelFilterDataType.NotUsed;
            text = null;
            number = 0;
        }

        /// <summary>Whether the cell (with its shown text) meets the condition; an unused condition passes all.</summary>
        internal bool Matches(IXLCell cell, string shown)
        {
            if (!InUse)
            {
                return true;
            }
            int order;
            string operand = DataType == ExcelFilterDataType.FloatingPoint ? null : text ?? value ?? string.Empty;
            double target = number;
            if (operand == null || (cell.Value.IsNumber && double.TryParse(operand, NumberStyles.Any, CultureInfo.CurrentCulture, out target)))
            {
                if (!cell.Value.IsNumber)
                {
                    return conditionOperator == ExcelFilterCondition.NotEqual || conditionOperator == ExcelFilterCondition.DoesNotContain;
                }
                order = cell.Value.GetNumber().CompareTo(target);
                operand = target.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                order = string.Compare(shown, operand, StringComparison.CurrentCultureIgnoreCase);
            }
            StringComparison ignoreCase = StringComparison.CurrentCultureIgnoreCase;
            return conditionOperator switch
            {
                ExcelFilterCondition.Equal => order == 0,
                ExcelFilterCondition.NotEqual => order != 0,
                ExcelFilterCondition.Less => order < 0,
                ExcelFilterCondition.LessOrEqual => order <= 0,
                ExcelFilterCondition.Greater => order > 0,
                ExcelFilterCondition.GreaterOrEqual => order >= 0,
                ExcelFilterCondition.Contains => shown.Contains(operand, ignoreCase),
                ExcelFilterCondition.DoesNotContain => !shown.Contains(operand, ignoreCase),
                ExcelFilterCondition.BeginsWith => shown.StartsWith(operand, ignoreCase),
                ExcelFilterCondition.DoesNotBeginWith => !shown.StartsWith(operand, ignoreCase),
                ExcelFilterCondition.EndsWith => shown.EndsWith(operand, ignoreCase),
                ExcelFilterCondition.DoesNotEndWith => !shown.EndsWith(operand, ignoreCase),
                _ => true,
            };
        }
    }

    /// <summary>Sorts a range by its fields through ClosedXML.</summary>
    public class DataSortImpl : IDataSort, ISortFields
    {
        private readonly List<SortFieldImpl> fields = new List<SortFieldImpl>();

        public IRange SortRange { get; set; }

        public bool HasHeader { get; set; }

        public ISortFields SortFields => this;

        public int Count => fields.Count;

        public ISortField this[int index] => fields[index];

        /// <summary>Adds a sort field; a field already on the same column is replaced.</summary>
        public ISortField Add(int key, SortOn sortBasedOn, OrderBy orderBy)
        {
            fields.RemoveAll(f => f.Key == key);
            // The field keeps only its key and order, and sortBasedOn is dropped, so every field
            // sorts on cell values. XlsIO can also sort on cell colour or font colour.
            var field = new SortFieldImpl(fields) { Key = key, Order = orderBy };
            fields.Add(field);
            return field;
        }

        /// <summary>Keys are absolute column indexes (0-based) of the sheet.</summary>
        public void Sort()
        {
            var range = (RangeImpl)SortRange;
            var block = range.XLRange;
            if (HasHeader && range.LastRow > range.Row)
            {
                block = range.WorksheetImpl.Sheet.Range(range.Row + 1, range.Column, range.LastRow, range.LastColumn);
            }
            var orders = fields.Select(f => (f.Key - range.Column + 2).ToString(CultureInfo.InvariantCulture) + (f.Order == OrderBy.Descending ? " DESC" : " ASC"));
            block.Sort(string.Join(", ", orders), XLSortOrder.Ascending, false, true);
        }
    }

    /// <summary>A sort field.</summary>
    public class SortFieldImpl : ISortField
    {
        private readonly List<SortFieldImpl> fields;

        internal SortFieldImpl(List<SortFieldImpl> fields)
        {
            this.fields = fields;
        }

        public int Key { get; set; }

        public OrderBy Order { get; set; }

        /// <summary>Moves the field to the given place among the sort keys (0 sorts by it first).</summary>
        public void SetPriority(int priority)
        {
            fields.Remove(this);
            fields.Insert(Math.Max(0, Math.Min(priority, fields.Count)), this);
        }
    }

    /// <summary>A collection of ranges (a non-contiguous range); as a range it stands for its first area.</summary>
    public class RangesImpl : RangeImpl, IRanges
    {
        internal readonly List<IRange> Areas = new List<IRange>();

        internal RangesImpl(WorksheetImpl sheet)
            : base(sheet, sheet.Sheet.Range(1, 1, 1, 1))
        {
        }

        public void Add(IRange range) => Areas.Add(range);

        /// <summary>The areas as a reference with sheet names, for a defined name.</summary>
        internal string RefersTo => string.Join(",", Areas.Select(a => ((RangeImpl)a).XLRange.RangeAddress.ToStringFixed(XLReferenceStyle.A1, true)));
    }

    /// <summary>The defined names of a workbook (sheet null) or worksheet.</summary>
    public class NamesImpl : INames
    {
        private readonly WorkbookImpl book;
        private readonly WorksheetImpl sheet;

        internal NamesImpl(WorkbookImpl book, WorksheetImpl sheet)
        {
            this.book = book;
            this.sheet = sheet;
        }

        private IXLDefinedNames Names => sheet == null ? book.Book.DefinedNames : sheet.Sheet.DefinedNames;

        public int Count => Names.Count();

        /// <summary>
        /// Nothing is defined in the workbook or sheet until RefersToRange is set on the returned
        /// name, so Count and enumeration leave the name out until then. In XlsIO, Add puts the
        /// name into the collection at once.
        /// </summary>
        public IName Add(string name) => new NameImpl(book, name, sheet?.Name);

        public IName Add(string name, IRange namedRange)
        {
            if (namedRange is RangesImpl areas)
            {
                Names.Add(name, areas.RefersTo);
            }
            else
            {
                Names.Add(name, ((RangeImpl)namedRange).XLRange);
            }
            // Formulas naming it compute again (as after each change of a name below).
            book.Recalculate();
            return new NameImpl(book, name, sheet?.Name);
        }

        public void Remove(string name)
        {
            if (Names.Contains(name))
            {
                Names.Delete(name);
                book.Recalculate();
            }
        }

        public IEnumerator<IName> GetEnumerator() => Names.Select(n => (IName)new NameImpl(book, n.Name, sheet?.Name)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A defined name.</summary>
    public class NameImpl : IName
    {
        private readonly WorkbookImpl book;

        public bool m_isTableName;

        public bool m_isTableNamedRange;

        internal NameImpl(WorkbookImpl book, string name, string scope)
        {
            this.book = book;
            Name = name;
            Scope = scope ?? "Workbook";
        }

        public string Name { get; }

        public string Scope { get; }

        private IXLDefinedName Defined => Scope == "Workbook"
            ? (book.Book.DefinedNames.TryGetValue(Name, out var name) ? name : null)
            : (book.Book.Worksheet(Scope).DefinedNames.TryGetValue(Name, out var local) ? local : null);

        public IRange RefersToRange
        {
            get
            {
                var range = Defined?.Ranges.FirstOrDefault();
                return range == null ? null : new RangeImpl(book.Wrap(range.Worksheet), range.AsRange());
            }
            set
            {
                string target = value is RangesImpl areas ? areas.RefersTo : ((RangeImpl)value).XLRange.RangeAddress.ToStringFixed(XLReferenceStyle.A1, true);
                if (Defined == null)
                {
                    var names = Scope == "Workbook" ? book.Book.DefinedNames : book.Book.Worksheet(Scope).DefinedNames;
                    names.Add(Name, target);
                }
                else
                {
                    Defined.SetRefersTo(target);
                }
                book.Recalculate();
            }
        }
    }

    /// <summary>A hyperlink of a cell.</summary>
    public class HyperLinkImpl : IHyperLink
    {
        private readonly WorksheetImpl sheet;
        private readonly IXLCell cell;
        private ExcelHyperLinkType type;

        internal HyperLinkImpl(WorksheetImpl sheet, IXLCell cell)
        {
            this.sheet = sheet;
            this.cell = cell;
            type = cell.HasHyperlink && !cell.GetHyperlink().IsExternal ? ExcelHyperLinkType.Workbook : ExcelHyperLinkType.Url;
        }

        public ExcelHyperLinkType Type
        {
            get => type;
            set => type = value;
        }

        public string Address
        {
            get
            {
                if (!cell.HasHyperlink)
                {
                    return null;
                }
                var link = cell.GetHyperlink();
                return link.IsExternal ? link.ExternalAddress?.OriginalString : link.InternalAddress;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Delete();
                }
                else if (type == ExcelHyperLinkType.Workbook)
                {
                    cell.SetHyperlink(new XLHyperlink(value.TrimStart('#')));
                }
                else
                {
                    cell.SetHyperlink(Uri.TryCreate(value, UriKind.Absolute, out var uri) ? new XLHyperlink(uri) : new XLHyperlink(value));
                }
            }
        }

        public string TextToDisplay
        {
            get => cell.GetFormattedString();
            set => cell.Value = value;
        }

        public IRange Range => new RangeImpl(sheet, cell.AsRange());

        internal void Delete()
        {
            if (cell.HasHyperlink)
            {
                cell.GetHyperlink().Delete();
            }
        }
    }

    /// <summary>A conditional format rule (plain model, evaluated by the spreadsheet itself).</summary>
    public class ConditionalFormatImpl : IConditionalFormat, ITopBottom, IAboveBelowAverage, IDataBar, IColorScale, IIconSet
    {
        private readonly List<IColorConditionValue> criteria = new List<IColorConditionValue>();
        private readonly List<IConditionValue> iconCriteria = new List<IConditionValue> { new ConditionValueImpl(), new ConditionValueImpl(), new ConditionValueImpl() };

        public ExcelCFType FormatType { get; set; }

        public ExcelComparisonOperator Operator { get; set; }

        public string FirstFormula { get; set; }

        public string SecondFormula { get; set; }

        public string Text { get; set; }

        public CFTimePeriods TimePeriodType { get; set; }

        public Color BackColorRGB { get; set; }

        public Color FontColorRGB { get; set; }

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public ITopBottom TopBottom => this;

        public IAboveBelowAverage AboveBelowAverage => this;

        public IDataBar DataBar => this;

        public IColorScale ColorScale => this;

        public IIconSet IconSet => this;

        ExcelCFTopBottomType ITopBottom.Type { get; set; }

        public bool Percent { get; set; }

        public int Rank { get; set; } = 10;

        public ExcelCFAverageType AverageType { get; set; }

        public Color BarColor { get; set; }

        public bool ShowValue { get; set; } = true;

        public IList<IColorConditionValue> Criteria => criteria;

        public void SetConditionCount(int count)
        {
            criteria.Clear();
            for (int i = 0; i < count; i++)
            {
                criteria.Add(new ConditionValueImpl());
            }
        }

        ExcelIconSetType IIconSet.IconSet { get; set; }

        public IList<IConditionValue> IconCriteria => iconCriteria;

        public bool ShowIconOnly { get; set; }
    }

    /// <summary>A condition value of a colour scale or icon set.</summary>
    public class ConditionValueImpl : IColorConditionValue
    {
        public ConditionValueType Type { get; set; }

        public string Value { get; set; }

        public Color FormatColorRGB { get; set; }
    }

    /// <summary>A data validation of a range (plain model, checked by the spreadsheet itself).</summary>
    public class DataValidationImpl : IDataValidation
    {
        private readonly RangeImpl range;
        private string pendingKey;

        internal DataValidationImpl(RangeImpl range, string pendingKey = null)
        {
            this.range = range;
            this.pendingKey = pendingKey;
            DataRange = range;
        }

        public ExcelDataType AllowType { get; set { field = value; Register(); } }

        public ExcelDataValidationComparisonOperator CompareOperator { get; set { field = value; Register(); } }

        public string FirstFormula { get; set { field = value; Register(); } }

        public string SecondFormula { get; set { field = value; Register(); } }

        public DateTime FirstDateTime { get; set { field = value; Register(); } }

        public DateTime SecondDateTime { get; set { field = value; Register(); } }

        public bool IsEmptyCellAllowed { get; set { field = value; Register(); } } = true;

        public bool IsSuppressDropDownArrow { get; set { field = value; Register(); } }

        public string[] ListOfValues { get; set { field = value; Register(); } }

        /// <summary>Adds a validation made by reading a cell's DataValidation to its sheet.</summary>
        private void Register()
        {
            if (pendingKey != null)
            {
                range.WorksheetImpl.dataValidations[pendingKey] = this;
                pendingKey = null;
            }
        }

        public IRange DataRange { get; set; }

        internal bool Contains(int row, int column) => row >= range.Row && row <= range.LastRow && column >= range.Column && column <= range.LastColumn;

        internal bool Intersects(IRange other) => other.Row <= range.LastRow && other.LastRow >= range.Row && other.Column <= range.LastColumn && other.LastColumn >= range.Column;
    }
}

namespace Syncfusion.Drawing
{
    /// <summary>An image's bytes (the picture of a picture shape).</summary>
    public class Image
    {
        public Image(byte[] imageData)
        {
            ImageData = imageData;
        }

        public byte[] ImageData { get; }
    }
}

namespace Syncfusion.XlsIO.Implementation
{
    // A ClosedXML range object made for an address keeps a style of its own that starts as the
    // worksheet default, so the formats shown by the cells are read from the first cell's style;
    // changes still go to the whole range.
    public partial class FontImpl
    {
        private readonly IXLFont shown;

        internal FontImpl(IXLFont font, IXLFont shown)
            : this(font)
        {
            this.shown = shown;
        }

        private IXLFont Shown => shown ?? font;
    }

    public partial class BorderImpl
    {
        private IXLBorder Shown => range.FirstCell().Style.Border;
    }
}
