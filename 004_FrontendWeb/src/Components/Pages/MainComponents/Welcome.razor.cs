/*
 * Shows a full-screen welcome overlay and hides it when the user clicks Start, when a ten-second
 * countdown runs out, or at once if the stored settings say not to show it. On initialization the
 * component reads DisableAutoStart from ConfigService, and only when the value is not 1 or 2 does
 * it start a one-second timer whose ticks count secondsRemaining down. The Start click and the
 * final tick both lead to TransitionToConnection, which sets the transitioned flag, stops the
 * timer, hides the overlay and invokes OnComplete. The checkbox writes DisableAutoStart back
 * immediately, so it changes what the next load shows, not the current screen.
 */
using System.Timers;
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.MainComponents;

[RenderModeInteractiveServer]
public class Welcome : ComponentBase, IDisposable
{
	/// <summary>
	/// Matches the 10s duration of the progress-fill animation in WelcomeStyles: 10 ticks of 1000
	/// ms each, so the fill reaches 100% about when the last tick fires.
	/// </summary>
	private const int CountdownStartSeconds = 10;

	/// <summary>
	/// Fixed header with logo, title and product image, added as raw markup so it is not escaped;
	/// it has no dynamic parts.
	/// </summary>
	private const string HeaderMarkup =
		"<div class=\"welcome-page-inner\"><div class=\"welcome-page-header\">" +
		"<img class=\"welcome-page-logo\" src=\"images/DallerelLogoWelcome.png\" alt=\"Dallerel\">\n\t\t\t\t" +
		"<h1 class=\"welcome-page-title\">Welcome to Dallerel Encoder Studio ™</h1>\n\t\t\t" +
		"<img class=\"welcome-page-products\" src=\"images/Welcome2.png\" alt=\"Dallerel products\"></div></div>\n\n\t";

