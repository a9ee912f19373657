using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Represents the DrilledMembers.
    /// </summary>
    public class DrillOptions
    {
        /// <summary>
        /// Gets or sets the Delimiter.
        /// </summary>
        [JsonPropertyName("delimiter")] 
        public string Delimiter { get; set; }

        /// <summary>
        /// Gets or sets the Items.
        /// </summary>
        [JsonPropertyName("items")] 
        public List<string> Items { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        [JsonPropertyName("name")] 
        public string Name { get; set; }
    }
}
