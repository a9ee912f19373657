/*
 * Shows or hides a position notice for one client by switching the visibility value that the
 * markup's style reads. The first state follows whether MessageStr is empty; later,
 * EventNotification events whose Id matches ClientID set or clear the text, and the close button
 * only hides the box. The handlers are attached on init and detached on disposal.
 */
using Frontend.Web.Data;

using Microsoft.AspNetCore.Components;

using Shared;
using Shared.Records;

using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;


namespace Frontend.Web.Components.Pages.Position
{
    public partial class Position_Message : ComponentBase, IDisposable
	{
		[Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;
		[Inject] private EventNotification EventNotification { get; set; } = null!;

		[Parameter] public string ClientID { get; set; } = "";

		[Parameter] public string MessageStr { get; set; } = "";
		private string showMsgBoxStr { get; set; } = "visible";
		private string hideMsgBoxStr { get; set; } = "hidden!important";
		/// <summary>
		/// This value goes into the rule for the always-applied hidden class, so it alone decides
		/// whether the box is visible.
		/// </summary>
		private string showHideStr { get; set; } = "";




		protected override async Task OnInitializedAsync()
        {
            if (MessageStr != "")
            {
                ShowMessageBox();
            }
            else
            {
                HideMessageBox();
            }

		    EventNotification.ShowPositionMessage += ShowPositionMessage;
            EventNotification.ClearPositionMessage += ClearPositionMessage;
		}

		void HideMessageBox()
        {
			showHideStr = hideMsgBoxStr;
		}

		void ShowMessageBox()
        {
			showHideStr = showMsgBoxStr;
		}

		/// <summary>
		/// Events for other clients are ignored. The event may arrive off the render thread, so the
		/// re-render goes through InvokeAsync.
		/// </summary>
		private async void ShowPositionMessage(object? sender, PairRecord<string> value)
		{
			if (value.Id == ClientID)
			{
                MessageStr = value.Data ?? "";
				ShowMessageBox();
				await InvokeAsync(StateHasChanged);
			}
		}


		private async void ClearPositionMessage(object? sender, PairRecord<string> value)
		{
			if (value.Id == ClientID)
			{
                MessageStr = "";
				HideMessageBox();

				await InvokeAsync(StateHasChanged);
			}
		}



		public void Dispose() { }
		/// <summary>
		/// Calls made through IDisposable reach this implementation, not the public Dispose, so
		/// this is where the handlers are detached.
		/// </summary>
		void IDisposable.Dispose()
		{
			EventNotification.ShowPositionMessage -= ShowPositionMessage;
			EventNotification.ClearPositionMessage -= ClearPositionMessage;
		}
	}
}
