/*
 * Draws a radius chart panel with a header, a live chart and readouts for the current, minimum and
 * maximum values. The parent first calls InitializeAsync to load the reference limits, then feeds
 * batches to AddSamplesAsync. Each batch appends points, updates the readouts, trims the data to
 * the last 300 samples and slides the x window. It then fits the y axis through UpdateYAxisBounds
 * and NiceStep, rebuilds the limit lines and triggers a render and chart refresh.
 * OnParametersSetAsync freezes the viewport when the run stops and re-creates the chart on mode
 * changes, while OnZoomEnd records zoom state so each render can bind it back onto the axes.
 */
using Frontend.Web.Clients;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shared.Enums;
using Syncfusion.Blazor.Charts;

namespace Frontend.Web.Components.Pages.SignalAnalyzer
{
    /// <summary>
    /// Makes the component render interactively on the server, through the nested attribute at the
    /// end of the class that returns InteractiveServer.
    /// </summary>
    [__PrivateComponentRenderModeAttribute]
    public class SignalAnalyzer_Radius : ComponentBase
    {
        /// <summary>
        /// Controls the expanded CSS class and whether the run buttons appear, and it is one of the
        /// conditions for zooming; toggling it resets zoom and re-creates the chart.
        /// </summary>
        [Parameter]
        public bool Expanded { get; set; }

        /// <summary>
        /// Passed on unchanged as the expand button's Toggled callback.
        /// </summary>
        [Parameter]
        public EventCallback ExpandToggled { get; set; }

        /// <summary>
        /// Passed on to the run buttons, which are only rendered while the panel is expanded.
        /// </summary>
        [Parameter]
        public EventCallback<bool> RunChanged { get; set; }

        /// <summary>
        /// Right edge of the live x window; it starts at MaxPoints and follows nextIndex once
        /// samples arrive.
        /// </summary>
        private double axisMax = MaxPoints;
        private double yAxisMax = DefaultOuterRadius;
        /// <summary>
        /// Starts at 500 / 6 ≈ 83.3 until UpdateYAxisBounds replaces it with a rounded step.
        /// </summary>
        private double yAxisInterval = DefaultOuterRadius / TargetGridIntervals;

        // Viewport ranges frozen when the run stops. The stopped chart shows
        // them widened by PanHeadroomFactor, so there is room to pan.
        private double frozenXMin;
        /// <summary>
        /// These defaults match the initial live axes, so a chart that starts stopped shows 0..300
        /// widened to -300..600, and 0..500 widened to -500..1000.
        /// </summary>
        private double frozenXMax = MaxPoints;
        private double frozenYMin;
        private double frozenYMax = DefaultOuterRadius;

        /// <summary>
        /// A zoom factor of 1 shows the whole axis range, and smaller values show that fraction of
        /// it; the position is where the visible part starts, as a fraction of the range.
        /// </summary>
        private double xZoomFactor = 1;
        private double yZoomFactor = 1;

        // Zooming is available only while the run is stopped, in the expanded
        // panel or when the zoom tools are enabled.
        private bool zoomEnabled => !IsRunning && (Expanded || ZoomToolsEnabled);

        // The latest sample value.
        private double current;
        /// <summary>
        /// Min and max stay null until the first sample, so the readouts show "--" and the y axis
        /// fits only the reference limits.
        /// </summary>
        private double? min;
        private double? max;

        // Reference amplitude limits (mV), shown as reference lines and a band.
        private double referenceMinLimit;
        private double referenceMaxLimit;

        // Incremented when the zoomable range changes, so the chart is re-created
        // with its stored zoom state cleared.
        private int chartInstanceKey;

        // Radius live curve with its amplitude reference lines.
        private readonly List<TimePoint> points = [];
        /// <summary>
        /// Each limit list holds exactly two points, one at each x edge; BuildLimitLines rebuilds
        /// them.
        /// </summary>
        private readonly List<TimePoint> minLimitLine = [];
        private readonly List<TimePoint> maxLimitLine = [];
        private readonly List<XRangePoint> limitBand = [];

