// Stand-in: the application, workbook and worksheet members of Syncfusion.XlsIO that the 001
// spreadsheet calls (replaces more of the vendor's ApplicationImpl/WorkbookImpl/WorksheetImpl).
// Worksheets, names, protection, row heights, column widths, insert/delete, find, sort and
// auto-filter ranges go to the ClosedXML workbook; charts, conditional formats and data
// validations are kept as a plain model beside it (the last two read from and written to the file
// by WorksheetRules.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Syncfusion.XlsIO.Calculate;
using Syncfusion.XlsIO.Implementation.Collections;
using Syncfusion.XlsIO.Interfaces;
using Syncfusion.XlsIO.Parser.Biff_Records;

namespace Syncfusion.XlsIO.Implementation
{
    public partial class ApplicationImpl
    {
        /// <summary>Kept for callers that turn feature logging off; nothing is ever logged.</summary>
        public static bool IsTelemetryFeatureLogEnabled { get; set; }

        /// <summary>Width in pixels of a space in the standard font.</summary>
        public int SpaceWidth { get; set; } = 7;

        public event SubstituteFontEventHandler SubstituteFont;

        /// <summary>Opens a workbook, an encrypted one with its password; any failure (a wrong password too) is an UnauthorizedAccessException.</summary>
        public IWorkbook Open(Stream stream, ExcelParseOptions options, bool isReadOnly, string password)
        {
            // The parse options and the read-only flag are ignored in this stub, unlike XlsIO,
            // which applies them when it reads the file.
            try
            {
                return Open(stream, password);
            }
            catch (Exception ex) when (ex is not OutOfMemoryException)
            {
                throw new UnauthorizedAccessException("The workbook cannot be opened with this password.", ex);
            }
        }
    }

    public partial class WorkbookImpl : ICalculationOptions
    {
        /// <summary>Whether the workbook was read from CSV text.</summary>
        public bool m_isCSVFile;

        private readonly List<IXLCell> formatStore = new List<IXLCell>();
        private XLWorkbook formatBook;
        private NamesImpl names;
        private bool isCellProtection;
        private bool isWindowProtection;

        public IWorksheet ActiveSheet => this[ActiveSheetIndex];

        public int ActiveSheetIndex
        {
            get
            {
                var active = Book.Worksheets.FirstOrDefault(s => s.TabActive);
                return active == null ? 0 : active.Position - 1;
            }
            set
            {
                foreach (var sheet in Book.Worksheets)
                {
                    sheet.TabActive = sheet.Position - 1 == value;
                    sheet.TabSelected = sheet.TabActive;
                }
            }
        }

        public ICalculationOptions CalculationOptions => this;

        public ExcelCalculationMode CalculationMode
        {
            get => Book.CalculateMode == XLCalculateMode.Manual ? ExcelCalculationMode.Manual : ExcelCalculationMode.Automatic;
            set => Book.CalculateMode = value == ExcelCalculationMode.Manual ? XLCalculateMode.Manual : XLCalculateMode.Auto;
        }

        public bool IsCellProtection => isCellProtection;

        public bool IsWindowProtection => isWindowProtection;

        public INames Names => names ??= new NamesImpl(this, null);

        /// <summary>The password that a workbook saved as xlsx is encrypted with (none when empty).</summary>
        public string PasswordToOpen { get; set; }

        /// <summary>The default font of the workbook at index 0.</summary>
        public FontsCollection InnerFonts => new FontsCollection(Book);

        /// <summary>Cell formats recorded by RangeImpl.ExtendedFormatIndex.</summary>
        public ExtendedFormatsCollection InnerExtFormats => new ExtendedFormatsCollection(this);

        /// <summary>
        /// Close does nothing in this stub, unlike XlsIO, where closing a workbook releases it and
        /// its resources.
        /// </summary>
        public void Close()
        {
        }

        public IDataSort CreateDataSorter() => new DataSortImpl();

        public void Protect(bool isProtectWindow, bool isProtectContent, string password)
        {
            isWindowProtection = isProtectWindow;
            isCellProtection = isProtectContent;
            var protection = Book.Protect(string.IsNullOrEmpty(password) ? null : password);
            protectionPassword = password;
        }

