using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Provides the field item information.
    /// </summary>
    public class FieldItemInfo
    {
        /// <summary>
        /// Get or sets the axis.
        /// </summary>
        [JsonPropertyName("axis")]
        public string Axis { get; set; }

        /// <summary>
        /// Get or sets the field item.
        /// </summary>
        [JsonPropertyName("fieldItem")]
        public FieldOptions FieldItem { get; set; }

        /// <summary>
        /// Get or sets the field name.
        /// </summary>
        [JsonPropertyName("fieldName")]
        public string FieldName { get; set; }

        /// <summary>
        /// Get or sets the position.
        /// </summary>
        [JsonPropertyName("position")]
        public int Position { get; set; }
    }
}
