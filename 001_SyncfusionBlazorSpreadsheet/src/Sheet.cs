/*
 * Holds one worksheet's view and layout state: name and state, render size, active and top-left
 * cell, selection, header visibility, column definitions, row heights, column widths, hidden rows
 * and filter flags. The public properties default to 1000 rows, 200 columns and a selection of
 * A1:A1, so a new sheet is usable without setup. Row and column data live in index-keyed
 * dictionaries and sets that the sheet owns. Hidden rows are kept twice, as the public HiddenRows
 * flag list and the internal HiddenRow index set. CloneSheet copies all of this into a new sheet
 * and calls CloneSpreadsheetColumn for each column object.
 */
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Blazor.Spreadsheet.Internal;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents a sheet.
    /// </summary>
    public class Sheet
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public int ID { get; set; } = 1;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the columns.
        /// </summary>
        public List<SpreadsheetColumn> Columns { get; set; } = new List<SpreadsheetColumn>();

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the count of rows to render.
        /// </summary>
        public int RowCount { get; set; } = 1000;

        /// <summary>
        /// Gets the count of columns to render.
        /// </summary>
        public int ColumnCount { get; internal set; } = 200;

        /// <summary>
        /// Gets the active cell.
        /// </summary>
        public string ActiveCell { get; internal set; } = "A1";

        /// <summary>
        /// Gets or sets the top left cell.
        /// </summary>
        public string TopLeftCell { get; set; } = "A1";

        /// <summary>
        /// Gets or sets a value indicating whether to show the header row and column.
        /// </summary>
        public bool ShowHeader { get; set; } = true;

        /// <summary>
        /// Gets or sets the selected range.
        /// </summary>
        public string SelectedRange { get; set; } = "A1:A1";

        /// <summary>
        /// Gets or sets the height of each row.
        /// </summary>
        internal Dictionary<int, double> ResizedRowHeights = new Dictionary<int, double>();

        /// <summary>
        /// Gets or sets the set of row indices that have been manually resized by the user.
        /// </summary>
        internal HashSet<int> ManuallyResizedRows = new HashSet<int>();

        /// <summary>
        /// Stores unique row heights for rows whose height differs from the default.
        /// </summary>
        internal Dictionary<int, double> UniqueRowHeights = new Dictionary<int, double>();

        /// <summary>
        /// Gets or sets the width of each column.
        /// </summary>
        internal Dictionary<int, double> ResizedColumnWidths = new Dictionary<int, double>();

        /// <summary>
        /// Gets or sets the hidden rows.
        /// </summary>
        public List<bool> HiddenRows { get; set; } = new List<bool>();

        /// <summary>
        /// Gets or sets the hidden rows.
        /// </summary>
        internal HashSet<int> HiddenRow = new HashSet<int>();

        /// <summary>
        /// Gets or sets the filtered columns.
        /// </summary>
        internal IDictionary<int, SpreadsheetColumn> FilteredColumns = new Dictionary<int, SpreadsheetColumn>();

        /// <summary>
        /// Gets or sets the index of the sheet in the sheets collection.
        /// </summary>
        internal int Index { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the sheet has a filter applied.
        /// </summary>
        internal bool HasFilter { get; set; }

        /// <summary>
        /// Determines whether the filter button (show sort icon) should be displayed on the header row.
        /// Set to <see langword="true"/> when the data is filtered.
        /// </summary>
        internal bool ShowSortIcon { get; set; }

        /// <summary>
        /// Performs a deep copy of the specified <see cref="Sheet"/> instance,
        /// including nested collections and user defined data.
        /// </summary>
        /// <param name="original">
        /// The original <see cref="Sheet"/>
        /// </param>
        /// <returns>
        /// A new <see cref="Sheet"/> instance that is a deep copy of the original, or <see langword="null"/> if <paramref name="original"/> is <see langword="null"/>.
        /// </returns>
        internal static Sheet CloneSheet(Sheet original)
        {
            // A null source yields null rather than throwing, so callers must handle a null
            // result.
            if (original == null) return null;

            // Scalar and string properties are copied directly. ColumnCount and ActiveCell have
            // internal setters, which this member of the class can still assign. Each dictionary,
            // list and set is copied into a new instance of the same kind, so adding or removing
            // entries on the clone leaves the original unchanged. A null collection in the source
            // stays null in the clone rather than becoming empty. The stored values are doubles,
            // bools and ints, so these copies share no mutable state with the original.
            Sheet clone = new Sheet
            {
                ID = original.ID,
                Name = original.Name,
                State = original.State,
                Index = original.Index,
                HasFilter = original.HasFilter,
                ShowSortIcon = original.ShowSortIcon,
                RowCount = original.RowCount,
                ColumnCount = original.ColumnCount,
                ActiveCell = original.ActiveCell,
                TopLeftCell = original.TopLeftCell,
                ShowHeader = original.ShowHeader,
                SelectedRange = original.SelectedRange,
                ResizedColumnWidths = original.ResizedColumnWidths != null ? new Dictionary<int, double>(original.ResizedColumnWidths) : null,
                UniqueRowHeights = original.UniqueRowHeights != null ? new Dictionary<int, double>(original.UniqueRowHeights) : null,
                ResizedRowHeights = original.ResizedRowHeights != null ? new Dictionary<int, double>(original.ResizedRowHeights) : null,
                HiddenRows = original.HiddenRows != null ? new List<bool>(original.HiddenRows) : null,
                HiddenRow = original.HiddenRow != null ? new HashSet<int>(original.HiddenRow) : null
            };

            // The initializer already gave the clone an empty Columns list. When the source's
            // Columns is null, that empty list stays in place instead of null, unlike the
            // collections copied above.
            if (original.Columns != null)
            {
                // Pre-sizing to the source count avoids regrowth while the loop appends.
                clone.Columns = new List<SpreadsheetColumn>(original.Columns.Count);

                foreach (SpreadsheetColumn col in original.Columns)
                {
                    // Each column becomes a new object, so changing a cloned column's Width or
                    // Visible does not alter the original.
                    clone.Columns.Add(CloneSpreadsheetColumn(col));
                }
            }

            // As with Columns, a null source leaves the clone's default empty dictionary in place.
            if (original.FilteredColumns != null)
            {
                clone.FilteredColumns = new Dictionary<int, SpreadsheetColumn>(original.FilteredColumns.Count);

                foreach (KeyValuePair<int, SpreadsheetColumn> entry in original.FilteredColumns)
                {
                    // Each entry keeps its source key, so a filtered column stays under the same
                    // column index. The keys come from an existing dictionary, where they are
                    // already unique.
                    clone.FilteredColumns.Add(entry.Key, CloneSpreadsheetColumn(entry.Value));
                }
            }
            return clone;
        }

        /// <summary>
        /// Creates a shallow copy of the specified <see cref="SpreadsheetColumn"/> instance.
        /// </summary>
        /// <param name="original">The original <see cref="SpreadsheetColumn"/> instance to clone.</param>
        /// <returns>
        /// A new <see cref="SpreadsheetColumn"/> instance with properties copied from the original,
        /// or null if <paramref name="original"/> is null.
        /// </returns>
        private static SpreadsheetColumn CloneSpreadsheetColumn(SpreadsheetColumn original)
        {
            // Null entries pass through, so the list and dictionary copies keep their null slots.
            if (original == null) return null;

            // Only these eight properties are copied; any other SpreadsheetColumn state keeps its
            // constructor default in the copy. Each property is assigned one-for-one, so any
            // reference-type values among them are shared with the original.
            return new SpreadsheetColumn
            {
                Index = original.Index,
                Width = original.Width,
                Uid = original.Uid,
                Visible = original.Visible,
                Field = original.Field,
                HeaderText = original.HeaderText,
                Format = original.Format,
                ValueType = original.ValueType
            };
        }
    }
}
