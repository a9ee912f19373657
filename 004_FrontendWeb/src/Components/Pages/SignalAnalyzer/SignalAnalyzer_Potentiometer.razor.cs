/*
 * Shows and drives one channel's digital potentiometer: its current level with Down and Up steps,
 * the saved level of each channel, and Go to Limit, Auto Setting and Save actions. Device info is
 * loaded through PotentiometerClient when a ClientID first arrives. The saved levels are read from
 * that info, while the levels dictionary holds each channel's working level until Save writes it
 * and info is read again. Every device call goes through RunOnDeviceAsync, which holds the shared
 * DeviceGate if one is given, and busy disables the buttons meanwhile. Outcomes appear as toasts,
 * and the parent is told through Stepped or Changed.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NLog;
using Shared.Dtos;
using Shared.Enums;

namespace Frontend.Web.Components.Pages.SignalAnalyzer;

/// <summary>
/// The nested attribute gives this component interactive server rendering, so its button clicks run
/// the handlers below.
/// </summary>
[SignalAnalyzer_Potentiometer.InteractiveServerRenderModeAttribute]
public class SignalAnalyzer_Potentiometer : ComponentBase
{
    private const string Styles = """
        <style>
            .sa-potentiometer {
                flex: 0 0 auto;
            }

            /* The reviewed channel's level on the left, its Down / Up steps on the right. */
            .sa-pot-level-row {
                display: flex;
                align-items: center;
                justify-content: space-between;
                gap: 16px;
            }

            .sa-pot-level {
                display: flex;
                align-items: baseline;
                gap: 10px;
                font-size: 22px;
                font-weight: 700;
                color: #1a1a2e;
                font-variant-numeric: tabular-nums;
            }

            .sa-pot-unsaved {
                font-size: 11px;
                font-weight: 600;
                color: #c46a00;
            }

            .sa-pot-steps {
                display: flex;
                gap: 8px;
            }

            .sa-pot-button {
                width: 34px;
                height: 34px;
                border: 1px solid #dcdce4;
                border-radius: 50%;
                background-color: #ffffff;
                color: #1a1a2e;
                font-size: 18px;
                line-height: 1;
                cursor: pointer;
                padding: 0;
            }

            .sa-pot-button:hover:not(:disabled) {
                background-color: #f0f0f4;
            }

            .sa-pot-button:disabled {
                border-color: #ececf1;
                color: #cfcfd8;
                cursor: default;
            }

            .sa-pot-saved {
                margin-top: 14px;
            }

            /* Ruled off from the readings above, as the Offset Compensation switch is. */
            .sa-pot-actions {
                display: flex;
                flex-wrap: wrap;
                justify-content: flex-end;
                gap: 10px;
                margin-top: 16px;
                padding-top: 16px;
                border-top: 1px solid #ececf1;
            }

            .sa-pot-action {
                font-family: 'Montserrat';
                font-size: 13px;
                padding: 6px 16px;
                border: 1px solid #dcdce4;
                border-radius: 16px;
                background-color: #ffffff;
                color: #1a1a2e;
                cursor: pointer;
            }

            .sa-pot-action:hover:not(:disabled) {
                background-color: #f0f0f4;
            }

            .sa-pot-save {
                background-color: #029993;
                border-color: #029993;
                color: #ffffff;
            }

            .sa-pot-save:hover:not(:disabled) {
                background-color: #027f7a;
            }

            .sa-pot-action:disabled {
                opacity: 0.5;
                cursor: default;
            }
        </style>
        """;

    /// <summary>
    /// Every action returns without effect while this is null or empty.
    /// </summary>
    [Parameter]
    public string? ClientID { get; set; }

    // The channel whose potentiometer this panel steps and saves. Each channel keeps its own current level.
    [Parameter]
    public ChannelType Channel { get; set; } = ChannelType.Fine;

    /// <summary>
    /// Only hides the saved Medium readout. Stepping is still governed by Channel alone.
    /// </summary>
    [Parameter]
    public bool MediumChannelAvailable { get; set; }

    // Shared with the page, so that only one call talks to the device at a time.
    [Parameter]
    public SemaphoreSlim? DeviceGate { get; set; }

    /// <summary>
    /// Raised after Save, Go to Limit and Auto Setting, including when they failed, but not when
    /// their guard returns early.
    /// </summary>
    [Parameter]
    public EventCallback Changed { get; set; }

    /// <summary>
    /// Raised after each step attempt that passed its guard, whether or not the device moved.
    /// </summary>
    [Parameter]
    public EventCallback Stepped { get; set; }

    /// <summary>
    /// Messages are shown by assigning ToastMsg, so a new message replaces the pending one.
    /// </summary>
    [Inject]
    private ToastNotification ToastNotification { get; set; } = null!;

    [Inject]
    private PotentiometerClient PotentiometerClient { get; set; } = null!;

    // The current level of each channel. Steps, Go to Limit and Auto Setting set it, and Save keeps it.
    private readonly Dictionary<ChannelType, int> levels = new();
    /// <summary>
    /// Falls back to the saved level when the channel has no entry, which gives 0 while info is
    /// null.
    /// </summary>
    private int CurrentLevel => levels.TryGetValue(Channel, out var level) ? level : SavedLevel(Channel);

    /// <summary>
    /// The default arm covers FINE and any other value. A null info gives 0 for every channel.
    /// </summary>
    private int SavedLevel(ChannelType channel) => channel switch
    {
        ChannelType.Medium => info?.Medium ?? 0,
        ChannelType.Coarse => info?.Coarse ?? 0,
        _ => info?.Fine ?? 0
    };

    /// <summary>
    /// Null until loaded, or after a failed load. Save replaces it with a fresh read when one comes
    /// back.
    /// </summary>
    private PotentiometerInfoDto? info;
    /// <summary>
    /// Set before the first await, so a parameter update during the load does not start a second
    /// load. A failed load is not retried.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// While true, both step arrows and all action buttons are disabled.
    /// </summary>
    private bool busy;
    private bool autoSettingRunning;
    /// <summary>
    /// Starts from the device's Supported and Hidden flags, and Toggle flips it afterwards.
    /// </summary>
    private bool visible;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without info, or when it is unsupported or hidden, only the style block renders.
        if (info is { Supported: true } && visible)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sa-panel sa-potentiometer");
            builder.AddMarkupContent(2, "<div class=\"sa-panel-head\"><h3 class=\"sa-panel-title\">Digital Potentiometer</h3></div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sa-pot-level-row");
            builder.OpenElement(5, "div");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "sa-readout-title");
            builder.AddContent(8, $"{Channel} level");
            builder.CloseElement();
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "sa-pot-level");
            builder.AddContent(11, CurrentLevel);

            // For example, with a saved Fine level of 10 and one Up step of 2, the level shows 12
            // with "Not saved".
            if (CurrentLevel != SavedLevel(Channel))
            {
                builder.AddMarkupContent(12, "<span class=\"sa-pot-unsaved\">Not saved</span>");
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "sa-pot-steps");
            AddStepButton(builder, 15, false);
            AddStepButton(builder, 16, true);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "sa-readout-row sa-pot-saved");
            // Saved readouts come from info, not from levels, so they change only when info is
            // read again.
            AddSavedReadout(builder, 19, "Saved fine", info.Fine);

            if (MediumChannelAvailable)
            {
                AddSavedReadout(builder, 20, "Saved medium", info.Medium);
            }

            AddSavedReadout(builder, 21, "Saved coarse", info.Coarse);
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "sa-pot-actions");
            // These buttons check only busy; the info null case is excluded because the panel
            // renders only when info exists.
            AddActionButton(builder, 24, "sa-pot-action", "Go to Limit", null, GoToLimitAsync);
            AddActionButton(builder, 25, "sa-pot-action", autoSettingRunning ? "Auto Setting..." : "Auto Setting",
                "Sets the level whose radius is in the middle of the channel's radius limits", AutoSettingAsync);
            AddActionButton(builder, 26, "sa-pot-action sa-pot-save", "Save", null, SaveAsync);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.AddMarkupContent(27, Styles);
    }

    private void AddStepButton(RenderTreeBuilder builder, int sequence, bool up)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "sa-pot-button");
        builder.AddAttribute(3, "title", up ? "Up" : "Down");
        builder.AddAttribute(4, "disabled", !CanStep(up));
        // Each button's lambda captures its own up value.
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StepAsync(up)));
        builder.AddContent(6, up ? "+" : "−");
        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void AddSavedReadout(RenderTreeBuilder builder, int sequence, string title, int value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "span");
        builder.AddAttribute(2, "class", "sa-readout-title");
        builder.AddContent(3, title);
        builder.CloseElement();
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "sa-readout-value");
        builder.AddContent(6, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void AddActionButton(RenderTreeBuilder builder, int sequence, string css, string text, string? title, Func<Task> action)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", css);
        builder.AddAttribute(3, "disabled", busy);
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, action));

        if (title is not null)
        {
            builder.AddAttribute(5, "title", title);
        }

        builder.AddContent(6, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    protected override async Task OnParametersSetAsync()
    {
        if (loaded || string.IsNullOrEmpty(ClientID))
        {
            return;
        }

        // Marks the load as started before it runs.
        loaded = true;

        try
        {
            info = await RunOnDeviceAsync(() => PotentiometerClient.GetInfoAsync(ClientID));
        }
        catch (Exception e)
        {
            // The failure is only logged; info stays null, so the panel stays hidden and Toggle
            // reports no potentiometer.
            LogManager.GetCurrentClassLogger().Warn(ClientID + ": Potentiometer info failed: " + e.Message);
            info = null;
        }

        if (info is not null)
        {
            // Seeds each working level with its saved value, so no channel shows "Not saved" until
            // it is changed.
            levels[ChannelType.Fine] = info.Fine;
            levels[ChannelType.Medium] = info.Medium;
            levels[ChannelType.Coarse] = info.Coarse;
            visible = info.Supported && !info.Hidden;
        }
    }

    /// <summary>
    /// Public for the page to show or hide the panel. It shows an info toast instead when there is
    /// no supported potentiometer.
    /// </summary>
    public void Toggle()
    {
        if (info is not { Supported: true })
        {
            ShowToast("This encoder has no digital potentiometer.", "e-toast-info e-toast-title");
            return;
        }

        visible = !visible;
        StateHasChanged();
    }

    // What the up arrow means on the wire. With an inverted potentiometer the device counts the other way.
    private bool DeviceUp(bool up) => info?.Inverted == true ? !up : up;

    // The arrows stop at 0 going down and at the device's maximum going up.
    private bool CanStep(bool up)
    {
        if (busy || info is null)
        {
            return false;
        }

        // Levels are kept in device direction, so an inverted "+" checks the Down rule. For
        // example, with Step 4, level 3 cannot go down because 3 - 4 < 0. Up is allowed while one
        // Step up stays within Maximum.
        return DeviceUp(up) ? CurrentLevel + info.Step <= info.Maximum : CurrentLevel - info.Step >= 0;
    }

    private async Task StepAsync(bool up)
    {
        // Checked again because state may have changed since the button was rendered.
        if (!CanStep(up) || string.IsNullOrEmpty(ClientID) || info is null)
        {
            return;
        }

        var deviceUp = DeviceUp(up);
        // Captured so the call addresses the channel shown when the click happened.
        var channel = Channel;
        busy = true;

        try
        {
            var moved = await RunOnDeviceAsync(() => PotentiometerClient.StepAsync(ClientID, channel, deviceUp));

            if (moved)
            {
                // Updated only on a confirmed move, one Step in device direction. For example,
                // level 10 with Step 2 and deviceUp gives 12.
                levels[channel] = CurrentLevel + (deviceUp ? info.Step : -info.Step);
            }
            else
            {
                ShowToast($"The {channel} potentiometer did not answer the {(up ? "Up" : "Down")} step.", "e-toast-danger e-toast-title");
            }
        }
        catch (Exception e)
        {
            ShowToast("The potentiometer step failed: " + e.Message, "e-toast-danger e-toast-title");
        }
        finally
        {
            // Cleared before Stepped is raised, so the parent sees the buttons enabled again.
            busy = false;
        }

        await Stepped.InvokeAsync();
    }

    private async Task SaveAsync()
    {
        if (string.IsNullOrEmpty(ClientID) || info is null)
        {
            return;
        }

        var channel = Channel;
        // The level to save is taken before any await.
        var level = CurrentLevel;
        busy = true;

        try
        {
            var saved = await RunOnDeviceAsync(() => PotentiometerClient.SaveAsync(ClientID, channel, level));

            // Info is read again whatever the save result, so the saved readouts show what the
            // device holds. A null read keeps the old info. Levels are not reset, so a value the
            // device did not keep still shows "Not saved".
            var refreshed = await RunOnDeviceAsync(() => PotentiometerClient.GetInfoAsync(ClientID));
            if (refreshed is not null)
            {
                info = refreshed;
            }

            // False when the encoder did not keep the value.
            if (saved)
            {
                ShowToast($"The {channel} potentiometer was saved at {level}.", "e-toast-success e-toast-title");
            }
            else
            {
                ShowToast($"Saving the {channel} potentiometer failed: the encoder did not keep the value {level}.", "e-toast-danger e-toast-title");
            }
        }
        catch (Exception e)
        {
            ShowToast("Saving the potentiometer failed: " + e.Message, "e-toast-danger e-toast-title");
        }
        finally
        {
            busy = false;
        }

        await Changed.InvokeAsync();
    }

    // Moves the channel to its limit, level 0.
    private async Task GoToLimitAsync()
    {
        if (string.IsNullOrEmpty(ClientID) || info is null)
        {
            return;
        }

        var channel = Channel;
        busy = true;

        try
        {
            // Runs behind the wait toast, which is cleared before the result toast below.
            var reached = await RunInProcessAsync(() => PotentiometerClient.GoToLimitAsync(ClientID, channel));
            // Set to 0 whether or not every step reached the limit. An exception skips this and
            // keeps the old level.
            levels[channel] = 0;

            if (!reached)
            {
                ShowToast($"Some steps of the {channel} potentiometer failed on the way to its limit.", "e-toast-danger e-toast-title");
            }
        }
        catch (Exception e)
        {
            ShowToast("Going to the potentiometer limit failed: " + e.Message, "e-toast-danger e-toast-title");
        }
        finally
        {
            busy = false;
        }

        await Changed.InvokeAsync();
    }

    // Sets the level whose radius is in the middle of the channel's radius limits. What this sets is not saved: Save keeps it.
    private async Task AutoSettingAsync()
    {
        if (string.IsNullOrEmpty(ClientID) || info is null)
        {
            return;
        }

        var channel = Channel;
        // The current level is passed as the starting point for the device's search.
        var currentLevel = CurrentLevel;
        busy = true;
        autoSettingRunning = true;
        // Renders at once, so the label reads "Auto Setting..." and the buttons disable during the
        // call.
        StateHasChanged();

        try
        {
            var result = await RunInProcessAsync(() => PotentiometerClient.AutoSettingAsync(ClientID, channel, currentLevel));

            if (result is null)
            {
                ShowToast("Auto Setting failed: no answer from the encoder.", "e-toast-danger e-toast-title");
            }
            else if (result.Target == 0)
            {
                ShowToast("Auto Setting failed: " + result.Message, "e-toast-danger e-toast-title");
            }
            else
            {
                // The returned level is adopted when Success is false too; the warning toast then
                // carries the message and the detail.
                levels[channel] = result.Level;

                // Values are rounded to one decimal, so a radius of 512.34 reads "512.3 mV".
                var detail = $"{channel} level {result.Level}: radius {result.Radius:0.0} mV, " +
                    $"middle of the limits {result.Target:0.0} mV ({result.LowLimit:0.0} - {result.HighLimit:0.0} mV).";

                if (result.Success)
                {
                    ShowToast("Auto Setting: " + detail + " Click Save to keep it.", "e-toast-success e-toast-title");
                }
                else
                {
                    ShowToast("Auto Setting: " + result.Message + " " + detail, "e-toast-warning e-toast-title");
                }
            }
        }
        catch (Exception e)
        {
            ShowToast("Auto Setting failed: " + e.Message, "e-toast-danger e-toast-title");
        }
        finally
        {
            busy = false;
            autoSettingRunning = false;
        }

        await Changed.InvokeAsync();
    }

    // Shows a wait message while a longer call runs on the device.
    private Task<T> RunInProcessAsync<T>(Func<Task<T>> action)
    {
        // A timeout of 0, against 4000 in ShowToast. The message is removed by ClearAllOpenedToast
        // when the call ends.
        ToastNotification.ToastMsg = new ToastData
        {
            Content = "In process, please wait ...",
            TimeOut = 0,
            CssClass = "e-toast-info",
            Icon = "e-info toast-icons"
        };

        // The wait toast is set synchronously, before the gate is awaited.
        return RunCleaningToastAsync(action);
    }

    private async Task<T> RunCleaningToastAsync<T>(Func<Task<T>> action)
    {
        try
        {
            return await RunOnDeviceAsync(action);
        }
        finally
        {
            // Runs on success and on exception alike, and clears every open toast, not just the
            // wait message.
            ToastNotification.ClearAllOpenedToast(true);
        }
    }

    /// <summary>
    /// Without a gate, the action runs directly. With one, it waits without timeout or cancellation
    /// until the gate is free.
    /// </summary>
    private async Task<T> RunOnDeviceAsync<T>(Func<Task<T>> action)
    {
        if (DeviceGate is null)
        {
            return await action();
        }

        await DeviceGate.WaitAsync();

        try
        {
            return await action();
        }
        finally
        {
            // Released in finally, so a throwing call does not keep other device calls waiting.
            DeviceGate.Release();
        }
    }

    /// <summary>
    /// The message shows for 4000 and replaces any message not yet shown.
    /// </summary>
    private void ShowToast(string message, string css)
    {
        ToastNotification.ToastMsg = new ToastData
        {
            Content = message,
            TimeOut = 4000,
            CssClass = css,
            Icon = "e-info toast-icons"
        };
    }

    /// <summary>
    /// The same nested render-mode attribute as on the offsets panel, giving interactive server
    /// rendering.
    /// </summary>
    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
