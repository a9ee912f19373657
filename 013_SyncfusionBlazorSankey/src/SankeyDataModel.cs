/*
 * The data the diagram draws: nodes, the links that carry values between them, and the pair of
 * lists the layout works on. Doubles left at NaN are unset and fall back to the settings or the
 * theme.
 */
namespace Syncfusion.Blazor.Sankey
{
    using System.Collections.Generic;

    /// <summary>
    /// Text shown beside a node.
    /// </summary>
    public class SankeyDataLabel
    {
        public string Text { get; set; } = string.Empty;
    }

    /// <summary>
    /// One node of the diagram.
    /// </summary>
    public class SankeyDataNode
    {
        public string Id { get; set; } = string.Empty;

        public SankeyDataLabel Label { get; set; }

        public string Color { get; set; } = string.Empty;

        public double Padding { get; set; } = double.NaN;

        public double Width { get; set; } = double.NaN;

        public double Offset { get; set; } = double.NaN;

        public double Opacity { get; set; } = double.NaN;

        public SankeyNodeAlign Alignment { get; set; }
    }

    /// <summary>
    /// One flow from a source node to a target node.
    /// </summary>
    public class SankeyDataLink
    {
        public string SourceId { get; set; } = string.Empty;

        public string TargetId { get; set; } = string.Empty;

        public double Value { get; set; }

        public string Color { get; set; } = string.Empty;

        public SankeyColorType? ColorType { get; set; }

        public double Opacity { get; set; } = double.NaN;
    }

    /// <summary>
    /// The nodes and links laid out together.
    /// </summary>
    public class SankeyDataModel
    {
        public List<SankeyDataNode> Nodes { get; set; } = new List<SankeyDataNode>();

        public List<SankeyDataLink> Links { get; set; } = new List<SankeyDataLink>();
    }

    public enum SankeyOrientation
    {
        Horizontal,
        Vertical
    }

    public enum SankeyLegendPosition
    {
        Auto,
        Top,
        Bottom,
        Left,
        Right
    }

    public enum SankeyColorType
    {
        Blend,
        Source,
        Target
    }

    public enum SankeyNodeAlign
    {
        Left,
        Right,
        Top,
        Bottom,
        Center
    }

    public enum SankeyExportType
    {
        PNG,
        JPEG,
        SVG,
        PDF
    }
}
