namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents named range information.
    /// </summary>
    internal class NamedRangeInfo
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the range.
        /// </summary>
        public string Range { get; set; }

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        public string Scope { get; set; }

        /// <summary>
        /// Gets or sets the active cell.
        /// </summary>
        public string ActiveCell { get; set; }
    }
}
