// Stand-in: the Syncfusion.Blazor chart and button members only the 001 spreadsheet uses (replaces
// the vendor's accumulation (pie/doughnut) chart, axis interval, label and legend positions, tooltip
// render args, the check-box label alignment and an internal button namespace). The accumulation
// chart draws its points as SVG slices.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts
{
    public enum IntervalType { Auto, Years, Months, Days, Hours, Minutes, Seconds }

    public enum ChartAxisValueType { Double, Category, DateTime, Logarithmic, DateTimeCategory }

    public enum LabelPosition { Auto, Outer, Top, Bottom, Middle }

    public enum LegendPosition { Auto, Top, Left, Bottom, Right, Custom }

    public enum AccumulationLabelPosition { Inside, Outside }

    public enum AccumulationType { Pie, Funnel, Pyramid }

    /// <summary>A chart point as a tooltip sees it.</summary>
    public class PointInfo
    {
        public object PointX { get; set; }

        public object PointY { get; set; }
    }

    /// <summary>Raised before a tooltip is shown.</summary>
    public class TooltipRenderEventArgs
    {
        public bool Cancel { get; set; }

        public PointInfo Data { get; set; } = new PointInfo();

        public string Text { get; set; }
    }

    /// <summary>A pie or doughnut chart of its series' points.</summary>
    public class SfAccumulationChart : SfBaseComponent
    {
        internal AccumulationChartSeries Series { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string Height { get; set; } = "100%";

        [Parameter]
        public Theme Theme { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>Draws the chart again.</summary>
        public void Refresh(bool shouldAnimate = true) => StateHasChanged();

        internal void SeriesChanged() => InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", ID);
            builder.AddAttribute(2, "class", "e-accumulationchart");
            builder.AddAttribute(3, "style", "width:" + Width + ";height:" + Height);
            builder.OpenComponent<CascadingValue<SfAccumulationChart>>(4);
            builder.AddComponentParameter(5, "Value", this);
            builder.AddComponentParameter(6, "IsFixed", true);
            builder.AddComponentParameter(7, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(8, "svg");
            builder.AddAttribute(9, "viewBox", "0 0 200 220");
            builder.AddAttribute(10, "width", "100%");
            builder.AddAttribute(11, "height", "100%");
            builder.OpenElement(12, "text");
            builder.AddAttribute(13, "x", "100");
            builder.AddAttribute(14, "y", "14");
            builder.AddAttribute(15, "text-anchor", "middle");
            builder.AddContent(16, Title);
            builder.CloseElement();
            var values = Series?.Values() ?? new List<(string, double)>();
            double total = values.Sum(v => Math.Abs(v.Item2));
            double angle = -Math.PI / 2;
            string[] palette = { "#00bdae", "#404041", "#357cd2", "#e56590", "#f8b883", "#70ad47", "#dd8abd", "#7f84e8" };
            for (int i = 0; i < values.Count && total > 0; i++)
            {
                double sweep = Math.Abs(values[i].Item2) / total * 2 * Math.PI;
                double x1 = 100 + (80 * Math.Cos(angle)), y1 = 120 + (80 * Math.Sin(angle));
                double x2 = 100 + (80 * Math.Cos(angle + sweep)), y2 = 120 + (80 * Math.Sin(angle + sweep));
                builder.OpenElement(17, "path");
                builder.AddAttribute(18, "d", string.Format(CultureInfo.InvariantCulture, "M100,120 L{0:0.##},{1:0.##} A80,80 0 {2},1 {3:0.##},{4:0.##} Z", x1, y1, sweep > Math.PI ? 1 : 0, x2, y2));
                builder.AddAttribute(19, "fill", palette[i % palette.Length]);
                builder.OpenElement(20, "title");
                builder.AddContent(21, values[i].Item1 + ": " + values[i].Item2.ToString(CultureInfo.CurrentCulture));
                builder.CloseElement();
                builder.CloseElement();
                angle += sweep;
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>Holds the series of an accumulation chart.</summary>
    public class AccumulationChartSeriesCollection : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>The series of an accumulation chart: XName/YName fields of the DataSource items.</summary>
    public class AccumulationChartSeries : ComponentBase
    {
        [CascadingParameter]
        internal SfAccumulationChart Chart { get; set; }

        [Parameter]
        public IEnumerable<object> DataSource { get; set; }

        [Parameter]
        public string XName { get; set; }

        [Parameter]
        public string YName { get; set; }

        [Parameter]
        public string InnerRadius { get; set; }

        [Parameter]
        public AccumulationType Type { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal List<(string, double)> Values()
        {
            var values = new List<(string, double)>();
            foreach (var item in DataSource ?? Enumerable.Empty<object>())
            {
                object x = item?.GetType().GetProperty(XName ?? string.Empty)?.GetValue(item);
                object y = item?.GetType().GetProperty(YName ?? string.Empty)?.GetValue(item);
                if (y != null && double.TryParse(Convert.ToString(y, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    values.Add((Convert.ToString(x, CultureInfo.CurrentCulture), number));
                }
            }
            return values;
        }

        private string lastSignature;

        protected override void OnParametersSet()
        {
            // The chart redraws when the points or settings changed, not for a new list of the same
            // points (which its parent builds on each render).
            string signature = ChartSettingsBase.Signature(this);
            if (Chart != null && (!ReferenceEquals(Chart.Series, this) || signature != lastSignature))
            {
                lastSignature = signature;
                Chart.Series = this;
                Chart.SeriesChanged();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>Legend settings of an accumulation chart.</summary>
    public class AccumulationChartLegendSettings : ComponentBase
    {
        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public LegendPosition Position { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public double MaximumLabelWidth { get; set; }
    }

    /// <summary>Tooltip settings of an accumulation chart.</summary>
    public class AccumulationChartTooltipSettings : ComponentBase
    {
        [Parameter]
        public bool Enable { get; set; }
    }

    /// <summary>Data label settings of an accumulation chart.</summary>
    public class AccumulationDataLabelSettings : ComponentBase
    {
        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public AccumulationLabelPosition Position { get; set; }
    }
}

namespace Syncfusion.Blazor.Buttons
{
    /// <summary>Side of a check box's label.</summary>
    public enum TextAlign { Left, Right }
}

namespace Syncfusion.Blazor.Buttons.ButtonInternalClasses
{
    /// <summary>Stand-in marker: an internal namespace the spreadsheet imports but takes no type from.</summary>
    internal static class NamespaceMarker
    {
    }
}
