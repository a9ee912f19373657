/*
 * Renders a vertical 0–600 gauge card for one client's signal amplitude and keeps it in step with
 * backend values. OnParametersSetAsync loads the ok-low and ok-high limits for ClientID, either
 * from a process-wide cache or through a retried fetch from PositionClient. The gauge builders
 * then turn those two limits into coloured bands. OnInitialized wires the card to
 * EventNotification and to a PositionReader: a GetSignalAmplitude trigger asks the reader for a
 * reading with the current limits, and the reader's SignalAmplitudeUpdated callback stores the
 * value and re-renders. OperationalModeChanged events for this ClientID toggle a class that greys
 * out and blocks the card, and disposal removes every subscription.
 */
using System.Net.Http;

using Frontend.Web.Data;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Shared.Enums;
using Shared.Records;

using Syncfusion.Blazor.LinearGauge;

namespace Frontend.Web.Components.Pages.Position;

/// <summary>
/// Runs the component with interactive server rendering, which the event-driven updates and the
/// InvokeAsync re-renders below depend on.
/// </summary>
[Position_SignalAmplitude.__PrivateComponentRenderModeAttribute]
public class Position_SignalAmplitude : ComponentBase, IDisposable
{
    private sealed class __PrivateComponentRenderModeAttribute : global::Microsoft.AspNetCore.Components.RenderModeAttribute
    {
        private static global::Microsoft.AspNetCore.Components.IComponentRenderMode ModeImpl => global::Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
        public override global::Microsoft.AspNetCore.Components.IComponentRenderMode Mode => ModeImpl;
    }
    [Inject]
    private ToastNotification ToastNotification { get; set; } = null!;

    [Inject]
    private ManagerPositionRecorded ManagerPositionRecorded { get; set; } = null!;

    [Inject]
    private ManagerPositionAndCount ManagerPositionAndCount { get; set; } = null!;

    [Inject]
    private EventNotification EventNotification { get; set; } = null!;

