/*
 * Converts between A1-style addresses, ranges and 1-based row/column indexes, and builds on these
 * conversions for the other helpers. Those helpers size rows and columns in pixels, detect header
 * rows, validate and select target ranges, and check sheet protection. Pasted HTML is split into
 * cell values plus CSS strings, and UpdateCellStyleProperties then maps those strings onto XlsIO
 * cell styles. Two static counters shared by every caller in the process generate element and
 * column IDs. Row and column sizing keeps each Sheet's ResizedRowHeights and Columns collections
 * in step with the XlsIO worksheet, so that worksheet must be loaded before those helpers run.
 */
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.Collections;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Syncfusion.Blazor.Charts;
using System.Globalization;
using Syncfusion.XlsIO.Parser.Biff_Records;
using System.Collections.Generic;
using Syncfusion.XlsIO.Implementation.Formatting;
using System.Runtime.CompilerServices;
using System;
using System.Threading.Tasks;
using Syncfusion.XlsIO.Interfaces;
using Syncfusion.XlsIO.Calculate;
using System.Data.Common;
using System.Collections.Generic;
using Syncfusion.Blazor.Spreadsheet.Internal;
using System.Web;
using Syncfusion.Drawing;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Utility class for handling UI rendering attributes of the Spreadsheet. 
    /// </summary>
    internal static class SpreadsheetUtils
    {
        /// <summary>
        /// Counter behind GetUid; static and never reset here, so IDs keep growing for the life of
        /// the process. Whole-number doubles format without a fraction, so 1 prints as "1".
        /// </summary>
        internal static double uId = 0.0;
        /// <summary>
        /// Sequence for GetColumnUid; it is post-incremented there, so the first column ID ends in
        /// 0.
        /// </summary>
        internal static int ColumnUidSequence { get; set; }
        /// <summary>
        /// Pre-increments the shared uId before concatenating, so the first call with prefix "cell"
        /// returns "cell-1" and the next returns "cell-2".
        /// </summary>
        internal static string GetUid(string prefix)
        {
            return prefix + "-" + (uId += 1);
        }

        /// <summary>
        /// Reads Columns by list position, not by a column's Index property. ConfigureColumnWidth
        /// adds Index 1 at position 0, so with that collection a caller passes the 0-based
        /// position.
        /// </summary>
        internal static SpreadsheetColumn GetSpreadsheetColumn(int index, Sheet sheet)
        {
            return sheet.Columns[index];
        }

        /// <summary>
        /// GetRangeIndexes yields [startRow, startCol, endRow, endCol] and the two corners are
        /// compared. A bare address such as "B3" is expanded to "B3:B3" and so counts as single.
        /// </summary>
        internal static bool IsSingleCell(string range)
        {
            int[] indexes = GetRangeIndexes(range);
            return indexes[0] == indexes[2] && indexes[1] == indexes[3];
        }

        /// <summary>
        /// Counts colons instead of splitting: "A1:B2" has one and is not multi, while "A1:B2
        /// C3:D4" has two and is. "A1 C3:D4" also has only one colon and returns false.
        /// </summary>
        internal static bool IsMultiRange(string rangeAddress)
        {
            if (string.IsNullOrWhiteSpace(rangeAddress))
            {
                return false;
            }

            int count = rangeAddress.Count(c => c == ':');
            return count > 1;
        }

        /// <summary>
        /// Column letters come first, then the row number without padding, e.g. row 12, column 28
        /// gives "AB12".
        /// </summary>
        internal static string GetCellAddress(int rowIndex, int columnIndex)
        {
            return GetHeaderTextByColumnIndex(columnIndex) + rowIndex.ToString();
        }

        /// <summary>
        /// Works on the letter/number text rather than on indexes. Returns false for null or empty
        /// input and for a range that does not split into exactly two parts, so "B2" on its own
        /// never matches. SplitCellReference throws if the text after the letters is not an
        /// integer, and GetColumnIndex only counts uppercase A–Z.
        /// </summary>
        internal static bool IsCellInRange(string cellAddress, string range)
        {
            if (string.IsNullOrEmpty(cellAddress) || string.IsNullOrEmpty(range))
            {
                return false;
            }

            (string Col, int Row) = SplitCellReference(cellAddress);

            string[] rangeParts = range.Split(':');
            if (rangeParts.Length != 2)
            {
                return false; // Not a valid range format
            }

            (string startCol, int startRow) = SplitCellReference(rangeParts[0]);
            (string endCol, int endRow) = SplitCellReference(rangeParts[1]);

            // Normalize ranges (ensure start <= end)
            if (GetColumnIndex(startCol) > GetColumnIndex(endCol))
            {
                (startCol, endCol) = (endCol, startCol);
            }
            if (startRow > endRow)
            {
                (startRow, endRow) = (endRow, startRow);
            }

            // Get numeric indexes
            int colIndex = GetColumnIndex(Col);
            // Indexes are taken after the swaps, so start never exceeds end. For example, "D3:B1"
            // becomes columns 2 to 4 and rows 1 to 3, and C2 lies inside it.
            int startColIndex = GetColumnIndex(startCol);
            int endColIndex = GetColumnIndex(endCol);

            // Check if the cell is inside the range
            return colIndex >= startColIndex && colIndex <= endColIndex &&
                    Row >= startRow && Row <= endRow;
        }

        /// <summary>
        /// Overload for an XlsIO range. Both bounds are inclusive and use the range's 1-based
        /// Row/LastRow and Column/LastColumn, so callers pass 1-based indexes. A null range
        /// contains nothing.
        /// </summary>
        internal static bool IsCellInRange(int rowIndex, int columnIndex, IRange range)
        {
            if (range == null)
            {
                return false;
            }

            return rowIndex >= range.Row && rowIndex <= range.LastRow && columnIndex >= range.Column && columnIndex <= range.LastColumn;
        }

        /// <summary>
        /// To configure the column width of spreadsheet.
        /// </summary>
        /// <param name="parent">Parent requiring column width updates.</param>
        /// <param name="updateWidthCollection">Updates width cooleciton.</param>
        /// <param name="sheetIndex">Sheet index</param>
        internal static void ConfigureColumnWidth(SfSpreadsheet parent, bool updateWidthCollection = false, int? sheetIndex = null)
        {
            Sheet sheet;
            IWorksheet excelSheet;
            // With no index, the active sheet is used on both the view side and the XlsIO side.
            // With an index, Spreadsheets and WorkBook.Worksheets are paired by the same position.
            if (sheetIndex == null)
            {
                sheet = parent.GetActiveSheet();
                excelSheet = parent.ExcelLibrary.GetActiveWorksheet();
            }
            else
            {
                sheet = parent.Spreadsheets[(int)sheetIndex];
                excelSheet = parent.WorkBook.Worksheets[(int)sheetIndex];
            }
            // The collection is built only when it is empty or when a rebuild is requested;
            // otherwise the widths already stored are kept.
            if (parent != null && parent.Spreadsheets != null && parent.Spreadsheets.Count > 0 && (sheet.Columns.Count == 0 || updateWidthCollection))
            {
                // A rebuild clears the list first, so Columns ends with exactly ColumnCount
                // entries.
                if (updateWidthCollection && sheet.Columns.Count > 0)
                    sheet.Columns.Clear();
                // Columns are 1-based. A column whose XlsIO width equals StandardWidth, and every
                // column of a new workbook, gets 64 pixels; other columns read their pixel width
                // from XlsIO. Each entry takes the next GetColumnUid value, so a rebuild assigns
                // fresh IDs.
                for (int i = 1; i <= sheet.ColumnCount; i++)
                {
                    sheet.Columns.Add(new SpreadsheetColumn()
                    {
                        Index = i,
                        Width = !parent.IsNewWorkbook && excelSheet.StandardWidth != excelSheet.Range[1, (int)i].ColumnWidth ? excelSheet.GetColumnWidthInPixels((int)i) : 64,
                        Uid = GetColumnUid(parent.ID + "-column")
                    });
                }
            }
        }

        /// <summary>
        /// Builds bijective base-26 letters. Up to 26, the index maps straight to one letter by
        /// ASCII offset (1 → "A", 26 → "Z"). Larger values loop, subtracting 1 at each step so that
        /// 26 is a usable digit: 28 gives remainder 1 → "B", then (27)/26 = 1 gives remainder 0 →
        /// "A", producing "AB"; 52 gives "AZ".
        /// </summary>
        internal static string GetHeaderTextByColumnIndex(int columnIndex)
        {
            string result;
            char c;

            if (columnIndex <= 26)
            {
                c = Convert.ToChar(64 + columnIndex);
                return c.ToString();
            }

            result = String.Empty;
            while (columnIndex > 0)
            {
                int remainder = (columnIndex - 1) % 26;
                c = Convert.ToChar(65 + remainder);
                result = c + result;
                columnIndex = (columnIndex - 1) / 26;
            }

            return result;
        }

        /// <summary>
        /// True only when the selection starts at row 1, column 1 and ends exactly at the given
        /// totals. The corners are not reordered, so a selection written from the far corner back
        /// to A1 does not count.
        /// </summary>
        internal static bool IsSelectAll(string selectedRange, int totalRowCount, int totalColumnCount)
        {
            int[] range = GetRangeIndexes(selectedRange);
            int startRow = range[0];
            int startColumn = range[1];
            int endRow = range[2];
            int endColumn = range[3];

            return startRow == 1 && startColumn == 1 && endRow == totalRowCount && endColumn == totalColumnCount;
        }

        /// <summary>
        /// Expects [startRow, startCol, endRow, endCol] as GetRangeIndexes returns it and always
        /// emits two corners, so [2,1,2,1] gives "A2:A2" rather than "A2".
        /// </summary>
        internal static string getRangeAddress(int[] range)
        {
            string topLeftAddress = GetCellAddress(range[0], range[1]);
            string bottomRightAddress = GetCellAddress(range[2], range[3]);
            return topLeftAddress + ':' + bottomRightAddress;
        }

        /// <summary>
        /// Autofits each row of the range through XlsIO and records the resulting pixel height in
        /// ResizedRowHeights. Rows in ManuallyResizedRows, and rows whose XlsIO row is flagged
        /// IsBadFontHeight, are not autofitted.
        /// </summary>
        internal static void FitRowHeight(string selectedRange, IWorksheet sheet, Sheet activeSheet)
        {
            var wSheet = sheet;
            int[] range = GetRangeIndexes(selectedRange);

            for (int i = range[0]; i <= range[2]; i++)
            {
                // Skip autofit if row is manually resized or has a fallback font height
                var row = WorksheetHelper.GetOrCreateRow(wSheet as IInternalWorksheet, i - 1, false);
                // The row is looked up with the 0-based i - 1, while AutofitRow and the pixel
                // calls use the 1-based i. A null row is treated as not flagged.
                bool hasBadFont = row != null && row.IsBadFontHeight;
                if (!activeSheet.ManuallyResizedRows.Any(x => x == i) && !hasBadFont)
                    wSheet.AutofitRow(i);
                // Measured after the optional autofit, so this is the height the row keeps.
                double rowHeight = wSheet.GetRowHeightInPixels(i);
                // TryAdd fails when the row already has an entry, and in that case the entry is
                // overwritten with the new measurement; otherwise the entry is simply added.
                // Manually resized rows never touch the dictionary.
                if (!activeSheet.ManuallyResizedRows.Any(x => x == i) && !activeSheet.ResizedRowHeights.TryAdd(i, rowHeight))
                {
                    activeSheet.ResizedRowHeights[i] = rowHeight;
                    // The height is written back only when it differs from what XlsIO now reports.
                    if (rowHeight != wSheet.GetRowHeightInPixels(i))
                        wSheet.SetRowHeightInPixels(i, rowHeight);
                }
                else if (rowHeight != wSheet.GetRowHeightInPixels(i))
                    wSheet.SetRowHeightInPixels(i, rowHeight);
            }

        }

        /// <summary>
        /// Returns (row, column), row first. Letters up to the first digit are upper-cased and read
        /// as base 26, so "ab12" gives (12, 28). Null or empty input returns null. If there are no
        /// digits, the number part is empty and int.Parse throws.
        /// </summary>
        internal static Tuple<int, int> GetIndexesByCellAddress(string cellAddress)
        {
            if (string.IsNullOrEmpty(cellAddress))
            {
                return null;
            }

            int index = 0;
            for (; index < cellAddress.Length; index++)
            {
                if (char.IsDigit(cellAddress[index]))
                {
                    break;
                }
            }

            string alphabetPart = cellAddress.Substring(0, index);
            string numberPart = cellAddress.Substring(index);

            int columnIndex = 0;
            foreach (char letter in alphabetPart)
            {
                columnIndex = (columnIndex * 26) + (char.ToUpper(letter, CultureInfo.InvariantCulture) - 'A' + 1);
            }

            return Tuple.Create(int.Parse(numberPart, CultureInfo.InvariantCulture), columnIndex);
        }

        /// <summary>
        /// Concatenates without a separator, so the suffix supplies its own; a null name yields
        /// just the ID.
        /// </summary>
        internal static string GetElementID(SfSpreadsheet parent, string name = null)
        {
            return parent.ID + name;
        }

        /// <summary>
        /// Only the first run of uppercase A–Z counts. "$AB$3" reads "AB" as 1×26 + 2 = 28, while
        /// lowercase input yields 0.
        /// </summary>
        internal static int GetColumnIndex(string columnLabel)
        {
            columnLabel = Regex.Match(columnLabel, "[A-Z]+").Value;
            int index = 0;
            for (int i = 0; i < columnLabel.Length; i++)
            {
                index *= 26;
                index += columnLabel[i] - 'A' + 1;
            }

            return index;
        }

        /// <summary>
        /// Splits at the first non-letter, so "AB12" gives ("AB", 12). The row is parsed with the
        /// current culture. int.Parse throws on an empty or non-numeric tail, such as "A" or
        /// "$A$1".
        /// </summary>
        internal static (string, int) SplitCellReference(string cellReference)
        {
            int index = 0;
            while (index < cellReference.Length && char.IsLetter(cellReference[index]))
            {
                index++;
            }

            string column = cellReference.Substring(0, index);
            int row = int.Parse(cellReference.AsSpan(index), NumberStyles.Integer, CultureInfo.CurrentCulture);
            return (column, row);
        }

        /// <summary>
        /// Post-increments the shared counter, so successive calls give prefix+"0", prefix+"1" and
        /// so on, with no separator.
        /// </summary>
        internal static string GetColumnUid(string prefix)
        {
            return prefix + ColumnUidSequence++;
        }

        /// <summary>
        /// Overwrites an existing key instead of throwing as Add alone would.
        /// </summary>
        internal static void AddOrUpdateItem(this IDictionary<string, object> dict, string key, object value)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }

        /// <summary>
        /// A linear IndexOf keeps the list free of duplicates, at O(n) per call.
        /// </summary>
        internal static void AddOrSkip(this List<string> listValue, string value)
        {
            if (listValue.IndexOf(value) == -1)
            {
                listValue.Add(value);
            }
        }

        /// <summary>
        /// A point is 1/72 inch, so at 96 DPI one point is 4/3 pixel. The result is floored: 15 pt
        /// gives 20 px, and 11 pt gives 14 px (14.67 floored).
        /// </summary>
        internal static double PointsToPixels(double points, double dpi = 96)
        {
            return Math.Floor(points * (dpi / 72));
        }

        /// <summary>
        /// Inverse of PointsToPixels but without rounding, so 20 px gives 15 pt. A round trip
        /// through PointsToPixels can lose a fraction.
        /// </summary>
        internal static double PixelsToPoints(double pixels, double dpi = 96)
        {
            return pixels * (72.0 / dpi);
        }

        /// <summary>
        /// Reorders a two-corner range to top-left:bottom-right. Columns and rows are ordered
        /// independently, so "C5:A2" and "A5:C2" both become "A2:C5". Input without a colon is
        /// returned unchanged, and only the first two colon-separated parts are read. A "$" or a
        /// sheet prefix makes SplitCellReference throw.
        /// </summary>
        internal static string RearrangingSelectedRange(string range)
        {

            // Check if the range is empty or null
            if (string.IsNullOrEmpty(range) || !range.Contains(':', StringComparison.Ordinal))
            {
                return range; // Return the original range if invalid
            }

            string[] parts = range.Split(':');

            // Extract start and end references
            (string startCol, int startRow) = SplitCellReference(parts[0]);
            (string endCol, int endRow) = SplitCellReference(parts[1]);

            // Compare start and end columns
            int startColIndex = GetColumnIndex(startCol);
            int endColIndex = GetColumnIndex(endCol);

            // Swap columns if the start is greater than the end
            string newStartCol = startColIndex > endColIndex ? endCol : startCol;
            string newEndCol = startColIndex > endColIndex ? startCol : endCol;

            // Ensure the rows are in ascending order
            int newStartRow = Math.Min(startRow, endRow);
            int newEndRow = Math.Max(startRow, endRow);

            // Reconstruct the range
            return $"{newStartCol}{newStartRow}:{newEndCol}{newEndRow}";
        }

        /// <summary>
        /// Strips every "$" first, so absolute forms such as "$A$1:$B$2" pass. With a colon, both
        /// sides of the first colon must be valid cells, and any part after a second colon is not
        /// checked. A "!" sheet prefix is not removed here, so ValidateCellAddress strips it before
        /// calling.
        /// </summary>
        internal static bool IsCellReference(string value)
        {
            string addRemoveDollarInReferences = value.Replace("$", string.Empty, StringComparison.Ordinal);
            if (addRemoveDollarInReferences.Contains(':', StringComparison.Ordinal))
            {
                string[] cellRange = addRemoveDollarInReferences.Split(':');
                if (IsValidCellReference(cellRange[0]) && IsValidCellReference(cellRange[1]))
                {
                    return true;
                }
            }
            else if (!addRemoveDollarInReferences.Contains(':', StringComparison.Ordinal) && IsValidCellReference(addRemoveDollarInReferences))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Heuristic that applies three checks in order. The first row is rejected when more than
        /// half its cells are blank. Otherwise it is accepted when more than half the column pairs
        /// differ in format, or when more than half pair a text top cell with a number or date
        /// below. Half uses integer division, so with 5 columns at least 3 are needed.
        /// </summary>
        internal static bool IsFirstRowHeader(string range, IWorksheet worksheet)
        {
            IRange data = worksheet.Range[range];
            // A single row has no next row to compare with, so it is never a header.
            if (data.Rows.Length < 2)
                return false;
            IRange[] firstRow = data.Rows[0].Cells;
            IRange[] secondRow = data.Rows[1].Cells;
            // Only columns present in both rows are compared.
            int columnCount = Math.Min(firstRow.Length, secondRow.Length);

            // First Row is not considered as Headers by the following condition.
            if (firstRow.Count(cell => string.IsNullOrWhiteSpace(cell.DisplayText)) > columnCount / 2)
            {
                return false;
            }

            // First Row is considered as Headers by the following condition.
            int formatDiff = 0;
            for (int col = 0; col < columnCount; col++)
            {
                IStyle current = firstRow[col].CellStyle;
                IStyle next = secondRow[col].CellStyle;

                // Any one difference in bold, size, font color, fill, bottom border style, number
                // format or horizontal alignment counts the column once.
                bool differ =
                    current.Font.Bold != next.Font.Bold ||
                    current.Font.Size != next.Font.Size ||
                    current.Font.Color != next.Font.Color ||
                    current.Color != next.Color ||
                    current.Borders[XlsIO.ExcelBordersIndex.EdgeBottom].LineStyle != next.Borders[XlsIO.ExcelBordersIndex.EdgeBottom].LineStyle ||
                    current.NumberFormat != next.NumberFormat ||
                    current.HorizontalAlignment != next.HorizontalAlignment;

                if (differ)
                    formatDiff++;
            }

            if (formatDiff > columnCount / 2)
            {
                return true;
            }

            // First Row is considered as Headers by the following condition.
            int fistRowHeaderCount = 0;

            for (int col = 0; col < columnCount; col++)
            {
                var top = firstRow[col].DisplayText?.Trim();
                var below = secondRow[col].DisplayText?.Trim();

                // Number and date detection follow the current culture, so the same text can parse
                // differently under different locales.
                CultureInfo culture = CultureInfo.CurrentCulture;
                bool topIsNumber = double.TryParse(top, NumberStyles.Any, culture, out _)
                                || DateTime.TryParse(top, culture, DateTimeStyles.None, out _);

                bool belowIsNumber = double.TryParse(below, NumberStyles.Any, culture, out _)
                                || DateTime.TryParse(below, culture, DateTimeStyles.None, out _);

                // A column counts only when the top cell is not a number or date and the cell
                // below is a non-empty number or date, e.g. "Price" over "12.50".
                if (!topIsNumber && belowIsNumber && !string.IsNullOrEmpty(below))
                {
                    fistRowHeaderCount++;
                }
            }

            if (fistRowHeaderCount > columnCount / 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts letters followed by digits only: "A1" passes, while "1A", "A", "A1B" and "$A1"
        /// fail. ColumnIndex must be below 16384, and the row must be 1–1048576.
        /// </summary>
        internal static bool IsValidCellReference(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Find where numbers start
            int index = 0;
            while (index < value.Length && char.IsLetter(value[index]))
            {
                index++;
            }

            // Zero letters, or nothing after the letters, fails before any parsing.
            if (index == 0 || index == value.Length)
            {
                return false; // No letters or no digits
            }

            int colIndex = ColumnIndex(value.Substring(0, index));

            if (colIndex < 0 || colIndex >= 16384)
            {
                return false;
            }

            // Try parsing row number
            if (!int.TryParse(value.AsSpan(index), out int rowNumber))
            {
                return false;
            }

            return rowNumber > 0 && rowNumber <= 1048576;
        }

        /// <summary>
        /// Upper-cases the text and reads letters as base 26, stopping at the first non-letter, so
        /// "ab7" gives 28. The sheet skip only starts when the text begins with "!", running to the
        /// next "!". Returns -1 when no letters were read.
        /// </summary>
        internal static int ColumnIndex(string cell)
        {
            int result = 0;
            int i = 0;

            // Normalize input
            cell = cell.ToUpperInvariant();

            // Skip sheet name if present
            if (i < cell.Length && cell[i] == '!')
            {
                i++;
                while (i < cell.Length && cell[i] != '!')
                {
                    i++;
                }

                i++;
            }

            while (i < cell.Length)
            {
                if (!IsChar(cell[i]))
                {
                    break; // Stop at the first non-letter character
                }

                // Each letter is a digit from 1 to 26, so "AA" is 1×26 + 1 = 27.
                int digit = (cell[i] - 'A' + 1);
                result = (result * 26) + digit;
                i++;
            }

            // Return -1 if no valid letters were found (e.g., "123")
            if (result == 0)
            {
                return -1;
            }

            return result;
        }

        /// <summary>
        /// char.IsLetter accepts any Unicode letter, not only A–Z.
        /// </summary>
        internal static bool IsChar(char c)
        {
            return char.IsLetter(c);
        }

        /// <summary>
        /// Returns [startRow, startCol, endRow, endCol], 1-based and in the order written. A sheet
        /// prefix is dropped and a single cell is doubled to "X:X". Whole-row and whole-column
        /// references are turned into cell addresses so that GetCellIndexes can read them.
        /// </summary>
        internal static int[] GetRangeIndexes(string range)
        {
            int[] rangeValues;
            List<int> indexes = new List<int>();

            // Only the part after the first "!" is kept, so "Sheet1!B2" becomes "B2".
            range = range.Contains('!', StringComparison.Ordinal) ? range.Split('!')[1] : range;

            range = range.Contains(':', StringComparison.Ordinal) ? range : range + ":" + range;

            // Regular expression to detect if the reference is valid (contains both a letter and a number)
            Regex regex = new Regex(@"^(?=.*[a-zA-Z])(?=.*\d)");

            // Check if the range is for either a single cell or entire rows/columns
            if (!regex.IsMatch(range))
            {
                // If the range is a partial reference (like A:A or 1:1), expand it to the full cell range
                string[] parts = range.Split(':');
                // Without both a letter and a digit, row references take column A, so "3:5"
                // becomes "A3:A5" → [3,1,5,1]. Column references take row 1, so "B:D" becomes
                // "B1:D1" → [1,2,1,4]. Only the first row or column of the span is produced.
                range = parts[0].Any(char.IsDigit) ? "A" + parts[0] + ":A" + parts[1] : parts[0] + "1:" + parts[1] + "1";
            }

            // Get start and end cell indexes
            foreach (string pair in range.Split(':'))
            {
                // Each corner yields [row, column], appended in that order.
                rangeValues = GetCellIndexes(pair);
                indexes.Add(rangeValues[0]);
                indexes.Add(rangeValues[1]);
            }

            return indexes.ToArray();
        }

        /// <summary>
        /// Returns a copy ordered top-left to bottom-right and leaves the input untouched. Both
        /// tests read the original array, so the row and column swaps are independent: [5,3,2,1]
        /// becomes [2,1,5,3].
        /// </summary>
        internal static int[] GetSwapRange(int[] range)
        {
            int[] clonedArray = (int[])range.Clone();
            if (range[0] > range[2])
            {
                //  Swap the rows between index 0 and 2.
                Swap(clonedArray, 0, 2);
            }

            if (range[1] > range[3])
            {
                // Swap columns between index 1 and 3
                Swap(clonedArray, 1, 3);
            }

            return clonedArray;
        }

        private static void Swap(int[] array, int index1, int index2)
        {
            int temp = array[index1];
            array[index1] = array[index2];
            array[index2] = temp;
        }

        /// <summary>
        /// Takes the first digit run as the row and the first letter run, upper-cased, as the
        /// column, wherever they appear, so "$C$7" gives [7, 3]. Null or empty input returns null,
        /// and text without digits makes int.Parse throw.
        /// </summary>
        internal static int[] GetCellIndexes(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            int rowIndex = int.Parse(Regex.Match(address, @"\d+").Value, CultureInfo.InvariantCulture);
            int columnIndex = FindColumnIndex(Regex.Match(address, @"[A-Z]+", RegexOptions.IgnoreCase).Value.ToUpper(CultureInfo.InvariantCulture));
            return new int[] { rowIndex, columnIndex };
        }

        /// <summary>
        /// Base-26 decode that reverses the text so that position i carries the power 26^i. "AB"
        /// reversed is "BA", giving 2×1 + 1×26 = 28. Expects uppercase A–Z; an empty string gives
        /// 0.
        /// </summary>
        internal static int FindColumnIndex(string text)
        {
            int index = 0;
            text = new string(text.ToCharArray().Reverse().ToArray());
            for (int i = text.Length - 1; i >= 0; i--)
            {
                index += ((text[i] - ('A' - 1)) * (int)Math.Pow(26, i));
            }

            return index;
        }

        /// <summary>
        /// Counts distinct rows across space-separated ranges, so overlaps are not double counted.
        /// "A1:B3 C2:C5" covers rows 1–5 and returns 5, whichever corner of each range comes first.
        /// </summary>
        internal static int GetSelectedRowCount(string selectionRanges)
        {
            HashSet<int> rowSet = new HashSet<int>();

            var ranges = selectionRanges.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            foreach (var range in ranges)
            {
                int[] indices = GetRangeIndexes(range);
                if (indices.Length >= 4)
                {
                    int startRow = indices[0];
                    int endRow = indices[2];
                    for (int row = Math.Min(startRow, endRow); row <= Math.Max(startRow, endRow); row++)
                    {
                        rowSet.Add(row);
                    }
                }
            }

            return rowSet.Count;
        }

        /// <summary>
        /// Reads the protection flags only when the given or active worksheet is password
        /// protected; an unprotected sheet gets a default ProtectionSettings. A failure is reported
        /// through TriggerActionFailure under "ProtectSheet" and then rethrown, so callers still
        /// see the exception.
        /// </summary>
        internal static ProtectionSettings GetCurrentProtectionSettings(
            SfSpreadsheet parent,
            IWorksheet? sheet = null)
        {
            try
            {
                IWorksheet worksheet = sheet ?? parent.ExcelLibrary.GetActiveWorksheet();

                // Only return values if the sheet is protected
                if (worksheet.IsPasswordProtected)
                {
                    return ProtectionSettings.FromExcelSheetProtection(worksheet.Protection);
                }
            }
            catch (Exception ex)
            {
                parent.TriggerActionFailure(ex, "ProtectSheet");
                // A bare throw keeps the original stack trace.
                throw;
            }

            // If not protected return default
            return new ProtectionSettings();
        }

        /// <summary>
        /// The selection counts as locked when editing is turned off, or when the active sheet is
        /// password protected and the protection controller disallows the operation on its
        /// SelectedRange.
        /// </summary>
        internal static bool IsLockedRange(SfSpreadsheet parent)
        {
            if ((parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected && !parent.ProtectionController.IsOperationAllowedOnProtectedsheet(parent.GetActiveSheet().SelectedRange, false)) || !parent.AllowEditing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Wraps a given HTML content in a valid table structure if it doesn't already contain one.
        /// </summary>
        /// <param name="content">The HTML content to be checked and wrapped if necessary.</param>
        /// <returns>A valid HTML table containing the content, or the original content if it already contains a table structure.</returns>
        internal static string WrapAsTableIfNeeded(string content)
        {
            // Both an opening and a closing table tag must appear; content with only one of them
            // is wrapped again. Other text containing "<" and ">" goes into one cell inside a
            // tbody, and plain text goes into a single cell without one, so ParseHtmlTable can
            // read either as one td.
            if (content.Contains("<table", StringComparison.CurrentCulture) && content.Contains("</table>", StringComparison.CurrentCulture))
            {
                return content;
            }
            else if (content.Contains('<', StringComparison.CurrentCulture) && content.Contains('>', StringComparison.CurrentCulture))
            {
                // If content contains span or any other HTML tags, preserve all elements
                return "<table><tbody><tr><td>" + content + "</td></tr></tbody></table>";
            }
            else
            {
                return "<table><tr><td>" + content + "</td></tr></table>";
            }
        }

        /// <summary>
        /// Applies each recognised CSS property in the style string to the whole pasted range.
        /// Unknown properties are ignored, and nothing is applied when cell formatting is
        /// disallowed. A property repeated in the string keeps its last value, because
        /// ParseStyleString overwrites by key.
        /// </summary>
        internal static async Task UpdateCellStyleProperties(SfSpreadsheet parent, string styleString, IRange PasteCells)
        {
            if (!parent.AllowCellFormatting)
            {
                return;
            }

            IRange cellStyle = PasteCells;
            Dictionary<string, string> styleProperties = ParseStyleString(styleString);

            // Apply the style properties to the target cell/range
            foreach (KeyValuePair<string, string> property in styleProperties)
            {
                // Property names are lowered so that "Color" and "color" both match; values are
                // compared as written.
                switch (property.Key.ToLower(CultureInfo.CurrentCulture))
                {
                    case "background":
                    case "background-color":
                        // For an "rgb(" value, the leading "rgb(" and the final character are cut
                        // off, and the color is applied only when exactly three integers remain,
                        // so "rgb(255, 0, 0)" gives red. Any other value is handed to
                        // ColorTranslator.FromHtml.
                        if (property.Value.StartsWith("rgb(", StringComparison.CurrentCulture))
                        {
                            // Handle RGB colors - convert to hex format
                            string[] rgb = property.Value.Substring(4, property.Value.Length - 5).Split(',');
                            if (rgb.Length == 3 && int.TryParse(rgb[0], out int r) && int.TryParse(rgb[1], out int g) && int.TryParse(rgb[2], out int b))
                            {
                                cellStyle.CellStyle.Color = Syncfusion.Drawing.Color.FromArgb(r, g, b);
                            }
                        }
                        else
                        {
                            cellStyle.CellStyle.Color = Syncfusion.Drawing.ColorTranslator.FromHtml(property.Value);
                        }

                        break;
                    // Same rgb() handling as the fill, applied to the font color.
                    case "color":
                        if (property.Value.StartsWith("rgb(", StringComparison.CurrentCulture))
                        {
                            // Handle RGB colors - convert to hex format
                            string[] rgb = property.Value.Substring(4, property.Value.Length - 5).Split(',');
                            if (rgb.Length == 3 && int.TryParse(rgb[0], out int r) && int.TryParse(rgb[1], out int g) && int.TryParse(rgb[2], out int b))
                            {
                                cellStyle.CellStyle.Font.RGBColor = Syncfusion.Drawing.Color.FromArgb(r, g, b);
                            }
                        }
                        else
                        {
                            cellStyle.CellStyle.Font.RGBColor = Syncfusion.Drawing.ColorTranslator.FromHtml(property.Value);
                        }

                        break;
                    case "font-weight":
                        // Only the exact keyword "bold" sets bold; a numeric weight such as "700"
                        // clears it.
                        cellStyle.CellStyle.Font.Bold = property.Value == "bold";
                        break;
                    case "font-style":
                        cellStyle.CellStyle.Font.Italic = property.Value == "italic";
                        break;
                    case "text-decoration":
                        // Any value containing "underline", e.g. "underline dotted", gives a
                        // single underline; anything else removes underlining.
                        bool isUnderline = property.Value.Contains("underline", StringComparison.CurrentCulture);
                        cellStyle.CellStyle.Font.Underline = isUnderline ? ExcelUnderline.Single : ExcelUnderline.None;
                        break;
                    case "font-family":
                        cellStyle.CellStyle.Font.FontName = property.Value;
                        break;
                    case "font-size":
                        // "px" is stripped first, so a "pt" value fails this parse and succeeds in
                        // the next one. "12px" and "12pt" both set font size 12 and row height 12,
                        // with no unit conversion.
                        if (float.TryParse(property.Value.Replace("px", "", StringComparison.CurrentCulture), out float pixelValue))
                        {
                            cellStyle.CellStyle.Font.Size = pixelValue;
                            cellStyle.RowHeight = pixelValue;
                        }
                        else if (float.TryParse(property.Value.Replace("pt", "", StringComparison.CurrentCulture), out float pointValue))
                        {
                            cellStyle.CellStyle.Font.Size = pointValue;
                            cellStyle.RowHeight = pointValue;
                        }

                        // After a size change the row is autofitted, and the height of its first
                        // row at column 1 is converted from points to pixels. That height is
                        // recorded only if the row has no entry yet. The whole map and the
                        // standard height in pixels are then sent to the browser.
                        var ws = parent.ExcelLibrary.GetActiveWorksheet();
                        var currentSheet = parent.GetActiveSheet();
                        ws.AutofitRow(cellStyle.Row);
                        var height = SpreadsheetUtils.PointsToPixels(ws[cellStyle.Row, 1].RowHeight, 96);
                        parent.GetActiveSheet().ResizedRowHeights.TryAdd(cellStyle.Row, height);

                        // Sync resizedRowHeights to JS so _resizedRowHeight map stays correct
                        await parent.InvokeMethod("sfBlazor.Spreadsheet.updateRowHeights", parent.DataId, currentSheet.ResizedRowHeights, SpreadsheetUtils.PointsToPixels(ws.StandardHeight, 96), currentSheet.RowCount).ConfigureAwait(false);
                        break;
                    case "text-align":
                        // Values other than left, center and right become general alignment.
                        cellStyle.HorizontalAlignment = ConvertToHorizontalAlignment(property.Value);
                        break;
                    case "vertical-align":
                        cellStyle.VerticalAlignment = ConvertToVerticalAlignment(property.Value);
                        break;
                }
            }

            PasteCells = cellStyle;
        }

        /// <summary>
        /// Parses a CSS style string and returns a dictionary of style properties.
        /// </summary>
        private static Dictionary<string, string> ParseStyleString(string styleString)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();

            string[] styles = styleString.Split(';');

            foreach (string style in styles)
            {
                if (string.IsNullOrWhiteSpace(style))
                {
                    continue;
                }

                // Declarations with no colon, or starting with one, are skipped. Only the first
                // colon splits, so "background:url(a:b)" keeps "url(a:b)" as its value.
                int colonIndex = style.IndexOf(':', StringComparison.CurrentCulture);
                if (colonIndex <= 0)
                {
                    continue;
                }

                string key = style.Substring(0, colonIndex).Trim();
                string value = style.Substring(colonIndex + 1).Trim();
                // Indexer assignment lets a later duplicate replace an earlier one instead of
                // throwing.
                properties[key] = value;
            }

            return properties;
        }

        /// <summary>
        /// Converts a CSS text-align value to Excel HorizontalAlignment.
        /// </summary>
        private static ExcelHAlign ConvertToHorizontalAlignment(string value)
        {
            // Case-insensitive; "justify" and any unknown value map to general alignment.
            switch (value.ToLower(CultureInfo.CurrentCulture))
            {
                case "left": return ExcelHAlign.HAlignLeft;
                case "center": return ExcelHAlign.HAlignCenter;
                case "right": return ExcelHAlign.HAlignRight;
                default: return ExcelHAlign.HAlignGeneral;
            }
        }

        /// <summary>
        /// Converts a CSS vertical-align value to Excel VerticalAlignment.
        /// </summary>
        private static ExcelVAlign ConvertToVerticalAlignment(string value)
        {
            // CSS "middle" maps to center; every other unrecognised value, such as "baseline",
            // maps to justify.
            switch (value.ToLower(CultureInfo.CurrentCulture))
            {
                case "top": return ExcelVAlign.VAlignTop;
                case "middle": return ExcelVAlign.VAlignCenter;
                case "bottom": return ExcelVAlign.VAlignBottom;
                default: return ExcelVAlign.VAlignJustify;
            }
        }

        /// <summary>
        /// Validates the cell address such as cell reference and range.
        /// </summary>
        /// <param name="cellAddress">Specifies the cell address to be validated.</param>
        /// <param name="worksheet">Specifies the worksheet to be used.</param>
        /// <param name="parent">The sfSpreadsheet instance.</param>
        /// <param name="errorMessage">The error message to be shown.</param>
        /// <param name="showDialog">Show dialog box.</param>
        /// <returns>Returns true if the cell addressed is valid; otherwise false.</returns>
        internal static bool ValidateCellAddress(string cellAddress, IWorksheet worksheet, SfSpreadsheet parent, out string errorMessage, bool showDialog = false)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(cellAddress))
            {
                errorMessage = "Cell address cannot be null or empty.";
                return false;
            }

            // Only the text after the first "!" is checked, so the sheet name itself is not
            // validated here.
            cellAddress = cellAddress.Contains('!', StringComparison.Ordinal) ? cellAddress.Split('!')[1] : cellAddress;

            // Lowercase letters are rejected even though IsCellReference accepts them, so "a1"
            // fails while "A1" and "$A$1" pass.
            if (!SpreadsheetUtils.IsCellReference(cellAddress) || cellAddress.Any(char.IsLower))
            {
                errorMessage = "Invalid cell reference.";
                return false;
            }

            // RangeValidator checks the bounds against the worksheet and fills errorMessage. The
            // dialog is raised only for this failure, not for the format failures above.
            if (!RangeValidator.IsWithinWorksheetBoundaries(cellAddress, worksheet, out errorMessage, parent))
            {
                if (showDialog)
                {
                    parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "RangeNotFound"));
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Enables intermediate calculations for the worksheet.
        /// </summary>
        /// <param name="worksheet">The worksheet to enable calculations for.</param>
        internal static void EnableCalculations(IWorksheet worksheet)
        {
            // Called first because the options below are set on the CalcEngine it provides.
            worksheet.EnableSheetCalculations();
            worksheet.CalcEngine.IsBlazor = true;
            worksheet.CalcEngine.ExcelLikeComputations = true;
            worksheet.UsedRangeIncludesFormatting = false;
            worksheet.CalcEngine.UseFormulaValues = true;
            worksheet.CalcEngine.UseDependencies = true;
            worksheet.CalcEngine.ThrowCircularException = true;
            worksheet.CalcEngine.MaximumRecursiveCalls = 10000;
            // MaxStackDepth is static on CalcEngine, so it applies to every engine in the process,
            // not just this worksheet's.
            CalcEngine.MaxStackDepth = 10000;
        }

        /// <summary>
        /// Returns one tuple per td in document order, with no row boundaries, so callers place
        /// cells using the span counts. A td's inline style and the styles of span elements inside
        /// it are joined with ";", span contents are joined with a space, and HTML entities are
        /// decoded last.
        /// </summary>
        internal static List<(string value, string style, int rowSpan, int colSpan)> ParseHtmlTable(string html)
        {
            var result = new List<(string value, string style, int rowSpan, int colSpan)>();
            // Flag to mark cells as merged
            int rowSpan = 1;
            int colSpan = 1;

            // Remove newlines to simplify parsing
            html = html
                .Replace("\n", " ", StringComparison.CurrentCulture)
                .Replace("\r", " ", StringComparison.CurrentCulture);

            // Regex for <td>, style, colspan, rowspan, and content
            string pattern = "<td(?:\\s+(?:[^>]*?(?:style=\"([^\"]*)\"|align=\"[^\"]*\"|rowspan=\"[^\"]*\"|colspan=\"[^\"]*\"|width=\"[^\"]*\"|height=\"[^\"]*\"|[^\"]*?))*\\s*)?>(.*?)</td>";

            // Both span patterns allow optional quotes and spaces around "=", so colspan=2 and
            // rowspan = "3" both match.
            string pattenRowSpan = @"\browspan\s*=\s*""?(\d+)""?";
            string pattenColSpan = @"\bcolspan\s*=\s*""?(\d+)""?";

            var matches = Regex.Matches(html, pattern, RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                string style = match.Groups[1].Value;
                // Group 1 is the td's style attribute when present and group 2 is its inner HTML;
                // markup other than span elements stays in the text.
                string valueFromHTML = match.Groups[2].Value.Trim();
                string spanStyle = string.Empty;

                // Read the colspan and rowspan attributes of the cell
                MatchCollection matchFromHTML = Regex.Matches(match.Groups[0].Value, pattenColSpan, RegexOptions.Singleline);
                MatchCollection matchRowColHTML = Regex.Matches(match.Groups[0].Value, pattenRowSpan, RegexOptions.Singleline);
                // A missing attribute gives a span of 1; when an attribute repeats, its first
                // match is used.
                colSpan = matchFromHTML.Count > 0 && matchFromHTML[0]?.Groups.Count > 0 ? int.Parse(matchFromHTML[0].Groups[1].Value, CultureInfo.InvariantCulture) : 1;
                rowSpan = matchRowColHTML.Count > 0 && matchRowColHTML[0]?.Groups.Count > 0 ? int.Parse(matchRowColHTML[0].Groups[1].Value, CultureInfo.InvariantCulture) : 1;

                // Check if the value is wrapped in span tags and extract styles
                if (valueFromHTML.Contains("<span", StringComparison.CurrentCulture))
                {
                    // A span without a style attribute still contributes its text but adds no
                    // style.
                    string spanPattern = @"<span\s+(?:[^>]*?style=""([^""]*)""|[^""]*?)*\s*>(.*?)</span>";
                    MatchCollection spanMatches = Regex.Matches(valueFromHTML, spanPattern, RegexOptions.Singleline);

                    if (spanMatches.Count > 0)
                    {
                        // If there are span tags, extract their content and style
                        List<string> extractedValues = new List<string>();
                        List<string> spanStyles = new List<string>();

                        foreach (Match spanMatch in spanMatches)
                        {
                            if (!string.IsNullOrEmpty(spanMatch.Groups[1].Value))
                            {
                                spanStyles.Add(spanMatch.Groups[1].Value); // Capture the span style
                            }

                            extractedValues.Add(spanMatch.Groups[2].Value); // Capture the span content
                        }

                        // Combine the values from multiple span tags
                        valueFromHTML = string.Join(" ", extractedValues);
                        // Several span styles merge into one CSS string, so when ParseStyleString
                        // reads it, later declarations replace earlier ones.
                        spanStyle = string.Join(";", spanStyles);
                    }
                }

                string concatenatedStyle = style;
                if (!string.IsNullOrEmpty(spanStyle))
                {
                    // The td style comes first, so a span declaration for the same property wins.
                    concatenatedStyle = string.IsNullOrEmpty(concatenatedStyle) ? spanStyle : concatenatedStyle + ";" + spanStyle;
                }

                // Entities are decoded after the tags are extracted, so decoded "<" characters are
                // not read as tags.
                valueFromHTML = HttpUtility.HtmlDecode(valueFromHTML);
                result.Add((valueFromHTML, concatenatedStyle, colSpan, rowSpan));
            }

            return result;
        }

        /// <summary>
        /// Sums pixel heights from startRowIndex to the larger of the worksheet's last used row and
        /// the sheet's RowCount, inclusive. A start beyond that end is swapped with it. Each row
        /// read can also add an entry to ResizedRowHeights through GetRowHeight.
        /// </summary>
        public static double GetRowsHeight(IWorksheet sheet, int startRowIndex, Sheet activesheet)
        {
            double height = 0;
            int endRowIndex = Math.Max(sheet.Range.LastRow, activesheet.RowCount);
            if (startRowIndex > endRowIndex)
            {
                // Swap start and end row indexes
                int temp = startRowIndex;
                startRowIndex = endRowIndex;
                endRowIndex = temp;
            }

            for (int i = startRowIndex; i <= endRowIndex; i++)
            {
                height += GetRowHeight(sheet, i, activesheet);
            }

            return height;
        }

        /// <summary>
        /// Uses the recorded pixel height when there is one. Otherwise the XlsIO height is
        /// converted with PointsToPixels and recorded only when it differs from the standard height
        /// (15 pt → 20 px at the default), so default rows never enter the dictionary.
        /// </summary>
        private static double GetRowHeight(IWorksheet sheet, int rowIndex, Sheet activeSheet)
        {
            if (!activeSheet.ResizedRowHeights.TryGetValue(rowIndex, out double height))
            {
                height = PointsToPixels(sheet.GetRowHeight(rowIndex));
                if (height != PointsToPixels(sheet.StandardHeight))
                {
                    activeSheet.ResizedRowHeights[rowIndex] = height;
                }
            }

            return height;
        }

        /// <summary>
        /// Converts common numeric, date, time and bool values directly: a DateTime becomes its OLE
        /// Automation date, a TimeSpan becomes days (12 hours → 0.5), and true becomes 1. Other
        /// types, and a double or float that is NaN, fall through to parsing their
        /// invariant-culture string.
        /// </summary>
        internal static bool TryParseDouble(object value, out double result)
        {
            if (value == null)
            {
                result = 0;
                return false;
            }

            result = value switch
            {
                double dbl => dbl,
                float flt => flt,
                int intVal => intVal,
                long longVal => longVal,
                decimal decVal => (double)decVal,
                DateTime dtVal => dtVal.ToOADate(),
                TimeSpan timeVal => timeVal.TotalDays,
                bool boolVal => boolVal ? 1 : 0,
                _ => double.NaN
            };

            if (!double.IsNaN(result))
            {
                return true;
            }

            // Fall back to string parsing using invariant culture.
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Sums pixel widths over the inclusive column span, swapping reversed bounds first; three
        /// default-width columns give 192.
        /// </summary>
        public static double GetColumnsWidth(IWorksheet sheet, int startColumnIndex, int endColumnIndex)
        {
            double width = 0;
            if (startColumnIndex > endColumnIndex)
            {
                // Swap start and end column indexes
                int temp = startColumnIndex;
                startColumnIndex = endColumnIndex;
                endColumnIndex = temp;
            }

            for (int i = startColumnIndex; i <= endColumnIndex; i++)
            {
                width += GetColumnWidth(sheet, i);
            }

            return width;
        }

        /// <summary>
        /// A column at the worksheet's standard width counts as 64 pixels, as in
        /// ConfigureColumnWidth; other columns use XlsIO's pixel width. Row 1 of the column is used
        /// to read its width.
        /// </summary>
        private static double GetColumnWidth(IWorksheet sheet, int columnIndex)
        {
            return sheet.StandardWidth.Equals(sheet.Range[1, columnIndex].ColumnWidth) ? 64 : sheet.GetColumnWidthInPixels(columnIndex);
        }

        /// <summary>
        /// Splits an optional "Sheet!Range" target into a sheet index and a range. An empty address
        /// targets the active sheet with no range and still succeeds. Sheet names match
        /// case-sensitively, an unknown sheet returns false, and a trailing "!" leaves the range
        /// empty.
        /// </summary>
        internal static bool TryParseTargetAddress(SfSpreadsheet parent, string address, out int targetSheetIndex, out string targetRange)
        {
            targetSheetIndex = parent.ActiveSheet;
            targetRange = null;

            if (string.IsNullOrEmpty(address))
            {
                return true;
            }

            if (address.Contains('!', StringComparison.Ordinal))
            {
                string[] parts = address.Split('!');
                string sheetName = parts[0];
                targetRange = parts.Length > 1 ? parts[1] : string.Empty;

                int idx = parent.Spreadsheets.FindIndex(e => string.Equals(e.Name, sheetName, StringComparison.Ordinal));
                if (idx < 0)
                {
                    return false;
                }

                targetSheetIndex = idx;
                return true;
            }
            else
            {
                targetRange = address;
                return true;
            }
        }

        /// <summary>
        /// A missing range is valid, so the range from TryParseTargetAddress can be passed straight
        /// through. Otherwise the full ValidateCellAddress rules apply and the error text is
        /// discarded.
        /// </summary>
        internal static bool IsValidOptionalRange(SfSpreadsheet parent, IWorksheet worksheet, string targetRange, bool showDialog = false)
        {
            if (string.IsNullOrEmpty(targetRange))
            {
                return true;
            }

            return ValidateCellAddress(targetRange, worksheet, parent, out _, showDialog);
        }

        /// <summary>
        /// Checks protection before switching sheets, so a blocked request leaves the active sheet
        /// unchanged. With requireFormatCells on a password-protected target, the protection
        /// dialog's settings must allow formatting; otherwise a ProtectionError dialog is shown and
        /// false is returned.
        /// </summary>
        internal static async Task<bool> PrepareTargetSelectionAsync(SfSpreadsheet parent, int targetSheetIndex, string targetRange, bool requireFormatCells)
        {
            var excelSheet = parent.WorkBook.Worksheets[targetSheetIndex];

            if (requireFormatCells && excelSheet.IsPasswordProtected && !SpreadsheetProtectionDialog.GetProtectedSettings(parent).FormatCells)
            {
                parent.EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string>(true, "ProtectionError"));
                return false;
            }

            if (targetSheetIndex != parent.ActiveSheet)
            {
                parent.ActiveSheet = targetSheetIndex;
            }

            if (!string.IsNullOrEmpty(targetRange))
            {
                var targetSheet = parent.Spreadsheets[targetSheetIndex];
                targetSheet.SelectedRange = targetRange;
                // The active cell is the first corner as written, so "C5:A1" makes C5 active.
                string activeCell = targetRange.Contains(':', StringComparison.Ordinal) ? targetRange.Split(':')[0] : targetRange;
                targetSheet.ActiveCell = activeCell;
                // The tab and content are refreshed so the new selection is shown.
                parent.EventAggregator.Notify("RefreshTab", targetSheetIndex);
                parent.EventAggregator.Notify("ContentStateChange", targetSheet.Name);
            }
            else
            {
                // Without a target range, an empty selection on the active sheet falls back to its
                // active cell.
                var activeSheet = parent.GetActiveSheet();
                if (string.IsNullOrWhiteSpace(activeSheet.SelectedRange))
                {
                    activeSheet.SelectedRange = activeSheet.ActiveCell;
                }
            }

            return true;
        }

        /// <summary>
        /// Pushes each view sheet's selection into its XlsIO worksheet by activating the last
        /// space-separated range, pairing sheets and worksheets by position. An empty last part,
        /// such as one after a trailing space, is skipped.
        /// </summary>
        internal static void UpdateSelectedRange(SfSpreadsheet parent)
        {
            for (int i = parent.Spreadsheets.Count, itemIndex = 0; itemIndex < i; itemIndex++)
            {
                var workSheet = parent.WorkBook.Worksheets[itemIndex];
                string selectedRange = parent.Spreadsheets[itemIndex].SelectedRange.Split(' ').LastOrDefault();
                if (!string.IsNullOrEmpty(selectedRange))
                {
                    workSheet.Range[selectedRange].Activate();
                }
            }
        }

        /// <summary>
        /// Case-insensitive. Marker variants map to the same series type as the plain line, so the
        /// result does not record markers. Unknown names and null or empty input return null.
        /// </summary>
        internal static ChartSeriesType? MapSeriesType(string chartType)
        {
            if (string.IsNullOrEmpty(chartType))
                return null;

            switch (chartType.ToUpperInvariant())
            {
                case "COLUMN": return ChartSeriesType.Column;
                case "STACKEDCOLUMN": return ChartSeriesType.StackingColumn;
                case "100STACKEDCOLUMN": return ChartSeriesType.StackingColumn100;
                case "BAR": return ChartSeriesType.Bar;
                case "STACKEDBAR": return ChartSeriesType.StackingBar;
                case "100STACKEDBAR": return ChartSeriesType.StackingBar100;
                case "AREA": return ChartSeriesType.Area;
                case "STACKEDAREA": return ChartSeriesType.StackingArea;
                case "100STACKEDAREA": return ChartSeriesType.StackingArea100;
                case "LINE": return ChartSeriesType.Line;
                case "STACKEDLINE": return ChartSeriesType.StackingLine;
                case "100STACKEDLINE": return ChartSeriesType.StackingLine100;
                case "LINEWITHMARKERS": return ChartSeriesType.Line;
                case "STACKEDLINEWITHMARKERS": return ChartSeriesType.StackingLine;
                case "100STACKEDLINEWITHMARKERS":
                    return ChartSeriesType.StackingLine100;
                case "SCATTER": return ChartSeriesType.Scatter;
                default: return null;
            }
        }
    }
}
