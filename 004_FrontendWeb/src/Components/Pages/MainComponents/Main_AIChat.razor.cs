/*
 * Draws a fixed launcher button and a floating chat panel around a Syncfusion AI AssistView, and
 * turns each prompt into an HTML answer. isOpen switches the panel's CSS class and the launcher's
 * form. conversationKey keys the assist view, so bumping it discards the old view. For each
 * prompt, OnPromptRequested awaits GetResponseAsync, which gathers the client id, the catalog
 * number ManagerEncoderInformation holds for it and the offline setting, asks AssistantClient, and
 * hands the DTO to ToHtml. The component's CSS is emitted in a style element, with the UIApparence
 * button color spliced between three constant pieces.
 */
using System.Net;
using System.Text;
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Dtos;
using Syncfusion.Blazor.InteractiveChat;
using Syncfusion.Blazor.Popups;
using NLog;
using Logger = NLog.Logger;

namespace Frontend.Web.Components.Pages.MainComponents
{
	/// <summary>
	/// Derives from ComponentBase and overrides BuildRenderTree instead of using Razor markup, so
	/// every element, attribute and sequence number below is written by hand.
	/// </summary>
	public class Main_AIChat : ComponentBase
	{
		#region Injections
		/// <summary>
		/// Blazor's property injection sets these before the first render; the null! initializers
		/// only silence the nullable warnings.
		/// </summary>
		[Inject] private ConfigService ConfigService { get; set; } = null!;

		/// <summary>
		/// Holds per-client data keyed by the client id; GetResponseAsync reads a catalog number
		/// from its Dic.
		/// </summary>
		[Inject] private ManagerEncoderInformation ManagerEncoderInformation { get; set; } = null!;

		/// <summary>
		/// Its InstanceId is the key into ManagerEncoderInformation, the id sent with each question
		/// and the prefix of the failure log line.
		/// </summary>
		[Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;

		/// <summary>
		/// AskAsync returns an AssistantAnswerDto or null, and both cases are handled in
		/// GetResponseAsync.
		/// </summary>
		[Inject] private AssistantClient AssistantClient { get; set; } = null!;

		/// <summary>
		/// Supplies the button background color that is inserted into the style element for both
		/// the launcher and the header avatar.
		/// </summary>
		[Inject] private UIApparence UIApparence { get; set; } = null!;
		#endregion

		/// <summary>
		/// Starts false, so the first render shows only the launcher; the panel is already in the
		/// DOM but hidden by CSS until it gets the open class.
		/// </summary>
		private bool isOpen;
		/// <summary>
		/// Used as the key of the assist view and only ever incremented; each new value makes
		/// Blazor build a new view, dropping the old one's messages.
		/// </summary>
		private int conversationKey;
		/// <summary>
		/// One NLog logger for the class, used only when a question fails.
		/// </summary>
		private Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Each frame keeps a literal, fixed sequence number, which Blazor's diff uses to match
		/// frames between renders; here they run from 0 to 59 without reuse, even inside the nested
		/// RenderFragment lambdas, so a new frame should take a fresh number.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The chat panel: a header with the title and its two buttons, then the assistant view
			builder.OpenElement(0, "div");
			// The panel is rendered whether open or not; only the open class switches its CSS from
			// display none to a flex column, which also replays the opening animation.
			builder.AddAttribute(1, "class", "ai-chat-panel " + (isOpen ? "open" : ""));

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "ai-chat-header");
			// Added as raw markup without encoding, so these strings must stay well-formed HTML.
			builder.AddMarkupContent(4, "<span class=\"ai-chat-avatar\" aria-hidden=\"true\">N</span>");
			builder.AddMarkupContent(5, "<span class=\"ai-chat-title\">Dallerel's Smart AI Agent</span>");

