/*
 * Shows the main page only after the backend answers, and otherwise keeps an error dialog up until
 * it does. After the first render the page registers its keyboard handler with JavaScript, reads
 * the client instance id and checks the backend once. It then starts three background tasks that
 * share portWatchCts: a screen-resolution warning, a one-second encoder-port watcher and a
 * two-second backend poller. The flags backendAvailable, backendLost, checkingBackend and
 * restarting are shared by the poller, the Retry button and the markup. Toasts are shown by
 * assigning ToastNotification.ToastMsg. Lost-communication events are matched against this page's
 * client id.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using NLog;
using Shared.Records;
using Syncfusion.Blazor.Popups;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Frontend.Web.Components.Pages
{
    [Route("/")]
    [Route("/welcome")]
    public partial class StartPage : ComponentBase, IDisposable
	{
		public void Dispose() {}
		/// <summary>
		/// Disposal through IDisposable reaches this explicit implementation, not the empty public
		/// Dispose. It unsubscribes the event handler and cancels the shared token, which ends the
		/// background loops and the resolution wait.
		/// </summary>
		async void IDisposable.Dispose() 
		{
			EventNotification.ShowLostCommunicationError -= LostCommunication;
			portWatchCts.Cancel();
		}
		#region Injections
		[Inject]
		private IConfiguration Configuration { get; set; } = null!;
		[Inject]
		private IJSRuntime JS { get; set; } = null!;
		[Inject]
		private ToastNotification ToastNotification { get; set; } = null!;
		[Inject]
		private ManagerWatchDog ManagerWatchDog { get; set; } = null!;
		[Inject]
		private EventNotification EventNotification { get; set; } = null!;
		[Inject]
        private GeneralClient GeneralClient { get; set; } = null!;
		[Inject]
        private CommunicationClient CommunicationClient { get; set; } = null!;
        [Inject]
        private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;
		[Inject]
		private AppVersion Version { get; set; } = null!;
		[Inject]
		private UIApparence UIApparence { get; set; } = null!;
		[Inject]
		private NCPClient NCPClient { get; set; } = null!;
		[Inject]
		private NavigationManager NavigationManager { get; set; } = null!;
		#endregion

		#region Message Dialog
		private bool showMessageDlg { get; set; }
        private string dialgTitle { get; set; } = "";
		private string dialgContent1 { get; set; } = "";
		private string dialgContent2 { get; set; } = "";
		private string dialgContent3 { get; set; } = "";
		private string dialgContent4 { get; set; } = "";
		#endregion

		private DotNetObjectReference<StartPage>? objRef;
		private string clientID { get; set; } = "";
		/// <summary>
		/// Only IDisposable.Dispose cancels this token.
		/// </summary>
		private readonly CancellationTokenSource portWatchCts = new();
		private bool showBackendNotFoundDlg { get; set; }
		private bool checkingBackend { get; set; }
		/// <summary>
		/// Once true, it stays true while the backend is lost, so the main page remains rendered
		/// beneath the error dialog.
		/// </summary>
		private bool backendAvailable { get; set; }
		/// <summary>
		/// Set when the backend drops after it was available. The next successful check then forces
		/// a reload.
		/// </summary>
		private bool backendLost { get; set; }
		/// <summary>
		/// Stops the poller from starting further checks after a reload has begun.
		/// </summary>
		private bool restarting { get; set; }
		private const int RECOMMENDED_SCREEN_WIDTH = 1920;
		private const int RECOMMENDED_SCREEN_HEIGHT = 1080;

        #region Overrides
        protected override async Task OnInitializedAsync()
		{
			// Unsubscribed in IDisposable.Dispose.
			EventNotification.ShowLostCommunicationError += LostCommunication;
        }
 
        protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			// JavaScript interop only works once the page has rendered, so registration and
			// startup run on the first render only.
			if (firstRender)
			{
				objRef = DotNetObjectReference.Create(this);
				await JS.InvokeVoidAsync("globalKeys.register", objRef);
                // Must be set before the watchers start, because the port watcher skips ticks
                // while clientID is empty and LostCommunication compares event ids against it.
                clientID = (await ClientIdentityProvider.GetAsync()).InstanceId;
                // Awaited so that backendAvailable holds the first result before the three
                // fire-and-forget tasks start.
                await CheckBackendAsync();
                _ = WarnIfLowScreenResolutionAsync();
                _ = WatchEncoderPortAsync(portWatchCts.Token);
                _ = WatchBackendAsync(portWatchCts.Token);
			}
		}
		#endregion

		#region JS Calls
		[JSInvokable]
		public async void OnGlobalKeyDown(KeyboardInfo e)
		{
			// Matches Ctrl+Alt+V by the physical key code.
			if (e.ctrl && e.alt && e.code == "KeyV")
			{
				dialgTitle = $"{GlobalsShared.ApplicationName} Version";
				dialgContent1 = "Version:\t\t" + AppVersion.ApplicationVersion;
				dialgContent2 = "Build:\t\t" + AppVersion.ApplicationBuild;
				dialgContent3 = "Build Date:\t" + GetBuildDate().ToString();
				// The dialog opens only after the backend has returned its version.
				dialgContent4 = "Backend:\t\t" + await GeneralClient.GetBusinessLogicLayerVersionAsync();
				showMessageDlg = true;
				// Invoked from JavaScript, so the re-render is marshalled through InvokeAsync.
				await InvokeAsync(StateHasChanged);
			}
		}
        #endregion

		#region Local Functions
        public class ScreenResolution
        {
            public int width { get; set; }
            public int height { get; set; }
        }

        public class KeyboardInfo
        {
            public string? key { get; set; }
            public string? code { get; set; }
            public bool ctrl { get; set; }
            public bool alt { get; set; }
            public bool shift { get; set; }
        }

        private async Task WarnIfLowScreenResolutionAsync()
        {
            // Waits at most 30 one-second ticks for backendAvailable, then 2 seconds more. If the
            // backend never answers, the resolution is still measured after about 32 seconds.
            // Cancellation and interop failures both end in the bare catch.
            try
            {
                // Wait for the browser window to be up and running (backend
                // responding) so the resolution is not measured on a window
                // that is still waking up. This also absorbs the reloads of
                // the register/clear-cache sequence.
                for (int i = 0; i < 30 && !backendAvailable; i++)
                    await Task.Delay(1000, portWatchCts.Token);

                 // Give the window a moment to settle after wake-up.
                 await Task.Delay(2000, portWatchCts.Token);

                 var res = await JS.InvokeAsync<ScreenResolution>("globalKeys.getScreenResolution");
                 // Either dimension below the minimum triggers the warning. For example, 2560x1000
                 // warns because 1000 < 1080, and 1920x1080 does not.
                 if (res.width < RECOMMENDED_SCREEN_WIDTH || res.height < RECOMMENDED_SCREEN_HEIGHT)
                 {
                     NLog.LogManager.GetCurrentClassLogger().Info($"{clientID}: Screen resolution {res.width}x{res.height} is below the recommended {RECOMMENDED_SCREEN_WIDTH}x{RECOMMENDED_SCREEN_HEIGHT}");

                     ToastNotification.ToastMsg = new ToastData()
                     {
                         Title = "Screen Resolution",
                         Content = $"A screen resolution of at least {RECOMMENDED_SCREEN_WIDTH} × {RECOMMENDED_SCREEN_HEIGHT} is recommended.",
                         TimeOut = 8000,
                         CssClass = "e-toast-warning e-toast-title",
                         Icon = "e-warning toast-icons"
                     };
                 }
             }
             catch
             {
                 // Ignore if screen size cannot be measured
             }
         }

		/// <summary>
		/// Returns the last write time of the program file named after the Program assembly (with
		/// ".exe" on Windows), in the executing assembly's folder.
		/// </summary>
		public static DateTime GetBuildDate()
		{
			var assembly = typeof(Program).Assembly;
			var location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
			var dllPath = Path.Combine(location, assembly.GetName().Name + (OperatingSystem.IsWindows() ? ".exe" : ""));
			var dateTime = File.GetLastWriteTime(dllPath);
			return dateTime;
		}

		/// <summary>
		/// value.Data true means the connection was lost. The lost toast gets TimeOut 0. The
		/// restored case first clears every open toast, which removes the lost toast.
		/// </summary>
		private async void LostCommunication(object? sender, PairRecord<bool> value)
        {
            if (value.Id == clientID)
			{
				ToastNotification.ToastMsg = null;
				ToastData toastData = new();
				if (value.Data)
				{
					toastData.Title = "Connection";
                    toastData.Content = "Was lost!";
                    toastData.TimeOut = 0;
					toastData.CssClass = "e-toast-danger";
                    toastData.Icon = "e-error toast-icons";
                }
				else
				{
					ToastNotification.ClearAllOpenedToast(true);
                    toastData.Title = "Connection";
                    toastData.Content = "Was Established";
                    toastData.TimeOut = 2000;
                    toastData.CssClass = "e-toast-info";
                    toastData.Icon = "e-info toast-icons";
                }
                ToastNotification.ToastMsg = toastData;
                await InvokeAsync(StateHasChanged);
			}
		}

		/// <summary>
		/// Two-state loop. While not lost, each tick asks whether the port was lost; a yes sets
		/// lost and shows the disconnected toast. While lost, each tick tries ReconnectAsync.
		/// "reconnected" clears lost and shows a toast, "none" clears lost silently, and any other
		/// result retries on the next tick. Errors from one tick are swallowed so the loop keeps
		/// running.
		/// </summary>
		private async Task WatchEncoderPortAsync(CancellationToken token)
        {
            bool lost = false;
            // PeriodicTimer never overlaps ticks. If a call takes longer than a second, the missed
            // ticks collapse into one.
            using var timer = new PeriodicTimer(TimeSpan.FromSeconds(1));
            try
            {
                while (await timer.WaitForNextTickAsync(token))
                {
                    if (!backendAvailable || string.IsNullOrEmpty(clientID)) continue;
                    try
                    {
                        if (!lost)
                        {
                            // The network is working, so check the port
                            // status.
                            if (await CommunicationClient.IsPortLostAsync(clientID))
                            {
                                lost = true;
                                // Runs after awaits off the renderer's context, so the toast
                                // update is dispatched through InvokeAsync.
                                await InvokeAsync(ShowEncoderDisconnectedToast);
                            }
                            continue;
                        }

                        var result = await NCPClient.ReconnectAsync(clientID);
                        if (result == "reconnected")
                        {
                            lost = false;
                            await InvokeAsync(ShowEncoderReconnectedToast);
                        }
                        else if (result == "none")
                        {
                            // Connection is already re-established by the
                            // backend (i.e. manually).
                            lost = false;
                        }
                    }
                    catch { }
                }
            }
            catch (OperationCanceledException) { }
        }

		private void ShowEncoderReconnectedToast()
        {
            // Clear all opened toasts to avoid multiple messages and overlap on reconnection event
            ToastNotification.ClearAllOpenedToast(true);
            ToastNotification.ToastMsg = new ToastData()
            {
                Content = "Encoder was reconnected",
                TimeOut = 5000,
                CssClass = "e-toast-success",
                Icon = "e-success toast-icons"
            };
        }

		private void ShowEncoderDisconnectedToast()
        {
            // Clear all opened toasts to avoid multiple messages and overlap on reconnection event
            ToastNotification.ClearAllOpenedToast(true);
            ToastNotification.ToastMsg = new ToastData()
            {
                Content = "Encoder was disconnected !",
                TimeOut = 0,
                CssClass = "e-toast-danger",
                Icon = "e-error toast-icons"
            };
        }
		/// <summary>
		/// Outcomes: available with backendLost set triggers a reload. Unavailable after being
		/// available sets backendLost and keeps the main page. Any other case copies the result
		/// into backendAvailable. Trace: a backend that is down at startup keeps the main page
		/// hidden under the dialog. When it comes up, the main page renders without a reload,
		/// because backendLost was never set.
		/// </summary>
		private async Task CheckBackendAsync(bool logFailure = true)
        {
            // Set before the call so the Retry button shows "Checking..." disabled and the poller
            // skips its tick.
            checkingBackend = true;
            await InvokeAsync(StateHasChanged);
            // The poller passes false, so failures every two seconds are not logged. Startup and
            // Retry pass true.
            var available = await GeneralClient.IsBackendAvailableAsync(logFailure);
            checkingBackend = false;

            // The backend served a new instance: reload the page once to
            // re-register with it and run the post-reload cache clearing,
            // which must not run on every poll.
            if (available && backendLost)
            {
                // Returns before the flags and dialog are updated, because the page is about to
                // reload.
                await RestartApplicationAsync();
                return;
            }

            // The main page stays shown while the backend is lost; the page
            // is restarted once the backend is available again.
            if (!available && backendAvailable) backendLost = true;
            else backendAvailable = available;

			// Also shown while the main page stays rendered after a drop.
			showBackendNotFoundDlg = !available;
			await InvokeAsync(StateHasChanged);
		}

		private async Task WatchBackendAsync(CancellationToken token)
		{
			using var timer = new PeriodicTimer(TimeSpan.FromSeconds(2));
			try
			{
				while (await timer.WaitForNextTickAsync(token))
				{
					// Skips the tick while startup or Retry is still checking, and after a reload
					// has begun, so no second reload starts.
					if (checkingBackend || restarting) continue;
					try { await CheckBackendAsync(false); }
					catch { }
				}
			}
			catch (OperationCanceledException) { }
		}

		private async Task RestartApplicationAsync()
		{
			// Set first so the poller stops before the awaits below yield.
			restarting = true;
			showBackendNotFoundDlg = false;
			await InvokeAsync(StateHasChanged);
			// Called before the forced reload. A forceLoad navigation reloads the page from the
			// server instead of routing on the client.
			await JS.InvokeVoidAsync("clientIds.clearInstanceId");
			NavigationManager.NavigateTo("/", true);
		}

		private async Task BackendRetryButtonClick()
		{
			await CheckBackendAsync(true);
		}

		/// <summary>
		/// The only way to close the version dialog, since the markup disables both Escape and the
		/// close icon.
		/// </summary>
		private async Task MessageDlgCloseButtonClick()
        {
			showMessageDlg = false;
			await InvokeAsync(StateHasChanged);
		}
        #endregion
    }
}
