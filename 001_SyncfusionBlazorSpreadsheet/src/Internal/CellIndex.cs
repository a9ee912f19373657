/*
 * Mutable pair of row and column indices that identifies one cell, with both set by the
 * constructor.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a cell address in the form of row and column indices.
    /// </summary>
    internal class CellIndex
    {
        /// <summary>
        /// Gets or sets the row index.
        /// </summary>
        internal int RowIndex { get; set; }
        /// <summary>
        /// Gets or sets the column index.
        /// </summary>
        internal int ColumnIndex { get; set; }
        /// <summary>
        /// Values are stored unchanged with no range check.
        /// </summary>
        internal CellIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }
    }
}
