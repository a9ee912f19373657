using System.Text.Json.Serialization;
using Syncfusion.Pivot.Engine;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// The pivot table data can be sorted by using sortSettings of PivotEngine in ascending (or) descending order for respective fields of rows and columns.
    /// </summary>
    /// <remarks>
    /// The sortSettings should be an array of SortDefinition with field, order and field. This setting can be used to sort the pivot table fields either in ascending (or) descending order by referring the field name. PivotEngine check for the unique key for identifying the SortSettings. Multiple SortSettings can be defined with different field names for achieving multiple sorting. Have a look on <see cref="PivotEngine.SortSettings"/>.
    /// </remarks>
    public class Sort
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [JsonPropertyName("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        [JsonPropertyName("order")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Sorting Order { get; set; }
    }
}
