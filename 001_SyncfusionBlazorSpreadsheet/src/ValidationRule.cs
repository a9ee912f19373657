namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Configures data validation settings to enforce rules such as numeric limits, decimal precision, or custom input constraints for a cell range.
    /// </summary>
    public class ValidationRule
    {
        /// <summary>
        /// Gets or sets the target range to apply the validation.
        /// </summary>
        public string? Range { get; set; }

        /// <summary>
        /// Gets or sets the comparison operator.
        /// </summary>
        public ValidationOperator Operator { get; set; }

        /// <summary>
        /// Gets or sets the validation value type.
        /// </summary>
        public ValidationType Type { get; set; } = ValidationType.WholeNumber;

        /// <summary>
        /// Gets or sets the primary validation value.
        /// </summary>
        public string? Value1 { get; set; } = "0";

        /// <summary>
        /// Gets or sets the secondary validation value.
        /// </summary>
        public string? Value2 { get; set; } = "0";

        /// <summary>
        /// Gets or sets a value indicating whether blank values are allowed.
        /// </summary>
        public bool IgnoreBlank { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the list source is shown in cell dropdown.
        /// </summary>
        public bool ShowInCellDropdown { get; set; } = true;

        /// <summary>
        /// Gets or sets the list source for validation in the ListFromRange type.
        /// </summary>
        public string? ListSource { get; set; }
    }
}