        // ClosedXML lifts a workbook's protection with any password; the one given here is checked.
        private string protectionPassword;

        public void Unprotect(string password)
        {
            if (!string.IsNullOrEmpty(protectionPassword) && !string.IsNullOrEmpty(password) && password != protectionPassword)
            {
                throw new ArgumentException("Invalid password");
            }
            Book.Unprotect(string.IsNullOrEmpty(password) ? null : password);
            isWindowProtection = false;
            isCellProtection = false;
        }

        public IWorksheet Create() => Create(NextSheetName());

        public IWorksheet Create(string name) => Wrap(Book.Worksheets.Add(name));

        public IWorksheet AddCopy(IWorksheet sheet)
        {
            var source = ((WorksheetImpl)sheet).Sheet;
            string name = source.Name;
            for (int i = 2; Book.Worksheets.Contains(name); i++)
            {
                name = source.Name + " (" + i.ToString(CultureInfo.InvariantCulture) + ")";
            }
            var copy = source.CopyTo(Book, name);
            return Wrap(copy);
        }

        public void Remove(int index) => Book.Worksheet(index + 1).Delete();

        public void Remove(IWorksheet sheet) => ((WorksheetImpl)sheet).Sheet.Delete();

        public int IndexOf(IWorksheet sheet) => sheet == null ? -1 : sheet.Index;

        private string NextSheetName()
        {
            int n = Book.Worksheets.Count + 1;
            while (Book.Worksheets.Contains("Sheet" + n.ToString(CultureInfo.InvariantCulture)))
            {
                n++;
            }
            return "Sheet" + n.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Records a copy of a cell's format and gives its index.</summary>
        internal ushort StoreFormat(IXLStyle style)
        {
            formatBook ??= new XLWorkbook();
            var sheet = formatBook.Worksheets.Count == 0 ? formatBook.AddWorksheet("Formats") : formatBook.Worksheet(1);
            var cell = sheet.Cell(formatStore.Count + 1, 1);
            cell.Style = style;
            formatStore.Add(cell);
            return (ushort)(formatStore.Count - 1);
        }

        internal IXLCell StoredFormat(int index) => index >= 0 && index < formatStore.Count ? formatStore[index] : null;
    }

    /// <summary>A worksheet's row visibility and height state.</summary>
    public partial class WorksheetImpl : WorksheetBaseImpl, IInternalWorksheet, IPageSetup
    {
        private readonly HashSet<int> customHeightRows = new HashSet<int>();
        private AutoFiltersImpl autoFilters;
        private CalcEngine calcEngine;
        private NamesImpl names;
        private HyperLinksCollection hyperLinks;
        private ExcelSheetProtection protection;
        private string activeCell = "A1";

        internal readonly WorksheetConditionalFormats conditionalFormats = new WorksheetConditionalFormats();

        internal readonly Dictionary<string, DataValidationImpl> dataValidations = new Dictionary<string, DataValidationImpl>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The kind of a cell's value (GetCellType).</summary>
        [Flags]
        public enum TRangeValueType
        {
            Blank = 0,
            Error = 1,
            Boolean = 2,
            Number = 4,
            Formula = 8,
            String = 16,
        }

        public int Index => Sheet.Position - 1;

        public bool IsPasswordProtected => Sheet.IsProtected;

        public ExcelSheetProtection Protection => Sheet.IsProtected ? protection : ExcelSheetProtection.None;

        public WorksheetVisibility Visibility
        {
            get => Sheet.Visibility == XLWorksheetVisibility.Visible ? WorksheetVisibility.Visible : Sheet.Visibility == XLWorksheetVisibility.Hidden ? WorksheetVisibility.Hidden : WorksheetVisibility.StrongHidden;
            set => Sheet.Visibility = value == WorksheetVisibility.Visible ? XLWorksheetVisibility.Visible : value == WorksheetVisibility.Hidden ? XLWorksheetVisibility.Hidden : XLWorksheetVisibility.VeryHidden;
        }

        public IAutoFilters AutoFilters => autoFilters ??= new AutoFiltersImpl(this);

        public CalcEngine CalcEngine => calcEngine;

