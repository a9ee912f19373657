/*
 * Text measuring and wrapping for the diagram, and the parsing of px and % sizes. Character
 * widths come from the browser, measured at a 100px reference size for each font key
 * (weight_style_family) and stored in sizePerCharacter; a character not measured yet is taken as
 * 0.55 of the font size wide. Line height is 1.33 times the font size.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.Blazor.DataVizCommon;

namespace Syncfusion.Blazor.Sankey.Internal
{
    public interface ISankeyThemeTextStyle
    {
        string FontFamily { get; set; }

        string FontSize { get; set; }

        string FontStyle { get; set; }

        string FontWeight { get; set; }

        string FontColor { get; set; }
    }

    public class SankeyThemeTextStyle : ISankeyThemeTextStyle
    {
        public string FontFamily { get; set; } = string.Empty;

        public string FontSize { get; set; } = string.Empty;

        public string FontStyle { get; set; } = string.Empty;

        public string FontWeight { get; set; } = string.Empty;

        public string FontColor { get; set; } = string.Empty;
    }

    public static class SankeyHelper
    {
        private const double ReferenceSize = 100;

        private const double DefaultFontSize = 12;

        /// <summary>
        /// Measured character sizes, keyed by the character, an underscore and the font key.
        /// </summary>
        public static ConcurrentDictionary<string, CharSize> sizePerCharacter = new ConcurrentDictionary<string, CharSize>();

        /// <summary>
        /// The width and height of one line of text in the given font.
        /// </summary>
        public static (double Width, double Height) MeasureText(string text, ISankeyThemeTextStyle style)
        {
            double fontSize = ParseFontSize(style?.FontSize);
            string fontKey = $"{style?.FontWeight}_{style?.FontStyle}_{style?.FontFamily}";
            double width = 0;
            foreach (char character in text ?? string.Empty)
            {
                width += sizePerCharacter.TryGetValue($"{character}_{fontKey}", out CharSize size)
                    ? size.Width * fontSize / ReferenceSize
                    : (character == ' ' ? 0.3 : 0.55) * fontSize;
            }
            return (width, fontSize * 1.33);
        }

        /// <summary>
        /// Lays out a title inside the area: wrapped to its width, each line centred and placed
        /// one line height below the one before, starting at the top of the area.
        /// </summary>
        public static List<TextOptions> CalculateTextOptions(string text, ElementSize area, ISankeyThemeTextStyle style, string id)
        {
            var options = new List<TextOptions>();
            if (string.IsNullOrEmpty(text) || area == null)
            {
                return options;
            }
            double lineHeight = MeasureText(text, style).Height;
            List<string> lines = WrapText(text, area.Width, style);
            for (int i = 0; i < lines.Count; i++)
            {
                options.Add(new TextOptions
                {
                    Id = $"{id}_title_{area.Y.ToString(CultureInfo.InvariantCulture)}_{i}",
                    Text = lines[i],
                    X = (area.X + area.Width / 2).ToString(CultureInfo.InvariantCulture),
                    Y = (area.Y + lineHeight * (i + 0.75)).ToString(CultureInfo.InvariantCulture),
                    FontSize = style?.FontSize ?? string.Empty,
                    FontFamily = style?.FontFamily ?? string.Empty,
                    FontWeight = style?.FontWeight ?? string.Empty,
                    FontStyle = style?.FontStyle ?? string.Empty,
                    Fill = style?.FontColor ?? string.Empty,
                    TextAnchor = "middle"
                });
            }
            return options;
        }

        /// <summary>
        /// Breaks text into lines no wider than the width, at spaces; a single word wider than the
        /// width keeps a line of its own.
        /// </summary>
        public static List<string> WrapText(string text, double width, ISankeyThemeTextStyle style)
        {
            var lines = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return lines;
            }
            string current = string.Empty;
            foreach (string word in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string candidate = current.Length == 0 ? word : current + " " + word;
                if (current.Length > 0 && MeasureText(candidate, style).Width > width)
                {
                    lines.Add(current);
                    current = word;
                }
                else
                {
                    current = candidate;
                }
            }
            if (current.Length > 0)
            {
                lines.Add(current);
            }
            return lines;
        }

        /// <summary>
        /// True for a plain number or a number in px, false for a percentage or nothing.
        /// </summary>
        public static bool IsPixelValueSet(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Trim().EndsWith('%'))
            {
                return false;
            }
            return double.TryParse(TrimPx(value), NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// The number of a px or plain value; 0 when it is not a number.
        /// </summary>
        public static double ParsePixelValue(string value)
        {
            return double.TryParse(TrimPx(value), NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0;
        }

        /// <summary>
        /// The share of the total that a percentage names: "50%" of 600 is 300.
        /// </summary>
        public static double ConvertPercentageToPixels(string value, double total)
        {
            string number = (value ?? string.Empty).Trim().TrimEnd('%');
            return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out double percent) ? total * percent / 100 : 0;
        }

        /// <summary>
        /// A theme's text style at the given size and weight, in the family and colour of the
        /// theme's title.
        /// </summary>
        internal static SankeyThemeTextStyle ThemeFont(Theme theme, string fontSize, string fontWeight)
        {
            SankeyThemeTextStyle title = new SankeyTitleThemeService(theme).GetFontStyle;
            return new SankeyThemeTextStyle { FontSize = fontSize, FontFamily = title.FontFamily, FontWeight = fontWeight, FontColor = title.FontColor, FontStyle = title.FontStyle };
        }

        private static double ParseFontSize(string fontSize)
        {
            double size = ParsePixelValue(fontSize);
            return size > 0 ? size : DefaultFontSize;
        }

        private static string TrimPx(string value)
        {
            string trimmed = (value ?? string.Empty).Trim();
            return trimmed.EndsWith("px", StringComparison.OrdinalIgnoreCase) ? trimmed.Substring(0, trimmed.Length - 2) : trimmed;
        }
    }
}
