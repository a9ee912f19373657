/*
 * Renders a round dial whose needle shows one encoder's position, read from the shared
 * ManagerPositionAndCount entry for ClientID whenever the component renders. Initialization loads
 * the config, registers a zeroed entry and starts a 150 ms polling timer that asks a
 * PositionReader for readings; the reader's PositionUpdated event then re-renders the dial. A
 * start-recording notification swaps the polling timer for a second 150 ms timer that reads and
 * records. The stop notification swaps them back, writes the recorded list to a CSV file and shows
 * a toast. While operational mode is on, both timers stand idle and pushed readings drive the dial
 * instead.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Shared.Code;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using System.Diagnostics;
using System.Timers;
using Gauge = Syncfusion.Blazor.CircularGauge;

namespace Frontend.Web.Components.Pages.Position
{
    /// <summary>
    /// The nested attribute declared at the bottom of the class gives this component the
    /// interactive server render mode.
    /// </summary>
    [Position_Gauge.InteractiveServerRenderModeAttribute]
    public class Position_Gauge : ComponentBase, IDisposable
    {
        /// <summary>
        /// Key into every shared manager dictionary and the value matched against the Id of
        /// incoming notifications; when blank, initialization stops before any reader, timer or
        /// subscription is created.
        /// </summary>
        [Parameter]
        public string ClientID { get; set; } = "";

        [Inject]
        private IWebHostEnvironment HostEnvironment { get; set; }

        [Inject]
        private ToastNotification ToastNotification { get; set; }

        [Inject]
        private ManagerPositionRecorded ManagerPositionRecorded { get; set; }

        [Inject]
        private ManagerPositionAndCount ManagerPositionAndCount { get; set; }

        [Inject]
        private ManagerEncoderInformation ManagerEncoderInformation { get; set; }

        [Inject]
        private ConfigService ConfigService { get; set; }

        [Inject]
        private EventNotification EventNotification { get; set; }

        [Inject]
        private UIApparence UIApparence { get; set; }

        [Inject]
        private PositionNotification PositionNotification { get; set; }

        [Inject]
        private UIState UIState { get; set; }

        [Inject]
        private PositionClient PositionClient { get; set; }

        /// <summary>
        /// Set false and then true again by ChangeUnit so that the gauge is removed from the render
        /// tree and built afresh with the new scale.
        /// </summary>
        private bool gaugeVisible = true;
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree.
        /// </summary>
        private Syncfusion.Blazor.CircularGauge.SfCircularGauge gaugeRef;
        /// <summary>
        /// Unit, axis end values and tick intervals are all set together by SetUnit and read while
        /// the gauge content is built.
        /// </summary>
        private PositionUnit positionUnit { get; set; }
        private double endScale360 { get; set; } = 360;
        private double endScale359 { get; set; } = 359.9;
        private double majorTicksInterval { get; set; } = 30;
        private double minorTicksInterval { get; set; } = 10;
        /// <summary>
        /// Used for both width and height, so the dial is always square.
        /// </summary>
        private string circularGaugeDiameter = "480px";
        /// <summary>
        /// Encoder resolution passed to every position read and count conversion; it keeps 26
        /// unless the encoder information supplies at least two characters to parse.
        /// </summary>
        int resolution = 26;

        /// <summary>
        /// Replaced and started at the start of each recording; its elapsed time becomes the saved
        /// Duration.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();
        private System.Timers.Timer getPositionTimer;
        /// <summary>
        /// Created disabled; at any moment at most one of the two timers is enabled, switched by
        /// SetStartRecording.
        /// </summary>
        private System.Timers.Timer getPositionAndRecoredTimer;
        /// <summary>
        /// Volatile because timer callbacks on thread-pool threads read it; they return early once
        /// disposal has set it.
        /// </summary>
        private volatile bool _disposed = false;
        private PositionReader positionReader;
        /// <summary>
        /// While true, both timer handlers return at once and only OnOperationalModeDataUpdated
        /// updates the position.
        /// </summary>
        private volatile bool operationalMode = false;
        private int operationalModeGraphCounter = 0;
        /// <summary>
        /// With 5, the graph notification goes out on the 5th, 10th, 15th… pushed reading after
        /// operational mode is switched on.
        /// </summary>
        private const int OperationalModeGraphInterval = 5;
        /// <summary>
        /// Set and cleared by OnTimerEvent so that a tick arriving while the previous read is still
        /// awaiting is skipped.
        /// </summary>
        private bool isTimerTickRunning = false;
        /// <summary>
        /// Static, so one value is shared by every instance of this component; the needle itself
        /// reads GetPosition rather than this field.
        /// </summary>
        private static double positionValue { get; set; }
        /// <summary>
        /// Passed to the reader on every polling tick; when the reader answers true, that tick
        /// requests a signal-amplitude refresh instead of reading the position.
        /// </summary>
        int updateSignalInterval = 20;
        private string positionStr { get; set; }
        private PositionAndCountModel positionAndCountModel { get; set; }

        /// <summary>
        /// Emits the tab title and a centred flex container holding the gauge, which is present
        /// only while gaugeVisible is true.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Common.TabTitle>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "font-family: 'Montserrat', sans-serif; display: flex; justify-content: center;");
            if (gaugeVisible)
            {
                builder.OpenComponent<Gauge.SfCircularGauge>(4);
                builder.AddComponentParameter(5, "Background", "#FFFFFF");
                builder.AddComponentParameter(6, "EnablePointerDrag", true);
                builder.AddComponentParameter(7, "Width", circularGaugeDiameter);
                builder.AddComponentParameter(8, "Height", circularGaugeDiameter);
                builder.AddComponentParameter(9, "AllowMargin", false);
                // The axis, ticks, ranges and pointer are built by the methods below each time the
                // gauge renders, so they pick up the current unit fields.
                builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildGaugeContent);
                // Captures the rendered gauge instance; a new instance replaces it after each
                // ChangeUnit rebuild.
                builder.AddComponentReferenceCapture(88, value => gaugeRef = (Gauge.SfCircularGauge)value);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(89, "\r\n\r\n\r\n\r\n\r\n\r\n<style></style>");
        }

        /// <summary>
        /// Builds the gauge body: tooltips off and a single clockwise axis running from zero to
        /// endScale359.
        /// </summary>
        private void BuildGaugeContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Gauge.CircularGaugeTooltipSettings>(11);
            builder.AddComponentParameter(12, "Enable", false);
            builder.CloseComponent();
            builder.OpenComponent<Gauge.CircularGaugeAxes>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(axesBuilder =>
            {
                axesBuilder.OpenComponent<Gauge.CircularGaugeAxis>(16);
                axesBuilder.AddComponentParameter(17, "Direction", Gauge.GaugeDirection.ClockWise);
                axesBuilder.AddComponentParameter(18, "StartAngle", 0d);
                // The sweep stops just short of 360 degrees because a full 360 would put the
                // maximum on the same angle as the minimum.
                axesBuilder.AddComponentParameter(19, "EndAngle", 359.9);
                axesBuilder.AddComponentParameter(20, "Minimum", 0d);
                axesBuilder.AddComponentParameter(21, "Maximum", endScale359);
                axesBuilder.AddComponentParameter(22, "Radius", "80%");
                axesBuilder.AddAttribute(23, "ChildContent", (RenderFragment)BuildAxisContent);
                axesBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds everything on the axis: the grey line, labels, major and minor ticks, two
        /// annotations, ten range bands and the needle.
        /// </summary>
        private void BuildAxisContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Gauge.CircularGaugeAxisLineStyle>(24);
            builder.AddComponentParameter(25, "Width", 10d);
            builder.AddComponentParameter(26, "Color", "#E0E0E0");
            builder.CloseComponent();

            builder.OpenComponent<Gauge.CircularGaugeAxisLabelStyle>(28);
            builder.AddComponentParameter(29, "UseRangeColor", true);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(labelBuilder =>
            {
                labelBuilder.OpenComponent<Gauge.CircularGaugeAxisLabelFont>(31);
                labelBuilder.AddComponentParameter(32, "Size", "12px");
                labelBuilder.AddComponentParameter(33, "FontFamily", "Montserrat");
                labelBuilder.AddComponentParameter(34, "FontStyle", "Regular");
                labelBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Gauge.CircularGaugeAxisMajorTicks>(36);
            builder.AddComponentParameter(37, "Height", 15d);
            builder.AddComponentParameter(38, "Offset", 5d);
            builder.AddComponentParameter(39, "UseRangeColor", true);
            // In degrees or mils, 360 / 30 gives 12 major ticks with minor ticks every 10; in
            // counts, 6,280,000 / 785,000 gives 8 major ticks with 5 minor steps between each
            // pair.
            builder.AddComponentParameter(40, "Interval", majorTicksInterval);
            builder.CloseComponent();

            builder.OpenComponent<Gauge.CircularGaugeAxisMinorTicks>(42);
            builder.AddComponentParameter(43, "Height", 10d);
            builder.AddComponentParameter(44, "UseRangeColor", true);
            builder.AddComponentParameter(45, "Interval", minorTicksInterval);
            builder.CloseComponent();

            // Two annotations at 30% and 40% radius, at angles 0 and 180; the first has an empty
            // content template and the second none.
            builder.OpenComponent<Gauge.CircularGaugeAnnotations>(47);
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(annotationsBuilder =>
            {
                annotationsBuilder.OpenComponent<Gauge.CircularGaugeAnnotation>(49);
                annotationsBuilder.AddComponentParameter(50, "Radius", "30%");
                annotationsBuilder.AddComponentParameter(51, "Angle", 0d);
                annotationsBuilder.AddComponentParameter(52, "ZIndex", "1");
                annotationsBuilder.AddAttribute(53, "ContentTemplate", (RenderFragment)(contentBuilder => { }));
                annotationsBuilder.CloseComponent();
                annotationsBuilder.OpenComponent<Gauge.CircularGaugeAnnotation>(55);
                annotationsBuilder.AddComponentParameter(56, "Radius", "40%");
                annotationsBuilder.AddComponentParameter(57, "Angle", 180d);
                annotationsBuilder.AddComponentParameter(58, "ZIndex", "1");
                annotationsBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Gauge.CircularGaugeRanges>(60);
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(rangesBuilder =>
            {
                // Each range becomes a black band 10 wide with square ends, laid over the axis
                // line.
                foreach (var (start, end) in GetGaugeRanges())
                {
                    rangesBuilder.OpenComponent<Gauge.CircularGaugeRange>(62);
                    rangesBuilder.AddComponentParameter(63, "Start", start);
                    rangesBuilder.AddComponentParameter(64, "End", end);
                    rangesBuilder.AddComponentParameter(65, "Color", "#000000");
                    rangesBuilder.AddComponentParameter(66, "StartWidth", "10");
                    rangesBuilder.AddComponentParameter(67, "EndWidth", "10");
                    rangesBuilder.AddComponentParameter(68, "RoundedCornerRadius", 0d);
                    rangesBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<Gauge.CircularGaugePointers>(70);
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(pointersBuilder =>
            {
                pointersBuilder.OpenComponent<Gauge.CircularGaugePointer>(72);
                // The value is fetched at render time, so every StateHasChanged moves the needle
                // to the position currently stored for ClientID.
                pointersBuilder.AddComponentParameter(73, "Value", GetPosition());
                pointersBuilder.AddComponentParameter(74, "Radius", "80%");
                pointersBuilder.AddComponentParameter(75, "PointerWidth", 7d);
                pointersBuilder.AddComponentParameter(76, "Color", "#000000");
                pointersBuilder.AddAttribute(77, "ChildContent", (RenderFragment)(pointerBuilder =>
                {
                    pointerBuilder.OpenComponent<Gauge.CircularGaugeCap>(78);
                    pointerBuilder.AddComponentParameter(79, "Radius", 7d);
                    pointerBuilder.AddComponentParameter(80, "Color", "#E0E0E0");
                    pointerBuilder.AddAttribute(81, "ChildContent", (RenderFragment)(capBuilder =>
                    {
                        capBuilder.OpenComponent<Gauge.CircularGaugeCapBorder>(82);
                        capBuilder.AddComponentParameter(83, "Width", 8d);
                        capBuilder.CloseComponent();
                    }));
                    pointerBuilder.CloseComponent();
                    pointerBuilder.OpenComponent<Gauge.CircularGaugeNeedleTail>(85);
                    pointerBuilder.AddComponentParameter(86, "Length", "25%");
                    pointerBuilder.AddComponentParameter(87, "Color", "#000000");
                    pointerBuilder.CloseComponent();
                }));
                pointersBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Splits 0 to endScale360 into ten equal spans by a lazy iterator: in degrees each span is
        /// 36 wide (0–36 … 324–360), in counts 628,000 wide.
        /// </summary>
        private IEnumerable<(double Start, double End)> GetGaugeRanges()
        {
            double segmentSize = endScale360 / 10;
            for (int i = 0; i < 10; i++)
            {
                double start = i * segmentSize;
                double end = (i + 1) * segmentSize;
                yield return (start, end);
            }
        }
        /// <summary>
        /// Holds defaults until LoadConfig replaces it with the loaded configuration.
        /// </summary>
        AppConfig config = new();
        /// <summary>
        /// The config must load before SetUnit, since its Unit picks the starting scale; the unit
        /// is set even when ClientID is blank.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadConfig();
            SetUnit((PositionUnit)config.Unit);
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }
            // Registering a zero entry first means GetPosition finds something for this client
            // before the first reading arrives.
            positionAndCountModel = new PositionAndCountModel() { Position = 0, Counts = 0, Id = ClientID };
            ManagerPositionAndCount.AddPositionAndCount(ClientID, positionAndCountModel);
            // Only the first two characters of Resolution are parsed; for example a value starting
            // with "26" yields 26. int.Parse throws a FormatException if those two characters are
            // not digits.
            if (ManagerEncoderInformation.Dic.TryGetValue(ClientID, out EncoderInformationModel encoderInfo) &&
                !string.IsNullOrEmpty(encoderInfo.Resolution) &&
                encoderInfo.Resolution.Length >= 2)
            {
                resolution = int.Parse(encoderInfo.Resolution.Substring(0, 2));
            }
            // The reader shares the same managers and notification hub, so its readings land in
            // the same dictionary entries this component renders from.
            positionReader = new PositionReader(
                ClientID,
                PositionClient,
                ManagerPositionAndCount,
                ManagerPositionRecorded,
                EventNotification);
            positionReader.PositionUpdated += OnPositionReaderUpdated;
            // Every handler subscribed here is removed again in the explicit IDisposable.Dispose.
            PositionNotification.PositionReadingTypeChanged += NewRefreshRequired;
            EventNotification.ChangeUnit += ChangeUnit;
            EventNotification.SetStartRecording += SetStartRecording;
            EventNotification.OperationalModeChanged += OnOperationalModeChanged;
            EventNotification.OperationalModeDataUpdated += OnOperationalModeDataUpdated;

            // System.Timers.Timer raises Elapsed on thread-pool threads, which is why the handlers
            // marshal renders through InvokeAsync.
            getPositionTimer = new System.Timers.Timer();
            getPositionTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerEvent);
            getPositionTimer.Interval = 150;
            getPositionTimer.AutoReset = true;
            getPositionTimer.Enabled = true;

            getPositionAndRecoredTimer = new System.Timers.Timer();
            getPositionAndRecoredTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerRecordingEvent);
            getPositionAndRecoredTimer.Interval = 150;
            getPositionAndRecoredTimer.AutoReset = true;
            getPositionAndRecoredTimer.Enabled = false;

            positionStr = "0";
            positionValue = 0;
        }
        /// <summary>
        /// Replaces the default config with the one loaded by ConfigService.
        /// </summary>
        private async Task LoadConfig()
        {
            config = await ConfigService!.LoadAsync();
        }
        /// <summary>
        /// Returns 0 when ClientID is blank, the dictionary is empty or has no entry for this
        /// client; otherwise it returns the stored Position.
        /// </summary>
        private double GetPosition()
        {
            if (string.IsNullOrWhiteSpace(ClientID) || ManagerPositionAndCount.Dic.Count == 0 ||
               !ManagerPositionAndCount.IsPositionAndCountExist(ClientID))
            {
                return 0;
            }
            return ManagerPositionAndCount.Dic[ClientID].Position;
        }
        /// <summary>
        /// Hiding and then showing the gauge across two renders removes the gauge component and
        /// creates a new one, so the axis is built from scratch with the new end values and tick
        /// intervals.
        /// </summary>
        private async void ChangeUnit(object? sender, PositionUnit value)
        {
            SetUnit(value);
            gaugeVisible = false;
            await InvokeAsync(StateHasChanged);
            gaugeVisible = true;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The guard covers the case where initialization returned early and no timers exist;
        /// notifications for other clients are ignored.
        /// </summary>
        private void SetStartRecording(object? sender, PairRecord<bool> value)
        {
            if (getPositionTimer == null || getPositionAndRecoredTimer == null)
            {
                return;
            }
            if (value.Id == ClientID)
            {
                if (value.Data == true)
                {
                    // Start
                    getPositionTimer.Enabled = false;
                    // A fresh, empty list replaces any earlier recording for this client, which
                    // also clears its Saved state for the next save.
                    PositionDataRecordListModel positionDataRecordListModel = new PositionDataRecordListModel();
                    positionDataRecordListModel.Id = ClientID;
                    positionDataRecordListModel.PositionDataRecordList = new List<PositionDataRecord>();
                    ManagerPositionRecorded.AddPositionRecorded(ClientID, positionDataRecordListModel);
                    getPositionAndRecoredTimer.Enabled = true;
                    // A new stopwatch, so the duration counts only this recording.
                    stopwatch = new Stopwatch();
                    stopwatch.Start();
                }
                else
                {
                    getPositionAndRecoredTimer.Enabled = false;
                    getPositionTimer.Enabled = true;
                    stopwatch.Stop();
                    // Called without awaiting, so this handler returns while the write may still
                    // be running.
                    SaveRecordedData();
                }
            }
        }

        /// <summary>
        /// Collects candidate folders in priority order and returns the first one that already
        /// exists; when none does, it returns the data root's position-logs folder, which the
        /// Position page creates (an empty string would put the file at the root of the disk). It
        /// never creates a folder.
        /// </summary>
        private string ResolveLocalCsvDirectory()
        {
            List<string> candidates = new List<string>();

            if (!string.IsNullOrWhiteSpace(HostEnvironment.WebRootPath))
            {
                // Priority one is the web root's data/position-logs folder.
                candidates.Add(Path.Combine(HostEnvironment.WebRootPath, "data", "position-logs"));
            }

            if (!string.IsNullOrWhiteSpace(HostEnvironment.ContentRootPath))
            {
                candidates.Add(Path.Combine(HostEnvironment.ContentRootPath, "wwwroot", "data", "position-logs"));

                // Walks the content root and up to three ancestors, stopping early at the
                // filesystem root where Parent is null; the content root itself repeats the
                // candidate just added.
                DirectoryInfo? parent = new DirectoryInfo(HostEnvironment.ContentRootPath);
                int levels = 0;
                while (parent != null && levels < 4)
                {
                    candidates.Add(Path.Combine(parent.FullName, "wwwroot", "data", "position-logs"));
                    parent = parent.Parent;
                    levels++;
                }
            }

            // Then the application base directory and up to four ancestors, covering a build
            // output folder nested below the project.
            string? appBase = AppContext.BaseDirectory;
            if (!string.IsNullOrWhiteSpace(appBase))
            {
                DirectoryInfo? parent = new DirectoryInfo(appBase);
                int levels = 0;
                while (parent != null && levels < 5)
                {
                    candidates.Add(Path.Combine(parent.FullName, "wwwroot", "data", "position-logs"));
                    parent = parent.Parent;
                    levels++;
                }
            }

            // Repeated paths, compared ignoring case, are dropped before the first existing folder
            // is chosen.
            return candidates
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .FirstOrDefault(Directory.Exists) ?? GlobalsShared.DataRootFolder + GlobalsShared.FolderSeparatorChar + GlobalsShared.PositionLogsFolder;
        }

        /// <summary>
        /// Writes only when a record list exists for this client, holds at least one entry and is
        /// not yet marked Saved, so a second stop does not write the same list twice.
        /// </summary>
        private async Task SaveRecordedData()
        {
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }
            if (ManagerPositionRecorded.IsPositionRecodedExist(ClientID))
            {
                if (ManagerPositionRecorded.Dic[ClientID].PositionDataRecordList.Count > 0 && !ManagerPositionRecorded.Dic[ClientID].Saved)
                {
                    try
                    {
                        string today = Utilities.GenerateDateString();
                        // Encoder Serial Number + Position + File Format 
                        string recordFilePath = ResolveLocalCsvDirectory()
                                                       + GlobalsShared.FolderSeparatorChar
                                                       + Utilities.GenerateRecordingFileName(ManagerEncoderInformation.Dic[ClientID].SerialNumber + "_Position", today, GlobalsShared.CsvRecordedFileExt);

                        // A StreamWriter opened on a path creates the file or overwrites an
                        // existing one.
                        using (StreamWriter writer = new StreamWriter(recordFilePath))
                        {
                            foreach (var item in ManagerPositionRecorded.Dic[ClientID].PositionDataRecordList)
                            {
                                // Each line is month/day/year-hour:minute:second:millisecond
                                // followed by position and counts, every field ending in the
                                // separator; parts are not zero-padded, so 5 ms is written as "5".
                                string value = item.CurrentTime.Month + "/" +
                                    item.CurrentTime.Day + "/" +
                                    item.CurrentTime.Year + "-" +
                                    item.CurrentTime.Hour + ":" +
                                    item.CurrentTime.Minute + ":" +
                                    item.CurrentTime.Second + ":" +
                                    item.CurrentTime.Millisecond + GlobalsShared.CsvSeparatorChar +
                                    item.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + GlobalsShared.CsvSeparatorChar +
                                    item.Counts + GlobalsShared.CsvSeparatorChar;
                                writer.WriteLine(value);
                            }
                        }
                        // TimeSpan text is hh:mm:ss.fffffff, so splitting at the dot keeps whole
                        // seconds; for example 00:01:23.4567890 becomes "00:01:23".
                        ManagerPositionRecorded.Dic[ClientID].Duration = stopwatch.Elapsed.ToString().Split('.')[0];
                        ToastData toastData = new ToastData();
                        toastData.Title = "Recording has stoped";
                        toastData.Content = "Collected records: " + ManagerPositionRecorded.Dic[ClientID].PositionDataRecordList.Count + "<br/>" +
                                            "Duration: " + ManagerPositionRecorded.Dic[ClientID].Duration;
                        toastData.TimeOut = 5000;
                        toastData.CssClass = "e-toast-info";
                        toastData.Icon = "e-info toast-icons";
                        // The summary goes to the shared ToastNotification service.
                        ToastNotification.ToastMsg = toastData;

                        // Saved and Date are set only after the file and toast succeed; an
                        // exception leaves the list unsaved.
                        ManagerPositionRecorded.Dic[ClientID].Saved = true;
                        ManagerPositionRecorded.Dic[ClientID].Date = today;
                        await InvokeAsync(StateHasChanged);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ClientID + ": Save recorded data error:");
                        Console.WriteLine(ex.ToString());
                        ToastData errorToastData = new ToastData();
                        errorToastData.Title = "Recording could not be saved";
                        errorToastData.Content = ex.Message;
                        errorToastData.TimeOut = 5000;
                        errorToastData.CssClass = "e-toast-danger";
                        errorToastData.Icon = "e-error toast-icons";
                        ToastNotification.ToastMsg = errorToastData;
                    }
                }
            }
        }
        private async void NewRefreshRequired(object? sender, PositionReadingType value)
        {
        }
        /// <summary>
        /// Degrees and mils both get a 0–360 scale with 30/10 ticks; counts get 0–6,280,000 with
        /// ticks every 785,000 and 157,000. A value outside these three cases keeps the previous
        /// scale but still updates positionUnit.
        /// </summary>
        private void SetUnit(PositionUnit unit)
        {
            switch (unit)
            {
                case PositionUnit.Degree:
                    endScale360 = 360.0;
                    endScale359 = 359.9;
                    majorTicksInterval = 30.0;
                    minorTicksInterval = 10.0;
                    break;
                case PositionUnit.Mils:
                    endScale360 = 360.0;
                    endScale359 = 359.9;
                    majorTicksInterval = 30.0;
                    minorTicksInterval = 10.0;
                    break;
                case PositionUnit.Counts:
                    endScale360 = 6.28 * 1000 * 1000;
                    endScale359 = 6.278 * 1000 * 1000;
                    majorTicksInterval = 785000;
                    minorTicksInterval = 157000;
                    break;
            }
            positionUnit = unit;
        }

        private async void OnTimerEvent(Object? source, ElapsedEventArgs? e)
        {
            // Returns before doing anything once disposed, while operational mode supplies
            // readings, or when no reader exists.
            if (_disposed || operationalMode || positionReader == null)
            {
                return;
            }

            // 중복 호출 방지 - 이전 tick이 아직 실행 중이면 skip
            if (isTimerTickRunning)
            {
                Console.WriteLine(ClientID + ": Skip timer tick - previous tick still running");
                return;
            }
            isTimerTickRunning = true;
            try
            {
                // The reader counts ticks against updateSignalInterval; when it signals, this tick
                // raises the signal-amplitude notification and skips the position read.
                if (positionReader.RegisterTickAndCheckSignal(updateSignalInterval))
                {
                    EventNotification.NotifyOn_GetSignalAmplitude(ClientID);
                    return;
                }

                // The reader stores the result in the shared managers and raises PositionUpdated,
                // which re-renders the dial.
                await positionReader.ReadPositionAndCountsAsync(resolution, positionUnit);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ClientID + ": OnTimerEvent error:");
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // Cleared in finally so that an exception during the read still lets later ticks
                // run.
                isTimerTickRunning = false;
            }
        }

        /// <summary>
        /// Same early exits as the polling tick; the read also appends each reading to the current
        /// recording list.
        /// </summary>
        private async void OnTimerRecordingEvent(Object? source, ElapsedEventArgs? e)
        {
            if (_disposed || operationalMode || positionReader == null)
            {
                return;
            }

            try
            {
                await positionReader.ReadAndRecordPositionAndCountsAsync(resolution, positionUnit);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Switching the mode either way resets the graph counter, so the first forwarded reading
        /// is always the fifth after the switch.
        /// </summary>
        private void OnOperationalModeChanged(object? sender, PairRecord<bool> value)
        {
            if (value.Id == ClientID)
            {
                operationalMode = value.Data;
                operationalModeGraphCounter = 0;
            }
        }

        /// <summary>
        /// Acts only while operational mode is on, the data targets this client and is present and
        /// marked Valid.
        /// </summary>
        private async void OnOperationalModeDataUpdated(object? sender, PairRecord<OperationalModeDataDto> value)
        {
            if (_disposed || !operationalMode || value.Id != ClientID || value.Data == null || !value.Data.Valid)
            {
                return;
            }

            try
            {
                // Counts are converted to a position with the same resolution and unit the polling
                // path uses, so both paths store comparable values.
                int counts = (int)value.Data.Counts;
                PositionAndCountModel model = new PositionAndCountModel
                {
                    Id = ClientID,
                    Counts = counts,
                    Position = Utilities.ConvertCountsToPosition(counts, resolution, positionUnit)
                };

                // Replaces the shared entry with a new model object, so GetPosition and other
                // readers of the dictionary see the pushed reading.
                ManagerPositionAndCount.Dic[ClientID] = model;

                // A reading is recorded only while a recording is in progress, which is when the
                // recording timer is enabled, and only if a record list exists.
                if (getPositionAndRecoredTimer?.Enabled == true && ManagerPositionRecorded.Dic.TryGetValue(ClientID, out PositionDataRecordListModel? recordModel))
                {
                    recordModel.PositionDataRecordList.Add(new PositionDataRecord
                    {
                        CurrentTime = DateTime.Now,
                        Value = model.Position,
                        Counts = model.Counts
                    });
                }

                // Only every fifth reading is forwarded to the graph, while the position
                // notification below goes out for every reading.
                operationalModeGraphCounter++;
                if (operationalModeGraphCounter % OperationalModeGraphInterval == 0)
                {
                    operationalModeGraphCounter = 0;
                    EventNotification.NotifyOn_NewPositionDataRecord(new PairRecord<PositionDataRecord>
                    {
                        Id = ClientID,
                        Data = new PositionDataRecord
                        {
                            CurrentTime = DateTime.Now,
                            Value = model.Position,
                            Counts = model.Counts
                        }
                    });
                }

                EventNotification.NotifyOn_NewPositionAndCount(model);
                positionValue = model.Position;
                // Marshals the render onto the component's dispatcher, since this event may be
                // raised from another thread.
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ClientID + ": Operational mode position error:");
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Runs when the reader has stored a new reading; it copies the stored position and
        /// re-renders so the needle moves.
        /// </summary>
        private async Task OnPositionReaderUpdated()
        {
            positionValue = ManagerPositionAndCount.Dic[ClientID].Position;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Calls made through IDisposable, as the framework makes when disposing components, run
        /// the explicit implementation below, not this method.
        /// </summary>
        public void Dispose()
        {
        }

        void IDisposable.Dispose()
        {
            // Set first so that timer callbacks already queued return at their first check.
            _disposed = true;
            if (getPositionTimer != null)
            {
                getPositionTimer.Enabled = false;
                getPositionTimer.Dispose();
            }
            if (getPositionAndRecoredTimer != null)
            {
                getPositionAndRecoredTimer.Enabled = false;
                getPositionAndRecoredTimer.Dispose();
            }
            if (positionReader != null)
            {
                positionReader.PositionUpdated -= OnPositionReaderUpdated;
            }
            // Unsubscribing here keeps the long-lived notification services from holding on to
            // this component and calling it after disposal.
            PositionNotification.PositionReadingTypeChanged -= NewRefreshRequired;
            EventNotification.ChangeUnit -= ChangeUnit;
            EventNotification.SetStartRecording -= SetStartRecording;
            EventNotification.OperationalModeChanged -= OnOperationalModeChanged;
            EventNotification.OperationalModeDataUpdated -= OnOperationalModeDataUpdated;
        }

        Dictionary<string, double> positionValueDic = new Dictionary<string, double>();

        /// <summary>
        /// Fixes the render mode to interactive server, so the timers, event handlers and
        /// re-renders run on the server over a live connection.
        /// </summary>
        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
