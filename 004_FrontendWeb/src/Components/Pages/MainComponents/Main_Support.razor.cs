/*
 * Handles the support menu's two actions: capturing the primary screen to a PNG, and starting or
 * stopping screen recording, with file names built from GetSerialNumberForFileName for ClientID. A
 * successful capture stores its path in _pendingCapturePath and sets _showEditPrompt, which opens
 * the bound dialog. The dialog's Yes or No handler then takes and clears that path. Yes also
 * launches Paint on the file and waits for it to close. Every outcome and error is reported by
 * replacing ToastNotification.ToastMsg.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;


namespace Frontend.Web.Components.Pages.MainComponents
{
    public partial class Main_Support : ComponentBase
    {
        // SpeedDial item IDs (see also OnSpeedDialItemClicked).
        private const string CaptureScreenItemId = "capture-screen";
        private const string ToggleRecordingItemId = "toggle-recording";

        // Holds the temp .png path while the Edit-image dialog is open deciding whether to
        // open it in the image editor or just save it directly.
        private string _pendingCapturePath;
        /// <summary>
        /// Two-way bound to the dialog's Visible. Closing with the X clears it without running
        /// either handler, so _pendingCapturePath stays set until the next capture overwrites it.
        /// </summary>
        private bool _showEditPrompt;

        #region Properties

        [Parameter]
        public string ClientID { get; set; } = "";

        [Inject] private ManagerEncoderInformation ManagerEncoderInformation { get; set; }
        [Inject] private ConfigService ConfigService { get; set; }
        [Inject] private ScreenRecorder ScreenRecorder { get; set; }
        [Inject] private ToastNotification ToastNotification { get; set; }

        #endregion

        private async Task OnSpeedDialItemClicked(SpeedDialItemEventArgs args)
        {
            // A null Item gives a null ID, and an unknown ID matches no case, so either click is
            // ignored.
            switch (args.Item?.ID)
            {
                case CaptureScreenItemId:
                    await CaptureScreen();
                    break;
                case ToggleRecordingItemId:
                    ToggleRecording();
                    break;
            }
        }

        private void ToggleRecording()
        {
            try
            {
                // The markup reads the same flag for the red button class, the blinking icon and
                // the item title. The StateHasChanged call below re-renders them after the toggle.
                if (ScreenRecorder.IsRecording)
                {
                    var savedPath = ScreenRecorder.Stop();
                    ShowToast("Recording saved", savedPath ?? "(location unknown)", success: true);
                }
                else
                {
                    // Exceptions from Start or Stop skip StateHasChanged and are shown as an error
                    // toast instead.
                    ScreenRecorder.Start(ManagerEncoderInformation.GetSerialNumberForFileName(ClientID));
                }

                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowToast("Recording error", ex.Message, success: false);
            }
        }

        // Captures the primary monitor to a .png in outputFolder/Capture_Screens/NES_Screenshot_*,
        // then shows the confirmation dialog asking whether to edit the image in Microsoft Paint.
        private async Task CaptureScreen()
        {
            // Produces NES_Screenshot_<serial>_yyyyMMdd_HHmmss.png. Because the time has
            // one-second resolution, two captures in the same second get the same name. This line
            // runs outside the try, so its exceptions are not toasted here.
            var fileName = $"NES_Screenshot_" +
                $"{ManagerEncoderInformation.GetSerialNumberForFileName(ClientID)}_" +
                $"{DateTime.Now:yyyyMMdd_HHmmss}.png";

            string stage = "start";
            try
            {
                // Stage is set before any work that can throw, so every caught failure is labelled
                // [capture-screen].
                stage = CaptureScreenItemId;
                var config = await ConfigService.LoadAsync();

                var captureFolder = Path.Combine(config.OutputFolder, "Capture_Screens");
                // Creates the folder if it is missing and does nothing if it already exists; the
                // PNG write needs it.
                Directory.CreateDirectory(captureFolder);

                var tempPath = Path.Combine(captureFolder, fileName);
                await ScreenCapture.CapturePrimaryScreenToPngAsync(tempPath);

                // Set only after the capture succeeds, so the dialog never opens for a failed
                // capture.
                _pendingCapturePath = tempPath;
                _showEditPrompt = true;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowToast("Capture error", $"[{stage}] {ex.GetType().Name}: {ex.Message}", success: false);
            }
        }

        // Yes: open the captured image in Microsoft Paint for annotation, wait for the user to
        // close it, then confirm the final saved image remains on disk.
        private async Task OnEditImageConfirmed()
        {
            // The path is taken and cleared first, so a repeated click finds it empty and returns
            // at the guard below.
            _showEditPrompt = false;
            var tempPath = _pendingCapturePath; // the original file path passed to Paint
            _pendingCapturePath = null;
           
            if (string.IsNullOrEmpty(tempPath)) return;

            var paintPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.System),
                "mspaint.exe");
            // Falls back to the bare name so the launcher's own lookup can resolve it.
            if (!File.Exists(paintPath)) paintPath = "mspaint.exe";

            // Launch Paint directly first; if that fails, retry with UseShellExecute=true
            // (which resolves App Paths and shims) before giving up.
            string lastError = null;
            Process paintProcess = null;
            // Stops at the first attempt that returns a process; lastError keeps only the most
            // recent failure.
            foreach (bool useShell in new[] { false, true })
            {
                try
                {
                    var psi = new ProcessStartInfo
                    {
                        FileName = paintPath,
                        Arguments = $"\"{tempPath}\"",
                        UseShellExecute = useShell,
                        WorkingDirectory = Path.GetTempPath()
                    };
                    paintProcess = Process.Start(psi);
                    if (paintProcess != null) break;
                    lastError = $"Process.Start returned null (shell={useShell})";
                }
                catch (Exception ex)
                {
                    lastError = $"{ex.GetType().Name}: {ex.Message} (shell={useShell})";
                }
            }

            if (paintProcess == null)
            {
                ShowToast("Capture saved, Paint failed",
                    $"Saved {tempPath}. Paint launch failed: {lastError}", success: false);
                return;
            }

            // The handler stays pending until Paint exits, so the success toast appears only after
            // the editor closes. It reports the same path Paint was given.
            try { await paintProcess.WaitForExitAsync(); }
            catch { /* Process may exit/crash; swallow and move on */ }

            ShowToast("Screen captured", "Saved to " + tempPath, success: true);
        }

        // No: keep the original capture (do not open the editor) and confirm it was saved.
        private void OnEditImageDeclined()
        {
            _showEditPrompt = false;
            var tempPath = _pendingCapturePath;
            _pendingCapturePath = null;

            ShowToast("Screen captured", "Saved to " + tempPath, success: true);
        }

        private void ShowToast(string title, string content, bool success)
        {
            // Replaces any toast already showing. TimeOut is in milliseconds, so 10000 keeps it
            // visible for 10 seconds.
            ToastNotification.ToastMsg = new ToastData
            {
                Title = title,
                Content = content,
                TimeOut = 10000,
                CssClass = success ? "e-toast-success e-toast-title" : "e-toast-danger e-toast-title",
                Icon = success ? "e-success toast-icons" : "e-error toast-icons"
            };
        }

    }
}
