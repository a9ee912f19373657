/*
 * Switches one client's encoder into operational mode, polls its raw 32-bit reading every 100 ms,
 * and returns it to NCP mode when the panel collapses, the switch is turned off or the component
 * is disposed. OnParametersSetAsync drives the lifecycle: each expansion checks NanoMIC
 * availability once and then loads protocol and resolution, and a collapse stops operational mode.
 * StartOperationalMode asks the server to start, pauses the watchdog, announces the change and
 * launches PollRawData with the token held in pollingCts. The stop paths cancel that token and ask
 * the server to stop. Other pages of the same client announce stops through EventNotification, and
 * this page answers by dropping its own polling.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Shared.Code;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.Position
{
    /// <summary>
    /// Page with operational mode
    /// </summary>
    public partial class Position_OperationalMode : ComponentBase, IAsyncDisposable
    {
        [Inject] ToastNotification ToastNotification { get; set; }
        [Inject] ManagerConfiguration ManagerConfiguration { get; set; }
        [Inject] protected EventNotification EventNotification { get; set; }
        [Inject] protected OperationalModeClient OperationalModeClient { get; set; }
        [Inject] protected ManagerEncoderInformation ManagerEncoderInformation { get; set; }
        [Inject] protected EvaluationOptionsClient EvaluationOptionsClient { get; set; }

        /// <summary>
        /// Keys every server call, the configuration lookup and the event filtering. When it is
        /// empty or whitespace, the page reports no NanoMIC and start or stop sends nothing to the
        /// server.
        /// </summary>
        [Parameter] public string ClientID { get; set; } = "";
        [Parameter] public string CardTitle { get; set; } = "Operational Mode";
        [Parameter] public bool Expand { get; set; }
        /// <summary>
        /// Receives CardTitle when the header or the button is clicked. The parent decides and
        /// feeds the result back through Expand.
        /// </summary>
        [Parameter] public EventCallback<string> OnToggleRequested { get; set; }

        private string closeIcon = "bi bi-chevron-up";
        private string openIcon = "bi bi-chevron-down";
        private string expandIcon { get; set; } = "";
        private string closeBackgroundColor = "background-color: #E9E9F0;";
        private string openBackgroundColor = "background-color: white;";
        private string expandBackgroundColor { get; set; } = "";
        private string expandButtonCss { get; set; } = "e-flat icon-only-btn";

        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        // Polling period while operational mode is on
        private const int PollIntervalMs = 100;

        // Live state of the page
        private bool isOn = false; // switch state
        /// <summary>
        /// While true, the switch is disabled and shows Connecting/Disconnecting, and change events
        /// from other pages are ignored.
        /// </summary>
        private bool isSwitching = false; // start/stop or polling in progress
        private string statusMessage = null; // last error / warning message
        /// <summary>
        /// Owned by this component: created in StartOperationalMode, then cancelled, disposed and
        /// set to null in every stop path. Null means no poll loop is running.
        /// </summary>
        private CancellationTokenSource pollingCts = null;

        // Environment the page is shown for
        private ProtocolType? protocol = null;
        private int? resolutionBits = null;
        /// <summary>
        /// Makes availability, protocol and resolution load once per expansion. It is reset on
        /// collapse, so expanding again reads them anew.
        /// </summary>
        private bool dataRead = false;
        /// <summary>
        /// Null means not yet known, and then neither branch of the markup renders content.
        /// </summary>
        private bool? nanoMicAvailable = null;

        // Fixed synchronous serial clock setup
        private const uint SsiClockFrequencyHz = 1000000;
        /// <summary>
        /// Shown as-is in the Clock and Time Interval rows and not sent anywhere by this code.
        /// </summary>
        private const uint SsiTimeInterval = 100;

        // Last reading obtained while operational mode was on
        private OperationalModeDataDto lastReading = null;

        // Raw 32-bit communication result (bit 0 ... bit 31)
        private const int RawDataBits = 32;
        /// <summary>
        /// Null before the first successful read and after any stop. The markup then dims the cells
        /// and shows 0x00000000.
        /// </summary>
        private uint? rawData = null;

        private string ProtocolText => protocol?.ToString() ?? "N/A";

        /// <summary>
        /// The pattern excludes null, zero and negative values: 17 gives "17 bit", while 0 gives
        /// "N/A".
        /// </summary>
        private string ResolutionText => resolutionBits is > 0 ? $"{resolutionBits} bit" : "N/A";

        // Legacy label: green "OK" if (data_valid | error_raised | warning_raised) == 0
        private bool? DataValid => protocol == ProtocolType.SSi && lastReading is not null
                                   ? lastReading.Valid && lastReading.ErrorRaised != true && lastReading.WarningRaised != true
                                   : null;

        /// <summary>
        /// Three states. Null when the protocol is not SSI or there is no reading yet. True only
        /// when Valid holds and neither flag is true, with null flags counting as not raised: Valid
        /// true, ErrorRaised null and WarningRaised false give "OK".
        /// </summary>
        private string DataValidityText => DataValid is null ? "N/A" : (DataValid == true ? "OK" : "!");

        private string DataValidityCss => DataValid is null ? "" : (DataValid == true ? "opmode-validity-ok" : "opmode-validity-error");

        /// <summary>
        /// X does not pad, so 31 shows as 0x1F while the no-data text has eight zeros.
        /// </summary>
        private string RawDataText => rawData is not null ? $"0x{rawData:X}" : "0x00000000";

        /// <summary>
        /// Shifts the wanted bit down to position 0 and masks it: 0x5 shifted by 2 leaves 1, so bit
        /// 2 is set.
        /// </summary>
        private bool IsBitSet(int bit) => rawData is not null && (((uint)rawData >> bit) & 1) == 1;

        // The read-out direction is configurable
        private IEnumerable<int> BitsInDisplayOrder()
        {
            // Evaluated for each of the two loops on every render. Without a ClientID the order is
            // 31 down to 0.
            bool isLeftToRight = !string.IsNullOrWhiteSpace(ClientID)
                                 && ManagerConfiguration.GetOrCreate(ClientID).ShowLeftToRightViews;

            return isLeftToRight
                ? Enumerable.Range(0, RawDataBits)
                : Enumerable.Range(0, RawDataBits).Reverse();
        }

        protected override void OnInitialized()
        {
            SetExpandedState(Expand);
            // Removed again in DisposeAsync.
            EventNotification.OperationalModeChanged += OnOperationalModeChanged;
        }

        /// <summary>
        /// Used when any page of current client stops operational mode the page stops polling
        /// </summary>
        private async void OnOperationalModeChanged(object sender, PairRecord<bool> value)
        {
            // Reacts only to stop announcements for its own ClientID, while polling and not
            // mid-switch. No stop request is sent here. The page only drops its loop and its
            // reading.
            if (value.Id != ClientID || value.Data || !isOn || isSwitching)
                return;

            pollingCts?.Cancel();
            pollingCts?.Dispose();
            pollingCts = null;

            isOn = false;
            rawData = null;
            lastReading = null;

            // The event can arrive outside the renderer's context, so the re-render is marshalled
            // through InvokeAsync.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The page only makes sense for a connected NanoMIC encoder; any other client element gets the fallback hint.
        /// Operational mode is left whenever the page is no longer expanded.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Recomputed on every parameter set, so the header follows Expand as given by the
            // parent.
            SetExpandedState(Expand);

            if (!Expand)
            {
                dataRead = false;

                if (isOn)
                    await StopOperationalMode();
            }
            else if (!dataRead)
            {
                dataRead = true;

                await ReadNanoMicAvailable();

                if (nanoMicAvailable == true)
                    await ReadOperationalData();
            }
        }

        private async Task ReadNanoMicAvailable()
        {
            // Reset first so that, during the await, neither the hint nor the panel renders.
            nanoMicAvailable = null;

            if (string.IsNullOrWhiteSpace(ClientID))
            {
                nanoMicAvailable = false;
                return;
            }

            try
            {
                nanoMicAvailable = await OperationalModeClient.IsAvailableAsync(ClientID);
            }
            catch (Exception ex)
            {
                nanoMicAvailable = false;
                logger.Warn($"{ClientID}: Read NanoMIC availability failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the protocol and resolution of the client element
        /// </summary>
        private async Task ReadOperationalData()
        {
            protocol = null;
            resolutionBits = null;

            // Without encoder information, protocol and resolution stay null and display as N/A.
            if (string.IsNullOrWhiteSpace(ClientID) || !ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
                return;

            try
            {
                // On failure the protocol stays null, but the resolution is still read.
                protocol = await EvaluationOptionsClient.GetProtocolAsync(ClientID);
            }
            catch (Exception ex)
            {
                logger.Warn($"{ClientID}: Read protocol failed: {ex.Message}");
            }

            EncoderInformationModel encoderInformationModel = ManagerEncoderInformation.Dic[ClientID];
            resolutionBits = Utilities.ConvertResolutionStringToInt(encoderInformationModel.Resolution ?? "");
        }

        /// <summary>
        /// Operational mode switch
        /// - on: the encoder goes to NanoMIC operational mode, the page starts polling raw data
        /// - off: the page stops polling, the encoder returns to NCP mode
        /// </summary>
        private async Task OnSwitchChanged(Syncfusion.Blazor.Buttons.ChangeEventArgs<bool> args)
        {
            if (args.Checked)
                await StartOperationalMode();
            else
                await StopOperationalMode();
        }

        private async Task StartOperationalMode()
        {
            if (string.IsNullOrWhiteSpace(ClientID))
                return;

            // Set before the server call, so the switch stays on and shows "Connecting..." during
            // the start.
            isOn = true;
            isSwitching = true;
            statusMessage = null;
            await InvokeAsync(StateHasChanged);

            bool started = false;
            try
            {
                started = await OperationalModeClient.StartAsync(ClientID);
            }
            catch (Exception ex)
            {
                logger.Warn($"{ClientID}: Operational mode start failed: {ex.Message}");
            }

            isSwitching = false;

            // A false result and an exception both end here, which turns the switch back off with
            // a message.
            if (!started)
            {
                isOn = false;
                statusMessage = "Operational mode could not be started (needs a NanoMIC connection).";
                await InvokeAsync(StateHasChanged);
                return;
            }

            // The watchdog is paused before the change is announced. StopOperationalMode undoes
            // both in the reverse order.
            EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool> { Id = ClientID, Data = false });
            EventNotification.NotifyOn_OperationalModeChanged(new PairRecord<bool> { Id = ClientID, Data = true });

            pollingCts = new CancellationTokenSource();
            // The task is discarded. The loop runs until its token is cancelled and handles its
            // own read errors.
            _ = PollRawData(pollingCts.Token);

            await InvokeAsync(StateHasChanged);
        }

        private async Task StopOperationalMode()
        {
            // Polling is cancelled before the stop request, so no read overlaps it.
            pollingCts?.Cancel();
            pollingCts?.Dispose();
            pollingCts = null;

            if (string.IsNullOrWhiteSpace(ClientID))
            {
                isOn = false;
                return;
            }

            isOn = false;
            isSwitching = true;
            statusMessage = null;
            // The toast stays up while the encoder returns to NCP, and the finally block clears it
            // whether the stop succeeds, fails or throws.
            ToastNotification.ToastMsg = ToastNotification.GetReturnToNcpToastData();
            await InvokeAsync(StateHasChanged);

            try
            {
                bool stopped = await OperationalModeClient.StopAsync(ClientID);

                if (!stopped)
                    statusMessage = "The encoder did not return to NCP mode.";
            }
            catch (Exception ex)
            {
                statusMessage = "Operational mode could not be stopped.";
                logger.Warn($"{ClientID}: Operational mode stop failed: {ex.Message}");
            }
            finally
            {
                ToastNotification.ClearAllOpenedToast(true);
            }

            // Announced even when the stop failed, so other pages drop their polling too. The
            // watchdog resumes after that.
            EventNotification.NotifyOn_OperationalModeChanged(new PairRecord<bool> { Id = ClientID, Data = false });
            EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool> { Id = ClientID, Data = true });

            isSwitching = false;
            rawData = null;
            lastReading = null;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Polls the raw data while operational mode is on.
        /// </summary>
        private async Task PollRawData(CancellationToken token)
        {
            using PeriodicTimer timer = new PeriodicTimer(TimeSpan.FromMilliseconds(PollIntervalMs));

            try
            {
                // The first read comes after one full tick. On cancellation, WaitForNextTickAsync
                // throws, and the outer catch ends the loop quietly.
                while (await timer.WaitForNextTickAsync(token))
                {
                    try
                    {
                        OperationalModeDataDto reading = await OperationalModeClient.ReadAsync(ClientID);

                        if (reading is not null)
                        {
                            rawData = reading.RawData;
                            lastReading = reading;
                            // An invalid reading still updates the bits and sets the CRC message,
                            // and a valid one clears any earlier message.
                            statusMessage = reading.Valid ? null : "Wrong CRC.";
                            EventNotification.NotifyOn_OperationalModeDataUpdated(new PairRecord<OperationalModeDataDto> { Id = ClientID, Data = reading });
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation from ReadAsync is rethrown, so it ends the loop instead of
                        // counting as a failed read.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        statusMessage = "Failed to obtain data.";
                        logger.Warn($"{ClientID}: Operational mode read failed: {ex.Message}");
                    }

                    // Re-renders after every tick, including failed reads.
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Leaves operational mode (if still active) when the page is closed
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Unsubscribed first, so the stop announcement below does not reach this page's own
            // handler.
            EventNotification.OperationalModeChanged -= OnOperationalModeChanged;

            // Cleanup runs only while polling is on: it cancels the loop, asks the server to stop,
            // clears the toast and announces the stop. The component is not re-rendered.
            if (isOn)
            {
                pollingCts?.Cancel();
                pollingCts?.Dispose();
                pollingCts = null;

                ToastNotification.ToastMsg = ToastNotification.GetReturnToNcpToastData();

                try
                {
                    await OperationalModeClient.StopAsync(ClientID);
                }
                catch (Exception ex)
                {
                    logger.Warn($"{ClientID}: Operational mode stop failed: {ex.Message}");
                }
                finally
                {
                    ToastNotification.ClearAllOpenedToast(true);
                }

                EventNotification.NotifyOn_OperationalModeChanged(new PairRecord<bool> { Id = ClientID, Data = false });
                EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool> { Id = ClientID, Data = true });
            }
        }

        #region Expandable panel

        /// <summary>
        /// The toggle is left to the parent, and nothing happens when no handler is bound.
        /// </summary>
        private async Task ExpandHandler()
        {
            if (OnToggleRequested.HasDelegate)
                await OnToggleRequested.InvokeAsync(CardTitle);
        }

        private async Task HeaderTitleClick()
        {
            // The title can only expand the panel. Collapsing needs the button.
            if (!Expand)
                await ExpandHandler();
        }

        private void SetExpandedState(bool isExpanded)
        {
            expandIcon = isExpanded ? closeIcon : openIcon;
            expandBackgroundColor = isExpanded ? openBackgroundColor : closeBackgroundColor;
            expandButtonCss = isExpanded
                ? "e-flat icon-only-btn icon-only-btn-expanded"
                : "e-flat icon-only-btn";
        }

        #endregion
    }
}
