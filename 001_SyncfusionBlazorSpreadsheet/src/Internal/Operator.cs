namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the filter operators.
    /// </summary>
    internal class Operator
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets the text.
        /// </summary>
        public string Text { get; set; }
    }
}
