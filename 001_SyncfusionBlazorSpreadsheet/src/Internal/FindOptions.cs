using System;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the find options used for find and replace operations.
    /// </summary>
    internal class FindOptions
    {
        /// <summary>
        /// Gets or sets the text or value to search for.
        /// This can be literal text, a regular expression, or a wildcard pattern
        /// depending on the selected <see cref="FindOption"/>.
        /// </summary>
        internal string SearchText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how the search should be performed.
        /// </summary>
        internal FindOption FindOption { get; set; }

        /// <summary>
        /// Gets or sets the scope of the search.
        /// </summary>
        internal SearchScope SearchScope { get; set; }

        /// <summary>
        /// Gets or sets the direction in which the search should progress.
        /// </summary>
        internal SearchDirection SearchDirection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the search should be case sensitive.
        /// </summary>
        internal bool MatchCase { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether only cells whose
        /// entire content matches the search text should be considered.
        /// </summary>
        internal bool MatchEntireCell { get; set; }

        /// <summary>
        /// Gets or sets the start row index for the search when <see cref="SearchScope"/> is <c>Range</c>.
        /// If -1, the current selection's start row is used.
        /// </summary>
        internal int StartRowIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the end row index for the search when <see cref="SearchScope"/> is <c>Range</c>.
        /// If -1, the current selection's end row is used.
        /// </summary>
        internal int EndRowIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the start column index for the search when <see cref="SearchScope"/> is <c>Range</c>.
        /// If -1, the current selection's start column is used.
        /// </summary>
        internal int StartColumnIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the end column index for the search when <see cref="SearchScope"/> is <c>Range</c>.
        /// If -1, the current selection's end column is used.
        /// </summary>
        internal int EndColumnIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the replacement text used by replace operations.
        /// </summary>
        internal string ReplacementText { get; set; }

        /// <summary>
        /// Gets or sets the content type to search (values, formulas, notes or all).
        /// </summary>
        internal SearchContentType ContentType { get; set; }

        /// <summary>
        /// Gets or sets the dimension used to traverse the sheet (rows-first or columns-first).
        /// </summary>
        internal SearchBy SortBy { get; set; }
    }
}