        public IDataSort DataSorter => dataSorter ??= new DataSortImpl();

        private DataSortImpl dataSorter;

        public IHyperLinks HyperLinks => hyperLinks ??= new HyperLinksCollection(this);

        public IRange[] MergedCells => Sheet.MergedRanges.Select(r => (IRange)new RangeImpl(this, r)).ToArray();

        public INames Names => names ??= new NamesImpl(WorkbookImpl, this);

        public IPageSetup PageSetup => this;

        public ExcelPageOrientation Orientation
        {
            get => Sheet.PageSetup.PageOrientation == XLPageOrientation.Landscape ? ExcelPageOrientation.Landscape : ExcelPageOrientation.Portrait;
            set => Sheet.PageSetup.PageOrientation = value == ExcelPageOrientation.Landscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
        }

        public bool PrintGridlines
        {
            get => Sheet.PageSetup.ShowGridlines;
            set => Sheet.PageSetup.ShowGridlines = value;
        }

        /// <summary>Default row height in points.</summary>
        public double StandardHeight
        {
            get => Sheet.RowHeight;
            set => Sheet.RowHeight = value;
        }

        /// <summary>Default column width in characters.</summary>
        public double StandardWidth
        {
            get => Sheet.ColumnWidth;
            set => Sheet.ColumnWidth = value;
        }

        public bool UsedRangeIncludesFormatting { get; set; } = true;

        public IRange UsedRange
        {
            get
            {
                var used = Sheet.RangeUsed(UsedRangeIncludesFormatting ? XLCellsUsedOptions.All : XLCellsUsedOptions.Contents);
                return new RangeImpl(this, used ?? Sheet.Range(1, 1, 1, 1));
            }
        }

        /// <summary>Work-sheet conditional formats, one collection per range.</summary>
        public WorksheetConditionalFormats ConditionalFormats => conditionalFormats;

        public int LastRowWithoutEmptyCell => Sheet.LastRowUsed(XLCellsUsedOptions.Contents)?.RowNumber() ?? 0;

        public int LastColumnWithoutEmptyCell => Sheet.LastColumnUsed(XLCellsUsedOptions.Contents)?.ColumnNumber() ?? 0;

        public void Protect(string password, ExcelSheetProtection options)
        {
            var sheetProtection = string.IsNullOrEmpty(password) ? Sheet.Protect() : Sheet.Protect(password);
            protection = options;
            XLSheetProtectionElements allowed = XLSheetProtectionElements.None;
            if (options.HasFlag(ExcelSheetProtection.FormattingCells)) allowed |= XLSheetProtectionElements.FormatCells;
            if (options.HasFlag(ExcelSheetProtection.FormattingColumns)) allowed |= XLSheetProtectionElements.FormatColumns;
            if (options.HasFlag(ExcelSheetProtection.FormattingRows)) allowed |= XLSheetProtectionElements.FormatRows;
            if (options.HasFlag(ExcelSheetProtection.InsertingColumns)) allowed |= XLSheetProtectionElements.InsertColumns;
            if (options.HasFlag(ExcelSheetProtection.InsertingRows)) allowed |= XLSheetProtectionElements.InsertRows;
            if (options.HasFlag(ExcelSheetProtection.InsertingHyperlinks)) allowed |= XLSheetProtectionElements.InsertHyperlinks;
            if (options.HasFlag(ExcelSheetProtection.Sorting)) allowed |= XLSheetProtectionElements.Sort;
            if (options.HasFlag(ExcelSheetProtection.Filtering)) allowed |= XLSheetProtectionElements.AutoFilter;
            if (options.HasFlag(ExcelSheetProtection.LockedCells)) allowed |= XLSheetProtectionElements.SelectLockedCells;
            if (options.HasFlag(ExcelSheetProtection.UnLockedCells)) allowed |= XLSheetProtectionElements.SelectUnlockedCells;
            sheetProtection.AllowElement(allowed);
        }

        public void Unprotect(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                Sheet.Unprotect();
            }
            else
            {
                Sheet.Unprotect(password);
            }
            protection = ExcelSheetProtection.None;
        }

