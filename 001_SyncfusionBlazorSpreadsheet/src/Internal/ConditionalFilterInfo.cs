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

        /// <summary>
        /// The operator of the stored column condition, as ReapplyFiltersAsync reads it.
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// The logical operator joining the two stored conditions ("and" or "or").
        /// </summary>
        public string LogicalOperator { get; set; }

        /// <summary>
        /// Whether the first stored condition is a negated ("Not...") operator.
        /// </summary>
        public bool NotCondition1 { get; set; }

        /// <summary>
        /// Whether the second stored condition is a negated ("Not...") operator.
        /// </summary>
        public bool NotCondition2 { get; set; }
    }
}
