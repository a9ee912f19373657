using System.Text.Json.Serialization;
using Syncfusion.Pivot.Engine;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Defines the value sorting settings in the Pivot Table. 
    /// </summary>
    public class ValueSortSettings
    {
        /// <summary>
        /// Gets or sets the columnIndex.
        /// </summary>
        [JsonPropertyName("columnIndex")]
        public int? ColumnIndex { get; set; }

        /// <summary>
        /// Gets or sets the headerDelimiter.
        /// </summary>
        [JsonPropertyName("headerDelimiter")]
        public string? HeaderDelimiter { get; set; }

        /// <summary>
        /// Gets or sets the headerText.
        /// </summary>
        [JsonPropertyName("headerText")]
        public string? HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the measure.
        /// </summary>
        [JsonPropertyName("measure")]
        public string? Measure { get; set; }

        /// <summary>
        /// Gets or sets the sortOrder.
        /// </summary>
        [JsonPropertyName("sortOrder")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Sorting SortOrder { get; set; }
    }
}
