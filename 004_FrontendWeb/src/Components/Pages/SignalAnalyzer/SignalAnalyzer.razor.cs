/*
 * Polls the head on a timer for batches of sine/cosine and electric-angle samples and fans each
 * batch out to the scope, Lissajous, radius and angle panels. One SemaphoreSlim gate keeps a
 * poll's device reads apart from channel, offsets and potentiometer changes, and a generation
 * counter lets a poll drop a batch that such a change made stale after it was read. The run state,
 * channel and offsets mode are held here and reach the panels as parameters on each render.
 * Handlers on the shared EventNotification filter by ClientID and react to profile changes, the
 * potentiometer gesture, acquisition stop and PDF export. Polling starts only after the first
 * render, once the head is on the channel and the Lissajous and radius panels are initialized.
 */
using System.Diagnostics;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System.Threading;

namespace Frontend.Web.Components.Pages.SignalAnalyzer
{
    // Readers over the head's live sample stream: the radius trace, the Lissajous plot (sin on X,
    // cos on Y), the electric angle and the scope - plus, for an Expert, the potentiometer.
    // The Channel selector applies to all of them.
    public partial class SignalAnalyzer : IDisposable
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private ManagerEncoderInformation ManagerEncoderInformation { get; set; } = default!;
        [Inject] private ToastNotification ToastNotification { get; set; } = default!;
        [Inject] private ConfigService ConfigService { get; set; } = default!;
        [Inject] private PositionClient PositionClient { get; set; } = default!;
        [Inject] private ConstantsClient ConstantsClient { get; set; } = default!;
        [Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;
        [Inject] private EventNotification EventNotification { get; set; } = default!;

        /// <summary>
        /// If empty, OnInitializedAsync fills it from the identity provider; every event handler
        /// compares the event's Id with it.
        /// </summary>
        [Parameter] public string ClientID { get; set; } = null!;

        private SignalAnalyzer_Scope? scopeRef;
        private SignalAnalyzer_Lissajous? lissajousRef;
        private SignalAnalyzer_Radius? radiusRef;
        private SignalAnalyzer_ElectricAngle? angleRef;

        // Null unless the profile is Expert; only then is the potentiometer rendered.
        private SignalAnalyzer_Potentiometer? potentiometerRef;
        private bool isExpert;

        // The panels' zoom tools stay hidden.
        private const bool zoomToolsOn = false;

        /// <summary>
        /// Starts true but is replaced from the saved config in OnInitializedAsync before anything
        /// is polled.
        /// </summary>
        private bool offsetsOn = true;
        private ChannelType channel = ChannelType.Fine;
        private bool mediumChannelAvailable;
        /// <summary>
        /// The user's run state. ResumePolling starts the timers only while this is true, so a
        /// paused page stays paused through a channel, offsets or potentiometer change.
        /// </summary>
        private bool isRunning = true;
        /// <summary>
        /// Started and stopped but never reset in this class, so the shown time adds up the running
        /// stretches and leaves the pauses out.
        /// </summary>
        private readonly Stopwatch samplingClock = new();
        /// <summary>
        /// Created once on the first StartClock and kept through pauses; its tick does nothing
        /// while the stopwatch is stopped.
        /// </summary>
        private System.Timers.Timer? clockTimer;

        private const string RadiusPanel = "radius";
        private const string LissajousPanel = "lissajous";
        private const string AnglePanel = "angle";
        private const string ScopePanel = "scope";

        /// <summary>
        /// Null when nothing is expanded, otherwise one of the four panel keys above, so at most
        /// one panel is expanded at a time.
        /// </summary>
        private string? expandedPanel;

        private System.Timers.Timer? pollTimer;
        /// <summary>
        /// At 150 ms per tick and up to 5 samples each, a run can take in about 1000 / 150 × 5 ≈ 33
        /// samples a second per stream, fewer when ticks are skipped on a busy gate.
        /// </summary>
        private const int PollIntervalMs = 150;
        private const int BatchSize = 5;

        // Held across one batch's send-and-fan-out, so a control write can never land in the middle of it.
        private readonly SemaphoreSlim deviceGate = new(1, 1);

        // Bumped wherever sampled data is about to stop being valid (an offsets switch, a channel
        // change, a potentiometer toggle, a potentiometer step); a poll tick notices and drops whatever
        // it had read.
        private int generation;

        // A second SavePageToPdf while an export is still being captured would otherwise interleave two
        // captures into the same two PDFs on disk.
        private bool pdfExportPending;

        // Set once the first-render setup has run with a known client Id.
        private bool setupDone;

        protected override async Task OnInitializedAsync()
        {
            // Resolved first, because the channel query, the notifications and every later call
            // are keyed by it.
            if (string.IsNullOrEmpty(ClientID))
            {
                ClientID = (await ClientIdentityProvider.GetAsync()).InstanceId;
            }

            mediumChannelAvailable = await ConstantsClient.IsMediumChannelAvailableAsync(ClientID);

            AppConfig config = await ConfigService.LoadAsync();
            // Stored as an integer: any non-zero value means compensation is on;
            // OnOffsetsCompensationToggled writes 1 or 0.
            offsetsOn = config.SignalAnalyzerOffsetsCompensation != 0;

            // Only an Expert gets the potentiometer.
            isExpert = config.Profile == "Expert";

            // These notifications are undone in IDisposable.Dispose, which hides the back, home
            // and options buttons for the same client.
            EventNotification.NotifyOn_HideSettingButton(new PairRecord<string> { Id = ClientID, Data = "SignalAnalyzer" });
            EventNotification.NotifyOn_ShowBackButton(new PairRecord<string> { Id = ClientID, Data = "SignalAnalyzer" });
            EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string> { Id = ClientID, Data = "SignalAnalyzer" });

            // EventNotification is shared, so each handler first checks the client Id; all four
            // are unsubscribed in IDisposable.Dispose.
            EventNotification.SavePageToPdf += OnSavePageToPdf;
            EventNotification.TogglePotentiometer += OnTogglePotentiometer;
            EventNotification.ProfileChanged += OnProfileChanged;
            EventNotification.StopEncoderAcquisition += OnStopEncoderAcquisition;
        }

