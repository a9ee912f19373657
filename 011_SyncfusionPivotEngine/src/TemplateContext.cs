/*
 * Carries the details of one pivot cell for a template to read: its field, value, formatted text,
 * axis, position, spans, total and drill flags, value sort details, and the row and column groups
 * it falls within. It holds data only and runs no logic.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Text.Json.Serialization;
namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Value, ColumnIndex, RowIndex, ColumnSpan and RowSpan are all non-nullable doubles, so an
    /// unset one reads as 0. ColumnHeaders and RowHeaders are single strings rather than lists.
    /// ValueSortInfo is a loosely typed string-to-object dictionary that stays null until assigned.
    /// </summary>
    public class TemplateContext
    {

        /// <summary>
        /// Returns the field name of the column headers, row headers, or value cells.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Returns the value associated with the cell
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Returns the axis of the cell
        /// </summary>
        public string Axis { get; set; }

        /// <summary>
        /// Returns the formatted text of the cell
        /// </summary> 
        public string FormattedText { get; set; }

        /// <summary>
        /// Returns a boolean value that indicates whether the cell is a part of a grand total cell
        /// </summary> 
        public bool IsGrandTotal { get; set; }

        /// <summary>
        /// Returns a boolean value that indicates whether the cells is a part of the drilled up/down members
        /// </summary> 
        public bool IsDrilled { get; set; }

        /// <summary>
        /// Returns a boolean value that indicates whether the cells has children
        /// </summary>
        public bool HasChild { get; set; }

        /// <summary>
        /// Returns the total number of columns that the cell spans
        /// </summary>
        public double ColumnSpan { get; set; }

        /// <summary>
        /// Returns the total number of rows that the cell spans
        /// </summary>
        public double RowSpan { get; set; }

        /// <summary>
        /// Returns a collection of all value sort information of the cells
        /// </summary>
        public Dictionary<string, object> ValueSortInfo { get; set; }

        /// <summary>
        /// Returns the position of the cell along the x-axis
        /// </summary>
        public double ColumnIndex { get; set; }

        /// <summary>
        /// Returns the position of the cell along the y-axis
        /// </summary>
        public double RowIndex { get; set; }

        /// <summary>
        /// Returns the column groups that the cell falls within
        /// </summary>
        public string ColumnHeaders { get; set; }

        /// <summary>
        /// Returns the row groups that the cell falls within
        /// </summary>
        public string RowHeaders { get; set; }

        /// <summary>
        /// Returns a boolean value that indicates whether the goal is total ("Grand Total" or "Sub Total")
        /// </summary>
        public bool IsTotal { get; set; }
    }
}
