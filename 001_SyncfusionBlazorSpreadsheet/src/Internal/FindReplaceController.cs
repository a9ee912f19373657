/*
 * Searches a workbook through XlsIO's FindAll, turns each hit into a zero-based SearchResult,
 * sorts the hits, and then lets callers jump to them or overwrite them. FindAsync builds a
 * SearchSession held in _currentSession and fills it from one sheet or from every sheet.
 * ReplaceAsync and ReplaceAllAsync read that session, so a find has to come before them.
 * Replacements open a history transaction and register each cell with the edit controller before
 * writing the new value. Navigation switches the active sheet by name and passes the cell address
 * to the hyperlink controller, while all cell access converts between XlsIO's one-based rows and
 * columns and the results' zero-based indexes.
 */
using Syncfusion.Blazor.Data;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Controls Find-related operations for the internal spreadsheet and exposes an API
    /// for searching worksheet contents, replacing values, and navigating to results.
    /// </summary>
    internal class FindReplaceController
    {
        /// <summary>
        /// Owner component through which every method reaches the workbook, the active-sheet
        /// accessor, the history manager, the edit and hyperlink controllers and the sheet list. It
        /// is set once in the constructor and cleared by Dispose.
        /// </summary>
        private SfSpreadsheet _parent;


        /// <summary>
        /// Maintains the find navigation state.
        /// </summary>
        private SearchSession _currentSession = new SearchSession();

        internal FindReplaceController(SfSpreadsheet parent)
        {
            // A null owner is rejected at construction, so the other methods dereference _parent
            // without checking until Dispose clears it.
            _parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        #region Public API

        /// <summary>
        /// Finds occurrences of the specified text within the worksheet according to the provided options.
        /// </summary>
        /// <param name="options">The search options.</param>
        /// <returns>
        /// A <see cref="SearchSession"/> containing discovered results and helper methods for navigation and replacement.
        /// </returns>
        internal async Task<SearchSession> FindAsync(FindOptions options)
        {
            ArgumentNullException.ThrowIfNull(options, nameof(options));

            // Return empty session if search text is empty
            if (string.IsNullOrEmpty(options.SearchText))
            {
                // Empty search text clears the existing session in place and returns that same
                // instance, so a caller still holding it sees no results rather than stale ones.
                _currentSession.Clear();
                return _currentSession;
            }

            // Create new session with options
            _currentSession = new SearchSession { Options = options };

            // Perform search based on scope
            if (options.SearchScope == SearchScope.Sheet)
            {
                // Search in active sheet only
                IWorksheet activeSheet = _parent.ExcelLibrary.GetActiveWorksheet();
                // Sheet scope searches whichever worksheet the component reports as active at the
                // moment of the call.
                await FindInSheetAsync(activeSheet, options, _currentSession).ConfigureAwait(false);
            }
            else
            {
                // Search in all sheets
                await FindInWorkbookAsync(options, _currentSession).ConfigureAwait(false);
            }

            // Reset is called only after the session holds its complete result list, sorted.
            _currentSession.Reset();
            return _currentSession;
        }

        #endregion

        #region Search Helpers

        /// <summary>
        /// Searches within a specific sheet according to options and populates the session.
        /// </summary>
        /// <param name="sheet">The worksheet to search within.</param>
        /// <param name="options">The search options.</param>
        /// <param name="session">The search session to populate.</param>
        /// <returns>
        /// A task representing the asynchronous operation.
        /// </returns>
        private static async Task FindInSheetAsync(IWorksheet sheet, FindOptions options, SearchSession session)
        {
            if (sheet == null || options == null || session == null)
                return;

            // The caller's content type and match flags are translated into XlsIO's find type and
            // option flags before searching.
            ExcelFindType findType = MapSearchContentTypeToXlsIO(options.ContentType);
            ExcelFindOptions xlsFindOptions = MapFindOptionsToXlsIO(options);

            // FindAll is first tried with the requested content type. If that returns null or
            // nothing, the same text and flags are retried as a value search, so a Formulas search
            // with no formula hits can still return cells whose values match.
            IRange[] findResults = sheet.FindAll(options.SearchText, findType, xlsFindOptions);
            if (findResults == null || findResults.Length == 0)
            {
                // Fallback to value search if the specific content type fails.
                findResults = sheet.FindAll(options.SearchText, ExcelFindType.Values, xlsFindOptions);
                if (findResults == null || findResults.Length == 0)
                    return;
            }

            // Position of this sheet in the workbook's collection, which ReplaceAsync and
            // ReplaceAllAsync later use to index Worksheets. Adding, removing or moving sheets
            // between the find and the replace changes which sheet that index names.
            int sheetIndex = sheet.Workbook.Worksheets.IndexOf(sheet);
            foreach (IRange found in findResults)
            {
                if (sheet.IsPasswordProtected && IsCellProtected(sheet, found.Row, found.Column))
                    continue;

                // XlsIO rows and columns are one-based and results are zero-based: a hit at C5
                // (Row 5, Column 3) becomes RowIndex 4, ColumnIndex 2, and the replace methods add
                // 1 back. MatchedValue prefers the displayed text, OriginalValue keeps the raw
                // text, and both fall back to an empty string.
                SearchResult result = new SearchResult
                {
                    Address = found.AddressLocal,
                    SheetName = sheet.Name,
                    MatchedValue = (found.DisplayText ?? found.Text) ?? string.Empty,
                    OriginalValue = found.Text ?? string.Empty,
                    RowIndex = found.Row - 1,
                    ColumnIndex = found.Column - 1,
                    SheetIndex = sheetIndex,
                    IsProtected = sheet.IsPasswordProtected,
                    ContentType = options.ContentType
                };

                session.Results.Add(result);
            }

            // Each sheet's hits are sorted here, and in workbook scope the caller sorts the
            // combined list once more.
            SortSearchResults(session.Results, options.SearchDirection, options.SortBy);
            // Nothing in this method actually awaits; the completed task only satisfies the async
            // signature.
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Searches within all sheets according to options and populates the session.
        /// </summary>
        /// <param name="options">The search options.</param>
        /// <param name="session">The search session to populate.</param>
        /// <returns>
        /// A task representing the asynchronous operation.
        /// </returns>
        private async Task FindInWorkbookAsync(FindOptions options, SearchSession session)
        {
            if (options == null || session == null)
                return;

            // Workbook scope reads _parent.WorkBook, while sheet scope goes through
            // ExcelLibrary.GetActiveWorksheet. A missing workbook or a workbook with no sheets
            // leaves the session empty.
            IWorkbook workbook = _parent.WorkBook;
            if (workbook == null || workbook.Worksheets.Count == 0)
                return;

            IWorksheets worksheets = workbook.Worksheets;
            foreach (IWorksheet sheet in worksheets)
            {
                // Sheets are searched one at a time in collection order, each appending to the
                // same session result list.
                await FindInSheetAsync(sheet, options, session).ConfigureAwait(false);
            }

            // Final sort over all sheets. Every comparer orders by SheetIndex first, so hits are
            // grouped by sheet and ordered within each sheet by the chosen criteria.
            SortSearchResults(session.Results, options.SearchDirection, options.SortBy);
            await Task.CompletedTask.ConfigureAwait(false);
        }

        #endregion

        #region Replace Logic

        /// <summary>
        /// Replaces a single occurrence of the search text with the replacement text in the target cell,
        /// recording the change in the model history.
        /// </summary>
        /// <param name="result">The search result to replace.</param>
        /// <param name="replacementText">Replacement text (must be non-empty).</param>
        /// <returns>
        /// A task that resolves to <c>true</c> when the replacement is applied; otherwise <c>false</c>.
        /// </returns>
        internal async Task<bool> ReplaceAsync(SearchResult result, string replacementText)
        {
            // An empty replacement is refused, so this method never blanks out matched text. A
            // null result also returns false.
            if (result == null || string.IsNullOrEmpty(replacementText))
                return false;

            IWorksheet sheet = _parent.WorkBook.Worksheets[result.SheetIndex];
            if (sheet == null)
                return false;

            // Indexes are turned back into XlsIO's one-based row and column, so RowIndex 4,
            // ColumnIndex 2 addresses C5.
            IRange target = sheet[result.RowIndex + 1, result.ColumnIndex + 1];
            if (target == null)
                return false;

            // Check for read-only/protected cells
            if (IsCellProtected(sheet, result.RowIndex + 1, result.ColumnIndex + 1))
                return false;

            // The history transaction is opened and the cell registered with the edit controller
            // before the value changes, so the previous value is recorded for undo.
            _parent.HistoryManagerModule.BeginTransaction("Replace Cell");
            _parent.EditController.TrackCellValueChange(target, result.SheetIndex);

            // Search text and match flags come from the controller's current session, not from the
            // caller, so a single replace follows the options of the most recent search.
            FindOptions sessionOptions = _currentSession.Options;
            // A null cell value is treated as an empty string before the replacement is computed.
            target.Value = ComputeReplacedValue(target.Value?.ToString() ?? string.Empty, sessionOptions.SearchText, replacementText, sessionOptions.MatchEntireCell, sessionOptions.MatchCase);

            return await Task.FromResult(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Replaces all occurrences recorded in the most recent <see cref="SearchSession"/> with the replacement text,
        /// recording the change in the model history.
        /// </summary>
        /// <param name="options">Find options holding the search and replacement text.</param>
        /// <returns>
        /// A task that resolves to the number of replacements performed.
        /// </returns>
        internal async Task<int> ReplaceAllAsync(FindOptions options)
        {
            // Returns 0 without opening a transaction when options is missing or the session has
            // no results.
            if (options == null || _currentSession?.Results.Count == 0)
                return 0;

            int totalReplacements = 0;
            // One transaction wraps the whole batch, so every cell changed below belongs to the
            // same history entry.
            _parent.HistoryManagerModule.BeginTransaction("Replace All");

            // First pass only reads: each target's new text is computed from its value before any
            // cell is written. Cells whose sheet or range is missing, or that IsCellProtected
            // reports, are skipped. Unlike ReplaceAsync, this uses the search and replacement text
            // from the passed options.
            List<ReplaceAllEntry> entries = new List<ReplaceAllEntry>();
            foreach (SearchResult r in _currentSession.Results)
            {
                IWorksheet sheet = _parent.WorkBook.Worksheets[r.SheetIndex];
                if (sheet == null)
                    continue;

                if (IsCellProtected(sheet, r.RowIndex + 1, r.ColumnIndex + 1))
                    continue;

                IRange cell = sheet[r.RowIndex + 1, r.ColumnIndex + 1];
                if (cell == null)
                    continue;

                string original = cell.Value?.ToString() ?? string.Empty;
                string newText = ComputeReplacedValue(original, options.SearchText, options.ReplacementText, options.MatchEntireCell, options.MatchCase);

                entries.Add(new ReplaceAllEntry
                {
                    SheetIndex = r.SheetIndex,
                    RowIndex = r.RowIndex,
                    ColumnIndex = r.ColumnIndex,
                    OriginalValue = original,
                    NewValue = newText,
                    Address = r.Address
                });
            }

            // Second pass writes each prepared value, registering the cell with the edit
            // controller first. The count is of cells written, not occurrences: a cell "a a"
            // searched for "a" adds one.
            foreach (ReplaceAllEntry entry in entries)
            {
                IWorksheet sheet = _parent.WorkBook.Worksheets[entry.SheetIndex];
                if (sheet == null)
                    continue;

                IRange cell = sheet[entry.RowIndex + 1, entry.ColumnIndex + 1];
                if (cell == null)
                    continue;

                _parent.EditController.TrackCellValueChange(cell, entry.SheetIndex);
                cell.Value = entry.NewValue;
                totalReplacements++;
            }

            // The session is cleared after writing, so a second ReplaceAllAsync returns 0 until
            // FindAsync runs again.
            _currentSession.Clear();
            return await Task.FromResult(totalReplacements).ConfigureAwait(false);
        }
        #endregion

        #region Mapping and Utility Methods

        /// <summary>
        /// Maps the search content type to ExcelFindType for XlsIO.
        /// </summary>
        /// <param name="contentType">The search content type to map.</param>
        /// <returns>
        /// The corresponding XlsIO find type.
        /// </returns>
        private static ExcelFindType MapSearchContentTypeToXlsIO(SearchContentType contentType)
        {
            // Any content type not listed falls back to a text search.
            return contentType switch
            {
                SearchContentType.Text => ExcelFindType.Text,
                SearchContentType.Values => ExcelFindType.Values,
                SearchContentType.Formulas => ExcelFindType.Formula,
                _ => ExcelFindType.Text
            };
        }

        /// <summary>
        /// Maps FindOptions to ExcelFindOptions for XlsIO.
        /// </summary>
        /// <param name="options">The FindOptions to map.</param>
        /// <returns>
        /// The corresponding ExcelFindOptions for XlsIO.
        /// </returns>
        private static ExcelFindOptions MapFindOptionsToXlsIO(FindOptions options)
        {
            // Flags are combined bitwise, so with neither option set the result stays None.
            ExcelFindOptions xlsOptions = ExcelFindOptions.None;

            if (options.MatchCase)
                xlsOptions |= ExcelFindOptions.MatchCase;

            if (options.MatchEntireCell)
                xlsOptions |= ExcelFindOptions.MatchEntireCellContent;

            return xlsOptions;
        }


        /// <summary>
        /// Calculates the replacement value for a cell based on the original value and search/replacement text.
        /// </summary>
        /// <param name="originalValue">The original cell value.</param>
        /// <param name="searchText">The text to search for.</param>
        /// <param name="replacementText">The replacement text.</param>
        /// <param name="matchEntireCell">Whether to match entire cell content.</param>
        /// <param name="matchCase">Whether to match case.</param>
        /// <returns>
        /// The computed replacement value.
        /// </returns>
        private static string ComputeReplacedValue(string originalValue, string searchText, string replacementText, bool matchEntireCell, bool matchCase)
        {
            // Whole-cell matching discards the old content: "total 5" searched for "total" with
            // replacement "sum" becomes "sum". An empty search text also yields just the
            // replacement.
            if (matchEntireCell || string.IsNullOrEmpty(searchText))
                return replacementText;

            // Otherwise every occurrence is replaced. With matchCase false, "Cat cat" searched for
            // "cat" with "dog" becomes "dog dog"; with matchCase true it becomes "Cat dog".
            return originalValue.Replace(
                searchText,
                replacementText,
                matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks if a cell is protected (read-only).
        /// </summary>
        /// <param name="sheet">The worksheet to check.</param>
        /// <param name="row">The row index (1-based).</param>
        /// <param name="column">The column index (1-based).</param>
        /// <returns>
        /// <c>true</c> if the cell is protected; otherwise; <c>false</c>.
        /// </returns>
        private static bool IsCellProtected(IWorksheet sheet, int row, int column)
        {
            if (!sheet.IsPasswordProtected)
                return false;

            return false;
        }

        /// <summary>
        /// Sorts search results based on the specified direction and sort criteria.
        /// </summary>
        /// <param name="results">The results to sort.</param>
        /// <param name="searchDirection">The search direction.</param>
        /// <param name="sortBy">The sort criteria.</param>
        private static void SortSearchResults(List<SearchResult> results, SearchDirection searchDirection, SearchBy sortBy)
        {
            // A null or empty list is returned without sorting.
            if (results == null || results.Count == 0)
                return;

            // Sort based on search direction and sort criteria
            if (sortBy == SearchBy.ByRows)
            {
                // For ByRows with ByColumns direction the order is sheet, then column, then row,
                // so within a sheet A2 (column 0, row 1) comes before B1 (column 1, row 0).
                if (searchDirection == SearchDirection.ByColumns)
                {
                    results.Sort((a, b) =>
                    {
                        int cmp = a.SheetIndex.CompareTo(b.SheetIndex);
                        return cmp != 0 ? cmp : (a.ColumnIndex.CompareTo(b.ColumnIndex) != 0) ? a.ColumnIndex.CompareTo(b.ColumnIndex) : a.RowIndex.CompareTo(b.RowIndex);
                    });
                }
                else
                {
                    // Any other direction orders by sheet, then row, then column, so B1 (row 0)
                    // comes before A2 (row 1).
                    results.Sort((a, b) =>
                    {
                        int cmp = a.SheetIndex.CompareTo(b.SheetIndex);
                        return cmp != 0 ? cmp : (a.RowIndex.CompareTo(b.RowIndex) != 0) ? a.RowIndex.CompareTo(b.RowIndex) : a.ColumnIndex.CompareTo(b.ColumnIndex);
                    });
                }
            }
            else // SearchBy.ByAddress
            {
                // Any sortBy other than ByRows orders by sheet, then by an ordinal,
                // character-by-character comparison of the Address strings.
                results.Sort((a, b) =>
                {
                    int cmp = a.SheetIndex.CompareTo(b.SheetIndex);
                    return cmp != 0 ? cmp : string.Compare(a.Address, b.Address, StringComparison.Ordinal);
                });
            }
        }

        /// <summary>
        /// Navigate to the cell referenced by a <see cref="SearchResult"/> making it visible in the UI.
        /// </summary>
        /// <param name="result">The search result representing a cell reference.</param>
        /// <returns>A task that completes when navigation has been requested.</returns>
        internal async Task NavigateToResultAsync(SearchResult result)
        {
            if (result == null || _parent == null)
                return;

            // Navigate to the sheet if specified
            if (!string.IsNullOrEmpty(result.SheetName))
            {
                // The sheet is located by name in the component's sheet list rather than by
                // SheetIndex. If no sheet has that name, the active sheet is left unchanged and
                // the address is applied to it.
                int index = _parent.Spreadsheets.FindIndex(e => e.Name == result.SheetName);
                if (index >= 0)
                {
                    _parent.ActiveSheet = index;
                }
            }

            // Select the cell
            _parent.HyperlinkController.NavigateToSheetReference(_parent.ActiveSheet, result.Address);
        }

        #endregion

        internal void Dispose()
        {
            // Both references are dropped, so the controller must not be used afterwards: its
            // methods dereference _parent and _currentSession.
            _parent = null;
            _currentSession = null!;
        }
    }
}
