using System.Text.Json.Serialization;
using Syncfusion.Pivot.Engine;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// It specifies the information about the queryCellInfo event in excel. It has the information about the cell.
    /// This event is being triggered while exporting to specify the value cells.
    /// </summary>
    public class ExcelQueryCellInfoEventArgs
    {
        /// <summary>
        /// Gets or sets info about the current cell.
        /// </summary>
        [JsonPropertyName("cell")]
        public Syncfusion.XlsIO.IRange? Cell { get; set; }

        /// <summary>
        /// Gets or sets style.
        /// </summary>
        /// <summary>
        /// Sets the text style of the cell.
        /// </summary>
        [JsonPropertyName("style")]
        public Syncfusion.XlsIO.IStyle? Style { get; set; }

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        [JsonPropertyName("value")]
        public object? Value { get; set; }

        /// <summary>
        /// Gets or sets the row index.
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// Gets or sets the column index.
        /// </summary>
        public int ColumnIndex { get; set; }
    }
}