    [Inject]
    private Clients.PositionClient PositionClient { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// An empty or whitespace value means no PositionReader is created. An empty value also skips
    /// limit loading, so the gauge keeps its zero limits.
    /// </summary>
    [Parameter]
    public string ClientID { get; set; } = "";

    // Shared across all card instances so a later one consumes the cached value
    // instead of re-fetching.
    private static readonly Dictionary<string, (double Low, double High)> cachedLimitsByClient = [];
    private static readonly object cachedLimitsLock = new();

    // State fields
    private double amplitudeValue = 0;
    /// <summary>
    /// Stays null when ClientID was blank at initialization. OnInitialized runs once, so the reader
    /// is never rebuilt if ClientID changes later.
    /// </summary>
    private PositionReader? positionReader;
    /// <summary>
    /// Only OperationalModeChanged events whose Id matches ClientID set this. BuildRenderTree reads
    /// it to add the disabled class.
    /// </summary>
    private bool operationalMode;
    /// <summary>
    /// Holds the ClientID whose limits were last applied. It keeps its old value after a failed
    /// load, so the next parameter set for the same ClientID tries again.
    /// </summary>
    private string? loadedLimitsClientId;

    // Flipped true after the FIRST SignalAmplitudeUpdated arrives, so an open
    // "Loading" toast is dismissed on the first amplitude value. The gauge keeps
    // updating on every subsequent reading; only the toast-dismiss trigger is one-shot.
    private bool firstAmplitudeDisplayed = false;

    // Amplitude range limits, loaded from the backend per client
    private double okLowLimit
    {
        get; set;
    }
    private double okHighLimit
    {
        get; set;
    }

    /// <summary>
    /// Emitted as raw markup after the card on every render. The ID selector targets the ID given
    /// to the gauge in BuildRenderTree, and the disabled class is the one added in operational
    /// mode.
    /// </summary>
    private const string GaugeStyles = """
        <style>
            /* Make the gauge's tooltip wrapper transparent so only our inner styled box shows */
            div[id$="_LinearGaugeTooltip"],
            div[id$="_LinearGaugeTooltipparent_template"],
            .e-lineargauge-tooltip-text {
                background-color: transparent !important;
                border: none !important;
                box-shadow: none !important;
                padding: 0 !important;
            }

            .signal-amplitude-tooltip-content {
                background-color: #ffffff;
                border: 1px solid #e0e0e0;
                border-radius: 8px;
                box-shadow: 0 2px 6px rgba(0, 0, 0, 0.08);
                padding: 6px 12px;
                text-align: center;
                font-family: 'Montserrat', sans-serif;
                color: #1a1a1a;
            }

            .signal-amplitude-tooltip-title {
                font-size: 14px;
                font-weight: 700;
            }

            .signal-amplitude-tooltip-value {
                font-size: 12px;
                margin-top: 2px;
                color: #5a5a5a;
            }

            .position-signal-amplitude-card {
                width: 140px;
            }

            .position-signal-amplitude-disabled {
                opacity: 0.4;
                pointer-events: none;
            }

            .position-signal-amplitude-gauge {
                display: flex;
                justify-content: center;
            }

            /* The axis is centred in the SVG but the labels sit only to its right, so the drawing
               looks ~18px off. The margin makes the flex centring pull it back by half of that. */
            #signalAmplitudeGauge {
                margin-right: 20px;
            }
        </style>
        """;

    // ==================== Layout ====================

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // In normal mode the string simply ends with a space; in operational mode the disabled
        // class dims the card and stops pointer events.
        string cardClass = "dallerel-general-card rounded-4 position-signal-amplitude-card "
            + (operationalMode ? "position-signal-amplitude-disabled" : "");

        // Sequence numbers are constants so the renderer can match elements between renders; the
        // gauge's inner content comes from the nested fragment methods.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cardClass);
        builder.AddAttribute(2, "style", "border: 1px solid gainsboro; margin-top: 30px; height: 440px;");
        builder.AddMarkupContent(3, "<div style=\"color: black;font-size: 16px; font-family: 'Montserrat'; font-weight: 500; text-align: center; padding-top: 6px;\">Signal</div>");
        builder.AddMarkupContent(4, "<div style=\"color: black;font-size: 16px; font-family: 'Montserrat'; font-weight: 500; text-align: center;\">Amplitude</div>");
        builder.AddMarkupContent(5, "<div style=\"color: black;font-size: 11px; font-family: 'Montserrat'; text-align: center; padding-top: 10px;\">[mV]</div>");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "position-signal-amplitude-gauge");

