/*
 * Decides whether single cell values meet conditional format rules, and gathers the range data
 * that whole-range rules need. GetApplicableCFRules finds the rule collections whose address
 * covers a cell and pairs each rule with the matching area. Value, text and date-period rules are
 * then tested on the cell alone. Distribution rules instead use a RangeStatistics built over the
 * rule's full address, from which GetCellRank or GetIconIndex and GetIconClass derive the result.
 * Every member is static and no state is shared between calls.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    using System.Collections.Generic;
    using System.Globalization;
    using Syncfusion.XlsIO;
    using Syncfusion.XlsIO.Implementation;
    using Syncfusion.XlsIO.Implementation.Collections;

    /// <summary>
    /// Evaluates whether a cell's value satisfies a conditional formatting rule based on its ExcelCFType and operator.
    /// </summary>
    internal class ConditionalFormattingEvaluator
    {
        #region Value-based evaluation

        /// <summary>
        /// Returns true when the given cell value satisfies the conditional formatting rule.
        /// </summary>
        internal static bool EvaluateCellValueCondition(IConditionalFormat conditionalFormat, IRange cellRange, object cellValue)
        {
            // Null formulas become empty strings, so a missing formula and a blank one take the
            // same path below.
            string firstFormula = (conditionalFormat.FirstFormula ?? string.Empty).Trim();
            string secondFormula = (conditionalFormat.SecondFormula ?? string.Empty).Trim();

            // Remove surrounding quotes from formulas (e.g., "\"Text\"" -> "Text")
            firstFormula = StripFormula(firstFormula);
            secondFormula = StripFormula(secondFormula);

            // Fall back to specific-text matching when no formula is set
            if (string.IsNullOrEmpty(firstFormula) && !string.IsNullOrEmpty(conditionalFormat.Text))
            {
                // The text rule decides the result on its own here, and the numeric and string
                // comparisons are never reached.
                return EvaluateSpecificTextCondition(conditionalFormat, cellRange, cellValue);
            }

            // CellIs comparison for numeric values
            if (SpreadsheetUtils.TryParseDouble(cellValue, out double cellNumeric) && double.TryParse(firstFormula, NumberStyles.Any, CultureInfo.InvariantCulture, out double firstNumeric))
            {
                // This branch runs only when both the cell and the first formula parse as numbers.
                // With NumberStyles.Any and invariant culture, a formula such as "1,000" reads as
                // 1000. For example, a cell of 7 with formula "5" and Greater returns true.
                switch (conditionalFormat.Operator)
                {
                    case ExcelComparisonOperator.Greater: return cellNumeric > firstNumeric;
                    case ExcelComparisonOperator.GreaterOrEqual: return cellNumeric >= firstNumeric;
                    case ExcelComparisonOperator.Less: return cellNumeric < firstNumeric;
                    case ExcelComparisonOperator.LessOrEqual: return cellNumeric <= firstNumeric;
                    // Equality is exact, with no tolerance applied to either value.
                    case ExcelComparisonOperator.Equal: return cellNumeric == firstNumeric;
                    case ExcelComparisonOperator.NotEqual: return cellNumeric != firstNumeric;
                    case ExcelComparisonOperator.Between:
                        if (double.TryParse(secondFormula, NumberStyles.Any, CultureInfo.InvariantCulture, out double secondNumeric))
                        {
                            // The bounds are ordered first, so Between "10" and "5" accepts 7 just
                            // as Between "5" and "10" does.
                            double min = System.Math.Min(firstNumeric, secondNumeric);
                            double max = System.Math.Max(firstNumeric, secondNumeric);
                            return cellNumeric >= min && cellNumeric <= max;
                        }
                        // A Between rule whose second formula does not parse as a number matches
                        // nothing.
                        return false;
                    // Any other operator returns false here, and numeric input never falls through
                    // to the text comparison below.
                    default: return false;
                }
            }

            // String comparison for text values
            if (!string.IsNullOrEmpty(firstFormula))
            {
                // This point is reached when the cell or the formula is not numeric. The cell is
                // rendered as invariant text, and a null value becomes empty text.
                string cellText = System.Convert.ToString(cellValue, CultureInfo.InvariantCulture) ?? string.Empty;
                switch (conditionalFormat.Operator)
                {
                    // Ordinal case-insensitive matching, so "APPLE" equals "apple".
                    case ExcelComparisonOperator.Equal: return string.Equals(cellText, firstFormula, System.StringComparison.OrdinalIgnoreCase);
                    case ExcelComparisonOperator.NotEqual: return !string.Equals(cellText, firstFormula, System.StringComparison.OrdinalIgnoreCase);
                    // Text order follows case-folded character codes, so "Banana" is Greater than
                    // "apple" because B sorts after A.
                    case ExcelComparisonOperator.Greater: return string.Compare(cellText, firstFormula, System.StringComparison.OrdinalIgnoreCase) > 0;
                    case ExcelComparisonOperator.Less: return string.Compare(cellText, firstFormula, System.StringComparison.OrdinalIgnoreCase) < 0;
                    case ExcelComparisonOperator.Between:
                        // Unlike the numeric path, the bounds are not swapped, so the first
                        // formula must be the lower one. Between "m" and "c" matches no text.
                        return !string.IsNullOrEmpty(secondFormula) &&
                               string.Compare(cellText, firstFormula, System.StringComparison.OrdinalIgnoreCase) >= 0 &&
                               string.Compare(cellText, secondFormula, System.StringComparison.OrdinalIgnoreCase) <= 0;
                    // GreaterOrEqual and LessOrEqual have no text case and return false.
                    default: return false;
                }
            }

            // When both formulas are empty and the rule has no Text, the cell never matches.
            return false;
        }

        /// <summary>
        /// Returns true when the cell value contains the configured specific text (SpecificText rule).
        /// </summary>
        internal static bool EvaluateSpecificTextCondition(IConditionalFormat conditionalFormat, IRange cellRange, object cellValue)
        {
            // Null cells become empty text, so they can never contain a non-empty search text.
            string cellText = System.Convert.ToString(cellValue, CultureInfo.InvariantCulture) ?? string.Empty;
            string searchText = StripFormula(conditionalFormat.Text ?? string.Empty);
            // An empty search text is rejected, because Contains with empty text would otherwise
            // match every cell.
            if (string.IsNullOrEmpty(searchText)) return false;
            // Case-insensitive substring test, so "err" matches "Server Error".
            return cellText.Contains(searchText, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes surrounding double quotes from a formula string (e.g., "\"Text\"" -> "Text").
        /// </summary>
        private static string StripFormula(string input)
        {
            // Null and empty input both give an empty string, which callers treat as "no formula".
            if (string.IsNullOrEmpty(input)) return string.Empty;
            string result = input.Trim();
            // The two-character minimum keeps a lone quote unchanged, and a pair of quotes alone
            // becomes empty.
            if (result.Length >= 2)
            {
                if ((result.StartsWith('"') && result.EndsWith('"')) ||
                    (result.StartsWith("\"") && result.EndsWith("\"")))
                {
                    // Only one outer pair of quotes is removed. Inner doubled quotes are left as
                    // they are.
                    result = result.Substring(1, result.Length - 2);
                }
            }

            return result;
        }

        #endregion Value-based evaluation

        #region Time period evaluation

        /// <summary>
        /// Returns true when the cell date value falls within the configured time period rule.
        /// </summary>
        internal static bool EvaluateTimePeriodCondition(IConditionalFormat conditionalFormat, IRange cellRange, object cellValue)
        {
            System.DateTime cellDate;
            System.DateTime today;

            // DateTime values are used directly, with the time of day dropped.
            if (cellValue is System.DateTime dt)
            {
                cellDate = dt.Date;
            }
            else
            {
                string cellStr = System.Convert.ToString(cellValue, CultureInfo.InvariantCulture) ?? string.Empty;
                // Numeric text is read as an OLE Automation serial date. For example, 45000.75
                // becomes the date part of that serial day. Numbers outside the bounds skip to
                // ordinary date parsing.
                if (double.TryParse(cellStr, NumberStyles.Any, CultureInfo.InvariantCulture, out double oaDate) && oaDate > -657434 && oaDate < 2958466)
                {
                    cellDate = System.DateTime.FromOADate(oaDate).Date;
                }
                else if (!System.DateTime.TryParse(cellStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out cellDate))
                {
                    // Values that are neither a serial number nor parseable date text match no
                    // period.
                    return false;
                }
                else
                {
                    // The time is dropped so that day-level equality with today works.
                    cellDate = cellDate.Date;
                }
            }

            // Periods are measured against the local machine's current date.
            today = System.DateTime.Today;
            System.DayOfWeek firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // diff counts the days since the culture's first day of the week. For example, on a
            // Wednesday (3) with Monday (1) first, diff is (7+2)%7 = 2. On a Sunday (0) with
            // Monday first, diff is (7-1)%7 = 6.
            int diff = (7 + ((int)today.DayOfWeek - (int)firstDayOfWeek)) % 7;
            System.DateTime startOfThisWeek = today.AddDays(-diff).Date;

            switch (conditionalFormat.TimePeriodType)
            {
                case CFTimePeriods.Today:
                    return cellDate == today;
                case CFTimePeriods.Yesterday:
                    return cellDate == today.AddDays(-1);
                case CFTimePeriods.Tomorrow:
                    return cellDate == today.AddDays(1);
                case CFTimePeriods.ThisWeek:
                    // A week covers seven whole days, from its start through start plus six, both
                    // ends inclusive.
                    return cellDate >= startOfThisWeek && cellDate <= startOfThisWeek.AddDays(6);
                case CFTimePeriods.LastWeek:
                    // Last week is the seven days just before this week's start.
                    return cellDate >= startOfThisWeek.AddDays(-7) && cellDate <= startOfThisWeek.AddDays(-1);
                case CFTimePeriods.NextWeek:
                    // Next week starts seven days after this week's start and runs through day
                    // thirteen.
                    return cellDate >= startOfThisWeek.AddDays(7) && cellDate <= startOfThisWeek.AddDays(13);
                case CFTimePeriods.ThisMonth:
                    {
                        var firstOfMonth = new System.DateTime(today.Year, today.Month, 1);
                        // Going to the next month and back one day gives the true last day
                        // whatever the month's length, for example day 30 in a 30-day month.
                        var lastOfMonth = firstOfMonth.AddMonths(1).AddDays(-1);
                        return cellDate >= firstOfMonth && cellDate <= lastOfMonth;
                    }
                case CFTimePeriods.LastMonth:
                    {
                        // AddMonths(-1) from the first of January gives the first of December in
                        // the previous year, so year boundaries are handled.
                        var firstOfLastMonth = new System.DateTime(today.Year, today.Month, 1).AddMonths(-1);
                        var lastOfLastMonth = firstOfLastMonth.AddMonths(1).AddDays(-1);
                        return cellDate >= firstOfLastMonth && cellDate <= lastOfLastMonth;
                    }
                case CFTimePeriods.NextMonth:
                    {
                        // From the first of December, AddMonths(1) moves to January of the next
                        // year.
                        var firstOfNextMonth = new System.DateTime(today.Year, today.Month, 1).AddMonths(1);
                        var lastOfNextMonth = firstOfNextMonth.AddMonths(1).AddDays(-1);
                        return cellDate >= firstOfNextMonth && cellDate <= lastOfNextMonth;
                    }
                default:
                    // Any period not listed above returns false.
                    return false;
            }
        }

        #endregion Time period evaluation

        #region CF Rule utilities

        /// <summary>
        /// Gets all applicable CF rules for the given cell address within the worksheet.
        /// </summary>
        internal static List<(string range, ConditionalFormatImpl rule, IRange matchedRange)> GetApplicableCFRules(IWorksheet worksheet, int rowIndex, int columnIndex, bool distributionRulesOnly = false)
        {
            // Each entry holds the rule collection's full address, the rule, and the single area
            // that contains the cell.
            List<(string, ConditionalFormatImpl, IRange)> applicable = new List<(string, ConditionalFormatImpl, IRange)>();
            WorksheetConditionalFormats allCF =
                (worksheet as WorksheetImpl)?.ConditionalFormats;
            // Only WorksheetImpl exposes ConditionalFormats, so any other IWorksheet gets an empty
            // list.
            if (allCF == null || allCF.Count == 0) return applicable;

            foreach (ConditionalFormats cf in allCF)
            {
                string rangeAddr = cf.Address;
                // A space or a comma in the address marks a list of several areas.
                bool hasMultipleRanges = rangeAddr.Contains(' ', System.StringComparison.Ordinal) || rangeAddr.Contains(',', System.StringComparison.Ordinal);
                bool addrInRange = false;
                IRange matchedRange = null;

                if (hasMultipleRanges)
                {
                    // Normalize: if no comma separator, replace spaces with commas (space = OR)
                    string normalized = SfSpreadsheet.NormalizeMultipleRanges(rangeAddr);
                    // Empty pieces are dropped, so doubled separators do no harm.
                    string[] parts = normalized.Split(',', System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (string part in parts)
                    {
                        if (!string.IsNullOrEmpty(part))
                        {
                            // Each area is resolved on its own and tested for the cell.
                            IRange partRange = worksheet.Range[part];
                            if (partRange != null && SpreadsheetUtils.IsCellInRange(rowIndex, columnIndex, partRange))
                            {
                                addrInRange = true;
                                matchedRange = partRange;
                                // The first area that contains the cell wins, and the remaining
                                // areas are not checked.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A single address is resolved and tested directly.
                    matchedRange = worksheet.Range[rangeAddr];
                    addrInRange = matchedRange != null && SpreadsheetUtils.IsCellInRange(rowIndex, columnIndex, matchedRange);
                }
                // Collections that do not cover the cell are skipped before any of their rules are
                // read.
                if (!addrInRange || matchedRange == null) continue;
                // Every rule of a covering collection is added, in its stored order.
                foreach (ConditionalFormatImpl format in cf)
                {
                    if (format == null) continue;
                    // Distribution-based rules (TopBottom, Duplicate etc.) use range-statistics approach
                    if (distributionRulesOnly && !IsDistributionBasedRule(format.FormatType)) continue;
                    // The full address is stored rather than the matched area, so statistics built
                    // from it span every area of the rule.
                    applicable.Add((rangeAddr, format, matchedRange));
                }
            }

            return applicable;
        }

        /// <summary>
        /// Selects the rule types whose result depends on the values of the whole range rather than
        /// the cell alone.
        /// </summary>
        private static bool IsDistributionBasedRule(ExcelCFType formatType)
        {
            return formatType == ExcelCFType.ColorScale
                || formatType == ExcelCFType.DataBar
                || formatType == ExcelCFType.AboveBelowAverage
                || formatType == ExcelCFType.Unique
                || formatType == ExcelCFType.IconSet
                || formatType == ExcelCFType.TopBottom
                || formatType == ExcelCFType.Duplicate;
        }

        /// <summary>
        /// Computes statistical data (min, max, median, percentiles) for a range.
        /// Handles multi-range CF addresses (e.g., "A1:A6 C1:C6" or "A1:A6,C1:C6") by combining all ranges.
        /// </summary>
        internal static RangeStatistics ComputeRangeStatisticsForAddress(IWorksheet worksheet, string rangeAddress)
        {
            // Check if this is a multi-range address (space or comma separated)
            bool hasMultipleRanges = rangeAddress.Contains(' ', System.StringComparison.Ordinal) || rangeAddress.Contains(',', System.StringComparison.Ordinal);

            // Areas are normalized and split the same way as in GetApplicableCFRules, so the
            // statistics cover exactly the areas that rule lookup tests.
            if (hasMultipleRanges)
            {
                // Normalize: if no comma separator, replace spaces with commas (space = OR)
                string normalized = SfSpreadsheet.NormalizeMultipleRanges(rangeAddress);
                string[] ranges = normalized.Split(',', System.StringSplitOptions.RemoveEmptyEntries);
                // The original address, not the normalized one, is stored as RangeAddress.
                return ComputeCombinedRangeStatistics(worksheet, ranges, rangeAddress);
            }

            // Single range
            IRange range = worksheet.Range[rangeAddress];
            // A single area goes straight to the shared extract-and-build path.
            return ComputeRangeStatistics(worksheet, range, rangeAddress);
        }

        /// <summary>
        /// Appends to the caller's lists rather than replacing them, so several areas can
        /// accumulate into one sample.
        /// </summary>
        private static void ExtractRangeValues(IWorksheet worksheet, IRange range, List<double> numericValues, List<object> originalValues)
        {
            int firstRow = range.Row;
            int lastRow = range.LastRow;
            int firstCol = range.Column;
            int lastCol = range.LastColumn;

            for (int r = firstRow; r <= lastRow; r++)
            {
                for (int c = firstCol; c <= lastCol; c++)
                {
                    // Cells are visited row by row, and within each row left to right.
                    IRange cellInRange = worksheet.Range[r, c];

                    // Skip non-anchor cells in merged ranges (only process the top-left cell)
                    if (cellInRange.IsMerged && cellInRange.MergeArea != null)
                    {
                        // A merged block contributes one value, read from its top-left cell.
                        if (cellInRange.MergeArea.Row != cellInRange.Row ||
                            cellInRange.MergeArea.Column != cellInRange.Column)
                        {
                            continue; // Skip this cell - it's not the anchor of the merge
                        }
                    }

                    // Formula cells contribute their calculated result, and all other cells their
                    // stored value.
                    object val = cellInRange.HasFormula ? cellInRange.CalculatedValue : cellInRange.Value2;
                    // Null cells are left out of both lists.
                    if (val == null) continue;

                    // Every non-null value, text included, goes into originalValues. Only values
                    // that parse as numbers also go into numericValues.
                    originalValues.Add(val);

                    if (SpreadsheetUtils.TryParseDouble(val, out double number))
                    {
                        numericValues.Add(number);
                    }
                }
            }
        }

        private static RangeStatistics BuildRangeStatistics(List<double> numericValues, List<object> originalValues, string rangeAddress)
        {
            // Empty is returned only when nothing was found. A range holding only text still
            // yields statistics, with zeros for every numeric field.
            if (numericValues.Count == 0 && originalValues.Count == 0)
            {
                return RangeStatistics.Empty;
            }

            // Sort values for percentile computation
            if (numericValues.Count > 0)
            {
                // The sort happens in place, so the same list object becomes SortedValues.
                numericValues.Sort();
            }

            // Median takes the element at index Count/2 with no interpolation, while Percentile50
            // interpolates. For [1,2,3,4], Median is 3 and Percentile50 is 2.5.
            return new RangeStatistics
            {
                Min = numericValues.Count > 0 ? numericValues[0] : 0,
                Max = numericValues.Count > 0 ? numericValues[numericValues.Count - 1] : 0,
                Median = numericValues.Count > 0 ? numericValues[numericValues.Count / 2] : 0,
                Percentile25 = numericValues.Count > 0 ? ComputePercentile(numericValues, 0.25) : 0,
                Percentile50 = numericValues.Count > 0 ? ComputePercentile(numericValues, 0.50) : 0,
                Percentile75 = numericValues.Count > 0 ? ComputePercentile(numericValues, 0.75) : 0,
                SortedValues = numericValues,
                AllValues = originalValues,
                RangeAddress = rangeAddress
            };
        }

        private static RangeStatistics ComputeCombinedRangeStatistics(IWorksheet worksheet, string[] ranges, string combinedAddress)
        {
            List<double> numericValues = new List<double>();
            List<object> originalValues = new List<object>();

            foreach (string rangeAddr in ranges)
            {
                // Empty pieces are skipped.
                if (string.IsNullOrEmpty(rangeAddr)) continue;

                IRange range = worksheet.Range[rangeAddr];
                // Areas that do not resolve add no values.
                if (range == null) continue;

                // All areas feed the same two lists, so min, max and percentiles describe the
                // union of the areas.
                ExtractRangeValues(worksheet, range, numericValues, originalValues);
            }

            // Statistics are tagged with the combined address the caller passed in.
            return BuildRangeStatistics(numericValues, originalValues, combinedAddress);
        }

        private static RangeStatistics ComputeRangeStatistics(IWorksheet worksheet, IRange range, string rangeAddress)
        {
            List<double> numericValues = new List<double>();
            List<object> originalValues = new List<object>();

            ExtractRangeValues(worksheet, range, numericValues, originalValues);
            // Same build step as the multi-area path, but for a single area.
            return BuildRangeStatistics(numericValues, originalValues, rangeAddress);
        }

        private static double ComputePercentile(List<double> sortedValues, double percentile)
        {
            // Callers must pass a list already sorted in ascending order. Null or empty input
            // gives 0.
            if (sortedValues == null || sortedValues.Count == 0) return 0;

            // For example, with [10,20,30,40] and 0.25, index is 0.75, lower is 0 and upper is 1.
            double index = percentile * (sortedValues.Count - 1);
            int lower = (int)System.Math.Floor(index);
            int upper = (int)System.Math.Ceiling(index);

            if (lower == upper)
                return sortedValues[lower];

            // Linear interpolation between values
            double weight = index - lower;
            // Continuing the example, a weight of 0.75 gives 10·0.25 + 20·0.75 = 17.5.
            return sortedValues[lower] * (1 - weight) + sortedValues[upper] * weight;
        }

        /// <summary>
        /// Gets the rank (1-based) of a cell value within the statistics.
        /// Rank is based on position in ascending-sorted values and respects duplicates.
        /// </summary>
        internal static int GetCellRank(double cellValue, RangeStatistics stats)
        {
            // Returns 0 when the statistics are null or not valid, and real ranks start at 1.
            if (stats == null || !stats.IsValid) return 0;

            // Count values strictly greater than cellValue, then return 1-based position from the
            // top. For [5,5,8,9], the value 8 ranks 2 and the value 5 ranks 3, so tied values
            // share a rank.
            int rank = 1;
            foreach (double v in stats.SortedValues)
            {
                if (v > cellValue) rank++;
            }

            return rank;
        }

        /// <summary>
        /// Extracts the numeric value from a cell.
        /// </summary>
        internal static double ExtractNumericValue(IRange cell)
        {
            object val = cell.Value2;
            // Falls back to Value2 when a formula cell has no calculated value.
            if (cell.HasFormula && cell.CalculatedValue != null)
            {
                val = cell.CalculatedValue;
            }
            if (SpreadsheetUtils.TryParseDouble(val, out double number))
            {
                return number;
            }
            // Text and empty cells return 0, the same result as a real zero.
            return 0;
        }

        #endregion CF Rule utilities

        #region Icon Set utilities

        /// <summary>
        /// Gets the icon index for a cell based on its conditional formatting icon set.
        /// </summary>
        /// <param name="cellValue">The cell value to evaluate.</param>
        /// <param name="minValue">Minimum value in the range.</param>
        /// <param name="maxValue">Maximum value in the range.</param>
        /// <param name="iconSetType">The icon set type.</param>
        /// <returns>Icon index (0-based), or -1 if not applicable.</returns>
        internal static int GetIconIndex(object cellValue, double minValue, double maxValue, ExcelIconSetType iconSetType)
        {
            // Non-numeric cells get no icon.
            if (!SpreadsheetUtils.TryParseDouble(cellValue, out double numericValue))
            {
                return -1;
            }

            int iconCount = GetIconCountForType(iconSetType);
            // Icon set types without a known count give -1, so no icon is shown.
            if (iconCount <= 0) return -1;

            // Placement depends on the value's position between min and max, not on its rank
            // within the data.
            double percentile = CalculatePercentile(numericValue, minValue, maxValue);
            return GetIconIndexFromPercentile(percentile, iconCount, iconSetType);
        }

        /// <summary>
        /// Gets the icon CSS class based on icon set type and index.
        /// </summary>
        internal static string GetIconClass(ExcelIconSetType iconSetType, int iconIndex)
        {
            // Negative indexes, such as the -1 from GetIconIndex, produce no class.
            if (iconIndex < 0) return string.Empty;

            return GetIconCssClass(iconSetType, iconIndex);
        }

        /// <summary>
        /// The class suffix is 1-based. For example, ThreeArrows with index 0 gives "e-3arrows-1".
        /// </summary>
        private static string GetIconCssClass(ExcelIconSetType iconSetType, int iconIndex)
        {
            switch (iconSetType)
            {
                case ExcelIconSetType.ThreeArrows:
                    return $"e-3arrows-{iconIndex + 1}";

                case ExcelIconSetType.ThreeArrowsGray:
                    return $"e-3arrowsgray-{iconIndex + 1}";

                case ExcelIconSetType.ThreeTriangles:
                    return $"e-3triangles-{iconIndex + 1}";

                case ExcelIconSetType.FourArrows:
                    return $"e-4arrows-{iconIndex + 1}";

                case ExcelIconSetType.FourArrowsGray:
                    return $"e-4arrowsgray-{iconIndex + 1}";

                case ExcelIconSetType.FiveArrows:
                    return $"e-5arrows-{iconIndex + 1}";

                case ExcelIconSetType.FiveArrowsGray:
                    return $"e-5arrowsgray-{iconIndex + 1}";

                case ExcelIconSetType.ThreeTrafficLights1:
                    return $"e-3trafficlights-{iconIndex + 1}";

                case ExcelIconSetType.ThreeTrafficLights2:
                    return $"e-3rafficlights2-{iconIndex + 1}";

                case ExcelIconSetType.FourTrafficLights:
                    return $"e-4trafficlights-{iconIndex + 1}";

                case ExcelIconSetType.ThreeSigns:
                    return $"e-3signs-{iconIndex + 1}";

                case ExcelIconSetType.FourRedToBlack:
                    return $"e-4redtoblack-{iconIndex + 1}";

                case ExcelIconSetType.ThreeSymbols:
                    return $"e-3symbols-{iconIndex + 1}";

                case ExcelIconSetType.ThreeSymbols2:
                    return $"e-3symbols2-{iconIndex + 1}";

                case ExcelIconSetType.ThreeFlags:
                    return $"e-3flags-{iconIndex + 1}";

                case ExcelIconSetType.ThreeStars:
                    return $"e-3stars-{iconIndex + 1}";

                case ExcelIconSetType.FourRating:
                    return $"e-4rating-{iconIndex + 1}";

                case ExcelIconSetType.FiveQuarters:
                    return $"e-5quarters-{iconIndex + 1}";

                case ExcelIconSetType.FiveRating:
                    return $"e-5rating-{iconIndex + 1}";

                case ExcelIconSetType.FiveBoxes:
                    return $"e-5boxes-{iconIndex + 1}";

                default:
                    // Unlisted set types get no class.
                    return string.Empty;
            }
        }

        /// <summary>
        /// The counts here decide which banding branch GetIconIndexFromPercentile uses.
        /// </summary>
        private static int GetIconCountForType(ExcelIconSetType iconSetType)
        {
            switch (iconSetType)
            {
                case ExcelIconSetType.ThreeArrows:
                case ExcelIconSetType.ThreeArrowsGray:
                case ExcelIconSetType.ThreeTriangles:
                case ExcelIconSetType.ThreeTrafficLights1:
                case ExcelIconSetType.ThreeTrafficLights2:
                case ExcelIconSetType.ThreeSigns:
                case ExcelIconSetType.ThreeSymbols:
                case ExcelIconSetType.ThreeSymbols2:
                case ExcelIconSetType.ThreeFlags:
                case ExcelIconSetType.ThreeStars:
                    return 3;

                case ExcelIconSetType.FourArrows:
                case ExcelIconSetType.FourArrowsGray:
                case ExcelIconSetType.FourTrafficLights:
                case ExcelIconSetType.FourRedToBlack:
                case ExcelIconSetType.FourRating:
                    return 4;

                case ExcelIconSetType.FiveArrows:
                case ExcelIconSetType.FiveArrowsGray:
                case ExcelIconSetType.FiveQuarters:
                case ExcelIconSetType.FiveRating:
                case ExcelIconSetType.FiveBoxes:
                    return 5;

                default:
                    // Returning 0 makes GetIconIndex report -1 for any set type not listed.
                    return 0;
            }
        }

        private static double CalculatePercentile(double value, double minValue, double maxValue)
        {
            // A NaN or infinite cell value is placed at the bottom, 0.
            if (double.IsNaN(value) || double.IsInfinity(value)) return 0;
            if (double.IsNaN(minValue) || double.IsInfinity(minValue)) minValue = 0;
            if (double.IsNaN(maxValue) || double.IsInfinity(maxValue)) maxValue = 100;
            // When min equals max, the result is 50, so a three-icon set picks the middle icon,
            // index 1.
            if (System.Math.Abs(maxValue - minValue) < double.Epsilon) return 50;

            // For example, min 10, max 50 and value 30 give (20/40)·100 = 50.
            double percentile = ((value - minValue) / (maxValue - minValue)) * 100;
            // Values outside the min and max bounds are clamped to the 0 to 100 scale.
            return System.Math.Max(0, System.Math.Min(100, percentile));
        }

        private static int GetIconIndexFromPercentile(double percentile, int iconCount, ExcelIconSetType iconSetType)
        {
            // Only the four- and five-icon rating sets reverse the band order.
            bool isRating = iconSetType == ExcelIconSetType.FourRating || iconSetType == ExcelIconSetType.FiveRating;
            switch (iconCount)
            {
                case 3:
                    if (isRating) return 0;

                    // For 3-icon sets: values 67-100=icon0 (top third), 34-66=icon1 (middle), 0-33=icon2 (bottom third)
                    if (percentile < 33.33) return 2;
                    // For example, a percentile of 50 falls in the middle band and gets index 1.
                    if (percentile < 66.67) return 1;
                    return 0;

                case 4:
                    // The four rating bands are each 25 points wide.
                    if (isRating)
                    {
                        // Rating semantics: the icon index rises with the percentile band.
                        if (percentile < 25) return 0;
                        // For example, 30 gives index 1.
                        if (percentile < 50) return 1;
                        if (percentile < 75) return 2;
                        return 3;
                    }

                    // Arrows/Traffic/etc: icon0 is the best (green) and aligns with top percentile band.
                    if (percentile < 25) return 3;
                    // Non-rating sets use the same four bands in reverse, so 30 gives index 2.
                    if (percentile < 50) return 2;
                    if (percentile < 75) return 1;
                    return 0;

                case 5:
                    // The five rating bands are each 20 points wide.
                    if (isRating)
                    {
                        // Rating semantics: the icon index rises with the percentile band.
                        if (percentile < 20) return 0;
                        // For example, 30 gives index 1.
                        if (percentile < 40) return 1;
                        if (percentile < 60) return 2;
                        if (percentile < 80) return 3;
                        return 4;
                    }

                    // Arrows/Traffic/etc: icon0 is the best (green) and aligns with top percentile band.
                    if (percentile < 20) return 4;
                    // Non-rating sets reverse the five bands, so 30 gives index 3 and 100 gives
                    // index 0.
                    if (percentile < 40) return 3;
                    if (percentile < 60) return 2;
                    if (percentile < 80) return 1;
                    return 0;

                default:
                    // Any other count returns index 0.
                    return 0;
            }
        }

        #endregion Icon Set utilities
    }
}
