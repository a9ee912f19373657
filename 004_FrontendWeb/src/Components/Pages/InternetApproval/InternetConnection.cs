/*
 * Runs a page that asks whether the app may go online, stores the answer as a number in the shared
 * AppConfig, and then hands navigation to the rest of the app through EventNotification.
 * OnInitializedAsync loads the client identity and the config, and the stored number decides two
 * things: whether the page is drawn as a full-screen welcome or embedded, and which radio button
 * starts selected. The radio buttons write into selectedInternetApproval. That field enables
 * Confirm, and OnButtonOK maps it back to a number, saves it and broadcasts the change. Every
 * notification carries clientId so that listeners can act on this client only.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Shared.Records;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.InternetApproval
{
	///<summary>
	/// A screen asking the user whether the app may connect to the Internet:
	/// a radio-button list plus Confirm (disabled while the choice is undefined)
	/// that SAVES the chosen mode (0/1/2) and the client navigates on. Shown as the
	/// welcoming page when the mode is still undefined (-1) at launch; otherwise
	/// it is a normal page (home-button section).
	///</summary>
	[Route("/internet-connection")]
	[InteractiveServerRenderMode]
	public class InternetConnection : ComponentBase, IDisposable
	{
		/// <summary>
		/// Services come from dependency injection and are set before OnInitializedAsync runs, so
		/// they can be used there and in every later handler.
		/// </summary>
		[Inject] private IJSRuntime JSRuntime { get; set; }
		[Inject] private ConfigService ConfigService { get; set; }
		[Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; }
		[Inject] private Frontend.Web.Data.EventNotification EventNotification { get; set; }
		[Inject] private Frontend.Web.Data.ConnectionInfo ConnectionInfo { get; set; }
		[Inject] private Frontend.Web.Data.ToastNotification ToastNotification { get; set; }
		[Inject] private Frontend.Web.Clients.NCPClient NCPClient { get; set; }
		[Inject] private Frontend.Web.Data.UIApparence UIApparence { get; set; }
		[Inject] private NavigationManager NavigationManager { get; set; }

		/// <summary>
		/// True while the internet choice is still undefined: the page greets the
		/// user and then forwards to the app. False when the choice is already set.
		/// </summary>
		private bool ShowAsWelcome { get; set; } = true;

		/// <summary>
		/// Holds "Allow", "Once", "Offline" or "" for no choice. The empty string disables Confirm
		/// and makes OnButtonOK return without saving.
		/// </summary>
		private string selectedInternetApproval = "";
		/// <summary>
		/// Filled from the client identity's InstanceId in OnInitializedAsync. It is the Id in
		/// every PairRecord sent from this page, including the one sent from Dispose.
		/// </summary>
		private string clientId                 = "";
		/// <summary>
		/// A default instance until OnInitializedAsync replaces it with the loaded config.
		/// OnButtonOK changes and saves this same instance, so every other setting it holds is
		/// saved back unchanged.
		/// </summary>
		AppConfig      config                   = new();
		/// <summary>
		/// Set to true before the first await in OnButtonOK and never reset. A second click while
		/// the save is still pending therefore returns early, and the choice is saved at most once
		/// for each page instance.
		/// </summary>
		private bool   transitioned = false;

		/* Style for this page. */
		private const string PageStyle = """


	.internet-approval-page {
		position: fixed;
		inset: 0;
		padding: 0.1vh 2.5vw;
		background-color: #262262;
		color: white;
		font-family: 'Montserrat';
		display: flex;
		align-items: center;
		justify-content: center;
		z-index: 1;
		overflow: hidden;
		box-sizing: border-box;
		pointer-events: auto;
	}

	.internet-approval-page-standard {
		background-color: #F2F2F8;
		/* When embedded as a sub page, flow inside the container instead of
		   overlaying the whole viewport (which hides the container title). */
		position: relative;
		inset: auto;
		z-index: auto;
		height: 100%;
		width: 100%;
	}

	.internet-approval-page,
	.internet-approval-page * {
		font-family: 'Montserrat';
	}

	.internet-approval-page-inner {
		flex: 0 1 1400px;
		max-width: 1400px;
		height: 100%;
		display: grid;
		grid-template-rows: auto minmax(0, 1.6fr) minmax(0, 1fr);
		gap: 4.5vh;
		min-height: 0;
		box-sizing: border-box;
	}

	.internet-approval-page-header {
		display: flex;
		flex-direction: column;
		align-items: center;
		justify-content: center;
		gap: 3vh;
		margin-top: 8vh;
	}

	.internet-approval-page-logo {
		position: absolute;
		top: 2vw;
		left: 1vw;
		width: 13vw;
		max-width: 240px;
		height: 9vh;
		object-fit: contain;
	}

	.internet-approval-welcome-title {
		text-align: center;
		font-size: 28px;
		font-weight: 700;
		color: #ffffff;
		margin: 0;
		line-height: 1.2;
	}

	.internet-approval-top-row {
		display: flex;
		justify-content: center;
		align-items: stretch;
		gap: 2vw;
		min-height: 0;
		height: 100%;
	}

	.internet-approval-card-connect {
		flex: 0 0 auto;
	}

	.internet-approval-card-stepper {
		flex: 0 0 auto;
		width: 18vw;
	}

	.internet-approval-bottom-row {
		display: grid;
		grid-template-columns: 1fr 1fr 1fr;
		gap: 2vw;
		align-items: stretch;
		min-height: 0;
		height: 100%;
	}

	.internet-approval-card {
		background-color: white;
		color: #1a1a1a;
		border-radius: 12px;
		box-shadow: 0 4px 12px rgba(0, 0, 0, 0.25);
		padding: 1.5vh 1vw;
		display: flex;
		flex-direction: column;
		height: 100%;
		min-height: 0;
		min-width: 0;
		overflow: hidden;
		box-sizing: border-box;
	}

	.internet-approval-card-connect {
		min-height: 0;
	}

	.internet-approval-card-stepper {
		min-height: 0;
		justify-content: center;
		align-items: stretch;
	}

	.internet-approval-card-placeholder {
		align-items: center;
		justify-content: center;
		padding: 1.5vh 1vw;
	}

	.internet-approval-placeholder-x {
		height: 80%;
		aspect-ratio: 1 / 1;
		max-width: 80%;
		border: 1px solid #b0b0b0;
		position: relative;
	}

		.internet-approval-placeholder-x::before,
		.internet-approval-placeholder-x::after {
			content: "";
			position: absolute;
			top: 50%;
			left: 0;
			width: 100%;
			height: 1px;
			background-color: #b0b0b0;
		}

		.internet-approval-placeholder-x::before {
			transform: rotate(45deg);
		}

		.internet-approval-placeholder-x::after {
			transform: rotate(-45deg);
		}

	.internet-approval-card-tools {
		align-items: center;
		justify-content: center;
	}

	.internet-approval-card-tools-label {
		font-size: 1.3rem;
		font-weight: 500;
		color: #1a1a1a;
	}

	.internet-approval-role-card {
		display: flex;
		flex-direction: row;
		align-items: stretch;
		background-color: white;
		color: #1a1a1a;
		border-radius: 18px;
		box-shadow: 0 8px 24px rgba(0, 0, 0, 0.25);
		overflow: hidden;
		width: min(820px, 80vw);
		max-width: 100%;
		min-height: 0;
	}

	.internet-approval-role-card-image {
		flex: 0 0 38%;
		background-color: #f3f3f3;
		display: flex;
		align-items: center;
		justify-content: center;
		overflow: hidden;
	}

		.internet-approval-role-card-image img {
			width: 100%;
			height: 100%;
			object-fit: cover;
			display: block;
		}

	.internet-approval-role-card-content {
		flex: 1 1 auto;
		display: flex;
		flex-direction: column;
		justify-content: flex-start;
		padding: 2vh 2vw;
		gap: 1.4vh;
		min-width: 0;
	}

	.internet-approval-role-card-title {
		font-size: 1.4rem;
		font-weight: 700;
		color: #1a1a1a;
		margin: 0 0 0.4vh 0;
	}

	.internet-approval-role-row {
		display: flex;
		align-items: center;
		gap: 0.9vw;
		padding: 1vh 1vw;
		border-radius: 999px;
		cursor: pointer;
		transition: background-color 0.15s ease;
		user-select: none;
	}

		.internet-approval-role-row:hover {
			background-color: #f5f5f7;
		}

	.internet-approval-role-row-selected {
		background-color: #e9e9ef;
	}

	.internet-approval-role-icon {
		flex: 0 0 auto;
		width: 36px;
		height: 36px;
		border-radius: 999px;
		background-color: #f1f1f4;
		color: #4a4a55;
		display: flex;
		align-items: center;
		justify-content: center;
	}

		.internet-approval-role-icon svg {
			width: 22px;
			height: 22px;
		}

	.internet-approval-role-text {
		display: flex;
		flex-direction: column;
		min-width: 0;
	}

	.internet-approval-role-name {
		font-size: 1rem;
		font-weight: 600;
		color: #1a1a1a;
		line-height: 1.2;
	}

	.internet-approval-role-description {
		font-size: 0.85rem;
		color: #6a6a75;
		line-height: 1.2;
	}

	.internet-approval-text {
		font-size: 1rem;
		color: #1a1a1a;
		line-height: 1.4;
		margin: 0;
	}

	.internet-approval-radio-list {
		display: flex;
		flex-direction: column;
		gap: 8px;
		margin-top: 0.6vh;
	}

		.internet-approval-radio-list .e-radio + label,
		.internet-approval-radio-list .e-radio + label .e-label {
			font-family: 'Montserrat';
			font-size: 14px;
		}

		.internet-approval-radio-list .e-radio:checked + label::before,
		.internet-approval-radio-list .e-radio:checked:focus + label::before,
		.internet-approval-radio-list .e-radio:checked:hover + label::before {
			border-color: #3f3f3f;
			background-color: #ffffff;
		}

		.internet-approval-radio-list .e-radio:checked + label::after,
		.internet-approval-radio-list .e-radio:checked:focus + label::after,
		.internet-approval-radio-list .e-radio:checked:hover + label::after {
			background-color: #3f3f3f;
			color: #3f3f3f;
		}

		.internet-approval-radio-list .e-radio + label .e-ripple-element {
			background-color: #3f3f3f;
		}

	.internet-approval-buttons {
		display: flex;
		justify-content: flex-end;
		margin-top: auto;
	}

	.internet-approval-ok-button.e-btn {
		min-width: 110px;
		height: 34px;
		font-family: 'Montserrat';
		font-size: 16px;
		font-weight: 600;
		color: #ffffff;
""";

		/// <summary>
		/// PageStyle, ButtonStyle and DisabledButtonStyle are fragments of one stylesheet, split
		/// where BuildRenderTree inserts colours from UIApparence. PageStyle ends inside the
		/// Confirm button rule, and the inserted "background-color: X; border: 1px solid X" is
		/// closed by the leading ";" here. This fragment then ends by opening the hover/focus rule.
		/// </summary>
		private const string ButtonStyle = """
;
		border-radius: 999px;
		display: inline-flex;
		align-items: center;
		justify-content: center;
		cursor: pointer;
		transition: background-color 0.15s ease, opacity 0.15s ease;
	}

		.internet-approval-ok-button.e-btn:hover:not([disabled]),
		.internet-approval-ok-button.e-btn:focus:not([disabled]) {
""";

		/// <summary>
		/// The leading ";" ends the inserted hover colour declaration, and the "}" closes the
		/// hover/focus rule. After that comes the grey styling for the disabled Confirm button.
		/// </summary>
		private const string DisabledButtonStyle = """
;
		}

		.internet-approval-ok-button.e-btn[disabled],
		.internet-approval-ok-button.e-btn.e-disabled {
			background-color: #efefef;
			border-color: #d5d5d5;
			color: #9a9a9a;
			cursor: not-allowed;
			opacity: 1;
		}


""";

		/// <summary>
		/// Builds the page by hand with fixed sequence numbers. The radio buttons get blocks
		/// starting at 20, 30 and 40 because each one uses its start number plus up to six more, so
		/// the blocks never overlap. Re-rendering after a radio change or after initialisation
		/// reads ShowAsWelcome and selectedInternetApproval again.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<TabTitle>(0);
			builder.CloseComponent();

			builder.OpenElement(1, "div");
			// In welcome mode the base class covers the whole viewport on a dark background. The
			// extra standard class makes the page flow inside its container with a light
			// background.
			builder.AddAttribute(2, "class", "internet-approval-page " + (ShowAsWelcome ? "" : "internet-approval-page-standard"));
			if (ShowAsWelcome)
			{
				builder.AddMarkupContent(3, "<img class=\"internet-approval-page-logo\" src=\"images/DallerelLogoWelcome.png\" alt=\"Dallerel\">");
			}

			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "internet-approval-page-inner");

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "internet-approval-page-header");
			if (ShowAsWelcome)
			{
				builder.AddMarkupContent(8, "<h1 class=\"internet-approval-welcome-title\">Welcome to Dallerel Encoder Studio \u2122</h1>");
			}
			builder.CloseElement();

			builder.OpenElement(9, "div");
			builder.AddAttribute(10, "class", "internet-approval-top-row");

			builder.OpenElement(11, "div");
			builder.AddAttribute(12, "class", "internet-approval-role-card");
			builder.AddMarkupContent(13, "<div class=\"internet-approval-role-card-image\"><img src=\"images/Industry.jfif\" alt></div>");

			builder.OpenElement(14, "div");
			builder.AddAttribute(15, "class", "internet-approval-role-card-content");
			builder.AddMarkupContent(16, "<h2 class=\"internet-approval-role-card-title\">Allow Internet Access?</h2>");
			builder.AddMarkupContent(17, "<p class=\"internet-approval-text\">\n\t\t\t\t\t\tThis app runs offline by default. To fetch the latest data, it needs to connect to an external source updates.example.\n\t\t\t\t\t</p>");

			builder.OpenElement(18, "div");
			builder.AddAttribute(19, "class", "internet-approval-radio-list");
			// The values passed here are the same strings that OnInitializedAsync produces and
			// OnButtonOK switches on, so all three places must use the same spelling.
			AddRadioButton(builder, 20, "Always Allow", "Allow");
			AddRadioButton(builder, 30, "Connect Once", "Once");
			AddRadioButton(builder, 40, "Stay Offline", "Offline");
			builder.CloseElement();

			builder.OpenElement(50, "div");
			builder.AddAttribute(51, "class", "internet-approval-buttons");
			builder.OpenComponent<SfButton>(52);
			builder.AddComponentParameter(53, "CssClass", "internet-approval-ok-button");
			// Recomputed on every render, so the button becomes enabled as soon as CheckedChanged
			// sets a value.
			builder.AddComponentParameter(54, "Disabled", string.IsNullOrEmpty(selectedInternetApproval));
			// The handler is created against this component, so after OnButtonOK finishes the
			// component is asked to re-render.
			builder.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonOK));
			builder.AddComponentParameter(56, "ChildContent", (RenderFragment)(content =>
			{
				content.AddMarkupContent(57, "\n\t\t\t\t\t\t\tConfirm\n\t\t\t\t\t\t");
			}));
			builder.CloseComponent();
			builder.CloseElement();

			// Closes, in order, the card content, the role card, the top row, the inner grid and
			// the outer page div. The radio list and button row were already closed above.
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			// The style element joins the fixed fragments with the configured button colours.
			// Example: PageStyle, then "background-color: C; border: 1px solid C", then
			// ButtonStyle, then the three hover colours, then DisabledButtonStyle.
			builder.OpenElement(60, "style");
			builder.AddMarkupContent(61, PageStyle);
			builder.AddMarkupContent(62, "\t\tbackground-color: ");
			builder.AddContent(63, UIApparence.DallerelButton_BackgroundColor);
			builder.AddMarkupContent(64, ";\n\t\tborder: 1px solid ");
			builder.AddContent(65, UIApparence.DallerelButton_BackgroundColor);
			builder.AddMarkupContent(66, ButtonStyle);
			builder.AddMarkupContent(67, "\t\t\tbackground-color: ");
			builder.AddContent(68, UIApparence.DallerelButton_HoverBackgroundColor);
			builder.AddMarkupContent(69, ";\n\t\t\tborder-color: ");
			builder.AddContent(70, UIApparence.DallerelButton_HoverBorderColor);
			builder.AddMarkupContent(71, ";\n\t\t\tcolor: ");
			builder.AddContent(72, UIApparence.DallerelButton_HoverForgroundColor);
			builder.AddMarkupContent(73, DisabledButtonStyle);
			builder.CloseElement();
		}

		/// <summary>
		/// Adds one SfRadioButton that uses sequence numbers sequence to sequence+6. All buttons
		/// share the Name "internet-approval", so they form a single group. Each one is checked
		/// when selectedInternetApproval equals its value.
		/// </summary>
		private void AddRadioButton(RenderTreeBuilder builder, int sequence, string label, string value)
		{
			builder.OpenComponent<SfRadioButton<string>>(sequence);
			builder.AddComponentParameter(sequence + 1, "Name", "internet-approval");
			builder.AddComponentParameter(sequence + 2, "Label", label);
			builder.AddComponentParameter(sequence + 3, "Value", value);
			builder.AddComponentParameter(sequence + 4, "Checked", selectedInternetApproval);
			// The callback is bound to this component, so writing the new value also triggers a
			// re-render, and that re-render enables Confirm.
			builder.AddComponentParameter(sequence + 5, "CheckedChanged",
				EventCallback.Factory.Create<string>(this, newValue => selectedInternetApproval = newValue));
			builder.AddComponentParameter(sequence + 6, "CheckedExpression",
				(Expression<Func<string>>)(() => selectedInternetApproval));
			builder.CloseComponent();
		}

		/// <summary>
		/// Reads the client identity first because clientId is needed for the home-button
		/// notification at the end. Then it loads the config that decides which mode the page is
		/// shown in.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			//
			// Get what user sees
			//
			var context = (await ClientIdentityProvider.GetAsync());
			clientId = context.InstanceId;
			config                                 = await ConfigService.LoadAsync(); ;


			//
			// If the settings is still undefined we are in the welcoming state. Otherwise
			// we must show the current settings value.
			//
			if (config.ForceOfflineInternetConnection == -1)
			{
				ShowAsWelcome = true;
			}
			else
			{
				ShowAsWelcome = false;

				// The number-to-choice mapping is 0 to Allow, 1 to Offline and 2 to Once. Example:
				// a stored 2 preselects "Connect Once". Any other value except -1 shows the
				// standard page with nothing selected, so Confirm stays disabled until the user
				// picks an option.
				selectedInternetApproval
					= config.ForceOfflineInternetConnection switch
					{
						0 => "Allow",
						1 => "Offline",
						2 => "Once",
						_ => "",
					};
				}

			//
			// Show the home button when entered as a normal page.
			//
			if (!ShowAsWelcome)
			{
				// Only the standard page asks for the home button. Dispose sends the matching hide
				// request whichever mode was shown.
				EventNotification.NotifyOn_ShowHomeButton
					(new PairRecord<string>    { Id = clientId, Data="InternetConnection" });
			}
		}

		/// <summary>
		/// Saves the selection, broadcasts it, and then asks the app to switch pages. The page
		/// switch is also requested on the early-return path, so a second click sends the user
		/// onward again without saving again.
		/// </summary>
		private async Task OnButtonOK()
		{

			//
			// Save the Choice
			//
			if(transitioned || string.IsNullOrEmpty(selectedInternetApproval))
			{
				return;
			}
			else
			{
				transitioned = true;

				//
				// Mind the index mapping
				//
				switch (selectedInternetApproval)
				{
					// The inverse of the mapping in OnInitializedAsync. "Once" is 2 and "Offline"
					// is 1, not in the order the buttons appear, so both places must change
					// together.
					case "Allow":    config.ForceOfflineInternetConnection = 0; break;
					case "Once":     config.ForceOfflineInternetConnection = 2; break;
					case "Offline":  config.ForceOfflineInternetConnection = 1; break;
				}

				// Listeners are notified only after SaveAsync completes. If SaveAsync throws, no
				// notification is sent, no page switch is requested, and transitioned stays true.
				await ConfigService.SaveAsync(config);

				// Tell listeners that the connection mode changed
				EventNotification.NotifyOn_InternetConnectionChanged(new PairRecord<int> { Id = clientId, Data = config.ForceOfflineInternetConnection });
			}


			// Go on to the start page when welcoming, otherwise back to "Position"
			if (ShowAsWelcome)
			{
				// On first run the start page comes from StartupProfile. Navigation is requested
				// by sending a menu-item event rather than by calling NavigationManager.
				var startPage = await StartupProfile.GetStartupTargetAsync(JSRuntime, ConfigService, EventNotification, clientId);

				EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string> { Id = clientId, Data = startPage });
			}
			else
			{
				// When the page is opened as a normal settings page, a confirmed choice always
				// returns the user to the "Position" menu item.
				EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string> { Id = clientId, Data = "Position" });
			}
		}

		/// <summary>
		/// The explicit interface implementation runs when the component is disposed through
		/// IDisposable. It hides the home button for this client.
		/// </summary>
		void IDisposable.Dispose()
		{
			EventNotification.NotifyOn_HideHomeButton
				(new PairRecord<string> { Id = clientId, Data = "InternetConnection" });
		}

		/// <summary>
		/// The public Dispose is a separate, empty method. It runs only when Dispose is called
		/// through the class type, not through IDisposable.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// A render-mode attribute whose Mode is InteractiveServer. Components marked with it
		/// render interactively on the server, so event handlers such as OnButtonOK and
		/// CheckedChanged are live.
		/// </summary>
		private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
		{
			public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
		}
	}
}
