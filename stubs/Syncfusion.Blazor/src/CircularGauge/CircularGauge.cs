// Stand-in: Syncfusion.Blazor.CircularGauge (replaces the vendor's circular gauge): SfCircularGauge
// and its axis, line, label, tick, range, pointer (cap, needle tail), annotation and tooltip tags,
// and GaugeDirection. Draws the axis line, range bands, ticks, labels and needle pointers as SVG
// (0° at the top, angles clockwise); each tag redraws the gauge when one of its values changes.
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.CircularGauge
{
    public enum GaugeDirection
    {
        ClockWise,
        AntiClockWise,
    }

    /// <summary>A gauge tag: registers with its owner and redraws the gauge when one of its values changed.</summary>
    public abstract class CircularGaugeSettingsBase : ComponentBase, IDisposable
    {
        private string lastSignature;

        [CascadingParameter]
        internal SfCircularGauge Gauge { get; set; }

        internal abstract void Register();

        internal virtual void Unregister()
        {
        }

        protected override void OnParametersSet()
        {
            Register();
            string signature = ChartSettingsBase.Signature(this);
            if (signature != lastSignature)
            {
                lastSignature = signature;
                Gauge?.Refresh();
            }
        }

        public void Dispose()
        {
            Unregister();
            Gauge?.Refresh();
        }
    }

    /// <summary>A tag that only holds child tags.</summary>
    public abstract class CircularGaugeContainerBase : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    public partial class CircularGaugeAxes : CircularGaugeContainerBase
    {
    }

    public partial class CircularGaugeRanges : CircularGaugeContainerBase
    {
    }

    public partial class CircularGaugePointers : CircularGaugeContainerBase
    {
    }

    public partial class CircularGaugeAnnotations : CircularGaugeContainerBase
    {
    }

    public partial class CircularGaugeTooltipSettings : CircularGaugeSettingsBase
    {
        /// <summary>
        /// Enable is stored, but Register is empty and nothing here reads the value, so this stub
        /// never shows a tooltip. Syncfusion shows a tooltip for a pointer when Enable is true.
        /// </summary>
        [Parameter]
        public bool Enable { get; set; }

        internal override void Register()
        {
        }
    }

    public partial class CircularGaugeAxis : CircularGaugeSettingsBase
    {
        [Parameter]
        public GaugeDirection Direction { get; set; }

        [Parameter]
        public double StartAngle { get; set; } = 200;

        [Parameter]
        public double EndAngle { get; set; } = 160;

        [Parameter]
        public double Minimum { get; set; }

        [Parameter]
        public double Maximum { get; set; } = 100;

        [Parameter]
        public string Radius { get; set; } = "100%";

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal CircularGaugeAxisLineStyle LineStyle { get; set; }

        internal CircularGaugeAxisLabelStyle LabelStyle { get; set; }

        internal CircularGaugeAxisMajorTicks MajorTicks { get; set; }

        internal CircularGaugeAxisMinorTicks MinorTicks { get; set; }

        internal List<CircularGaugeRange> Ranges { get; } = new List<CircularGaugeRange>();

        internal List<CircularGaugePointer> Pointers { get; } = new List<CircularGaugePointer>();

        internal List<CircularGaugeAnnotation> Annotations { get; } = new List<CircularGaugeAnnotation>();

        internal override void Register()
        {
            if (Gauge != null && !Gauge.Axes.Contains(this))
            {
                Gauge.Axes.Add(this);
            }
        }

        internal override void Unregister()
        {
            Gauge?.Axes.Remove(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<CircularGaugeAxis>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    /// <summary>A tag inside an axis.</summary>
    public abstract class CircularGaugeAxisPart : CircularGaugeSettingsBase
    {
        [CascadingParameter]
        internal CircularGaugeAxis Axis { get; set; }
    }

    public partial class CircularGaugeAxisLineStyle : CircularGaugeAxisPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public double Width { get; set; } = 2;

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.LineStyle = this;
            }
        }
    }

    public partial class CircularGaugeAxisLabelStyle : CircularGaugeAxisPart
    {
        [Parameter]
        public bool UseRangeColor { get; set; }

        [Parameter]
        public string Format { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal CircularGaugeAxisLabelFont Font { get; set; }

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.LabelStyle = this;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<CircularGaugeAxisLabelStyle>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    public partial class CircularGaugeAxisLabelFont : CircularGaugeSettingsBase
    {
        [CascadingParameter]
        internal CircularGaugeAxisLabelStyle LabelStyle { get; set; }

        [Parameter]
        public string FontFamily { get; set; }

        /// <summary>
        /// FontStyle is stored but never written into the label's style attribute, so it has no
        /// effect in this stub. Syncfusion applies it to the axis labels.
        /// </summary>
        [Parameter]
        public string FontStyle { get; set; }

        [Parameter]
        public string FontWeight { get; set; }

        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string Size { get; set; }

        internal override void Register()
        {
            if (LabelStyle != null)
            {
                LabelStyle.Font = this;
            }
        }
    }

    public partial class CircularGaugeAxisMajorTicks : CircularGaugeAxisPart
    {
        [Parameter]
        public double Height { get; set; } = 10;

        [Parameter]
        public double Width { get; set; } = 2;

        [Parameter]
        public double Interval { get; set; } = double.NaN;

        [Parameter]
        public double Offset { get; set; }

        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public bool UseRangeColor { get; set; }

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.MajorTicks = this;
            }
        }
    }

    public partial class CircularGaugeAxisMinorTicks : CircularGaugeAxisPart
    {
        [Parameter]
        public double Height { get; set; } = 5;

        [Parameter]
        public double Width { get; set; } = 1;

        [Parameter]
        public double Interval { get; set; } = double.NaN;

        [Parameter]
        public double Offset { get; set; }

        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public bool UseRangeColor { get; set; }

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.MinorTicks = this;
            }
        }
    }

    public partial class CircularGaugeRange : CircularGaugeAxisPart
    {
        [Parameter]
        public double Start { get; set; }

        [Parameter]
        public double End { get; set; }

        [Parameter]
        public string Color { get; set; }

        /// <summary>
        /// The stub draws each range as a band of constant width, using the larger of StartWidth
        /// and EndWidth. Syncfusion tapers the band from the start width to the end width.
        /// </summary>
        [Parameter]
        public string StartWidth { get; set; } = "10";

        [Parameter]
        public string EndWidth { get; set; } = "10";

        [Parameter]
        public string Radius { get; set; }

        /// <summary>
        /// Any value above zero only switches the band's line caps to round; the number itself is
        /// otherwise ignored in this stub. Syncfusion rounds the range corners by this radius.
        /// </summary>
        [Parameter]
        public double RoundedCornerRadius { get; set; }

        [Parameter]
        public double Opacity { get; set; } = 1;

        internal override void Register()
        {
            if (Axis != null && !Axis.Ranges.Contains(this))
            {
                Axis.Ranges.Add(this);
            }
        }

        internal override void Unregister()
        {
            Axis?.Ranges.Remove(this);
        }
    }

    public partial class CircularGaugePointer : CircularGaugeAxisPart
    {
        [Parameter]
        public double Value { get; set; }

        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public double PointerWidth { get; set; } = 20;

        [Parameter]
        public string Radius { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal CircularGaugeCap Cap { get; set; }

        internal CircularGaugeNeedleTail NeedleTail { get; set; }

        internal override void Register()
        {
            if (Axis != null && !Axis.Pointers.Contains(this))
            {
                Axis.Pointers.Add(this);
            }
        }

        internal override void Unregister()
        {
            Axis?.Pointers.Remove(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<CircularGaugePointer>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    /// <summary>A tag inside a pointer.</summary>
    public abstract class CircularGaugePointerPart : CircularGaugeSettingsBase
    {
        [CascadingParameter]
        internal CircularGaugePointer Pointer { get; set; }
    }

    public partial class CircularGaugeCap : CircularGaugePointerPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public double Radius { get; set; } = 8;

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal CircularGaugeCapBorder Border { get; set; }

        internal override void Register()
        {
            if (Pointer != null)
            {
                Pointer.Cap = this;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<CircularGaugeCap>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    public partial class CircularGaugeCapBorder : CircularGaugeSettingsBase
    {
        [CascadingParameter]
        internal CircularGaugeCap Cap { get; set; }

        [Parameter]
        public double Width { get; set; }

        [Parameter]
        public string Color { get; set; }

        internal override void Register()
        {
            if (Cap != null)
            {
                Cap.Border = this;
            }
        }
    }

    public partial class CircularGaugeNeedleTail : CircularGaugePointerPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string Length { get; set; } = "0%";

        internal override void Register()
        {
            if (Pointer != null)
            {
                Pointer.NeedleTail = this;
            }
        }
    }

    /// <summary>Content placed over the gauge at an angle and a radius.</summary>
    public partial class CircularGaugeAnnotation : CircularGaugeAxisPart
    {
        [Parameter]
        public double Angle { get; set; }

        [Parameter]
        public string Radius { get; set; } = "50%";

        [Parameter]
        public string ZIndex { get; set; } = "-1";

        [Parameter]
        public RenderFragment ContentTemplate { get; set; }

        internal override void Register()
        {
            if (Axis != null && !Axis.Annotations.Contains(this))
            {
                Axis.Annotations.Add(this);
            }
        }

        internal override void Unregister()
        {
            Axis?.Annotations.Remove(this);
        }
    }

    public partial class SfCircularGauge : SfBaseComponent
    {
        [Parameter]
        public string ID { get; set; } = SfBaseUtils.GenerateID("circulargauge");

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public string Background { get; set; }

        [Parameter]
        public bool AllowMargin { get; set; } = true;

        /// <summary>
        /// EnablePointerDrag is stored but nothing here reads it, so pointers cannot be dragged in
        /// this stub. When it is true, Syncfusion lets the user drag a pointer to change its value.
        /// </summary>
        [Parameter]
        public bool EnablePointerDrag { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal List<CircularGaugeAxis> Axes { get; } = new List<CircularGaugeAxis>();

        internal void Refresh()
        {
            if (!IsDisposed)
            {
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>Redraws the gauge.</summary>
        public Task RefreshAsync() => InvokeAsync(StateHasChanged);

        private static string F(double value) => double.IsFinite(value) ? value.ToString("0.##", CultureInfo.InvariantCulture) : "0";

        private static double Size(string value, double fallback)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback;
            }
            string text = value.Trim();
            if (text.EndsWith("px", StringComparison.OrdinalIgnoreCase))
            {
                text = text[..^2];
            }
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : fallback;
        }

        /// <summary>"80%" of <paramref name="whole"/>, or a pixel value.</summary>
        private static double Part(string value, double whole, double fallback)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback;
            }
            string text = value.Trim();
            if (text.EndsWith('%'))
            {
                return double.TryParse(text[..^1], NumberStyles.Float, CultureInfo.InvariantCulture, out double percent) ? whole * percent / 100 : fallback;
            }
            return Size(text, fallback);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfCircularGauge>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();

            // Size only parses plain or "px" numbers, so a percentage Width such as the default
            // "100%" falls back to 400 drawing units. The SVG then scales that viewBox to the div.
            // Syncfusion instead measures the container element in the browser to size the gauge.
            double width = Size(Width, 400);
            double height = Size(Height, 400);
            double margin = AllowMargin ? 10 : 0;
            double cx = width / 2;
            double cy = height / 2;
            double full = (Math.Min(width, height) / 2) - margin;
            builder.OpenElement(4, "div");
            builder.AddMultipleAttributes(5, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(6, "id", ID);
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-control e-circulargauge e-lib", WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(8, "style", "position:relative;display:inline-block;width:" + (WidgetHelpers.Length(Width) ?? F(width) + "px") + ";height:" + (WidgetHelpers.Length(Height) ?? F(height) + "px"));
            builder.OpenElement(9, "svg");
            builder.AddAttribute(10, "id", ID + "_svg");
            builder.AddAttribute(11, "width", "100%");
            builder.AddAttribute(12, "height", "100%");
            builder.AddAttribute(13, "viewBox", "0 0 " + F(width) + " " + F(height));
            builder.OpenElement(14, "rect");
            builder.AddAttribute(15, "width", F(width));
            builder.AddAttribute(16, "height", F(height));
            builder.AddAttribute(17, "fill", string.IsNullOrEmpty(Background) ? "transparent" : Background);
            builder.CloseElement();
            int index = 0;
            foreach (CircularGaugeAxis axis in Axes.ToList())
            {
                builder.OpenRegion(18 + index);
                RenderAxis(builder, axis, cx, cy, Part(axis.Radius, full, full));
                builder.CloseRegion();
                index++;
            }
            builder.CloseElement();
            foreach (CircularGaugeAxis axis in Axes.ToList())
            {
                foreach (CircularGaugeAnnotation annotation in axis.Annotations.Where(item => item.ContentTemplate != null))
                {
                    double r = Part(annotation.Radius, Part(axis.Radius, full, full), 0);
                    double angle = annotation.Angle * Math.PI / 180;
                    builder.OpenElement(1000, "div");
                    builder.AddAttribute(1001, "class", "e-gauge-annotation");
                    builder.AddAttribute(1002, "style", "position:absolute;transform:translate(-50%,-50%);left:" + F(cx + (r * Math.Sin(angle))) + "px;top:" + F(cy - (r * Math.Cos(angle))) + "px;z-index:" + annotation.ZIndex);
                    builder.AddContent(1003, annotation.ContentTemplate);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        private static double Sweep(CircularGaugeAxis axis)
        {
            double sweep = (axis.EndAngle - axis.StartAngle) % 360;
            return sweep <= 0 ? sweep + 360 : sweep;
        }

        private static double AngleOf(CircularGaugeAxis axis, double value)
        {
            double span = axis.Maximum - axis.Minimum;
            double fraction = span == 0 ? 0 : Math.Clamp((value - axis.Minimum) / span, 0, 1);
            double sweep = Sweep(axis);
            return axis.Direction == GaugeDirection.AntiClockWise ? axis.StartAngle - (fraction * sweep) : axis.StartAngle + (fraction * sweep);
        }

        private static (double X, double Y) At(double cx, double cy, double radius, double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return (cx + (radius * Math.Sin(radians)), cy - (radius * Math.Cos(radians)));
        }

        private static string Arc(double cx, double cy, double radius, double from, double to)
        {
            double start = Math.Min(from, to);
            double end = Math.Max(from, to);
            if (end - start >= 359.99)
            {
                end = start + 359.99;
            }
            var (x1, y1) = At(cx, cy, radius, start);
            var (x2, y2) = At(cx, cy, radius, end);
            return "M" + F(x1) + " " + F(y1) + " A" + F(radius) + " " + F(radius) + " 0 " + (end - start > 180 ? "1" : "0") + " 1 " + F(x2) + " " + F(y2);
        }

        private static string RangeColorAt(CircularGaugeAxis axis, double value, string fallback)
        {
            CircularGaugeRange range = axis.Ranges.FirstOrDefault(item => value >= Math.Min(item.Start, item.End) && value <= Math.Max(item.Start, item.End));
            return range?.Color ?? fallback;
        }

        private static void Path(RenderTreeBuilder builder, string d, string fill, string stroke, double strokeWidth, string cssClass)
        {
            builder.OpenElement(0, "path");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "d", d);
            builder.AddAttribute(3, "fill", fill);
            builder.AddAttribute(4, "stroke", stroke);
            builder.AddAttribute(5, "stroke-width", F(strokeWidth));
            builder.CloseElement();
        }

        private void RenderAxis(RenderTreeBuilder builder, CircularGaugeAxis axis, double cx, double cy, double radius)
        {
            double start = axis.StartAngle;
            double end = axis.Direction == GaugeDirection.AntiClockWise ? start - Sweep(axis) : start + Sweep(axis);
            if (axis.LineStyle == null || axis.LineStyle.Width > 0)
            {
                Path(builder, Arc(cx, cy, radius, start, end), "none", string.IsNullOrEmpty(axis.LineStyle?.Color) ? "#9e9e9e" : axis.LineStyle.Color, axis.LineStyle?.Width ?? 2, "e-gauge-axis-line");
            }
            foreach (CircularGaugeRange range in axis.Ranges.ToList())
            {
                double band = Math.Max(Part(range.StartWidth, radius, 10), Part(range.EndWidth, radius, 10));
                double rangeRadius = Part(range.Radius, radius, radius);
                builder.OpenElement(0, "path");
                builder.AddAttribute(1, "class", "e-gauge-range");
                builder.AddAttribute(2, "d", Arc(cx, cy, rangeRadius - (band / 2), AngleOf(axis, range.Start), AngleOf(axis, range.End)));
                builder.AddAttribute(3, "fill", "none");
                builder.AddAttribute(4, "stroke", string.IsNullOrEmpty(range.Color) ? "#ff5985" : range.Color);
                builder.AddAttribute(5, "stroke-width", F(band));
                builder.AddAttribute(6, "opacity", F(range.Opacity));
                builder.AddAttribute(7, "stroke-linecap", range.RoundedCornerRadius > 0 ? "round" : "butt");
                builder.CloseElement();
            }
            double span = axis.Maximum - axis.Minimum;
            CircularGaugeAxisMajorTicks major = axis.MajorTicks;
            double majorInterval = major != null && double.IsFinite(major.Interval) && major.Interval > 0 ? major.Interval : Math.Max(span / 10, double.Epsilon);
            CircularGaugeAxisMinorTicks minor = axis.MinorTicks;
            if (minor != null && double.IsFinite(minor.Interval) && minor.Interval > 0 && span / minor.Interval < 2000)
            {
                var path = new StringBuilder();
                var colored = new Dictionary<string, StringBuilder>();
                for (double value = axis.Minimum; value <= axis.Maximum + 1e-9; value += minor.Interval)
                {
                    string color = minor.UseRangeColor ? RangeColorAt(axis, value, minor.Color ?? "#9e9e9e") : (minor.Color ?? "#9e9e9e");
                    if (!colored.TryGetValue(color, out StringBuilder ticks))
                    {
                        ticks = colored[color] = new StringBuilder();
                    }
                    double angle = AngleOf(axis, value);
                    var (x1, y1) = At(cx, cy, radius - minor.Offset, angle);
                    var (x2, y2) = At(cx, cy, radius - minor.Offset - minor.Height, angle);
                    ticks.Append('M').Append(F(x1)).Append(' ').Append(F(y1)).Append('L').Append(F(x2)).Append(' ').Append(F(y2));
                }
                foreach (var pair in colored)
                {
                    Path(builder, pair.Value.ToString(), "none", pair.Key, minor.Width, "e-gauge-minor-ticks");
                }
            }
            double majorHeight = major?.Height ?? 10;
            double majorOffset = major?.Offset ?? 0;
            if (span / majorInterval < 1000)
            {
                var colored = new Dictionary<string, StringBuilder>();
                CircularGaugeAxisLabelFont font = axis.LabelStyle?.Font;
                double fontSize = Size(font?.Size, 12);
                for (double value = axis.Minimum; value <= axis.Maximum + 1e-9; value += majorInterval)
                {
                    string color = major?.UseRangeColor == true ? RangeColorAt(axis, value, major.Color ?? "#9e9e9e") : (major?.Color ?? "#9e9e9e");
                    if (!colored.TryGetValue(color, out StringBuilder ticks))
                    {
                        ticks = colored[color] = new StringBuilder();
                    }
                    double angle = AngleOf(axis, value);
                    var (x1, y1) = At(cx, cy, radius - majorOffset, angle);
                    var (x2, y2) = At(cx, cy, radius - majorOffset - majorHeight, angle);
                    ticks.Append('M').Append(F(x1)).Append(' ').Append(F(y1)).Append('L').Append(F(x2)).Append(' ').Append(F(y2));
                    double apart = Math.Abs(AngleOf(axis, value) - AngleOf(axis, axis.Minimum)) % 360;
                    if (value > axis.Minimum && Math.Min(apart, 360 - apart) < 1)
                    {
                        continue;
                    }
                    var (lx, ly) = At(cx, cy, radius - majorOffset - majorHeight - (fontSize * 1.2), angle);
                    string labelColor = axis.LabelStyle?.UseRangeColor == true ? RangeColorAt(axis, value, font?.Color ?? "#424242") : (font?.Color ?? "#424242");
                    string text = string.IsNullOrEmpty(axis.LabelStyle?.Format) ? Math.Round(value, 6).ToString(CultureInfo.CurrentCulture) : Intl.GetNumericFormat(value, axis.LabelStyle.Format);
                    builder.OpenElement(0, "text");
                    builder.AddAttribute(1, "class", "e-gauge-axis-label");
                    builder.AddAttribute(2, "x", F(lx));
                    builder.AddAttribute(3, "y", F(ly));
                    builder.AddAttribute(4, "text-anchor", "middle");
                    builder.AddAttribute(5, "dominant-baseline", "middle");
                    builder.AddAttribute(6, "style", "font-size:" + F(fontSize) + "px;fill:" + labelColor + (string.IsNullOrEmpty(font?.FontFamily) ? string.Empty : ";font-family:" + font.FontFamily) +
                        (string.IsNullOrEmpty(font?.FontWeight) ? string.Empty : ";font-weight:" + font.FontWeight));
                    builder.AddContent(7, text);
                    builder.CloseElement();
                }
                foreach (var pair in colored)
                {
                    Path(builder, pair.Value.ToString(), "none", pair.Key, major?.Width ?? 2, "e-gauge-major-ticks");
                }
            }
            foreach (CircularGaugePointer pointer in axis.Pointers.ToList())
            {
                double angle = AngleOf(axis, pointer.Value);
                double length = Part(pointer.Radius, radius, radius);
                double tail = Part(pointer.NeedleTail?.Length, radius, 0);
                double half = pointer.PointerWidth / 2;
                string color = string.IsNullOrEmpty(pointer.Color) ? "#757575" : pointer.Color;
                var (tipX, tipY) = At(cx, cy, length, angle);
                var (leftX, leftY) = At(cx, cy, half, angle - 90);
                var (rightX, rightY) = At(cx, cy, half, angle + 90);
                string needle = "M" + F(leftX) + " " + F(leftY) + " L" + F(tipX) + " " + F(tipY) + " L" + F(rightX) + " " + F(rightY) + " Z";
                Path(builder, needle, color, color, 0.5, "e-gauge-pointer");
                if (tail > 0)
                {
                    var (tailX, tailY) = At(cx, cy, tail, angle + 180);
                    string tailColor = string.IsNullOrEmpty(pointer.NeedleTail?.Color) ? color : pointer.NeedleTail.Color;
                    Path(builder, "M" + F(leftX) + " " + F(leftY) + " L" + F(tailX) + " " + F(tailY) + " L" + F(rightX) + " " + F(rightY) + " Z", tailColor, tailColor, 0.5, "e-gauge-needle-tail");
                }
                CircularGaugeCap cap = pointer.Cap;
                double capRadius = cap?.Radius ?? 8;
                if (capRadius > 0)
                {
                    builder.OpenElement(0, "circle");
                    builder.AddAttribute(1, "class", "e-gauge-cap");
                    builder.AddAttribute(2, "cx", F(cx));
                    builder.AddAttribute(3, "cy", F(cy));
                    builder.AddAttribute(4, "r", F(capRadius));
                    builder.AddAttribute(5, "fill", string.IsNullOrEmpty(cap?.Color) ? "#ffffff" : cap.Color);
                    builder.AddAttribute(6, "stroke", string.IsNullOrEmpty(cap?.Border?.Color) ? color : cap.Border.Color);
                    builder.AddAttribute(7, "stroke-width", F(cap?.Border?.Width ?? 0));
                    builder.CloseElement();
                }
            }
        }
    }
}
