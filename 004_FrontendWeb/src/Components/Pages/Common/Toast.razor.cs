/*
 * Shows pop-up notifications raised through the injected notification service. OnInitialized
 * subscribes four handlers to its events, and each handler turns the incoming data into a
 * Syncfusion ToastModel. The model is shown on one of three SfToast instances, which
 * BuildRenderTree renders and stores through reference capture: standard toasts on the first,
 * sized toasts with zoom animation on the second, debug toasts on the third. A clear request bumps
 * a shared generation counter and hides every toast on the first two instances, so standard toasts
 * still waiting out their short delay are dropped. BuildRenderTree also writes one style element
 * that holds per-type colour rules taken from UIApparence and fixed icon and layout CSS. Dispose
 * removes the handlers again.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading;

namespace Frontend.Web.Components.Pages.Common;

/// <summary>
/// Sets the component's render mode to InteractiveServer, so the event handlers and captured
/// SfToast references work on a live circuit.
/// </summary>
[InteractiveServerRenderMode]
public class Toast : ComponentBase, IDisposable
{
	/// <summary>
	/// Source of every show and clear request; its four events are subscribed in OnInitialized and
	/// must be unsubscribed in Dispose.
	/// </summary>
	[Inject] private ToastNotification ToastNotification { get; set; } = default!;

	/// <summary>
	/// Read on every render; each colour string goes straight into the generated CSS, so a value
	/// may carry a trailing "!important".
	/// </summary>
	[Inject] private UIApparence UIApparence { get; set; } = default!;

	[Inject] private NavigationManager NavigationManager { get; set; } = default!;

	/// <summary>
	/// Base parameters handed to the SfToast instances on each render; the title, content and size
	/// of each toast come from the ToastModel built per request.
	/// </summary>
	private string toastTitle = string.Empty;
	private string toastContent = string.Empty;
	private string toastCssClass = string.Empty;
	private string toastWidth = string.Empty;
	private string toastHeight = string.Empty;

	/// <summary>
	/// Instance-level Timeout in milliseconds for the standard and custom SfToast; the debug
	/// instance gets 0 instead.
	/// </summary>
	private int toastTimeOut = 5000;

	// Toast
	private Syncfusion.Blazor.Notifications.SfToast toastObj = default!;
	/// <summary>
	/// Like toastObj, these stay null until the first render's reference capture runs, which is why
	/// every show and hide checks for null first.
	/// </summary>
	private Syncfusion.Blazor.Notifications.SfToast toastCustomObj = default!;
	private Syncfusion.Blazor.Notifications.SfToast toastDebugObj = default!;

	/// <summary>
	/// Instance-level ShowProgressBar for the standard SfToast; whether a given toast shows a bar
	/// is set on its ToastModel in ShowToast.
	/// </summary>
	private bool showToastProgressBar;
	/// <summary>
	/// Clear counter shared by HideToast and ShowToast: ShowToast reads it, waits, and shows
	/// nothing if it changed. Example: ShowToast reads 3, a clear bumps it to 4 during the wait,
	/// and 4 != 3 so the toast is skipped.
	/// </summary>
	private int clearGeneration;

	/// <summary>
	/// Static, so it is shared by every component instance and captures no state; used directly by
	/// the standard and debug SfToast and inside CustomToastContent.
	/// </summary>
	private static readonly RenderFragment TopRightPosition = builder =>
	{
		builder.OpenComponent<Syncfusion.Blazor.Notifications.ToastPosition>(0);
		builder.AddComponentParameter(1, "X", "Right");
		builder.AddComponentParameter(2, "Y", "Top");
		builder.CloseComponent();
	};

	/// <summary>
	/// Zoom in over 500 ms with ease on show, zoom out over 300 ms linear on hide; its sequence
	/// numbers are scoped to this fragment.
	/// </summary>
	private static readonly RenderFragment ZoomAnimation = builder =>
	{
		builder.OpenComponent<Syncfusion.Blazor.Notifications.ToastShowAnimationSettings>(0);
		builder.AddComponentParameter(1, "Effect", Syncfusion.Blazor.Notifications.ToastEffect.ZoomIn);
		builder.AddComponentParameter(2, "Easing", Syncfusion.Blazor.Notifications.ToastEasing.Ease);
		builder.AddComponentParameter(3, "Duration", 500);
		builder.CloseComponent();

		builder.OpenComponent<Syncfusion.Blazor.Notifications.ToastHideAnimationSettings>(4);
		builder.AddComponentParameter(5, "Effect", Syncfusion.Blazor.Notifications.ToastEffect.ZoomOut);
		builder.AddComponentParameter(6, "Easing", Syncfusion.Blazor.Notifications.ToastEasing.Linear);
		builder.AddComponentParameter(7, "Duration", 300);
		builder.CloseComponent();
	};

	/// <summary>
	/// Child content of the custom SfToast: the same top-right position plus
	/// ToastAnimationSettings, which takes ZoomAnimation's show and hide settings as its own child
	/// content.
	/// </summary>
	private static readonly RenderFragment CustomToastContent = builder =>
	{
		builder.AddContent(0, TopRightPosition);
		builder.OpenComponent<Syncfusion.Blazor.Notifications.ToastAnimationSettings>(1);
		builder.AddComponentParameter(2, "ChildContent", ZoomAnimation);
		builder.CloseComponent();
	};

	/// <summary>
	/// Gives the icon class set by ShowDebugToast a 40px background image, and zero font size hides
	/// any glyph text.
	/// </summary>
	private const string DebugIconStyle = """

	.e-toast .debug-toast-icon {
		background-image: url("/images/sorry.png");
		background-repeat: no-repeat;
		background-position: center;
		background-size: contain;
		width: 40px !important;
		height: 40px !important;
		display: inline-block !important;
		font-size: 0 !important;
	}

	""";

	/// <summary>
	/// Embeds an icon font and maps success, error and info classes to its glyphs. The warning icon
	/// uses an inline SVG background with its glyph suppressed. The last rules centre icon and
	/// message when the title is empty or the no-title class is present.
	/// </summary>
	private const string IconFontStyle = """

	@font-face {
		font-family: 'Toast_icons';
		src: url(data:application/x-font-ttf;charset=utf-8;base64,AAEAAAAKAIAAAwAgT1MvMj0gSRkAAAEoAAAAVmNtYXDnM+eRAAABsAAAAEpnbHlmzVnmlwAAAhgAAAZAaGVhZBEYIl8AAADQAAAANmhoZWEHlgN3AAAArAAAACRobXR4LvgAAAAAAYAAAAAwbG9jYQnUCGIAAAH8AAAAGm1heHABHQBcAAABCAAAACBuYW1lfUUTYwAACFgAAAKpcG9zdAxfTDgAAAsEAAAAggABAAADUv9qAFoEAAAAAAAD6AABAAAAAAAAAAAAAAAAAAAADAABAAAAAQAACcU5MF8PPPUACwPoAAAAANcI7skAAAAA1wjuyQAAAAAD6APoAAAACAACAAAAAAAAAAEAAAAMAFAABwAAAAAAAgAAAAoACgAAAP8AAAAAAAAAAQPqAZAABQAAAnoCvAAAAIwCegK8AAAB4AAxAQIAAAIABQMAAAAAAAAAAAAAAAAAAAAAAAAAAAAAUGZFZABA5wDnCgNS/2oAWgPoAJYAAAABAAAAAAAABAAAAAPoAAAD6AAAA+gAAAPoAAAD6AAAA+gAAAPoAAAD6AAAA+gAAAPoAAAD6AAAAAAAAgAAAAMAAAAUAAMAAQAAABQABAA2AAAABAAEAAEAAOcK//8AAOcA//8AAAABAAQAAAABAAIAAwAEAAUABgAHAAgACQAKAAsAAAAAAAAAQgB8AMIA4gEcAZQCBgJwAo4DAAMgAAAAAwAAAAADlAOUAAsAFwAjAAABFwcXNxc3JzcnBycFDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgEBTXh4L3h4L3h4L3h4AbwDt4qKtwMDt4qKt/0eBeuxsesFBeuxsesCbHh4L3h4L3h4L3h4p4q3AwO3ioq3AwO3irHrBQXrsbHrBQXrAAAAAwAAAAADlAOUAAUAEQAdAAABJwcXAScXDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgEBr2UylwEbMqADt4qKtwMDt4qKt/0eBeuxsesFBeuxsesBrGQylgEcMqKKtwMDt4qKtwMDt4qx6wUF67Gx6wUF6wAAAAAFAAAAAAOUA5cABQARAB0AIQAlAAABFzcnNSMFDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgElFzcnBRc3JwHKxiCnPwFOA6V8fKUDA6V8fKX9aATToJ/UBATUn5/UAh7ANsD9fja/NQGedzNj29F8pAMDpHx8pQMDpXyf1AQE1J+g0wQE0/GhQKGhQKFAAAQAAAAAA74DfgADAAcACgANAAAlMzUjNTM1IwEhCQEhAQHLUlJSUgFj/YwBOv42A5T+NuZUUqf+igIc/ZADFgAEAAAAAAOUA5QAAwAHABMAHwAAATM1IzUzNSMFDgEHLgEnPgE3HgEFHgEXPgE3LgEnDgEBylRUVFQBbgO3ioq3AwO3ioq3/R4F67Gx6wUF67Gx6wEk+lNT0Iq3AwO3ioq3AwO3irHrBQXrsbHrBQXrAAAAAAcAAAAAA+gDMQALABUAJQAuADcAQQBLAAABFhcVITUmJz4BMxYFFhcVITU+ATcWJQYHFSE1LgEjIgYHLgEjIgEWFAYiJjQ2MgUWFAYiJjQ2MiUGFBYXPgE0JiIFBhQWFz4BNCYiA1xEBP6sAxUeRiRX/qxEBP45BIlXV/7xZQsD6AvKUypvMzNvKlMCKxozTTMzTP6CGTNMNDRMAQItWUREWlqI/jstWkREWVmIAWMbFjc3IBgKDwQcGxY3NxY3BAQjJUt7e0tKFxgYFwEMGU01NU0zGhlNNTVNMxYthloCAlqGWy4thloCAlqGWwAAAAQAAAAAA5wCxwAIABQANABFAAABFBYyNjQmIgYXDgEHLgEnPgE3HgEfAQcOAQ8BNz4BNS4BJw4BBxQWHwEnLgEvATc+ATc2FiUOAQ8BFx4BNz4BPwEnJiciAb8fLR4eLR+wAkU0NEUBAUU0NEX8BgEemG0FBB8kAlZBQFcBKyUCCkeVTAYBH76RVMP+3bDPBwcKZclcu/AGCwrM2AoBxxYfHy0eHhc0RQEBRTQ1RQEBRSgEARpWGAECFUIoQVcCAldBLEYUAQEIQkAGASJsBwFCoRbFFAoJW0sBCo8LCgztAQAAAAIAAAAAA4ADbAA4AEEAAAEEJCcmDgEWFx4BHwEVFAYHDgEnJg4BFhcWNjc2Fx4BBx4BFzc+ASc2JicmJzUzPgE3PgEnJicjIiUUFjI2NCYiBgNM/tz+pwwMGxEDDAaMfAcSETKEQw8WBg8Og80hNSg4JwICEw0FDhECAjFJEBICPYhKDQgGChQCB/5dMUgxMUgxAuB/ZRcIAxgbCQdHEQGTGi8TOVgKAw8dFwMNuDUFHTGDCA0QAQECFQ8Mnz8LCasJKiUHGg0SATMkMDBJMDAAAAAAAgAAAAAC/QMkAAMADQAAAQchJxMeATMhMjY3EyEC2x3+bB0kBCQZAQQZJARH/ewDBuDg/fcZICAZAicAAwAAAAACzwPoACwAQwBPAAABERQfARYfAzMVHgE7ATI2NRE0JisBNTEWOwEyNjQmJyMiJi8BLgErAQ4BAxUzNTQ2NzMeARcVMzUuAScjIgcjESM1HgEXPgE3LgEnDgEBVQEBAwQCCAjXARENOg0REQ2zDROVExoaE2UQGAQfAxAKYg0RPR8RDZcNEQEeASIalxANAR8CTTo6TQEBTTo6TQJ8/nYEBQIGBAIFArYNERENARENEUoNGicZARMPfQoNARH98Hl5DREBARENeXkaIgEIAe3FOk0CAk06Ok0BAU0AAAAAAgAAAAAC5gMyAAkAEQAAJRQWMyEyNjURITcjFSE1IycjASApHgEaHin+WFBuAeR+JLD8HigoHgGfeT09HgAAAAAAEgDeAAEAAAAAAAAAAQAAAAEAAAAAAAEAEgABAAEAAAAAAAIABwATAAEAAAAAAAMAEgAaAAEAAAAAAAQAEgAsAAEAAAAAAAUACwA+AAEAAAAAAAYAEgBJAAEAAAAAAAoALABbAAEAAAAAAAsAEgCHAAMAAQQJAAAAAgCZAAMAAQQJAAEAJACbAAMAAQQJAAIADgC/AAMAAQQJAAMAJADNAAMAAQQJAAQAJADxAAMAAQQJAAUAFgEVAAMAAQQJAAYAJAErAAMAAQQJAAoAWAFPAAMAAQQJAAsAJAGnIEZpbmFsIFRvYXN0IE1ldHJvcFJlZ3VsYXJGaW5hbCBUb2FzdCBNZXRyb3BGaW5hbCBUb2FzdCBNZXRyb3BWZXJzaW9uIDEuMEZpbmFsIFRvYXN0IE1ldHJvcEZvbnQgZ2VuZXJhdGVkIHVzaW5nIFN5bmNmdXNpb24gTWV0cm8gU3R1ZGlvd3d3LnN5bmNmdXNpb24uY29tACAARgBpAG4AYQBsACAAVABvAGEAcwB0ACAATQBlAHQAcgBvAHAAUgBlAGcAdQBsAGEAcgBGAGkAbgBhAGwAIABUAG8AYQBzAHQAIABNAGUAdAByAG8AcABGAGkAbgBhAGwAIABUAG8AYQBzAHQAIABNAGUAdAByAG8AcABWAGUAcgBzAGkAbwBuACAAMQAuADAARgBpAG4AYQBsACAAVABvAGEAcwB0ACAATQBlAHQAcgBvAHAARgBvAG4AdAAgAGcAZQBuAGUAcgBhAHQAZQBkACAAdQBzAGkAbgBnACAAUwB5AG4AYwBmAHUAcwBpAG8AbgAgAE0AZQB0AHIAbwAgAFMAdAB1AGQAaQBvAHcAdwB3AC4AcwB5AG4AYwBmAHUAcwBpAG8AbgAuAGMAbwBtAAAAAAIAAAAAAAAACgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADAECAQMBBAEFAQYBBwEIAQkBCgELAQwBDQAFRXJyb3IHU3VjY2VzcwVBbGFybQdXYXJuaW5nBEluZm8HTWVldGluZwVCbGluawdTdHJldGNoA1NpcANTaXQFVHJhc2gAAAAA) format('truetype');
		font-weight: normal;
		font-style: normal;
	}

	#toast_types button {
		margin: 5px;
		min-width: 160px;
		max-width: 160px;
	}

	.toast-icons {
		font-family: 'Toast_icons' !important;
		speak: none;
		font-size: 55px;
		font-style: normal;
		font-weight: normal;
		font-variant: normal;
		text-transform: none;
		line-height: 1;
		-webkit-font-smoothing: antialiased;
		-moz-osx-font-smoothing: grayscale;
	}

	#toast_type .e-toast-icon.e-icons {
		height: auto;
		font-size: 30px;
	}

	.bootstrap5 #toast_type .e-toast-icon.e-icons,
	.bootstrap5-dark #toast_type .e-toast-icon.e-icons {
		height: 25px;
	}

	.toast-icons.e-success::before {
		content: "\e701";
	}

	.toast-icons.e-error::before {
		content: "\e700";
	}

	.toast-icons.e-info::before {
		content: "\e704";
	}

	.toast-icons.e-warning {
		font-family: inherit !important;
		background-image: url("data:image/svg+xml;base64,PHN2ZyB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMjAwMC9zdmciIHZpZXdCb3g9IjAgMCAxNiAxNiIgZmlsbD0iI0U4QjkzMSI+PHBhdGggZD0iTTguOTgyIDEuNTY2YTEuMTMgMS4xMyAwIDAgMC0xLjk2IDBMLjE2NSAxMy4yMzNjLS40NTcuNzc4LjA5MSAxLjc2Ny45OCAxLjc2N2gxMy43MTNjLjg4OSAwIDEuNDM4LS45OS45OC0xLjc2N0w4Ljk4MiAxLjU2NnpNOCA1Yy41MzUgMCAuOTU0LjQ2Mi45Ljk5NWwtLjM1IDMuNTA3YS41NTIuNTUyIDAgMCAxLTEuMSAwTDcuMSA1Ljk5NUEuOTA1LjkwNSAwIDAgMSA4IDV6bS4wMDIgNmExIDEgMCAxIDEgMCAyIDEgMSAwIDAgMSAwLTJ6Ii8+PC9zdmc+");
		background-repeat: no-repeat;
		background-position: center;
		background-size: contain;
		width: 24px !important;
		height: 24px !important;
		display: inline-block !important;
		font-size: 0 !important;
		color: transparent !important;
	}

	.toast-icons.e-warning::before {
		content: none !important;
	}

	#toast_types {
		text-align: center;
	}

	.e-toast .e-toast-close-icon {
		color: black !important;
		font-weight: bold!important;
	}

	.e-toast .e-toast-title:empty {
		display: none !important;
	}

	.e-toast:has(.e-toast-title:empty),
	.e-toast:not(:has(.e-toast-title)),
	.e-toast.no-title,
	.e-toast .no-title {
		align-items: center !important;
	}

	.e-toast:has(.e-toast-title:empty) .e-toast-icon,
	.e-toast:not(:has(.e-toast-title)) .e-toast-icon,
	.e-toast.no-title .e-toast-icon,
	.e-toast .no-title .e-toast-icon {
		align-self: center !important;
		margin-top: 0 !important;
		margin-bottom: 0 !important;
		line-height: 0 !important;
		height: auto !important;
	}

	.e-toast:has(.e-toast-title:empty) .e-toast-message,
	.e-toast:not(:has(.e-toast-title)) .e-toast-message,
	.e-toast.no-title .e-toast-message,
	.e-toast .no-title .e-toast-message {
		align-self: center !important;
		margin-top: 0 !important;
		margin-bottom: 0 !important;
	}

	""";

	/// <summary>
	/// Sequence numbers are fixed literals so the diff matches the same frames on every render. Any
	/// new frame needs its own unused number, and changing an existing one makes that component
	/// render again from scratch.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TabTitle>(0);
		builder.CloseComponent();

		// Standard instance with a fixed ID, a close button, the shared timeout and progress-bar
		// fields, and top-right position.
		builder.OpenComponent<Syncfusion.Blazor.Notifications.SfToast>(1);
		builder.AddComponentParameter(2, "ID", "toastMsg");
		builder.AddComponentParameter(3, "Title", toastTitle);
		builder.AddComponentParameter(4, "Content", toastContent);
		builder.AddComponentParameter(5, "CssClass", toastCssClass);
		builder.AddComponentParameter(6, "ShowCloseButton", true);
		builder.AddComponentParameter(7, "Timeout", toastTimeOut);
		builder.AddComponentParameter(8, "ShowProgressBar", showToastProgressBar);
		builder.AddComponentParameter(9, "ChildContent", TopRightPosition);
		// Runs after the component is rendered, so toastObj is null for any show request that
		// arrives before the first render.
		builder.AddComponentReferenceCapture(10, component => toastObj = (Syncfusion.Blazor.Notifications.SfToast)component);
		builder.CloseComponent();

		// Custom instance: newest toast stacks on top, width and height parameters are bound, and
		// the zoom animation comes from CustomToastContent.
		builder.OpenComponent<Syncfusion.Blazor.Notifications.SfToast>(11);
		builder.AddComponentParameter(12, "ID", "toastCustomMsg");
		builder.AddComponentParameter(13, "Title", toastTitle);
		builder.AddComponentParameter(14, "Content", toastContent);
		builder.AddComponentParameter(15, "NewestOnTop", true);
		builder.AddComponentParameter(16, "Timeout", toastTimeOut);
		builder.AddComponentParameter(17, "Width", toastWidth);
		builder.AddComponentParameter(18, "Height", toastHeight);
		builder.AddComponentParameter(19, "ChildContent", CustomToastContent);
		builder.AddComponentReferenceCapture(20, component => toastCustomObj = (Syncfusion.Blazor.Notifications.SfToast)component);
		builder.CloseComponent();

		// Debug instance with an instance-level timeout of 0; ShowDebugToast sets 10000 on each
		// model it shows.
		builder.OpenComponent<Syncfusion.Blazor.Notifications.SfToast>(21);
		builder.AddComponentParameter(22, "ID", "toastDebugMsg");
		builder.AddComponentParameter(23, "Title", toastTitle);
		builder.AddComponentParameter(24, "Content", toastContent);
		builder.AddComponentParameter(25, "NewestOnTop", true);
		builder.AddComponentParameter(26, "Timeout", 0);
		builder.AddComponentParameter(27, "ChildContent", TopRightPosition);
		builder.AddComponentReferenceCapture(28, component => toastDebugObj = (Syncfusion.Blazor.Notifications.SfToast)component);
		builder.CloseComponent();

		// Each AddToastTypeStyle call opens its own region, so all five type blocks can use inner
		// sequences 0 to 10 without clashing.
		builder.OpenElement(29, "style");
		AddToastTypeStyle(builder, 30, "info", UIApparence.Toast_Info_BackgroundColor, UIApparence.Toast_Info_ForgroundColor);
		AddToastTypeStyle(builder, 31, "success", UIApparence.Toast_Success_BackgroundColor, UIApparence.Toast_Success_ForgroundColor);
		AddToastTypeStyle(builder, 32, "danger", UIApparence.Toast_Error_BackgroundColor, UIApparence.Toast_Error_ForgroundColor);
		AddToastTypeStyle(builder, 33, "warning", UIApparence.Toast_Warning_BackgroundColor, UIApparence.Toast_Warning_ForgroundColor);
		// Uses a fixed background but borrows the success foreground colour.
		AddToastTypeStyle(builder, 34, "debug", "#cebee2", UIApparence.Toast_Success_ForgroundColor);
		builder.AddMarkupContent(35, DebugIconStyle);
		// The extra declarations are added to the custom type's .e-toast-content rule, right after
		// its colour.
		AddToastTypeStyle(builder, 36, "custom", UIApparence.Toast_Custom_BackgroundColor, UIApparence.Toast_Custom_ForgroundColor,
			"\r\n\t\t\tfont-size: 20px;\r\n\t\t\tfont-weight: bold;\r\n\t\t\tmargin-left: 1vw;\r\n\t\t\tmargin-bottom: 1vh;");
		// Split into markup and content frames so only the colour value frame changes when the
		// appearance setting changes.
		builder.AddMarkupContent(37, "\r\n\t\t.e-toast .e-toast-custom .e-toast-header-close-icon {\r\n\t\t\tcolor: ");
		builder.AddContent(38, UIApparence.Toast_Custom_ForgroundColor);
		builder.AddMarkupContent(39, ";\r\n\t\t}\r\n");
		builder.AddMarkupContent(40, IconFontStyle);
		builder.CloseElement();
	}

	/// <summary>
	/// Writes one CSS block for a type class. Example: typeName "info" gives the selector ".e-toast
	/// .e-toast-info", with the background, a border made by mixing the background with 25% black,
	/// and the foreground colour on its title, content and icon. Its frames sit in a region opened
	/// at the caller's sequence, so their local numbers 0 to 10 are independent.
	/// </summary>
	private static void AddToastTypeStyle(RenderTreeBuilder builder, int sequence, string typeName, string backgroundColor, string foregroundColor, string contentExtra = "")
	{
		var selector = ".e-toast .e-toast-" + typeName;

		builder.OpenRegion(sequence);
		builder.AddMarkupContent(0, "\r\n\t" + selector + " {\r\n\t\tbackground-color: ");
		builder.AddContent(1, backgroundColor);
		builder.AddMarkupContent(2, ";\r\n\t\tborder: 1px solid color-mix(in srgb, ");
		// Strips "!important" so color-mix receives only a colour, for example "#fff !important"
		// becomes "#fff "; the border line adds its own !important after the mix.
		builder.AddContent(3, backgroundColor.Replace("!important", ""));
		builder.AddMarkupContent(4, ", black 25%) !important;\r\n\t}\r\n\r\n\t\t" + selector + " .e-toast-title {\r\n\t\t\tcolor: ");
		builder.AddContent(5, foregroundColor);
		builder.AddMarkupContent(6, ";\r\n\t\t}\r\n\r\n\t\t" + selector + " .e-toast-content {\r\n\t\t\tcolor: ");
		builder.AddContent(7, foregroundColor);
		builder.AddMarkupContent(8, ";" + contentExtra + "\r\n\t\t}\r\n\r\n\t\t" + selector + " .e-toast-icon {\r\n\t\t\tcolor: ");
		builder.AddContent(9, foregroundColor);
		builder.AddMarkupContent(10, ";\r\n\t\t}\r\n");
		builder.CloseRegion();
	}

	/// <summary>
	/// Runs once per component instance; the subscriptions here are released only by Dispose.
	/// </summary>
	protected override void OnInitialized()
	{
		showToastProgressBar = false;

		ToastNotification.ShowNewToast += ShowNewToastRequired;
		ToastNotification.ShowNewCustomToast += ShowNewCustomToastRequired;
		ToastNotification.ShowNewDebugToast += ShowNewDebugToastRequired;
		ToastNotification.ClearAllToast += ClearAllToastRequired;
	}

	/// <summary>
	/// Standard show path: a null ShowProgressBar means no bar, rounded-4 is always appended, and
	/// no-title is added when the title is blank. It then waits 100 ms and shows the toast only if
	/// no clear came during the wait and the SfToast reference exists.
	/// </summary>
	private async Task ShowToast(ToastData value)
	{
		bool toastPBar = false;

		if(value.ShowProgressBar != null)
		{
			toastPBar = value.ShowProgressBar.Value;
		}

		// A null CssClass joins as an empty string, giving " rounded-4".
		var cssclass = value.CssClass + " rounded-4";

		if(string.IsNullOrWhiteSpace(value.Title))
		{
			cssclass = cssclass + " no-title";
		}

		Syncfusion.Blazor.Notifications.ToastModel toastModel = new Syncfusion.Blazor.Notifications.ToastModel
		{
			Title = value.Title,
			Content = value.Content,
			CssClass = cssclass,
			Icon = value.Icon,
			ShowCloseButton = true,

			Timeout = value.TimeOut,
			ShowProgressBar = toastPBar
		};

		// Taken before the wait; HideToast's Interlocked.Increment is what changes it.
		var generation = Volatile.Read(ref clearGeneration);
		await Task.Delay(100);

		if (generation != clearGeneration)
		{
			return;
		}

		// If no render has captured the reference yet, the toast is dropped without error.
		if (toastObj != null)
		{
			await toastObj.ShowAsync(toastModel);
		}
		
	}

	/// <summary>
	/// Same class handling as ShowToast, but with no close button or progress bar, width and height
	/// passed per toast, and no clear-counter check, so a clear during its 100 ms wait does not
	/// stop it.
	/// </summary>
	private async Task ShowCustomToast(ToastCustomData value)
	{
		var cssclass = value.CssClass + " rounded-4";

		if (string.IsNullOrWhiteSpace(value.Title))
		{
			cssclass = cssclass + " no-title";
		}

		Syncfusion.Blazor.Notifications.ToastModel toastModel = new Syncfusion.Blazor.Notifications.ToastModel
		{
			Title = value.Title,
			Content = value.Content,
			CssClass = cssclass,
			Icon = value.Icon,
			ShowCloseButton = false,

			Timeout = value.TimeOut,
			Width = value.Width,
			Height = value.Height
		};

		await Task.Delay(100);

		if (toastCustomObj != null)
		{
			await toastCustomObj.ShowAsync(toastModel);
		}
	}

	/// <summary>
	/// Ignores value.Icon and value.TimeOut: always uses the debug icon class and a 10000 ms
	/// timeout, and never adds no-title. HideToast does not touch this instance.
	/// </summary>
	private async Task ShowDebugToast(ToastData value)
	{
		var cssclass = value.CssClass + " rounded-4";

		Syncfusion.Blazor.Notifications.ToastModel toastModel = new Syncfusion.Blazor.Notifications.ToastModel
		{
			Title = value.Title,
			Content = value.Content,
			CssClass = cssclass,
			Icon = "debug-toast-icon",
			ShowCloseButton = true,

			Timeout = 10000

		};

		await Task.Delay(100);

		if (toastDebugObj != null)
		{
			await toastDebugObj.ShowAsync(toastModel);
		}
	}

	/// <summary>
	/// Bumps the counter before awaiting any hide, so a ShowToast still in its wait sees the change
	/// even while the hides run. Only the standard and custom instances are hidden.
	/// </summary>
	private async Task HideToast()
	{
		Interlocked.Increment(ref clearGeneration);
		if (toastObj != null)
		{
			await toastObj.HideAsync("All");
		}

		if(toastCustomObj != null)
		{
			await toastCustomObj.HideAsync("All");
		}
	}

	private async void OnButtonHHH()
	{
	}
		
	/// <summary>
	/// Has the EventHandler signature the service events expect; the sender is ignored and a null
	/// payload shows nothing.
	/// </summary>
	public async void ShowNewToastRequired(object? sender, ToastData value)
	{
		if(value != null)
		{
			await ShowToast(value);
		}
	}

	public async void ShowNewCustomToastRequired(object? sender, ToastCustomData value)
	{
		if (value != null)
		{
			await ShowCustomToast(value);
		}
	}

	public async void ShowNewDebugToastRequired(object? sender, ToastData value)
	{
		if (value != null)
		{
			await ShowDebugToast(value);
		}
	}

	/// <summary>
	/// The boolean payload is ignored; every clear event hides the toasts.
	/// </summary>
	public async void ClearAllToastRequired(object? sender, bool value)
	{ 
		await HideToast();
	}

	/// <summary>
	/// Without these removals the service's events would keep referring to this instance and
	/// calling its handlers after it leaves the page.
	/// </summary>
	void IDisposable.Dispose()
	{
		ToastNotification.ShowNewToast -= ShowNewToastRequired;
		ToastNotification.ShowNewCustomToast -= ShowNewCustomToastRequired;
		ToastNotification.ShowNewDebugToast -= ShowNewDebugToastRequired;
		ToastNotification.ClearAllToast -= ClearAllToastRequired;
	}

	/// <summary>
	/// Render-mode attribute whose Mode always returns InteractiveServer.
	/// </summary>
	private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
	{
		public override IComponentRenderMode Mode => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
	}
}
