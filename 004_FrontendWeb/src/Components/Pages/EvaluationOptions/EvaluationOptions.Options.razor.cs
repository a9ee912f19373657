/*
 * Keeps the left-to-right views switch in step with the client's ManagerConfiguration entry,
 * re-reading it whenever parameters are set. A toggle writes the new value to that entry, then to
 * the stored config as 1 or 0, and finally raises OnChanged.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Buttons;


namespace Frontend.Web.Components.Pages.EvaluationOptions
{
	partial class EvaluationOptions_Options
	{

		#region Injection / Parameters

		[Inject]
		private ConfigService ConfigService { get; set; }

		[Inject]
		private ManagerConfiguration ManagerConfiguration { get; set; }

		[Parameter]
		public string? ClientID { get; set; }

		[Parameter]
		public EventCallback OnChanged { get; set; }


		#endregion

		#region Variables

		private bool isShowLeftToRightViewsEnabled;

		#endregion


		#region Methods

		protected override void OnParametersSet()
		{
			// A blank ClientID shows the switch as off and does not create a configuration entry.
			isShowLeftToRightViewsEnabled = !string.IsNullOrWhiteSpace(ClientID) && ManagerConfiguration.GetOrCreate(ClientID!).ShowLeftToRightViews;
		}

		private async Task OnShowLeftToRightViewsChanged(ChangeEventArgs<bool?> args)
		{
			if (string.IsNullOrWhiteSpace(ClientID)) return;

			// A null Checked value from the nullable switch counts as off.
			isShowLeftToRightViewsEnabled = args.Checked ?? false;
			ManagerConfiguration.GetOrCreate(ClientID!).ShowLeftToRightViews = isShowLeftToRightViewsEnabled;

			try
			{
				var c = await ConfigService.LoadAsync();
				c.ShowLeftToRightViews = isShowLeftToRightViewsEnabled ? 1 : 0;
				await ConfigService.SaveAsync(c);
			}
			catch
			{
				// Ignore storage failures and keep the current in-memory setting.
			}

			// Raised even when loading or saving the config failed, since the in-memory entry has
			// already changed.
			await OnChanged.InvokeAsync();
		}

		#endregion


	}
}
