using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// User can group or ungroup the pivot table data for a particular field through PivotEngine settings for rows and columns in the pivot table. 
    /// </summary>
    /// <remarks>
    /// This setting is useful when you want to aggregate data into meaningful groups such as by Year, Month, Quarter, Range, or Custom defined categories (for example, grouping Age into 10–20, 20–30). For more information, see <see cref="DateGroup"/>. 
    /// - For date-based grouping, see <see cref="DateGroup"/> for all available options. 
    /// - For numeric groups, define the range using <see cref="RangeInterval"/>, <see cref="StartingAt"/>, and <see cref="EndingAt"/>. 
    /// - For custom categories, configure <see cref="CustomGroups.Name"/> to display the category and <see cref="CustomGroups.Members"/> to include the members.
    /// </remarks>
    public class GroupSettings
    {
        /// <summary>
        /// Gets or sets caption.
        /// </summary>
        [JsonPropertyName("caption")]
        public string? Caption { get; set; }

        /// <summary>
        /// Gets or sets custom groups.
        /// </summary>
        [JsonPropertyName("customGroups")]
        public List<CustomGroups>? CustomGroups { get; set; }

        /// <summary>
        /// Gets or sets endingAt.
        /// </summary>
        [JsonPropertyName("endingAt")]
        public string? EndingAt { get; set; }

        /// <summary>
        /// Gets or sets groupInterval.
        /// </summary>
        [JsonPropertyName("groupInterval")]
        public List<DateGroup>? GroupInterval { get; set; }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Gets or sets rangeInterval.
        /// </summary>
        [JsonPropertyName("rangeInterval")]
        public int RangeInterval { get; set; }

        /// <summary>
        /// Gets or sets startingAt.
        /// </summary>
        [JsonPropertyName("startingAt")]
        public string StartingAt { get; set; }

        /// <summary>
        /// Gets or sets type.
        /// </summary>
        [JsonPropertyName("type")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public GroupType Type { get; set; }
    }
}
