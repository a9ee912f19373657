/*
 * Holds the state for a field button and its drop-down entries. It keeps the field, a CSS class,
 * attribute, wrapper and content dictionaries, and one info string for each of sort, filter, value
 * type, edit and remove.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Generic drop-down entry with display text, an icon class and a value of any type T.
    /// </summary>
    internal class DropDownData<T>
    {
        internal string Text { get; set; }
        internal string IconCss { get; set; }
        internal T Value { get; set; }
    }
    internal class PivotButtonInfo
    {
        internal FieldOptions Field { get; set; }
        internal string ButtonClass { get; set; }
        internal Dictionary<string, object> ButtonAttributes { get; set; }
        internal Dictionary<string, object> ButtonWraperInfo { get; set; }
        internal Dictionary<string, object> ContentInfo { get; set; }
        internal string SortInfo { get; set; }
        internal string FilterInfo { get; set; }
        internal string ValueTypeInfo { get; set; }
        internal string EditInfo { get; set; }
        internal bool IsMeasureAvail { get; set; }
        internal int Index { get; set; }
        internal string RemoveInfo { get; set; }
    }
}
