using System;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a single item in the checkbox list used for filtering.
    /// </summary>
    internal class FilterCheckboxModel
    {
        /// <summary>
        /// Gets or sets the raw cell value corresponding to this checkbox item.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets formatted associated with this checkbox item.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Gets or sets the formatted text associated with this checkbox item.
        /// </summary>
        public object FormattedValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether this item is currently checked in the tree view.
        /// References UI state and does not require serialization.
        /// </summary>
        public bool IsChecked { get; set; } = true;

        /// <summary>
        /// Gets the Guid of the node used in search and node list items.
        /// </summary>
        public string Guid { get; set; }
    }
}
