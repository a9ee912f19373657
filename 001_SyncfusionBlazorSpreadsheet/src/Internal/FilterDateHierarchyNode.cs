namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a single node in a hierarchical date tree used for filtering.
    /// </summary>
    internal class FilterDateHierarchyNode
    {
        /// <summary>
        /// Gets the unique identifier used to match child nodes.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets the unique identifier of the parent node this child belongs to.
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// Gets the display name shown in the tree view.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets a value indicating whether this node is currently checked in the tree view.
        /// References UI state and does not require serialization.
        /// </summary>
        public bool IsChecked { get; set; } = false;

        /// <summary>
        /// Gets a value indicating whether this node has child nodes.
        /// </summary>
        public bool HasChild { get; set; }

        /// <summary>
        /// Gets a value indicating whether this node's child nodes are expanded in the tree view.
        /// References UI state and does not require serialization.
        /// </summary>
        public bool Expanded { get; set; }

        /// <summary>
        /// Gets or sets the original non-formatted value associated with this node.
        /// Used when constructing filter predicates against the underlying cell data.
        /// </summary>
        public object OriginalValue { get; set; }
    }
}
