// Stand-in: the DataVizCommon drawing types, enums, small chart helper types and helper components
// that the 3-D chart (005) uses and the rest of this stand-in lacks (replace the vendor's
// DataVizCommon and Common.Enums pieces), written from their callers in 005. SvgRendering writes
// plain SVG elements into a RenderTreeBuilder and keeps the lists of what it drew (a text's content
// is a small component that SvgText.ChangeText redraws); the tooltip components render a plain
// absolutely positioned div.
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Common.Enums
{
    public enum LabelPlacement
    {
        BetweenTicks,
        OnTicks,
    }
}

namespace Syncfusion.Blazor.DataVizCommon
{
    public enum Alignment
    {
        Near,
        Center,
        Far,
    }

    public enum LegendShape
    {
        SeriesType,
        Circle,
        Rectangle,
        Triangle,
        Diamond,
        InvertedTriangle,
        Pentagon,
        HorizontalLine,
        VerticalLine,
        Cross,
        Image,
    }

    public enum TextWrap
    {
        Normal,
        Wrap,
        AnyWhere,
        NoWrap,
    }

    public enum LabelOverflow
    {
        Trim,
        Ellipsis,
        Clip,
        None,
    }

    public enum LabelIntersectAction
    {
        None,
        Hide,
        Trim,
        Wrap,
        MultipleRows,
        Rotate45,
        Rotate90,
    }

    public enum EmptyPointMode
    {
        Gap,
        Zero,
        Drop,
        Average,
    }

    public enum ChartRangePadding
    {
        Auto,
        None,
        Normal,
        Additional,
        Round,
    }

    public enum AnimationType
    {
        Rect,
        Progressive,
    }

    public enum ShapeName
    {
        Circle,
        Image,
        Path,
    }

    public enum HighlightMode
    {
        None,
        Series,
        Point,
        Cluster,
    }

    public enum SelectionPattern
    {
        None,
        Chessboard,
        Dots,
        DiagonalForward,
        Crosshatch,
        Pacman,
        DiagonalBackward,
        Grid,
        Turquoise,
        Star,
        Triangle,
        Circle,
        Tile,
        HorizontalDash,
        VerticalDash,
        Rectangle,
        Box,
        VerticalStripe,
        Bubble,
        HorizontalStripe,
    }

    public class Rect
    {
        public Rect()
        {
        }

        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class DoubleRange
    {
        public DoubleRange(double start, double end)
        {
            Start = Math.Min(start, end);
            End = Math.Max(start, end);
        }

        public double Start { get; set; }
        public double End { get; set; }
        public double Delta => End - Start;
    }

