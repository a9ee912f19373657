/*
 * Records encoder positions from a live preview into CSV files and replays saved recordings as a
 * chart with min, max, sigma, an optional histogram and a fitted normal curve. In live mode, a
 * poll timer or, in operational mode, a cancellable polling loop feeds samples into
 * AddLiveSampleAsync. That method shifts a fixed live window, buffers samples while recording and
 * throttles redraws. StopLogging then writes the buffer to a CSV, and FinalizeNewRecordingAsync
 * selects the new file. Selecting a saved file stops the poll timer and loads its rows once into a
 * per-file cache. Each change to the chart data bumps chartDataVersion, and statistics, thinned
 * display data, histogram and zoomed range are recomputed lazily only when their stored version
 * differs.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using NLog;
using Shared.Code;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Syncfusion.Blazor.Charts;
using Syncfusion.PdfExport;

namespace Frontend.Web.Components.Pages.RecordingTool;

public partial class RecordingTool : IDisposable
{
    /// <summary>
    /// Keys every lookup in ManagerEncoderInformation and ManagerPositionAndCount and every event
    /// this page sends or filters; when it is blank, no chart-action or home-button notification is
    /// sent and operational mode stays unavailable.
    /// </summary>
    [Parameter]
    public string ClientID { get; set; } = "";

    private Logger logger = LogManager.GetCurrentClassLogger();
    private SfChart? ChartRef;
    private List<string> ChartOptions { get; set; } = new();
    /// <summary>
    /// Parsed CSV rows per chart option; entries are only ever added here, so reselecting a file is
    /// served from this cache instead of reading the file again.
    /// </summary>
    private readonly Dictionary<string, List<LogPoint>> LogFiles = new();
    /// <summary>
    /// Backing list of the chart; live sampling edits it in place, so every such edit must also
    /// increment chartDataVersion or the cached statistics, thinned data and histogram go stale.
    /// </summary>
    private List<ChartPoint> chartData = new();
    /// <summary>
    /// Blocks a second PDF export until HandleExportComplete runs or ExportAsync throws; both paths
    /// clear it.
    /// </summary>
    private bool _isPdfExportPending;
    /// <summary>
    /// An empty string means the live preview of a new recording; a file name means a saved
    /// recording; null only appears before the first assignment when no file exists.
    /// </summary>
    private string selectedChartOption;
    private string LocalCsvDirectory { get; set; } = string.Empty;
    private const string RecordingOnId = "PositionRecordingStartButtonOn";
    private const string RecordingOffId = "PositionRecordingStartButtonOff";
    /// <summary>
    /// Number of points in the live window; each new live sample drops the oldest point, so the
    /// count stays fixed.
    /// </summary>
    private const int LiveWindowLength = 100;
    private const string LiveIdleColor = "#C8C8C8";
    private const string LiveRecordingColor = "#000000";
    /// <summary>
    /// Toggled by the blink timer between the two ids while recording, which makes the record
    /// button blink through the id it receives.
    /// </summary>
    private string recordingOnId = RecordingOffId;
    private bool startButtonDisabled;
    private bool stopButtonDisabled = true;
    private bool isRecordingActive;
    private System.Timers.Timer? recordingBlinkingTimer;
    private string currentRecordingSerialNumber = "NA";
    /// <summary>
    /// Samples buffered for the CSV of the running recording; StopLogging writes and clears it.
    /// </summary>
    private readonly List<(string TimestampText, double Degrees, int Counts)> recordedSamples = new();
    /// <summary>
    /// Bit count per turn, used for CountsPerTurn and the counts-to-degrees conversion; with the
    /// default 26 a turn has 2^26 = 67,108,864 counts.
    /// </summary>
    private int resolution = 26;
    /// <summary>
    /// Version of chartData; each lazy cache below stores the version it was built from and
    /// rebuilds when the two differ.
    /// </summary>
    private int chartDataVersion;
    private bool _isThreeSigmaEnabled;
    private bool _isAutoScaleEnabled;
    private bool _isShowHistogramEnabled;
    private bool _isShowCountsEnabled;
    private const double YAxisLabelMinimum = 0;
    private const int YAxisAutoTickCount = 6;
    /// <summary>
    /// Visible range of the time axis in milliseconds while zoomed horizontally, or null when the
    /// axis shows everything.
    /// </summary>
    private (double Min, double Max)? timeZoomWindow;
    private (double Min, double Max) zoomedDataRange;
    /// <summary>
    /// Starts with version -1, which never matches, so the first zoomed lookup always computes.
    /// </summary>
    private (int Version, (double Min, double Max) Window) zoomedDataRangeKey = (-1, (0, 0));
    private const int HISTOGRAM_MAX_BARS = 200;
    /// <summary>
    /// Also the floor of the auto-scale tick interval, besides the bar width for a single distinct
    /// value in degrees.
    /// </summary>
    private const double HISTOGRAM_SINGLE_VALUE_WIDTH = 1e-4;
    private const int HISTOGRAM_AXIS_TICK_COUNT = 6;
    private const int HISTOGRAM_MAX_DECIMALS = 6;

    private PositionReader? positionReader;
    private System.Timers.Timer? positionPollTimer;
    private const int PositionPollIntervalMs = 150;
    private const int RecordingPollIntervalMs = 20;
    /// <summary>
    /// System.Timers raises Elapsed on pool threads even while an earlier read is still awaiting,
    /// so this flag makes overlapping ticks return at once.
    /// </summary>
    private bool isPollTickRunning;
    private const int RecordingChartRefreshIntervalMs = 150;
    /// <summary>
    /// Time of the last redraw while recording; AddLiveSampleAsync compares against it to redraw at
    /// most every RecordingChartRefreshIntervalMs.
    /// </summary>
    private DateTime lastChartRefreshUtc = DateTime.MinValue;

    private bool operationalModeAvailable;
    private const int OperationalModePollIntervalMs = 100;
    private const int MAX_OPERATIONAL_MODE_BATCH_SIZE = 5000;
    private const string BATCH_SAMPLE_TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss.ffff";
    /// <summary>
    /// Clamped from the configuration to 1..MAX_OPERATIONAL_MODE_BATCH_SIZE; a value above 1
    /// switches the polling loop to batch reads while recording.
    /// </summary>
    private int operationalModeBatchSize = 100;
    /// <summary>
    /// Time slot of the last sample of the previous batch, so the next batch's timestamps never go
    /// back before it; reset by StartLogging.
    /// </summary>
    private DateTime lastBatchSampleTime = DateTime.MinValue;
    private bool operationalModeOn;
    private bool operationalModeSwitching;
    private string? operationalModeStatus;
    /// <summary>
    /// Cancels the operational-mode polling loop; it is replaced on each start and cancelled,
    /// disposed and nulled on every stop path.
    /// </summary>
    private CancellationTokenSource? operationalModePollingCts;

    /// <summary>
    /// MinIndex and MaxIndex are -1 for empty data, which the highlight lists check before
    /// indexing.
    /// </summary>
    private sealed record ChartStatistics(double Min, double Max, int MinIndex, int MaxIndex, double Mean, double Sigma);

    private sealed record HistogramBin(double Position, int Samples);

    private sealed record CurvePoint(double Position, double Samples);

    private ChartStatistics? statistics;

    /// <summary>
    /// Starts at -1 so the first read of Statistics computes, even though statistics is also null
    /// then.
    /// </summary>
    private int statisticsVersion = -1;
    private List<ChartPoint> displayedChartData = new();
    private int displayedChartDataVersion = -1;
    private const int MAX_DISPLAYED_POINTS = 4000;
    private const int NORMAL_CURVE_POINTS = 120;
    private List<HistogramBin> histogramBins = new();
    private List<CurvePoint> normalCurve = new();
    private double histogramAxisMinimum;
    private double histogramAxisMaximum = 1;
    private double histogramAxisInterval = 1;
    private int histogramVersion = -1;

    /// <summary>
    /// Switching to live mode re-enables the poll timer and rebuilds a flat preview; switching to a
    /// file stops polling and loads the file without waiting. Assigning the same value again does
    /// nothing.
    /// </summary>
    private string SelectedChartOption
    {
        get => selectedChartOption;
        set
        {
            if (selectedChartOption == value)
            {
                return;
            }

            selectedChartOption = value;
            // The chart actions are disabled only in live mode, where no saved file backs the
            // chart.
            var disable = value == "";
            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_DisableChartActions(new PairRecord<bool>
                {
                    Id = ClientID,
                    Data = disable
                });
            }

            if (disable)
            {
                if (positionPollTimer != null)
                {
                    positionPollTimer.Enabled = true;
                }

                InitializeLivePreview();
            }
            else
            {
                if (positionPollTimer != null)
                {
                    positionPollTimer.Enabled = false;
                }

                // Not awaited because a setter cannot await; the load ends with its own redraw
                // through RefreshChartAsync.
                _ = UpdateSelectedChartDataAsync(value!);
            }
        }
    }
    /// <summary>
    /// Replacing the list bumps the version; in-place edits elsewhere bump it by hand.
    /// </summary>
    private List<ChartPoint> ChartData
    {
        get => chartData;
        set
        {
            chartData = value;
            chartDataVersion++;
        }
    }
    private bool IsMinValueHighlighted { get; set; } = true;
    private bool IsMaxValueHighlighted { get; set; }
    private bool IsThreeSigmaEnabled => _isThreeSigmaEnabled;
    /// <summary>
    /// FullTurn is the span of one turn in the shown unit: 360 for degrees or 2^resolution for
    /// counts. The fixed axis and its labels scale with it.
    /// </summary>
    private string PositionAxisTitle => _isShowCountsEnabled ? "Position [counts]" : "Position [deg]";
    private double CountsPerTurn => Math.Pow(2, resolution);
    private double FullTurn => _isShowCountsEnabled ? CountsPerTurn : 360;
    /// <summary>
    /// Only the sigma value in the statistics strip changes, so a re-render is enough; the chart is
    /// not refreshed.
    /// </summary>
    private async Task OnThreeSigmaChangedFromControls(bool value)
    {
        if (_isThreeSigmaEnabled == value)
        {
            return;
        }

        _isThreeSigmaEnabled = value;
        await SaveThreeSigmaPreferenceAsync(value);
        StateHasChanged();
    }

    /// <summary>
    /// Unlike sigma, auto scale changes the axis range, so the chart itself is refreshed after
    /// saving the preference.
    /// </summary>
    private async Task OnAutoScaleChangedFromControls(bool value)
    {
        if (_isAutoScaleEnabled == value)
        {
            return;
        }

        _isAutoScaleEnabled = value;
        await SaveAutoScalePreferenceAsync(value);
        await RefreshChartAsync();
    }

    /// <summary>
    /// Ignored while recording, matching the disabled switch, so the chart cannot swap
    /// mid-recording.
    /// </summary>
    private async Task OnShowHistogramSwitchChanged(ChangeEventArgs<bool> args)
    {
        if (_isShowHistogramEnabled == args.Checked || isRecordingActive)
        {
            return;
        }

        _isShowHistogramEnabled = args.Checked;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Each point holds both degrees and counts, so switching only reselects Score; the version is
    /// bumped by hand so statistics, thinning and histogram are rebuilt in the new unit.
    /// </summary>
    private async Task OnShowCountsSwitchChanged(ChangeEventArgs<bool> args)
    {
        if (_isShowCountsEnabled == args.Checked)
        {
            return;
        }

        _isShowCountsEnabled = args.Checked;

        foreach (var point in chartData)
        {
            point.ShowIn(_isShowCountsEnabled);
        }

        chartDataVersion++;
        await RefreshChartAsync();
    }
    private bool IsNewRecordingMode => SelectedChartOption == "";
    /// <summary>
    /// Indexes the full ChartData rather than the thinned display list, so the marker sits on the
    /// exact extreme even when thinning removed neighbours.
    /// </summary>
    private List<ChartPoint> HighlightedMinPoints => highlightedMinPoints = SameOrNewPoints(highlightedMinPoints, IsNewRecordingMode || MinPointIndex < 0
        ? null
        : ChartData[MinPointIndex]);
    private List<ChartPoint> HighlightedMaxPoints => highlightedMaxPoints = SameOrNewPoints(highlightedMaxPoints, IsNewRecordingMode || MaxPointIndex < 0
        ? null
        : ChartData[MaxPointIndex]);
    private List<ChartPoint> highlightedMinPoints = [];
    private List<ChartPoint> highlightedMaxPoints = [];
    /// <summary>
    /// A series handed another list redraws the chart, which renders its series again: an unchanged
    /// marker keeps its list so that the render ends.
    /// </summary>
    private static List<ChartPoint> SameOrNewPoints(List<ChartPoint> current, ChartPoint? point) =>
        (point == null ? current.Count == 0 : current.Count == 1 && ReferenceEquals(current[0], point)) ? current : point == null ? [] : [point];
    private string SelectedCsvPath => GetSelectedCsvPath();
    private string? currentRecordingFileName;
    private const string SerialNumberHeader = "Serial Number";
    private string ChartTitle => FormatChartTitle(SelectedChartOption);
    private string ChartSubTitle => "SN: " + GetRecordingSerialNumber(SelectedChartOption);
    private int PointCount => ChartData.Count;
    private double MinYValue => Statistics.Min;
    private double MaxYValue => Statistics.Max;
    /// <summary>
    /// With degrees the fixed axis runs from -10 to 370 with ticks every 10, while
    /// HandleAxisLabelRender labels only 0, 60, ... 360; with counts the same ratios apply to
    /// 2^resolution.
    /// </summary>
    private double YAxisFixedMinimum => -FullTurn / 36;
    private double YAxisFixedMaximum => FullTurn * 37 / 36;
    private double YAxisFixedTickInterval => FullTurn / 36;
    private double YAxisLabelStep => FullTurn / 6;
    private double YAxisLabelMaximum => FullTurn;
    /// <summary>
    /// Empty data gives a 0..1 axis, because the statistics of no points are all zero.
    /// </summary>
    private double AutoScaleMinimum => ChartData.Count == 0 ? 0 : AutoScaleDataRange.Min - AutoScalePadding;
    private double AutoScaleMaximum => ChartData.Count == 0 ? 1 : AutoScaleDataRange.Max + AutoScalePadding;
    /// <summary>
    /// When zoomed horizontally the padding is computed for the zoomed range instead of the whole dataset,
    /// so the vertical scale follows the visible data.
    /// </summary>
    private double AutoScalePadding
    {
        get
        {
            var range = AutoScaleDataRange.Max - AutoScaleDataRange.Min;
            // 8% of the range, but at least 0.5: a range of 2 gets 0.5 of padding, a range of 100
            // gets 8, and flat data with range 0 gets 1.
            return range <= 0 ? 1 : Math.Max(range * 0.08, 0.5);
        }
    }

    /// <summary>
    /// The minimum and the maximum of the data visible within the horizontal zoom window.
    /// Falls back to the whole dataset's range if the window contains no samples.
    /// </summary>
    private (double Min, double Max) AutoScaleDataRange
    {
        get
        {
            if (timeZoomWindow is not { } window || chartData.Count == 0)
            {
                return (MinYValue, MaxYValue);
            }

            // The key joins the data version and the window, so either new data or a new zoom
            // triggers one linear rescan, and repeated renders reuse the result.
            var key = (chartDataVersion, window);
            if (zoomedDataRangeKey != key)
            {
                zoomedDataRange = ComputeZoomedDataRange(window);
                zoomedDataRangeKey = key;
            }

            return zoomedDataRange;
        }
    }

    /// <summary>
    /// First matches the window against the times read as UTC; only when no sample falls inside
    /// does it retry with the local offset, and with neither it uses the whole dataset's range.
    /// </summary>
    private (double Min, double Max) ComputeZoomedDataRange((double Min, double Max) window)
    {
        if (TryGetRangeInWindow(window, TimeSpan.Zero, out var range))
        {
            return range;
        }

        // The chart axis deals in UTC milliseconds while timestamps are local, so an axis visibility
        // range is matched against the time axis with both interpretations of the range
        var localUtcOffset = TimeZoneInfo.Local.GetUtcOffset(chartData[0].TimeValue);
        // The offset is taken at the first sample's time; in a zone at UTC+1 every sample time is
        // shifted back by one hour before comparing.
        return localUtcOffset != TimeSpan.Zero && TryGetRangeInWindow(window, localUtcOffset, out range)
            ? range
            : (MinYValue, MaxYValue);
    }

    /// <summary>
    /// Converts each time to milliseconds since the Unix epoch, less the shift, and scans all
    /// points; min and max start at the opposite extremes, so min &lt;= max holds only if at least
    /// one point fell inside.
    /// </summary>
    private bool TryGetRangeInWindow((double Min, double Max) window, TimeSpan shift, out (double Min, double Max) range)
    {
        var min = double.MaxValue;
        var max = double.MinValue;

        foreach (var point in chartData)
        {
            var time = (point.TimeValue - DateTime.UnixEpoch - shift).TotalMilliseconds;
            if (time >= window.Min && time <= window.Max)
            {
                min = Math.Min(min, point.Score);
                max = Math.Max(max, point.Score);
            }
        }

        range = (min, max);
        return min <= max;
    }

    /// <summary>
    /// Fires when the user pans or zooms the chart. Adopts the visible range of the time axis as the zoom window,
    /// or clears the window once the axis is zoomed out completely.
    /// </summary>
    private async void HandleZoomEnd(Syncfusion.Blazor.Charts.ZoomingEventArgs args)
    {
        // The first axis whose name contains XAxis is taken as the time axis; events without one
        // are ignored.
        var axis = args.AxisCollection?.FirstOrDefault(axis => axis.AxisName?.Contains("XAxis", StringComparison.OrdinalIgnoreCase) == true);
        if (axis == null)
        {
            return;
        }

        var range = axis.AxisRange;
        logger.Debug($"{ClientID}: Recording chart zoom end: factor={axis.ZoomFactor}, position={axis.ZoomPosition}, range={range?.Min}..{range?.Max}, first sample={(chartData.Count > 0 ? (chartData[0].TimeValue - DateTime.UnixEpoch).TotalMilliseconds : 0)}");
        // A zoom factor of 1 or more means the axis shows its full range, so the window is dropped
        // and auto scale uses the whole dataset again.
        if (axis.ZoomFactor >= 1)
        {
            timeZoomWindow = null;
        }
        else if (range != null && range.Max > range.Min)
        {
            timeZoomWindow = (range.Min, range.Max);
        }
        else
        {
            return;
        }

        // Only the auto-scale range depends on the window, so with the fixed scale no re-render is
        // needed.
        if (_isAutoScaleEnabled)
        {
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Called whenever the data is replaced wholesale, since an old time window would not match the
    /// new samples.
    /// </summary>
    private void ResetTimeZoom()
    {
        timeZoomWindow = null;
    }
    private object YAxisMinimum => _isAutoScaleEnabled ? AutoScaleMinimum : YAxisFixedMinimum;
    private object YAxisMaximum => _isAutoScaleEnabled ? AutoScaleMaximum : YAxisFixedMaximum;
    private double YAxisTickInterval
    {
        get
        {
            // Splits the auto-scale range into YAxisAutoTickCount steps; a range of 10..22 gives
            // ticks 2 apart.
            return _isAutoScaleEnabled
                ? Math.Max((AutoScaleMaximum - AutoScaleMinimum) / YAxisAutoTickCount, HISTOGRAM_SINGLE_VALUE_WIDTH)
                : YAxisFixedTickInterval;
        }
    }

    private string YAxisLabelFormat
    {
        get
        {
            // The fixed scale only labels multiples of FullTurn / 6, which are whole numbers in
            // both units.
            if (!_isAutoScaleEnabled)
            {
                return "n0";
            }

            return GetPositionLabelFormat(AutoScaleMaximum - AutoScaleMinimum);
        }
    }

    private static string GetLabelFormatForSpan(double span)
    {
        // One decimal more for each tenfold narrower span: a span of 250 gives n0, 5 gives n2 and
        // 0.05 gives n4.
        return span switch
        {
            >= 100 => "n0",
            >= 10 => "n1",
            >= 1 => "n2",
            >= 0.1 => "n3",
            _ => "n4"
        };
    }

    /// <summary>
    /// Adaptive precision for the position axis: Counts are integers, but once the zoom range is narrower than
    /// about 6 counts the ticks are less than a count apart, so they get the span's decimals instead.
    /// </summary>
    private string GetPositionLabelFormat(double span)
    {
        // A span of 12 counts shows whole numbers, while a span of 3 counts falls through to n2.
        if (_isShowCountsEnabled && span >= 6)
        {
            return "n0";
        }

        return GetLabelFormatForSpan(span);
    }

    private double SigmaValue => Statistics.Sigma;
    /// <summary>
    /// With three sigma enabled the strip shows 3 x sigma; the curve and highlights still use the
    /// plain sigma.
    /// </summary>
    private double DisplayedSigmaValue => IsThreeSigmaEnabled ? SigmaValue * 3 : SigmaValue;
    private int MinPointIndex => Statistics.MinIndex;
    private int MaxPointIndex => Statistics.MaxIndex;

    private ChartStatistics Statistics
    {
        get
        {
            // Recomputed only when the data version moved, so repeated reads during one render
            // cost nothing.
            if (statistics == null || statisticsVersion != chartDataVersion)
            {
                statistics = ComputeStatistics(chartData);
                statisticsVersion = chartDataVersion;
            }

            return statistics;
        }
    }

    /// <summary>
    /// Two passes: the first finds the sum and the first index of the smallest and largest score,
    /// the second sums squared deviations from the mean. Sigma divides by N, not N - 1. Scores 1,
    /// 3, 3, 5 give mean 3, variance 8 / 4 = 2 and sigma about 1.414, with MinIndex 0 and MaxIndex
    /// 3.
    /// </summary>
    private static ChartStatistics ComputeStatistics(List<ChartPoint> points)
    {
        if (points.Count == 0)
        {
            return new ChartStatistics(0, 0, -1, -1, 0, 0);
        }

        var minIndex = 0;
        var maxIndex = 0;
        var sum = 0d;

        for (var index = 0; index < points.Count; index++)
        {
            var score = points[index].Score;
            sum += score;
            // Strict comparisons keep the first of equal extremes, so ties highlight the earliest
            // sample.
            if (score < points[minIndex].Score)
            {
                minIndex = index;
            }

            if (score > points[maxIndex].Score)
            {
                maxIndex = index;
            }
        }

        var mean = sum / points.Count;
        var variance = 0d;
        foreach (var point in points)
        {
            var delta = point.Score - mean;
            variance += delta * delta;
        }

        return new ChartStatistics(
            points[minIndex].Score,
            points[maxIndex].Score,
            minIndex,
            maxIndex,
            mean,
            Math.Sqrt(variance / points.Count));
    }

    /// <summary>
    /// The data of the chart's line series: ChartData, thinned out once it holds more than MAX_DISPLAYED_POINTS samples.
    /// </summary>
    private List<ChartPoint> DisplayedChartData
    {
        get
        {
            // When the data is small enough, ThinOutForDisplay returns the same list object, so
            // the chart series shares chartData itself.
            if (displayedChartDataVersion != chartDataVersion)
            {
                displayedChartData = ThinOutForDisplay(chartData, MAX_DISPLAYED_POINTS);
                displayedChartDataVersion = chartDataVersion;
            }

            return displayedChartData;
        }
    }

    /// <summary>
    /// Keeps at most maxPoints samples. Every bucket keeps its minimum and its maximum in their original order,
    /// so narrow extremes stay visible, unlike plain decimation which can drop them.
    /// </summary>
    private static List<ChartPoint> ThinOutForDisplay(List<ChartPoint> points, int maxPoints)
    {
        if (points.Count <= maxPoints)
        {
            return points;
        }

        // With 10,000 points and 4,000 kept there are 2,000 buckets of 5.0 points; bucket 3 covers
        // indices 15 to 19 and contributes one or two points.
        var buckets = maxPoints / 2;
        var bucketSize = (double)points.Count / buckets;
        var displayed = new List<ChartPoint>(maxPoints);

        for (var bucket = 0; bucket < buckets; bucket++)
        {
            var from = (int)(bucket * bucketSize);
            var to = Math.Min((int)((bucket + 1) * bucketSize), points.Count);
            // Skips a bucket whose rounded bounds give it no points.
            if (from >= to)
            {
                continue;
            }

            var minIndex = from;
            var maxIndex = from;
            for (var index = from + 1; index < to; index++)
            {
                if (points[index].Score < points[minIndex].Score)
                {
                    minIndex = index;
                }

                if (points[index].Score > points[maxIndex].Score)
                {
                    maxIndex = index;
                }
            }

            // The smaller of the two indices goes first, so the kept points stay in time order and
            // the line does not double back.
            displayed.Add(points[Math.Min(minIndex, maxIndex)]);
            if (minIndex != maxIndex)
            {
                displayed.Add(points[Math.Max(minIndex, maxIndex)]);
            }
        }

        return displayed;
    }

    /// <summary>
    /// Each histogram getter calls EnsureHistogramData, so whichever one the markup reads first
    /// builds bars, curve and axis together for the current version.
    /// </summary>
    private object HistogramAxisMinimum
    {
        get
        {
            EnsureHistogramData();
            return histogramAxisMinimum;
        }
    }

    private object HistogramAxisMaximum
    {
        get
        {
            EnsureHistogramData();
            return histogramAxisMaximum;
        }
    }

    private double HistogramAxisInterval
    {
        get
        {
            EnsureHistogramData();
            return histogramAxisInterval;
        }
    }

    private List<HistogramBin> HistogramBins
    {
        get
        {
            EnsureHistogramData();
            return histogramBins;
        }
    }

    private List<CurvePoint> NormalCurve
    {
        get
        {
            EnsureHistogramData();
            return normalCurve;
        }
    }

    /// <summary>
    /// Builds the histogram bars, at most HISTOGRAM_MAX_BARS of them, and the fitted normal curve once per data version.
    /// </summary>
    private void EnsureHistogramData()
    {
        if (histogramVersion == chartDataVersion)
        {
            return;
        }

        // The version is stored before the early returns, so empty data is also cached until the
        // data changes.
        histogramVersion = chartDataVersion;
        histogramBins = new List<HistogramBin>();
        normalCurve = new List<CurvePoint>();

        histogramAxisMinimum = 0;
        histogramAxisMaximum = 1;
        histogramAxisInterval = 1;

        if (chartData.Count == 0)
        {
            return;
        }

        var recordedStatistics = Statistics;
        // Counts how often each exact value occurs; the sorted keys give the ascending distinct
        // values used for the sample step and for unmerged bars.
        var valueCounts = new SortedDictionary<double, int>();
        foreach (var point in chartData)
        {
            valueCounts[point.Score] = valueCounts.GetValueOrDefault(point.Score) + 1;
        }

        var distinctValues = valueCounts.Keys.ToArray();
        // The smallest gap between neighbouring distinct values; values 10.0, 10.5, 11.0 and 12.0
        // give a step of 0.5.
        var sampleStep = double.MaxValue;
        for (var index = 1; index < distinctValues.Length; index++)
        {
            sampleStep = Math.Min(sampleStep, distinctValues[index] - distinctValues[index - 1]);
        }

        if (distinctValues.Length < 2)
        {
            // A single distinct value has no sample step, so a fixed bar width stands in for it
            sampleStep = _isShowCountsEnabled ? 1 : HISTOGRAM_SINGLE_VALUE_WIDTH;
        }

        // Bars lie on the centres of the data's own sample-steps, aligned to the minimum, so every sample lands on a
        // bar centre instead of being split between two bars by a chart-drawn range.
        var binWidth = sampleStep;
        // For the values 10.0 to 12.0 with step 0.5, the origin is 9.75 and coveredBins is round(2
        // / 0.5) + 1 = 5.
        var binOrigin = recordedStatistics.Min - sampleStep / 2;
        var coveredBins = (int)Math.Round((recordedStatistics.Max - recordedStatistics.Min) / sampleStep) + 1;

        // Up to HISTOGRAM_MAX_BARS distinct values each get a bar at its exact value with its
        // exact count, so no sample changes bars.
        if (distinctValues.Length <= HISTOGRAM_MAX_BARS)
        {
            foreach (var entry in valueCounts)
            {
                histogramBins.Add(new HistogramBin(entry.Key, entry.Value));
            }
        }
        else
        {
            // Adjacent steps are merged: a span 0..9.99 in steps of 0.01 covers 1000 steps, so
            // mergeFactor is 5, bars are 0.05 wide and there are 200 of them. With origin -0.005,
            // the value 0.07 falls into bar 1, whose centre is -0.005 + 1.5 x 0.05 = 0.07.
            var mergeFactor = (int)Math.Ceiling(coveredBins / (double)HISTOGRAM_MAX_BARS);
            binWidth = sampleStep * mergeFactor;
            var binCount = (int)Math.Ceiling(coveredBins / (double)mergeFactor);
            var samplesInBins = new int[binCount];
            foreach (var entry in valueCounts)
            {
                // Clamping keeps values at the very edges inside the first or last bar when
                // rounding of the division oversteps.
                var binIndex = Math.Clamp((int)((entry.Key - binOrigin) / binWidth), 0, binCount - 1);
                samplesInBins[binIndex] += entry.Value;
            }

            for (var binIndex = 0; binIndex < binCount; binIndex++)
            {
                // Empty merged bars are left out, so the series holds only bars with samples.
                if (samplesInBins[binIndex] > 0)
                {
                    histogramBins.Add(new HistogramBin(binOrigin + (binIndex + 0.5) * binWidth,
                        samplesInBins[binIndex]));
                }
            }
        }

        // The axis extends one bar width beyond both extremes, so the outer bars are drawn whole.
        histogramAxisMinimum = recordedStatistics.Min - binWidth;
        histogramAxisMaximum = recordedStatistics.Max + binWidth;

        // The interval stays a whole multiple of the bar width, chosen for about HISTOGRAM_AXIS_TICK_COUNT ticks,
        // so the axis ticks can coincide with the bar centres
        var coveredSpan = Math.Round((histogramAxisMaximum - histogramAxisMinimum) / binWidth);
        // For 10.0..12.0 with 0.5 wide bars the axis runs 9.5..12.5, covering 6 bar widths, so the
        // interval is 0.5 x max(1, ceil(6 / 6)) = 0.5.
        histogramAxisInterval = binWidth * Math.Max(1, Math.Ceiling(coveredSpan / HISTOGRAM_AXIS_TICK_COUNT));

        // Without spread the curve's formula would divide by zero, so only the bars are shown.
        if (recordedStatistics.Sigma <= 0)
        {
            return;
        }

        // Scales the normal density to samples per bar: N x bar width / (sigma x sqrt(2 pi)). With
        // 1000 samples, 0.05 wide bars and sigma 0.5, the curve peaks at about 39.9 at the mean.
        var distributionScale = chartData.Count * binWidth / (recordedStatistics.Sigma * Math.Sqrt(2 * Math.PI));
        // The loop is inclusive, so NORMAL_CURVE_POINTS + 1 points span the axis evenly from its
        // minimum to its maximum.
        for (var pointIndex = 0; pointIndex <= NORMAL_CURVE_POINTS; pointIndex++)
        {
            var axisValue = histogramAxisMinimum +
                            (histogramAxisMaximum - histogramAxisMinimum) * pointIndex / NORMAL_CURVE_POINTS;
            var standardDeviations = (axisValue - recordedStatistics.Mean) / recordedStatistics.Sigma;
            normalCurve.Add(new CurvePoint(axisValue,
                distributionScale * Math.Exp(-0.5 * standardDeviations * standardDeviations)));
        }
    }

    /// <summary>
    /// Label format of the histogram axis: the decimals follow the tick interval.
    /// </summary>
    private string HistogramLabelFormat
    {
        get
        {
            EnsureHistogramData();
            if (_isShowCountsEnabled)
            {
                return "n0";
            }

            // One decimal per tenfold step below 1: an interval of 0.05 gives ceil(1.30) = 2 and
            // n2, while 5 or 50 give zero or less, clamped to n0.
            var decimals = (int)Math.Ceiling(-Math.Log10(histogramAxisInterval));
            return "n" + Math.Clamp(decimals, 0, HISTOGRAM_MAX_DECIMALS);
        }
    }

    /// <summary>
    /// Loads recordings and settings, subscribes to events and creates the timers. The poll timer's
    /// initial state depends on selectedChartOption, so the chart option must be chosen before the
    /// timer is built.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The first two characters of the Resolution text are read as the bit count; otherwise the
        // default resolution stays.
        if (ManagerEncoderInformation.Dic.TryGetValue(ClientID ?? string.Empty, out var encoderInformation) &&
            !string.IsNullOrEmpty(encoderInformation.Resolution) && encoderInformation.Resolution.Length >= 2)
        {
            resolution = int.Parse(encoderInformation.Resolution[..2]);
        }

        // Any failure leaves no files and no data; settings that were not reached keep their field
        // defaults.
        try
        {
            LocalCsvDirectory = ResolveLocalCsvDirectory();
            ChartOptions = await LoadChartOptionsAsync();
            // The newest recording of this encoder is selected, or null when there is none.
            selectedChartOption = ChartOptions.FirstOrDefault();
            // Assigns the backing field so the setter's load, polling change and notification do
            // not run during initialization.
            ChartData = await BuildChartDataAsync(selectedChartOption);

            var config = await ConfigService.LoadAsync();
            _isThreeSigmaEnabled = config.IsThreeSigmaEnabled == 1;
            _isAutoScaleEnabled = config.PositionRecordingAutoScale != 0;
            operationalModeBatchSize = Math.Clamp(config.OperationalModeBatchSize, 1, MAX_OPERATIONAL_MODE_BATCH_SIZE);
        }
        catch
        {
            ChartOptions = [];
            ChartData = [];
        }

        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            EventNotification.NotifyOn_DisableChartActions(new PairRecord<bool>
            {
                Id = ClientID,
                Data = false
            });
        }

        // These subscriptions must match the removals in Dispose, or a disposed page keeps
        // receiving samples.
        EventNotification.PositionDataRecordUpdated += OnPositionDataRecordUpdated;
        EventNotification.OperationalModeChanged += OnOperationalModeChanged;
        EventNotification.OperationalModeDataUpdated += OnOperationalModeDataUpdated;
        // Not awaited; the switch appears after the availability answer re-renders the page.
        _ = ReadOperationalModeAvailable();

        // Created stopped; only OnClickStartRecording enables it.
        recordingBlinkingTimer = new System.Timers.Timer
        {
            Interval = 500,
            AutoReset = true,
            Enabled = false
        };
        recordingBlinkingTimer.Elapsed += OnRecordingBlinkTimerElapsed;

        positionReader = new PositionReader(ClientID ?? string.Empty, PositionClient, ManagerPositionAndCount, ManagerPositionRecorded, EventNotification);
        // With null chosen above, the timer starts stopped; the property assignment below then
        // turns it on and builds the preview.
        positionPollTimer = new System.Timers.Timer
        {
            Interval = PositionPollIntervalMs,
            AutoReset = true,
            Enabled = selectedChartOption == ""
        };
        positionPollTimer.Elapsed += OnPositionPollTimerElapsed;

        if (ChartOptions.Count == 0)
        {
            // Going through the property runs its live-mode branch: polling starts and a flat
            // preview at the current position is drawn.
            SelectedChartOption = "";
        }

        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string>
            {
                Id = ClientID,
                Data = "PositionRecording"
            });
        }
    }

    /// <summary>
    /// Runs on a pool thread and skips ticks while operational mode supplies positions. Exceptions
    /// are swallowed because an escaping exception from an async void handler would not reach any
    /// caller; the chart is fed by the event handlers, not by this result.
    /// </summary>
    private async void OnPositionPollTimerElapsed(object? source, System.Timers.ElapsedEventArgs e)
    {
        if (positionReader == null || isPollTickRunning || operationalModeOn)
        {
            return;
        }

        isPollTickRunning = true;
        try
        {
            await positionReader.ReadAndRecordPositionAndCountsAsync(resolution, PositionUnit.Degree);
        }
        catch
        {
        }
        finally
        {
            isPollTickRunning = false;
        }
    }

    /// <summary>
    /// Order matters: switching to live mode rebuilds the preview, StartLogging sets the file name
    /// before samples arrive, and the transition point starts the recording colour at the click.
    /// Polling then speeds up to RecordingPollIntervalMs.
    /// </summary>
    private void OnClickStartRecording()
    {
        SelectedChartOption = "";
        StartLogging();
        AddLiveTransitionPoint(LiveRecordingColor);
        isRecordingActive = true;
        recordingOnId = RecordingOnId;
        startButtonDisabled = true;
        stopButtonDisabled = false;

        if (positionPollTimer != null)
        {
            positionPollTimer.Interval = RecordingPollIntervalMs;
        }

        if (recordingBlinkingTimer != null)
        {
            recordingBlinkingTimer.Enabled = true;
        }
    }

    /// <summary>
    /// The transition point switches the line back to the idle colour; StopLogging writes the CSV
    /// before FinalizeNewRecordingAsync reloads the file list and selects the new file.
    /// </summary>
    private void OnClickStopRecording()
    {
        AddLiveTransitionPoint(LiveIdleColor);
        isRecordingActive = false;
        recordingOnId = RecordingOffId;
        startButtonDisabled = false;
        stopButtonDisabled = true;

        if (positionPollTimer != null)
        {
            positionPollTimer.Interval = PositionPollIntervalMs;
        }

        if (recordingBlinkingTimer != null)
        {
            recordingBlinkingTimer.Enabled = false;
        }

        StopLogging();
        _ = FinalizeNewRecordingAsync();
    }

    /// <summary>
    /// Falls back to 0 when no position has been stored for this client yet.
    /// </summary>
    private double GetCurrentPosition()
    {
        return !string.IsNullOrWhiteSpace(ClientID) && ManagerPositionAndCount.Dic.TryGetValue(ClientID, out var positionAndCount)
            ? positionAndCount.Position
            : 0;
    }

    private int GetCurrentCounts()
    {
        return !string.IsNullOrWhiteSpace(ClientID) && ManagerPositionAndCount.Dic.TryGetValue(ClientID, out var positionAndCount)
            ? positionAndCount.Counts
            : 0;
    }

    /// <summary>
    /// Builds LiveWindowLength flat points at the current position, one second apart and ending
    /// now, so index 0 lies 99 seconds back; zoom is reset because the old window no longer
    /// applies.
    /// </summary>
    private void InitializeLivePreview()
    {
        var position = GetCurrentPosition();
        var counts = GetCurrentCounts();
        var now = DateTime.Now;
        ResetTimeZoom();

        var points = new List<ChartPoint>(LiveWindowLength);
        for (var index = 0; index < LiveWindowLength; index++)
        {
            var time = now.AddSeconds(index - (LiveWindowLength - 1));
            points.Add(new ChartPoint(
                index,
                position,
                counts,
                _isShowCountsEnabled,
                LiveIdleColor,
                time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                time));
        }

        ChartData = points;
        _ = RefreshChartAsync();
    }

    /// <summary>
    /// Drops the oldest point and appends the current position in the given colour, so the colour
    /// change shows at once instead of with the next sample.
    /// </summary>
    private void AddLiveTransitionPoint(string lineColor)
    {
        if (ChartData.Count == 0)
        {
            return;
        }

        var position = GetCurrentPosition();
        var now = DateTime.Now;
        ChartData.RemoveAt(0);
        ChartData.Add(new ChartPoint(
            0,
            position,
            GetCurrentCounts(),
            _isShowCountsEnabled,
            lineColor,
            now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
            now));
        chartDataVersion++;
    }

    /// <summary>
    /// The name is taken and cleared first, so a second call does nothing; a blank name means
    /// StopLogging wrote nothing and nothing is selected.
    /// </summary>
    private async Task FinalizeNewRecordingAsync()
    {
        var finishedFileName = currentRecordingFileName;
        currentRecordingFileName = null;
        if (string.IsNullOrWhiteSpace(finishedFileName))
        {
            return;
        }

        ChartOptions = await LoadChartOptionsAsync();
        // Selecting through the property stops polling and loads the file just written.
        SelectedChartOption = finishedFileName;
        await InvokeAsync(StateHasChanged);
    }

    private void StartLogging()
    {
        recordedSamples.Clear();
        lastBatchSampleTime = DateTime.MinValue;
        currentRecordingSerialNumber = GetEncoderSerialNumber();
        // The .Opr suffix is what IsOperationalModeRecording looks for when the title adds its
        // operational-mode note.
        var operationalModeSuffix = operationalModeOn ? ".Opr" : "";
        // Names follow Position_<serial>_yyyy-MM-dd_HH-mm-ss, which LoadChartOptionsAsync filters
        // by and GetChartOptionTimestamp and FormatChartTitle parse back.
        currentRecordingFileName = $"Position_{currentRecordingSerialNumber}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}{operationalModeSuffix}.csv";
    }

    private string GetEncoderSerialNumber()
    {
        return ManagerEncoderInformation.GetSerialNumberForFileName(ClientID);
    }

    /// <summary>
    /// Splits the recording name on underscores and takes the second part when there are at least
    /// four; otherwise, including live mode, it uses the connected encoder's serial number.
    /// </summary>
    private string GetRecordingSerialNumber(string chartOption)
    {
        if (!string.IsNullOrWhiteSpace(chartOption))
        {
            var parts = GetRecordingName(chartOption).Split('_');
            if (parts.Length >= 4 && !string.IsNullOrWhiteSpace(parts[1]))
            {
                return parts[1];
            }
        }

        return GetEncoderSerialNumber();
    }

    /// <summary>
    /// With discard set, no file name or no samples, the buffer is dropped and the name cleared.
    /// Otherwise the CSV holds a serial number line, a column header and one row per sample with
    /// degrees to four decimals, written with invariant formatting and overwriting any file of that
    /// name.
    /// </summary>
    private void StopLogging(bool discard = false)
    {
        var fileName = currentRecordingFileName;
        if (discard || string.IsNullOrWhiteSpace(fileName) || recordedSamples.Count == 0)
        {
            recordedSamples.Clear();
            currentRecordingFileName = null;
            return;
        }

        try
        {
            Directory.CreateDirectory(LocalCsvDirectory);
            using var writer = new StreamWriter(Path.Combine(LocalCsvDirectory, fileName), false);
            writer.WriteLine("Serial Number," + currentRecordingSerialNumber);
            writer.WriteLine("Timestamp,Position_deg,Counts");
            foreach (var sample in recordedSamples)
            {
                writer.WriteLine(FormattableString.Invariant($"{sample.TimestampText},{sample.Degrees:F4},{sample.Counts}"));
            }
        }
        catch
        {
            // Clearing the name on a failed write makes FinalizeNewRecordingAsync skip selecting a
            // file that does not exist.
            currentRecordingFileName = null;
        }
        finally
        {
            recordedSamples.Clear();
        }
    }

    /// <summary>
    /// Ignores other clients and, while operational mode is on, the regular position samples, which
    /// would otherwise duplicate its stream.
    /// </summary>
    private async void OnPositionDataRecordUpdated(object? sender, PairRecord<PositionDataRecord> value)
    {
        if (value.Id != ClientID || operationalModeOn || value.Data == null)
        {
            return;
        }

        // Raised on the poll timer's pool thread; the chart's list is edited on the renderer's thread.
        await InvokeAsync(() => AddLiveSampleAsync(value.Data.CurrentTime, value.Data.Value, value.Data.Counts));
    }

    /// <summary>
    /// Only in live mode: it buffers the sample when recording and addToRecording is set, shifts
    /// the window by one and bumps the version. While recording, redraws are limited to one per
    /// RecordingChartRefreshIntervalMs; skipped samples still enter the data and show with the next
    /// redraw. Idle samples redraw every time.
    /// </summary>
    private async Task AddLiveSampleAsync(DateTime time, double score, int counts, bool addToRecording = true)
    {
        if (SelectedChartOption != "")
        {
            return;
        }

        var timestamp = time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        var lineColor = isRecordingActive ? LiveRecordingColor : LiveIdleColor;

        if (isRecordingActive && addToRecording)
        {
            // Batches buffer every sample themselves and pass false here, so only their last
            // sample reaches the chart.
            recordedSamples.Add((timestamp, score, counts));
        }

        if (ChartData.Count > 0)
        {
            ChartData.RemoveAt(0);
        }

        ChartData.Add(new ChartPoint(0, score, counts, _isShowCountsEnabled, lineColor, timestamp, time));
        chartDataVersion++;

        if (isRecordingActive)
        {
            var now = DateTime.UtcNow;
            if ((now - lastChartRefreshUtc).TotalMilliseconds < RecordingChartRefreshIntervalMs)
            {
                return;
            }

            lastChartRefreshUtc = now;
        }

        await RefreshChartAsync();
    }

    /// <summary>
    /// Runs on a pool thread, so the re-render goes through InvokeAsync.
    /// </summary>
    private async void OnRecordingBlinkTimerElapsed(object? source, System.Timers.ElapsedEventArgs e)
    {
        recordingOnId = recordingOnId == RecordingOnId ? RecordingOffId : RecordingOnId;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Disabled while recording, while a start or stop is pending and while the histogram is shown.
    /// </summary>
    private bool OperationalModeSwitchDisabled => isRecordingActive || operationalModeSwitching || _isShowHistogramEnabled;

    /// <summary>
    /// A blank client or a failed query hides the switch; the answer is applied with a re-render
    /// because the call runs without being awaited.
    /// </summary>
    private async Task ReadOperationalModeAvailable()
    {
        if (string.IsNullOrWhiteSpace(ClientID))
        {
            operationalModeAvailable = false;
            return;
        }

        try
        {
            operationalModeAvailable = await OperationalModeClient.IsAvailableAsync(ClientID);
        }
        catch (Exception ex)
        {
            operationalModeAvailable = false;
            logger.Warn($"{ClientID}: Read operational mode availability failed: {ex.Message}");
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// When the switch is disabled, re-rendering resets it to the current operationalModeOn instead
    /// of acting on the toggle.
    /// </summary>
    private async Task OnOperationalModeSwitchChanged(ChangeEventArgs<bool> args)
    {
        if (OperationalModeSwitchDisabled)
        {
            await InvokeAsync(StateHasChanged);
            return;
        }

        if (args.Checked)
        {
            await StartOperationalMode();
        }
        else
        {
            await StopOperationalMode();
        }
    }

    /// <summary>
    /// operationalModeOn is set before the start call so the markup shows Connecting... during it;
    /// a failed or throwing start turns it back off with a status text. On success the watchdog is
    /// stopped, the change is broadcast and a new polling loop starts with its own token.
    /// </summary>
    private async Task StartOperationalMode()
    {
        if (string.IsNullOrWhiteSpace(ClientID))
        {
            return;
        }

        operationalModeOn = true;
        operationalModeSwitching = true;
        operationalModeStatus = null;
        await InvokeAsync(StateHasChanged);

        var started = false;
        try
        {
            started = await OperationalModeClient.StartAsync(ClientID);
        }
        catch (Exception ex)
        {
            logger.Warn($"{ClientID}: Operational mode start failed: {ex.Message}");
        }

        operationalModeSwitching = false;
        if (!started)
        {
            operationalModeOn = false;
            operationalModeStatus = "Could not be started.";
            await InvokeAsync(StateHasChanged);
            return;
        }

        EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool> { Id = ClientID, Data = false });
        EventNotification.NotifyOn_OperationalModeChanged(new PairRecord<bool> { Id = ClientID, Data = true });

        operationalModePollingCts = new CancellationTokenSource();
        _ = PollOperationalModeData(operationalModePollingCts.Token);
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The polling loop is cancelled first so no read runs during the stop. A false result and an
    /// exception each leave their own status text, and the toast is cleared either way. The change
    /// is broadcast before the watchdog is restarted.
    /// </summary>
    private async Task StopOperationalMode()
    {
        operationalModePollingCts?.Cancel();
        operationalModePollingCts?.Dispose();
        operationalModePollingCts = null;
        operationalModeOn = false;

        if (string.IsNullOrWhiteSpace(ClientID))
        {
            return;
        }

        operationalModeSwitching = true;
        operationalModeStatus = null;
        ToastNotification.ToastMsg = ToastNotification.GetReturnToNcpToastData();
        await InvokeAsync(StateHasChanged);

        try
        {
            if (!await OperationalModeClient.StopAsync(ClientID))
            {
                operationalModeStatus = "The encoder did not return to NCP mode.";
            }
        }
        catch (Exception ex)
        {
            operationalModeStatus = "Could not be stopped.";
            logger.Warn($"{ClientID}: Operational mode stop failed: {ex.Message}");
        }
        finally
        {
            ToastNotification.ClearAllOpenedToast(true);
        }

        EventNotification.NotifyOn_OperationalModeChanged(new PairRecord<bool> { Id = ClientID, Data = false });
        EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool> { Id = ClientID, Data = true });
        operationalModeSwitching = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Loops until cancelled. While recording with a batch size above 1 it reads batches back to
    /// back with no delay; otherwise it reads single samples every OperationalModePollIntervalMs
    /// and after a failed read. The page re-renders only when the status text changed.
    /// </summary>
    private async Task PollOperationalModeData(CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                var previousStatus = operationalModeStatus;
                var readFailed = false;

                try
                {
                    if (isRecordingActive && operationalModeBatchSize > 1)
                    {
                        var batch = await OperationalModeClient.ReadBatchAsync(ClientID, operationalModeBatchSize);
                        if (batch != null)
                        {
                            // One invalid sample in the batch is enough to show the CRC message;
                            // the invalid samples themselves are skipped when recorded.
                            operationalModeStatus = batch.Valid.All(valid => valid) ? null : "Wrong CRC.";
                            await AddOperationalModeBatchAsync(batch, DateTime.Now);
                        }
                    }
                    else
                    {
                        var data = await OperationalModeClient.ReadAsync(ClientID);
                        if (data != null)
                        {
                            operationalModeStatus = data.Valid ? null : "Wrong CRC.";
                            // Single samples are broadcast rather than added here, and
                            // OnOperationalModeDataUpdated picks them up for this client.
                            EventNotification.NotifyOn_OperationalModeDataUpdated(new PairRecord<OperationalModeDataDto>
                            {
                                Id = ClientID,
                                Data = data
                            });
                        }
                    }
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    readFailed = true;
                    operationalModeStatus = "Failed to obtain data.";
                    logger.Warn($"{ClientID}: Operational mode read failed: {ex.Message}");
                }

                if (operationalModeStatus != previousStatus)
                {
                    await InvokeAsync(StateHasChanged);
                }

                if (!isRecordingActive || readFailed)
                {
                    await Task.Delay(OperationalModePollIntervalMs, token);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Handles only valid samples for this client while operational mode is on. The counts become
    /// degrees at the current resolution and are stored in ManagerPositionAndCount, so
    /// GetCurrentPosition and the transition points see the streamed value.
    /// </summary>
    private async void OnOperationalModeDataUpdated(object? sender, PairRecord<OperationalModeDataDto> value)
    {
        if (!operationalModeOn || value.Id != ClientID || value.Data == null || !value.Data.Valid)
        {
            return;
        }

        try
        {
            var counts = (int)value.Data.Counts;
            var position = Utilities.ConvertCountsToPosition(counts, resolution, PositionUnit.Degree);
            ManagerPositionAndCount.Dic[ClientID] = new PositionAndCountModel
            {
                Id = ClientID,
                Counts = counts,
                Position = position
            };
            await AddLiveSampleAsync(DateTime.Now, position, counts);
        }
        catch (Exception ex)
        {
            logger.Warn($"{ClientID}: Operational mode position failed: {ex.Message}");
        }
    }

    /// <summary>
    /// Only while recording in live mode. Sample times are rebuilt backwards from the receive time
    /// at the batch's interval: 100 samples at 1000 us received at T start at T - 99 ms. If that
    /// would overlap the previous batch, the batch instead starts one interval after its last slot.
    /// </summary>
    private async Task AddOperationalModeBatchAsync(OperationalModeBatchDto batch, DateTime receivedTime)
    {
        var sampleCount = Math.Min(batch.Counts.Length, batch.Valid.Length);
        if (!isRecordingActive || sampleCount == 0 || SelectedChartOption != "")
        {
            return;
        }

        var sampleInterval = TimeSpan.FromTicks(batch.SampleIntervalUs * TimeSpan.TicksPerMicrosecond);
        var firstSampleTime = receivedTime - sampleInterval * (sampleCount - 1);
        if (lastBatchSampleTime != DateTime.MinValue && firstSampleTime <= lastBatchSampleTime)
        {
            firstSampleTime = lastBatchSampleTime + sampleInterval;
        }

        var lastCounts = -1;
        var lastPosition = 0d;
        for (var index = 0; index < sampleCount; index++)
        {
            // Invalid samples are skipped but keep their time slots, so the following valid
            // samples keep their spacing.
            if (!batch.Valid[index])
            {
                continue;
            }

            var sampleTime = firstSampleTime + sampleInterval * index;
            lastCounts = (int)batch.Counts[index];
            lastPosition = Utilities.ConvertCountsToPosition(lastCounts, resolution, PositionUnit.Degree);
            recordedSamples.Add((sampleTime.ToString(BATCH_SAMPLE_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture), lastPosition, lastCounts));
        }

        // Set from the last slot even when that sample was invalid, so the next batch starts after
        // it.
        lastBatchSampleTime = firstSampleTime + sampleInterval * (sampleCount - 1);
        // lastCounts stays -1 when every sample was invalid, in which case neither the stored
        // position nor the chart changes.
        if (lastCounts < 0)
        {
            return;
        }

        ManagerPositionAndCount.Dic[ClientID] = new PositionAndCountModel
        {
            Id = ClientID,
            Counts = lastCounts,
            Position = lastPosition
        };
        await AddLiveSampleAsync(lastBatchSampleTime, lastPosition, lastCounts, false);
    }

    /// <summary>
    /// Reacts only to an off broadcast for this client while this page believes operational mode is
    /// on and is not switching itself; the page's own stop clears operationalModeOn before
    /// broadcasting, so it is ignored here.
    /// </summary>
    private async void OnOperationalModeChanged(object? sender, PairRecord<bool> value)
    {
        if (value.Id != ClientID || value.Data || !operationalModeOn || operationalModeSwitching)
        {
            return;
        }

        operationalModePollingCts?.Cancel();
        operationalModePollingCts?.Dispose();
        operationalModePollingCts = null;
        operationalModeOn = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The stop sequence for a page being disposed: it stops polling and the encoder mode and
    /// restores the watchdog, but changes no page state and does not re-render.
    /// </summary>
    private async Task StopOperationalModeOnDispose()
    {
        operationalModePollingCts?.Cancel();
        operationalModePollingCts?.Dispose();
        operationalModePollingCts = null;
        ToastNotification.ToastMsg = ToastNotification.GetReturnToNcpToastData();

        try
        {
            await OperationalModeClient.StopAsync(ClientID);
        }
        catch (Exception ex)
        {
            logger.Warn($"{ClientID}: Operational mode stop failed: {ex.Message}");
        }
        finally
        {
            ToastNotification.ClearAllOpenedToast(true);
        }

        EventNotification.NotifyOn_OperationalModeChanged(new PairRecord<bool> { Id = ClientID, Data = false });
        EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool> { Id = ClientID, Data = true });
    }

    /// <summary>
    /// StopLogging receives isRecordingActive as discard, so a recording still running is dropped
    /// rather than written. Timers are stopped, events removed and operational mode stopped without
    /// waiting; operationalModeOn is cleared first so late handlers ignore new samples.
    /// </summary>
    public void Dispose()
    {
        StopLogging(isRecordingActive);
        recordingBlinkingTimer?.Stop();
        recordingBlinkingTimer?.Dispose();
        positionPollTimer?.Stop();
        positionPollTimer?.Dispose();

        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            EventNotification.NotifyOn_DisableChartActions(new PairRecord<bool>
            {
                Id = ClientID,
                Data = false
            });
        }

        EventNotification.PositionDataRecordUpdated -= OnPositionDataRecordUpdated;
        EventNotification.OperationalModeChanged -= OnOperationalModeChanged;
        EventNotification.OperationalModeDataUpdated -= OnOperationalModeDataUpdated;

        if (operationalModeOn)
        {
            operationalModeOn = false;
            _ = StopOperationalModeOnDispose();
        }
    }

    /// <summary>
    /// The configuration is loaded again before saving so other settings keep their stored values;
    /// failures leave only the in-memory switch changed.
    /// </summary>
    private async Task SaveThreeSigmaPreferenceAsync(bool value)
    {
        try
        {
            var config = await ConfigService.LoadAsync();
            config.IsThreeSigmaEnabled = value ? 1 : 0;
            await ConfigService.SaveAsync(config);
        }
        catch
        {
        }
    }

    private async Task SaveAutoScalePreferenceAsync(bool value)
    {
        try
        {
            var config = await ConfigService.LoadAsync();
            config.PositionRecordingAutoScale = value ? 1 : 0;
            await ConfigService.SaveAsync(config);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Recordings live in a Position_Logs folder under the configured output folder.
    /// </summary>
    private string ResolveLocalCsvDirectory()
    {
        var configuredPath = ConfigService.Load().OutputFolder;
        return Path.Combine(configuredPath, "Position_Logs");
    }

    /// <summary>
    /// Lists only this encoder's recordings, by the Position_&lt;serial&gt;_ prefix, newest first
    /// by the time in the name, then by write time and name. It returns file names, not paths, and
    /// an empty list when the folder is missing or listing fails.
    /// </summary>
    private async Task<List<string>> LoadChartOptionsAsync()
    {
        if (string.IsNullOrWhiteSpace(LocalCsvDirectory) || !Directory.Exists(LocalCsvDirectory))
        {
            return [];
        }

        try
        {
            var filePrefix = "Position_" + GetEncoderSerialNumber() + "_";
            var csvFiles = Directory.GetFiles(LocalCsvDirectory, "Position_*.csv", SearchOption.TopDirectoryOnly)
                .Select(path => new FileInfo(path))
                .Where(file => file.Exists && file.Name.StartsWith(filePrefix, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(file => GetChartOptionTimestamp(file.Name))
                .ThenByDescending(file => file.LastWriteTimeUtc)
                .ThenByDescending(file => file.Name, StringComparer.OrdinalIgnoreCase)
                .Select(file => file.Name)
                .ToList();

            return await Task.FromResult(csvFiles);
        }
        catch
        {
            return [];
        }
    }

    /// <summary>
    /// The zoom is reset before the new data arrives, since the old window belongs to the other
    /// recording.
    /// </summary>
    private async Task UpdateSelectedChartDataAsync(string chartOption)
    {
        ResetTimeZoom();
        ChartData = await BuildChartDataAsync(chartOption);
        await RefreshChartAsync();
    }

    /// <summary>
    /// New ChartPoints are built from the cached rows on every call, so the current counts or
    /// degrees choice applies. Rows without counts get them derived from degrees, and unparsable
    /// timestamps become DateTime.MinValue, which DurationCalculation checks for.
    /// </summary>
    private async Task<List<ChartPoint>> BuildChartDataAsync(string chartOption)
    {
        if (string.IsNullOrWhiteSpace(chartOption))
        {
            return [];
        }

        if (!LogFiles.TryGetValue(chartOption, out var logPoints))
        {
            logPoints = await LoadCsvLogFileAsync(chartOption);
            LogFiles[chartOption] = logPoints;
        }

        return logPoints.Select(point =>
        {
            return new ChartPoint(
                point.XValue,
                point.Score,
                point.Counts ?? DegreesToCounts(point.Score),
                _isShowCountsEnabled,
                GetPointColor(point.XValue, point.Score),
                point.Timestamp,
                TryParseTimestamp(point.Timestamp, out var parsedTime) ? parsedTime : DateTime.MinValue);
        }).ToList();
    }

    /// <summary>
    /// Rounds to the nearest count: 90 degrees at resolution 26 gives 0.25 x 67,108,864 =
    /// 16,777,216.
    /// </summary>
    private int DegreesToCounts(double degrees)
    {
        return (int)Math.Round(degrees / 360 * CountsPerTurn);
    }

    private async Task<List<LogPoint>> LoadCsvLogFileAsync(string chartOption)
    {
        if (string.IsNullOrWhiteSpace(LocalCsvDirectory))
        {
            return [];
        }

        // Only the file-name part of the option is used, so the file is always looked up directly
        // in LocalCsvDirectory.
        var logPath = Path.Combine(LocalCsvDirectory, Path.GetFileName(chartOption));
        if (!File.Exists(logPath))
        {
            return [];
        }

        var csvContent = await File.ReadAllTextAsync(logPath);
        return ParseCsvLogFile(csvContent);
    }

    private static bool IsOperationalModeRecording(string chartOption) => RecordingTool_Source.IsOperationalModeRecording(chartOption);
    private static string GetRecordingName(string chartOption) => RecordingTool_Source.GetRecordingName(chartOption);

    /// <summary>
    /// Reads the last two underscore parts of the recording name as date and time; names that do
    /// not parse get DateTime.MinValue and sort after all dated ones.
    /// </summary>
    private static DateTime GetChartOptionTimestamp(string chartOption)
    {
        if (string.IsNullOrWhiteSpace(chartOption))
        {
            return DateTime.MinValue;
        }

        var recordingName = GetRecordingName(chartOption);
        var parts = recordingName.Split('_');
        if (parts.Length < 3)
        {
            return DateTime.MinValue;
        }

        var datePart = parts[^2];
        var timePart = parts[^1];
        if (!DateTime.TryParseExact(
                datePart + " " + timePart,
                "yyyy-MM-dd HH-mm-ss",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var dateTime))
        {
            return DateTime.MinValue;
        }

        return dateTime;
    }

    private sealed class LogPoint
    {
        public LogPoint(double xValue, double score, int? counts, string timestamp)
        {
            XValue = xValue;
            Score = score;
            Counts = counts;
            Timestamp = timestamp;
        }

        public double XValue { get; set; }
        public double Score { get; set; }
        public int? Counts { get; set; }
        public string Timestamp { get; set; }
    }

    /// <summary>
    /// Keeps lines whose second field parses as a number, which drops the serial number line by its
    /// first field and the column header because its second field is text. XValue is the 1-based
    /// position among the kept rows, and a missing or unparsable third field leaves counts null.
    /// </summary>
    private static List<LogPoint> ParseCsvLogFile(string csvContent)
    {
        var lines = csvContent
            .Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        var logPoints = new List<LogPoint>(lines.Length);
        for (var lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            var parts = lines[lineIndex].Split(',', StringSplitOptions.TrimEntries);
            if (parts.Length < 2 || string.IsNullOrWhiteSpace(parts[0]) ||
                parts[0].Equals(SerialNumberHeader, StringComparison.OrdinalIgnoreCase) ||
                !double.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var score))
            {
                continue;
            }

            int? counts = null;
            if (parts.Length > 2 && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedCounts))
            {
                counts = parsedCounts;
            }

            logPoints.Add(new LogPoint(
                logPoints.Count + 1,
                score,
                counts,
                parts[0]));
        }

        return logPoints;
    }

    /// <summary>
    /// The PDF data arrives later in HandleExportComplete, which saves the file and clears the
    /// pending flag; here the flag is cleared only when the export call throws.
    /// </summary>
    private async Task SaveChartToPdf()
    {
        if (ChartRef is null || _isPdfExportPending)
        {
            return;
        }

        try
        {
            _isPdfExportPending = true;

            await ChartRef.ExportAsync(
                ExportType.PDF,
                "TalranorTestChart",
                PdfPageOrientation.Landscape,
                false,
                true);
        }
        catch (Exception ex)
        {
            _isPdfExportPending = false;
            logger.Error(ex, $"{ClientID} - exporting the chart to PDF failed");
            await ShowToastAsync("Error", "Saving the chart to PDF failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Strips a data URL prefix up to the first comma before decoding, then writes the PDF under
    /// PDF_Files in the output folder with the recording's serial number and the current time in
    /// its name. Every exit clears the pending flag.
    /// </summary>
    private async void HandleExportComplete(ExportEventArgs args)
    {
        try
        {
            var base64 = args.Base64;
            if (string.IsNullOrWhiteSpace(base64))
            {
                throw new InvalidOperationException("Syncfusion returned an empty PDF export.");
            }

            if (base64.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            {
                var commaIndex = base64.IndexOf(',');
                if (commaIndex >= 0)
                {
                    base64 = base64[(commaIndex + 1)..];
                }
            }

            var configuredPath = ConfigService.Load().OutputFolder;
            var pdfDirectory = Path.Combine(configuredPath, "PDF_Files");
            Directory.CreateDirectory(pdfDirectory);

            var fileName = $"NES_Position_{GetRecordingSerialNumber(SelectedChartOption)}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";
            var pdfPath = Path.Combine(pdfDirectory, fileName);

            await File.WriteAllBytesAsync(pdfPath, Convert.FromBase64String(base64));
            await ShowToastAsync("PDF Saved", $"The chart was saved to {pdfPath}.");
        }
        catch (Exception ex)
        {
            logger.Error(ex, $"{ClientID} - downloading the exported chart PDF failed");
            await ShowToastAsync("Error", $"Saving the chart to PDF failed: {ex.Message}");
        }
        finally
        {
            _isPdfExportPending = false;
        }
    }

    private async Task PrintChart()
    {
        if (ChartRef is not null)
        {
            await ChartRef.PrintAsync();
        }
    }

    /// <summary>
    /// Needs a saved recording, since live mode has no CSV path. The CSV is converted to an .xlsx
    /// beside it, which is then opened in Excel; any failure during conversion or launch shows one
    /// error toast.
    /// </summary>
    private async Task OpenInExcel()
    {
        if (string.IsNullOrWhiteSpace(SelectedCsvPath))
        {
            await ShowToastAsync("Error", "No source CSV file is available.");
            return;
        }

        var excelPath = Utilities.GetExcelPath();
        if (string.IsNullOrWhiteSpace(excelPath))
        {
            await ShowToastAsync("Error", "Microsoft Excel was not found on this computer.");
            return;
        }

        try
        {
            var xlsxPath = Path.ChangeExtension(SelectedCsvPath, ".xlsx");
            Utilities.ConvertCsvToXlsx(SelectedCsvPath, xlsxPath);
            var arguments = Utilities.AddQuotesIfRequiredToFileName(xlsxPath);
            Utilities.RunCommand(excelPath, arguments);
        }
        catch
        {
            await ShowToastAsync("Error", "The selected CSV file could not be opened in Excel.");
        }
    }

    private async Task ShowToastAsync(string title, string content)
    {
        // Titles Error and Save Cancelled get the danger style; every other title gets the success
        // style.
        var isError = title.Equals("Error", StringComparison.OrdinalIgnoreCase) ||
                      title.Equals("Save Cancelled", StringComparison.OrdinalIgnoreCase);

        ToastNotification.ToastMsg = new ToastData
        {
            Title = title,
            Content = content,
            CssClass = isError ? "e-toast-danger" : "e-toast-success",
            Icon = isError ? "e-error toast-icons" : "e-success toast-icons",
            TimeOut = 3000
        };
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Re-renders first so the chart receives the new parameters, then asks the chart itself to
    /// redraw.
    /// </summary>
    private async Task RefreshChartAsync()
    {
        await InvokeAsync(StateHasChanged);
        if (ChartRef is not null)
        {
            await ChartRef.RefreshAsync(false);
        }
    }

    private static string GetPointColor(double xValue, double score)
    {
        // Returns red only for a point with a score of 50..60 and an x value of 70..80; every
        // other point gets the recording colour.
        return score >= 50 && score <= 60 && xValue >= 70 && xValue <= 80
            ? "red"
            : LiveRecordingColor;
    }

    private string GetSelectedCsvPath()
    {
        if (string.IsNullOrWhiteSpace(SelectedChartOption))
        {
            return null;
        }

        var fileName = Path.GetFileName(SelectedChartOption);
        if (string.IsNullOrWhiteSpace(fileName))
        {
            return null;
        }

        return Path.Combine(LocalCsvDirectory, fileName);
    }

    /// <summary>
    /// Prefers the real time difference between first and last point when both parse and are
    /// ordered; otherwise it reads the XValue difference as seconds, so a file with unparsed times
    /// and 3600 rows shows 00:59:59.
    /// </summary>
    private string DurationCalculation()
    {
        if (ChartData.Count == 0)
        {
            return "00:00:00";
        }

        var first = ChartData[0];
        var last = ChartData[^1];

        if (first.TimeValue != DateTime.MinValue && last.TimeValue != DateTime.MinValue && last.TimeValue >= first.TimeValue)
        {
            return FormatDuration(last.TimeValue - first.TimeValue);
        }

        var seconds = Math.Max(0, last.XValue - first.XValue);
        return FormatDuration(TimeSpan.FromSeconds(seconds));
    }

    /// <summary>
    /// Hours come from TotalHours, so 26 hours 5 minutes shows as 26:05:00 instead of wrapping at a
    /// day.
    /// </summary>
    private static string FormatDuration(TimeSpan duration) => $"{(int)duration.TotalHours:00}:{duration.Minutes:00}:{duration.Seconds:00}";

    /// <summary>
    /// Four fractional digits come from batch samples, three from live samples; the last form
    /// accepts whole seconds.
    /// </summary>
    private static readonly string[] RowTimestampFormats =
    [
        "yyyy-MM-dd HH:mm:ss.ffff",
        "yyyy-MM-dd HH:mm:ss.fff",
        "yyyy-MM-dd HH:mm:ss"
    ];

    private static bool TryParseTimestamp(string timestamp, out DateTime value)
    {
        return DateTime.TryParseExact(
            timestamp,
            RowTimestampFormats,
            CultureInfo.InvariantCulture,
            DateTimeStyles.None,
            out value);
    }

    /// <summary>
    /// An empty option titles the live preview, null or whitespace the page itself; a parsable date
    /// and time in the name gives a readable title, with a note for operational-mode recordings.
    /// </summary>
    private static string FormatChartTitle(string selectedChartOption)
    {
        if (selectedChartOption == "")
        {
            return "New Recording";
        }

        if (string.IsNullOrWhiteSpace(selectedChartOption))
        {
            return "Recording Tool";
        }

        var recordingName = GetRecordingName(selectedChartOption);
        var parts = recordingName.Split('_');
        if (parts.Length < 3)
        {
            return recordingName;
        }
        var datePart = parts[^2];
        var timePart = parts[^1];

        if (DateTime.TryParseExact(
                datePart + " " + timePart,
                "yyyy-MM-dd HH-mm-ss",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var parsedDate))
        {
            var operationalModeSuffix = IsOperationalModeRecording(selectedChartOption)
                ? " (Operational Mode)"
                : "";
            return $"Position recorded on {parsedDate:MM/dd/yyyy} at {parsedDate:HH:mm:ss}{operationalModeSuffix}";
        }

        return recordingName;
    }

    private void HandleAxisLabelRender(AxisLabelRenderEventArgs args)
    {
        // Only the fixed scale hides labels
        if (_isAutoScaleEnabled)
        {
            return;
        }

        // The bounds tolerate the range limits being stepped over on floating-point values
        var epsilon = FullTurn * 1e-6;
        // Ticks outside the fixed range are left as the chart rendered them.
        if (args.Value < YAxisFixedMinimum - epsilon || args.Value > YAxisFixedMaximum + epsilon)
        {
            return;
        }

        // Within the range, only multiples of FullTurn / 6 between 0 and FullTurn keep a label:
        // with degrees, ticks every 10 show labels only at 0, 60 and so on up to 360.
        var tickRatio = args.Value / YAxisLabelStep;
        if (args.Value < YAxisLabelMinimum - epsilon || args.Value > YAxisLabelMaximum + epsilon || Math.Abs(tickRatio - Math.Round(tickRatio)) > 1e-6)
        {
            args.Text = string.Empty;
            args.Cancel = true;
        }
    }

    private async Task HighlightMinValue()
    {
        // These handlers only flip the flags passed to the statistics strip and re-render.
        IsMinValueHighlighted = true;
        await InvokeAsync(StateHasChanged);
    }

    private async Task ClearMinValueHighlight()
    {
        IsMinValueHighlighted = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task HighlightMaxValue()
    {
        IsMaxValueHighlighted = true;
        await InvokeAsync(StateHasChanged);
    }

    private async Task ClearMaxValueHighlight()
    {
        IsMaxValueHighlighted = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Holds a sample in both units; Score is the value charted, highlighted and used for
    /// statistics and the histogram, and ShowIn switches it between counts and degrees without
    /// losing either.
    /// </summary>
    private sealed class ChartPoint
    {
        public ChartPoint(
            double xValue,
            double degrees,
            int counts,
            bool showCounts,
            string pointColor,
            string timestamp,
            DateTime timeValue)
        {
            XValue = xValue;
            Degrees = degrees;
            Counts = counts;
            ShowIn(showCounts);
            PointColor = pointColor;
            Timestamp = timestamp;
            TimeValue = timeValue;
        }

        public double XValue { get; set; }
        public double Degrees { get; }
        public int Counts { get; }
        public double Score { get; private set; }
        public string PointColor { get; set; }
        public string Timestamp { get; set; }
        public DateTime TimeValue { get; set; }

        public void ShowIn(bool showCounts)
        {
            Score = showCounts ? Counts : Degrees;
        }
    }
}
