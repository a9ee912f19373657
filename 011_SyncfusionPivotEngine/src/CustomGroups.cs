using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Represents the CustomGroups options.
    /// </summary>
    public class CustomGroups
    {
        /// <summary>
        /// Gets or sets GroupName.
        /// </summary>
        [JsonPropertyName("groupName")] 
        public string GroupName { get; set; }
        
        /// <summary>
        /// Gets or sets the Items.
        /// </summary>
        [JsonPropertyName("items")] 
        public string[] Items { get; set; }
    }
}
