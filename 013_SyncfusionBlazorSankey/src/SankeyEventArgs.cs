/*
 * The arguments of the diagram's events, and the pointer, key and size data the browser script
 * sends to its JSInvokable handlers.
 */
namespace Syncfusion.Blazor.Sankey
{
    public class SankeyNodeEventArgs
    {
        public SankeyDataNode Node { get; set; }
    }

    public class SankeyLinkEventArgs
    {
        public SankeyDataLink Link { get; set; }
    }

    public class SankeyLegendRenderEventArgs
    {
        public string Text { get; set; }

        public string Fill { get; set; }

        public bool Cancel { get; set; }
    }

    public class SankeyLegendItemHoverEventArgs
    {
        public SankeyDataNode Node { get; set; }

        public bool Cancel { get; set; }
    }

    public class SankeyEventFont
    {
        public string Color { get; set; }

        public string FontFamily { get; set; }

        public string Size { get; set; }

        public string FontStyle { get; set; }

        public string FontWeight { get; set; }

        /// <summary>
        /// Unlike the string fields, Opacity is a double, so it is 0 when nobody sets it, not null.
        /// </summary>
        public double Opacity { get; set; }
    }

    public class SankeyLabelRenderEventArgs
    {
        public string Text { get; set; }

        public SankeyDataNode Node { get; set; }

        public double Value { get; set; }

        public bool Cancel { get; set; }

        public SankeyEventFont LabelStyle { get; set; }
    }

    public class SankeyNodeRenderEventArgs
    {
        public SankeyDataNode Node { get; set; }

        public string Fill { get; set; }
    }

    public class SankeyLinkRenderEventArgs
    {
        public SankeyDataLink Link { get; set; }

        public string Fill { get; set; }
    }

    public class SankeySize
    {
        public double Width { get; set; }

        public double Height { get; set; }
    }

    /// <summary>
    /// The constructor takes the current size first and the previous size second. The properties
    /// are declared in the opposite order, so a call that passes (old, new) swaps them without any
    /// error.
    /// </summary>
    public class SankeySizeChangedEventArgs
    {
        /// <summary>
        /// The new size measured from the container, and the chart's size before it.
        /// </summary>
        public SankeySizeChangedEventArgs(SankeySize currentSize, SankeySize previousSize)
        {
            // The constructor stores both SankeySize references as given.
            PreviousSize = previousSize;
            CurrentSize = currentSize;
        }

        public SankeySize PreviousSize { get; set; }

        public SankeySize CurrentSize { get; set; }
    }

    public class SankeyTooltipRenderEventArgs
    {
        public string Text { get; set; }

        public bool Cancel { get; set; }

        public SankeyDataNode Node { get; set; }

        public SankeyDataLink Link { get; set; }
    }

    public class SankeyExportedEventArgs
    {
        public string Base64 { get; set; }

        public string BlobUrl { get; set; }
    }

    /// <summary>
    /// The fields of the pointer and key classes are filled by JSON deserialization when the
    /// browser script calls a JSInvokable handler. Renaming a property changes which script field
    /// it binds to.
    /// </summary>
    public class SankeyMouseEventArgs
    {
        public string Type { get; set; }

        public double MouseX { get; set; }

        public double MouseY { get; set; }

        public double SvgOffsetX { get; set; }

        public double SvgOffsetY { get; set; }

        /// <summary>
        /// Target is a plain string as sent by the script, not a reference to a node or link
        /// object.
        /// </summary>
        public string Target { get; set; }
    }

    public class SankeyKeyboardEventArgs
    {
        /// <summary>
        /// Key is a string and the modifiers are separate flags. A handler has to check ShiftKey
        /// and CtrlKey itself to tell, for example, Tab from Shift+Tab.
        /// </summary>
        public string Key { get; set; }

        public bool ShiftKey { get; set; }

        public bool CtrlKey { get; set; }
    }
}
