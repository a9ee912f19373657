/*
 * Draws live encoder sine and cosine samples as a scatter of (cos, sin) points on a chart that
 * also shows two reference circles, the shaded ring between them and centre cross lines. A parent
 * component drives it through its public methods. A start method selects the channel on the
 * instrument, loads that channel's amplitude limits and rebuilds the circles and axes. It then
 * starts a System.Timers timer whose ticks poll the position client, drop zero and repeated
 * readings, append points and refresh the chart on the renderer context. Repeated identical
 * readings raise a shaft-rotation warning through a callback that fires only when that state
 * flips. Saved, offset-compensated results can be shown again with an out-of-range check, and
 * after every axis change a JS measurement loop adjusts the margins until the plot area is square.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Charts;
using Shared.Enums;
using Shared.Models;
using System.Collections.Generic;

namespace Frontend.Web.Components.Pages.SignalVerification
{
    // ------------------------------------------------------------------ //
    //  Composant Lissajous — vérification des signaux sin/cos
    // ------------------------------------------------------------------ //
    [Route("/signalverification_lissajous")]
    [InteractiveServerRenderMode]
    public class SignalVerification_Lissajous : ComponentBase, IDisposable
    {
        /// <summary>
        /// Series and marker colour for each channel. The same mapping from channel key to colour
        /// is repeated in every method that switches channel, and an unknown key falls back to the
        /// fine colour.
        /// </summary>
        private const string FineChannelColor = "#174450";
        private const string MediumChannelColor = "#d7df23";
        private const string CoarseChannelColor = "#029993";

        /// <summary>
        /// Outcome of TrackSample for one non-zero reading. Accept plots it, SkipDuplicate drops a
        /// repeat before the run reaches the window, and ShowWarning marks a run of
        /// StableSampleWindowSize or more identical readings.
        /// </summary>
        private enum SampleDecision
        {
            Accept,
            SkipDuplicate,
            ShowWarning
        }

        /// <summary>
        /// Point XY minimal.
        /// </summary>
        public class XYPoint
        {
            /// <summary>
            /// Sample points hold the cosine reading in X and the sine reading in Y. The same type
            /// also carries circle and centre-line vertices.
            /// </summary>
            public double X { get; set; }
            public double Y { get; set; }
        }

        /// <summary>
        /// Point affichage spécifique au style Annulus ("High" = borne haute, "Low" = borne basse).
        /// </summary>
        public class XRangePoint
        {
            /// <summary>
            /// One vertical slice of the shaded ring at abscissa X. The chart fills between Low and
            /// High; see BuildAnnulus for how both are derived.
            /// </summary>
            public double X { get; set; }
            public double High { get; set; }
            public double Low { get; set; }
        }

        /// <summary>
        /// Used to load reference limits and to select the channel during a channel change. While
        /// null or empty, the default 500/200 radii and ±800 axes stay in place. Sampling ticks use
        /// the client id passed to the start methods instead.
        /// </summary>
        [Parameter]
        public string? ClientID { get; set; }

        /// <summary>
        /// Notifie si la dernière série présente 10 valeurs consécutives identiques.
        /// </summary>
        [Parameter]
        public EventCallback<bool> ShaftRotationWarningChanged { get; set; }

        private string lissajousBackground { get; set; } = "#ffffff";
        private string currentSeriesChartColor = FineChannelColor;
        /// <summary>
        /// Defaults that apply until the instrument's limits load. UpdateReferenceRadiiAsync
        /// overwrites all five values, while ApplyFinalResultAxisScale overwrites only the three
        /// axis values.
        /// </summary>
        private double referenceRadiusOuter = 500;
        private double referenceRadiusInner = 200;
        private double axisMin = -800;
        private double axisMax = 800;
        private double axisInterval = 400;

        /// <summary>
        /// Starts true so the first chart Loaded event runs the square measurement.
        /// RequestSquareCheck sets it again after every axis change, and OnChartLoaded clears it
        /// once the plot is square or the round limit is reached.
        /// </summary>
        private bool squareCheckPending = true;
        private SfChart? lissajousChartRef;
        /// <summary>
        /// Turns on every zoom and pan gesture and the zoom toolbar. Only ShowSavedChannelAsync
        /// sets it and StopSinCosSampling clears it, so live collection is never zoomable.
        /// </summary>
        private bool showZoomToolbar = false;
        /// <summary>
        /// Makes the first-render limit load run only once per component instance.
        /// </summary>
        private bool referenceRadiiLoaded = false;

        /// <summary>
        /// Marges ajoutées au rayon de référence pour l'échelle affichée, selon le canal.
        /// </summary>
        private const double FineAxisRadiusMargin = 300.0;
        /// <summary>
        /// With a reference radius of 500, the margins give axes of ±800 for the fine channel, ±600
        /// for the medium channel and ±700 for the coarse channel.
        /// </summary>
        private const double MediumAxisRadiusMargin = 100.0;
        private const double CoarseAxisRadiusMargin = 200.0;

        /// <summary>
        /// Échelle fixe appliquée pour le "Résultat Final" (±800).
        /// </summary>
        private const double FinalResultAxisRadius = 800.0;

        /// <summary>
        /// Marge de base (px) entre le bord du cadre du graphique et le tracé.
        /// </summary>
        private const double BaseChartMargin = 10.0;

        /// <summary>
        /// Ajout total de marge (X, Y) en px de tracé pour que le graphique soit parfaitement carré,
        /// calculé après mesure JS du cadre réel ; réutilisé pour tous les affichages/échelles.
        /// </summary>
        private double squareMarginX = 0;
        /// <summary>
        /// BuildChartContent splits each margin equally between both sides. For example, a
        /// squareMarginX of 40 adds 20 px left and 20 px right on top of BaseChartMargin.
        /// </summary>
        private double squareMarginY = 0;

        /// <summary>
        /// Maximum rounds of square measure/correction.
        /// </summary>
        private const int MaxSquareRounds = 5;
        /// <summary>
        /// Counts measurement rounds since the last RequestSquareCheck. It is reset there, so each
        /// axis change gets its own MaxSquareRounds budget.
        /// </summary>
        private int squareCheckRounds = 0;
        /// <summary>
        /// A 0/1 flag taken with Interlocked so only one measurement pass runs at a time. A Loaded
        /// event that arrives while the flag is held is dropped, not queued.
        /// </summary>
        private int squareCheckBusy = 0;

        /// <summary>
        /// Only one timer exists at a time. Both start methods call StopSinCosSampling first, which
        /// detaches both possible handlers and disposes the timer.
        /// </summary>
        private System.Timers.Timer? sinCosTimer;
        private string? sinCosClientId;
        /// <summary>
        /// Checked when a tick starts, again after the network call, and for every batch item.
        /// Stopping or switching channel therefore makes ticks already in flight discard their
        /// results.
        /// </summary>
        private bool sinCosSamplingActive;
        /// <summary>
        /// A 0/1 guard shared by both tick handlers. With AutoReset the timer fires every period
        /// even while the previous await is still pending, and an overlapping tick simply returns.
        /// </summary>
        private int sinCosTickBusy;
        /// <summary>
        /// Parent callback, invoked on the renderer context with the total plotted point count
        /// after each tick that added points.
        /// </summary>
        private Func<int, Task>? sinCosSampleReceivedCallback;
        /// <summary>
        /// Polling period in milliseconds for single-sample mode; batch mode uses
        /// sinCosBatchSamplePeriodMs instead.
        /// </summary>
        private const int sinCosSamplePeriodMs = 80;
        /// <summary>
        /// Number of consecutive identical readings, counting the first, at which TrackSample
        /// switches from skipping to warning.
        /// </summary>
        private const int StableSampleWindowSize = 10;
        /// <summary>
        /// Last value sent to ShaftRotationWarningChanged, so the callback fires only when the
        /// warning flips.
        /// </summary>
        private bool lastStableSamplesDetected;

        /// <summary>
        /// Re-entrancy guard for channel switching — while true, timer callbacks and the warning
        /// flag must not overwrite the cleared state.
        /// </summary>
        private bool _changingChannel;
        /// <summary>
        /// Copy of the last accepted reading, compared field by field with each new one. It is null
        /// after a reset, so the next reading is always accepted.
        /// </summary>
        private PositionSinCosModel? lastNonZeroSample;
        /// <summary>
        /// Length of the current run of identical readings; it is 1 right after an accepted
        /// reading.
        /// </summary>
        private int consecutiveSameSampleCount;

        /// <summary>
        /// Vertices of the maximum-amplitude circle. BuildReferenceCircle clears and refills this
        /// list in place rather than replacing it.
        /// </summary>
        public List<XYPoint> ChartPointsMax { get; set; } = new();
        public List<XYPoint> ChartPointsMin { get; set; } = new();
        /// <summary>
        /// Plotted samples as (cos, sin) pairs for either the live channel or a redisplayed saved
        /// channel.
        /// </summary>
        public List<XYPoint> ChartPointsCurrentValues { get; set; } = new();
        /// <summary>
        /// BuildCenterLines replaces both lists rather than clearing them. Each holds two points
        /// spanning the current axis range.
        /// </summary>
        public List<XYPoint> CenterLineHorizontal { get; set; } = new();
        public List<XYPoint> CenterLineVertical { get; set; } = new();
        /// <summary>
        /// Upper and lower halves of the shaded ring between the two circles, refilled in place by
        /// BuildAnnulus.
        /// </summary>
        public List<XRangePoint> AnnulusTop { get; set; } = new();
        public List<XRangePoint> AnnulusBottom { get; set; } = new();
        /// <summary>
        /// Offset-compensated results keyed by channel key string. Both start methods clear it, and
        /// SaveCurrentSamplesAs overwrites one key at a time.
        /// </summary>
        public Dictionary<string, List<XYPoint>> SavedChannelSamples { get; } = new();

        /// <summary>
        /// Channel sent with every tick's request. It is set by the start methods and by
        /// ChangeCollectionChannelAsync.
        /// </summary>
        private ChannelType sinCosChannelType = ChannelType.Fine;
        /// <summary>
        /// Readings requested per batch tick, clamped to at least 1 when batch sampling starts.
        /// </summary>
        private int sinCosBatchSize = 10;
        private const int sinCosBatchSamplePeriodMs = 60;

        /// <summary>
        /// True when any sample plotted in the last display lies outside the reference
        /// annulus (below the minimum or above the maximum circle) — shown to the operator
        /// as a signal minimum/maximum warning.
        /// </summary>
        public bool SignalOutOfRange { get; private set; }

        private Theme Theme { get; set; }

        /// <summary>
        /// When false, channel-change / view-selection jumps straight to the "final result"
        /// scale (±800, 400/div) instead of adjusting it gradually.
        /// </summary>
        [Parameter]
        public bool AutoScaleEnabled { get; set; }


        // ------------------------------------------------------------------ //
        //  Rendu
        // ------------------------------------------------------------------ //

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The render tree is written by hand. Sequence numbers are fixed per call site so
            // Blazor's diffing can match frames between renders; changing them makes components be
            // recreated.
            builder.OpenComponent<TabTitle>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "id", "lissajousHost");
            // The host div and the chart both fill their parent. The chart ID is the one the
            // square-measurement JS call looks up.
            builder.OpenComponent<SfChart>(3);
            builder.AddComponentParameter(4, "ID", "lissajousChart");
            builder.AddComponentParameter(5, "EnableAnimation", false);
            builder.AddComponentParameter(6, "Width", "100%");
            builder.AddComponentParameter(7, "Height", "100%");
            builder.AddComponentParameter(8, "Background", lissajousBackground);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildChartContent);
            // Captures the chart instance used for RefreshAsync after data or margin changes. It
            // is null before the first render, and every caller checks for that.
            builder.AddComponentReferenceCapture(10, value => lissajousChartRef = (SfChart)value);
            builder.CloseComponent();
            builder.CloseElement();

            // Inline style block that injects lissajousBackground into both the host rule and the
            // chart rule, so one field sets both.
            builder.OpenElement(11, "style");
            builder.AddMarkupContent(12, @"
    /* Fills the parent's square; min-size 0 and overflow hidden let it shrink below the SVG the chart
       last rendered, so the chart re-measures to the new size on resize. */
    #lissajousHost {
        width: 100%;
        height: 100%;
        min-width: 0;
        min-height: 0;
        overflow: hidden;
        background-color: ");
            builder.AddContent(13, lissajousBackground);
            builder.AddMarkupContent(14, @";
        border-radius: 25px;
    }

    #lissajousChart {
        width: 100%;
        height: 100%;
        background-color: ");
            builder.AddContent(15, lissajousBackground);
            builder.AddMarkupContent(16, @";
        border-radius: 25px;
        border-color: black;
    }


    #lissajousChart_ChartBorder {
        border-radius: 25px;
        border-color: black;
    }
