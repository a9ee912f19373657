/*
 * Draws a live sine-versus-cosine dot plot for one analyzer channel inside a square Syncfusion
 * chart, with a shaded ring between two reference circles and two center lines. InitializeAsync
 * fetches the channel's amplitude limits, derives the axis range from the outer limit, rebuilds
 * every reference series and resets the zoom. AddSamplesAsync then appends readings to a trail
 * capped at 500 dots. OnParametersSetAsync compares the screen's parameters with their last
 * values: a grid change redraws the chart, while a run, expand or zoom-tools change resets the
 * zoom and recreates the chart under a new key. Zoom state reported by OnZoomEnd is stored in
 * fields and fed back into the axes on each render.
 */
using Frontend.Web.Clients;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Enums;
using Shared.Models;
using Syncfusion.Blazor.Charts;

namespace Frontend.Web.Components.Pages.SignalAnalyzer;

/// <summary>
/// A live sine/cosine scatter (Lissajous) panel for a single signal-analyzer channel.
/// Cosine is plotted on the X axis, sine on the Y axis, with an annulus "target"
/// whose inner/outer edges are the per&#8209;channel allowed amplitude range.
/// A point that falls inside the annulus is acceptable.
/// </summary>
[InteractiveServerRenderMode]
public class SignalAnalyzer_Lissajous : ComponentBase {
    /// <summary>
    /// Used only by InitializeAsync to fetch the outer and inner amplitude limits for a client and
    /// channel.
    /// </summary>
    [Inject]
    private PositionClient PositionClient { get; set; } = null!;

    /// <summary>Channel label that selects the color of the live trace.</summary>
    [Parameter]
    public string ChannelLabel { get; set; } = "Fine";

    /// <summary>
    /// Whether the per-channel offsets are compensated. Set by the screen; the panel
    /// itself does not use it.
    /// </summary>
    [Parameter]
    public bool OffsetsCompensated { get; set; } = true;

    /// <summary>
    /// Controlled by the screen's show&#8209;grid toggle. When <c>false</c> the dashed
    /// major grid lines of both axes are hidden; when <c>true</c> (the default) they
    /// are drawn.
    /// </summary>
    [Parameter]
    public bool ShowGrid { get; set; } = true;

    /// <summary>
    /// Current scan state, owned by the screen. While <c>true</c> the panel is a live
    /// view and chart zooming/panning is disabled; when <c>false</c> the axis range is
    /// widened and zooming and panning are enabled.
    /// </summary>
    [Parameter]
    public bool IsRunning { get; set; } = true;

    /// <summary>
    /// Master switch for the chart's zoom/pan tools, owned by the screen
    /// (<c>SignalAnalyzer.razor.cs</c>). Defaults to <c>true</c>.
    /// </summary>
    [Parameter]
    public bool ZoomToolsEnabled { get; set; } = true;

    /// <summary>Whether the panel is shown expanded; also shows the run buttons.</summary>
    [Parameter]
    public bool Expanded { get; set; }

    /// <summary>Raised when the expand button is toggled.</summary>
    [Parameter]
    public EventCallback ExpandToggled { get; set; }

    /// <summary>Raised by the run buttons shown while the panel is expanded.</summary>
    [Parameter]
    public EventCallback<bool> RunChanged { get; set; }

    // Full toolbar for the Lissajous chart (zoom/pan/reset tools), enabled only when
    // the scan is not Run. Kept as a field so the same instance is bound every render.
    private readonly List<ToolbarItems> zoomToolbarItems = new()
    {
        ToolbarItems.Zoom,
        ToolbarItems.ZoomIn,
        ToolbarItems.ZoomOut,
        ToolbarItems.Pan,
        ToolbarItems.Reset
    };

    /// <summary>
    /// Zoom is allowed only while paused, and then if the panel is expanded or the screen enables
    /// the tools. Expanding the panel therefore enables zoom even when ZoomToolsEnabled is false.
    /// This flag drives wheel, pinch, selection zoom, panning and whether the toolbar is shown.
    /// </summary>
    private bool zoomEnabled => (!IsRunning) && (Expanded || ZoomToolsEnabled);