    public class Thickness
    {
        public Thickness(double left, double right, double top, double bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    public class ChartFontOptions
    {
        public string FontFamily { get; set; } = string.Empty;
        public string FontWeight { get; set; } = string.Empty;
        public string FontStyle { get; set; } = string.Empty;
        public string Color { get; set; } = string.Empty;
        public string Size { get; set; } = string.Empty;
        public double Opacity { get; set; } = 1;
        public Alignment TextAlignment { get; set; } = Alignment.Center;
        public Charts.TextOverflow TextOverflow { get; set; } = Charts.TextOverflow.Trim;
    }

    public partial class TextOptions
    {
        public TextOptions()
        {
        }

        public TextOptions(string x, string y, string fill, ChartFontOptions font, string text, string textAnchor, string id, string transform = "", string labelRotation = "", string baseline = "", string accessibilityText = "", string role = "", string tabIndex = "", string ariaHidden = "")
        {
            X = x;
            Y = y;
            Fill = fill;
            Font = font ?? new ChartFontOptions();
            FontSize = Font.Size;
            FontFamily = Font.FontFamily;
            FontStyle = Font.FontStyle;
            FontWeight = Font.FontWeight;
            Text = text;
            TextAnchor = textAnchor;
            Id = id;
            Transform = !string.IsNullOrEmpty(transform) ? transform : (labelRotation ?? string.Empty).Contains("rotate", StringComparison.Ordinal) ? labelRotation : string.Empty;
            DominantBaseline = baseline == "undefined" ? string.Empty : baseline;
            AccessibilityText = accessibilityText;
            TabIndex = tabIndex;
        }

        public ChartFontOptions Font { get; set; } = new ChartFontOptions();
        public List<string> TextCollection { get; set; } = new List<string>();
        public string TabIndex { get; set; } = string.Empty;
    }

    public partial class PathOptions
    {
        public PathOptions()
        {
        }

        public PathOptions(string id, string direction, string dashArray, double strokeWidth, string fill, double opacity, string stroke, string visibility = "", string clipPath = "", string title = "", string tabIndex = "", string transform = "", string style = "", string accessibilityText = "")
        {
            Id = id;
            Direction = direction;
            StrokeDashArray = dashArray;
            StrokeWidth = strokeWidth;
            Fill = fill;
            Opacity = opacity;
            Stroke = stroke;
            Visibility = visibility;
            ClipPath = clipPath;
            Title = title;
            TabIndex = tabIndex;
            Transform = transform;
            Style = style;
            AccessibilityText = accessibilityText;
        }

        public string TabIndex { get; set; } = string.Empty;
        public string Transform { get; set; } = string.Empty;
        public string Style { get; set; } = string.Empty;
    }

    public partial class RectOptions
    {
        public RectOptions()
        {
        }

        public RectOptions(string id, double x, double y, double width, double height, double strokeWidth, string stroke, string fill, double rx = 0, double ry = 0, double opacity = 1, string dashArray = "", string style = "", string transform = "", string tabIndex = "", string ariaHidden = "", string accessibilityText = "")
        {
            Id = id;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            StrokeWidth = strokeWidth;
            Stroke = stroke;
            Fill = fill;
            Rx = rx;
            Ry = ry;
            Opacity = opacity;
            DashArray = dashArray;
            Style = style;
            Transform = transform;
            TabIndex = tabIndex;
            AriaHidden = ariaHidden;
            AccessibilityText = accessibilityText;
        }

        public double Rx { get; set; }
        public double Ry { get; set; }
        public string Style { get; set; } = string.Empty;
    }

    public class ImageOptions
    {
        public string Id { get; set; } = string.Empty;
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public string Href { get; set; } = string.Empty;
        public string PreserveAspectRatio { get; set; } = "none";
        public string Visibility { get; set; } = string.Empty;
    }

    public class EllipseOptions
    {
        public string Id { get; set; } = string.Empty;
        public double Cx { get; set; }
        public double Cy { get; set; }
        public double Rx { get; set; }
        public double Ry { get; set; }
        public string Fill { get; set; } = string.Empty;
        public string Stroke { get; set; } = string.Empty;
        public double StrokeWidth { get; set; }
        public double Opacity { get; set; } = 1;
        public string StrokeDashArray { get; set; } = string.Empty;
        public string Visibility { get; set; } = string.Empty;
        public string AccessibilityText { get; set; } = string.Empty;
    }

    public class SymbolOptions
    {
        public ShapeName ShapeName { get; set; } = ShapeName.Path;
        public PathOptions PathOption { get; set; } = new PathOptions();
        public EllipseOptions EllipseOption { get; set; } = new EllipseOptions();
        public ImageOptions ImageOption { get; set; } = new ImageOptions();
    }

    public class LegendSymbols
    {
        public SymbolOptions FirstSymbol { get; set; }
        public SymbolOptions SecondSymbol { get; set; }
        public TextOptions TextOption { get; set; }
        public int Index { get; set; }
    }

    public class SymbolLocation
    {
        public SymbolLocation()
        {
        }

        public SymbolLocation(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class LabelLocation
    {
        public LabelLocation(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class PointXY
    {
        public double X { get; set; }
        public double Y { get; set; }
        public int SeriesIndex { get; set; }
        public int PointIndex { get; set; }
    }

    public class StackValues
    {
        public StackValues(List<double> startValues, List<double> endValues)
        {
            StartValues = startValues;
            EndValues = endValues;
        }

        public List<double> StartValues { get; set; }
        public List<double> EndValues { get; set; }
    }

    public class AnimationOptions
    {
        public AnimationOptions(string id, AnimationType type)
        {
            Id = id;
            Type = type;
        }

        public string Id { get; set; }
        public AnimationType Type { get; set; }
    }

    public class ChartLegendRegionsAndIndexes
    {
        public ChartLegendRegionsAndIndexes(double x, double y, double width, double height, int index)
        {
            Rect = new Rect(x, y, width, height);
            Index = index;
        }

        public Rect Rect { get; set; }
        public int Index { get; set; }
    }

    public class PatternOptions
    {
        public string Id { get; set; } = string.Empty;
        public string Pattern { get; set; } = string.Empty;
        public string Color { get; set; } = string.Empty;
        public double Opacity { get; set; } = 1;
    }

    /// <summary>A text element drawn by SvgRendering, kept so that its text can be read and changed later.</summary>
    public class SvgText
    {
        internal Action Changed { get; set; }
        public string Id { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;

        public void ChangeText(string text, object style)
        {
            Text = text;
            Changed?.Invoke();
        }
    }

    /// <summary>Writes SVG elements into a render tree and keeps the elements it wrote.</summary>
    public class SvgRendering
    {
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        public List<PathOptions> PathElementList { get; set; } = new List<PathOptions>();
        public List<EllipseOptions> EllipseElementList { get; set; } = new List<EllipseOptions>();
        public List<SvgText> TextElementList { get; set; } = new List<SvgText>();
        public List<PathOptions> Path3DElementList { get; set; } = new List<PathOptions>();
        public List<RectOptions> RectElementList { get; set; } = new List<RectOptions>();

        public static string Num(double value) => double.IsNaN(value) ? "0" : value.ToString(Culture);

        public void RefreshElementList()
        {
            PathElementList.Clear();
            EllipseElementList.Clear();
            TextElementList.Clear();
            Path3DElementList.Clear();
            RectElementList.Clear();
        }

        private static void Attr(RenderTreeBuilder builder, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                builder.AddAttribute(1, name, value);
            }
        }

        public void RenderRect(RenderTreeBuilder builder, RectOptions options)
        {
            RectElementList.Add(options);
            builder.OpenElement(0, "rect");
            Attr(builder, "id", options.Id);
            builder.AddAttribute(1, "x", Num(options.X));
            builder.AddAttribute(1, "y", Num(options.Y));
            builder.AddAttribute(1, "width", Num(Math.Max(0, options.Width)));
            builder.AddAttribute(1, "height", Num(Math.Max(0, options.Height)));
            Attr(builder, "rx", options.Rx > 0 ? Num(options.Rx) : null);
            Attr(builder, "ry", options.Ry > 0 ? Num(options.Ry) : null);
            builder.AddAttribute(1, "fill", string.IsNullOrEmpty(options.Fill) ? "transparent" : options.Fill);
            Attr(builder, "stroke", options.Stroke);
            builder.AddAttribute(1, "stroke-width", Num(options.StrokeWidth));
            builder.AddAttribute(1, "opacity", Num(options.Opacity));
            Attr(builder, "stroke-dasharray", options.DashArray);
            Attr(builder, "transform", options.Transform);
            Attr(builder, "style", options.Style);
            Attr(builder, "aria-hidden", options.AriaHidden);
            Attr(builder, "aria-label", options.AccessibilityText);
            builder.CloseElement();
        }

        public void RenderPath(RenderTreeBuilder builder, PathOptions options)
        {
            PathElementList.Add(options);
            builder.OpenElement(0, "path");
            Attr(builder, "id", options.Id);
            builder.AddAttribute(1, "d", options.Direction ?? string.Empty);
            builder.AddAttribute(1, "fill", string.IsNullOrEmpty(options.Fill) ? "none" : options.Fill);
            Attr(builder, "stroke", options.Stroke);
            builder.AddAttribute(1, "stroke-width", Num(options.StrokeWidth));
            builder.AddAttribute(1, "opacity", Num(options.Opacity));
            Attr(builder, "stroke-dasharray", options.StrokeDashArray);
            Attr(builder, "visibility", options.Visibility);
            Attr(builder, "clip-path", options.ClipPath);
            Attr(builder, "transform", options.Transform);
            Attr(builder, "style", options.Style);
            Attr(builder, "tabindex", options.TabIndex);
            Attr(builder, "aria-label", options.Title);
            builder.CloseElement();
        }

        public void RenderEllipse(RenderTreeBuilder builder, EllipseOptions options)
        {
            EllipseElementList.Add(options);
            builder.OpenElement(0, "ellipse");
            Attr(builder, "id", options.Id);
            builder.AddAttribute(1, "cx", Num(options.Cx));
            builder.AddAttribute(1, "cy", Num(options.Cy));
            builder.AddAttribute(1, "rx", Num(options.Rx));
            builder.AddAttribute(1, "ry", Num(options.Ry));
            builder.AddAttribute(1, "fill", string.IsNullOrEmpty(options.Fill) ? "none" : options.Fill);
            Attr(builder, "stroke", options.Stroke);
            builder.AddAttribute(1, "stroke-width", Num(options.StrokeWidth));
            builder.AddAttribute(1, "opacity", Num(options.Opacity));
            Attr(builder, "visibility", options.Visibility);
            builder.CloseElement();
        }

        public void RenderImage(RenderTreeBuilder builder, ImageOptions options)
        {
            builder.OpenElement(0, "image");
            Attr(builder, "id", options.Id);
            builder.AddAttribute(1, "x", Num(options.X));
            builder.AddAttribute(1, "y", Num(options.Y));
            builder.AddAttribute(1, "width", Num(options.Width));
            builder.AddAttribute(1, "height", Num(options.Height));
            Attr(builder, "href", options.Href);
            Attr(builder, "preserveAspectRatio", options.PreserveAspectRatio);
            Attr(builder, "visibility", options.Visibility);
            builder.CloseElement();
        }

        public void RenderLine(RenderTreeBuilder builder, string id, double x1, double y1, double x2, double y2, string stroke, double strokeWidth)
        {
            builder.OpenElement(0, "line");
            Attr(builder, "id", id);
            builder.AddAttribute(1, "x1", Num(x1));
            builder.AddAttribute(1, "y1", Num(y1));
            builder.AddAttribute(1, "x2", Num(x2));
            builder.AddAttribute(1, "y2", Num(y2));
            builder.AddAttribute(1, "stroke", string.IsNullOrEmpty(stroke) ? "#dbdbdb" : stroke);
            builder.AddAttribute(1, "stroke-width", Num(strokeWidth));
            builder.CloseElement();
        }

        /// <summary>Writes a text element; several lines (TextCollection) become tspans one line apart.</summary>
        public void RenderText(RenderTreeBuilder builder, TextOptions options, string ariaHidden = "", string clipPath = "")
        {
            var text = new SvgText { Id = options.Id, Text = options.Text };
            TextElementList.Add(text);
            builder.OpenElement(0, "text");
            Attr(builder, "id", options.Id);
            builder.AddAttribute(1, "x", options.X);
            builder.AddAttribute(1, "y", options.Y);
            builder.AddAttribute(1, "fill", string.IsNullOrEmpty(options.Fill) ? "#000000" : options.Fill);
            Attr(builder, "font-size", options.FontSize);
            Attr(builder, "font-family", options.FontFamily);
            Attr(builder, "font-style", options.FontStyle);
            Attr(builder, "font-weight", options.FontWeight);
            Attr(builder, "text-anchor", options.TextAnchor);
            Attr(builder, "dominant-baseline", options.DominantBaseline);
            Attr(builder, "transform", options.Transform);
            Attr(builder, "tabindex", options.TabIndex);
            Attr(builder, "aria-label", options.AccessibilityText);
            Attr(builder, "aria-hidden", ariaHidden);
            Attr(builder, "clip-path", clipPath);
            if (options.TextCollection != null && options.TextCollection.Count > 1)
            {
                double size = double.TryParse((options.FontSize ?? string.Empty).Replace("px", string.Empty, StringComparison.Ordinal), NumberStyles.Float, Culture, out double s) ? s : 12;
                for (int i = 0; i < options.TextCollection.Count; i++)
                {
                    builder.OpenElement(2, "tspan");
                    builder.AddAttribute(3, "x", options.X);
                    builder.AddAttribute(3, "dy", i == 0 ? "0" : Num(size * 1.2));
                    builder.AddContent(4, options.TextCollection[i]);
                    builder.CloseElement();
                }
            }
            else if (options.TextCollection != null && options.TextCollection.Count == 1)
            {
                builder.AddContent(5, options.TextCollection[0]);
            }
            else
            {
                // The text is drawn by a small component, so ChangeText redraws it on its own.
                builder.OpenComponent<SvgTextContent>(6);
                builder.AddAttribute(7, nameof(SvgTextContent.Text), text);
                builder.AddAttribute(8, nameof(SvgTextContent.Options), options);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>Opens a g element (closed by the caller) with the attributes that are set.</summary>
        public void OpenGroupElement(RenderTreeBuilder builder, string id, string transform = "", string clipPath = "", string style = "", string role = "", string ariaLabel = "", string tabIndex = "", string className = "", string opacity = "", string ariaHidden = "")
        {
            builder.OpenElement(0, "g");
            Attr(builder, "id", id);
            Attr(builder, "transform", transform);
            Attr(builder, "clip-path", clipPath);
            Attr(builder, "style", style);
            Attr(builder, "role", role);
            Attr(builder, "aria-label", ariaLabel);
            Attr(builder, "tabindex", tabIndex);
            Attr(builder, "class", className);
            Attr(builder, "opacity", opacity);
            Attr(builder, "aria-hidden", ariaHidden);
        }

        /// <summary>Opens a clipPath element (closed by the caller).</summary>
        public static void OpenClipPath(RenderTreeBuilder builder, string id)
        {
            builder.OpenElement(0, "clipPath");
            builder.AddAttribute(1, "id", id);
        }
    }

    /// <summary>
    /// The content of a text element that RenderText wrote. ChangeText keeps the new text in the
    /// element's options (a later redraw of the owner shows it too) and redraws this content.
    /// </summary>
    internal sealed class SvgTextContent : ComponentBase
    {
        [Parameter]
        public SvgText Text { get; set; }

        [Parameter]
        public TextOptions Options { get; set; }

        protected override void OnParametersSet()
        {
            SvgText text = Text;
            TextOptions options = Options;
            text.Changed = () =>
            {
                options.Text = text.Text;
                InvokeAsync(StateHasChanged);
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, Options.Text);
        }
    }

    /// <summary>The chart tooltip host: shows template content at a location.</summary>
    public class ChartTooltipComponent : ComponentBase
    {
        private RenderFragment content;
        private string style = "display:none";

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }

        /// <summary>Shows <paramref name="template"/> for <paramref name="data"/> at the location's X and Y (read from the location object).</summary>
        public void ChangeChart3DContent(RenderFragment<object> template, object location, object data, bool show, object chart, object textStyle, object border, bool isFadeOut, bool isRtl)
        {
            double x = ReadNumber(location, "X");
            double y = ReadNumber(location, "Y");
            content = template?.Invoke(data);
            style = show ? "left:" + SvgRendering.Num(x) + "px;top:" + SvgRendering.Num(y) + "px;" : "visibility:hidden;";
            InvokeAsync(StateHasChanged);
        }

        public void TemplateFadeOut()
        {
            style = "display:none";
            InvokeAsync(StateHasChanged);
        }

        private static double ReadNumber(object source, string name)
        {
            object value = source?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(source);
            return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", ID);
            builder.AddAttribute(2, "class", Class);
            builder.AddAttribute(3, "style", Style + style);
            builder.AddContent(4, content);
            builder.CloseElement();
        }
    }

    /// <summary>Shows the full text of a trimmed label near the pointer.</summary>
    public class TrimTooltipBase : ComponentBase
    {
        private string text;
        private string id;
        private double x;
        private double y;

        public void ShowTooltip(string content, double mouseX, double mouseY, double width, double height, string tooltipId)
        {
            text = content;
            id = tooltipId;
            x = Math.Min(mouseX, Math.Max(0, width - 150));
            y = Math.Min(mouseY + 10, height);
            InvokeAsync(StateHasChanged);
        }

        public void ChangeContent(string tooltipId, bool show)
        {
            if (!show && text != null)
            {
                text = null;
                InvokeAsync(StateHasChanged);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", id);
            builder.AddAttribute(2, "style", "position:absolute;pointer-events:none;background:#fff;border:1px solid #999;padding:2px 4px;font-size:12px;left:" + SvgRendering.Num(x) + "px;top:" + SvgRendering.Num(y) + "px");
            builder.AddContent(3, text);
            builder.CloseElement();
        }
    }

    /// <summary>Writes the SVG pattern definitions used for selection and highlight patterns.</summary>
    public class SelectionStyleComponent : ComponentBase
    {
        [Parameter]
        public string ComponentId { get; set; }

        [Parameter]
        public List<PatternOptions> GivenPattern { get; set; }

        public void Refresh(List<PatternOptions> patterns)
        {
            GivenPattern = patterns;
            InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (GivenPattern == null || GivenPattern.Count == 0)
            {
                return;
            }
            builder.OpenElement(0, "defs");
            builder.AddAttribute(1, "id", ComponentId);
            // Every pattern here gets the same 6 by 6 tile: a rect of its colour and opacity
            // crossed by one white diagonal stroke, whatever its Pattern value. The library draws
            // a different tile for each SelectionPattern, such as Dots or Chessboard.
            foreach (PatternOptions pattern in GivenPattern)
            {
                builder.OpenElement(2, "pattern");
                builder.AddAttribute(3, "id", pattern.Id);
                builder.AddAttribute(4, "patternUnits", "userSpaceOnUse");
                builder.AddAttribute(5, "width", "6");
                builder.AddAttribute(6, "height", "6");
                builder.OpenElement(7, "rect");
                builder.AddAttribute(8, "width", "6");
                builder.AddAttribute(9, "height", "6");
                builder.AddAttribute(10, "fill", pattern.Color);
                builder.AddAttribute(11, "opacity", SvgRendering.Num(pattern.Opacity));
                builder.CloseElement();
                builder.OpenElement(12, "path");
                builder.AddAttribute(13, "d", "M 0 6 L 6 0");
                builder.AddAttribute(14, "stroke", "#ffffff");
                builder.AddAttribute(15, "stroke-width", "1.5");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>A style element whose CSS text the component sets.</summary>
    public class StyleElement : ComponentBase
    {
        public string Styles { get; private set; } = string.Empty;

        public void SetStyle(string styles)
        {
            Styles = styles ?? string.Empty;
            InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(Styles))
            {
                return;
            }
            builder.OpenElement(0, "style");
            builder.AddContent(1, Styles);
            builder.CloseElement();
        }
    }

    public static partial class DataVizCommonHelper
    {
        /// <summary>The kind of a data record's type: "JsonElement", "ExpandoObject", "DynamicObject" or "Object".</summary>
        public static string FindDataType(Type type)
        {
            if (type == typeof(System.Text.Json.JsonElement))
            {
                return "JsonElement";
            }
            if (type == typeof(System.Dynamic.ExpandoObject))
            {
                return "ExpandoObject";
            }
            return typeof(System.Dynamic.DynamicObject).IsAssignableFrom(type) ? "DynamicObject" : "Object";
        }
    }
}

namespace Syncfusion.Blazor.Internal
{
    /// <summary>Reads one (dotted) member of records of one type.</summary>
    public interface IPropertyAccessor : IDisposable
    {
        PropertyInfo PropertyInfo { get; }

        object GetValue(object source);
    }

    public static class FastReflectionExtension
    {
        public static IPropertyAccessor CreateAccessor(Type type, string propertyName)
        {
            return new PropertyAccessor(type, propertyName);
        }

        private sealed class PropertyAccessor : IPropertyAccessor
        {
            private readonly string name;

            public PropertyAccessor(Type type, string propertyName)
            {
                name = propertyName;
                if (!string.IsNullOrEmpty(propertyName) && !propertyName.Contains('.', StringComparison.Ordinal))
                {
                    PropertyInfo = type?.GetProperty(propertyName);
                }
                else if (!string.IsNullOrEmpty(propertyName))
                {
                    Type current = type;
                    foreach (string part in propertyName.Split('.'))
                    {
                        PropertyInfo = current?.GetProperty(part);
                        current = PropertyInfo?.PropertyType;
                    }
                }
            }

            public PropertyInfo PropertyInfo { get; }

            public object GetValue(object source)
            {
                return string.IsNullOrEmpty(name) ? null : Data.DataUtil.GetObject(name, source);
            }

            public void Dispose()
            {
            }
        }
    }

    public static class ReflectionExtension
    {
        /// <summary>Reads a member of a DynamicObject through its TryGetMember.</summary>
        public static object GetValueFromDynamicObject(System.Dynamic.DynamicObject source, string name, bool ignoreCase)
        {
            if (source == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            var binder = new MemberBinder(name, ignoreCase);
            return source.TryGetMember(binder, out object value) ? value : null;
        }

        private sealed class MemberBinder : System.Dynamic.GetMemberBinder
        {
            public MemberBinder(string name, bool ignoreCase)
                : base(name, ignoreCase)
            {
            }

            public override System.Dynamic.DynamicMetaObject FallbackGetMember(System.Dynamic.DynamicMetaObject target, System.Dynamic.DynamicMetaObject errorSuggestion)
            {
                return errorSuggestion;
            }
        }
    }
}
