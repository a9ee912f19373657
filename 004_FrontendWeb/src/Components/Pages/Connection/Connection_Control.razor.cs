/*
 * Drives the sensor connection card. On first render it loads the saved configuration and resolves
 * a per-session clientId. It then either restores a connection already recorded for that id, or
 * lists devices from NCPClient, adding an emulated port when emulation is enabled and no real
 * device is present. The Connect and Last Session buttons both end in one of two shared paths. The
 * success path marks the session connected, fetches encoder details, saves the port and serial
 * number and then requests the Position view; the failure path clears the selection and rebuilds
 * the port list. Per-client state lives in injected manager dictionaries keyed by clientId, and
 * the button label doubles as the connect/disconnect state.
 */
using System.Linq.Expressions;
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
using Syncfusion.Blazor.MultiColumnComboBox;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.Connection
{
	[InteractiveServerRenderMode]
	public class Connection_Control : ComponentBase
	{
		[Inject]
		private TabTitleState TabTitleState { get; set; }
		[Inject]
		private AutoCalibrationState AutoCalibrationState { get; set; }
		[Inject]
		private IJSRuntime JS { get; set; }

		[Parameter]
		public EventCallback<ValueSelectEventArgs<PortInfo>> PortSelected { get; set; }

		/// <summary>
		/// Name of the chosen NCPTYPE as produced by NCPUtilities.GetNcpName. It is stored in the
		/// client's connection record on success and parsed back with NCPUtilities.GetNcpType when
		/// the new connection is announced.
		/// </summary>
		private string ncpSelectValue { get; set; } = "";
		/// <summary>
		/// Two-way bound to the port combo box; an empty string means nothing is selected. The same
		/// value is passed to ConnectAsync and saved as the last used port.
		/// </summary>
		private string portSelectValue { get; set; } = "";
		private bool disabledButtonConnection { get; set; } = false;
		private bool disabledButtonLastConnection { get; set; } = false;
		/// <summary>
		/// Starts true so the combo box stays locked until InitGUI finds at least one port; it is
		/// locked again once a connection succeeds.
		/// </summary>
		private bool portDisabled { get; set; } = true;
		/// <summary>
		/// The label is also the state flag tested by OnButtonConnection: only "Connect" and
		/// "Disconnect" are ever assigned, and any other text would send a click down the
		/// disconnect branch.
		/// </summary>
		private string connectionButtonStr { get; set; } = "Connect";
		
		/// <summary>
		/// Bound to the dialog's Visible parameter; set when no port is found, and cleared by
		/// InitGUI or by either dialog button.
		/// </summary>
		private bool showMessageDlg { get; set; } = false;

		private string connectionDialgTitle { get; set; } = "";
		private string connectionDialgContent { get; set; } = "";

		private string panelModeBackgroundColor1 { get; set; } = "";
		private string panelProtocolBackgroundColor1 { get; set; } = "";
		private string panelPortBackgroundColor1 { get; set; } = "";
		private string paneConnectionButtonBackgroundColor1 { get; set; } = "";
		private string dialogBackgroundColor { get; set; } = "";

		/// <summary>
		/// Key into the per-client dictionaries of ManagerConnectionInformation and
		/// ManagerEncoderInformation; it stays empty until OnInitializedAsync resolves it.
		/// </summary>
		private string clientId { get; set; } = "";
		/// <summary>
		/// Replaced by ConfigService.LoadAsync on initialisation. EmulationMode is read by InitGUI,
		/// Port by Last Session, and Port and LastEncoderSN are written back by SaveLastConfig.
		/// </summary>
		private AppConfig config = new AppConfig();


		[Inject]
		private ManagerWatchDog ManagerWatchDog { get; set; }

		[Inject]
		private EncoderInformationModel EncoderInformationModel { get; set; }

		[Inject]
		private ManagerEncoderInformation ManagerEncoderInformation { get; set; }

		[Inject]
		private ManagerConnectionInformation ManagerConnectionInformation { get; set; }
		
		[Inject]
		private ClientIdentityProvider ClientIdentityProvider { get; set; }

		[Inject]
		private ConfigService ConfigService { get; set; }

		[Inject]
		private EventNotification EventNotification { get; set; } = default!;

        [Inject]
        private ConnectionInfo ConnectionInfo { get; set; } = default!;

        [Inject]
        private CommunicationClient CommunicationClient { get; set; } = default!;
		
		[Inject]
		private SfDialogService DialogService { get; set; } = default!;

		[Inject]
		private UIState UIState { get; set; } = default!;

		[Inject]
		private ToastNotification ToastNotification { get; set; }

		[Inject]
		private EncoderInfoClient EncoderInfoClient { get; set; }

		[Inject]
		private NCPClient NCPClient { get; set; }

		[Inject]
		private UIApparence UIApparence { get; set; }

		[Inject]
		private NavigationManager NavigationManager { get; set; } = default!;

		/// <summary>
		/// Data source of the port combo box; GetPortsList clears and refills it on every InitGUI
		/// call.
		/// </summary>
		private List<PortInfo> portInfoList { get; set; } = new();
		/// <summary>
		/// Port name used for the emulated device. GetNcpType maps exactly this name to the
		/// emulation type, and InitGUI adds it to the list only when emulation is on and no real
		/// device was listed.
		/// </summary>
		private const string EMULATION_QUADRO_PORT = "COM100";

		/// <summary>
		/// One row of the port combo box: Port serves as both value and displayed text, and Type
		/// holds the reported device type or a label for the emulated entry.
		/// </summary>
		public class PortInfo
		{
			public string Port { get; set; } = "";
			public string Type { get; set; } = "";
		}

		/// <summary>
		/// Render mode attribute whose Mode always reports interactive server rendering.
		/// </summary>
		private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
		{
			public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
		}

		/// <summary>
		/// Builds the card by hand. Sequence numbers are fixed literals so the renderer can match
		/// elements between renders. The style block is regenerated on each render, so colours
		/// taken from UIApparence follow its current values.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<TabTitle>(0);
			builder.CloseComponent();

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "connect-card-body");

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "connect-card-form");
			builder.AddMarkupContent(5, "<div class=\"connect-card-title\">Connect</div>");

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "connect-card-field");
			builder.OpenComponent<SfMultiColumnComboBox<string, PortInfo>>(8);
			builder.AddComponentParameter(9, "CssClass", "rounded-5");
			builder.AddComponentParameter(10, "DataSource", (IEnumerable<PortInfo>)portInfoList);
			builder.AddComponentParameter(11, "PopupHeight", "200px");
			builder.AddComponentParameter(12, "PopupWidth", "300px");
			builder.AddComponentParameter(13, "ValueField", "Port");
			builder.AddComponentParameter(14, "TextField", "Port");
			builder.AddComponentParameter(15, "Placeholder", "Port");
			builder.AddComponentParameter(16, "Disabled", portDisabled);
			// The select event's arguments are ignored; any pick in the list enables the Connect
			// button.
			builder.AddComponentParameter(17, "OnValueSelect", EventCallback.Factory.Create<ValueSelectEventArgs<PortInfo>>(this, () => OnPortValueSelectHandler(true)));
			builder.AddComponentParameter(18, "Value", portSelectValue);
			// ValueChanged together with ValueExpression gives two-way binding, so portSelectValue
			// always holds the combo box's current value.
			builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => portSelectValue = value));
			builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => portSelectValue));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenElement(21, "div");
			builder.AddAttribute(22, "class", "connect-card-buttons");

			builder.OpenComponent<SfButton>(23);
			builder.AddComponentParameter(24, "CssClass", "btn rounded-5 dallerel-secondary-button connection-button");
			builder.AddComponentParameter(25, "role", "button");
			// Last Session connects to the port saved in the configuration and ignores the combo
			// box selection.
			builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonLastConnection));
			builder.AddComponentParameter(27, "Disabled", disabledButtonLastConnection);
			builder.AddAttribute(28, "ChildContent", (RenderFragment)(content => content.AddContent(29, "Last Session")));
			builder.CloseComponent();

			builder.OpenComponent<SfButton>(30);
			builder.AddComponentParameter(31, "CssClass", "btn btn-primary rounded-5 dallerel-primary-button connection-button");
			builder.AddComponentParameter(32, "role", "button");
			builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonConnection));
			builder.AddComponentParameter(34, "Disabled", disabledButtonConnection);
			// The button text is read from connectionButtonStr at render time, so changing that
			// field and re-rendering switches between Connect and Disconnect.
			builder.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddContent(36, connectionButtonStr)));
			builder.CloseComponent();

			builder.CloseElement();
			builder.CloseElement();

			builder.AddMarkupContent(37, "<div class=\"connect-card-image\"><img src=\"images/AttachTheSensor.svg\" alt=\"Attach the sensor set to the USB port\">" +
				"<div class=\"connect-card-image-caption\">Attach the sensor set to the USB port</div></div>");
			builder.CloseElement();

			builder.OpenComponent<SfDialog>(38);
			builder.AddComponentParameter(39, "ID", "connectionMessageDlg");
			builder.AddComponentParameter(40, "Width", "26vw");
			builder.AddComponentParameter(41, "IsModal", true);
			builder.AddComponentParameter(42, "ZIndex", 10000d);
			builder.AddComponentParameter(43, "CssClass", "rounded-3");
			builder.AddComponentParameter(44, "AllowDragging", true);
			builder.AddComponentParameter(45, "ShowCloseIcon", false);
			// With no close icon and Escape disabled, the dialog's own Retry and Close buttons are
			// the intended way to dismiss it.
			builder.AddComponentParameter(46, "CloseOnEscape", false);
			builder.AddComponentParameter(47, "Visible", showMessageDlg);
			// Keeps showMessageDlg in step when the dialog changes its own visibility.
			builder.AddComponentParameter(48, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => showMessageDlg = value));
			builder.AddAttribute(49, "ChildContent", (RenderFragment)(dialog =>
			{
				dialog.OpenComponent<DialogTemplates>(50);
				dialog.AddAttribute(51, "Header", (RenderFragment)(header =>
				{
					header.OpenElement(52, "span");
					header.AddAttribute(53, "class", "connection-dialog-header");
					header.AddMarkupContent(54, "<svg class=\"connection-dialog-error-icon\" viewBox=\"0 0 24 24\" aria-hidden=\"true\"><circle cx=\"12\" cy=\"12\" r=\"11\" fill=\"#d32f2f\"></circle>" +
						"<path d=\"M8 8 L16 16 M16 8 L8 16\" stroke=\"#fff\" stroke-width=\"2.5\" stroke-linecap=\"round\"></path></svg>");
					header.OpenElement(55, "span");
					header.AddAttribute(56, "class", "connection-dialog-title");
					header.AddContent(57, connectionDialgTitle);
					header.CloseElement();
					header.CloseElement();
				}));
				dialog.AddAttribute(58, "Content", (RenderFragment)(body =>
				{
					body.OpenElement(59, "p");
					body.AddAttribute(60, "style", "font-weight:normal; margin-top: 2vh; margin-left: 1vw; line-height: 1.4;");
					body.AddContent(61, connectionDialgContent);
					body.CloseElement();
				}));
				dialog.CloseComponent();

				dialog.OpenComponent<DialogButtons>(62);
				dialog.AddAttribute(63, "ChildContent", (RenderFragment)(buttons =>
				{
					buttons.OpenComponent<DialogButton>(64);
					buttons.AddComponentParameter(65, "Content", "Retry");
					buttons.AddComponentParameter(66, "IsPrimary", true);
					buttons.AddComponentParameter(67, "CssClass", "rounded-5");
					buttons.AddComponentParameter(68, "role", "button");
					// Retry re-lists ports through MessageDlgRetryButtonClick.
					buttons.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MessageDlgRetryButtonClick));
					buttons.CloseComponent();

					buttons.OpenComponent<DialogButton>(70);
					buttons.AddComponentParameter(71, "Content", "Close");
					buttons.AddComponentParameter(72, "IsPrimary", false);
					buttons.AddComponentParameter(73, "CssClass", "rounded-5");
					// Close either exits the application or leaves the page idle, depending on
					// whether a port was ever found for this client.
					buttons.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MessageDlgCloseButtonClick));
					buttons.CloseComponent();
				}));
				dialog.CloseComponent();

				dialog.OpenComponent<DialogAnimationSettings>(75);
				dialog.AddComponentParameter(76, "Effect", DialogEffect.Zoom);
				dialog.CloseComponent();
			}));
			builder.CloseComponent();

			builder.OpenElement(77, "style");
			// The CSS text is split around AddContent calls so that colour values from UIApparence
			// are inserted into the rules at render time.
			builder.AddMarkupContent(78, @"
	.connect-card-body {
		display: flex;
		gap: 1vw;
		align-items: stretch;
		width: 100%;
		height: 100%;
		min-height: 0;
		padding: 1vh 1vw;
	}

	.connect-card-form {
		flex: 0 0 auto;
	}

	.connect-card-image {
		flex: 0 1 auto;
	}

	.connect-card-form {
		display: flex;
		flex-direction: column;
		gap: 1.4vh;
		min-height: 0;
		padding-top: 2vh;
	}

	.connect-card-title {
		font-size: 1.25rem;
		font-weight: 700;
		color: #1a1a1a;
		margin-bottom: 0.5vh;
	}

	.connect-card-field {
		max-width: 18vw;
	}

	.connect-card-buttons {
		display: flex;
		gap: 0.8vw;
		margin-top: 1.5vh;
	}

	.connect-card-image {
		display: flex;
		flex-direction: column;
		align-items: center;
		justify-content: flex-start;
		gap: 1vh;
		margin-top: 3vh;
		min-height: 0;
		min-width: 0;
		overflow: hidden;
	}

		.connect-card-image img {
			max-width: 100%;
			max-height: 100%;
			object-fit: contain;
			min-height: 0;
			display: block;
		}

	.connect-card-image-caption {
		font-size: 0.85rem;
		color: #4a4a4a;
		text-align: center;
	}

	.connection-button {
		min-width: 6.5vw;
		font-weight: 400 !important;
	}

	.connection-button.dallerel-primary-button:not(:disabled):not(.e-disabled) {
		background-color: ");
			builder.AddContent(79, UIApparence.DallerelButton_BackgroundColor);
			builder.AddMarkupContent(80, @" !important;
		border-color: ");
			builder.AddContent(81, UIApparence.DallerelButton_BackgroundColor);
			builder.AddMarkupContent(82, @" !important;
	}

	.connection-button.dallerel-primary-button:not(:disabled):not(.e-disabled):hover {
		background-color: ");
			builder.AddContent(83, UIApparence.DallerelButton_HoverBackgroundColor);
			builder.AddMarkupContent(84, @";
		color: ");
			builder.AddContent(85, UIApparence.DallerelButton_HoverForgroundColor);
			builder.AddMarkupContent(86, @";
	}

	.connection-button.dallerel-secondary-button:hover {
		background-color: #E9E9F0 !important;
		color: #171833 !important;
	}

	.connection-button.e-btn:disabled,
	.connection-button.e-btn.e-disabled,
	.connection-button.e-css.e-btn:disabled,
	.connection-button.e-css.e-btn.e-disabled {
		background-color: #ffffff !important;
		border-color: #E1E1E6 !important;
		color: #000000 !important;
	}

	#connectionMessageDlg {
		background-color: ");
			builder.AddContent(87, UIApparence.MessageDlg_Error_BackgroundColor);
			builder.AddMarkupContent(88, @";
	}

	#connectionMessageDlg .e-dlg-content {
		background-color: ");
			builder.AddContent(89, UIApparence.MessageDlg_Error_BackgroundColor);
			builder.AddMarkupContent(90, @";
	}

	.e-input-group-icon.e-multicolumn-list-icon.e-ddl-disable-icon	{
		border-radius: 25px!important;
	}

	.connect-card-field .e-input-group.e-control-wrapper {
		border: 1px solid #b0b0b0 !important;
		border-radius: 8px !important;
		box-shadow: none !important;
	}

	.connect-card-field .e-input-group.e-control-wrapper::before,
	.connect-card-field .e-input-group.e-control-wrapper::after {
		display: none !important;
		background: transparent !important;
	}

	.connect-card-field .e-input-group.e-control-wrapper:not(.e-disabled):hover,
	.connect-card-field .e-input-group.e-control-wrapper.e-input-focus,
	.connect-card-field .e-input-group.e-control-wrapper:focus-within {
		border-color: #1a1a1a !important;
		box-shadow: none !important;
	}

	.connection-dialog-header {
		display: inline-flex;
		align-items: center;
		gap: 0.5rem;
	}

	.connection-dialog-error-icon {
		width: 1.4rem;
		height: 1.4rem;
		flex: 0 0 auto;
	}

	.connection-dialog-title {
		font-weight: 600;
	}

	#connectionMessageDlg .e-footer-content .e-btn.e-primary {
		background-color: #000 !important;
		border-color: #000 !important;
		color: #fff !important;
	}

	#connectionMessageDlg .e-footer-content .e-btn.e-primary:hover,
	#connectionMessageDlg .e-footer-content .e-btn.e-primary:focus {
		background-color: #000 !important;
		border-color: #000 !important;
		color: #fff !important;
	}

	.e-popup.rounded-4,
	.e-popup.rounded-5 {
		border-radius: 12px !important;
		overflow: hidden !important;
	}

	.e-popup.rounded-4 .e-list-parent,
	.e-popup.rounded-4 .e-content,
	.e-popup.rounded-5 .e-list-parent,
	.e-popup.rounded-5 .e-content,
	.e-popup.rounded-5 .e-grid,
	.e-popup.rounded-5 .e-grid .e-gridheader,
	.e-popup.rounded-5 .e-grid .e-gridcontent {
		border-radius: 12px !important;
	}
");
			builder.CloseElement();
		}

		protected override async Task OnInitializedAsync()
		{
			// The configuration must be loaded before InitGUI runs, because InitGUI reads
			// EmulationMode.
			await LoadConfig();
			
			// The id is resolved before any manager lookup, since every per-client record is keyed
			// by it.
			clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;

			portDisabled = true;
			if (ManagerConnectionInformation.IsConnectionInformationExist(clientId))
			{
				// If the encoder has been connected !
				if (ManagerConnectionInformation.Dic[clientId].ConnectionStatus == STATUS.StatusOk)
				{
					// Restoring an existing connection: the client is marked as having found a
					// port, so closing a later error dialog does not request Exit.
					ManagerConnectionInformation.MarkPortFound(clientId);
					portDisabled = true;
					if (ManagerConnectionInformation.Dic[clientId].Portstr != null)
					{
						portSelectValue = ManagerConnectionInformation.Dic[clientId].Portstr;
						// Only the saved port is put in the list and no device listing is
						// requested, so the locked combo box simply shows the connected port.
						portInfoList.Add(new PortInfo() { Port = portSelectValue, Type = "" });
					}

					if (ManagerConnectionInformation.Dic[clientId].NCPstr != null)
						ncpSelectValue = ManagerConnectionInformation.Dic[clientId].NCPstr;

					disabledButtonLastConnection = true;
					connectionButtonStr = "Disconnect";
					disabledButtonConnection = false;
					ConnectionInfo.Step = ConnectionStep.Connected;
					// The page opens in the connected state, with Last Session disabled and the
					// main button offering Disconnect.
					await InvokeAsync(StateHasChanged);
				}
				else
				{
					// A record exists but is not connected, so the page lists ports and may
					// auto-connect to emulation.
					await InitGUI(true);
				}
			}
			else
			{
				Console.WriteLine("Client ID: " + clientId);
				// An empty dictionary means no client is registered with the manager, so every
				// segment is disconnected before the first record is added.
				if (ManagerConnectionInformation.Dic.Count == 0)
				{
					// Cleanup segments in case of the previous web session ended unexpectedly
					await NCPClient.DisconnectAllAsync();
				}
				// Add new client connection information
				ManagerConnectionInformation.AddConnectionInformation(clientId, new ConnectionInformationModel());

				// A first visit allows auto-connecting when only the emulated port is available.
				await InitGUI(true);
			}
		}

		/// <summary>
		/// Rebuilds the port list and sets the page state from it. For example, with EmulationMode
		/// 1 and no real devices, the list gets the emulated entry, numberOfPorts becomes 1, and
		/// that entry is preselected; if autoConnectEmulation is true, the connection starts at
		/// once. With exactly one real device it is preselected. With two or more, Connect stays
		/// disabled until the user picks one.
		/// </summary>
		private async Task InitGUI(bool autoConnectEmulation = false)
		{
			int numberOfPorts = await GetPortsList();
			// Captures the real device count before the emulated entry is added, so the later
			// checks still see zero when only emulation is available.
			int numberOfEncoders = numberOfPorts;

			if (config.EmulationMode == 1 &&
				numberOfEncoders == 0)
			{
				portInfoList.Add(new PortInfo() { Port = EMULATION_QUADRO_PORT, Type = "Quadro Emulation" });
				numberOfPorts += 1;
				// Same clear, pause and set sequence as the connection paths, so the warning
				// replaces any open message instead of being merged with it.
				ToastNotification.ToastMsg = null;
				await Task.Delay(100);
				ToastNotification.ToastMsg = GetToastData("EmulationModeOnly");
			}

			// No real devices and emulation off: the error dialog is shown, and Close will then
			// request Exit because MarkPortFound was not called.
			if (numberOfPorts == 0) // NO PORT FOUND
			{
				connectionDialgTitle = "Error";
				connectionDialgContent = "No port was found. Please check your connection.";

				showMessageDlg = true;
				
				ConnectionInfo.Step = ConnectionStep.PortSelecting;
			}
			else
			{
				ManagerConnectionInformation.MarkPortFound(clientId);

				showMessageDlg = false;
				portDisabled = false;
				// Connect starts disabled and is enabled below only for the emulated or
				// single-device cases, or later by a selection in the combo box.
				disabledButtonConnection = true;
				ConnectionInfo.Step = ConnectionStep.PortSelecting;

				if (config.EmulationMode == 1)
				{
					UIState.CurrentState = UIStateEnums.EmulationMode;
				}

				if (config.EmulationMode == 1 &&
					numberOfEncoders == 0)
				{
					portSelectValue = EMULATION_QUADRO_PORT;
					disabledButtonConnection = false;

					// When auto-connecting, the method returns right after OnButtonConnection,
					// because that path renders itself and may already have left this page.
					if (autoConnectEmulation == true)
					{
						await InvokeAsync(StateHasChanged);
						await OnButtonConnection();
						return;
					}
				}
				else if (numberOfEncoders == 1)
				{
					// With exactly one device there is nothing to choose, so that port is
					// preselected and Connect is enabled.
					portSelectValue = portInfoList[0].Port;
					disabledButtonConnection = false;
				}
			}

			await InvokeAsync(StateHasChanged);
		}

		private async Task LoadConfig()
		{
			config = await ConfigService.LoadAsync();
		}

		/// <summary>
		/// Exact string comparison: only the emulated port name maps to the emulation type, and
		/// every other value, including an empty string, maps to the serial port type.
		/// </summary>
		private NCPTYPE GetNcpType(string port)
		{
			if (port == EMULATION_QUADRO_PORT)
				return NCPTYPE.Emulation_Quadro_NCP;

			return NCPTYPE.TELTANOR_NCP;
		}

		/// <summary>
		/// Replaces the list contents with the devices reported for this client and returns their
		/// count; an empty reply leaves the list empty and returns 0. Any exception from
		/// GetDevicesListAsync reaches the caller.
		/// </summary>
		private async Task<int> GetPortsList()
		{
			List<DeviceInfoModel> deviceInfoModel = await NCPClient.GetDevicesListAsync(clientId);

			portInfoList = new List<PortInfo>();
			foreach (DeviceInfoModel device in deviceInfoModel)
			{
				portInfoList.Add(new PortInfo() { Port = device.Port, Type = device.DeviceType });
			}
			return portInfoList.Count;
		}

		private void MessageDlgCloseButtonClick()
		{
			// No port was found, so hide connection message dialge and shutdown application
			if (ManagerConnectionInformation.HasPortBeenFound(clientId) == false)
			{
				showMessageDlg = false;
				EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = clientId, Data = "Exit" });
			}
			else
			{
				// When a port was found earlier, closing the dialog leaves both buttons disabled
				// and resets the step to None until the page is initialised again.
				disabledButtonConnection = true;
				disabledButtonLastConnection = true;
				ConnectionInfo.Step = ConnectionStep.None;

				showMessageDlg = false;
			}
		}

		/// <summary>
		/// Re-enables Last Session and re-lists ports; autoConnectEmulation stays false, so an
		/// emulated port is preselected but not connected automatically.
		/// </summary>
		private async Task MessageDlgRetryButtonClick()
		{
			disabledButtonLastConnection = false;

			await InitGUI();
		}

		/// <summary>
		/// Declared async void because it is wrapped as a plain action by the select callback; the
		/// caller does not await it and the flag argument is unused.
		/// </summary>
		private async void OnPortValueSelectHandler(bool args)
		{
			// The box has been selected !
			disabledButtonConnection = false;
			await InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Besides building the message, it closes every toast that is currently open. An
		/// unrecognised type returns a ToastData with default values. Timeouts are 5000 ms, except
		/// 3000 ms for the emulation warning.
		/// </summary>
		private ToastData GetToastData(string type)
		{
			// Clear old Toast after page changes
			ToastNotification.ClearAllOpenedToast(true);

			ToastData retData = new ToastData();
			if (type == "ConnectionSuccess")
			{
				retData.Content = "Connected Successfully";
				retData.TimeOut = 5000;
				retData.CssClass = "e-toast-success";
				retData.Icon = "e-success toast-icons";
			}
			else if (type == "DisconnectionSuccess")
			{
				retData.Content = "Disconnection Successful";
				retData.TimeOut = 5000;
				retData.CssClass = "e-toast-success";
				retData.Icon = "e-success toast-icons";
			}
			else if (type == "ConnectionFailed")
			{
				retData.Content = "Connection was Failed !";
				retData.TimeOut = 5000;
				retData.CssClass = "e-toast-danger";
				retData.Icon = "e-error toast-icons";
			}
			else if (type == "PortNotSelected")
			{
				retData.Content = "Port Not Selected !";
				retData.TimeOut = 5000;
				retData.CssClass = "e-toast-danger";
				retData.Icon = "e-error toast-icons";
			}
			else if (type == "EmulationModeOnly")
			{
				retData.Content = "Only Emulation Mode available !";
				retData.TimeOut = 3000;
				retData.CssClass = "e-toast-warning";
				retData.Icon = "e-warning toast-icons";
			}
			
			return retData;
		}

		private async Task OnButtonLastConnection()
		{
			// The saved port replaces the current selection, so a failed attempt here also clears
			// whatever the user had picked.
			portSelectValue = config.Port;

			if (String.IsNullOrEmpty(portSelectValue))
			{
				ToastNotification.ToastMsg = GetToastData("PortNotSelected");
				return;
			}

			ncpSelectValue = NCPUtilities.GetNcpName(GetNcpType(portSelectValue));

			CommunicationModel communicationModel = null!;

			bool result;
			try
			{
				var setResult = await NCPClient.SetNcpAsync(clientId, GetNcpType(portSelectValue));
				ConnectionInfo.Step = ConnectionStep.Connecting;

				await InvokeAsync(StateHasChanged);

				result = await NCPClient.ConnectAsync(clientId, portSelectValue);
				if (result)
					communicationModel = await CommunicationClient.GetCommunicationInfoAsync(clientId);
			}
			catch (HttpRequestException)
			{
				result = false;
			}

			// Success needs both a true connect result and established communication. On this path
			// the emulated port is checked for established communication too, unlike in
			// TryingConnectToEncoder.
			if (result && communicationModel?.CommunicationEstablished == true) // There was encoder on the port
			{
				await ConnectionWasSuccessfull();
			}
			else
			{
				// The final render is skipped because ConnectionWasFailed renders itself after
				// rebuilding the list.
				await ConnectionWasFailed();
				return;
			}

			await InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Fetches fresh information from EncoderInfoClient when no record exists or the stored
		/// record has a Family. A stored record whose Family is null is passed on as it stands.
		/// Either way, the result is announced through EventNotification.
		/// </summary>
		private async Task GetEncoderInformation()
		{
			EncoderInformationModel deviceInfoModel;
			if (ManagerEncoderInformation.IsEncoderInformationExist(clientId))
			{
				if (ManagerEncoderInformation.Dic[clientId].Family != null)
				{
					deviceInfoModel = await EncoderInfoClient.GetEncoderInfoAsync(clientId);

					ManagerEncoderInformation.AddEncoderInformation(clientId, deviceInfoModel);
				}
				else
				{
					deviceInfoModel = ManagerEncoderInformation.Dic[clientId];
				}
			}
			else
			{
				deviceInfoModel = await EncoderInfoClient.GetEncoderInfoAsync(clientId);
				ManagerEncoderInformation.AddEncoderInformation(clientId, deviceInfoModel);
			}

			EventNotification.NotifyOn_NewEncoderInformation(deviceInfoModel);
		}

		/// <summary>
		/// Shared success path for both buttons. The controls switch to the connected state first,
		/// so the page shows the connection even if a later step throws.
		/// </summary>
		private async Task ConnectionWasSuccessfull()
		{
			// Close old message if it is open
			ToastNotification.ToastMsg = null;

			await Task.Delay(100);

			ToastNotification.ToastMsg = GetToastData("ConnectionSuccess");

			// Connect stays enabled so it can act as Disconnect, while Last Session and the port
			// box are locked.
			disabledButtonConnection = false;
			disabledButtonLastConnection = true;
			portDisabled = true;
			connectionButtonStr = "Disconnect";
			ConnectionInfo.Step = ConnectionStep.Connected;

			// Exceptions from fetching, saving and announcing are discarded, so the render and the
			// switch to Position still happen. Encoder information is fetched before saving so
			// SaveLastConfig can read its serial number.
			try
			{
				await GetEncoderInformation();

				await SaveLastConfig();

				// Stores the connection details so a later visit with the same clientId takes the
				// restore path in OnInitializedAsync.
				if (ManagerConnectionInformation.IsConnectionInformationExist(clientId))
				{
					ManagerConnectionInformation.Dic[clientId].ConnectionStatus = STATUS.StatusOk;
					ManagerConnectionInformation.Dic[clientId].NCPstr = ncpSelectValue;
					ManagerConnectionInformation.Dic[clientId].Portstr = portSelectValue;
				}

				EventNotification.NotifyOn_NewConnectionEstablished(new PairRecord<NCPTYPE>() { Id = clientId, Data = NCPUtilities.GetNcpType(ncpSelectValue) });
			}
            catch
            {

            }

            await InvokeAsync(StateHasChanged);

			// The one-second pause leaves the success toast visible on this page before the
			// Position view is requested.
			await Task.Delay(1000);

			EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = clientId, Data = "Position" });
		}

		/// <summary>
		/// Shared failure path: it shows an error toast, clears the selection and rebuilds the page
		/// from a fresh device list.
		/// </summary>
		private async Task ConnectionWasFailed()
		{
			// Close old message if it is open
			ToastNotification.ToastMsg = null;

			await Task.Delay(100);

			ToastNotification.ToastMsg = GetToastData("ConnectionFailed");

			ncpSelectValue = "";
			portSelectValue = "";

			disabledButtonConnection = false;
			disabledButtonLastConnection = false;

			// InitGUI is called with false so that a failed emulated connection is not retried
			// automatically; it may preselect a single port again.
			await InitGUI(false);

			// The label returns to Connect so the next click attempts a connection rather than a
			// disconnect.
			connectionButtonStr = "Connect";

			await InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Selects the given type, then connects. The emulated type counts as connected as soon as
		/// ConnectAsync returns true, while a serial port also needs CommunicationEstablished.
		/// ncpSelectValue is set only on success.
		/// </summary>
		private async Task<bool> TryingConnectToEncoder(NCPTYPE nCPTYPE, string port)
		{
			var setResult = await NCPClient.SetNcpAsync(clientId, nCPTYPE);
			var connect = await NCPClient.ConnectAsync(clientId, port);
			if (connect)
			{
				if (nCPTYPE == NCPTYPE.Emulation_Quadro_NCP)
				{
					ncpSelectValue = NCPUtilities.GetNcpName(nCPTYPE);
					return true;
				}

				CommunicationModel communicationModel = await CommunicationClient.GetCommunicationInfoAsync(clientId);
				if (communicationModel.CommunicationEstablished)
				{
					ncpSelectValue = NCPUtilities.GetNcpName(nCPTYPE);
					return true;
				}
				return false;
			}
			else
				return false;
		}

		/// <summary>
		/// The button label selects the branch: "Connect" starts a connection to the selected port,
		/// and anything else disconnects.
		/// </summary>
		private async Task OnButtonConnection()
		{
			if (connectionButtonStr == "Connect")
			{
				// A null or empty selection only shows a toast; no connection is attempted.
				if (portSelectValue == null || portSelectValue == "")
				{
					ToastNotification.ToastMsg = GetToastData("PortNotSelected");
					return;
				}
				// The Connecting step is rendered before the calls to the device service, so the
				// page shows progress while it waits.
				ConnectionInfo.Step = ConnectionStep.Connecting;

				await InvokeAsync(StateHasChanged);

				bool retVal;
				try
				{
					retVal = await TryingConnectToEncoder(GetNcpType(portSelectValue), portSelectValue);
				}
				catch (HttpRequestException)
				{
					retVal = false;
				}
				if (retVal)
				{
					await ConnectionWasSuccessfull();
				}
				else
				{
					await ConnectionWasFailed();
				}
			}
			else
			{
				// Disconnect order: the buttons are reset, the device service disconnects, the
				// stored encoder values are reset, and subscribers are told the connection closed
				// before the port list is rebuilt.
				disabledButtonLastConnection = false;
				connectionButtonStr = "Connect";

				await NCPClient.DisconnectAsync(clientId);

				ToastNotification.ToastMsg = GetToastData("DisconnectionSuccess");
				ManagerEncoderInformation.ResetEncoderInformationModelValues(clientId);
				EventNotification.NotifyOn_ConnectionClosed(new PairRecord<string>() { Id = clientId, Data = "Disconnect" });

				ncpSelectValue = "";
				portSelectValue = "";

				// The list is rebuilt without auto-connect, so disconnecting from the emulated
				// port leaves it preselected instead of reconnecting.
				await InitGUI(false);

				await InvokeAsync(StateHasChanged);
			}
		}

		/// <summary>
		/// Saves the connected port and the encoder serial number, which is empty when no encoder
		/// record exists or its SerialNumber is null. It then clears the three calibration result
		/// flags and sends a calibration notification with false.
		/// </summary>
		private async Task SaveLastConfig()
		{
			config.Port = portSelectValue;
			config.LastEncoderSN = ManagerEncoderInformation.IsEncoderInformationExist(clientId) ? ManagerEncoderInformation.Dic[clientId].SerialNumber ?? "" : "";
			await ConfigService.SaveAsync(config);
			AutoCalibrationState.IsCalibrationSucceeded = false;
			AutoCalibrationState.IsCalibrationStale = false;
			AutoCalibrationState.IsCalibrationFailed = false;
			EventNotification.NotifyOn_TurnOnCalibration(new PairRecord<bool>() { Id = clientId, Data = false });
		}
	}
}
