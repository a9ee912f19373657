using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Defines cell formatting properties such as fonts, colors, alignment, and cell borders
    /// that are used when creating, updating, or retrieving Spreadsheet cell data. All
    /// values map directly to CSS properties for styling cells.
    /// </summary>
    public class CellStyle
    {
        /// <summary>
        /// Gets the font family name used to render the cell text.
        /// </summary>
        [JsonPropertyName("fontFamily")]
        public string? FontFamily { get; init; }

        /// <summary>
        /// Gets the font size of the cell text.
        /// </summary>
        [JsonPropertyName("fontSize")]
        public string? FontSize { get; init; }

        /// <summary>
        /// Gets the font weight such as normal or bold.
        /// </summary>
        [JsonPropertyName("fontWeight")]
        public string? FontWeight { get; init; }

        /// <summary>
        /// Gets the font style such as normal or italic.
        /// </summary>
        [JsonPropertyName("fontStyle")]
        public string? FontStyle { get; init; }

        /// <summary>
        /// Gets the text color of the cell.
        /// </summary>
        [JsonPropertyName("color")]
        public string? Color { get; init; }

        /// <summary>
        /// Gets the background fill color of the cell.
        /// </summary>
        [JsonPropertyName("backgroundColor")]
        public string? BackgroundColor { get; init; }

        /// <summary>
        /// Gets the text decoration type such as underline or none.
        /// </summary>
        [JsonPropertyName("textDecoration")]
        public string? TextDecoration { get; init; }

        /// <summary>
        /// Gets the horizontal text alignment for the cell.
        /// </summary>
        [JsonPropertyName("textAlign")]
        public string? TextAlign { get; init; }

        /// <summary>
        /// Gets the vertical text alignment for the cell.
        /// </summary>
        [JsonPropertyName("verticalAlign")]
        public string? VerticalAlign { get; init; }

        /// <summary>
        /// Gets the top border style for the cell.
        /// </summary>
        [JsonPropertyName("borderTop")]
        public string? BorderTop { get; init; }

        /// <summary>
        /// Gets the bottom border style for the cell.
        /// </summary>
        [JsonPropertyName("borderBottom")]
        public string? BorderBottom { get; init; }

        /// <summary>
        /// Gets the left border style for the cell.
        /// </summary>
        [JsonPropertyName("borderLeft")]
        public string? BorderLeft { get; init; }

        /// <summary>
        /// Gets the right border style for the cell.
        /// </summary>
        [JsonPropertyName("borderRight")]
        public string? BorderRight { get; init; }
    }
}