    // Running Syncfusion zoom factor / position per primary axis, captured from
    // OnZoomEnd. Rebinding the chart's ZoomFactor/ZoomPosition parameters every render
    // from OnZoomEnd's tracked value would reset the zoom immediately, so the chart
    // reads its zoom back from these snapshots instead.
    private double xZoomFactor = 1.0;
    /// <summary>
    /// Both factors start at 1 with position 0, which matches the running view that ResetZoomState
    /// sets.
    /// </summary>
    private double yZoomFactor = 1.0;

    // Color of the reference circles, the center lines and the grid lines.
    private const string ReferenceCircleColor = "#9a9a9a";

    // Live trace colors per channel.
    private const string FineChannelColor = "#029993";
    private const string MediumChannelColor = "#d7df23";
    private const string CoarseChannelColor = "#174450";
    /// <summary>
    /// Upper limit on the live trail; AddSamplesAsync drops the oldest dots beyond it.
    /// </summary>
    private const int MaxTrailPoints = 500;
    /// <summary>
    /// Padding beyond the outer limit: the axis bound is 1.2 times the outer radius, so a 400 limit
    /// gives ±480.
    /// </summary>
    private const double AxisHeadroomFraction = 0.2;
    /// <summary>
    /// Fallback radius used when the outer limit is implausibly small, and the basis of the initial
    /// axis before InitializeAsync runs.
    /// </summary>
    private const double DefaultOuterRadius = 500.0;
    /// <summary>
    /// Magnitudes below 10 count as missing limits. They are used for the axis fallback and for
    /// skipping circles, and they are also passed to the limits request.
    /// </summary>
    private const double MinPlausibleOuterRadius = 10.0;

    /// <summary>
    /// Until InitializeAsync runs, the axes span ±500 with ticks 166.67 apart and no headroom. A
    /// call with a fallback radius gives ±600 instead.
    /// </summary>
    private double axisMin = -DefaultOuterRadius;
    private double axisMax = DefaultOuterRadius;

    // Even axis tick spacing so tick marks land on readable values instead of the
    // Syncfusion default.
    private double axisInterval = DefaultOuterRadius / 3.0;

    // Effective channel color: "Medium", "Coarse", anything else (including the
    // "Fine" default) is the fine channel color, #029993.
    private string LiveColor => ChannelLabel switch {
        "Medium" => MediumChannelColor,
        "Coarse" => CoarseChannelColor,
        _ => FineChannelColor
    };

    // While paused the axis range is tripled so there is room to pan; the default
    // paused zoom (see ResetZoomState) still shows the normal range.
    private double AxisRangeMin => IsRunning ? axisMin : axisMin * PanHeadroomFactor;
    /// <summary>
    /// Example: with axisMax 480, a paused chart spans ±1440, three times the running range.
    /// </summary>
    private double AxisRangeMax => IsRunning ? axisMax : axisMax * PanHeadroomFactor;

    /// <summary>
    /// These series lists are cleared and refilled in place, never replaced, so the DataSource
    /// bound in BuildSeries always refers to the same instances.
    /// </summary>
    private readonly List<XYPoint> outerCircle = new();
    private readonly List<XYPoint> innerCircle = new();
    private readonly List<XYPoint> trail = new();
    private readonly List<XRangePoint> annulusTop = new();
    private readonly List<XRangePoint> annulusBottom = new();

    // Center lines drawn as a series (thicker than the plot area border) across the
    // fixed axis range. Kept as fields so they are built once per (re)initialize and
    // bound every render rather than rebuilt.
    private readonly List<XYPoint> centerLineHorizontal = new();
    /// <summary>
    /// Like the horizontal line, this holds just two end points at the widened range.
    /// </summary>
    private readonly List<XYPoint> centerLineVertical = new();

    // Reference to the Syncfusion chart, used to call RefreshAsync(true) so the
    // reference shapes (circles/annulus) redraw.
    private SfChart? chartRef;

    // Values the chart was last rendered with, so OnParametersSetAsync can detect a
    // change: a ShowGrid change redraws the existing chart, while an IsRunning,
    // ZoomToolsEnabled or Expanded change rebuilds it under a new key.
    private bool? lastShowGrid;
    private bool? lastIsRunning;
    private bool? lastZoomToolsEnabled;
    private bool? lastExpanded;

    // Tracks whether new series data arrived before the chart markup re-rendered.
    // OnAfterRenderAsync runs after the markup has rendered, so deferring the
    // RefreshAsync call until then guarantees the chart picks it up.
    private bool pendingFullRefresh;

