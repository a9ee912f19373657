// Stand-in: the application and workbook classes of Syncfusion.XlsIO (replace the vendor's
// ApplicationImpl/WorkbookImpl). A workbook wraps a ClosedXML XLWorkbook: xlsx is read and written
// by ClosedXML (inside NPOI's encrypted container when it has a password to open), .xls through
// NPOI's HSSF workbook, CSV read by a plain parser into one sheet and written by a plain writer of
// the first worksheet's used range.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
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

        /// <summary>
        /// Opens an xlsx workbook, an .xls workbook or an encrypted xlsx (both compound files; the
        /// encrypted one throws an ArgumentException without its password), or CSV text (any other
        /// stream) as one sheet.
        /// </summary>
        public IWorkbook Open(Stream stream) => Open(stream, (string)null);

        private IWorkbook Open(Stream stream, string password)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            int first = stream.ReadByte(), second = stream.ReadByte();
            stream.Position = start;
            bool isZip = first == 'P' && second == 'K', isCompound = first == 0xD0 && second == 0xCF;
            XLWorkbook opened;
            if (isCompound)
            {
                // NPOI closes the stream it reads; the caller may read it again (with a password).
                var container = new POIFSFileSystem(POIFSFileSystem.CreateNonClosingInputStream(stream));
                opened = EncryptedPackage.IsEncrypted(container) ? new XLWorkbook(new MemoryStream(EncryptedPackage.Read(container, password))) : XlsFile.Read(new HSSFWorkbook(container));
            }
            else
            {
                opened = isZip ? new XLWorkbook(stream) : ReadCsv(stream);
            }
            var book = new WorkbookImpl(this, opened, DefaultVersion) { m_isCSVFile = !isZip && !isCompound, PasswordToOpen = password };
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
            // The file keeps the formulas of a circular reference.
            bool circular = RestoreCircularFormulas();
            foreach (var sheet in sheets.Values)
            {
                sheet.WriteRulesToSheet();
            }
            if (Version == ExcelVersion.Excel97to2003)
            {
                XlsFile.Write(Book, stream);
            }
            else if (!string.IsNullOrEmpty(PasswordToOpen))
            {
                // A password to open encrypts the package.
                var package = new MemoryStream();
                Book.SaveAs(package);
                EncryptedPackage.Write(package.ToArray(), PasswordToOpen, stream);
            }
            else
            {
                Book.SaveAs(stream);
            }
            foreach (var sheet in sheets.Values)
            {
                sheet.RemoveWrittenRules();
            }
            if (circular)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// Formulas of the cells in a circular reference, by sheet and address. ClosedXML computes
        /// no formula of a workbook while a cycle stands, so these are kept aside and their cells
        /// hold 0 (as a spreadsheet shows them); the other formulas then compute.
        /// </summary>
        private readonly Dictionary<(IXLWorksheet, string), string> circularFormulas = new Dictionary<(IXLWorksheet, string), string>();

        /// <summary>The kept formula of a cell in a circular reference, or null.</summary>
        internal string CircularFormula(IXLCell cell) => circularFormulas.Count > 0 && circularFormulas.TryGetValue((cell.Worksheet, cell.Address.ToString()), out string formula) ? formula : null;

        /// <summary>
        /// Computes the workbook's formulas. The formulas in a circular reference are set aside
        /// first: ClosedXML throws on a cycle and is left unable to compute the others.
        /// </summary>
        internal void Recalculate()
        {
            RestoreCircularFormulas();
            SetAsideCircularFormulas();
            try
            {
                Book.RecalculateAllFormulas();
            }
            catch (InvalidOperationException)
            {
                // A cycle through references the search below does not read (whole columns, names).
            }
        }

        /// <summary>
        /// Sets aside the formulas in a circular reference. Also run as a formula is put in a cell,
        /// as ClosedXML computes any formula read before the next recalculation.
        /// </summary>
        internal void SetAsideCircularFormulas()
        {
            foreach (IXLCell cell in CircularCells())
            {
                circularFormulas[(cell.Worksheet, cell.Address.ToString())] = cell.FormulaA1;
                cell.Value = 0;
            }
        }

        internal static readonly System.Text.RegularExpressions.Regex Reference = new System.Text.RegularExpressions.Regex(
            @"(?<![\w.$])(?:(?:'((?:[^']|'')+)'|([A-Za-z_][\w.]*))!)?\$?([A-Za-z]{1,3})\$?(\d+)(?::\$?([A-Za-z]{1,3})\$?(\d+))?(?![\w(!])");

        /// <summary>
        /// The cell references and ranges a formula names, text in quotes left out: the sheet name
        /// when one is given (else null), then the first and last row and column in order.
        /// </summary>
        internal static IEnumerable<(string Sheet, int Row1, int Column1, int Row2, int Column2)> FormulaReferences(string formula)
        {
            formula = System.Text.RegularExpressions.Regex.Replace(formula, "\"(?:[^\"]|\"\")*\"", "\"\"");
            foreach (System.Text.RegularExpressions.Match m in Reference.Matches(formula))
            {
                string sheetName = m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'", StringComparison.Ordinal) : m.Groups[2].Success ? m.Groups[2].Value : null;
                int row1 = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture), column1 = XLHelper.GetColumnNumberFromLetter(m.Groups[3].Value.ToUpperInvariant());
                int row2 = m.Groups[6].Success ? int.Parse(m.Groups[6].Value, CultureInfo.InvariantCulture) : row1;
                int column2 = m.Groups[5].Success ? XLHelper.GetColumnNumberFromLetter(m.Groups[5].Value.ToUpperInvariant()) : column1;
                yield return (sheetName, Math.Min(row1, row2), Math.Min(column1, column2), Math.Max(row1, row2), Math.Max(column1, column2));
            }
        }

        /// <summary>The formula cells that depend on themselves through the cell references of formulas.</summary>
        private List<IXLCell> CircularCells()
        {
            var formulas = Book.Worksheets.SelectMany(sheet => sheet.CellsUsed(c => c.HasFormula)).ToList();
            var index = formulas.ToDictionary(c => (c.Worksheet, c.Address.RowNumber, c.Address.ColumnNumber));
            var edges = new Dictionary<IXLCell, List<IXLCell>>();
            foreach (IXLCell cell in formulas)
            {
                var targets = new List<IXLCell>();
                foreach (var (sheetName, row1, column1, row2, column2) in FormulaReferences(cell.FormulaA1))
                {
                    IXLWorksheet sheet = cell.Worksheet;
                    if (sheetName != null && !Book.Worksheets.TryGetWorksheet(sheetName, out sheet))
                    {
                        continue;
                    }
                    if ((long)(row2 - row1 + 1) * (column2 - column1 + 1) <= formulas.Count)
                    {
                        for (int row = row1; row <= row2; row++)
                        {
                            for (int column = column1; column <= column2; column++)
                            {
                                if (index.TryGetValue((sheet, row, column), out IXLCell target))
                                {
                                    targets.Add(target);
                                }
                            }
                        }
                    }
                    else
                    {
                        targets.AddRange(formulas.Where(c => c.Worksheet == sheet && c.Address.RowNumber >= row1 && c.Address.RowNumber <= row2 && c.Address.ColumnNumber >= column1 && c.Address.ColumnNumber <= column2));
                    }
                }
                edges[cell] = targets;
            }

            // Tarjan's strongly connected components: a cell is circular when its component has
            // more than one cell or it refers to itself.
            var circular = new List<IXLCell>();
            var order = new Dictionary<IXLCell, int>();
            var low = new Dictionary<IXLCell, int>();
            var stack = new Stack<IXLCell>();
            var onStack = new HashSet<IXLCell>();
            void Visit(IXLCell cell)
            {
                order[cell] = low[cell] = order.Count;
                stack.Push(cell);
                onStack.Add(cell);
                foreach (IXLCell target in edges[cell])
                {
                    if (!order.ContainsKey(target))
                    {
                        Visit(target);
                        low[cell] = Math.Min(low[cell], low[target]);
                    }
                    else if (onStack.Contains(target))
                    {
                        low[cell] = Math.Min(low[cell], order[target]);
                    }
                }
                if (low[cell] == order[cell])
                {
                    var component = new List<IXLCell>();
                    IXLCell member;
                    do
                    {
                        member = stack.Pop();
                        onStack.Remove(member);
                        component.Add(member);
                    }
                    while (member != cell);
                    if (component.Count > 1 || edges[cell].Contains(cell))
                    {
                        circular.AddRange(component);
                    }
                }
            }
            foreach (IXLCell cell in formulas)
            {
                if (!order.ContainsKey(cell))
                {
                    Visit(cell);
                }
            }
            return circular;
        }

        /// <summary>Puts the kept formulas back (a cell given another value since keeps it); true when there were any.</summary>
        private bool RestoreCircularFormulas()
        {
            bool any = circularFormulas.Count > 0;
            foreach (var pair in circularFormulas)
            {
                IXLCell cell = pair.Key.Item1.Cell(pair.Key.Item2);
                if (!cell.HasFormula && cell.Value.IsNumber && cell.Value.GetNumber() == 0)
                {
                    cell.FormulaA1 = pair.Value;
                }
            }
            circularFormulas.Clear();
            return any;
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