        public void AutofitRow(int rowIndex)
        {
            customHeightRows.Remove(rowIndex);
            IXLRow row = Sheet.Row(rowIndex);
            row.AdjustToContents();
            // ClosedXML breaks a text at its line breaks only; a wrapped text also breaks at a
            // space where the line outgrows its column (less the cell's padding).
            var engine = ClosedXML.Graphics.DefaultGraphicEngine.Instance.Value;
            foreach (IXLCell cell in row.CellsUsed(c => c.Style.Alignment.WrapText))
            {
                double width = GetColumnWidthInPixels(cell.Address.ColumnNumber) - 6;
                int lines = 0;
                foreach (string paragraph in cell.GetFormattedString().Split('\n'))
                {
                    string line = null;
                    lines++;
                    foreach (string word in paragraph.Split(' '))
                    {
                        line = line == null ? word : line + " " + word;
                        if (line != word && engine.GetTextWidth(line, cell.Style.Font, 96) > width)
                        {
                            lines++;
                            line = word;
                        }
                    }
                }
                row.Height = Math.Max(row.Height, lines * engine.GetTextHeight(cell.Style.Font, 72));
            }
        }

        public void Calculate()
        {
            // A circular reference stays uncomputed (its cells read 0), as in a spreadsheet.
            WorkbookImpl.Recalculate();
        }

        public IRanges CreateRangesCollection() => new RangesImpl(this);

        IRange IWorksheet.this[string name] => Range[name];

        public void DeleteColumn(int index, int count) => Sheet.Columns(index, index + count - 1).Delete();

        public void DeleteRow(int index, int count) => Sheet.Rows(index, index + count - 1).Delete();

        public void DisableSheetCalculations() => calcEngine = null;

        public void EnableSheetCalculations() => calcEngine ??= new CalcEngine(this);

        /// <summary>
        /// The export options are ignored in this stub: columns are always named Column1, Column2
        /// and so on, and the first row of the range becomes data like the others, whereas in XlsIO
        /// the ColumnNames option takes the column names from that first row.
        /// </summary>
        public DataTable ExportDataTable(IRange range, ExcelExportDataTableOptions options)
        {
            var table = new DataTable(Name);
            for (int column = range.Column; column <= range.LastColumn; column++)
            {
                table.Columns.Add("Column" + (column - range.Column + 1).ToString(CultureInfo.InvariantCulture), typeof(object));
            }
            for (int row = range.Row; row <= range.LastRow; row++)
            {
                var values = new object[range.LastColumn - range.Column + 1];
                for (int column = range.Column; column <= range.LastColumn; column++)
                {
                    values[column - range.Column] = RangeImpl.ToObject(RangeImpl.ValueOf(Sheet.Cell(row, column))) ?? DBNull.Value;
                }
                table.Rows.Add(values);
            }
            return table;
        }

        public int ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn)
        {
            int row = firstRow;
            if (isFieldNameShown)
            {
                for (int c = 0; c < dataTable.Columns.Count; c++)
                {
                    Sheet.Cell(row, firstColumn + c).Value = dataTable.Columns[c].ColumnName;
                }
                row++;
            }
            foreach (DataRow dataRow in dataTable.Rows)
            {
                for (int c = 0; c < dataTable.Columns.Count; c++)
                {
                    Sheet.Cell(row, firstColumn + c).Value = RangeImpl.ToCellValue(dataRow[c] is DBNull ? null : dataRow[c]);
                }
                row++;
            }
            return dataTable.Rows.Count;
        }

        public IRange[] FindAll(string findValue, ExcelFindType flags, ExcelFindOptions findOptions)
        {
            var comparison = findOptions.HasFlag(ExcelFindOptions.MatchCase) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            bool whole = findOptions.HasFlag(ExcelFindOptions.MatchEntireCellContent);
            var found = new List<IRange>();
            foreach (var cell in Sheet.CellsUsed(XLCellsUsedOptions.Contents).OrderBy(c => c.Address.RowNumber).ThenBy(c => c.Address.ColumnNumber))
            {
                string text = flags.HasFlag(ExcelFindType.Formula) && cell.HasFormula ? "=" + cell.FormulaA1 : RangeImpl.Formatted(cell);
                bool match = whole ? string.Equals(text, findValue, comparison) : text.IndexOf(findValue ?? string.Empty, comparison) >= 0;
                if (match)
                {
                    found.Add(new RangeImpl(this, cell.AsRange()));
                }
            }
            return found.Count == 0 ? null : found.ToArray();
        }

