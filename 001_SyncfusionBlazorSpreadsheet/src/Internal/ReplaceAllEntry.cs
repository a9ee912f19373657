namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a single replacement entry produced by the Replace All operation,
    /// capturing the cell context before and after substitution for undo/redo support.
    /// </summary>
    internal class ReplaceAllEntry
    {
        /// <summary>Gets or sets the zero-based index of the sheet in which the replacement was performed.</summary>
        internal int SheetIndex { get; set; }

        /// <summary>Gets or sets the zero-based row index of the cell that was updated.</summary>
        internal int RowIndex { get; set; }

        /// <summary>Gets or sets the zero-based column index of the cell that was updated.</summary>
        internal int ColumnIndex { get; set; }

        /// <summary>Gets or sets the cell value before the replacement was applied.</summary>
        internal string OriginalValue { get; set; } = string.Empty;

        /// <summary>Gets or sets the cell value after the replacement was applied.</summary>
        internal string NewValue { get; set; } = string.Empty;

        /// <summary>Gets or sets the A1-style address of the updated cell (e.g. <c>"B3"</c>).</summary>
        internal string Address { get; set; } = string.Empty;
    }
}
