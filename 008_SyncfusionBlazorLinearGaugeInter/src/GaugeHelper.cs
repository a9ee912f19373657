/*
 * The gauge's helper; the range renderer names it LinearGaugeHelper, and it is this one class.
 * Static members map an axis value to a fraction of the axis line (ValueToCoefficient), decide
 * whether a pointer value or a range lies inside the visible range (WithinRange), give the colours
 * and fonts of a theme (GetTheme, GetRangePalette) and the colour of the range holding a value
 * (GetRangeColor). Instance members measure text on the server from a per-character width table,
 * with no browser (CalculateTextWidth, TrimText), format numbers (TextFormatter) and build the
 * drawing options of a marker pointer for each marker shape (CalculateShapes).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the helper methods of the linear gauge.
    /// </summary>
    internal sealed class GaugeHelper
    {
        /// <summary>
        /// The font size used when a font gives none, in pixels.
        /// </summary>
        private const double DefaultFontSize = 12;

        /// <summary>
        /// Formats path numbers with a dot whatever the server culture.
        /// </summary>
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Range colours for light themes, cycled by range index.
        /// </summary>
        private static readonly string[] LightPalette = { "#2E86DE", "#10AC84", "#F39C12", "#EE5253", "#8E44AD", "#16A085", "#D35400", "#7F8C8D" };

        /// <summary>
        /// Range colours for dark themes, cycled by range index.
        /// </summary>
        private static readonly string[] DarkPalette = { "#54A0FF", "#1DD1A1", "#FECA57", "#FF6B6B", "#C56CF0", "#48DBFB", "#FF9F43", "#C8D6E5" };

        /// <summary>
        /// Widths of characters in a sans-serif font, in em; other characters take 0.6.
        /// </summary>
        private static readonly Dictionary<char, double> CharWidths = BuildCharWidths();

        /// <summary>
        /// Anchors passed to ContainerRenderer.GetBox for range shapes. GetBox only treats
        /// Point.Bar specially, and neither anchor is a bar.
        /// </summary>
        internal static class Point
        {
            /// <summary>Anchored at the centre of the box.</summary>
            internal const LinearGauge.Point Center = LinearGauge.Point.Marker;

            /// <summary>Anchored at the left edge of the box.</summary>
            internal const LinearGauge.Point Left = LinearGauge.Point.Marker;
        }

        /// <summary>
        /// Maps a value to its fraction of the axis line, measured from the line's top or left
        /// edge. A vertical axis has its minimum at the bottom (fraction 1) and a horizontal one at
        /// the left (fraction 0); an inversed axis swaps the ends, except in a thermometer, whose
        /// bulb always holds the minimum.
        /// </summary>
        /// <param name="value">The axis value.</param>
        /// <param name="axis">The axis.</param>
        /// <param name="orientation">The gauge orientation.</param>
        /// <param name="range">The visible range of the axis.</param>
        /// <param name="containerType">The container type.</param>
        /// <returns>The fraction of the line.</returns>
        internal static double ValueToCoefficient(double value, LinearGaugeAxis axis, Orientation orientation, VisibleRange range, ContainerType containerType)
        {
            double fraction = range == null || range.Delta == 0 ? 0 : (value - range.Min) / range.Delta;
            bool inversed = axis != null && axis.IsInversed && containerType != ContainerType.Thermometer;
            if (orientation == Orientation.Vertical)
            {
                return inversed ? fraction : 1 - fraction;
            }

            return inversed ? 1 - fraction : fraction;
        }

        /// <summary>
        /// Checks a pointer value or a range against the visible range. For the type "pointer"
        /// the value must lie between min and max; for any other type start and end must both lie
        /// between them, in either order.
        /// </summary>
        /// <param name="value">The pointer value.</param>
        /// <param name="start">The range start.</param>
        /// <param name="end">The range end.</param>
        /// <param name="max">The visible maximum.</param>
        /// <param name="min">The visible minimum.</param>
        /// <param name="type">"pointer" or "Range".</param>
        /// <returns>True when inside.</returns>
        internal static bool WithinRange(double value, double start, double end, double max, double min, string type)
        {
            if (string.Equals(type, "pointer", StringComparison.OrdinalIgnoreCase))
            {
                return value >= min && value <= max;
            }

            return start >= min && start <= max && end >= min && end <= max;
        }

        /// <summary>
        /// Gets the range colours of a theme.
        /// </summary>
        /// <param name="theme">The theme.</param>
        /// <returns>The palette.</returns>
        internal static string[] GetRangePalette(Theme theme)
        {
            return IsDark(theme) ? DarkPalette : LightPalette;
        }

        /// <summary>
        /// Gets the colours and fonts of a theme.
        /// </summary>
        /// <param name="theme">The theme.</param>
        /// <returns>The theme style.</returns>
        internal static ThemeStyle GetTheme(Theme theme)
        {
            bool dark = IsDark(theme);
            bool highContrast = theme.ToString().StartsWith("HighContrast", StringComparison.Ordinal);
            return new ThemeStyle
            {
                BackgroundColor = dark ? "#212121" : "#FFFFFF",
                TitleFontColor = highContrast ? (dark ? "#FFFFFF" : "#000000") : dark ? "#E0E0E0" : "#424242",
                TitleFontSize = "15px",
                TitleFontStyle = "normal",
                TitleFontWeight = "500",
                TooltipFillColor = dark ? "#F5F5F5" : "#363F4C",
                TooltipFontColor = dark ? "#212121" : "#FFFFFF",
                TooltipFontSize = "13px",
                TooltipBorderColor = string.Empty,
                TooltipBorderWidth = 0,
                LabelColor = highContrast ? (dark ? "#FFFFFF" : "#000000") : dark ? "#BDBDBD" : "#686868",
                LineColor = dark ? "#757575" : "#9E9E9E",
                MajorTickColor = dark ? "#757575" : "#9E9E9E",
                MinorTickColor = dark ? "#757575" : "#9E9E9E",
                PointerColor = dark ? "#BDBDBD" : "#616161",
                ContainerBackground = dark ? "#424242" : "#E0E0E0",
                ContainerBorderColor = dark ? "#616161" : "#BDBDBD",
                FontFamily = "Roboto, 'Segoe UI', sans-serif",
                FontSize = "12px",
                FontWeight = "normal",
                FontStyle = "normal",
            };
        }

        /// <summary>
        /// Gets the colour of the first range whose start and end hold the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="ranges">The ranges of the axis.</param>
        /// <returns>The colour, or an empty string when no coloured range holds the value.</returns>
        internal static string GetRangeColor(double value, List<LinearGaugeRange>? ranges)
        {
            for (int i = 0; i < (ranges?.Count ?? 0); i++)
            {
                LinearGaugeRange range = ranges![i];
                if (value >= Math.Min(range.Start, range.End) && value <= Math.Max(range.Start, range.End) && !string.IsNullOrEmpty(range.Color))
                {
                    return range.Color;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Measures a text with a font without the browser.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font; null takes 12px normal.</param>
        /// <returns>The width and height of the text.</returns>
        internal Size CalculateTextWidth(string? text, LinearGaugeFontSettings? font)
        {
            double fontSize = ParseFontSize(font?.Size);
            double width = 0;
            foreach (char character in text ?? string.Empty)
            {
                width += CharWidths.TryGetValue(character, out double charWidth) ? charWidth : 0.6;
            }

            string weight = font?.FontWeight ?? string.Empty;
            bool bold = weight.Equals("bold", StringComparison.OrdinalIgnoreCase) || weight.Equals("bolder", StringComparison.OrdinalIgnoreCase) || (int.TryParse(weight, NumberStyles.Integer, Culture, out int numericWeight) && numericWeight >= 600);
            return new Size { Width = width * fontSize * (bold ? 1.08 : 1), Height = string.IsNullOrEmpty(text) ? 0 : fontSize };
        }

        /// <summary>
        /// Shortens a text with "..." until it fits a width.
        /// </summary>
        /// <param name="maxWidth">The width available.</param>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <returns>The text, shortened when it does not fit.</returns>
        internal string TrimText(double maxWidth, string text, LinearGaugeFontSettings? font)
        {
            if (string.IsNullOrEmpty(text) || this.CalculateTextWidth(text, font).Width <= maxWidth)
            {
                return text;
            }

            for (int length = text.Length - 1; length > 0; length--)
            {
                string trimmed = text.Substring(0, length) + "...";
                if (this.CalculateTextWidth(trimmed, font).Width <= maxWidth)
                {
                    return trimmed;
                }
            }

            return "...";
        }

        /// <summary>
        /// Formats a number: a format with "{value}" gets the number in its place, any other
        /// format is a numeric format; without a format the text is returned, or the plain number
        /// when the text is empty.
        /// </summary>
        /// <param name="text">The text to return when there is no format.</param>
        /// <param name="value">The number.</param>
        /// <param name="format">The format.</param>
        /// <returns>The formatted text.</returns>
        internal string TextFormatter(string text, double value, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return string.IsNullOrEmpty(text) ? value.ToString(Culture) : text;
            }

            return format.Contains("{value}", StringComparison.InvariantCulture)
                ? format.Replace("{value}", Intl.GetNumericFormat(value, string.Empty, null, null), StringComparison.InvariantCulture)
                : Intl.GetNumericFormat(value, format, null, null);
        }

        /// <summary>
        /// Builds the drawing options of a marker pointer. The anchor (location X and Y) is where
        /// the pointer renderer placed the marker; across the axis the shape extends from it: a
        /// Triangle or Arrow to the left of (above) the anchor with its tip on it, an
        /// InvertedTriangle or InvertedArrow to the right of (below) it, and the other shapes to
        /// the right of (below) it, centred on the value along the axis.
        /// </summary>
        /// <returns>The drawing options; the caller sets the fill.</returns>
        internal RectOptions CalculateShapes(DomRect location, MarkerType shape, Size size, string imageUrl, Orientation orientation, LinearGaugeAxis axis, int axisIndex, LinearGaugePointer pointer, int pointerIndex, string id, string fontFamily)
        {
            bool vertical = orientation == Orientation.Vertical;
            double x = location.X;
            double y = location.Y;
            double width = size.Width;
            double height = size.Height;
            RectOptions options = new RectOptions
            {
                Id = id + "_AxisIndex_" + axisIndex.ToString(Culture) + "_MarkerPointer_" + pointerIndex.ToString(Culture),
                MarkType = shape,
                Opacity = pointer.Opacity,
                Stroke = pointer.Border?.Color ?? string.Empty,
                StrokeWidth = pointer.Border?.Width ?? 0,
                DashArray = pointer.Border?.DashArray ?? string.Empty,
                Width = width,
                Height = height,
                Type = default,
            };

            // The shape runs across the axis from "start" to "end" and along it from "low" to
            // "high", all in pixels.
            double along = vertical ? y : x;
            double low = along - ((vertical ? height : width) / 2);
            double high = along + ((vertical ? height : width) / 2);
            double thickness = vertical ? width : height;
            double cross = vertical ? x : y;
            switch (shape)
            {
                case MarkerType.Triangle:
                case MarkerType.InvertedTriangle:
                    double baseLine = shape == MarkerType.Triangle ? cross - thickness : cross + thickness;
                    options.Path = "M " + Pair(vertical, cross, along) + " L " + Pair(vertical, baseLine, low) + " L " + Pair(vertical, baseLine, high) + " Z";
                    break;
                case MarkerType.Arrow:
                case MarkerType.InvertedArrow:
                    double sign = shape == MarkerType.Arrow ? -1 : 1;
                    double head = cross + (sign * thickness / 2);
                    double tail = cross + (sign * thickness);
                    double quarter = (high - low) / 4;
                    options.Path = "M " + Pair(vertical, cross, along) + " L " + Pair(vertical, head, low) + " L " + Pair(vertical, head, along - quarter) + " L " + Pair(vertical, tail, along - quarter)
                        + " L " + Pair(vertical, tail, along + quarter) + " L " + Pair(vertical, head, along + quarter) + " L " + Pair(vertical, head, high) + " Z";
                    break;
                case MarkerType.Diamond:
                    double middle = cross + (thickness / 2);
                    options.Path = "M " + Pair(vertical, cross, along) + " L " + Pair(vertical, middle, low) + " L " + Pair(vertical, cross + thickness, along) + " L " + Pair(vertical, middle, high) + " Z";
                    break;
                case MarkerType.Circle:
                    options.Radius = Math.Min(width, height) / 2;
                    options.X = vertical ? cross + options.Radius : along;
                    options.Y = vertical ? along : cross + options.Radius;
                    break;
                case MarkerType.Text:
                    LinearGaugeMarkerTextStyle textStyle = pointer.TextStyle ?? new LinearGaugeMarkerTextStyle().UpdateMarkerTextStyle(fontFamily);
                    Size textSize = this.CalculateTextWidth(pointer.Text, textStyle);
                    options.Text = pointer.Text;
                    options.Width = textSize.Width;
                    options.Height = textSize.Height;
                    options.X = vertical ? cross : along;
                    options.Y = vertical ? along : cross + (textSize.Height / 2);
                    options.TextStyle = "font-size:" + (string.IsNullOrEmpty(textStyle.Size) ? DefaultFontSize.ToString(Culture) + "px" : textStyle.Size) + "; font-family:" + (string.IsNullOrEmpty(textStyle.FontFamily) ? fontFamily : textStyle.FontFamily)
                        + "; font-style:" + textStyle.FontStyle + "; font-weight:" + textStyle.FontWeight + "; opacity:" + textStyle.Opacity.ToString(Culture) + ";";
                    break;
                default:
                    // Rectangle and Image: a box whose top-left corner is given.
                    options.X = vertical ? cross : low;
                    options.Y = vertical ? low : cross;
                    options.ImageUrl = imageUrl;
                    break;
            }

            return options;
        }

        /// <summary>
        /// Writes a point given across and along the axis as "x y".
        /// </summary>
        private static string Pair(bool vertical, double cross, double along)
        {
            return vertical ? cross.ToString(Culture) + " " + along.ToString(Culture) : along.ToString(Culture) + " " + cross.ToString(Culture);
        }

        /// <summary>
        /// Tells whether a theme has a dark background.
        /// </summary>
        private static bool IsDark(Theme theme)
        {
            string name = theme.ToString();
            return name.Contains("Dark", StringComparison.Ordinal) || name == "HighContrast";
        }

        /// <summary>
        /// Reads a CSS font size in pixels: "14px" and "14" give 14, "1em" and "1rem" 16, "12pt"
        /// 16; empty or unreadable sizes give the default.
        /// </summary>
        private static double ParseFontSize(string? size)
        {
            if (string.IsNullOrWhiteSpace(size))
            {
                return DefaultFontSize;
            }

            string value = size.Trim().ToLowerInvariant();
            double factor = value.EndsWith("rem", StringComparison.Ordinal) || value.EndsWith("em", StringComparison.Ordinal) ? 16 : value.EndsWith("pt", StringComparison.Ordinal) ? 4.0 / 3 : 1;
            value = value.Replace("rem", string.Empty, StringComparison.Ordinal).Replace("em", string.Empty, StringComparison.Ordinal).Replace("pt", string.Empty, StringComparison.Ordinal).Replace("px", string.Empty, StringComparison.Ordinal);
            return double.TryParse(value, NumberStyles.Float, Culture, out double number) ? number * factor : DefaultFontSize;
        }

        /// <summary>
        /// Builds the character width table.
        /// </summary>
        private static Dictionary<char, double> BuildCharWidths()
        {
            Dictionary<char, double> widths = new Dictionary<char, double>();
            void Set(string characters, double width)
            {
                foreach (char character in characters)
                {
                    widths[character] = width;
                }
            }

            Set("abcdeghknopqsuvxyz", 0.53);
            Set("ABCDEFGHKLNOPQRSTUVXYZ", 0.67);
            Set("0123456789$#_", 0.56);
            Set("ijl|!.,:;'", 0.24);
            Set("ftI[]()/\\ ", 0.29);
            Set("r-\"", 0.34);
            Set("J", 0.5);
            Set("mM", 0.83);
            Set("wW", 0.78);
            Set("+=<>~^*", 0.58);
            Set("%@&", 0.89);
            return widths;
        }
    }
}
