/*
 * Hosts an AI chat panel: it sets up identifiers and state from parameters, converts Markdown
 * replies to HTML, and keeps prompt text, suggestions and scroll state in step with the parent's
 * parameters. Lifecycle methods run in order: OnInitializedAsync creates IDs and a snapshot of
 * Prompts; OnParametersSetAsync rebuilds classes and syncs values; OnAfterRenderAsync starts the
 * browser module on first render and reapplies code-block copy handlers when prompts change.
 * Footer toolbar methods merge custom items with built-in attach, speech, clear and send buttons.
 * Attachment handlers pass uploader events to user callbacks and share state in UploadedFiles,
 * fileUploadProgress and isFileUploadedInFooter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;
using ProgressEventArgs = Syncfusion.Blazor.Inputs.ProgressEventArgs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The <see cref="SfAIAssistView"/> component is used to interact with AI assist panel.
    /// </summary>
    public partial class SfAIAssistView : SfBaseComponent
    {
        /// <summary>
        /// Represents the class names of the AI Assist View container.
        /// </summary>
        private const string CONTAINER = "e-control e-aiassistview e-lib";

        /// <summary>
        /// Represents the parameter used for defining space in the AI Assist View component.
        /// </summary>
        private const string SPACE = " ";

        /// <summary>Represents the component when rendered in RTL mode.</summary>
        private const string RTL = "e-rtl";

        /// <summary>Represents the calss name for header toolbar.</summary>
        private const string HEADERTOOLBARKEY = "e-assist-header-toolbar";

        /// <summary>Represents the calss name for prompt toolbar.</summary>
        private const string PROMPTTOOLBARKEY = "e-assist-prompt-toolbar";

        /// <summary>Represents the calss name for response toolbar.</summary>
        private const string RESPONSETOOLBARKEY = "e-assist-response-toolbar";

        /// <summary>
        /// Read in OnAfterRenderAsync: the prompt snapshot and code-block copy rebinding only run
        /// while this is false. It is reset to false whenever Prompts becomes null or empty.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// While true, GetSuggestionHiddenState hides the suggestion container. It is cleared when
        /// Prompts is emptied.
        /// </summary>
        private bool isStreaming;

        private bool startStreaming = false;

        /// <summary>
        /// Filled by Blazor only after the first render, so it is passed to the browser module from
        /// OnAfterRenderAsync and not earlier.
        /// </summary>
        private ElementReference aiAssistView;

        private bool preventBlurRefresh = false;

        /// <summary>
        /// Owned by this component; Dispose releases it and sets it to null, so a later dispose
        /// call finds nothing to release.
        /// </summary>
        private CancellationTokenSource toolbarInteractionCts;

        private bool isFooterToolbarFocused;

        /// <summary>
        /// Pixel height applied only to the last response by GetMinHeightStyle; zero or less means
        /// every response uses min-height auto.
        /// </summary>
        private int latestResponseMinHeight = 0;

        /// <summary>
        /// Written by OnAttachmentRemoving from the user's Cancel choice and read by RemoveFile
        /// right after the uploader removal, to decide whether the file stays listed.
        /// </summary>
        private bool isAttachmentRemovalCancelled;

        /// <summary>
        /// Cleared along with the regeneration collections when Prompts is emptied and again in
        /// ComponentDispose.
        /// </summary>
        private bool isRegenerating = false;

        /// <summary>
        /// These settings objects stay null unless configured. A null prompt or response toolbar
        /// view makes ShouldRenderToolbar return true and default items are used. A null
        /// footerToolbar means the inline footer position. A null speech setting adds no speech
        /// button, and a null assistviewTemplate adds no clear button.
        /// </summary>
        internal AssistView? assistviewTemplate { get; set; }

        internal AssistViewToolbar? assistToolbarView { get; set; }

        internal PromptToolbar? promptToolbarView { get; set; }

        internal AssistViewSpeechToText? speechToTextSettings { get; set; }

        internal ResponseToolbar? responseToolbarView { get; set; }

        internal AssistViewFooterToolbar? footerToolbar { get; set; }

        /// <summary>
        /// Initializes a new instance to get access to options defined at AIAssistView level.
        /// </summary>
        private Internal.InteractiveChatBase interactiveChatBase { get; set; }

        /// <summary>
        /// Tracks the suggestion data for suggestion bar
        /// </summary>
        private List<string> providedSuggestions { get; set; }

        /// <summary>
        /// Controls whether the response within the Prompts should be stop while generating the response
        /// </summary>
        private bool shouldStopResponse { get; set; }

        /// <summary>
        /// Counts the requests FindPrompt has started, so a request knows when a newer one followed it.
        /// </summary>
        private int promptRequestCount { get; set; }

        /// <summary>
        /// The number of the request whose handler runs in the current async flow (0 outside one),
        /// so UpdateResponseAsync can tell a newer request's pieces from a stopped one's.
        /// </summary>
        private readonly AsyncLocal<int> handlerRequestNumber = new AsyncLocal<int>();

        /// <summary>
        /// Controls whether the value assigned to the Prompt property should be update
        /// </summary>
        private bool shouldRestrictValueUpdate { get; set; }

        /// <summary>
        /// Tracks the edit button click
        /// </summary>
        private bool isEditIconClicked { get; set; }

        /// <summary>
        /// Tracks the prompt field value is focused or not
        /// </summary>
        private bool isFocused { get; set; }

        /// <summary>
        /// Controls the focus in the prompt input after the suggestion click
        /// </summary>
        private bool isSuggestionClicked { get; set; }

        /// <summary>
        /// Tracks whether a file has been uploaded or not
        /// </summary>
        private bool isFileUploadedInFooter { get; set; }

        /// <summary>
        /// Gets or sets the Uploader instance.
        /// </summary>
        private SfUploader? UploaderInstance { get; set; }

        /// <summary>
        /// Controls whether the attachment is failed to upload or not
        /// </summary>
        private bool isFilesUploadFailure { get; set; }

        /// <summary>
        /// Tracks which view is active.
        /// </summary>
        private int prevActiveView { get; set; }

        /// <summary>
        /// Set when the chat view comes back: its editor is bound after the next render.
        /// </summary>
        private bool bindTextAreaAfterRender { get; set; }

        /// <summary>
        /// Controls whether the scroll to bottom behavior is enabled.
        /// </summary>
        private bool enableScrollToBottom { get; set; }

        /// <summary>
        /// Controls whether the scroll down button should be shown to navigate to the bottom of the content.
        /// </summary>
        private bool showScrollDownBtn { get; set; }

        /// <summary>
        /// Gets or sets the reference to the SfSpeechToText instance.
        /// </summary>
        private SfSpeechToText? speechToTextRef { get; set; }

        /// <summary>
        /// Indicates the recognition is started or not.
        /// </summary>
        private bool recognitionStarted { get; set; }

        /// <summary>
        /// Initializes a new instance to get access to options defined at AIAssistView Text To Speech level.
        /// </summary>
        private AssistViewTextToSpeech? assistViewTextToSpeech { get; set; }

        /// <summary>
        /// Method invoked when the component is ready to start, having received its
        /// parameters from its parent in the render tree.
        /// </summary>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        protected override async Task OnInitializedAsync()
        {
            // Only null-reference and invalid-operation errors are caught and written to the
            // console; setup stops at the failing step, and any other exception propagates to the
            // renderer.
            try
            {
                // Generated once per instance; it identifies this panel to the browser module in
                // every interop call, even when the user supplies an ID.
                dataId = SfBaseUtils.GenerateID("ai-assist");

                await base.OnInitializedAsync().ConfigureAwait(true);

                ScriptModules = SfScriptModules.AIAssistView;

                // A user-supplied ID wins; the generated one is used only when ID is null or
                // empty, and the element IDs below are derived from whichever is chosen.
                ID = !string.IsNullOrEmpty(ID) ? ID : dataId;

                attachmentID = ID + "-assist-upload-btn";

                viewContainerID = "e-assist-fab-" + ID;

                fabTargetID = "#" + viewContainerID;

                // _prompt holds the value the component last accepted. OnParametersSetAsync
                // compares it with Prompt to tell parent-driven changes from internal ones.
                textAreaValue = _prompt = Prompt;

                // Stored locally so that OnParametersSetAsync can compare it with the parameter
                // and detect a change.
                enableScrollToBottom = EnableScrollToBottom;

                if (PromptSuggestions != null)
                {
                    providedSuggestions = PromptSuggestions;
                }

                // Conversion runs before the snapshot below, so the snapshot holds the already
                // converted responses and later comparisons don't see the conversion itself as a
                // change.
                ConvertMarkdownInPrompts(Prompts);

                // A new list of the same prompt objects. Adding or removing items in Prompts later
                // makes AreListsEqual report a difference against this copy.
                _promptsData = new List<AssistViewPrompt>(Prompts);

                // Initialize interactiveChatBase to get option defined at AIAssistView level.
                interactiveChatBase = new Internal.InteractiveChatBase();
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Method invoked when the component has received parameters from its parent in the render tree.
        /// </summary>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                // The class string is rebuilt from constants on every parameter pass, so removing
                // CssClass or turning off RTL drops those classes again.
                await base.OnParametersSetAsync().ConfigureAwait(true);

                if (!string.IsNullOrEmpty(CssClass))
                {
                    // For example, CssClass "chat-dark" gives "e-control e-aiassistview e-lib
                    // chat-dark", and with RTL on either the component or the global options it
                    // becomes "... chat-dark e-rtl".
                    containerClass = CONTAINER + SPACE + CssClass;
                }
                else
                {
                    containerClass = CONTAINER;
                }

                if (EnableRtl || SyncfusionService.options.EnableRtl)
                {
                    containerClass += SPACE + RTL;
                }

                aiAssistStyles = "width:" + Width + ";height:" + Height;

                // The stored value is replaced with what NotifyPropertyChanges returns. The
                // browser module is told only when the key appears in PropertyChanges, so
                // unrelated re-renders make no interop call.
                enableScrollToBottom = NotifyPropertyChanges("EnableScrollToBottom", EnableScrollToBottom, enableScrollToBottom);
                if (PropertyChanges.Count > 0 && PropertyChanges.ContainsKey("EnableScrollToBottom"))
                {
                    await ClientSideHandler(new List<string>(PropertyChanges.Keys)).ConfigureAwait(true);

                    // Only recheck needed if EnableScrollToBottom is true
                    if (enableScrollToBottom)
                    {
                        // Scroll visibility can only be measured in the browser, so the
                        // scroll-down button flag is refreshed after the script has the new
                        // setting. When the feature is off, the flag is left as it was.
                        bool newShowScrollDownBtn = await InvokeMethod<bool>("sfBlazor.AIAssistView.checkIsScrollable", false, dataId).ConfigureAwait(true);
                        showScrollDownBtn = newShowScrollDownBtn;
                    }
                }

                // When attachments are enabled, a maximum below one is raised to one. For example,
                // MaximumCount 0 becomes 1, so at least one file can be attached.
                if (AttachmentSettings != null && AttachmentSettings.Enable == true && AttachmentSettings.MaximumCount < 1)
                {
                    AttachmentSettings?.UpdateAttachmentCount(1);
                }

                UpdateFooterPositionClass();

                // Default prompt toolbar items are used unless a prompt toolbar view declares at
                // least one item template.
                if (promptToolbarView == null || promptToolbarItemViewTemplate == null || promptToolbarItemViewTemplate.Count == 0)
                {
                    defaultPromptToolbarItem = new List<AssistViewToolbarItem> { editToolbarItem, copyToolbarItem };
                }

                // An empty or null prompt list resets regeneration, streaming and stop state, so a
                // cleared conversation starts with no leftover regenerated replies or running
                // stream.
                if (Prompts == null || Prompts.Count == 0)
                {
                    isLoaded = false;
                    regeneratedResponses.Clear();
                    currentRegeneratedIndex.Clear();
                    originalResponses.Clear();
                    isRegenerating = false;
                    regeneratingPromptIndex = -1;
                    startStreaming = false;
                    isStreaming = false;
                    shouldStopResponse = false;
                }
                else if (!shouldRestrictValueUpdate && !AreListsEqual(_promptsData, Prompts))
                {
                    // Markdown in prompt.
                    ConvertMarkdownInPrompts(Prompts);
                }

                UpdateToolbarItems("prompt");

                // As with the prompt toolbar, the defaults (copy, read aloud, like, dislike) apply
                // unless the response toolbar view declares item templates.
                if (responseToolbarView == null || responseToolbarItemViewTemplate == null || responseToolbarItemViewTemplate.Count == 0)
                {
                    defaultResponseToolbarItem = new List<AssistViewToolbarItem> { copyToolbarItem, readAloudToolbarItem, likeToolbarItem, disLikeToolbarItem };
                }

                UpdateToolbarItems("response");

                // shouldRestrictValueUpdate is a one-shot guard. When set, this pass skips the
                // suggestion and prompt sync below and only clears the flag, so the next parameter
                // pass syncs normally.
                if (!shouldRestrictValueUpdate)
                {
                    // This compares list references, so a new list from the parent replaces the
                    // suggestions, while changes made to the same list object aren't detected
                    // here. Updates are also held back while a response is being stopped.
                    if (!shouldStopResponse && PromptSuggestions != null && providedSuggestions != PromptSuggestions)
                    {
                        providedSuggestions = PromptSuggestions;
                    }

                    // While editing an earlier prompt, the parent's Prompt is not allowed to
                    // overwrite the text area.
                    if (!isEditIconClicked && _prompt != Prompt)
                    {
                        // After a suggestion click, the internal value wins and is pushed back
                        // into Prompt. Otherwise the parent's value wins and is copied into
                        // _prompt, the text area and the footer input.
                        if (isSuggestionClicked)
                        {
                            Prompt = _prompt;
                        }
                        else
                        {
                            _prompt = Prompt;
                            textAreaValue = Prompt;
                            await UpdateFooterValue(Prompt).ConfigureAwait(true); // call footer method to update the footer prompt value.
                        }
                    }
                }
                else
                {
                    shouldRestrictValueUpdate = false;
                }
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Method invoked after each time the component has been rendered.
        /// </summary>
        /// <param name="firstRender">If true, this is the first time OnAfterRender has been called on this instance.</param>
        /// <returns><see cref="Task"/> representing the asynchronous operation.</returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
                // Client setup must wait for the first render, because the element reference and
                // the text area exist only then.
                if (firstRender)
                {
                    // These IDs have to match the IDs rendered into the markup: the text area, the
                    // attach button (attachmentID) and the uploader, so that the script can find
                    // the elements.
                    var initializeArgs = new Dictionary<string, object>
                    {
                        { "dataId", dataId },
                        { "element", aiAssistView },
                        { "textAreaID", ID + "-assistTextContainer" },
                        { "dotNetRef", DotnetObjectReference },
                        { "value", Prompt },
                        { "attachBtnID", attachmentID },
                        { "stopResponseText", Localizer.GetText("AIAssistView_StopResponseText") ?? "Stop Responding" },
                        { "uploaderID", ID + "-fileUpload" },
                        { "enableScrollToBottom", EnableScrollToBottom }
                    };

                    await InvokeMethod("sfBlazor.AIAssistView.initialize", initializeArgs).ConfigureAwait(true);
                    // Scrollability is measured right after initialization, so the scroll-down
                    // button is correct from the first paint.
                    bool newShowScrollDownBtn = await InvokeMethod<bool>("sfBlazor.AIAssistView.checkIsScrollable", false, dataId).ConfigureAwait(true);
                    showScrollDownBtn = newShowScrollDownBtn;

                    // Created fires only after the browser module is ready, so handlers may use
                    // interop-backed behavior.
                    if (Created.HasDelegate)
                    {
                        await Created.InvokeAsync().ConfigureAwait(true);
                    }

                    UpdateFooterPositionClass();

                    // Each label uses the localized text when the localizer returns one and the
                    // English default when it returns null.
                    editToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_Edit") ?? "Edit", "e-icons e-assist-edit");
                    copyToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_Copy") ?? "Copy", "e-icons e-assist-copy");
                    readAloudToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_ReadAloud") ?? "Read Aloud", "e-icons e-assist-audio");
                    likeToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_Like") ?? "Like", "e-icons e-assist-like");
                    disLikeToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_Dislike") ?? "Dislike", "e-icons e-assist-dislike");
                    attachmentToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_Attachments") ?? "Attach File", "e-icons e-assist-attachment-icon");
                    // The attach button gets attachmentID as its id, the same ID sent as
                    // attachBtnID in initializeArgs.
                    attachmentToolbarItem.UpdateAssistViewToolbarAttributes(new Dictionary<string, object?>
                    {
                        ["id"] = attachmentID
                    });
                    sttButtonToolbarItem.UpdateAssistViewToolbar("", "e-icons e-assist-speech-to-text");
                    clearButtonToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_Clear") ?? "Clear", ClearIconClass);
                    // The clear icon starts visible only when the initial prompt has text; for
                    // example, an empty Prompt starts it hidden.
                    UpdateClearIconVisibility(Prompt.Length > 0);
                    // Order matters: footer items are built first, then custom items replace the
                    // built-in references, and only then is the send button updated, so the update
                    // acts on whichever send item is in use.
                    BuildFooterToolbarItems();
                    MapCustomFooterItemReferences();
                    UpdateSendButtonToolbarItem();
                    InitializeResponseHistory();
                    await RefreshView().ConfigureAwait(true);
                }

                if (bindTextAreaAfterRender)
                {
                    bindTextAreaAfterRender = false;
                    await InvokeMethod("sfBlazor.AIAssistView.bindTextAreaEvent", new object[] { dataId }).ConfigureAwait(true);
                }

                // Runs after every render, not only the first. When the prompt list has changed
                // and loading hasn't finished, the snapshot is refreshed and the code-block copy
                // handlers are unbound before binding again, so new blocks get a handler without
                // any block getting two.
                if (!AreListsEqual(_promptsData, Prompts) && !isLoaded)
                {
                    _promptsData = new List<AssistViewPrompt>(Prompts);
                    await InvokeMethod("sfBlazor.AIAssistView.unBindPreTagCopy", new object[] { dataId }).ConfigureAwait(true);
                    await InvokeMethod("sfBlazor.AIAssistView.bindPreTagCopy", new object[] { dataId }).ConfigureAwait(true);
                }
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
            catch (TimeoutException te)
            {
                Console.WriteLine("TimeoutException occurred: " + te.Message);
            }
        }

        /// <summary>
        /// Dispose method for the AI Assist View component which preforms managed/unmanaged objects cleanup
        /// </summary>
        /// <param name="disposing">Dispose boolean</param>
        protected override void Dispose(bool disposing)
        {
            // The token source is released only on a managed dispose; base cleanup always runs
            // afterward.
            if (disposing)
            {
                toolbarInteractionCts?.Dispose();
                toolbarInteractionCts = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Detach all the events attached for the SfAssistView.
        /// </summary>
        internal async override void ComponentDispose()
        {
            try
            {
                // Server-side collections are cleared whether or not the panel was rendered, so a
                // disposed instance keeps no regenerated responses or footer items.
                base.ComponentDispose();
                regeneratedResponses?.Clear();
                currentRegeneratedIndex?.Clear();
                originalResponses?.Clear();
                isRegenerating = false;
                regeneratingPromptIndex = -1;
                leftFooterToolbarItems?.Clear();
                rightFooterToolbarItems?.Clear();
                // The client instance exists only after OnAfterRenderAsync has initialized it, so
                // destroy is called only when the component has rendered.
                if (IsRendered)
                {
                    await InvokeMethod("sfBlazor.AIAssistView.destroy", dataId).ConfigureAwait(true);
                }
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Method to check whether the given toolbar should be rendered or not
        /// </summary>
        /// <param name="toolbar">The toolbar name to render</param>
        private bool ShouldRenderToolbar(string toolbar)
        {
            // A configured toolbar view counts as existing when it has an ItemClicked handler or a
            // width other than "auto".
            bool hasExistingToolbars = (toolbar == "prompt" && promptToolbarView != null && (promptToolbarView.ItemClicked.HasDelegate || promptToolbarView.Width != "auto")) || (toolbar == "response" && responseToolbarView != null && (responseToolbarView.ItemClicked.HasDelegate || responseToolbarView.Width != "auto"));
            bool hasToolbarView = (toolbar == "prompt" && promptToolbarView != null && promptToolbarItemViewTemplate != null && promptToolbarItemViewTemplate.Count > 0) || (toolbar == "response" && responseToolbarView != null && responseToolbarItemViewTemplate != null && responseToolbarItemViewTemplate.Count > 0);
            // True when no view is configured for that toolbar (defaults apply), when the view
            // exists as above, or when it has item templates. For example, a prompt view with
            // width "auto", no handler and no items gives false. Any name other than "prompt" or
            // "response" always gives false.
            return (toolbar == "prompt" && promptToolbarView == null) || (toolbar == "response" && responseToolbarView == null) || hasExistingToolbars || hasToolbarView;
        }

        /// <summary>
        /// Returns the min-height style for the latest response only, auto for the others.
        /// </summary>
        /// <param name="responseIndex">The index of the response in the loop.</param>
        /// <returns>A string containing the min-height style.</returns>
        private string GetMinHeightStyle(int responseIndex)
        {
            // Only the last prompt's response gets the fixed minimum. With 3 prompts and
            // latestResponseMinHeight 420, index 2 gives "min-height: 420px;" and indexes 0 and 1
            // give "min-height: auto;".
            if (responseIndex == Prompts.Count - 1 && latestResponseMinHeight > 0)
            {
                return $"min-height: {latestResponseMinHeight}px;";
            }

            return "min-height: auto;";
        }

        // This method returns the state of the suggestion container visibility
        private bool GetSuggestionHiddenState()
        {
            return isStreaming; // hides div when streaming
        }

        private async Task scrollBtnClick()
        {
            await ScrollToBottomAsync().ConfigureAwait(true);
        }

        private void MapCustomFooterItemReferences()
        {
            // With no footer toolbar or no custom items, the built-in items are kept as they are.
            if (footerToolbar == null || customFooterToolbarItems.Count == 0)
            {
                return;
            }

            // The first custom item whose icon class contains the send class replaces the built-in
            // send item. Code that changes the send, clear or attach item then changes the user's
            // item.
            AssistViewFooterToolbarItem sendItem = customFooterToolbarItems.FirstOrDefault(i => IsSendIcon(i.IconCss));
            if (sendItem != null)
            {
                sendButtonToolbarItem = sendItem;
            }

            AssistViewFooterToolbarItem clearItem = customFooterToolbarItems.FirstOrDefault(i => IsClearIcon(i.IconCss));
            if (clearItem != null)
            {
                clearButtonToolbarItem = clearItem;
            }

            AssistViewFooterToolbarItem attachItem = customFooterToolbarItems.FirstOrDefault(i => IsAttachIcon(i.IconCss));
            if (attachItem != null)
            {
                attachmentToolbarItem = attachItem;
                // The custom item's attributes are copied into a new dictionary and its id is
                // replaced with attachmentID. Other attributes are kept, and the id always matches
                // the one given to the browser module.
                Dictionary<string, object?> attachHtmlAttributes = attachItem.HtmlAttributes != null ? new Dictionary<string, object?>(attachItem.HtmlAttributes) : new Dictionary<string, object?>();
                attachHtmlAttributes["id"] = attachmentID;
                attachmentToolbarItem.UpdateAssistViewToolbarAttributes(attachHtmlAttributes);
            }
        }

        private void BuildFooterToolbarItems()
        {
            // Both lists are rebuilt from scratch on each call, so calling it again doesn't
            // duplicate items.
            leftFooterToolbarItems.Clear();
            rightFooterToolbarItems.Clear();

            if (footerToolbar != null && customFooterToolbarItems.Count > 0)
            {
                foreach (AssistViewFooterToolbarItem item in customFooterToolbarItems)
                {
                    // Items go to the left group only when the footer is inline and the item is
                    // left-aligned. In the bottom position every custom item goes to the right
                    // group.
                    if (GetFooterPosition() == ToolbarPosition.Inline && item.Align == Navigations.ItemAlign.Left)
                    {
                        leftFooterToolbarItems.Add(item);
                    }
                    else
                    {
                        rightFooterToolbarItems.Add(item);
                    }
                }

                // Built-in buttons are added only when no custom item already has the same icon
                // class, so a user-defined send, clear, attach or speech item replaces its
                // built-in version.
                if (AttachmentSettings.Enable && !HasCustomAttachItem())
                {
                    rightFooterToolbarItems.Add(attachmentToolbarItem);
                }

                if (speechToTextSettings != null && speechToTextSettings.Enable && !HasCustomSTTItem())
                {
                    rightFooterToolbarItems.Add(sttButtonToolbarItem);
                }

                if (assistviewTemplate != null && assistviewTemplate.ShowClearButton && !HasCustomClearItem())
                {
                    rightFooterToolbarItems.Add(clearButtonToolbarItem);
                }

                if (!HasCustomSendItem())
                {
                    rightFooterToolbarItems.Add(sendButtonToolbarItem);
                }

                return;
            }

            // With no custom items, the fixed order is attach, speech, clear, send, and each is
            // included only when its setting is on. The send button is always included and always
            // last.
            if (AttachmentSettings.Enable)
            {
                rightFooterToolbarItems.Add(attachmentToolbarItem);
            }

            if (speechToTextSettings != null && speechToTextSettings.Enable)
            {
                rightFooterToolbarItems.Add(sttButtonToolbarItem);
            }

            if (assistviewTemplate != null && assistviewTemplate.ShowClearButton)
            {
                rightFooterToolbarItems.Add(clearButtonToolbarItem);
            }

            rightFooterToolbarItems.Add(sendButtonToolbarItem);
        }

        private static bool IsSendIcon(string iconCss)
        {
            // These icon checks use case-sensitive substring matching, so any item whose IconCss
            // contains the class (even alongside other classes) is treated as that built-in
            // button. Null or blank IconCss never matches.
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-send", StringComparison.Ordinal);
        }

        private static bool IsClearIcon(string iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-clear-icon", StringComparison.Ordinal);
        }

        private static bool IsAttachIcon(string iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-attachment-icon", StringComparison.Ordinal);
        }

        private static bool IsSTTIcon(string iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-speech-to-text", StringComparison.Ordinal);
        }

        private static string BaseIconCss(string iconCss)
        {
            if (string.IsNullOrWhiteSpace(iconCss))
            {
                return string.Empty;
            }

            // Reduces an icon class list to its base class. For example, " e-icons e-assist-send
            // e-disabled " becomes "e-icons e-assist-send". Send and stop must appear at the start
            // after trimming, while clear and attachment may appear anywhere. Anything else is
            // returned trimmed.
            string css = iconCss.Trim();
            if (css.StartsWith("e-icons e-assist-send", StringComparison.Ordinal))
            {
                return "e-icons e-assist-send";
            }

            if (css.StartsWith("e-icons e-assist-stop", StringComparison.Ordinal))
            {
                return "e-icons e-assist-stop";
            }

            if (css.Contains("e-assist-clear-icon", StringComparison.Ordinal))
            {
                return "e-icons e-assist-clear-icon";
            }

            if (css.Contains("e-assist-attachment-icon", StringComparison.Ordinal))
            {
                return "e-icons e-assist-attachment-icon";
            }

            return css;
        }

        private static bool IsHtmlContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return false;
            }

            // Content that has a '<' only inside an inline code span or a fenced code block isn't
            // treated as HTML, so Markdown that shows a tag as code still goes through conversion.
            // For example, "Use `<br>` here" returns false here.
            if (System.Text.RegularExpressions.Regex.IsMatch(content, @"`[^`]*<[^`]*`"))
            {
                return false;
            }

            if (System.Text.RegularExpressions.Regex.IsMatch(content, @"```[\s\S]*?<[\s\S]*?```"))
            {
                return false;
            }

            // Otherwise HtmlTagRegex decides. Responses it matches are kept as they are by
            // ConvertMarkdownInPrompts.
            return HtmlTagRegex.IsMatch(content);
        }

        private void ConvertMarkdownInPrompts(List<AssistViewPrompt> prompts)
        {
            if (prompts == null || prompts.Count == 0)
            {
                return;
            }

            // Prompt objects are changed in place, so the caller's list (the Prompts parameter)
            // ends up holding the converted responses.
            foreach (AssistViewPrompt prompt in prompts)
            {
                if (prompt.Blocks != null && prompt.Blocks.Count > 0)
                {
                    ConvertMarkdownInBlocks(prompt.Blocks);
                }

                // A response already judged to be HTML stays as it is; anything else is replaced
                // with MarkdownObj's HTML output.
                prompt.Response = IsHtmlContent(prompt.Response) ? prompt.Response : MarkdownObj?.ToHtml(prompt.Response);
            }
        }

        private ToolbarPosition GetFooterPosition()
        {
            // A null footer toolbar, or one set to Inline, gives Inline; only a non-inline setting
            // passes through.
            return footerToolbar != null && footerToolbar.ToolbarPosition != ToolbarPosition.Inline ? footerToolbar.ToolbarPosition : ToolbarPosition.Inline;
        }

        private void UpdateFooterPositionClass()
        {
            // Any existing position class is removed before the current one is added, so switching
            // position never leaves both. For example, "e-footer e-toolbar-bottom" with an inline
            // position becomes "e-footer" and then gets "e-toolbar-inline".
            FooterClass = string.Join(SPACE, FooterClass
                .Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Where(c =>
                    !string.Equals(c, "e-toolbar-bottom", StringComparison.Ordinal) &&
                    !string.Equals(c, "e-toolbar-inline", StringComparison.Ordinal)));

            ToolbarPosition position = GetFooterPosition();

            // Positions other than Bottom and Inline add no position class.
            if (position == ToolbarPosition.Bottom)
            {
                UpdateFooterClass("e-toolbar-bottom");
            }
            else if (position == ToolbarPosition.Inline)
            {
                UpdateFooterClass("e-toolbar-inline");
            }
        }

        private bool HasCustomSendItem()
        {
            return customFooterToolbarItems.Any(i => IsSendIcon(i.IconCss));
        }

        private bool HasCustomClearItem()
        {
            return customFooterToolbarItems.Any(i => IsClearIcon(i.IconCss));
        }

        private bool HasCustomAttachItem()
        {
            return customFooterToolbarItems.Any(i => IsAttachIcon(i.IconCss));
        }

        private bool HasCustomSTTItem()
        {
            return customFooterToolbarItems.Any(i => IsSTTIcon(i.IconCss));
        }

        private RenderFragment CreateFileItem(FileInfo fileData, int index, bool isForFooter)
        {
            return builder =>
            {
                // The sequence numbers are fixed constants, so Blazor can match each element and
                // attribute between renders of the same attachment.
                builder.OpenElement(0, "div");
                // A file whose upload failed (marked by OnAttachmentUploadFailure) is shown as failed.
                builder.AddAttribute(1, "class", IsAttachmentFailed(fileData) ? "e-attachment e-attachment-failed" : "e-attachment");
                builder.AddAttribute(2, "id", $"attachment-file_{index})");
                builder.AddAttribute(3, "data-index", index);

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "e-attachment-container");
                builder.AddAttribute(6, "data-index", index);
                builder.AddAttribute(7, "style", "display: inline-flex; flex-direction: column;");
                // The click handler always calls HandleAttachmentClick, which does nothing when no
                // AttachmentClick handler is attached.
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, async evt => await HandleAttachmentClick(fileData, index)));
                // Button role, tab stop and accessible name are added only when the click does
                // something. The label puts the file name into the localized "Open attachment {0}"
                // template.
                if (AttachmentClick.HasDelegate)
                {
                    builder.AddAttribute(9, "role", "button");
                    builder.AddAttribute(10, "tabindex", "0");
                    builder.AddAttribute(11, "aria-label", string.Format(CultureInfo.InvariantCulture, Localizer.GetText("AIAssistView_AttachmentClick") ?? "Open attachment {0}", fileData?.Name));
                }

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "e-attachment-file");
                builder.AddAttribute(14, "data-index", index);

                builder.OpenElement(15, "span");
                builder.AddAttribute(16, "class", "e-attachment-mime e-icons e-assist-attachment");
                builder.AddAttribute(17, "data-index", index);
                builder.CloseElement();

                builder.OpenElement(18, "span");
                builder.AddAttribute(19, "class", "e-attachment-file-name");
                builder.AddAttribute(20, "data-index", index);
                builder.AddAttribute(21, "title", fileData?.Name);
                builder.AddContent(22, fileData?.Name);
                builder.CloseElement();

                // Remove button
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "class", "e-attachment-remove e-icons e-assist-remove");
                builder.AddAttribute(25, "data-index", index);
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create(this, async (MouseEventArgs evt) =>
                {
                    // The cancel flag is reset before each removal, so a cancel left from an
                    // earlier removal can't block this one. Only OnAttachmentRemoving can set it
                    // again.
                    isAttachmentRemovalCancelled = false;
                    await RemoveFile(fileData).ConfigureAwait(true);

                    // The extra browser cleanup runs only for items rendered in the footer, not
                    // for attachments shown in sent prompts.
                    if (isForFooter)
                    {
                        await InvokeMethod("sfBlazor.AIAssistView.removeFooterAttachment", dataId).ConfigureAwait(true);
                    }
                }));
                builder.AddAttribute(27, "type", "button");
                builder.AddAttribute(28, "title", Localizer.GetText("AIAssistView_CloseBtn") ?? "Close");
                builder.AddAttribute(29, "aria-label", "Close");
                builder.AddAttribute(30, "tabindex", "0");
                builder.CloseElement(); // button
                builder.CloseElement(); // e-attachment-file
                builder.CloseElement(); // container
                builder.CloseElement(); // e-attachment
            };
        }

        private async Task HandleAttachmentClick(FileInfo attachment, int index)
        {
            if (AttachmentClick.HasDelegate)
            {
                var eventArgs = new AttachmentClickEventArgs
                {
                    SelectedFile = attachment
                };
                await AttachmentClick.InvokeAsync(eventArgs).ConfigureAwait(true);
            }
        }

        private async Task RemoveFile(FileInfo fileData)
        {
            // The uploader removal runs first; its removing event is what can set
            // isAttachmentRemovalCancelled before the check below.
            if (UploaderInstance != null)
            {
                await UploaderInstance.RemoveAsync(new[] { fileData }).ConfigureAwait(true);
            }

            // A cancelled removal leaves the file in UploadedFiles and keeps its progress entry,
            // so it stays visible.
            if (isAttachmentRemovalCancelled)
            {
                return;
            }

            UploadedFiles!.Remove(fileData);

            // Progress is stored by file Id, so a file with no Id has no entry to remove.
            if (!string.IsNullOrEmpty(fileData.Id))
            {
                fileUploadProgress.Remove(fileData.Id);
            }

            ToggleSendIcon();

            // The footer upload flag clears only once the last file has gone.
            if (UploadedFiles?.Count == 0)
            {
                isFileUploadedInFooter = false;
            }
        }

        private async Task OnAttachmentRemoving(RemovingEventArgs args)
        {
            // The wrapper lets the user's handler cancel the removal or change the form data,
            // raw-file flag and request. Every value is then copied back to the uploader's args,
            // whether or not a handler is attached.
            AttachmentRemovingEventArgs eventArgs = new AttachmentRemovingEventArgs(args);
            if (AttachmentRemoving.HasDelegate)
            {
                await AttachmentRemoving.InvokeAsync(eventArgs).ConfigureAwait(true);
            }

            // The same Cancel value goes to the uploader and to the shared flag that RemoveFile
            // checks after RemoveAsync.
            args.Cancel = isAttachmentRemovalCancelled = eventArgs.Cancel;
            args.CustomFormData = eventArgs.CustomFormData;
            args.PostRawFile = eventArgs.PostRawFile;
            args.CurrentRequest = eventArgs.CurrentRequest;

            // The removed notification and the progress cleanup run only when the removal goes
            // ahead.
            if (!eventArgs.Cancel)
            {
                await OnAttachmentRemove(args).ConfigureAwait(true);
            }
        }

        private async Task OnAttachmentUpload(BeforeUploadEventArgs args)
        {
            var eventArgs = new AttachmentUploadReadyEventArgs(args);

            // With a handler, its changes to form data, credentials, request and file list are
            // copied back to the uploader before tracking starts. A cancelled upload is never
            // added to UploadedFiles.
            if (OnAttachmentUploadReady.HasDelegate)
            {
                await OnAttachmentUploadReady.InvokeAsync(eventArgs).ConfigureAwait(true);

                args.CustomFormData = eventArgs.CustomFormData;
                args.Cancel = eventArgs.Cancel;
                args.WithCredentials = eventArgs.WithCredentials;
                args.CurrentRequest = eventArgs.CurrentRequest;
                args.FilesData = eventArgs.FilesData;

                if (!eventArgs.Cancel)
                {
                    HandleAttachmentUpload(eventArgs);
                }
            }
            else
            {
                HandleAttachmentUpload(eventArgs);
            }
        }

        private void HandleAttachmentUpload(AttachmentUploadReadyEventArgs args)
        {
            // Without a SaveUrl, nothing is tracked, so no progress entries or footer items are
            // created.
            if (string.IsNullOrWhiteSpace(AttachmentSettings?.SaveUrl))
            {
                return;
            }

            // Each file with an Id starts at 0% and not failed, so progress events can update that
            // entry later. Files without an Id are still listed but have no progress entry.
            foreach (var file in args.FilesData)
            {
                if (!string.IsNullOrEmpty(file.Id))
                {
                    fileUploadProgress[file.Id] = new AttachmentDetails
                    {
                        ProgressPercent = 0,
                        IsFailed = false,
                        IsUploadSuccess = false,
                    };
                }
                UploadedFiles?.Add(file);

                isFileUploadedInFooter = true;
                ToggleSendIcon();
            }
        }

        private async Task OnAttachmentUploadSuccess(SuccessEventArgs args)
        {
            // Only upload results are handled. Other operations reported through this event leave
            // state unchanged.
            if (args.Operation == "upload")
            {
                if (AttachmentUploadSuccess.HasDelegate)
                {
                    await AttachmentUploadSuccess.InvokeAsync(args).ConfigureAwait(true);
                }

                // Removing the progress entry is how a finished upload is recorded; the file stays
                // in UploadedFiles.
                if (!string.IsNullOrEmpty(args.File.Id))
                {
                    fileUploadProgress.Remove(args.File.Id);
                }

                isFileUploadedInFooter = true;
                ToggleSendIcon();
            }
        }

        private async Task OnAttachmentValueChange(UploadChangeEventArgs args)
        {
            if (args.Files == null)
            {
                return;
            }

            // Selected files are added only when an AttachmentUploadChange handler is attached.
            // Files already present according to IsSelectedFile are skipped, so the same file is
            // never listed twice.
            if (AttachmentUploadChange.HasDelegate)
            {
                await AttachmentUploadChange.InvokeAsync(args).ConfigureAwait(true);

                foreach (var file in args.Files)
                {
                    if (!IsSelectedFile(file.FileInfo))
                    {
                        UploadedFiles.Add(file.FileInfo);
                    }
                }
                isFileUploadedInFooter = true;
            }
        }

        private async Task OnAttachmentRemove(RemovingEventArgs args)
        {
            if (AttachmentRemoved.HasDelegate)
            {
                await AttachmentRemoved.InvokeAsync(args).ConfigureAwait(true);
            }

            // Progress entries are removed by Id, and the send icon is refreshed once for each
            // file that had an Id.
            if (args?.FilesData != null)
            {
                foreach (var file in args.FilesData)
                {
                    if (!string.IsNullOrEmpty(file.Id))
                    {
                        fileUploadProgress.Remove(file.Id);
                        ToggleSendIcon();
                    }
                }
            }
        }

        private async Task OnAttachmentUploadFailure(FailureEventArgs args)
        {
            if (AttachmentUploadFailed.HasDelegate)
            {
                await AttachmentUploadFailed.InvokeAsync(args).ConfigureAwait(true);
            }

            if (!string.IsNullOrEmpty(args.File.Id))
            {
                // A failed file is shown as complete and failed: its entry is set to 100% with
                // IsFailed, and one is created if no progress event had arrived yet.
                if (fileUploadProgress.TryGetValue(args.File.Id, out var progress))
                {
                    progress.IsFailed = true;
                    progress.ProgressPercent = 100;
                }
                else
                {
                    fileUploadProgress[args.File.Id] = new AttachmentDetails
                    {
                        ProgressPercent = 100,
                        IsFailed = true
                    };
                }
            }
            ToggleSendIcon();

            // UploadedFiles isn't changed here, so the footer flag clears only when the list was
            // already empty.
            if (UploadedFiles.Count == 0)
            {
                isFileUploadedInFooter = false;
            }
        }

        private async Task OnAttachmentUploading(ProgressEventArgs args)
        {
            // Percent of bytes sent so far. For example, Loaded 512 and Total 2048 give 512 * 100
            // / 2048 = 25.
            double percent = (double)(args.Loaded * 100 / args.Total);

            if (!string.IsNullOrEmpty(args.File.Id))
            {
                // An existing entry only has its percentage updated, so the failed state and other
                // fields are kept. A missing entry is created as not failed.
                if (fileUploadProgress.TryGetValue(args.File.Id, out var progress))
                {
                    progress.ProgressPercent = percent;
                }
                else
                {
                    fileUploadProgress[args.File.Id] = new AttachmentDetails
                    {
                        ProgressPercent = percent,
                        IsFailed = false
                    };
                }
            }
            ToggleSendIcon();
        }
    }
}
