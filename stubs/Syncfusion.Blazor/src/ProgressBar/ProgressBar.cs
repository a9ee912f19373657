// Stand-in: Syncfusion.Blazor.ProgressBar (replaces the vendor's SfProgressBar): SfProgressBar,
// ProgressBarAnimation and ProgressType. Draws a linear bar or a circular ring as SVG from
// Value within Minimum..Maximum (a turning arc when IsIndeterminate).
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.ProgressBar
{
    public enum ProgressType
    {
        Linear,
        Circular,
    }

    public partial class ProgressBarAnimation : ComponentBase
    {
        [CascadingParameter]
        internal SfProgressBar Parent { get; set; }

        [Parameter]
        public bool Enable { get; set; }

        [Parameter]
        public int Duration { get; set; } = 2000;

        /// <summary>
        /// Delay is accepted but never passed to the parent, so animations start at once in this
        /// stub, unlike the Syncfusion progress bar, which waits this long before animating.
        /// </summary>
        [Parameter]
        public int Delay { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null && (Parent.AnimationEnabled != Enable || Parent.AnimationDuration != Duration))
            {
                Parent.AnimationEnabled = Enable;
                Parent.AnimationDuration = Duration;
                Parent.Refresh();
            }
        }
    }

    public partial class SfProgressBar : SfBaseComponent
    {
        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public ProgressType Type { get; set; }

        [Parameter]
        public double Value { get; set; }

        [Parameter]
        public double Minimum { get; set; }

        [Parameter]
        public double Maximum { get; set; } = 100;

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public bool IsIndeterminate { get; set; }

        [Parameter]
        public string ProgressColor { get; set; }

        [Parameter]
        public string TrackColor { get; set; }

        [Parameter]
        public double ProgressThickness { get; set; }

        [Parameter]
        public double TrackThickness { get; set; }

        [Parameter]
        public bool ShowProgressValue { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal bool AnimationEnabled { get; set; }

        internal int AnimationDuration { get; set; } = 2000;

        internal void Refresh() => InvokeAsync(StateHasChanged);

        private static string F(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);

        private static double Pixels(string value, double fallback)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Trim().EndsWith('%'))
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

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfProgressBar>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();

            double range = Maximum - Minimum;
            double fraction = range <= 0 ? 0 : Math.Clamp((Value - Minimum) / range, 0, 1);
            string color = string.IsNullOrEmpty(ProgressColor) ? "#0d6efd" : ProgressColor;
            string track = string.IsNullOrEmpty(TrackColor) ? "#e0e0e0" : TrackColor;
            string transition = AnimationEnabled ? "transition:all " + AnimationDuration + "ms ease" : string.Empty;
            builder.OpenElement(4, "div");
            builder.AddMultipleAttributes(5, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(6, "id", ID);
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-progressbar", CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(8, "role", "progressbar");
            builder.AddAttribute(9, "aria-valuemin", F(Minimum));
            builder.AddAttribute(10, "aria-valuemax", F(Maximum));
            builder.AddAttribute(11, "aria-valuenow", IsIndeterminate ? null : F(Value));
            if (Type == ProgressType.Circular)
            {
                double size = Math.Min(Pixels(Width, 160), Pixels(Height, 160));
                double progressWidth = ProgressThickness > 0 ? ProgressThickness : 4;
                double trackWidth = TrackThickness > 0 ? TrackThickness : progressWidth;
                double radius = (size - Math.Max(progressWidth, trackWidth)) / 2;
                double circumference = 2 * Math.PI * radius;
                double shown = IsIndeterminate ? circumference * 0.25 : circumference * fraction;
                builder.AddAttribute(12, "style", "display:inline-block;width:" + (WidgetHelpers.Length(Width) ?? F(size) + "px") + ";height:" + (WidgetHelpers.Length(Height) ?? F(size) + "px"));
                builder.OpenElement(13, "svg");
                builder.AddAttribute(14, "width", "100%");
                builder.AddAttribute(15, "height", "100%");
                builder.AddAttribute(16, "viewBox", "0 0 " + F(size) + " " + F(size));
                builder.OpenElement(17, "circle");
                builder.AddAttribute(18, "class", "e-progressbar-circular-track");
                builder.AddAttribute(19, "cx", F(size / 2));
                builder.AddAttribute(20, "cy", F(size / 2));
                builder.AddAttribute(21, "r", F(radius));
                builder.AddAttribute(22, "fill", "none");
                builder.AddAttribute(23, "stroke", track);
                builder.AddAttribute(24, "stroke-width", F(trackWidth));
                builder.CloseElement();
                builder.OpenElement(25, "circle");
                builder.AddAttribute(26, "class", "e-progressbar-circular-progress");
                builder.AddAttribute(27, "cx", F(size / 2));
                builder.AddAttribute(28, "cy", F(size / 2));
                builder.AddAttribute(29, "r", F(radius));
                builder.AddAttribute(30, "fill", "none");
                builder.AddAttribute(31, "stroke", color);
                builder.AddAttribute(32, "stroke-width", F(progressWidth));
                builder.AddAttribute(33, "stroke-linecap", "round");
                builder.AddAttribute(34, "stroke-dasharray", F(shown) + " " + F(circumference));
                builder.AddAttribute(35, "transform", "rotate(-90 " + F(size / 2) + " " + F(size / 2) + ")");
                builder.AddAttribute(36, "style", transition);
                if (IsIndeterminate)
                {
                    builder.OpenElement(37, "animateTransform");
                    builder.AddAttribute(38, "attributeName", "transform");
                    builder.AddAttribute(39, "type", "rotate");
                    builder.AddAttribute(40, "from", "0 " + F(size / 2) + " " + F(size / 2));
                    builder.AddAttribute(41, "to", "360 " + F(size / 2) + " " + F(size / 2));
                    builder.AddAttribute(42, "dur", "1s");
                    builder.AddAttribute(43, "repeatCount", "indefinite");
                    builder.CloseElement();
                }
                builder.CloseElement();
                if (ShowProgressValue && !IsIndeterminate)
                {
                    builder.OpenElement(44, "text");
                    builder.AddAttribute(45, "x", F(size / 2));
                    builder.AddAttribute(46, "y", F(size / 2));
                    builder.AddAttribute(47, "text-anchor", "middle");
                    builder.AddAttribute(48, "dominant-baseline", "middle");
                    builder.AddContent(49, F(Math.Round(fraction * 100)) + "%");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                // A linear bar draws no value label in this stub, even with ShowProgressValue set,
                // unlike the Syncfusion progress bar, which labels linear bars as well as circular
                // ones.
                double thickness = Math.Max(ProgressThickness, TrackThickness);
                thickness = thickness > 0 ? thickness : 4;
                builder.AddAttribute(50, "style", "display:block;width:" + (WidgetHelpers.Length(Width) ?? "100%") + ";height:" + (WidgetHelpers.Length(Height) ?? F(thickness) + "px"));
                builder.OpenElement(51, "svg");
                builder.AddAttribute(52, "width", "100%");
                builder.AddAttribute(53, "height", "100%");
                builder.AddAttribute(54, "preserveAspectRatio", "none");
                builder.AddAttribute(55, "viewBox", "0 0 100 10");
                builder.OpenElement(56, "rect");
                builder.AddAttribute(57, "class", "e-progressbar-linear-track");
                builder.AddAttribute(58, "x", "0");
                builder.AddAttribute(59, "y", "0");
                builder.AddAttribute(60, "width", "100");
                builder.AddAttribute(61, "height", "10");
                builder.AddAttribute(62, "fill", track);
                builder.CloseElement();
                builder.OpenElement(63, "rect");
                builder.AddAttribute(64, "class", "e-progressbar-linear-progress");
                builder.AddAttribute(65, "x", "0");
                builder.AddAttribute(66, "y", "0");
                builder.AddAttribute(67, "width", F(IsIndeterminate ? 30 : fraction * 100));
                builder.AddAttribute(68, "height", "10");
                builder.AddAttribute(69, "fill", color);
                builder.AddAttribute(70, "style", transition);
                if (IsIndeterminate)
                {
                    builder.OpenElement(71, "animate");
                    builder.AddAttribute(72, "attributeName", "x");
                    builder.AddAttribute(73, "from", "-30");
                    builder.AddAttribute(74, "to", "100");
                    builder.AddAttribute(75, "dur", "1.5s");
                    builder.AddAttribute(76, "repeatCount", "indefinite");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
