/*
 * Renders a collapsible card for one encoder, chosen by ClientID, with Start and Stop recording
 * buttons, an operational-mode switch and a live line chart of position. Position samples arrive
 * through EventNotification.PositionDataRecordUpdated. Each sample slides a fixed 100-point chart
 * window and, while recording, is appended as a CSV row. The Expand parameter drives the life
 * cycle: expanding schedules a chart rebuild after the next render and checks whether operational
 * mode is available, while collapsing ends any recording, resets the chart and switches
 * operational mode off. Operational mode is started and stopped through OperationalModeClient, and
 * while it is on, a background loop reads data every 100 ms and republishes it through
 * EventNotification. Disposal closes the log, unsubscribes the handlers and, if operational mode
 * is still on, returns the encoder from it without waiting.
 */
using System.Collections.ObjectModel;
using System.Timers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Charts;
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Shared.Dtos;

namespace Frontend.Web.Components.Pages.Position
{
    /// <summary>
    /// The markup is built by hand in BuildRenderTree rather than from a template, so every element
    /// carries a fixed sequence number that the renderer uses to diff consecutive renders.
    /// </summary>
    public class Position_Record : ComponentBase, IDisposable
    {
        [Inject] private OperationalModeClient OperationalModeClient { get; set; }
        [Inject] private ToastNotification ToastNotification { get; set; }
        [Inject] private ConfigService ConfigService { get; set; }
        /// <summary>
        /// Its Dic is read for the last known position of ClientID whenever the chart is seeded or
        /// a transition point is added.
        /// </summary>
        [Inject] private ManagerPositionAndCount ManagerPositionAndCount { get; set; }
        [Inject] private ManagerEncoderInformation ManagerEncoderInformation { get; set; }
        [Inject] private EventNotification EventNotification { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Owned by the parent: the card never flips it itself and only asks for a toggle through
        /// OnToggleRequested.
        /// </summary>
        [Parameter] public bool Expand { get; set; }
        /// <summary>
        /// Invoked with CardTitle, so the parent can tell which card asked to be toggled.
        /// </summary>
        [Parameter] public EventCallback<string> OnToggleRequested { get; set; }

        /// <summary>
        /// Incoming events are kept only when their Id equals this value. When it is blank,
        /// operational mode stays unavailable and no recording or navigation notifications are
        /// raised.
        /// </summary>
        [Parameter] public string ClientID { get; set; } = "";

        [Parameter] public string CardTitle { get; set; } = "Record Position";
        /// <summary>
        /// The up chevron is shown while expanded and the down chevron while collapsed, as chosen
        /// in SetExpandedState.
        /// </summary>
        string closeIcon = "bi bi-chevron-up";
        string openIcon = "bi bi-chevron-down";
        private string expandIcon { get; set; } = "";

        /// <summary>
        /// The grey background marks the collapsed state and the white background the expanded one.
        /// </summary>
        string closeBackgroundColor = "background-color: #E9E9F0;";
        string openBackgroundColor = "background-color: white;";
        private string expandBackgroundColor { get; set; } = "";
        private string expandButtonCss { get; set; } = "e-flat icon-only-btn";
        public string Width { get; set; } = "100%";

        /// <summary>
        /// Captured on every render of the chart component, so it follows the new instance each
        /// time chartSessionKey changes.
        /// </summary>
        private SfChart liveChart;
        /// <summary>
        /// Null until the graph is initialized or the first sample arrives. Once filled it always
        /// holds dataLength points, because every addition removes the oldest point first.
        /// </summary>
        private ObservableCollection<PositionChartPoint> DataPoints;
        private double dataLength = 100;
        /// <summary>
        /// Used as the render key of the SfChart. Incrementing it in ResetChartState makes the
        /// renderer throw away the old chart and build a fresh one instead of reusing it.
        /// </summary>
        private int chartSessionKey = 0;
        /// <summary>
        /// Set when the card becomes expanded and consumed in OnAfterRenderAsync, so the chart is
        /// seeded only after the expanded markup exists.
        /// </summary>
        private bool pendingInitializeGraph = false;

        private bool isRecordingActive = false;            // Whether recording is active
        /// <summary>
        /// The blinking timer switches between the two ids, and the stylesheet gives them a red or
        /// a transparent dot. The result is a one-second on/off cycle while recording.
        /// </summary>
        private string recordingOnId = "StartRecordingButtonOff";
        private bool startButtonDisabled = false;
        /// <summary>
        /// Lets OnParametersSet react only to real changes of Expand and not to every parameter
        /// update from the parent.
        /// </summary>
        private bool previousExpandState = false;
        /// <summary>
        /// Created in OnInitializedAsync with a 500 ms interval. It is only enabled while
        /// recording.
        /// </summary>
        private System.Timers.Timer recordingBlinkingTimer;
        // Recording: grey when idle, black while recording
        private const string NormalLineColor = "#C8C8C8";      // Grey when idle
        private const string RecordingLineColor = "#000000";   // Black while recording

        /// <summary>
        /// Open only between StartLogging and StopLogging. It stays null when the file could not be
        /// created, and sample rows are then silently skipped.
        /// </summary>
        private System.IO.StreamWriter logWriter;
        /// <summary>
        /// Reset to null at the start of every recording and set only after the file and its header
        /// were created, so the summary can report "not saved".
        /// </summary>
        private string logFilePath;

        /// <summary>
        /// Used only to compute the duration shown in the summary toast when Stop is pressed.
        /// </summary>
        private DateTime recordingStartTime;
        /// <summary>
        /// Counts every sample received while recording, whether or not a log file could be
        /// written.
        /// </summary>
        private int recordedSampleCount;

        // The degrees-only notice is shown at most once per application session.
        private static bool degreesOnlyToastShown = false;

        /// <summary>
        /// Filled asynchronously by ReadOperationalModeAvailable each time the card expands. The
        /// switch is not rendered while this is false.
        /// </summary>
        private bool operationalModeAvailable = false;
        // Operational-mode data is read at a fixed 10 Hz (100 ms) rate.
        private const int OperationalModePollIntervalMs = 100;
        /// <summary>
        /// Set to true before the start request is sent and to false before the stop request.
        /// During switching, this tells the status text whether to say "Connecting..." or
        /// "Disconnecting...".
        /// </summary>
        private bool operationalModeOn = false;
        /// <summary>
        /// True while a start or stop request is in progress. It disables the switch and also makes
        /// OnOperationalModeChanged ignore this card's own change notifications.
        /// </summary>
        private bool operationalModeSwitching = false;
        /// <summary>
        /// Null means nothing is shown. Any other text is rendered in red next to the switch. The
        /// polling loop and the start and stop methods overwrite it.
        /// </summary>
        private string operationalModeStatus = null;
        // Owns the background reading loop; created when the mode is activated and
        // cancelled when it is deactivated or the component is disposed
        private CancellationTokenSource operationalModePollingCts;

        // While recording is active the operational mode switch cannot be toggled:
        // the data shown in the panel must belong to the same recording
        private bool OperationalModeSwitchDisabled => isRecordingActive || operationalModeSwitching;
        /// <summary>
        /// ConfigService.Load() is called each time this is read, so a changed output folder takes
        /// effect at the next recording.
        /// </summary>
        private string LogFolder => Path.Combine(ConfigService.Load().OutputFolder, "Position_Logs");

        /// <summary>
        /// The text ends after an open background-color declaration. BuildRenderTree appends the
        /// button colours from UIApparence and closes this rule and a hover rule, so this text and
        /// those appended pieces must be edited together.
        /// </summary>
        private const string StyleSheet = """

            .e-card .e-card-header .e-card-header-caption .e-card-header-title {
                font-size: 25px;
                line-height: 32px;
            }

            .e-card .e-card-header .e-card-header-caption .e-card-sub-title {
                font-size: 16px;
                line-height: 20px;
            }

            .e-card .e-card-content {
                padding-top: 0px;
            }

            .e-card-layout {
                display: flex;
                margin: auto;
                justify-content: center;
                align-items: center;
            }

            table {
                width: 100%;
            }

            .TextCenter {
                text-align: center;
            }

            .custom-card .card-header-container {
                display: flex;
                align-items: center;
                justify-content: space-between;
                width: 100%;
            }

            .expandable-card-title {
                font-weight: 500;
                font-size: 16px;
                font-family: 'Montserrat';
                color: black;
                width: 100%;
            }

            .expandable-card-title.expandable-card-title-expanded {
                font-weight: bold;
            }

            .custom-card .header-btn {
                margin-left: auto;
            }

            .icon-only-btn.e-btn,
            .icon-only-btn.e-btn.e-flat {
                width: 32px;
                height: 32px;
                min-width: 32px;
                padding: 0 !important;
                display: inline-flex !important;
                align-items: center !important;
                justify-content: center !important;
                border: none !important;
                border-radius: 50% !important;
                background-color: transparent !important;
                box-sizing: border-box;
                line-height: 1 !important;
            }

            .icon-only-btn.e-btn .e-btn-icon {
                margin: 0 !important;
                padding: 0 !important;
                width: auto !important;
                line-height: 1 !important;
            }

            .icon-only-btn.icon-only-btn-expanded.e-btn,
            .icon-only-btn.icon-only-btn-expanded.e-btn.e-flat {
                background-color: transparent !important;
            }

            .graph-panel {
                border: 1px solid gainsboro;
                background-color: #FFFFFF;
                padding: 10px;
                width: 100%;
                height: 300px;
            }

            .graph-panel svg text,
            .graph-panel svg tspan {
                font-weight: 400 !important;
            }

            .graph-panel svg text[id*="AxisLabel"],
            .graph-panel svg text[id*="AxisLabel"] tspan {
                font-weight: 300 !important;
            }

            .enlarge-icon:hover {
                cursor: pointer;
            }

            .enlarge-icon-btn {
                border: 1px solid gainsboro;
                background: transparent;
                padding: 4px;
                display: inline-flex;
                align-items: center;
                justify-content: center;
                cursor: pointer;
                border-radius: 50%;
                width: 32px;
                height: 32px;
                box-sizing: border-box;
            }

            .position-record-opmode {
                display: inline-flex;
                align-items: center;
                gap: 8px;
                float: right;
                height: 32px;
                margin-right: 16px;
                font-family: 'Montserrat';
                font-size: 14px;
                color: #1a1a1a;
            }

            .position-record-opmode-status {
                font-size: 12px;
                color: #777;
            }

            .position-record-opmode-status.position-record-opmode-status-error {
                color: #d32f2f;
            }

            .position-record-opmode-switch.e-switch-wrapper {
                border: none !important;
                box-shadow: none !important;
                outline: none !important;
            }

            .position-record-opmode-switch.e-switch-wrapper .e-switch-inner.e-switch-active,
            .position-record-opmode-switch.e-switch-wrapper .e-switch-inner.e-switch-active .e-switch-on {
                background-color: #029993 !important;
                border-color: #029993 !important;
            }

            /* Disabled (while recording): label greyed, switch greyed and not clickable. Declared after the
               active colour above, which would otherwise keep it looking enabled */
            .position-record-opmode.position-record-opmode-disabled {
                color: #b0b0b0;
            }

            .position-record-opmode-switch.e-switch-wrapper.e-switch-disabled {
                opacity: 0.5;
                pointer-events: none;
                cursor: default;
            }

            .position-record-opmode-switch.e-switch-wrapper.e-switch-disabled .e-switch-inner,
            .position-record-opmode-switch.e-switch-wrapper.e-switch-disabled .e-switch-inner.e-switch-active,
            .position-record-opmode-switch.e-switch-wrapper.e-switch-disabled .e-switch-inner.e-switch-active .e-switch-on {
                background-color: #d1d5db !important;
                border-color: #d1d5db !important;
            }

            #StartRecordingButtonOn .e-circle::before {
                background-color: #FF2D34 !important;
                border-radius: 25px;
            }

            #StartRecordingButtonOff .e-circle::before {
                background-color: transparent !important;
                border-radius: 25px;
            }

            #StartRecordingButtonOn.e-btn:not(:disabled):not(.e-disabled),
            #StartRecordingButtonOff.e-btn:not(:disabled):not(.e-disabled),
            .position-record-stop-button.e-btn:not(:disabled):not(.e-disabled) {
                background-color:
            """;

        /// <summary>
        /// Emits the card followed by a style element. Header and content are delegated to
        /// BuildHeader and BuildContent, whose sequence numbers continue the ones used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "expandable-panel");
            builder.AddAttribute(2, "style", "width: 100%; max-width: 750px;");
            builder.OpenComponent<SfCard>(3);
            builder.AddComponentParameter(4, "CssClass", "rounded-4");
            builder.AddComponentParameter(5, "style", expandBackgroundColor);
            // The card body is a nested RenderFragment, so BuildHeader and BuildContent run each
            // time the card content renders and read the current state.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<CardHeader>(7);
                card.AddAttribute(8, "ChildContent", (RenderFragment)BuildHeader);
                card.CloseComponent();

                card.OpenComponent<CardContent>(25);
                card.AddAttribute(26, "ChildContent", (RenderFragment)BuildContent);
                card.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The stylesheet is emitted after the card on every render, because the button colours
            // come from UIApparence at render time.
            builder.OpenElement(145, "style");
            builder.AddMarkupContent(146, StyleSheet);
            // This fills the value after the trailing "background-color:" of StyleSheet. The
            // markup pieces that follow complete the normal rule and add the hover rule for the
            // same three button selectors.
            builder.AddContent(147, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(148, " !important;\n    border-color: ");
            builder.AddContent(149, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(150, " !important;\n    color: #fff !important;\n}\n\n"
                + "#StartRecordingButtonOn.e-btn:not(:disabled):not(.e-disabled):hover,\n"
                + "#StartRecordingButtonOff.e-btn:not(:disabled):not(.e-disabled):hover,\n"
                + ".position-record-stop-button.e-btn:not(:disabled):not(.e-disabled):hover {\n    background-color: ");
            builder.AddContent(151, UIApparence.DallerelButton_HoverBackgroundColor);
            builder.AddMarkupContent(152, ";\n    border-color: ");
            builder.AddContent(153, UIApparence.DallerelButton_HoverBorderColor);
            builder.AddMarkupContent(154, ";\n    color: ");
            builder.AddContent(155, UIApparence.DallerelButton_HoverForgroundColor);
            builder.AddMarkupContent(156, ";\n}\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a one-row table with the title cell and the chevron button. Both route to
        /// ExpandHandler, but the title cell does so only when the card is collapsed.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(9, "table");
            builder.AddAttribute(10, "class", "III");
            builder.OpenElement(11, "tr");

            builder.OpenElement(12, "td");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HeaderTitleClick));
            // The pointer cursor appears only while collapsed, matching HeaderTitleClick, which
            // ignores clicks when the card is expanded.
            builder.AddAttribute(14, "style", Expand ? "" : "cursor: pointer;");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "expandable-card-title " + (Expand ? "expandable-card-title-expanded" : ""));
            builder.AddContent(17, CardTitle);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "td");
            builder.OpenComponent<SfButton>(20);
            builder.AddComponentParameter(21, "CssClass", expandButtonCss);
            builder.AddComponentParameter(22, "IconCss", expandIcon);
            builder.AddComponentParameter(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExpandHandler));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders nothing while collapsed, so the chart and the switch leave the render tree. They
        /// are created again, with a new chart key, the next time the card expands.
        /// </summary>
        private void BuildContent(RenderTreeBuilder builder)
        {
            if (!Expand)
                return;

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "style", "padding-top: 20px; padding-bottom: 20px;");

