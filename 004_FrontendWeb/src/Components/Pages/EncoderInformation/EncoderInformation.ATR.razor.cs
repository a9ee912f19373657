/*
 * Prepares the ATR typical page for the current client. It clears open toasts, tells listeners to
 * hide the settings button and set the page title, and turns the client's stored ATR path into a
 * wwwroot-relative path for the PDF viewer. It queues a warning that the document is only typical,
 * or the not-found toast when there is no path. When a document is shown and the stored config
 * forces offline mode, the typical warning is replaced by an outdated-data warning. That
 * replacement happens only while ToastNotification.OutdatedDataToastShown is false and the
 * component is not disposed.
 */
#region Using Directives
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Shared.Records;
using System;
using Syncfusion.Blazor.Popups;
using Frontend.Web.Components.Pages.Common;
#endregion

namespace Frontend.Web.Components.Pages.EncoderInformation
{
	partial class EncoderInformation_ATR
	{
		#region Injection Objects

		[Inject]
		private ConfigService ConfigService { get; set; }

		[Inject]
		private ToastNotification ToastNotification { get; set; }

		[Inject]
		private ManagerEncoderInformation ManagerEncoderInformation { get; set; }

		[Inject]
		private ClientIdentityProvider ClientIdentityProvider { get; set; }

		[Inject]
		private SfDialogService DialogService { get; set; }

		[Inject]
		private EventNotification EventNotification { get; set; }
		[Inject]
		private UIApparence UIApparence { get; set; }
		#endregion

		#region Variables

		private string dialgTitle{ get;set;} = "";
		private string dialgContent{ get; set; } = ""; 
		private string documentPath = string.Empty;
		private string clientId { get; set; } = "";
		private bool showMessageDlg { get; set; }
		bool disposed;


		#endregion

		#region LifeCycle

		protected override async Task OnInitializedAsync()
		{

			//Remove the already openned NewConfiguration toast
			ToastNotification.ClearAllOpenedToast(true);

			// The client instance ID is the key for both the event notifications and the
			// encoder-information lookup.
			clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;
			EventNotification.NotifyOn_HideSettingButton(new PairRecord<string>() { Id = clientId, Data = nameof(EncoderInformation_ATR) });

			string? atrPath = null;
			// Dic is read only after the existence check, so an unknown client leaves atrPath
			// null.
			if (ManagerEncoderInformation.IsEncoderInformationExist(clientId))
				atrPath = ManagerEncoderInformation.Dic[clientId].ATR;



			ToastData data = new();
			if (!string.IsNullOrWhiteSpace(atrPath))
			{
				// Backslashes become forward slashes and leading slashes are dropped, so the
				// wwwroot search and the prefix below work on one format.
				string normalizedPath = atrPath!.Trim().Replace('\\', '/').TrimStart('/');
				int wwwRootIndex = normalizedPath.IndexOf("wwwroot/", StringComparison.OrdinalIgnoreCase);
				// For example, \data\wwwroot\atr\x.pdf becomes wwwroot/atr/x.pdf by keeping the
				// text from the first wwwroot/ on, and atr/x.pdf gets the prefix and becomes
				// wwwroot/atr/x.pdf.
				documentPath = wwwRootIndex >= 0 ? normalizedPath[wwwRootIndex..] : "wwwroot/" + normalizedPath;
				data.Content = "Please be advised that this is only an ATR typical document.";
				data.TimeOut = 5000;
				data.CssClass = "e-toast-warning";  //Orange
				data.Icon = "e-warning toast-icons";
			}
			else
				data = ToastNotification.GetInformationNotFoundToastData();


			string headerText = "ATR Typical";
			EventNotification.NotifyOn_NewContianerTitlePage(new PairRecord<string>() { Id = clientId, Data = headerText });

			// The offline warning below may replace this toast.
			ToastNotification.ToastMsg = data;



			// When there is no document, the config is never loaded and no offline warning is
			// posted.
			if (documentPath == string.Empty) return;

			AppConfig appConfig = await ConfigService.LoadAsync();

			// FORCE-OFFLINE BANNER: user/host has forced the app to run without internet; the displayed data may be outdated.
			if (appConfig.ForceOfflineInternetConnection == 1 && !ToastNotification.OutdatedDataToastShown && !disposed)
			{
				// The flag is set first, so this branch does not run again while the flag stays
				// true.
				ToastNotification.OutdatedDataToastShown = true;
				var outdatedToastData = new Frontend.Web.Data.ToastData
				{
					Title = "Data may be outdated",
					Content = "Connect to the internet to get the latest updates",
					TimeOut = 10000,
					CssClass = "e-toast-warning",
					Icon = "e-warning toast-icons"
				};
				ToastNotification.ToastMsg = outdatedToastData;
			}
		}
		private void MessageDlgCloseButtonClick() => showMessageDlg = false;
		
		
		
		
		#endregion

		#region Public Methods
		public void Dispose() { }

		void IDisposable.Dispose()
		{
			// This flag stops an initialization that is still awaiting the config load from
			// posting the offline toast after disposal.
			disposed = true;
		}

		#endregion


	}
}