	/// <summary>
	/// Emitted after the overlay on every render, even when the overlay is hidden. The
	/// auto-countdown class is what attaches the progress-fill animation to the button's ::before
	/// layer; without that class the fill stays at 0% width.
	/// </summary>
	private const string WelcomeStyles =
		"<style>\n\n" +
		"\t.welcome-page {\n\t\tposition: fixed;\n\t\tinset: 0;\n\t\tpadding: 0.1vh 2.5vw;\n\t\tbackground-color: #262262;\n\t\tcolor: white;\n\t\tfont-family: 'Montserrat';\n\t\tdisplay: flex;\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t\tz-index: 1;\n\t\toverflow: hidden;\n\t\tbox-sizing: border-box;\n\t\tpointer-events: auto;\n\t}\n\n" +
		"\t.welcome-page,\n\t.welcome-page * {\n\t\tfont-family: 'Montserrat';\n\t}\n\n" +
		"\t.welcome-page-inner {\n\t\tflex: 0 1 1400px;\n\t\tmax-width: 1400px;\n\t\theight: 100%;\n\t\tdisplay: grid;\n\t\tgrid-template-rows: auto minmax(0, 1.6fr) minmax(0, 1fr);\n\t\tgap: 4.5vh;\n\t\tmin-height: 0;\n\t\tbox-sizing: border-box;\n\t}\n\n" +
		"\t.welcome-page-header {\n\t\tdisplay: flex;\n\t\tflex-direction: column;\n\t\talign-items: center;\n\t\tjustify-content: center;\n\t\tgap: 3vh;\n\t\tmargin-top: 8vh;\n\t}\n\n" +
		"\t.welcome-page-logo {\n\t\tposition: absolute;\n\t\ttop: 2vw;\n\t\tleft: 5vw;\n\t\twidth: 13vw;\n\t\tmax-width: 240px;\n\t\theight: 9vh;\n\t\tobject-fit: contain;\n\t}\n\n" +
		"\t.welcome-page-title {\n\t\ttext-align: center;\n\t\tfont-size: 28px;\n\t\tfont-weight: 700;\n\t\tcolor: #ffffff;\n\t\tmargin: 0;\n\t\tline-height: 1.2;\n\t}\n\n" +
		"\t.welcome-page-products {\n\t\tmax-width: 75vw;\n\t\tmax-height: 55vh;\n\t\twidth: auto;\n\t\theight: auto;\n\t\tobject-fit: contain;\n\t}\n\n" +
		"\t.welcome-top-row {\n\t\tdisplay: flex;\n\t\tjustify-content: center;\n\t\talign-items: stretch;\n\t\tgap: 2vw;\n\t\tmin-height: 0;\n\t\theight: 100%;\n\t}\n\n" +
		"\t.welcome-card-connect {\n\t\tflex: 0 0 auto;\n\t}\n\n" +
		"\t.welcome-card-stepper {\n\t\tflex: 0 0 auto;\n\t\twidth: 18vw;\n\t}\n\n" +
		"\t.welcome-card {\n\t\tbackground-color: white;\n\t\tcolor: #1a1a1a;\n\t\tborder-radius: 12px;\n\t\tbox-shadow: 0 4px 12px rgba(0, 0, 0, 0.25);\n\t\tpadding: 1.5vh 1vw;\n\t\tdisplay: flex;\n\t\tflex-direction: column;\n\t\theight: 100%;\n\t\tmin-height: 0;\n\t\tmin-width: 0;\n\t\toverflow: hidden;\n\t\tbox-sizing: border-box;\n\t}\n\n" +
		"\t.welcome-card-connect {\n\t\tmin-height: 0;\n\t}\n\n" +
		"\t.welcome-card-stepper {\n\t\tmin-height: 0;\n\t\tjustify-content: center;\n\t\talign-items: stretch;\n\t}\n\n" +
		"\t.welcome-version {\n\t\tposition: absolute;\n\t\tbottom: 4vh;\n\t\tleft: 3vw;\n\t\tfont-size: 0.9rem;\n\t\tfont-weight: 500;\n\t\tcolor: rgba(255, 255, 255, 0.75);\n\t\tletter-spacing: 0.02em;\n\t}\n\n" +
		"\t.welcome-start-button.e-btn,\n\t.welcome-start-button.e-css.e-btn {\n\t\tposition: absolute;\n\t\tbottom: 22vh;\n\t\tleft: 50%;\n\t\ttransform: translateX(-50%);\n\t\tmin-width: 12rem;\n\t\theight: 2.4rem;\n\t\tpadding: 0;\n\t\tbackground-color: #ffffff;\n\t\tcolor: #262262;\n\t\tborder: none;\n\t\tborder-radius: 999px;\n\t\tfont-weight: 600;\n\t\tfont-size: 1rem;\n\t\tfont-family: 'Montserrat';\n\t\tbox-shadow: 0 4px 10px rgba(0, 0, 0, 0.3);\n\t\toverflow: hidden;\n\t\tisolation: isolate;\n\t\ttext-align: center;\n\t}\n\n" +
		"\t\t.welcome-start-button.e-btn::before,\n\t\t.welcome-start-button.e-css.e-btn::before {\n\t\t\tcontent: '';\n\t\t\tposition: absolute;\n\t\t\tleft: 0;\n\t\t\ttop: 0;\n\t\t\tbottom: 0;\n\t\t\twidth: 0%;\n\t\t\tbackground-color: #D7DF23;\n\t\t\tz-index: 0;\n\t\t}\n\n" +
		"\t\t.welcome-start-button.auto-countdown.e-btn::before,\n\t\t.welcome-start-button.auto-countdown.e-css.e-btn::before {\n\t\t\tanimation: progress-fill 10s linear forwards;\n\t\t}\n\n" +
		"\t\t@keyframes progress-fill {\n\t\t\tfrom { width: 0%; }\n\t\t\tto { width: 100%; }\n\t\t}\n\n" +
		"\t\t.welcome-dont-show {\n\t\t\tposition: absolute;\n\t\t\tbottom: 16vh;\n\t\t\tleft: 50%;\n\t\t\ttransform: translateX(-50%);\n\t\t\tdisplay: inline-flex;\n\t\t\talign-items: center;\n\t\t\tgap: 8px;\n\t\t\tcolor: rgba(255, 255, 255, 0.85);\n\t\t\tfont-size: 0.95rem;\n\t\t\tfont-family: 'Montserrat';\n\t\t\tcursor: pointer;\n\t\t\tuser-select: none;\n\t\t}\n\n" +
		"\t\t.welcome-dont-show input[type=\"checkbox\"] {\n\t\t\twidth: 16px;\n\t\t\theight: 16px;\n\t\t\taccent-color: #D7DF23;\n\t\t\tcursor: pointer;\n\t\t}\n\n" +
		"\t\t.welcome-start-button.e-btn .welcome-start-label,\n\t\t.welcome-start-button.e-css.e-btn .welcome-start-label {\n\t\t\tposition: relative;\n\t\t\tz-index: 1;\n\t\t\tdisplay: inline-block;\n\t\t\tcolor: #262262;\n\t\t\tfont-size: 1.2rem;\n\t\t}\n\n" +
		"\t\t.welcome-start-button.e-btn:hover,\n\t\t.welcome-start-button.e-css.e-btn:hover {\n\t\t\tbackground-color: #f5f5f5;\n\t\t\tcolor: #262262;\n\t\t}\n\n" +
		"</style>";

