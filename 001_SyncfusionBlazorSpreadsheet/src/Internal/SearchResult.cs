namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a single search match produced by a find operation.
    /// </summary>
    internal class SearchResult
    {
        /// <summary>
        /// Gets or sets the address of the matched cell.
        /// </summary>
        internal string Address { get; set; }

        /// <summary>
        /// Gets or sets the matched value as a string.
        /// </summary>
        internal string MatchedValue { get; set; } = string.Empty;

        /// <summary>
        /// The original cell value captured before a replace operation.
        /// When undoing a replace the session can restore this original value.
        /// </summary>
        internal string OriginalValue { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the name of the sheet containing the match.
        /// </summary>
        internal string SheetName { get; set; }

        /// <summary>
        /// Gets or sets the one-based row index of the matched cell.
        /// </summary>
        internal int RowIndex { get; set; }

        /// <summary>
        /// Gets or sets the one-based column index of the matched cell.
        /// </summary>
        internal int ColumnIndex { get; set; }

        /// <summary>
        /// Gets or sets the zero-based sheet index where the match was found.
        /// </summary>
        internal int SheetIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the worksheet is protected.
        /// </summary>
        internal bool IsProtected { get; set; }

        /// <summary>
        /// Gets or sets the content type where the match was located.
        /// </summary>
        internal SearchContentType ContentType { get; set; }
    }
}
