namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a dropdown option entry for the Conditional formatting modal, containing display text and underlying value.
    /// </summary>
    internal class SelectOption
    {
        /// <summary>
        /// Gets or sets the display text shown in the dropdown.
        /// </summary>
        public string Text { get; set; } = "";

        /// <summary>
        /// Gets or sets the underlying value of the dropdown option.
        /// </summary>
        public string Value { get; set; } = "";
    }
}
