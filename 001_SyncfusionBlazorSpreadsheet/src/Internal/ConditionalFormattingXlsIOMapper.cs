/*
 * Translates conditional-formatting rules between the spreadsheet's ConditionalFormatRule model
 * and XlsIO IConditionalFormat objects, in both directions. On export, MapDefinitionToXlsIO sorts
 * the rule's ConditionalFormatType into one of five enum ranges. The matching helper adds and
 * configures a condition on the target range, and ApplyFormatting then copies the preset or custom
 * fill, font colour, bold and italic. On import, ConvertXlsIOToRule works out the type from
 * XlsIO's format type and its sub-settings, copies the criteria values, and rebuilds a CellFormat
 * and a colour-scale list. Several XlsIO variants fold onto one spreadsheet type on import, so a
 * round trip keeps colours and values but can change the exact kind. The class holds no state and
 * every method is static.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Syncfusion.Drawing;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Maps conditional formatting between Blazor Spreadsheet format and XlsIO format.
    /// Centralized mapper for all conditional formatting logic.
    /// </summary>
    internal class ConditionalFormattingXlsIOMapper
    {
        #region To XlsIO (Blazor → XlsIO)

        /// <summary>
        /// Maps a Blazor conditional formatting rule to XlsIO conditional format.
        /// </summary>
        /// <param name="range">The XlsIO range.</param>
        /// <param name="rule">The Blazor rule to map.</param>
        /// <returns>The XlsIO condition added, or null when none was added.</returns>
        internal static IConditionalFormat MapDefinitionToXlsIO(IRange range, ConditionalFormatRule rule)
        {
            // Both inputs are required; a null range or rule adds nothing to the workbook and
            // raises no error.
            if (range == null || rule == null)
            {
                return null;
            }

            // Each Map helper calls AddCondition itself, so a type that falls in none of the five
            // ranges below leaves the range without a new condition and skips ApplyFormatting.
            IConditionalFormat xlsIORule = null;
            var formatType = rule.ConditionalFormatType;

            // These checks rely on ConditionalFormatType declaring each category as one contiguous
            // run between the bounds used in the Is...Rule helpers. Reordering the enum, or
            // inserting members into it, changes which helper a type reaches.
            if (IsHighlightCellsRule(formatType))
            {
                xlsIORule = MapHighlightCellsRule(range, rule);
            }
            else if (IsTopBottomRule(formatType))
            {
                xlsIORule = MapTopBottomRule(range, rule);
            }
            else if (IsDataBarRule(formatType))
            {
                xlsIORule = MapDataBarRule(range, rule);
            }
            else if (IsColorScaleRule(formatType))
            {
                xlsIORule = MapColorScaleRule(range, rule);
            }
            else if (IsIconSetRule(formatType))
            {
                xlsIORule = MapIconSetRule(range, rule);
            }

            // Formatting is applied for every category, including data bars, colour scales and
            // icon sets, so a preset or Format on those rules also sets the condition's fill and
            // font.
            if (xlsIORule != null)
            {
                ApplyFormatting(xlsIORule, rule);
            }

            return xlsIORule;
        }

        private static bool IsHighlightCellsRule(ConditionalFormatType formatType)
        {
            // The bounds are inclusive. Any member declared between them that the switch in
            // MapHighlightCellsRule does not name falls into its Equal default.
            return formatType >= ConditionalFormatType.GreaterThan && formatType <= ConditionalFormatType.Unique;
        }

        private static bool IsTopBottomRule(ConditionalFormatType formatType)
        {
            // Covers the four rank types and the two average types; MapTopBottomRule splits them
            // onto the TopBottom and AboveBelowAverage kinds.
            return formatType >= ConditionalFormatType.Top10Items && formatType <= ConditionalFormatType.AboveAverage;
        }

        private static bool IsDataBarRule(ConditionalFormatType formatType)
        {
            return formatType >= ConditionalFormatType.BlueDataBar && formatType <= ConditionalFormatType.PurpleDataBar;
        }

        private static bool IsColorScaleRule(ConditionalFormatType formatType)
        {
            return formatType >= ConditionalFormatType.GreenYellowRedColorScale &&
                   formatType <= ConditionalFormatType.WhiteGreenColorScale;
        }

        private static bool IsIconSetRule(ConditionalFormatType formatType)
        {
            return formatType >= ConditionalFormatType.ThreeArrows && formatType <= ConditionalFormatType.FiveBoxes;
        }

        private static IConditionalFormat MapHighlightCellsRule(IRange range, ConditionalFormatRule rule)
        {
            // Starts as a CellValue comparison. The text, duplicate, unique and date cases below
            // overwrite FormatType, so this value only survives for the comparison operators and
            // the default.
            IConditionalFormat xlsIORule = range.ConditionalFormats.AddCondition();
            xlsIORule.FormatType = ExcelCFType.CellValue;

            switch (rule.ConditionalFormatType)
            {
                case ConditionalFormatType.GreaterThan:
                    xlsIORule.Operator = ExcelComparisonOperator.Greater;
                    // A number goes into the formula as written and anything else goes through
                    // QuoteString. For example, 79 stays 79, abc becomes "abc" and =$B$1 gives $B$1.
                    xlsIORule.FirstFormula = IsNumericString(rule.PrimaryValue)
                        ? rule.PrimaryValue
                        : QuoteString(rule.PrimaryValue);
                    break;

                case ConditionalFormatType.LessThan:
                    xlsIORule.Operator = ExcelComparisonOperator.Less;
                    xlsIORule.FirstFormula = IsNumericString(rule.PrimaryValue)
                        ? rule.PrimaryValue
                        : QuoteString(rule.PrimaryValue);
                    break;

                case ConditionalFormatType.Between:
                    xlsIORule.Operator = ExcelComparisonOperator.Between;
                    // Both bounds must be numeric to stay unquoted; if either one is not, both go
                    // through QuoteString, so 5 and x give "5" and "x". An empty SecondaryValue
                    // repeats the primary: 5 with no second value gives "5" for both bounds,
                    // because IsNumericString rejects the empty string.
                    if (IsNumericString(rule.PrimaryValue) && IsNumericString(rule.SecondaryValue))
                    {
                        xlsIORule.FirstFormula = rule.PrimaryValue;
                        xlsIORule.SecondFormula = rule.SecondaryValue;
                    }
                    else
                    {
                        xlsIORule.FirstFormula = QuoteString(rule.PrimaryValue);
                        xlsIORule.SecondFormula = QuoteString(string.IsNullOrEmpty(rule.SecondaryValue) ? rule.PrimaryValue : rule.SecondaryValue);
                    }
                    break;

                case ConditionalFormatType.EqualTo:
                    xlsIORule.Operator = ExcelComparisonOperator.Equal;
                    xlsIORule.FirstFormula = IsNumericString(rule.PrimaryValue)
                        ? rule.PrimaryValue
                        : QuoteString(rule.PrimaryValue);
                    break;

                case ConditionalFormatType.ContainsText:
                    // Text rules switch to SpecificText and carry the search string in Text rather
                    // than in a formula, so no quoting is applied.
                    xlsIORule.FormatType = ExcelCFType.SpecificText;
                    xlsIORule.Text = rule.PrimaryValue;
                    xlsIORule.Operator = ExcelComparisonOperator.ContainsText;
                    break;

                case ConditionalFormatType.Duplicate:
                    xlsIORule.FormatType = ExcelCFType.Duplicate;
                    break;

                case ConditionalFormatType.Unique:
                    xlsIORule.FormatType = ExcelCFType.Unique;
                    break;

                case ConditionalFormatType.DateOccur:
                    xlsIORule.FormatType = ExcelCFType.TimePeriod;
                    // PrimaryValue holds a period name such as Last Week, which MapToTimePeriod
                    // turns into the XlsIO enum.
                    xlsIORule.TimePeriodType = MapToTimePeriod(rule.PrimaryValue);
                    break;
                // Types in the highlight range that no case names are written as an Equal
                // comparison on the primary value.
                default:
                    xlsIORule.Operator = ExcelComparisonOperator.Equal;
                    xlsIORule.FirstFormula = IsNumericString(rule.PrimaryValue)
                        ? rule.PrimaryValue
                        : QuoteString(rule.PrimaryValue);
                    break;
            }

            return xlsIORule;
        }

        /// <summary>
        /// Detects whether the provided value is numeric (integer/decimal/scientific/negative).
        /// Examples: "0", "79", "-12.5", "1.2e3".
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <returns><c>true</c> if the value is a valid number; otherwise <c>false</c>.</returns>
        private static bool IsNumericString(string value)
        {
            // Null, empty and whitespace-only values count as non-numeric. Callers then quote
            // them, and QuoteString turns them into an empty string.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
#pragma warning disable SG0006 // Dates, Times, and Numbers in Code
            // The invariant culture makes '.' the decimal point whatever the server culture is.
            // NumberStyles.Float allows signs and exponents, the forms a formula number takes, but
            // no thousands separator or currency symbol, so 1,000 is quoted as text.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
#pragma warning restore SG0006 // Dates, Times, and Numbers in Code
        }

        /// <summary>
        /// Wraps a string in double quotes for formula usage, doubling internal quotes. A value
        /// that starts with "=" is a formula already and is returned without its "=".
        /// </summary>
        /// <param name="value">The value to quote.</param>
        /// <returns>The quoted value or the formula, or an empty string if the input is null/empty.</returns>
        internal static string QuoteString(string value)
        {
            // Returns an empty string rather than a pair of quotes, so an empty criterion becomes
            // an empty formula.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            // A cell reference or expression, such as =$B$1 read from a workbook, goes into the
            // formula as it is.
            if (value.StartsWith('='))
            {
                return value.Substring(1);
            }
            // Escape internal quotes by doubling them
            var escaped = value.Replace("\"", "\"\"", StringComparison.Ordinal);
            // Example: He said "hi" becomes "He said ""hi""", the form a formula string literal
            // needs.
            return "\"" + escaped + "\"";
        }

        private static IConditionalFormat MapTopBottomRule(IRange range, ConditionalFormatRule rule)
        {
            // No FormatType is preset here; every case, including the fallback, assigns one and
            // then fills the matching sub-object.
            IConditionalFormat xlsIORule = range.ConditionalFormats.AddCondition();

            switch (rule.ConditionalFormatType)
            {
                case ConditionalFormatType.Top10Items:
                    xlsIORule.FormatType = ExcelCFType.TopBottom;
                    SetTopBottomProperties(xlsIORule, ConditionalFormatType.Top10Items, rule.PrimaryValue);
                    break;

                case ConditionalFormatType.Top10Percentage:
                    xlsIORule.FormatType = ExcelCFType.TopBottom;
                    SetTopBottomProperties(xlsIORule, ConditionalFormatType.Top10Percentage, rule.PrimaryValue);
                    break;

                case ConditionalFormatType.Bottom10Items:
                    xlsIORule.FormatType = ExcelCFType.TopBottom;
                    SetTopBottomProperties(xlsIORule, ConditionalFormatType.Bottom10Items, rule.PrimaryValue);
                    break;

                case ConditionalFormatType.Bottom10Percentage:
                    xlsIORule.FormatType = ExcelCFType.TopBottom;
                    SetTopBottomProperties(xlsIORule, ConditionalFormatType.Bottom10Percentage, rule.PrimaryValue);
                    break;

                case ConditionalFormatType.AboveAverage:
                    xlsIORule.FormatType = ExcelCFType.AboveBelowAverage;
                    SetAboveBelowProperties(xlsIORule, ConditionalFormatType.AboveAverage);
                    break;

                case ConditionalFormatType.BelowAverage:
                    xlsIORule.FormatType = ExcelCFType.AboveBelowAverage;
                    SetAboveBelowProperties(xlsIORule, ConditionalFormatType.BelowAverage);
                    break;
                // Any other type in the range becomes a top-items rule with the fixed rank 10.
                default:
                    xlsIORule.FormatType = ExcelCFType.TopBottom;
                    SetTopBottomProperties(xlsIORule, ConditionalFormatType.Top10Items, "10");
                    break;
            }

            return xlsIORule;
        }

        private static void SetTopBottomProperties(IConditionalFormat xlsIORule, ConditionalFormatType formatType, string criteriaValue)
        {
            var topBottom = xlsIORule.TopBottom;
            switch (formatType)
            {
                case ConditionalFormatType.Top10Items:
                    topBottom.Type = ExcelCFTopBottomType.Top;
                    // The rank comes from PrimaryValue when it parses as a whole number, and
                    // otherwise falls back to 10. For example, "5" gives rank 5, while "", "abc"
                    // or "5.5" give 10.
                    topBottom.Rank = int.TryParse(criteriaValue, out var topRank) ? topRank : 10;
                    break;
                case ConditionalFormatType.Top10Percentage:
                    topBottom.Type = ExcelCFTopBottomType.Top;
                    // Percent makes Rank a percentage of the cells rather than a count, so a
                    // PrimaryValue of 20 selects the top 20 percent.
                    topBottom.Percent = true;
                    topBottom.Rank = int.TryParse(criteriaValue, out var topPercentRank) ? topPercentRank : 10;
                    break;

                case ConditionalFormatType.Bottom10Items:
                    topBottom.Type = ExcelCFTopBottomType.Bottom;
                    topBottom.Rank = int.TryParse(criteriaValue, out var bottomRank) ? bottomRank : 10;
                    break;

                case ConditionalFormatType.Bottom10Percentage:
                    topBottom.Type = ExcelCFTopBottomType.Bottom;
                    topBottom.Percent = true;
                    topBottom.Rank = int.TryParse(criteriaValue, out var bottomPercentRank) ? bottomPercentRank : 10;
                    break;
                default:
                    topBottom.Type = ExcelCFTopBottomType.Top;
                    topBottom.Rank = 10;
                    break;
            }
        }

        private static void SetAboveBelowProperties(IConditionalFormat xlsIORule, ConditionalFormatType formatType)
        {
            // Only two outcomes exist: AboveAverage, and BelowAverage for any other format type
            // passed in.
            var aboveBelow = xlsIORule.AboveBelowAverage;
            if (formatType == ConditionalFormatType.AboveAverage)
            {
                aboveBelow.AverageType = ExcelCFAverageType.AboveAverage;
            }
            else
            {
                aboveBelow.AverageType = ExcelCFAverageType.BelowAverage;
            }
        }

        private static IConditionalFormat MapDataBarRule(IRange range, ConditionalFormatRule rule)
        {
            IConditionalFormat xlsIORule = range.ConditionalFormats.AddCondition();
            xlsIORule.FormatType = ExcelCFType.DataBar;
             
            // Use the rule's background color if set, otherwise the preset for the format type
            IDataBar dataBar = xlsIORule.DataBar;
            // An explicit Format.BackgroundColor wins over the per-type preset, and
            // ApplyFormatting later also writes that same colour as the condition's fill.
            dataBar.BarColor = GetDataBarColor(rule.ConditionalFormatType, rule.Format?.BackgroundColor);
            // ShowValue stays true, so the cell numbers remain visible alongside the bar.
            dataBar.ShowValue = true;

            return xlsIORule;
        }
        private static Color GetDataBarColor(ConditionalFormatType formatType, string hexColor = null)
        {
            // Any non-empty string is handed to ColorTranslator.FromHtml, so it must be in a form
            // that parser accepts, such as #RRGGBB.
            if (!string.IsNullOrEmpty(hexColor))
            {
                return Syncfusion.Drawing.ColorTranslator.FromHtml(hexColor);
            }

            // Each data-bar type has a fixed preset; a type without an entry gets the same value
            // as BlueDataBar.
            return formatType switch
            {
                ConditionalFormatType.BlueDataBar => ColorTranslator.FromHtml("#5A8AC6"),
                ConditionalFormatType.GreenDataBar => ColorTranslator.FromHtml("#63BE7B"),
                ConditionalFormatType.RedDataBar => ColorTranslator.FromHtml("#F8696B"),
                ConditionalFormatType.OrangeDataBar => ColorTranslator.FromHtml("#FFB628"),
                ConditionalFormatType.LightBlueDataBar => ColorTranslator.FromHtml("#008AEF"),
                ConditionalFormatType.PurpleDataBar => ColorTranslator.FromHtml("#D6007B"),
                _ => ColorTranslator.FromHtml("#5A8AC6"),
            };
        }
        private static IConditionalFormat MapColorScaleRule(IRange range, ConditionalFormatRule rule)
        {
            IConditionalFormat xlsIORule = range.ConditionalFormats.AddCondition();
            xlsIORule.FormatType = ExcelCFType.ColorScale;

            IColorScale colors = xlsIORule.ColorScale;
            List<string> colorScale = GetColorScalePalette(rule);
            // The palette length picks the scale: three or more colours give a three-point scale
            // and two give a two-point scale. Only the first three entries are ever read.
            bool isThreeColor = colorScale.Count > 2;

            colors.SetConditionCount(isThreeColor ? 3 : 2);

            // The first point is always anchored to the lowest value in the range and the last to
            // the highest, so the colours stretch over whatever data the range holds.
            colors.Criteria[0].Type = ConditionValueType.LowestValue;
            colors.Criteria[0].FormatColorRGB = ColorTranslator.FromHtml(colorScale[0]);

            if (isThreeColor)
            {
                // The middle point sits at the 50th percentile, so in a range holding 1 to 100,
                // cells near the median take the second colour.
                colors.Criteria[1].Type = ConditionValueType.Percentile;
                colors.Criteria[1].Value = "50";
                colors.Criteria[1].FormatColorRGB = ColorTranslator.FromHtml(colorScale[1]);

                colors.Criteria[2].Type = ConditionValueType.HighestValue;
                colors.Criteria[2].FormatColorRGB = ColorTranslator.FromHtml(colorScale[2]);
            }
            else
            {
                // With two colours the second point is the highest value, and there is no
                // midpoint.
                colors.Criteria[1].Type = ConditionValueType.HighestValue;
                colors.Criteria[1].FormatColorRGB = ColorTranslator.FromHtml(colorScale[1]);
            }

            return xlsIORule;
        }

        private static List<string> GetColorScalePalette(ConditionalFormatRule rule)
        {
            // A custom list needs at least two entries to be used. A null list or a single colour
            // falls back to the type's preset, which also gives a palette to imported scales that
            // yielded fewer than two readable colours.
            if (rule.ColorScaleColors != null && rule.ColorScaleColors.Count > 1)
            {
                return rule.ColorScaleColors;
            }

            // Presets run from lowest to highest, matching Criteria[0] through the last criterion
            // in MapColorScaleRule. Unknown types get the three-colour default.
            return rule.ConditionalFormatType switch
            {
                ConditionalFormatType.GreenYellowRedColorScale => new List<string> { "#F8696B", "#FFEB84", "#63BE7B" },
                ConditionalFormatType.RedYellowGreenColorScale => new List<string> { "#63BE7B", "#FFEB84", "#F8696B" },
                ConditionalFormatType.GreenWhiteRedColorScale => new List<string> { "#F8696B", "#FFFFFF", "#63BE7B" },
                ConditionalFormatType.RedWhiteGreenColorScale => new List<string> { "#63BE7B", "#FFFFFF", "#F8696B" },
                ConditionalFormatType.BlueWhiteRedColorScale => new List<string> { "#F8696B", "#FFFFFF", "#4472C4" },
                ConditionalFormatType.RedWhiteBlueColorScale => new List<string> { "#4472C4", "#FFFFFF", "#F8696B" },
                ConditionalFormatType.WhiteRedColorScale => new List<string> { "#F8696B", "#FFFFFF" },
                ConditionalFormatType.RedWhiteColorScale => new List<string> { "#FFFFFF", "#F8696B" },
                ConditionalFormatType.GreenWhiteColorScale => new List<string> { "#FFFFFF", "#63BE7B" },
                ConditionalFormatType.WhiteGreenColorScale => new List<string> { "#63BE7B", "#FFFFFF" },
                ConditionalFormatType.GreenYellowColorScale => new List<string> { "#FFEB84", "#63BE7B" },
                ConditionalFormatType.YellowGreenColorScale => new List<string> { "#63BE7B", "#FFEB84" },
                _ => new List<string> { "#F8696B", "#FFEB84", "#63BE7B" },
            };
        }
        private static IConditionalFormat MapIconSetRule(IRange range, ConditionalFormatRule rule)
        {
            IConditionalFormat xlsIORule = range.ConditionalFormats.AddCondition();
            xlsIORule.FormatType = ExcelCFType.IconSet;

            IIconSet iconSet = xlsIORule.IconSet;
            // SetIconCriteriaThresholds reads IconCriteria.Count as it stands after the icon type
            // is assigned here.
            iconSet.IconSet = MapConditionalFormatTypeToIconSetType(rule.ConditionalFormatType);
            SetIconCriteriaThresholds(iconSet);
            // ShowIconOnly set to false keeps the cell value visible next to the icon.
            iconSet.ShowIconOnly = false;

            return xlsIORule;
        }

        private static ExcelIconSetType MapConditionalFormatTypeToIconSetType(ConditionalFormatType formatType)
        {
            // Names map one to one; a type outside the list falls back to ThreeArrows.
            return formatType switch
            {
                ConditionalFormatType.ThreeArrows => ExcelIconSetType.ThreeArrows,
                ConditionalFormatType.ThreeArrowsGray => ExcelIconSetType.ThreeArrowsGray,
                ConditionalFormatType.FourArrowsGray => ExcelIconSetType.FourArrowsGray,
                ConditionalFormatType.FourArrows => ExcelIconSetType.FourArrows,
                ConditionalFormatType.FiveArrowsGray => ExcelIconSetType.FiveArrowsGray,
                ConditionalFormatType.FiveArrows => ExcelIconSetType.FiveArrows,
                ConditionalFormatType.ThreeTrafficLights1 => ExcelIconSetType.ThreeTrafficLights1,
                ConditionalFormatType.ThreeTrafficLights2 => ExcelIconSetType.ThreeTrafficLights2,
                ConditionalFormatType.ThreeSigns => ExcelIconSetType.ThreeSigns,
                ConditionalFormatType.FourTrafficLights => ExcelIconSetType.FourTrafficLights,
                ConditionalFormatType.FourRedToBlack => ExcelIconSetType.FourRedToBlack,
                ConditionalFormatType.ThreeSymbols => ExcelIconSetType.ThreeSymbols,
                ConditionalFormatType.ThreeSymbols2 => ExcelIconSetType.ThreeSymbols2,
                ConditionalFormatType.ThreeFlags => ExcelIconSetType.ThreeFlags,
                ConditionalFormatType.FourRating => ExcelIconSetType.FourRating,
                ConditionalFormatType.FiveQuarters => ExcelIconSetType.FiveQuarters,
                ConditionalFormatType.FiveRating => ExcelIconSetType.FiveRating,
                ConditionalFormatType.ThreeTriangles => ExcelIconSetType.ThreeTriangles,
                ConditionalFormatType.ThreeStars => ExcelIconSetType.ThreeStars,
                ConditionalFormatType.FiveBoxes => ExcelIconSetType.FiveBoxes,
                _ => ExcelIconSetType.ThreeArrows
            };
        }

        private static void SetIconCriteriaThresholds(IIconSet iconSet)
        {
            // A missing icon set or criteria collection leaves the defaults untouched.
            if (iconSet == null || iconSet.IconCriteria == null)
            {
                return;
            }

            // The thresholds split 0 to 100 percent evenly by icon count: three icons start at 0,
            // 33 and 67; four at 0, 25, 50 and 75; five at 0, 20, 40, 60 and 80. A cell halfway
            // through the range (50 percent) in a three-icon set passes 33 but not 67. Any other
            // count leaves the criteria as they are.
            switch (iconSet.IconCriteria.Count)
            {
                case 3:
                    iconSet.IconCriteria[0].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[0].Value = "0";
                    iconSet.IconCriteria[1].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[1].Value = "33";
                    iconSet.IconCriteria[2].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[2].Value = "67";
                    break;

                case 4:
                    iconSet.IconCriteria[0].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[0].Value = "0";
                    iconSet.IconCriteria[1].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[1].Value = "25";
                    iconSet.IconCriteria[2].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[2].Value = "50";
                    iconSet.IconCriteria[3].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[3].Value = "75";
                    break;

                case 5:
                    iconSet.IconCriteria[0].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[0].Value = "0";
                    iconSet.IconCriteria[1].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[1].Value = "20";
                    iconSet.IconCriteria[2].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[2].Value = "40";
                    iconSet.IconCriteria[3].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[3].Value = "60";
                    iconSet.IconCriteria[4].Type = ConditionValueType.Percent;
                    iconSet.IconCriteria[4].Value = "80";
                    break;
            }
        }

        private static void ApplyFormatting(IConditionalFormat xlsIORule, ConditionalFormatRule rule)
        {
            // Apply ConditionalFormatColor if set (simple color preset)
            if (rule.ConditionalFormatColor.HasValue)
            {
                // When a preset is set, Format is ignored entirely, so a preset combined with a
                // custom font colour or bold keeps only the preset colours.
                ApplyConditionalFormatColor(xlsIORule, rule.ConditionalFormatColor.Value);
            }
            else if (rule.Format != null)
            {
                // Apply detailed CellFormat customization
                if (!string.IsNullOrEmpty(rule.Format.BackgroundColor))
                {
                    // Fill and font strings also go through ColorTranslator.FromHtml and need a
                    // form it parses.
                    var backColor = Syncfusion.Drawing.ColorTranslator.FromHtml(rule.Format.BackgroundColor);
                    xlsIORule.BackColorRGB = backColor;
                }

                if (!string.IsNullOrEmpty(rule.Format.Color))
                {
                    var fontColor = Syncfusion.Drawing.ColorTranslator.FromHtml(rule.Format.Color);
                    xlsIORule.FontColorRGB = fontColor;
                }

                // Bold and italic are only ever switched on; a normal weight or style leaves the
                // XlsIO defaults as they are.
                if (rule.Format.FontWeight == FontWeight.Bold)
                {
                    xlsIORule.IsBold = true;
                }

                if (rule.Format.FontStyle == FontStyle.Italic)
                {
                    xlsIORule.IsItalic = true;
                }
            }
        }

        /// <summary>
        /// Applies a conditional format color preset to the XlsIO rule.
        /// </summary>
        private static void ApplyConditionalFormatColor(IConditionalFormat xlsIORule, ConditionalFormatColor color)
        {
            // Presets not named here leave both colours unset. RedFill and RedText each set one
            // side only, reusing the fill and text colours of RedFillWithDarkRedText.
            switch (color)
            {
                case ConditionalFormatColor.RedFillWithDarkRedText:
                    // Excel standard: Light red fill (#FFC7CE) with dark red text (#9C0006)
                    xlsIORule.BackColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#FFC7CE");
                    xlsIORule.FontColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#9C0006");
                    break;
                case ConditionalFormatColor.YellowFillWithDarkYellowText:
                    // Excel standard: Light yellow fill (#FFEB9C) with dark yellow text (#9C6500)
                    xlsIORule.BackColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#FFEB9C");
                    xlsIORule.FontColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#9C6500");
                    break;
                case ConditionalFormatColor.GreenFillWithDarkGreenText:
                    // Excel standard: Light green fill (#C6EFCE) with dark green text (#006100)
                    xlsIORule.BackColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#C6EFCE");
                    xlsIORule.FontColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#006100");
                    break;
                case ConditionalFormatColor.RedFill:
                    // Red background only
                    xlsIORule.BackColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#FFC7CE");
                    break;
                case ConditionalFormatColor.RedText:
                    // Red text only
                    xlsIORule.FontColorRGB = Syncfusion.Drawing.ColorTranslator.FromHtml("#9C0006");
                    break;
            }
        }

        private static CFTimePeriods MapToTimePeriod(string timePeriod)
        {
            // A missing period defaults to Today.
            if (string.IsNullOrWhiteSpace(timePeriod))
            {
                return CFTimePeriods.Today;
            }

            // Spaces are stripped and case is folded before matching, so Last Week, lastweek and
            // LASTWEEK all give LastWeek. Unknown names fall back to Today.
            var normalized = timePeriod.Replace(" ", string.Empty, StringComparison.OrdinalIgnoreCase).ToUpperInvariant();

            return normalized switch
            {
                "YESTERDAY" => CFTimePeriods.Yesterday,
                "TODAY" => CFTimePeriods.Today,
                "TOMORROW" => CFTimePeriods.Tomorrow,
                "LASTWEEK" => CFTimePeriods.LastWeek,
                "THISWEEK" => CFTimePeriods.ThisWeek,
                "NEXTWEEK" => CFTimePeriods.NextWeek,
                "LASTMONTH" => CFTimePeriods.LastMonth,
                "THISMONTH" => CFTimePeriods.ThisMonth,
                "NEXTMONTH" => CFTimePeriods.NextMonth,
                _ => CFTimePeriods.Today
            };
        }

        #endregion

        #region From XlsIO (XlsIO → Blazor)

        /// <summary>
        /// Maps an XlsIO conditional format to a Blazor conditional formatting rule.
        /// </summary>
        /// <param name="xlsIORule">The XlsIO conditional format to map.</param>
        /// <param name="rangeAddress">The range address where the rule is applied.</param>
        /// <param name="worksheetName">The worksheet name.</param>
        /// <returns>A ConditionalFormatRule representing the XlsIO format.</returns>
        internal static ConditionalFormatRule ConvertXlsIOToRule(IConditionalFormat xlsIORule, string rangeAddress, string worksheetName)
        {
            // Every import gets a fresh GUID, so loading the same workbook twice yields rules with
            // different ids. DetermineFormatType reads only the XlsIO object, so the type is
            // settled before any value is copied.
            var rule = new ConditionalFormatRule
            {
                RuleId = Guid.NewGuid().ToString(),
                WorksheetName = worksheetName,
                Range = rangeAddress,
                ConditionalFormatType = DetermineFormatType(xlsIORule)
            };

            // These three branches fill PrimaryValue for non-CellValue rules.
            // ExtractOperatorAndValues below acts only on CellValue rules, so it never overwrites
            // them.
            if (xlsIORule.FormatType == ExcelCFType.TimePeriod)
            {
                rule.PrimaryValue = MapFromTimePeriod(xlsIORule.TimePeriodType);
            }

            if (xlsIORule.FormatType == ExcelCFType.TopBottom)
            {
                // The rank is written with the invariant culture so it parses back as a whole
                // number in SetTopBottomProperties; rank 5 becomes "5". For percentage rules the
                // same number is the percent.
                rule.PrimaryValue = xlsIORule.TopBottom.Rank.ToString(CultureInfo.InvariantCulture);
            }

            if (xlsIORule.FormatType == ExcelCFType.SpecificText)
            {
               rule.PrimaryValue = xlsIORule.Text;
            }

            // Extract operator and values
            ExtractOperatorAndValues(xlsIORule, rule);

            // Extract formatting
            ExtractFormattingFromXlsIO(xlsIORule, rule);

            return rule;
        }

        private static string MapFromTimePeriod(CFTimePeriods timePeriod)
        {
            // Produces space-free names that MapToTimePeriod accepts, so a date rule read here and
            // written back keeps its period. Unlisted periods become Today.
            return timePeriod switch
            {
                CFTimePeriods.Yesterday => "Yesterday",
                CFTimePeriods.Today => "Today",
                CFTimePeriods.Tomorrow => "Tomorrow",
                CFTimePeriods.LastWeek => "LastWeek",
                CFTimePeriods.ThisWeek => "ThisWeek",
                CFTimePeriods.NextWeek => "NextWeek",
                CFTimePeriods.LastMonth => "LastMonth",
                CFTimePeriods.ThisMonth => "ThisMonth",
                CFTimePeriods.NextMonth => "NextMonth",
                _ => "Today"
            };
        }

        private static ConditionalFormatType DetermineFormatType(IConditionalFormat xlsIORule)
        {
            // Several XlsIO kinds collapse to one spreadsheet type: every data bar reads as
            // BlueDataBar and every colour scale as GreenYellowRedColorScale. The actual colours
            // are carried separately by ExtractFormattingFromXlsIO. Unlisted kinds default to
            // GreaterThan.
            return xlsIORule.FormatType switch
            {
                ExcelCFType.CellValue => DetermineCellValueFormatType(xlsIORule),
                ExcelCFType.DataBar => ConditionalFormatType.BlueDataBar,
                ExcelCFType.TopBottom => DetermineTopBottomFormatType(xlsIORule),
                ExcelCFType.ColorScale => ConditionalFormatType.GreenYellowRedColorScale,
                ExcelCFType.IconSet => DetermineIconSetFormatType(xlsIORule),
                ExcelCFType.AboveBelowAverage => DetermineAboveBelowAverageFormatType(xlsIORule),
                ExcelCFType.Unique => ConditionalFormatType.Unique,
                ExcelCFType.Duplicate => ConditionalFormatType.Duplicate,
                ExcelCFType.SpecificText => ConditionalFormatType.ContainsText,
                ExcelCFType.TimePeriod => ConditionalFormatType.DateOccur,
                _ => ConditionalFormatType.GreaterThan
            };
        }

        private static ConditionalFormatType DetermineCellValueFormatType(IConditionalFormat xlsIORule)
        {
            // Negated and inclusive operators fold onto the closest type: NotBetween reads as
            // Between, NotEqual as EqualTo, GreaterOrEqual as GreaterThan and LessOrEqual as
            // LessThan.
            return xlsIORule.Operator switch
            {
                ExcelComparisonOperator.Greater => ConditionalFormatType.GreaterThan,
                ExcelComparisonOperator.Less => ConditionalFormatType.LessThan,
                ExcelComparisonOperator.Between => ConditionalFormatType.Between,
                ExcelComparisonOperator.NotBetween => ConditionalFormatType.Between,
                ExcelComparisonOperator.Equal => ConditionalFormatType.EqualTo,
                ExcelComparisonOperator.NotEqual => ConditionalFormatType.EqualTo,
                ExcelComparisonOperator.GreaterOrEqual => ConditionalFormatType.GreaterThan,
                ExcelComparisonOperator.LessOrEqual => ConditionalFormatType.LessThan,
                ExcelComparisonOperator.ContainsText => ConditionalFormatType.ContainsText,
                _ => ConditionalFormatType.GreaterThan
            };
        }

        private static ConditionalFormatType DetermineTopBottomFormatType(IConditionalFormat xlsIORule)
        {
            var topBottom = xlsIORule.TopBottom;
            
            // Any type other than Top is treated as bottom, and Percent then picks the percentage
            // variant. For example, Bottom with Percent true gives Bottom10Percentage.
            if (topBottom.Type == ExcelCFTopBottomType.Top)
            {
                return topBottom.Percent ? ConditionalFormatType.Top10Percentage : ConditionalFormatType.Top10Items;
            }
            else
            {
                return topBottom.Percent ? ConditionalFormatType.Bottom10Percentage : ConditionalFormatType.Bottom10Items;
            }
        }

        private static ConditionalFormatType DetermineIconSetFormatType(IConditionalFormat xlsIORule)
        {
            var iconType = xlsIORule.IconSet.IconSet;

            // Mirror of MapConditionalFormatTypeToIconSetType; an icon set outside the list reads
            // as ThreeArrows.
            return iconType switch
            {
                ExcelIconSetType.ThreeArrows => ConditionalFormatType.ThreeArrows,
                ExcelIconSetType.ThreeArrowsGray => ConditionalFormatType.ThreeArrowsGray,
                ExcelIconSetType.FourArrows => ConditionalFormatType.FourArrows,
                ExcelIconSetType.FourArrowsGray => ConditionalFormatType.FourArrowsGray,
                ExcelIconSetType.FiveArrows => ConditionalFormatType.FiveArrows,
                ExcelIconSetType.FiveArrowsGray => ConditionalFormatType.FiveArrowsGray,
                ExcelIconSetType.ThreeTrafficLights1 => ConditionalFormatType.ThreeTrafficLights1,
                ExcelIconSetType.ThreeTrafficLights2 => ConditionalFormatType.ThreeTrafficLights2,
                ExcelIconSetType.ThreeSigns => ConditionalFormatType.ThreeSigns,
                ExcelIconSetType.FourTrafficLights => ConditionalFormatType.FourTrafficLights,
                ExcelIconSetType.FourRedToBlack => ConditionalFormatType.FourRedToBlack,
                ExcelIconSetType.ThreeSymbols => ConditionalFormatType.ThreeSymbols,
                ExcelIconSetType.ThreeSymbols2 => ConditionalFormatType.ThreeSymbols2,
                ExcelIconSetType.ThreeFlags => ConditionalFormatType.ThreeFlags,
                ExcelIconSetType.FourRating => ConditionalFormatType.FourRating,
                ExcelIconSetType.FiveQuarters => ConditionalFormatType.FiveQuarters,
                ExcelIconSetType.FiveRating => ConditionalFormatType.FiveRating,
                ExcelIconSetType.ThreeTriangles => ConditionalFormatType.ThreeTriangles,
                ExcelIconSetType.ThreeStars => ConditionalFormatType.ThreeStars,
                ExcelIconSetType.FiveBoxes => ConditionalFormatType.FiveBoxes,
                _ => ConditionalFormatType.ThreeArrows
            };
        }

        private static ConditionalFormatType DetermineAboveBelowAverageFormatType(IConditionalFormat xlsIORule)
        {
            var aboveBelow = xlsIORule.AboveBelowAverage;
            // A missing AboveBelowAverage object reads as AboveAverage.
            if (aboveBelow == null)
            {
                return ConditionalFormatType.AboveAverage;
            }

            // Only the exact AboveAverage value maps to AboveAverage; every other average type
            // reads as BelowAverage.
            return aboveBelow.AverageType == ExcelCFAverageType.AboveAverage
                ? ConditionalFormatType.AboveAverage
                : ConditionalFormatType.BelowAverage;
        }

        private static void ExtractOperatorAndValues(IConditionalFormat xlsIORule, ConditionalFormatRule rule)
        {
            // For cell value rules
            if (xlsIORule.FormatType == ExcelCFType.CellValue)
            {
                // Formulas are turned back into the values the export writes (see FormulaToValue),
                // and an empty formula leaves the existing value in place.
                if (!string.IsNullOrEmpty(xlsIORule.FirstFormula))
                {
                    rule.PrimaryValue = FormulaToValue(xlsIORule.FirstFormula);
                }

                if (!string.IsNullOrEmpty(xlsIORule.SecondFormula))
                {
                    rule.SecondaryValue = FormulaToValue(xlsIORule.SecondFormula);
                }

                // A non-empty Text takes precedence over FirstFormula for PrimaryValue because it
                // is assigned last.
                if (!string.IsNullOrEmpty(xlsIORule.Text))
                {
                    rule.PrimaryValue = xlsIORule.Text;
                }
            }
        }

        /// <summary>
        /// Turns a cell-value formula into the value that the export writes back as the same
        /// formula: a quoted text literal loses its quotes ("abc" gives abc), a number stays as
        /// written, and anything else, such as the cell reference $B$1, gets a leading "=".
        /// </summary>
        private static string FormulaToValue(string formula)
        {
            if (formula.Length >= 2 && formula.StartsWith('"') && formula.EndsWith('"'))
            {
                return formula.Substring(1, formula.Length - 2).Replace("\"\"", "\"", StringComparison.Ordinal);
            }
            return IsNumericString(formula) ? formula : "=" + formula;
        }

        private static void ExtractFormattingFromXlsIO(IConditionalFormat xlsIORule, ConditionalFormatRule rule)
        {
            // A fresh CellFormat is always built and assigned, so Format is never null after
            // import, even when no styling was found.
            var format = new CellFormat();

            // Extract background color
            var backColor = ColorToHex(xlsIORule.BackColorRGB);
            // An exact #FFFFFF fill and an exact #000000 font are not recorded, so those colours
            // read back as no setting; any other colour is kept.
            if (!string.IsNullOrEmpty(backColor) && backColor != "#FFFFFF")
            {
                format.BackgroundColor = backColor;
            }

            // Extract font color
            var fontColor = ColorToHex(xlsIORule.FontColorRGB);
            if (!string.IsNullOrEmpty(fontColor) && fontColor != "#000000")
            {
                format.Color = fontColor;
            }

            // Extract font style
            if (xlsIORule.IsBold)
            {
                format.FontWeight = FontWeight.Bold;
            }

            if (xlsIORule.IsItalic)
            {
                format.FontStyle = FontStyle.Italic;
            }

            // Extract data bar color
            if (xlsIORule.FormatType == ExcelCFType.DataBar)
            {
                // For data bars, the bar colour replaces any fill read above. MapDataBarRule reads
                // Format.BackgroundColor back as the bar colour on export.
                var barColor = ColorToHex(xlsIORule.DataBar.BarColor);
                if (!string.IsNullOrEmpty(barColor))
                {
                    format.BackgroundColor = barColor;
                }
            }

            // Extract color scale colors
            if (xlsIORule.FormatType == ExcelCFType.ColorScale &&
                xlsIORule.ColorScale is { Criteria: not null })
            {
                // Colours are collected in criteria order, lowest point first, which is the order
                // GetColorScalePalette expects. Criteria with an empty colour are skipped, so the
                // list can be shorter than the point count.
                rule.ColorScaleColors = new List<string>();
                foreach (IColorConditionValue criteria in xlsIORule.ColorScale.Criteria)
                {
                    if (criteria != null && !criteria.FormatColorRGB.IsEmpty)
                    {
                        var hex = ColorToHex(criteria.FormatColorRGB);
                        if (!string.IsNullOrEmpty(hex))
                        {
                            rule.ColorScaleColors.Add(hex);
                        }
                    }
                }
            }

            rule.Format = format;
        }

        private static string ColorToHex(Color color)
        {
            // Alpha is dropped and each channel becomes two upper-case hex digits; for example, R
            // 255, G 0, B 16 gives #FF0010.
            return FormattableString.Invariant($"#{color.R:X2}{color.G:X2}{color.B:X2}");
        }

        #endregion
    }
}
