using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Provides the calculated field members.
    /// </summary>
    public class CalculatedFields
    {
        /// <summary>
        /// Gets or sets ActualFormula.
        /// </summary>
        [JsonPropertyName("actualFormula")] 
        public string ActualFormula { get; set; }

        /// <summary>
        /// Gets or sets Caption.
        /// </summary>
        [JsonPropertyName("caption")] 
        public string Caption { get; set; }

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
        /// Gets or sets Name.
        /// </summary>
        [JsonPropertyName("name")] 
        public string Name { get; set; }
    }
}
