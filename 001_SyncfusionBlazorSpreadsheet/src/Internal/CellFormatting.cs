/*
 * Turns one cell's XlsIO style and conditional-format rules into inline CSS declarations, each
 * appended as "property: value; " to a StringBuilder the caller supplies, and also returns the
 * cell's CSS class names. Each step reads switches such as AllowCellFormatting from the
 * SfSpreadsheet held since construction. One builder therefore collects font, alignment,
 * decoration, border, line-height, number-format colour, conditional and validation declarations
 * in the order the caller invokes them, and a later declaration of the same property overrides an
 * earlier one. Value, text and time-period rules go through ConditionalFormattingEvaluator tests,
 * while distribution rules first compute range statistics and then derive colour scales, data
 * bars, ranks, averages or duplicate counts. Borders read neighbouring cells, merge areas and
 * hidden rows of the active worksheet, and Dispose drops the component reference.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Interfaces;
using Syncfusion.Drawing;
using DocIOColor = Syncfusion.Drawing.Color;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Handles all cell formatting operations including fonts, colors, alignment, borders, and conditional formatting.
    /// </summary>
    internal class CellFormatting
    {
        #region Fields

        /// <summary>
        /// Reference to the parent spreadsheet component.
        /// </summary>
        private SfSpreadsheet _spreadsheet;

        #endregion

        #region Private Methods - Advanced Conditional Formatting

        /// <summary>
        /// Applies distribution-based conditional formatting rules to a cell.
        /// Supports ColorScale, DataBar, Top/Bottom, Above/Below Average, and Duplicate/Unique rules.
        /// </summary>
        private void ApplyDistributionBasedRule(StringBuilder styleBuilder, IRange cell, ConditionalFormatImpl format, IRange cfRange, IWorksheet worksheet, string rangeAddress)
        {
            // Compute range statistics using existing utility
            RangeStatistics rangeStats = ConditionalFormattingEvaluator.ComputeRangeStatisticsForAddress(worksheet, rangeAddress);

            // For duplicate/unique value rules, we need statistics
            bool isDupUnique = (format.FormatType == ExcelCFType.DuplicateValues) || (format.FormatType == ExcelCFType.UniqueValues);

            // Handle duplicate/unique rules
            if (isDupUnique)
            {
                // Duplicate/unique rules are handed off before any numeric conversion because they
                // compare raw values, text included, against rangeStats.AllValues rather than the
                // sorted numbers. Returning here keeps them out of the numeric switch below.
                ApplyDuplicateUniqueRule(styleBuilder, format, cell, rangeStats);
                return;
            }

            // For color scale / other numeric rules extract the numeric cell value
            double cellValue = ConditionalFormattingEvaluator.ExtractNumericValue(cell);

            // The statistics are recomputed from rangeAddress on every call, so each rendered cell
            // carrying a distribution rule scans that rule's whole range. Any FormatType not
            // listed in this switch appends nothing.
            switch (format.FormatType)
            {
                case ExcelCFType.ColorScale:
                    ApplyColorScaleRule(styleBuilder, format, cellValue, rangeStats);
                    break;
                case ExcelCFType.DataBar:
                    ApplyDataBarRule(styleBuilder, format, cellValue, rangeStats);
                    break;
                case ExcelCFType.TopBottom:
                    ApplyTopBottomRule(styleBuilder, format, cellValue, rangeStats);
                    break;
                case ExcelCFType.AboveBelowAverage:
                    ApplyAboveBelowAverageRule(styleBuilder, format, cellValue, rangeStats);
                    break;
            }
        }

        /// <summary>
        /// Applies ColorScale conditional formatting, resolving the start, middle and end colors from the criteria.
        /// </summary>
        private static void ApplyColorScaleRule(StringBuilder styleBuilder, ConditionalFormatImpl format, double cellValue, RangeStatistics rangeStats)
        {
            // Color scale
            var colorScale = format.ColorScale;
            // A scale with no criteria contributes nothing, and the cell keeps whatever background
            // earlier steps appended.
            if (colorScale == null || colorScale.Criteria == null || colorScale.Criteria.Count < 1)
            {
                return;
            }

            // Assign the color criterion using type.
            DocIOColor startColor = DocIOColor.Empty, middleColor = DocIOColor.Empty, endColor = DocIOColor.Empty;
            // Each criterion is first placed by its Type: LowestValue fills startColor, Percentile
            // as the middle of three criteria fills middleColor and HighestValue fills endColor.
            // A typed criterion whose colour is empty is skipped outright and is not placed by
            // position. Only other criteria fall through the switch to the positional assignment.
            for (int k = 0; k < colorScale.Criteria.Count; k++)
            {
                if (colorScale.Criteria[k] != null)
                {
                    switch (colorScale.Criteria[k].Type)
                    {
                        case ConditionValueType.LowestValue:
                            if (colorScale.Criteria[k].FormatColorRGB.IsEmpty)
                            {
                                continue;
                            }

                            startColor = colorScale.Criteria[k].FormatColorRGB;
                            continue;

                        case ConditionValueType.Percentile when k == 1 && colorScale.Criteria.Count > 2:
                            if (colorScale.Criteria[k].FormatColorRGB.IsEmpty)
                            {
                                continue;
                            }

                            middleColor = colorScale.Criteria[k].FormatColorRGB;
                            continue;

                        case ConditionValueType.HighestValue:
                            if (colorScale.Criteria[k].FormatColorRGB.IsEmpty)
                            {
                                continue;
                            }

                            endColor = colorScale.Criteria[k].FormatColorRGB;
                            continue;
                    }

                    // If type isn't set, assign by index
                    if (k == 0)
                    {
                        // Positional assignment uses criterion 0 as start, 1 as middle (as end
                        // when there are only two) and 2 as end, each only when its colour is not
                        // empty. A later criterion can overwrite a colour that an earlier one set
                        // by type.
                        if (!colorScale.Criteria[k].FormatColorRGB.IsEmpty)
                        {
                            startColor = colorScale.Criteria[k].FormatColorRGB;
                            continue;
                        }
                    }

                    if (k == 1 && colorScale.Criteria.Count > 2)
                    {
                        if (!colorScale.Criteria[k].FormatColorRGB.IsEmpty)
                        {
                            middleColor = colorScale.Criteria[k].FormatColorRGB;
                            continue;
                        }
                    }

                    // Untyped criteria beyond index 2 are ignored.
                    if (k == 2 || (k == 1 && colorScale.Criteria.Count == 2))
                    {
                        if (!colorScale.Criteria[k].FormatColorRGB.IsEmpty)
                        {
                            endColor = colorScale.Criteria[k].FormatColorRGB;
                        }
                    }
                }
            }

            // Use sorted values which are descending in SortedValues
            System.Collections.Generic.List<double> sortedValues = rangeStats.SortedValues;
            // With no numeric values in the range there is no position to map, so no background is
            // written.
            if (sortedValues == null || sortedValues.Count == 0)
            {
                return;
            }

            // A reversed copy is made so rangeStats.SortedValues keeps its own order.
            System.Collections.Generic.List<double> ascendingOrder = new System.Collections.Generic.List<double>(sortedValues);
            ascendingOrder.Reverse();
            // IndexOf finds the first exactly equal double, so repeated values all share the first
            // index. A cellValue that is not in the list leaves the cell uncoloured.
            int index = ascendingOrder.IndexOf(cellValue);
            if (index < 0)
            {
                return;
            }

            // Calculate interpolated color
            DocIOColor interpolatedColor = DocIOColor.Empty;
            // count includes duplicates, and positions are spaced by order, not by value. Values
            // 1, 2 and 100 get indices 0, 1 and 2 regardless of the gap to 100.
            int count = ascendingOrder.Count;
            // With neither a middle nor an end colour every cell gets startColor. If that is empty
            // too, ColorToString later writes it as #FFFFFF.
            if (middleColor.IsEmpty && endColor.IsEmpty)
            {
                // Only a start color: use it as is.
                interpolatedColor = startColor;
            }
            else if (middleColor.IsEmpty && !endColor.IsEmpty)
            {
                // In the two-colour case, index 0 of the reversed list takes endColor and the last
                // index takes startColor. Between them, factor = index / count blends from
                // endColor toward startColor: with count 4, index 2 gives an even 0.5 mix. The
                // divisor is count, not count - 1, so the blended steps never reach 1.
                if (index == 0)
                {
                    interpolatedColor = endColor;
                }
                else if (index == count - 1)
                {
                    interpolatedColor = startColor;
                }
                else
                {
                    double factor = (double)index / count;
                    interpolatedColor = InterpolateColor(endColor, startColor, factor);
                }
            }
            else if (!endColor.IsEmpty)
            {
                // In the three-colour case the ends are fixed as in the two-colour case, and a
                // three-entry range puts its middle entry exactly on middleColor.
                if (index == 0)
                {
                    interpolatedColor = endColor;
                }
                else if (index == count - 1)
                {
                    interpolatedColor = startColor;
                }
                else if (count == 3 && index == 1)
                {
                    interpolatedColor = middleColor;
                }
                else
                {
                    // Arguments are passed in the order end, middle, start, so
                    // InterpolateGradient's first parameter receives endColor and its last
                    // receives startColor, matching the ends fixed above.
                    interpolatedColor = InterpolateGradient(index, endColor, middleColor, startColor, count);
                }
            }

            // When no branch chose a colour, for example a middle colour without an end colour,
            // interpolatedColor stays Empty and is written as #FFFFFF.
            string bgColor = ColorToString(interpolatedColor);
            AppendStyle(styleBuilder, "background-color", bgColor);
        }

        /// <summary>
        /// Splits the positions at totalCount / 2 and blends within the matching half. With
        /// totalCount 5 the split is 2.5: index 1 gives factor 0.4 from the first colour toward the
        /// middle, and index 3 gives (3 - 2.5) / 2.5 = 0.2 from the middle toward the last colour.
        /// The caller handles the first and last index, so the last colour is never fully reached
        /// here.
        /// </summary>
        private static DocIOColor InterpolateGradient(int index, DocIOColor startColor, DocIOColor middleColor, DocIOColor endColor, int totalCount)
        {
            double middle = totalCount / 2.0;
            double interpolationFactor = 0;
            if (index >= middle)
            {
                interpolationFactor = Math.Abs((index - middle) / middle);
                return InterpolateColor(middleColor, endColor, interpolationFactor);
            }
            else
            {
                interpolationFactor = index / middle;
                return InterpolateColor(startColor, middleColor, interpolationFactor);
            }
        }

        /// <summary>
        /// Applies DataBar conditional formatting, translating min-max percentages to dynamic LTR or RTL linear gradients.
        /// </summary>
        private void ApplyDataBarRule(StringBuilder styleBuilder, ConditionalFormatImpl format, double cellValue, RangeStatistics rangeStats)
        {
            // DataBar
            var dataBarObj = format.DataBar;
            // A DataBar rule without bar settings contributes nothing.
            if (dataBarObj == null)
            {
                return;
            }

            double minValue = rangeStats.Min;
            double maxValue = rangeStats.Max;
            // Every gradient below is mirrored for RTL by flipping its direction or the edge the
            // bar is drawn from.
            bool isRightToLeft = _spreadsheet.EnableRtl;

            // Perform the calculations.
            double maxVal = 0;
            double actualMax = Math.Max(Math.Abs(minValue), Math.Abs(maxValue));
            // maxVal is the bar's origin and actualMax its far end. A range with no negative
            // values grows from 0 to Max, a range with no positive values grows from 0 toward Min,
            // and a mixed range spans Min to Max with zero as an axis inside the cell.
            if (minValue >= 0)
            {
                maxVal = 0;
                actualMax = maxValue;
            }
            else if (maxValue <= 0)
            {
                maxVal = 0;
                actualMax = minValue;
            }
            else
            {
                maxVal = minValue;
                actualMax = maxValue;
            }

            // Get the color.
            string barColor = ColorToString(dataBarObj.BarColor);

            // For the given colors.
            if (!string.IsNullOrEmpty(barColor))
            {
                // To find the percentage about the filling as well as in which linear gradient direction,
                if (minValue >= 0)
                {
                    // In a non-negative range the bar fills percentValue of the width from the
                    // leading edge, measured from zero rather than from Min. With Max 50 and a
                    // value of 20, percentValue is 0.4, so the gradient is solid to 40% and then
                    // transparent. Values outside the range are clamped to 0 or 1.
                    double percentValue = (cellValue - maxVal) / (actualMax - maxVal);
                    percentValue = Math.Max(0, Math.Min(1, percentValue));
                    if (isRightToLeft)
                    {
                        // For RTL for LHS part.
                        double reversePercent = percentValue * 100;
                        // "to left" starts the gradient at the right edge, so an RTL cell's bar
                        // begins on the right.
                        AppendStyle(styleBuilder, "background-image", $"linear-gradient(to left, {barColor} 0%, {barColor} {reversePercent}%, transparent {reversePercent}%, transparent 100%)");
                    }
                    else
                    {
                        AppendStyle(styleBuilder, "background-image", $"linear-gradient(to right, {barColor} 0%, {barColor} {percentValue * 100}%, transparent {percentValue * 100}%, transparent 100%)");
                    }
                }
                else if (maxValue <= 0)
                {
                    // In a non-positive range, percentValue1 is the value's share of the distance
                    // from 0 to Min. With Min -40 and a value of -20 it is 0.5, so reversePercent
                    // is 50.
                    double percentValue1 = (0 - cellValue) / (0 - minValue);
                    percentValue1 = Math.Max(0, Math.Min(1, percentValue1));
                    if (!isRightToLeft)
                    {
                        // Fill the LHS part with colors.
                        double reversePercent = (1 - percentValue1) * 100;
                        // The gradient runs leftward from the right edge: the first reversePercent
                        // is transparent, so the coloured part ends at the left edge and covers
                        // percentValue1 of the width.
                        AppendStyle(styleBuilder, "background-image", $"linear-gradient(to left, transparent 0%, transparent {reversePercent}%, {barColor} {reversePercent}%, {barColor} 100%)");
                    }
                    else
                    {
                        // For RTL, we need to fill from left (lhs).
                        double reversePercent = (1 - percentValue1) * 100;
                        // Same lengths with the direction flipped, so the bar ends at the right
                        // edge.
                        AppendStyle(styleBuilder, "background-image", $"linear-gradient(to right, transparent 0%, transparent {reversePercent}%, {barColor} {reversePercent}%, {barColor} 100%)");
                    }
                }
                else
                {
                    // In a mixed range, mid is where zero falls as a fraction of the width. With
                    // Min -10 and Max 30, mid = 10 / 40 = 0.25, so the axis sits 25% into the
                    // cell.
                    double mid = 0 - (maxVal / (actualMax - maxVal));
                    mid = Math.Max(0, Math.Min(1, mid));
                    if (cellValue >= 0)
                    {
                        // For a positive value, cellPercent is its share of the distance from 0 to
                        // Max. With Max 30, a value of 15 gives 0.5.
                        double cellPercent = (cellValue - 0) / (actualMax - 0);
                        cellPercent = Math.Max(0, Math.Min(1, cellPercent));
                        if (isRightToLeft)
                        {
                            // For RTL for RHS part.
                            double reversePercent = mid * 100;
                            // In RTL the positive bar ends at mid and reaches back by cellPercent
                            // of mid's width, in "to left" coordinates. With mid 0.25 and
                            // cellPercent 0.5 it covers 12.5% to 25%.
                            double secondCellPercent = reversePercent - cellPercent * (mid * 100);
                            AppendStyle(styleBuilder, "background-image", $"linear-gradient(to left, transparent 0%, transparent {Math.Max(0, secondCellPercent)}%, {barColor} {Math.Max(0, secondCellPercent)}%, {barColor} {reversePercent}%, transparent {reversePercent}%, transparent 100%)");
                        }
                        else
                        {
                            double rectOne = mid * 100;
                            // In LTR the positive bar starts at the axis and takes cellPercent of
                            // the space after it. With mid 0.25 and cellPercent 0.5, rectOne is 25
                            // and rectTwo is 25 + 0.5 * 75 = 62.5.
                            double rectTwo = mid * 100 + cellPercent * (100 - (mid * 100));
                            AppendStyle(styleBuilder, "background-image", $"linear-gradient(to right, transparent 0%, transparent {rectOne}%, {barColor} {rectOne}%, {barColor} {rectTwo}%, transparent {rectTwo}%, transparent 100%)");
                        }
                    }
                    else
                    {
                        // For a negative value, cellPercent runs from 0 at Min to 1 at zero. With
                        // Min -10, a value of -5 gives 0.5 and -10 gives 0, so 1 - cellPercent is
                        // the bar's share of its side.
                        double cellPercent = (cellValue - maxVal) / (0 - maxVal);
                        cellPercent = Math.Max(0, Math.Min(1, cellPercent));
                        if (!isRightToLeft)
                        {
                            // For LTR part for negative values.
                            double rectOne = (1 - mid) * 100;
                            // In LTR for a negative value, with mid 0.25 and cellPercent 0.5,
                            // rectOne is 75 and rectTwo is 75 + 0.5 * 25 = 87.5, laid out "to
                            // left" from the right edge.
                            double rectTwo = rectOne + (1 - cellPercent) * (mid * 100);
                            AppendStyle(styleBuilder, "background-image", $"linear-gradient(to left, transparent 0%, transparent {rectOne}%, {barColor} {rectOne}%, {barColor} {rectTwo}%, transparent {rectTwo}%, transparent 100%)");
                        }
                        else
                        {
                            // For RTL part for negative values.
                            double rectOne = 0;
                            // In RTL for a negative value the bar runs from 0% to (mid * 100) * (1
                            // - cellPercent) in "to right" coordinates. With mid 0.25 and
                            // cellPercent 0.5 it ends at 12.5%.
                            double rectTwo = (mid * 100) * (1 - cellPercent);
                            AppendStyle(styleBuilder, "background-image", $"linear-gradient(to right, transparent 0%, transparent {rectOne}%, {barColor} {rectOne}%, {barColor} {rectTwo}%, transparent {rectTwo}%, transparent 100%)");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies Top/Bottom conditional formatting checking boundary restrictions.
        /// </summary>
        private static void ApplyTopBottomRule(StringBuilder styleBuilder, ConditionalFormatImpl format, double cellValue, RangeStatistics rangeStats)
        {
            // Top 10/Bottom 10 percent.
            var topBottomObj = format.TopBottom;
            // A rule without TopBottom settings highlights nothing.
            if (topBottomObj == null)
            {
                return;
            }

            bool matches = false;
            // Top tests cellRank <= n, so rank 1 is the top-most position. Bottom converts the
            // rank with count - cellRank + 1, so the last rank counts as 1.
            int cellRank = ConditionalFormattingEvaluator.GetCellRank(cellValue, rangeStats);
            int count = rangeStats?.SortedValues?.Count ?? 0;
            if (count <= 0)
            {
                return;
            }

            // Percent mode turns Rank into a number of entries: with 20 values and Rank 10, n =
            // floor(200 / 100) = 2. Results that floor to 0 are raised to 1, so a 10% rule on 5
            // values still marks one entry.
            if (topBottomObj.Percent)
            {
                int n = (int)Math.Floor((count * topBottomObj.Rank) / 100.0);
                if (n < 1)
                {
                    n = 1;
                }

                if (topBottomObj.Type == ExcelCFTopBottomType.Top)
                {
                    matches = cellRank <= n;
                }
                else if (topBottomObj.Type == ExcelCFTopBottomType.Bottom)
                {
                    matches = (count - cellRank + 1) <= n;
                }
            }
            else
            {
                // Count mode compares directly against Rank. With Rank 3 and 10 values, Bottom
                // matches cell ranks 8, 9 and 10.
                if (topBottomObj.Type == ExcelCFTopBottomType.Top)
                {
                    matches = cellRank <= topBottomObj.Rank;
                }
                else if (topBottomObj.Type == ExcelCFTopBottomType.Bottom)
                {
                    matches = (count - cellRank + 1) <= topBottomObj.Rank;
                }
            }

            // A match applies the rule's own fill, font colour, bold and italic through
            // ApplyBasicFormatting.
            if (matches)
            {
                ApplyBasicFormatting(styleBuilder, format);
            }
        }

        /// <summary>
        /// Applies Above/Below Average conditional formatting leveraging direct evaluation parameters.
        /// </summary>
        private static void ApplyAboveBelowAverageRule(StringBuilder styleBuilder, ConditionalFormatImpl format, double cellValue, RangeStatistics rangeStats)
        {
            // With null statistics there is nothing to compare against, so the rule is skipped.
            if (rangeStats == null)
            {
                return;
            }

            // Above/Below Average
            var aaObj = format.AboveBelowAverage;
            if (aaObj == null)
            {
                return;
            }

            // Calculate the range average
            double average = rangeStats.SortedValues.Count > 0 ? rangeStats.SortedValues.Average() : 0;
            // The mean covers every numeric entry in SortedValues, duplicates included, and an
            // empty list gives 0. Both tests are strict, so a value equal to the mean matches
            // neither Above nor Below, and any other AverageType never matches.
            bool meetsCondition = false;
            if (aaObj.AverageType == ExcelCFAverageType.Above) // Above Average
            {
                meetsCondition = cellValue > average;
            }
            else if (aaObj.AverageType == ExcelCFAverageType.Below) // Below Average
            {
                meetsCondition = cellValue < average;
            }

            if (meetsCondition)
            {
                ApplyBasicFormatting(styleBuilder, format);
            }
        }

        /// <summary>
        /// Applies Duplicate/Unique value conditional formatting by checking value occurrences within the range.
        /// </summary>
        private static void ApplyDuplicateUniqueRule(StringBuilder styleBuilder, ConditionalFormatImpl format, IRange cell, RangeStatistics rangeStats)
        {
            // Without any collected values there is nothing to count against.
            if (rangeStats?.AllValues == null || rangeStats.AllValues.Count == 0)
            {
                return;
            }

            // Get cell value
            object cellValue = cell.Value2;
            // Formula cells are compared by their calculated result and plain cells by Value2. A
            // formula whose CalculatedValue is null falls back to Value2.
            if (cell.HasFormula && cell.CalculatedValue != null)
            {
                cellValue = cell.CalculatedValue;
            }

            // Count occurrences of this value in the range
            int occurrences = 0;
            // Every entry equal to this cell's value is counted, including the cell's own entry
            // when it is in AllValues. A value seen twice therefore gives 2 and marks both of its
            // cells as duplicates.
            foreach (var value in rangeStats.AllValues)
            {
                if (ValuesAreEqual(cellValue, value))
                {
                    occurrences++;
                }
            }

            // Apply formatting based on rule type
            bool matches = false;
            // Duplicate needs more than one occurrence and Unique exactly one. A value that is not
            // found (0 occurrences) matches neither.
            if (format.FormatType == ExcelCFType.DuplicateValues)
            {
                matches = (occurrences > 1);
            }
            else if (format.FormatType == ExcelCFType.UniqueValues)
            {
                matches = (occurrences == 1);
            }

            if (matches)
            {
                ApplyBasicFormatting(styleBuilder, format);
            }
        }

        /// <summary>
        /// Compares two values for equality.
        /// </summary>
        private static bool ValuesAreEqual(object value1, object value2)
        {
            // The same reference, including both values being null, counts as equal.
            if (value1 == value2)
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            // Text is compared ordinally while ignoring case, so "ABC" and "abc" count as the same
            // value.
            if (value1 is string str1 && value2 is string str2)
            {
                return string.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
            }

            // Try numeric comparison
            if (SpreadsheetUtils.TryParseDouble(value1, out double d1) &&
                SpreadsheetUtils.TryParseDouble(value2, out double d2))
            {
                // When both sides parse as numbers, the difference must be below double.Epsilon,
                // the smallest positive double, which in effect demands exact equality. 1 and 1.0
                // match, but 0.1 + 0.2 and 0.3 do not.
                return Math.Abs(d1 - d2) < double.Epsilon;
            }

            // Any remaining pair falls back to the first value's own Equals.
            return value1.Equals(value2);
        }

        /// <summary>
        /// Applies basic conditional formatting including background color, font color, bold, and italic.
        /// </summary>
        private static void ApplyBasicFormatting(StringBuilder styleBuilder, IConditionalFormat format)
        {
            // Apply background color
            string bgColor = ColorToString(format.BackColorRGB);
            // Empty colours, white fills and black font colours are all treated as unset and
            // skipped. A rule that asks for a white background or black text therefore leaves any
            // earlier declaration in force.
            if (!format.BackColorRGB.IsEmpty && bgColor != "#FFFFFF")
            {
                AppendStyle(styleBuilder, "background-color", bgColor);
            }

            // Apply font color
            string fontColor = ColorToString(format.FontColorRGB);
            if (!format.FontColorRGB.IsEmpty && fontColor != "#000000")
            {
                AppendStyle(styleBuilder, "color", fontColor);
            }

            // Apply font weight
            if (format.IsBold)
            {
                // Only true flags add declarations. A rule never emits normal weight or style, so
                // it cannot undo bold or italic that the cell style already set.
                AppendStyle(styleBuilder, "font-weight", "bold");
            }

            // Apply font style
            if (format.IsItalic)
            {
                AppendStyle(styleBuilder, "font-style", "italic");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CellFormatting"/> class.
        /// </summary>
        /// <param name="spreadsheet">The parent spreadsheet component.</param>
        public CellFormatting(SfSpreadsheet spreadsheet)
        {
            // A null spreadsheet is rejected here so later methods can read its settings without
            // checking.
            _spreadsheet = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        #endregion

        #region Public Methods - Cell Formatting

        /// <summary>
        /// Applies font styles (font size, family, color) to the style builder.
        /// This method extracts font-related CSS properties from the cell style.
        /// </summary>
        /// <param name="styleBuilder">The StringBuilder to append styles to.</param>
        /// <param name="cellStyle">The cell style containing font information.</param>
        internal void ApplyFontStyles(StringBuilder styleBuilder, IStyle cellStyle)
        {
            // Check if cell formatting is allowed
            if (!_spreadsheet.AllowCellFormatting)
            {
                // Every declaration in this method is skipped when the component disallows cell
                // formatting.
                return;
            }

            // Apply font size
            double fontSize = cellStyle.Font.Size;
            // A size of 11 pt is treated as the default and emits nothing. Other sizes are
            // converted to pixels at 96 DPI and rounded to three decimals.
            if (fontSize != 11)
            {
                // Convert points to pixels
                AppendStyle(styleBuilder, "font-size", $"{System.Math.Round(SpreadsheetUtils.PointsToPixels(fontSize, 96), 3)}px");
            }

            // Apply font family
            string fontName = cellStyle.Font.FontName;
            // Calibri is treated as the default family and emits nothing.
            if (fontName != "Calibri")
            {
                AppendStyle(styleBuilder, "font-family", fontName);
            }

            // Apply font color
            string fontColor = ColorToString(cellStyle.Font.RGBColor);
            // Black text is treated as the default and is omitted.
            if (fontColor != "#000000")
            {
                AppendStyle(styleBuilder, "color", fontColor);
            }

            // Apply background color
            string bgColor = ColorToString(cellStyle.Color);
            // A white fill emits no background. An empty fill also emits none, because
            // ColorToString turns it into #FFFFFF.
            if (bgColor != "#FFFFFF")
            {
                AppendStyle(styleBuilder, "background-color", bgColor);
            }

            // Apply font italic
            if (cellStyle.Font.Italic)
            {
                AppendStyle(styleBuilder, "font-style", "Italic");
            }

            // Apply font bold
            if (cellStyle.Font.Bold)
            {
                AppendStyle(styleBuilder, "font-weight", "Bold");
            }
        }
        #endregion

        #region Public Methods - Cell Alignment

        /// <summary>
        /// Applies text alignment styles (horizontal and vertical) to the style builder.
        /// This method extracts alignment-related CSS properties from the cell style.
        /// </summary>
        /// <param name="styleBuilder">The StringBuilder to append styles to.</param>
        /// <param name="cellStyle">The cell style containing alignment information.</param>
        internal void ApplyAlignmentStyles(StringBuilder styleBuilder, IStyle cellStyle)
        {
            // Only apply alignment if cell formatting is enabled
            if (!_spreadsheet.AllowCellFormatting)
            {
                return;
            }

            // Alignments other than center, right and left emit no text-align. For General
            // alignment, GetCellClassName supplies the type-based alignment classes.
            ExcelHAlign halign = cellStyle.HorizontalAlignment;
            if (halign == ExcelHAlign.HAlignCenter)
            {
                AppendStyle(styleBuilder, "text-align", "center");
            }
            else if (halign == ExcelHAlign.HAlignRight)
            {
                AppendStyle(styleBuilder, "text-align", "right");
            }
            else if (halign == ExcelHAlign.HAlignLeft)
            {
                AppendStyle(styleBuilder, "text-align", "Left");
            }

            // Vertical alignment is matched by enum name. Only top and center produce CSS, so
            // bottom and every other value are left to the stylesheet.
            string valign = cellStyle.VerticalAlignment.ToString();
            if (valign == "VAlignTop")
            {
                AppendStyle(styleBuilder, "vertical-align", "top");
            }
            else if (valign == "VAlignCenter")
            {
                AppendStyle(styleBuilder, "vertical-align", "middle");
            }
        }
        #endregion

        #region Public Methods - Text Decoration

        /// <summary>
        /// Applies text decoration styles (underline, strikethrough) to the style builder.
        /// This method extracts text decoration CSS properties from the cell style.
        /// </summary>
        /// <param name="styleBuilder">The StringBuilder to append styles to.</param>
        /// <param name="cellStyle">The cell style containing text decoration information.</param>
        internal void ApplyTextDecorationStyles(StringBuilder styleBuilder, IStyle cellStyle)
        {
            if (!_spreadsheet.AllowCellFormatting)
            {
                return;
            }

            // Only the "Single" underline value counts, so any other underline kind is rendered
            // without an underline.
            bool isUnderline = cellStyle.Font.Underline.ToString() == "Single";
            bool isStrikethrough = cellStyle.Font.Strikethrough;
            // Both flags go into one text-decoration declaration because a second declaration
            // would replace the first.
            if (isUnderline && isStrikethrough)
            {
                AppendStyle(styleBuilder, "text-decoration", "underline line-through");
            }
            else if (isUnderline)
            {
                AppendStyle(styleBuilder, "text-decoration", "underline");
            }
            else if (isStrikethrough)
            {
                AppendStyle(styleBuilder, "text-decoration", "line-through");
            }
        }
        #endregion

        #region Public Methods - Border Handling

        /// <summary>
        /// Applies border styles (top, bottom, left, right) to the style builder.
        /// This method extracts border-related CSS properties from the cell style.
        /// </summary>
        /// <param name="styleBuilder">The StringBuilder to append styles to.</param>
        /// <param name="cellStyle">The cell style containing border information.</param>
        /// <param name="row">The row number.</param>
        /// <param name="column">The column number.</param>
        internal void ApplyBorderStyles(StringBuilder styleBuilder, IStyle cellStyle, int row, int column)
        {
            // Check if cell formatting is allowed
            if (!_spreadsheet.AllowCellFormatting || cellStyle?.Borders == null)
            {
                // Nothing is emitted when formatting is off or the style has no Borders
                // collection.
                return;
            }

            // row and column index the active worksheet, and row 1 and column 1 are treated below
            // as the first row and column.
            IWorksheet activeSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            Sheet activeSheetInstance = _spreadsheet.GetActiveSheet();
            IRange activeCell = activeSheet.Range[row, column];

            // A merged cell takes its bottom and right edges from the whole merge area, while
            // other cells use their own borders plus the hidden-row check.
            if (activeCell.IsMerged)
            {
                ApplyMergedCellBorders(styleBuilder, activeSheet, activeCell);
            }
            else
            {
                ApplyStandardCellBorders(styleBuilder, activeSheet, activeSheetInstance, cellStyle.Borders, row, column);
            }
        }

        #endregion

        #region Public Methods - Data Validation Styles

        /// <summary>
        /// Applies visual highlight styles if this cell holds invalid data that failed data validation constraints.
        /// </summary>
        internal void ApplyDataValidationHighlightStyles(StringBuilder styleBuilder, IRange cell)
        {
            if (DataValidationHighlightEvaluator.ShouldHighlight(_spreadsheet, cell))
            {
                AppendStyle(styleBuilder, "background-color", "#FFFF00");
                AppendStyle(styleBuilder, "color", "#FF0000");
            }
        }

        #endregion

        #region Private Helper Methods

        private static void ApplyMergedCellBorders(StringBuilder styleBuilder, IWorksheet worksheet, IRange activeCell)
        {
            // A null MergeArea means there is no area to scan, so nothing is drawn.
            IRange mergedRange = activeCell.MergeArea;
            if (mergedRange == null)
            {
                return;
            }

            int firstRow = mergedRange.Row;
            int firstColumn = mergedRange.Column;
            int lastRow = mergedRange.LastRow;
            int lastColumn = mergedRange.LastColumn;

            // Only bottom and right edges are emitted for merged areas. The bottom edge scans
            // along the last row (isHorizontalEdge true) and the right edge scans down the last
            // column.
            ApplyMergedEdgeBorder(styleBuilder, worksheet, firstRow, lastRow, firstColumn, lastColumn, ExcelBordersIndex.EdgeBottom, "border-bottom", false, true);
            ApplyMergedEdgeBorder(styleBuilder, worksheet, firstRow, lastRow, firstColumn, lastColumn, ExcelBordersIndex.EdgeRight, "border-right", false, false);
        }

        private static void ApplyMergedEdgeBorder(
            StringBuilder styleBuilder,
            IWorksheet worksheet,
            int firstRow,
            int lastRow,
            int firstColumn,
            int lastColumn,
            ExcelBordersIndex edgeIndex,
            string cssProp,
            bool applyExcelOverride,
            bool isHorizontalEdge)
        {
            IBorders rangeBorders = null;
            int loopStart, loopEnd;
            int fixedIndex = 0;

            // Only EdgeBottom and EdgeRight are handled; any other edge returns without drawing.
            switch (edgeIndex)
            {
                case ExcelBordersIndex.EdgeBottom:
                    fixedIndex = lastRow;
                    loopStart = firstColumn;
                    loopEnd = lastColumn;
                    break;
                case ExcelBordersIndex.EdgeRight:
                    fixedIndex = lastColumn;
                    loopStart = firstRow;
                    loopEnd = lastRow;
                    break;
                default:
                    return;
            }

            // The first cell along the edge with any line style decides the border for the whole
            // merged edge. In A1:C2 where B2 has a thin bottom and C2 a dashed one, B2 is scanned
            // first and its thin line wins.
            for (int i = loopStart; i <= loopEnd; i++)
            {
                int row = isHorizontalEdge ? fixedIndex : i;
                int col = isHorizontalEdge ? i : fixedIndex;

                IBorders currentBorders = worksheet.Range[row, col].CellStyle.Borders;
                if (currentBorders[edgeIndex].LineStyle != ExcelLineStyle.None)
                {
                    rangeBorders = currentBorders;
                    break;
                }
            }

            if (rangeBorders != null)
            {
                AppendEdge(styleBuilder, rangeBorders, edgeIndex, cssProp, applyExcelOverride);
            }
        }

        private static void ApplyStandardCellBorders(
            StringBuilder styleBuilder,
            IWorksheet worksheet,
            Sheet activeSheet,
            IBorders borders,
            int row,
            int column)
        {
            // Top and left edges are drawn only on row 1 and column 1, and only when they are
            // Thick or Double; AppendEdge then draws them as thin lines.
            bool isFirstRow = (row == 1);
            bool isFirstColumn = (column == 1);

            // Apply edge borders where applicable
            if (isFirstRow)
            {
                IBorder border = borders[ExcelBordersIndex.EdgeTop];
                if (border.LineStyle == ExcelLineStyle.Thick || border.LineStyle == ExcelLineStyle.Double)
                {
                    AppendEdge(styleBuilder, borders, ExcelBordersIndex.EdgeTop, "border-top", true);
                }
            }

            if (isFirstColumn)
            {
                IBorder border = borders[ExcelBordersIndex.EdgeLeft];
                if (border.LineStyle == ExcelLineStyle.Thick || border.LineStyle == ExcelLineStyle.Double)
                {
                    AppendEdge(styleBuilder, borders, ExcelBordersIndex.EdgeLeft, "border-left", true);
                }
            }

            // Right and bottom edges are emitted for every non-merged cell that has a line there.
            AppendEdge(styleBuilder, borders, ExcelBordersIndex.EdgeRight, "border-right", false);
            AppendEdge(styleBuilder, borders, ExcelBordersIndex.EdgeBottom, "border-bottom", false);

            // Runs last so a cell directly below hidden rows can show the border that sits on the
            // hidden row.
            ApplyHiddenRowTopBorder(styleBuilder, worksheet, activeSheet, row, column, borders);
        }

        private static void ApplyHiddenRowTopBorder(
            StringBuilder styleBuilder,
            IWorksheet worksheet,
            Sheet activeSheet,
            int row,
            int column,
            IBorders borders)
        {
            // With no rows registered in HiddenRow the check is skipped entirely, even if some row
            // has zero height.
            if (activeSheet == null || activeSheet.HiddenRow == null || activeSheet.HiddenRow.Count == 0)
            {
                return;
            }

            (bool isPrecedingRowHidden, int previousVisibleRow) = GetPreviousRowVisibility(worksheet, activeSheet, row);

            // Only a cell directly below a hidden or zero-height row is affected.
            if (!isPrecedingRowHidden)
            {
                return;
            }

            // Check if there's a visible row above and if it has a bottom border
            if (previousVisibleRow >= 1)
            {
                // If the nearest visible row above already has a bottom border, that line is shown
                // and no top border is added.
                IBorders currentBorders = worksheet.Range[previousVisibleRow, column].CellStyle.Borders;
                IBorder nextRowBorderCheck = currentBorders[ExcelBordersIndex.EdgeBottom];
                if (nextRowBorderCheck.LineStyle != ExcelLineStyle.None)
                {
                    return;
                }
            }

            // The border is read from row - 1, the hidden row just above, not from rows further
            // up. For example, row 5 below a hidden row 4 that has a thin bottom border, with row
            // 3 visible and borderless, gets a 1px solid top border in row 4's colour.
            int borderIndex = row - 1;
            IBorders borders1 = worksheet.Range[borderIndex, column].CellStyle.Borders;
            IBorder border = borders1[ExcelBordersIndex.EdgeBottom];

            if (border.LineStyle == ExcelLineStyle.None)
            {
                return;
            }

            (string, string) style = MapLineStyle(border.LineStyle);
            string color = ColorToString(border.ColorRGB);
            if (!string.IsNullOrEmpty(style.Item1) && !string.IsNullOrEmpty(color))
            {
                // Written as width, style, colour, the same order AppendEdge uses.
                AppendStyle(styleBuilder, "border-top", $"{style.Item2} {style.Item1} {color}");
            }
        }

        private static (bool IsPreviousRowHidden, int PreviousVisibleRow) GetPreviousRowVisibility(IWorksheet worksheet, Sheet activeSheet, int row)
        {
            // Row 1 has no row above, so it reports not hidden.
            if (worksheet == null || activeSheet == null || row <= 1)
            {
                return (false, 0);
            }

            int previousRow = row - 1;

            // Row is hidden if registered as hidden in the sheet
            // OR if the height is actually zero in the model (handles both registered and unregistered hidden rows)
            bool isHidden = activeSheet.HiddenRow.Contains(previousRow) || worksheet.GetRowHeightInPixels(previousRow) <= 0;

            if (!isHidden)
            {
                return (false, 0);
            }

            int nextRow = previousRow;
            // Walks upward past every hidden or zero-height row. For row 6 with rows 5 and 4
            // hidden it stops at 3 and returns (true, 3). If every row above is hidden the result
            // is (true, 0), which the caller treats as no visible row.
            while (nextRow >= 1 && ((activeSheet.HiddenRow?.Contains(nextRow) ?? false) || worksheet.GetRowHeightInPixels(nextRow) <= 0))
            {
                nextRow--;
            }

            return (true, nextRow >= 1 ? nextRow : 0);
        }

        private static void AppendEdge(StringBuilder styleBuilder, IBorders borders, ExcelBordersIndex edge, string cssProp, bool applyExcelOverride)
        {
            // Null collections and None lines produce nothing, so callers can pass any edge
            // without checking first.
            if (borders == null)
            {
                return;
            }

            IBorder activeBorder = borders[edge];

            if (activeBorder == null || activeBorder.LineStyle == ExcelLineStyle.None)
            {
                return;
            }

            string borderStyle, borderWidth;

            if (!applyExcelOverride)
            {
                (borderStyle, borderWidth) = MapLineStyle(activeBorder.LineStyle);
            }
            else
            {
                // Thick or double outer edge on the first row or column is drawn as Thin.
                (borderStyle, borderWidth) = MapLineStyle(ExcelLineStyle.Thin);
            }

            // The colour drops alpha, and an empty colour becomes white.
            string color = ColorToString(activeBorder.ColorRGB);
            if (!string.IsNullOrEmpty(borderStyle) && !string.IsNullOrEmpty(color))
            {
                AppendStyle(styleBuilder, cssProp, $"{borderWidth} {borderStyle} {color}");
            }
        }

        /// <summary>
        /// Maps each Excel line style to a CSS style and width, with Thick and Double both 3px
        /// wide. Any style not listed falls back to solid 1px.
        /// </summary>
        private static (string borderStyle, string borderWidth) MapLineStyle(ExcelLineStyle lineStyle)
        {
            return lineStyle switch
            {
                ExcelLineStyle.Thin => ("solid", "1px"),
                ExcelLineStyle.Medium => ("solid", "2px"),
                ExcelLineStyle.Thick => ("solid", "3px"),
                ExcelLineStyle.Dotted => ("dotted", "1px"),
                ExcelLineStyle.Dashed => ("dashed", "1px"),
                ExcelLineStyle.Double => ("double", "3px"),
                _ => ("solid", "1px")
            };
        }
        #endregion

        #region Public Methods - Line Height

        /// <summary>
        /// Applies line height styles to the specified row's cells based on font sizes and manually resized rows.
        /// </summary>
        /// <param name="styleBuilder">StringBuilder instance where line height styling is appended.</param>
        /// <param name="rowIndex">Row index to calculate the line height for.</param>
        /// <param name="cellStyle">Evaluated style declaration segment.</param>
        internal void ApplyLineHeightStyles(StringBuilder styleBuilder, int rowIndex, IStyle cellStyle)
        {
            // Unlike the other style steps, this method is not gated by AllowCellFormatting.
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            Sheet sheet = _spreadsheet.GetActiveSheet();

            if (sheet == null)
            {
                return;
            }

            // A line height is forced only for rows the user resized or the row model flags with
            // IsBadFontHeight, or for any cell with a medium, thick or double bottom border.
            bool isManual = sheet.ManuallyResizedRows.Any(x => x == rowIndex);
            double fontPxs = System.Math.Round(SpreadsheetUtils.PointsToPixels(cellStyle.Font.Size, 96), 3);
            double range = worksheet.GetRowHeightInPixels(rowIndex);
            Syncfusion.XlsIO.Implementation.Collections.RowStorage rowStorage = WorksheetHelper.GetOrCreateRow(worksheet as IInternalWorksheet, rowIndex - 1, false);
            // A null row storage counts as no bad font height.
            bool isBadFontHeight = (rowStorage != null && rowStorage.IsBadFontHeight);

            double bottomBorderHeight = 0;
            bool hasBottomBorder = false;
            if (cellStyle.Borders != null)
            {
                IBorder btmBorder = cellStyle.Borders[ExcelBordersIndex.EdgeBottom];
                if (btmBorder != null && btmBorder.LineStyle != ExcelLineStyle.None)
                {
                    // Medium bottom borders take 1 px off the line height and Thick or Double take
                    // 2 px. Thin and other styles take nothing and do not trigger a line height on
                    // their own.
                    switch (btmBorder.LineStyle)
                    {
                        case ExcelLineStyle.Medium:
                            bottomBorderHeight = 1;
                            hasBottomBorder = true;
                            break;
                        case ExcelLineStyle.Thick:
                        case ExcelLineStyle.Double:
                            bottomBorderHeight = 2;
                            hasBottomBorder = true;
                            break;
                    }
                }
            }

            // For resized or flagged rows, a line height is set when the font is taller than the
            // row in pixels or is one of the fonts listed in IsFontFamilyMatched.
            bool isLineHeight = ((isManual || isBadFontHeight) && ((fontPxs > range) || IsFontFamilyMatched(cellStyle.Font.FontName))) || hasBottomBorder;

            if (isLineHeight)
            {
                // One further pixel is reserved, so a 20 px row with a Thick bottom border gets a
                // line-height of 17px. A row too short to leave a positive height gets no
                // line-height.
                double height = range - 1 - bottomBorderHeight;
                if (height > 0)
                {
                    AppendStyle(styleBuilder, "line-height", $"{height}px");
                }
            }
        }

        private bool IsFontFamilyMatched(string fontName)
        {
            // Names are compared with exact, case-sensitive equality against localised strings, so
            // a match depends on the localiser's text for these keys.
            return (fontName == _spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.SegoePrint))
                || (fontName == _spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.SegoeScript))
                || (fontName == _spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.SegoeUI))
                || (fontName == _spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.Algerian))
                || (fontName == _spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.Symbol));
        }
        #endregion

        #region Public Methods - Wrap Text Handling

        /// <summary>
        /// Determines the CSS wrap-text class for a cell based on its style, row metrics, and content.
        /// Returns "e-wraptext" when wrapping is enabled, "e-alt-unwrap" when alt-enter produces a newline.
        /// </summary>
        /// <param name="cellStyle">Cell style to check the WrapText flag on.</param>
        /// <param name="rowIndex">Row index (used to look up the worksheet row).</param>
        /// <param name="displayText">Cell display text to check for alt-enter line breaks.</param>
        /// <returns>CSS class string, or empty string if no wrapping is active.</returns>
        internal string GetWrapTextClasses(IStyle cellStyle, int rowIndex, string displayText)
        {
            Sheet sheet = _spreadsheet.GetActiveSheet();
            IWorksheet activeSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            string wrapTextClass = string.Empty;
            // Wrapped cells return only the wrap class; the newline check applies only to
            // unwrapped cells.
            if (cellStyle.WrapText)
            {
                wrapTextClass = "e-wraptext";
                Syncfusion.XlsIO.Implementation.Collections.RowStorage rowStorage = WorksheetHelper.GetOrCreateRow(activeSheet as IInternalWorksheet, rowIndex - 1, false);
                // For wrapped cells in rows flagged with IsBadFontHeight and not manually resized,
                // the row height in pixels is stored in sheet.ResizedRowHeights. Calling this
                // method therefore also changes sheet state.
                if (rowStorage != null && rowStorage.IsBadFontHeight && sheet != null && !sheet.ManuallyResizedRows.Contains(rowIndex))
                {
                    // RowHeight is read in points through column 1 of the row and converted at 96
                    // DPI.
                    double rowHeight = SpreadsheetUtils.PointsToPixels(activeSheet[rowIndex, 1].RowHeight, 96);
                    sheet.ResizedRowHeights[rowIndex] = rowHeight;
                }
            }
            else if (!string.IsNullOrEmpty(displayText) && displayText.Contains('\n', StringComparison.Ordinal))
            {
                // Unwrapped text that contains a newline gets e-alt-unwrap; text without one
                // returns an empty string.
                wrapTextClass = "e-alt-unwrap";
            }

            return wrapTextClass;
        }
        #endregion

        #region Public Methods - CSS Class Generation

        /// <summary>
        /// Returns CSS class name for cell alignment based on value type and alignment.
        /// </summary>
        internal static string GetCellClassName(object cellValueType, ExcelHAlign cellAlignType, string numberFormat, bool hasFormula = false, bool hasFormulaNumberValue = false, bool hasFormulaBoolValue = false)
        {
            string className = "e-cell";
            // For formula cells with General alignment, the class follows the calculated result as
            // flagged by the callers, and the number flag wins if both are set. Formula cells with
            // any other alignment fall to the else branch and are judged by cellValueType.
            if (hasFormula && cellAlignType == ExcelHAlign.HAlignGeneral)
            {
                if (hasFormulaNumberValue)
                {
                    className += " e-right-align";
                }
                else if (hasFormulaBoolValue)
                {
                    className += " e-center-align";
                }
            }
            else
            {
                // Value types are matched by name. Numbers right-align under General or Right
                // unless the format is "@", and Booleans centre under General or Center. A Number
                // with General and "0.00" returns "e-cell e-right-align", while the same value
                // with "@" returns plain "e-cell".
                if (cellValueType.ToString() == "Number" && (cellAlignType == ExcelHAlign.HAlignGeneral || cellAlignType == ExcelHAlign.HAlignRight) && numberFormat != "@")
                {
                    className += " e-right-align";
                }
                else if (cellValueType.ToString() == "Boolean" && (cellAlignType == ExcelHAlign.HAlignGeneral || cellAlignType == ExcelHAlign.HAlignCenter))
                {
                    className += " e-center-align";
                }
            }

            return className;
        }
        #endregion

        #region Public Methods - Number Format and Conditional Formatting

        /// <summary>
        /// Applies number format colors (e.g., [Red] in number formats) to the style builder.
        /// This method evaluates the cell's number format to extract color specifications.
        /// </summary>
        /// <param name="styleBuilder">The StringBuilder to append styles to.</param>
        /// <param name="worksheet">The worksheet containing the cell.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="columnIndex">The column index.</param>
        internal void ApplyNumberFormatColor(StringBuilder styleBuilder, IWorksheet worksheet, int rowIndex, int columnIndex)
        {
            // Check if number formatting is allowed
            if (!_spreadsheet.AllowNumberFormatting || !_spreadsheet.AllowCellFormatting)
            {
                // Both number formatting and cell formatting must be allowed.
                return;
            }
            
            // Access internal implementation for number format color evaluation
            RangeImpl range = (RangeImpl)worksheet.Range[rowIndex, columnIndex];
            WorkbookImpl workbook = (WorkbookImpl)(worksheet as ITabSheet).Workbook;

            if (range != null && workbook != null)
            {
                // Get the extended format and evaluate number format color
                ExtendedFormatImpl extendedFormat = workbook.InnerExtFormats[range.ExtendedFormatIndex];
                // The colour comes from the cell's extended format as evaluated for its value,
                // such as a [Red] section; an empty result adds nothing.
                DocIOColor numberFormatColor = range.GetNumberFormatColor(extendedFormat);
                
                if (!numberFormatColor.IsEmpty)
                {
                    // This writes color, so whichever color declaration is appended later, here or
                    // in other steps, wins in the inline style.
                    AppendStyle(styleBuilder, "color", ColorToString(numberFormatColor));
                }
            }
        }

        /// <summary>
        /// Applies conditional formatting (cell value, specific text, time period and distribution-based rules) to the cell.
        /// </summary>
        internal void ApplyConditionalFormattingStyles(StringBuilder styleBuilder, IRange cell)
        {
            // Conditional formatting needs both AllowConditionalFormat and AllowCellFormatting.
            if (cell == null || !_spreadsheet.AllowConditionalFormat || !_spreadsheet.AllowCellFormatting)
            {
                return;
            }

            if (cell.ConditionalFormats == null || cell.ConditionalFormats.Count == 0)
            {
                return;
            }

            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();

            // Formula cells are judged by CalculatedValue even when it is null; plain cells use
            // Value2.
            object cellValue = cell.Value2;
            if (cell.HasFormula)
            {
                cellValue = cell.CalculatedValue;
            }

            // isError is true when the value parses as a number, and it gates the numeric
            // distribution rules below; the parsed number itself is not used.
            bool isError = SpreadsheetUtils.TryParseDouble(cellValue, out double parsed);
            // Null and whitespace-only text count as empty.
            bool isEmpty = cellValue == null || string.IsNullOrWhiteSpace(cellValue.ToString());

            int cfCount = cell.ConditionalFormats.Count;
            bool distributionApplied = false;

            // Every matching rule appends its declarations in order. Because a later CSS
            // declaration of the same property wins, a later rule's colours override an earlier
            // rule's, while bold or italic from any rule remain.
            for (int i = 0; i < cfCount; i++)
            {
                IConditionalFormat cf = cell.ConditionalFormats[i];
                if (cf == null)
                {
                    continue;
                }

                ExcelCFType type = cf.FormatType;

                // Value, text and time-period rules are each tested by
                // ConditionalFormattingEvaluator and, when true, add their fill, font colour, bold
                // and italic.
                if (type == ExcelCFType.CellValue)
                {
                    if (ConditionalFormattingEvaluator.EvaluateCellValueCondition(cf, cell, cellValue))
                    {
                        ApplyBasicFormatting(styleBuilder, cf);
                    }
                }
                else if (type == ExcelCFType.SpecificText)
                {
                    if (ConditionalFormattingEvaluator.EvaluateSpecificTextCondition(cf, cell, cellValue))
                    {
                        ApplyBasicFormatting(styleBuilder, cf);
                    }
                }
                else if (type == ExcelCFType.TimePeriod)
                {
                    if (ConditionalFormattingEvaluator.EvaluateTimePeriodCondition(cf, cell, cellValue))
                    {
                        ApplyBasicFormatting(styleBuilder, cf);
                    }
                }
                else if (type == ExcelCFType.ColorScale ||
                         type == ExcelCFType.DataBar ||
                         type == ExcelCFType.TopBottom ||
                         type == ExcelCFType.AboveBelowAverage ||
                         type == ExcelCFType.DuplicateValues ||
                         type == ExcelCFType.UniqueValues)
                {
                    // Distribution rules skip empty cells. ColorScale, DataBar, TopBottom and
                    // AboveBelowAverage also need a numeric value, while Duplicate and Unique
                    // accept text.
                    if (!distributionApplied && !isEmpty && (isError || type == ExcelCFType.DuplicateValues || type == ExcelCFType.UniqueValues))
                    {
                        distributionApplied = true;
                        // The rules covering this row and column are fetched as
                        // ConditionalFormatImpl together with their range addresses, which the
                        // statistics need. This fetch runs once per cell, and each returned rule
                        // is applied when its type suits the cell value.
                        System.Collections.Generic.List<(string AddrStr, ConditionalFormatImpl Format, IRange RangeObj)> applicableFormats = ConditionalFormattingEvaluator.GetApplicableCFRules(worksheet, cell.Row, cell.Column, true);
                        foreach ((string rangeAddr, ConditionalFormatImpl format, IRange cfRange) in applicableFormats)
                        {
                            if (isError || format.FormatType == ExcelCFType.DuplicateValues || format.FormatType == ExcelCFType.UniqueValues)
                            {
                                ApplyDistributionBasedRule(styleBuilder, cell, format, cfRange, worksheet, rangeAddr);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Converts a color to CSS hex color string with # prefix.
        /// </summary>
        /// <param name="color">The color to convert.</param>
        /// <returns>CSS hex color string (e.g., "#FF0000").</returns>
        private static string ColorToString(DocIOColor color)
        {
            // Alpha is dropped and each channel becomes two uppercase hex digits, so (255, 128, 0)
            // gives "#FF8000".
            if (!color.IsEmpty)
            {
                return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
            }
            else
            {
                // Callers compare against "#FFFFFF" to skip default backgrounds, so after
                // conversion an empty colour cannot be told apart from real white.
                return "#FFFFFF"; // Default to white if color is empty
            }
        }

        /// <summary>
        /// Interpolates between two colors based on an interpolation factor.
        /// </summary>
        /// <param name="startColor">The start color.</param>
        /// <param name="endColor">The end color.</param>
        /// <param name="interpolationFactor">The interpolation factor (0.0 to 1.0).</param>
        /// <returns>The interpolated color.</returns>
        private static DocIOColor InterpolateColor(DocIOColor startColor, DocIOColor endColor, double interpolationFactor)
        {
            // Both are empty.
            if (startColor.IsEmpty && endColor.IsEmpty)
            {
                // When only one side is empty, the other is returned unchanged with no blending.
                return DocIOColor.Empty;
            }

            // Either of one is empty.
            if (startColor.IsEmpty)
            {
                return endColor;
            }
            else if (endColor.IsEmpty)
            {
                return startColor;
            }

            // Ensure interpolationFactor is between 0 and 1
            interpolationFactor = Math.Min(1, Math.Max(0, interpolationFactor));

            // Interpolate each component of the color
            int r = (int)Math.Round(startColor.R + (endColor.R - startColor.R) * interpolationFactor);
            // Each channel moves linearly and is rounded: red (255, 0, 0) toward blue (0, 0, 255)
            // at 0.25 gives (191, 0, 64).
            int g = (int)Math.Round(startColor.G + (endColor.G - startColor.G) * interpolationFactor);
            int b = (int)Math.Round(startColor.B + (endColor.B - startColor.B) * interpolationFactor);

            // Return the new color
            return DocIOColor.FromArgb(r, g, b);
        }

        /// <summary>
        /// Helper method to safely append style property to builder.
        /// </summary>
        /// <param name="styleBuilder">The StringBuilder to append to.</param>
        /// <param name="property">CSS property name.</param>
        /// <param name="value">CSS property value.</param>
        private static void AppendStyle(StringBuilder styleBuilder, string property, string value)
        {
            // Null or empty values are skipped, so callers can pass optional results directly.
            // Each declaration ends with "; " and a space, ready for the next one.
            if (!string.IsNullOrEmpty(value))
            {
                styleBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}; ", property, value);
            }
        }
        #endregion

        #region Public Methods - Disposal

        /// <summary>
        /// Disposes the cell formatting instance and releases resources.
        /// </summary>
        internal void Dispose()
        {
            // After this, every method that reads _spreadsheet throws NullReferenceException, so
            // the instance must not be used again.
            _spreadsheet = null;
        }
        #endregion
    }
}
