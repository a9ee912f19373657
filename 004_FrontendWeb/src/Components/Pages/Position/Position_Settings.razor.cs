/*
 * Backs the switches in the markup: it copies four per-client flags from ManagerConfiguration into
 * fields the switches bind to, and writes each change back. A switch change updates the client's
 * entry, saves the flag as 1 or 0 through a ConfigService load, modify and save, then re-renders.
 * Only the encoder identification change also raises an event through EventNotification carrying
 * the client ID and the new value. Without a non-blank ClientID, the handlers change nothing.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.Position
{
    public partial class Position_Settings : ComponentBase
    {
        [Inject]
        private EventNotification EventNotification { get; set; } = default!;
        [Inject]
        private ConfigService ConfigService { get; set; } = default!;
        [Inject]
        private ManagerConfiguration ManagerConfiguration { get; set; } = default!;

        [Inject]
        private PositionClient PositionClient { get; set; } = default!;
        [Parameter]
        public string ClientID { get; set; } = "";
        [Parameter]
        public bool RenderAsCard { get; set; } = true;
        [Parameter]
        public EventCallback<string> OnPropertySelected { get; set; }

        /// <summary>
        /// The `Checked` bindings read these four fields; only LoadAutoCollapseAsync and the change
        /// handlers set them.
        /// </summary>
        private bool isAutoCollapseSwitchEnabled { get; set; }
        private bool isShowLeftToRightViewsEnabled { get; set; }
        private bool isFullEncoderIdentificationEnabled { get; set; }
        private bool isShowDetailedInformationEnabled { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await LoadAutoCollapseAsync();
        }

        /// <summary>
        /// Runs after OnInitializedAsync on first render and again whenever the parent sets
        /// parameters, so a new ClientID reloads all switches.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadAutoCollapseAsync();
        }

        /// <summary>
        /// Loads all four flags, not just auto-collapse, and completes synchronously.
        /// </summary>
        private Task LoadAutoCollapseAsync()
        {
            // With a blank ClientID only auto-collapse is reset to false; the other three fields
            // keep their previous values.
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                isAutoCollapseSwitchEnabled = false;
                return Task.CompletedTask;
            }

            isAutoCollapseSwitchEnabled = ManagerConfiguration.GetOrCreate(ClientID).AutoCollapse;
            isShowLeftToRightViewsEnabled = ManagerConfiguration.GetOrCreate(ClientID).ShowLeftToRightViews;
            isFullEncoderIdentificationEnabled = ManagerConfiguration.GetOrCreate(ClientID).FullEncoderIdentification;
            isShowDetailedInformationEnabled = ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowDetailedInformation;
            return Task.CompletedTask;
        }

        private async Task OnShowDetailedInformationChanged(ChangeEventArgs<bool?> args)
        {
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }

            // A null `Checked` counts as off.
            isShowDetailedInformationEnabled = args.Checked ?? false;
            // The per-client value is set before saving, so it keeps the new state even when
            // loading or saving throws.
            ManagerConfiguration.GetOrCreate(ClientID).BuiltInTestShowDetailedInformation = isShowDetailedInformationEnabled;

            try
            {
                // The whole settings object is loaded fresh before one field is changed and saved,
                // so the other stored fields are written back as loaded. The stored value is not
                // keyed by ClientID, so the last change from any client is what gets saved.
                var settings = await this.ConfigService.LoadAsync();
                settings.BuiltInTestShowDetailedInformation = isShowDetailedInformationEnabled ? 1 : 0;
                await this.ConfigService.SaveAsync(settings);
            }
            catch
            {
            }

            // InvokeAsync runs the re-render on the component's dispatcher after the awaited save.
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnFullEncoderIdentificationChanged(ChangeEventArgs<bool?> args)
        {
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }

            isFullEncoderIdentificationEnabled = args.Checked ?? false;
            ManagerConfiguration.GetOrCreate(ClientID).FullEncoderIdentification = isFullEncoderIdentificationEnabled;
            // Listeners are notified before the save, so they receive the change even if
            // persisting it fails.
            EventNotification.NotifyOn_FullEncoderIdentificationChanged(new PairRecord<bool> { Id = ClientID, Data = isFullEncoderIdentificationEnabled });
            try
            {
                var settings = await this.ConfigService.LoadAsync();
                settings.FullEncoderIdentification = isFullEncoderIdentificationEnabled ? 1 : 0;
                await this.ConfigService.SaveAsync(settings);
            }
            catch
            {
            }

            await InvokeAsync(StateHasChanged);
        }

        private async Task OnShowLeftToRightViewsChanged(ChangeEventArgs<bool?> args)
        {
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }

            // Same steps as the other handlers: update the field, update the client's entry, then
            // save as 1 or 0.
            isShowLeftToRightViewsEnabled = args.Checked ?? false;
            ManagerConfiguration.GetOrCreate(ClientID).ShowLeftToRightViews = isShowLeftToRightViewsEnabled;

            try
            {
                var settings = await this.ConfigService.LoadAsync();
                settings.ShowLeftToRightViews = isShowLeftToRightViewsEnabled ? 1 : 0;
                await this.ConfigService.SaveAsync(settings);
            }
            catch
            {
            }

            await InvokeAsync(StateHasChanged);
        }

        private async Task OnAutoCollapseChanged(ChangeEventArgs<bool?> args)
        {
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }

            // A null `Checked` is stored as off, both for this client and in the saved settings.
            isAutoCollapseSwitchEnabled = args.Checked ?? false;
            ManagerConfiguration.GetOrCreate(ClientID).AutoCollapse = isAutoCollapseSwitchEnabled;

            try
            {
                var settings = await this.ConfigService.LoadAsync();
                settings.AutoCollapse = isAutoCollapseSwitchEnabled ? 1 : 0;
                await this.ConfigService.SaveAsync(settings);
            }
            catch
            {
            }

            await InvokeAsync(StateHasChanged);
        }
    }
}
