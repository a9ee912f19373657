using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Provides the drilled item.
    /// </summary>
    public class DrilledItem
    {
        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        [JsonPropertyName("action")]
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the Axis.
        /// </summary>
        [JsonPropertyName("axis")]
        public string Axis { get; set; }

        /// <summary>
        /// Gets or sets the CurrentCell.
        /// </summary>
        [JsonPropertyName("currentCell")]
        public AxisSet CurrentCell { get; set; }

        /// <summary>
        /// Gets or sets the Delimiter.
        /// </summary>
        [JsonPropertyName("delimiter")]
        public string Delimiter { get; set; }

        /// <summary>
        /// Gets or sets the FieldName.
        /// </summary>
        [JsonPropertyName("fieldName")]
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the MemberName.
        /// </summary>
        [JsonPropertyName("memberName")]
        public string MemberName { get; set; }
    }
}
