/*
 * Shows a card with a vertical linear gauge from 0 to 800 mV whose bar pointer jumps to a new
 * random reading every second. OnInitializedAsync starts a repeating one-second
 * System.Timers.Timer. Each tick of OnTimerEvent draws a value, picks the pointer colour from the
 * band the value falls in, and asks for a re-render through InvokeAsync. RenderGauge draws the
 * scale twice with RenderAxis: once with the coloured pointer, and once on the opposite side with
 * a zero-width pointer. amplitudeValue and amplitudeValueColor are the state shared by the timer
 * thread and rendering, and the explicit IDisposable.Dispose stops the timer.
 */
using Frontend.Web.Clients;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.LinearGauge;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.Common;

[RenderModeInteractiveServer]
public class SignalAmplitude : ComponentBase, IDisposable
{
    [Inject] private PositionClient PositionClient { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    public bool IsOpen { get; set; }
    public Theme Theme1 { get; set; }
    public SfTooltip? DropdownTooltip;
    private System.Timers.Timer getSignalAmplitudeTimer;
    /// <summary>
    /// Shown only until the first tick replaces it, about one second after initialization.
    /// </summary>
    private double amplitudeValue = 340;
    private string amplitudeValueColor = "#27ff26";
    /// <summary>
    /// One instance per component, used only by the timer handler.
    /// </summary>
    private Random rnd = new Random();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfCard>(0);
        builder.AddComponentParameter(1, "CssClass", "rounded-4 dallerel-card-signal-amplitude dallerel-card-shadow");
        builder.AddComponentParameter(2, "style", "margin-top: 20px; max-height: 420px;");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<CardHeader>(0);
            card.AddComponentParameter(1, "Title", "Signal Amplitude");
            card.CloseComponent();

            card.OpenComponent<CardContent>(2);
            card.AddAttribute(3, "ChildContent", (RenderFragment)RenderGauge);
            card.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(4, "<style></style>");
    }

