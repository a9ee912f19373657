/*
 * Implements an inline AI assistant component: a popup with an editable prompt area, a footer
 * toolbar with a send/stop button and an optional speech-to-text button, and two mention lists,
 * one for commands and one for response actions. OnInitializedAsync copies the parameters into
 * private state and OnParametersSetAsync keeps it in step. The first render hands the popup
 * settings to the JavaScript module and builds the toolbar items. Text typed in the browser comes
 * back through the JS-invokable UpdateFooterState, which keeps textAreaValue, _prompt and Prompt
 * equal and updates the send button. A send runs GenerateContent and then FindPrompt, which raises
 * PromptRequested; the response is later handed to UpdateResponseAsync, which may replay it
 * through StreamResponse until StopResponse sets shouldStopResponse. The focused, expanded and
 * position states of the footer are kept as tokens in the FooterClass string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.DropDowns;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Popups;
using Syncfusion.Office.Markdown;

using System.ComponentModel;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The InlineAIAssist is a text-based user interface designed to interact with AI to generate content using prompts,
    /// suggestions, or specific inputs. It is typically used to create or edit text content such as sentences,
    /// paragraphs, or messages.
    /// </summary>
    public partial class SfInlineAIAssist : SfBaseComponent
    {
        private const string CONTAINER = "e-control e-inlineaiassist e-lib";

        private const string SPACE = " ";

        /// <summary>
        /// Gets or sets the unique identifier to use for the InlineAIAssist.
        /// </summary>
        /// <value>
        /// Default value is <c>string.Empty</c>.
        /// </value>
        [Parameter]
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// Defines the class/multiple classes separated by a space for the component.
        /// </summary>
        /// <value>
        /// Default value is <c>string.Empty</c>.
        /// </value>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the initial input prompt displayed in the InlineAIAssist input box.
        /// </summary>
        /// <value>
        /// Default value is <c>string.Empty</c>.
        /// </value>
        [Parameter]
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the input area where you can enter your prompts.
        /// </summary>
        /// <value>
        /// Default value is <c>new List<PromptResponse>()</c>.
        /// </value>
        [Parameter]
        public List<PromptResponse> Prompts { get; set; } = new List<PromptResponse>();

        /// <summary>
        /// Gets or sets the placeholder for the textarea.
        /// </summary>
        /// <value>
        /// Default value is <c>Ask or generate AI content..</c>.
        /// </value>
        [Parameter]
        public string Placeholder { get; set; } = "Ask or generate AI content..";

        /// <summary>
        /// Gets or sets the id of the popup target element.
        /// </summary>
        /// <value>
        /// Default value is <c>string.Empty</c>.
        /// </value>
        [Parameter]
        public string Target { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the popup height.
        /// </summary>
        /// <value>
        /// Default value is <c>"auto"</c>.
        /// </value>
        [Parameter]
        public string PopupHeight { get; set; } = "auto";

        /// <summary>
        /// Gets or sets the popup width.
        /// </summary>
        /// <value>
        /// Default value is <c>"400px"</c>.
        /// </value>
        [Parameter]
        public string PopupWidth { get; set; } = "400px";

        /// <summary>
        /// Gets or sets the Z-index of the popup.
        /// </summary>
        /// <value>
        /// Default value is <c>1000</c>.
        /// </value>
        [Parameter]
        public double ZIndex { get; set; } = 1000;

        /// <summary>
        /// Specifies the relation of the popup to the target element.
        /// </summary>
        /// <value>
        /// Default value is <c>string.Empty</c>.
        /// </value>
        [Parameter]
        public string RelateTo { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the display mode for the generated response.
        /// </summary>
        [Parameter]
        public ResponseDisplayMode ResponseMode { get; set; } = ResponseDisplayMode.Popup;

        /// <summary>
        /// Gets or sets a value indicating whether the response is streamed incrementally as it is received from the prompt request.
        /// </summary>
        /// <remarks>
        /// When set to <c>true</c>, the response text is appended progressively to the output panel as each chunk arrives.
        /// When set to <c>false</c>, the full response is returned and displayed only after the prompt request is completed.
        /// </remarks>
        [Parameter]
        public bool EnableStreaming { get; set; } = false;

        /// <summary>
        /// Gets or sets the RenderFragment that renders the child components.
        /// This content can include additional UI elements or logic to be displayed within the InlineAIAssist component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the template for the editor component.
        /// </summary>
        [Parameter]
        public RenderFragment? EditorTemplate { get; set; }

        /// <summary>
        /// Specifies the template fragment used to render custom response content.
        /// Use this to override the default response UI with consumer-defined markup or Blazor component.
        /// </summary>
        [Parameter]
        public RenderFragment<ResponseTemplateContext>? ResponseTemplate { get; set; }

        /// <summary>
        /// Triggered when the user enters a prompt in the Inline AI Assist.
        /// </summary>
        [Parameter]
        public EventCallback<PromptRequestedEventArgs> PromptRequested { get; set; }

        /// <summary>
        /// Event triggered when the component is loaded and rendered.
        /// </summary>
        [Parameter]
        public EventCallback<object> Created { get; set; }

        /// <summary>
        /// Triggers when the popup is opened.
        /// </summary>
        [Parameter]
        public EventCallback<Popups.OpenEventArgs> Opened { get; set; }

        /// <summary>
        /// Triggers when the popup is closed.
        /// </summary>
        [Parameter]
        public EventCallback<Popups.CloseEventArgs> Closed { get; set; }

        /// <summary>
        /// Matches either a paired element whose closing tag repeats the opening name through the
        /// backreference \1, such as "&lt;b&gt;hi&lt;/b&gt;", or a self-closing tag, such as
        /// "&lt;br/&gt;". A lone "&lt;br&gt;" or a text like "a &lt; b" does not match. Singleline
        /// lets the paired form span several lines. IsHtmlContent uses it to decide whether a
        /// response is already HTML or still has to be converted from markdown.
        /// </summary>
        private static readonly Regex HtmlTagRegex = new Regex("<([a-z][a-z0-9]*)\\b[^>]*>(.*?)</\\1>|<([a-z][a-z0-9]*)\\b[^>]*/>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Supplies the localized labels. Call sites dereference it with ! and use the English
        /// fallback only when GetText returns null.
        /// </summary>
        [Inject]
        private ISyncfusionStringLocalizer? Localizer { get; set; }

        /// <summary>
        /// Set by a child toolbar through UpdateFooterToolbar. It decides the footer position, and
        /// custom footer items are only used once it is set.
        /// </summary>
        internal InlineToolbar? footerToolbar { get; set; } = null;

        /// <summary>
        /// Assigned in UpdateCommandSettings together with commandItems. BuildCommandMention reads
        /// its popup size and runs only while commandItems is non-empty.
        /// </summary>
        internal CommandMenu? commandSettingsModel { get; set; } = null;

        /// <summary>
        /// Assigned in UpdateResponseSettings. Its ItemSelect callback is the only thing that
        /// reacts to a chosen response action.
        /// </summary>
        internal ResponseActions? responseSettingsModel { get; set; } = null;

        /// <summary>
        /// Null until UpdateSpeechToTextSettings runs. Each speech handler checks it before
        /// changing the listening state or raising its callbacks.
        /// </summary>
        internal InlineAIAssistSpeechToText? speechToTextSettings { get; set; } = null;

        /// <summary>
        /// Captured from the SfSpeechToText inside the speech toolbar item. It stays null when that
        /// item is not rendered or has its own Template, so callers stop listening only when it is
        /// set.
        /// </summary>
        private SfSpeechToText? speechToTextRef { get; set; }

        private List<CommandItem> commandItems { get; set; } = new List<CommandItem>();

        /// <summary>
        /// Data source of the response mention list, also handed to ResponseTemplate.
        /// BuildResponseSettingsItems rebuilds it with Accept and Discard first, followed by the
        /// custom items.
        /// </summary>
        private List<ResponseItem> responseItems { get; set; } = new List<ResponseItem>();

        /// <summary>
        /// Copy of the ResponseActions items, kept apart so responseItems can be rebuilt without
        /// adding the defaults twice.
        /// </summary>
        private List<ResponseItem> customResponseItems { get; set; } = new List<ResponseItem>();

        /// <summary>
        /// True from the start of recognition until it stops or fails. It only picks the default
        /// tooltip of the speech button.
        /// </summary>
        private bool recognitionStarted { get; set; }

        /// <summary>
        /// Last Enable value seen, so the toolbar is rebuilt only when speech-to-text is switched
        /// on or off.
        /// </summary>
        private bool previousSpeechToTextEnabled { get; set; }

        /// <summary>
        /// The default send/stop button. MapCustomFooterItemReferences can swap in the consumer's
        /// own send item, and from then on ToggleSendIcon rewrites that item's text and icon.
        /// </summary>
        private InlineToolbarItem sendButtonToolbarItem { get; set; } = new InlineToolbarItem();

        /// <summary>
        /// Gets only its icon on the first render. That icon is what IsSpeechToTextIcon looks for
        /// when the toolbar items are drawn.
        /// </summary>
        private InlineToolbarItem speechToTextButtonToolbarItem { get; set; } = new InlineToolbarItem();

        /// <summary>
        /// Two-way bound to the Transcript of SfSpeechToText. It is cleared when a final transcript
        /// is committed or recognition fails.
        /// </summary>
        private string liveTranscript { get; set; } = string.Empty;

        /// <summary>
        /// The list the toolbar actually renders. In the shown code only BuildFooterToolbarItems
        /// clears it and adds to it.
        /// </summary>
        private List<InlineToolbarItem> footerToolbarItems { get; set; } = new List<InlineToolbarItem>();

        /// <summary>
        /// Filled one item at a time by UpdateFooterToolbarItems. Entries are only appended, so
        /// registering the same item twice adds it twice.
        /// </summary>
        private List<InlineToolbarItem> customFooterToolbarItems { get; set; } = new List<InlineToolbarItem>();

        /// <summary>
        /// Set by StopResponse. While it is true, UpdateResponseAsync returns at once and
        /// StreamResponse leaves its loop. FindPrompt clears it at the start and at the end of each
        /// request.
        /// </summary>
        private bool shouldStopResponse { get; set; }

        /// <summary>
        /// Editor text as last reported by the browser, kept equal to _prompt and Prompt. It is the
        /// only input to RecomputeSendEnabled.
        /// </summary>
        private string textAreaValue { get; set; } = string.Empty;

        /// <summary>
        /// Assigned together with textAreaValue and Prompt whenever the editor text changes.
        /// </summary>
        private string _prompt = string.Empty;

        /// <summary>
        /// Captured during rendering. It stays null while there are no command items, because the
        /// command mention is then not rendered.
        /// </summary>
        private SfMention<CommandItem>? commandActionsMentionRef { get; set; }

        /// <summary>
        /// Captured during rendering. The response mention is always rendered, so this is set after
        /// the first render.
        /// </summary>
        private SfMention<ResponseItem>? responseActionsMentionRef { get; set; }

        /// <summary>
        /// Copy of Prompts taken once during initialization.
        /// </summary>
        private List<PromptResponse> _promptsData { get; set; } = new List<PromptResponse>();

        /// <summary>
        /// Raised by FindPrompt for the length of a request and lowered again when the handler
        /// returns.
        /// </summary>
        private bool shouldRestrictValueUpdate { get; set; }

        /// <summary>
        /// Space-separated class list of the footer. The focused, expanded and position tokens are
        /// added and removed one by one, so any other tokens stay in place.
        /// </summary>
        private string FooterClass = "e-footer";

        /// <summary>
        /// Generated id passed to every script call so the script side can find this instance. It
        /// is also used as ID when the consumer gives none.
        /// </summary>
        private string dataId = string.Empty;

        /// <summary>
        /// Whether the editor holds focus. It is switched together with the e-footer-focused class.
        /// </summary>
        private bool isFocused { get; set; }

        /// <summary>
        /// In Inline mode, true while a request runs. The editor is then not editable and shows
        /// typingIndicatorText followed by animated dots.
        /// </summary>
        private bool isTypingIndicatorVisible { get; set; }

        private bool isResponseRequested { get; set; }

        /// <summary>
        /// True from the start of a request until its final update, a stop or the popup closing.
        /// While it is true the button shows the stop icon and an empty editor does not open the
        /// command list.
        /// </summary>
        private bool isStreaming { get; set; }

        /// <summary>
        /// Set once the word-by-word display of a response has begun, so further
        /// UpdateResponseAsync calls do not start a second stream. It is cleared by the final
        /// update or by StopResponse.
        /// </summary>
        private bool startStreaming { get; set; }

        /// <summary>
        /// True if any command has a GroupBy value, which switches the mention field settings to
        /// grouped.
        /// </summary>
        private bool hasCommandGroupBy { get; set; }

        private bool hasResponseGroupBy { get; set; }

        /// <summary>
        /// Class chosen in updateTextAreaHeight from the script's answer about whether the editor
        /// overflows.
        /// </summary>
        private string scrollbarDisplay { get; set; } = "hide-scrollbar";

        /// <summary>
        /// HTML of the response shown in Popup mode. The output block is rendered only while it is
        /// non-empty.
        /// </summary>
        private string currentResponse { get; set; } = string.Empty;

        /// <summary>
        /// True once a response has arrived. While it is set, an emptied editor does not reopen the
        /// command list.
        /// </summary>
        private bool isResponseGenerated { get; set; }

        /// <summary>
        /// Loading flag for Popup mode. It shows the skeleton placeholder and makes GenerateContent
        /// ignore a new send until the first response update clears it.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Root element, passed to the script in the first-render initialize call.
        /// </summary>
        private ElementReference inlineAIAssist;

        /// <summary>
        /// True while the pointer is down on the footer toolbar or the toolbar has focus. In that
        /// state an editor blur caused by clicking a toolbar button keeps the focused style, and
        /// UpdateFooterState skips its re-render.
        /// </summary>
        private bool preventBlurRefresh = false;

        /// <summary>
        /// Lets a new pointer-down cancel the pending release delay of the previous one.
        /// </summary>
        private CancellationTokenSource? toolbarInteractionCts;

        private bool isFooterToolbarFocused = false;

        /// <summary>
        /// Converts responses that are not already HTML into HTML inside UpdateResponseAsync.
        /// </summary>
        private MarkdownToHtmlConverter MarkdownObj = new MarkdownToHtmlConverter();

        private string typingIndicatorText { get; set; } = string.Empty;

        /// <summary>
        /// Set by OnPopupOpenAsync and cleared by OnPopupCloseAsync, both called from the script.
        /// The command and response lists open only while it is true.
        /// </summary>
        private bool isInlinePopupOpen = false;

        /// <summary>
        /// Last Prompt value acted on. After a parameter update, a Prompt that differs from it is
        /// pushed into the editor.
        /// </summary>
        private string previousPrompt = string.Empty;

        /// <summary>
        /// Last popup settings sent. Records compare by value, so the script is updated only when
        /// one of the six values differs.
        /// </summary>
        private PopupArgs? previousPopupArgs;

        private string containerClass = string.Empty;

        /// <summary>
        /// The value equality of this positional record is what OnParametersSetAsync uses to detect
        /// changed popup settings.
        /// </summary>
        private record PopupArgs(string PopupWidth, string PopupHeight, string Target, string RelateTo, bool EnableRtl, double ZIndex);


        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The generated id keys the instance on the script side and becomes ID when none
                // is given.
                this.dataId = SfBaseUtils.GenerateID("inline-ai-assist");
                await base.OnInitializedAsync().ConfigureAwait(true);
                // Declares the script modules the component loads: its own module plus the popup
                // modules.
                ScriptModules = SfScriptModules.SfInlineAIAssist | SfScriptModules.Popup | SfScriptModules.PopupsBase;

                this.ID = !string.IsNullOrEmpty(this.ID) ? this.ID : this.dataId;
                // The editor text, the internal prompt and the comparison value all start from the
                // Prompt parameter.
                this.textAreaValue = this._prompt = this.Prompt;
                this.previousPrompt = this.Prompt;
                // A new list is built, so _promptsData is not the same list object as the Prompts
                // parameter.
                this._promptsData = new List<PromptResponse>(this.Prompts);

                // footerToolbar is still null at this point. The position class is computed again
                // when a child toolbar registers through UpdateFooterToolbar.
                UpdateFooterPositionClass();

                // Build response settings items on initialization
                BuildResponseSettingsItems();
            }
            catch (NullReferenceException ex)
            {
                // Only null-reference and invalid-operation exceptions are caught and written to
                // the console. Any other exception reaches the renderer.
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles parameter changes for the component, including CSS class updates,
        /// popup property changes, and prompt synchronization.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                await base.OnParametersSetAsync().ConfigureAwait(true);
                // Build container class
                if (!string.IsNullOrEmpty(this.CssClass))
                {
                    // For example, CssClass "dark" gives "e-control e-inlineaiassist e-lib dark".
                    this.containerClass = "e-control e-inlineaiassist e-lib " + this.CssClass;
                }
                else
                {
                    this.containerClass = "e-control e-inlineaiassist e-lib";
                }
                // EnableRtl comes from the global service options, so switching to right-to-left
                // also counts as a change of popup settings.
                PopupArgs currentPopupArgs = new(this.PopupWidth, this.PopupHeight, this.Target, this.RelateTo, this.SyncfusionService.options.EnableRtl, this.ZIndex);
                // previousPopupArgs is null on the first pass, so the first call always stores the
                // settings. While the component is not yet rendered only the record is kept,
                // because the first-render initialize call sends the same values itself.
                if (!currentPopupArgs.Equals(previousPopupArgs))
                {
                    previousPopupArgs = currentPopupArgs;
                    if (!string.IsNullOrEmpty(this.dataId) && this.IsRendered)
                    {
                        var popupArgs = new { popupWidth = this.PopupWidth, popupHeight = this.PopupHeight, target = this.Target, relateTo = this.RelateTo, enableRtl = this.SyncfusionService.options.EnableRtl, zIndex = this.ZIndex };
                        await InvokeMethod("sfBlazor.InlineAIAssist.updatePopupProperties", this.dataId, popupArgs).ConfigureAwait(true);
                    }
                }

                // The parent changed Prompt. The text in the browser editor is replaced, and
                // UpdateFooterValue then brings the send button, height and focus style in line
                // with it.
                if (this.previousPrompt != this.Prompt)
                {
                    this.previousPrompt = this.Prompt;
                    this.textAreaValue = this._prompt = this.Prompt;
                    await UpdateFooterValue(this.Prompt);
                }
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
                // All setup runs once, on the first render. Later renders only call the base
                // method.
                if (firstRender)
                {
                    {
                        var popupArgs = new { popupHeight = this.PopupHeight, popupWidth = this.PopupWidth, zIndex = this.ZIndex, target = this.Target, relateToEl = this.RelateTo, enableRtl = this.SyncfusionService.options.EnableRtl };
                        // textAreaID must equal the id BuildFooterEditor gives the editable div
                        // ("assistTextContainer-" + ID), and value seeds the editor with the
                        // initial Prompt.
                        var args = new Dictionary<string, object?>
                        {
                            { "dataId", this.dataId },
                            { "popupArgs", popupArgs },
                            { "element", this.inlineAIAssist },
                            { "textAreaID", $"assistTextContainer-{ID}" },
                            { "dotNetRef", this.DotnetObjectReference },
                            { "value", this.Prompt },
                            { "stopResponseText", Localizer!.GetText("InlineAIAssist_StopResponseText") ?? "Stop Responding" },
                            { "enableRtl", this.SyncfusionService.options.EnableRtl }
                        };

                        // Runs before the other script calls below, which address this instance by
                        // the same dataId.
                        await InvokeMethod("sfBlazor.InlineAIAssist.initialize", args).ConfigureAwait(true);
                        // Created is raised after the script has been initialized, with a null
                        // argument.
                        if (this.Created.HasDelegate)
                        {
                            await this.Created.InvokeAsync(null).ConfigureAwait(true);
                        }
                    }

                    UpdateFooterPositionClass();

                    // The speech button gets only its icon here. It is added to the toolbar later,
                    // only when speech-to-text is enabled.
                    speechToTextButtonToolbarItem.UpdateFooterToolbar(string.Empty, "e-icons e-inline-assist-speech-to-text");

                    // Initialize footer toolbar items
                    BuildFooterToolbarItems();

                    // Map custom send button if exists
                    MapCustomFooterItemReferences();

                    // Bind mention keydown handler
                    await InvokeMethod("sfBlazor.InlineAIAssist.bindMentionKeyHandler", this.dataId).ConfigureAwait(true);

                    // Initialize send button state
                    UpdateSendButtonToolbarItem();

                    // Trigger UI update
                    await RefreshView().ConfigureAwait(true);
                }
            }
            catch (InvalidOperationException ex)
            {
                // Each exception type is only logged. Whatever setup came after the failing step
                // is skipped for this render.
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine("TimeoutException occurred: " + ex.Message);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The token source is the only disposable field owned here. Setting it to null
                // makes later ?. calls skip it.
                this.toolbarInteractionCts?.Dispose();
                this.toolbarInteractionCts = null;
            }
            base.Dispose(disposing);
        }

        /// <inheritdoc />
        internal override async void ComponentDispose()
        {
            try
            {
                base.ComponentDispose();

                // The script instance exists only after the first render, so destroy is sent only
                // once the component has rendered.
                if (this.IsRendered)
                {
                    await InvokeMethod("sfBlazor.InlineAIAssist.destroy", this.dataId).ConfigureAwait(true);
                }
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Reduces an icon class string to the base send or stop icon by its prefix, dropping any
        /// state tokens after it. For example, "e-icons e-inline-send disabled" becomes "e-icons
        /// e-inline-send". Any other value comes back trimmed, and blank input gives an empty
        /// string.
        /// </summary>
        private static string BaseIconCss(string iconCss)
        {
            if (string.IsNullOrWhiteSpace(iconCss))
            {
                return string.Empty;
            }

            string value = iconCss.Trim();
            if (value.StartsWith("e-icons e-inline-send", StringComparison.Ordinal))
            {
                return "e-icons e-inline-send";
            }

            if (value.StartsWith("e-icons e-inline-stop", StringComparison.Ordinal))
            {
                return "e-icons e-inline-stop";
            }

            return value;
        }

        /// <summary>
        /// Decides whether a response is already HTML, which is rendered as it is, or markdown,
        /// which is converted. Blank text is not HTML. An inline code span or a fenced block
        /// containing "&lt;" makes the whole text count as markdown, so "Use `&lt;div&gt;`" is
        /// converted and the tag shows as code. Otherwise any paired or self-closing tag makes it
        /// HTML: "Hi &lt;b&gt;there&lt;/b&gt;" gives true and "2 &lt; 3" gives false.
        /// </summary>
        private static bool IsHtmlContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return false;
            }

            // If the string has any markdown HTML the user wants shown as-is rendered inside backticks, treat as plain text so renderer escapes it.
            if (Regex.IsMatch(content, "`[^`]*<[^`]*`"))
            {
                return false;
            }

            // Also check fenced code blocks
            if (Regex.IsMatch(content, "```[\\s\\S]*?<[\\s\\S]*?```"))
            {
                return false;
            }

            return HtmlTagRegex.IsMatch(content);
        }

        /// <summary>
        /// While a request is in progress the button becomes the stop button with the localized
        /// stop label, and both visibility flags are false. Otherwise it goes back to the send
        /// state computed from the editor text.
        /// </summary>
        private void ToggleSendIcon()
        {
            if (isStreaming)
            {
                sendButtonToolbarItem.UpdateFooterToolbar(Localizer!.GetText("InlineAIAssist_StopResponseText") ?? "Stop Responding", "e-icons e-inline-stop");
                sendButtonToolbarItem.UpdateFooterToolbarVisiblity(false, false);
            }
            else
            {
                UpdateSendButtonToolbarItem();
            }
        }

        /// <summary>
        /// With an EditorTemplate this component does not render the toolbar, so switching the send
        /// icon is left to the script. Without a template this call does nothing.
        /// </summary>
        private async Task ToggleFooterTemplateSendIcon()
        {
            if (EditorTemplate != null)
            {
                await InvokeMethod("sfBlazor.InlineAIAssist.toggleCustomSendIcon", this.dataId).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Builds the send state from the editor text. For example, text "  " gives the class
        /// "e-icons e-inline-send disabled" and passes true as the second visibility flag.
        /// BaseIconCss strips the state suffix again when the item is clicked.
        /// </summary>
        private void UpdateSendButtonToolbarItem()
        {
            bool isSendEnabled = RecomputeSendEnabled();
            string enabledState = isSendEnabled ? "enabled" : "disabled";
            string cssClass = $"e-icons e-inline-send {enabledState}";

            sendButtonToolbarItem.UpdateFooterToolbar(Localizer!.GetText("InlineAIAssist_Send") ?? "Send", cssClass);
            sendButtonToolbarItem.UpdateFooterToolbarVisiblity(false, !isSendEnabled);
        }

        /// <summary>
        /// Runs one request. Without a PromptRequested handler only the reset at the end runs. With
        /// a handler it marks the request as in progress (a typing indicator in Inline mode, the
        /// skeleton in Popup mode), turns the button into stop, and appends a Prompts entry whose
        /// response UpdateResponseAsync later fills. It then renders and awaits the handler. When
        /// the handler returns, the loading and streaming flags and the icon are reset, whether or
        /// not a response arrived.
        /// </summary>
        private async Task FindPrompt(string userPrompt)
        {
            currentResponse = string.Empty;
            PromptRequestedEventArgs eventArgs = new PromptRequestedEventArgs();

            if (PromptRequested.HasDelegate)
            {
                isResponseRequested = true;
                this.shouldStopResponse = false;
                this.isStreaming = true;

                if (ResponseMode == ResponseDisplayMode.Inline)
                {
                    string indicatorText = this.Localizer!.GetText("InlineAIAssist_ThinkingIndicatorText") ?? "Thinking";
                    await ShowTypingIndicatorAsync(indicatorText);
                }
                else
                {
                    isLoaded = true;
                }

                ToggleSendIcon();
                await ToggleFooterTemplateSendIcon().ConfigureAwait(true);
                shouldRestrictValueUpdate = true;

                eventArgs = new PromptRequestedEventArgs() { Cancel = false, Prompt = userPrompt };
                var newPromptResponse = new PromptResponse() { Prompt = userPrompt };
                Prompts.Add(newPromptResponse);

                // Renders before awaiting the handler, so the indicator or skeleton and the stop
                // icon appear while the handler works.
                await RefreshView();

                // Trigger the prompt requested event for the user to process the request
                await PromptRequested.InvokeAsync(eventArgs).ConfigureAwait(true);
            }

            // Reset states after request processing
            isLoaded = false;
            // Reached after the handler finishes, even if a final update has already cleared these
            // flags. Setting isStreaming to false turns the button back into send.
            isStreaming = false;
            ToggleSendIcon();
            await ToggleFooterTemplateSendIcon().ConfigureAwait(true);
            shouldRestrictValueUpdate = false;
            this.shouldStopResponse = false;
        }

        /// <summary>
        /// Runs on pointer-down in the toolbar area. It stops blur handling and replaces the
        /// release token, which cancels the delay of any earlier interaction.
        /// </summary>
        private void BeginToolbarInteraction()
        {
            this.preventBlurRefresh = true;
            this.toolbarInteractionCts?.Cancel();
            this.toolbarInteractionCts = new CancellationTokenSource();
        }

        /// <summary>
        /// Runs on pointer-up. It waits 75 ms so the click and any focus change are handled before
        /// blur handling resumes; a new pointer-down cancels the token and ends the wait early.
        /// Afterwards, if neither the editor nor the toolbar has focus, the footer loses its
        /// focused style.
        /// </summary>
        private async Task EndToolbarInteractionAsync()
        {
            // Without an active source the delay cannot be cancelled and always runs the full 75
            // ms.
            CancellationToken token = this.toolbarInteractionCts?.Token ?? CancellationToken.None;
            try
            {
                await Task.Delay(75, token).ConfigureAwait(true);
            }
            catch (TaskCanceledException)
            {
            }

            this.preventBlurRefresh = false;
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Wraps the clicked toolbar item in a temporary InlineToolbarItem and raises the
        /// consumer's ItemClick first. The built-in send or stop action runs only if the consumer
        /// did not set Cancel.
        /// </summary>
        private async Task OnFooterToolbarClicked(ClickEventArgs args)
        {
            // Disposed when the method ends. It is only passed to the event and to the built-in
            // handler.
            using var toolbarItem = new InlineToolbarItem();
            toolbarItem.UpdateFooterToolbar(args.Item, null, null);

            if (footerToolbar != null && footerToolbar.ItemClick.HasDelegate)
            {
                ToolbarItemClickEventArgs eventArgs = new ToolbarItemClickEventArgs
                {
                    Cancel = false,
                    Item = toolbarItem,
                    Event = args.OriginalEvent
                };
                await footerToolbar.ItemClick.InvokeAsync(eventArgs).ConfigureAwait(true);
                if (eventArgs.Cancel)
                {
                    return;
                }
            }

            await HandleFooterToolbarItemClick(toolbarItem).ConfigureAwait(true);
        }

        /// <summary>
        /// Chooses the action from the normalized icon: any send icon generates content, the stop
        /// icon stops the response, and any other item only causes a re-render.
        /// </summary>
        private async Task HandleFooterToolbarItemClick(InlineToolbarItem item)
        {
            string baseCss = BaseIconCss(item.IconCss);
            if (IsSendIcon(baseCss))
            {
                await GenerateContent();
            }
            else if (baseCss == "e-icons e-inline-stop")
            {
                await StopResponse();
            }

            await RefreshView();
        }

        private bool RecomputeSendEnabled()
        {
            return !string.IsNullOrWhiteSpace(textAreaValue);
        }

        /// <summary>
        /// Sets shouldStopResponse first so a running stream or a later UpdateResponseAsync drops
        /// further text. It then clears the loading and streaming flags and the displayed response
        /// and switches the icon back. The last Prompts entry keeps the text it had already
        /// received.
        /// </summary>
        private async Task StopResponse()
        {
            this.shouldStopResponse = true;

            if (ResponseMode == ResponseDisplayMode.Inline)
            {
                await HideTypingIndicatorAsync();
            }

            isLoaded = false;
            isStreaming = false;
            this.startStreaming = false;
            this.currentResponse = string.Empty;
            ToggleSendIcon();
            await ToggleFooterTemplateSendIcon().ConfigureAwait(true);
            await RefreshView();
        }

        /// <summary>
        /// Ignored while isLoaded, that is while a Popup-mode request waits for its first text. It
        /// takes the current text, clears the editor on both the .NET and the browser side,
        /// collapses and resizes the footer, and only then sends the request, so the editor stays
        /// empty while the request runs.
        /// </summary>
        private async Task GenerateContent()
        {
            if (!isLoaded)
            {
                // Stop any active speech recognition before sending the prompt
                if (speechToTextRef != null)
                {
                    // Stopping before the text is read keeps a late transcript from being added
                    // after the editor has been cleared.
                    await speechToTextRef.StopListeningAsync().ConfigureAwait(true);
                }

                string userPrompt = textAreaValue;
                textAreaValue = _prompt = Prompt = string.Empty;
                await InvokeMethod("sfBlazor.InlineAIAssist.emptyFooterValue", dataId).ConfigureAwait(true);
                SetFooterExpandedState(false);
                ToggleSendIcon();
                await updateTextAreaHeight(false).ConfigureAwait(true);
                await FindPrompt(userPrompt).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Enter without Shift acts by source. From the editor it sends only when nothing is
        /// loading and the text is not blank; the "sendicon" source always sends and the
        /// "stopresponse" source always stops. Shift+Enter and other keys do nothing here.
        /// </summary>
        private async Task HandleKeyDownAction(KeyboardEventArgs e, string value)
        {
            if (e.Key == "Enter" && !e.ShiftKey
            )
            {
                if (!isLoaded && value == "textarea" && RecomputeSendEnabled())
                {
                    await GenerateContent();
                }
                if (value == "sendicon")
                {
                    await GenerateContent();
                }
                if (value == "stopresponse")
                {
                    await StopResponse();
                }
            }
        }

        /// <summary>
        /// Updates the footer state when the value or the expanded state of the input changes.
        /// </summary>
        /// <param name="value">The current text of the input.</param>
        /// <param name="isExpanded">Whether the footer is expanded.</param>
        /// <param name="isScrollbarNeeded">Whether a scrollbar is needed.</param>
        /// <param name="isFromInput">Whether the change comes from user input.</param>
        [JSInvokable, EditorBrowsable(EditorBrowsableState.Never)]
        public async Task UpdateFooterState(string value, bool isExpanded, bool isScrollbarNeeded, bool isFromInput)
        {
            SetFooterExpandedState(isExpanded);
            // A null value from the script is treated as empty text.
            string normalizedValue = value ?? string.Empty;
            bool textChanged = !string.Equals(textAreaValue, normalizedValue, StringComparison.Ordinal);
            // Runs even when the text is unchanged, so an editor re-reported as empty still shows
            // the command list.
            await UpdateMentionPopupVisibility(normalizedValue);
            if (textChanged)
            {
                textAreaValue = _prompt = Prompt = normalizedValue;
                ToggleSendIcon();
                if (!preventBlurRefresh)
                {
                    await RefreshView();
                }
            }
            if (isExpanded)
            {
                await HideMentionPopupsAsync();
            }
        }

        /// <summary>
        /// Returns the consumer's position, or Inline when there is no toolbar or it is set to
        /// Default.
        /// </summary>
        private ToolbarPosition GetFooterPosition()
        {
            return footerToolbar != null && footerToolbar.ToolbarPosition != ToolbarPosition.Default
                ? footerToolbar.ToolbarPosition
                : ToolbarPosition.Inline;
        }

        /// <summary>
        /// Removes both position tokens and then adds the one for the current position. For
        /// example, "e-footer e-toolbar-inline e-footer-focused" with Bottom becomes "e-footer
        /// e-footer-focused e-toolbar-bottom".
        /// </summary>
        private void UpdateFooterPositionClass()
        {
            FooterClass = string.Join(" ",
            FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                       .Where(c => !string.Equals(c, "e-toolbar-bottom", StringComparison.Ordinal) &&
                                    !string.Equals(c, "e-toolbar-inline", StringComparison.Ordinal))
            );
            ToolbarPosition position = GetFooterPosition();

            if (position == ToolbarPosition.Bottom)
            {
                UpdateFooterClass("e-toolbar-bottom");
            }
            else if (position == ToolbarPosition.Default)
            {
                UpdateFooterClass("e-toolbar-inline");
            }
        }

        /// <summary>
        /// Appends a token only once. Contains is a substring check, so a token that already
        /// appears inside a longer class name counts as present.
        /// </summary>
        private void UpdateFooterClass(string className)
        {
            if (!FooterClass.Contains(className, StringComparison.Ordinal))
            {
                FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                    ? className
                    : FooterClass + " " + className;
            }
        }

        /// <summary>
        /// Marks the toolbar as focused, which keeps HandleFooterBlur from removing the focused
        /// style while focus moves from the editor to a button.
        /// </summary>
        private void HandleFooterToolbarFocusIn()
        {
            this.isFooterToolbarFocused = true;
            this.preventBlurRefresh = true;
        }

        /// <summary>
        /// Clears both toolbar flags. If the editor is not focused either, the footer then loses
        /// its focused style.
        /// </summary>
        private async Task HandleFooterToolbarFocusOut()
        {
            isFooterToolbarFocused = false;
            this.preventBlurRefresh = false;
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Marks the editor as focused and adds e-footer-focused once. Repeated focus events change
        /// nothing.
        /// </summary>
        private async Task HandleFooterFocus()
        {
            if (!isFocused)
            {
                isFocused = true;
                if (!FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                        ? "e-footer-focused"
                        : FooterClass + " e-footer-focused";
                }
            }
        }

        /// <summary>
        /// Drops the focused state only when no toolbar interaction or toolbar focus holds it. A
        /// blur ignored here is handled later by EndToolbarInteractionAsync or
        /// HandleFooterToolbarFocusOut.
        /// </summary>
        private async Task HandleFooterBlur()
        {
            if (isFocused && !preventBlurRefresh && !this.isFooterToolbarFocused)
            {
                isFocused = false;
                if (FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    FooterClass = string.Join(" ",
                        FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                                   .Where(c => !string.Equals(c, "e-footer-focused", StringComparison.Ordinal))
                    );
                }
            }
        }

        /// <summary>
        /// Adds or removes e-footer-expanded. Removal filters whole tokens, so the other classes
        /// keep their order.
        /// </summary>
        private void SetFooterExpandedState(bool isExpanded)
        {
            if (isExpanded)
            {
                if (!FooterClass.Contains("e-footer-expanded", StringComparison.Ordinal))
                {
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                        ? "e-footer-expanded"
                        : FooterClass + " e-footer-expanded";
                }
            }
            else
            {
                FooterClass = string.Join(" ",
                    FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                               .Where(cls => !string.Equals(cls, "e-footer-expanded", StringComparison.Ordinal))
                );
            }
        }

        /// <summary>
        /// Asks the script to recompute the editor height; toRefresh is sent as the inverse of
        /// toUpdateServer. The boolean it returns selects the scrollbar class.
        /// </summary>
        private async Task updateTextAreaHeight(bool toUpdateServer = false)
        {
            var args = new Dictionary<string, object?>
            {
                { "dataId", this.dataId },
                { "toRefresh", !toUpdateServer }
            };
            bool isScrollbarNeeded = await InvokeMethod<bool>("sfBlazor.InlineAIAssist.updateTextArea", false, args).ConfigureAwait(true);

            scrollbarDisplay = isScrollbarNeeded ? "show-scrollbar" : "hide-scrollbar";
        }

        /// <summary>
        /// Writes the text into the browser editor, then updates the send icon, the height and the
        /// focused style, and re-renders. It serves both parent Prompt changes and speech
        /// transcripts.
        /// </summary>
        private async Task UpdateFooterValue(string prompt)
        {
            var ejsData = new Dictionary<string, object?>
            {
                { "dataId", dataId },
                { "value", prompt }
            };
            await InvokeMethod("sfBlazor.InlineAIAssist.updateFooterValue", ejsData);

            ToggleSendIcon();
            await updateTextAreaHeight(false);
            await HandleFooterFocus();
            await RefreshView();
        }

        /// <summary>
        /// Called by the child toolbar to register itself. The position class is then recomputed
        /// from its ToolbarPosition.
        /// </summary>
        internal async Task UpdateFooterToolbar(InlineToolbar view)
        {
            this.footerToolbar = view;
            UpdateFooterPositionClass();
            await RefreshView();
        }

        /// <summary>
        /// A missing or empty Commands list leaves the previous commandItems in place. The model
        /// itself is replaced either way.
        /// </summary>
        internal async Task UpdateCommandSettings(CommandMenu view)
        {
            commandSettingsModel = view;
            if (view?.Commands != null && view.Commands.Count > 0)
            {
                commandItems = new List<CommandItem>(view.Commands);
                // Any command with a GroupBy value switches the mention list to grouped field
                // settings.
                hasCommandGroupBy = commandItems.Any(cmd => !string.IsNullOrEmpty(cmd.GroupBy));
            }
        }

        /// <summary>
        /// As with commands, an empty Items list keeps the earlier custom items. The list is still
        /// rebuilt in either case.
        /// </summary>
        internal async Task UpdateResponseSettings(ResponseActions view)
        {
            responseSettingsModel = view;
            if (view?.Items != null && view.Items.Count > 0)
            {
                customResponseItems = new List<ResponseItem>(view.Items);
            }
            BuildResponseSettingsItems();
        }

        /// <summary>
        /// Resets responseItems to Accept, Discard and then any custom items; two custom items, for
        /// example, give four entries. The labels of the two built-in items are fixed English
        /// strings.
        /// </summary>
        private void BuildResponseSettingsItems()
        {
            // Default items
            var acceptItem = new ResponseItem { Label = "Accept", IconCss = "e-icons e-inline-accept" };
            var discardItem = new ResponseItem { Label = "Discard", IconCss = "e-icons e-inline-discard" };

            // Clear existing items
            responseItems.Clear();

            // If responseSettingsModel is not null and has custom items, append them after the defaults
            if (responseSettingsModel != null && customResponseItems.Count > 0)
            {
                // Add custom items
                responseItems.Add(acceptItem);
                responseItems.Add(discardItem);
                foreach (var item in customResponseItems)
                {
                    responseItems.Add(item);
                }
            }
            else
            {
                // Add default items
                responseItems.Add(acceptItem);
                responseItems.Add(discardItem);
            }

            // Check if any items have GroupBy to determine field settings
            hasResponseGroupBy = responseItems.Any(item => !string.IsNullOrEmpty(item.GroupBy));
        }

        /// <summary>
        /// Each child toolbar item registers here. The rendered list is rebuilt, a custom send item
        /// takes over as the send button, and its enabled state is refreshed at once.
        /// </summary>
        internal async Task UpdateFooterToolbarItems(InlineToolbarItem footerToolbarItem)
        {
            customFooterToolbarItems.Add(footerToolbarItem);
            BuildFooterToolbarItems();

            // Map custom items if needed (e.g., custom send button)
            MapCustomFooterItemReferences();
            UpdateSendButtonToolbarItem();
            await RefreshView();
        }

        /// <summary>
        /// Replays a whole response word by word. It splits on single spaces, appends each word to
        /// the builder and shows the growing prefix through UpdateResponseAsync with isFinalUpdate
        /// false, pausing 10 ms between words. For example, "a b c" shows "a", then "a b", then "a
        /// b c", followed by the full text as the final update. It returns early once
        /// shouldStopResponse is set.
        /// </summary>
        private async Task StreamResponse(string response)
        {
            var parts = response.Split(' ');
            StringBuilder responseBuilder = new StringBuilder(response.Length);

            foreach (var part in parts)
            {
                // Set inside the loop so the nested UpdateResponseAsync calls skip their streaming
                // branch and only render the prefix.
                this.startStreaming = true;
                if (this.shouldStopResponse)
                {
                    return;
                }

                // The separator goes only between words, so each prefix matches the original text
                // up to that word.
                if (responseBuilder.Length > 0)
                {
                    responseBuilder.Append(' ');
                }
                responseBuilder.Append(part);

                // Runs the update on the renderer's dispatcher.
                await this.InvokeAsync(async () =>
                {
                    await UpdateResponseAsync(responseBuilder.ToString(), false).ConfigureAwait(true);
                    return;
                }).ConfigureAwait(true);
                await Task.Delay(10).ConfigureAwait(true);
            }

            // The whole answer is the final update, which shows the response actions.
            await UpdateResponseAsync(response).ConfigureAwait(true);
            // The final update has already cleared this flag. Clearing it again also covers a
            // final update that returned early.
            this.startStreaming = false;

            if (ResponseMode == ResponseDisplayMode.Inline)
            {
                await HideTypingIndicatorAsync();
            }
            return;
        }

        /// <summary>
        /// Calls StateHasChanged through InvokeAsync, so it can be used from any of the async paths
        /// here, including script callbacks.
        /// </summary>
        private async Task RefreshView()
        {
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        /// <summary>
        /// Makes the first custom item whose icon contains "e-inline-send" the send button, so the
        /// send/stop switching changes that item. Without such an item the default button stays.
        /// </summary>
        private void MapCustomFooterItemReferences()
        {
            if (footerToolbar == null || customFooterToolbarItems.Count == 0)
            {
                return;
            }

            var sendToolbarItem = customFooterToolbarItems.FirstOrDefault(i => IsSendIcon(i.IconCss));
            if (sendToolbarItem != null)
            {
                sendButtonToolbarItem = sendToolbarItem;
            }
        }

        /// <summary>
        /// With custom items (used only once a toolbar has registered), the customs come first,
        /// then the default speech button if speech is enabled and none is provided, then the
        /// default send button if none is provided. Without custom items the list is the speech
        /// button (if enabled) followed by send. For example, a custom [Attach] with speech enabled
        /// gives Attach, speech, send.
        /// </summary>
        private void BuildFooterToolbarItems()
        {
            footerToolbarItems.Clear();

            bool hasCustomItems = footerToolbar != null && customFooterToolbarItems.Count > 0;
            bool isSpeechToTextEnabled = speechToTextSettings != null && speechToTextSettings.Enable;

            if (hasCustomItems)
            {
                foreach (var item in customFooterToolbarItems)
                {
                    footerToolbarItems.Add(item);
                }

                // Add speech-to-text button if custom speech-to-text item doesn't exist and speech-to-text is enabled
                if (isSpeechToTextEnabled && !HasCustomSpeechToTextItem())
                {
                    footerToolbarItems.Add(speechToTextButtonToolbarItem);
                }

                // Add default send button if custom send item doesn't exist
                if (!HasCustomSendItem())
                {
                    footerToolbarItems.Add(sendButtonToolbarItem);
                }
            }
            else
            {
                // Add speech-to-text button first if enabled
                if (isSpeechToTextEnabled)
                {
                    footerToolbarItems.Add(speechToTextButtonToolbarItem);
                }
                footerToolbarItems.Add(sendButtonToolbarItem); // Just the default send button
            }
        }

        private bool HasCustomSendItem()
        {
            return customFooterToolbarItems.Any(i => IsSendIcon(i.IconCss));
        }

        /// <summary>
        /// A substring check, so any icon class containing "e-inline-send" counts as a send item.
        /// </summary>
        private static bool IsSendIcon(string iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) &&
                   iconCss.Contains("e-inline-send", StringComparison.Ordinal);
        }

        private bool HasCustomSpeechToTextItem()
        {
            return customFooterToolbarItems.Any(i => IsSpeechToTextIcon(i.IconCss));
        }

        private static bool IsSpeechToTextIcon(string iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) &&
                   iconCss.Contains("e-inline-assist-speech-to-text", StringComparison.Ordinal);
        }

        /// <summary>
        /// Null settings count as disabled. The toolbar is rebuilt only when Enable changes; other
        /// setting changes take effect at the next render.
        /// </summary>
        internal void UpdateSpeechToTextSettings(InlineAIAssistSpeechToText settings)
        {
            var enableSpeechToText = settings?.Enable ?? false;

            // Update settings
            speechToTextSettings = settings;

            // Only rebuild toolbar items if speech-to-text enable state changed
            if (enableSpeechToText != this.previousSpeechToTextEnabled)
            {
                this.previousSpeechToTextEnabled = enableSpeechToText;
                BuildFooterToolbarItems();
                RefreshView();
            }
        }

        /// <summary>
        /// Stores the reported listening state on the settings object and forwards the event to the
        /// consumer.
        /// </summary>
        private async Task OnSpeechToTextStarted(SpeechRecognitionStartedEventArgs args)
        {
            if (speechToTextSettings != null)
            {
                this.recognitionStarted = true;
                speechToTextSettings.UpdateListeningState(args.State);
                if (speechToTextSettings.RecognitionStart.HasDelegate)
                {
                    await speechToTextSettings.RecognitionStart.InvokeAsync(args).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Mirrors the start handler: clears recognitionStarted, stores the state and forwards the
        /// event.
        /// </summary>
        private async Task OnSpeechToTextStopped(SpeechRecognitionStoppedEventArgs args)
        {
            if (speechToTextSettings != null)
            {
                this.recognitionStarted = false;
                speechToTextSettings.UpdateListeningState(args.State);
                if (speechToTextSettings.RecognitionStop.HasDelegate)
                {
                    await speechToTextSettings.RecognitionStop.InvokeAsync(args).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Forces the state to Inactive whatever was reported, discards any interim transcript, and
        /// re-renders even when there are no settings.
        /// </summary>
        private async Task OnSpeechToTextError(SpeechRecognitionErrorEventArgs args)
        {
            if (speechToTextSettings != null)
            {
                this.recognitionStarted = false;
                speechToTextSettings.UpdateListeningState(SpeechToTextState.Inactive);
                if (speechToTextSettings.RecognitionError.HasDelegate)
                {
                    await speechToTextSettings.RecognitionError.InvokeAsync(args).ConfigureAwait(true);
                }
            }
            this.liveTranscript = string.Empty;

            await RefreshView();
        }

        /// <summary>
        /// An interim result is previewed as Prompt plus a space plus the partial transcript,
        /// without changing Prompt, so each interim replaces the last one. A final result is
        /// appended to Prompt for good. For example, with Prompt "Hello", the interim "wor" shows
        /// "Hello wor", and the final "world" makes Prompt "Hello world".
        /// </summary>
        private async Task OnSpeechToTextTranscriptChanging(TranscriptChangeEventArgs args)
        {
            if (speechToTextSettings != null)
            {
                if (args.IsInterimResult)
                {
                    // Interim result - show live preview but don't commit yet
                    string liveTextPreview = (Prompt?.Length > 0) ? Prompt + " " + args.Transcript : args.Transcript;
                    await UpdateFooterValue(liveTextPreview).ConfigureAwait(true);
                }
                else
                {
                    // Final result - commit to Prompt
                    Prompt = Prompt + ((Prompt?.Length > 0) ? " " : string.Empty) + args.Transcript;
                    liveTranscript = string.Empty;
                    this._prompt = this.textAreaValue = Prompt;
                    await UpdateFooterValue(Prompt);
                }
                speechToTextSettings.UpdateTranscript(args.Transcript);
                if (speechToTextSettings.TranscriptChanged.HasDelegate)
                {
                    await speechToTextSettings.TranscriptChanged.InvokeAsync(args).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Opens the command list when the editor is empty, no response is shown or streaming, and
        /// there are commands. In every other case both lists are hidden.
        /// </summary>
        private async Task UpdateMentionPopupVisibility(string textAreaContent)
        {
            if (string.IsNullOrEmpty(textAreaContent) && !isResponseGenerated && !isStreaming && commandActionsMentionRef != null && commandItems.Count > 0)
            {
                await commandActionsMentionRef.ShowPopupAsync().ConfigureAwait(true);
                var popupId = commandActionsMentionRef.ID + "_popup";

                // The script positions the list after it is shown, finding it by the mention's id
                // plus "_popup".
                await InvokeMethod("sfBlazor.InlineAIAssist.positionMentionPopup", dataId, popupId).ConfigureAwait(true);
            }
            else
            {
                await HideMentionPopupsAsync();
            }
        }

        /// <summary>
        /// Opens the command list only while the assist popup is open. Focus is moved to the editor
        /// first, because the mention is attached to that element.
        /// </summary>
        private async Task ShowCommandActionPopup()
        {
            if (!this.isInlinePopupOpen)
            {
                return;
            }
            if (commandActionsMentionRef != null && commandItems.Count > 0)
            {
                await InvokeMethod("sfBlazor.InlineAIAssist.setTextAreaFocus", dataId).ConfigureAwait(true);
                await commandActionsMentionRef.ShowPopupAsync().ConfigureAwait(true);
                var popupId = commandActionsMentionRef.ID + "_popup";
                await InvokeMethod("sfBlazor.InlineAIAssist.positionMentionPopup", dataId, popupId).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Called after a final response update. It shows Accept, Discard and any custom actions,
        /// again only while the popup is open.
        /// </summary>
        private async Task ShowResponseActionPopup()
        {
            if (!this.isInlinePopupOpen)
            {
                return;
            }
            if (responseActionsMentionRef != null && responseItems.Count > 0)
            {
                await InvokeMethod("sfBlazor.InlineAIAssist.setTextAreaFocus", dataId).ConfigureAwait(true);
                await responseActionsMentionRef.ShowPopupAsync().ConfigureAwait(true);
                var popupId = responseActionsMentionRef.ID + "_popup";

                await InvokeMethod("sfBlazor.InlineAIAssist.positionMentionPopup", dataId, popupId).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Triggers when the AI Assist popup is closed.
        /// </summary>
        [JSInvokable, EditorBrowsable(EditorBrowsableState.Never)]
        public async Task OnPopupCloseAsync()
        {
            if (!string.IsNullOrEmpty(this.Prompt))
            {
                await InvokeMethod("sfBlazor.InlineAIAssist.emptyFooterValue", dataId).ConfigureAwait(true);
            }
            this.isInlinePopupOpen = false;
            await HideMentionPopupsAsync();
            // Stop speech recognition if active when popup closes
            if (speechToTextRef != null)
            {
                await speechToTextRef.StopListeningAsync().ConfigureAwait(true);
            }
            textAreaValue = _prompt = Prompt = string.Empty;
            currentResponse = string.Empty;
            this.isResponseGenerated = false;
            this.isLoaded = false;
            this.isStreaming = false;
            await HideTypingIndicatorAsync().ConfigureAwait(true);
            ToggleSendIcon();

            if (Closed.HasDelegate)
            {
                await Closed.InvokeAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Triggers when the AI Assist popup is opened.
        /// </summary>
        [JSInvokable, EditorBrowsable(EditorBrowsableState.Never)]
        public async Task OnPopupOpenAsync()
        {
            // Clears the previous response so a reopened popup starts without output.
            this.isInlinePopupOpen = true;
            currentResponse = string.Empty;

            if (Opened.HasDelegate)
            {
                await Opened.InvokeAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Cancels the mention's own insertion, so the command label never lands in the editor.
        /// Instead it raises ItemSelect and, unless that was cancelled or the command has no
        /// Prompt, sends the command's Prompt as a request.
        /// </summary>
        private async Task OnCommandItemSelecting(MentionValueSelectingEventArgs<CommandItem> args)
        {
            await InvokeMethod("sfBlazor.InlineAIAssist.setTextAreaFocus", dataId).ConfigureAwait(true);
            if (commandActionsMentionRef != null)
            {
                await commandActionsMentionRef.HidePopupAsync().ConfigureAwait(true);
                // Short pause after hiding, as in HideMentionPopupsAsync, before the selection is
                // processed.
                await Task.Delay(5).ConfigureAwait(true);
            }

            args.Cancel = true;

            if (args?.ItemData != null)
            {
                var selectedCommand = args.ItemData;
                var eventArgs = new CommandItemSelectEventArgs()
                {
                    Command = selectedCommand,
                    Cancel = false
                };

                if (commandSettingsModel?.ItemSelect.HasDelegate == true)
                {
                    await commandSettingsModel.ItemSelect.InvokeAsync(eventArgs).ConfigureAwait(true);
                }

                if (!eventArgs.Cancel && !string.IsNullOrEmpty(selectedCommand.Prompt))
                {
                    await ExecutePromptAsync(selectedCommand.Prompt).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Same pattern as command selection, but it only raises ItemSelect. The component takes no
        /// action of its own for any item, Accept and Discard included.
        /// </summary>
        private async Task OnResponseItemSelecting(MentionValueSelectingEventArgs<ResponseItem> args)
        {
            if (responseActionsMentionRef != null)
            {
                await responseActionsMentionRef.HidePopupAsync().ConfigureAwait(true);
                await Task.Delay(5).ConfigureAwait(true);
            }

            args.Cancel = true;

            if (args?.ItemData != null)
            {
                var selectedItem = args.ItemData;
                var eventArgs = new ResponseItemSelectEventArgs()
                {
                    Item = selectedItem,
                    Cancel = false
                };
                if (responseSettingsModel?.ItemSelect.HasDelegate == true)
                {
                    await responseSettingsModel.ItemSelect.InvokeAsync(eventArgs).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Only sets state; the caller's next render shows the indicator.
        /// </summary>
        private async Task ShowTypingIndicatorAsync(string text)
        {
            isTypingIndicatorVisible = true;
            this.typingIndicatorText = text;
        }

        private async Task HideTypingIndicatorAsync()
        {
            isTypingIndicatorVisible = false;
            typingIndicatorText = string.Empty;
        }

        /// <summary>
        /// Hides both lists whichever one is open, so callers need not track which is visible.
        /// </summary>
        private async Task HideMentionPopupsAsync()
        {
            if (commandActionsMentionRef != null)
            {
                await commandActionsMentionRef.HidePopupAsync().ConfigureAwait(true);
            }

            if (responseActionsMentionRef != null)
            {
                await responseActionsMentionRef.HidePopupAsync().ConfigureAwait(true);
            }

            // Small delay to ensure popup hide completes before showing new popup
            await Task.Delay(15).ConfigureAwait(true);
        }
    }
}