");
            builder.CloseElement();
        }

        /// <summary>
        /// Rebuilt on every render, so the zoom flags, square margins and axis bounds take effect
        /// at the next StateHasChanged followed by a chart refresh.
        /// </summary>
        private void BuildChartContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartTooltipSettings>(0);
            builder.AddComponentParameter(1, "Enable", false);
            builder.CloseComponent();

            builder.OpenComponent<ChartTitleStyle>(2);
            builder.AddComponentParameter(3, "TextOverflow", Syncfusion.Blazor.Charts.TextOverflow.Trim);
            builder.AddComponentParameter(4, "Color", "black");
            builder.AddComponentParameter(5, "FontFamily", "Helvetica");
            builder.CloseComponent();

            builder.OpenComponent<ChartZoomSettings>(6);
            builder.AddComponentParameter(7, "EnableMouseWheelZooming", showZoomToolbar);
            builder.AddComponentParameter(8, "EnablePinchZooming", showZoomToolbar);
            builder.AddComponentParameter(9, "EnableSelectionZooming", showZoomToolbar);
            builder.AddComponentParameter(10, "EnablePan", showZoomToolbar);
            builder.AddComponentParameter(11, "Mode", Syncfusion.Blazor.Charts.ZoomMode.XY);
            builder.AddComponentParameter(12, "ToolbarDisplayMode",
                showZoomToolbar ? Syncfusion.Blazor.Charts.ToolbarMode.Always : Syncfusion.Blazor.Charts.ToolbarMode.None);
            builder.CloseComponent();

            builder.OpenComponent<ChartEvents>(13);
            // The Loaded event drives the square measurement loop in OnChartLoaded after each draw
            // of the chart.
            builder.AddComponentParameter(14, "Loaded", new Action<LoadedEventArgs>(OnChartLoaded));
            builder.CloseComponent();

            builder.OpenComponent<ChartMargin>(15);
            // Half of each accumulated square correction goes to each side, which keeps the plot
            // area centred.
            builder.AddComponentParameter(16, "Left", BaseChartMargin + squareMarginX / 2);
            builder.AddComponentParameter(17, "Right", BaseChartMargin + squareMarginX / 2);
            builder.AddComponentParameter(18, "Top", BaseChartMargin + squareMarginY / 2);
            builder.AddComponentParameter(19, "Bottom", BaseChartMargin + squareMarginY / 2);
            builder.CloseComponent();

            // Both axes get identical bounds and interval. Equal data units on X and Y, combined
            // with a square plot area, make a circle of samples appear round.
            AddAxis<ChartPrimaryXAxis>(builder, 20);
            AddAxis<ChartPrimaryYAxis>(builder, 21);

            builder.OpenComponent<ChartSeriesCollection>(22);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildSeries);
            builder.CloseComponent();

            builder.OpenComponent<ChartLegendSettings>(24);
            builder.AddComponentParameter(25, "Visible", false);
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives each axis its own sequence space, so both calls can reuse the inner
        /// numbers 0 to 7.
        /// </summary>
        private void AddAxis<TAxis>(RenderTreeBuilder builder, int sequence) where TAxis : IComponent
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TAxis>(0);
            builder.AddComponentParameter(1, "ValueType", Syncfusion.Blazor.Charts.ValueType.Double);
            builder.AddComponentParameter(2, "Minimum", axisMin);
            builder.AddComponentParameter(3, "Maximum", axisMax);
            builder.AddComponentParameter(4, "Interval", axisInterval);
            builder.AddComponentParameter(5, "LabelFormat", "");
            builder.AddComponentParameter(6, "EdgeLabelPlacement", Syncfusion.Blazor.Charts.EdgeLabelPlacement.Shift);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildAxisStyle);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void BuildAxisStyle(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartAxisLabelStyle>(0);
            builder.AddComponentParameter(1, "FontFamily", "Montserrat");
            builder.CloseComponent();

            builder.OpenComponent<ChartAxisMajorGridLines>(2);
            builder.AddComponentParameter(3, "Width", 1.0);
            builder.AddComponentParameter(4, "DashArray", "2,3");
            builder.AddComponentParameter(5, "Color", "#9a9a9a");
            builder.CloseComponent();

            builder.OpenComponent<ChartAxisLineStyle>(6);
            builder.AddComponentParameter(7, "Width", 1.0);
            builder.AddComponentParameter(8, "Color", "#000000");
            builder.CloseComponent();
        }

        /// <summary>
        /// Series are declared in this order: ring, cross lines, circles, then the sample scatter.
        /// Each helper wraps its series in a region, so their fixed inner sequence numbers do not
        /// collide.
        /// </summary>
        private void BuildSeries(RenderTreeBuilder builder)
        {
            AddAnnulusSeries(builder, 0, AnnulusTop);
            AddAnnulusSeries(builder, 1, AnnulusBottom);
            AddLineSeries(builder, 2, CenterLineHorizontal, 1.0);
            AddLineSeries(builder, 3, CenterLineVertical, 1.0);
            AddLineSeries(builder, 4, ChartPointsMax, 1.5);
            AddLineSeries(builder, 5, ChartPointsMin, 1.5);

            builder.OpenComponent<ChartSeries>(6);
            builder.AddComponentParameter(7, "DataSource", ChartPointsCurrentValues);
            builder.AddComponentParameter(8, "Name", "");
            builder.AddComponentParameter(9, "XName", "X");
            builder.AddComponentParameter(10, "YName", "Y");
            builder.AddComponentParameter(11, "Width", 0.0);
            builder.AddComponentParameter(12, "Opacity", 1.0);
            builder.AddComponentParameter(13, "Type", Syncfusion.Blazor.Charts.ChartSeriesType.Scatter);
            // The series fill, marker fill and marker border all read currentSeriesChartColor, so
            // assigning that one field recolours the whole sample series.
            builder.AddComponentParameter(14, "Fill", currentSeriesChartColor);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(marker =>
            {
                marker.OpenComponent<ChartMarker>(0);
                marker.AddComponentParameter(1, "IsFilled", true);
                marker.AddComponentParameter(2, "Fill", currentSeriesChartColor);
                marker.AddComponentParameter(3, "Visible", true);
                marker.AddComponentParameter(4, "Height", 6.0);
                marker.AddComponentParameter(5, "Width", 6.0);
                marker.AddComponentParameter(6, "Shape", Syncfusion.Blazor.Charts.ChartShape.Circle);
                marker.AddAttribute(7, "ChildContent", (RenderFragment)(border =>
                {
                    border.OpenComponent<ChartMarkerBorder>(0);
                    border.AddComponentParameter(1, "Color", currentSeriesChartColor);
                    border.AddComponentParameter(2, "Width", 1.0);
                    border.CloseComponent();
                }));
                marker.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Range-area series that fills between each point's Low and High. Two are needed because
        /// the upper and lower halves of the ring are built as separate lists.
        /// </summary>
        private static void AddAnnulusSeries(RenderTreeBuilder builder, int sequence, List<XRangePoint> dataSource)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ChartSeries>(0);
            builder.AddComponentParameter(1, "DataSource", dataSource);
            builder.AddComponentParameter(2, "Name", "");
            builder.AddComponentParameter(3, "XName", "X");
            builder.AddComponentParameter(4, "High", "High");
            builder.AddComponentParameter(5, "Low", "Low");
            builder.AddComponentParameter(6, "Type", Syncfusion.Blazor.Charts.ChartSeriesType.RangeArea);
            builder.AddComponentParameter(7, "Fill", "#f5f5f5");
            builder.AddComponentParameter(8, "Opacity", 0.6);
            // Markers are hidden so only the filled area is drawn; AddLineSeries uses the same
            // fragment.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildHiddenMarker);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Grey line through the given points, used for the two cross lines and the two reference
        /// circles.
        /// </summary>
        private static void AddLineSeries(RenderTreeBuilder builder, int sequence, List<XYPoint> dataSource, double width)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ChartSeries>(0);
            builder.AddComponentParameter(1, "DataSource", dataSource);
            builder.AddComponentParameter(2, "Name", "");
            builder.AddComponentParameter(3, "XName", "X");
            builder.AddComponentParameter(4, "YName", "Y");
            builder.AddComponentParameter(5, "Width", width);
            builder.AddComponentParameter(6, "Opacity", 1.0);
            builder.AddComponentParameter(7, "Type", Syncfusion.Blazor.Charts.ChartSeriesType.Line);
            builder.AddComponentParameter(8, "Fill", "#9a9a9a");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildHiddenMarker);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void BuildHiddenMarker(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChartMarker>(0);
            builder.AddComponentParameter(1, "Visible", false);
            builder.CloseComponent();
        }


        // ------------------------------------------------------------------ //
        //  Init
        // ------------------------------------------------------------------ //

        protected override void OnInitialized()
        {
            Theme = ThemeHelper.ThemeHelper.GetCurrentTheme(NavigationManager.Uri);
            // Builds the default geometry synchronously, so the first render already shows the
            // circles, ring and cross lines with the 500/200 defaults.
            BuildReferenceCircle(ChartPointsMax, referenceRadiusOuter);
            BuildReferenceCircle(ChartPointsMin, referenceRadiusInner);
            BuildAnnulus(AnnulusTop, AnnulusBottom, referenceRadiusInner, referenceRadiusOuter);
            BuildCenterLines();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Limits load once, after the first render, and only when ClientID is set. Later
            // renders and parameter updates never reload them here.
            if (!firstRender || referenceRadiiLoaded || string.IsNullOrEmpty(ClientID))
                return;

            referenceRadiiLoaded = true;

            // Loads the fine channel's limits, which is the channel the sampling methods default
            // to. Any failure leaves the defaults on screen.
            try
            {
                await UpdateReferenceRadiiAsync(ChannelType.Fine);
                await InvokeAsync(StateHasChanged);
            }
            catch
            {
                // Le chart utilise les valeurs par defaut si l'API n'est pas prete.
            }
        }

        /// <summary>
        /// The order matters: axis bounds are set before BuildCenterLines copies axisMin and
        /// axisMax into the cross lines, and both circles and the ring are rebuilt in place from
        /// the new radii. This method reads ClientID, not the client id given to the start methods.
        /// </summary>
        private async Task UpdateReferenceRadiiAsync(ChannelType channelType)
        {
            if (string.IsNullOrEmpty(ClientID))
                return;

            referenceRadiusOuter = await PositionClient.GetSignalAmplitudeMaxLimitAsync(ClientID, channelType);
            referenceRadiusInner = await PositionClient.GetSignalAmplitudeMinLimitAsync(ClientID, channelType);
            UpdateAxisBounds(referenceRadiusOuter, channelType);
            BuildReferenceCircle(ChartPointsMax, referenceRadiusOuter);
            BuildReferenceCircle(ChartPointsMin, referenceRadiusInner);
            BuildAnnulus(AnnulusTop, AnnulusBottom, referenceRadiusInner, referenceRadiusOuter);
            BuildCenterLines();
        }

        /// <summary>
        /// Échelle affichée pour un rayon de référence donné : la marge du canal est ajoutée au
        /// rayon de référence, le même axe en X et en Y garantissant une grille carrée.
        /// </summary>
        private void UpdateAxisBounds(double outerRadius, ChannelType channelType)
        {
            // A negative limit is used by its magnitude, and a zero limit falls back to 500, so
            // the axes never collapse. Example: a coarse channel with an outer limit of 600 gives
            // half = 600 + 200 = 800, axes from −800 to 800 and an interval of 400.
            double radius = Math.Abs(outerRadius);
            if (radius <= 0)
            {
                radius = 500;
            }

            double half = radius + GetAxisRadiusMargin(channelType);
            axisMin = -half;
            axisMax = half;

            // Une graduation principale tous les demi-axes.
            axisInterval = half / 2;

            // Changing the axes can change the plot's aspect, so the margins are re-checked on the
            // next Loaded event.
            RequestSquareCheck();
        }

        /// <summary>
        /// Queues a measure/correct pass of the chart's real square-ness.
        /// </summary>
        private void RequestSquareCheck()
        {
            // The accumulated margins are kept and only the round counter restarts. The next pass
            // therefore corrects from the previous result rather than from zero.
            squareCheckPending = true;
            squareCheckRounds = 0;
        }

        /// <summary>
        /// Measures the plot area once the chart is loaded and adjusts the margins until it is square.
        /// </summary>
        private void OnChartLoaded(LoadedEventArgs args)
        {
            // Once the plot has been found square, nothing happens until the next axis change.
            if (!squareCheckPending)
            {
                return;
            }

            // Interlocked, not plain field: re-raised on refresh and callbacks can overlap.
            if (Interlocked.CompareExchange(ref squareCheckBusy, 1, 0) != 0)
            {
                return;
            }

            // Runs on the renderer context. The Loaded handler returns at once while the
            // measurement continues, and the busy flag is released only in finally.
            InvokeAsync(async () =>
            {
                try
                {
                    // The JS helper returns [width, height] of the chart's plot area in px. A
                    // shorter or null result ends the pass without clearing pending, so the next
                    // Loaded event retries.
                    var size = await JS.InvokeAsync<double[]?>(
                        "talranorChartExport.plotAreaSize", "lissajousChart");
                    if (size is null || size.Length < 2)
                    {
                        return;
                    }

                    var diff = size[0] - size[1];
                    // A difference under 1 px counts as square. The pre-increment counts this
                    // round, so at most MaxSquareRounds corrections run before pending is cleared,
                    // even if the plot never becomes square.
                    if (Math.Abs(diff) < 1.0 || ++squareCheckRounds > MaxSquareRounds)
                    {
                        squareCheckPending = false;
                        return;
                    }

                    // diff>0: too wide → give back Y margin first, then add the rest to X.
                    // diff<0: too tall → give back X margin first, then add the rest to Y.
                    if (diff > 0)
                    {
                        // Example: width 520, height 500 and squareMarginY 8 give diff 20 and cutY
                        // 8. The Y margin drops to 0 and the X margin grows by 12, so the width
                        // falls to 508 and the height rises to 508.
                        var cutY = Math.Min(squareMarginY, diff);
                        squareMarginY -= cutY;
                        squareMarginX += diff - cutY;
                    }
                    else
                    {
                        // Mirror case. A margin never goes below zero because at most its current
                        // value is removed.
                        var cutX = Math.Min(squareMarginX, -diff);
                        squareMarginX -= cutX;
                        squareMarginY += -diff - cutX;
                    }

                    // The re-render applies the new margins, and the refresh redraws the chart,
                    // whose Loaded event starts the next round.
                    StateHasChanged();
                    if (lissajousChartRef is not null)
                    {
                        await lissajousChartRef.RefreshAsync();
                    }
                }
                catch
                {
                    // No DOM measure available, leave as is.
                }
                finally
                {
                    Interlocked.Exchange(ref squareCheckBusy, 0);
                }
            });
        }

        /// <summary>
        /// Applique l'échelle de "Résultat Final" (±800, 400/div).
        /// </summary>
        private void ApplyFinalResultAxisScale()
        {
            // Fixed scale that ignores channel limits. The circles and ring keep their radii; only
            // the axes and cross lines change.
            axisMin = -FinalResultAxisRadius;
            axisMax = FinalResultAxisRadius;
            axisInterval = 400;
            RequestSquareCheck();
            BuildCenterLines();
        }

        private void BuildCenterLines()
        {
            // Creates new list instances on every call and reads axisMin and axisMax. It must
            // follow every axis change so the cross lines keep spanning the whole plot.
            CenterLineHorizontal = new List<XYPoint>
            {
                new XYPoint { X = axisMin, Y = 0 },
                new XYPoint { X = axisMax, Y = 0 }
            };

            CenterLineVertical = new List<XYPoint>
            {
                new XYPoint { X = 0, Y = axisMin },
                new XYPoint { X = 0, Y = axisMax }
            };
        }

        /// <summary>
        /// A null or unknown key maps to Fine, matching the colour fallback.
        /// </summary>
        private static ChannelType GetChannelType(string? channelKey)
        {
            return channelKey switch
            {
                "Medium" => ChannelType.Medium,
                "Coarse" => ChannelType.Coarse,
                _ => ChannelType.Fine
            };
        }

        private static double GetAxisRadiusMargin(ChannelType channelType)
        {
            return channelType switch
            {
                ChannelType.Medium => MediumAxisRadiusMargin,
                ChannelType.Coarse => CoarseAxisRadiusMargin,
                _ => FineAxisRadiusMargin
            };
        }

        private static void BuildAnnulus(List<XRangePoint> top, List<XRangePoint> bottom, double innerR, double outerR)
        {
            top.Clear();
            bottom.Clear();

            // Takes 361 abscissas from −outerR to +outerR in steps of outerR/180. The top half
            // fills from the inner circle's height up to the outer circle's height, with 0 as the
            // lower bound outside the inner circle. The bottom half mirrors this with negated
            // values. Example with outerR 500 and innerR 200: at x = 0 the top fills 200..500 and
            // the bottom −500..−200; at x = 300 the top fills 0..400.
            for (int i = 0; i <= 360; i++)
            {
                double x = -outerR + (2.0 * outerR * i / 360.0);

                // Math.Max keeps a tiny negative value from rounding at x = ±outerR out of the
                // square root.
                double yTop = Math.Sqrt(Math.Max(outerR * outerR - x * x, 0));
                double yBottom = Math.Abs(x) <= innerR ? Math.Sqrt(innerR * innerR - x * x) : 0;

                top.Add(new XRangePoint { X = x, High = yTop, Low = yBottom });
                bottom.Add(new XRangePoint { X = x, High = -yBottom, Low = -yTop });
            }
        }

        private static void BuildReferenceCircle(List<XYPoint> target, double radius)
        {
            target.Clear();
            // Builds 181 points at 2° steps from 0° to 360°, so the last point repeats the first
            // and the drawn line closes.
            for (int i = 0; i <= 180; i++)
            {
                double angle = (i / 180.0) * 2 * Math.PI;
                target.Add(new XYPoint { X = radius * Math.Cos(angle), Y = radius * Math.Sin(angle) });
            }
        }


        // ------------------------------------------------------------------ //
        //  API publique — pilotée par le composant parent via @ref
        // ------------------------------------------------------------------ //

        public async Task StartSinCosSamplingAsync(string? clientId, Func<int, Task>? onSampleReceived = null, string? channelKey = "Fine")
        {
            // Stops any previous session first, which also clears the out-of-range flag and the
            // repeat tracking and disposes the old timer.
            StopSinCosSampling();
            sinCosClientId = clientId;
            sinCosSampleReceivedCallback = onSampleReceived;

            var channelType = GetChannelType(channelKey);
            sinCosChannelType = channelType;

            // Without a client id the instrument is not switched and the current limits stay in
            // place.
            if (!string.IsNullOrEmpty(clientId))
            {
                await PositionClient.SetChannelAsync(clientId, channelType);
                await UpdateReferenceRadiiAsync(channelType);
            }

            currentSeriesChartColor = channelKey switch
            {
                "Fine" => FineChannelColor,
                "Coarse" => CoarseChannelColor,
                "Medium" => MediumChannelColor,
                _ => FineChannelColor
            };

            // Clears the live samples and every saved channel result, so a new session starts with
            // nothing to redisplay.
            ChartPointsCurrentValues.Clear();
            SavedChannelSamples.Clear();
            ResetStationarySampleTracking();
            // Not awaited. The warning is published only if its last published value was true.
            _ = InvokeAsync(() => UpdateShaftRotationWarningAsync(false));

            await InvokeAsync(StateHasChanged);
            if (lissajousChartRef is not null)
            {
                await lissajousChartRef.RefreshAsync();
            }

            // The active flag is set before the timer exists; the tick handlers check it on entry.
            sinCosSamplingActive = true;
            // AutoReset keeps the timer firing every period. Overlapping ticks are dropped by
            // sinCosTickBusy rather than queued.
            sinCosTimer = new System.Timers.Timer(sinCosSamplePeriodMs)
            {
                AutoReset = true,
                Enabled = true
            };
            sinCosTimer.Elapsed += OnSinCosTimerElapsed;
            sinCosTimer.Start();
        }

        /// <summary>
        /// Starts batch sampling: every 60 ms a batch of samples is requested from the instrument
        /// and each accepted sample is added to the chart.
        /// </summary>
        public async Task StartSinCosSamplingBatchAsync(string? clientId, Func<int, Task>? onSampleReceived = null, string? channelKey = "Fine", int batchSize = 10)
        {
            StopSinCosSampling();
            // Follows the same sequence as StartSinCosSamplingAsync, but with a clamped batch
            // size, a 60 ms period and the batch tick handler. Example: a batchSize of 0 or −3
            // becomes 1.
            sinCosBatchSize = batchSize < 1 ? 1 : batchSize;
            sinCosClientId = clientId;
            sinCosSampleReceivedCallback = onSampleReceived;

            var channelType = GetChannelType(channelKey);
            sinCosChannelType = channelType;

            if (!string.IsNullOrEmpty(clientId))
            {
                await PositionClient.SetChannelAsync(clientId, channelType);
                await UpdateReferenceRadiiAsync(channelType);
            }

            currentSeriesChartColor = channelKey switch
            {
                "Fine" => FineChannelColor,
                "Coarse" => CoarseChannelColor,
                "Medium" => MediumChannelColor,
                _ => FineChannelColor
            };

            ChartPointsCurrentValues.Clear();
            SavedChannelSamples.Clear();
            ResetStationarySampleTracking();
            _ = InvokeAsync(() => UpdateShaftRotationWarningAsync(false));

            await InvokeAsync(StateHasChanged);
            if (lissajousChartRef is not null)
            {
                await lissajousChartRef.RefreshAsync();
            }

            sinCosSamplingActive = true;
            sinCosTimer = new System.Timers.Timer(sinCosBatchSamplePeriodMs)
            {
                AutoReset = true,
                Enabled = true
            };
            sinCosTimer.Elapsed += OnSinCosBatchTimerElapsed;
            sinCosTimer.Start();
        }

        private async void OnSinCosBatchTimerElapsed(object? source, System.Timers.ElapsedEventArgs e)
        {
            // Declared async void because it is a timer event handler. Exceptions from the request
            // and the UI update are caught below, so none reach the timer.
            // Raised on the timer's pool thread; the tick runs on the renderer's thread, where the
            // chart draws the point list and a channel change clears it.
            if (SynchronizationContext.Current is null)
            {
                await InvokeAsync(() => OnSinCosBatchTimerElapsed(source, e));
                return;
            }

            if (!sinCosSamplingActive)
            {
                return;
            }

            if (Interlocked.CompareExchange(ref sinCosTickBusy, 1, 0) != 0)
            {
                return;
            }

            try
            {
                var clientId = sinCosClientId ?? string.Empty;
                var channelType = sinCosChannelType;

                // The whole batch is requested for the channel captured when the tick started. If
                // a stop or channel change begins meanwhile, the active flag drops the rest of the
                // batch.
                var rawSamples = await PositionClient.GetPositionSinCosBatchRawAsync(clientId, channelType, sinCosBatchSize);
                if (rawSamples is null || rawSamples.Count == 0 || !sinCosSamplingActive)
                {
                    return;
                }

                bool anyAccepted = false;
                bool showBatchWarning = false;
                foreach (var raw in rawSamples)
                {
                    if (!sinCosSamplingActive)
                    {
                        break;
                    }

                    // Zero readings are skipped without touching the repeat tracking, so they
                    // neither start nor break a run.
                    if (IsZeroPoint(raw))
                    {
                        continue;
                    }

                    // Readings are tracked in order, so a run of repeats can span several batches.
                    // Repeats after an accepted reading are never plotted.
                    var decision = TrackSample(raw);
                    if (decision == SampleDecision.Accept)
                    {
                        ChartPointsCurrentValues.Add(new XYPoint { X = raw.Cos, Y = raw.Sin });
                        anyAccepted = true;
                    }
                    else if (decision == SampleDecision.ShowWarning)
                    {
                        showBatchWarning = true;
                    }
                }

                int sampleCount = ChartPointsCurrentValues.Count;
                // The warning is raised only when the batch plotted nothing and at least one
                // reading reached the repeat window; any accepted reading clears it. Example: with
                // batch size 10 and the last accepted reading repeated ten times, the run reaches
                // 11, so the batch shows the warning.
                bool showWarning = !anyAccepted && showBatchWarning;

                await InvokeAsync(async () =>
                {
                    // A channel switch is in progress, so this batch is neither drawn nor allowed
                    // to publish a warning.
                    if (_changingChannel)
                    {
                        return;
                    }

                    if (anyAccepted)
                    {
                        StateHasChanged();
                        if (lissajousChartRef is not null)
                        {
                            await lissajousChartRef.RefreshAsync(false);
                        }
                    }

                    // Only a change of state is published.
                    await UpdateShaftRotationWarningAsync(showWarning);

                    // The callback receives the total point count captured after the batch was
                    // added.
                    if (anyAccepted && sinCosSampleReceivedCallback is not null)
                    {
                        await sinCosSampleReceivedCallback(sampleCount);
                    }
                });
            }
            catch
            {
                // Un batch raté ne doit pas casser l'accumulation en cours.
            }
            finally
            {
                Interlocked.Exchange(ref sinCosTickBusy, 0);
            }
        }

        public void StopSinCosSampling()
        {
            // Can be called repeatedly; with no timer it only resets the flags and the repeat
            // tracking.
            sinCosSamplingActive = false;
            // Hiding zoom here means only a later ShowSavedChannelAsync turns it back on; the
            // chart applies this at its next render.
            showZoomToolbar = false;
            SignalOutOfRange = false;
            ResetStationarySampleTracking();
            _ = InvokeAsync(() => UpdateShaftRotationWarningAsync(false));

            if (sinCosTimer is not null)
            {
                sinCosTimer.Stop();
                // Both handlers are detached because either start method may have attached one.
                sinCosTimer.Elapsed -= OnSinCosTimerElapsed;
                sinCosTimer.Elapsed -= OnSinCosBatchTimerElapsed;
                sinCosTimer.Dispose();
                sinCosTimer = null;
            }
        }

        public async Task ClearSamplesAsync()
        {
            // Keeps the saved channel results and the running session; only the live points and
            // the repeat tracking restart.
            ChartPointsCurrentValues.Clear();
            ResetStationarySampleTracking();
            await UpdateShaftRotationWarningAsync(false);
            await InvokeAsync(async () =>
            {
                StateHasChanged();
                if (lissajousChartRef is not null)
                {
                    await lissajousChartRef.RefreshAsync();
                }
            });
        }

        /// <summary>
        /// Save the current samples as the final result of a given channel, so they can be
        /// shown again later ("Résultat Final" / per-channel view selection) without re-collecting.
        /// Only the shape matters (positions), so each channel's own X/Y offset is compensated
        /// before saving, otherwise the samples would render off the reference circle.
        /// </summary>
        public void SaveCurrentSamplesAs(string channelKey)
        {
            // Replaces any earlier result for the same key. The stored list is a new compensated
            // copy, so clearing the live list later does not affect it.
            SavedChannelSamples[channelKey] = CompensateOffsets(ChartPointsCurrentValues);
        }

        private static List<XYPoint> CompensateOffsets(List<XYPoint> samples)
        {
            // Empty input gives an empty list instead of failing in Max or Min.
            if (samples.Count == 0)
            {
                return new List<XYPoint>();
            }

            // Cosinus (X) and sinus (Y) of a true circle both span a symmetric ±R range, so the
            // midpoint of min and max on each axis is the measurement's zero — used independently
            // per axis rather than subtracting a single shared offset for both.
            double cosOffset = (samples.Max(p => p.X) + samples.Min(p => p.X)) / 2.0;
            // Example: X from 90 to 110 and Y from −480 to 520 give offsets 100 and 20, so the
            // point (110, 520) becomes (10, 500).
            double sinOffset = (samples.Max(p => p.Y) + samples.Min(p => p.Y)) / 2.0;

            // Builds new points and leaves the input list and its points unchanged.
            return samples
                .Select(p => new XYPoint { X = p.X - cosOffset, Y = p.Y - sinOffset })
                .ToList();
        }

        /// <summary>
        /// Bascule l'affichage sur un canal deja sauvegarde (Fine, Medium ou Coarse), adapte
        /// l'echelle du chart a ses propres limites (ou applique l'échelle "Résultat Final" sans
        /// réglage automatique), puis affiche la barre de zoom.
        /// </summary>
        public async Task ShowSavedChannelAsync(string channelKey, bool? autoScaleOverride = null)
        {
            // An explicit override wins; otherwise the AutoScaleEnabled parameter decides.
            bool autoScale = autoScaleOverride ?? AutoScaleEnabled;

            // Limits, circles and ring are always loaded for the shown channel. Without auto
            // scale, only the axes and cross lines are then replaced by the fixed scale.
            await UpdateReferenceRadiiAsync(GetChannelType(channelKey));

            if (!autoScale)
            {
                ApplyFinalResultAxisScale();
            }

            currentSeriesChartColor = channelKey switch
            {
                "Fine" => FineChannelColor,
                "Coarse" => CoarseChannelColor,
                "Medium" => MediumChannelColor,
                _ => FineChannelColor
            };

            ChartPointsCurrentValues.Clear();
            // A key that was never saved leaves the chart empty.
            if (SavedChannelSamples.TryGetValue(channelKey, out var savedValues))
            {
                ChartPointsCurrentValues.AddRange(savedValues);
            }

            // Checked against the radii just loaded for this channel. Because the points are
            // offset-compensated, this tests amplitude around the figure's own centre.
            SignalOutOfRange = AnySampleBelowMinimum() || AnySampleAboveMaximum();

            // The refresh below gets true when auto scale is on or the toolbar is appearing for
            // the first time. It gets false only when the toolbar was already visible and auto
            // scale is off.
            bool toolbarJustShown = !showZoomToolbar;
            showZoomToolbar = true;

            await InvokeAsync(async () =>
            {
                StateHasChanged();

                if (lissajousChartRef is not null)
                {
                    await lissajousChartRef.RefreshAsync(autoScale || toolbarJustShown);
                }
            });
        }

        private bool AnySampleBelowMinimum()
        {
            // Compares squared radii to avoid square roots, and reports nothing for a zero limit
            // or no points. Example: with minimum 200, the point (120, 150) gives 14400 + 22500 =
            // 36900 < 40000, so it is below the minimum.
            double minRadius = Math.Abs(referenceRadiusInner);
            if (minRadius <= 0 || ChartPointsCurrentValues.Count == 0)
            {
                return false;
            }

            double minRadiusSquared = minRadius * minRadius;
            foreach (var point in ChartPointsCurrentValues)
            {
                if ((point.X * point.X) + (point.Y * point.Y) < minRadiusSquared)
                {
                    return true;
                }
            }

            return false;
        }

        private bool AnySampleAboveMaximum()
        {
            // Same squared test against the outer limit. With maximum 500, the point (400, 320)
            // gives 160000 + 102400 = 262400 > 250000, so it is above the maximum.
            double maxRadius = Math.Abs(referenceRadiusOuter);
            if (maxRadius <= 0 || ChartPointsCurrentValues.Count == 0)
            {
                return false;
            }

            double maxRadiusSquared = maxRadius * maxRadius;
            foreach (var point in ChartPointsCurrentValues)
            {
                if ((point.X * point.X) + (point.Y * point.Y) > maxRadiusSquared)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Switches the collection to another channel: pauses sampling, drops every sample left
        /// over from the previous channel, selects the new channel on the instrument, rebuilds the
        /// reference circles and axes for it, then resumes sampling if it was active.
        /// </summary>
        public async Task ChangeCollectionChannelAsync(string channelKey)
        {
            // Sampling is paused and _changingChannel is set before any await, so ticks that start
            // or finish during the switch leave the cleared state alone.
            bool wasActive = sinCosSamplingActive;
            sinCosSamplingActive = false;
            _changingChannel = true;

            // Saved results are kept; only the live points, the out-of-range flag and the repeat
            // tracking are reset.
            SignalOutOfRange = false;
            ChartPointsCurrentValues.Clear();
            ResetStationarySampleTracking();

            var channelType = GetChannelType(channelKey);
            sinCosChannelType = channelType;

            try
            {
                // Selects the channel through the ClientID parameter, while ticks keep using the
                // client id given at start.
                if (!string.IsNullOrEmpty(ClientID))
                {
                    await PositionClient.SetChannelAsync(ClientID, channelType);
                }

                await UpdateReferenceRadiiAsync(channelType);

                currentSeriesChartColor = channelKey switch
                {
                    "Fine" => FineChannelColor,
                    "Coarse" => CoarseChannelColor,
                    "Medium" => MediumChannelColor,
                    _ => FineChannelColor
                };
            }
            finally
            {
                // The flags are restored after the limits and colour are ready, or after a failed
                // request, so collection does not stop for good. Sampling resumes only if it was
                // running before; a stopped session stays stopped.
                _changingChannel = false;
                sinCosSamplingActive = wasActive;
            }
            await UpdateShaftRotationWarningAsync(false);

            await InvokeAsync(async () =>
            {
                StateHasChanged();
                if (lissajousChartRef is not null)
                {
                    await lissajousChartRef.RefreshAsync();
                }
            });
        }

        private async void OnSinCosTimerElapsed(object? source, System.Timers.ElapsedEventArgs e)
        {
            // Single-sample tick: one request, then filtering, append and refresh, under the same
            // active and busy guards as the batch tick, and on the renderer's thread as it is.
            if (SynchronizationContext.Current is null)
            {
                await InvokeAsync(() => OnSinCosTimerElapsed(source, e));
                return;
            }

            if (!sinCosSamplingActive)
                return;

            if (Interlocked.CompareExchange(ref sinCosTickBusy, 1, 0) != 0)
                return;

            try
            {
                var clientId = sinCosClientId ?? string.Empty;
                var channelType = sinCosChannelType;

                PositionSinCosModel? sample;
                try
                {
                    sample = await PositionClient.GetPositionSinCosAsync(clientId, channelType);

                    // The active flag is checked again after the await, so a reply that arrives
                    // after a stop or during a channel change is discarded.
                    if (sample is null || !sinCosSamplingActive)
                        return;

                    // (0,0) arrives before instrument has settled on any reading — plotting it as its own
                    // point just draws a diagonal line from center, not a real measurement.
                    if (IsZeroPoint(sample))
                    {
                        return;
                    }

                    // Unlike the batch path, the warning is published for each reading as soon as
                    // the repeat run reaches the window, and every accepted reading clears it.
                    var decision = TrackSample(sample);
                    if (decision != SampleDecision.Accept)
                    {
                        if (decision == SampleDecision.ShowWarning)
                        {
                            // Valeurs identiques répétées : avertissement visuel uniquement.
                            await InvokeAsync(async () => await UpdateShaftRotationWarningAsync(true));
                        }
                        return;
                    }

                    ChartPointsCurrentValues.Add(new XYPoint { X = sample.Cos, Y = sample.Sin });
                    // The count is captured right after the append for the callback.
                    int sampleCount = ChartPointsCurrentValues.Count;

                    await InvokeAsync(async () =>
                    {
                        if (_changingChannel)
                        {
                            return;
                        }

                        StateHasChanged();

                        if (lissajousChartRef is not null)
                        {
                            await lissajousChartRef.RefreshAsync(false);
                        }

                        await UpdateShaftRotationWarningAsync(false);

                        if (sinCosSampleReceivedCallback is not null)
                        {
                            await sinCosSampleReceivedCallback(sampleCount);
                        }
                    });
                }
                catch
                {
                    // Un seul tick raté ne doit pas arrêter la collecte.
                }
            }
            finally
            {
                Interlocked.Exchange(ref sinCosTickBusy, 0);
            }
        }

        private static bool IsZeroPoint(PositionSinCosModel sample) =>
            sample.Sin == 0 && sample.Cos == 0;

        private SampleDecision TrackSample(PositionSinCosModel sample)
        {
            // Example with window 10: readings A, A, A give Accept (count 1), Skip (2) and Skip
            // (3). The tenth consecutive A and every later one give ShowWarning. A different
            // reading B resets to Accept with count 1.
            if (lastNonZeroSample is null || !HasSameValues(lastNonZeroSample, sample))
            {
                // A copy is kept, so later changes to the caller's model object cannot alter the
                // comparison.
                lastNonZeroSample = CloneSample(sample);
                consecutiveSameSampleCount = 1;
                return SampleDecision.Accept;
            }

            consecutiveSameSampleCount += 1;
            if (consecutiveSameSampleCount < StableSampleWindowSize)
            {
                return SampleDecision.SkipDuplicate;
            }

            // Visual state only: acquisition does not stop on repeated values.
            return SampleDecision.ShowWarning;
        }

        private void ResetStationarySampleTracking()
        {
            lastNonZeroSample = null;
            consecutiveSameSampleCount = 0;
        }

        /// <summary>
        /// Exact equality on both values, so any change at all counts as a new reading.
        /// </summary>
        private static bool HasSameValues(PositionSinCosModel first, PositionSinCosModel second) =>
            first.Sin == second.Sin && first.Cos == second.Cos;

        private static PositionSinCosModel CloneSample(PositionSinCosModel sample) => new()
        {
            Sin = sample.Sin,
            Cos = sample.Cos
        };

        private async Task UpdateShaftRotationWarningAsync(bool stableSamplesDetected)
        {
            // Publishes only changes of state, so the repeated true or false calls made on every
            // tick do not reach the parent each time.
            if (lastStableSamplesDetected == stableSamplesDetected)
            {
                return;
            }

            lastStableSamplesDetected = stableSamplesDetected;
            // Skipped when the parent bound no handler, but the remembered state is still updated.
            if (ShaftRotationWarningChanged.HasDelegate)
            {
                await ShaftRotationWarningChanged.InvokeAsync(stableSamplesDetected);
            }
        }

        /// <summary>
        /// Calls made through IDisposable reach the explicit implementation below, not this public
        /// method, which does nothing.
        /// </summary>
        public void Dispose()
        {
        }

        void IDisposable.Dispose()
        {
            // On component disposal, ends the session: both handlers are detached, the timer is
            // disposed and the warning is reset.
            StopSinCosSampling();
        }



        // ------------------------------------------------------------------ //
        //  Injections
        // ------------------------------------------------------------------ //

        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private UIApparence UIApparence { get; set; } = null!;
        /// <summary>
        /// Instrument API used for amplitude limits, channel selection and sample reads.
        /// </summary>
        [Inject] private PositionClient PositionClient { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;

        /// <summary>
        /// Local attribute type that supplies the interactive server render mode for the
        /// [InteractiveServerRenderMode] attribute on this component.
        /// </summary>
        private sealed class InteractiveServerRenderModeAttribute : global::Microsoft.AspNetCore.Components.RenderModeAttribute
        {
            private static global::Microsoft.AspNetCore.Components.IComponentRenderMode ModeImpl => global::Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
            public override global::Microsoft.AspNetCore.Components.IComponentRenderMode Mode { get => ModeImpl; }
        }
    }
}
