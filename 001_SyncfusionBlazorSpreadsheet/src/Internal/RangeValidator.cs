/*
 * Checks range text typed by the user, and defined-name text, before the spreadsheet uses it.
 * IsWithinWorksheetBoundaries normalizes the text and checks its shape with IsValidRangeFormat. It
 * then resolves the range through the worksheet and compares its last row and column with the
 * sheet's limits, returning a message on failure. IsValidNamedRangeName checks a name's length,
 * its character pattern and that it does not look like a cell reference.
 */
using System;
using System.Text.RegularExpressions;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal static class RangeValidator
    {
        /// <summary>
        /// Accepts an optional prefix of letters and digits ending in '!', then a cell reference,
        /// then an optional ':' and a second reference. "Sheet1!A1:B10" matches, while "A:A",
        /// "$A$1" and comma-separated lists do not.
        /// </summary>
        internal static bool IsValidRangeFormat(string range)
        {
            if (string.IsNullOrWhiteSpace(range))
            {
                return false;
            }

            string pattern = @"^([A-Za-z0-9]+!)?[A-Za-z]+[0-9]+(\:[A-Za-z]+[0-9]+)?$";
            return Regex.IsMatch(range, pattern);
        }

        internal static bool IsWithinWorksheetBoundaries(string range, IWorksheet worksheet, out string errorMessage, SfSpreadsheet? parent = null)
        {
            errorMessage = string.Empty;

            // Normalization runs before every check, so the format test sees the normalized text
            // rather than the raw input.
            range = SfSpreadsheet.NormalizeMultipleRanges(range);

            if (worksheet == null)
            {
                errorMessage = "Worksheet is not available.";
                return false;
            }

            if (!IsValidRangeFormat(range))
            {
                errorMessage = "Invalid range format. Use format like 'A1:B10'.";
                return false;
            }

            try
            {
                // Exceptions thrown by the indexer are caught below and returned as an "Invalid
                // range" message.
                var rangeObj = worksheet.Range[range];
                if (rangeObj == null)
                {
                    errorMessage = "Invalid range: range indexer returned null.";
                    return false;
                }

                // Get actual worksheet limits
                var usedRange = worksheet.UsedRange;

                // Use sheet row/column counts for boundary validation when available.
                // UsedRange can lag behind the actual addressable grid for empty sheets.
                int maxRow, maxColumn;
                if (parent != null)
                {
                    // The larger of the used range and the sheet's declared counts is used, so
                    // occupied cells beyond RowCount or ColumnCount still pass.
                    var sheet = parent.Spreadsheets[worksheet.Index];
                    maxRow = Math.Max(usedRange.LastRow, sheet.RowCount);
                    maxColumn = Math.Max(usedRange.LastColumn, sheet.ColumnCount);
                }
                else
                {
                    // Fallback: use a default worksheet size
                    maxRow = Math.Max(usedRange.LastRow, 1000);
                    maxColumn = Math.Max(usedRange.LastColumn, 200);
                }

                // Only the range's last row and column are compared; for "A1:C5" those are 5 and
                // 3.
                if (rangeObj.LastRow > maxRow || rangeObj.LastColumn > maxColumn)
                {
                    errorMessage = "Range exceeds worksheet boundaries.";
                    return false;
                }

                return true;
            }
            catch (ArgumentException ex)
            {
                errorMessage = "Invalid range: " + ex.Message;
                return false;
            }
            catch (InvalidOperationException ex)
            {
                errorMessage = "Invalid range: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// A name must be 1 to 255 characters long and must not look like a cell reference. It must
        /// start with a letter, underscore or backslash and continue with letters, digits,
        /// underscores or periods. "Sales_2" passes, while "2Sales" and "My Name" fail.
        /// </summary>
        internal static bool IsValidNamedRangeName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length > 255)
            {
                return false;
            }

            // Named ranges cannot take the shape of a cell reference.
            if (SpreadsheetUtils.IsCellReference(name))
            {
                return false;
            }

            string pattern = @"^[a-zA-Z_\\][a-zA-Z0-9_.]*$";
            return Regex.IsMatch(name, pattern);
        }
    }
}
