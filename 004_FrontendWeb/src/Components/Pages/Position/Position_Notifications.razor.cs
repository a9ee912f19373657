/*
 * Renders a one-row table of status icons, each wrapped in a Syncfusion tooltip, followed by a
 * message cell, and keeps their state in private fields that event handlers update. Handlers on
 * the shared EventNotification service filter events by ClientID, which FixClientId fills from the
 * session when the parameter is empty; they then set a field and re-render through InvokeAsync.
 * Initialization copies the calibration flags from AutoCalibrationState, then reads the built-in
 * test flag, either from the cache or with retries. That read starts a one-second error-flag poll
 * and a delayed confirmation read. The whole strip is shown or hidden by text inserted into an
 * inline style block. Dispose detaches every handler and cancels both background tasks.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.StaticFiles;
using Shared.Models;
using Shared.Records;
using System.ComponentModel.Design;
using System.Net.Mail;
using Microsoft.AspNetCore.SignalR;
using Shared.Dtos;
using Syncfusion.Blazor.Popups;


namespace Frontend.Web.Components.Pages.Position
{
	/// <summary>
	/// The nested attribute reports RenderMode.InteractiveServer, so the component runs with a live
	/// server circuit, which its event subscriptions, timers and StateHasChanged calls rely on.
	/// </summary>
	[Position_Notifications.InteractiveServerRenderMode]
	public class Position_Notifications : ComponentBase, IDisposable
	{
		[Inject]
		private Clients.OperationalModeClient OperationalModeClient { get; set; }
		[Inject]
		private Data.ManagerEvaluationOptions ManagerEvaluationOptions { get; set; }
		[Inject]
		private EvaluationOptionsClient EvaluationOptionsClient { get; set; }
		[Inject]
		private Data.ManagerEncoderInformation ManagerEncoderInformation { get; set; }
		[Inject]
		private Data.AutoCalibrationState AutoCalibrationState { get; set; }
		[Inject]
		private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;
		[Inject]
		private Data.EventNotification EventNotification { get; set; }

		/// <summary>
		/// When left empty, FixClientId replaces this with the session's InstanceId the first time
		/// a handler or loader runs.
		/// </summary>
		[Parameter]
		public string ClientID { get; set; } = "";
		public string MessageStr { get; set; } = "";

		/// <summary>
		/// These two values are pasted verbatim after "visibility: " in the generated CSS, so they
		/// must be valid CSS values including any !important suffix.
		/// </summary>
		private string showMsgBoxStr { get; set; } = "visible";
		private string hideMsgBoxStr { get; set; } = "hidden!important";
		/// <summary>
		/// Starts empty and is set to the visible value by ShowMessageBox during
		/// OnInitializedAsync, before the first CSS is generated.
		/// </summary>
		private string showHideStr { get; set; } = "";

		private bool reverseRotationOn { get; set; }
		private bool calibrationOn { get; set; }
		private bool multiTurnOn { get; set; }
		private bool bitEnabled { get; set; }

		// "Shaft Counter" or "Multi-Turn Counter", driven by the encoder family
		// (VLM-60 → Multi-Turn Counter).
		private string ShaftCounterLabel
		{
			get
			{
				// Checked before indexing Dic so a missing client or encoder entry falls back to
				// the plain label instead of throwing.
				if (string.IsNullOrWhiteSpace(ClientID) || !ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
				{
					return "Shaft Counter";
				}
				// A null Family becomes an empty string, and the family is trimmed and compared
				// case-insensitively; for example " vlm-60 " still selects "Multi-Turn Counter".
				string family = (ManagerEncoderInformation.Dic[ClientID].Family ?? "").Trim();
				bool isVlm60 = family.Equals("VLM-60", StringComparison.OrdinalIgnoreCase);
				return isVlm60 ? "Multi-Turn Counter" : "Shaft Counter";
			}
		}
		private bool bitErrors { get; set; }
		// Whether the connected encoder supports the Operational Mode toggle; the icon
		// only appears when it does.
		private bool nanoMicAvailable { get; set; }
		// The Operational Mode state, mirrored from the OperationalModeChanged event.
		private bool operationalModeOn { get; set; }

		/// <summary>
		/// Off wins over Error, so error flags left over from polling never show while the built-in
		/// test is disabled.
		/// </summary>
		private BitStatus bitState
		{
			get
			{
				if (!bitEnabled)
					return BitStatus.Off;
				if (bitErrors)
					return BitStatus.Error;
				return BitStatus.On;
			}
		}
		private bool calibrationStale { get; set; }
		private bool calibrationFailed { get; set; }
		private bool amplitudeOutOfRange { get; set; }

		private string BitIconClass
		{
			get
			{
				switch (bitState)
				{
					case BitStatus.On:
						return "on";
					case BitStatus.Error:
						return "error";
					default:
						return "off";
				}
			}
		}

		private string BitTooltip
		{
			get
			{
				switch (bitState)
				{
					case BitStatus.On:
						return "BIT: Ok";
					case BitStatus.Error:
						return "BIT: Error";
					default:
						return "BIT: Off";
				}
			}
		}

		private string CalibrationIconClass
		{
			get
			{
				// The icon ranks warnings above failure, while the tooltip below ranks failure
				// above staleness; with failed and stale both set, the icon shows "warning" but
				// the tooltip reads "Calibration: Failed".
				if (amplitudeOutOfRange || calibrationStale)
					return "warning";
				if (calibrationFailed)
					return "failed";
				if (calibrationOn)
					return "on";
				return "off";
			}
		}

		private string CalibrationTooltip
		{
			get
			{
				if (amplitudeOutOfRange)
					return "Calibration: Signal Amplitude Out of Range";
				if (calibrationFailed)
					return "Calibration: Failed";
				if (calibrationStale)
					return "Calibration: Outdated";
				if (!calibrationOn)
					return "Calibration: NA";
				return "Calibration: Completed";
			}
		}

		private enum BitStatus { Off, On, Error }

		/// <summary>
		/// Polling and confirmation run as detached tasks; each token source is kept so Stop and
		/// Dispose can cancel it, and a non-null polling source means a poll loop is running.
		/// </summary>
		private const int BitErrorsPollIntervalMs = 1000;
		private System.Threading.CancellationTokenSource? bitStatusConfirmCts;
		private System.Threading.CancellationTokenSource? bitErrorsPollingCts;
		// The BIT flag read is retried a few times, then read once more after a delay.
		private const int BitStatusReadAttempts = 5;
		private const int BitStatusRetryDelayMs = 1000;
		private const int BitStatusConfirmDelayMs = 5000;
		/// <summary>
		/// Set once a read has been made or a cached value used, so later NewEncoderInformation
		/// events do not read the flag again.
		/// </summary>
		private bool bitStatusLoaded;
		// Set by Dispose so a read still in progress does not start background tasks afterwards.
		private bool disposed;

		private const string TooltipCssClass = "dallerel-tooltip";

		/// <summary>
		/// The head ends in "visibility: " and the tail starts with ";", so BuildRenderTree yields
		/// ".hidden { visibility: &lt;showHideStr&gt;; }". The outer div carries the "hidden"
		/// class, so this rule hides or shows the entire strip.
		/// </summary>
		private const string StyleHead =
			"\r\n\r\n\t.YYY table, tr, td {\r\n\t\t/* border: 1px solid #000000 !important; */\r\n\t}\r\n\r\n\t.hidden {\r\n\t\tvisibility: ";

		private const string StyleTail = """
;
		/* visibility: visible; */
		/* visibility: hidden!important; */
	}

	.position-message-box {
		background-color: transparent;
		height: 44px;
		font-size: 16px;
		padding-left: 10px;
		padding-top: 3px;
		/* margin-top: 10px !important; */
		border: none;
		border-radius: 12px;
		width: 100%;
	}

	.position-message-box-text {
		font-size: 16px;
		font-family: 'Montserrat';
		padding-left: 20px;
	}

	.position-message-box-close-icon {
		background-color: #E9E9F0!important;
		color: black;
		border: 1px solid transparent !important;
		font-size: 16px;
	}

	.position-notification-item {
		display: inline-flex;
		align-items: center;
		gap: 0px;
		margin-right: 16px;
	}

	.position-notification-label {
		font-family: 'Montserrat';
		font-size: 13px;
		color: black;
		white-space: nowrap;
		margin-left: -3px;
	}

	.reverse-rotation-icon {
		display: inline-flex;
		align-items: center;
		justify-content: center;
		width: 32px;
		height: 32px;
		margin-top: 0;
		margin-right: 6px;
		border-radius: 50%;
		background-color: #F2F2F8;   /* light grey disc, like the calibration icon */
	}

	.reverse-rotation-icon::before {
		content: "";
		width: 32px;
		height: 32px;
		-webkit-mask: url("images/CWRotationSilhouette.png") no-repeat center / contain;
		mask: url("images/CWRotationSilhouette.png") no-repeat center / contain;
	}

	.reverse-rotation-icon.off::before {
		background-color: #9d9d9d;
	}

	.reverse-rotation-icon.on::before {
		background-color: #00DC00;
	}

	.position-message-box .calibration-icon {
		display: inline-block;
		width: 32px;
		height: 32px;
		margin-top: 0;
		margin-right: 6px;
		background: no-repeat center / contain;
	}

	.position-message-box .calibration-icon.off {
		background-image: url("images/CalibrationOffNotification.png");
	}

	.position-message-box .calibration-icon.on {
		background-image: url("images/CalibrationOkNotification.png");
	}

	.position-message-box .calibration-icon.warning {
		background-image: url("images/CalibrationWarningNotification.png");
	}

	.position-message-box .calibration-icon.failed {
		background-image: url("images/CalibrationWarningNotification.png");
	}

	.bit-icon {
		display: inline-block;
		width: 32px;
		height: 32px;
		margin-top: 0;
		margin-right: 6px;
		background: no-repeat center / contain;
	}

	.bit-icon.on {
		background-image: url("images/BITOkNotification.png");
	}

	.bit-icon.error {
		background-image: url("images/BITErrorNotification.png");
	}

	.operational-mode-icon {
		display: inline-flex;
		align-items: center;
		justify-content: center;
		width: 32px;
		height: 32px;
		margin-top: 0;
		margin-right: 6px;
		border-radius: 50%;
		background-color: #F2F2F8;   /* light grey disc, like the CW Rotation icon */
		font-size: 18px;
	}

	.operational-mode-icon.off {
		color: #9d9d9d;
	}

	.operational-mode-icon.on {
		color: #00DC00;   /* active colour, matching CW Rotation "on" */
	}

	.multi-turn-icon {
		display: inline-flex;
		align-items: center;
		justify-content: center;
		width: 32px;
		height: 32px;
		margin-top: 0;
		margin-right: 6px;
		border-radius: 50%;
		background-color: #F2F2F8;   /* light grey disc, like the CW Rotation icon */
	}

	.multi-turn-icon::before {
		content: "";
		width: 18px;
		height: 18px;
		-webkit-mask: url("images/MultiTurn1.png") no-repeat center / contain;
		mask: url("images/MultiTurn1.png") no-repeat center / contain;
		background-color: #00DC00;   /* active colour, matching CW Rotation "on" */
	}

""";

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sequence numbers must stay constant per position for Blazor's diffing. Each
			// notification cell uses five numbers (sequence to sequence+4), so cells start six
			// apart at 4, 10, 16, 22 and 28, and the message cell starts at 34.
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "YYY hidden position-message-box");
			builder.OpenElement(2, "table");
			builder.OpenElement(3, "tr");

			AddNotificationCell(builder, 4,
				reverseRotationOn ? "CW Rotation: On" : "CW Rotation: Off",
				NotificationItem("reverse-rotation-icon " + (reverseRotationOn ? "on" : "off"), "CW Rotation"));

			AddNotificationCell(builder, 10,
				CalibrationTooltip,
				NotificationItem("calibration-icon " + CalibrationIconClass, "Calibration"));

			// The BIT, Operational Mode and counter cells are rendered only when their state
			// allows, so the set of icons can change between renders.
			if (bitState != BitStatus.Off)
			{
				AddNotificationCell(builder, 16,
					BitTooltip,
					NotificationItem("bit-icon " + BitIconClass, "BIT"));
			}

			if (nanoMicAvailable)
			{
				AddNotificationCell(builder, 22,
					operationalModeOn ? "Operational Mode: On" : "Operational Mode: Off",
					NotificationItem("operational-mode-icon " + (operationalModeOn ? "on" : "off"), "Operational Mode", "<i class=\"bi bi-broadcast\"></i>"));
			}

			if (multiTurnOn)
			{
				AddNotificationCell(builder, 28,
					ShaftCounterLabel,
					NotificationItem("multi-turn-icon", ShaftCounterLabel));
			}

			builder.OpenElement(34, "td");
			builder.AddAttribute(35, "style", "width: 93%;");
			builder.OpenElement(36, "div");
			builder.AddAttribute(37, "class", "position-message-box-text");
			builder.AddContent(38, MessageStr);
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(39, "style");
			builder.AddMarkupContent(40, StyleHead);
			// AddContent emits showHideStr as text between the two markup halves, completing the
			// visibility declaration.
			builder.AddContent(41, showHideStr);
			builder.AddMarkupContent(42, StyleTail);
			builder.CloseElement();
		}

		private static void AddNotificationCell(RenderTreeBuilder builder, int sequence, string tooltip, RenderFragment item)
		{
			builder.OpenElement(sequence, "td");
			builder.OpenComponent<SfTooltip>(sequence + 1);
			builder.AddComponentParameter(sequence + 2, "Content", tooltip);
			builder.AddComponentParameter(sequence + 3, "CssClass", TooltipCssClass);
			builder.AddComponentParameter(sequence + 4, "ChildContent", item);
			builder.CloseComponent();
			builder.CloseElement();
		}

		/// <summary>
		/// Returns a fragment with its own sequence numbering starting at 0. When iconMarkup is
		/// null the icon span is empty and its appearance comes only from the CSS class.
		/// </summary>
		private static RenderFragment NotificationItem(string iconClass, string label, string? iconMarkup = null) => content =>
		{
			content.OpenElement(0, "span");
			content.AddAttribute(1, "class", "position-notification-item");
			content.OpenElement(2, "span");
			content.AddAttribute(3, "class", iconClass);
			if (iconMarkup != null)
			{
				content.AddMarkupContent(4, iconMarkup);
			}
			content.CloseElement();
			content.OpenElement(5, "span");
			content.AddAttribute(6, "class", "position-notification-label");
			content.AddContent(7, label);
			content.CloseElement();
			content.CloseElement();
		};

		protected override async Task OnInitializedAsync()
		{
			// Makes the strip visible before the first render, so the CSS never starts with an
			// empty visibility value.
			ShowMessageBox();
			EventNotification.ShowPositionMessage += ShowPositionMessage;
			EventNotification.ClearPositionMessage += ClearPositionMessage;
			EventNotification.TurnOnReverseRotation += OnTurnOnReverseRotation;
			EventNotification.TurnOnCalibration += OnTurnOnCalibration;
			EventNotification.CalibrationFailed += OnCalibrationFailed;
			EventNotification.UserToggledReverseRotation += OnUserToggledReverseRotation;
			EventNotification.SignalAmplitudeOutOfRange += OnSignalAmplitudeOutOfRange;
			EventNotification.ShowPositionMultiTurnInformation += OnShowPositionMultiTurnInformation;
			// Calibration flags are copied from the shared AutoCalibrationState so a newly created
			// strip reflects calibration done before it existed; later changes arrive through the
			// events above.
			calibrationOn = AutoCalibrationState.IsCalibrationSucceeded;
			calibrationStale = AutoCalibrationState.IsCalibrationStale;
			calibrationFailed = AutoCalibrationState.IsCalibrationFailed;
			EventNotification.NewEncoderInformation += OnNewEncoderInformation;
			EventNotification.OperationalModeChanged += OnOperationalModeChanged;

			// Both loads return early when the encoder information is not yet known;
			// OnNewEncoderInformation calls them again once it arrives.
			await LoadBitStatus();
			await LoadNanoMicAvailable();
		}

		private async Task LoadNanoMicAvailable()
		{
			await FixClientId();
			if (string.IsNullOrWhiteSpace(ClientID) || !ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
			{
				return;
			}
			try
			{
				// Any failure of the availability call hides the Operational Mode icon rather than
				// surfacing an error.
				nanoMicAvailable = await OperationalModeClient.IsAvailableAsync(ClientID);
			}
			catch (Exception)
			{
				nanoMicAvailable = false;
			}
		}

		private async void OnOperationalModeChanged(object? sender, PairRecord<bool> value)
		{
			// Resolving ClientID first matters because the handler can fire before initialization
			// has filled it in.
			await FixClientId();
			if (value.Id == ClientID)
			{
				operationalModeOn = value.Data;
				await InvokeAsync(StateHasChanged);
			}
		}

		private async Task LoadBitStatus()
		{
			await FixClientId();
			if (bitStatusLoaded || string.IsNullOrWhiteSpace(ClientID))
			{
				return;
			}

			// The cached path skips both the retry loop and the delayed confirmation read.
			if (ManagerEvaluationOptions.IsEvaluationOptionsExist(ClientID))
			{
				// Already read by this session; reuse it.
				bitStatusLoaded = true;
				bitEnabled = ManagerEvaluationOptions.Dic[ClientID].BuiltInTestEnabled;
				StartBitErrorsPolling();
				return;
			}

			// Returns without setting bitStatusLoaded, so a later NewEncoderInformation event can
			// still perform the read.
			if (!ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
			{
				return;
			}

			// Marked loaded before the awaits so a second call arriving during the retries does
			// not start its own read loop.
			bitStatusLoaded = true;
			// At most five reads with a one-second pause between failures, giving up to four
			// pauses. If every read throws, bitEnabled stays false and the BIT cell stays hidden.
			for (int attempt = 1; attempt <= BitStatusReadAttempts; attempt++)
			{
				try
				{
					bitEnabled = await EvaluationOptionsClient.GetBuiltInTestAsync(ClientID);
					break;
				}
				catch (Exception)
				{
					bitEnabled = false;
				}
				if (attempt < BitStatusReadAttempts)
				{
					await Task.Delay(BitStatusRetryDelayMs);
				}
			}

			if (disposed)
			{
				return;
			}

			// Does nothing when the read produced false.
			StartBitErrorsPolling();

			// Re-read once after a delay in case a later read changed the value.
			bitStatusConfirmCts = new System.Threading.CancellationTokenSource();
			// The task is discarded rather than awaited, so initialization finishes without
			// waiting the five seconds.
			_ = ConfirmBitStatus(bitStatusConfirmCts.Token);
		}

		private async Task ConfirmBitStatus(System.Threading.CancellationToken token)
		{
			try
			{
				// Cancellation during the delay throws, and the outer catch ends the task
				// silently.
				await Task.Delay(BitStatusConfirmDelayMs, token);
				bool current;
				try
				{
					current = await EvaluationOptionsClient.GetBuiltInTestAsync(ClientID);
				}
				catch (Exception)
				{
					// A failed confirmation read keeps the value already shown.
					return;
				}
				if (token.IsCancellationRequested || current == bitEnabled)
				{
					return;
				}
				bitEnabled = current;
				if (bitEnabled)
				{
					StartBitErrorsPolling();
				}
				else
				{
					// Clearing bitErrors here keeps a stale error from reappearing if BIT is
					// enabled again later.
					StopBitErrorsPolling();
					bitErrors = false;
				}
				// Any exception from the awaited work is swallowed by the outer catch, because the
				// detached task has no caller to observe it.
				await InvokeAsync(StateHasChanged);
			}
			catch (Exception)
			{
			}
		}

		private void StartBitErrorsPolling()
		{
			// Refuses to start a second loop while one exists, and does not start at all while BIT
			// is disabled or the client is unknown.
			if (!bitEnabled || bitErrorsPollingCts != null || string.IsNullOrWhiteSpace(ClientID))
			{
				return;
			}
			bitErrorsPollingCts = new System.Threading.CancellationTokenSource();
			_ = PollBitErrors(bitErrorsPollingCts.Token);
		}

		private void StopBitErrorsPolling()
		{
			bitErrorsPollingCts?.Cancel();
			bitErrorsPollingCts?.Dispose();
			// Nulling the source lets a later StartBitErrorsPolling create a fresh loop.
			bitErrorsPollingCts = null;
		}

		/// <summary>
		/// Polls the error flags while BIT is enabled and updates the icon when they change.
		/// </summary>
		private async Task PollBitErrors(System.Threading.CancellationToken token)
		{
			using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(BitErrorsPollIntervalMs));
			try
			{
				// PeriodicTimer first completes after one full interval, so the first error-flag
				// read comes about one second after polling starts. Cancelling the token makes
				// this wait throw, ending the loop.
				while (await timer.WaitForNextTickAsync(token))
				{
					bool current;
					try
					{
						var errors = await EvaluationOptionsClient.GetErrorFlagsAsync(ClientID);
						// A null result or a Current value of 0 counts as no error; any nonzero
						// Current turns the BIT icon to error.
						current = errors != null && errors.Current != 0;
					}
					catch (Exception) when (!token.IsCancellationRequested)
					{
						// A failed read keeps the previous error state instead of flipping the
						// icon; the filter lets exceptions raised after cancellation escape the
						// loop.
						current = bitErrors;
					}

					// Re-renders only when the error state actually changes, not on every tick.
					if (current != bitErrors)
					{
						bitErrors = current;
						await InvokeAsync(StateHasChanged);
					}
				}
			}
			catch (OperationCanceledException) { }
		}

		private async void OnNewEncoderInformation(object? sender, EncoderInformationModel model)
		{
			// Compares against ClientID as it stands; the loaders then resolve it themselves
			// through FixClientId.
			if (model.Id == ClientID)
			{
				await LoadBitStatus();
				await LoadNanoMicAvailable();
				await InvokeAsync(StateHasChanged);
			}
		}
		private async Task FixClientId()
		{
			if (string.IsNullOrEmpty(this.ClientID))
			{
				// All handlers and loaders depend on this resolution before comparing event Ids
				// with ClientID.
				var session = await this.ClientIdentityProvider.GetAsync();
				this.ClientID = session.InstanceId;
			}
		}
		private async void OnTurnOnReverseRotation(object? sender, PairRecord<bool> value)
		{
			await FixClientId();
			if (value.Id == ClientID)
			{
				reverseRotationOn = value.Data;
				await InvokeAsync(StateHasChanged);
			}
		}
		private async void OnCalibrationFailed(object? sender, PairRecord<bool> value)
		{
			await FixClientId();
			if (value.Id == ClientID)
			{
				// Set regardless of value.Data; only a TurnOnCalibration event with Data true
				// clears it.
				calibrationFailed = true;
				await InvokeAsync(StateHasChanged);
			}
		}
		private async void OnTurnOnCalibration(object? sender, PairRecord<bool> value)
		{
			await FixClientId();
			if (value.Id == ClientID)
			{
				calibrationOn = value.Data;
				if (value.Data)
				{
					calibrationFailed = false;
				}
				// Staleness survives only while calibration stays on. For example, with the shared
				// flag stale and Data false, calibrationStale becomes false and the icon shows
				// "off" with "Calibration: NA".
				calibrationStale = AutoCalibrationState.IsCalibrationStale && value.Data;
				if (value.Data)
				{
					amplitudeOutOfRange = false;
				}
				await InvokeAsync(StateHasChanged);
			}
		}
		private async void OnShowPositionMultiTurnInformation(object? sender, PairRecord<bool> value)
		{
			await FixClientId();
			if (value.Id == ClientID)
			{
				multiTurnOn = value.Data;
				await InvokeAsync(StateHasChanged);
			}
		}

		// Sticky; only cleared by a successful calibration.
		private async void OnSignalAmplitudeOutOfRange(object? sender, PairRecord<bool> value)
		{
			await FixClientId();
			// Ignores false values and repeats, re-rendering only on the first transition to out
			// of range.
			if (value.Id == ClientID && value.Data && !amplitudeOutOfRange)
			{
				amplitudeOutOfRange = true;
				await InvokeAsync(StateHasChanged);
			}
		}

		private async void OnUserToggledReverseRotation(object? sender, PairRecord<bool> value)
		{
			await FixClientId();
			if (value.Id == ClientID)
			{
				calibrationStale = true;
				// Also written to the shared AutoCalibrationState so other components, and strips
				// created later, see the calibration as outdated. The rotation icon itself changes
				// only through OnTurnOnReverseRotation.
				AutoCalibrationState.IsCalibrationStale = true;
				await InvokeAsync(StateHasChanged);
			}
		}
		private void HideMessageBox()
		{
			showHideStr = hideMsgBoxStr;
		}
		private void ShowMessageBox()
		{
			showHideStr = showMsgBoxStr;
		}
		private async void ShowPositionMessage(object? sender, PairRecord<string> value)
		{
			if (value.Id == ClientID)
			{
				// A null message is shown as empty text, and showing a message also makes a hidden
				// strip visible again.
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
				// Hides the whole strip, icons included, until the next ShowPositionMessage.
				HideMessageBox();
				await InvokeAsync(StateHasChanged);
			}
		}
		/// <summary>
		/// Blazor disposes components through IDisposable, so this explicit implementation is the
		/// one that runs at teardown. It detaches every handler attached in OnInitializedAsync and
		/// cancels both the poll loop and the pending confirmation read.
		/// </summary>
		void IDisposable.Dispose()
		{
			EventNotification.ShowPositionMessage -= ShowPositionMessage;
			EventNotification.ClearPositionMessage -= ClearPositionMessage;
			EventNotification.TurnOnReverseRotation -= OnTurnOnReverseRotation;
			EventNotification.TurnOnCalibration -= OnTurnOnCalibration;
			EventNotification.CalibrationFailed -= OnCalibrationFailed;
			EventNotification.UserToggledReverseRotation -= OnUserToggledReverseRotation;
			EventNotification.SignalAmplitudeOutOfRange -= OnSignalAmplitudeOutOfRange;
			EventNotification.ShowPositionMultiTurnInformation -= OnShowPositionMultiTurnInformation;
			EventNotification.NewEncoderInformation -= OnNewEncoderInformation;
			EventNotification.OperationalModeChanged -= OnOperationalModeChanged;
			disposed = true;
			StopBitErrorsPolling();
			bitStatusConfirmCts?.Cancel();
			bitStatusConfirmCts?.Dispose();
			bitStatusConfirmCts = null;
		}
		public void Dispose()
		{
		}

		private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
		{
			public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
		}
	}
}
