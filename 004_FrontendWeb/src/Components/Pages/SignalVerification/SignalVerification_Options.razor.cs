/*
 * Renders a two-row settings panel whose switches start from values read once from the stored
 * configuration during initialization. Each toggle updates the local field, reloads the
 * configuration, changes one field, saves the whole object and re-renders. Only the auto scale
 * toggle also reports its new value to the parent through a callback. Audio notifications are
 * stored inverted, as a mute flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.SignalVerification
{

    /// <summary>
    /// The nested private attribute below supplies the server interactive mode, so switch events
    /// run as server-side handlers.
    /// </summary>
    [SignalVerification_Options.InteractiveServerRenderMode]
    public class SignalVerification_Options : ComponentBase
    {
        [Parameter] public string ClientID { get; set; } = "";
        [Parameter] public EventCallback<string> OnPropertySelected { get; set; }
        [Parameter] public bool RenderAsCard { get; set; } = true;

        /// <summary>
        /// Raised only after the new auto scale value has been saved, carrying that value.
        /// </summary>
        [Parameter] public EventCallback<bool> AutoScaleChanged { get; set; }

        /// <summary>
        /// These defaults show only until initialization replaces them with stored values.
        /// </summary>
        private bool isAutoScaleEnabled { get; set; } = false;
        private bool isAudioNotificationsEnabled { get; set; } = true;

        /// <summary>
        /// Emitted as raw markup after the panel closes, at the last sequence number.
        /// </summary>
        private const string PanelStyle = @"<style>
    .calibration-settings-panel {
        min-width: 320px;
        display: flex;
        flex-direction: column;
        gap: 1rem;
    }

    .calibration-settings-row {
        display: flex;
        align-items: center;
        justify-content: space-between;
        gap: 1rem;
        padding: 0.75rem 0;
    }

    .calibration-settings-class {
        display: flex;
        flex-direction: column;
        gap: 0.2rem;
    }

    .calibration-settings-title {
        font-size: 0.9rem;
        color: #6b7280;
    }

    .calibration-settings-switch.e-switch-wrapper {
        border: none !important;
        box-shadow: none !important;
        outline: none !important;
    }

    .calibration-settings-switch.e-switch-wrapper .e-switch-inner.e-switch-active,
    .calibration-settings-switch.e-switch-wrapper .e-switch-inner.e-switch-active .e-switch-on {
        background-color: #029993 !important;
        border-color: #029993 !important;
    }
</style>";

        /// <summary>
        /// Sequence numbers are fixed literals the renderer uses to match frames between renders,
        /// so each must stay unique and unchanged when rows are edited.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "calibration-settings-panel");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "calibration-settings-row");
            builder.AddMarkupContent(4, "<div class=\"calibration-settings-class\"><div class=\"calibration-settings-title\">Auto Scale</div></div>\n        ");
            // The switch is typed on bool?, which is why the fields are cast when passed as
            // Checked.
            builder.OpenComponent<SfSwitch<bool?>>(5);
            builder.AddComponentParameter(6, "CssClass", "calibration-settings-switch");
            builder.AddComponentParameter(7, "Checked", (bool?)isAutoScaleEnabled);
            builder.AddComponentParameter(8, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnAutoScaleChanged));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(9, "\n\n    ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "calibration-settings-row");
            builder.AddMarkupContent(12, "<div class=\"calibration-settings-class\"><div class=\"calibration-settings-title\">Enable Audio Notifications</div></div>\n        ");
            builder.OpenComponent<SfSwitch<bool?>>(13);
            builder.AddComponentParameter(14, "CssClass", "calibration-settings-switch");
            builder.AddComponentParameter(15, "Checked", (bool?)isAudioNotificationsEnabled);
            builder.AddComponentParameter(16, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnAudioNotificationsChanged));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(17, "\n\n\n\n\n");
            builder.AddMarkupContent(18, PanelStyle);
        }

        /// <summary>
        /// Stored values are integers: auto scale is on for any nonzero value, while a stored
        /// MuteAudioNotifications of 1 turns the audio switch off and 0 turns it on.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var config = await ConfigService.LoadAsync();
            isAutoScaleEnabled = config.SignalVerificationAutoScale != 0;
            isAudioNotificationsEnabled = config.MuteAudioNotifications == 0;
        }

        /// <summary>
        /// A null Checked counts as off. The local field changes before loading and saving, so a
        /// failing save leaves it changed and skips the parent callback.
        /// </summary>
        private async Task OnAutoScaleChanged(ChangeEventArgs<bool?> args)
        {
            isAutoScaleEnabled = args.Checked ?? false;
            // The configuration is reloaded here rather than kept from initialization, and only
            // one field is written back before the whole object is saved.
            var config = await ConfigService.LoadAsync();
            config.SignalVerificationAutoScale = isAutoScaleEnabled ? 1 : 0;
            await ConfigService.SaveAsync(config);
            await AutoScaleChanged.InvokeAsync(isAutoScaleEnabled);
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnAudioNotificationsChanged(ChangeEventArgs<bool?> args)
        {
            isAudioNotificationsEnabled = args.Checked ?? false;
            var config = await ConfigService.LoadAsync();
            // The inverse mapping of initialization: enabled saves 0, disabled saves 1.
            config.MuteAudioNotifications = isAudioNotificationsEnabled ? 0 : 1;
            await ConfigService.SaveAsync(config);
            await InvokeAsync(StateHasChanged);
        }

        [Inject] ConfigService ConfigService { get; set; }

        /// <summary>
        /// Applied to the component at the top of the class.
        /// </summary>
        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }

}
