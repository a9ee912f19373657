/*
 * Pops up a welcome toast naming the application when the page is created with FirstRun true. The
 * shared UIApparence toast colour is switched only while that toast is being shown.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Layouts;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages
{
	public partial class HomeSubPage
	{

		[Parameter]
		public Boolean FirstRun { get; set; }
		protected override async void OnInitialized()
		{

			
			base.OnInitialized();


			if (FirstRun)
			{
				// Empty title and icon, a 3000 ms timeout, a 500px by 200px size and the custom
				// CSS class.
				await ShowCustomToast("", "Welcome to " + GlobalsShared.ApplicationName, "e-toast-custom", 3000, "", "500px", "200px");
				FirstRun = false;
			}

		}


		


		protected override void OnAfterRender(bool firstRender)
		{
			base.OnAfterRender(firstRender);
			if (firstRender)
				firstRenderDone.TrySetResult(true);
		}

		private async Task ShowCustomToast(string title, string content, string cssClass, int timeOut, string icon, string width, string height)
		{
			// Saves the shared foreground colour so it can be put back once ShowAsync returns.
			string tempForground = UIApparence.Toast_Custom_ForgroundColor;
			UIApparence.Toast_Custom_ForgroundColor = "#D7FB5E!important";
			ToastModel toastModel = new ToastModel
			{
				Title = title,
				Content = content,
				CssClass = cssClass + " rounded-4",
				Icon = icon,
				ShowCloseButton = true,
				Timeout = timeOut,
				Width = width,
				Height = height
			};
			// toastCustomObj is assigned through @ref only during rendering, so this waits until the
			// first render has completed before it is used.
			await firstRenderDone.Task;
			await toastCustomObj.ShowAsync(toastModel);
			UIApparence.Toast_Custom_ForgroundColor = tempForground;
		}





		#region Declarations
			
		SfToast toastCustomObj;
		private readonly TaskCompletionSource<bool> firstRenderDone = new TaskCompletionSource<bool>();

		string toastTitle = "";
		string toastContent = "";
		string toastWidth = "";
		string toastHeight = "";
		int toastTimeOut = 5000;
		

		#endregion
	}
}
