/*
 * Holds the electric angle panel's state. AddSamplesAsync appends angles to a capped point list,
 * moves the rolling X window and updates the current, minimum and maximum readouts.
 * OnParametersSetAsync freezes the window when the parent pauses and resets zoom with a new chart
 * instance when the running state, the zoom tools or the expanded view change, as the Scope panel
 * does. OnZoomEnd keeps the user's zoom across renders.
 */
using Microsoft.AspNetCore.Components;
using Shared.Models;
using Syncfusion.Blazor.Charts;

namespace Frontend.Web.Components.Pages.SignalAnalyzer;

public partial class SignalAnalyzer_ElectricAngle : ComponentBase
{
    private const string AngleColor = "#029993";

    // The rolling window keeps the latest MaxPoints samples.
    private const int MaxPoints = 300;

    // Width of the paused X range as a multiple of the frozen window, leaving room to pan.
    private const double PanHeadroomFactor = 3.0;

    // The angle scale of one electric period.
    private const double FullTurn = 360.0;

    [Parameter] public string ChannelLabel { get; set; } = "Fine";
    [Parameter] public bool OffsetsCompensated { get; set; } = true;
    [Parameter] public bool ShowGrid { get; set; } = true;
    [Parameter] public bool IsRunning { get; set; } = true;
    [Parameter] public bool Expanded { get; set; }
    [Parameter] public EventCallback ExpandToggled { get; set; }
    [Parameter] public EventCallback<bool> RunChanged { get; set; }
    [Parameter] public bool ZoomToolsEnabled { get; set; } = true;

    private bool zoomEnabled => !IsRunning && (Expanded || ZoomToolsEnabled);

    private readonly List<ToolbarItems> zoomToolbarItems =
    [
        ToolbarItems.Zoom,
        ToolbarItems.ZoomIn,
        ToolbarItems.ZoomOut,
        ToolbarItems.Pan,
        ToolbarItems.Reset
    ];

    private double axisMin;
    private double axisMax = MaxPoints;
    private double frozenXMin;
    private double frozenXMax = MaxPoints;

    // While running the X window follows the newest sample; while paused it is the frozen window
    // widened for panning. The Y range is always one electric period.
    private double XAxisRangeMin => IsRunning ? axisMin : Widen(frozenXMin, frozenXMax).min;
    private double XAxisRangeMax => IsRunning ? axisMax : Widen(frozenXMin, frozenXMax).max;
    private object YAxisRangeMin => 0d;
    private object YAxisRangeMax => FullTurn;

    private double xZoomFactor = 1, xZoomPosition = 0;
    private double yZoomFactor = 1, yZoomPosition = 0;

    private SfChart? chartRef;
    private bool? lastShowGrid;
    private bool? lastIsRunning;
    private bool? lastZoomToolsEnabled;
    private bool? lastExpanded;
    private int chartInstanceKey;

    private readonly List<TimePoint> anglePoints = new();
    private int nextIndex;
    private double? currentAngle;
    private double? angleMin, angleMax;

    private static (double min, double max) Widen(double min, double max)
    {
        double center = (min + max) / 2;
        double halfSpan = (max - min) / 2;
        if (halfSpan <= 0)
            halfSpan = 1;
        halfSpan *= PanHeadroomFactor;
        return (center - halfSpan, center + halfSpan);
    }

    private void OnZoomEnd(ZoomingEventArgs args)
    {
        if (args.AxisCollection is null)
            return;

        foreach (var axis in args.AxisCollection)
        {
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

        if (!IsRunning && xZoomFactor >= 1 && yZoomFactor >= 1)
            ResetZoomState();

        _ = InvokeAsync(StateHasChanged);
    }

    // While paused the widened X range is shown zoomed in on the frozen window; Y shows the full
    // period.
    private void ResetZoomState()
    {
        double factor = IsRunning ? 1 : 1 / PanHeadroomFactor;
        xZoomFactor = factor;
        xZoomPosition = (1 - factor) / 2;
        yZoomFactor = 1;
        yZoomPosition = 0;
    }

    protected override async Task OnParametersSetAsync()
    {
        if (lastShowGrid.HasValue && lastShowGrid != ShowGrid && chartRef is not null)
            await chartRef.RefreshAsync(true);
        lastShowGrid = ShowGrid;

        bool runningChanged = lastIsRunning.HasValue && lastIsRunning != IsRunning;
        bool zoomToolsChanged = lastZoomToolsEnabled.HasValue && lastZoomToolsEnabled != ZoomToolsEnabled;
        bool expandedChanged = lastExpanded.HasValue && lastExpanded != Expanded;

        if (runningChanged && !IsRunning)
        {
            frozenXMin = axisMin;
            frozenXMax = axisMax;
        }

        if (runningChanged || zoomToolsChanged || expandedChanged)
        {
            ResetZoomState();
            chartInstanceKey++;
        }

        lastIsRunning = IsRunning;
        lastZoomToolsEnabled = ZoomToolsEnabled;
        lastExpanded = Expanded;
    }

    // Reset to the empty state (channel or offsets change, new run). The caller renders.
    public void Clear()
    {
        anglePoints.Clear();
        nextIndex = 0;
        axisMin = 0;
        axisMax = MaxPoints;
        currentAngle = null;
        angleMin = angleMax = null;
        ResetZoomState();
    }

    public async Task AddSamplesAsync(IEnumerable<ElectricAngleModel> samples)
    {
        if (samples is null)
            return;

        bool added = false;
        foreach (var sample in samples)
        {
            anglePoints.Add(new TimePoint { X = nextIndex, Y = sample.Angle });
            nextIndex++;
            added = true;

            currentAngle = sample.Angle;
            angleMin = angleMin is double min ? Math.Min(min, sample.Angle) : sample.Angle;
            angleMax = angleMax is double max ? Math.Max(max, sample.Angle) : sample.Angle;
        }
        if (!added)
            return;

        while (anglePoints.Count > MaxPoints)
            anglePoints.RemoveAt(0);

        axisMax = Math.Max(MaxPoints, nextIndex);
        axisMin = Math.Max(0, nextIndex - MaxPoints);

        StateHasChanged();
        if (chartRef is not null)
            await chartRef.RefreshAsync(false);
    }

    private static string FormatDegrees(double? value) => value is null
        ? "--" : $"{value.Value:0.0} °";

    private static string FormatValue(double? value) => value is null
        ? "--" : $"{value.Value:0.0}";

    public class TimePoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
