/*
 * Carries the state of several dialogs and one menu: the filter, value field, number formatting,
 * calculated field and conditional dialogs, and the aggregate menu. Most hold a render flag plus
 * the field and target involved. AdvancedFilterInfo pairs a label filter with a value filter.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// ShowDialog and RenderDialog are independent flags. TreeData holds the member nodes to list
    /// in the dialog.
    /// </summary>
    internal class FilterDialogInfo
    {
        internal string FieldName { get; set; }
        internal List<TreeDataInfo> TreeData { get; set; }
        internal string Target { get; set; }
        internal bool IsDataOverflow { get; set; }
        internal bool ShowDialog { get; set; }
        internal bool RenderDialog { get; set; }
    }
    internal class AggregateMenuInfo
    {
        internal string FieldName { get; set; }
        internal bool RenderMenu { get; set; }
    }
    internal class NumberFormattingDialogInfo
    {
        internal bool RenderDialog { get; set; }
    }
    internal class ValueFieldDialogInfo
    {
        internal string FieldName { get; set; }
        internal string SummaryType { get; set; }
        internal string Target { get; set; }
        internal bool ShowDialog { get; set; }
        internal bool RenderDialog { get; set; }
    }

    internal class CalculatedFieldDialogInfo
    {
        internal bool RenderDialog { get; set; }
    }
    internal class AdvancedFilterInfo
    {
        internal Filter Label { get; set; }
        internal Filter Value { get; set; }
    }
    internal class ConditionalDialogInfo
    {
        internal bool RenderDialog { get; set; }
    }
}
