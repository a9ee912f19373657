/*
 * Holds the results of a find and a cursor into them. CurrentResultIndex is either -1, meaning no
 * selection, or an index into Results. MoveToNextResult and MoveToPreviousResult step the cursor
 * with wrap-around, Reset puts it on the first result, and Clear empties everything. Every method
 * that changes the cursor also stamps UpdatedAt with the UTC time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Encapsulates the state produced by a find operation and provides
    /// navigation and manipulation helpers used by the UI.
    /// </summary>
    internal class SearchSession
    {
        /// <summary>
        /// Gets the currently active search option used by the session.
        /// </summary>
        internal FindOptions Options { get; set; } = new FindOptions();

        /// <summary>
        /// Gets the list of search results discovered by the most recent search.
        /// </summary>
        internal List<SearchResult> Results { get; set; } = new List<SearchResult>();

        /// <summary>
        /// Gets the index of the currently selected result. A value of -1 indicates no selection.
        /// </summary>
        internal int CurrentResultIndex { get; set; } = -1;

        /// <summary>
        /// Gets the timestamp when the search session was last updated.
        /// </summary>
        internal DateTime UpdatedAt { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Gets the currently active result or null when no result is active.
        /// </summary>
        internal SearchResult CurrentResult =>
            CurrentResultIndex >= 0 && CurrentResultIndex < Results.Count
                ? Results[CurrentResultIndex]
                : null;

        /// <summary>
        /// Advances selection to the next result, wrapping to the first when at the end.
        /// Returns true if a result is selected.
        /// </summary>
        internal bool MoveToNextResult()
        {
            // With no results, the index and the timestamp stay unchanged and false is returned.
            if (Results.Count == 0)
            {
                return false;
            }

            // Starting from -1 this lands on 0, the first result; with three results, index 2
            // becomes 3 and wraps to 0.
            CurrentResultIndex = CurrentResultIndex + 1;
            if (CurrentResultIndex >= Results.Count)
            {
                CurrentResultIndex = 0;
            }

            UpdatedAt = DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// Moves selection to the previous result, wrapping to the last when at the start.
        /// Returns true if a result is selected.
        /// </summary>
        internal bool MoveToPreviousResult()
        {
            if (Results.Count == 0)
            {
                return false;
            }

            // Starting from -1 this gives -2, which wraps to the last result; with three results,
            // index 0 becomes -1 and wraps to 2.
            CurrentResultIndex = CurrentResultIndex - 1;
            if (CurrentResultIndex < 0)
            {
                CurrentResultIndex = Results.Count - 1;
            }

            UpdatedAt = DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// Resets the selection to the first result, or to none when there are no results.
        /// </summary>
        internal void Reset()
        {
            // The cursor is set from the current result count alone, and the previous index is
            // discarded.
            if (Results.Count > 0)
            {
                CurrentResultIndex = 0;
            }
            else
            {
                CurrentResultIndex = -1;
            }

            UpdatedAt = DateTime.UtcNow;
        }

        /// <summary>
        /// Clears all results and resets the selection.
        /// </summary>
        internal void Clear()
        {
            // Options are not cleared, so a later search can reuse the same settings.
            Results.Clear();
            CurrentResultIndex = -1;
            UpdatedAt = DateTime.UtcNow;
        }
    }
}