            builder.OpenComponent<SfButton>(29);
            // The id alternates between StartRecordingButtonOn and StartRecordingButtonOff while
            // recording, which makes the dot on the Start button blink through the id-based CSS
            // rules.
            builder.AddComponentParameter(30, "id", recordingOnId);
            builder.AddComponentParameter(31, "CssClass", "rounded-5 dallerel-font");
            builder.AddComponentParameter(32, "IsPrimary", true);
            builder.AddComponentParameter(33, "IconCss", "e-icons e-circle");
            builder.AddComponentParameter(34, "IconPosition", IconPosition.Left);
            builder.AddComponentParameter(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickStartRecording));
            builder.AddComponentParameter(36, "Disabled", startButtonDisabled);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, "Start")));
            builder.CloseComponent();
            builder.AddMarkupContent(39, " ");

            builder.OpenComponent<SfButton>(40);
            builder.AddComponentParameter(41, "CssClass", "rounded-5 dallerel-font position-record-stop-button");
            builder.AddComponentParameter(42, "IsPrimary", false);
            builder.AddComponentParameter(43, "style", "margin-left: 20px;");
            builder.AddComponentParameter(44, "IconCss", "e-icons e-bullet-3");
            builder.AddComponentParameter(45, "IconPosition", IconPosition.Left);
            builder.AddComponentParameter(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickStopRecording));
            builder.AddComponentParameter(47, "Disabled", stopButtonDisabled);
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, "Stop")));
            builder.CloseComponent();
            builder.AddMarkupContent(50, " ");

            builder.OpenElement(51, "button");
            builder.AddAttribute(52, "type", "button");
            builder.AddAttribute(53, "class", "enlarge-icon-btn");
            builder.AddAttribute(54, "style", "float: right;");
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEnlargeClick));
            builder.AddAttribute(56, "title", "Enlarge");
            builder.AddMarkupContent(57, "<i class=\"bi bi-box-arrow-in-up-right enlarge-icon\" style=\"font-size: 20px;\"></i>");
            builder.CloseElement();

            // The whole switch block is hidden until ReadOperationalModeAvailable reports the mode
            // as available for ClientID.
            if (operationalModeAvailable)
            {
                builder.OpenElement(58, "span");
                builder.AddAttribute(59, "class", "position-record-opmode " + (OperationalModeSwitchDisabled ? "position-record-opmode-disabled" : ""));
                // The progress text takes precedence over an error status. Both start and stop
                // clear operationalModeStatus while switching, so only one of the two texts is
                // ever shown.
                if (operationalModeSwitching)
                {
                    builder.OpenElement(60, "span");
                    builder.AddAttribute(61, "class", "position-record-opmode-status");
                    builder.AddContent(62, operationalModeOn ? "Connecting..." : "Disconnecting...");
                    builder.CloseElement();
                }
                else if (operationalModeStatus != null)
                {
                    builder.OpenElement(63, "span");
                    builder.AddAttribute(64, "class", "position-record-opmode-status position-record-opmode-status-error");
                    builder.AddContent(65, operationalModeStatus);
                    builder.CloseElement();
                }
                // Checked is fed from operationalModeOn on every render. After a rejected toggle,
                // the next render pushes the real state back into the switch.
                builder.OpenComponent<SfSwitch<bool>>(66);
                builder.AddComponentParameter(67, "CssClass", "position-record-opmode-switch");
                builder.AddComponentParameter(68, "Checked", operationalModeOn);
                builder.AddComponentParameter(69, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool>>(this, OnOperationalModeSwitchChanged));
                builder.AddComponentParameter(70, "Disabled", OperationalModeSwitchDisabled);
                builder.CloseComponent();
                builder.AddMarkupContent(71, " ");
                builder.AddMarkupContent(72, "<span>Operational Mode</span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "rounded-4 graph-panel");
            builder.OpenComponent<SfChart>(75);
            builder.AddComponentParameter(76, "Width", Width);
            builder.AddComponentParameter(77, "CustomClass", "rounded-4");
            builder.AddAttribute(78, "ChildContent", (RenderFragment)BuildChartContent);
            // Because the key changes on every ResetChartState, a reset builds a new SfChart
            // instead of updating the old one.
            builder.SetKey(chartSessionKey);
            builder.AddComponentReferenceCapture(143, chart => liveChart = (SfChart)chart);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds a DateTime X axis labelled mm:ss, a fixed 0 to 360 Y axis with a 30-step grid (13
        /// labels), and one line series bound to DataPoints.
        /// </summary>
        private void BuildChartContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartTitleStyle>(79);
            builder.AddComponentParameter(80, "TextOverflow", Syncfusion.Blazor.Charts.TextOverflow.Trim);
            builder.CloseComponent();

            builder.OpenComponent<ChartPrimaryXAxis>(82);
            builder.AddComponentParameter(83, "ValueType", Syncfusion.Blazor.Charts.ValueType.DateTime);
            builder.AddComponentParameter(84, "LabelFormat", "mm:ss");
            builder.AddComponentParameter(85, "Title", "Time [sec]");
            builder.AddAttribute(86, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisMajorGridLines>(87);
                axis.AddComponentParameter(88, "Width", 0d);
                axis.CloseComponent();
                // Each AddAxisTextStyle call uses five sequence numbers. Starting at 90 and 96
                // keeps the two styles from overlapping (90 to 94 and 96 to 100).
                AddAxisTextStyle<ChartAxisLabelStyle>(axis, 90, "10px", "300");
                AddAxisTextStyle<ChartAxisTitleStyle>(axis, 96, "14px", "400");
            }));
            builder.CloseComponent();

            builder.OpenComponent<ChartArea>(102);
            builder.AddAttribute(103, "ChildContent", (RenderFragment)(area =>
            {
                area.OpenComponent<ChartAreaBorder>(104);
                area.AddComponentParameter(105, "Width", 0d);
                area.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<ChartPrimaryYAxis>(107);
            builder.AddComponentParameter(108, "Title", "Position");
            builder.AddComponentParameter(109, "Minimum", 0);
            builder.AddComponentParameter(110, "Interval", 30d);
            builder.AddComponentParameter(111, "Maximum", 360);
            builder.AddComponentParameter(112, "LabelFormat", "{value}");
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisLineStyle>(114);
                axis.AddComponentParameter(115, "Width", 0d);
                axis.AddComponentParameter(116, "Color", "transparent");
                axis.CloseComponent();
                AddAxisTextStyle<ChartAxisLabelStyle>(axis, 118, "10px", "300");
                AddAxisTextStyle<ChartAxisTitleStyle>(axis, 124, "14px", "400");
            }));
            builder.CloseComponent();

            builder.OpenComponent<ChartSeriesCollection>(130);
            builder.AddAttribute(131, "ChildContent", (RenderFragment)(collection =>
            {
                collection.OpenComponent<ChartSeries>(132);
                // MultiColoredLine together with PointColorMapping colours the line from each
                // point's LineColor. This is how recorded stretches are drawn black and idle
                // stretches grey.
                collection.AddComponentParameter(133, "Type", ChartSeriesType.MultiColoredLine);
                collection.AddComponentParameter(134, "Width", 1d);
                collection.AddComponentParameter(135, "DataSource", DataPoints);
                // XName, YName and PointColorMapping are matched by string to the property names
                // of PositionChartPoint.
                collection.AddComponentParameter(136, "XName", "CurrentTime");
                collection.AddComponentParameter(137, "YName", "Value");
                collection.AddComponentParameter(138, "PointColorMapping", "LineColor");
                collection.AddComponentParameter(139, "Fill", RecordingLineColor);
                collection.AddAttribute(140, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<ChartSeriesAnimation>(141);
                    // Animation is switched off because the series is redrawn for every incoming
                    // sample.
                    series.AddComponentParameter(142, "Enable", false);
                    series.CloseComponent();
                }));
                collection.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one axis text-style component using sequence numbers sequence through sequence+4,
        /// which callers must leave free.
        /// </summary>
        private static void AddAxisTextStyle<TStyle>(RenderTreeBuilder builder, int sequence, string size, string fontWeight)
            where TStyle : IComponent
        {
            builder.OpenComponent<TStyle>(sequence);
            builder.AddComponentParameter(sequence + 1, "Size", size);
            builder.AddComponentParameter(sequence + 2, "FontFamily", "Montserrat");
            builder.AddComponentParameter(sequence + 3, "FontWeight", fontWeight);
            builder.AddComponentParameter(sequence + 4, "Color", "black");
            builder.CloseComponent();
        }

        /// <summary>
        /// Creates a new CSV file in LogFolder named
        /// Position_&lt;serial&gt;_&lt;yyyy-MM-dd_HH-mm-ss&gt;.csv, with ".Opr" before the
        /// extension when operational mode is on. The file starts with a serial-number line and
        /// then the column header. Any exception is swallowed, and the recording continues without
        /// a file.
        /// </summary>
        private void StartLogging()
        {
            // Cleared first, so a failed attempt never leaves the path of a previous recording to
            // be reported in the summary.
            logFilePath = null;
            try
            {
                string folder = LogFolder;
                Directory.CreateDirectory(folder);
                string encoderSerialNumber = GetEncoderSerialNumber();
                // The suffix reflects the mode at the moment Start is pressed. The switch stays
                // disabled while recording, so the mode cannot change during the file.
                string oprSuffix = operationalModeOn ? ".Opr" : "";
                string filePath = Path.Combine(
                    folder,
                    $"Position_{encoderSerialNumber}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}{oprSuffix}.csv");
                // append: false overwrites an existing file of the same name.
                logWriter = new StreamWriter(filePath, append: false);
                logWriter.WriteLine("Serial Number," + encoderSerialNumber);
                logWriter.WriteLine("Timestamp,Position_deg,Counts");
                logFilePath = filePath;
            }
            catch
            {
                // Logging is optional: continue recording without a log file
            }
        }

        private string GetEncoderSerialNumber()
        {
            // ManagerEncoderInformation supplies the serial text used both in the file name and in
            // the first CSV line.
            return ManagerEncoderInformation.GetSerialNumberForFileName(ClientID);
        }

        /// <summary>
        /// The field is cleared before disposing, so PositionDataRecordUpdated's null-conditional
        /// write finds no writer rather than a disposed one. Errors on close are ignored.
        /// </summary>
        private void StopLogging()
        {
            StreamWriter writerToClose = logWriter;
            logWriter = null;
            try { writerToClose?.Dispose(); } catch { }
        }

        /// <summary>
        /// Subscribes to position and operational-mode events, prepares the idle blinking timer and
        /// applies the initial Expand state. It runs the same expand steps that OnParametersSet
        /// runs later for changes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            EventNotification.PositionDataRecordUpdated += PositionDataRecordUpdated;
            EventNotification.OperationalModeChanged += OnOperationalModeChanged;

            recordingBlinkingTimer = new System.Timers.Timer();
            recordingBlinkingTimer.Elapsed += OnBlinkingTimerEvent;
            recordingBlinkingTimer.Interval = 500;
            recordingBlinkingTimer.AutoReset = true;
            recordingBlinkingTimer.Enabled = false;

            SetExpandedState(Expand);

            if (Expand)
            {
                pendingInitializeGraph = true;
                ShowDegreesOnlyToastIfNeeded();
                // Not awaited: availability arrives later, and ReadOperationalModeAvailable
                // triggers its own re-render.
                ReadOperationalModeAvailable();
            }

            // Recorded here so the OnParametersSet call that follows initialization sees no change
            // and does not repeat the expand steps.
            previousExpandState = Expand;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Refreshes the icon and colours on every parameter update. It then acts only when Expand
        /// actually changed since the last call.
        /// </summary>
        protected override void OnParametersSet()
        {
            SetExpandedState(Expand);

            // Returning here also skips the operational-mode shutdown below, so that shutdown
            // happens only on a transition to collapsed.
            if (Expand == previousExpandState)
                return;
            previousExpandState = Expand;

            if (Expand)
            {
                pendingInitializeGraph = true;
                ShowDegreesOnlyToastIfNeeded();
                ReadOperationalModeAvailable();
            }
            else
            {
                // Collapsing during a recording stops it through StopGraph, which closes the file
                // and raises the recording notification, but no summary toast is shown on this
                // path.
                if (isRecordingActive)
                {
                    StopGraph();
                    ResetChartState();
                }
                else if (DataPoints != null)
                {
                    ResetChartState();
                }
            }

            // Collapsing the card must never leave the encoder in operational mode
            if (!Expand && operationalModeOn)
                StopOperationalMode();
        }

        /// <summary>
        /// Shows an info toast once, when the configured unit is not degrees, saying that results
        /// are shown and saved in degrees.
        /// </summary>
        private void ShowDegreesOnlyToastIfNeeded()
        {
            // Already shown once in this application session.
            if (degreesOnlyToastShown)
                return;

            // Degrees configured: nothing to inform about.
            if (ConfigService.Load().Unit == 0)
                return;

            // The flag is static, so it is shared by every card instance and set before showing,
            // so only the first expand shows the toast.
            degreesOnlyToastShown = true;
            ToastNotification.ToastMsg = new ToastData()
            {
                Title = "Info",
                Content = "The recording results will be displayed and saved in degrees.",
                CssClass = "e-toast-info",
                Icon = "e-info toast-icons",
                TimeOut = 5000
            };
        }

        /// <summary>
        /// Derives the chevron icon, card background and button CSS from one flag, so the header
        /// always matches Expand.
        /// </summary>
        private void SetExpandedState(bool isExpanded)
        {
            expandIcon = isExpanded ? closeIcon : openIcon;
            expandBackgroundColor = isExpanded ? openBackgroundColor : closeBackgroundColor;
            expandButtonCss = isExpanded ? "e-flat icon-only-btn icon-only-btn-expanded" : "e-flat icon-only-btn";
        }

        /// <summary>
        /// Runs on a timer thread every 500 ms while recording. It flips the button id and marshals
        /// the re-render through InvokeAsync.
        /// </summary>
        private async void OnBlinkingTimerEvent(Object source, ElapsedEventArgs e)
        {
            recordingOnId = recordingOnId == "StartRecordingButtonOn" ? "StartRecordingButtonOff" : "StartRecordingButtonOn";
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Only asks the parent. Expand changes when the parent passes a new value, which then goes
        /// through OnParametersSet.
        /// </summary>
        private async Task ExpandHandler()
        {
            if (OnToggleRequested.HasDelegate)
            {
                await OnToggleRequested.InvokeAsync(CardTitle);
            }
        }

        /// <summary>
        /// Clicking the title can only expand. Collapsing requires the chevron button.
        /// </summary>
        private async Task HeaderTitleClick()
        {
            if (!Expand)
            {
                await ExpandHandler();
            }
        }

        /// <summary>
        /// Does nothing while collapsed. After the first render following an expand, it seeds the
        /// chart once and renders again so the new chart receives the data.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!Expand)
                return;

            if (pendingInitializeGraph)
            {
                pendingInitializeGraph = false;
                InitializeGraph();
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Builds a full window of dataLength points at one position, one second apart and ending
        /// now. With 100 points the first is at now minus 99 s and the last at now, all grey.
        /// </summary>
        private void FillDataPonts(double pos)
        {
            DataPoints = new ObservableCollection<PositionChartPoint>();
            DateTime now = DateTime.Now;
            for (int i = 0; i < dataLength; i++)
            {
                DataPoints.Add(new PositionChartPoint
                {
                    CurrentTime = now.AddSeconds(i - (dataLength - 1)),
                    Value = pos,
                    LineColor = NormalLineColor
                });
            }
        }

        /// <summary>
        /// Called for every position update of every encoder, possibly off the render thread. Only
        /// samples for this ClientID are used, and only while expanded and with data present.
        /// </summary>
        private async void PositionDataRecordUpdated(object? sender, Shared.Records.PairRecord<PositionDataRecord> value)
        {
            await InvokeAsync(() =>
            {
            if (value.Id == ClientID
                 && Expand
                 && value.Data != null)
            {
                // When no window exists yet, the first sample seeds all 100 points at its own
                // value, so the line starts flat at the current position.
                if (DataPoints == null)
                    FillDataPonts(value.Data.Value);

                // Removing before adding keeps the window at a constant length, so the visible
                // time span only slides forward.
                if (DataPoints != null && DataPoints.Count > 0)
                    DataPoints.RemoveAt(0);

                // The colour is chosen per sample, so stretches recorded while isRecordingActive
                // is true are drawn black and the rest grey.
                string lineColor = isRecordingActive ? RecordingLineColor : NormalLineColor;
                DataPoints?.Add(new PositionChartPoint
                {
                    CurrentTime = value.Data.CurrentTime,
                    Value = value.Data.Value,
                    LineColor = lineColor
                });

                if (isRecordingActive)
                {
                    // Each row is the sample timestamp with milliseconds, the position with four
                    // decimals (123.45678 becomes 123.4568) and the raw counts, in the order of
                    // the header written by StartLogging.
                    logWriter?.WriteLine(FormattableString.Invariant(
                        $"{value.Data.CurrentTime:yyyy-MM-dd HH:mm:ss.fff},{value.Data.Value:F4},{value.Data.Counts}"));
                    recordedSampleCount++;
                }

                StateHasChanged();
            }
            });
        }

        /// <summary>
        /// Asks OperationalModeClient whether the mode exists for this encoder. A blank ClientID or
        /// any failure yields false, and a failure is also logged as a warning.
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
            catch (Exception exc)
            {
                operationalModeAvailable = false;
                NLog.LogManager.GetCurrentClassLogger().Warn(ClientID + ": Read operational mode availability failed: " + exc.Message);
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Ignores the change while recording or switching and only re-renders, because the switch
        /// has already changed in the UI. Otherwise it starts or stops the mode according to the
        /// new checked value.
        /// </summary>
        private async Task OnOperationalModeSwitchChanged(ChangeEventArgs<bool> args)
        {
            if (OperationalModeSwitchDisabled)
            {
                // The switch has already been toggled in the UI; force a re-render so
                // it snaps back to the actual state while recording or switching
                await InvokeAsync(StateHasChanged);
                return;
            }

            if (args.Checked)
                await StartOperationalMode();
            else
                await StopOperationalMode();
        }

        /// <summary>
        /// Sets the switch on and shows "Connecting..." before the request. On failure it reverts
        /// to off with an error text. On success it announces the change and starts the polling
        /// loop.
        /// </summary>
        private async Task StartOperationalMode()
        {
            if (string.IsNullOrWhiteSpace(ClientID))
                return;

            // Set before the request, so the switch stays on and the progress text says
            // "Connecting..." while waiting.
            operationalModeOn = true;
            operationalModeSwitching = true;
            operationalModeStatus = null;
            await InvokeAsync(StateHasChanged);

            bool started = false;
            try
            {
                // An exception is only logged. It leaves started false and is reported to the user
                // like a refused start.
                started = await OperationalModeClient.StartAsync(ClientID);
            }
            catch (Exception exc)
            {
                NLog.LogManager.GetCurrentClassLogger().Warn(ClientID + ": Operational mode start failed: " + exc.Message);
            }

            operationalModeSwitching = false;

            if (!started)
            {
                operationalModeOn = false;
                operationalModeStatus = "Could not be started.";
                await InvokeAsync(StateHasChanged);
                return;
            }

            // The watchdog is turned off before the mode change is announced, and
            // StopOperationalMode turns it back on after announcing the return.
            EventNotification.NotifyOn_RunWatchDog(new Shared.Records.PairRecord<Boolean>()
            {
                Id = ClientID,
                Data = false
            });
            // This card also receives the event, but OnOperationalModeChanged ignores it because
            // Data is true.
            EventNotification.NotifyOn_OperationalModeChanged(new Shared.Records.PairRecord<Boolean>()
            {
                Id = ClientID,
                Data = true
            });

            // Polling runs independently of the recording graph, which stays grey
            // and inactive until the user presses Start
            operationalModePollingCts = new CancellationTokenSource();
            // The task is discarded on purpose: the loop runs until the token is cancelled by a
            // stop, an external mode change or disposal.
            _ = PollOperationalModeData(operationalModePollingCts.Token);

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Cancels polling first, so no read overlaps the stop request, and marks the switch off.
        /// It then sends the stop request with a toast visible and announces the result. The
        /// watchdog is re-enabled even if the stop failed.
        /// </summary>
        private async Task StopOperationalMode()
        {
            operationalModePollingCts?.Cancel();
            operationalModePollingCts?.Dispose();
            operationalModePollingCts = null;
            operationalModeOn = false;

            // The switch is already off and polling cancelled at this point. Without a ClientID
            // there is no encoder to send the stop request to.
            if (string.IsNullOrWhiteSpace(ClientID))
                return;

            operationalModeSwitching = true;
            operationalModeStatus = null;
            // The toast stays up for the duration of the stop request and is cleared in the
            // finally block whatever the outcome.
            ToastNotification.ToastMsg = ToastNotification.GetReturnToNcpToastData();
            await InvokeAsync(StateHasChanged);

            try
            {
                bool returned = await OperationalModeClient.StopAsync(ClientID);
                // A false result keeps the mode off in the UI but leaves a red status explaining
                // that the encoder did not return to NCP mode.
                if (!returned)
                    operationalModeStatus = "The encoder did not return to NCP mode.";
            }
            catch (Exception exc)
            {
                operationalModeStatus = "Could not be stopped.";
                NLog.LogManager.GetCurrentClassLogger().Warn(ClientID + ": Operational mode stop failed: " + exc.Message);
            }
            finally
            {
                ToastNotification.ClearAllOpenedToast(true);
            }

            // Raised while operationalModeSwitching is still true, so this card's own
            // OnOperationalModeChanged returns early instead of repeating the teardown.
            EventNotification.NotifyOn_OperationalModeChanged(new Shared.Records.PairRecord<Boolean>()
            {
                Id = ClientID,
                Data = false
            });
            EventNotification.NotifyOn_RunWatchDog(new Shared.Records.PairRecord<Boolean>()
            {
                Id = ClientID,
                Data = true
            });

            // Cleared only after both notifications, keeping the switch disabled for the whole
            // stop sequence.
            operationalModeSwitching = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The do-while reads once immediately and then after each 100 ms tick. If a read takes
        /// longer than the interval, PeriodicTimer returns the next tick at once instead of queuing
        /// several. Cancelling the token ends the loop through the outer catch.
        /// </summary>
        private async Task PollOperationalModeData(CancellationToken token)
        {
            using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(OperationalModePollIntervalMs));
            try
            {
                do
                {
                    // The previous status is remembered, so a re-render happens only when the
                    // status text changes, not ten times a second.
                    string previousStatus = operationalModeStatus;
                    try
                    {
                        OperationalModeDataDto data = await OperationalModeClient.ReadAsync(ClientID);

                        if (data != null)
                        {
                            // Invalid data still gets forwarded to listeners. Only the status
                            // changes to show the CRC error.
                            operationalModeStatus = data.Valid ? null : "Wrong CRC.";
                            EventNotification.NotifyOn_OperationalModeDataUpdated(new Shared.Records.PairRecord<OperationalModeDataDto>()
                            {
                                Id = ClientID,
                                Data = data
                            });
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Rethrown, so a cancellation leaves the loop through the outer handler
                        // instead of being treated as a read failure.
                        throw;
                    }
                    catch (Exception exc)
                    {
                        // A failing read leaves the loop running. The next tick tries again, and a
                        // later valid read clears the message.
                        operationalModeStatus = "Failed to obtain data.";
                        NLog.LogManager.GetCurrentClassLogger().Warn(ClientID + ": Operational mode read failed: " + exc.Message);
                    }

                    if (operationalModeStatus != previousStatus)
                    {
                        await InvokeAsync(StateHasChanged);
                    }
                }
                while (await timer.WaitForNextTickAsync(token));
            }
            catch (OperationCanceledException)
            {
            }
        }

        // Raised when the operational mode was changed from outside this card.
        // Keeps the switch in sync and stops the now useless background reading loop.
        private async void OnOperationalModeChanged(object? sender, Shared.Records.PairRecord<bool> value)
        {
            // Only an external switch-off for this encoder counts. Switch-on events, events while
            // the card is already off and the card's own stop notification raised during switching
            // are all ignored.
            if (value.Id != ClientID
                || value.Data
                || !operationalModeOn
                || operationalModeSwitching)
                return;

            // Only local state is torn down here. No stop request is sent, because the mode is
            // already reported as off.
            operationalModePollingCts?.Cancel();
            operationalModePollingCts?.Dispose();
            operationalModePollingCts = null;
            operationalModeOn = false;

            await InvokeAsync(StateHasChanged);
        }

        // Fire-and-forget teardown used when the card is disposed while operational
        // mode is still on (navigating away): stop the reading loop and return to NCP.
        // A failing stop request is logged and swallowed
        private async Task StopOperationalModeOnDispose()
        {
            // Polling is cancelled before the stop request, as in StopOperationalMode.
            operationalModePollingCts?.Cancel();
            operationalModePollingCts?.Dispose();
            operationalModePollingCts = null;

            // The toast is cleared in the finally block even when the stop request throws.
            ToastNotification.ToastMsg = ToastNotification.GetReturnToNcpToastData();
            try
            {
                await OperationalModeClient.StopAsync(ClientID);
            }
            catch (Exception exc)
            {
                NLog.LogManager.GetCurrentClassLogger().Warn(ClientID + ": Operational mode stop failed: " + exc.Message);
            }
            finally
            {
                ToastNotification.ClearAllOpenedToast(true);
            }

            // The same two notifications as a normal stop are raised, in the same order, whether
            // or not the stop request succeeded.
            EventNotification.NotifyOn_OperationalModeChanged(new Shared.Records.PairRecord<Boolean>()
            {
                Id = ClientID,
                Data = false
            });

            EventNotification.NotifyOn_RunWatchDog(new Shared.Records.PairRecord<Boolean>()
            {
                Id = ClientID,
                Data = true
            });
        }

        private void OnClickStartRecording()
        {
            StartGraph();
        }

        /// <summary>
        /// The state is captured before StopGraph clears isRecordingActive, so the summary is shown
        /// only when a recording was actually running.
        /// </summary>
        private void OnClickStopRecording()
        {
            bool wasRecording = isRecordingActive;
            TimeSpan recordingDuration = DateTime.Now - recordingStartTime;
            int sampleCount = recordedSampleCount;
            string savedFilePath = logFilePath;

            StopGraph();

            if (wasRecording)
                ShowRecordingSummaryToast(recordingDuration, sampleCount, savedFilePath);
        }

        /// <summary>
        /// Formats the duration as hh:mm:ss from one hour on and as mm:ss below. For example, 75
        /// minutes gives 01:15:00 and 42 seconds gives 00:42. The content joins lines with
        /// &lt;br/&gt; markup for the toast.
        /// </summary>
        private void ShowRecordingSummaryToast(TimeSpan duration, int sampleCount, string filePath)
        {
            string durationText = duration.TotalHours >= 1
                ? duration.ToString(@"hh\:mm\:ss")
                : duration.ToString(@"mm\:ss");

            string fileText = string.IsNullOrWhiteSpace(filePath)
                ? "File: not saved"
                : $"File: {Path.GetFileName(filePath)}<br/>Folder: {Path.GetDirectoryName(filePath)}";

            ToastNotification.ToastMsg = new ToastData()
            {
                Title = "Recording stopped",
                Content = $"Duration: {durationText}<br/>Samples: {sampleCount}<br/>{fileText}",
                CssClass = "e-toast-success",
                Icon = "e-success toast-icons",
                TimeOut = 8000
            };
        }

        /// <summary>
        /// Seeds the chart if needed, opens the log, draws the black transition point, then
        /// switches buttons and the blinking timer into recording state and announces the start for
        /// ClientID.
        /// </summary>
        private void StartGraph()
        {
            if (DataPoints == null)
                InitializeGraph();

            StartLogging();

            // Without this transition point the recording range is not visible:
            // a single (black) sample draws no line, so recordings appeared empty.
            // The transition marks: preview recording | recording | end of recording.
            recordingStartTime = DateTime.Now;
            recordedSampleCount = 0;
            // The transition point is added to the chart only and never written to the CSV. It is
            // also not counted in recordedSampleCount.
            AddTransitionPoint(RecordingLineColor);

            isRecordingActive = true;
            recordingOnId = "StartRecordingButtonOn";
            recordingBlinkingTimer.Enabled = true;
            startButtonDisabled = true;
            // The Stop button becomes enabled only from here until StopGraph or ResetChartState
            // disables it again.
            stopButtonDisabled = false;

            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_StartRecording(new Shared.Records.PairRecord<Boolean>()
                {
                    Id = ClientID,
                    Data = true
                });
            }
        }

        /// <summary>
        /// Starts disabled, because no recording is running before Start is pressed.
        /// </summary>
        private bool stopButtonDisabled = true;

        /// <summary>
        /// Draws a grey transition point to close the black stretch, closes the log, restores the
        /// idle buttons and announces the end of recording. The summary toast is left to the
        /// caller.
        /// </summary>
        private void StopGraph()
        {
            AddTransitionPoint(NormalLineColor);

            isRecordingActive = false;
            recordingBlinkingTimer.Enabled = false;
            StopLogging();
            recordingOnId = "StartRecordingButtonOff";
            startButtonDisabled = false;
            stopButtonDisabled = true;

            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_StartRecording(new Shared.Records.PairRecord<Boolean>()
                {
                    Id = ClientID,
                    Data = false
                });
            }
        }

        /// <summary>
        /// Resets the chart, which bumps the chart key, and refills the window at the last known
        /// position. The value is 0 when ClientID is blank or missing from either manager's
        /// dictionary.
        /// </summary>
        private void InitializeGraph()
        {
            ResetChartState();

            double initialValue = 0;
            if (!string.IsNullOrWhiteSpace(ClientID)
                && ManagerEncoderInformation.Dic.ContainsKey(ClientID)
                && ManagerPositionAndCount.Dic.ContainsKey(ClientID))
            {
                initialValue = ManagerPositionAndCount.Dic[ClientID].Position;
            }
            FillDataPonts(initialValue);
        }

        /// <summary>
        /// Returns every chart and button field to its idle state. It does not close the log file,
        /// so a running recording is ended with StopGraph before this is called.
        /// </summary>
        private void ResetChartState()
        {
            isRecordingActive = false;
            dataLength = 100;
            DataPoints = null;
            chartSessionKey++;
            recordingOnId = "StartRecordingButtonOff";
            recordingBlinkingTimer.Enabled = false;
            startButtonDisabled = false;
            stopButtonDisabled = true;
        }

        /// <summary>
        /// Slides the window by one point at the current time and last known position with the
        /// given colour. It does nothing before the chart has data.
        /// </summary>
        private void AddTransitionPoint(string lineColor)
        {
            if (DataPoints == null) return;

            double initialValue = 0;
            if (!string.IsNullOrWhiteSpace(ClientID)
                && ManagerEncoderInformation.Dic.ContainsKey(ClientID)
                && ManagerPositionAndCount.Dic.ContainsKey(ClientID))
            {
                initialValue = ManagerPositionAndCount.Dic[ClientID].Position;
            }

            // Removing the oldest point keeps the window at dataLength points, like a normal
            // sample.
            if (DataPoints.Count > 0)
                DataPoints.RemoveAt(0);

            DataPoints.Add(new PositionChartPoint
            {
                CurrentTime = DateTime.Now,
                Value = initialValue,
                LineColor = lineColor
            });
        }

        /// <summary>
        /// Asks the host, through two notifications, to open the "Analysis" menu group and select
        /// "Recording Tool" for this encoder.
        /// </summary>
        private void OnEnlargeClick()
        {
            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_ExpandMenuGroup(new Shared.Records.PairRecord<string>()
                {
                    Id = ClientID,
                    Data = "Analysis"
                });
                EventNotification.NotifyOn_SelectingMenuItem(new Shared.Records.PairRecord<string>()
                {
                    Id = ClientID,
                    Data = "Recording Tool"
                });
            }
        }

        /// <summary>
        /// Has an empty body. Calls made through the IDisposable interface, which is how the
        /// renderer disposes components, go to the explicit implementation below and not to this
        /// method.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Closes the log, stops the timer and unsubscribes both handlers before touching
        /// operational mode, so no new sample or mode event reaches a disposed card.
        /// </summary>
        void IDisposable.Dispose()
        {
            StopLogging();
            recordingBlinkingTimer?.Stop();
            recordingBlinkingTimer?.Dispose();
            EventNotification.PositionDataRecordUpdated -= PositionDataRecordUpdated;
            EventNotification.OperationalModeChanged -= OnOperationalModeChanged;

            if (operationalModeOn)
            {
                // Cleared before the teardown starts. Dispose is synchronous, so the stop request
                // runs without being awaited.
                operationalModeOn = false;
                _ = StopOperationalModeOnDispose();
            }
        }

        // Chart point carrying its own line colour
        private sealed class PositionChartPoint
        {
            /// <summary>
            /// These property names are referenced by string in the series XName, YName and
            /// PointColorMapping, so renaming them breaks the chart binding.
            /// </summary>
            public DateTime CurrentTime { get; set; }
            public double Value { get; set; }
            public string LineColor { get; set; } = "#C8C8C8";  // Default to grey, will be set per-point
        }
    }
}