        builder.OpenComponent<SfLinearGauge>(8);
        builder.AddComponentParameter(9, "ID", "signalAmplitudeGauge");
        builder.AddComponentParameter(10, "Orientation", Orientation.Vertical);
        builder.AddComponentParameter(11, "Background", "transparent");
        builder.AddComponentParameter(12, "Height", "400");
        builder.AddComponentParameter(13, "Width", "130");
        // Passing a method group as the RenderFragment means axes, ranges and pointers are rebuilt
        // from the current fields each time the gauge renders.
        builder.AddComponentParameter(14, "ChildContent", (RenderFragment)BuildGaugeContent);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(15, GaugeStyles);
    }

    private void BuildGaugeContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LinearGaugeTitleStyle>(0);
        builder.AddComponentParameter(1, "FontWeight", "499");
        builder.AddComponentParameter(2, "FontFamily", "Montserrat");
        builder.CloseComponent();

        builder.OpenComponent<LinearGaugeTooltipSettings>(3);
        builder.AddComponentParameter(4, "Enable", true);
        // n0 matches the whole-number formatting that BuildTooltip applies to the value it shows.
        builder.AddComponentParameter(5, "Format", "n0");
        builder.AddComponentParameter(6, "Fill", "#FFFFFF");
        builder.AddComponentParameter(7, "TooltipTemplate", (RenderFragment)BuildTooltip);
        builder.CloseComponent();

        builder.OpenComponent<LinearGaugeAxes>(8);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)BuildAxis);
        builder.CloseComponent();
    }

    private void BuildTooltip(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "signal-amplitude-tooltip-content");
        builder.AddMarkupContent(2, "<div class=\"signal-amplitude-tooltip-title\">Signal Amplitude</div>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "signal-amplitude-tooltip-value");
        // Reads amplitudeValue at render time, so the tooltip follows the latest reading; for
        // example, 123.6 is shown as "124 mV".
        builder.AddContent(5, amplitudeValue.ToString("n0"));
        builder.AddContent(6, " mV");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildAxis(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LinearGaugeAxis>(0);
        // The 0 and 600 bounds must agree with the fixed 600 end in GetRedGradientHighRanges and
        // with the end markers at 4 and 596.
        builder.AddComponentParameter(1, "Minimum", 0d);
        builder.AddComponentParameter(2, "Maximum", 600d);
        builder.AddComponentParameter(3, "OpposedPosition", true);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)BuildAxisContent);
        builder.CloseComponent();
    }

    private void BuildAxisContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LinearGaugeLine>(0);
        // A zero-width axis line leaves the coloured ranges as the only visible scale.
        builder.AddComponentParameter(1, "Width", 0d);
        builder.CloseComponent();

        // Ticks every 50 give 13 major marks from 0 to 600, with minor ticks every 10 between
        // them.
        builder.OpenComponent<LinearGaugeMajorTicks>(2);
        builder.AddComponentParameter(3, "Interval", 50d);
        builder.AddComponentParameter(4, "Height", 7d);
        builder.AddComponentParameter(5, "Width", 1d);
        builder.CloseComponent();

        builder.OpenComponent<LinearGaugeMinorTicks>(6);
        builder.AddComponentParameter(7, "Interval", 10d);
        builder.AddComponentParameter(8, "Height", 3d);
        builder.CloseComponent();

        builder.OpenComponent<LinearGaugeAxisLabelStyle>(9);
        builder.AddComponentParameter(10, "Offset", 4d);
        // Labels take the colour of the range they sit in, so label colours follow the red, white
        // and teal bands.
        builder.AddComponentParameter(11, "UseRangeColor", true);
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(labelBuilder =>
        {
            labelBuilder.OpenComponent<LinearGaugeAxisLabelFont>(0);
            labelBuilder.AddComponentParameter(1, "FontFamily", "Montserrat");
            labelBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<LinearGaugeRanges>(13);
        builder.AddComponentParameter(14, "ChildContent", (RenderFragment)BuildRanges);
        builder.CloseComponent();

        builder.OpenComponent<LinearGaugePointers>(15);
        builder.AddComponentParameter(16, "ChildContent", (RenderFragment)BuildPointers);
        builder.CloseComponent();
    }

    private void BuildRanges(RenderTreeBuilder builder)
    {
        // Bands are emitted low to high: a red gradient up to okLowLimit − 5, a 5-unit white gap,
        // the teal band between the limits, another 5-unit white gap, then a gradient to 600. With
        // limits 100 and 400 this gives 20 steps of 4.75 over 0–95, white at 95–100, 20 steps of
        // 15 over 100–400, white at 400–405, and 20 steps of 9.75 over 405–600.
        foreach ((double start, double end, string color) in GetRedGradientRanges())
        {
            AddRange(builder, 0, start, end, color);
        }

        // White separator below the ok-low limit
        AddRange(builder, 1, okLowLimit - 5, okLowLimit, "#FFFFFF");

        foreach ((double start, double end, string color) in GetGreenGradientRanges())
        {
            AddRange(builder, 2, start, end, color);
        }

        // White separator above the ok-high limit
        AddRange(builder, 3, okHighLimit, okHighLimit + 5, "#FFFFFF");

        // Before limits load, both are 0. The low red loop and the teal loop then yield nothing,
        // the white separators cover −5–0 and 0–5, and this gradient fills 5–600.
        foreach ((double start, double end, string color) in GetRedGradientHighRanges())
        {
            AddRange(builder, 4, start, end, color);
        }
    }

    private static void AddRange(RenderTreeBuilder builder, int sequence, double start, double end, string color)
    {
        // The region gives each band its own sequence scope. The inner numbers 0–6 can therefore
        // repeat across bands, and a loop can pass the same outer sequence for every band it adds.
        builder.OpenRegion(sequence);
        builder.OpenComponent<LinearGaugeRange>(0);
        builder.AddComponentParameter(1, "Start", start);
        builder.AddComponentParameter(2, "End", end);
        builder.AddComponentParameter(3, "Color", color);
        // An equal width at both ends draws each band as a straight strip of constant width;
        // consecutive bands meet end to start.
        builder.AddComponentParameter(4, "StartWidth", 10d);
        builder.AddComponentParameter(5, "EndWidth", 10d);
        builder.AddComponentParameter(6, "Offset", "0");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildPointers(RenderTreeBuilder builder)
    {
        // Background bar
        builder.OpenComponent<LinearGaugePointer>(0);
        builder.AddComponentParameter(1, "PointerValue", 0d);
        builder.AddComponentParameter(2, "Type", Point.Bar);
        builder.AddComponentParameter(3, "Width", 20d);
        builder.AddComponentParameter(4, "Color", "#4CAF50");
        builder.AddComponentParameter(5, "RoundedCornerRadius", 10d);
        builder.CloseComponent();

        // End markers at both ends of the scale
        builder.OpenComponent<LinearGaugePointer>(6);
        // The two markers sit 4 units inside each end of the 0–600 axis, on the far side from the
        // amplitude marker.
        builder.AddComponentParameter(7, "PointerValue", 4d);
        builder.AddComponentParameter(8, "Height", 10d);
        builder.AddComponentParameter(9, "Width", 10d);
        builder.AddComponentParameter(10, "Placement", Placement.Far);
        builder.AddComponentParameter(11, "MarkerType", MarkerType.Circle);
        builder.AddComponentParameter(12, "Color", "#A6211E");
        builder.AddComponentParameter(13, "Offset", "-7");
        builder.CloseComponent();

        builder.OpenComponent<LinearGaugePointer>(14);
        builder.AddComponentParameter(15, "PointerValue", 596d);
        builder.AddComponentParameter(16, "Height", 10d);
        builder.AddComponentParameter(17, "Width", 10d);
        builder.AddComponentParameter(18, "Placement", Placement.Far);
        builder.AddComponentParameter(19, "MarkerType", MarkerType.Circle);
        builder.AddComponentParameter(20, "Color", "#A6211E");
        builder.AddComponentParameter(21, "Offset", "-7");
        builder.CloseComponent();

        // Current amplitude
        builder.OpenComponent<LinearGaugePointer>(22);
        // Dragging is off, so this marker moves only when amplitudeValue changes and the gauge
        // re-renders.
        builder.AddComponentParameter(23, "EnableDrag", false);
        builder.AddComponentParameter(24, "PointerValue", amplitudeValue);
        builder.AddComponentParameter(25, "Height", 10d);
        builder.AddComponentParameter(26, "Width", 10d);
        builder.AddComponentParameter(27, "Placement", Placement.Near);
        builder.AddComponentParameter(28, "MarkerType", MarkerType.Triangle);
        builder.AddComponentParameter(29, "Color", "#000000");
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Only create PositionReader if ClientID is set (not empty)
        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            // The reader is given PositionClient, both managers and EventNotification; this card
            // only calls ReadSignalAmplitudeAsync on it and listens to SignalAmplitudeUpdated.
            positionReader = new PositionReader(
                ClientID,
                PositionClient,
                ManagerPositionAndCount,
                ManagerPositionRecorded,
                EventNotification);

            // Subscribe to push notifications - gauge updates when backend pushes new data
            positionReader.SignalAmplitudeUpdated += OnSignalAmplitudeUpdated;
        }

        // Subscribe to the trigger that requests a new amplitude reading
        EventNotification.GetSignalAmplitude += GetSignalAmplitude;

        // Subscribe to enable / disable events. Match only on our own Client ID.
        EventNotification.OperationalModeChanged += OnOperationalModeChanged;
    }

    /// <summary>
    /// Declared async void to fit the event signature, so no caller awaits it. Events for other
    /// client IDs return before any state changes.
    /// </summary>
    private async void OnOperationalModeChanged(object? sender, PairRecord<bool> value)
    {
        if (value.Id != ClientID)
        {
            return;
        }

        operationalMode = value.Data;

        try
        {
            // InvokeAsync runs the re-render on the component's dispatcher, whichever context
            // raised the event.
            await InvokeAsync(StateHasChanged);
        }
        catch
        {
            // ignored — component could be disposed mid-event
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // Re-load limits when the ClientID changes.
        // Cache hit is instant; cache miss does up to 5 retries with backoff so the cold-start
        // race (BE not yet warmed up when FE renders on select) eventually resolves once BE is ready.
        if (string.IsNullOrEmpty(ClientID) || ClientID == loadedLimitsClientId)
        {
            return;
        }

        (double low, double high) = await GetCachedOrFetchLimitsAsync(ClientID);
        // A pair with either value at or below 0 means every attempt failed. The fields keep their
        // previous values and loadedLimitsClientId is left unchanged, so the next parameter set
        // for this ClientID fetches again.
        if (low <= 0 || high <= 0)
        {
            return;
        }

        okLowLimit = low;
        okHighLimit = high;
        loadedLimitsClientId = ClientID;
        // The normal re-render after OnParametersSetAsync may run before the awaited
        // call returns, drawing the gauge with the old limits. Force one here so the
        // gauge picks up the fresh ranges.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// A cache hit returns without any request. On a miss, each attempt fetches the minimum and
    /// then the maximum; only a pair with both values positive is cached and returned. Exceptions
    /// other than HttpRequestException are not caught here and reach OnParametersSetAsync.
    /// </summary>
    private async Task<(double Low, double High)> GetCachedOrFetchLimitsAsync(string clientId)
    {
        lock (cachedLimitsLock)
        {
            if (cachedLimitsByClient.TryGetValue(clientId, out (double Low, double High) cached))
            {
                return cached;
            }
        }

        const int maxAttempts = 5;
        int attempt = 1;

        while (attempt <= maxAttempts)
        {
            try
            {
                // Both values must come from the same attempt, so a positive low with a
                // non-positive high repeats both requests on the next attempt.
                double low = await PositionClient.GetSignalAmplitudeMinLimitAsync(clientId, ChannelType.Fine);
                double high = await PositionClient.GetSignalAmplitudeMaxLimitAsync(clientId, ChannelType.Fine);

                if (low > 0 && high > 0)
                {
                    lock (cachedLimitsLock)
                    {
                        cachedLimitsByClient[clientId] = (low, high);
                    }
                    return (low, high);
                }

                Console.WriteLine($"Position_SignalAmplitude: amplitude limits returned non-positive ({low}, {high}), attempt {attempt}/{maxAttempts}.");
            }
            catch (HttpRequestException ex)
            {
                Console.WriteLine($"Position_SignalAmplitude: amplitude limits fetch failed ({ex.StatusCode}), attempt {attempt}/{maxAttempts}.");
            }

            if (attempt < maxAttempts)
            {
                // Waits grow linearly: 200 ms after attempt 1 up to 800 ms after attempt 4, about
                // 2 s in total. No wait follows the fifth attempt.
                await Task.Delay(200 * attempt);
            }

            attempt++;
        }

        // (0, 0) is the failure signal that OnParametersSetAsync tests for. It is not cached, so a
        // later call starts a fresh set of five attempts.
        return (0, 0);
    }

    /// <summary>
    /// The string argument is not inspected, so every card with a reader responds to every trigger.
    /// The limits are passed as they stand, which is 0 and 0 until OnParametersSetAsync applies a
    /// loaded pair. Declared async void to fit the event, so nothing awaits the read; a failed read
    /// is caught and logged.
    /// </summary>
    private async void GetSignalAmplitude(object? sender, string value)
    {
        // Reader is only constructed for a non-empty ClientID.
        if (positionReader is not null)
        {
            // Nothing awaits this handler, so a failed read (the back end answering 500 while
            // operational mode starts, or gone) is logged here instead of ending the process.
            try
            {
                await positionReader.ReadSignalAmplitudeAsync(okLowLimit, okHighLimit);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ClientID + ": GetSignalAmplitude error: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Runs for every reading. The value is stored before the re-render, so BuildPointers and
    /// BuildTooltip both show it.
    /// </summary>
    private async Task OnSignalAmplitudeUpdated(double value)
    {
        amplitudeValue = value;

        // Dismiss any open "Loading" toast on the FIRST amplitude value.
        // One-shot: gated by firstAmplitudeDisplayed flag.
        if (!firstAmplitudeDisplayed)
        {
            firstAmplitudeDisplayed = true;

            ToastNotification.ClearAllOpenedToast(true);
        }

        // InvokeAsync runs the re-render on the component's dispatcher, whichever context raised
        // the update.
        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// This explicit implementation is what runs when the component is disposed through
    /// IDisposable. It detaches all three handlers so later events no longer reach this card.
    /// </summary>
    void IDisposable.Dispose()
    {
        if (positionReader is not null)
        {
            positionReader.SignalAmplitudeUpdated -= OnSignalAmplitudeUpdated;
        }

        EventNotification.GetSignalAmplitude -= GetSignalAmplitude;
        EventNotification.OperationalModeChanged -= OnOperationalModeChanged;
    }

    // ==================== Gauge Configuration ====================

    /// <summary>
    /// Color transition ranges just below the ok-low limit.
    /// Splits the 5-unit transition into 10 sub-ranges interpolated linearly
    /// from red to teal.
    /// </summary>
    private IEnumerable<(double Start, double End, string Color)> GetOkLowTransitionRanges()
    {
        double startValue = okLowLimit - 5;
        double endValue = okLowLimit;
        double totalRange = endValue - startValue;
        double step = totalRange / 10.0;

        for (int i = 0; i < 10; i++)
        {
            double start = startValue + (step * i);
            double end = startValue + (step * (i + 1));

            // Calculate interpolation factor (0.0 = red, 1.0 = teal)
            double t = i / 9.0;  // 0 to 1 across 10 segments

            // Linear interpolation between dark red and current teal.
            string color = InterpolateHexColor("#A6211E", "#039A94", t);

            yield return (start, end, color);
        }
    }

    /// <summary>
    /// Red gradient in the low range (0 → ok-low-limit - 5).
    /// Uses power curve ^2.5 so the color stays red for most of the range
    /// and turns toward teal approaching the ok-low boundary.
    /// Range: #A6211E (166, 33, 30) → #039A94 (3, 154, 148)
    /// </summary>
    private IEnumerable<(double Start, double End, string Color)> GetRedGradientRanges()
    {
        // With okLowLimit 100 the band covers 0–95 in 20 steps of 4.75. The 2.5 exponent keeps the
        // colour near red: at i = 10, t = 10/19 ≈ 0.526 and smoothT ≈ 0.20, and only the last step
        // reaches t = 1.
        double startValue = 0;
        double endValue = okLowLimit - 5;

        // If low limit is too small, skip the gradient
        if (endValue <= startValue)
        {
            // An okLowLimit of 5 or less, including the unloaded 0, leaves no room, so nothing is
            // drawn below the white separator.
            yield break;
        }

        double step = (endValue - startValue) / 20.0;

        for (int i = 0; i < 20; i++)
        {
            double start = startValue + (step * i);
            double end = startValue + (step * (i + 1));

            // Dividing by 19 rather than 20 makes the first step exactly the start colour and the
            // last step exactly the end colour.
            double t = i / 19.0;
            double smoothT = Math.Pow(t, 2.5);

            string color = InterpolateHexColor("#A6211E", "#039A94", smoothT);

            yield return (start, end, color);
        }
    }

    /// <summary>
    /// Teal gradient in the within-ok range (between limits).
    /// Interpolates from #027A75 (2, 122, 117) to #0AA89F (10, 168, 159):
    /// - Brighter teal at both limits
    /// - Darkest teal in the middle
    /// Uses triangle wave formula: t = abs(2*factor - 1)
    /// </summary>
    private IEnumerable<(double Start, double End, string Color)> GetGreenGradientRanges()
    {
        // With limits 100 and 400 each step is 15 units. The triangle wave gives t = 1 at i = 0
        // and i = 19 and t ≈ 0.053 at i = 9 and 10, so the two middle steps are almost the deep
        // start colour.
        double startValue = okLowLimit;
        double endValue = okHighLimit;

        // If limits are inverted or equal, just return nothing.
        if (endValue <= startValue)
        {
            // Equal or inverted limits, including the unloaded pair of zeros, draw no band between
            // the separators.
            yield break;
        }

        double step = (endValue - startValue) / 20.0;

        for (int i = 0; i < 20; i++)
        {
            double start = startValue + (step * i);
            double end = startValue + (step * (i + 1));

            // Triangle wave: 1.0 at ends, 0.0 at middle
            double factor = i / 19.0;
            double t = Math.Abs(2.0 * factor - 1.0);

            // Linear interpolation from deep teal to brighter teal.
            string color = InterpolateHexColor("#027A75", "#0AA89F", t);

            yield return (start, end, color);
        }
    }

    /// <summary>
    /// Gradient above the ok-high limit + 5 (up to 600).
    /// Goes from #039A94 (3, 154, 148) teal to #A6211E (166, 33, 30) red.
    /// Uses power curve for acceleration from teal to red.
    /// </summary>
    private IEnumerable<(double Start, double End, string Color)> GetRedGradientHighRanges()
    {
        // With okHighLimit 400 the band covers 405–600 in steps of 9.75. At x = 0.5, t = 1 −
        // 0.5^2.5 ≈ 0.82, so by the middle of the band the colour is already mostly red.
        double startValue = okHighLimit + 5;
        double endValue = 600;

        // If high limit is too close to max, skip the gradient
        if (endValue <= startValue)
        {
            // An okHighLimit of 595 or more leaves no room above the white separator, so nothing
            // beyond it is coloured.
            yield break;
        }

        double step = (endValue - startValue) / 20.0;

        for (int i = 0; i < 20; i++)
        {
            double start = startValue + (step * i);
            double end = startValue + (step * (i + 1));

            // Power curve: t = 1 - (1-x)^2.5
            // - Acceleration pattern towards 600
            // - Progression: Teal → Red
            double x = i / 19.0;
            double t = 1 - Math.Pow(1 - x, 2.5);

            // Linear interpolation from teal to red (166, 33, 30).
            string color = InterpolateHexColor("#039A94", "#A6211E", t);

            yield return (start, end, color);
        }
    }

    /// <summary>
    /// Each channel is interpolated and rounded separately; t is not clamped, and every caller
    /// keeps it within 0–1. Example: a channel going from 166 to 3 at t = 0.5 gives 84.5, which
    /// Math.Round's default round-to-even turns into 84, written as 54.
    /// </summary>
    private static string InterpolateHexColor(string startHex, string endHex, double t)
    {
        var startChannels = ParseHexColor(startHex);
        var endChannels = ParseHexColor(endHex);

        int r = (int)Math.Round(startChannels.R + (endChannels.R - startChannels.R) * t);
        int g = (int)Math.Round(startChannels.G + (endChannels.G - startChannels.G) * t);
        int b = (int)Math.Round(startChannels.B + (endChannels.B - startChannels.B) * t);

        // X2 writes each channel as two uppercase hex digits, giving the same six-digit form that
        // ParseHexColor reads.
        return $"#{r:X2}{g:X2}{b:X2}";
    }

    private static (int R, int G, int B) ParseHexColor(string hex)
    {
        // Expects six hex digits with or without a leading '#'. A shorter string makes Substring
        // throw, and non-hex characters make Convert.ToInt32 throw.
        string value = hex.TrimStart('#');

        int r = Convert.ToInt32(value.Substring(0, 2), 16);
        int g = Convert.ToInt32(value.Substring(2, 2), 16);
        int b = Convert.ToInt32(value.Substring(4, 2), 16);

        return (r, g, b);
    }
}
