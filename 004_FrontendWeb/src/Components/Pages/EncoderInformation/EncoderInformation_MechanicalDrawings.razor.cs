/*
 * Resolves the current client's mechanical drawing path from the per-client encoder information,
 * normalizes it into a path starting at wwwroot/, and renders it in a PDF viewer beneath the tab
 * title. Initialization first clears open toasts and reads the client instance id. That id keys
 * the encoder information lookup and tags the layout notifications that hide the settings button
 * and set the tab title. When no usable path results, the page renders only the tab title and
 * raises the information-not-found toast.
 */
namespace Frontend.Web.Components.Pages.EncoderInformation
{
	[EncoderInformation_MechanicalDrawings.InteractiveServerRenderMode]
	public class EncoderInformation_MechanicalDrawings : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
	{
		[Microsoft.AspNetCore.Components.Inject]
		private Frontend.Web.Data.ToastNotification ToastNotification { get; set; } = null!;
		[Microsoft.AspNetCore.Components.Inject]
		private Frontend.Web.Data.ManagerEncoderInformation ManagerEncoderInformation { get; set; } = null!;
		[Microsoft.AspNetCore.Components.Inject]
		private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;
		[Microsoft.AspNetCore.Components.Inject]
		private Frontend.Web.Data.EventNotification EventNotification { get; set; } = null!;
		/// <summary>
		/// Stays empty unless the stored drawing path is non-blank; both the render and the
		/// not-found toast test it against string.Empty.
		/// </summary>
		private string documentPath = string.Empty;
		private string clientId { get; set; } = "";

		/// <summary>
		/// Renders the tab title and, when a document is available, the PDF viewer.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
		{
			builder.OpenComponent<Frontend.Web.Components.Pages.Common.TabTitle>(0);
			builder.CloseComponent();

			// The first render can run while OnInitializedAsync is still awaiting the client id,
			// so the viewer only appears on the render after initialization has filled
			// documentPath.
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

			// The instance id keys both the Dic lookup and every layout notification, so it must
			// be read before either.
			clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;
			EventNotification.NotifyOn_HideSettingButton(new Shared.Records.PairRecord<string> { Id = clientId, Data = nameof(EncoderInformation_MechanicalDrawings) });

			string? originalDocumentPath = null;

			// Check if encoder information exists.
			if (ManagerEncoderInformation.IsEncoderInformationExist(clientId))
			{
				// Get the mechanical drawings path.
				originalDocumentPath = ManagerEncoderInformation.Dic[clientId].Drawing;
			}

			if (!string.IsNullOrWhiteSpace(originalDocumentPath))
			{
				// For example, C:\site\wwwroot\docs\a.pdf becomes C:/site/wwwroot/docs/a.pdf and
				// the search below cuts it to wwwroot/docs/a.pdf, while \docs\a.pdf becomes
				// docs/a.pdf and gets the prefix, also giving wwwroot/docs/a.pdf.
				string path = originalDocumentPath.Trim().Replace('\\', '/').TrimStart('/');  // normalize only

				// Try to find "wwwroot/" anywhere in the original path (case-insensitive).
				int idx = path.IndexOf("wwwroot/", StringComparison.OrdinalIgnoreCase);

				documentPath = idx >= 0
					? path[idx..]              // keep from wwwroot/ onward
					: "wwwroot/" + path;       // fallback
			}
			// Create the tab title.
			string tabTitle = "Mechanical Drawings";

			// Notify the main layout to show new tab title.
			EventNotification.NotifyOn_NewContianerTitlePage(new Shared.Records.PairRecord<string> { Id = clientId, Data = tabTitle });

			// Check if the document path is empty.
			if (documentPath == string.Empty)
			{
				// Create a toast.
				ToastNotification.ToastMsg = ToastNotification.GetInformationNotFoundToastData();
			}
		}

		/// <summary>
		/// Dispose the instance.
		/// </summary>
		public void Dispose()
		{
		}

		void IDisposable.Dispose()
		{
		}

		private sealed class InteractiveServerRenderModeAttribute : Microsoft.AspNetCore.Components.RenderModeAttribute
		{
			public override Microsoft.AspNetCore.Components.IComponentRenderMode Mode => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
		}
	}
}