    // Bumped whenever the chart must be fully destroyed and recreated (rather than
    // updated in place). Used as a Blazor key on the SfChart: when the key changes,
    // Blazor removes the previous SfChart component instance and creates a brand new
    // one. This is the reliable way to get the chart to pick up a changed zoom range
    // (see ResetZoomState) - a same-key update reuses the existing SfChart instance,
    // whose internal ZoomPosition/ZoomFactor state does not reliably update from new
    // parameter values once a zoom has occurred.
    private int chartInstanceKey;

    // Factor by which the axis range is widened while paused.
    private const double PanHeadroomFactor = 3.0;

    /// <summary>
    /// Start of the visible window as a fraction of the full axis range. It is paired with the zoom
    /// factors and written by OnZoomEnd and ResetZoomState.
    /// </summary>
    private double xZoomPosition;
    private double yZoomPosition;

    /// <summary>
    /// The canvas is a size container, so the square can take min(100cqw, 100cqh) and stay square
    /// whatever the panel's shape. The frame's second 16px grid row holds the cosine label, and the
    /// sine label is rotated and placed just left of the square.
    /// </summary>
    private const string LissajousStyles = @"<style>
    .sa-lissajous-frame {
        display: grid;
        grid-template-rows: 1fr 16px;
        row-gap: 2px;
        min-width: 0;
    }

    .sa-lissajous-canvas {
        grid-row: 1;
        display: flex;
        align-items: center;
        justify-content: center;
        min-width: 0;
        min-height: 0;
        container-type: size;
    }

    .sa-lissajous-square {
        position: relative;
        aspect-ratio: 1 / 1;
        width: min(100cqw, 100cqh);
        height: min(100cqw, 100cqh);
    }

    .sa-lissajous-y-label {
        position: absolute;
        left: -14px;
        top: 50%;
        z-index: 2;
        writing-mode: vertical-rl;
        transform: translateY(-50%) rotate(180deg);
        font-size: 14px;
        font-family: 'Montserrat';
        color: #6a6a6a;
        pointer-events: none;
        white-space: nowrap;
    }

    .sa-lissajous-x-label {
        grid-row: 2;
        text-align: center;
        line-height: 1;
        font-size: 14px;
        font-family: 'Montserrat';
        color: #6a6a6a;
    }
</style>";

    /// <summary>
    /// Builds the panel by hand with fixed sequence numbers, so the numbers must stay unique and
    /// stable within each builder for Blazor's diffing. The header is built first, then the square
    /// chart area, then the style block.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        // When not expanded the class string keeps a trailing space, which does not change the
        // applied classes.
        builder.AddAttribute(1, "class", "sa-panel sa-lissajous " + (Expanded ? "sa-panel-expanded" : ""));