        public int GetColumnWidthInPixels(int iColumnIndex)
        {
            var column = Sheet.Column(iColumnIndex);
            // Uses a fixed 7 pixels per character plus 5 pixels for every workbook, where XlsIO
            // derives the width from the standard font.
            return column.IsHidden ? 0 : (int)Math.Round((column.Width * 7) + 5);
        }

        public int GetRowHeightInPixels(int iRowIndex)
        {
            var row = Sheet.Row(iRowIndex);
            return row.IsHidden ? 0 : (int)Math.Round(row.Height * 96 / 72);
        }

        /// <summary>
        /// The insert options are ignored in this stub, so the new columns get whatever format
        /// ClosedXML gives them, unlike XlsIO, which formats them as before, as after or by default
        /// according to the option.
        /// </summary>
        public void InsertColumn(int index, int count, ExcelInsertOptions options)
        {
            Sheet.Column(index).InsertColumnsBefore(count);
        }

        /// <summary>
        /// The insert options are ignored here as well, so the new rows are formatted by ClosedXML
        /// rather than as the option asks, as XlsIO would do.
        /// </summary>
        public void InsertRow(int index, int count, ExcelInsertOptions options)
        {
            Sheet.Row(index).InsertRowsAbove(count);
        }

        public void SaveAs(Stream stream, string separator)
        {
            var used = Sheet.RangeUsed();
            var text = new StringBuilder();
            if (used != null)
            {
                int lastColumn = used.LastColumn().ColumnNumber();
                for (int row = 1; row <= used.LastRow().RowNumber(); row++)
                {
                    var cells = new List<string>();
                    for (int column = 1; column <= lastColumn; column++)
                    {
                        string value = RangeImpl.Formatted(Sheet.Cell(row, column));
                        if (value.Contains(separator, StringComparison.Ordinal) || value.Contains('"') || value.Contains('\n'))
                        {
                            value = "\"" + value.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
                        }
                        cells.Add(value);
                    }
                    text.Append(string.Join(separator, cells)).Append("\r\n");
                }
            }
            var bytes = new UTF8Encoding(false).GetBytes(text.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        public void SetRowHeight(int iRowIndex, double value)
        {
            customHeightRows.Add(iRowIndex);
            Sheet.Row(iRowIndex).Height = value;
        }

        public void SetRowHeightInPixels(int iRowIndex, double value) => SetRowHeight(iRowIndex, value * 72 / 96);

        /// <summary>The row at the 0-based index.</summary>
        public RowStorage GetOrCreateRow(int rowIndex, bool bCreate) => new RowStorage(this, rowIndex + 1);

        internal bool IsCustomHeight(int row) => customHeightRows.Contains(row);

        internal void SetCustomHeight(int row, bool value)
        {
            if (value)
            {
                customHeightRows.Add(row);
            }
            else
            {
                customHeightRows.Remove(row);
            }
        }

        internal void SetActiveCell(string address) => activeCell = address;

        public IRange GetActiveCell() => Range[activeCell];

        public SelectionRecord GetActiveSelection()
        {
            var range = (RangeImpl)Range[activeCell];
            return new SelectionRecord(new[] { new TAddr(range.Row - 1, range.Column - 1, range.LastRow - 1, range.LastColumn - 1) });
        }

        public TRangeValueType GetCellType(int row, int column, bool bNeedFormulaSubType)
        {
            var cell = Sheet.Cell(row, column);
            if (cell.HasFormula && !bNeedFormulaSubType)
            {
                return TRangeValueType.Formula;
            }
            var value = RangeImpl.ValueOf(cell);
            var type = value.IsBlank ? TRangeValueType.Blank : value.IsBoolean ? TRangeValueType.Boolean : value.IsError ? TRangeValueType.Error : value.IsText ? TRangeValueType.String : TRangeValueType.Number;
            return cell.HasFormula ? TRangeValueType.Formula | type : type;
        }

        public string GetText(int row, int column)
        {
            var value = RangeImpl.ValueOf(Sheet.Cell(row, column));
            return value.IsText ? value.GetText() : null;
        }

        IPictureShape IPictures.this[int index] => new PictureShapeImpl(Sheet.Pictures.ElementAt(index));

        IPictureShape IPictures.this[string name] => Sheet.Pictures.Contains(name) ? new PictureShapeImpl(Sheet.Picture(name)) : null;

        IEnumerator<IPictureShape> IEnumerable<IPictureShape>.GetEnumerator() => Sheet.Pictures.Select(p => (IPictureShape)new PictureShapeImpl(p)).ToList().GetEnumerator();

        IEnumerator<IChartShape> IEnumerable<IChartShape>.GetEnumerator() => charts.Cast<IChartShape>().ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => charts.GetEnumerator();

        public void RemoveAt(int index) => charts.RemoveAt(index);

        internal void RemoveChart(ChartShapeImpl chart) => charts.Remove(chart);
    }

    /// <summary>Worksheet helpers.</summary>
    public static class WorksheetHelper
    {
        /// <summary>The row at the 0-based index of a worksheet.</summary>
        public static RowStorage GetOrCreateRow(IInternalWorksheet sheet, int rowIndex, bool bCreate) => sheet?.GetOrCreateRow(rowIndex, bCreate);
    }

    /// <summary>Stand-in marker: the file-format serializer of the vendor package (not used here).</summary>
    public static class XlsSerialization
    {
    }

    /// <summary>The base of worksheets: the last row and column the sheet reports as used.</summary>
    public class WorksheetBaseImpl
    {
        public int LastRow { get; set; }

        public int LastColumn { get; set; }
    }

    /// <summary>The font-substitution request raised during PDF export.</summary>
    public class SubstituteFontEventArgs : EventArgs
    {
        public string OriginalFontName { get; set; }

        public string AlternateFontName { get; set; }

        public MemoryStream AlternateFontStream { get; set; }
    }

    /// <summary>The number format of a cell.</summary>
    public class FormatImpl
    {
        internal FormatImpl(string format, int id)
        {
            FormatString = format ?? string.Empty;
            Index = id;
        }

        public string FormatString { get; }

        public int Index { get; }

        /// <summary>DateTime for date and time formats, Number for other numeric ones, General or Text.</summary>
        public ExcelFormatType GetFormatType(double value)
        {
            if ((Index >= 14 && Index <= 22) || (Index >= 45 && Index <= 47))
            {
                return ExcelFormatType.DateTime;
            }
            string format = FormatString;
            if (format.Length == 0 || string.Equals(format, "General", StringComparison.OrdinalIgnoreCase))
            {
                return ExcelFormatType.General;
            }
            if (format == "@")
            {
                return ExcelFormatType.Text;
            }
            var plain = new StringBuilder();
            bool quoted = false, bracket = false;
            foreach (char c in format)
            {
                if (c == '"') quoted = !quoted;
                else if (c == '[') bracket = true;
                else if (c == ']') bracket = false;
                else if (!quoted && !bracket && c != '\\') plain.Append(char.ToLowerInvariant(c));
            }
            string p = plain.ToString();
            return p.IndexOfAny(new[] { 'd', 'm', 'y', 'h', 's' }) >= 0 ? ExcelFormatType.DateTime : ExcelFormatType.Number;
        }
    }

    /// <summary>A combination (value list) filter of a column.</summary>
    public class CombinationFilter : IEnumerable<object>
    {
        internal readonly List<object> Items = new List<object>();

        public int Count => Items.Count;

        public bool IsBlank { get; set; }

        public object this[int index] => Items[index];

        public List<TextFilter> TextFiltersCollection => Items.OfType<TextFilter>().ToList();

        public IEnumerator<object> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A text value of a combination filter.</summary>
    public class TextFilter
    {
        public string Text { get; set; }
    }

    /// <summary>A relative-date filter of a column.</summary>
    public class DynamicFilter
    {
        public DynamicFilterType DateFilterType { get; set; }
    }
}

namespace Syncfusion.XlsIO.Implementation.Collections
{
    /// <summary>A worksheet row: visibility, height, and whether its height was set by hand.</summary>
    public class RowStorage
    {
        private readonly WorksheetImpl sheet;
        private readonly int row;

        internal RowStorage(WorksheetImpl sheet, int row)
        {
            this.sheet = sheet;
            this.row = row;
        }

        public bool IsHidden
        {
            get => sheet.Sheet.Row(row).IsHidden;
            set
            {
                if (value)
                {
                    sheet.Sheet.Row(row).Hide();
                }
                else
                {
                    sheet.Sheet.Row(row).Unhide();
                }
            }
        }

        /// <summary>Height in points.</summary>
        public double Height
        {
            get => sheet.Sheet.Row(row).Height;
            set => sheet.Sheet.Row(row).Height = value;
        }

        /// <summary>Whether the height was set by hand (not fitted to the content).</summary>
        public bool IsBadFontHeight
        {
            get => sheet.IsCustomHeight(row);
            set => sheet.SetCustomHeight(row, value);
        }
    }

    /// <summary>The fonts of a workbook; index 0 is the default font.</summary>
    public class FontsCollection
    {
        private readonly XLWorkbook book;

        internal FontsCollection(XLWorkbook book)
        {
            this.book = book;
        }

        /// <summary>
        /// The index is ignored in this stub and the default font of the workbook is always
        /// returned, unlike XlsIO, which gives the font stored at that index.
        /// </summary>
        public FontImpl this[int index] => new FontImpl(book.Style.Font);
    }

    /// <summary>The cell formats recorded by RangeImpl.ExtendedFormatIndex.</summary>
    public class ExtendedFormatsCollection
    {
        private readonly WorkbookImpl book;

        internal ExtendedFormatsCollection(WorkbookImpl book)
        {
            this.book = book;
        }

        public ExtendedFormatImpl this[int index]
        {
            get
            {
                var cell = book.StoredFormat(index);
                return cell == null ? null : new ExtendedFormatImpl(cell.AsRange());
            }
        }
    }

    /// <summary>The hyperlinks of a worksheet, or of one range of it.</summary>
    public class HyperLinksCollection : IHyperLinks, IEnumerable<HyperLinkImpl>
    {
        private readonly WorksheetImpl sheet;
        private readonly IXLRange range;

        internal HyperLinksCollection(WorksheetImpl sheet, IXLRange range = null)
        {
            this.sheet = sheet;
            this.range = range;
        }

        private List<HyperLinkImpl> Links =>
            (range?.Cells(false).Where(c => c.HasHyperlink) ?? sheet.Sheet.CellsUsed(XLCellsUsedOptions.All, c => c.HasHyperlink)).Select(c => new HyperLinkImpl(sheet, c)).ToList();

        public int Count => Links.Count;

        public IHyperLink this[int index] => Links[index];

        public void RemoveAt(int index) => Links[index].Delete();

        public IHyperLink Add(IRange range) => new HyperLinkImpl(sheet, ((RangeImpl)range).XLRange.FirstCell());

        public IHyperLink Add(IRange range, ExcelHyperLinkType type, string address, string screenTip)
        {
            // The screen tip is ignored in this stub, unlike XlsIO, which stores it on the new
            // hyperlink.
            var link = (HyperLinkImpl)Add(range);
            link.Type = type;
            link.Address = address;
            return link;
        }

        public void Remove(HyperLinkImpl link) => link.Delete();

        public IEnumerator<HyperLinkImpl> GetEnumerator() => Links.GetEnumerator();

        IEnumerator<IHyperLink> IEnumerable<IHyperLink>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The conditional formats of one range.</summary>
    public class ConditionalFormats : IConditionalFormats
    {
        internal readonly List<ConditionalFormatImpl> Items = new List<ConditionalFormatImpl>();

        internal ConditionalFormats(string address)
        {
            Address = address;
        }

        public string Address { get; internal set; }

        /// <summary>The cell blocks of Address ("B2:B5 D2" gives two), 1-based.</summary>
        internal List<(string Sheet, int Row1, int Column1, int Row2, int Column2)> Areas => areas ??= WorkbookImpl.FormulaReferences(Address).ToList();

        private List<(string Sheet, int Row1, int Column1, int Row2, int Column2)> areas;

        public int Count => Items.Count;

        public IConditionalFormat this[int index] => Items[index];

        public IConditionalFormat AddCondition()
        {
            var format = new ConditionalFormatImpl();
            Items.Add(format);
            return format;
        }

        public void Remove() => Items.Clear();

        public void RemoveAt(int index) => Items.RemoveAt(index);

        public IEnumerator<IConditionalFormat> GetEnumerator() => Items.Cast<IConditionalFormat>().ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The conditional formats of a worksheet, one collection per range.</summary>
    public class WorksheetConditionalFormats : IEnumerable<ConditionalFormats>
    {
        internal readonly List<ConditionalFormats> Items = new List<ConditionalFormats>();

        public int Count => Items.Count;

        internal ConditionalFormats For(string address)
        {
            var formats = Items.FirstOrDefault(f => string.Equals(f.Address, address, StringComparison.OrdinalIgnoreCase));
            if (formats == null)
            {
                formats = new ConditionalFormats(address);
                Items.Add(formats);
            }
            return formats;
        }

        public IEnumerator<ConditionalFormats> GetEnumerator() => Items.Where(f => f.Count > 0).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The conditional formats a range sees: the rules of every format range that meets it (those
    /// of exactly this range last), as a cell reads the rules it is formatted by. Adding goes to
    /// this range's own collection; removing takes the rules off the format ranges that meet it.
    /// </summary>
    internal sealed class RangeConditionalFormats : IConditionalFormats
    {
        private readonly WorksheetConditionalFormats formats;
        private readonly string address;
        private readonly int row, column, lastRow, lastColumn;

        internal RangeConditionalFormats(WorksheetConditionalFormats formats, string address, int row, int column, int lastRow, int lastColumn)
        {
            this.formats = formats;
            this.address = address;
            (this.row, this.column, this.lastRow, this.lastColumn) = (row, column, lastRow, lastColumn);
        }

        private bool Meets(ConditionalFormats format) => format.Areas.Any(a => a.Row1 <= lastRow && a.Row2 >= row && a.Column1 <= lastColumn && a.Column2 >= column);

        private List<ConditionalFormats> Met =>
            formats.Items.Where(f => f.Count > 0 && Meets(f))
                .OrderBy(f => string.Equals(f.Address, address, StringComparison.OrdinalIgnoreCase)).ToList();

        private List<(ConditionalFormats Owner, ConditionalFormatImpl Rule)> Rules =>
            formats.Items.Count == 0 ? new List<(ConditionalFormats, ConditionalFormatImpl)>() : Met.SelectMany(f => f.Items.Select(rule => (f, rule))).ToList();

        public int Count => Rules.Count;

        public IConditionalFormat this[int index] => Rules[index].Rule;

        public IConditionalFormat AddCondition() => formats.For(address).AddCondition();

        public void Remove() => Met.ForEach(f => f.Remove());

        public void RemoveAt(int index)
        {
            var entry = Rules[index];
            entry.Owner.Items.Remove(entry.Rule);
        }

        public IEnumerator<IConditionalFormat> GetEnumerator() => Rules.Select(r => (IConditionalFormat)r.Rule).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Syncfusion.XlsIO.Parser.Biff_Records
{
    /// <summary>An address block of a selection (0-based).</summary>
    public struct TAddr
    {
        public TAddr(int firstRow, int firstCol, int lastRow, int lastCol)
        {
            EFirstRow = firstRow;
            EFirstCol = firstCol;
            ELastRow = lastRow;
            ELastCol = lastCol;
        }

        public int EFirstRow { get; set; }

        public int EFirstCol { get; set; }

        public int ELastRow { get; set; }

        public int ELastCol { get; set; }
    }

    /// <summary>The selection of a worksheet.</summary>
    public class SelectionRecord
    {
        public SelectionRecord(TAddr[] addr)
        {
            Addr = addr;
        }

        public TAddr[] Addr { get; }
    }

    /// <summary>Stand-in marker: the conditional-format record of the file format (not used here).</summary>
    public class CfRuleRecord
    {
    }
}
