/*
 * Drives a two-stage manual encoder calibration against ManualCalibrationClient, keyed by
 * ClientID. The first stage samples sine and cosine offsets per channel and draws them as circle
 * charts. The second stage, which runs only when the encoder offers it, is a CAA/MAA angle-error
 * calibration. Click handlers call the client, store the returned status DTOs in fields and start
 * a single background poll loop; that loop refreshes the same fields every 200 ms until the active
 * phase leaves Sampling. The render tree is built by hand from these fields alone, so every
 * visible change comes from updating state and re-rendering. Stage changes, the started flag and
 * the presence of saveable offsets are reported to the host through ProgressChanged, and disposal
 * cancels polling and then calls CancelAsync on the client.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NLog;
using Shared.Dtos;
using Shared.Enums;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;

namespace Frontend.Web.Components.Pages.Calibration
{
    /// <summary>
    /// All calibration state lives in private fields that both the click handlers and the
    /// background poll loop read and write. IAsyncDisposable lets teardown await the cancel call
    /// before the final watchdog notification is sent.
    /// </summary>
    public class ManualCalibration : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Used only for the NotifyOn_RunWatchDog calls: Data false on initialisation and Data true
        /// on disposal, both with ClientID as the Id.
        /// </summary>
        [Inject] private EventNotification EventNotification { get; set; } = default!;
        /// <summary>
        /// Every server call goes through this client and takes ClientID. The status DTOs it
        /// returns replace the offsets and caa fields wholesale rather than being merged into them.
        /// </summary>
        [Inject] private ManualCalibrationClient ManualCalibrationClient { get; set; } = default!;

        /// <summary>
        /// Identifies the encoder for every call. When it is null or whitespace, LoadInfoAsync
        /// stops before any request, and the page renders the not-available note.
        /// </summary>
        [Parameter] public string? ClientID { get; set; }

        /// <summary>
        /// Poll period of the background status loop, so progress refreshes about five times a
        /// second. The first refresh comes one period after StartPolling, not at once.
        /// </summary>
        private const int PollIntervalMs = 200;

        /// <summary>
        /// Only failures are logged, each prefixed with ClientID so entries from several encoders
        /// can be told apart.
        /// </summary>
        private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stages run Offsets then Caa when the encoder offers CAA, or Offsets straight to Done
        /// otherwise. Done leads back to Offsets only through Start again, which reloads everything
        /// from the server.
        /// </summary>
        public enum Stage
        {
            Offsets,
            Caa,
            Done,
        }

        // --- State ---------------------------------------------------------
        private ManualCalibrationInfoDto? info;
        /// <summary>
        /// True until the current LoadInfoAsync finishes. While it is set, the page shows only the
        /// reading note and the Start again button is disabled.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Shown only while info is null, because the render prefers info.Message over this text.
        /// </summary>
        private string? loadError;
        /// <summary>
        /// Changed only by the apply, discard and reload handlers. The poll loop reads it to decide
        /// which status to fetch.
        /// </summary>
        private Stage stage = Stage.Offsets;
        /// <summary>
        /// Reported to the host. It is set from the loaded offsets phase, where anything but Idle
        /// counts, and set again once the user starts sampling.
        /// </summary>
        private bool started;
        /// <summary>
        /// The OffsetsCalculated value last sent to the host, so ReportOffsetsCalculatedAsync can
        /// skip reports that would only repeat it.
        /// </summary>
        private bool reportedOffsetsCalculated;

        // Stage 1 --------------------------------------------------------
        private ManualCalibrationOffsetsStatusDto? offsets;
        /// <summary>
        /// Starts at the smallest dropdown option. It is replaced by the encoder's default once a
        /// supported encoder is loaded.
        /// </summary>
        private int samplesPerChannel = 125;

        // Stage 2 --------------------------------------------------------
        private ManualCalibrationCaaMode caaMode = ManualCalibrationCaaMode.FullRotation;
        /// <summary>
        /// 3 matches the lowest value that both the points input and the start call accept.
        /// </summary>
        private int caaPoints = 3;
        /// <summary>
        /// Sector width in degrees for LimitedSection. OnSectorChanged keeps it within 1 to 360,
        /// and it is sent with every CAA start whatever the mode.
        /// </summary>
        private double caaSector = 45;
        /// <summary>
        /// Last CAA status from the server. While it is null, before Start, the configuration stays
        /// unlocked and all after-values read N/A.
        /// </summary>
        private ManualCalibrationCaaStatusDto? caa;
        /// <summary>
        /// Set for the duration of a start, continue or stop CAA call. It disables the process
        /// buttons and stops the poll loop from overwriting the status that call returns.
        /// </summary>
        private bool caaBusy;

        // Shared ---------------------------------------------------------
        private bool busy;
        /// <summary>
        /// When not null, shown below the results as an error or info box depending on
        /// resultFailed. It is cleared at the start of each action and on stage changes.
        /// </summary>
        private string? resultMessage;
        private bool resultFailed;
        /// <summary>
        /// Text shown by the Done stage, set by whichever action finished the calibration.
        /// </summary>
        private string doneText = "";

        /// <summary>
        /// Non-null exactly while a poll loop is running. StartPolling uses it to keep a single
        /// loop, and the loop clears and disposes it when it ends.
        /// </summary>
        private CancellationTokenSource? pollCts;

        // --- Progress notification ------------------------------------------
        // Reports the current stage and whether something was already calculated to the parent.

        /// <param name="OffsetsCalculated">True once the offsets were calculated, i.e. something
        /// can actually be saved.</param>
        /// <param name="Started">True once any calibration stage was started, i.e. the user is not at a blank
        /// start page any more.</param>
        public sealed record Progress(Stage Stage, bool Supported, bool CaaStageAvailable,
            bool Started, bool OffsetsCalculated);

        /// <summary>
        /// Invoked after every load, on every stage change, when sampling starts, and whenever
        /// OffsetsCalculated differs from the value last reported.
        /// </summary>
        [Parameter] public EventCallback<Progress> ProgressChanged { get; set; }

        /// <summary>
        /// Offsets count as calculated once the server phase reaches Review, Applying or Completed.
        /// A null status, Idle or Sampling gives false.
        /// </summary>
        private bool OffsetsCalculated => offsets?.Phase is ManualCalibrationPhase.Calculated
            or ManualCalibrationPhase.Applying or ManualCalibrationPhase.Applied;

        /// <summary>
        /// Drives the disabled state of the samples dropdown and of the Start and Stop buttons, and
        /// keeps the poll loop running during stage 1.
        /// </summary>
        private bool offsetsSampling => offsets?.Phase == ManualCalibrationPhase.Sampling;

        /// <summary>
        /// While CAA sampling or applying runs, the range, sector and points inputs and the Start
        /// button are disabled. A null status leaves them enabled.
        /// </summary>
        private bool CaaConfigLocked => caa?.Phase is ManualCalibrationPhase.Sampling
            or ManualCalibrationPhase.Applying;

        /// <summary>
        /// Only channels the encoder marks as sampled get a chart. Unsampled channels still get
        /// greyed rows in the results table.
        /// </summary>
        private IEnumerable<ManualCalibrationChannelDto> SampledChannels =>
            info?.Channels.Where(c => c.Sampled) ?? Enumerable.Empty<ManualCalibrationChannelDto>();

        /// <summary>
        /// Matches a channel from the encoder info to its entry in the last offsets status. It
        /// returns null when there is no status yet or the channel is absent, which the table shows
        /// as N/A.
        /// </summary>
        private ManualCalibrationOffsetsChannelDto? OffsetsChannel(ChannelType channel)
        {
            return offsets?.Channels.FirstOrDefault(c => c.Channel == channel);
        }

        // The displayed axis range of a channel's Lissajous: its maximum radius plus a margin per channel,
        // so the outermost circle always fits.
        private static double ChartAxisRadius(ManualCalibrationChannelDto channel)
        {
            // Negative maxima are mirrored so the axis range is always positive. A zero maximum
            // falls back to 500 mV below.
            var radius = Math.Abs(channel.MaxRadiusMv);
            var offset = channel.Channel switch
            {
                ChannelType.Fine => 100.0,
                ChannelType.Medium => 200.0,
                _ => 300.0,
            };

            // Signal1 with a 500 mV maximum gets 600. Signal2 with no maximum gets 500 + 200 =
            // 700, and any other channel with an 800 mV maximum gets 1100.
            return (radius > 0 ? radius : 500) + offset;
        }

        // The same colour as in the Signal Verification chart's legend.
        private static string ChannelColor(ChannelType channel) => channel switch
        {
            ChannelType.Fine => "#d7df23",
            ChannelType.Medium => "#029993",
            _ => "#174450",
        };

        // --- SVG geometry, as in the Signal Verification chart ---------------

        private const double ChartPlotSize = 270;
        /// <summary>
        /// Margins in SVG units around the square plot: room for the left tick labels, a small top
        /// and right gap, and room for the bottom tick labels.
        /// </summary>
        private const double ChartLeft = 44, ChartTop = 12, ChartRight = 12, ChartBottom = 26;
        /// <summary>
        /// The total chart size is 44 + 270 + 12 = 326 wide and 12 + 270 + 26 = 308 high, and both
        /// values feed the viewBox.
        /// </summary>
        private const double ChartWidth = ChartLeft + ChartPlotSize + ChartRight;
        private const double ChartHeight = ChartTop + ChartPlotSize + ChartBottom;

        /// <summary>
        /// Maps a millivolt value in [-radius, radius] linearly onto the plot's x range. With
        /// radius 600, -600 gives 44.0, 0 gives 179.0 and 600 gives 314.0.
        /// </summary>
        private static string ChartX(double mv, double radius)
        {
            return F(ChartLeft + ((mv + radius) / (2 * radius)) * ChartPlotSize);
        }

        /// <summary>
        /// Same mapping with the axis flipped, because SVG y grows downwards. With radius 600, 600
        /// gives 12.0 at the top, 0 gives 147.0 and -600 gives 282.0.
        /// </summary>
        private static string ChartY(double mv, double radius)
        {
            return F(ChartTop + ((radius - mv) / (2 * radius)) * ChartPlotSize);
        }

        /// <summary>
        /// Builds a closed circle as a path. From the centre it steps left by r, then draws two
        /// half-circle arcs of radius r (large-arc flag 1, sweep 0) across +2r and back. For r 100
        /// at (179.0, 147.0) it starts "M 179.0 147.0 m -100.0 0 a 100.0 100.0 0 1 0 200.0 0".
        /// </summary>
        private static string AnnulusRing(string cx, string cy, double r)
        {
            return $"M {cx} {cy} m {F(-r)} 0 a {F(r)} {F(r)} 0 1 0 {F(2 * r)} 0 a {F(r)} {F(r)} 0 1 0 {F(-2 * r)} 0 Z";
        }

        /// <summary>
        /// Formats to one decimal in the invariant culture, so SVG coordinates always use a dot as
        /// the separator whatever the server culture.
        /// </summary>
        private static string F(double value) => value.ToString("F1", CultureInfo.InvariantCulture);

        // The offsets-sampling channel shown in the progress label and the progress bar: the lowest-index
        // channel that still has samples to sample, or the last finished one.
        private ManualCalibrationOffsetsChannelDto? CurrentSamplingStatus
        {
            get
            {
                // Channels with Required 0 are left out. Signal1 at 125/125 and Signal2 at 40/125
                // give Signal2; when both are full, the last one is kept so the bar stays at 100
                // %. With no status the result is null.
                var sampled = offsets?.Channels.Where(c => c.Required > 0).ToList()
                              ?? new List<ManualCalibrationOffsetsChannelDto>();
                return sampled.FirstOrDefault(c => c.Collected < c.Required) ?? sampled.LastOrDefault();
            }
        }

        private ChannelType? CurrentSamplingChannel
        {
            get
            {
                var channel = CurrentSamplingStatus;
                // Without any offsets status, the title names the first sampled channel, so a
                // channel is shown before sampling starts.
                return channel != null ? channel.Channel : SampledChannels.FirstOrDefault()?.Channel;
            }
        }

        /// <summary>
        /// The right-hand bound under the bar. Before sampling it shows the dropdown's selection
        /// instead of the server's target.
        /// </summary>
        private int CurrentChannelRequired =>
            CurrentSamplingStatus is { Required: > 0 } channel ? channel.Required : samplesPerChannel;

        /// <summary>
        /// Collected over Required for the current channel, clamped to 0–100. For example, 40 of
        /// 125 gives 32 %, and no status gives 0.
        /// </summary>
        private double OffsetsProgressPercent =>
            CurrentSamplingStatus is { Required: > 0 } channel
                ? Math.Clamp(100.0 * channel.Collected / channel.Required, 0, 100)
                : 0;

        // Keeps the "number of points" and the recommended value in step with the selected range.
        private int RecommendedCaaPoints => info == null ? 3
            : caaMode == ManualCalibrationCaaMode.LimitedSection
                ? Math.Max(3, (int)Math.Ceiling(info.RecommendedCaaPoints * caaSector / 360.0))
                : info.RecommendedCaaPoints;

        // --- Rendering -------------------------------------------------------
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site. The style block uses 385–394, after every
            // stage's range, so the diff can match elements across renders whichever branch was
            // taken.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "manual-calibration");
            // Only one of the loading note, the unavailable note and the three stage views is
            // rendered. The stage builders rely on info being non-null and supported, which these
            // checks guarantee.
            if (loading)
            {
                builder.AddMarkupContent(2, "<p class=\"mc-note\">Reading the encoder...</p>");
            }
            else if (info == null || !info.Supported)
            {
                builder.OpenElement(3, "p");
                builder.AddAttribute(4, "class", "mc-note");
                // The encoder's own message wins over the local load error. The generic text
                // covers a blank ClientID, where neither exists.
                builder.AddContent(5, info?.Message ?? loadError ?? "Manual calibration is not available.");
                builder.CloseElement();
            }
            else if (stage == Stage.Offsets)
            {
                BuildOffsetsStage(builder);
            }
            else if (stage == Stage.Caa)
            {
                BuildCaaStage(builder);
            }
            else
            {
                BuildDoneStage(builder);
            }
            builder.CloseElement();

            // The style block is always emitted, even while loading. It is assembled by placing
            // UIApparence values between constant fragments: each fragment ends just after a CSS
            // property name, and the next one begins with the semicolon that closes that
            // declaration.
            builder.OpenElement(385, "style");
            builder.AddMarkupContent(386, StyleHead);
            // Completes the progress fill's background-color that ends StyleHead.
            builder.AddContent(387, UIApparence.DallerelProgressBar_BackgroundColor);
            builder.AddMarkupContent(388, StyleProgressAndInputs);
            // Completes the radio accent-color that ends StyleProgressAndInputs.
            builder.AddContent(389, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(390, StyleButtons);
            // Fills the primary button's background-color. The literal after it opens
            // border-color, which takes the same value.
            builder.AddContent(391, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(392, ";\n        border-color: ");
            builder.AddContent(393, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(394, StyleTail);
            builder.CloseElement();
        }

        private void BuildOffsetsStage(RenderTreeBuilder builder)
        {
            // The left column holds the controls, progress and results, and the right column holds
            // one chart per sampled channel.
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mc-body");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "mc-controls");

            builder.OpenElement(10, "div");
            // The dropdown is greyed and disabled while sampling runs or a save is in progress, so
            // the count cannot change under a running sampling.
            builder.AddAttribute(11, "class", "mc-samples " + (offsetsSampling || busy ? "disabled" : null));
            builder.AddMarkupContent(12, "<label class=\"mc-samples-label\">Samples per channel</label>");
            builder.OpenComponent<SfDropDownList<int, int>>(13);
            builder.AddComponentParameter(14, "DataSource", SampleOptions);
            builder.AddComponentParameter(15, "PopupHeight", "200px");
            builder.AddComponentParameter(16, "Enabled", !offsetsSampling && !busy);
            builder.AddComponentParameter(17, "CssClass", "mc-samples-dropdown");
            builder.AddComponentParameter(18, "Value", samplesPerChannel);
            // ValueChanged and ValueExpression together give the two-way binding that @bind-Value
            // would, writing the choice straight into samplesPerChannel.
            builder.AddComponentParameter(19, "ValueChanged",
                EventCallback.Factory.Create<int>(this, (int value) => { samplesPerChannel = value; }));
            builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<int>>)(() => samplesPerChannel));
            builder.CloseComponent();
            builder.CloseElement();

            // Title, status line, bar and bounds together show progress for one channel at a time:
            // the one CurrentSamplingStatus picks.
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "mc-progress-section");
            builder.OpenElement(24, "h3");
            builder.AddAttribute(25, "class", "mc-section-title");
            builder.AddContent(26, "Sampling Process");
            // Appends " - " and the channel name to the title, or nothing when no channel is
            // known.
            builder.AddContent(27, CurrentSamplingChannel is { } samplingChannel ? $" - {samplingChannel}" : null);
            builder.CloseElement();

            // A rotate warning replaces the server's message text and takes the warning style
            // ahead of the sampling style.
            var rotateWarning = offsets?.RotateWarning == true;
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class",
                "mc-status " + (rotateWarning ? "warning" : offsetsSampling ? "sampling" : null));
            builder.AddContent(31, rotateWarning ? "Continue to rotate the shaft" : offsets?.Message);
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "mc-progress-track");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "mc-progress-fill");
            // The fill width follows OffsetsProgressPercent as a whole percent.
            builder.AddAttribute(37, "style", "width:" + OffsetsProgressPercent.ToString("F0") + "%");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "mc-progress-bounds");
            builder.AddMarkupContent(41, "<span>0</span>");
            builder.OpenElement(42, "span");
            builder.AddContent(43, CurrentChannelRequired);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // In the results table, before values come from the encoder info loaded at start, and
            // after values come from the latest offsets status.
            builder.OpenElement(45, "div");
            builder.AddMarkupContent(46, "<h3 class=\"mc-results-subtitle\">Calculated Offsets [mV]</h3>");
            builder.OpenElement(47, "table");
            builder.AddAttribute(48, "class", "mc-results-table");
            builder.AddMarkupContent(49,
                "<thead><tr><th>Parameter</th><th>Before Calibration</th><th>After Calibration</th></tr></thead>");
            builder.OpenElement(50, "tbody");
            // info is non-null here because BuildRenderTree calls this stage only when info is
            // loaded and supported. Every channel gets a sine row and a cosine row, and rows for
            // unsampled channels are greyed.
            foreach (var channel in info!.Channels)
            {
                var result = OffsetsChannel(channel.Channel);

                builder.OpenElement(51, "tr");
                builder.AddAttribute(52, "class", channel.Sampled ? null : "disabled");
                builder.OpenElement(53, "td");
                builder.AddContent(54, channel.Channel);
                builder.AddContent(55, " sine offset");
                builder.CloseElement();
                builder.OpenElement(57, "td");
                builder.AddContent(58, channel.SineOffsetBeforeMv.ToString("N2"));
                builder.CloseElement();
                builder.OpenElement(60, "td");
                // The after value stays N/A until the status carries a value for that channel.
                builder.AddContent(61, result?.SineOffsetAfterMv?.ToString("N2") ?? "N/A");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(63, "tr");
                builder.AddAttribute(64, "class", channel.Sampled ? null : "disabled");
                builder.OpenElement(65, "td");
                builder.AddContent(66, channel.Channel);
                builder.AddContent(67, " cosine offset");
                builder.CloseElement();
                builder.OpenElement(69, "td");
                builder.AddContent(70, channel.CosineOffsetBeforeMv.ToString("N2"));
                builder.CloseElement();
                builder.OpenElement(72, "td");
                builder.AddContent(73, result?.CosineOffsetAfterMv?.ToString("N2") ?? "N/A");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Errors reported in the server status are shown apart from local result messages.
            if (offsets?.Error != null)
            {
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "mc-error");
                builder.AddContent(76, offsets.Error);
                builder.CloseElement();
            }

            // Local messages, such as a failed start or save, appear below any server error.
            if (resultMessage != null)
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", resultFailed ? "mc-error" : "mc-info");
                builder.AddContent(79, resultMessage);
                builder.CloseElement();
            }

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "mc-buttons");
            // AddButton uses six consecutive sequence numbers, so button call sites are spaced
            // seven apart: 82, 89, 96.
            AddButton(builder, 82, "mc-action-button start", offsetsSampling || busy, OnStartOffsets, "Start");
            // Apply is enabled only once the server reports Review and no save is running. Its
            // label says whether a CAA/MAA stage follows or the page finishes after saving.
            AddButton(builder, 89, "mc-action-button start",
                offsets?.Phase != ManualCalibrationPhase.Calculated || busy, OnApplyOffsets,
                busy ? "Saving data..." : info.CaaStageAvailable ? "CAA / MAA" : "Apply and close");
            // Stop is enabled only while sampling runs.
            AddButton(builder, 96, "mc-action-button stop", !offsetsSampling, OnStopOffsets, "Stop");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "mc-charts");
            foreach (var channel in SampledChannels)
            {
                // The axis radius sets each chart's scale. Radius 600 gives 270 / 1200 = 0.225 SVG
                // units per mV, so a 500 mV maximum draws at 112.5 and a 300 mV minimum at 67.5.
                var radius = ChartAxisRadius(channel);
                var scale = ChartPlotSize / (2 * radius);
                var centerX = ChartX(0, radius);
                var centerY = ChartY(0, radius);
                // Min and max radii are taken as absolute values and scaled like the axes, so the
                // rings share the grid's units.
                var outerRadius = Math.Abs(channel.MaxRadiusMv) * scale;
                var innerRadius = Math.Abs(channel.MinRadiusMv) * scale;
                var color = ChannelColor(channel.Channel);

                builder.OpenElement(105, "div");
                builder.AddAttribute(106, "class", "mc-chart");

                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "mc-chart-y-label");
                builder.AddContent(109, channel.Channel);
                builder.AddContent(110, " Sine [mV]");
                builder.CloseElement();

                builder.OpenElement(112, "svg");
                // The fixed viewBox lets CSS resize the chart while all coordinates stay in the
                // 326 × 308 system.
                builder.AddAttribute(113, "viewBox", "0 0 " + F(ChartWidth) + " " + F(ChartHeight));
                builder.AddAttribute(114, "class", "mc-lissajous");

                builder.OpenElement(115, "path");
                builder.AddAttribute(116, "class", "mc-annulus");
                builder.AddAttribute(117, "fill-rule", "evenodd");
                // Both circles go in one path, and with the evenodd rule the inner disc stays
                // unfilled, so only the band between the limits is shaded.
                builder.AddAttribute(118, "d",
                    AnnulusRing(centerX, centerY, outerRadius) + " " + AnnulusRing(centerX, centerY, innerRadius));
                builder.CloseElement();

                // Five grid positions at -radius, -radius/2, 0, radius/2 and radius, which for
                // radius 600 are -600, -300, 0, 300 and 600. Each gets a vertical and a horizontal
                // dashed line and a label on both axes.
                for (var tick = -2; tick <= 2; tick++)
                {
                    var mv = tick * radius / 2;

                    // Each tick's two grid lines and two labels are grouped in one g element.
                    builder.OpenElement(119, "g");
                    builder.OpenElement(120, "line");
                    builder.AddAttribute(121, "class", "mc-grid");
                    builder.AddAttribute(122, "x1", ChartX(mv, radius));
                    builder.AddAttribute(123, "y1", F(ChartTop));
                    builder.AddAttribute(124, "x2", ChartX(mv, radius));
                    builder.AddAttribute(125, "y2", F(ChartTop + ChartPlotSize));
                    builder.CloseElement();

                    builder.OpenElement(127, "line");
                    builder.AddAttribute(128, "class", "mc-grid");
                    builder.AddAttribute(129, "x1", F(ChartLeft));
                    builder.AddAttribute(130, "y1", ChartY(mv, radius));
                    builder.AddAttribute(131, "x2", F(ChartLeft + ChartPlotSize));
                    builder.AddAttribute(132, "y2", ChartY(mv, radius));
                    builder.CloseElement();

                    builder.OpenElement(134, "text");
                    builder.AddAttribute(135, "class", "mc-tick");
                    builder.AddAttribute(136, "x", ChartX(mv, radius));
                    // X labels sit 16 units below the plot, inside the 26-unit bottom margin.
                    builder.AddAttribute(137, "y", F(ChartTop + ChartPlotSize + 16));
                    builder.AddAttribute(138, "text-anchor", "middle");
                    builder.AddContent(139, mv.ToString("F0"));
                    builder.CloseElement();

                    builder.OpenElement(141, "text");
                    builder.AddAttribute(142, "class", "mc-tick");
                    // Y labels end 6 units left of the plot, right-aligned into the 44-unit left
                    // margin.
                    builder.AddAttribute(143, "x", F(ChartLeft - 6));
                    builder.AddAttribute(144, "y", ChartY(mv, radius));
                    builder.AddAttribute(145, "text-anchor", "end");
                    builder.AddAttribute(146, "dominant-baseline", "middle");
                    builder.AddContent(147, mv.ToString("F0"));
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Solid lines through the zero point, drawn over the dashed grid.
                builder.OpenElement(148, "line");
                builder.AddAttribute(149, "class", "mc-center");
                builder.AddAttribute(150, "x1", F(ChartLeft));
                builder.AddAttribute(151, "y1", centerY);
                builder.AddAttribute(152, "x2", F(ChartLeft + ChartPlotSize));
                builder.AddAttribute(153, "y2", centerY);
                builder.CloseElement();

                builder.OpenElement(155, "line");
                builder.AddAttribute(156, "class", "mc-center");
                builder.AddAttribute(157, "x1", centerX);
                builder.AddAttribute(158, "y1", F(ChartTop));
                builder.AddAttribute(159, "x2", centerX);
                builder.AddAttribute(160, "y2", F(ChartTop + ChartPlotSize));
                builder.CloseElement();

                // Black axis lines along the bottom and left edges of the plot.
                builder.OpenElement(162, "line");
                builder.AddAttribute(163, "class", "mc-axis-line");
                builder.AddAttribute(164, "x1", F(ChartLeft));
                builder.AddAttribute(165, "y1", F(ChartTop + ChartPlotSize));
                builder.AddAttribute(166, "x2", F(ChartLeft + ChartPlotSize));
                builder.AddAttribute(167, "y2", F(ChartTop + ChartPlotSize));
                builder.CloseElement();

                builder.OpenElement(169, "line");
                builder.AddAttribute(170, "class", "mc-axis-line");
                builder.AddAttribute(171, "x1", F(ChartLeft));
                builder.AddAttribute(172, "y1", F(ChartTop));
                builder.AddAttribute(173, "x2", F(ChartLeft));
                builder.AddAttribute(174, "y2", F(ChartTop + ChartPlotSize));
                builder.CloseElement();

                // Outlines of the outer and inner limit circles, drawn on top of the shaded band.
                builder.OpenElement(176, "circle");
                builder.AddAttribute(177, "class", "mc-limit");
                builder.AddAttribute(178, "cx", centerX);
                builder.AddAttribute(179, "cy", centerY);
                builder.AddAttribute(180, "r", F(outerRadius));
                builder.CloseElement();

                builder.OpenElement(182, "circle");
                builder.AddAttribute(183, "class", "mc-limit");
                builder.AddAttribute(184, "cx", centerX);
                builder.AddAttribute(185, "cy", centerY);
                builder.AddAttribute(186, "r", F(innerRadius));
                builder.CloseElement();

                // Sampled points plot cosine on x and sine on y in the channel's legend colour. A
                // channel without status shows only the frame.
                var sampled = OffsetsChannel(channel.Channel);
                if (sampled != null)
                {
                    foreach (var point in sampled.Points)
                    {
                        builder.OpenElement(187, "circle");
                        builder.AddAttribute(188, "cx", ChartX(point.Cos, radius));
                        builder.AddAttribute(189, "cy", ChartY(point.Sin, radius));
                        builder.AddAttribute(190, "r", "3");
                        builder.AddAttribute(191, "fill", color);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();

                builder.OpenElement(193, "div");
                builder.AddAttribute(194, "class", "mc-chart-x-label");
                builder.AddContent(195, channel.Channel);
                builder.AddContent(196, " Cosine [mV]");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildCaaStage(RenderTreeBuilder builder)
        {
            // Uses the same two-column body as stage 1, holding the range and point settings, the
            // process controls and the results.
            builder.OpenElement(197, "div");
            builder.AddAttribute(198, "class", "mc-body");
            builder.OpenElement(199, "div");
            builder.AddAttribute(200, "class", "mc-controls");

            builder.OpenElement(201, "div");
            // The whole configuration group greys out, and each input is disabled, while CAA
            // sampling or applying runs.
            builder.AddAttribute(202, "class", "mc-group " + (CaaConfigLocked ? "disabled" : null));
            builder.AddMarkupContent(203, "<div class=\"mc-group-title\">Measurement range</div>");

            builder.OpenElement(204, "label");
            builder.AddAttribute(205, "class", "mc-radio");
            builder.OpenElement(206, "input");
            builder.AddAttribute(207, "type", "radio");
            builder.AddAttribute(208, "name", "mc-range");
            builder.AddAttribute(209, "checked", caaMode == ManualCalibrationCaaMode.FullRotation);
            builder.AddAttribute(210, "disabled", CaaConfigLocked);
            // Each radio calls OnCaaModeChanged, which also resets the point count to the
            // recommendation for the new mode.
            builder.AddAttribute(211, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                () => OnCaaModeChanged(ManualCalibrationCaaMode.FullRotation)));
            builder.CloseElement();
            builder.AddContent(212, "Full mechanical rotation");
            builder.CloseElement();

            builder.OpenElement(214, "label");
            builder.AddAttribute(215, "class", "mc-radio");
            builder.OpenElement(216, "input");
            builder.AddAttribute(217, "type", "radio");
            builder.AddAttribute(218, "name", "mc-range");
            builder.AddAttribute(219, "checked", caaMode == ManualCalibrationCaaMode.LimitedSection);
            builder.AddAttribute(220, "disabled", CaaConfigLocked);
            builder.AddAttribute(221, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                () => OnCaaModeChanged(ManualCalibrationCaaMode.LimitedSection)));
            builder.CloseElement();
            builder.AddContent(222, "Limited section [degrees]");
            // The sector input is enabled only when Limited section is selected. Its min and max
            // mirror the 1–360 clamp in OnSectorChanged.
            builder.OpenElement(223, "input");
            builder.AddAttribute(224, "type", "number");
            builder.AddAttribute(225, "class", "mc-input mc-number");
            builder.AddAttribute(226, "min", "1");
            builder.AddAttribute(227, "max", "360");
            builder.AddAttribute(228, "value", (object)caaSector);
            builder.AddAttribute(229, "disabled",
                CaaConfigLocked || caaMode != ManualCalibrationCaaMode.LimitedSection);
            builder.AddAttribute(230, "onchange",
                EventCallback.Factory.Create<ChangeEventArgs>(this, OnSectorChanged));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(232, "label");
            builder.AddAttribute(233, "class", "mc-radio");
            builder.OpenElement(234, "input");
            builder.AddAttribute(235, "type", "radio");
            builder.AddAttribute(236, "name", "mc-range");
            builder.AddAttribute(237, "checked", caaMode == ManualCalibrationCaaMode.Free);
            builder.AddAttribute(238, "disabled", CaaConfigLocked);
            builder.AddAttribute(239, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                () => OnCaaModeChanged(ManualCalibrationCaaMode.Free)));
            builder.CloseElement();
            builder.AddContent(240, "Free sampling mode");
            builder.CloseElement();
            builder.CloseElement();

            // Free sampling has no fixed point count, so the points row and, further down, the
            // next-position line are hidden.
            if (caaMode != ManualCalibrationCaaMode.Free)
            {
                builder.OpenElement(241, "div");
                builder.AddAttribute(242, "class", "mc-row");
                builder.AddMarkupContent(243, "<label class=\"mc-label\">Total number of points</label>");
                builder.OpenElement(244, "input");
                builder.AddAttribute(245, "type", "number");
                builder.AddAttribute(246, "class", "mc-input mc-number");
                builder.AddAttribute(247, "min", "3");
                builder.AddAttribute(248, "max", "9999");
                builder.AddAttribute(249, "disabled", CaaConfigLocked);
                // A hand-written bind: the value is formatted and parsed in the invariant culture,
                // and SetUpdatesAttributeName tells the renderer the browser changes value itself.
                // Typed numbers are not range-checked here; the clamp to 3–9999 happens at Start.
                builder.AddAttribute(250, "value", BindConverter.FormatValue(caaPoints, CultureInfo.InvariantCulture));
                builder.AddAttribute(251, "onchange", EventCallback.Factory.CreateBinder(this,
                    (int value) => { caaPoints = value; }, caaPoints, CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.OpenElement(253, "span");
                builder.AddAttribute(254, "class", "mc-hint");
                builder.AddContent(255, "Recommended: ");
                // The hint follows RecommendedCaaPoints, so it changes with the mode and the
                // sector.
                builder.AddContent(256, RecommendedCaaPoints);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(257, "div");
            builder.AddAttribute(258, "class", "mc-buttons");
            // Start stays disabled while sampling or applying runs, or while a save is in
            // progress.
            AddButton(builder, 259, "mc-button primary", CaaConfigLocked || busy, OnStartCaa, "Start calibration");
            builder.CloseElement();

            var shaftMessage = caa?.ShaftMovementMessage;
            builder.OpenElement(266, "div");
            builder.AddAttribute(267, "class", "mc-group");
            builder.AddMarkupContent(268, "<div class=\"mc-group-title\">Shaft movement status</div>");
            builder.OpenElement(269, "div");
            // A message starting with "Shaft movement detected" is highlighted as a warning. With
            // no message, the default text reports no movement.
            builder.AddAttribute(270, "class",
                "mc-status " + (shaftMessage?.StartsWith("Shaft movement detected") == true ? "warning" : null));
            builder.AddContent(271, shaftMessage ?? "No shaft movement was detected during sampling.");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(273, "div");
            // The process group greys out unless the server reports Sampling. Continue and Stop
            // still take their enabled state from the server flags and caaBusy.
            builder.AddAttribute(274, "class",
                "mc-group " + (caa?.Phase != ManualCalibrationPhase.Sampling ? "disabled" : null));
            builder.AddMarkupContent(275, "<div class=\"mc-group-title\">Calibration process control</div>");
            builder.OpenElement(276, "div");
            builder.AddAttribute(277, "class", "mc-buttons");
            // Continue is enabled only when the server allows it and no CAA call is running.
            AddButton(builder, 278, "mc-button primary", caa?.ContinueEnabled != true || caaBusy, OnContinueCaa,
                "Continue");
            AddButton(builder, 285, "mc-button", caa?.StopEnabled != true || caaBusy, OnStopCaa, "Stop sampling");
            builder.CloseElement();

            builder.OpenElement(292, "div");
            builder.AddAttribute(293, "class", "mc-line");
            // With a fixed count this reads, for example, "Sampled 4/12". Before any status
            // exists, the total falls back to the local caaPoints.
            builder.AddContent(294, caaMode != ManualCalibrationCaaMode.Free
                ? $"Sampled {caa?.Sampled ?? 0}/{caa?.Total ?? caaPoints}"
                : $"Sampled {caa?.Sampled ?? 0} points");
            builder.CloseElement();

            builder.OpenElement(296, "div");
            builder.AddAttribute(297, "class", "mc-line");
            builder.AddContent(298, "Current incremental position: ");
            builder.OpenElement(299, "strong");
            builder.AddContent(300, (caa?.IncrementalPositionDeg ?? 0).ToString("N2"));
            builder.CloseElement();
            builder.AddContent(301, " degrees.");
            builder.CloseElement();

            if (caaMode != ManualCalibrationCaaMode.Free)
            {
                builder.OpenElement(302, "div");
                builder.AddAttribute(303, "class", "mc-line");
                builder.AddContent(304, "Next sample position: ");
                builder.OpenElement(305, "strong");
                // caa is non-null in the second branch, because a null caa makes the IsNullOrEmpty
                // check true.
                builder.AddContent(306, string.IsNullOrEmpty(caa?.NextPositionText) ? "-" : caa!.NextPositionText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // When the server reports the slip limit, a confirmation box offers OK, which
            // continues sampling, and Cancel, which stops with abort set.
            if (caa?.SlipLimitReached == true)
            {
                builder.OpenElement(307, "div");
                builder.AddAttribute(308, "class", "mc-confirm");
                builder.AddMarkupContent(309, "<div class=\"mc-confirm-title\">Shaft movement detected!</div>");
                builder.AddMarkupContent(310,
                    "<div>Shaft movement detected for 10 times in a row. Press OK to try again. Press Cancel to stop the calibration.</div>");
                builder.OpenElement(311, "div");
                builder.AddAttribute(312, "class", "mc-buttons");
                // Both dialog buttons are disabled only while a CAA call runs, independent of the
                // server's Continue flag.
                AddButton(builder, 313, "mc-button primary", caaBusy, OnContinueCaa, "OK");
                AddButton(builder, 320, "mc-button", caaBusy, OnAbortCaa, "Cancel");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(326, "div");
            builder.AddAttribute(327, "class", "mc-group");
            builder.AddMarkupContent(328, "<div class=\"mc-group-title\">Results [electrical degrees]</div>");
            builder.OpenElement(329, "table");
            builder.AddAttribute(330, "class", "mc-table");
            builder.AddMarkupContent(331,
                "<thead><tr><th></th><th>Before calibration</th><th>After calibration</th></tr></thead>");
            builder.OpenElement(332, "tbody");
            builder.OpenElement(333, "tr");
            builder.AddMarkupContent(334, "<td>CAA</td>");
            builder.OpenElement(335, "td");
            // The before value comes from the info loaded at start. The after value stays N/A
            // until the server status provides it.
            builder.AddContent(336, info!.CaaBeforeDeg.ToString("N2"));
            builder.CloseElement();
            builder.OpenElement(338, "td");
            builder.AddContent(339, caa?.CaaAfterDeg?.ToString("N2") ?? "N/A");
            builder.CloseElement();
            builder.CloseElement();
            // The MAA row appears only for ThreeSpeed encoders.
            if (info.ThreeSpeed)
            {
                builder.OpenElement(340, "tr");
                builder.AddMarkupContent(341, "<td>MAA</td>");
                builder.OpenElement(342, "td");
                builder.AddContent(343, info.MaaBeforeDeg?.ToString("N2") ?? "N/A");
                builder.CloseElement();
                builder.OpenElement(345, "td");
                builder.AddContent(346, caa?.MaaAfterDeg?.ToString("N2") ?? "N/A");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (caa?.Error != null)
            {
                builder.OpenElement(347, "div");
                builder.AddAttribute(348, "class", "mc-error");
                builder.AddContent(349, caa.Error);
                builder.CloseElement();
            }

            if (resultMessage != null)
            {
                builder.OpenElement(350, "div");
                builder.AddAttribute(351, "class", resultFailed ? "mc-error" : "mc-info");
                builder.AddContent(352, resultMessage);
                builder.CloseElement();
            }

            builder.OpenElement(353, "div");
            builder.AddAttribute(354, "class", "mc-buttons");
            // Apply is enabled only in Review and not while saving. Discard is blocked while
            // saving or while sampling runs.
            AddButton(builder, 355, "mc-button primary mc-apply",
                caa?.Phase != ManualCalibrationPhase.Calculated || busy, OnApplyCaa,
                busy ? "Saving data..." : "Apply and close");
            AddButton(builder, 362, "mc-button", busy || caa?.Phase == ManualCalibrationPhase.Sampling,
                OnDiscardCaa, "Discard");
            builder.CloseElement();

            builder.OpenElement(369, "div");
            builder.AddAttribute(370, "class", "mc-footer");
            // Shows the server's latest message, or the start prompt before any status exists.
            builder.AddContent(371, caa?.Message ?? "Press Start to begin.");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The final view: only the completion text and a way back to stage 1.
        /// </summary>
        private void BuildDoneStage(RenderTreeBuilder builder)
        {
            builder.OpenElement(372, "div");
            builder.AddAttribute(373, "class", "mc-done");
            builder.OpenElement(374, "p");
            builder.AddAttribute(375, "class", "mc-done-text");
            builder.AddContent(376, doneText);
            builder.CloseElement();
            // Start again is disabled only while a reload runs.
            AddButton(builder, 378, "mc-button primary", loading, OnStartAgain, "Start again");
            builder.CloseElement();
        }

        /// <summary>
        /// Adds an SfButton using sequence through sequence + 5: one number for the component and
        /// five for its parameters and text. The next call site must therefore start at least six
        /// higher.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, bool disabled,
            Func<Task> onClick, string text)
        {
            builder.OpenComponent<SfButton>(sequence);
            builder.AddComponentParameter(sequence + 1, "CssClass", cssClass);
            builder.AddComponentParameter(sequence + 2, "Disabled", disabled);
            // The handler is wrapped in an EventCallback bound to this component, so Blazor
            // re-renders the page once the returned task completes.
            builder.AddComponentParameter(sequence + 3, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(sequence + 4, "ChildContent",
                (RenderFragment)(content => content.AddContent(sequence + 5, text)));
            builder.CloseComponent();
        }

        // --- Lifecycle -------------------------------------------------------
        protected override async Task OnInitializedAsync()
        {
            // Sends Data false for this ClientID before the first load, and DisposeAsync sends
            // Data true. A null ClientID is sent as an empty Id.
            EventNotification.NotifyOn_RunWatchDog(new() { Id = ClientID ?? "", Data = false });
            await LoadInfoAsync();
        }

        /// <summary>
        /// Called on the first load and by Start again; it is the only path that returns the page
        /// to stage 1.
        /// </summary>
        private async Task LoadInfoAsync()
        {
            // Clears the loaded info, both statuses, the result message, the stage and the started
            // flag before anything is fetched.
            loading = true;
            loadError = null;
            info = null;
            offsets = null;
            caa = null;
            resultMessage = null;
            stage = Stage.Offsets;
            started = false;

            // Without a client there is nothing to read. The page shows the not-available note,
            // and no progress is reported.
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                loading = false;
                return;
            }

            Exception? initException = null;
            try
            {
                // Only a supported encoder sets the defaults and fetches the offsets status, so an
                // unsupported one keeps offsets null.
                info = await ManualCalibrationClient.GetInfoAsync(ClientID);
                if (info?.Supported == true)
                {
                    // Replaces earlier user choices with the encoder's defaults on every load,
                    // including Start again.
                    samplesPerChannel = info.DefaultSamplesPerChannel;
                    caaPoints = info.RecommendedCaaPoints;

                    offsets = await ManualCalibrationClient.GetOffsetsStatusAsync(ClientID);
                    // Remember whether any stage was already started.
                    started = offsets != null && offsets.Phase != ManualCalibrationPhase.Idle;
                }
            }
            catch (Exception ex)
            {
                // The exception is kept and handled after the finally block, so loading is already
                // cleared when the error is logged.
                initException = ex;
            }
            finally
            {
                loading = false;
            }

            if (initException != null)
            {
                loadError = "The encoder could not be read. Please reconnect the encoder and try again.";
                logger.Warn($"{ClientID}: Manual calibration info failed: {initException.Message}");
            }

            // Reported on every path except the blank-ClientID return, failures included, so the
            // host learns whether the encoder is supported.
            await ReportProgressAsync();
        }

        /// <summary>
        /// Sends the whole current state, not just the part that changed.
        /// </summary>
        private Task ReportProgressAsync()
        {
            // Records what was sent, so the change check in ReportOffsetsCalculatedAsync compares
            // against the last report whoever triggered it.
            reportedOffsetsCalculated = OffsetsCalculated;
            // Before info is loaded, Supported is reported as false and CaaStageAvailable as true.
            return ProgressChanged.InvokeAsync(new Progress(stage, info?.Supported == true,
                info?.CaaStageAvailable ?? true, started, OffsetsCalculated));
        }

        /// <summary>
        /// The poll loop calls this on every stage-1 tick, so it sends nothing unless the value
        /// differs from the last report.
        /// </summary>
        private Task ReportOffsetsCalculatedAsync()
        {
            // The parent needs to refresh when a calibration action changes whether there is anything to save.
            return OffsetsCalculated == reportedOffsetsCalculated ? Task.CompletedTask : ReportProgressAsync();
        }

        // --- Stage 1: offsets ----------------------------------------------
        private async Task OnStartOffsets()
        {
            resultMessage = null;

            try
            {
                // The server can refuse the start. Then nothing changes, and no message is shown.
                var accepted = await ManualCalibrationClient.StartOffsetsAsync(ClientID, samplesPerChannel);
                if (accepted)
                {
                    // The status is fetched before polling starts, so offsetsSampling is already
                    // true when the loop first checks it. Otherwise the loop would end on its
                    // first tick.
                    offsets = await ManualCalibrationClient.GetOffsetsStatusAsync(ClientID);
                    StartPolling();
                    started = true;
                    await ReportProgressAsync();
                }
            }
            catch (Exception ex)
            {
                // Covers failures of both the start call and the status fetch after it.
                ShowResult(false, "The sampling could not be started.");
                logger.Warn($"{ClientID}: Manual calibration start offsets failed: {ex.Message}");
            }
        }

        private async Task OnStopOffsets()
        {
            try
            {
                // One fresh status after stopping shows the server's phase. The poll loop ends on
                // its next tick once that phase is no longer Sampling.
                await ManualCalibrationClient.StopOffsetsAsync(ClientID);
                offsets = await ManualCalibrationClient.GetOffsetsStatusAsync(ClientID);
                // If the new phase changes OffsetsCalculated, the host is told.
                await ReportOffsetsCalculatedAsync();
            }
            catch (Exception ex)
            {
                logger.Warn($"{ClientID}: Manual calibration stop offsets failed: {ex.Message}");
            }
        }

        private async Task OnApplyOffsets()
        {
            // RunApplyAsync shows any failure itself, and only a successful save moves on.
            var result = await RunApplyAsync(() => ManualCalibrationClient.ApplyOffsetsAsync(ClientID));
            if (result?.Success != true) return;

            resultMessage = null;
            if (info!.CaaStageAvailable)
            {
                // Clearing caa unlocks the configuration and shows N/A results for a fresh CAA
                // run.
                stage = Stage.Caa;
                caa = null;
            }
            else
            {
                stage = Stage.Done;
                doneText = "Manual calibration completed. The offsets were saved to the encoder.";
            }

            await ReportProgressAsync();
        }

        // --- Stage 2: CAA / MAA ---------------------------------------------
        private static readonly int[] SampleOptions = { 125, 250, 500, 1000, 1500, 2000, 2500 };

        private void OnCaaModeChanged(ManualCalibrationCaaMode mode)
        {
            // Switching mode replaces any typed point count with the recommendation. In free
            // sampling the full-rotation recommendation is stored although the input is hidden.
            caaMode = mode;
            caaPoints = RecommendedCaaPoints;
        }

        private void OnSectorChanged(ChangeEventArgs args)
        {
            // Text that does not parse in the invariant culture leaves both the sector and the
            // points unchanged.
            if (double.TryParse(args.Value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var value))
            {
                // Out-of-range input is pulled into 1–360, so 720 becomes 360 and 0 becomes 1. The
                // recommended point count is then recomputed for the new sector.
                caaSector = Math.Clamp(value, 1, 360);
                caaPoints = RecommendedCaaPoints;
            }
        }

        private async Task OnStartCaa()
        {
            resultMessage = null;
            // While caaBusy is set the poll loop skips fetches, so the status returned below
            // cannot be replaced by an older one.
            caaBusy = true;
            try
            {
                // The point count is clamped here to the input's 3–9999 range, since typed values
                // are not. The returned status replaces caa, and the loop keeps running only if it
                // reports Sampling.
                caa = await ManualCalibrationClient.StartCaaAsync(ClientID, caaMode,
                    Math.Clamp(caaPoints, 3, 9999), caaSector);
                StartPolling();
            }
            catch (Exception ex)
            {
                ShowResult(false, "The calibration could not be started.");
                logger.Warn($"{ClientID}: Manual calibration start CAA failed: {ex.Message}");
            }
            finally
            {
                caaBusy = false;
            }
        }

        private async Task OnContinueCaa()
        {
            caaBusy = true;
            try
            {
                // Continue is also the OK answer to the slip warning. Polling is started again in
                // case the earlier loop has ended.
                caa = await ManualCalibrationClient.ContinueCaaAsync(ClientID);
                StartPolling();
            }
            catch (Exception ex)
            {
                logger.Warn($"{ClientID}: Manual calibration continue failed: {ex.Message}");
            }
            finally
            {
                caaBusy = false;
            }
        }

        /// <summary>
        /// Stop sampling and the slip dialog's Cancel share one call that differs only in the abort
        /// flag.
        /// </summary>
        private Task OnStopCaa() => StopCaaAsync(abort: false);
        private Task OnAbortCaa() => StopCaaAsync(abort: true);

        private async Task StopCaaAsync(bool abort)
        {
            caaBusy = true;
            try
            {
                // The returned status replaces caa. Once it is no longer Sampling, the poll loop
                // ends at its next idle tick.
                caa = await ManualCalibrationClient.StopCaaAsync(ClientID, abort);
            }
            catch (Exception ex)
            {
                logger.Warn($"{ClientID}: Manual calibration stop CAA failed: {ex.Message}");
            }
            finally
            {
                caaBusy = false;
            }
        }

        private async Task OnApplyCaa()
        {
            // Follows the same apply pattern as the offsets: a failure is reported by
            // RunApplyAsync and keeps the user in the CAA stage.
            var result = await RunApplyAsync(() => ManualCalibrationClient.ApplyCaaAsync(ClientID));
            if (result?.Success == true)
            {
                resultMessage = null;
                stage = Stage.Done;
                doneText = "Manual calibration completed. The offsets and the CAA/MAA were saved to the encoder.";
                await ReportProgressAsync();
            }
        }

        private async Task OnDiscardCaa()
        {
            // The CAA/MAA results are dropped; the offsets were already saved in stage 1.
            resultMessage = null;
            // No server call is made here; the page only moves to Done and reports the new stage.
            stage = Stage.Done;
            doneText = "Manual calibration stopped. The offsets were saved; the CAA/MAA was not changed.";
            await ReportProgressAsync();
        }

        private async Task OnStartAgain()
        {
            // A full reload, which also resets samplesPerChannel and caaPoints to the encoder
            // defaults.
            await LoadInfoAsync();
        }

        // --- Helpers ---------------------------------------------------------
        private async Task<ManualCalibrationResultDto?> RunApplyAsync(Func<Task<ManualCalibrationResultDto?>> apply)
        {
            // busy disables the save and start controls. Rendering before the await makes the
            // "Saving data..." label appear while the call runs.
            busy = true;
            resultMessage = null;
            StateHasChanged();

            try
            {
                var result = await apply();
                // A null result counts as a failure and gets the fallback text.
                if (result?.Success != true)
                {
                    ShowResult(false, result?.Message ?? "The results could not be saved.");
                }

                return result;
            }
            catch (Exception ex)
            {
                // An exception returns null, which callers treat the same as an unsuccessful
                // result.
                ShowResult(false, "The results could not be saved. Please reconnect the encoder and try again.");
                logger.Warn($"{ClientID}: Manual calibration apply failed: {ex.Message}");
                return null;
            }
            finally
            {
                // busy is cleared on every path, so the buttons come back after a failure.
                busy = false;
            }
        }

        /// <summary>
        /// resultFailed picks the mc-error or the mc-info style; every caller here passes false.
        /// </summary>
        private void ShowResult(bool success, string message)
        {
            resultFailed = !success;
            resultMessage = message;
        }

        private void StartPolling()
        {
            // At most one loop runs at a time. When one is already active the call simply returns,
            // and the running loop serves whichever stage is current.
            if (pollCts != null) return;
            pollCts = new CancellationTokenSource();
            // The loop task is not awaited; its own handlers catch cancellation and status errors.
            _ = PollAsync(pollCts.Token);
        }

        /// <summary>
        /// Runs in the background until the active stage's phase leaves Sampling or the token is
        /// cancelled. It reads and writes the same fields as the click handlers.
        /// </summary>
        private async Task PollAsync(CancellationToken token)
        {
            // Disposed when the loop exits. A cancelled token makes WaitForNextTickAsync throw
            // OperationCanceledException.
            using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(PollIntervalMs));
            try
            {
                // The first fetch happens one period after the loop starts; the click handler's
                // own fetch covers the time before that.
                while (await timer.WaitForNextTickAsync(token))
                {
                    try
                    {
                        // In stage 1, fetching continues while the offsets phase is Sampling, and
                        // the host is told if the saveable state changes.
                        if (stage == Stage.Offsets && offsetsSampling)
                        {
                            offsets = await ManualCalibrationClient.GetOffsetsStatusAsync(ClientID);
                            // Goes through InvokeAsync, so the host callback runs on the
                            // component's dispatcher.
                            await InvokeAsync(ReportOffsetsCalculatedAsync);
                        }
                        else if (stage == Stage.Caa && caa?.Phase == ManualCalibrationPhase.Sampling && !caaBusy)
                        {
                            // In stage 2, fetching happens only while sampling runs and no button
                            // call is active. caaBusy is checked again after the await, so a
                            // status fetched during a continue or stop call does not replace the
                            // result that call stored.
                            var status = await ManualCalibrationClient.GetCaaStatusAsync(ClientID);
                            if (!caaBusy)
                            {
                                caa = status;
                            }
                        }
                        else if (!caaBusy)
                        {
                            // With nothing left to watch, the loop ends. While caaBusy is set it
                            // keeps ticking instead, because the running call may put the CAA back
                            // into Sampling.
                            break;
                        }
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        logger.Warn($"{ClientID}: Manual calibration status failed: {ex.Message}");
                        // Keep polling; the next tick retries.
                    }

                    // Re-renders after every tick, including ticks whose fetch failed.
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelled when leaving the page.
            }

            // Clears the field only if it still holds this loop's source, so a source belonging to
            // another loop is never disposed.
            if (pollCts != null && pollCts.Token == token)
            {
                pollCts.Dispose();
                pollCts = null;
            }

            // A final render shows the last fetched state after polling stops.
            await InvokeAsync(StateHasChanged);
        }

        // --- Teardown ----------------------------------------------------------
        public async ValueTask DisposeAsync()
        {
            // Cancelling ends the poll loop at its next wait, and the loop itself disposes the
            // source.
            pollCts?.Cancel();

            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                try
                {
                    // A failed cancel is only logged, so disposal always completes and still sends
                    // the watchdog notification.
                    await ManualCalibrationClient.CancelAsync(ClientID);
                }
                catch (Exception ex)
                {
                    logger.Warn($"{ClientID}: Manual calibration cancel failed: {ex.Message}");
                }

                // Pairs with the Data false sent in OnInitializedAsync, but is skipped when
                // ClientID is blank.
                EventNotification.NotifyOn_RunWatchDog(new() { Id = ClientID, Data = true });
            }
        }

        // --- Styles ------------------------------------------------------------
        private const string StyleHead = """

            .manual-calibration {
                width: 100%;
                height: 100%;
                font-family: 'Montserrat';
                color: #3f3f3f;
            }

            .mc-note {
                font-size: 15px;
            }

            .mc-body {
                display: flex;
                flex-wrap: wrap;
                gap: 28px;
                align-items: flex-start;
            }

            .mc-controls {
                flex: 0 1 430px;
                display: flex;
                flex-direction: column;
                gap: 14px;
                min-width: 300px;
            }

            .mc-group {
                border: 1px solid #e0e0e0;
                border-radius: 10px;
                padding: 10px 12px;
                display: flex;
                flex-direction: column;
                gap: 8px;
            }

            .mc-group.disabled {
                color: #b0b0b0;
            }

            .mc-group-title {
                font-size: 13px;
                font-weight: 700;
                color: #4a4a4a;
            }

            .mc-group.disabled .mc-group-title {
                color: #b0b0b0;
            }

            .mc-status {
                font-size: 14px;
                padding: 4px 8px;
                border-radius: 6px;
            }

            .mc-status.sampling {
                background-color: #e3f4f3;
            }

            .mc-status.warning {
                background-color: #fff3c4;
                font-weight: 600;
            }

            /* Samples per channel + Sampling Process: as the Signal Verification page (sv-samples / sv-progress-*) */
            .mc-section-title {
                font-size: 14px;
                font-weight: 700;
                color: #4a4a4a;
                margin: 0;
            }

            .mc-samples {
                display: flex;
                flex-direction: column;
                gap: 4px;
            }

            .mc-samples-label {
                font-size: 11px;
                color: #8a8a8a;
                font-family: 'Montserrat';
            }

            .mc-samples.disabled .mc-samples-label {
                color: #b0b0b0;
            }

            .mc-samples-dropdown.e-input-group,
            .mc-samples-dropdown.e-input-group.e-control-wrapper {
                max-width: 110px !important;
                height: 32px !important;
                border-radius: 999px !important;
                border: 1px solid #c5c5c5 !important;
                background-color: #ffffff !important;
                overflow: hidden !important;
                padding: 0 4px 0 12px !important;
                box-shadow: none !important;
            }

            .mc-samples-dropdown.e-input-group::before,
            .mc-samples-dropdown.e-input-group::after {
                display: none !important;
                content: none !important;
                border: none !important;
            }

            .mc-samples-dropdown.e-input-group:not(.e-disabled):hover,
            .mc-samples-dropdown.e-input-group.e-input-focus {
                border-color: #3f3f3f !important;
                box-shadow: none !important;
            }

            .mc-samples-dropdown.e-ddl input.e-input,
            .mc-samples-dropdown .e-input-group input.e-input {
                font-family: 'Montserrat';
            }

            .mc-samples-dropdown.e-popup .e-list-parent {
                padding: 4px !important;
            }

            .mc-samples-dropdown.e-popup .e-list-item {
                border-radius: 999px !important;
                margin: 2px 0 !important;
                font-family: 'Montserrat';
            }

            .mc-progress-section {
                display: flex;
                flex-direction: column;
                gap: 8px;
            }

            .mc-progress-track {
                position: relative;
                width: 100%;
                height: 12px;
                background-color: #e6e6e6;
                border-radius: 999px;
                overflow: hidden;
            }

            .mc-progress-fill {
                height: 100%;
                background-color:
            """;

        /// <summary>
        /// Begins with the semicolon that closes the progress-fill background-color opened at the
        /// end of StyleHead. It ends at the radio accent-color, which the next spliced value
        /// completes.
        /// </summary>
        private const string StyleProgressAndInputs = """
            ;
                border-radius: 999px;
                transition: width 0.3s ease;
            }

            .mc-progress-bounds {
                display: flex;
                justify-content: space-between;
                font-size: 12px;
                color: #5a5a5a;
                margin-top: 2px;
            }

            /* Start / Stop: as the Signal Verification page's sv-action-button */
            .mc-action-button.e-btn,
            .mc-action-button.e-css.e-btn {
                border-radius: 999px;
                min-width: 90px;
                height: 34px;
                font-size: 16px;
                padding: 0 18px;
                display: inline-flex;
                align-items: center;
                justify-content: center;
                text-transform: none;
            }

            .mc-action-button.start.e-btn,
            .mc-action-button.start.e-css.e-btn {
                background-color: #029993;
                border-color: #029993;
                color: #ffffff;
            }

            .mc-action-button.stop.e-btn,
            .mc-action-button.stop.e-css.e-btn {
                background-color: #ffffff;
                border: 1px solid #c5c5c5;
                color: #3f3f3f;
            }

            .mc-action-button.e-btn:not(:disabled):not(.e-disabled):hover,
            .mc-action-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {
                background-color: #E9E9F0 !important;
                color: #171833 !important;
            }

            .mc-action-button.e-btn:disabled,
            .mc-action-button.e-btn.e-disabled,
            .mc-action-button.e-css.e-btn:disabled,
            .mc-action-button.e-css.e-btn.e-disabled {
                background-color: #efefef !important;
                border-color: #d5d5d5 !important;
                color: #9a9a9a !important;
                cursor: not-allowed;
                opacity: 1;
            }

            .mc-row {
                display: flex;
                align-items: center;
                gap: 10px;
                font-size: 14px;
            }

            .mc-label {
                min-width: 150px;
            }

            .mc-input {
                border: 1px solid #c5c5c5;
                border-radius: 6px;
                padding: 3px 6px;
                font-family: 'Montserrat';
                font-size: 14px;
            }

            .mc-number {
                width: 80px;
            }

            .mc-hint {
                font-size: 12px;
                color: #777;
            }

            .mc-radio {
                display: flex;
                align-items: center;
                gap: 8px;
                font-size: 14px;
            }

            .mc-radio input[type="radio"] {
                accent-color:
            """;

        /// <summary>
        /// Closes the radio accent-color, then ends at the primary button's background-color. The
        /// next spliced values and a literal add that colour and a matching border-color.
        /// </summary>
        private const string StyleButtons = """
            ;
            }

            .mc-line {
                font-size: 14px;
            }

            .mc-buttons {
                display: flex;
                flex-wrap: wrap;
                gap: 10px;
                align-items: center;
            }

            .mc-button.e-btn,
            .mc-button.e-css.e-btn {
                border-radius: 999px;
                min-width: 90px;
                height: 34px;
                padding: 0 18px;
                font-size: 14px;
                background-color: #ffffff;
                border: 1px solid #c5c5c5;
                color: #3f3f3f;
                text-transform: none;
            }

            .mc-button.primary.e-btn,
            .mc-button.primary.e-css.e-btn {
                background-color:
            """;

        /// <summary>
        /// Closes the primary button's border-color and holds the remaining rules: button states,
        /// both result tables, the error, info, confirm and footer boxes, and the chart classes the
        /// SVG builder uses.
        /// </summary>
        private const string StyleTail = """
            ;
                color: #ffffff;
            }

            .mc-button.e-btn:not(:disabled):not(.e-disabled):hover,
            .mc-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {
                background-color: #E9E9F0 !important;
                color: #171833 !important;
            }

            .mc-button.e-btn:disabled,
            .mc-button.e-btn.e-disabled,
            .mc-button.e-css.e-btn:disabled,
            .mc-button.e-css.e-btn.e-disabled {
                background-color: #efefef !important;
                border-color: #d5d5d5 !important;
                color: #9a9a9a !important;
                cursor: not-allowed;
            }

            .mc-apply.e-btn {
                height: auto;
                min-height: 40px;
                white-space: normal;
                align-self: flex-start;
            }

            .mc-table {
                width: 100%;
                border-collapse: collapse;
                font-size: 13px;
            }

            .mc-table th,
            .mc-table td {
                text-align: left;
                padding: 4px 6px;
                border-bottom: 1px solid #eeeeee;
            }

            .mc-table th {
                font-weight: 600;
                color: #4a4a4a;
            }

            .mc-table tr.disabled td {
                color: #b0b0b0;
            }

            /* As Calibration.razor results-subtitle / results-table */
            .mc-results-subtitle {
                font-size: 13px;
                font-weight: 700;
                color: #4a4a4a;
                margin: 0 0 8px 0;
            }

            .mc-results-table {
                width: 100%;
                table-layout: fixed;
                border-collapse: collapse;
                background-color: #ffffff;
                border: 1px solid #e0e0e0;
                font-family: "Segoe UI", Tahoma, Geneva, Verdana, sans-serif;
            }

            .mc-results-table th:nth-child(1),
            .mc-results-table td:nth-child(1) {
                width: 40%;
            }

            .mc-results-table th:nth-child(2),
            .mc-results-table td:nth-child(2),
            .mc-results-table th:nth-child(3),
            .mc-results-table td:nth-child(3) {
                width: 30%;
            }

            .mc-results-table th,
            .mc-results-table td {
                text-align: left;
                padding: 12px 16px;
                font-size: 13px;
                border-bottom: 1px solid #e0e0e0;
                overflow: hidden;
                text-overflow: ellipsis;
                white-space: nowrap;
            }

            .mc-results-table thead th {
                background-color: #f5f5f5;
                font-weight: 600;
                color: #4a4a4a;
            }

            .mc-results-table tbody tr:last-child td {
                border-bottom: none;
            }

            .mc-results-table tbody td {
                color: #5a5a5a;
            }

            .mc-results-table tr.disabled td {
                color: #b0b0b0;
            }

            .mc-error {
                font-size: 14px;
                color: #b00020;
                background-color: #fdecee;
                border-radius: 6px;
                padding: 8px 10px;
                white-space: pre-line;
            }

            .mc-info {
                font-size: 14px;
                background-color: #e3f4f3;
                border-radius: 6px;
                padding: 8px 10px;
            }

            .mc-confirm {
                border: 1px solid #f0c36d;
                background-color: #fff8e1;
                border-radius: 10px;
                padding: 10px 12px;
                display: flex;
                flex-direction: column;
                gap: 8px;
                font-size: 14px;
            }

            .mc-confirm-title {
                font-weight: 700;
            }

            .mc-footer {
                font-size: 13px;
                color: #5a5a5a;
                border-top: 1px solid #eeeeee;
                padding-top: 8px;
            }

            .mc-charts {
                flex: 1 1 300px;
                display: flex;
                flex-wrap: wrap;
                gap: 18px;
            }

            /* As the Signal Verification chart: the Sine label turned up on the left, the Cosine label below */
            .mc-chart {
                display: grid;
                grid-template-columns: 16px auto;
                grid-template-rows: auto auto;
                align-items: center;
                justify-items: center;
                background-color: #ffffff;
                border-radius: 25px;
            }

            .mc-chart-y-label {
                grid-column: 1;
                grid-row: 1;
                writing-mode: vertical-rl;
                transform: rotate(180deg);
                font-size: 12px;
                color: #6a6a6a;
                white-space: nowrap;
            }

            .mc-chart-x-label {
                grid-column: 2;
                grid-row: 2;
                font-size: 12px;
                color: #6a6a6a;
            }

            .mc-lissajous {
                grid-column: 2;
                grid-row: 1;
                width: 340px;
                max-width: 100%;
                height: auto;
                font-family: 'Montserrat';
            }

            .mc-annulus {
                fill: #f5f5f5;
                opacity: 0.6;
            }

            .mc-grid {
                stroke: #9a9a9a;
                stroke-width: 1;
                stroke-dasharray: 2 3;
            }

            .mc-center {
                stroke: #9a9a9a;
                stroke-width: 1;
            }

            .mc-axis-line {
                stroke: #000000;
                stroke-width: 1;
            }

            .mc-tick {
                font-size: 11px;
                fill: #686868;
            }

            .mc-limit {
                fill: none;
                stroke: #9a9a9a;
                stroke-width: 1.5;
            }

            .mc-done {
                display: flex;
                flex-direction: column;
                align-items: flex-start;
                gap: 14px;
            }

            .mc-done-text {
                font-size: 16px;
                margin: 0;
            }

            """;
    }
}
