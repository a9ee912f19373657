// Stand-in: the application and workbook classes of Syncfusion.XlsIO (replace the vendor's
// ApplicationImpl/WorkbookImpl). A workbook wraps a ClosedXML XLWorkbook: xlsx is read and written
// by ClosedXML, CSV read by a plain parser into one sheet and written by a plain writer of the
// first worksheet's used range.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Syncfusion.XlsIO.Implementation.PivotTables;

namespace Syncfusion.XlsIO.Implementation
{
    /// <summary>The application: default version and the workbooks it made.</summary>
    public partial class ApplicationImpl : IApplication, IWorkbooks
    {
        private readonly List<WorkbookImpl> workbooks = new List<WorkbookImpl>();

        public ExcelVersion DefaultVersion { get; set; } = ExcelVersion.Xlsx;

        public IWorkbooks Workbooks => this;

        public IWorkbook Create(int worksheetsQuantity)
        {
            var book = new WorkbookImpl(this, new XLWorkbook(), DefaultVersion);
            for (int i = 1; i <= worksheetsQuantity; i++)
            {
                book.Book.Worksheets.Add("Sheet" + i.ToString(CultureInfo.InvariantCulture));
            }
            workbooks.Add(book);
            return book;
        }

        /// <summary>Opens an xlsx workbook, or CSV text (any stream that is not a zip package) as one sheet.</summary>
        public IWorkbook Open(Stream stream)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            int first = stream.ReadByte(), second = stream.ReadByte();
            stream.Position = start;
            bool isZip = first == 'P' && second == 'K';
            var book = new WorkbookImpl(this, isZip ? new XLWorkbook(stream) : ReadCsv(stream), DefaultVersion) { m_isCSVFile = !isZip };
            workbooks.Add(book);
            return book;
        }

        /// <summary>
        /// CSV text into a one-sheet workbook: fields split at commas (quoted fields may hold commas,
        /// quotes and line breaks); a number becomes a number, a field starting with '=' a formula.
        /// </summary>
        private static XLWorkbook ReadCsv(Stream stream)
        {
            string text = new StreamReader(stream, Encoding.UTF8, true).ReadToEnd();
            var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Sheet1");
            int row = 1, column = 1, i = 0;
            var field = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            void Put()
            {
                string value = field.ToString();
                var cell = sheet.Cell(row, column);
                if (!wasQuoted && value.StartsWith('=') && value.Length > 1)
                {
                    cell.FormulaA1 = value.Substring(1);
                }
                else if (!wasQuoted && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    cell.Value = number;
                }
                else if (value.Length > 0)
                {
                    cell.Value = value;
                }
                field.Clear();
                wasQuoted = false;
            }
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = wasQuoted = true;
                }
                else if (c == ',')
                {
                    Put();
                    column++;
                }
                else if (c == '\n' || c == '\r')
                {
                    Put();
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row++;
                    column = 1;
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || column > 1)
            {
                Put();
            }
            return workbook;
        }

        internal void DisposeWorkbooks()
        {
            foreach (var book in workbooks)
            {
                book.Book.Dispose();
            }
            workbooks.Clear();
        }
    }

    /// <summary>A workbook over a ClosedXML workbook.</summary>
    public partial class WorkbookImpl : IWorkbook, IWorksheets, IPivotCaches
    {
        private readonly Dictionary<IXLWorksheet, WorksheetImpl> sheets = new Dictionary<IXLWorksheet, WorksheetImpl>();

        internal WorkbookImpl(ApplicationImpl application, XLWorkbook book, ExcelVersion version)
        {
            Application = application;
            Book = book;
            Version = version;
        }

        /// <summary>The ClosedXML workbook behind this one.</summary>
        internal XLWorkbook Book { get; }

        public IApplication Application { get; }

        public ExcelVersion Version { get; set; }

        public IWorksheets Worksheets => this;

        public IPivotCaches PivotCaches => this;

        public int Count => Book.Worksheets.Count;

        public IWorksheet this[int index] => Wrap(Book.Worksheet(index + 1));

        public IWorksheet this[string sheetName] => Book.Worksheets.TryGetWorksheet(sheetName, out var sheet) ? Wrap(sheet) : null;

        public IEnumerator<IWorksheet> GetEnumerator() => Book.Worksheets.OrderBy(s => s.Position).Select(Wrap).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal WorksheetImpl Wrap(IXLWorksheet sheet)
        {
            if (!sheets.TryGetValue(sheet, out var wrapped))
            {
                wrapped = new WorksheetImpl(this, sheet);
                sheets[sheet] = wrapped;
            }
            return wrapped;
        }

        public IPivotCache Add(IRange range) => new PivotCacheImpl((RangeImpl)range);

        public void SaveAs(Stream stream)
        {
            // Pivot tables are laid out in ClosedXML only now, so that every setting made after
            // they were added (fields, captions, options) is in place.
            foreach (var sheet in sheets.Values)
            {
                sheet.BuildPivotTables();
            }
            Book.SaveAs(stream);
        }

        public void SaveAs(Stream stream, string separator)
        {
            // CSV holds one sheet: the first tab. Each used row becomes one line, each cell its
            // shown text; a text holding the separator, a quote or a line break is quoted.
            var sheet = Book.Worksheets.OrderBy(s => s.Position).First();
            var used = sheet.RangeUsed();
            var text = new StringBuilder();
            if (used != null)
            {
                int lastColumn = used.LastColumn().ColumnNumber();
                for (int row = 1; row <= used.LastRow().RowNumber(); row++)
                {
                    var cells = new List<string>();
                    for (int column = 1; column <= lastColumn; column++)
                    {
                        cells.Add(Quote(sheet.Cell(row, column).GetFormattedString(), separator));
                    }
                    text.Append(string.Join(separator, cells)).Append("\r\n");
                }
            }
            var bytes = new UTF8Encoding(false).GetBytes(text.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Quote(string value, string separator)
        {
            if (value.Contains(separator, StringComparison.Ordinal) || value.Contains('"') || value.Contains('\n') || value.Contains('\r'))
            {
                return "\"" + value.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
            }
            return value;
        }
    }
}
