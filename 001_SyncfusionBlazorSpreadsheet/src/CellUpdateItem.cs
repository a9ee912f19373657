using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents a cell update operation, including the cell address and its new value.
    /// </summary>
    public class CellUpdateItem
    {
        /// <summary>
        /// Gets or sets the address of the cell to update.
        /// </summary>
        public string? CellAddress { get; set; }

        /// <summary>
        /// Gets or sets the target cell value after the update.
        /// </summary>
        public object? Value { get; set; }

        /// <summary>
        /// Gets or sets the targeted cell number format pattern. For example, use <c>0.00%</c> to apply a percentage
        /// display while keeping the stored value as a raw number.
        /// </summary>
        [JsonIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string? NumberFormat { get; set; }
    }
}