        // Keyed by client. Leaving the Expert profile drops the potentiometer along with its reference.
        private async void OnProfileChanged(object? sender, PairRecord<string> value)
        {
            if (value.Id != ClientID)
            {
                return;
            }

            try
            {
                // The handler is async void, so the empty catch below keeps a failure in the
                // re-render or the JS call from escaping.
                isExpert = value.Data == "Expert";

                if (!isExpert)
                {
                    // The potentiometer leaves the render tree once isExpert is false, so its
                    // reference is dropped at once rather than left pointing at a removed
                    // component.
                    potentiometerRef = null;
                }

                await InvokeAsync(StateHasChanged);

                // Runs after the re-render, because showing or hiding the potentiometer card
                // changes the height left to the charts in the side column.
                await JSRuntime.InvokeVoidAsync("talranorChartExport.notifyResize");
            }
            catch
            {
            }
        }

        // The head's front-button gesture runs the potentiometer's own Toggle().
        private async void OnTogglePotentiometer(object? sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID || potentiometerRef == null)
            {
                return;
            }

            try
            {
                // Runs Toggle on the renderer's synchronization context, since the event arrives
                // on another thread.
                await InvokeAsync(potentiometerRef.Toggle);

                await JSRuntime.InvokeVoidAsync("talranorChartExport.notifyResize");
            }
            catch
            {
            }
        }

        // The head's disconnect notification: the sampling stops, the clock with it, but nothing else
        // on the page is reset.
        private void OnStopEncoderAcquisition(object? sender, PairRecord<string> value)
        {
            if (value.Id != ClientID)
            {
                return;
            }

            // Cleared before stopping, so a later ResumePolling (after a channel or offsets
            // change, say) does not restart sampling by itself.
            isRunning = false;
            StopPolling();
            StopClock();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The panel references only exist after rendering, so the setup runs once, on the
            // first render after the client Id is known.
            if (setupDone || string.IsNullOrEmpty(ClientID))
            {
                return;
            }

            setupDone = true;

            // The encoder must be on the requested channel before the first batch comes in.
            await PositionClient.SetChannelAsync(ClientID, channel);

            if (lissajousRef != null)
            {
                await lissajousRef.InitializeAsync(ClientID, channel);
            }

            if (radiusRef != null)
            {
                await radiusRef.InitializeAsync(ClientID, channel);
            }

            // Started last, so no tick reaches the panels before the head is on the channel and
            // the panels are initialized.
            ResumePolling();
        }

        private void StartPolling()
        {
            // Any existing timer is stopped first, so a restart never leaves two timers firing.
            StopPolling();

            // With AutoReset, Elapsed fires every 150 ms on a pool thread whether or not the
            // previous tick is done; the zero-wait gate check below is what keeps overlapping
            // ticks from reading together.
            pollTimer = new System.Timers.Timer(PollIntervalMs);
            pollTimer.AutoReset = true;
            pollTimer.Enabled = true;
            pollTimer.Elapsed += OnPollTimerElapsed;
            pollTimer.Start();
        }

        /// <summary>
        /// The polling timer and the sampling clock start and stop together, and only while the
        /// user's run state is on.
        /// </summary>
        private void ResumePolling()
        {
            if (isRunning)
            {
                StartPolling();
                StartClock();
            }
        }

        private void StopPolling()
        {
            // Setting the field to null makes a second call do nothing.
            if (pollTimer != null)
            {
                pollTimer.Stop();
                pollTimer.Elapsed -= OnPollTimerElapsed;
                pollTimer.Dispose();
                pollTimer = null;
            }
        }

        private async void OnPollTimerElapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            if (string.IsNullOrEmpty(ClientID))
            {
                return;
            }

            // A tick that finds the device busy is skipped outright rather than queued to run later:
            // a skipped tick costs nothing, a queued one would run after whatever freed the gate and
            // might then see a channel or offsets state that has already changed.
            if (!await deviceGate.WaitAsync(0))
            {
                return;
            }

            // Snapshotted while holding the gate, so the requests match one consistent state and
            // the generation can be compared at delivery.
            int requestGeneration = generation;
            ChannelType requestChannel = channel;
            bool requestOffsetsOn = offsetsOn;
            List<PositionSinCosModel>? sinCosBatch;
            List<ElectricAngleModel>? angleBatch;

            try
            {
                // The offsets flag picks which of the two sin/cos batch calls is made; the channel
                // is the one captured above.
                sinCosBatch = requestOffsetsOn
                    ? await PositionClient.GetPositionSinCosBatchRawAsync(ClientID, requestChannel, BatchSize)
                    : await PositionClient.GetPositionSinCosBatchAsync(ClientID, requestChannel, BatchSize);

                angleBatch = await PositionClient.GetElectricAngleBatchAsync(ClientID, BatchSize);
            }
            catch
            {
                // A failed read just skips this tick; the next one tries again.
                return;
            }
            finally
            {
                // The gate covers only the two reads; the fan-out below runs after release, and
                // the generation check inside it keeps a batch out of panels that a change has
                // since cleared.
                deviceGate.Release();
            }

            // A (0, 0) sample carries no direction, so it is left out of the magnitude rather than
            // read as the radius having collapsed to zero.
            List<double>? radiusBatch = sinCosBatch?
                .Where(s => s.Sin != 0 || s.Cos != 0)
                .Select(s => Math.Sqrt((double)s.Sin * s.Sin + (double)s.Cos * s.Cos))
                .ToList();

            try
            {
                await InvokeAsync(async () =>
                {
                    // Example: a tick reads with generation 3, the user then switches channel and
                    // ClearAllAsync makes it 4; here 3 ≠ 4, so the whole batch is discarded and no
                    // panel mixes old-channel samples into its cleared trace.
                    if (requestGeneration != generation)
                    {
                        return;
                    }

                    if (scopeRef != null)
                    {
                        await scopeRef.AddSamplesAsync(sinCosBatch);
                    }

                    if (lissajousRef != null)
                    {
                        await lissajousRef.AddSamplesAsync(sinCosBatch);
                    }

                    if (radiusRef != null)
                    {
                        await radiusRef.AddSamplesAsync(radiusBatch);
                    }

                    if (angleRef != null)
                    {
                        await angleRef.AddSamplesAsync(angleBatch);
                    }
                });
            }
            catch
            {
            }
        }

        // Sampling elapsed time for this Signal Analyzer page session, displayed at the top of the screen.
        private string ElapsedText => samplingClock.Elapsed.ToString(@"hh\:mm\:ss");

        private void StartClock()
        {
            // Starting an already running Stopwatch has no effect, so this may be called on every
            // resume.
            samplingClock.Start();

            if (clockTimer != null)
            {
                return;
            }

            clockTimer = new System.Timers.Timer(1000);
            clockTimer.AutoReset = true;
            clockTimer.Enabled = true;
            clockTimer.Elapsed += OnClockTimerElapsed;
        }

        private void StopClock()
        {
            // The one-second timer keeps firing; its handler returns early while the stopwatch is
            // stopped.
            samplingClock.Stop();
        }

        private async void OnClockTimerElapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            if (!samplingClock.IsRunning)
            {
                return;
            }

            try
            {
                await InvokeAsync(StateHasChanged);
            }
            catch
            {
            }
        }

        // One call expands a panel over the page behind the backdrop, or closes the expanded one.
        private async Task ToggleExpanded(string panel)
        {
            // Clicking the expanded panel's button or the backdrop (which passes the expanded key)
            // closes it; another panel's key, e.g. "scope" while "radius" is open, switches to
            // that panel.
            expandedPanel = expandedPanel == panel ? null : panel;

            // Closing an expanded panel resumes a paused run.
            if (expandedPanel == null && !isRunning)
            {
                isRunning = true;
                ResumePolling();
            }

            // Rendered before the resize notice, so the charts measure the new frame.
            await InvokeAsync(StateHasChanged);

            // The charts are told to re-measure once the frame has changed size.
            try
            {
                await JSRuntime.InvokeVoidAsync("talranorChartExport.notifyResize");
            }
            catch
            {
            }
        }

        // One switch runs every reader, so one of them starting while another keeps its own gate would
        // let the two paths read the head in different states.
        private async Task OnRunChanged(bool run)
        {
            // Repeated calls with the state already set, e.g. from a second panel, change nothing
            // and never restart the timers.
            if (isRunning == run)
            {
                return;
            }

            isRunning = run;

            if (run)
            {
                ResumePolling();
            }
            else
            {
                StopPolling();
                StopClock();
            }

            // The run state reaches every panel as a parameter.
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnOffsetsCompensationToggled(bool isOn)
        {
            // Applied to the page first; the config is then reloaded, changed and saved so that
            // its other settings are kept.
            await OnOffsetsCompensationChanged(isOn);

            AppConfig config = await ConfigService.LoadAsync();
            config.SignalAnalyzerOffsetsCompensation = isOn ? 1 : 0;
            await ConfigService.SaveAsync(config);
        }

        // Clears every reader and re-initializes the Lissajous and radius panels on the shown channel.
        private async Task ClearAllAsync()
        {
            // Bumped before the panels are cleared, so a batch already read under the old state is
            // dropped at delivery instead of refilling them.
            Interlocked.Increment(ref generation);
            scopeRef?.Clear();
            radiusRef?.Clear();
            angleRef?.Clear();
            lissajousRef?.Clear();

            // Both need the client Id; they are initialized again on the channel now shown.
            if (!string.IsNullOrEmpty(ClientID) && lissajousRef != null)
            {
                await lissajousRef.InitializeAsync(ClientID, channel);
            }

            if (!string.IsNullOrEmpty(ClientID) && radiusRef != null)
            {
                await radiusRef.InitializeAsync(ClientID, channel);
            }
        }

        private async Task OnOffsetsCompensationChanged(bool isOn)
        {
            // Polling stops while the mode changes and the readers are cleared, then restarts.
            StopPolling();
            // Unlike the poll tick, this waits: a tick already holding the gate finishes its
            // reads, then the change goes ahead with no read in between.
            await deviceGate.WaitAsync();

            try
            {
                offsetsOn = isOn;
                await ClearAllAsync();
            }
            finally
            {
                deviceGate.Release();
                ResumePolling();
            }
        }

        // Every reading taken before a potentiometer change is stale, so the readers are cleared and
        // polling only restarts afterwards.
        private async Task OnPotentiometerChanged()
        {
            // Stops the timer, then waits on the gate, following the same sequence as the offsets
            // and channel changes.
            StopPolling();
            await deviceGate.WaitAsync();

            try
            {
                await ClearAllAsync();
            }
            finally
            {
                deviceGate.Release();
                ResumePolling();
            }
        }

        // Only the Lissajous trace is cleared on a potentiometer step; a batch already in flight is
        // dropped by the generation instead of landing in the next set.
        private void OnPotentiometerStepped()
        {
            // Runs synchronously, without stopping the timer or taking the gate; the generation
            // bump is what keeps an in-flight batch out.
            Interlocked.Increment(ref generation);
            lissajousRef?.Clear();
        }

        private async Task OnChannelChanged(ChannelType newChannel)
        {
            // The same channel returns without clearing, so picking the current channel again
            // keeps the traces.
            if (channel == newChannel || string.IsNullOrEmpty(ClientID))
            {
                return;
            }

            // Done here rather than inside ClearAllAsync: the whole page is cleared after a
            // potentiometer change too, and there the head stays on its channel.
            StopPolling();
            await deviceGate.WaitAsync();

            try
            {
                channel = newChannel;
                // Sent while the gate is held, so no poll reads between the head's switch and the
                // clear.
                await PositionClient.SetChannelAsync(ClientID, channel);
                await ClearAllAsync();
            }
            finally
            {
                deviceGate.Release();
                ResumePolling();
            }
        }

        #pragma warning disable CA1031

        private async void OnSavePageToPdf(object? sender, PairRecord<bool> value)
        {
            // The flag turns away a second request for this client while one is still running.
            if (value.Id != ClientID || pdfExportPending)
            {
                return;
            }

            pdfExportPending = true;

            // Polling stops while the page is captured.
            StopPolling();

            try
            {
                // Only the element with class sa-layout is captured, so the sampling clock above
                // it is not in the image; a null or empty result ends the export with an error
                // toast.
                string? pngBase64 = await JSRuntime.InvokeAsync<string?>("talranorChartExport.captureElementAsPngBase64", ".sa-layout");
                if (string.IsNullOrEmpty(pngBase64))
                {
                    ShowToast("Saving the page to PDF failed: the page could not be captured.", "e-toast-danger e-toast-title");
                    return;
                }

                byte[] pdfBytes = BuildPagePdfBytes(Convert.FromBase64String(pngBase64));

                // Built from the serial number, the channel and the local time to the second.
                string fileName = $"SignalAnalyzer_{ManagerEncoderInformation.GetSerialNumberForFileName(ClientID)}_{channel}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";
                AppConfig config = await ConfigService.LoadAsync();
                string folder = Path.Combine(config.OutputFolder, "PDF_Files");
                // Creating an existing folder does nothing, so this runs on every export.
                Directory.CreateDirectory(folder);
                string pdfPath = Path.Combine(folder, fileName);

                await File.WriteAllBytesAsync(pdfPath, pdfBytes);
                ShowToast($"The page was saved to {pdfPath}.", "e-toast-success e-toast-title");
            }
            catch (Exception ex)
            {
                ShowToast("Saving the page to PDF failed: " + ex.Message, "e-toast-danger e-toast-title");
            }
            finally
            {
                // Always cleared, even on failure, so a later export can run; polling resumes only
                // if the run is still on.
                pdfExportPending = false;
                ResumePolling();
                await InvokeAsync(StateHasChanged);
            }
        }

        private byte[] BuildPagePdfBytes(byte[] pngBytes)
        {
            using var document = new PdfDocument();
            document.PageSettings.Orientation = PdfPageOrientation.Landscape;
            // Landscape with 24-point margins; the title goes at y 0, the detail line at y 20, and
            // the image from y 40, hence the 40 taken off the height below.
            document.PageSettings.Margins.All = 24;

            PdfPage page = document.Pages.Add();
            PdfGraphics graphics = page.Graphics;

            PdfFont titleFont = new PdfStandardFont(PdfFontFamily.Helvetica, 14, PdfFontStyle.Bold);
            PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 9);

            graphics.DrawString("Signal Analyzer", titleFont, PdfBrushes.Black, new Syncfusion.Drawing.PointF(0, 0));
            graphics.DrawString($"SN: {ManagerEncoderInformation.GetSerialNumberForFileName(ClientID)} - {channel} channel - {(offsetsOn ? "with" : "without")} offsets compensation - {DateTime.Now:yyyy-MM-dd HH:mm:ss}", font, PdfBrushes.DimGray, new Syncfusion.Drawing.PointF(0, 20));

            using var stream = new MemoryStream(pngBytes);
            var image = new PdfBitmap(stream);

            float maxWidth = page.GetClientSize().Width;
            float maxHeight = page.GetClientSize().Height - 40;
            // The smaller ratio keeps the aspect: a 1600 × 900 capture in a 794 × 507 area gives
            // min(0.496, 0.563) = 0.496, so about 794 × 447 at x 0. A small capture is scaled up
            // the same way.
            float scale = Math.Min(maxWidth / image.Width, maxHeight / image.Height);
            float width = image.Width * scale;
            float height = image.Height * scale;
            // Centred across the width only; vertically it is top-aligned under the header.
            float x = (maxWidth - width) / 2;

            graphics.DrawImage(image, x, 40, width, height);

            using var pdfStream = new MemoryStream();
            document.Save(pdfStream);
            return pdfStream.ToArray();
        }

        #pragma warning restore CA1031

        private void ShowToast(string message, string css)
        {
            // The toast stays up for 4000 ms; the css argument selects the danger or success
            // styling.
            ToastNotification.ToastMsg = new Frontend.Web.Data.ToastData
            {
                Content = message,
                TimeOut = 4000,
                CssClass = css,
                Icon = "e-info toast-icons"
            };
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Disposal through the IDisposable interface runs this body, which stops polling, disposes
        /// the clock timer and unhooks every event handler.
        /// </summary>
        void IDisposable.Dispose()
        {
            StopPolling();

            if (clockTimer != null)
            {
                clockTimer.Elapsed -= OnClockTimerElapsed;
                clockTimer.Stop();
                clockTimer.Dispose();
                clockTimer = null;
            }

            EventNotification.SavePageToPdf -= OnSavePageToPdf;
            EventNotification.TogglePotentiometer -= OnTogglePotentiometer;
            EventNotification.ProfileChanged -= OnProfileChanged;
            EventNotification.StopEncoderAcquisition -= OnStopEncoderAcquisition;

            // Without a client Id no hide notifications are sent, since they are keyed by it.
            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_HideBackButton(new PairRecord<string> { Id = ClientID, Data = "SignalAnalyzer" });
                EventNotification.NotifyOn_HideHomeButton(new PairRecord<string> { Id = ClientID, Data = "SignalAnalyzer" });
                EventNotification.NotifyOn_HideOptionsButton(new PairRecord<string> { Id = ClientID, Data = "SignalAnalyzer" });
            }
        }
    }
}
