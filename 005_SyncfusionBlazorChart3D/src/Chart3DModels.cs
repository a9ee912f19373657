/*
 * The chart's own value types: enums, Size, the data point, the event arguments raised by the chart,
 * and the payload classes exchanged with the browser script (named like interfaces by their callers,
 * but plain classes because they are created and deserialized).
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Chart3D.Internal;

namespace Syncfusion.Blazor.Chart3D
{
    /// <summary>
    /// Like the other enums here, this one gives its members no explicit numbers, so they take 0,
    /// 1, ... in declaration order. Reordering members changes every stored or compared numeric
    /// value.
    /// </summary>
    public enum Orientation
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Auto is member 0, so any field of this type that is never assigned holds Auto.
    /// </summary>
    public enum LegendPosition
    {
        Auto,
        Top,
        Left,
        Bottom,
        Right,
        Custom,
    }

    /// <summary>
    /// Auto is member 0 and therefore the default. The other members name calendar and clock units
    /// from largest to smallest.
    /// </summary>
    public enum IntervalType
    {
        Auto,
        Years,
        Months,
        Days,
        Hours,
        Minutes,
        Seconds,
    }

    /// <summary>
    /// None is member 0, so an unassigned field of this type equals None.
    /// </summary>
    public enum SelectionMode
    {
        None,
        Series,
        Point,
        Cluster,
    }

    /// <summary>
    /// Column is member 0 and so the default of an unassigned field. The list holds two plain kinds
    /// and four stacking variants.
    /// </summary>
    public enum Chart3DSeriesType
    {
        Column,
        Bar,
        StackingColumn,
        StackingColumn100,
        StackingBar,
        StackingBar100,
    }

    /// <summary>
    /// Rectangle is member 0 and therefore the default shape.
    /// </summary>
    public enum Chart3DShapeType
    {
        Rectangle,
        Cylinder,
    }

    /// <summary>
    /// Series is member 0, which matches the Series default that Chart3DLegendSettings.Mode also
    /// sets explicitly.
    /// </summary>
    public enum Chart3DLegendMode
    {
        Series,
        Point,
    }

    /// <summary>
    /// Top is member 0. Chart3DLegendSettings.TitlePosition defaults to Top as well.
    /// </summary>
    public enum Chart3DLegendTitlePosition
    {
        Top,
        Left,
        Right,
    }

    /// <summary>
    /// The member order here (Top, Right, Left, Bottom, Custom) differs from LegendPosition's, so
    /// the two enums cannot be converted into each other by numeric value.
    /// </summary>
    public enum Chart3DTitlePosition
    {
        Top,
        Right,
        Left,
        Bottom,
        Custom,
    }

    /// <summary>
    /// Middle is member 0, which is also the explicit default of Chart3DDataLabel.Position.
    /// </summary>
    public enum Chart3DDataLabelPosition
    {
        Middle,
        Top,
        Bottom,
    }

    /// <summary>
    /// Mutable width and height pair. The parameterless constructor leaves both at 0, which gives
    /// the same result as new Size(0, 0).
    /// </summary>
    public class Size
    {
        public Size()
        {
        }

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    /// <summary>One data point of a series, with the values and geometry the renderers compute.</summary>
    public class Chart3DPoint
    {
        /// <summary>
        /// X and Y keep the values as object, of whatever type the data supplied. XValue and YValue
        /// are separate doubles.
        /// </summary>
        public object X { get; set; }
        public object Y { get; set; }
        public double XValue { get; set; }
        /// <summary>
        /// YValue and Percentage start as NaN rather than 0. A point whose value was never set can
        /// therefore be told apart from a real zero with double.IsNaN.
        /// </summary>
        public double YValue { get; set; } = double.NaN;
        public string Text { get; set; } = string.Empty;
        public string Tooltip { get; set; } = string.Empty;
        public string Interior { get; set; } = string.Empty;
        public string Color { get; set; } = string.Empty;
        /// <summary>
        /// Points start visible and not empty, and Index starts at 0.
        /// </summary>
        public bool Visible { get; set; } = true;
        public bool IsEmpty { get; set; }
        public int Index { get; set; }
        public double Percentage { get; set; } = double.NaN;
        /// <summary>
        /// The geometry and range members below are internal. Users of the event arguments that
        /// carry a point see only the public members.
        /// </summary>
        internal Chart3DInternalLocation SymbolLocation { get; set; }
        /// <summary>
        /// The four edges and the two depths start at 0 until a renderer assigns them.
        /// </summary>
        public double Top { get; set; }
        public double Bottom { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double StartDepth { get; set; }
        public double EndDepth { get; set; }
        internal object Plans { get; set; }
        /// <summary>
        /// XRange and YRange are null until assigned. When built through its constructor,
        /// Chart3DRangeValues keeps Start no larger than End.
        /// </summary>
        internal Chart3DRangeValues XRange { get; set; }
        internal Chart3DRangeValues YRange { get; set; }
        /// <summary>
        /// The template id and size lists start empty, never null, so entries can be added without
        /// a null check.
        /// </summary>
        internal List<string> TemplateID { get; set; } = new List<string>();
        internal List<Size> TemplateSize { get; set; } = new List<Size>();
        internal object ArgsData { get; set; }
    }

    /// <summary>
    /// Three-coordinate location. The parameterless constructor leaves X, Y and Z at 0, which is
    /// the state a new Chart3DLegendOption.Location starts in.
    /// </summary>
    public class Chart3DEventLocation
    {
        public Chart3DEventLocation()
        {
        }

        public Chart3DEventLocation(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// Border values handed to event handlers. Color starts empty and Width starts at 0.
    /// </summary>
    public class Chart3DEventBorder
    {
        public double Width { get; set; }
        public string Color { get; set; } = string.Empty;
    }

    /// <summary>
    /// Font values handed to event handlers as plain strings and numbers.
    /// Chart3DFontSettings.GetChartDefaultFont creates a new instance each time, so editing one
    /// does not touch the settings component.
    /// </summary>
    public class Chart3DEventFont
    {
        public string Color { get; set; } = string.Empty;
        public string FontFamily { get; set; } = string.Empty;
        public string FontStyle { get; set; } = string.Empty;
        public string FontWeight { get; set; } = string.Empty;
        public string Size { get; set; } = string.Empty;
        public double Opacity { get; set; } = 1;
        public Alignment TextAlignment { get; set; } = Alignment.Center;
        /// <summary>
        /// TextOverflow defaults to Trim here, while Chart3DFontSettings defaults to Wrap. Fonts
        /// made by GetChartDefaultFont copy the settings' value, so this default only applies to
        /// instances created directly.
        /// </summary>
        public TextOverflow TextOverflow { get; set; } = TextOverflow.Trim;

        /// <summary>
        /// Copies all eight properties into a new ChartFontOptions, the same type that
        /// Chart3DFontSettings.GetChartFontOptions returns. This lets a font edited in an event
        /// handler be turned back into the options the settings produce.
        /// </summary>
        internal ChartFontOptions GetChartFontOptions()
        {
            return new ChartFontOptions { Color = Color, FontFamily = FontFamily, FontStyle = FontStyle, FontWeight = FontWeight, Size = Size, Opacity = Opacity, TextAlignment = TextAlignment, TextOverflow = TextOverflow };
        }
    }

    /// <summary>
    /// Common base of most event arguments; each derived constructor sets Name and Cancel from its
    /// arguments. Chart3DMouseEventArgs and Chart3DCreatedEventArgs do not derive from it and have
    /// no Cancel.
    /// </summary>
    public class Chart3DBaseEventArgs
    {
        public string Name { get; set; } = string.Empty;
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Reports the computed range of one axis, meaning its minimum, maximum, interval and
    /// rectangle. The axis is identified by the AxisName string, not by the axis object.
    /// </summary>
    public class Chart3DAxisRangeRenderedEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DAxisRangeRenderedEventArgs(string name, bool cancel, double minimum, double maximum, double interval, Rect rect, string axisName)
        {
            Name = name;
            Cancel = cancel;
            Minimum = minimum;
            Maximum = maximum;
            Interval = interval;
            Rect = rect;
            AxisName = axisName;
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Interval { get; set; }
        public Rect Rect { get; set; }
        public string AxisName { get; set; }
    }

    /// <summary>
    /// Carries one axis label: its text, its numeric value and a Chart3DEventFont, which is a
    /// separate object and not the axis's label style component.
    /// </summary>
    public class Chart3DAxisLabelRenderEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DAxisLabelRenderEventArgs(string name, bool cancel, Chart3DAxis axis, string text, double value, Chart3DEventFont labelStyle)
        {
            Name = name;
            Cancel = cancel;
            Axis = axis;
            Text = text;
            Value = value;
            LabelStyle = labelStyle;
        }

        public Chart3DAxis Axis { get; set; }
        public string Text { get; set; }
        public double Value { get; set; }
        public Chart3DEventFont LabelStyle { get; set; }
    }

    /// <summary>
    /// Data is typed as IEnumerable&lt;object&gt;, so any sequence of objects can be passed in
    /// without first being turned into a list.
    /// </summary>
    public class Chart3DSeriesRenderEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DSeriesRenderEventArgs(string name, bool cancel, string fill, IEnumerable<object> data, Chart3DSeries series)
        {
            Name = name;
            Cancel = cancel;
            Fill = fill;
            Data = data;
            Series = series;
        }

        public string Fill { get; set; }
        public IEnumerable<object> Data { get; set; }
        public Chart3DSeries Series { get; set; }
    }

    public class Chart3DPointRenderEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DPointRenderEventArgs(string name, bool cancel, Chart3DPoint point, Chart3DSeries series, string fill)
        {
            Name = name;
            Cancel = cancel;
            Point = point;
            Series = series;
            Fill = fill;
        }

        public Chart3DPoint Point { get; set; }
        public Chart3DSeries Series { get; set; }
        public string Fill { get; set; }
    }

    /// <summary>
    /// Template has the same RenderFragment&lt;object&gt; type as Chart3DDataLabel.Template. Font
    /// and Border are event-side value objects, not the settings components.
    /// </summary>
    public class Chart3DTextRenderEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DTextRenderEventArgs(string name, bool cancel, Chart3DSeries series, Chart3DPoint point, LabelLocation location, string text, string color, Chart3DEventBorder border, RenderFragment<object> template, Chart3DEventFont font, int seriesIndex)
        {
            Name = name;
            Cancel = cancel;
            Series = series;
            Point = point;
            Location = location;
            Text = text;
            Color = color;
            Border = border;
            Template = template;
            Font = font;
            SeriesIndex = seriesIndex;
        }

        public Chart3DSeries Series { get; set; }
        public Chart3DPoint Point { get; set; }
        public LabelLocation Location { get; set; }
        public string Text { get; set; }
        public string Color { get; set; }
        public Chart3DEventBorder Border { get; set; }
        public RenderFragment<object> Template { get; set; }
        public Chart3DEventFont Font { get; set; }
        public int SeriesIndex { get; set; }
    }

    /// <summary>
    /// Both sizes are Size objects, so a handler should compare CurrentSize with PreviousSize by
    /// Width and Height, not by reference.
    /// </summary>
    public class Chart3DResizedEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DResizedEventArgs(string name, bool cancel, Size currentSize, Size previousSize)
        {
            Name = name;
            Cancel = cancel;
            CurrentSize = currentSize;
            PreviousSize = previousSize;
        }

        public Size CurrentSize { get; set; }
        public Size PreviousSize { get; set; }
    }

    /// <summary>
    /// TextStyle is a Chart3DFontSettings component rather than a Chart3DEventFont, so reading its
    /// values goes through the theme fallbacks of the settings classes.
    /// </summary>
    public class Chart3DTooltipRenderEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DTooltipRenderEventArgs(string name, bool cancel, Chart3DDataPointInfo data, string headerText, Chart3DPoint point, Chart3DSeries series, string text, Chart3DFontSettings textStyle)
        {
            Name = name;
            Cancel = cancel;
            Data = data;
            HeaderText = headerText;
            Point = point;
            Series = series;
            Text = text;
            TextStyle = textStyle;
        }

        public Chart3DDataPointInfo Data { get; set; }
        public string HeaderText { get; set; }
        public Chart3DPoint Point { get; set; }
        public Chart3DSeries Series { get; set; }
        public string Text { get; set; }
        public Chart3DFontSettings TextStyle { get; set; }
    }

    /// <summary>
    /// Has no constructor. SelectedDataValues starts as an empty list for callers to fill, and its
    /// items are Chart3DSelectedDataIndex components, the same type the chart's SelectedDataIndexes
    /// collection holds.
    /// </summary>
    public class Chart3DSelectionChangedEventArgs : Chart3DBaseEventArgs
    {
        public List<Chart3DSelectedDataIndex> SelectedDataValues { get; set; } = new List<Chart3DSelectedDataIndex>();
    }

    public class Chart3DLegendClickEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DLegendClickEventArgs(string name, bool cancel, SfChart3D chart, LegendShape legendShape, Chart3DSeries series, string legendText)
        {
            Name = name;
            Cancel = cancel;
            Chart = chart;
            LegendShape = legendShape;
            Series = series;
            LegendText = legendText;
        }

        /// <summary>
        /// JsonIgnore leaves the chart component out whenever these arguments are serialized with
        /// System.Text.Json, so the whole component is never written into the JSON.
        /// </summary>
        [JsonIgnore]
        public SfChart3D Chart { get; set; }
        public LegendShape LegendShape { get; set; }
        public Chart3DSeries Series { get; set; }
        public string LegendText { get; set; }
    }

    public class Chart3DLegendRenderEventArgs : Chart3DBaseEventArgs
    {
        public string Text { get; set; }
        public string Fill { get; set; }
        public LegendShape Shape { get; set; }
    }

    /// <summary>
    /// Has its own Name and no Cancel, so a mouse event cannot be cancelled through these
    /// arguments.
    /// </summary>
    public class Chart3DMouseEventArgs
    {
        public Chart3DMouseEventArgs(string name, double mouseX, double mouseY, string target)
        {
            Name = name;
            MouseX = mouseX;
            MouseY = mouseY;
            Target = target;
        }

        public string Name { get; set; }
        public double MouseX { get; set; }
        public double MouseY { get; set; }
        public string Target { get; set; }
    }

    /// <summary>
    /// PageX/PageY and X/Y are stored separately. The point and series indexes are ints here, while
    /// Chart3DDataPointInfo stores them as doubles.
    /// </summary>
    public class Chart3DPointClickEventArgs : Chart3DBaseEventArgs
    {
        public Chart3DPointClickEventArgs(string name, bool cancel, double pageX, double pageY, Chart3DPoint point, int pointIndex, Chart3DSeries series, int seriesIndex, double x, double y, bool isRightClick)
        {
            Name = name;
            Cancel = cancel;
            PageX = pageX;
            PageY = pageY;
            Point = point;
            PointIndex = pointIndex;
            Series = series;
            SeriesIndex = seriesIndex;
            X = x;
            Y = y;
            IsRightClick = isRightClick;
        }

        public double PageX { get; set; }
        public double PageY { get; set; }
        public Chart3DPoint Point { get; set; }
        public int PointIndex { get; set; }
        public Chart3DSeries Series { get; set; }
        public int SeriesIndex { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public bool IsRightClick { get; set; }
    }

    public class Chart3DCreatedEventArgs
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Holds the export result both as a Base64 string and as a blob URL string.
    /// </summary>
    public class Chart3DExportedEventArgs : Chart3DBaseEventArgs
    {
        public string Base64 { get; set; }
        public string BlobUrl { get; set; }
    }

    /// <summary>The point data the tooltip shows (also handed to a tooltip template).</summary>
    public class Chart3DDataPointInfo
    {
        /// <summary>
        /// SeriesIndex and PointIndex are doubles, matching IChart3DTooltipInfo, so values read
        /// from that payload can be copied over without conversion.
        /// </summary>
        public object PointX { get; set; }
        public object PointY { get; set; }
        public double SeriesIndex { get; set; }
        public string SeriesName { get; set; }
        public double PointIndex { get; set; }
        public string PointText { get; set; }
        /// <summary>
        /// StackedTotalValue has no counterpart in IChart3DTooltipInfo, so it stays 0 unless it is
        /// set separately.
        /// </summary>
        public double StackedTotalValue { get; set; }
        public object X { get; set; }
        public object Y { get; set; }
    }

    /// <summary>
    /// Adds no members. It has exactly the shape of Chart3DDataPointInfo and can be used wherever
    /// that type is expected.
    /// </summary>
    public class Chart3DTooltipInfo : Chart3DDataPointInfo
    {
    }
}

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>The element bounds the browser script reports.</summary>
    public class DomRect
    {
        /// <summary>
        /// Each JsonPropertyName fixes the exact JSON key. These properties therefore bind to the
        /// lowercase keys whatever naming policy the serializer uses.
        /// </summary>
        [JsonPropertyName("left")]
        public double Left { get; set; }

        [JsonPropertyName("top")]
        public double Top { get; set; }

        [JsonPropertyName("width")]
        public double Width { get; set; }

        [JsonPropertyName("height")]
        public double Height { get; set; }
    }

    /// <summary>
    /// Flags about the browser environment. Any flag whose key is missing from the JSON keeps its
    /// default of false.
    /// </summary>
    public class Browser
    {
        [JsonPropertyName("isDevice")]
        public bool IsDevice { get; set; }

        [JsonPropertyName("isIE")]
        public bool IsIE { get; set; }

        [JsonPropertyName("isPointer")]
        public bool IsPointer { get; set; }

        [JsonPropertyName("isTouch")]
        public bool IsTouch { get; set; }
    }

    /// <summary>
    /// Mouse or pointer data from the script. The strings start empty rather than null, so a key
    /// missing from the JSON still leaves a usable string.
    /// </summary>
    public class Chart3DInternalMouseEventArgs
    {
        [JsonPropertyName("target")]
        public string Target { get; set; } = string.Empty;

        [JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;

        [JsonPropertyName("pointerType")]
        public string PointerType { get; set; } = string.Empty;

        [JsonPropertyName("mouseX")]
        public double MouseX { get; set; }

        [JsonPropertyName("mouseY")]
        public double MouseY { get; set; }

        [JsonPropertyName("clientX")]
        public double ClientX { get; set; }

        [JsonPropertyName("clientY")]
        public double ClientY { get; set; }

        /// <summary>
        /// The JSON key is "id" while the property is ID; the attribute bridges that difference in
        /// case.
        /// </summary>
        [JsonPropertyName("id")]
        public string ID { get; set; } = string.Empty;
    }

    public class IChart3DTooltipInfo
    {
        /// <summary>
        /// PointX, PointY, X and Y are typed object, so System.Text.Json fills them with
        /// JsonElement values rather than numbers or strings.
        /// </summary>
        [JsonPropertyName("pointX")]
        public object PointX { get; set; }

        [JsonPropertyName("pointY")]
        public object PointY { get; set; }

        [JsonPropertyName("pointIndex")]
        public double PointIndex { get; set; }

        [JsonPropertyName("pointText")]
        public string PointText { get; set; }

        [JsonPropertyName("seriesIndex")]
        public double SeriesIndex { get; set; }

        [JsonPropertyName("seriesName")]
        public string SeriesName { get; set; }

        [JsonPropertyName("x")]
        public object X { get; set; }

        [JsonPropertyName("y")]
        public object Y { get; set; }
    }

    public class IChart3DTooltipRenderEventArgs
    {
        /// <summary>
        /// The point details arrive nested under the "data" key, so the whole tooltip payload
        /// deserializes in one call.
        /// </summary>
        [JsonPropertyName("data")]
        public IChart3DTooltipInfo Data { get; set; }

        [JsonPropertyName("headerText")]
        public string HeaderText { get; set; }

        [JsonPropertyName("text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// Carries no JSON attributes, so key matching here depends on the serializer options in use.
    /// Percentage starts as NaN, like Chart3DPoint.Percentage.
    /// </summary>
    public class IChart3DPoint
    {
        public object X { get; set; }
        public object Y { get; set; }
        public string Text { get; set; }
        public string Tooltip { get; set; }
        public double XValue { get; set; }
        public double YValue { get; set; }
        public double Percentage { get; set; } = double.NaN;
    }

    /// <summary>
    /// The axis data passes to the script as strings and flags. ValueType is a string here, not the
    /// ValueType enum of Chart3DAxis.
    /// </summary>
    public class IChart3DAxis
    {
        public string Name { get; set; }
        public Rect Rect { get; set; }
        public string DateFormat { get; set; }
        public string LabelFormat { get; set; }
        public string Format { get; set; }
        public string ValueType { get; set; }
        public bool IsUniversalDateTime { get; set; }
    }

    /// <summary>
    /// ChartPoints is a single string rather than a collection of points.
    /// </summary>
    public class IChart3DSeries
    {
        public Rect ClipRect { get; set; }
        public string ChartPoints { get; set; }
    }

    /// <summary>The rotation, tooltip, selection and highlight options the script works with.</summary>
    public class Chart3DUserInteractionBase
    {
        /// <summary>
        /// The modes and the theme travel as strings. Tooltip is the settings component itself, and
        /// SelectedDataIndexes is an array of the same Chart3DSelectedDataIndex components the
        /// chart collects.
        /// </summary>
        public Rect SeriesClipRect { get; set; }
        public Size AvailableSize { get; set; }
        public double Tilt { get; set; }
        public double Rotation { get; set; }
        public double ChartBorderWidth { get; set; }
        public Chart3DTooltipSettings Tooltip { get; set; }
        public string TemplateString { get; set; }
        public bool UseGrouping { get; set; }
        public string HighlightMode { get; set; }
        public bool TooltipEventCalled { get; set; }
        public string LegendMode { get; set; }
        public bool ToggleVisibility { get; set; }
        public string SelectionMode { get; set; }
        public Chart3DSelectedDataIndex[] SelectedDataIndexes { get; set; }
        public string HighlightColor { get; set; }
        public string HighlightPattern { get; set; }
        public string SelectionPattern { get; set; }
        public bool IsMultiSelect { get; set; }
        public bool IsInverted { get; set; }
        public bool EnableRTL { get; set; }
        public bool EnableRotation { get; set; }
        public string Theme { get; set; }
    }

    /// <summary>
    /// The five point lists start empty, never null. Duration and Delay are doubles, the same types
    /// Chart3DAnimation uses.
    /// </summary>
    public class Chart3DInitialAnimationInfo
    {
        public string Type { get; set; }
        public string ClipPathId { get; set; }
        public double Duration { get; set; }
        public double Delay { get; set; }
        public bool IsInvertedAxis { get; set; }
        public bool DataLabelVisible { get; set; }
        public int SeriesIndex { get; set; }
        public List<double> PointIndex { get; set; } = new List<double>();
        public List<double> PointX { get; set; } = new List<double>();
        public List<double> PointY { get; set; } = new List<double>();
        public List<double> PointWidth { get; set; } = new List<double>();
        public List<double> PointHeight { get; set; } = new List<double>();
    }

    /// <summary>
    /// Opacity defaults to 1 and both strings default to empty.
    /// </summary>
    public class Chart3DStyleOptions
    {
        public string Interior { get; set; } = string.Empty;
        public double Opacity { get; set; } = 1;
        public string DashArray { get; set; } = string.Empty;
    }

    public class Chart3DLegendOption
    {
        /// <summary>
        /// The constructor sets only the five basic values. The rest keep their initializers, for
        /// example Render true, SeriesWidth 1 and SeriesBorderWidth NaN.
        /// </summary>
        public Chart3DLegendOption(string text, string fill, LegendShape shape, bool visible, string type)
        {
            Text = text;
            Fill = fill;
            Shape = shape;
            Visible = visible;
            Type = type;
        }

        public string Text { get; set; }
        public string Fill { get; set; }
        public LegendShape Shape { get; set; }
        public bool Visible { get; set; }
        public string Type { get; set; }
        public bool Render { get; set; } = true;
        public double SeriesIndex { get; set; }
        public double PointIndex { get; set; }
        public Size TextSize { get; set; } = new Size();
        public Chart3DEventLocation Location { get; set; } = new Chart3DEventLocation();
        public List<string> TextCollection { get; set; } = new List<string>();
        public string Url { get; set; } = string.Empty;
        public string DashArray { get; set; } = string.Empty;
        public string OriginalText { get; set; } = string.Empty;
        public Chart3DFontSettings TextStyle { get; set; }
        public double SeriesWidth { get; set; } = 1;
        public string SeriesBorderColor { get; set; } = string.Empty;
        public double SeriesBorderWidth { get; set; } = double.NaN;
    }

    /// <summary>
    /// Unlike in Chart3DRangeValues, Delta here is a stored property, so it is not kept in step
    /// with Start and End automatically.
    /// </summary>
    public class Chart3DDepthInfoType
    {
        public double Start { get; set; }
        public double End { get; set; }
        public double Delta { get; set; }
    }

    public class Chart3DRectPosition
    {
        public double RectCount { get; set; }
        public double Position { get; set; }
    }

    public class Chart3DRangeValues
    {
        /// <summary>
        /// Orders the two ends: new Chart3DRangeValues(10, 2) gives Start 2, End 10 and Delta 8. If
        /// either argument is NaN, Math.Min and Math.Max both return NaN, so both ends become NaN
        /// and IsEmpty is true.
        /// </summary>
        public Chart3DRangeValues(double start, double end)
        {
            Start = Math.Min(start, end);
            End = Math.Max(start, end);
        }

        /// <summary>
        /// The setters do not reorder the ends, so Start &lt;= End holds only as long as later
        /// assignments keep it.
        /// </summary>
        public double Start { get; set; }
        public double End { get; set; }
        /// <summary>
        /// Computed on each read from the current Start and End, so it follows any later
        /// assignment.
        /// </summary>
        public double Delta => End - Start;
        public bool IsEmpty => double.IsNaN(Start) || double.IsNaN(End);
    }

    public class Chart3DLabelRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Size Size { get; set; }
    }

    public class Chart3DVisibleLabels
    {
        /// <summary>
        /// Optional values fall back as follows: OriginalText to text, both sizes to a new 0 by 0
        /// Size, and Index to 1. For example, new Chart3DVisibleLabels("Jan", 0, style, null) gives
        /// OriginalText "Jan", Size 0x0 and TextArray { "Jan" }.
        /// </summary>
        public Chart3DVisibleLabels(string text, double value, ChartFontOptions labelStyle, string originalText, Size size = null, Size breakLabelSize = null, int index = 1)
        {
            Text = text;
            Value = value;
            LabelStyle = labelStyle;
            OriginalText = originalText ?? text;
            Size = size ?? new Size(0, 0);
            BreakLabelSize = breakLabelSize ?? new Size(0, 0);
            Index = index;
            // TextArray starts with the whole text as its only element. It is a separate array, so
            // changing Text later does not update it.
            TextArray = new[] { text };
        }

        public string Text { get; set; }
        public double Value { get; set; }
        public ChartFontOptions LabelStyle { get; set; }
        public string OriginalText { get; set; }
        public Size Size { get; set; }
        public Size BreakLabelSize { get; set; }
        public int Index { get; set; }
        public string[] TextArray { get; set; }
    }

    public class Chart3DDataElement
    {
        /// <summary>
        /// Text, AlternativeText and Location all start non-null, so only Series can be null on a
        /// new element.
        /// </summary>
        public string Text { get; set; } = string.Empty;
        public Chart3DInternalLocation Location { get; set; } = new Chart3DInternalLocation();
        public string AlternativeText { get; set; } = string.Empty;
        public Chart3DSeries Series { get; set; }
        public int PointIndex { get; set; }
    }

    internal static class Chart3DConstants
    {
        /// <summary>
        /// Both patterns are built once and shared by all users; matching on a shared Regex is
        /// allowed across threads. REGSUB matches a run of digits between tildes, such as "~12~" in
        /// "a~12~b".
        /// </summary>
        internal static readonly System.Text.RegularExpressions.Regex REGSUB = new System.Text.RegularExpressions.Regex("~\\d+~");
        /// <summary>
        /// REGSUP matches a run of digits between carets, such as "^3^" in "x^3^". The carets are
        /// escaped because an unescaped caret anchors the start of the text.
        /// </summary>
        internal static readonly System.Text.RegularExpressions.Regex REGSUP = new System.Text.RegularExpressions.Regex("\\^\\d+\\^");
    }
}
