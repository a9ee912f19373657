using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the formatting options of the cell.
    /// </summary>
    public class CellFormat
    {
        /// <summary>
        /// Gets or sets the background color for the cell.
        /// </summary>
        [JsonPropertyName("backgroundColor")]
        public string? BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the text color for the cell.
        /// </summary>
        [JsonPropertyName("color")]
        public string? Color { get; set; }

        /// <summary>
        /// Gets or sets the size of the font in the cell.
        /// </summary>
        [JsonPropertyName("fontSize")]
        public string? FontSize { get; set; }

        /// <summary>
        /// Gets or sets the font style of the cell.
        /// </summary>
        [JsonPropertyName("fontStyle")]
        public FontStyle? FontStyle { get; set; }

        /// <summary>
        /// Gets or sets the font weight of the cell.
        /// </summary>
        [JsonPropertyName("fontWeight")]
        public FontWeight? FontWeight { get; set; }

        /// <summary>
        /// Gets or sets the text alignment of the cell.
        /// </summary>
        [JsonPropertyName("textAlign")]
        public TextAlign? TextAlign { get; set; }

        /// <summary>
        /// Gets or sets the text decoration of the cell.
        /// </summary>
        [JsonPropertyName("textDecoration")]
        public TextDecoration? TextDecoration { get; set; }

        /// <summary>
        /// Gets or sets the vertical alignment of the cell.
        /// </summary>
        [JsonPropertyName("verticalAlign")]
        public VerticalAlign? VerticalAlign { get; set; }

        /// <summary>
        /// Gets or sets the font family of the cell.
        /// </summary>
        [JsonPropertyName("fontFamily")]
        public FontFamily? FontFamily { get; set; }
    }
}