	/// <summary>
	/// Invoked at most once, after the overlay has been hidden; if no handler is bound, the overlay
	/// is still hidden but nothing else is notified.
	/// </summary>
	[Parameter]
	public EventCallback OnComplete { get; set; }

	// ── Services ────────────────────────────────────────────────────────

	[Inject] private ConfigService ConfigService { get; set; }
	[Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; }
	[Inject] private EventNotification EventNotification { get; set; }
	[Inject] private ConnectionInfo ConnectionInfo { get; set; }
	[Inject] private ToastNotification ToastNotification { get; set; }
	[Inject] private NCPClient NCPClient { get; set; }
	[Inject] private UIApparence UIApparence { get; set; }
	[Inject] private NavigationManager NavigationManager { get; set; }

	// ── Render state ────────────────────────────────────────────────────

	private int secondsRemaining = CountdownStartSeconds;
	private string StartButtonText => "Start";
	private string clientId = "";
	/// <summary>
	/// Created only on the countdown path, so it stays null for DisableAutoStart 1 or 2; Dispose
	/// and TransitionToConnection both allow for null.
	/// </summary>
	private System.Timers.Timer? countdownTimer;
	/// <summary>
	/// Lets TransitionToConnection run its body only once, even when a click and the final tick
	/// both arrive.
	/// </summary>
	private bool transitioned;
	/// <summary>
	/// True only for DisableAutoStart 1; it decides whether the button gets the auto-countdown
	/// class.
	/// </summary>
	private bool autoStartDisabled;

	// True once the welcome UI is hidden — Start button clicked, countdown
	// elapsed, or display turned off via the "do not show again" checkbox
	// (saved as AppConfig.DisableAutoStart = 2).
	private bool hideWelcomeUI;

	// Local checkbox state. Saved to AppConfig as soon as it is toggled.
	private bool doNotShowAgain;

	// ── Rendering ───────────────────────────────────────────────────────

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// TabTitle renders in every state, outside the hidden-overlay check.
		builder.OpenComponent<TabTitle>(0);
		builder.CloseComponent();

