/*
 * Holds one conditional formatting rule: its type, an optional built-in color scheme, one or two
 * threshold values given as strings (a number, a formula or a cell address), the target range and
 * the format to apply. PrimaryValue and Range start as empty strings and Format starts as a new
 * CellFormat, while SecondaryValue and ConditionalFormatColor start null. Each instance gets its
 * own RuleId when it is constructed.
 */
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Conditional formatting rule definition used by the Spreadsheet API.
    /// Contains threshold values, formatting details, and the target range.
    /// </summary>
    public class ConditionalFormatRule
    {
        /// <summary>
        /// Gets or sets the conditional format type applied when the first and second threshold values are specified.
        /// </summary>
        public ConditionalFormatType ConditionalFormatType { get; set; }

        /// <summary>
        /// Gets or sets the built-in color scheme associated with color-based conditional formatting.
        /// </summary>
        public ConditionalFormatColor? ConditionalFormatColor { get; set; }

        /// <summary>
        /// Gets or sets the value of first conditional format. You can specify a
        /// numeric value, any legal formula, or a cell address here.
        /// </summary>
        public string? PrimaryValue { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the value of second conditional format. You can specify a
        /// numeric value, any legal formula, or a cell address here.
        /// </summary>
        public string? SecondaryValue { get; set; }

        /// <summary>
        /// Gets or sets the target range for the conditional formatting; Example of range(start address: 'S1', endAddres: 'S2').
        /// </summary>
        public string? Range { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the formatting options.
        /// </summary>
        public CellFormat? Format { get; set; } = new CellFormat();

        /// <summary>
        /// A new GUID string is generated for every instance, so two rules built with identical
        /// settings still carry different ids.
        /// </summary>
        internal string? RuleId { get; set; } = System.Guid.NewGuid().ToString();

        /// <summary>
        /// This class never assigns it, so it stays null until set.
        /// </summary>
        internal string? WorksheetName { get; set; }

        /// <summary>
        /// Starts null, unlike Format, which gets a default object.
        /// </summary>
        internal List<string>? ColorScaleColors { get; set; }

        /// <summary>
        /// The XlsIO format this rule was last written as or read from, so that undoing the rule's
        /// add, or a history step that replaces a range's rules, removes that format and no other.
        /// Null until the rule is written or read.
        /// </summary>
        internal Syncfusion.XlsIO.IConditionalFormat? XlsIOFormat { get; set; }
    }
}
