#nullable disable warnings
#pragma warning disable CS0414
#pragma warning disable CS1591

using System;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the size with width and height.
    /// </summary>
    public class Size
    {
        /// <summary>Width.</summary>
        public double Width { get; set; }
        /// <summary>Height.</summary>
        public double Height { get; set; }
    }

    /// <summary>
    /// Represents the browser type details.
    /// </summary>
    public class BrowserType : Size
    {
        /// <summary>IsIE.</summary>
        public bool IsIE { get; set; }
    }

    /// <summary>
    /// Represents the points with x and y.
    /// </summary>
    public class Points
    {
        /// <summary>X point.</summary>
        public double X { get; set; }
        /// <summary>Y point.</summary>
        public double Y { get; set; }
    }

    /// <summary>
    /// Represents the the theme style properties.
    /// </summary>
    public class ThemeStyle
    {
        /// <summary>Background color.</summary>
        internal string BackgroundColor { get; set; }
        /// <summary>TitleFontColor.</summary>
        internal string TitleFontColor { get; set; }
        /// <summary>TitleFontSize.</summary>
        internal string TitleFontSize { get; set; }
        /// <summary>TooltipFillColor.</summary>
        internal string TooltipFillColor { get; set; }
        /// <summary>TooltipFontColor.</summary>
        internal string TooltipFontColor { get; set; }
        /// <summary>TooltipFontSize.</summary>
        internal string TooltipFontSize { get; set; }
        /// <summary>TooltipBorderColor.</summary>
        internal string TooltipBorderColor { get; set; }
        /// <summary>TooltipBorderWidth.</summary>
        internal int TooltipBorderWidth { get; set; }
        /// <summary>LabelColor.</summary>
        internal string LabelColor { get; set; }
        /// <summary>LineColor.</summary>
        internal string LineColor { get; set; }
        /// <summary>MajorTickColor.</summary>
        internal string MajorTickColor { get; set; }
        /// <summary>MinorTickColor.</summary>
        internal string MinorTickColor { get; set; }
        /// <summary>PointerColor.</summary>
        internal string PointerColor { get; set; }
        /// <summary>ContainerBackground.</summary>
        internal string ContainerBackground { get; set; }
        /// <summary>FontFamily.</summary>
        internal string FontFamily { get; set; }
        /// <summary>FontSize.</summary>
        internal string FontSize { get; set; }
        /// <summary>FontWeight.</summary>
        internal string FontWeight { get; set; }
        /// <summary>FontStyle.</summary>
        internal string FontStyle { get; set; }
        /// <summary>TitleFontStyle.</summary>
        internal string TitleFontStyle { get; set; }
        /// <summary>TitleFontWeight.</summary>
        internal string TitleFontWeight { get; set; }
        /// <summary>ContainerBorderColor.</summary>
        internal string ContainerBorderColor { get; set; }
    }

    /// <summary>
    /// Represents the rectangle options with dimensions and styling properties.
    /// </summary>
    public class RectOptions : Points
    {
        /// <summary>Width.</summary>
        internal double Width { get; set; }
        /// <summary>Height.</summary>
        internal double Height { get; set; }
        /// <summary>StrokeWidth.</summary>
        internal double StrokeWidth { get; set; }
        /// <summary>Fill.</summary>
        internal string Fill { get; set; }
        /// <summary>Id.</summary>
        internal string Id { get; set; }
        /// <summary>Stroke.</summary>
        internal string Stroke { get; set; }
        /// <summary>Path.</summary>
        internal string Path { get; set; }
        /// <summary>DashArray.</summary>
        internal string DashArray { get; set; }
        /// <summary>Opacity.</summary>
        internal double Opacity { get; set; }
        /// <summary>Type.</summary>
        internal ContainerType Type { get; set; }
        /// <summary>ImageUrl.</summary>
        internal string ImageUrl { get; set; }
        /// <summary>MarkType.</summary>
        internal MarkerType MarkType { get; set; }
        /// <summary>Radius.</summary>
        internal double Radius { get; set; }
        /// <summary>AxisIndex.</summary>
        internal int AxisIndex { get; set; }
        /// <summary>RadialColor.</summary>
        internal string RadialColor { get; set; }
        /// <summary>LinearColor.</summary>
        internal string LinearColor { get; set; }
        /// <summary>Label.</summary>
        internal string Label { get; set; }
        /// <summary>Text.</summary>
        internal string Text { get; set; }
        /// <summary>TextStyle object.</summary>
        internal string TextStyle { get; set; }
    }

    /// <summary>
    /// Represents the text options for text elements with anchor, font, and visibility properties.
    /// </summary>
    public class TextOptions : Points
    {
        /// <summary>Id.</summary>
        internal string Id { get; set; }
        /// <summary>Fill.</summary>
        internal string Fill { get; set; }
        /// <summary>FontSize.</summary>
        internal string FontSize { get; set; }
        /// <summary>FontStyle.</summary>
        internal string FontStyle { get; set; }
        /// <summary>FontFamily.</summary>
        internal string FontFamily { get; set; }
        /// <summary>FontWeight.</summary>
        internal string FontWeight { get; set; }
        /// <summary>TextAnchor.</summary>
        internal string TextAnchor { get; set; }
        /// <summary>Text.</summary>
        internal string Text { get; set; }
        /// <summary>Transform.</summary>
        internal string Transform { get; set; }
        /// <summary>Opacity.</summary>
        internal double Opacity { get; set; }
        /// <summary>Description.</summary>
        internal string Description { get; set; }
    }

    /// <summary>
    /// Represents the DOMRect.
    /// </summary>
    public class DomRect : Points
    {
        /// <summary>DOMRect.Bottom option.</summary>
        public double Bottom { get; set; }
        /// <summary>DOMRect.Height option.</summary>
        public double Height { get; set; }
        /// <summary>DOMRect.Left option.</summary>
        public double Left { get; set; }
        /// <summary>DOMRect.Right option.</summary>
        public double Right { get; set; }
        /// <summary>DOMRect.Top option.</summary>
        public double Top { get; set; }
        /// <summary>DOMRect.Width option.</summary>
        public double Width { get; set; }
    }

    /// <summary>
    /// Represents the positioning and content properties for tooltip dom rectangle.
    /// </summary>
    public class TooltipDomRect
    {
        /// <summary>TextOptions.</summary>
        internal TextOptions TooltipText { get; set; }
        /// <summary>Border.</summary>
        internal Border TooltipBorder { get; set; }
        /// <summary>Left position.</summary>
        internal string Left { get; set; }
        /// <summary>Top position.</summary>
        internal string Top { get; set; }
    }
}
#pragma warning restore CS0414
#pragma warning restore CS1591
