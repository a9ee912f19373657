using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Provides the filter options.
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        [JsonPropertyName("condition")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Operators Condition { get; set; }

        /// <summary>
        /// Gets or sets the Items.
        /// </summary>
        [JsonPropertyName("items")] 
        public string[] Items { get; set; }

        /// <summary>
        /// Gets or sets the levelCount.
        /// </summary>
        [JsonPropertyName("levelCount")] 
        public int LevelCount { get; set; }

        /// <summary>
        /// Gets or sets the Measure.
        /// </summary>
        [JsonPropertyName("measure")] 
        public string Measure { get; set; }

        /// <summary>
        /// Gets or sets the FieldName.
        /// </summary>
        [JsonPropertyName("name")] 
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the SelectedField.
        /// </summary>
        [JsonPropertyName("selectedField")] 
        public string SelectedField { get; set; }

        /// <summary>
        /// Gets or sets the ShowDateFilter.
        /// </summary>
        [JsonPropertyName("showDateFilter")] 
        public bool ShowDateFilter { get; set; }

        /// <summary>
        /// Gets or sets the ShowLabelFilter.
        /// </summary>
        [JsonPropertyName("showLabelFilter")] 
        public bool ShowLabelFilter { get; set; }

        /// <summary>
        /// Gets or sets the ShowNumberFilter.
        /// </summary>
        [JsonPropertyName("showNumberFilter")] 
        public bool ShowNumberFilter { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        [JsonPropertyName("type")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public FilterType Type { get; set; }

        /// <summary>
        /// Gets or sets the Value1.
        /// </summary>
        [JsonPropertyName("value1")] 
        public string Value1 { get; set; }

        /// <summary>
        /// Gets or sets the Value2.
        /// </summary>
        [JsonPropertyName("value2")] 
        public string Value2 { get; set; }
    }
}
