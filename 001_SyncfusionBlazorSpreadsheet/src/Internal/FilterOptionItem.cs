using System;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a filter option item shown in the filter list.
    /// </summary>
    internal class FilterOptionItem
    {
        /// <summary>
        /// Gets the value of the option.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets the display text of the option.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets a value indicating whether this option is checked.
        /// References UI state and does not require serialization.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Gets the Guid of the node used in search and filter option items.
        /// </summary>
        public string Guid { get; set; }
    }
}