        /// <summary>
        /// These tools are shown only while zooming is allowed, because the toolbar mode switches
        /// to Hide otherwise.
        /// </summary>
        private readonly List<ToolbarItems> zoomToolbarItems =
        [
            ToolbarItems.Zoom,
            ToolbarItems.ZoomIn,
            ToolbarItems.ZoomOut,
            ToolbarItems.Pan,
            ToolbarItems.Reset
        ];

        /// <summary>
        /// Null until the chart has rendered once, so every refresh call checks it first; it is
        /// reassigned whenever the chart is re-created.
        /// </summary>
        private SfChart? chartRef;
        /// <summary>
        /// These are null on the first parameter pass, so the initial values never count as a
        /// change.
        /// </summary>
        private bool? lastShowGrid;
        private bool? lastIsRunning;
        private bool? lastZoomToolsEnabled;
        private bool? lastExpanded;

        // X is the sample index; the X axis holds the latest 300 samples and moves
        // on as new samples arrive.
        private int nextIndex;
        /// <summary>
        /// Left edge of the live x window, which is Math.Max(0, nextIndex - 300).
        /// </summary>
        private double axisMin;
        private double yAxisMin;

        // X and Y zoom state is lost when the rendered data changes, so zoom
        // factor and position are tracked explicitly and bound back onto the
        // axes when the chart re-renders.
        private double xZoomPosition;
        private double yZoomPosition;

        /// <summary>
        /// Set when the axis bounds change and cleared in OnAfterRenderAsync, which then refreshes
        /// the chart once.
        /// </summary>
        private bool pendingAxisRefresh;

        // Reference outer radius used when no plausible reference is available.
        private const double DefaultOuterRadius = 500d;

        // Smallest acceptable reference outer radius.
        private const double MinPlausibleOuterRadius = 10d;

        /// <summary>
        /// RadiusColor picks one of these by ChannelLabel.
        /// </summary>
        private const string FineChannelColor = "#029993";
        private const string MediumChannelColor = "#d7df23";
        private const string CoarseChannelColor = "#174450";
        /// <summary>
        /// Used for both limit lines.
        /// </summary>
        private const string ReferenceCircleColor = "#9a9a9a";

        /// <summary>
        /// Only an exact, case-sensitive "Medium" or "Coarse" changes the curve color; every other
        /// value gets the fine-channel color.
        /// </summary>
        [Parameter]
        public string ChannelLabel { get; set; } = "Fine";

        [Parameter]
        public bool OffsetsCompensated { get; set; } = true;

        /// <summary>
        /// Sets the gridline width to 1 or 0, and a change forces a chart refresh in
        /// OnParametersSetAsync.
        /// </summary>
        [Parameter]
        public bool ShowGrid { get; set; } = true;

        [Parameter]
        public bool IsRunning { get; set; } = true;

        [Parameter]
        public bool ZoomToolsEnabled { get; set; } = true;

        private string OffsetsSuffix => OffsetsCompensated ? "with offsets compensation" : "without offsets compensation";

        private string RadiusColor => ChannelLabel switch
        {
            "Medium" => MediumChannelColor,
            "Coarse" => CoarseChannelColor,
            _ => FineChannelColor
        };

        /// <summary>
        /// Used only by InitializeAsync, to load the reference limits.
        /// </summary>
        [Inject]
        private PositionClient PositionClient { get; set; } = null!;

        /// <summary>
        /// Sets both the number of retained samples and the width of the x window.
        /// </summary>
        private const int MaxPoints = 300;

        // Factor by which a frozen range is widened around its center, leaving
        // headroom around the data to pan into.
        private const double PanHeadroomFactor = 3.0;

