/*
 * The argument classes of the gauge's events (see LinearGaugeEvents). The gauge fills them and
 * reads back what a handler changed: Cancel stops the action, Text and Content replace what is
 * drawn, and Value and the indexes of ValueChangeEventArgs decide which pointer takes which value.
 */
using Syncfusion.Blazor.LinearGauge.Internal;

namespace Syncfusion.Blazor.LinearGauge
{
    /// <summary>
    /// Arguments of the TooltipRendering event.
    /// </summary>
    public class TooltipRenderEventArgs
    {
        /// <summary>Gets or sets the tooltip text.</summary>
        public string Content { get; set; }

        /// <summary>Gets or sets the tooltip anchor, relative to the gauge.</summary>
        public Points Location { get; set; }

        /// <summary>Gets or sets a value indicating whether the tooltip is not shown.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of the OnDragStart, OnDrag and OnDragEnd events.
    /// </summary>
    public class PointerDragEventArgs
    {
        /// <summary>Gets or sets the index of the dragged pointer's axis.</summary>
        public int AxisIndex { get; set; }

        /// <summary>Gets or sets the index of the dragged pointer in its axis.</summary>
        public int PointerIndex { get; set; }

        /// <summary>Gets or sets the value under the pointer now.</summary>
        public double CurrentValue { get; set; }

        /// <summary>Gets or sets the value before the drag step.</summary>
        public double PreviousValue { get; set; }
    }

    /// <summary>
    /// Arguments of the gauge's mouse down, up and leave events.
    /// </summary>
    public class MouseEventArgs
    {
        /// <summary>Gets or sets the mouse X position.</summary>
        public double X { get; set; }

        /// <summary>Gets or sets the mouse Y position.</summary>
        public double Y { get; set; }

        /// <summary>Gets or sets the index of the axis under the mouse.</summary>
        public double AxisIndex { get; set; }

        /// <summary>Gets or sets the index of the pointer under the mouse.</summary>
        public double PointerIndex { get; set; }

        /// <summary>Gets or sets the index of the range under the mouse.</summary>
        public double RangeIndex { get; set; }

        /// <summary>Gets or sets the index of the annotation under the mouse.</summary>
        public double AnnotationIndex { get; set; }

        /// <summary>Gets or sets a value indicating whether the event is cancelled.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of the AxisLabelRendering event, raised once per label.
    /// </summary>
    public class AxisLabelRenderEventArgs
    {
        /// <summary>Gets or sets the label text.</summary>
        public string Text { get; set; }

        /// <summary>Gets or sets the axis value of the label.</summary>
        public double AxisValue { get; set; }

        /// <summary>Gets or sets a value indicating whether the label is left out.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of the AnnotationRendering event.
    /// </summary>
    public class AnnotationRenderEventArgs
    {
        /// <summary>Gets or sets the annotation content.</summary>
        public string Content { get; set; }

        /// <summary>Gets or sets the annotation font.</summary>
        public LinearGaugeAnnotationFont TextStyle { get; set; }

        /// <summary>Gets or sets a value indicating whether the annotation is left out.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of the Resizing event.
    /// </summary>
    public class ResizeEventArgs
    {
        /// <summary>Gets or sets the size before the resize.</summary>
        public Size PreviousSize { get; set; }

        /// <summary>Gets or sets the size after the resize.</summary>
        public Size CurrentSize { get; set; }
    }

    /// <summary>
    /// Arguments of the ValueChange event raised when a drag ends.
    /// </summary>
    public class ValueChangeEventArgs
    {
        /// <summary>Gets or sets the axis index.</summary>
        public int AxisIndex { get; set; }

        /// <summary>Gets or sets the pointer index.</summary>
        public int PointerIndex { get; set; }

        /// <summary>Gets or sets the new pointer value.</summary>
        public double Value { get; set; }

        /// <summary>Gets or sets a value indicating whether the pointer keeps its old value.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of the OnPrint event.
    /// </summary>
    public class PrintEventArgs
    {
        /// <summary>Gets or sets a value indicating whether printing is cancelled.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of the OnLoad event, raised before each layout.
    /// </summary>
    public class LoadEventArgs
    {
        /// <summary>Gets or sets a value indicating whether the event is cancelled.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Arguments of the Loaded event, raised after each layout.
    /// </summary>
    public class LoadedEventArgs
    {
        /// <summary>Gets or sets a value indicating whether the event is cancelled.</summary>
        public bool Cancel { get; set; }

        /// <summary>Gets or sets the size the gauge was laid out in.</summary>
        public Size CurrentSize { get; set; }
    }
}
