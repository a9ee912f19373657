/*
 * Shows one Syncfusion switch for audio notifications, stored inverted in the app config as
 * MuteAudioNotifications, where 0 means enabled. On initialization the config is loaded to set the
 * switch. Each toggle loads the config again, writes the inverted flag, saves it and re-renders.
 * The panel's CSS, which carries its own style tags, is written as raw markup after the panel.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.Calibration
{
    [RenderModeInteractiveServer]
    public class Calibration_Options : ComponentBase
    {
        private const string PanelStyle = """
<style>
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
</style>
""";

        [Parameter]
        public string ClientID { get; set; } = "";

        [Parameter]
        public bool RenderAsCard { get; set; } = true;

        [Parameter]
        public EventCallback<string> OnPropertySelected { get; set; }

        [Inject]
        private ConfigService ConfigService { get; set; }

        /// <summary>
        /// Starts as true, so the switch shows on until OnInitializedAsync has read the config.
        /// </summary>
        private bool isAudioNotificationsEnabled { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "calibration-settings-panel");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "calibration-settings-row");
            builder.AddMarkupContent(4, "<div class=\"calibration-settings-class\"><div class=\"calibration-settings-title\">Enable Audio Notifications</div></div>\n        ");

            builder.OpenComponent<SfSwitch<bool?>>(5);
            builder.AddComponentParameter(6, "CssClass", "calibration-settings-switch");
            // Cast to bool? because the switch is created with bool? as its value type.
            builder.AddComponentParameter(7, "Checked", (bool?)isAudioNotificationsEnabled);
            builder.AddComponentParameter(8, "ValueChange",
                EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnAudioNotificationsChanged));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            // PanelStyle already includes its <style> tags, so it is added as markup as it stands.
            builder.AddMarkupContent(9, PanelStyle);
        }

        protected override async Task OnInitializedAsync()
        {
            var config = await this.ConfigService.LoadAsync();
            // Only 0 counts as enabled; any other value, such as 2, shows the switch off.
            isAudioNotificationsEnabled = config.MuteAudioNotifications == 0;
        }

        private async Task OnAudioNotificationsChanged(ChangeEventArgs<bool?> args)
        {
            // A null Checked is taken as off, which saves MuteAudioNotifications as 1.
            isAudioNotificationsEnabled = args.Checked ?? false;

            // The config is loaded again here, and only MuteAudioNotifications is changed before
            // it is saved.
            var config = await this.ConfigService.LoadAsync();
            config.MuteAudioNotifications = isAudioNotificationsEnabled ? 0 : 1;
            await this.ConfigService.SaveAsync(config);
            // Runs StateHasChanged through InvokeAsync, so the re-render happens on the renderer's
            // dispatcher after the awaited save.
            await InvokeAsync(StateHasChanged);
        }
    }
}