        // Vertical breathing room between the extreme values and the axis edge,
        // derived from the radius range. Clamped to a readable minimum.
        private const double AxisMarginFraction = 0.15;
        /// <summary>
        /// Example: a data span of 50 gives 7.5 from the fraction, so this floor of 10 applies.
        /// </summary>
        private const double MinAxisMargin = 10;

        // Target number of gridline intervals across the visible range; the
        // interval is snapped to a nice value so the rules land on round steps.
        private const int TargetGridIntervals = 6;

        /// <summary>
        /// While running these return the live window; once stopped they return the frozen window
        /// widened threefold. Example: a frozen x range of 700..1000 becomes 400..1300, and a zoom
        /// factor of 1/3 at position 1/3 shows 700..1000 again.
        /// </summary>
        private double XAxisRangeMin => IsRunning ? axisMin : Widen(frozenXMin, frozenXMax).min;
        private double XAxisRangeMax => IsRunning ? axisMax : Widen(frozenXMin, frozenXMax).max;
        private double YAxisRangeMin => IsRunning ? yAxisMin : Widen(frozenYMin, frozenYMax).min;
        private double YAxisRangeMax => IsRunning ? yAxisMax : Widen(frozenYMin, frozenYMax).max;

        /// <summary>
        /// Sequence numbers are fixed literals, and the readout blocks start at 24, 30 and 36
        /// because each one takes six numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sa-panel sa-radius " + (Expanded ? "sa-panel-expanded" : ""));

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "sa-panel-head");
            builder.AddMarkupContent(4, "<h3 class=\"sa-panel-title\">Radius</h3>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "sa-panel-actions");
            // The run buttons exist only in the expanded panel.
            if (Expanded)
            {
                builder.OpenComponent<SignalAnalyzer_RunButtons>(7);
                builder.AddComponentParameter(8, "IsRunning", IsRunning);
                builder.AddComponentParameter(9, "RunChanged", EventCallback.Factory.Create<bool>(this, RunChanged));
                builder.CloseComponent();
            }
            builder.OpenComponent<SignalAnalyzer_ExpandButton>(10);
            builder.AddComponentParameter(11, "Expanded", Expanded);
            builder.AddComponentParameter(12, "Toggled", EventCallback.Factory.Create(this, ExpandToggled));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "sa-chart-holder");
            builder.OpenComponent<SfChart>(15);
            builder.AddComponentParameter(16, "Height", "100%");
            builder.AddComponentParameter(17, "Width", "100%");
            builder.AddComponentParameter(18, "EnableAnimation", false);
            builder.AddComponentParameter(19, "Background", "transparent");
            builder.AddAttribute(20, "ChildContent", (RenderFragment)BuildChartContent);
            // A new key makes Blazor drop the old SfChart and build a fresh one, which discards
            // the chart's internal zoom state.
            builder.SetKey(chartInstanceKey);
            // Picks up the new instance after the chart is re-created, so later refreshes go to
            // the live chart.
            builder.AddComponentReferenceCapture(21, value => chartRef = (SfChart)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "sa-readout sa-readout-row");
            // Current has no null state, so it reads 0.0 mV before the first sample, while min and
            // max show "--".
            AddReadout(builder, 24, "Current value", FormatMv(current));
            AddReadout(builder, 30, "Min.", FormatValue(min));
            AddReadout(builder, 36, "Max.", FormatValue(max));
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Takes sequence numbers from sequence up to sequence + 5, so callers space the blocks six
        /// apart.
        /// </summary>
        private static void AddReadout(RenderTreeBuilder builder, int sequence, string title, string value)
        {
            builder.OpenElement(sequence, "div");
            builder.OpenElement(sequence + 1, "div");
            builder.AddAttribute(sequence + 2, "class", "sa-readout-title");
            builder.AddContent(sequence + 3, title);
            builder.CloseElement();
            builder.OpenElement(sequence + 4, "div");
            builder.AddAttribute(sequence + 5, "class", "sa-readout-value");
            builder.AddContent(sequence + 5, value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs on every render, so the axis ranges, zoom factors and positions always come from
        /// the current fields.
        /// </summary>
        private void BuildChartContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartEvents>(0);
            builder.AddComponentParameter(1, "OnZoomEnd", (Action<ZoomingEventArgs>)OnZoomEnd);
            builder.CloseComponent();

            builder.OpenComponent<ChartTooltipSettings>(2);
            builder.AddComponentParameter(3, "Enable", false);
            builder.CloseComponent();

            builder.OpenComponent<ChartZoomSettings>(4);
            // One flag controls wheel, pinch, selection zoom and pan together.
            builder.AddComponentParameter(5, "EnableMouseWheelZooming", zoomEnabled);
            builder.AddComponentParameter(6, "EnablePinchZooming", zoomEnabled);
            builder.AddComponentParameter(7, "EnableSelectionZooming", zoomEnabled);
            builder.AddComponentParameter(8, "EnablePan", zoomEnabled);
            builder.AddComponentParameter(9, "Mode", ZoomMode.XY);
            builder.AddComponentParameter(10, "ToolbarItems", zoomToolbarItems);
            builder.AddComponentParameter(11, "ToolbarDisplayMode", zoomEnabled ? ToolbarMode.Always : ToolbarMode.Hide);
            builder.CloseComponent();

            builder.OpenComponent<ChartPrimaryXAxis>(12);
            builder.AddComponentParameter(13, "Visible", false);
            builder.AddComponentParameter(14, "Minimum", (object)XAxisRangeMin);
            builder.AddComponentParameter(15, "Maximum", (object)XAxisRangeMax);
            // Binds the stored zoom back onto the axis, because the chart loses it when the data
            // changes.
            builder.AddComponentParameter(16, "ZoomFactor", xZoomFactor);
            builder.AddComponentParameter(17, "ZoomPosition", xZoomPosition);
            builder.CloseComponent();

            builder.OpenComponent<ChartPrimaryYAxis>(18);
            builder.AddComponentParameter(19, "LabelFormat", "0");
            builder.AddComponentParameter(20, "Title", "Radius [mV]");
            // The rounded step from NiceStep; while zoomed, automatic intervals apply instead.
            builder.AddComponentParameter(21, "Interval", yAxisInterval);
            builder.AddComponentParameter(22, "Minimum", (object)YAxisRangeMin);
            builder.AddComponentParameter(23, "Maximum", (object)YAxisRangeMax);
            builder.AddComponentParameter(24, "ZoomFactor", yZoomFactor);
            builder.AddComponentParameter(25, "ZoomPosition", yZoomPosition);
            builder.AddComponentParameter(26, "EnableAutoIntervalOnZooming", true);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)BuildYAxisContent);
            builder.CloseComponent();

