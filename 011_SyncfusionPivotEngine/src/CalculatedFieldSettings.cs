using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Represents the CalculatedFieldSettings.
    /// </summary>
    public class CalculatedFieldSettings
    {
        /// <summary>
        /// Gets or sets FormatString.
        /// </summary>
        [JsonPropertyName("formatString")] 
        public string FormatString { get; set; }

        /// <summary>
        /// Gets or sets Formula.
        /// </summary>
        [JsonPropertyName("formula")] 
        public string Formula { get; set; }

        /// <summary>
        /// Gets or sets HierarchyUniqueName.
        /// </summary>
        [JsonPropertyName("hierarchyUniqueName")] 
        public string HierarchyUniqueName { get; set; }

        /// <summary>
        /// Gets or sets CalculatedFieldName.
        /// </summary>
        [JsonPropertyName("name")] 
        public string Name { get; set; }
    }
}