			// The tooltip wraps the reset button, which is handed to it as its ChildContent
			// fragment.
			builder.OpenComponent<SfTooltip>(6);
			builder.AddComponentParameter(7, "Position", Syncfusion.Blazor.Popups.Position.BottomCenter);
			builder.AddComponentParameter(8, "Content", "Start a new conversation");
			builder.AddComponentParameter(9, "CssClass", "dallerel-tooltip");
			builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
			{
				content.OpenElement(11, "button");
				content.AddAttribute(12, "class", "ai-chat-header-icon");
				// Resetting only bumps the key: the panel stays open and the next render shows a
				// fresh view with the greeting banner.
				content.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetConversation));
				content.AddAttribute(14, "aria-label", "Start a new conversation");
				content.AddMarkupContent(15, "<svg viewBox=\"0 0 24 24\" width=\"18\" height=\"18\" aria-hidden=\"true\">"
					+ "<path d=\"M20 11a8 8 0 1 0-2.34 5.66\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\"></path>"
					+ "<path d=\"M20 4v7h-7\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg>");
				content.CloseElement();
			}));
			builder.CloseComponent();

			builder.OpenElement(16, "button");
			builder.AddAttribute(17, "class", "ai-chat-header-icon");
			// The header is visible only while the panel is open, so this toggle always closes it
			// and never resets; the reset comes with the next open.
			builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePanel));
			builder.AddAttribute(19, "aria-label", "Close");
			builder.AddMarkupContent(20, "<svg viewBox=\"0 0 24 24\" width=\"18\" height=\"18\" aria-hidden=\"true\">"
				+ "<path d=\"M6 6 L18 18 M18 6 L6 18\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\"></path></svg>");
			builder.CloseElement();

			builder.CloseElement();

			// In the CSS the body takes the space left by the header, and its min-height of 0 lets
			// the assist view's 100% height shrink to fit instead of overflowing the panel.
			builder.OpenElement(21, "div");
			builder.AddAttribute(22, "class", "ai-chat-body");

			builder.OpenComponent<SfAIAssistView>(23);
			builder.AddComponentParameter(24, "ID", "ai-chat-assist-view");
			// This class scopes every assist-view override in the style element to this view.
			builder.AddComponentParameter(25, "CssClass", "dallerel-assist-view");
			builder.AddComponentParameter(26, "Height", "100%");
			builder.AddComponentParameter(27, "Width", "100%");
			// The view's own header is hidden because the panel draws its own above it.
			builder.AddComponentParameter(28, "ShowHeader", false);
			builder.AddComponentParameter(29, "PromptPlaceholder", "Message...");
			// Every prompt the user sends is routed to OnPromptRequested, which fills in
			// args.Response.
			builder.AddComponentParameter(30, "PromptRequested", EventCallback.Factory.Create<AssistViewPromptRequestedEventArgs>(this, OnPromptRequested));
			builder.AddAttribute(31, "ChildContent", (RenderFragment)(views =>
			{
				views.OpenComponent<AssistViews>(32);
				views.AddAttribute(33, "ChildContent", (RenderFragment)(view =>
				{
					view.OpenComponent<AssistView>(34);
					// The banner holds the greeting bubble, styled like the bot's messages and
					// placed on the left by the ai-chat-greeting rule.
					view.AddAttribute(35, "BannerTemplate", (RenderFragment)(banner =>
					{
						banner.AddMarkupContent(36, "<div class=\"ai-chat-greeting\"><div class=\"ai-chat-bot-bubble\">Hi! What can I help you with?</div></div>");
					}));
					view.CloseComponent();
				}));
				views.CloseComponent();
			}));
			// A new key makes a new assistant view, so the conversation starts over
			builder.SetKey(conversationKey);
			builder.CloseComponent();

			builder.CloseElement();

			builder.CloseElement();

			// The launcher in the corner of the page
			builder.OpenElement(37, "div");
			builder.AddAttribute(38, "class", "ai-chat-fab-area");

			// The launcher changes form with the panel: while open it is a plain chevron close
			// button, while closed a picture button inside a tooltip; both call TogglePanel.
			if (isOpen)
			{
				builder.OpenElement(39, "button");
				builder.AddAttribute(40, "class", "ai-chat-fab");
				builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePanel));
				builder.AddAttribute(42, "aria-label", "Close AI Assistant");
				builder.AddMarkupContent(43, "<svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" aria-hidden=\"true\">"
					+ "<path d=\"M6 9 L12 15 L18 9\" fill=\"none\" stroke=\"#fff\" stroke-width=\"2.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg>");
				builder.CloseElement();
			}
			else
			{
				builder.OpenComponent<SfTooltip>(44);
				builder.AddComponentParameter(45, "Position", Syncfusion.Blazor.Popups.Position.LeftCenter);
				builder.AddComponentParameter(46, "Content", "AI Assistant");
				builder.AddComponentParameter(47, "CssClass", "dallerel-tooltip");
				builder.AddAttribute(48, "ChildContent", (RenderFragment)(content =>
				{
					content.OpenElement(49, "button");
					content.AddAttribute(50, "class", "ai-chat-fab ai-chat-fab-image");
					content.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePanel));
					content.AddAttribute(52, "aria-label", "AI Assistant");
					// The picture is hidden from assistive technology; the button's aria-label
					// carries its name.
					content.AddMarkupContent(53, "<img src=\"images/AIAssistantEncoderCable2.png\" alt aria-hidden=\"true\">");
					content.CloseElement();
				}));
				builder.CloseComponent();
			}

			builder.CloseElement();

			// Each of the first two constants ends just after a background-color colon, and the
			// next one starts with the semicolon that closes that declaration, so these five calls
			// must keep their order.
			builder.OpenElement(54, "style");
			builder.AddMarkupContent(55, StyleBeforeLauncherColor);
			// AddContent inserts the color as text rather than markup, so only a plain CSS color
			// value fits here.
			builder.AddContent(56, UIApparence.DallerelButton_BackgroundColor);
			builder.AddMarkupContent(57, StyleBeforeAvatarColor);
			builder.AddContent(58, UIApparence.DallerelButton_BackgroundColor);
			builder.AddMarkupContent(59, StyleRest);
			builder.CloseElement();
		}

		/// <summary>
		/// Called from the header close button and from both launcher forms; Blazor re-renders
		/// afterwards because each callback is created with this component as its receiver.
		/// </summary>
		private void TogglePanel()
		{
			isOpen = !isOpen;

			// A conversation restarts from scratch each time the panel is reopened: what the user
			// typed before closing it or reloading the page is kept nowhere.
			if (isOpen)
			{
				ResetConversation();
			}
		}

		/// <summary>
		/// Nothing else holds the messages, so once the key changes and the view is rebuilt they
		/// are gone.
		/// </summary>
		private void ResetConversation()
		{
			conversationKey++;
		}

		private async Task OnPromptRequested(AssistViewPromptRequestedEventArgs args)
		{
			// GetResponseAsync returns a string on both its success and failure paths, so the view
			// always gets a reply.
			args.Response = await GetResponseAsync(args.Prompt);
		}

		private async Task<string> GetResponseAsync(string prompt)
		{
			// Declared outside the try so the catch can log it.
			string clientId = "";

			try
			{
				clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;

				// The assistant always gets a string: empty when ManagerEncoderInformation has
				// nothing for this client id or its CatalogNumber is null.
				string connected = ManagerEncoderInformation.IsEncoderInformationExist(clientId) ? (ManagerEncoderInformation.Dic[clientId].CatalogNumber ?? "") : "";

				// The config is loaded for every question, so a change of the offline setting
				// takes effect from the next prompt.
				AppConfig config = await ConfigService.LoadAsync();

				// The last argument is true unless ForceOfflineInternetConnection is exactly 1;
				// for example, 0 and 2 both pass true.
				AssistantAnswerDto? answer = await AssistantClient.AskAsync(clientId, prompt, connected, config.ForceOfflineInternetConnection != 1);

				// A null answer gets a short notice instead of going through ToHtml.
				return answer == null ? "<p>No answer was received.</p>" : ToHtml(answer);
			}
			catch (Exception ex)
			{
				// Only the exception type and message are logged, prefixed with the client id,
				// which is still empty if the identity lookup itself failed.
				logger.Error($"{clientId}: AI chat question failed: {ex.GetType().Name}: {ex.Message}");

				// Any failure in the try, including one thrown while ToHtml builds the markup,
				// ends here and gets this same reply.
				return "<p>Sorry, the question could not be answered because the backend did not respond. Please try again.</p>";
			}
		}

		/// <summary>
		/// Builds a single ai-answer div: the answer text, one card per product, the related site
		/// pages and a closing more-info link, in that order. Every DTO value passes through
		/// Encode. The code reads Length on the arrays and strings directly, so a null among them
		/// throws, and GetResponseAsync's catch reports it.
		/// </summary>
		private static string ToHtml(AssistantAnswerDto answer)
		{
			StringBuilder html = new();

			html.Append("<div class=\"ai-answer\">");
			html.Append("<p class=\"ai-answer-text\">").Append(Encode(answer.Text)).Append("</p>");

			// An empty Products array yields no cards, leaving only the text, the site pages and
			// the more-info link.
			foreach (AssistantProductDto product in answer.Products)
			{
				html.Append("<div class=\"ai-product\">");

				html.Append("<div class=\"ai-product-head\">");

				// The picture is shown only for a single product that has an image; an answer
				// listing three products, for example, shows names only.
				if (answer.Products.Length == 1 && product.ImageUrl.Length > 0)
				{
					html.Append("<img class=\"ai-product-image\" src=\"").Append(Encode(product.ImageUrl)).Append("\" alt=\"\" />");
				}

				html.Append("<span class=\"ai-product-name\">").Append(Encode(product.Name)).Append("</span>");

				html.Append("</div>");

				// Description, features and specs are each written only when non-empty, so a card
				// never holds an empty paragraph, list or table.
				if (product.Description.Length > 0)
				{
					html.Append("<p class=\"ai-product-description\">").Append(Encode(product.Description)).Append("</p>");
				}

				if (product.Features.Length > 0)
				{
					html.Append("<ul class=\"ai-product-features\">");

					foreach (string feature in product.Features)
					{
						html.Append("<li>").Append(Encode(feature)).Append("</li>");
					}

					html.Append("</ul>");
				}

				if (product.Specs.Length > 0)
				{
					html.Append("<table class=\"ai-product-specs\">");

					foreach (AssistantSpecDto spec in product.Specs)
					{
						// Each spec becomes a two-cell row, title then value; the CSS greys the
						// title cell and gives it 45% of the width.
						html.Append("<tr><td>").Append(Encode(spec.Title)).Append("</td><td>").Append(Encode(spec.Value)).Append("</td></tr>");
					}

					html.Append("</table>");
				}

				// Links are collected first so the separators fall only between the links that
				// exist: with just ProductUrl and AtrUrl set, the row reads Product page · ATR.
				List<string> links = new();

				AddLink(links, product.ProductUrl, "Product page");
				AddLink(links, product.DrawingUrl, "Drawing");
				AddLink(links, product.ProductGuideUrl, "Product guide");
				AddLink(links, product.AtrUrl, "ATR");

				// With no URLs at all, the links row is left out.
				if (links.Count > 0)
				{
					html.Append("<div class=\"ai-product-links\">").Append(string.Join(" · ", links)).Append("</div>");
				}

				html.Append("</div>");
			}

			if (answer.SitePages.Length > 0)
			{
				html.Append("<div class=\"ai-site-pages\">");

				// The heading over the site pages appears only when product cards come before
				// them; an answer made only of site pages lists them without it.
				if (answer.Products.Length > 0)
				{
					html.Append("<div class=\"ai-site-pages-title\">Also on netzerprecision.com</div>");
				}

				foreach (AssistantSitePageDto page in answer.SitePages)
				{
					html.Append("<div class=\"ai-site-page\">");
					html.Append("<span class=\"ai-site-page-kind\">").Append(Encode(page.Kind)).Append("</span>");
					// The page title becomes the link text, and the link opens in a new tab like
					// every other link.
					AppendLink(html, page.Url, page.Title);

					// The snippet paragraph is optional and is written only when the page has one.
					if (page.Snippet.Length > 0)
					{
						html.Append("<p class=\"ai-site-page-snippet\">").Append(Encode(page.Snippet)).Append("</p>");
					}

					html.Append("</div>");
				}

				html.Append("</div>");
			}

			// The page covering the whole answer (an encoder type, or a product's own page). Omitted
			// when a product card above already links to that page.
			bool redundant = answer.Products.Length == 1 && answer.Products[0].ProductUrl == answer.MoreInfoUrl;

			// Example: a single product whose ProductUrl equals MoreInfoUrl hides the extra link,
			// while with two products the link is shown even if one of them points to the same
			// page. An empty MoreInfoUrl is never shown.
			if (!redundant && answer.MoreInfoUrl.Length > 0)
			{
				html.Append("<div class=\"ai-answer-more\">");
				AppendLink(html, answer.MoreInfoUrl, "More on netzerprecision.com");
				html.Append("</div>");
			}

			html.Append("</div>");

			return html.ToString();
		}

		/// <summary>
		/// Renders one link through AppendLink and keeps it only when the url is non-empty.
		/// </summary>
		private static void AddLink(List<string> links, string url, string text)
		{
			if (url.Length > 0)
			{
				StringBuilder html = new();
				AppendLink(html, url, text);
				links.Add(html.ToString());
			}
		}

		/// <summary>
		/// Both the href and the text are encoded; target _blank opens a new tab, and rel noopener
		/// keeps the opened page from reaching this window through window.opener.
		/// </summary>
		private static void AppendLink(StringBuilder html, string url, string text)
		{
			html.Append("<a href=\"").Append(Encode(url))
				.Append("\" target=\"_blank\" rel=\"noopener\">").Append(Encode(text)).Append("</a>");
		}

		private static string Encode(string text)
		{
			// Encoding runs before the newline swap, so the inserted line-break tags stay markup
			// while any angle bracket or ampersand in the text is escaped. A two-line text
			// therefore comes out as the encoded first line, a line-break tag and the encoded
			// second line.
			return WebUtility.HtmlEncode(text).Replace("\n", "<br />");
		}

		#region Styles
		/// <summary>
		/// Opens the stylesheet and stops in the middle of the launcher's background-color
		/// declaration, which BuildRenderTree completes with the UIApparence color.
		/// </summary>
		private const string StyleBeforeLauncherColor = """

			/* Look and feel of the Dallerel site's AI agent (Chatbase, light theme): zinc greys, blue user messages,
			   pill radius. The launcher keeps the Dallerel green. */
			.ai-chat-fab-area {
				position: fixed;
				right: 16px;
				bottom: 16px;
				z-index: 1100;
			}

			.ai-chat-fab {
				width: 48px;
				height: 48px;
				border-radius: 50%;
				border: none;
				background-color:
			""";

		/// <summary>
		/// Starts with the semicolon that ends the launcher color, and covers the launcher hover,
		/// the picture fit, the panel and its open animation, the header and the avatar. It stops
		/// at the avatar's background-color for the second insertion. The hover color here is fixed
		/// and does not follow UIApparence.
		/// </summary>
		private const string StyleBeforeAvatarColor = """
			;
				box-shadow: 0 4px 8px rgba(0, 0, 0, 0.12), 0 1px 3px rgba(0, 0, 0, 0.08);
				display: flex;
				align-items: center;
				justify-content: center;
				cursor: pointer;
				transition: transform 0.2s ease, background-color 0.2s ease;
			}

			/* A darker shade of the Dallerel green: the usual light-grey hover would hide the white icon. */
			.ai-chat-fab:hover {
				background-color: #027F7A;
				transform: scale(1.05);
			}

			/* Closed: the encoder picture (transparent background) on the Dallerel green disc instead of the chat bubble */
			.ai-chat-fab.ai-chat-fab-image {
				padding: 4px;
				overflow: hidden;
			}

			.ai-chat-fab-image img {
				width: 100%;
				height: 100%;
				object-fit: contain;
			}

			.ai-chat-panel {
				position: fixed;
				right: 16px;
				bottom: 80px;
				width: min(420px, calc(100vw - 32px));
				height: min(680px, calc(100vh - 104px));
				z-index: 1100;
				background-color: #FFFFFF;
				border: 1px solid #F4F4F5;
				border-radius: 16px;
				box-shadow: 0 94px 56px rgba(0, 0, 0, 0.02), 0 42px 42px rgba(0, 0, 0, 0.03), 0 10px 23px rgba(0, 0, 0, 0.06);
				display: none;
				flex-direction: column;
				overflow: hidden;
				font-family: Inter, system-ui, -apple-system, "Segoe UI", Roboto, sans-serif;
				color: #09090B;
			}

			.ai-chat-panel.open {
				display: flex;
				animation: ai-chat-open 0.2s ease-out;
			}

			@keyframes ai-chat-open {
				from { opacity: 0; transform: translateY(8px) scale(0.98); }
				to { opacity: 1; transform: none; }
			}

			.ai-chat-header {
				flex: 0 0 auto;
				display: flex;
				align-items: center;
				gap: 10px;
				padding: 12px 12px 12px 16px;
				background-color: #FFFFFF;
				border-bottom: 1px solid #F4F4F5;
			}

			.ai-chat-avatar {
				width: 36px;
				height: 36px;
				flex: 0 0 auto;
				border-radius: 50%;
				border: 1px solid #E4E4E7;
				background-color:
			""";

		/// <summary>
		/// Closes the avatar declaration and holds everything else: the title and header icons, the
		/// restyled assist-view parts such as message bubbles, suggestions and the one-line message
		/// box, and the ai-answer classes that ToHtml emits.
		/// </summary>
		private const string StyleRest = """
			;
				color: #FFFFFF;
				font-weight: 700;
				font-size: 16px;
				display: inline-flex;
				align-items: center;
				justify-content: center;
			}

			.ai-chat-title {
				flex: 1 1 auto;
				font-size: 16px;
				font-weight: 600;
				color: #09090B;
			}

			.ai-chat-header-icon {
				width: 32px;
				height: 32px;
				border: none;
				border-radius: 8px;
				background: transparent;
				color: #71717A;
				display: inline-flex;
				align-items: center;
				justify-content: center;
				cursor: pointer;
			}

			.ai-chat-header-icon:hover {
				background-color: #F4F4F5;
				color: #09090B;
			}

			.ai-chat-body {
				flex: 1 1 auto;
				min-height: 0;
			}

			.ai-chat-greeting {
				display: flex;
				padding: 16px 16px 0;
			}

			/* The bot's messages: light grey bubbles on the left. */
			.ai-chat-bot-bubble {
				max-width: 85%;
				padding: 10px 16px;
				background-color: #F4F4F5;
				color: #09090B;
				border-radius: 20px;
				font-size: 14px;
				line-height: 1.5;
			}

			/* --- Syncfusion AI AssistView parts, restyled --- */

			.dallerel-assist-view.e-aiassistview,
			.dallerel-assist-view.e-aiassistview .e-view-container,
			.dallerel-assist-view.e-aiassistview .e-views {
				background-color: #FFFFFF;
				border: none;
				font-family: inherit;
			}

			.dallerel-assist-view.e-aiassistview .e-banner-view {
				margin: 0;
				padding: 0;
				width: 100%;
				text-align: left;
			}

			.dallerel-assist-view.e-aiassistview .e-content-container {
				padding: 0 16px;
			}

			/* No avatars next to the messages, like the site. */
			.dallerel-assist-view.e-aiassistview .e-prompt-icon,
			.dallerel-assist-view.e-aiassistview .e-output-icon {
				display: none;
			}

			/* The user's messages: blue bubbles on the right. */
			.dallerel-assist-view.e-aiassistview .e-prompt-container {
				display: flex;
				flex-direction: column;
				align-items: flex-end;
				margin-top: 12px;
			}

			.dallerel-assist-view.e-aiassistview .e-prompt-content {
				max-width: 85%;
				background: transparent;
				padding: 0;
			}

			.dallerel-assist-view.e-aiassistview .e-prompt-text {
				background-color: #3B81F6;
				color: #FFFFFF;
				border: none;
				border-radius: 20px;
				padding: 10px 16px;
				font-size: 14px;
				line-height: 1.5;
			}

			.dallerel-assist-view.e-aiassistview .e-output-container {
				display: flex;
				flex-direction: column;
				align-items: flex-start;
				margin-top: 12px;
			}

			.dallerel-assist-view.e-aiassistview .e-output {
				max-width: 85%;
				background-color: #F4F4F5;
				color: #09090B;
				border: none;
				border-radius: 20px;
				padding: 10px 16px;
				font-size: 14px;
				line-height: 1.5;
			}

			.dallerel-assist-view.e-aiassistview .e-response {
				background: transparent;
			}

			/* Suggested messages: white pills with a thin border, right-aligned above the message box. */
			.dallerel-assist-view.e-aiassistview .e-suggestion-header {
				display: none;
			}

			.dallerel-assist-view.e-aiassistview .e-suggestions {
				padding: 8px 16px;
			}

			.dallerel-assist-view.e-aiassistview .e-suggestions ul {
				display: flex;
				flex-wrap: wrap;
				justify-content: flex-end;
				gap: 8px;
				margin: 0;
				padding: 0;
			}

			.dallerel-assist-view.e-aiassistview .e-suggestions li {
				margin: 0;
				padding: 8px 14px;
				background-color: #FFFFFF;
				color: #09090B;
				border: 1px solid #E4E4E7;
				border-radius: 999px;
				font-size: 14px;
				box-shadow: none;
				cursor: pointer;
			}

			.dallerel-assist-view.e-aiassistview .e-suggestions li:hover {
				background-color: #F4F4F5;
			}

			/* The message box: a pill with a thin border and a round send button. */
			.dallerel-assist-view.e-aiassistview .e-footer:not(.e-footer-template) {
				margin: 8px 16px 16px;
				/* Inside the panel with its margins (Syncfusion gives it the full width) */
				width: auto !important;
				box-sizing: border-box;
				padding: 6px 6px 6px 16px;
				background-color: #FFFFFF;
				border: 1px solid #E4E4E7;
				border-radius: 24px;
				box-shadow: none;
			}

			.dallerel-assist-view.e-aiassistview .e-footer:not(.e-footer-template).e-footer-focused {
				border-color: #A1A1AA;
				box-shadow: none;
			}

			.dallerel-assist-view.e-aiassistview .e-footer .e-assist-textarea {
				font-size: 14px;
				color: #09090B;
			}

			/* One line: the text and the send button side by side, instead of the send button on a row of
			   its own under the text (Syncfusion's expanded footer) */
			.dallerel-assist-view.e-aiassistview .e-footer .e-textarea-icons-wrapper {
				flex-direction: row !important;
				align-items: center;
				height: auto !important;
			}

			.dallerel-assist-view.e-aiassistview .e-footer .e-textarea-icons-wrapper .e-assist-textarea {
				flex: 1;
				min-height: 24px !important;
				height: auto !important;
				max-height: 120px;
				padding: 6px 4px !important;
			}

			.dallerel-assist-view.e-aiassistview .e-footer .e-footer-icons-wrapper {
				width: 40px;
				flex: 0 0 40px;
				padding: 0 !important;
			}

			.dallerel-assist-view.e-aiassistview .e-footer .e-assist-textarea[placeholder]:empty::before {
				color: #A1A1AA;
			}

			.dallerel-assist-view.e-aiassistview .e-footer:not(.e-footer-template) .e-assist-send {
				width: 32px;
				height: 32px;
				border-radius: 50%;
				display: inline-flex;
				align-items: center;
				justify-content: center;
				color: #FFFFFF;
				background-color: #3B81F6;
			}

			.dallerel-assist-view.e-aiassistview .e-footer:not(.e-footer-template) .e-assist-send.disabled {
				background-color: #E4E4E7;
				color: #A1A1AA;
			}

			.ai-answer {
				font-size: 14px;
				color: #09090B;
			}

			.ai-answer p {
				margin: 0 0 8px 0;
			}

			.ai-product {
				margin-top: 10px;
				padding-top: 8px;
				border-top: 1px solid #E4E4E7;
			}

			.ai-product-head {
				display: flex;
				align-items: center;
				gap: 10px;
				margin-bottom: 6px;
			}

			.ai-product-image {
				width: 64px;
				height: 64px;
				object-fit: contain;
			}

			.ai-product-name {
				font-weight: 700;
				font-size: 14px;
			}

			.ai-product-features {
				margin: 0 0 8px 0;
				padding-left: 18px;
			}

			.ai-product-specs {
				width: 100%;
				border-collapse: collapse;
				margin-bottom: 6px;
			}

			.ai-product-specs td {
				padding: 3px 6px;
				border-bottom: 1px solid #E4E4E7;
				vertical-align: top;
			}

			.ai-product-specs td:first-child {
				color: #71717A;
				width: 45%;
			}

			.ai-site-pages {
				margin-top: 10px;
				padding-top: 8px;
				border-top: 1px solid #E4E4E7;
			}

			.ai-site-pages-title {
				font-weight: 700;
				margin-bottom: 6px;
			}

			.ai-site-page {
				margin-bottom: 8px;
			}

			.ai-site-page-kind {
				display: inline-block;
				margin-right: 6px;
				padding: 0 6px;
				border-radius: 999px;
				background-color: #E4E4E7;
				color: #52525B;
				font-size: 11px;
				line-height: 18px;
			}

			.ai-site-page-snippet {
				margin: 2px 0 0 0;
				color: #3F3F46;
			}

			.ai-product-links,
			.ai-answer-more {
				margin-top: 4px;
			}

			.ai-answer a {
				color: #2563EB;
				text-decoration: underline;
				text-underline-offset: 2px;
			}

			""";
		#endregion
	}
}
