/*
 * Renders the 3D chart component of the Blazor chart library under bUnit with a three-month sales
 * list, then checks its drawn markup, its internal renderer state and its events. Most tests go
 * through RenderChart, which builds an axis, an optional legend and one or two series, and waits
 * until the third point's region appears. Assertions read SVG ids and path coordinates from the
 * markup, or the instance's axis, series and legend renderers. Interactions call the instance's
 * internal mouse and layout handlers inside InvokeAsync, so they run on the renderer's dispatcher.
 * JS interop is loose, so calls that were not set up return defaults; the export test sets up the
 * two calls it needs.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Chart3D;
using Syncfusion.Blazor.Chart3D.Internal;
using Syncfusion.Blazor.DataVizCommon;

namespace Components.Tests;

public class Chart3DTests : BunitContext
{
    public record Sale(string Month, double Amount, double Other);

    /// <summary>
    /// The list is shared by all tests; tests that add items first copy it into their own
    /// ObservableCollection, so it is never changed.
    /// </summary>
    private static readonly List<object> Sales = new() { new Sale("Jan", 10, 5), new Sale("Feb", 30, 10), new Sale("Mar", 20, 15) };

    /// <summary>
    /// Registers the chart library's services and marks the render as interactive server rendering.
    /// </summary>
    public Chart3DTests()
    {
        Services.AddSyncfusionBlazor();
        JSInterop.Mode = JSRuntimeMode.Loose;
        SetRendererInfo(new Microsoft.AspNetCore.Components.RendererInfo("Server", isInteractive: true));
    }

    /// <summary>
    /// The events callback runs first, so callers can add parameters or extra child content such as
    /// another axis or legend settings. The data argument replaces Sales only for the first series;
    /// the second series always plots Other from Sales.
    /// </summary>
    private IRenderedComponent<SfChart3D> RenderChart(Chart3DSeriesType type, bool twoSeries = false, bool legend = false, Action<ComponentParameterCollectionBuilder<SfChart3D>>? events = null, Chart3DLegendMode legendMode = Chart3DLegendMode.Series, IEnumerable<object>? data = null)
    {
        var chart = Render<SfChart3D>(p =>
        {
            events?.Invoke(p);
            p.Add(c => c.ID, "c3d").Add(c => c.Width, "600px").Add(c => c.Height, "400px")
             .AddChildContent<Chart3DAxis>(a => a.Add(x => x.Name, "PrimaryXAxis").Add(x => x.ValueType, Syncfusion.Blazor.Charts.ValueType.Category));
            if (legend)
            {
                p.AddChildContent<Chart3DLegendSettings>(l => l.Add(x => x.Visible, true).Add(x => x.Mode, legendMode));
            }
            // Series are built by hand with sequence numbers so that a second series can be added
            // conditionally in the same child content.
            p.AddChildContent<Chart3DSeriesCollection>(s => s.AddChildContent(builder =>
            {
                builder.OpenComponent<Chart3DSeries>(0);
                builder.AddAttribute(1, "DataSource", data ?? Sales);
                builder.AddAttribute(2, "XName", "Month");
                builder.AddAttribute(3, "YName", "Amount");
                builder.AddAttribute(4, "Name", "Amount");
                builder.AddAttribute(5, "Type", type);
                builder.CloseComponent();
                if (twoSeries)
                {
                    builder.OpenComponent<Chart3DSeries>(6);
                    builder.AddAttribute(7, "DataSource", Sales);
                    builder.AddAttribute(8, "XName", "Month");
                    builder.AddAttribute(9, "YName", "Other");
                    builder.AddAttribute(10, "Name", "Other");
                    builder.AddAttribute(11, "Type", type);
                    builder.CloseComponent();
                }
            }));
        });
        // Drawing finishes after the first render, so this waits until the last of the three
        // points has a region in the markup.
        chart.WaitForState(() => chart.Markup.Contains("region-series-0-point-2"), TimeSpan.FromSeconds(5));
        return chart;
    }

    /// <summary>
    /// The regex takes every path whose id names this series and point on any SVG layer digit, then
    /// reads the second number of each coordinate pair in its d attribute.
    /// </summary>
    private static double Top(string markup, int series, int point)
    {
        // The smallest y of all faces of one column: its top on the screen.
        return Regex.Matches(markup, "id=\"c3d-svg-\\d-region-series-" + series + "-point-" + point + "\"[^>]*? d=\"([^\"]*)\"")
            .SelectMany(m => Regex.Matches(m.Groups[1].Value, "-?[0-9.]+ (-?[0-9.]+)").Select(n => double.Parse(n.Groups[1].Value, CultureInfo.InvariantCulture)))
            .Min();
    }

    [Fact]
    public void A_column_chart_draws_one_box_per_point_with_heights_following_the_values()
    {
        var chart = RenderChart(Chart3DSeriesType.Column);
        string markup = chart.Markup;

        for (int point = 0; point < 3; point++)
        {
            // Each column is a box drawn as six faces, all sharing the point's region id.
            Assert.Equal(6, Regex.Matches(markup, "id=\"c3d-svg-\\d-region-series-0-point-" + point + "\"").Count);
        }
        // Feb (30) is the tallest and Jan (10) the lowest: the smaller y, the higher on the screen.
        Assert.True(Top(markup, 0, 1) < Top(markup, 0, 2));
        // With values 30, 20 and 10, the tops run Feb, Mar, Jan from highest to lowest on screen.
        Assert.True(Top(markup, 0, 2) < Top(markup, 0, 0));
        Assert.Contains(">Jan</text>", markup);
        Assert.Contains(">Mar</text>", markup);
    }

    [Fact]
    public void Stacked_columns_start_where_the_series_below_ends()
    {
        var chart = RenderChart(Chart3DSeriesType.StackingColumn, twoSeries: true, legend: true);
        // Index 1 is the second series, Other, which is stacked on Amount.
        var renderers = chart.Instance.Chart3DVisibleSeriesRenderers;

        // Other starts at the Amount values 10, 30, 20 and ends at those plus 5, 10, 15, giving
        // 15, 40, 35.
        Assert.Equal(new double[] { 10, 30, 20 }, renderers[1].StackedValues.StartValues);
        Assert.Equal(new double[] { 15, 40, 35 }, renderers[1].StackedValues.EndValues);
        Assert.Contains(">Other</text>", chart.Markup);
    }

    [Fact]
    public void The_numeric_axis_rounds_its_range_to_nice_intervals_and_labels_them()
    {
        var chart = RenderChart(Chart3DSeriesType.Column);
        Chart3DAxisRenderer y = chart.Instance.Chart3DAxisRendererContainer.Axes["PrimaryYAxis"].Renderer;
        Chart3DAxisRenderer x = chart.Instance.Chart3DAxisRendererContainer.Axes["PrimaryXAxis"].Renderer;

        Assert.IsType<Chart3DNumericAxisRenderer>(y);
        Assert.Equal(0, y.VisibleRange.Start);
        // The range stretches past the largest value, 30, and ends on a whole number of intervals.
        Assert.True(y.VisibleRange.End > 30 && y.VisibleRange.End % y.VisibleInterval == 0);
        Assert.Equal(y.VisibleRange.Start, y.VisibleLabels[0].Value);
        // The labels start at the range start, step by the interval and end at the range end.
        Assert.Equal(y.VisibleInterval, y.VisibleLabels[1].Value - y.VisibleLabels[0].Value);
        Assert.Equal(y.VisibleRange.End, y.VisibleLabels[^1].Value);

        Assert.IsType<Chart3DCategoryAxisRenderer>(x);
        Assert.Equal(new[] { "Jan", "Feb", "Mar" }, x.VisibleLabels.Select(l => l.Text));
        // Three categories sit at indexes 0 to 2, each padded by half a category on either side.
        Assert.Equal(-0.5, x.VisibleRange.Start);
        Assert.Equal(2.5, x.VisibleRange.End);
    }

    [Fact]
    public void A_layout_change_asked_for_by_a_re_render_lays_the_axes_out_on_the_renderers_dispatcher()
    {
        var onDispatcher = new List<bool>();
        // Each AxisRangeRendered call records whether it ran on the renderer's dispatcher.
        var chart = RenderChart(Chart3DSeriesType.Column, events: p => p.Add(c => c.AxisRangeRendered, _ => onDispatcher.Add(Renderer.Dispatcher.CheckAccess())));
        // Entries from the first render are dropped, so only the re-layout below counts.
        onDispatcher.Clear();

        // What each settings component asks for when the page around the chart renders again.
        chart.InvokeAsync(() => chart.Instance.ProcessOnChart3DLayoutChange());

        // The layout runs after the request returns, so this waits for at least one entry before
        // checking them all.
        chart.WaitForAssertion(() => Assert.NotEmpty(onDispatcher), TimeSpan.FromSeconds(5));
        Assert.All(onDispatcher, Assert.True);
    }

    [Fact]
    public void Shifted_edge_labels_of_a_wrapping_axis_stay_inside_its_own_ends()
    {
        // Numeric x values of 0 and 100 with wrapping labels and shifted edge labels.
        var chart = Render<SfChart3D>(p =>
        {
            p.Add(c => c.ID, "c3d").Add(c => c.Width, "600px").Add(c => c.Height, "400px")
             .AddChildContent<Chart3DAxis>(a => a.Add(x => x.Name, "PrimaryXAxis").Add(x => x.ValueType, Syncfusion.Blazor.Charts.ValueType.Double)
                 .Add(x => x.LabelIntersectAction, LabelIntersectAction.Wrap).Add(x => x.EdgeLabelPlacement, Syncfusion.Blazor.Charts.EdgeLabelPlacement.Shift));
            p.AddChildContent<Chart3DSeriesCollection>(s => s.AddChildContent<Chart3DSeries>(c => c.Add(x => x.DataSource, new List<object> { new { X = 0.0, Y = 10.0 }, new { X = 100.0, Y = 30.0 } })
                .Add(x => x.XName, "X").Add(x => x.YName, "Y").Add(x => x.Type, Chart3DSeriesType.Column)));
        });
        // This test renders directly and does not use RenderChart, so it has its own wait, here
        // for the second point.
        chart.WaitForState(() => chart.Markup.Contains("region-series-0-point-1"), TimeSpan.FromSeconds(5));
        // Reads a label's x attribute with the invariant culture; label ids count from 0 along the
        // axis.
        double X(int label) => double.Parse(chart.Find("#c3d-0-axis-label-" + label).GetAttribute("x")!, CultureInfo.InvariantCulture);

        // The axis runs from -50 to 150: the first label is shifted right and the last one left,
        // each to its own end, so the last stays after the one before it.
        Assert.True(X(0) < X(1));
        // Five labels, indexes 0 to 4, span the range; after shifting, the outer two must not
        // cross their neighbours.
        Assert.True(X(4) > X(3));
    }

    [Fact]
    public void The_first_press_on_a_legend_item_hides_its_series()
    {
        // Two series give two legend items; text_1 is the second series.
        var chart = RenderChart(Chart3DSeriesType.Column, twoSeries: true, legend: true);
        var bounds = chart.Instance.Chart3DLegendRenderer.LegendBounds;

        // The press is given mid-legend coordinates as well as the target id.
        chart.InvokeAsync(() => chart.Instance.OnChart3DMouseDown(new Chart3DInternalMouseEventArgs
        {
            Target = "c3d_chart_legend_text_1", Type = "mousedown", PointerType = "mouse", MouseX = bounds.X + bounds.Width / 2, MouseY = bounds.Y + bounds.Height / 2,
        }));

        // The last series in the container is Other, the one whose legend item was pressed.
        Assert.False(chart.Instance.Chart3DSeriesRendererContainer.Elements.Cast<Chart3DSeries>().Last().Visible);
    }

    [Fact]
    public void A_point_mode_legend_label_hides_its_own_point_and_the_other_columns_stay_where_PointClick_finds_them()
    {
        var events = new List<string>();
        // In point mode each point gets a legend item, so item 1 is Feb. The handlers record the
        // legend text and the clicked point's index and y value.
        var chart = RenderChart(Chart3DSeriesType.Column, legend: true, legendMode: Chart3DLegendMode.Point, events: p => p
            .Add(c => c.LegendClick, e => events.Add("legend " + e.LegendText)).Add(c => c.PointClick, e => events.Add("point " + e.PointIndex + " " + e.Point.YValue)));
        var bounds = chart.Instance.Chart3DLegendRenderer.LegendBounds;

        chart.InvokeAsync(() => chart.Instance.OnChart3DMouseDown(new Chart3DInternalMouseEventArgs
        {
            Target = "c3d_chart_legend_text_1", Type = "mousedown", PointerType = "mouse", MouseX = bounds.X + bounds.Width / 2, MouseY = bounds.Y + bounds.Height / 2,
        }));
        // Feb's column region disappears once its legend item is pressed.
        chart.WaitForAssertion(() => Assert.DoesNotContain("region-series-0-point-1", chart.Markup));
        // The click targets the region of point 2 directly.
        chart.InvokeAsync(() => chart.Instance.OnChart3DMouseClick(new Chart3DInternalMouseEventArgs { Target = "c3d-svg-0-region-series-0-point-2", Type = "click", PointerType = "mouse" }));

        Assert.Contains("region-series-0-point-0", chart.Markup);
        Assert.Contains("region-series-0-point-2", chart.Markup);
        // Point 2 keeps its index after point 1 is hidden, and its y value 20 is Mar's Amount.
        Assert.Equal(new[] { "legend Feb", "point 2 20" }, events);
    }

    [Fact]
    public void Every_legend_page_shows_series_and_the_page_counter_follows_the_page()
    {
        // Twelve series in a 420 × 300 px chart overflow the legend, so it pages.
        var chart = Render<SfChart3D>(p => p.Add(c => c.ID, "c3d").Add(c => c.Width, "420px").Add(c => c.Height, "300px")
            .AddChildContent<Chart3DAxis>(a => a.Add(x => x.Name, "PrimaryXAxis").Add(x => x.ValueType, Syncfusion.Blazor.Charts.ValueType.Category))
            .AddChildContent<Chart3DLegendSettings>(l => l.Add(x => x.Visible, true))
            .AddChildContent<Chart3DSeriesCollection>(s => s.AddChildContent(builder =>
            {
                for (int i = 0; i < 12; i++)
                {
                    builder.OpenComponent<Chart3DSeries>(0);
                    builder.AddAttribute(1, "DataSource", Sales);
                    builder.AddAttribute(2, "XName", "Month");
                    builder.AddAttribute(3, "YName", "Amount");
                    builder.AddAttribute(4, "Name", "Series " + i);
                    builder.CloseComponent();
                }
            })));
        chart.WaitForState(() => chart.Markup.Contains("c3d_chart_legend_pagenumber"), TimeSpan.FromSeconds(5));
        // Each distinct y among the legend texts is one row.
        var rows = chart.FindAll("text[id^='c3d_chart_legend_text_']").Select(t => Number(t.GetAttribute("y"))).Distinct().ToList();
        // The counter reads current/total; the total comes after the slash.
        int pages = int.Parse(chart.Find("#c3d_chart_legend_pagenumber").TextContent.Split('/')[1], CultureInfo.InvariantCulture);

        // Pages down once per remaining page, waiting for the counter each time, so the loop ends
        // on the last page.
        for (int page = 2; page <= pages; page++)
        {
            chart.InvokeAsync(() => chart.Instance.OnChart3DMouseDown(new Chart3DInternalMouseEventArgs { Target = "c3d_chart_legend_pagedown", Type = "mousedown", PointerType = "mouse" }));
            chart.WaitForAssertion(() => Assert.Equal(page + "/" + pages, chart.Find("#c3d_chart_legend_pagenumber").TextContent));
        }

        // The last page is scrolled by no more than the rows reach, so it shows at least its first row.
        string transform = (string)JSInterop.Invocations["sfBlazor.Chart3D.set3DAttribute"].Last().Arguments[2]!;
        // The last transform sent through JS interop moves the items up by at least 1 px and by no
        // more than the span between the first and last rows.
        Assert.InRange(-Number(Regex.Match(transform, "translate\\(0,(-?[0-9.]+)\\)").Groups[1].Value), 1, rows.Max() - rows.Min());
    }

    [Fact]
    public void A_legend_titled_on_the_left_draws_its_title_and_starts_its_items_after_it()
    {
        // The events hook is used here only to add legend settings with a title on the left.
        var chart = RenderChart(Chart3DSeriesType.Column, events: p => p.AddChildContent<Chart3DLegendSettings>(l => l.Add(x => x.Visible, true).Add(x => x.Title, "Monthly sales").Add(x => x.TitlePosition, Chart3DLegendTitlePosition.Left)));
        chart.WaitForState(() => chart.Markup.Contains("c3d_chart_legend_text_0"), TimeSpan.FromSeconds(5));

        var title = chart.Find("text[id$='legend_title']");
        // The title text may carry surrounding whitespace, so it is trimmed.
        Assert.Equal("Monthly sales", title.TextContent.Trim());
        // The title is about 80 px wide; the first item starts past it.
        Assert.True(Number(chart.Find("#c3d_chart_legend_text_0").GetAttribute("x")) > Number(title.GetAttribute("x")) + 80);
    }

    [Fact]
    public void A_category_axis_that_no_series_uses_takes_the_default_range_and_the_chart_still_draws()
    {
        // RenderChart waits until the columns are drawn.
        var chart = RenderChart(Chart3DSeriesType.Column, events: p => p.AddChildContent<Chart3DAxis>(a => a.Add(x => x.Name, "Spare").Add(x => x.ValueType, Syncfusion.Blazor.Charts.ValueType.Category)));
        // A second category axis that no series refers to.
        Chart3DAxisRenderer spare = chart.Instance.Chart3DAxisRendererContainer.Axes["Spare"].Renderer;

        Assert.Empty(spare.SeriesRenderer);
        // Without any series data its range still ends at 5.5, and RenderChart has already waited
        // for the columns.
        Assert.Equal(5.5, spare.VisibleRange.End);
    }

    [Fact]
    public void An_item_added_to_an_observable_collection_after_the_first_draw_is_drawn_at_once()
    {
        // A copy of Sales, so adding to it leaves the shared list alone.
        var data = new ObservableCollection<object>(Sales);
        var chart = RenderChart(Chart3DSeriesType.Column, data: data);

        // The item is added on the dispatcher, where the chart handles the collection change.
        chart.InvokeAsync(() => data.Add(new Sale("Apr", 25, 0)));

        // The fourth column appears with no further render call from the test.
        chart.WaitForAssertion(() => Assert.Contains("region-series-0-point-3", chart.Markup), TimeSpan.FromSeconds(5));
        Assert.Contains(">Apr</text>", chart.Markup);
    }

    [Fact]
    public void An_item_added_after_the_page_around_the_chart_rendered_again_is_drawn()
    {
        var data = new ObservableCollection<object>(Sales);
        int ranges = 0;
        // The chart sits inside Page, and every layout increments ranges.
        var page = Render<Page>(p => p.AddChildContent<SfChart3D>(c => c.Add(x => x.ID, "c3d").Add(x => x.Width, "600px").Add(x => x.Height, "400px").Add(x => x.AxisRangeRendered, _ => ranges++)
            .AddChildContent<Chart3DAxis>(a => a.Add(x => x.Name, "PrimaryXAxis").Add(x => x.ValueType, Syncfusion.Blazor.Charts.ValueType.Category))
            .AddChildContent<Chart3DSeriesCollection>(s => s.AddChildContent<Chart3DSeries>(e => e.Add(x => x.DataSource, data).Add(x => x.XName, "Month").Add(x => x.YName, "Amount")))));
        page.WaitForState(() => page.Markup.Contains("region-series-0-point-2"), TimeSpan.FromSeconds(5));
        // The count after the first draw, used to detect the next layout.
        int before = ranges;

        // A render of the page that changes nothing still lays the chart out again.
        page.InvokeAsync(() => page.Instance.RenderAgain());
        // Waiting for a further layout ensures the re-render has finished before the item is
        // added.
        page.WaitForState(() => ranges > before, TimeSpan.FromSeconds(5));
        page.InvokeAsync(() => data.Add(new Sale("Apr", 25, 0)));

        page.WaitForAssertion(() => Assert.Contains("region-series-0-point-3", page.Markup), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task A_point_click_after_a_dropped_layout_request_still_raises_PointClick()
    {
        var clicked = new List<double>();
        // The handler records the y value of each clicked point.
        var chart = RenderChart(Chart3DSeriesType.Column, events: p => p.Add(c => c.PointClick, e => clicked.Add(e.Point.YValue)));

        await chart.InvokeAsync(() => chart.Instance.ProcessOnChart3DLayoutChange());
        // Fifty milliseconds keeps the next request inside the 100 ms window of the first.
        await Task.Delay(50);
        // Within 100 ms of the request above, so this one is dropped.
        await chart.InvokeAsync(() => chart.Instance.DelayChart3DLayoutChange());
        // Past every layout wait, however the requests above were timed.
        await Task.Delay(500);
        // The click targets Feb's column, point 1.
        await chart.InvokeAsync(() => chart.Instance.OnChart3DMouseClick(new Chart3DInternalMouseEventArgs { Target = "c3d-svg-0-region-series-0-point-1", Type = "click", PointerType = "mouse" }));

        // Exactly one PointClick, carrying Feb's value 30.
        Assert.Equal(new double[] { 30 }, clicked);
    }

    [Fact]
    public async Task Export_completed_gets_the_blob_url_the_browser_sends_back_or_the_files_base64_content()
    {
        var exported = new List<Chart3DExportedEventArgs>();
        // Each completed export appends its event arguments.
        var chart = RenderChart(Chart3DSeriesType.Column, events: p => p.Add(c => c.ExportCompleted, exported.Add));
        // The export call resolves to a blob URL, and the bytes call is answered only for that
        // same URL.
        JSInterop.Setup<string>("sfBlazor.SvgExport.export", _ => true).SetResult("blob:http://host/7");
        JSInterop.Setup<IJSStreamReference>("sfBlazor.SvgExport.bytes", i => (string)i.Arguments[0]! == "blob:http://host/7").SetResult(new FileStreamReference(new byte[] { 1, 2, 250 }));

        await chart.InvokeAsync(() => chart.Instance.ExportAsync(ExportType.PNG, "chart.png"));
        // The same export a second time, now asking for base64 content.
        await chart.InvokeAsync(() => chart.Instance.ExportAsync(ExportType.PNG, "chart.png", isBase64: true));

        // Completion events may come after ExportAsync returns, so this waits for both.
        chart.WaitForAssertion(() => Assert.Equal(2, exported.Count));
        Assert.Equal("blob:http://host/7", exported[0].BlobUrl);
        // Bytes 01 02 FA regroup into the six-bit values 0, 16, 11 and 58, which encode as AQL6.
        Assert.Equal("AQL6", exported[1].Base64);
    }

    /// <summary>
    /// The invariant culture keeps the decimal point independent of the machine's culture.
    /// </summary>
    private static double Number(string? text) => double.Parse(text!, CultureInfo.InvariantCulture);

    /// <summary>
    /// Serves the given bytes as a fresh in-memory stream; maxAllowedSize is not checked.
    /// </summary>
    private sealed class FileStreamReference(byte[] bytes) : IJSStreamReference
    {
        public long Length => bytes.Length;
        public ValueTask<Stream> OpenReadStreamAsync(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => ValueTask.FromResult<Stream>(new MemoryStream(bytes));
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    [Fact]
    public void The_depth_order_puts_far_faces_first_and_follows_the_rotation()
    {
        var chart = new SfChart3D();
        var vectors = new Chart3DVectorRenderer(0, 0, 0);
        var polygons = new Chart3DPolygonRenderer();
        // Two 100 × 100 squares, one at z 10 named front and one at z 90 named back.
        var front = polygons.Polygon3D(new List<Chart3DVector> { vectors.Vector(0, 0, 10), vectors.Vector(100, 0, 10), vectors.Vector(100, 100, 10), vectors.Vector(0, 100, 10) }, chart, "0", "", 0, 1, "red", "front");
        var back = polygons.Polygon3D(new List<Chart3DVector> { vectors.Vector(0, 0, 90), vectors.Vector(100, 0, 90), vectors.Vector(100, 100, 90), vectors.Vector(0, 100, 90) }, chart, "0", "", 0, 1, "blue", "back");
        chart.Chart3DPolygons = new List<Chart3DPolygon> { front, back };
        var graphics = new Chart3DGraphicsRenderer();

        // With the third argument 0, the back square, the farther one, sorts first, so it is drawn
        // first and ends up underneath.
        graphics.PrepareView(90, 100, 0, 0, new Size(100, 100), chart);
        Assert.Equal(new[] { "back", "front" }, graphics.GetSortedPolygons(chart).Select(p => p.Name));
        // Screen position of a back-square corner before turning, kept for comparison.
        var straight = chart.Chart3DTransformRenderer.ToScreen(vectors.Vector(0, 0, 90), chart.Chart3DBasicRenderer.Transform);

        // Turned half round, the former back face is nearest and is drawn last.
        graphics.PrepareView(90, 100, 180, 0, new Size(100, 100), chart);
        Assert.Equal(new[] { "front", "back" }, graphics.GetSortedPolygons(chart).Select(p => p.Name));
        var turned = chart.Chart3DTransformRenderer.ToScreen(vectors.Vector(0, 0, 90), chart.Chart3DBasicRenderer.Transform);
        // The same corner lands at a different screen x after turning.
        Assert.NotEqual(straight.X, turned.X, 3);
    }

    /// <summary>A page around the chart that renders again when asked, as after a click that changes nothing.</summary>
    private sealed class Page : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The chart is passed in as child content and rendered unchanged each time.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public Microsoft.AspNetCore.Components.RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Re-renders the page with the same child content, which still makes the chart lay itself
        /// out again.
        /// </summary>
        public void RenderAgain() => StateHasChanged();

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }
}
