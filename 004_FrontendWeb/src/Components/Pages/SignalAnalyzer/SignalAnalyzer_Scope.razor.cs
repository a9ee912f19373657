/*
 * Holds the scope panel's state and its ways of changing it. AddSamplesAsync appends samples to
 * two capped point lists, moves the rolling X window and updates the current, minimum and maximum
 * readouts. OnParametersSetAsync compares parameters with their last seen values. When the parent
 * pauses, it freezes the visible window. When the running state, the zoom tools or the expanded
 * view change, it resets zoom and bumps chartInstanceKey so a new chart is built. While paused,
 * the axis ranges are the frozen window widened by PanHeadroomFactor, and the zoom fields start
 * zoomed in on that frozen window. OnZoomEnd keeps the user's zoom across renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Charts;
using Shared.Models;

namespace Frontend.Web.Components.Pages.SignalAnalyzer;

public partial class SignalAnalyzer_Scope : ComponentBase
{
    // Line colors of the two curves and their legend dots.
    private const string SineColor = "#4AA8E8";
    private const string CosineColor = "#D98A72";

    // The oscilloscope keeps a rolling window of the latest MaxPoints samples. Every sample is
    // drawn, with no decimation at all.
    private const int MaxPoints = 300;

    // Width of the paused axis ranges as a multiple of the frozen data range, leaving room to pan.
    private const double PanHeadroomFactor = 3.0;

    [Parameter]
    public string ChannelLabel { get; set; } = "Fine";

    [Parameter]
    public bool OffsetsCompensated { get; set; } = true;

    /// <summary>
    /// Only affects grid line width. A change is pushed to the chart with RefreshAsync(true).
    /// </summary>
    [Parameter]
    public bool ShowGrid { get; set; } = true;

    // Parent's running state. Switching run -> pause freezes the current viewport; see FreezeViewport.
    [Parameter]
    public bool IsRunning { get; set; } = true;

    [Parameter]
    public bool Expanded { get; set; }
    [Parameter]
    public EventCallback ExpandToggled { get; set; }
    [Parameter]
    public EventCallback<bool> RunChanged { get; set; }

    // Zoom tools are only offered while the parent is paused; outside the expanded view this
    // parameter can switch them off as well.
    [Parameter]
    public bool ZoomToolsEnabled { get; set; } = true;

    /// <summary>
    /// Example: paused, not expanded, ZoomToolsEnabled false gives false. The expanded view always
    /// allows zoom while paused.
    /// </summary>
    private bool zoomEnabled => !IsRunning && (Expanded || ZoomToolsEnabled);

    private readonly List<ToolbarItems> zoomToolbarItems =
    [
        ToolbarItems.Zoom,
        ToolbarItems.ZoomIn,
        ToolbarItems.ZoomOut,
        ToolbarItems.Pan,
        ToolbarItems.Reset
    ];

    // Bounds of the rolling window, following the newest sample while running.
    private double axisMax = MaxPoints;

    // Viewport captured on the switch run -> pause; widened by PanHeadroomFactor it is the axis range
    // while paused.
    private double frozenXMin = 0;
    /// <summary>
    /// The defaults hold until the first pause: X 0..300, Y -1..1.
    /// </summary>
    private double frozenXMax = MaxPoints;
    private double frozenYMin = -1;
    private double frozenYMax = 1;

    /// <summary>
    /// Example: a frozen window of 0..300 widens to -300..600 (center 150, half span 150 × 3).
    /// </summary>
    private double XAxisRangeMin => !IsRunning ? Widen(frozenXMin, frozenXMax).min : axisMin;
    private double XAxisRangeMax => !IsRunning ? Widen(frozenXMin, frozenXMax).max : axisMax;
    private double? YAxisRangeMin => !IsRunning ? Widen(frozenYMin, frozenYMax).min : null;
    private double? YAxisRangeMax => !IsRunning ? Widen(frozenYMin, frozenYMax).max : null;

    // Zoom state mirrored here from OnZoomEnd so that a re-render keeps the last user zoom instead of
    // snapping back.
    private double xZoomFactor = 1, xZoomPosition = 0;
    private double yZoomFactor = 1, yZoomPosition = 0;

    // Reference to the SfChart instance, captured for the imperative RefreshAsync calls.
    private SfChart? chartRef;

    /// <summary>
    /// These stay null until the first parameter set, so that first set never counts as a change.
    /// </summary>
    private bool? lastShowGrid;
    private bool? lastIsRunning;
    private bool? lastZoomToolsEnabled;
    private bool? lastExpanded;

    // Bumped whenever the running state, the zoom tools or the expanded view change, forcing <SfChart>
    // to be replaced with a fresh instance that starts from the new zoom state.
    private int chartInstanceKey;

    readonly List<TimePoint> sinePoints = new();
    readonly List<TimePoint> cosinePoints = new();
    /// <summary>
    /// Running X value given to the next sample. It is not reset by trimming, so X keeps growing
    /// while the window slides.
    /// </summary>
    private int nextIndex;
    private double axisMin;

    // Latest value and historical minimum / maximum for each channel; Clear() resets them to --.
    private double currentSine;
    private double currentCosine;
    private double? sineMin, sineMax, cosineMin, cosineMax;

    /// <summary>
    /// Example: min = max = 5 gives a zero half span, forced to 1, then 3, so the result is 2..8
    /// instead of an empty range.
    /// </summary>
    private static (double min, double max) Widen(double min, double max)
    {
        double center = (min + max) / 2;
        double halfSpan = (max - min) / 2;
        if (halfSpan <= 0)
            halfSpan = 1;
        halfSpan *= PanHeadroomFactor;
        return (center - halfSpan, center + halfSpan);
    }

    private void FreezeViewport()
    {
        frozenXMin = axisMin;
        frozenXMax = axisMax;

        // Both channels share one Y axis, so the frozen range covers sine and cosine points
        // together.
        var values = sinePoints.Select(p => p.Y).Concat(cosinePoints.Select(p => p.Y)).ToList();
        if (values.Count == 0)
        {
            frozenYMin = -1;
            frozenYMax = 1;
            return;
        }

        double min = values.Min();
        double max = values.Max();
        // Example: values -800..1200 span 2000, so the margin is 100 and the frozen range is
        // -900..1300. A flat signal still gets at least 1 mV on each side.
        double margin = Math.Max((max - min) * 0.05, 1);
        frozenYMin = min - margin;
        frozenYMax = max + margin;
    }

    private void OnZoomEnd(ZoomingEventArgs args)
    {
        if (args.AxisCollection is null)
            return;

        foreach (var axis in args.AxisCollection)
        {
            // Any axis not named primaryXAxis is treated as Y. That holds while the chart has only
            // these two axes.
            if (string.Equals(axis.AxisName, "primaryXAxis", StringComparison.OrdinalIgnoreCase))
            {
                xZoomFactor = axis.ZoomFactor;
                xZoomPosition = axis.ZoomPosition;
            }
            else
            {
                yZoomFactor = axis.ZoomFactor;
                yZoomPosition = axis.ZoomPosition;
            }
        }

        // A paused view zoomed out to full (factor 1 or more, for example after Reset) snaps back
        // to the frozen window rather than showing the whole widened range.
        if (!IsRunning && xZoomFactor >= 1 && yZoomFactor >= 1)
            ResetZoomState();

        // Renders again through the component's dispatcher, so the mirrored zoom is what the next
        // render passes to the axes.
        _ = InvokeAsync(StateHasChanged);
    }

    // While paused the widened range is shown zoomed in to its center, i.e. to the frozen viewport itself.
    private void ResetZoomState()
    {
        // Example when paused: factor 1/3, position (1 - 1/3) / 2 = 1/3. On -300..600 that starts
        // at 0 and spans 300, which is the frozen 0..300. While running it is factor 1, position
        // 0, the full range.
        double factor = IsRunning ? 1 : 1 / PanHeadroomFactor;
        double position = (1 - factor) / 2;
        xZoomFactor = factor;
        xZoomPosition = position;
        yZoomFactor = factor;
        yZoomPosition = position;
    }

    // Derives what needs re-applying on a parameter set. RefreshAsync is needed only for ShowGrid.
    protected override async Task OnParametersSetAsync()
    {
        if (lastShowGrid.HasValue && lastShowGrid != ShowGrid && chartRef is not null)
            await chartRef.RefreshAsync(true);
        lastShowGrid = ShowGrid;

        bool runningChanged = lastIsRunning.HasValue && lastIsRunning != IsRunning;
        bool zoomToolsChanged = lastZoomToolsEnabled.HasValue && lastZoomToolsEnabled != ZoomToolsEnabled;
        bool expandedChanged = lastExpanded.HasValue && lastExpanded != Expanded;

        // FreezeViewport must run before ResetZoomState and the key bump, so the new chart is
        // built with the frozen ranges.
        if (runningChanged && !IsRunning)
            FreezeViewport();

        if (runningChanged || zoomToolsChanged || expandedChanged)
        {
            ResetZoomState();
            chartInstanceKey++;
        }

        lastIsRunning = IsRunning;
        lastZoomToolsEnabled = ZoomToolsEnabled;
        lastExpanded = Expanded;
    }

    // Reset chart to empty state (e.g. Clear/Restart/new recording).
    public void Clear()
    {
        // Does not request a render itself, so the caller triggers the redraw. The zoom fields are
        // reset but the chart key is not bumped.
        sinePoints.Clear();
        cosinePoints.Clear();
        nextIndex = 0;
        axisMin = 0;
        axisMax = MaxPoints;
        currentSine = 0;
        currentCosine = 0;
        sineMin = sineMax = cosineMin = cosineMax = null;
        ResetZoomState();
    }

    public async Task AddSamplesAsync(List<PositionSinCosModel> samples)
    {
        // A null or empty batch returns before any render or refresh.
        if (samples is null || samples.Count == 0)
            return;

        // Backend padding rows (all-zero, not real measurements) are dropped before plotting.
        foreach (var sample in samples)
        {
            // Any sample whose Sin and Cos are both exactly 0 is skipped and takes no X index.
            if (sample.Sin == 0 && sample.Cos == 0)
                continue;
            sinePoints.Add(new TimePoint { X = nextIndex, Y = sample.Sin });
            cosinePoints.Add(new TimePoint { X = nextIndex, Y = sample.Cos });
            nextIndex++;

            currentSine = sample.Sin;
            currentCosine = sample.Cos;
            // Each minimum starts at the first value after Clear, then only moves outward.
            sineMin = sineMin is double sMin ? Math.Min(sMin, sample.Sin) : sample.Sin;
            sineMax = sineMax is double sMax ? Math.Max(sMax, sample.Sin) : sample.Sin;
            cosineMin = cosineMin is double cMin ? Math.Min(cMin, sample.Cos) : sample.Cos;
            cosineMax = cosineMax is double cMax ? Math.Max(cMax, sample.Cos) : sample.Cos;
        }

        // Trims from the front. Example: 290 kept plus 20 new gives 310, so the 10 oldest are
        // removed.
        while (sinePoints.Count > MaxPoints)
            sinePoints.RemoveAt(0);
        while (cosinePoints.Count > MaxPoints)
            cosinePoints.RemoveAt(0);

        axisMax = nextIndex;
        // Example: nextIndex 450 gives the window 150..450. Before 300 samples it stays anchored
        // at 0.
        axisMin = Math.Max(0, nextIndex - MaxPoints);

        // Re-renders the readouts, then redraws the series, because the point lists were changed
        // in place.
        StateHasChanged();
        if (chartRef is not null)
            await chartRef.RefreshAsync(false);
    }

    // Readout formatting; -- while there is no value yet.
    private static string FormatMv(double? value) => value is null
        ? "--" : $"{value.Value:0.0} mV";

    /// <summary>
    /// The unit is left off, unlike FormatMv, so the Min. and Max. groups stay narrower.
    /// </summary>
    private static string FormatValue(double? value) => value is null
        ? "--" : $"{value.Value:0.0}";

    /// <summary>
    /// The property names X and Y are the ones the series bind through XName and YName.
    /// </summary>
    public class TimePoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// Applied to the component through [InteractiveServerRenderMode], so the panel runs
    /// interactively on the server.
    /// </summary>
    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
