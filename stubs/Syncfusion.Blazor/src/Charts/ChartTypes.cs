// Stand-in: enums and event args of Syncfusion.Blazor.Charts (replace the vendor's chart types)
// with the names the callers use.
namespace Syncfusion.Blazor.Charts
{
    public enum ChartSeriesType
    {
        Line,
        Spline,
        StepLine,
        MultiColoredLine,
        Area,
        RangeArea,
        Column,
        Bar,
        Scatter,
        StackingColumn,
        StackingColumn100,
        StackingBar,
        StackingBar100,
        StackingArea,
        StackingArea100,
        StackingLine,
        StackingLine100,
    }

    public enum ValueType
    {
        Double,
        DateTime,
        Category,
        DateTimeCategory,
        Logarithmic,
    }

    public enum ZoomMode
    {
        XY,
        X,
        Y,
    }

    /// <summary>When the zoom toolbar shows: Always, only while zoomed (Hide hides it otherwise), or None.</summary>
    public enum ToolbarMode
    {
        Always,
        Hide,
        None,
    }

    public enum ToolbarItems
    {
        Zoom,
        ZoomIn,
        ZoomOut,
        Pan,
        Reset,
    }

    public enum ChartShape
    {
        Circle,
        Rectangle,
        Triangle,
        InvertedTriangle,
        Diamond,
        Cross,
        HorizontalLine,
        VerticalLine,
        Pentagon,
        None,
    }

    public enum EdgeLabelPlacement
    {
        None,
        Hide,
        Shift,
    }

    public enum TextOverflow
    {
        None,
        Wrap,
        Trim,
    }

    public enum ExportType
    {
        PNG,
        JPEG,
        SVG,
        PDF,
    }

    /// <summary>Raised after the chart has been drawn.</summary>
    public class LoadedEventArgs
    {
        public string Name { get; set; } = "Loaded";

        public SfChart Chart { get; set; }
    }

    /// <summary>Raised for each axis label before it is drawn; set Text or Cancel to change or hide it.</summary>
    public partial class AxisLabelRenderEventArgs
    {
        public string AxisName { get; set; }

        public double Value { get; set; }

        public string Text { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>The visible range of an axis.</summary>
    public class VisibleRangeModel
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public double Delta { get; set; }

        public double Interval { get; set; }
    }

    public class AxisData
    {
        public string AxisName { get; set; }

        public double ZoomFactor { get; set; }

        public double ZoomPosition { get; set; }

        public VisibleRangeModel AxisRange { get; set; }
    }

    /// <summary>Raised when a zoom or pan ends, with each axis's new zoom.</summary>
    public class ZoomingEventArgs
    {
        public string Name { get; set; } = "OnZoomEnd";

        public bool Cancel { get; set; }

        public List<AxisData> AxisCollection { get; set; }
    }

    /// <summary>Raised when an export finishes; Base64 holds the file as a data URL.</summary>
    public class ExportEventArgs
    {
        public string Base64 { get; set; }

        public string DataUrl { get; set; }
    }
}
