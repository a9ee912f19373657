using System;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the serialized filter parameters used for applying a two-criteria
    /// filter operation to a worksheet cell range.
    /// </summary>
    internal class ConditionalFilterInfo
    {
        /// <summary>
        /// Gets the comparison operator for the first filter condition.
        /// </summary>
        public string Operator1 { get; set; }

        /// <summary>
        /// Gets the first value to compare against the cell value.
        /// </summary>
        public object Value1 { get; set; }

        /// <summary>
        /// Gets the comparison operator for the second filter condition.
        /// </summary>
        public string Operator2 { get; set; }

        /// <summary>
        /// Gets the second value to compare against the cell value.
        /// </summary>
        public object Value2 { get; set; }

        /// <summary>
        /// Gets the logical predicate combining both conditions.
        /// Accepted values: "AND", "OR".
        /// </summary>
        public string Predicate { get; set; }
    }
}