            builder.OpenComponent<ChartSeriesCollection>(28);
            builder.AddAttribute(29, "ChildContent", (RenderFragment)BuildSeriesContent);
            builder.CloseComponent();

            builder.OpenComponent<ChartLegendSettings>(30);
            builder.AddComponentParameter(31, "Visible", false);
            builder.CloseComponent();
        }

        private void BuildYAxisContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartAxisLabelStyle>(0);
            builder.AddComponentParameter(1, "FontFamily", "Montserrat");
            builder.CloseComponent();

            builder.OpenComponent<ChartAxisTitleStyle>(2);
            builder.AddComponentParameter(3, "FontFamily", "Montserrat");
            builder.AddComponentParameter(4, "FontWeight", "400");
            builder.AddComponentParameter(5, "Size", "14px");
            builder.AddComponentParameter(6, "Color", "#6a6a6a");
            builder.CloseComponent();

            builder.OpenComponent<ChartAxisMajorGridLines>(7);
            // A width of 0 hides the gridlines without removing the element.
            builder.AddComponentParameter(8, "Width", ShowGrid ? 1d : 0d);
            builder.AddComponentParameter(9, "DashArray", "2,3");
            builder.AddComponentParameter(10, "Color", "#c9c9c9");
            builder.CloseComponent();
        }

        /// <summary>
        /// The lists are passed by reference and changed in place, so a chart refresh reads the new
        /// contents.
        /// </summary>
        private void BuildSeriesContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartSeries>(0);
            builder.AddComponentParameter(1, "DataSource", limitBand);
            builder.AddComponentParameter(2, "Name", "");
            builder.AddComponentParameter(3, "XName", "X");
            builder.AddComponentParameter(4, "High", "High");
            builder.AddComponentParameter(5, "Low", "Low");
            builder.AddComponentParameter(6, "Type", ChartSeriesType.RangeArea);
            builder.AddComponentParameter(7, "Fill", "#f5f5f5");
            builder.AddComponentParameter(8, "Opacity", 0.6);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)AddHiddenMarker);
            builder.CloseComponent();

            AddLineSeries(builder, 10, minLimitLine, ReferenceCircleColor);
            AddLineSeries(builder, 20, maxLimitLine, ReferenceCircleColor);
            AddLineSeries(builder, 30, points, RadiusColor);
        }

        /// <summary>
        /// Uses sequence numbers from sequence up to sequence + 7, which the steps of 10 between
        /// callers leave room for.
        /// </summary>
        private static void AddLineSeries(RenderTreeBuilder builder, int sequence, List<TimePoint> dataSource, string color)
        {
            builder.OpenComponent<ChartSeries>(sequence);
            builder.AddComponentParameter(sequence + 1, "DataSource", dataSource);
            builder.AddComponentParameter(sequence + 2, "XName", "X");
            builder.AddComponentParameter(sequence + 3, "YName", "Y");
            builder.AddComponentParameter(sequence + 4, "Type", ChartSeriesType.Line);
            builder.AddComponentParameter(sequence + 5, "Width", 1.5);
            builder.AddComponentParameter(sequence + 6, "Fill", color);
            builder.AddAttribute(sequence + 7, "ChildContent", (RenderFragment)AddHiddenMarker);
            builder.CloseComponent();
        }

        /// <summary>
        /// Hides point markers, so every series draws as a plain line or area.
        /// </summary>
        private static void AddHiddenMarker(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartMarker>(0);
            builder.AddComponentParameter(1, "Visible", false);
            builder.CloseComponent();
        }

        /// <summary>
        /// Compares each tracked parameter with the value from the previous pass; nothing counts as
        /// changed on the first pass.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            var gridChanged = lastShowGrid.HasValue && lastShowGrid != ShowGrid;
            if (gridChanged && chartRef != null)
            {
                await chartRef.RefreshAsync(true);
            }
            lastShowGrid = ShowGrid;

            var runningChanged = lastIsRunning.HasValue && lastIsRunning != IsRunning;
            var zoomToolsChanged = lastZoomToolsEnabled.HasValue && lastZoomToolsEnabled != ZoomToolsEnabled;
            var expandedChanged = lastExpanded.HasValue && lastExpanded != Expanded;

            // Only the change to stopped freezes the window; when the run resumes the axes go back
            // to the live fields.
            if (runningChanged && !IsRunning)
            {
                // Freeze the latest viewport so the stopped chart opens on it
                // rather than on the full data range.
                frozenXMin = axisMin;
                frozenXMax = axisMax;
                frozenYMin = yAxisMin;
                frozenYMax = yAxisMax;
            }

            // Any of these changes resets zoom for the new IsRunning value and re-keys the chart.
            // Example: stopping gives factor 1/3 at position 1/3, which is the frozen window.
            if (runningChanged || zoomToolsChanged || expandedChanged)
            {
                ResetZoomState();
                chartInstanceKey++;
            }

            // These are stored only after the comparisons above, so each one sees the previous
            // pass.
            lastIsRunning = IsRunning;
            lastZoomToolsEnabled = ZoomToolsEnabled;
            lastExpanded = Expanded;
        }

        /// <summary>
        /// Runs after the render has passed the new axis bounds to the chart, so the refresh uses
        /// them.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (pendingAxisRefresh && chartRef != null)
            {
                // The flag is cleared before the await, so a render during the refresh does not
                // start a second one.
                pendingAxisRefresh = false;
                await chartRef.RefreshAsync(true);
            }
        }

        // Widens a frozen viewport symmetrically around its center so the range
        // always leaves headroom around the data to pan into.
        private static (double min, double max) Widen(double min, double max)
        {
            // Example: 0..300 has center 150 and half-range 150, which times 3 gives -300..600.
            var center = (min + max) / 2;
            var halfRange = (max - min) / 2;
            if (halfRange <= 0)
            {
                // A zero-width range such as 5..5 gets a half-range of 1, giving 2..8.
                halfRange = 1;
            }
            halfRange *= PanHeadroomFactor;
            return (center - halfRange, center + halfRange);
        }

        // Stores the zoom factor and position reported for each axis so they can
        // be bound back onto the axes on the next render.
        private void OnZoomEnd(ZoomingEventArgs args)
        {
            // With no axis data nothing is stored and no render is requested.
            if (args.AxisCollection == null)
            {
                return;
            }
            foreach (var axisData in args.AxisCollection)
            {
                // The name match ignores case, and any other axis is treated as the Y axis.
                if (string.Equals(axisData.AxisName, "primaryXAxis", StringComparison.OrdinalIgnoreCase))
                {
                    xZoomFactor = axisData.ZoomFactor;
                    xZoomPosition = axisData.ZoomPosition;
                }
                else
                {
                    yZoomFactor = axisData.ZoomFactor;
                    yZoomPosition = axisData.ZoomPosition;
                }
            }

            // Snap back to the initial view once zoomed all the way out, so the
            // factor/position state can't settle fractionally off it.
            if (!IsRunning && xZoomFactor >= 1 && yZoomFactor >= 1)
            {
                // While stopped this sets both factors and positions to 1/3, which is the frozen
                // window, not the whole widened range.
                ResetZoomState();
            }

            // Runs the render through the renderer's dispatcher; the returned task is not awaited.
            _ = InvokeAsync(StateHasChanged);
        }

        private void ResetZoomState()
        {
            // Stopped: open centered on the frozen viewport inside the widened
            // range; running: zoom 1.
            var factor = IsRunning ? 1.0 : 1.0 / PanHeadroomFactor;
            // Centers the visible part: a factor of 1/3 gives position 1/3, the middle third, and
            // a factor of 1 gives position 0.
            var position = (1 - factor) / 2;
            xZoomFactor = factor;
            xZoomPosition = position;
            yZoomFactor = factor;
            yZoomPosition = position;
        }

        /// <summary>
        /// Empties the samples, resets the x window to 0..300 and the readouts, and refits the y
        /// axis to the reference limits only, which it keeps. It requests no render, so the change
        /// shows on the next one.
        /// </summary>
        public void Clear()
        {
            points.Clear();
            nextIndex = 0;
            axisMin = 0;
            axisMax = MaxPoints;
            current = 0;
            min = null;
            max = null;
            UpdateYAxisBounds();
            BuildLimitLines();
            ResetZoomState();
        }

        /// Loads the reference amplitude limits from the backend when the test starts and
        /// renders them as reference lines and a band.
        public async Task InitializeAsync(string clientId, ChannelType channelType)
        {
            // The result is a tuple with the maximum limit first, then the minimum.
            var (maxLimit, minLimit) = await PositionClient.GetSignalAmplitudeLimitsAsync(
                clientId, channelType, thresholdN: 10.0, sampleSteps: 3);

            referenceMaxLimit = maxLimit;
            referenceMinLimit = minLimit;
            UpdateYAxisBounds();
            BuildLimitLines();
            // The new bounds reach the chart in this render and are refreshed in
            // OnAfterRenderAsync.
            pendingAxisRefresh = true;
            StateHasChanged();
        }

        /// Recomputes the y-axis so it fits both the reference limits and the measured extremes,
        /// keeping ~15% of the range as breathing room. The axis is clamped to begin at 0 and the
        /// interval stays a round number so the grid lands on whole-number steps.
        /// Returns true when an axis edge or the interval actually changed.
        private bool UpdateYAxisBounds()
        {
            // Limits are used by magnitude. Example: limits 400 and 200 with no samples give
            // dataMin 200, dataMax 400, margin 30 and rawStep 43.3, which rounds to a step of 50
            // and an axis of 150..450.
            var outerRadiusReference = Math.Abs(referenceMaxLimit);
            // Values below 10, including a zero limit before InitializeAsync, fall back to 500.
            if (outerRadiusReference < MinPlausibleOuterRadius)
            {
                outerRadiusReference = DefaultOuterRadius;
            }
            // An inner reference that is not below the outer one is ignored.
            var innerRadiusReference = Math.Abs(referenceMinLimit);
            if (innerRadiusReference >= outerRadiusReference)
            {
                innerRadiusReference = 0;
            }

            // The axis fits both the reference envelope and the measured extremes,
            // whichever is lower and higher, plus breathing room around them.
            var dataMin = min.HasValue ? Math.Min(innerRadiusReference, min.Value) : innerRadiusReference;
            var dataMax = max.HasValue ? Math.Max(outerRadiusReference, max.Value) : outerRadiusReference;
            var margin = Math.Max((dataMax - dataMin) * AxisMarginFraction, MinAxisMargin);

            var rawStep = (dataMax - dataMin + 2 * margin) / TargetGridIntervals;
            var step = NiceStep(rawStep);

            // Edges snap outward to whole steps, and the lower edge is clamped so it never goes
            // below 0.
            var newMin = Math.Max(0, Math.Floor((dataMin - margin) / step) * step);
            var newMax = Math.Ceiling((dataMax + margin) / step) * step;
            // Unchanged inputs give identical doubles here, so returning false lets
            // AddSamplesAsync skip the deferred refresh.
            if (newMin == yAxisMin && newMax == yAxisMax && step == yAxisInterval)
            {
                return false;
            }
            yAxisMin = newMin;
            yAxisMax = newMax;
            yAxisInterval = step;
            return true;
        }

        // Rounds a positive step to the nearest 1 / 2 / 2.5 / 5 / 10 multiple of
        // a power of ten, so gridlines land on even, whole-number values.
        private static double NiceStep(double rawStep)
        {
            // Guards against non-positive input, where the logarithm below is undefined.
            if (rawStep <= 0)
            {
                return 1;
            }
            // Example: 43.3 gives a magnitude of 10 and a normalized value of 4.33, and the
            // closest factor is 5, so the step is 50.
            var magnitude = Math.Pow(10, Math.Floor(Math.Log10(rawStep)));
            var normalized = rawStep / magnitude;
            double[] niceFactors = [1, 2, 2.5, 5, 10];
            var bestFactor = 1.0;
            foreach (var factor in niceFactors)
            {
                // Distance is measured as a ratio. Example: 7 is 1.4 times 5 but 0.7 times 10, so
                // 5 wins. A tie keeps the earlier factor because the comparison is strict.
                if (Math.Abs(Math.Log(normalized / factor)) < Math.Abs(Math.Log(normalized / bestFactor)))
                {
                    bestFactor = factor;
                }
            }
            return bestFactor * magnitude;
        }

        /// Appends the radius samples and keeps the trailing 300 visible. When the y-axis
        /// changes, the chart refresh is deferred until after the re-render.
        public async Task AddSamplesAsync(List<double> radiusValuesMv)
        {
            // An empty or null batch changes nothing and does not render.
            if (radiusValuesMv == null || radiusValuesMv.Count == 0)
            {
                return;
            }

            foreach (var value in radiusValuesMv)
            {
                // X keeps counting across batches and is not reset by trimming, so the x values
                // only grow until Clear.
                points.Add(new TimePoint { X = nextIndex, Y = value });
                nextIndex++;

                current = value;
                // Min and max cover every sample since the last Clear, including samples already
                // trimmed away.
                min = min.HasValue ? Math.Min(min.Value, value) : value;
                max = max.HasValue ? Math.Max(max.Value, value) : value;
            }

            // Trimming happens once per batch, after all its samples are added.
            while (points.Count > MaxPoints)
            {
                points.RemoveAt(0);
            }

            // Example: after 450 samples the window is 150..450 and the points hold X from 150 to
            // 449.
            axisMax = nextIndex;
            axisMin = Math.Max(0, nextIndex - MaxPoints);
            var axisChanged = UpdateYAxisBounds();
            // Rebuilt on every batch because the x window has moved.
            BuildLimitLines();

            if (axisChanged)
            {
                // Defer the refresh until after the re-render pushes the new axis bounds, so the
                // chart is not refreshed with stale bounds.
                pendingAxisRefresh = true;
                StateHasChanged();
            }
            else
            {
                // With the axes unchanged, the chart renders and then refreshes at once to show
                // the new points.
                StateHasChanged();
                if (chartRef != null)
                {
                    await chartRef.RefreshAsync(false);
                }
            }
        }

        /// The amplitude reference lines and band span the current x-axis range and are rebuilt
        /// whenever that range changes.
        private void BuildLimitLines()
        {
            // The lists are cleared first, so each one ends up with exactly two points.
            minLimitLine.Clear();
            maxLimitLine.Clear();
            limitBand.Clear();
            minLimitLine.Add(new TimePoint { X = axisMin, Y = referenceMinLimit });
            minLimitLine.Add(new TimePoint { X = axisMax, Y = referenceMinLimit });
            maxLimitLine.Add(new TimePoint { X = axisMin, Y = referenceMaxLimit });
            maxLimitLine.Add(new TimePoint { X = axisMax, Y = referenceMaxLimit });
            limitBand.Add(new XRangePoint { X = axisMin, High = referenceMaxLimit, Low = referenceMinLimit });
            limitBand.Add(new XRangePoint { X = axisMax, High = referenceMaxLimit, Low = referenceMinLimit });
        }

        /// <summary>
        /// Formats to one decimal place and adds the unit; only null gives "--".
        /// </summary>
        private static string FormatMv(double? value) => value.HasValue ? $"{value.Value:0.0} mV" : "--";

        private static string FormatValue(double? value) =>
            value.HasValue ? $"{value.Value:0.0}" : "--";

        /// <summary>
        /// X is the sample index and Y the value in mV; the property names match the XName and
        /// YName strings used by the series.
        /// </summary>
        public class TimePoint
        {
            public double X { get; set; }
            public double Y { get; set; }
        }

        /// <summary>
        /// The X, High and Low names match the mapping used by the range-area series.
        /// </summary>
        public class XRangePoint
        {
            public double X { get; set; }
            public double High { get; set; }
            public double Low { get; set; }
        }

        /// <summary>
        /// Supplies the InteractiveServer render mode for the attribute on the component.
        /// </summary>
        private sealed class __PrivateComponentRenderModeAttribute : Microsoft.AspNetCore.Components.RenderModeAttribute
        {
            private static Microsoft.AspNetCore.Components.IComponentRenderMode ModeImpl => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;

            public override Microsoft.AspNetCore.Components.IComponentRenderMode Mode => ModeImpl;
        }
    }
}
