using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the CopiedInfo class.
    /// </summary>
    public class CopiedInfo
    {
        /// <summary>
        /// Gets or sets the range.
        /// </summary>
        [JsonPropertyName("range")]
        public string Range { get; set; }
    }
}
