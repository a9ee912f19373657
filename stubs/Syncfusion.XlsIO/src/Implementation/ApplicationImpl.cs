// Stand-in: the application and workbook classes of Syncfusion.XlsIO (replace the vendor's
// ApplicationImpl/WorkbookImpl). A workbook wraps a ClosedXML XLWorkbook: xlsx is written by
// ClosedXML, CSV by a plain writer of the first worksheet's used range.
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

        public IWorkbook Open(Stream stream)
        {
            var book = new WorkbookImpl(this, new XLWorkbook(stream), DefaultVersion);
            workbooks.Add(book);
            return book;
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
