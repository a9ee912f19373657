using System.Text.Json.Serialization;
using Syncfusion.Pivot.Engine;
#pragma warning disable CA1416 // Validate platform compatibility

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// It specifies the information about the <see cref="PivotEngine.AggregateCellInfo"/> event.
    /// It has the information about the aggregate type, rowcell type, columncell type, value, formatted text and its value is changed.
    /// It also has values or cell sets which is being used to aggregate the cell based on rowcell and columncell type.
    /// </summary>
    public class AggregateEventArgs
    {
        /// <summary>
        /// Gets or sets aggregateType.
        /// </summary>
        /// <summary>
        /// Sets the aggregate type of the cell.
        /// </summary>
        [JsonPropertyName("aggregateType")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SummaryTypes AggregateType { get; set; }

        /// <summary>
        /// Gets or sets cellSets.
        /// </summary>
        /// <summary>
        /// Sets the value used for the Aggregate operation.
        /// </summary>
        [JsonPropertyName("cellSets")]
        public object? CellSets { get; set; }

        /// <summary>
        /// Gets or sets column.
        /// </summary>
        [JsonPropertyName("column")]
        public AxisSet? Column { get; set; }

        /// <summary>
        /// Gets or sets columnCellType.
        /// </summary>
        /// <summary>
        /// Sets the column axis cell type of the cell.
        /// </summary>
        [JsonPropertyName("columnCellType")]
        public string? ColumnCellType { get; set; }

        /// <summary>
        /// Gets or sets fieldName.
        /// </summary>
        [JsonPropertyName("fieldName")]
        public string? FieldName { get; set; }

        /// <summary>
        /// Gets or sets row.
        /// </summary>
        [JsonPropertyName("row")]
        public AxisSet? Row { get; set; }

        /// <summary>
        /// Gets or sets rowCellType.
        /// </summary>
        /// <summary>
        /// Sets the row axis cell type of the cell.
        /// </summary>
        [JsonPropertyName("rowCellType")]
        public string? RowCellType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allow formatting.
        /// </summary>
        /// <summary>
        /// Skips formatting from the formatting module.
        /// </summary>
        [JsonPropertyName("skipFormatting")]
        public bool AllowFormatting { get; set; }

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        [JsonPropertyName("value")]
        public double? Value { get; set; }
    }
}
