// Stand-in: the Syncfusion.Blazor chart and button members only the 001 spreadsheet uses (replaces
// the vendor's accumulation (pie/doughnut) chart, axis interval, label and legend positions, tooltip
// render args, the check-box label alignment and an internal button namespace). The accumulation
// chart draws its points as SVG slices (a doughnut's with its hole), their value labels and a legend
// of the point names.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts
{
    /// <summary>
    /// Draws a pie or doughnut chart as an SVG from its series' DataSource, reading the XName and
    /// YName properties of each item by reflection on every render and keeping only items whose Y
    /// value parses as a number. The series and the settings tags reach the chart through a
    /// cascading value, hand themselves to it, and queue a redraw only when their parameter
    /// signature changes. The legend and label positions are worked out from fixed sizes, not from
    /// the chart's measured size.
    /// </summary>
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

        internal AccumulationChartLegendSettings Legend { get; set; }

        internal AccumulationDataLabelSettings DataLabel { get; set; }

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
            var values = Series?.Values() ?? new List<(string, double)>();
            // The slice colours come from this fixed list whatever Theme is set, while the
            // library's chart takes its palette from the theme.
            string[] palette = { "#00bdae", "#404041", "#357cd2", "#e56590", "#f8b883", "#70ad47", "#dd8abd", "#7f84e8" };
            // The legend (one entry a point) goes in a column beside the pie, or in a row above or below it.
            bool legend = (Legend?.Visible ?? true) && values.Count > 0;
            bool side = Legend?.Position is LegendPosition.Left or LegendPosition.Right;
            double legendWidth = legend && side ? values.Max(v => (v.Item1 ?? string.Empty).Length * 6) + 24 : 0;
            double legendHeight = legend && !side ? 24 : 0;
            double cx = (Legend?.Position == LegendPosition.Left ? legendWidth : 0) + 100;
            double cy = (Legend?.Position == LegendPosition.Top ? legendHeight : 0) + 120;
            double outer = 80;
            double inner = double.TryParse(Series?.InnerRadius?.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out double percent) ? outer * percent / 100 : 0;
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
            builder.AddAttribute(9, "viewBox", string.Format(CultureInfo.InvariantCulture, "0 0 {0:0.##} {1:0.##}", 200 + legendWidth, 220 + legendHeight));
            builder.AddAttribute(10, "width", "100%");
            builder.AddAttribute(11, "height", "100%");
            builder.OpenElement(12, "text");
            builder.AddAttribute(13, "x", (cx).ToString(CultureInfo.InvariantCulture));
            builder.AddAttribute(14, "y", "14");
            builder.AddAttribute(15, "text-anchor", "middle");
            builder.AddContent(16, Title);
            builder.CloseElement();
            double total = values.Sum(v => Math.Abs(v.Item2));
            double angle = -Math.PI / 2;
            (double, double) At(double radius, double a) => (cx + (radius * Math.Cos(a)), cy + (radius * Math.Sin(a)));
            // The series Type is never read, so Funnel and Pyramid are drawn as a pie like Pie,
            // while the library draws them as funnel and pyramid shapes.
            for (int i = 0; i < values.Count && total > 0; i++)
            {
                double sweep = Math.Abs(values[i].Item2) / total * 2 * Math.PI;
                // A lone slice stops just short of a whole turn: an arc that ends where it starts draws nothing.
                double end = angle + Math.Min(sweep, (2 * Math.PI) - 0.0001);
                var (x1, y1) = At(outer, angle);
                var (x2, y2) = At(outer, end);
                var (x3, y3) = At(inner, end);
                var (x4, y4) = At(inner, angle);
                int large = end - angle > Math.PI ? 1 : 0;
                builder.OpenElement(17, "path");
                builder.AddAttribute(18, "d", inner > 0
                    ? string.Format(CultureInfo.InvariantCulture, "M{0:0.##},{1:0.##} A{8},{8} 0 {2},1 {3:0.##},{4:0.##} L{5:0.##},{6:0.##} A{7:0.##},{7:0.##} 0 {2},0 {9:0.##},{10:0.##} Z", x1, y1, large, x2, y2, x3, y3, inner, outer, x4, y4)
                    : string.Format(CultureInfo.InvariantCulture, "M{5:0.##},{6:0.##} L{0:0.##},{1:0.##} A{7},{7} 0 {2},1 {3:0.##},{4:0.##} Z", x1, y1, large, x2, y2, cx, cy, outer));
                builder.AddAttribute(19, "fill", palette[i % palette.Length]);
                builder.OpenElement(20, "title");
                builder.AddContent(21, values[i].Item1 + ": " + values[i].Item2.ToString(CultureInfo.CurrentCulture));
                builder.CloseElement();
                builder.CloseElement();
                if (DataLabel?.Visible == true)
                {
                    // Inside: halfway across the slice's ring; outside: just past its edge.
                    var (lx, ly) = At(DataLabel.Position == AccumulationLabelPosition.Outside ? outer + 12 : (outer + inner) / 2 * (inner > 0 ? 1 : 1.3), angle + (sweep / 2));
                    builder.OpenElement(22, "text");
                    builder.AddAttribute(23, "class", "e-data-label");
                    builder.AddAttribute(24, "x", lx.ToString("0.##", CultureInfo.InvariantCulture));
                    builder.AddAttribute(25, "y", (ly + 3).ToString("0.##", CultureInfo.InvariantCulture));
                    builder.AddAttribute(26, "text-anchor", "middle");
                    builder.AddAttribute(27, "style", "font-size:9px");
                    builder.AddContent(28, values[i].Item2.ToString(CultureInfo.CurrentCulture));
                    builder.CloseElement();
                }
                angle += sweep;
            }
            if (legend)
            {
                double x = side ? (Legend.Position == LegendPosition.Left ? 4 : 200) : 4;
                double y = side ? cy - (values.Count * 7) : (Legend?.Position == LegendPosition.Top ? 30 : 234);
                builder.OpenElement(29, "g");
                builder.AddAttribute(30, "class", "e-accumulation-legend");
                for (int i = 0; i < values.Count; i++)
                {
                    builder.OpenElement(31, "rect");
                    builder.AddAttribute(32, "x", x.ToString("0.##", CultureInfo.InvariantCulture));
                    builder.AddAttribute(33, "y", (y - 7).ToString("0.##", CultureInfo.InvariantCulture));
                    builder.AddAttribute(34, "width", "8");
                    builder.AddAttribute(35, "height", "8");
                    builder.AddAttribute(36, "fill", palette[i % palette.Length]);
                    builder.CloseElement();
                    builder.OpenElement(37, "text");
                    builder.AddAttribute(38, "x", (x + 11).ToString("0.##", CultureInfo.InvariantCulture));
                    builder.AddAttribute(39, "y", y.ToString("0.##", CultureInfo.InvariantCulture));
                    builder.AddAttribute(40, "style", "font-size:9px");
                    builder.AddContent(41, values[i].Item1);
                    builder.CloseElement();
                    if (side)
                    {
                        y += 14;
                    }
                    else
                    {
                        x += 18 + ((values[i].Item1 ?? string.Empty).Length * 5);
                    }
                }
                builder.CloseElement();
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

    /// <summary>A settings tag of an accumulation chart: hands itself to the chart and redraws it when one of its values changed.</summary>
    public abstract class AccumulationChartSettings : ComponentBase
    {
        [CascadingParameter]
        internal SfAccumulationChart Chart { get; set; }

        private string lastSignature;

        internal abstract void Register();

        protected override void OnParametersSet()
        {
            string signature = ChartSettingsBase.Signature(this);
            if (Chart != null && signature != lastSignature)
            {
                lastSignature = signature;
                Register();
                Chart.SeriesChanged();
            }
        }
    }

    /// <summary>Legend settings of an accumulation chart.</summary>
    public class AccumulationChartLegendSettings : AccumulationChartSettings
    {
        internal override void Register() => Chart.Legend = this;

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public LegendPosition Position { get; set; }

        /// <summary>
        /// Width and MaximumLabelWidth are held but never read, so the legend is not sized or
        /// trimmed by them, as it is in the library's chart.
        /// </summary>
        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public double MaximumLabelWidth { get; set; }
    }

    /// <summary>Tooltip settings of an accumulation chart.</summary>
    public class AccumulationChartTooltipSettings : ComponentBase
    {
        /// <summary>
        /// Enable is never read and no tooltip is drawn, apart from each slice's SVG title, while
        /// the library shows a tooltip on hover when this is set.
        /// </summary>
        [Parameter]
        public bool Enable { get; set; }
    }

    /// <summary>Data label settings of an accumulation chart.</summary>
    public class AccumulationDataLabelSettings : AccumulationChartSettings
    {
        internal override void Register() => Chart.DataLabel = this;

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
