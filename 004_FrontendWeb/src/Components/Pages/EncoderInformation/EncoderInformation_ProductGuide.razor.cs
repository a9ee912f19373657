/*
 * Shows the current client's product guide PDF under a tab title, following the same steps as the
 * mechanical drawings page: clear toasts, read the client instance id, hide the settings button,
 * look up and normalize the stored path, then post the tab title. A missing or blank path gives
 * the information-not-found toast instead of a viewer. When a path is found, the app configuration
 * is loaded. If offline mode is forced, a warning toast is raised unless an earlier page already
 * raised it, which is tracked by a flag on the shared ToastNotification service.
 */
namespace Frontend.Web.Components.Pages.EncoderInformation
{
	[EncoderInformation_ProductGuide.InteractiveServerRenderMode]
	public class EncoderInformation_ProductGuide : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
	{
		[Microsoft.AspNetCore.Components.Inject]
		private ConfigService ConfigService { get; set; } = null!;
		[Microsoft.AspNetCore.Components.Inject]
		private Frontend.Web.Data.ToastNotification ToastNotification { get; set; } = null!;
		[Microsoft.AspNetCore.Components.Inject]
		private Frontend.Web.Data.ManagerEncoderInformation ManagerEncoderInformation { get; set; } = null!;
		[Microsoft.AspNetCore.Components.Inject]
		private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;
		[Microsoft.AspNetCore.Components.Inject]
		private Frontend.Web.Data.EventNotification EventNotification { get; set; } = null!;
		private string documentPath = string.Empty;
		private string clientId { get; set; } = "";

		/// <summary>
		/// Renders the tab title and, when a document is available, the PDF viewer.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
		{
			builder.OpenComponent<Frontend.Web.Components.Pages.Common.TabTitle>(0);
			builder.CloseComponent();

			if (documentPath != string.Empty)
			{
				builder.OpenComponent<Frontend.Web.Components.Pages.Common.PDFViewer>(1);
				builder.AddComponentParameter(2, "DocumentPath", documentPath);
				builder.CloseComponent();
			}

			builder.AddMarkupContent(3, "<style></style>");
		}

		/// <summary>
		/// Called when the component has been initialized. This method is invoked after the component's parameters have been set.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			ToastNotification.ClearAllOpenedToast(true);

			clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;
			EventNotification.NotifyOn_HideSettingButton(new Shared.Records.PairRecord<string> { Id = clientId, Data = nameof(EncoderInformation_ProductGuide) });

			string? originalDocumentPath = null;

			// Check if encoder information exists.
			if (ManagerEncoderInformation.IsEncoderInformationExist(clientId))
			{
				// Get the product guide path.
				originalDocumentPath = ManagerEncoderInformation.Dic[clientId].ProductGuide;
			}
			if (!string.IsNullOrWhiteSpace(originalDocumentPath))
			{
				string path = originalDocumentPath.Trim().Replace('\\', '/').TrimStart('/');  // normalize only

				// Try to find "wwwroot/" anywhere in the original path (case-insensitive).
				int idx = path.IndexOf("wwwroot/", StringComparison.OrdinalIgnoreCase);

				// Paths already containing wwwroot/ keep only the part from there on, so
				// \srv\wwwroot\pdf\g.pdf becomes wwwroot/pdf/g.pdf; other paths are prefixed, so
				// pdf/g.pdf also ends as wwwroot/pdf/g.pdf.
				documentPath = idx >= 0
					? path[idx..]				// keep from wwwroot/ onward
					: "wwwroot/" + path;        // fallback
			}
			// Create the tab title.
			string tabTitle = "Product Guide";

			// Notify the main layout to show new tab title.
			EventNotification.NotifyOn_NewContianerTitlePage(new Shared.Records.PairRecord<string> { Id = clientId, Data = tabTitle });

			// Check if the document path is empty.
			if (documentPath == string.Empty)
			{
				// Create a toast.
				ToastNotification.ToastMsg = ToastNotification.GetInformationNotFoundToastData();
			}
			// Show the outdated data toast once when offline mode is forced and the PDF document is shown in the view.
			else
			{
				AppConfig appConfig = await ConfigService.LoadAsync();
				// The config load is awaited, so the component may have been disposed by then; the
				// disposed check keeps a closed page from raising the warning. The flag lives on
				// the injected ToastNotification, so later visits see it and skip the toast.
				if (appConfig.ForceOfflineInternetConnection == 1 && !ToastNotification.OutdatedDataToastShown && !disposed)
				{
					// Set the flag to show toast only one time.
					ToastNotification.OutdatedDataToastShown = true;

					// Create a toast data.
					Data.ToastData toastData = new()
					{
						Title = "Data may be outdated",
						Content = "Connect to the internet to get the latest updates",
						TimeOut = 10000,
						CssClass = "e-toast-warning",
						Icon = "e-warning toast-icons",
					};

					// Create the toast.
					ToastNotification.ToastMsg = toastData;
				}
			}
		}

		/// <summary>
		/// Set only through the IDisposable implementation below and read after the awaited config
		/// load.
		/// </summary>
		bool disposed = false;

		/// <summary>
		/// Dispose the instance.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Calls made through IDisposable, as the framework makes when disposing components, reach
		/// this explicit implementation rather than the public Dispose, so the flag is set here.
		/// </summary>
		void IDisposable.Dispose()
		{
			disposed = true;
		}

		private sealed class InteractiveServerRenderModeAttribute : Microsoft.AspNetCore.Components.RenderModeAttribute
		{
			public override Microsoft.AspNetCore.Components.IComponentRenderMode Mode => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
		}
	}
}
