/*
 * Static helpers of the chart: text measuring (per-character widths measured by the browser, or an
 * estimate), trimming and wrapping, value formatting, colours and the 3-D face shading, axis value
 * to pixel mapping, legend symbol shapes, and the theme styles and palettes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>The colours and fonts of one theme.</summary>
    public class Chart3DThemeStyle
    {
        /// <summary>
        /// The colour properties start null; GetChart3DThemeStyle fills every one of them, with hex
        /// codes or, for the dark Background, the word "transparent".
        /// </summary>
        public string AxisLabel { get; set; }
        public string AxisTitle { get; set; }
        public string AxisLine { get; set; }
        public string MajorGridLine { get; set; }
        public string MinorGridLine { get; set; }
        public string MajorTickLine { get; set; }
        public string MinorTickLine { get; set; }
        public string ChartTitle { get; set; }
        public string ChartSubTitle { get; set; }
        public string LegendLabel { get; set; }
        public string LegendTitle { get; set; }
        /// <summary>
        /// "transparent" is not a hex or rgb string, so CheckColorFormat rejects it, and HexToValue
        /// would read it as black with alpha 1 because the hex parse of its first six letters
        /// fails.
        /// </summary>
        public string Background { get; set; }
        public string BackWall { get; set; }
        public string LeftWall { get; set; }
        public string TooltipFill { get; set; }
        public string TooltipText { get; set; }
        public string TabColor { get; set; }
        /// <summary>
        /// These defaults hold for any style built without an initializer; GetChart3DThemeStyle
        /// overwrites both family properties but keeps the weights "400" and "600".
        /// </summary>
        public string AxisLabelFontFamily { get; set; } = "Segoe UI";
        public string AxisLabelFontWeight { get; set; } = "400";
        public string AxisTitleFontFamily { get; set; } = "Segoe UI";
        public string AxisTitleFontWeight { get; set; } = "600";
    }

    /// <summary>The characters whose widths the browser measures per font (codes 32 to 590).</summary>
    public class Chart3DFontTable
    {
        /// <summary>
        /// Range(32, 559) yields the codes 32 through 590 inclusive (32 + 559 - 1). Each entry
        /// starts at width 0.
        /// </summary>
        public Dictionary<char, double> Chars { get; } = Enumerable.Range(32, 559).ToDictionary(code => (char)code, _ => 0d);
    }

    /// <summary>
    /// The channels are doubles so that shading can multiply them before rounding. HexToValue fills
    /// them with 0 to 255, and Alpha defaults to 1, so a colour given as hex reads as opaque.
    /// </summary>
    public class Chart3DColorValue
    {
        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }
        public double Alpha { get; set; } = 1;
    }

    public static class Chart3DHelper
    {
        /// <summary>
        /// The invariant culture keeps font sizes, CSS numbers and path coordinates written with
        /// '.' decimals whatever the user's culture is. FormatValue uses the current culture
        /// instead, because its output is for display.
        /// </summary>
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        /// <summary>Widths (and the 133 reference height) of characters at a 100px font size, keyed "char_weight_style_family".</summary>
        internal static ConcurrentDictionary<string, Size> sizePerCharacter = new ConcurrentDictionary<string, Size>();

        internal static List<string> ChartFontKeys = new List<string>();

        /// <summary>
        /// This field is static, so one table instance is shared by every chart in the process.
        /// </summary>
        internal static Chart3DFontTable Font = new Chart3DFontTable();

        /// <summary>
        /// The size is read case-insensitively without "px" and parsed with invariant rules. Text
        /// that does not parse, zero and negative sizes all give 12: "16PX" gives 16, while
        /// "1.2em", null and "0" each give 12.
        /// </summary>
        internal static double ParseFontSize(string size)
        {
            string value = (size ?? string.Empty).Replace("px", string.Empty, StringComparison.OrdinalIgnoreCase).Trim();
            return double.TryParse(value, NumberStyles.Float, Culture, out double result) && result > 0 ? result : 12;
        }

        /// <summary>The size of one line of text: measured character widths when known, else an estimate per character.</summary>
        public static Size MeasureText(string text, ChartFontOptions font)
        {
            // A null font falls back to default options. Null text is measured as empty, which
            // gives width 0 but still a one-line height.
            font ??= new ChartFontOptions();
            text ??= string.Empty;
            double fontSize = ParseFontSize(font.Size);
            // The key suffix matches the "char_weight_style_family" layout once the character is
            // prepended on the lookup line. A null part concatenates as an empty string, so a null
            // weight leaves two underscores in a row.
            string key = "_" + font.FontWeight + "_" + font.FontStyle + "_" + font.FontFamily;
            double width = 0;
            // Bold detection only affects the estimate branch. Measured widths already differ per
            // weight through the key.
            bool bold = (font.FontWeight ?? string.Empty).Contains("bold", StringComparison.OrdinalIgnoreCase) || font.FontWeight == "600" || font.FontWeight == "700";
            // "<br>" counts as one space, so a label with breaks is measured as a single line. Its
            // width covers all parts, and the returned height is still one line.
            foreach (char ch in text.Replace("<br>", " ", StringComparison.Ordinal))
            {
                if (sizePerCharacter.TryGetValue(ch + key, out Size size))
                {
                    // Stored widths are taken at a 100px font size, so they scale linearly: a
                    // stored 60 becomes 60 × 12 / 100 = 7.2 at 12px.
                    width += size.Width * fontSize / 100;
                }
                else
                {
                    // The estimate is a fraction of the font size, 7% wider for bold. For example,
                    // "Hi" at 12px regular is 0.65×12 + 0.26×12 = 10.92.
                    width += EstimateWidth(ch) * fontSize * (bold ? 1.07 : 1);
                }
            }
            // The height ignores the text and is 1.33 × the font size, which agrees with the 133
            // reference height at 100px. A 12px font gives 15.96.
            return new Size(width, fontSize * 1.33);
        }

        /// <summary>
        /// The result is a width as a fraction of the font size. The checks run in order, so the
        /// narrow upper-case 'I' gets 0.26 rather than 0.65, and 'M' and 'W' get 0.85. Other
        /// characters fall through to upper case 0.65, digits 0.55, and everything else, including
        /// lower case, other punctuation and non-Latin letters, 0.52.
        /// </summary>
        private static double EstimateWidth(char ch)
        {
            if (ch == ' ')
            {
                return 0.28;
            }
            if ("iljI.,:;'!|".Contains(ch, StringComparison.Ordinal))
            {
                return 0.26;
            }
            if ("mwMW".Contains(ch, StringComparison.Ordinal))
            {
                return 0.85;
            }
            return char.IsUpper(ch) ? 0.65 : char.IsDigit(ch) ? 0.55 : 0.52;
        }

        /// <summary>
        /// This is the axis-aligned box around the text rectangle after rotation. At 45°, width and
        /// height both become (w + h) × 0.7071. At 90°, they swap, apart from a tiny cosine
        /// residue.
        /// </summary>
        public static Size RotateTextSize(ChartFontOptions font, string text, double angle)
        {
            Size size = MeasureText(text, font);
            double radians = angle * Math.PI / 180;
            double width = Math.Abs(size.Width * Math.Cos(radians)) + Math.Abs(size.Height * Math.Sin(radians));
            double height = Math.Abs(size.Width * Math.Sin(radians)) + Math.Abs(size.Height * Math.Cos(radians));
            return new Size(width, height);
        }

        /// <summary>The text cut to fit <paramref name="maxWidth"/>, ending in "...".</summary>
        public static string TextTrim(double maxWidth, string text, ChartFontOptions font)
        {
            text ??= string.Empty;
            // A NaN maxWidth means no limit. Text that already fits comes back unchanged, with no
            // ellipsis.
            if (double.IsNaN(maxWidth) || MeasureText(text, font).Width <= maxWidth)
            {
                return text;
            }
            // Characters are dropped one at a time from the end, and each candidate is measured
            // with the ellipsis included. The first fit is therefore the longest prefix that fits,
            // and every step remeasures the whole string. The loop keeps at least one character,
            // so plain "..." is the result when no prefix fits, even if "..." itself is wider than
            // maxWidth.
            for (int i = text.Length - 1; i > 0; i--)
            {
                string trimmed = text.Substring(0, i) + "...";
                if (MeasureText(trimmed, font).Width <= maxWidth)
                {
                    return trimmed;
                }
            }
            return "...";
        }

        /// <summary>The text broken at spaces into lines no wider than <paramref name="width"/> (a word longer than that is trimmed when <paramref name="trimLongWords"/>).</summary>
        public static List<string> TextWrap(string text, double width, ChartFontOptions font, bool trimLongWords = false)
        {
            var lines = new List<string>();
            string current = string.Empty;
            foreach (string word in (text ?? string.Empty).Split(' '))
            {
                // The first word of a line is taken without a leading space. Consecutive spaces
                // produce empty words from Split, which rejoin as extra spaces inside a line.
                string candidate = string.IsNullOrEmpty(current) ? word : current + " " + word;
                // An empty current line always accepts the candidate, even one wider than width,
                // so a word too long for any line still gets its own line instead of looping or
                // vanishing.
                if (MeasureText(candidate, font).Width <= width || string.IsNullOrEmpty(current))
                {
                    current = candidate;
                }
                else
                {
                    // The line that overflowed is closed without the new word, and that word opens
                    // the next line.
                    lines.Add(current);
                    current = word;
                }
            }
            // The leftover line is always added, so the list has at least one entry; null or empty
            // text gives a single empty string.
            lines.Add(trimLongWords ? TextTrim(width, current, font) : current);
            return lines;
        }

        public static List<string> GetTitle(string title, ChartFontOptions font, double width)
        {
            // A null or empty title yields zero lines rather than one blank line.
            if (string.IsNullOrEmpty(title))
            {
                return new List<string>();
            }
            // A NaN or non-positive width disables wrapping, and a title that already fits stays
            // on one line.
            if (double.IsNaN(width) || width <= 0 || MeasureText(title, font).Width <= width)
            {
                return new List<string> { title };
            }
            // With a null font, the null-conditional gives no TextOverflow value, which differs
            // from Trim, so the title is wrapped. Trim yields exactly one shortened line.
            return font?.TextOverflow == TextOverflow.Trim ? new List<string> { TextTrim(width, title, font) } : TextWrap(title, width, font, true);
        }

        public static double TitlePositionX(Rect rect, Alignment alignment)
        {
            // Near returns the left edge, Far the right edge, and any other alignment the centre.
            // For X = 10 and Width = 200, these are 10, 210 and 110.
            return alignment == Alignment.Near ? rect.X : alignment == Alignment.Far ? rect.X + rect.Width : rect.X + (rect.Width / 2);
        }

        public static string GetTextAnchor(Alignment alignment, bool enableRtl)
        {
            // With right-to-left enabled, Near and Far swap their SVG anchors, while the centre
            // stays "middle" either way.
            return alignment == Alignment.Near ? (enableRtl ? "end" : "start") : alignment == Alignment.Far ? (enableRtl ? "start" : "end") : "middle";
        }

        public static void TextElement(RenderTreeBuilder builder, SvgRendering renderer, TextOptions options)
        {
            // A null renderer renders nothing, and no exception is raised.
            renderer?.RenderText(builder, options);
        }

        public static void Text3DElement(RenderTreeBuilder builder, SvgRendering renderer, TextOptions options, string isAxisTitle, string clipPath)
        {
            // This uses the same RenderText as TextElement, adding an empty third argument and the
            // clip path.
            renderer?.RenderText(builder, options, string.Empty, clipPath);
        }

        /// <summary>
        /// The character class spans U+0590 to U+08FF, which covers the Hebrew and Arabic script
        /// blocks among others. One such character anywhere is enough for true.
        /// </summary>
        public static bool IsRTLText(string text) => !string.IsNullOrEmpty(text) && Regex.IsMatch(text, "[\u0590-\u08FF]");

        public static string SplitLabelFormat(string format, string placeholder)
        {
            // Every occurrence of the placeholder is removed: "{value}%" with "{value}" gives "%".
            return (format ?? string.Empty).Replace(placeholder ?? string.Empty, string.Empty, StringComparison.Ordinal);
        }

        /// <summary>The value with the .NET format (an empty format gives the shortest text; "{value}" formats keep the plain number).</summary>
        public static string FormatValue(double value, bool isCustom, string format)
        {
            // Custom formats, empty formats and "{value}" templates get the plain current-culture
            // number. For example, 1234.5 gives "1234.5" in en-US and "1234,5" in de-DE.
            if (isCustom || string.IsNullOrEmpty(format) || format.Contains("{value}", StringComparison.Ordinal))
            {
                return value.ToString(CultureInfo.CurrentCulture);
            }
            try
            {
                // A standard or custom .NET numeric format applies here: "N2" turns 1234.5 into
                // "1,234.50" in en-US. A format string .NET rejects throws FormatException, which
                // falls back to the plain number.
                return value.ToString(format, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return value.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>Milliseconds since 1970-01-01 (UTC) of a date.</summary>
        public static double GetTime(DateTime value)
        {
            // ToUniversalTime treats a date of Unspecified kind as local time before the
            // subtraction. 1970-01-02 00:00 UTC gives 86,400,000.
            return (value.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// This is the inverse of GetTime, returning local time with Kind Local, so
        /// GetTime(FromTime(ms)) gives ms back.
        /// </summary>
        public static DateTime FromTime(double milliseconds) => DateTime.UnixEpoch.AddMilliseconds(milliseconds).ToLocalTime();

        public static double StringToNumber(string value, double containerSize) => DataVizCommonHelper.StringToNumber(value, containerSize);

        /// <summary>
        /// This is a change of base: LogBase(1000, 10) = 3. A value of 0 gives negative infinity,
        /// and a negative value gives NaN.
        /// </summary>
        public static double LogBase(double value, double logBase) => Math.Log(value) / Math.Log(logBase);

        /// <summary>
        /// Both ends are inclusive, and a null range is never matched. A range whose Start exceeds
        /// its End matches nothing.
        /// </summary>
        public static bool WithIn(double value, DoubleRange range) => range != null && value >= range.Start && value <= range.End;

        public static bool WithInBounds(double x, double y, Rect bounds)
        {
            // All four edges count as inside, and a null bounds is never matched.
            return bounds != null && x >= bounds.X && x <= bounds.X + bounds.Width && y >= bounds.Y && y <= bounds.Y + bounds.Height;
        }

        public static bool IsCollide(Rect rect, List<Rect> collections, Rect clip, bool checkClip = false)
        {
            if (rect == null || collections == null)
            {
                return false;
            }
            // The inequalities are strict, so rectangles that only touch do not collide. The clip
            // offset moves rect alone. For example, rect (0,0,10,10) with clip X = 5 against other
            // (14,0,10,10) gives 5 < 24 and 15 > 14, which is a collision.
            return collections.Any(other => other != null && rect.X + (clip?.X ?? 0) < other.X + other.Width && rect.X + (clip?.X ?? 0) + rect.Width > other.X
                && rect.Y + (clip?.Y ?? 0) < other.Y + other.Height && rect.Y + (clip?.Y ?? 0) + rect.Height > other.Y);
        }

        /// <summary>Shrinks <paramref name="rect"/> (in place) by the thickness and returns it.</summary>
        public static Rect SubtractThickness(Rect rect, Thickness thickness)
        {
            // The passed rect is changed in place, so any caller holding the same instance sees
            // the change. A thickness larger than the size leaves a negative Width or Height.
            rect.X += thickness.Left;
            rect.Y += thickness.Top;
            rect.Width -= thickness.Left + thickness.Right;
            rect.Height -= thickness.Top + thickness.Bottom;
            return rect;
        }

        public static Chart3DRangeValues GetDoubleRange(double start, double end) => new Chart3DRangeValues(start, end);

        /// <summary>
        /// The points a series renderer walks, hidden ones included: the drawers skip a point whose
        /// Visible is false, and the lists read beside it (YData, ChartPoints, stacked values) and
        /// the element ids use its index in Points.
        /// </summary>
        public static List<Chart3DPoint> GetVisible3DPoints(List<Chart3DPoint> points)
        {
            // A null list gives an empty list. Otherwise a new list holds the same point objects,
            // so the list can be reordered or filtered without touching renderer.Points.
            return points == null ? new List<Chart3DPoint>() : new List<Chart3DPoint>(points);
        }

        /// <summary>The smallest distance between two x values of the visible series, hidden points included, so hiding a point does not widen the columns (1 when there are none).</summary>
        public static double Get3DMinPointsDelta(Chart3DAxis axis, List<Chart3DSeriesRenderer> seriesRenderers)
        {
            // MaxValue acts as a marker meaning that no gap has been found yet.
            double minDelta = double.MaxValue;
            foreach (Chart3DSeriesRenderer renderer in seriesRenderers ?? new List<Chart3DSeriesRenderer>())
            {
                // Hidden series, series on other axes and series without points contribute
                // nothing.
                if (renderer.Series == null || !renderer.Series.Visible || renderer.XAxisRenderer?.Axis != axis || renderer.Points == null)
                {
                    continue;
                }
                // NaN x values are dropped and duplicates collapsed, so equal x values never
                // produce a zero gap. After sorting, adjacent differences are the gaps: 1, 3, 4, 4
                // becomes 1, 3, 4, with gaps 2 and 1, giving 1.
                var xValues = renderer.Points.Where(p => !double.IsNaN(p.XValue)).Select(p => p.XValue).Distinct().OrderBy(x => x).ToList();
                for (int i = 1; i < xValues.Count; i++)
                {
                    minDelta = Math.Min(minDelta, xValues[i] - xValues[i - 1]);
                }
                // A lone point has no neighbour, so its distance from the axis range start is used
                // instead. When it sits on the start, the whole range Delta is used. For example,
                // x = 5 with start 3 gives 2, and x = 3 with start 3 and Delta 4 gives 4. A
                // non-positive result becomes 1.
                if (xValues.Count == 1)
                {
                    double start = renderer.XAxisRenderer.ActualRange?.Start ?? xValues[0];
                    double delta = xValues[0] == start ? (renderer.XAxisRenderer.ActualRange?.Delta ?? 1) : xValues[0] - start;
                    minDelta = Math.Min(minDelta, delta > 0 ? delta : 1);
                }
            }
            // If no series contributed a gap, the result is 1.
            return minDelta == double.MaxValue ? 1 : minDelta;
        }

        /// <summary>True when the axis range comes from the data alone (no padding is wanted below the values).</summary>
        public static bool SetChart3DRange(Chart3DAxis axis)
        {
            // A logarithmic axis counts regardless of its padding. Any other value type with
            // padding other than None gives false.
            return axis.RangePadding == ChartRangePadding.None || axis.ValueType == ValueType.Logarithmic;
        }

        public static double ValueToCoefficient3D(double value, Chart3DAxisRenderer axis)
        {
            DoubleRange range = axis?.VisibleRange;
            if (range == null || range.Delta == 0)
            {
                return 0;
            }
            // The value becomes its fraction along VisibleRange without clamping. For a range of
            // 10 to 30, value 15 gives 0.25, or 0.75 on an inverse axis, while values outside the
            // range give results below 0 or above 1. A missing renderer or a zero-width range
            // gives 0.
            double result = (value - range.Start) / range.Delta;
            return axis.Axis != null && axis.Axis.IsAxisInverse ? 1 - result : result;
        }

        /// <summary>The pixel location of a data value (x, y) of a series, on transposed axes for bars.</summary>
        public static Chart3DInternalLocation Transform3DToVisible(Chart3DSeriesRenderer series, double x, double y, SfChart3D chart)
        {
            // A missing series or axis renderer yields a default location.
            if (series?.XAxisRenderer == null || series.YAxisRenderer == null)
            {
                return new Chart3DInternalLocation();
            }
            Chart3DAxisRenderer xAxis = series.XAxisRenderer;
            Chart3DAxisRenderer yAxis = series.YAxisRenderer;
            // On a logarithmic y axis, y is replaced by its logarithm before mapping, so 100 on
            // base 10 maps as 2. A y of zero or below is read as 1, giving 0. x is never
            // converted.
            if (yAxis.Axis?.ValueType == ValueType.Logarithmic)
            {
                y = LogBase(y > 0 ? y : 1, yAxis.Axis.LogBase);
            }
            double xValue = ValueToCoefficient3D(x, xAxis);
            double yValue = ValueToCoefficient3D(y, yAxis);
            // With inverted axes, the y fraction runs horizontally across the y axis rect, and the
            // x fraction runs vertically up the x axis rect.
            if (chart != null && chart.RequireInvertedAxis)
            {
                // 1 - xValue is needed because SVG y grows downward, so larger x values are drawn
                // higher.
                return new Chart3DInternalLocation { X = yAxis.Rect.X + (yValue * yAxis.Rect.Width), Y = xAxis.Rect.Y + ((1 - xValue) * xAxis.Rect.Height) };
            }
            // For an x axis rect at X 50 with width 400 and xValue 0.25, X is 150. For a y axis
            // rect at Y 20 with height 300 and yValue 0.5, Y is 20 + 0.5 × 300 = 170.
            return new Chart3DInternalLocation { X = xAxis.Rect.X + (xValue * xAxis.Rect.Width), Y = yAxis.Rect.Y + ((1 - yValue) * yAxis.Rect.Height) };
        }

        public static object GetObjectValue(JsonElement element)
        {
            // Numbers always come back as double. A string that parses as a date comes back as
            // DateTime, not as text. Arrays, objects and Undefined come back as their JSON text.
            return element.ValueKind switch
            {
                JsonValueKind.Number => element.GetDouble(),
                JsonValueKind.String => element.TryGetDateTime(out DateTime date) ? date : element.GetString(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Null => null,
                _ => element.ToString(),
            };
        }

        public static string GetDynamicStringValue(DynamicObject source, string name)
        {
            // The value is turned into text with invariant culture, so numbers use '.' decimals.
            return Convert.ToString(Syncfusion.Blazor.Internal.ReflectionExtension.GetValueFromDynamicObject(source, name, false), Culture) ?? string.Empty;
        }

        /// <summary>Replaces ~code~ and ^code^ markers by the character with that code.</summary>
        public static string GetUniCode(string text, string pattern, Regex regex)
        {
            // Each match has its surrounding ~ and ^ characters trimmed and is parsed as a decimal
            // code, so "~65~" becomes 'A'. Non-digit content left inside a match makes int.Parse
            // throw FormatException.
            return Regex.Replace(text ?? string.Empty, pattern, match => ((char)int.Parse(match.Value.Trim('~', '^'), Culture)).ToString());
        }

        public static string Get3DFontStyle(Chart3DFontSettings font)
        {
            ChartFontOptions options = font?.GetChartFontOptions() ?? new ChartFontOptions();
            // This builds an inline CSS declaration list. A null option leaves its property empty,
            // for example "color:;".
            return "font-size:" + options.Size + ";font-style:" + options.FontStyle + ";font-weight:" + options.FontWeight + ";font-family:" + options.FontFamily + ";color:" + options.Color + ";";
        }

        /// <summary>
        /// A non-empty colour wins over the theme colour, and a null theme colour gives an empty
        /// string.
        /// </summary>
        public static string FindThemeColor(string color, string themeColor) => !string.IsNullOrEmpty(color) ? color : themeColor ?? string.Empty;

        public static bool CheckColorFormat(string color)
        {
            // Only a '#' prefix or an "rgb" prefix, which includes "rgba", counts. Names such as
            // "red" do not.
            return !string.IsNullOrEmpty(color) && (color.StartsWith('#') || color.StartsWith("rgb", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The hex code of a named colour (kept in <paramref name="colors"/>); other colours are returned as they are.</summary>
        public static string ColorNameToHex(string color, Dictionary<string, string> colors)
        {
            // An empty colour, or one already in hex or rgb form, is returned unchanged, with null
            // becoming "".
            if (string.IsNullOrEmpty(color) || CheckColorFormat(color))
            {
                return color ?? string.Empty;
            }
            // The caller's dictionary acts as a cache that persists across calls.
            if (colors != null && colors.TryGetValue(color, out string known))
            {
                return known;
            }
            // An unknown name yields a colour that is not a known colour and has zero alpha, so
            // the name is returned unchanged. "red" becomes "#FF0000".
            System.Drawing.Color named = System.Drawing.Color.FromName(color);
            string hex = named.IsKnownColor || named.A > 0 ? "#" + named.R.ToString("X2", Culture) + named.G.ToString("X2", Culture) + named.B.ToString("X2", Culture) : color;
            // Misses are cached too, mapping the name to itself. TryAdd keeps the first entry
            // stored for a name.
            colors?.TryAdd(color, hex);
            return hex;
        }

        public static Chart3DColorValue HexToValue(string color)
        {
            color ??= string.Empty;
            if (color.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                // Every number in the string is taken in order. Missing channels read as 0, and
                // alpha is 1 unless a fourth number is present, so "rgba(10,20,30,0.5)" gives 10,
                // 20, 30 and 0.5.
                double[] parts = Regex.Matches(color, "[0-9.]+").Select(m => double.Parse(m.Value, Culture)).ToArray();
                return new Chart3DColorValue { Red = parts.ElementAtOrDefault(0), Green = parts.ElementAtOrDefault(1), Blue = parts.ElementAtOrDefault(2), Alpha = parts.Length > 3 ? parts[3] : 1 };
            }
            string hex = color.TrimStart('#');
            if (hex.Length == 3)
            {
                // Three-digit shorthand is expanded by doubling each digit: "abc" becomes
                // "aabbcc".
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            // Only the first six hex digits are read, so an eight-digit colour's alpha pair is
            // ignored. Short or non-hex input gives black with alpha 1.
            if (hex.Length < 6 || !int.TryParse(hex.Substring(0, 6), NumberStyles.HexNumber, Culture, out int value))
            {
                return new Chart3DColorValue();
            }
            // "#3366FF" parses to 0x3366FF, which splits into 51, 102 and 255.
            return new Chart3DColorValue { Red = (value >> 16) & 255, Green = (value >> 8) & 255, Blue = value & 255 };
        }

        private static string Shade(string color, double factor)
        {
            // Named colours are not shaded and come back as given.
            if (!CheckColorFormat(color))
            {
                return color;
            }
            Chart3DColorValue value = HexToValue(color);
            // Each channel is scaled and rounded, and alpha is kept. Math.Round sends midpoints to
            // even, so "#3366FF" at 0.9 gives 45.9, 91.8 and 229.5, which become
            // "rgba(46,92,230,1)".
            return "rgba(" + Math.Round(value.Red * factor).ToString(Culture) + "," + Math.Round(value.Green * factor).ToString(Culture) + "," + Math.Round(value.Blue * factor).ToString(Culture) + "," + value.Alpha.ToString(Culture) + ")";
        }

        /// <summary>The colour of a face lit from the side (darker).</summary>
        public static string ApplyXLight(string color) => Shade(color, 0.7);

        /// <summary>The colour of a face lit from the top or front (slightly darker).</summary>
        public static string ApplyZLight(string color) => Shade(color, 0.9);

        /// <summary>The legend symbol for a series type or legend shape, or a paging arrow, at a location.</summary>
        public static SymbolOptions CalculateShapes(Chart3DEventLocation location, Size size, string shape, string url, PathOptions option)
        {
            double x = location.X;
            double y = location.Y;
            // x and y are the symbol's centre, and w and h are half its width and height, so every
            // shape spans the given size around that centre.
            double w = size.Width / 2;
            double h = size.Height / 2;
            // Path is the default shape, and only Circle and Image replace it. Path shapes write
            // their Direction into the caller's option object, changing it in place.
            var symbol = new SymbolOptions { ShapeName = ShapeName.Path, PathOption = option };
            string F(double value) => value.ToString(Culture);
            switch (shape)
            {
                case "Circle":
                    symbol.ShapeName = ShapeName.Circle;
                    // The ellipse radii are the half sizes, so the circle fills the symbol box.
                    symbol.EllipseOption = new EllipseOptions { Id = option.Id, Cx = x, Cy = y, Rx = w, Ry = h, Fill = option.Fill, Stroke = option.Stroke, StrokeWidth = option.StrokeWidth, Opacity = option.Opacity };
                    break;
                case "Triangle":
                case "UpArrow":
                    // The apex sits at the top centre and the base runs along the bottom edge of
                    // the box.
                    option.Direction = "M " + F(x - w) + " " + F(y + h) + " L " + F(x) + " " + F(y - h) + " L " + F(x + w) + " " + F(y + h) + " Z";
                    break;
                case "InvertedTriangle":
                case "DownArrow":
                    option.Direction = "M " + F(x - w) + " " + F(y - h) + " L " + F(x) + " " + F(y + h) + " L " + F(x + w) + " " + F(y - h) + " Z";
                    break;
                case "LeftArrow":
                    // The tip points left at (x - w, y), and the open side faces right.
                    option.Direction = "M " + F(x + w) + " " + F(y - h) + " L " + F(x - w) + " " + F(y) + " L " + F(x + w) + " " + F(y + h) + " Z";
                    break;
                case "RightArrow":
                    option.Direction = "M " + F(x - w) + " " + F(y - h) + " L " + F(x + w) + " " + F(y) + " L " + F(x - w) + " " + F(y + h) + " Z";
                    break;
                case "Diamond":
                    option.Direction = "M " + F(x - w) + " " + F(y) + " L " + F(x) + " " + F(y - h) + " L " + F(x + w) + " " + F(y) + " L " + F(x) + " " + F(y + h) + " Z";
                    break;
                case "Pentagon":
                    var sb = new StringBuilder();
                    for (int i = 0; i < 5; i++)
                    {
                        // The vertices are 72° apart, starting at -90°, so the first lies straight
                        // above the centre at y - h.
                        double angle = (i * 72 - 90) * Math.PI / 180;
                        sb.Append(i == 0 ? "M " : " L ").Append(F(x + (w * Math.Cos(angle)))).Append(' ').Append(F(y + (h * Math.Sin(angle))));
                    }
                    option.Direction = sb.Append(" Z").ToString();
                    break;
                case "HorizontalLine":
                    // Line symbols are open paths without Z, so they draw a stroke with no closing
                    // edge.
                    option.Direction = "M " + F(x - w) + " " + F(y) + " L " + F(x + w) + " " + F(y);
                    break;
                case "VerticalLine":
                    option.Direction = "M " + F(x) + " " + F(y - h) + " L " + F(x) + " " + F(y + h);
                    break;
                case "Cross":
                    // The second M starts a separate subpath, so the two strokes are not joined.
                    option.Direction = "M " + F(x - w) + " " + F(y) + " L " + F(x + w) + " " + F(y) + " M " + F(x) + " " + F(y - h) + " L " + F(x) + " " + F(y + h);
                    break;
                case "Image":
                    symbol.ShapeName = ShapeName.Image;
                    // The image's top-left corner is the centre minus the half sizes.
                    symbol.ImageOption = new ImageOptions { Id = option.Id, X = x - w, Y = y - h, Width = size.Width, Height = size.Height, Href = url };
                    break;
                case "Bar":
                case "StackingBar":
                case "StackingBar100":
                    // A bar uses the full width and half the height: a 10×10 symbol at (50,50)
                    // spans 45 to 55 horizontally and 47.5 to 52.5 vertically.
                    option.Direction = "M " + F(x - w) + " " + F(y - (h / 2)) + " L " + F(x + w) + " " + F(y - (h / 2)) + " L " + F(x + w) + " " + F(y + (h / 2)) + " L " + F(x - w) + " " + F(y + (h / 2)) + " Z";
                    break;
                case "Column":
                case "StackingColumn":
                case "StackingColumn100":
                    // A column uses half the width and the full height, the transpose of the bar
                    // shape.
                    option.Direction = "M " + F(x - (w / 2)) + " " + F(y - h) + " L " + F(x + (w / 2)) + " " + F(y - h) + " L " + F(x + (w / 2)) + " " + F(y + h) + " L " + F(x - (w / 2)) + " " + F(y + h) + " Z";
                    break;
                default:
                    // Any shape not matched above, null included, becomes a full-size rectangle.
                    option.Direction = "M " + F(x - w) + " " + F(y - h) + " L " + F(x + w) + " " + F(y - h) + " L " + F(x + w) + " " + F(y + h) + " L " + F(x - w) + " " + F(y + h) + " Z";
                    break;
            }
            return symbol;
        }

        /// <summary>
        /// Each palette holds ten colours. GetSeriesColor returns these static arrays themselves,
        /// not copies.
        /// </summary>
        private static readonly string[] DefaultPalette = { "#00bdae", "#404041", "#357cd2", "#e56590", "#f8b883", "#70ad47", "#dd8abd", "#7f84e8", "#7bb4eb", "#ea7a57" };

        private static readonly string[] FluentPalette = { "#6200EE", "#09AF74", "#0076E5", "#CB3587", "#E7910F", "#0364DE", "#66CD15", "#F3A93C", "#107C10", "#C19C00" };

        private static readonly string[] BootstrapPalette = { "#a16ee5", "#f7ce69", "#55a5c2", "#7ddf1e", "#ff6ea6", "#7953ac", "#b99b4f", "#407c92", "#5ea716", "#b91c52" };

        private static readonly string[] TailwindPalette = { "#5A61F6", "#65A30D", "#334155", "#14B8A6", "#8B5CF6", "#0369A1", "#F97316", "#9333EA", "#F59E0B", "#15803D" };

        private static readonly string[] DarkPalette = { "#8AB113", "#2A72D5", "#43B786", "#584EC6", "#E85F9C", "#6E7A89", "#EA6266", "#EBA844", "#26BC7A", "#BC4870" };

        public static string[] GetSeriesColor(string theme)
        {
            theme ??= string.Empty;
            // The dark check runs first, so any theme whose name contains "Dark" or "HighContrast"
            // gets the dark palette regardless of its prefix.
            if (theme.Contains("Dark", StringComparison.OrdinalIgnoreCase) || theme.Contains("HighContrast", StringComparison.OrdinalIgnoreCase))
            {
                return DarkPalette;
            }
            if (theme.StartsWith("Fluent", StringComparison.OrdinalIgnoreCase) || theme.StartsWith("Material3", StringComparison.OrdinalIgnoreCase))
            {
                return FluentPalette;
            }
            if (theme.StartsWith("Bootstrap", StringComparison.OrdinalIgnoreCase))
            {
                return BootstrapPalette;
            }
            // An empty or unrecognised theme gets the default palette.
            return theme.StartsWith("Tailwind", StringComparison.OrdinalIgnoreCase) ? TailwindPalette : DefaultPalette;
        }

        public static string[] Get3DSeriesColor(string theme) => GetSeriesColor(theme);

        /// <summary>The colours and fonts of a theme (light and dark families).</summary>
        public static Chart3DThemeStyle GetChart3DThemeStyle(string theme)
        {
            theme ??= string.Empty;
            // Any name containing "Dark" counts as dark. High-contrast themes count only when the
            // name equals one of the two exact names, compared without regard to case.
            bool dark = theme.Contains("Dark", StringComparison.OrdinalIgnoreCase) || theme.Equals("HighContrast", StringComparison.OrdinalIgnoreCase) || theme.Equals("Fluent2HighContrast", StringComparison.OrdinalIgnoreCase);
            // The font family is chosen by name prefix. Any other theme keeps the class default
            // family.
            string family = theme.StartsWith("Material", StringComparison.OrdinalIgnoreCase) ? "Roboto" : theme.StartsWith("Tailwind", StringComparison.OrdinalIgnoreCase) ? "Inter" : theme.StartsWith("Bootstrap", StringComparison.OrdinalIgnoreCase) ? "Helvetica" : "Segoe UI";
            // A new style object is built on every call, so a caller can change its copy without
            // affecting other charts.
            return dark
                ? new Chart3DThemeStyle
                {
                    AxisLabel = "#DADADA", AxisTitle = "#FFFFFF", AxisLine = "#6F6C6C", MajorGridLine = "#414040", MinorGridLine = "#514F4F", MajorTickLine = "#414040", MinorTickLine = "#4A4848",
                    ChartTitle = "#FFFFFF", ChartSubTitle = "#DADADA", LegendLabel = "#DADADA", LegendTitle = "#FFFFFF", Background = "transparent", BackWall = "#3B3B3B", LeftWall = "#474747",
                    TooltipFill = "#F4F4F4", TooltipText = "#333232", TabColor = "#FFFFFF", AxisLabelFontFamily = family, AxisTitleFontFamily = family,
                }
                : new Chart3DThemeStyle
                {
                    AxisLabel = "#686868", AxisTitle = "#424242", AxisLine = "#B5B5B5", MajorGridLine = "#DBDBDB", MinorGridLine = "#EAEAEA", MajorTickLine = "#B5B5B5", MinorTickLine = "#D6D6D6",
                    ChartTitle = "#424242", ChartSubTitle = "#686868", LegendLabel = "#353535", LegendTitle = "#242424", Background = "#FFFFFF", BackWall = "#E4E4E4", LeftWall = "#D0D0D0",
                    TooltipFill = "#000816", TooltipText = "#DBDBDB", TabColor = "#000000", AxisLabelFontFamily = family, AxisTitleFontFamily = family,
                };
        }
    }
}