    private void RenderGauge(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfLinearGauge>(0);
        builder.AddComponentParameter(1, "Title", "[mV]");
        builder.AddComponentParameter(2, "Orientation", Orientation.Vertical);
        builder.AddComponentParameter(3, "Background", "transparent");
        builder.AddComponentParameter(4, "Height", "400");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(gauge =>
        {
            gauge.OpenComponent<LinearGaugeTitleStyle>(0);
            gauge.AddComponentParameter(1, "FontFamily", "Montserrat");
            gauge.AddComponentParameter(2, "FontWeight", "bold");
            gauge.AddComponentParameter(3, "FontStyle", "");
            gauge.AddComponentParameter(4, "Color", "#E27F2D");
            gauge.AddComponentParameter(5, "Size", "14px");
            gauge.CloseComponent();

            gauge.OpenComponent<LinearGaugeTooltipSettings>(6);
            gauge.AddComponentParameter(7, "Enable", true);
            // The C# string has no $ prefix, so "${value}" reaches the gauge literally as its
            // tooltip placeholder.
            gauge.AddComponentParameter(8, "Format", "${value} mV");
            gauge.AddComponentParameter(9, "Fill", "yellow");
            gauge.CloseComponent();

            gauge.OpenComponent<LinearGaugeContainer>(10);
            gauge.AddComponentParameter(11, "Width", 13d);
            gauge.AddComponentParameter(12, "RoundedCornerRadius", 5d);
            gauge.AddComponentParameter(13, "Type", ContainerType.RoundedRectangle);
            gauge.AddAttribute(14, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<LinearGaugeContainerBorder>(0);
                container.AddComponentParameter(1, "Width", 1d);
                container.CloseComponent();

                container.OpenComponent<LinearGaugeAxes>(2);
                container.AddAttribute(3, "ChildContent", (RenderFragment)(axes =>
                {
                    // RenderAxis is called twice with the same sequence numbers, so each call gets
                    // its own region to keep the two axes apart in the diff.
                    axes.OpenRegion(0);
                    RenderAxis(axes, false);
                    axes.CloseRegion();

                    axes.OpenRegion(1);
                    RenderAxis(axes, true);
                    axes.CloseRegion();
                }));
                container.CloseComponent();
            }));
            gauge.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAxis(RenderTreeBuilder builder, bool opposed)
    {
        builder.OpenComponent<LinearGaugeAxis>(0);
        // The 0–800 range matches the range of values the timer draws, so the pointer always stays
        // on the scale.
        builder.AddComponentParameter(1, "Minimum", 0d);
        builder.AddComponentParameter(2, "Maximum", 800d);
        if (opposed)
        {
            builder.AddComponentParameter(3, "OpposedPosition", true);
        }
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(axis =>
        {
            axis.OpenComponent<LinearGaugeLine>(0);
            axis.AddComponentParameter(1, "Width", 0d);
            axis.CloseComponent();

            axis.OpenComponent<LinearGaugeMajorTicks>(2);
            axis.AddComponentParameter(3, "Color", "#9e9e9e");
            // A major tick every 80 mV gives 11 labelled marks from 0 to 800, with minor ticks
            // halfway between them at every 40 mV.
            axis.AddComponentParameter(4, "Interval", 80d);
            axis.AddComponentParameter(5, "Height", 10d);
            axis.CloseComponent();

            axis.OpenComponent<LinearGaugeMinorTicks>(6);
            axis.AddComponentParameter(7, "Color", "#9e9e9e");
            axis.AddComponentParameter(8, "Interval", 40d);
            axis.AddComponentParameter(9, "Height", 5d);
            axis.CloseComponent();

            axis.OpenComponent<LinearGaugeAxisLabelStyle>(10);
            axis.AddAttribute(11, "ChildContent", (RenderFragment)(labelStyle =>
            {
                labelStyle.OpenComponent<LinearGaugeAxisLabelFont>(0);
                labelStyle.AddComponentParameter(1, "FontFamily", "Montserrat");
                labelStyle.CloseComponent();
            }));
            axis.CloseComponent();

            axis.OpenComponent<LinearGaugePointers>(12);
            axis.AddAttribute(13, "ChildContent", (RenderFragment)(pointers =>
            {
                pointers.OpenComponent<LinearGaugePointer>(0);
                // The opposed axis carries a zero-width pointer, so it shows only the mirrored
                // scale. Its sequence number 1 keeps it apart from the 2–6 used in the other
                // branch.
                if (opposed)
                {
                    pointers.AddComponentParameter(1, "Width", 0d);
                }
                else
                {
                    // The value and colour are read when the tree is built, so each re-render
                    // triggered by a tick shows the latest reading.
                    pointers.AddComponentParameter(2, "PointerValue", amplitudeValue);
                    pointers.AddComponentParameter(3, "Height", 13d);
                    pointers.AddComponentParameter(4, "Width", 13d);
                    pointers.AddComponentParameter(5, "Type", Point.Bar);
                    pointers.AddComponentParameter(6, "Color", amplitudeValueColor);
                }
                pointers.CloseComponent();
            }));
            axis.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public void OnOpen(Syncfusion.Blazor.DropDowns.PopupEventArgs args)
    {
        IsOpen = true;
    }

    public void OnClose(Syncfusion.Blazor.DropDowns.PopupEventArgs args)
    {
        DropdownTooltip?.CloseAsync();
    }

    protected override async Task OnInitializedAsync()
    {
        if (IsOpen && DropdownTooltip != null)
        {
            await DropdownTooltip.RefreshAsync();
        }
        // Create a timer with a one second interval.
        getSignalAmplitudeTimer = new System.Timers.Timer();
        // Hook up the Elapsed event for the timer.
        getSignalAmplitudeTimer.Elapsed += OnTimerEvent;
        getSignalAmplitudeTimer.Interval = 1000;
        getSignalAmplitudeTimer.AutoReset = true;
        // Interval 1000 ms with AutoReset true makes Elapsed fire every second from this point on.
        getSignalAmplitudeTimer.Enabled = true;
    }

    /// <summary>
    /// Elapsed is raised on a thread-pool thread, not on the renderer's dispatcher; the handler is
    /// async void because it is an event handler.
    /// </summary>
    private async void OnTimerEvent(Object source, System.Timers.ElapsedEventArgs e)
    {
        // NextDouble gives a value in [0, 1), so the reading lies in [0, 800).
        amplitudeValue = rnd.NextDouble() * 800;

        // The bands mirror each other around 400. 0–125 and 675–800 are the outermost, then
        // 125–250 and 550–675, then 250–375 and 425–550, with 375–425 in the centre. For example,
        // 600 falls in 550–675 and gets "#d80000".
        if ((amplitudeValue >= 0 && amplitudeValue < 125) ||
           (amplitudeValue >= 675 && amplitudeValue < 801))
        {
            amplitudeValueColor = "#ff0000";
        }
        else if ((amplitudeValue >= 125 && amplitudeValue < 250) ||
                 (amplitudeValue >= 550 && amplitudeValue < 675))
        {
            amplitudeValueColor = "#d80000";
        }
        else if ((amplitudeValue >= 250 && amplitudeValue < 375) ||
                 (amplitudeValue >= 425 && amplitudeValue < 550))
        {
            amplitudeValueColor = "#41d840";
        }
        else if (amplitudeValue >= 375 && amplitudeValue < 425)
        {
            amplitudeValueColor = "#27ff26";
        }

        // StateHasChanged must run on the renderer's dispatcher, and InvokeAsync moves it there
        // from the timer thread.
        try
        {
            await InvokeAsync(StateHasChanged);
        }
        catch (ObjectDisposedException)
        {
            // The component or circuit was disposed while this tick was in flight.
        }
    }

    /// <summary>
    /// Interface calls map to the explicit IDisposable.Dispose below, so framework disposal never
    /// reaches this empty method.
    /// </summary>
    public void Dispose()
    {
    }

    void IDisposable.Dispose()
    {
        // The timer exists only once OnInitializedAsync has run, so disposal before that finds
        // null.
        if (getSignalAmplitudeTimer != null)
        {
            // Disabling it first stops any further Elapsed events before the timer is released.
            getSignalAmplitudeTimer.Enabled = false;
            getSignalAmplitudeTimer.Dispose();
        }
    }
}
