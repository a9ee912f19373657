/*
 * Validates what users type when defining a named range and returns a localized error message from
 * the spreadsheet's localizer, or an empty string when the input passes. Each check returns on its
 * first failure, so input that breaks several rules reports only the earliest one. ValidateRange
 * first checks the whole text's format through IsValidMultiRange, then checks each comma-separated
 * part against the active worksheet's bounds through RangeValidator. All methods are static and
 * keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class NamedRangeValidator : IDisposable
    {

        /// <summary>
        /// Validates if the provided name is valid according to Excel's rules
        /// </summary>
        internal static string ValidateName(string name, List<NamedRangeInfo> namedRanges, NamedRangeInfo editingRange, SfSpreadsheet spreadsheet)
        {
            if (string.IsNullOrEmpty(name))
            {
                return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.NameRequired);
            }

            // Check if the name is a cell reference (like A1, B1, etc.)
            if (SpreadsheetUtils.IsCellReference(name))
            {
                return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.CellReference);
            }

            // Check if name already exists (excluding the current editing range)
            if (namedRanges.Any(nr => string.Equals(nr.Name, name, StringComparison.OrdinalIgnoreCase) && !ReferenceEquals(nr, editingRange)))
            {
                return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.NameExists);
            }

            // Name must begin with a letter, underscore or backslash
            if (!Regex.IsMatch(name, @"^[a-zA-Z_\\]"))
            {
                return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.InvalidNameRule1);
            }

            // Name can consist only of letters, numbers, underscores and periods
            if (!Regex.IsMatch(name, @"^[a-zA-Z_\\][a-zA-Z0-9_.]*$"))
            {
                return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.InvalidNameRule2);
            }

            return string.Empty;
        }

        /// <summary>
        /// Validates if the provided range is valid according to Excel's rules
        /// </summary>
        internal static string ValidateRange(string range, SfSpreadsheet spreadsheet)
        {
            if (string.IsNullOrEmpty(range))
            {
                return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.RangeRequired);
            }

            IWorksheet worksheet = spreadsheet?.ExcelLibrary?.GetActiveWorksheet();

            // With no active worksheet, no format or boundary check runs and the range is
            // accepted.
            if (worksheet != null && spreadsheet != null)
            {
                // For comma-separated ranges, validate each range individually
                List<string> allRanges = range.Split(',').Select(r => r.Trim()).ToList();

                if (!IsValidMultiRange(range))
                {
                    return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.InvalidRangeFormat);
                }

                foreach (var singleRange in allRanges)
                {
                    string errorMessage;
                    // Returns the message for the first part that fails, so later parts are not
                    // reported.
                    if (!RangeValidator.IsWithinWorksheetBoundaries(singleRange, worksheet, out errorMessage, spreadsheet))
                    {
                        return errorMessage;
                    }
                }
            }


            return string.Empty;
        }

        /// <summary>
        /// Validates if a comma-separated range string contains valid Excel ranges
        /// </summary>
        /// <param name="rangeString">The range string to validate (e.g., "A1:B5, D3:E8")</param>
        /// <returns>True if valid, false otherwise</returns>
        internal static bool IsValidMultiRange(string rangeString)
        {
            if (string.IsNullOrEmpty(rangeString))
            {
                return false;
            }

            // Runs of commas or whitespace count as one separator. For example, " A1:B5, D3:E8 "
            // gives "A1:B5" and "D3:E8".
            string[] ranges = Regex.Split(rangeString.Trim(), @"[,\s]+");

            foreach (string range in ranges)
            {
                if (!RangeValidator.IsValidRangeFormat(range.Trim()))
                {
                    return false;
                }
            }

            return true;
        }

        void IDisposable.Dispose()
        {
        }
    }
}
