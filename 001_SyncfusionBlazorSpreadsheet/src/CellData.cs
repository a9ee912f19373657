using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Cell value and style metadata used to update Spreadsheet cell content.
    /// </summary>
    public class CellData
    {
        /// <summary>
        /// Gets the cell value.
        /// </summary>
        [JsonPropertyName("value")]
        public object? Value { get; init; }

        /// <summary>
        /// Gets the cell formula.
        /// </summary>
        [JsonPropertyName("formula")]
        public string? Formula { get; init; }

        /// <summary>
        /// Gets the hyperlink target.
        /// </summary>
        [JsonPropertyName("hyperlink")]
        public string? Hyperlink { get; init; }

        /// <summary>
        /// Gets or sets a value indicating whether text wrapping is applied to the cell.
        /// </summary>
        [JsonPropertyName("wraptext")]
        public bool Wraptext { get; init; }

        /// <summary>
        /// Gets or sets a value indicating whether the cell is locked.
        /// </summary>
        [JsonPropertyName("isLocked")]
        public bool isLocked { get; init; } = true;

        /// <summary>
        /// Gets the text currently displayed in the cell.
        /// </summary>
        [JsonPropertyName("displayText")]
        public string? DisplayText { get; init; }

        /// <summary>
        /// Gets the number format applied to the cell.
        /// </summary>
        [JsonPropertyName("format")]
        public string? Format { get; init; }

        /// <summary>
        /// Gets the style applied to the cell.
        /// </summary>
        [JsonPropertyName("style")]
        public CellStyle? Style { get; init; }
    }
}