        // Header: title, run buttons (expanded only) and expand button.
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "sa-panel-head");
        builder.AddMarkupContent(4, "<h3 class=\"sa-panel-title\">Lissajous</h3>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "sa-panel-actions");
        if (Expanded) {
            // Run buttons appear only in the expanded header, where they pass the screen's
            // IsRunning and RunChanged straight through.
            builder.OpenComponent<SignalAnalyzer_RunButtons>(7);
            builder.AddComponentParameter(8, "IsRunning", IsRunning);
            builder.AddComponentParameter(9, "RunChanged", RunChanged);
            builder.CloseComponent();
        }
        builder.OpenComponent<SignalAnalyzer_ExpandButton>(10);
        builder.AddComponentParameter(11, "Expanded", Expanded);
        builder.AddComponentParameter(12, "Toggled", ExpandToggled);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Square chart area with the axis labels around it.
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "sa-chart-holder sa-lissajous-frame");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "sa-lissajous-canvas");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "sa-lissajous-square");
        builder.AddMarkupContent(19, "<div class=\"sa-lissajous-y-label\">Sine [mV]</div>");
        builder.OpenComponent<SfChart>(20);
        builder.AddComponentParameter(21, "Height", "100%");
        builder.AddComponentParameter(22, "Width", "100%");
        builder.AddComponentParameter(23, "EnableAnimation", false);
        builder.AddComponentParameter(24, "Background", "transparent");
        // The chart's axes, zoom settings and series come from BuildChartContent, which reads the
        // current fields on each render.
        builder.AddComponentParameter(25, "ChildContent", (RenderFragment)BuildChartContent);
        // Changing chartInstanceKey makes Blazor discard this SfChart and build a new one, so axis
        // ranges and zoom are applied fresh.
        builder.SetKey(chartInstanceKey);
        // Rebinds chartRef whenever a new SfChart instance is created under a new key, so the
        // refresh calls reach the live chart.
        builder.AddComponentReferenceCapture(26, value => chartRef = (SfChart)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "<div class=\"sa-lissajous-x-label\">Cosine [mV]</div>");
        builder.CloseElement();
        builder.CloseElement();

        // Emitted after the root div closes, so each panel instance carries its own copy of the
        // styles.
        builder.AddMarkupContent(28, LissajousStyles);
    }

    /// <summary>
    /// Wires the label and zoom-end handlers and turns off tooltips and the legend. It also passes
    /// the stored zoom snapshots into both axes, so a rerender keeps the zoom the user last set.
    /// </summary>
    private void BuildChartContent(RenderTreeBuilder builder) {
        builder.OpenComponent<ChartEvents>(0);
        builder.AddComponentParameter(1, "OnAxisLabelRender", (Action<AxisLabelRenderEventArgs>)OnAxisLabelRender);
        builder.AddComponentParameter(2, "OnZoomEnd", (Action<ZoomingEventArgs>)OnZoomEnd);
        builder.CloseComponent();

        builder.OpenComponent<ChartTooltipSettings>(3);
        builder.AddComponentParameter(4, "Enable", false);
        builder.CloseComponent();

        builder.OpenComponent<ChartZoomSettings>(5);
        builder.AddComponentParameter(6, "EnableMouseWheelZooming", zoomEnabled);
        builder.AddComponentParameter(7, "EnablePinchZooming", zoomEnabled);
        builder.AddComponentParameter(8, "EnableSelectionZooming", zoomEnabled);
        builder.AddComponentParameter(9, "EnablePan", zoomEnabled);
        builder.AddComponentParameter(10, "Mode", ZoomMode.XY);
        // The toolbar item list is always bound; ToolbarDisplayMode alone decides whether it is
        // visible.
        builder.AddComponentParameter(11, "ToolbarItems", zoomToolbarItems);
        builder.AddComponentParameter(12, "ToolbarDisplayMode", zoomEnabled ? ToolbarMode.Always : ToolbarMode.None);
        builder.CloseComponent();

        AddAxis<ChartPrimaryXAxis>(builder, xZoomFactor, xZoomPosition);
        AddAxis<ChartPrimaryYAxis>(builder, yZoomFactor, yZoomPosition);

        builder.OpenComponent<ChartSeriesCollection>(13);
        builder.AddComponentParameter(14, "ChildContent", (RenderFragment)BuildSeries);
        builder.CloseComponent();

        builder.OpenComponent<ChartLegendSettings>(15);
        builder.AddComponentParameter(16, "Visible", false);
        builder.CloseComponent();
    }

    /// <summary>
    /// Both axes share one builder, so they always get the same range, interval and styling. This
    /// keeps the plot square in data units.
    /// </summary>
    private void AddAxis<TAxis>(RenderTreeBuilder builder, double zoomFactor, double zoomPosition) where TAxis : IComponent {
        builder.OpenComponent<TAxis>(0);
        builder.AddComponentParameter(1, "LabelFormat", "0");
        // AxisRangeMin and AxisRangeMax return the tripled range while paused, so the stored zoom
        // factor and position are read against that wider span.
        builder.AddComponentParameter(2, "Minimum", AxisRangeMin);
        builder.AddComponentParameter(3, "Maximum", AxisRangeMax);
        builder.AddComponentParameter(4, "Interval", axisInterval);
        builder.AddComponentParameter(5, "ZoomFactor", zoomFactor);
        builder.AddComponentParameter(6, "ZoomPosition", zoomPosition);
        builder.AddComponentParameter(7, "EnableAutoIntervalOnZooming", true);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(axis => {
            axis.OpenComponent<ChartAxisLabelStyle>(0);
            axis.AddComponentParameter(1, "FontFamily", "Montserrat");
            axis.CloseComponent();

            axis.OpenComponent<ChartAxisMajorGridLines>(2);
            // A width of 0 hides the dashed grid while keeping the component in place, so toggling
            // ShowGrid changes only this value.
            axis.AddComponentParameter(3, "Width", ShowGrid ? 1.0 : 0.0);
            axis.AddComponentParameter(4, "DashArray", "2,3");
            axis.AddComponentParameter(5, "Color", ReferenceCircleColor);
            axis.CloseComponent();

            axis.OpenComponent<ChartAxisLineStyle>(6);
            axis.AddComponentParameter(7, "Width", 1.0);
            axis.AddComponentParameter(8, "Color", "#000000");
            axis.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// A RangeArea series needs a single High and Low per X, so the ring is passed as an upper half
    /// and a lower half. The center lines and circles follow, and the live trail comes last.
    /// </summary>
    private void BuildSeries(RenderTreeBuilder builder) {
        AddAnnulusSeries(builder, annulusTop);
        AddAnnulusSeries(builder, annulusBottom);
        AddReferenceSeries(builder, centerLineHorizontal, 1.0);
        AddReferenceSeries(builder, centerLineVertical, 1.0);
        AddReferenceSeries(builder, outerCircle, 1.5);
        AddReferenceSeries(builder, innerCircle, 1.5);

        // Live trace: small filled dots in the channel color.
        builder.OpenComponent<ChartSeries>(0);
        // Binds the same trail list that AddSamplesAsync and Clear modify.
        builder.AddComponentParameter(1, "DataSource", trail);
        builder.AddComponentParameter(2, "XName", "X");
        builder.AddComponentParameter(3, "YName", "Y");
        builder.AddComponentParameter(4, "Type", ChartSeriesType.Scatter);
        builder.AddComponentParameter(5, "Fill", LiveColor);
        // The marker fill and border both use LiveColor, so each sample appears as a solid 3-pixel
        // dot of the channel color.
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(series => {
            series.OpenComponent<ChartMarker>(0);
            series.AddComponentParameter(1, "IsFilled", true);
            series.AddComponentParameter(2, "Fill", LiveColor);
            series.AddComponentParameter(3, "Visible", true);
            series.AddComponentParameter(4, "Height", 3.0);
            series.AddComponentParameter(5, "Width", 3.0);
            series.AddComponentParameter(6, "Shape", ChartShape.Circle);
            series.AddComponentParameter(7, "ChildContent", (RenderFragment)(marker => {
                marker.OpenComponent<ChartMarkerBorder>(0);
                marker.AddComponentParameter(1, "Color", LiveColor);
                marker.AddComponentParameter(2, "Width", 0.5);
                marker.CloseComponent();
            }));
            series.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Fills the band between Low and High at each X with a light grey at 60% opacity.
    /// </summary>
    private static void AddAnnulusSeries(RenderTreeBuilder builder, List<XRangePoint> data) {
        builder.OpenComponent<ChartSeries>(0);
        builder.AddComponentParameter(1, "DataSource", data);
        builder.AddComponentParameter(2, "Name", "");
        builder.AddComponentParameter(3, "XName", "X");
        // High, Low and X are property names on XRangePoint; they must match that class.
        builder.AddComponentParameter(4, "High", "High");
        builder.AddComponentParameter(5, "Low", "Low");
        builder.AddComponentParameter(6, "Type", ChartSeriesType.RangeArea);
        builder.AddComponentParameter(7, "Fill", "#f5f5f5");
        builder.AddComponentParameter(8, "Opacity", 0.6);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)AddHiddenMarker);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws a grey polyline through the given points at the given stroke width, used for both the
    /// circles and the center lines.
    /// </summary>
    private static void AddReferenceSeries(RenderTreeBuilder builder, List<XYPoint> data, double width) {
        builder.OpenComponent<ChartSeries>(0);
        builder.AddComponentParameter(1, "DataSource", data);
        builder.AddComponentParameter(2, "XName", "X");
        builder.AddComponentParameter(3, "YName", "Y");
        builder.AddComponentParameter(4, "Width", width);
        builder.AddComponentParameter(5, "Opacity", 1.0);
        builder.AddComponentParameter(6, "Type", ChartSeriesType.Line);
        builder.AddComponentParameter(7, "Fill", ReferenceCircleColor);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)AddHiddenMarker);
        builder.CloseComponent();
    }

    /// <summary>
    /// Hides point markers so the reference series appear as plain lines and fills, without dots.
    /// </summary>
    private static void AddHiddenMarker(RenderTreeBuilder builder) {
        builder.OpenComponent<ChartMarker>(0);
        builder.AddComponentParameter(1, "Visible", false);
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync() {
        // A ShowGrid change only changes the grid line width, so the existing chart is
        // redrawn. IsRunning/ZoomToolsEnabled/Expanded change the axis range and which
        // zoom/toolbar capabilities are enabled, and the chart's zoom state
        // (ZoomFactor/ZoomPosition) is only applied at first render - so whenever any
        // of them changes, the chart is rebuilt from scratch under a new key rather
        // than updated in place.
        if (lastShowGrid is bool wasShowGrid && wasShowGrid != ShowGrid && chartRef is not null)
            await chartRef.RefreshAsync(true);

        lastShowGrid = ShowGrid;

        // Despite its name, this records whether IsRunning changed. On the first call every last*
        // value is null, so nothing counts as changed.
        bool showGridChanged = lastIsRunning is bool wasIsRunning && wasIsRunning != IsRunning;
        bool zoomToolsChanged = lastZoomToolsEnabled is bool wasZoomToolsEnabled
                                && wasZoomToolsEnabled != ZoomToolsEnabled;
        bool expandedChanged = lastExpanded is bool wasExpanded && wasExpanded != Expanded;
        // Any of these changes resets the zoom for the new IsRunning state and bumps the key. The
        // next render then builds a new chart from the updated snapshots.
        if (showGridChanged || zoomToolsChanged || expandedChanged) {
            ResetZoomState();
            chartInstanceKey++;
        }

        // These values are stored after the comparison, so each change is acted on only once.
        lastIsRunning = IsRunning;
        lastZoomToolsEnabled = ZoomToolsEnabled;
        lastExpanded = Expanded;
    }

    /// <summary>
    /// The flag is cleared before awaiting, so a render that happens during the refresh does not
    /// start a second full refresh. If chartRef is still null, the flag stays set until a later
    /// render.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender) {
        if (pendingFullRefresh && chartRef is not null) {
            pendingFullRefresh = false;
            await chartRef.RefreshAsync(true);
        }
    }

    /// <summary>
    /// Loads the channel&#8209;specific amplitude limits from the backend and refreshes
    /// the reference circles. Call once after the client id is known (the chart needs
    /// both the client id and the channel type). A limit below the plausible minimum
    /// draws no circle, and the axes then fall back to the default range.
    /// </summary>
    public async Task InitializeAsync(string clientId, ChannelType channelType) {
        (double outerRadius, double innerRadius) = await PositionClient
            .GetSignalAmplitudeLimitsAsync(clientId, channelType, MinPlausibleOuterRadius, 3);

        // This must run before BuildCenterLines, which reads the axisMin and axisMax values set
        // here.
        UpdateAxisBounds(outerRadius);
        BuildCircle(outerCircle, outerRadius);
        BuildCircle(innerCircle, innerRadius);
        // The annulus is built with the raw radii even when a limit is below the plausible minimum
        // and its circle is skipped.
        BuildAnnulus(annulusTop, annulusBottom, innerRadius, outerRadius);
        BuildCenterLines();

        // Re-init (e.g. the user re-selected a channel) starts a fresh trace.
        trail.Clear();
        // Uses the IsRunning value current at this call, so a paused panel starts at the centered
        // one-third view.
        ResetZoomState();

        // The new channel's axis range/zoom bounds and full dataset must be flipped
        // into the rendered chart - never let the previous channel's stale render
        // linger. Flagged here and flushed in OnAfterRenderAsync once the chart
        // markup has re-rendered with the fresh data (see the field's comment).
        pendingFullRefresh = true;
        // Triggers the render that OnAfterRenderAsync follows with the pending full refresh.
        StateHasChanged();
    }

    /// <summary>
    /// Example: an outer radius of 400 gives a bound of 480, an axis of ±480 and ticks 160 apart. A
    /// radius of 5 falls back to 500, giving a bound of 600 and ticks 200 apart.
    /// </summary>
    private void UpdateAxisBounds(double outerRadius) {
        double magnitude = Math.Abs(outerRadius);
        if (magnitude < MinPlausibleOuterRadius)
            // Sentinel limits or missing data - fall back to the default radius so the
            // chart still renders sensibly.
            magnitude = DefaultOuterRadius;

        // The sign of the radius is dropped above, so the range is always symmetric about zero.
        double bound = magnitude * (1.0 + AxisHeadroomFraction);
        axisMin = -bound;
        axisMax = bound;

        // Even axis ticks across the headroom-padded range, spaced bound/3 apart.
        // Re-derived here because bound depends on the channel's limits, which
        // arrive via InitializeAsync.
        axisInterval = bound / 3.0;
    }

    /// <summary>
    /// Depends on axisMin and axisMax, so it must run after UpdateAxisBounds.
    /// </summary>
    private void BuildCenterLines() {
        // Both lines span the widened (3x) axis range so they extend across the
        // entire plot area even while panning in the paused view; the part outside
        // the visible window is clipped by the chart.
        double tripleMin = axisMin * PanHeadroomFactor;
        double tripleMax = axisMax * PanHeadroomFactor;

        // Cosine/X horizontal centerline.
        centerLineHorizontal.Clear();
        centerLineHorizontal.Add(new XYPoint { X = tripleMin, Y = 0.0 });
        centerLineHorizontal.Add(new XYPoint { X = tripleMax, Y = 0.0 });

        // Sine/Y vertical centerline.
        centerLineVertical.Clear();
        centerLineVertical.Add(new XYPoint { X = 0.0, Y = tripleMin });
        centerLineVertical.Add(new XYPoint { X = 0.0, Y = tripleMax });
    }

    /// <summary>
    /// Samples 361 X values evenly from -outerR to outerR; for outerR = 400 they are 2.22 apart.
    /// The top series spans from the inner circle's upper edge to the outer circle's upper edge,
    /// and the bottom series mirrors it below the axis.
    /// </summary>
    private static void BuildAnnulus(List<XRangePoint> top, List<XRangePoint> bottom, double innerR, double outerR) {
        top.Clear();
        bottom.Clear();
        for (int i = 0; i <= 360; i++) {
            double x = -outerR + ((2.0 * outerR) * i / 360.0);
            double xSq = x * x;
            // Math.Max keeps rounding at the end points, where x² can slightly exceed outerR²,
            // from taking a square root of a negative number.
            double high = Math.Sqrt(Math.Max(outerR * outerR - xSq, 0.0));
            // Beyond the inner radius the band reaches down to the axis. Example: with radii
            // 400/300, x = 350 gives low 0 and high about 193.6, while x = 0 gives low 300 and
            // high 400.
            double low = Math.Abs(x) <= innerR ? Math.Sqrt(innerR * innerR - xSq) : 0.0;
            top.Add(new XRangePoint { X = x, High = high, Low = low });
            // The lower half swaps and negates the values, so High stays above Low in the
            // RangeArea.
            bottom.Add(new XRangePoint { X = x, High = -low, Low = -high });
        }
    }

    /// <summary>
    /// Leaves the list empty for a limit below the plausible minimum, so that circle is simply not
    /// drawn.
    /// </summary>
    private static void BuildCircle(List<XYPoint> target, double radius) {
        target.Clear();
        if (Math.Abs(radius) < MinPlausibleOuterRadius)
            return; // sentinel limit -> no circle, the center lines still mark the axes

        // Uses 181 points 2 degrees apart. The last point, at 2π, repeats the first, which closes
        // the loop.
        for (int i = 0; i <= 180; i++) {
            double t = (i / 180.0) * 2.0 * Math.PI;
            target.Add(new XYPoint {
                X = radius * Math.Cos(t),
                Y = radius * Math.Sin(t)
            });
        }
    }

    /// <summary>
    /// Clears the live trace. Consumed from <c>SignalAnalyzer.razor.cs</c> via the
    /// field <c>signalLissajousPanel</c>.
    /// </summary>
    public void Clear() =>
        trail.Clear();

    /// <summary>
    /// Appends <see cref="PositionSinCosModel"/> points to the live trace, plotted
    /// verbatim against the fixed reference circles (cosine on X, sine on Y). Only the
    /// most recent points are kept. Consumed from <c>SignalAnalyzer.razor.cs</c> via
    /// the field <c>signalLissajousPanel</c>.
    /// </summary>
    public async Task AddSamplesAsync(List<PositionSinCosModel> samples) {
        // A null or empty batch returns without rendering or refreshing.
        if (samples is null || samples.Count == 0) return;

        foreach (PositionSinCosModel sample in samples) {
            // Skip empty (0, 0) samples so the trace never shows a dot at the origin.
            if (sample.Sin == 0 && sample.Cos == 0) continue;

            // Cosine maps to X and sine to Y, with no scaling, matching the mV axes.
            trail.Add(new XYPoint { X = sample.Cos, Y = sample.Sin });
        }

        // Trims after the whole batch is added. Example: 480 stored dots plus 50 new ones make
        // 530, so the 30 oldest are dropped.
        while (trail.Count > MaxTrailPoints)
            trail.RemoveAt(0);

        // Queues a render, then refreshes the chart without a full redraw, so the new dots appear
        // without waiting for the next update cycle.
        StateHasChanged();

        // Explicitly flip the new points into the rendered chart rather than waiting
        // for Syncfusion's own refresh to pick them up.
        if (chartRef is not null)
            await chartRef.RefreshAsync(false);
    }

    /// <summary>
    /// Removes the tick labels at exactly ±axisMax, the edge of the headroom-padded range. This
    /// uses an exact floating-point comparison, so only a tick value equal to axisMax is blanked.
    /// </summary>
    private void OnAxisLabelRender(AxisLabelRenderEventArgs args) {
        if (Math.Abs(args.Value) == axisMax)
            args.Text = string.Empty;
    }

    /// <summary>
    /// Returns early if Syncfusion reports no axis data, and leaves the stored zoom unchanged.
    /// </summary>
    private void OnZoomEnd(ZoomingEventArgs args) {
        if (args.AxisCollection is null)
            return;

        // Track the running zoom factor/position per axis (from Syncfusion's
        // AxisCollection) rather than rebinding the chart's ZoomFactor/ZoomPosition
        // parameters directly - resetting them on every OnZoomEnd would snap the zoom
        // back immediately. Instead the chart reads its zoom back from these
        // snapshots, which also drive the snap-back check below.
        foreach (AxisData axis in args.AxisCollection) {
            // Only the axis named primaryXAxis updates the X snapshot; any other reported axis
            // updates the Y snapshot.
            if (string.Equals(axis.AxisName, "primaryXAxis", StringComparison.OrdinalIgnoreCase)) {
                xZoomFactor = axis.ZoomFactor;
                xZoomPosition = axis.ZoomPosition;
            } else {
                yZoomFactor = axis.ZoomFactor;
                yZoomPosition = axis.ZoomPosition;
            }
        }

        // While not running, a zoom factor of 1 or more on both axes means the view is
        // zoomed all the way out to the widened range - restore the default
        // one-third view (ResetZoomState).
        if (!IsRunning && xZoomFactor >= 1.0 && yZoomFactor >= 1.0)
            ResetZoomState();

        // The event can arrive outside the component's dispatcher, so InvokeAsync queues the
        // render there. The call is not awaited.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Position = (1 - factor) / 2 centers the window. While paused, a factor of 1/3 gives a
    /// position of 1/3: on a ±1440 axis the view starts at -1440 + 960 = -480 and spans 960, which
    /// shows exactly the running range of ±480.
    /// </summary>
    private void ResetZoomState() {
        // Live scan: Syncfusion's default whole-axis view (zoom factor 1, position
        // 0). Paused: the centered one-third-of-axis-range view (zoom factor 1/3,
        // position 1/3).
        double factor = IsRunning ? 1.0 : 1.0 / 3.0;
        double position = (1.0 - factor) / 2.0;

        xZoomFactor = factor;
        xZoomPosition = position;
        yZoomFactor = factor;
        yZoomPosition = position;
    }

    /// <summary>
    /// The chart binds X and Y by name through XName and YName, so renaming these properties would
    /// break the trail, circle and center-line series.
    /// </summary>
    public class XYPoint {
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// One annulus sample; X, High and Low are bound by name in AddAnnulusSeries.
    /// </summary>
    public class XRangePoint {
        public double X { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
    }

    /// <summary>
    /// Supplies RenderMode.InteractiveServer as its render mode through RenderModeAttribute.
    /// </summary>
    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
