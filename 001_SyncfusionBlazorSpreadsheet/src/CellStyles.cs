using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the CellStyles class.
    /// </summary>
    public class CellStyles
    {
        /// <summary>
        /// Gets or sets the CellStylesHTMLstring value.
        /// </summary>
        [JsonPropertyName("htmlstring")]
        public string HTMLString { get; set; }
    }
}
