using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Represents the ConditionalFormatSettings.
    /// </summary>
    public class ConditionalFormatSettings
    {
        /// <summary>
        /// Gets or sets the ApplyGrandTotals.
        /// </summary>
        [JsonPropertyName("applyGrandTotals")] 
        public bool ApplyGrandTotals { get; set; }

        /// <summary>
        /// Gets or sets the Conditions.
        /// </summary>
        [JsonPropertyName("conditions")] 
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Condition Conditions { get; set; }

        /// <summary>
        /// Gets or sets the Label.
        /// </summary>
        [JsonPropertyName("label")] 
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the Measure.
        /// </summary>
        [JsonPropertyName("measure")] 
        public string Measure { get; set; }

        /// <summary>
        /// Gets or sets the Style.
        /// </summary>
        [JsonPropertyName("style")] 
        public Style Style { get; set; }

        /// <summary>
        /// Gets or sets the Value1.
        /// </summary>
        [JsonPropertyName("value1")] 
        public double Value1 { get; set; }

        /// <summary>
        /// Gets or sets the Value2.
        /// </summary>
        [JsonPropertyName("value2")] 
        public double Value2 { get; set; }
    }
}
