using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the SheetCellStyle class.
    /// </summary>
    public class SheetCellStyle
    {
        /// <summary>
        /// Gets or sets the CellStyles value.
        /// </summary>
        [JsonPropertyName("cellstyles")]
        public CellStyles CellStyles { get; set; }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        [JsonPropertyName("value")]
        public string Value { get; set; }
    }
}