		// Sequence numbers 1 to 24 appear only inside this branch, so once the overlay is hidden
		// only 0 and 25 remain and the diff removes the whole overlay subtree.
		if (!hideWelcomeUI)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "welcome-page");
			builder.AddMarkupContent(3, HeaderMarkup);

			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "welcome-version");
			builder.AddContent(6, "Version ");
			builder.AddContent(7, AppVersion.ApplicationVersion);
			builder.CloseElement();
			builder.AddMarkupContent(8, "\n\n\t");

			// The progress fill animation only runs while the countdown is active.
			var startButtonClass = "welcome-start-button rounded-5" + (autoStartDisabled ? "" : " auto-countdown");
			// Clicking goes through OnStartClick straight to TransitionToConnection, even while
			// the countdown is still running.
			builder.OpenComponent<SfButton>(9);
			builder.AddComponentParameter(10, "CssClass", startButtonClass);
			builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStartClick));
			builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenElement(13, "span");
				content.AddAttribute(14, "class", "welcome-start-label");
				content.AddContent(15, StartButtonText);
				content.CloseElement();
			}));
			builder.CloseComponent();
			builder.AddMarkupContent(16, "\n\n\t");

			builder.OpenElement(17, "label");
			builder.AddAttribute(18, "class", "welcome-dont-show");
			builder.OpenElement(19, "input");
			builder.AddAttribute(20, "type", "checkbox");
			// doNotShowAgain starts false and changes only in OnDoNotShowAgainChanged, so the box
			// is unchecked whenever the overlay first appears.
			builder.AddAttribute(21, "checked", doNotShowAgain);
			// For a checkbox, onchange delivers the checked state in e.Value as a bool, which the
			// handler tests.
			builder.AddAttribute(22, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnDoNotShowAgainChanged));
			builder.CloseElement();
			builder.AddMarkupContent(23, "\n\t\t");
			builder.AddMarkupContent(24, "<span>Do not show this page again</span>");
			builder.CloseElement();

			builder.CloseElement();
		}

		builder.AddMarkupContent(25, WelcomeStyles);
	}

	// ── Lifecycle ───────────────────────────────────────────────────────

	protected override async Task OnInitializedAsync()
	{
		clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;

		// Three-way DisableAutoStart semantics:
		//   0 — show the welcome UI and run the countdown / progress fill.
		//   1 — show the welcome UI without the countdown (user clicks Start).
		//   2 — display turned off: the welcome UI is hidden, no countdown.
		var cfg = await ConfigService.LoadAsync();
		// Any stored value other than 1 or 2, for example 5, takes the same countdown path as 0.
		autoStartDisabled = cfg.DisableAutoStart == 1;
		hideWelcomeUI     = cfg.DisableAutoStart == 2;

		// Both 1 and 2: no countdown.
		if (autoStartDisabled) return;
		if (hideWelcomeUI) return;

		// 0: start the countdown so the page advances on its own.
		countdownTimer = new System.Timers.Timer(1000);
		countdownTimer.Elapsed += OnTick;
		// AutoReset keeps it firing every second; the ticks arrive on a thread-pool thread, not
		// the renderer's, which is why OnTick goes through InvokeAsync.
		countdownTimer.AutoReset = true;
		countdownTimer.Start();
	}

	public void Dispose()
	{
	}

	/// <summary>
	/// Blazor disposes components through IDisposable, so this explicit implementation is the one
	/// that runs when the component leaves the tree. It unhooks OnTick before stopping the timer
	/// and does nothing when no timer was created.
	/// </summary>
	void IDisposable.Dispose()
	{
		if (countdownTimer != null)
		{
			countdownTimer.Elapsed -= OnTick;
			countdownTimer.Stop();
			countdownTimer.Dispose();
		}
	}

	// Bound to the "Do not show this page again" checkbox. Persists
	// immediately on toggle so the setting sticks even if the user
	// navigates away without clicking Start. Maps the bool to the
	// DisableAutoStart semantics: checked = 2 (welcome UI hidden);
	// unchecked = 0 (show welcome UI with auto-advance).
	private async Task OnDoNotShowAgainChanged(ChangeEventArgs e)
	{
		// Anything other than a boxed true, including null, counts as unchecked and saves 0.
		doNotShowAgain = e.Value is bool b && b;
		// Reloads the settings instead of keeping a copy and changes only DisableAutoStart;
		// unchecking always writes 0, even when the stored value was 1.
		var cfg = await ConfigService.LoadAsync();
		cfg.DisableAutoStart = doNotShowAgain ? 2 : 0;
		await ConfigService.SaveAsync(cfg);
	}

	private async void OnTick(object? sender, ElapsedEventArgs e)
	{
		// Starting from 10, the tenth tick brings the count to 0 and triggers the transition.
		// Ticks that fire before the timer stops take it below zero and call the transition again,
		// which the transitioned flag ignores.
		secondsRemaining--;
		if (secondsRemaining <= 0)
		{
			// InvokeAsync runs the transition on the renderer's dispatcher, where its
			// StateHasChanged call is allowed.
			await InvokeAsync(TransitionToConnection);
		}
	}

	private async Task OnStartClick() => await TransitionToConnection();

	// Hides the welcome UI and notifies the host.
	// Idempotent — only the first call wins.
	private async Task TransitionToConnection()
	{
		if (transitioned)
			return;
		// Set before any await, so a second caller arriving while OnComplete is still running sees
		// it and returns.
		transitioned = true;

		// Only stopped here; the timer is disposed later in IDisposable.Dispose.
		countdownTimer?.Stop();
		hideWelcomeUI = true;
		// Needed on the timer path, where no UI event follows that would re-render and remove the
		// overlay.
		StateHasChanged();

		// Skipping the call when no delegate is bound leaves the screen hidden with no further
		// action.
		if (OnComplete.HasDelegate)
			await OnComplete.InvokeAsync();
	}
}
