/*
 * Reads an encoder's protocol, resolution options, built-in test flag, working frequency and
 * multi-turn shaft counter through the injected clients, and keeps each device value next to a
 * local selection that the controls edit. Every selection change goes through OnSettingChanged,
 * which saves the selection per ClientID and counts the transmitted bits against the 32-bit limit,
 * raising or clearing a sticky toast. The two bit strips, the apply button's state and the
 * ordering code are all computed on each render from those same fields. OnApplyChanges writes only
 * the settings that differ from the device, in a fixed order, then resets the encoder once. Page
 * events for options, PDF and print are subscribed in OnInitializedAsync and must be removed again
 * in Dispose.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Shared.Code;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Drawing;
using System.Globalization;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;

namespace Frontend.Web.Components.Pages.EvaluationOptions
{
    /// <summary>
    /// The evaluation options of an encoder: protocol, resolution, shaft counter, build-in test and,
    /// on a firmware that carries them, working frequency and encoder bandwidth. The page shows how
    /// the selection fills the transmitted word, writes changes to the encoder and derives the
    /// matching ordering code.
    /// </summary>
    public class EvaluationOptions : ComponentBase, IDisposable
    {
        /// <summary>
        /// Passed as the toast's TimeOut, so ordinary notices close by themselves after this many
        /// milliseconds.
        /// </summary>
        private const int DefaultToastTimeOut = 4000;
        /// <summary>
        /// A TimeOut of zero keeps the toast open until it is cleared. It is used for the bit
        /// budget warning and the resolution-change note, which must stay visible until the user
        /// acts.
        /// </summary>
        private const int StickyToast = 0;

        /// <summary>
        /// Shown after a resolution write when the UZP read back as non-zero, or could not be read,
        /// since the UZP is then reset to 0 as well.
        /// </summary>
        private const string ResolutionChangedUzpNote = "Changing the resolution requires recalibrating the encoder and setting the UZP again.";
        /// <summary>
        /// Shown after a resolution write when the UZP read back as 0, so no UZP reset was sent.
        /// </summary>
        private const string ResolutionChangedNote = "Changing the resolution requires recalibrating the encoder.";
        /// <summary>
        /// Tooltip of the Restore Default button, which the render tree always draws disabled.
        /// </summary>
        private const string NotWiredNote = "Not available from the device yet.";
        private const string PendingChangeNote = "Local selection — not written to the device yet.";
        // The apply button's tooltip: what it will write, what is missing, or what is over budget.
        private const string NoChangesNote = "No changes to apply.";
        /// <summary>
        /// Checked first in applyTitle, so an over-budget configuration reports this even while it
        /// also has pending changes.
        /// </summary>
        private const string OverBudgetNote = "The configuration does not fit the transmitted word.";
        private const string ApplyReadyNote = "Write the protocol and resolution to the encoder.";
        private const string NoDeviceCommandNote = "Local only — the device has no command for this setting.";
        // The device read failed, so the displayed value is the firmware default, not the encoder's.
        private const string BuiltInTestReadFailedNote = "The device could not be read — showing the default.";
        private const string ProtocolReadFailedNote = "The device could not be read — showing the default.";
        private const string WorkingFrequencyReadFailedNote = "The device could not be read — showing the default.";

        // Shown under the Shaft Counter on an encoder whose multi-turn model reports no Shaft Counter.
        private const string NoShaftCounterNote = "This encoder carries no shaft counter.";

        // On an encoder that carries one: unusable while there is no room left in the transmitted word.
        private const string NoShaftCounterRoomNote = "No room left in the transmitted word — lower the resolution first.";

        // Raised instead of writing a zero-sized Shaft Counter back to the device.
        private const string NoShaftCounterSizeNote = "Please specify the Shaft Counter resolution.";

        /// <summary>
        /// Used both as the tooltip of the "?" button beside the bandwidth combo and as the toast
        /// that button raises.
        /// </summary>
        private const string BandwidthHelp = "Encoder Bandwidth selects the output filter cut-off. Default is 1.1 kHz.";

        // The bit views show 40 cells, in groups of four.
        private const int BitCells = 40;
        /// <summary>
        /// Forty cells in groups of four give ten groups per strip. The bit scale prints an index
        /// only on multiples of four, and the PDF widens the gap between groups.
        /// </summary>
        private const int BitsPerGroup = 4;

        // Only this many bits of the word can be transmitted; the rest are marked illegal.
        private const int MaxLegalBits = 32;

        // The build-in test takes one bit of the word.
        private const int BuiltInTestFieldBits = 1;

        // A BiSS message carries an 8-bit header before the position and a 4-bit trailer after it.
        private const int BissHeaderBits = 8;
        /// <summary>
        /// Header and trailer together cost BiSS 12 of the 32 bits. For example, BiSS at 20 bit
        /// gives 8 + 20 + 4 = 32, exactly at the limit, while 21 bit gives 33 and marks one cell
        /// illegal.
        /// </summary>
        private const int BissTrailerBits = 4;

        // The header bit that carries the BiSS error flag.
        private const int BissErrorBit = 7;

        // The smallest resolution a stored selection is restored at.
        private const int MinResolutionBits = 14;
        /// <summary>
        /// The resolution the encoder reports, parsed from its stored encoder information and
        /// replaced by the read-back value after a resolution write. Apply compares the selection
        /// against it.
        /// </summary>
        private int resolutionBits;
        /// <summary>
        /// The resolution chosen in the selector. It is reset to resolutionBits on every load, then
        /// possibly overridden by a stored selection, and it is what the bit strips and the
        /// ordering code use.
        /// </summary>
        private int selectedResolutionBits;

        // The largest Shaft Counter size the input accepts.
        private const int MaxShaftCounterBits = 31;

        // The ordering code's letter for each resolution.
        private static readonly Dictionary<int, char> ResolutionCodes = new Dictionary<int, char>
        {
            [14] = 'C',
            [15] = 'D',
            [16] = 'E',
            [17] = 'F',
            [18] = 'G',
            [19] = 'H',
            [20] = 'I',
            [21] = 'J',
            [22] = 'K',
            [23] = 'L',
            [24] = 'M',
            [25] = 'N',
            [26] = 'P'
        };

        /// <summary>
        /// Identifies the connected encoder. It keys every per-client manager dictionary and
        /// filters the shared page events. When it is blank, the page reads nothing from the device
        /// and stores nothing.
        /// </summary>
        [Parameter]
        public string ClientID { get; set; } = null!;

        /// <summary>
        /// Receives the ordering code when the user opens the Ordering Code Generator from this
        /// page.
        /// </summary>
        [Inject]
        private ManagerOrderingCodeRequest ManagerOrderingCodeRequest { get; set; } = default!;

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]
        private GeneralClient GeneralClient { get; set; } = default!;

        [Inject]
        private FiltersClient FiltersClient { get; set; } = default!;

        [Inject]
        private EvaluationOptionsClient EvaluationOptionsClient { get; set; } = default!;

        [Inject]
        private PositionClient PositionClient { get; set; } = default!;

        /// <summary>
        /// Shared toast channel: assigning its ToastMsg shows one toast, and ClearToasts closes the
        /// open ones.
        /// </summary>
        [Inject]
        private ToastNotification ToastNotification { get; set; } = default!;

        [Inject]
        private EventNotification EventNotification { get; set; } = default!;

        [Inject]
        private ConfigService ConfigService { get; set; } = default!;

        [Inject]
        private ManagerConfiguration ManagerConfiguration { get; set; } = default!;

        /// <summary>
        /// IsCalibrationStale is raised here after a successful resolution write.
        /// </summary>
        [Inject]
        private AutoCalibrationState AutoCalibrationState { get; set; } = default!;

        /// <summary>
        /// Keeps the page's selections per ClientID, so a later visit can restore them over the
        /// freshly read device values.
        /// </summary>
        [Inject]
        private ManagerEvaluationOptions ManagerEvaluationOptions { get; set; } = default!;

        /// <summary>
        /// Supplies the resolution, firmware version, catalog and serial number. A successful
        /// resolution read-back is written back into its entry.
        /// </summary>
        [Inject]
        private ManagerEncoderInformation ManagerEncoderInformation { get; set; } = default!;

        // The order the bit views read — left to right when the configuration asks for it,
        // right to left otherwise.
        private bool leftToRightViews => !string.IsNullOrWhiteSpace(ClientID)
            && ManagerConfiguration.GetOrCreate(ClientID).ShowLeftToRightViews;

        /// <summary>
        /// The resolutions the device offers, with the encoder's own value merged in during
        /// LoadAsync. When it is empty, for instance after a failed read, the selector is rendered
        /// read-only.
        /// </summary>
        private int[] resolutionOptions = Array.Empty<int>();
        private bool resolutionEditable => resolutionOptions.Length > 0;

        // What the Resolution selector shows while it is read-only: the pending selection when
        // there is one, the encoder's actual resolution otherwise.
        private string inertResolutionText => selectedResolutionBits > 0
            ? selectedResolutionBits.ToString()
            : resolutionBits > 0 ? resolutionBits.ToString() : "--";

        /// <summary>
        /// Inclusive lower bound and exclusive upper bound of the firmware range that shows working
        /// frequency and bandwidth. Missing parts compare as zero, so "4.5" counts as 4.5.0.
        /// </summary>
        private static readonly int[] FrequencyAndBandwidthFirstFw = { 4, 5, 0 };
        private static readonly int[] FrequencyAndBandwidthLastFw = { 5, 0, 0 };

        /// <summary>
        /// The protocol shown before the first read completes. A failed read also falls back to
        /// SSI.
        /// </summary>
        private const Shared.Enums.ProtocolType DefaultProtocol = Shared.Enums.ProtocolType.SSi;
        private const bool DefaultBuiltInTestEnabled = false;

        // The working frequency choices, in kHz.
        private const uint WorkingFrequency30KhzHz = 30;
        /// <summary>
        /// Both values are the option values of the frequency select and the numbers sent to
        /// SetWorkingFrequencyAsync. workingFrequencyKhz maps them onto the single bool field.
        /// </summary>
        private const uint WorkingFrequency35KhzHz = 35;

        /// <summary>
        /// Used when the firmware lacks the setting or the read fails, and forced after LoadAsync
        /// on firmware outside the supported range.
        /// </summary>
        private const bool DefaultWorkingFrequency35Khz = true;
        /// <summary>
        /// The bandwidth value that refresh and the fallback logic return to. It only sticks if the
        /// loaded filter list contains an option with this value.
        /// </summary>
        private const string DefaultBandwidthValue = "default";

        /// <summary>
        /// The protocol the device reported or last accepted. The protocol field holds the radio
        /// selection, and Apply writes the protocol when the two differ.
        /// </summary>
        private Shared.Enums.ProtocolType deviceProtocol;
        private Shared.Enums.ProtocolType protocol = DefaultProtocol;

        // What the encoder reports, next to the local selections the controls show.
        private bool deviceBuiltInTestEnabled;
        /// <summary>
        /// The checkbox selection. Apply writes it when it differs from deviceBuiltInTestEnabled.
        /// </summary>
        private bool builtInTestEnabled = DefaultBuiltInTestEnabled;

        // The device could not be read, so its displayed state is the firmware default, not the
        // encoder's.
        private bool builtInTestReadFailed;

        /// <summary>
        /// The selected working frequency, true for 35 kHz and false for 30 kHz, paired with the
        /// device's value below.
        /// </summary>
        private bool workingFrequency35Khz = DefaultWorkingFrequency35Khz;
        private bool deviceWorkingFrequency35Khz = DefaultWorkingFrequency35Khz;
        /// <summary>
        /// Set when the device read fails, so workingFrequencyNote explains that the shown value is
        /// the default.
        /// </summary>
        private bool workingFrequencyReadFailed;

        // The bandwidth combo's options and its current value.
        private BandwidthOption[] BandwidthOptions = Array.Empty<BandwidthOption>();
        /// <summary>
        /// The Value of the selected BandwidthOption: a filter's id, or its bandwidth when the id
        /// is empty.
        /// </summary>
        private string bandwidthValue = DefaultBandwidthValue;

        // Working frequency and bandwidth are shown only on a firmware that supports them.
        private bool frequencyAndBandwidthShown;

        /// <summary>
        /// The device's shaft counter state from the multi-turn model. The two fields after these
        /// hold the editable copy that Apply compares against them.
        /// </summary>
        private bool deviceShaftCounterSoftwareType;
        private int deviceShaftCounterBits;
        private bool shaftCounterSoftwareType;
        private int shaftCounterBits;

        /// <summary>
        /// True only when the multi-turn model reports Supported. Without it, the shaft counter
        /// checkbox stays disabled and shows NoShaftCounterNote.
        /// </summary>
        private bool shaftCounterSupported;
        /// <summary>
        /// True while a load or an apply is running. It disables Refresh and is part of
        /// canApplyChanges, which prevents a second apply from starting during writes.
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// Drives the disabled attribute of the SSI and BiSS radios. The AqB radio is drawn
        /// disabled regardless.
        /// </summary>
        private bool protocolEditable = true;

        // Raised when the configuration goes over the 32 bit limit, cleared once it is back inside.
        private bool bitBudgetWarned;

        // The Options modal; the sheet itself lives in EvaluationOptions_Options.
        private bool isOptionsDialogOpen;
        /// <summary>
        /// Incremented on every open and used as the dialog content's key, so Blazor builds a fresh
        /// EvaluationOptions_Options each time instead of reusing the previous instance's state.
        /// </summary>
        private int optionsDialogInstanceKey;

        /// <summary>
        /// Every log line is prefixed with ClientID, so entries from several encoders can be told
        /// apart.
        /// </summary>
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Header buttons are announced and page events subscribed before the first load. Loading
        /// with restoreStored true lets a pending selection from an earlier visit win over the
        /// device values.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                // Announced only for a known client, because the header reacts per ClientID.
                // Dispose hides the back, home and options buttons again.
                EventNotification.NotifyOn_HideSettingButton(new PairRecord<string>() { Id = ClientID, Data = "Evaluation Options" });
                EventNotification.NotifyOn_ShowBackButton(new PairRecord<string>() { Id = ClientID, Data = "Evaluation Options" });
                EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string>() { Id = ClientID, Data = "Evaluation Options" });
                EventNotification.NotifyOn_ShowOptionsButton(new PairRecord<string>() { Id = ClientID, Data = "Evaluation Options" });
            }

            // All three handlers return early for another client's events. They are removed in
            // Dispose, because the event source outlives the page.
            EventNotification.OpenChartOptions += HandleOpenOptions;
            EventNotification.SavePageToPdf += OnSavePageToPdf;
            EventNotification.PrintParameters += OnPrintPage;

            await LoadAsync(restoreStored: true);
        }

        // The selections are kept per ClientID, so they are restored when the page opens again.
        private void StoreState()
        {
            // Without a client there is no key to store under, so the selection is only kept in
            // the page's fields.
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }

            // Replaces the client's whole stored model each time, so every selection field,
            // including bandwidth, must be listed here or it is lost on the next restore.
            ManagerEvaluationOptions.AddEvaluationOptions(ClientID, new EvaluationOptionsModel
            {
                Protocol = protocol,
                SelectedResolutionBits = selectedResolutionBits,
                ShaftCounterSoftwareType = shaftCounterSoftwareType,
                ShaftCounterBits = shaftCounterBits,
                BuiltInTestEnabled = builtInTestEnabled,
                WorkingFrequency35Khz = workingFrequency35Khz,
                BandwidthValue = bandwidthValue
            });
        }

        /// <summary>
        /// Overwrites the device values just read with the stored selections. Protocol, BIT,
        /// working frequency and bandwidth are taken as stored. Resolution and shaft counter size
        /// are taken only when they pass the range checks below.
        /// </summary>
        private void RestoreState(EvaluationOptionsModel stored)
        {
            // Taken unconditionally. A selection stored on an earlier visit therefore shows as
            // pending against the device again until it is applied or refreshed away.
            protocol = stored.Protocol;
            builtInTestEnabled = stored.BuiltInTestEnabled;
            workingFrequency35Khz = stored.WorkingFrequency35Khz;
            bandwidthValue = stored.BandwidthValue;

            // A stored value outside the device-reported list is ignored.
            if (stored.SelectedResolutionBits >= MinResolutionBits
                && (resolutionOptions.Length == 0 || resolutionOptions.Contains(stored.SelectedResolutionBits)))
            {
                selectedResolutionBits = stored.SelectedResolutionBits;
            }

            // The on/off state is restored even when the stored size is rejected below; the size
            // then stays at the device's value.
            shaftCounterSoftwareType = stored.ShaftCounterSoftwareType;

            // A size of 1 to 40 is accepted; anything else, for example 0, keeps the size read
            // from the device.
            if (stored.ShaftCounterBits > 0 && stored.ShaftCounterBits <= BitCells)
            {
                shaftCounterBits = stored.ShaftCounterBits;
            }
        }

        // Persists the selection and re-counts the transmitted bits against the budget — every
        // selection change comes through here.
        private void OnSettingChanged()
        {
            // Stored first so the persisted selection matches what the budget check and the next
            // render see.
            StoreState();
            CheckBitBudget();
        }

        /// <summary>
        /// Sets device values, then selections, in order: encoder information, resolution options,
        /// protocol, BIT, working frequency, multi-turn model. It then applies stored selections if
        /// asked, forces defaults on unsupported firmware, rebuilds the bandwidth list, stores and
        /// checks the budget. Each later step relies on the fields set before it.
        /// </summary>
        private async Task LoadAsync(bool restoreStored)
        {
            // Any render that happens during the awaited reads below already shows Refresh and
            // Apply disabled.
            isBusy = true;

            // A refresh reverts the bandwidth combo to the default.
            if (!restoreStored)
            {
                // Only bandwidth needs an explicit reset here, because it is never read from the
                // device. Every other field is overwritten by the reads that follow.
                bandwidthValue = DefaultBandwidthValue;
            }

            // Without encoder information, resolutionBits and selectedResolutionBits keep their
            // previous values, and the frequency and bandwidth column is hidden.
            if (!string.IsNullOrWhiteSpace(ClientID) && ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
            {
                EncoderInformationModel info = ManagerEncoderInformation.Dic[ClientID];
                resolutionBits = Utilities.ConvertResolutionStringToInt(info.Resolution ?? "");
                selectedResolutionBits = resolutionBits;
                // The firmware version decides whether the working frequency is read at all and
                // whether the extra column renders.
                frequencyAndBandwidthShown = IsFrequencyAndBandwidthFirmware(info.FW_Version);
            }
            else
            {
                frequencyAndBandwidthShown = false;
            }

            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                // Each read is caught on its own, so one failure leaves the others worth keeping.
                try
                {
                    resolutionOptions = await EvaluationOptionsClient.GetResolutionOptionsAsync(ClientID);
                }
                catch (Exception ex)
                {
                    // An empty list makes the resolution selector read-only, showing
                    // inertResolutionText instead of options.
                    resolutionOptions = Array.Empty<int>();
                    ShowToast("Resolution options read failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to read the resolution options.");
                }

                // The device value is added only if it is at least 14 bits and missing from the
                // list. For example, options {16, 18, 20} with a device resolution of 17 become
                // {16, 17, 18, 20}.
                if (resolutionOptions.Length > 0
                    && resolutionBits >= MinResolutionBits
                    && !resolutionOptions.Contains(resolutionBits))
                {
                    // The encoder's own resolution is always offered, in ascending order.
                    resolutionOptions = resolutionOptions.Append(resolutionBits).OrderBy(bits => bits).ToArray();
                }

                try
                {
                    // The selection follows the device on every load; a stored protocol can
                    // replace it later in RestoreState.
                    deviceProtocol = await EvaluationOptionsClient.GetProtocolAsync(ClientID);
                    protocol = deviceProtocol;
                }
                catch (Exception ex)
                {
                    // Both the device value and the selection fall back to SSI, so no protocol
                    // change looks pending after a failed read.
                    deviceProtocol = ProtocolType.SSi;
                    protocol = ProtocolType.SSi;
                    ShowToast("Protocol read failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to read the protocol.");
                }

                try
                {
                    // A successful read clears the failure flag, which removes the note under the
                    // BIT checkbox.
                    deviceBuiltInTestEnabled = await EvaluationOptionsClient.GetBuiltInTestAsync(ClientID);
                    builtInTestEnabled = deviceBuiltInTestEnabled;
                    builtInTestReadFailed = false;
                }
                catch (Exception ex)
                {
                    // Both device value and selection become off, so nothing is pending.
                    // builtInTestNote explains that the shown state is the default.
                    deviceBuiltInTestEnabled = false;
                    builtInTestEnabled = false;
                    builtInTestReadFailed = true;
                    ShowToast("BIT read failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to read BIT.");
                }

                // Only a firmware that carries the working frequency is asked for it.
                if (frequencyAndBandwidthShown)
                {
                    try
                    {
                        // Any reading of 35 or more counts as 35 kHz, and anything lower as 30
                        // kHz. For example, 30 gives false and 40 gives true.
                        uint workingFrequencyHz = await EvaluationOptionsClient.GetWorkingFrequencyAsync(ClientID);
                        deviceWorkingFrequency35Khz = workingFrequencyHz >= WorkingFrequency35KhzHz;
                        workingFrequency35Khz = deviceWorkingFrequency35Khz;
                        workingFrequencyReadFailed = false;
                    }
                    catch (Exception ex)
                    {
                        // No toast is raised for this failure; only the note under the frequency
                        // select reports it.
                        deviceWorkingFrequency35Khz = DefaultWorkingFrequency35Khz;
                        workingFrequency35Khz = DefaultWorkingFrequency35Khz;
                        workingFrequencyReadFailed = true;
                        logger.Error(ex, ClientID + ": Evaluation Options failed to read the working frequency.");
                    }
                }

                try
                {
                    // The software type counts as on only when the model exists and Bit00 is set.
                    // A null model gives supported false, type off and size 0.
                    MultiTurnModel? multiTurn = await PositionClient.GetMultiTurnModelAsync(ClientID);
                    shaftCounterSupported = multiTurn?.Supported == true;
                    deviceShaftCounterSoftwareType = multiTurn?.Exists == true && multiTurn.Bit00;
                    deviceShaftCounterBits = multiTurn?.Size ?? 0;
                    shaftCounterSoftwareType = deviceShaftCounterSoftwareType;
                    shaftCounterBits = deviceShaftCounterBits;
                }
                catch (Exception ex)
                {
                    // With Supported false, the shaft counter controls disable and the note says
                    // the encoder carries none.
                    shaftCounterSupported = false;
                    deviceShaftCounterSoftwareType = false;
                    deviceShaftCounterBits = 0;
                    shaftCounterSoftwareType = false;
                    shaftCounterBits = 0;
                    ShowToast("Shaft Counter read failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to read the multi-turn model.");
                }
            }

            // Applied after the device reads, so a stored selection is not overwritten by them.
            if (restoreStored && !string.IsNullOrWhiteSpace(ClientID) && ManagerEvaluationOptions.IsEvaluationOptionsExist(ClientID))
            {
                // Runs after the device reads on purpose; running it earlier would let those reads
                // overwrite the stored selection.
                RestoreState(ManagerEvaluationOptions.Dic[ClientID]);
            }

            // A firmware without working frequency and bandwidth keeps the defaults.
            if (!frequencyAndBandwidthShown)
            {
                // This also overrides any frequency or bandwidth restored from storage, so
                // unsupported firmware never shows a pending frequency change.
                deviceWorkingFrequency35Khz = DefaultWorkingFrequency35Khz;
                workingFrequency35Khz = DefaultWorkingFrequency35Khz;
                workingFrequencyReadFailed = false;
                bandwidthValue = DefaultBandwidthValue;
            }

            // The list depends on the settled working frequency, both for which additional filters
            // apply and for each option's delay, so it is built last.
            await LoadBandwidthOptionsAsync();

            // Stores the merged state and re-evaluates the budget warning before the final render.
            StoreState();
            CheckBitBudget();
            isBusy = false;
            // Wrapped in InvokeAsync, since LoadAsync can continue on a thread other than the
            // renderer's after its awaits.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Reloads without restoring, which discards any pending selection in favour of the device
        /// values and resets bandwidth to the default.
        /// </summary>
        private async Task OnRefresh()
        {
            await LoadAsync(restoreStored: false);
        }

        // Fetches the filter list for the bandwidth combo. A failed read keeps whatever list the
        // page already has.
        private async Task LoadBandwidthOptionsAsync()
        {
            // The method returns before touching BandwidthOptions on any read failure or null
            // result, so the previous list and value stay.
            Shared.Dtos.FiltersDto? filters;

            try
            {
                filters = await FiltersClient.GetFiltersAsync();
            }
            catch (Exception ex)
            {
                ShowToast("Bandwidth filters read failed.", "e-toast-danger", DefaultToastTimeOut);
                logger.Error(ex, ClientID + ": Evaluation Options failed to read the bandwidth filters.");
                return;
            }

            if (filters == null)
            {
                logger.Warn(ClientID + ": Evaluation Options got no bandwidth filters from the backend.");
                return;
            }

            // Built-in as they come, additional ones only for the chosen working frequency,
            // built-in wins, a duplicated value is dropped.
            List<BandwidthOption> options = new List<BandwidthOption>();

            // Built-in filters are added in order without a frequency check and without checking
            // for duplicates among themselves.
            foreach (Shared.Dtos.FilterDto filter in filters.BuiltIn)
            {
                options.Add(ToBandwidthOption(filter, false));
            }

            // The first additional entry is set apart from the built-in block.
            bool separatorBefore = true;
            // An additional filter is added only if it matches the working frequency and its value
            // is not already present. For example, an additional entry whose id equals a built-in
            // id is dropped, because built-in entries are added first.
            Shared.Dtos.FilterDto[] additional = filters.Additional;
            foreach (Shared.Dtos.FilterDto filter in additional)
            {
                if (MatchesWorkingFrequency(filter) && !options.Any(option => option.Value == FilterValue(filter)))
                {
                    // Only the first accepted additional entry carries the separator flag, which
                    // draws the dashed rule in the popup.
                    options.Add(ToBandwidthOption(filter, separatorBefore));
                    separatorBefore = false;
                }
            }

            BandwidthOptions = options.ToArray();

            // If the current value is no longer offered, for instance after a frequency change,
            // the value falls back to "default" if present, otherwise to the first option. An
            // empty list falls back to "default" as well.
            if (!BandwidthOptions.Any(option => option.Value == bandwidthValue))
            {
                bandwidthValue = BandwidthOptions.Any(option => option.Value == DefaultBandwidthValue)
                    ? DefaultBandwidthValue
                    : BandwidthOptions.FirstOrDefault()?.Value ?? DefaultBandwidthValue;
            }
        }

        // A filter without an id is identified by its bandwidth.
        private static string FilterValue(Shared.Dtos.FilterDto filter)
            => filter.Id.Length > 0 ? filter.Id : filter.Bandwidth;

        /// <summary>
        /// The delay column is taken for the current working frequency, which is why the list must
        /// be rebuilt whenever the frequency changes.
        /// </summary>
        private BandwidthOption ToBandwidthOption(Shared.Dtos.FilterDto filter, bool separatorBefore)
        {
            string filterDelay = workingFrequency35Khz ? filter.FilterDelay35Khz : filter.FilterDelay30Khz;
            return new BandwidthOption(FilterValue(filter), filter.Bandwidth, filter.MaxVelocity,
                filter.NoiseStd, filterDelay, separatorBefore);
        }

        /// <summary>
        /// An empty frequency matches either setting. Otherwise the text is parsed with invariant
        /// culture and rounded, so "35" and "34.6" both match 35 kHz. Unparsable text never
        /// matches.
        /// </summary>
        private bool MatchesWorkingFrequency(Shared.Dtos.FilterDto filter)
        {
            if (filter.WorkingFrequency.Length == 0)
            {
                return true;
            }

            return double.TryParse(filter.WorkingFrequency, NumberStyles.Any, CultureInfo.InvariantCulture, out double hz)
                && (uint)Math.Round(hz) == workingFrequencyKhz;
        }

        // A changed frequency changes which filters apply and each one's filter delay.
        private async Task OnWorkingFrequencyChanged()
        {
            // The list is rebuilt first, which may move bandwidthValue back to a default, and the
            // selection is stored after that.
            await LoadBandwidthOptionsAsync();
            OnSettingChanged();
        }

        // Writes every setting whose selection differs from the encoder's reported value, then
        // resets the encoder once if anything was written.
        private async Task OnApplyChanges()
        {
            // The guard repeats the button's own condition, so a call that arrives while busy,
            // over budget or with nothing pending writes nothing.
            if (string.IsNullOrWhiteSpace(ClientID) || !canApplyChanges)
            {
                return;
            }

            // Rejected before anything is written.
            if (shaftCounterSoftwareType && shaftCounterBits <= 0)
            {
                // The size box accepts 0 while the box is ticked only transiently;
                // OnShaftCounterBitsChanged normally unticks it. This check catches any remaining
                // case before any device write.
                ShowToast(NoShaftCounterSizeNote, "e-toast-warning", DefaultToastTimeOut);
                return;
            }

            // Renders once before the first write so the Apply and Refresh buttons show disabled
            // while the writes run.
            isBusy = true;
            await InvokeAsync(StateHasChanged);
            // Names of the settings the device accepted. A non-empty list triggers the single
            // hardware reset and the summary toast.
            List<string> written = new();

            // Written only when it differs. An accepted write updates the device copy so the
            // setting stops counting as pending; a refused write is only logged and stays pending.
            if (builtInTestEnabled != deviceBuiltInTestEnabled)
            {
                try
                {
                    bool accepted = await EvaluationOptionsClient.SetBuiltInTestAsync(ClientID, builtInTestEnabled);

                    if (accepted)
                    {
                        written.Add("BIT");
                        deviceBuiltInTestEnabled = builtInTestEnabled;
                    }
                    else
                    {
                        logger.Warn($"{ClientID}: Evaluation Options could not set BIT to {builtInTestEnabled}.");
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the apply. Settings already written stay written, later
                    // ones are skipped, and no hardware reset follows.
                    isBusy = false;
                    ShowToast("Writing BIT failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to write BIT.");
                    return;
                }
            }

            if (workingFrequency35Khz != deviceWorkingFrequency35Khz)
            {
                try
                {
                    // The value sent is 35 or 30, the same numbers as the select's options, cast
                    // to int for the client call.
                    uint frequencyHz = workingFrequency35Khz ? WorkingFrequency35KhzHz : WorkingFrequency30KhzHz;
                    bool accepted = await EvaluationOptionsClient.SetWorkingFrequencyAsync(ClientID, (int)frequencyHz);

                    if (accepted)
                    {
                        written.Add("Working Frequency");
                        deviceWorkingFrequency35Khz = workingFrequency35Khz;
                    }
                    else
                    {
                        logger.Warn($"{ClientID}: Evaluation Options could not set the working frequency to {frequencyHz} Hz.");
                    }
                }
                catch (Exception ex)
                {
                    isBusy = false;
                    ShowToast("Writing the working frequency failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to write the working frequency.");
                    return;
                }
            }

            // A change of on/off always writes. A size change writes only while the counter is on.
            // For example, a size edit made while the counter is off, both off on the device,
            // sends nothing.
            if (shaftCounterSoftwareType != deviceShaftCounterSoftwareType || (shaftCounterSoftwareType && shaftCounterBits != deviceShaftCounterBits))
            {
                try
                {
                    bool accepted = await EvaluationOptionsClient.SetShaftCounterAsync(ClientID, shaftCounterSoftwareType, shaftCounterBits);

                    if (accepted)
                    {
                        written.Add("Shaft Counter");
                        deviceShaftCounterSoftwareType = shaftCounterSoftwareType;
                        deviceShaftCounterBits = shaftCounterBits;
                    }
                    else
                    {
                        logger.Warn($"{ClientID}: Evaluation Options could not set the Shaft Counter to {shaftCounterSoftwareType}/{shaftCounterBits} bit.");
                    }
                }
                catch (Exception ex)
                {
                    isBusy = false;
                    ShowToast("Writing the Shaft Counter failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to write the Shaft Counter.");
                    return;
                }
            }

            // The resolution is compared with the device value, not with the list, so re-selecting
            // the current resolution writes nothing.
            if (selectedResolutionBits != resolutionBits)
            {
                // Whether a UZP is set is read before the resolution is written. A read failure
                // leaves the reset to be written regardless.
                bool uzpSet = true;

                try
                {
                    // A UZP of 0 means there is nothing to reset. Any other value, or the default
                    // true left by a failed read, leads to a UZP reset after a successful
                    // resolution write.
                    int previousUzp = await PositionClient.GetUZPAsync(ClientID);
                    uzpSet = previousUzp != 0;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, ClientID + ": Evaluation Options failed to read the UZP before the resolution change.");
                }

                try
                {
                    // The client returns the resolution the device reports after the write. The
                    // current protocol selection, which may itself still be pending, is passed
                    // along with it.
                    int reading = await EvaluationOptionsClient.SetResolutionAsync(ClientID, protocol, selectedResolutionBits);

                    if (reading == selectedResolutionBits)
                    {
                        written.Add("Resolution");
                        resolutionBits = reading;
                        // Sticky, because it asks for a recalibration. The shared calibration
                        // state is marked stale for the calibration pages to pick up.
                        ShowToast(uzpSet ? ResolutionChangedUzpNote : ResolutionChangedNote, "e-toast-warning", StickyToast);
                        AutoCalibrationState.IsCalibrationStale = true;

                        if (uzpSet)
                        {
                            try
                            {
                                // Reset only after the device confirmed the new resolution. A
                                // failure here is reported, but the resolution change still counts
                                // as written.
                                bool ok = await PositionClient.SetUZPAsync(ClientID, 0);

                                if (ok)
                                {
                                    written.Add("UZP reset to 0");
                                }
                                else
                                {
                                    ShowToast("The encoder did not accept the UZP reset.", "e-toast-warning", DefaultToastTimeOut);
                                    logger.Warn(ClientID + ": Evaluation Options could not reset the UZP after the resolution change.");
                                }
                            }
                            catch (Exception ex)
                            {
                                ShowToast("Resetting the UZP failed.", "e-toast-danger", DefaultToastTimeOut);
                                logger.Error(ex, ClientID + ": Evaluation Options failed to reset the UZP after the resolution change.");
                            }
                        }
                    }
                    else
                    {
                        // The device kept or chose another value. A positive reading becomes the
                        // device resolution, so the selection stays pending against it.
                        logger.Warn($"{ClientID}: Evaluation Options could not set the resolution to {selectedResolutionBits}; the device reports {reading}.");
                        if (reading > 0)
                        {
                            resolutionBits = reading;
                        }
                    }

                    // Keeps the shared encoder information in step with the device, so later loads
                    // and the PDF see the new resolution.
                    if (ManagerEncoderInformation.IsEncoderInformationExist(ClientID) && reading > 0)
                    {
                        ManagerEncoderInformation.Dic[ClientID].Resolution = $"{reading} bit";
                    }
                }
                catch (Exception ex)
                {
                    isBusy = false;
                    ShowToast("Writing the resolution failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to write the resolution.");
                    return;
                }
            }

            // The protocol is written last, after every other setting including the resolution.
            if (protocol != deviceProtocol)
            {
                try
                {
                    bool accepted = await EvaluationOptionsClient.SetProtocolAsync(ClientID, protocol);

                    if (accepted)
                    {
                        written.Add("Protocol");
                        deviceProtocol = protocol;
                    }
                    else
                    {
                        logger.Warn($"{ClientID}: Evaluation Options could not set protocol {protocol}.");
                    }
                }
                catch (Exception ex)
                {
                    isBusy = false;
                    ShowToast("Writing the protocol failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options failed to write the protocol.");
                    return;
                }
            }

            // One hardware reset whenever anything was written.
            if (written.Count > 0)
            {
                try
                {
                    bool reset = await GeneralClient.EncoderHardwareResetAsync(ClientID);

                    if (!reset)
                    {
                        ShowToast("The encoder did not acknowledge the hardware reset.", "e-toast-warning", DefaultToastTimeOut);
                        logger.Warn(ClientID + ": Evaluation Options hardware reset after apply was not acknowledged.");
                    }
                }
                catch (Exception ex)
                {
                    ShowToast("Hardware reset after apply failed.", "e-toast-danger", DefaultToastTimeOut);
                    logger.Error(ex, ClientID + ": Evaluation Options hardware reset after apply failed.");
                }
            }

            // This summary lists only accepted writes. The warning branch covers an apply where
            // every attempted write was refused.
            if (written.Count > 0)
            {
                ShowToast("Applied: " + string.Join(", ", written) + ".", "e-toast-info", DefaultToastTimeOut);
                logger.Info(ClientID + ": Evaluation Options applied [" + string.Join(", ", written) + "].");
            }
            else
            {
                ShowToast("No device command for the changed settings — nothing was written.", "e-toast-warning", DefaultToastTimeOut);
                logger.Info(ClientID + ": Evaluation Options apply wrote nothing.");
            }

            // Cleared and rendered so the buttons re-enable and the controls show the updated
            // device values.
            isBusy = false;
            await InvokeAsync(StateHasChanged);
        }

        // Re-reads protocol, build-in test and working frequency from the encoder itself. Each read
        // is caught on its own.
        private async Task RereadWrittenSettingsAsync()
        {
            // Unlike LoadAsync, a failed read here keeps the current selection instead of falling
            // back to defaults, and raises no toast.
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }

            try
            {
                deviceProtocol = await EvaluationOptionsClient.GetProtocolAsync(ClientID);
                protocol = deviceProtocol;
            }
            catch (Exception ex)
            {
                logger.Error(ex, ClientID + ": Evaluation Options failed to re-read the protocol after apply.");
            }

            try
            {
                deviceBuiltInTestEnabled = await EvaluationOptionsClient.GetBuiltInTestAsync(ClientID);
                builtInTestEnabled = deviceBuiltInTestEnabled;
                builtInTestReadFailed = false;
            }
            catch (Exception ex)
            {
                // The previous values stay; only the flag is set, so the note warns about the
                // read.
                builtInTestReadFailed = true;
                logger.Error(ex, ClientID + ": Evaluation Options failed to re-read BIT after apply.");
            }

            if (frequencyAndBandwidthShown)
            {
                try
                {
                    uint frequencyHz = await EvaluationOptionsClient.GetWorkingFrequencyAsync(ClientID);
                    deviceWorkingFrequency35Khz = frequencyHz >= WorkingFrequency35KhzHz;
                    workingFrequency35Khz = deviceWorkingFrequency35Khz;
                    workingFrequencyReadFailed = false;
                }
                catch (Exception ex)
                {
                    workingFrequencyReadFailed = true;
                    logger.Error(ex, ClientID + ": Evaluation Options failed to re-read the working frequency after apply.");
                }
            }
        }

        /// <summary>
        /// Runs as an async void event handler. It only reacts to this page's client, and it bumps
        /// the key so the dialog content is rebuilt.
        /// </summary>
        private async void HandleOpenOptions(object? sender, PairRecord<bool> value)
        {
            if (value.Id != ClientID) { return; }

            isOptionsDialogOpen = true;
            optionsDialogInstanceKey++;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Shows the same help text as the button's tooltip.
        /// </summary>
        private void OnBandwidthHelp()
        {
            ShowToast(BandwidthHelp, "e-toast-info", DefaultToastTimeOut);
        }

        /// <summary>
        /// A null value falls back to "default". Bandwidth takes no part in hasPendingChanges or
        /// OnApplyChanges, so a change here is only stored and needs no budget check.
        /// </summary>
        private void OnBandwidthChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, BandwidthOption> args)
        {
            bandwidthValue = args.Value ?? DefaultBandwidthValue;
            StoreState();
        }

        // With BiSS the transmitted word carries an 8-bit header before the resolution bits and
        // a 4-bit trailer after them.
        private int bissHeaderRunBits
            => protocol == ProtocolType.BiSS ? BissHeaderBits : 0;

        /// <summary>
        /// An unticked counter contributes nothing, whatever size stays in the box.
        /// </summary>
        private int shaftCounterRunBits
            => shaftCounterSoftwareType ? shaftCounterBits : 0;

        // With BiSS the build-in test rides in the header's error bit and takes no bit of its own.
        private int builtInTestRunBits
            => builtInTestEnabled && protocol != ProtocolType.BiSS ? BuiltInTestFieldBits : 0;

        /// <summary>
        /// Together these sum to transmittedBits. For example, SSI at 26 bit with BIT on gives 26 +
        /// 1 = 27, and BiSS at 20 bit with a 12-bit counter gives 8 + 20 + 12 + 4 = 44.
        /// </summary>
        private int bissTrailerRunBits
            => protocol == ProtocolType.BiSS ? BissTrailerBits : 0;

        // What the configuration transmits — the count held against the budget.
        private int transmittedBits
            => bissHeaderRunBits + selectedResolutionBits + shaftCounterRunBits
                + builtInTestRunBits + bissTrailerRunBits;

        /// <summary>
        /// Called by the SSI and BiSS radios. The AqB radio has no handler and cannot select
        /// itself.
        /// </summary>
        private void OnProtocolSelected(ProtocolType value)
        {
            protocol = value;
            OnSettingChanged();
        }

        /// <summary>
        /// The checkbox reports a bool, and any value other than true counts as off.
        /// </summary>
        private void OnBuiltInTestChanged(Microsoft.AspNetCore.Components.ChangeEventArgs e)
        {
            builtInTestEnabled = e.Value is true;
            OnSettingChanged();
        }

        // Shows a persistent warning while the configuration exceeds the 32 bit limit, replaced by
        // an updated one on every further change, and cleared once the configuration is back inside.
        private void CheckBitBudget()
        {
            // Within the limit, the warning is cleared only if this page raised one, so a check
            // that passes does not close other toasts.
            if (transmittedBits <= MaxLegalBits)
            {
                if (bitBudgetWarned)
                {
                    bitBudgetWarned = false;
                    // ClearToasts has no handle on the single warning, so it clears through the
                    // shared manager.
                    ClearToasts();
                }

                return;
            }

            if (bitBudgetWarned)
            {
                // Each new count replaces the previous warning. For example, going from 33 to 35
                // bits shows one warning reading 35, not two stacked ones.
                ClearToasts();
            }

            bitBudgetWarned = true;
            ShowToast($"{transmittedBits} bits configured, but only {MaxLegalBits} can be transmitted — " + "the bits beyond that are marked illegal.", "e-toast-warning", StickyToast);
        }

        /// <summary>
        /// Only the tick is changed. The size keeps its value and counts toward the budget as soon
        /// as the box is ticked.
        /// </summary>
        private void OnShaftCounterSoftwareTypeChanged(Microsoft.AspNetCore.Components.ChangeEventArgs e)
        {
            shaftCounterSoftwareType = e.Value is true;
            OnSettingChanged();
        }

        // Clamped into the representable range; emptying the size box unchecks the Shaft Counter.
        private void OnShaftCounterBitsChanged()
        {
            // The binder has already stored the typed value. For example, 40 becomes 31, while 0
            // or a negative number becomes 0 and unticks the counter, which then adds nothing to
            // the word.
            if (shaftCounterBits <= 0)
            {
                shaftCounterBits = 0;
                shaftCounterSoftwareType = false;
            }
            else if (shaftCounterBits > MaxShaftCounterBits)
            {
                shaftCounterBits = MaxShaftCounterBits;
            }

            OnSettingChanged();
        }

        /// <summary>
        /// One strip description. CssFor maps a cell index from 0 to 39 to a class name, and both
        /// the HTML strips and the PDF call it.
        /// </summary>
        private record BitView(string Title, Func<int, string> CssFor, BitLegendItem[] Legend);

        /// <summary>
        /// A legend swatch: the class gives the colour, the label gives the text beside it.
        /// </summary>
        private record BitLegendItem(string Css, string Label);

        // The bandwidth combo's source. SeparatorBefore marks the first entry after the built-in block.
        private record BandwidthOption(string Value, string Bandwidth, string MaxVelocity,
            string NoiseStd, string FilterDelay, bool SeparatorBefore = false);

        // Limits View marks the word against the 32 bit ceiling; Mapping View says which part of
        // it is which field.
        private BitView[] BitViews =>
        [
            new(
                Title: "Limits View",
                CssFor: LimitBitCss,
                Legend:
                [
                    new("evo-bit-legal", "Legal Bit"),
                    new("evo-bit-illegal", "Illegal Bit")
                ]),
            new(
                Title: "Mapping View",
                CssFor: MapBitCss,
                Legend:
                [
                    new("evo-bit-biss", "BiSS"),
                    new(BissErrorCss, "BiSS Error"),
                    new("evo-bit-resolution", "Resolution"),
                    new("evo-bit-builtintest", "BIT"),
                    new("evo-bit-shaftcounter", "Shaft Counter")
                ])
        ];

        // Transmitted cells up to the 32 bit limit are legal, those beyond it illegal; the rest are unused.
        private string LimitBitCss(int index)
        {
            // For example, with 35 transmitted bits, cells 0 to 31 are legal, 32 to 34 are
            // illegal, and 35 to 39 are unused.
            if (index >= transmittedBits)
            {
                return "evo-bit-unused";
            }

            return index < MaxLegalBits ? "evo-bit-legal" : "evo-bit-illegal";
        }

        // The BiSS error bit shows as active only while BIT is on.
        private string BissErrorCss => builtInTestEnabled ? "evo-bit-biss-error" : "evo-bit-biss-error-off";

        // Each cell is the field in that position: BiSS header, resolution, shaft counter,
        // build-in test, BiSS trailer.
        private string MapBitCss(int index)
        {
            // Walks the fields in transmission order, moving the boundary on by each field's
            // width. For example, BiSS at 18 bit with BIT on gives cells 0 to 7 header (7 the
            // error bit), 8 to 25 resolution, 26 to 29 trailer and 30 onward unused.
            int cell = bissHeaderRunBits;

            if (index < cell)
            {
                // Only the header contains the error cell. Under SSI the header width is 0, so
                // this branch never runs.
                return index == BissErrorBit ? BissErrorCss : "evo-bit-biss";
            }

            cell += selectedResolutionBits;

            if (index < cell)
            {
                return "evo-bit-resolution";
            }

            cell += shaftCounterRunBits;

            if (index < cell)
            {
                return "evo-bit-shaftcounter";
            }

            cell += builtInTestRunBits;

            if (index < cell)
            {
                return "evo-bit-builtintest";
            }

            cell += bissTrailerRunBits;

            if (index < cell)
            {
                return "evo-bit-biss";
            }

            return "evo-bit-unused";
        }

        /// <summary>
        /// Bandwidth is not part of this check. The shaft counter size counts only while the
        /// counter is ticked, matching the write condition in OnApplyChanges.
        /// </summary>
        private bool hasPendingChanges => protocol != deviceProtocol
            || builtInTestEnabled != deviceBuiltInTestEnabled
            || workingFrequency35Khz != deviceWorkingFrequency35Khz
            || selectedResolutionBits != resolutionBits
            || shaftCounterSoftwareType != deviceShaftCounterSoftwareType
            || (shaftCounterSoftwareType && shaftCounterBits != deviceShaftCounterBits);

        // Apply needs something to write, a configuration within the budget, and no write in flight.
        private bool canApplyChanges => hasPendingChanges && transmittedBits <= MaxLegalBits && !isBusy;

        /// <summary>
        /// The budget message wins over the pending-changes check, so an over-limit selection
        /// explains the disabled button even when there is something to write.
        /// </summary>
        private string applyTitle
        {
            get
            {
                if (transmittedBits > MaxLegalBits)
                {
                    return OverBudgetNote;
                }

                if (!hasPendingChanges)
                {
                    return NoChangesNote;
                }

                return ApplyReadyNote;
            }
        }

        /// <summary>
        /// The empty text still occupies its paragraph, which keeps a fixed minimum height, so the
        /// layout does not move when the note appears.
        /// </summary>
        private string builtInTestNote
        {
            get
            {
                return builtInTestReadFailed ? BuiltInTestReadFailedNote : string.Empty;
            }
        }

        // The working frequency in kHz, backed by the 30/35 kHz choice.
        private uint workingFrequencyKhz
        {
            // The getter returns the two option values, 30 or 35, so the select shows the matching
            // option.
            get => workingFrequency35Khz ? WorkingFrequency35KhzHz : WorkingFrequency30KhzHz;
            // Any value of 35 or more selects 35 kHz, and anything lower selects 30 kHz.
            set => workingFrequency35Khz = value >= WorkingFrequency35KhzHz;
        }

        private string workingFrequencyNote
        {
            get
            {
                return workingFrequencyReadFailed ? WorkingFrequencyReadFailedNote : string.Empty;
            }
        }

        // Usable on an encoder that carries a Shaft Counter while it is on or there is room left.
        private bool shaftCounterEditable => shaftCounterSupported && (shaftCounterSoftwareType || transmittedBits < MaxLegalBits);

        /// <summary>
        /// An unsupported counter explains itself first. On a supported one, the room note appears
        /// only while the checkbox is disabled, that is while it is unticked and the word already
        /// holds 32 or more bits.
        /// </summary>
        private string shaftCounterNote
        {
            get
            {
                if (!shaftCounterSupported)
                {
                    return NoShaftCounterNote;
                }

                return shaftCounterEditable ? string.Empty : NoShaftCounterRoomNote;
            }
        }

        // The encoder's catalog number with protocol, resolution, build-in test and Shaft Counter
        // replaced by the current selection.
        private string orderingCode
        {
            // The code is rebuilt from the catalog number on every read. It substitutes protocol,
            // resolution, BIT and the shaft counter segment, drops a trailing EVL and removes XX
            // placeholders. Without a catalog number, "--" marks it unavailable, and the copy and
            // generator buttons test for that value.
            get
            {
                string? catalogNumber = !string.IsNullOrWhiteSpace(ClientID) && ManagerEncoderInformation.IsEncoderInformationExist(ClientID)
                    ? ManagerEncoderInformation.Dic[ClientID].CatalogNumber
                    : null;

                if (string.IsNullOrWhiteSpace(catalogNumber))
                {
                    return "--";
                }

                List<string> segments = catalogNumber.Trim().Split('-').ToList();

                // A trailing EVL segment is dropped only when at least one other segment precedes
                // it, compared without regard to case.
                if (segments.Count > 1 && string.Equals(segments[segments.Count - 1], "EVL", StringComparison.OrdinalIgnoreCase))
                {
                    segments.RemoveAt(segments.Count - 1);
                }

                // A code without a third segment of at least two characters is returned without
                // substitution, only with its XX placeholders removed.
                if (segments.Count < 3 || segments[2].Length < 2)
                {
                    return JoinWithoutPlaceholders(segments);
                }

                // In the third segment, the first character is the protocol, the second the
                // resolution, an optional B marks BIT, and the rest is kept unchanged.
                string model = segments[2];
                char protocolCode = protocol switch
                {
                    ProtocolType.BiSS => 'I',
                    ProtocolType.AqB => 'Q',
                    _ => 'S'
                };
                // A selection missing from the table, such as 0 or 27, keeps the catalog's own
                // resolution letter.
                char resolutionCode = ResolutionCodes.TryGetValue(selectedResolutionBits, out char code) ? code : model[1];
                // For example, "SEB7" under BiSS at 20 bit with BIT off becomes "II7", and the
                // same model under SSI at 16 bit with BIT on stays "SEB7".
                int restStart = model.Length > 2 && model[2] == 'B' ? 3 : 2;
                segments[2] = $"{protocolCode}{resolutionCode}{(builtInTestEnabled ? "B" : "")}{model.Substring(restStart)}";

                // The old counter segment is removed only when the device reports its counter on
                // and the fourth segment reads S plus two digits. Otherwise the fourth segment is
                // left in place.
                if (deviceShaftCounterSoftwareType && segments.Count > 3 && Regex.IsMatch(segments[3], @"^S\d{2}$"))
                {
                    segments.RemoveAt(3);
                }

                if (shaftCounterSoftwareType && shaftCounterBits > 0)
                {
                    // Inserted as the fourth segment. For example, a 12-bit counter gives "S12".
                    segments.Insert(3, $"S{shaftCounterBits}");
                }

                return JoinWithoutPlaceholders(segments);
            }
        }

        /// <summary>
        /// Segments equal to XX in any case are left out. For example, "A-XX-B" becomes "A-B".
        /// </summary>
        private static string JoinWithoutPlaceholders(IEnumerable<string> segments)
            => string.Join("-", segments.Where(segment => !string.Equals(segment, "XX", StringComparison.OrdinalIgnoreCase)));

        // Opens the browser's print dialog for the page.
        private async void OnPrintPage(object? sender, Shared.Records.PairRecord<bool> value)
        {
            // The browser prints the whole document. The print media rules in the page styles hide
            // everything outside the two cards, drop the buttons and keep the strip colours.
            if (value.Id != ClientID) { return; }

            try
            {
                await JS.InvokeVoidAsync("window.print");
            }
            catch (Exception ex)
            {
                logger.Error(ex, ClientID + ": Evaluation Options failed to print.");
            }
        }

        /// <summary>
        /// Saves the evaluation options as a PDF in the output folder's PDF_Files folder.
        /// </summary>
        private async void OnSavePageToPdf(object? sender, Shared.Records.PairRecord<bool> value)
        {
            // Runs as an async void event handler, so every failure is caught here and reported as
            // a toast. The file name carries the serial number and a timestamp down to the second,
            // and the folder is created if missing.
            if (value.Id != ClientID) { return; }

            try
            {
                // The PDF is built from the current selections, including pending ones, before any
                // file work starts.
                byte[] bytes = BuildEvaluationOptionsPdfBytes();
                string fileName = $"EvaluationOptions_{ManagerEncoderInformation.GetSerialNumberForFileName(ClientID)}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";
                AppConfig appConfig = await ConfigService.LoadAsync();
                string folder = Path.Combine(appConfig.OutputFolder, "PDF_Files");
                Directory.CreateDirectory(folder);
                string pdfPath = Path.Combine(folder, fileName);
                await File.WriteAllBytesAsync(pdfPath, bytes);
                ShowToast($"The evaluation options were saved to {pdfPath}.", "e-toast-success", DefaultToastTimeOut);
                logger.Info(ClientID + ": Evaluation Options saved to " + pdfPath + ".");
            }
            catch (Exception ex)
            {
                ShowToast("Saving the evaluation options to PDF failed: " + ex.Message, "e-toast-danger", DefaultToastTimeOut);
                logger.Error(ex, ClientID + ": Evaluation Options failed to save to PDF.");
            }
        }

        /// <summary>Renders the page content as a PDF, with the bit-view cells drawn as colour
        /// rectangles and the legend swatches as ellipses.</summary>
        private byte[] BuildEvaluationOptionsPdfBytes()
        {
            using PdfDocument document = new PdfDocument();
            // Everything is laid out on a single page. The y cursor moves down with each title,
            // section and row through the ref parameters of the helpers.
            PdfPage page = document.Pages.Add();
            PdfGraphics g = page.Graphics;
            PdfFont titleFont = new PdfStandardFont(PdfFontFamily.Helvetica, 18, PdfFontStyle.Bold);
            PdfFont headingFont = new PdfStandardFont(PdfFontFamily.Helvetica, 13, PdfFontStyle.Bold);
            PdfFont labelFont = new PdfStandardFont(PdfFontFamily.Helvetica, 11);
            PdfFont valueFont = new PdfStandardFont(PdfFontFamily.Helvetica, 11, PdfFontStyle.Bold);
            PdfFont smallFont = new PdfStandardFont(PdfFontFamily.Helvetica, 9);
            const float margin = 40;
            float y = 40;

            // The x position where every row's value starts, so values line up in one column.
            const float valueColumnX = 200;
            const float rowHeight = 18;

            EncoderInformationModel? encoderInfo = !string.IsNullOrWhiteSpace(ClientID) && ManagerEncoderInformation.IsEncoderInformationExist(ClientID)
                ? ManagerEncoderInformation.Dic[ClientID]
                : null;

            g.DrawString("Evaluation Options", titleFont, PdfBrushes.Black, new PointF(margin, y));
            y += 26;
            g.DrawString(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), smallFont, PdfBrushes.DimGray, new PointF(margin, y));
            y += 20;

            DrawPdfSection("Encoder", headingFont, ref y, margin, g);
            DrawPdfRow("Catalog Number", encoderInfo?.CatalogNumber ?? "--", labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            DrawPdfRow("Serial Number", encoderInfo?.SerialNumber ?? "--", labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            DrawPdfRow("FW", encoderInfo?.FW_Version ?? "--", labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            y += 10;

            DrawPdfSection("Settings", headingFont, ref y, margin, g);
            // PdfValue marks each pending selection with an asterisk and shows the device value in
            // brackets. The footnote below appears whenever any setting is pending.
            DrawPdfRow("Protocol", PdfValue(protocol.ToString()!, deviceProtocol.ToString()!), labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            DrawPdfRow("Resolution", PdfValue(BitsText(selectedResolutionBits), BitsText(resolutionBits)), labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            DrawPdfRow("Shaft Counter", PdfValue(ShaftCounterText(shaftCounterSoftwareType, shaftCounterBits), ShaftCounterText(deviceShaftCounterSoftwareType, deviceShaftCounterBits)), labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            DrawPdfRow("Build in Test", PdfValue(OnOff(builtInTestEnabled), OnOff(deviceBuiltInTestEnabled)), labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);

            if (frequencyAndBandwidthShown)
            {
                // The device frequency is derived from the bool, in the same way as
                // workingFrequencyKhz for the selection.
                uint deviceFrequencyHz = deviceWorkingFrequency35Khz ? 35u : 30u;
                DrawPdfRow("Working Frequency", PdfValue($"{workingFrequencyKhz} kHz", $"{deviceFrequencyHz} kHz"), labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);

                // Shows the selected option's bandwidth text. If that value is missing from the
                // list, the raw value is printed instead.
                string bandwidthBandwidth = BandwidthOptions.FirstOrDefault(option => option.Value == bandwidthValue)?.Bandwidth ?? bandwidthValue;
                DrawPdfRow("Encoder Bandwidth", bandwidthBandwidth + " kHz", labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            }

            DrawPdfRow("Transmitted Bits", $"{transmittedBits} / {MaxLegalBits}", labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            DrawPdfRow("Ordering Code", orderingCode, labelFont, valueFont, ref y, margin, valueColumnX, rowHeight, g);
            // Explains the asterisks, but only when something is pending, so a clean sheet carries
            // no footnote.
            if (hasPendingChanges)
            {
                g.DrawString("* Not yet written to the device; the device's own value is in brackets.", smallFont, PdfBrushes.DimGray, new PointF(margin, y));
                y += 14;
            }
            y += 10;

            foreach (BitView bitView in BitViews)
            {
                DrawPdfSection(bitView.Title, headingFont, ref y, margin, g);

                float stripY = y;
                for (int i = 0; i < BitCells; i++)
                {
                    // Same cell order as the on-screen strips. From right to left, position 0
                    // draws cell 39.
                    int cell = leftToRightViews ? i : BitCells - 1 - i;
                    // Cells are 9 points wide on an 11-point pitch, with 6 extra points per group.
                    // For example, i = 3 lands at 73, i = 4 at 90, and the last cell ends at 532.
                    float x = margin + (i * 11) + ((i / BitsPerGroup) * 6);
                    RectangleF rect = new RectangleF(x, stripY, 9, 9);
                    string css = bitView.CssFor(cell);
                    // Unused cells get only a light outline, and every other class gets a filled
                    // square in the matching colour.
                    if (css == "evo-bit-unused")
                    {
                        g.DrawRectangle(new PdfPen(new PdfColor(0xD9, 0xD9, 0xE0), 0.75f), rect);
                    }
                    else
                    {
                        g.DrawRectangle(new PdfSolidBrush(PdfBitColor(css)), rect);
                    }
                }
                y += 17;

                float legendX = margin;
                foreach (BitLegendItem legendItem in bitView.Legend)
                {
                    g.DrawEllipse(new PdfSolidBrush(PdfBitColor(legendItem.Css)), new RectangleF(legendX, y + 1, 8, 8));
                    g.DrawString(legendItem.Label, smallFont, PdfBrushes.Black, new PointF(legendX + 12, y));
                    // Each legend entry advances by the swatch, the measured label width and a
                    // fixed gap, so labels of any length do not overlap.
                    legendX += 12 + smallFont.MeasureString(legendItem.Label).Width + 18;
                }
                y += 14 + 10;
            }

            using MemoryStream stream = new MemoryStream();
            // Saved into memory and returned as bytes; the caller decides where the file goes.
            document.Save(stream);
            return stream.ToArray();
        }

        /// <summary>Marks a pending value: the device's own value follows in brackets when it
        /// differs from the selection.</summary>
        private static string PdfValue(string selected, string device) => selected == device ? selected : $"{selected} *  ({device})";

        /// <summary>
        /// A zero or negative bit count prints as "--", such as a resolution that was never read.
        /// </summary>
        private static string BitsText(int bits) => bits > 0 ? $"{bits} bit" : "--";

        private static string OnOff(bool on) => on ? "On" : "Off";

        /// <summary>
        /// When the counter is off, the size is not shown, matching the fact that it is not
        /// transmitted.
        /// </summary>
        private static string ShaftCounterText(bool on, int bits) => on ? $"On, {bits} bit" : "Off";

        /// <summary>
        /// Classes without a case here, including the two BiSS error classes, fall through to
        /// white.
        /// </summary>
        private static Syncfusion.Pdf.Graphics.PdfColor PdfBitColor(string css)
        {
            // The same colours as the page's bit CSS classes.
            switch (css)
            {
                case "evo-bit-legal": return new PdfColor(0x0F, 0x8B, 0x86);
                case "evo-bit-illegal": return new PdfColor(0xE0, 0x39, 0x3A);
                case "evo-bit-biss": return new PdfColor(0x4D, 0xB8, 0xE8);
                case "evo-bit-resolution": return new PdfColor(0xD4, 0xDE, 0x3A);
                case "evo-bit-builtintest": return new PdfColor(0x3F, 0x3F, 0x6E);
                case "evo-bit-shaftcounter": return new PdfColor(0xD9, 0x8D, 0x76);
                default: return new PdfColor(0xFF, 0xFF, 0xFF);
            }
        }

        /// <summary>
        /// Draws the heading and moves the shared y cursor down by a fixed 22 points.
        /// </summary>
        private static void DrawPdfSection(string title, Syncfusion.Pdf.Graphics.PdfFont font, ref float y, float x, Syncfusion.Pdf.Graphics.PdfGraphics graphics)
        {
            graphics.DrawString(title, font, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(x, y));
            y += 22;
        }

        /// <summary>
        /// Draws the label in grey at labelX and the value in bold at valueX on the same line. A
        /// null value draws as empty. The cursor then advances by lineHeight.
        /// </summary>
        private static void DrawPdfRow(string label, string value, Syncfusion.Pdf.Graphics.PdfFont labelFont, Syncfusion.Pdf.Graphics.PdfFont valueFont, ref float y, float labelX, float valueX, float lineHeight, Syncfusion.Pdf.Graphics.PdfGraphics graphics)
        {
            graphics.DrawString(label, labelFont, Syncfusion.Pdf.Graphics.PdfBrushes.DimGray, new Syncfusion.Drawing.PointF(labelX, y));
            graphics.DrawString(value ?? "", valueFont, Syncfusion.Pdf.Graphics.PdfBrushes.Black, new Syncfusion.Drawing.PointF(valueX, y));
            y += lineHeight;
        }

        // Working frequency and bandwidth are shown on firmware from 4.5.0 up to, but not
        // including, 5.0.0.
        private static bool IsFrequencyAndBandwidthFirmware(string? fwVersion)
        {
            // For example, "4.6.2" is inside the range, "4.5" equals the lower bound and counts,
            // "5.0" is excluded, and an unparsable or missing version hides the column.
            int[]? version = ParseVersion(fwVersion);
            if (version == null)
            {
                return false;
            }

            return CompareVersions(version, FrequencyAndBandwidthFirstFw) >= 0
                && CompareVersions(version, FrequencyAndBandwidthLastFw) < 0;
        }

        // The digits of each dotted part, in order, up to the first part without any.
        private static int[]? ParseVersion(string? text)
        {
            // Non-digit characters inside a part are dropped. For example, "V4.5.1-rc" parses to
            // [4, 5, 1], while "4.x.1" stops at the second part and gives [4].
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            List<int> parts = new List<int>();
            foreach (string token in text.Split('.'))
            {
                string digits = new string(token.Where(char.IsDigit).ToArray());
                // A part with no digits, or one too large for an int, ends parsing and keeps the
                // parts already read.
                if (digits.Length == 0 || !int.TryParse(digits, out int part))
                {
                    break;
                }

                parts.Add(part);
            }

            return parts.Count > 0 ? parts.ToArray() : null;
        }

        /// <summary>
        /// Shorter versions are padded with zeros. For example, [4, 5] against [4, 5, 0] returns 0,
        /// and [4, 6] against [4, 5, 0] returns 1.
        /// </summary>
        private static int CompareVersions(int[] left, int[] right)
        {
            for (int i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                int l = i < left.Length ? left[i] : 0;
                int r = i < right.Length ? right[i] : 0;
                if (l != r)
                {
                    return l < r ? -1 : 1;
                }
            }

            return 0;
        }

        // Copies the ordering code to the clipboard; the encoder is untouched.
        private async Task OnCopyOrderingCode()
        {
            try
            {
                // The clipboard write runs in the browser. A refusal there surfaces as the caught
                // exception and a danger toast.
                await JS.InvokeVoidAsync("navigator.clipboard.writeText", orderingCode);
                ShowToast("Ordering code copied.", "e-toast-info", DefaultToastTimeOut);
            }
            catch (Exception ex)
            {
                ShowToast("Copying the ordering code failed.", "e-toast-danger", DefaultToastTimeOut);
                logger.Error(ex, ClientID + ": Evaluation Options failed to copy the ordering code.");
            }
        }

        // Hands the code over to the Ordering Code Generator and opens it.
        private void OnOpenOrderingCodeGenerator()
        {
            // Nothing is handed over without a client or while the code is unavailable.
            if (string.IsNullOrWhiteSpace(ClientID) || orderingCode == "--")
            {
                return;
            }

            // The request is stored before the menu event fires, so the generator page can find it
            // when it opens.
            ManagerOrderingCodeRequest.SetRequest(ClientID, orderingCode);
            EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = ClientID, Data = "Ordering Code Generator" });
        }

        /// <summary>
        /// The code split into segment boxes, with one "--" box when no code is available.
        /// </summary>
        private string[] orderingCodeSegments => orderingCode == "--" ? new[] { "--" } : orderingCode.Split('-');

        /// <summary>
        /// Hand-written render tree. Each sequence number is a fixed constant per source position,
        /// and loops reuse the same numbers for every item, so renumbering or reordering calls
        /// changes how Blazor diffs the page.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabTitle>(0);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "evo-page");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "evo-card");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "evo-body");
            // The header is static markup, so it is added as one markup block.
            builder.AddMarkupContent(8, "<header class=\"evo-header\"><h2 class=\"evo-title\">Evaluation Options</h2>"
                + "<p class=\"evo-subtitle\">Choose how the encoder transmits its position. The strips show how the selection fills the transmitted word.</p></header>");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "evo-left");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "evo-settings");

            // Protocol
            builder.OpenElement(13, "section");
            builder.AddAttribute(14, "class", "evo-section");
            builder.AddMarkupContent(15, "<h3 class=\"evo-section-title\">Protocol</h3>");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "evo-row");

            builder.OpenElement(18, "label");
            builder.AddAttribute(19, "class", "evo-choice");
            // The radios share a name, so the browser unticks the others. Their checked state is
            // still driven from the protocol field on each render.
            builder.OpenElement(20, "input");
            builder.AddAttribute(21, "type", "radio");
            builder.AddAttribute(22, "name", "evo-protocol");
            builder.AddAttribute(23, "disabled", !protocolEditable);
            builder.AddAttribute(24, "checked", protocol == ProtocolType.SSi);
            builder.AddAttribute(25, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, () => OnProtocolSelected(ProtocolType.SSi)));
            builder.CloseElement();
            builder.AddMarkupContent(27, "<span>SSi</span>");
            builder.CloseElement();

            builder.OpenElement(29, "label");
            builder.AddAttribute(30, "class", "evo-choice");
            builder.OpenElement(31, "input");
            builder.AddAttribute(32, "type", "radio");
            builder.AddAttribute(33, "name", "evo-protocol");
            builder.AddAttribute(34, "disabled", !protocolEditable);
            builder.AddAttribute(35, "checked", protocol == ProtocolType.BiSS);
            builder.AddAttribute(36, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, () => OnProtocolSelected(ProtocolType.BiSS)));
            builder.CloseElement();
            builder.AddMarkupContent(38, "<span>BiSS</span>");
            builder.CloseElement();

            // Always disabled and without a handler. It only shows as ticked when the device
            // reports AqB.
            builder.OpenElement(40, "label");
            builder.AddAttribute(41, "class", "evo-choice evo-choice-disabled");
            builder.OpenElement(42, "input");
            builder.AddAttribute(43, "type", "radio");
            builder.AddAttribute(44, "name", "evo-protocol");
            builder.AddAttribute(45, "disabled");
            builder.AddAttribute(46, "checked", protocol == ProtocolType.AqB);
            builder.CloseElement();
            builder.AddMarkupContent(48, "<span>AqB</span>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Shaft Counter
            builder.OpenElement(50, "section");
            builder.AddAttribute(51, "class", "evo-section");
            builder.AddMarkupContent(52, "<h3 class=\"evo-section-title\">Shaft Counter</h3>");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "evo-row evo-row-bottom");

            builder.OpenElement(55, "label");
            builder.AddAttribute(56, "class", "evo-choice " + (shaftCounterEditable ? "" : "evo-choice-disabled"));
            builder.OpenElement(57, "input");
            builder.AddAttribute(58, "type", "checkbox");
            // Disabled when the encoder carries no counter, or when it is unticked and the word
            // has no room left.
            builder.AddAttribute(59, "disabled", !shaftCounterEditable);
            builder.AddAttribute(60, "checked", shaftCounterSoftwareType);
            builder.AddAttribute(61, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnShaftCounterSoftwareTypeChanged));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "evo-field");
            builder.OpenElement(65, "span");
            builder.AddAttribute(66, "class", "evo-field-label " + (shaftCounterSoftwareType ? "" : "evo-dimmed"));
            builder.AddContent(67, "Resolution (Bit)");
            builder.CloseElement();
            // Bound through a binder with invariant culture. SetUpdatesAttributeName tells Blazor
            // the element itself updates value, so the clamped number is written back on the next
            // render.
            builder.OpenElement(69, "input");
            builder.AddAttribute(70, "type", "number");
            builder.AddAttribute(71, "class", "evo-input evo-input-narrow");
            builder.AddAttribute(72, "min", "0");
            builder.AddAttribute(73, "max", MaxShaftCounterBits);
            builder.AddAttribute(74, "step", "1");
            // While the counter is off, the size box is disabled, so a size can only be typed once
            // the checkbox is ticked.
            builder.AddAttribute(75, "disabled", !shaftCounterSoftwareType);
            builder.AddAttribute(76, "value", BindConverter.FormatValue(shaftCounterBits, CultureInfo.InvariantCulture));
            builder.AddAttribute(77, "onchange", EventCallback.Factory.CreateBinder(this, (int bits) =>
            {
                shaftCounterBits = bits;
                OnShaftCounterBitsChanged();
            }, shaftCounterBits, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.OpenElement(79, "p");
            builder.AddAttribute(80, "class", "evo-pending");
            builder.AddContent(81, shaftCounterNote);
            builder.CloseElement();
            builder.CloseElement();

            // Resolution
            builder.OpenElement(83, "section");
            builder.AddAttribute(84, "class", "evo-section");
            builder.AddMarkupContent(85, "<h3 class=\"evo-section-title\">Resolution</h3>");
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "evo-row");
            // With options, a bound select is shown. Without them, a disabled select shows the
            // pending or device resolution as text.
            if (resolutionEditable)
            {
                builder.OpenElement(88, "select");
                builder.AddAttribute(89, "class", "evo-input evo-input-narrow");
                // The select's value must match one of the option values for the browser to show
                // it selected, which is why the device resolution is merged into the list.
                builder.AddAttribute(90, "value", BindConverter.FormatValue(selectedResolutionBits));
                builder.AddAttribute(91, "onchange", EventCallback.Factory.CreateBinder(this, (int bits) =>
                {
                    selectedResolutionBits = bits;
                    OnSettingChanged();
                }, selectedResolutionBits));
                builder.SetUpdatesAttributeName("value");
                foreach (int bits in resolutionOptions)
                {
                    builder.OpenElement(92, "option");
                    builder.AddAttribute(93, "value", bits);
                    builder.AddContent(94, bits);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(95, "select");
                builder.AddAttribute(96, "class", "evo-input evo-input-narrow");
                builder.AddAttribute(97, "disabled");
                builder.OpenElement(98, "option");
                builder.AddContent(99, inertResolutionText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.AddMarkupContent(100, "<span class=\"evo-unit\">(Bit)</span>");
            builder.CloseElement();
            builder.CloseElement();

            // Build in Test
            builder.OpenElement(102, "section");
            builder.AddAttribute(103, "class", "evo-section");
            builder.AddMarkupContent(104, "<h3 class=\"evo-section-title\">Build in Test</h3>");
            builder.OpenElement(105, "label");
            builder.AddAttribute(106, "class", "evo-choice");
            // The BIT checkbox is always enabled; with BiSS, its effect shows only in the header's
            // error cell.
            builder.OpenElement(107, "input");
            builder.AddAttribute(108, "type", "checkbox");
            builder.AddAttribute(109, "checked", builtInTestEnabled);
            builder.AddAttribute(110, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnBuiltInTestChanged));
            builder.CloseElement();
            builder.AddMarkupContent(112, "<span>BIT</span>");
            builder.CloseElement();
            builder.OpenElement(114, "p");
            builder.AddAttribute(115, "class", "evo-pending");
            builder.AddContent(116, builtInTestNote);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // Bit views
            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "evo-views");
            foreach (BitView view in BitViews)
            {
                builder.OpenElement(120, "section");
                builder.AddAttribute(121, "class", "evo-section evo-view");
                builder.OpenElement(122, "h3");
                builder.AddAttribute(123, "class", "evo-section-title");
                builder.AddContent(124, view.Title);
                builder.CloseElement();

                builder.OpenElement(126, "div");
                builder.AddAttribute(127, "class", "evo-bits-line");
                builder.OpenElement(128, "div");
                builder.AddAttribute(129, "class", "evo-bits-scroll");

                builder.OpenElement(130, "div");
                builder.AddAttribute(131, "class", "evo-bits");
                // Ten groups of four spans per strip, and the same loop shape again below for the
                // index scale, so the numbers line up with the cells.
                for (int group = 0; group < BitCells / BitsPerGroup; group++)
                {
                    builder.OpenElement(132, "div");
                    builder.AddAttribute(133, "class", "evo-bit-group");
                    for (int bit = 0; bit < BitsPerGroup; bit++)
                    {
                        int position = group * BitsPerGroup + bit;
                        // From right to left, the first position shows cell 39. For example, group
                        // 0 shows cells 39, 38, 37 and 36.
                        int cell = leftToRightViews ? position : BitCells - 1 - position;
                        builder.OpenElement(134, "span");
                        builder.AddAttribute(135, "class", "evo-bit " + view.CssFor(cell));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(137, "div");
                builder.AddAttribute(138, "class", "evo-bits evo-bits-scale");
                for (int group = 0; group < BitCells / BitsPerGroup; group++)
                {
                    builder.OpenElement(139, "div");
                    builder.AddAttribute(140, "class", "evo-bit-group");
                    for (int bit = 0; bit < BitsPerGroup; bit++)
                    {
                        int position = group * BitsPerGroup + bit;
                        int cell = leftToRightViews ? position : BitCells - 1 - position;
                        builder.OpenElement(141, "span");
                        builder.AddAttribute(142, "class", "evo-bit-index");
                        // Only multiples of four get a number. From right to left, that number
                        // sits on the last span of each group, for example 36.
                        builder.AddContent(143, cell % BitsPerGroup == 0 ? cell.ToString() : "");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(145, "span");
                // The total turns red on the same condition that makes cells illegal in the Limits
                // View.
                builder.AddAttribute(146, "class", "evo-bits-total " + (transmittedBits > MaxLegalBits ? "evo-bits-total-over" : ""));
                builder.AddContent(147, "Total ");
                builder.AddContent(148, transmittedBits);
                builder.AddContent(149, "/");
                builder.AddContent(150, MaxLegalBits);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(152, "div");
                builder.AddAttribute(153, "class", "evo-legend");
                foreach (BitLegendItem item in view.Legend)
                {
                    builder.OpenElement(154, "span");
                    builder.AddAttribute(155, "class", "evo-legend-item");
                    builder.OpenElement(156, "span");
                    builder.AddAttribute(157, "class", "evo-swatch " + item.Css);
                    builder.CloseElement();
                    builder.AddContent(158, item.Label);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            // Rendered only on firmware in the supported range; otherwise the column is left out
            // of the tree entirely.
            if (frequencyAndBandwidthShown)
            {
                builder.OpenElement(159, "div");
                builder.AddAttribute(160, "class", "evo-extra");
                builder.OpenElement(161, "div");
                builder.AddAttribute(162, "class", "evo-extra-body");

                // Working Frequency
                builder.OpenElement(163, "section");
                builder.AddAttribute(164, "class", "evo-section");
                builder.AddMarkupContent(165, "<h3 class=\"evo-section-title\">Working Frequency</h3>");
                builder.OpenElement(166, "div");
                builder.AddAttribute(167, "class", "evo-row");
                builder.OpenElement(168, "select");
                builder.AddAttribute(169, "class", "evo-input evo-input-wide");
                builder.AddAttribute(170, "value", BindConverter.FormatValue(workingFrequencyKhz));
                // The async binder sets the frequency through workingFrequencyKhz, then rebuilds
                // the bandwidth list and stores the selection.
                builder.AddAttribute(171, "onchange", EventCallback.Factory.CreateBinder(this, async (uint khz) =>
                {
                    workingFrequencyKhz = khz;
                    await OnWorkingFrequencyChanged();
                }, workingFrequencyKhz));
                builder.SetUpdatesAttributeName("value");
                builder.OpenElement(172, "option");
                builder.AddAttribute(173, "value", WorkingFrequency30KhzHz);
                builder.AddContent(174, WorkingFrequency30KhzHz);
                builder.CloseElement();
                builder.OpenElement(176, "option");
                builder.AddAttribute(177, "value", WorkingFrequency35KhzHz);
                builder.AddContent(178, WorkingFrequency35KhzHz);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(180, "<span class=\"evo-unit\">(kHz)</span>");
                builder.CloseElement();
                builder.OpenElement(182, "p");
                builder.AddAttribute(183, "class", "evo-pending");
                builder.AddContent(184, workingFrequencyNote);
                builder.CloseElement();
                builder.CloseElement();

                // Encoder Bandwidth
                builder.OpenElement(186, "section");
                builder.AddAttribute(187, "class", "evo-section");
                builder.AddMarkupContent(188, "<h3 class=\"evo-section-title\">Encoder Bandwidth</h3>");
                builder.OpenElement(189, "div");
                builder.AddAttribute(190, "class", "evo-row");

                // Two-way bound through Value, ValueChanged and ValueExpression. The separate
                // ValueChange event stores the choice.
                builder.OpenComponent<SfDropDownList<string, BandwidthOption>>(191);
                builder.AddComponentParameter(192, "CssClass", "evo-bandwidth");
                builder.AddComponentParameter(193, "DataSource", (IEnumerable<BandwidthOption>)BandwidthOptions);
                builder.AddComponentParameter(194, "Width", "150px");
                builder.AddComponentParameter(195, "PopupWidth", "460px");
                builder.AddComponentParameter(196, "PopupHeight", "220px");
                builder.AddComponentParameter(197, "AllowFiltering", false);
                builder.AddComponentParameter(198, "Value", bandwidthValue);
                // Only updates the field. Storing happens in OnBandwidthChanged through the
                // ValueChange event.
                builder.AddComponentParameter(199, "ValueChanged", EventCallback.Factory.Create<string>(this, (string selected) =>
                {
                    bandwidthValue = selected;
                }));
                builder.AddComponentParameter(200, "ValueExpression", (Expression<Func<string>>)(() => bandwidthValue));
                builder.AddComponentParameter(201, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<DropDownListFieldSettings>(202);
                    content.AddComponentParameter(203, "Text", "Bandwidth");
                    content.AddComponentParameter(204, "Value", "Value");
                    content.CloseComponent();
                    content.OpenComponent<DropDownListEvents<string, BandwidthOption>>(206);
                    content.AddComponentParameter(207, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, BandwidthOption>>(this, OnBandwidthChanged));
                    content.CloseComponent();
                }));
                builder.AddComponentParameter(208, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.AddMarkupContent(209, "<div class=\"evo-bw-row evo-bw-head\"><span>Bandwidth [kHz]</span>"
                        + "<span>Max. Velocity</span><span>Noise STD</span><span>Delay/Latency</span></div>");
                }));
                // The separator class marks the first additional filter, and the page styles draw
                // a dashed rule above its list item.
                builder.AddComponentParameter(210, "ItemTemplate", (RenderFragment<BandwidthOption>)(option => row =>
                {
                    row.OpenElement(211, "div");
                    row.AddAttribute(212, "class", "evo-bw-row " + (option.SeparatorBefore ? "evo-bw-separated" : ""));
                    row.OpenElement(213, "span");
                    row.AddContent(214, option.Bandwidth);
                    row.CloseElement();
                    row.OpenElement(216, "span");
                    row.AddContent(217, option.MaxVelocity);
                    row.CloseElement();
                    row.OpenElement(219, "span");
                    row.AddContent(220, option.NoiseStd);
                    row.CloseElement();
                    row.OpenElement(222, "span");
                    row.AddContent(223, option.FilterDelay);
                    row.CloseElement();
                    row.CloseElement();
                }));
                builder.CloseComponent();

                builder.AddMarkupContent(225, "<span class=\"evo-unit\">(kHz)</span>");
                builder.OpenElement(226, "button");
                builder.AddAttribute(227, "type", "button");
                builder.AddAttribute(228, "class", "evo-help");
                builder.AddAttribute(229, "title", BandwidthHelp);
                builder.AddAttribute(230, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnBandwidthHelp));
                builder.AddContent(231, "?");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            // Footer
            builder.OpenElement(233, "div");
            builder.AddAttribute(234, "class", "evo-footer");
            builder.OpenElement(235, "div");
            builder.AddAttribute(236, "class", "evo-actions");

            // Refresh is blocked while a load or apply runs, so a reload cannot interleave with
            // writes.
            builder.OpenComponent<SfButton>(237);
            builder.AddComponentParameter(238, "CssClass", "evo-button-plain");
            builder.AddComponentParameter(239, "IsPrimary", false);
            builder.AddComponentParameter(240, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnRefresh));
            builder.AddComponentParameter(241, "Disabled", isBusy);
            builder.AddComponentParameter(242, "ChildContent", (RenderFragment)(content => content.AddContent(243, "Refresh")));
            builder.CloseComponent();

            // Always disabled, with a tooltip saying the device offers no such command yet.
            builder.OpenComponent<SfButton>(245);
            builder.AddComponentParameter(246, "CssClass", "evo-button-plain");
            builder.AddComponentParameter(247, "IsPrimary", false);
            builder.AddComponentParameter(248, "Disabled", true);
            builder.AddComponentParameter(249, "Title", NotWiredNote);
            builder.AddComponentParameter(250, "ChildContent", (RenderFragment)(content => content.AddContent(251, "Restore Default")));
            builder.CloseComponent();

            // The button's enabled state and tooltip both come from the same budget and pending
            // checks that OnApplyChanges repeats.
            builder.OpenComponent<SfButton>(253);
            builder.AddComponentParameter(254, "CssClass", "evo-button");
            builder.AddComponentParameter(255, "IsPrimary", false);
            builder.AddComponentParameter(256, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnApplyChanges));
            builder.AddComponentParameter(257, "Disabled", !canApplyChanges);
            builder.AddComponentParameter(258, "Title", applyTitle);
            builder.AddComponentParameter(259, "ChildContent", (RenderFragment)(content => content.AddContent(260, "Apply")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Ordering code card
            builder.OpenElement(262, "div");
            builder.AddAttribute(263, "class", "evo-card evo-code-card");
            builder.AddMarkupContent(264, "<div class=\"evo-code-heading\"><span class=\"evo-code-label\">Ordering Code</span>"
                + "<span class=\"evo-code-note\">Does not include cable and connector information</span></div>");
            builder.OpenElement(265, "div");
            builder.AddAttribute(266, "class", "evo-code-segments");
            // Read once into a local, because each read of orderingCode rebuilds the whole code.
            string[] segments = orderingCodeSegments;
            for (int i = 0; i < segments.Length; i++)
            {
                if (i > 0)
                {
                    builder.AddMarkupContent(267, "<span class=\"evo-code-dash\">–</span>");
                }
                builder.OpenElement(268, "span");
                builder.AddAttribute(269, "class", "evo-code-box");
                builder.AddContent(270, segments[i]);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(272, "div");
            builder.AddAttribute(273, "class", "evo-code-actions");

            builder.OpenComponent<SfTooltip>(274);
            builder.AddComponentParameter(275, "Position", Syncfusion.Blazor.Popups.Position.TopLeft);
            builder.AddComponentParameter(276, "Content", "Copy the ordering code");
            builder.AddComponentParameter(277, "CssClass", "dallerel-tooltip");
            builder.AddComponentParameter(278, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(279, "button");
                content.AddAttribute(280, "type", "button");
                content.AddAttribute(281, "class", "evo-copy");
                // Copying is disabled while the code shows "--".
                content.AddAttribute(282, "disabled", orderingCode == "--");
                content.AddAttribute(283, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnCopyOrderingCode));
                content.AddContent(284, "Copy");
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SfTooltip>(286);
            builder.AddComponentParameter(287, "Position", Syncfusion.Blazor.Popups.Position.TopLeft);
            builder.AddComponentParameter(288, "Content", "Open this code in the Ordering Code Generator");
            builder.AddComponentParameter(289, "CssClass", "dallerel-tooltip");
            builder.AddComponentParameter(290, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(291, "button");
                content.AddAttribute(292, "type", "button");
                content.AddAttribute(293, "class", "evo-link");
                content.AddAttribute(294, "disabled", orderingCode == "--");
                content.AddAttribute(295, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnOpenOrderingCodeGenerator));
                content.AddMarkupContent(296, "Generate Ordering Code ›");
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Options dialog
            builder.OpenComponent<SfDialog>(298);
            builder.AddComponentParameter(299, "Width", "420px");
            builder.AddComponentParameter(300, "IsModal", true);
            builder.AddComponentParameter(301, "ShowCloseIcon", true);
            builder.AddComponentParameter(302, "AllowDragging", false);
            builder.AddComponentParameter(303, "CssClass", "evo-options-dialog");
            builder.AddComponentParameter(304, "Visible", isOptionsDialogOpen);
            builder.AddComponentParameter(305, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool visible) =>
            {
                isOptionsDialogOpen = visible;
            }));
            builder.AddComponentParameter(306, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(307);
                dialog.AddComponentParameter(308, "Header", (RenderFragment)(header => header.AddContent(309, "Options")));
                dialog.AddComponentParameter(310, "Content", (RenderFragment)(content =>
                {
                    // The options sheet exists only while the dialog is open, and a new key each
                    // time gives a fresh instance.
                    if (isOptionsDialogOpen)
                    {
                        content.OpenComponent<EvaluationOptions_Options>(311);
                        content.AddComponentParameter(312, "ClientID", ClientID);
                        // The sheet's changes, such as the strip direction read from the client's
                        // configuration, need this page to render again.
                        content.AddComponentParameter(313, "OnChanged", EventCallback.Factory.Create(this, () => InvokeAsync(StateHasChanged)));
                        content.SetKey(optionsDialogInstanceKey);
                        content.CloseComponent();
                    }
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();

            // Page styles, with the button colours taken from the appearance settings.
            builder.OpenElement(315, "style");
            builder.AddMarkupContent(316, PageStyles);
            builder.AddContent(317, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(318, " !important;\n        border-color: ");
            builder.AddContent(319, UIApparence.DallerelButton_BackgroundColor);
            builder.AddMarkupContent(320, ButtonStyles);
            builder.AddContent(321, UIApparence.DallerelButton_HoverBackgroundColor);
            builder.AddMarkupContent(322, " !important;\n        border-color: ");
            builder.AddContent(323, UIApparence.DallerelButton_HoverBorderColor);
            builder.AddMarkupContent(324, " !important;\n        color: ");
            builder.AddContent(325, UIApparence.DallerelButton_HoverForgroundColor);
            builder.AddMarkupContent(326, DialogAndLayoutStyles);
            builder.CloseElement();
        }

        /// <summary>
        /// Ends with an unfinished background-color declaration; the button colour from the
        /// appearance settings is inserted right after it.
        /// </summary>
        private const string PageStyles = """

            /* The settings card and the ordering code card, stacked. */
            .evo-page {
                width: 96%;
                margin: 0 auto;
                display: flex;
                flex-direction: column;
                gap: 16px;
            }

            .evo-card {
                background-color: #ffffff;
                border: 1px solid #ececf1;
                border-radius: 16px;
                padding: 24px 28px 20px;
                display: flex;
                flex-direction: column;
                font-family: 'Montserrat', sans-serif;
                color: #2f2f2f;
                box-sizing: border-box;
            }

            /* The heading and the settings take the left; the firmware-dependent column sits on the right,
               its rule running the full height and its first setting level with the first row of settings. */
            .evo-body {
                display: grid;
                grid-template-columns: minmax(0, 1fr) auto;
                grid-template-rows: auto 1fr;
            }

            .evo-header {
                grid-column: 1;
                grid-row: 1;
                margin-bottom: 28px;
            }

            .evo-title {
                font-size: 15px;
                font-weight: 700;
                color: #1a1a2e;
                margin: 0 0 6px;
            }

            .evo-subtitle {
                font-size: 12px;
                color: #2f2f2f;
                margin: 0;
            }

            .evo-left {
                grid-column: 1;
                grid-row: 2;
                display: flex;
                flex-direction: column;
                gap: 8px;
                min-width: 0;
            }

            /* The four settings sit side by side, wrapping when the card gets narrow. */
            .evo-settings {
                display: flex;
                flex-wrap: wrap;
                align-items: flex-start;
                gap: 16px 56px;
                min-width: 0;
            }

            .evo-views {
                display: flex;
                flex-direction: column;
                gap: 32px;
                min-width: 0;
            }

            .evo-extra {
                grid-column: 2;
                grid-row: 1 / 3;
                display: grid;
                grid-template-rows: subgrid;
                width: 370px;
                box-sizing: content-box;
                margin-left: 32px;
                padding-left: 40px;
                border-left: 1px solid #ececf1;
            }

            .evo-extra-body {
                grid-row: 2;
                display: flex;
                flex-direction: column;
                gap: 36px;
            }

            /* No group boxes: a heading and the controls under it, each block reading as its own setting. */
            .evo-section {
                display: flex;
                flex-direction: column;
                gap: 10px;
                min-width: 0;
            }

            .evo-section-title {
                font-size: 13px;
                font-weight: 700;
                color: #1a1a2e;
                margin: 0;
            }

            .evo-row {
                display: flex;
                flex-direction: row;
                align-items: center;
                gap: 10px;
                flex-wrap: wrap;
            }

            /* The three protocol radios sit further apart than the controls of a single field do. */
            .evo-section .evo-row .evo-choice + .evo-choice {
                margin-left: 8px;
            }

            .evo-choice {
                display: inline-flex;
                align-items: center;
                gap: 8px;
                font-size: 13px;
                color: #2f2f2f;
            }

            .evo-choice-disabled {
                color: #a6a6a6;
            }

            .evo-choice input {
                accent-color: #4a4a6a;
                width: 14px;
                height: 14px;
                margin: 0;
            }

            /* The counter's size has its caption above it, so the checkbox beside it is lined up with the
               input rather than with the caption. */
            .evo-row-bottom {
                align-items: flex-end;
                gap: 14px;
                margin-top: -14px;
            }

            .evo-row-bottom .evo-choice {
                height: 32px;
            }

            .evo-field {
                display: flex;
                flex-direction: column;
                align-items: flex-start;
                gap: 2px;
            }

            .evo-field-label {
                font-size: 10px;
                color: #9a9aa5;
                white-space: nowrap;
            }

            .evo-dimmed {
                color: #c4c4c4;
            }

            .evo-unit {
                font-size: 12px;
                color: #6a6a75;
            }

            .evo-input {
                height: 32px;
                border: 1px solid #b7b7c0;
                border-radius: 6px;
                padding: 0 10px;
                font-size: 13px;
                color: #1a1a2e;
                font-weight: 500;
                background-color: #ffffff;
                font-family: inherit;
                outline: none;
                box-sizing: border-box;
            }

            .evo-input:disabled,
            .evo-input[readonly] {
                background-color: #f7f7f9;
                color: #9a9aa5;
            }

            .evo-input-narrow {
                width: 86px;
            }

            .evo-input-wide {
                width: 150px;
            }

            select.evo-input {
                appearance: none;
                -webkit-appearance: none;
                -moz-appearance: none;
                background-image: url("data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' width='12' height='12' viewBox='0 0 12 12'%3E%3Cpath d='M2 4l4 4 4-4' fill='none' stroke='black' stroke-width='1.5'/%3E%3C/svg%3E");
                background-repeat: no-repeat;
                background-position: right 9px center;
                background-size: 12px 12px;
                padding-right: 26px;
            }

            .evo-help {
                width: 26px;
                height: 26px;
                border: 1px solid #d4d4d4;
                border-radius: 6px;
                background-color: #ffffff;
                font-family: inherit;
                font-size: 13px;
                font-weight: 700;
                color: #6a6a6a;
                cursor: pointer;
            }

            .evo-help:hover {
                background-color: #f0f0f0;
            }

            /* The bandwidth combo is a Syncfusion control rather than a plain select, so it is dressed to
               match the page's own inputs: same height, border and radius, and no material underline. */
            .evo-bandwidth.e-input-group.e-control-wrapper,
            .evo-bandwidth.e-input-group.e-control-wrapper:not(.e-disabled):hover {
                height: 32px;
                border: 1px solid #b7b7c0;
                border-radius: 6px;
                background-color: #ffffff;
                padding: 0 4px 0 6px;
                box-shadow: none;
            }

            .evo-bandwidth.e-input-group.e-control-wrapper::before,
            .evo-bandwidth.e-input-group.e-control-wrapper::after {
                display: none;
            }

            .evo-bandwidth.e-input-group.e-control-wrapper .e-input {
                font-family: inherit;
                font-size: 13px;
                font-weight: 500;
                color: #1a1a2e;
            }

            /* Three columns, in the popup and in its header alike, so the figures line up under their
               captions as the dialog's list does. */
            .evo-bw-row {
                display: grid;
                grid-template-columns: 110px 100px 80px 1fr;
                align-items: center;
                gap: 10px;
                font-size: 12px;
            }

            .evo-bw-head {
                font-weight: 700;
                color: #2a2a2a;
            }

            .evo-bandwidth.e-popup .e-ddl-header {
                padding: 8px 16px;
                border-bottom: 1px solid #e3e3e3;
                background-color: #fafafa;
            }

            /* The dialog rules a line above the last entry; the popup's own list padding is what the rule
               has to clear, so it is drawn on the item rather than between the items. */
            .evo-bandwidth.e-popup .e-list-item {
                line-height: normal;
                padding: 7px 16px;
                height: auto;
            }

            .evo-bandwidth.e-popup .e-list-item:has(.evo-bw-separated) {
                border-top: 1px dashed #b9b9b9;
            }

            .evo-pending {
                font-size: 11px;
                color: #a6a6a6;
                margin: 0;
                /* Room for three lines is kept whether a note is showing or not, so one appearing does not
                   push the rest of the page down. */
                line-height: 1.4;
                min-height: 4.2em;
            }

            /* A note wraps inside the width its group's controls already give it rather than widening the
               group, so a note coming and going — BiSS brings one under BIT — leaves the row where it is. */
            .evo-settings .evo-pending {
                width: 0;
                min-width: 100%;
            }

            .evo-settings .evo-section {
                min-width: 200px;
            }

            .evo-view {
                gap: 12px;
            }

            /* The strip and its count share a line, the count right beside the last cell rather than off at
               the edge of the column. */
            /* Top-aligned rather than centred: the bit numbers under the strip would otherwise pull the count
               down below the cells. */
            .evo-bits-line {
                display: flex;
                align-items: flex-start;
                gap: 8px 16px;
                flex-wrap: wrap;
                min-width: 0;
            }

            /* The strip shrinks with its column, cells scaling down from 14px; only once they would get too
               small to read does it scroll inside its own box rather than widen the card. When the count no
               longer fits beside it, the count drops to the line below. */
            .evo-bits-scroll {
                overflow-x: auto;
                padding-bottom: 2px;
                flex: 0 1 640px;
                min-width: 0;
            }

            .evo-bits {
                display: grid;
                grid-template-columns: repeat(10, minmax(0, 1fr));
                gap: clamp(4px, 0.8vw, 12px);
                min-width: 300px;
            }

            .evo-bit-group {
                display: grid;
                grid-template-columns: repeat(4, minmax(0, 1fr));
                gap: clamp(1px, 0.25vw, 3px);
            }

            /* Every cell carries the same outline so a filled and an empty cell measure alike. */
            .evo-bit {
                width: 100%;
                max-width: 14px;
                aspect-ratio: 1;
                border: 1px solid #d9d9e0;
                border-radius: 3px;
                box-sizing: border-box;
            }

            .evo-bits-scale {
                margin-top: 2px;
            }

            /* As wide as the cell above it, so the number centres under its bit; a two-digit number is let
               spill over the cell's edges rather than be cut. */
            .evo-bit-index {
                width: 100%;
                max-width: 14px;
                font-size: 10px;
                line-height: 1.2;
                color: #555;
                text-align: center;
                white-space: nowrap;
                overflow: visible;
                display: flex;
                justify-content: center;
            }

            .evo-bit-legal {
                background-color: #0f8b86;
                border-color: #0f8b86;
            }

            .evo-bit-illegal {
                background-color: #e0393a;
                border-color: #e0393a;
            }

            .evo-bit-unused {
                background-color: #ffffff;
            }

            /* Mapping view field colours. */
            .evo-bit-biss {
                background-color: #4db8e8;
                border-color: #4db8e8;
            }

            .evo-bit-biss-error {
                background-color: #a8324a;
                border-color: #a8324a;
            }

            .evo-bit-biss-error-off {
                background-color: #c8c8c8;
                border-color: #c8c8c8;
            }

            .evo-bit-resolution {
                background-color: #d4de3a;
                border-color: #d4de3a;
            }

            .evo-bit-builtintest {
                background-color: #3f3f6e;
                border-color: #3f3f6e;
            }

            .evo-bit-shaftcounter {
                background-color: #d98d76;
                border-color: #d98d76;
            }

            .evo-legend {
                display: flex;
                align-items: center;
                gap: 20px;
                flex-wrap: wrap;
            }

            .evo-legend-item {
                display: inline-flex;
                align-items: center;
                gap: 8px;
                font-size: 12px;
                color: #2f2f2f;
            }

            /* Round in the legend, square on the strip: a dot reads as a key to a colour rather than as one
               more cell of the word. */
            .evo-swatch {
                width: 11px;
                height: 11px;
                border-radius: 50%;
                box-sizing: border-box;
            }

            .evo-bits-total {
                flex: 0 0 auto;
                font-size: 12px;
                line-height: 14px;
                color: #2f2f2f;
                white-space: nowrap;
            }

            /* Turns red on the same crossing the strip's illegal cells mark. */
            .evo-bits-total-over {
                color: #e0393a;
                font-weight: 700;
            }

            .evo-footer {
                display: flex;
                align-items: center;
                justify-content: flex-end;
                gap: 20px;
                flex-wrap: wrap;
                border-top: 1px solid #ececf1;
                margin-top: 28px;
                padding-top: 18px;
            }

            /* The ordering code card: the label, the code one segment per box, and its two actions at the
               far end. */
            .evo-code-card {
                flex-direction: row;
                align-items: center;
                flex-wrap: wrap;
                gap: 12px 20px;
                padding: 20px 28px;
            }

            .evo-code-label {
                font-size: 13px;
                font-weight: 700;
                color: #1a1a2e;
                white-space: nowrap;
            }

            .evo-code-heading {
                display: flex;
                flex-direction: column;
                gap: 2px;
            }

            .evo-code-note {
                font-size: 11px;
                color: #a6a6a6;
            }

            .evo-code-segments {
                display: flex;
                align-items: center;
                flex-wrap: wrap;
                gap: 6px;
            }

            .evo-code-box {
                min-width: 24px;
                height: 22px;
                line-height: 20px;
                padding: 0 5px;
                font-size: 11px;
                color: #1a1a2e;
                text-align: center;
                border: 1px solid #b7b7c0;
                border-radius: 3px;
                box-sizing: border-box;
            }

            .evo-code-dash {
                font-size: 12px;
                color: #9a9aa5;
                padding: 0 4px;
            }

            .evo-code-actions {
                display: flex;
                align-items: center;
                gap: 28px;
                margin-left: auto;
            }

            .evo-copy {
                height: 30px;
                min-width: 70px;
                padding: 0 16px;
                font-family: 'Montserrat', sans-serif;
                font-size: 12px;
                color: #1a1a2e;
                background-color: #fff;
                border: 1px solid #9a9aa5;
                border-radius: 999px;
                cursor: pointer;
            }

            .evo-copy:hover:not(:disabled) {
                background-color: #efefef;
            }

            .evo-link {
                padding: 0;
                font-family: 'Montserrat', sans-serif;
                font-size: 14px;
                font-weight: 500;
                color: #029993;
                background: none;
                border: none;
                cursor: pointer;
            }

            .evo-link:hover:not(:disabled) {
                text-decoration: underline;
            }

            .evo-copy:disabled,
            .evo-link:disabled {
                opacity: 0.4;
                cursor: default;
            }

            .evo-actions {
                display: flex;
                gap: 12px;
                flex-wrap: wrap;
            }

            .evo-button.e-btn,
            .evo-button-plain.e-btn {
                border-radius: 999px;
                min-width: 96px;
                height: 36px;
                font-family: 'Montserrat', sans-serif;
                font-size: 14px;
                font-weight: 500;
                text-transform: none;
                padding: 0 18px;
            }

            .evo-button-plain.e-btn {
                background-color: #ffffff;
                border-color: #9a9aa5;
                color: #1a1a2e;
            }

            .evo-button-plain.e-btn:not(:disabled):not(.e-disabled):hover {
                background-color: #efefef;
                border-color: #c5c5c5;
                color: #1a1a2e;
            }

            .evo-button.e-btn,
            .evo-button.e-btn:disabled,
            .evo-button.e-btn.e-disabled {
                background-color:
            """;

        /// <summary>
        /// Opens with "!important;" to close the declaration the previous part left open, and ends
        /// before the hover background colour is inserted.
        /// </summary>
        private const string ButtonStyles = """
            !important;
                color: #fff !important;
            }

            .evo-button.e-btn:disabled,
            .evo-button.e-btn.e-disabled {
                opacity: 0.35;
            }

            .evo-button.e-btn:not(:disabled):not(.e-disabled):hover {
                background-color:
            """;

        /// <summary>
        /// Closes the last hover declaration. It then holds the dialog look, the two narrow-screen
        /// layouts and the print rules used by window.print.
        /// </summary>
        private const string DialogAndLayoutStyles = """
            !important;
            }

            /* Same dialog look as the Calibration Options dialog. */
            .evo-options-dialog.e-dialog {
                border-radius: 24px !important;
                overflow: hidden;
            }

            .evo-options-dialog .e-dlg-header-content {
                padding: 1.25rem 1.5rem 1rem;
            }

            .evo-options-dialog .e-dlg-content {
                padding: 0.25rem 1.25rem 1.25rem !important;
            }

            /* Below this the firmware-dependent column has no room beside the settings, so it drops under
               them and its rule turns horizontal. */
            @media (max-width: 1100px) {
                .evo-body {
                    grid-template-columns: minmax(0, 1fr);
                }

                .evo-extra {
                    grid-column: 1;
                    grid-row: 3;
                    display: block;
                    width: auto;
                    margin: 24px 0 0;
                    padding: 24px 0 0;
                    border-left: none;
                    border-top: 1px solid #ececf1;
                }

                .evo-extra-body {
                    flex-direction: row;
                    flex-wrap: wrap;
                    gap: 20px 56px;
                }
            }

            @media (max-width: 700px) {
                .evo-page {
                    width: 100%;
                }

                .evo-card {
                    padding: 20px 16px 16px;
                    border-radius: 12px;
                }

                .evo-code-actions {
                    margin-left: 0;
                }
            }

            /* Only the two cards go on the sheet, without the buttons, and with the strip colours kept —
               browsers drop background colours when printing unless told otherwise. */
            @media print {
                body * {
                    visibility: hidden;
                }

                .evo-page,
                .evo-page * {
                    visibility: visible;
                }

                .evo-page {
                    position: absolute;
                    left: 0;
                    top: 0;
                    width: 100%;
                }

                .evo-footer,
                .evo-code-actions {
                    display: none;
                }

                .evo-bit,
                .evo-swatch {
                    -webkit-print-color-adjust: exact;
                    print-color-adjust: exact;
                }
            }

            """;

        /// <summary>
        /// Takes down this page's sticky warning, hides the header buttons it showed, and removes
        /// the event subscriptions made in OnInitializedAsync.
        /// </summary>
        public void Dispose()
        {
            // The limit note is a sticky toast in the shared notification manager, so it is taken
            // down with the page.
            if (bitBudgetWarned)
            {
                ClearToasts();
            }

            // Only back, home and options are hidden here; the settings button hidden on entry is
            // left to other pages.
            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_HideBackButton(new PairRecord<string>() { Id = ClientID, Data = "Evaluation Options" });
                EventNotification.NotifyOn_HideHomeButton(new PairRecord<string>() { Id = ClientID, Data = "Evaluation Options" });
                EventNotification.NotifyOn_HideOptionsButton(new PairRecord<string>() { Id = ClientID, Data = "Evaluation Options" });
            }

            // Without these removals, the shared event source would keep this page alive and keep
            // calling its handlers after the page is gone.
            EventNotification.OpenChartOptions -= HandleOpenOptions;
            EventNotification.SavePageToPdf -= OnSavePageToPdf;
            EventNotification.PrintParameters -= OnPrintPage;
        }

        /// <summary>
        /// Assigning ToastMsg hands one toast to the shared notification manager. Every toast from
        /// this page carries the same icon and differs only in text, style class and timeout.
        /// </summary>
        private void ShowToast(string message, string css, int timeOut = DefaultToastTimeOut)
        {
            var toastData = new ToastData
            {
                Content = message,
                TimeOut = timeOut,
                CssClass = css,
                Icon = "e-info toast-icons"
            };
            ToastNotification.ToastMsg = toastData;
        }

        /// <summary>
        /// Clears through the shared manager instead of a single toast, since the page keeps no
        /// handle to the toasts it shows.
        /// </summary>
        private void ClearToasts()
        {
            ToastNotification.ClearAllOpenedToast(true);
        }
    }
}
