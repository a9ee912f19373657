/*
 * Restores the chosen groups of settings to fixed values and restarts the client. On
 * initialization the page reads this client's instance id and asks for the Home button to be
 * shown. OnApply then loads the configuration, overwrites only the groups whose flags are set,
 * clears the expanded position cards and saves. It then disconnects this instance and waits out
 * the toast before clearing the stored id and forcing a full reload. Dispose hides the Home button
 * again with the same id, so the id read at start pairs both notifications.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Frontend.Web.Components.Pages.SoftwareSettings
{
    public partial class Settings_FactoryReset : IDisposable
    {
        /// <summary>
        /// Instance id of this client. It starts empty and is set once in OnInitializedAsync, then
        /// used for the Home button notifications and for the disconnect in OnApply.
        /// </summary>
        private string clientId = "";
        /// <summary>
        /// Three groups start selected and General starts unselected, so the Apply button is
        /// enabled when the page first shows.
        /// </summary>
        bool resetInternetApproval { get; set; } = true;
        bool resetProfile { get; set; } = true;
        bool resetEncoderConnection { get; set; } = true;

        bool resetGeneral { get; set; }

        /// <summary>"Apply" is enabled only when at least one option is selected.</summary>
        private bool AnyOptionSelected =>
            resetInternetApproval || resetProfile || resetEncoderConnection || resetGeneral;

        [Inject] private ManagerPositionRecorded		ManagerPositionRecorded		{ get; set; }
		[Inject] private UIApparence					UIApparence					{ get; set; }
		[Inject] private IJSRuntime						JS							{ get; set; }
		[Inject] private NCPClient						NCPClient					{ get; set; }
		[Inject] private NavigationManager				NavigationManager			{ get; set; }
		[Inject] private ToastNotification				ToastNotification			{ get; set; }
		[Inject] private ConfigService					ConfigService				{ get; set; }
		[Inject] private EventNotification				EventNotification			{ get; set; }
		[Inject] private ClientIdentityProvider			ClientIdentityProvider		{ get; set; }

		protected override async Task OnInitializedAsync()
		{
            clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;
			// Show Home button:
			EventNotification.NotifyOn_ShowHomeButton(new Shared.Records.PairRecord<string> { Id = clientId, Data = "FactoryReset" });
        }

        /// <summary>
        /// Only flagged groups are changed; every other value is saved exactly as it was loaded.
        /// The wait reuses the toast's 5000 ms timeout, so the notice stays on screen for the whole
        /// delay before the page reloads.
        /// </summary>
        async Task OnApply()
		{
			// start factory reset process.
			ToastData data = new ToastData();
			data.Title = "Please wait ...";
			data.Content = "The software will be reset to factory settings and then restart.";
			data.TimeOut = 5000;
			data.CssClass = "e-toast-info";
			data.Icon = "e-info toast-icons";
			ToastNotification.ToastMsg = data;

			AppConfig config = await ConfigService.LoadAsync();
			AppConfig changedConfig = config;

			if (resetInternetApproval)
			{
				changedConfig.ForceOfflineInternetConnection = -1;
			}
			if (resetProfile)
			{
				changedConfig.Profile = "";
			}
			if (resetEncoderConnection)
			{
				changedConfig.ManualEncoderConnection = 2;
			}
			if (resetGeneral)
			{
				changedConfig.AutoCollapse					= 1;
				changedConfig.ShowLeftToRightViews			= 0;
				changedConfig.FullEncoderIdentification		= 0;
				changedConfig.BuiltInTestShowDetailedInformation = 0;
				changedConfig.BuiltInTestShowOnlyUsedBits	= 1;
				changedConfig.BuiltInTestShowErrorsOnly		= 0;
				changedConfig.BuiltInTestShowDescription	= 1;
				changedConfig.DisableAutoStart				= 0;
				changedConfig.SignalVerificationAutoScale	= 0;
				changedConfig.SkipUserZeroPositionConfirm	= 0;
				changedConfig.SkipCalibrationIntro			= 0;
				changedConfig.SkipSignalVerificationIntro	= 0;
				changedConfig.LastEncoderSN					= "";
				changedConfig.LastLoginDateTime				= "";
				changedConfig.ReporterCompany				= "";
				changedConfig.ReporterEmail					= "";
				changedConfig.ReporterName					= "";
				changedConfig.ReporterPhone					= "";
			}
			
			// Cleared on every apply, whichever boxes are checked, including when only one group
			// is selected.
			changedConfig.ExpandedPositionCards.Clear();
			// 1) Save config as new "factory" values:
			await ConfigService.SaveAsync(changedConfig);

			// 2) Disconnect client.
			await NCPClient.DisconnectAsync(clientId);

			// 3) Wait some time.
			await Task.Delay(data.TimeOut);

			// 4) Clear local client instance id
			await JS.InvokeVoidAsync("clientIds.clearInstanceId");
			// forceLoad makes the browser load the app again instead of routing in place, so it
			// starts over with the saved configuration and without the cleared instance id.
			NavigationManager.NavigateTo("/", forceLoad: true);
		}

		public void Dispose()
		{
			// Hide Home button:
			EventNotification.NotifyOn_HideHomeButton( new Shared.Records.PairRecord<string> { Id = clientId, Data= "FactoryReset" });
		}
	}
}
