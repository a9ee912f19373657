/*
 * Runs the chat panel's answer-side behaviour: it streams AI responses into the prompt list word
 * by word, handles the prompt and response toolbar actions, keeps a per-prompt history of
 * regenerated answers, and relays speech recognition and read-aloud events. Responses arrive
 * through UpdateResponseAsync, which either writes them straight into Prompts or hands them to
 * StreamResponse or HandleStreamingBlocks; these call back into UpdateResponseAsync or write block
 * content, calling RefreshView after each word. The shared flags startStreaming,
 * shouldStopResponse, isRegenerating and regeneratingPromptIndex coordinate these paths, so a stop
 * request or a new regeneration ends a running stream at its next word. Child components register
 * templates, toolbars and speech settings through the internal Update methods, and browser-side
 * work goes through InvokeMethod calls into the sfBlazor.AIAssistView script functions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using ClickEventArgs = Syncfusion.Blazor.Navigations.ClickEventArgs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// AssistView is an interactive chat interface that utilizes AI assistance to provide conversational responses in a chat format.
    /// It enables users to engage in real‑time natural language conversations with an AI model. The AssistView control allows users to input queries through a prompt box and displays
    /// AI-generated replies in a conversational format. Users can interact with the replies through built-in or custom toolbars integrated into both the prompt and footer,
    /// enabling actions such as copying, indicating preference, or triggering custom operations.
    /// </summary>
    /// <remarks>
    /// The `SfAIAssistView` is defined by the `<SfAIAssistView>` tag.
    ///
    /// <SfAIAssistView>
    /// </SfAIAssistView>
    /// </remarks>
    public partial class SfAIAssistView : SfBaseComponent
    {
        /// <summary>
        /// Gets or sets the id of the AssistView component.
        /// </summary>
        [Parameter]
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the list of prompt suggestions shown to the user.
        /// </summary>
        [Parameter]
        public List<string> PromptSuggestions { get; set; }

        /// <summary>
        /// Gets or sets the template used to render attachments.
        /// </summary>
        [Parameter]
        public RenderFragment<AssistViewAttachmentTemplateContext> AttachmentTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template shown while a response is being generated.
        /// </summary>
        [Parameter]
        public RenderFragment ResponseAnimationTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template used to render thinking blocks.
        /// </summary>
        [Parameter]
        public RenderFragment<ThinkingBlockTemplateContext> ThinkingBlockTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template used to render thinking stages.
        /// </summary>
        [Parameter]
        public RenderFragment<ThinkingStageTemplateContext> ThinkingStageTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template used to render tool blocks.
        /// </summary>
        [Parameter]
        public RenderFragment<ToolUIBlockContext> ToolUIBlock { get; set; }

        /// <summary>
        /// Gets or sets the index of the active view.
        /// </summary>
        [Parameter]
        public int ActiveView { get; set; }

        /// <summary>
        /// Handles all response toolbar item interactions (like, dislike, regenerate, copy).
        /// </summary>
        private async Task HandleResponseToolbarItemInteraction(ClickEventArgs args, AssistViewPrompt PromptData, int responseIndex, int itemIndex)
        {
            // The flag is raised before any branch runs, so it is set for every response toolbar
            // click, including custom items that match none of the built-in icons below.
            this.shouldRestrictValueUpdate = true;
            // The built-in action is picked by the item's PrefixIcon string alone, so a custom
            // item that uses one of these icon classes triggers the matching built-in behaviour.
            string iconCss = args.Item.PrefixIcon;
            bool isLikeInteracted = iconCss == "e-icons e-assist-like-filled" || iconCss == "e-icons e-assist-like";
            bool isDislikeInteracted = iconCss == "e-icons e-assist-dislike-filled" || iconCss == "e-icons e-assist-dislike";
            bool isReadAloudClicked = iconCss == "e-icons e-assist-audio";
            bool isStopAudioClicked = iconCss == "e-icons e-assist-stop";
            // Regenerate returns at once; the other branches are separate if statements rather
            // than else-if, but at most one of them can match a given icon.
            if (iconCss == "e-icons e-assist-regenerate") { await this.HandleRegenerateClick(responseIndex).ConfigureAwait(true); return; }
            if (iconCss == "e-icons e-assist-copy")
            {
                // The plain Response is copied first; when it is blank, the loop below walks the
                // blocks from the end and copies the content of the last TextBlock it finds.
                string textToCopy = PromptData.Response;
                if (string.IsNullOrWhiteSpace(textToCopy) && PromptData.Blocks != null)
                {
                    for (int i = PromptData.Blocks.Count - 1; i >= 0; i--)
                    {
                        if (PromptData.Blocks[i] is TextBlock textBlock) { textToCopy = textBlock.Content; break; }
                    }
                }
                // After the script copies the text, UpdateIcon shows the check icon for one second
                // and then restores the copy icon.
                await this.InvokeMethod("sfBlazor.AIAssistView.copyHandler", new object[] { textToCopy }).ConfigureAwait(true);
                await this.UpdateIcon(responseIndex, itemIndex, "response").ConfigureAwait(true);
            }
            if (isReadAloudClicked)
            {
                // Only one answer is read aloud at a time: the toolbar of any answer that is still
                // speaking gets its audio icon back and the tracked indices are cleared before the
                // new answer starts.
                if (this.currentTTSResponseIndex >= 0 && this.currentTTSItemIndex >= 0)
                {
                    await this.UpdateTTSIcon(this.currentTTSResponseIndex, this.currentTTSItemIndex, "response", "e-icons e-assist-audio").ConfigureAwait(true);
                    this.currentTTSResponseIndex = -1; this.currentTTSItemIndex = -1;
                }
                // Speech is stopped even when nothing was tracked, so an utterance still queued in
                // the browser cannot overlap the new one.
                await this.InvokeMethod("sfBlazor.AIAssistView.stopSpeech").ConfigureAwait(true);
                this.currentTTSResponseIndex = responseIndex;
                this.currentTTSItemIndex = itemIndex;
                // Missing text-to-speech settings fall back to en-US, pitch, rate and volume of
                // 1.0 and an empty voice name; the indices are passed along with the text and
                // dataId.
                var ttsData = new
                {
                    dataId = this.dataId,
                    InputText = PromptData.Response,
                    Language = this.assistViewTextToSpeech?.Language ?? "en-US",
                    SpeechPitch = this.assistViewTextToSpeech?.SpeechPitch ?? 1.0,
                    SpeechRate = this.assistViewTextToSpeech?.SpeechRate ?? 1.0,
                    Volume = this.assistViewTextToSpeech?.Volume ?? 1.0,
                    Voice = this.assistViewTextToSpeech?.Voice ?? string.Empty,
                    responseIndex = responseIndex,
                    itemIndex = itemIndex
                };
                await this.InvokeMethod("sfBlazor.AIAssistView.speakText", new object[] { ttsData }).ConfigureAwait(true);
                // The clicked item switches to the stop icon, so a second click on the same item
                // is handled by the stop branch below.
                await this.UpdateTTSIcon(responseIndex, itemIndex, "response", "e-icons e-assist-stop").ConfigureAwait(true);
            }
            if (isStopAudioClicked)
            {
                await this.InvokeMethod("sfBlazor.AIAssistView.stopSpeech").ConfigureAwait(true);
                await this.UpdateTTSIcon(responseIndex, itemIndex, "response", "e-icons e-assist-audio").ConfigureAwait(true);
                this.currentTTSResponseIndex = -1; this.currentTTSItemIndex = -1;
            }
            if (isLikeInteracted || isDislikeInteracted)
            {
                // Clicking the same reaction twice clears it and clicking the other one replaces
                // it: with IsResponseHelpful null, like gives true and a second like gives null;
                // with it true, dislike gives false.
                bool? reactionValue = isLikeInteracted ? (PromptData.IsResponseHelpful != true ? true : (bool?)null) : (PromptData.IsResponseHelpful != false ? false : (bool?)null);
                // The value is written through Prompts[responseIndex], so responseIndex must be a
                // valid position in Prompts.
                this.Prompts[responseIndex].IsResponseHelpful = reactionValue;
            }
        }

        /// <summary>
        /// Handle for tts functionality.
        /// </summary>
        private async Task UpdateTTSIcon(int promptIndex, int itemIndex, string value, string newIcon) // Handle for tts functionality.
        {
            // Toolbar states are keyed as "prompt-N" or "response-N", where N is the prompt's
            // position; when there is no entry for that key nothing changes and no refresh
            // happens.
            var dictionary = value == "prompt" ? promptToolbarItemsState : responseToolbarItemsState;
            if (dictionary.TryGetValue($"{value}-{promptIndex}", out var items))
            {
                // Every item is cloned so the dictionary receives a new list instead of the stored
                // one being altered in place; itemIndex must lie within that list or the indexer
                // throws.
                var list = items.Select(item => { var clone = new AssistViewToolbarItem(); clone.UpdateAssistViewToolbar(null, item); return clone; }).ToList();
                var currentItem = list[itemIndex];
                // The replacement is built from the current item with only the icon passed in, and
                // it takes the same position in the list.
                var updatedItem = new AssistViewToolbarItem(); updatedItem.UpdateAssistViewToolbar(null, currentItem, newIcon);
                list[itemIndex] = updatedItem;
                dictionary[$"{value}-{promptIndex}"] = list;
                await this.RefreshView().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Called from JS when TTS utterance ends or cancels.
        /// </summary>
        [JSInvokable, EditorBrowsable(EditorBrowsableState.Never)]
        public async Task OnSpeechEnded() // Called from JS when TTS utterance ends or cancels.
        {
            // Indices of -1 mean nothing is being read aloud, so an end notice that arrives after
            // a stop click or a switch to another answer changes nothing.
            if (currentTTSResponseIndex >= 0 && currentTTSItemIndex >= 0)
            {
                try
                {
                    await this.UpdateTTSIcon(currentTTSResponseIndex, currentTTSItemIndex, "response", "e-icons e-assist-audio").ConfigureAwait(true);
                }
                finally
                {
                    // The indices are reset in finally so that a failed icon update cannot leave
                    // an answer marked as still speaking.
                    currentTTSResponseIndex = -1; currentTTSItemIndex = -1;
                }
            }
        }

        /// <summary>
        /// Updates the icon for the specified prompt (copy -> check -> copy).
        /// </summary>
        private async Task UpdateIcon(int promptIndex, int itemIndex, string value)
        {
            // Uses the same "prompt-N" / "response-N" key scheme as UpdateTTSIcon; only an item
            // currently showing the copy icon is animated, and any other icon is left unchanged.
            var toolbarItemsStateDictionary = value == "prompt" ? promptToolbarItemsState : responseToolbarItemsState;
            if (toolbarItemsStateDictionary.TryGetValue($"{value}-{promptIndex}", out var items))
            {
                var individualItemsList = items.Select(item =>
                {
                    var clone = new AssistViewToolbarItem();
                    clone.UpdateAssistViewToolbar(null, item);
                    return clone;
                }).ToList();

                // The item captured here is the template for both swaps, so the restored item is
                // rebuilt from the pre-click state and not from the temporary check item.
                var currentItem = individualItemsList[itemIndex];
                if (currentItem.IconCss == "e-icons e-assist-copy")
                {
                    var checkItem = new AssistViewToolbarItem();
                    checkItem.UpdateAssistViewToolbar(null, currentItem, "e-icons e-assist-check");
                    individualItemsList[itemIndex] = checkItem;
                    toolbarItemsStateDictionary[$"{value}-{promptIndex}"] = individualItemsList;
                    await this.RefreshView().ConfigureAwait(true);
                    // The check icon stays visible for one second before the copy icon is put
                    // back; other events can run during this wait.
                    await Task.Delay(1000).ConfigureAwait(true);

                    var copyItem = new AssistViewToolbarItem();
                    copyItem.UpdateAssistViewToolbar(null, currentItem, "e-icons e-assist-copy");
                    individualItemsList[itemIndex] = copyItem;
                    toolbarItemsStateDictionary[$"{value}-{promptIndex}"] = individualItemsList;
                    // The flag is raised again just before the second refresh, as it was at the
                    // start of the response toolbar handler.
                    this.shouldRestrictValueUpdate = true;
                    await this.RefreshView().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Handles prompt toolbar item clicks (copy, edit, delete, etc.).
        /// </summary>
        private async Task PromptViewToolbarItemClick(ClickEventArgs args, string promptText, int promptIndex, int itemIndex) // Handles prompt toolbar item clicks (copy, edit, delete, etc.).
        {
            // When the application handles ItemClicked, it receives a copy of the clicked item and
            // the prompt's index, and it can set Cancel to skip the built-in action; without a
            // prompt toolbar or handler, the built-in action always runs.
            if (this.promptToolbarView != null)
            {
                if (this.promptToolbarView.ItemClicked.HasDelegate)
                {
                    var clickedItem = new AssistViewToolbarItem();
                    clickedItem.UpdateAssistViewToolbar(args.Item);
                    // Cancel starts from the value carried by the toolbar's own click arguments,
                    // so a click already cancelled there stays cancelled unless the handler clears
                    // it.
                    var eventArgs = new AssistViewToolbarItemClickedEventArgs() { Item = clickedItem, Event = args.OriginalEvent, Cancel = args.Cancel, DataIndex = promptIndex };
                    await this.promptToolbarView.ItemClicked.InvokeAsync(eventArgs).ConfigureAwait(true);
                    if (!eventArgs.Cancel) { await this.HandlePromptToolbarItemInteraction(args, promptText, promptIndex, itemIndex).ConfigureAwait(true); }
                }
                else { await this.HandlePromptToolbarItemInteraction(args, promptText, promptIndex, itemIndex).ConfigureAwait(true); }
            }
            else { await this.HandlePromptToolbarItemInteraction(args, promptText, promptIndex, itemIndex).ConfigureAwait(true); }
        }

        /// <summary>
        /// Handles response toolbar item clicks with delegate support and updates the toolbar view.
        /// </summary>
        private async Task ResponseViewToolbarItemClick(ClickEventArgs args, AssistViewPrompt PromptData, int responseIndex, int itemIndex) // Handles response toolbar item clicks with delegate support and updates the toolbar view.
        {
            // Same pattern as the prompt toolbar: the application's ItemClicked handler runs first
            // and can cancel the built-in like, dislike, copy, read-aloud or regenerate action.
            if (this.responseToolbarView != null)
            {
                if (this.responseToolbarView.ItemClicked.HasDelegate)
                {
                    var clickedItem = new AssistViewToolbarItem();
                    clickedItem.UpdateAssistViewToolbar(args.Item);
                    // DataIndex carries the response's position in Prompts, so the handler can
                    // look up the answer that was clicked.
                    var eventArgs = new AssistViewToolbarItemClickedEventArgs() { Item = clickedItem, Event = args.OriginalEvent, Cancel = args.Cancel, DataIndex = responseIndex };
                    await this.responseToolbarView.ItemClicked.InvokeAsync(eventArgs).ConfigureAwait(true);
                    if (!eventArgs.Cancel) { await this.HandleResponseToolbarItemInteraction(args, PromptData, responseIndex, itemIndex).ConfigureAwait(true); }
                }
                else { await this.HandleResponseToolbarItemInteraction(args, PromptData, responseIndex, itemIndex).ConfigureAwait(true); }
            }
            else { await this.HandleResponseToolbarItemInteraction(args, PromptData, responseIndex, itemIndex).ConfigureAwait(true); }
        }

        /// <summary>
        /// Handles streaming response blocks with structured block support
        /// </summary>
        private async Task HandleStreamingBlocks(string? htmlResponse, List<IResponseBlock> blocks)
        {
            // Block streaming needs a prompt to write into, so when the list is empty a prompt
            // with no question is created to hold the answer.
            if (Prompts.Count == 0)
            {
                var newPrompt = new AssistViewPrompt
                {
                    Prompt = string.Empty,
                    Response = htmlResponse ?? string.Empty,
                    Blocks = new List<IResponseBlock>()
                };
                Prompts.Add(newPrompt);
            }
            // The loading indicator is cleared as soon as the first content arrives.
            if (isLoaded) { isLoaded = false; }
            // Streamed blocks always go into the last prompt, not into a prompt being regenerated.
            AssistViewPrompt targetPrompt = Prompts[Prompts.Count - 1];
            await this.StreamBlocks(blocks, targetPrompt).ConfigureAwait(true);
            // The plain-text answer is streamed into Response only after all blocks are done, and
            // it is skipped when a stop was requested during block streaming.
            if (!string.IsNullOrEmpty(htmlResponse) && !shouldStopResponse)
            {
                await this.StreamTextBlockContent(null, htmlResponse, isFinalResponse: true, prompt: targetPrompt).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Streams blocks progressively using the shared StreamTextBlockContent utility
        /// </summary>
        private async Task StreamBlocks(List<IResponseBlock> blocks, AssistViewPrompt prompt)
        {
            // An empty or null block list leaves the prompt's existing blocks untouched; otherwise
            // they are cleared and rebuilt in order.
            if (blocks == null || blocks.Count == 0) { return; }
            prompt.Blocks.Clear();
            foreach (var block in blocks)
            {
                // The stop flag is checked between blocks, so blocks already streamed stay in
                // place and the rest are dropped.
                if (shouldStopResponse) { return; }
                if (block is TextBlock textBlock)
                {
                    // Each text block is added with empty content and filled word by word in
                    // place, so it shows up in its position before its text arrives.
                    var streamedBlock = new TextBlock
                    {
                        BlockType = textBlock.BlockType,
                        Content = string.Empty
                    };
                    prompt.Blocks.Add(streamedBlock);
                    // Content that is already HTML is used as is; otherwise markdown is converted,
                    // and when MarkdownObj is null the result is null and StreamTextBlockContent
                    // returns without adding text.
                    var markdownContent = IsHtmlContent(textBlock.Content) ? textBlock.Content : MarkdownObj?.ToHtml(textBlock.Content);
                    await this.StreamTextBlockContent(streamedBlock, markdownContent).ConfigureAwait(true);
                }
                else if (block is ThinkingBlock || block is ToolBlock)
                {
                    // Thinking and tool blocks are shown whole, with a single refresh; blocks of
                    // any other type are not added to the prompt.
                    prompt.Blocks.Add(block);
                    await this.RefreshView().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Streams text block content word by word with proper HTML handling.
        /// </summary>
        private async Task StreamTextBlockContent(TextBlock? textBlock, string originalContent, bool isFinalResponse = false, AssistViewPrompt? prompt = null)
        {
            // Empty or null content returns immediately and leaves startStreaming unchanged.
            if (string.IsNullOrEmpty(originalContent)) { return; }
            // Splitting on single spaces and joining again with single spaces keeps the original
            // spacing: "a  b" gives "a", "" and "b", which rebuild as "a", "a " and "a  b".
            string[] words = originalContent.Split(' ');
            StringBuilder contentBuffer = new StringBuilder(originalContent.Length);
            // The regeneration index at the start is kept so that a new regeneration, or the reset
            // to -1 when one finishes, ends this stream at the next word.
            int capturedIndex = regeneratingPromptIndex;
            foreach (var word in words)
            {
                // startStreaming is set on every word, so UpdateResponseAsync calls made while
                // streaming write directly and do not start a second stream.
                startStreaming = true;
                if (shouldStopResponse || regeneratingPromptIndex != capturedIndex) { startStreaming = false; return; }
                if (contentBuffer.Length > 0) { contentBuffer.Append(' '); }
                contentBuffer.Append(word);
                // The final-response mode writes to the prompt's Response, and otherwise the text
                // goes into the block; for "Hello big world" the target holds "Hello", then "Hello
                // big", then "Hello big world".
                if (isFinalResponse && prompt != null) {  prompt.Response = contentBuffer.ToString(); }
                else if (textBlock != null) { textBlock.Content = contentBuffer.ToString(); }
                await this.RefreshView().ConfigureAwait(true);
                // The 10 ms pause after each refresh gives the word-by-word effect and lets stop
                // clicks run between words.
                await Task.Delay(10).ConfigureAwait(true);
            }
            this.startStreaming = false;
        }

        /// <summary>
        /// Streams the response word-by-word for final responses
        /// </summary>
        private async Task StreamResponse(string response)
        {
            // Unlike StreamTextBlockContent, there is no empty check here, so an empty string
            // still produces one update with an empty answer.
            string[] words = response.Split(' ');
            StringBuilder responseBuffer = new StringBuilder(response.Length);
            int capturedIndex = regeneratingPromptIndex;
            foreach (var word in words)
            {
                startStreaming = true;
                if (shouldStopResponse || regeneratingPromptIndex != capturedIndex) { startStreaming = false; return; }
                if (responseBuffer.Length > 0) { responseBuffer.Append(' '); }
                responseBuffer.Append(word);
                // Each partial answer is passed back through UpdateResponseAsync; because
                // startStreaming is true there, it skips both streaming branches and writes the
                // text directly to the last prompt or to the prompt being regenerated.
                await this.InvokeAsync(async () => { await this.UpdateResponseAsync(responseBuffer.ToString()).ConfigureAwait(true); }).ConfigureAwait(true);
                await Task.Delay(10).ConfigureAwait(true);
            }
            startStreaming = false;
        }

        #region Event Handlers for STT

        /// <summary>
        /// Handles the speech recognition start event.
        /// </summary>
        /// <param name="args"></param>
        private async Task OnSttStarted(SpeechRecognitionStartedEventArgs args) // Handle the speech recognition start event.
        {
            // All speech recognition events are ignored when no speech-to-text settings have been
            // registered, except that the error handler still clears the live transcript.
            if (this.speechToTextSettings != null)
            {
                this.recognitionStarted = true;
                // The listening state reported by the event is copied into the settings before the
                // application's handler runs, so the handler sees the new state.
                this.speechToTextSettings.UpdateListeningState(args.State);
                if (this.speechToTextSettings.RecognitionStart.HasDelegate)
                    await this.speechToTextSettings.RecognitionStart.InvokeAsync(args).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the speech recognition stop event.
        /// </summary>
        /// <param name="args"></param>
        private async Task OnSttStopped(SpeechRecognitionStoppedEventArgs args) // Handle the speech recognition stop event.
        {
            if (this.speechToTextSettings != null)
            {
                this.recognitionStarted = false;
                // Stopping mirrors starting: recognitionStarted is cleared and the reported state
                // is copied before the RecognitionStop handler runs.
                this.speechToTextSettings.UpdateListeningState(args.State);
                if (this.speechToTextSettings.RecognitionStop.HasDelegate)
                    await this.speechToTextSettings.RecognitionStop.InvokeAsync(args).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the speech recognition error event.
        /// </summary>
        /// <param name="args"></param>
        private async Task OnSttError(SpeechRecognitionErrorEventArgs args) // Handle the speech recognition error event.
        {
            if (this.speechToTextSettings != null)
            {
                this.recognitionStarted = false;
                // On an error the state is forced to Inactive whatever the event reported.
                this.speechToTextSettings.UpdateListeningState(SpeechToTextState.Inactive);
                if (this.speechToTextSettings.RecognitionError.HasDelegate)
                    await this.speechToTextSettings.RecognitionError.InvokeAsync(args).ConfigureAwait(true);
            }
            // The live transcript is cleared and the view refreshed even when no settings are
            // registered.
            this.liveTranscript = string.Empty;
            await this.RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Handles transcript change events from speech-to-text service during voice recognition.
        /// </summary>
        private async Task OnSttTranscriptChanging(TranscriptChangeEventArgs args) // Handle transcript change events from speech-to-text service during voice recognition.
        {
            if (this.speechToTextSettings != null)
            {
                // Interim results are only shown in the footer and never stored in Prompt, so each
                // new interim result replaces the previous one instead of piling up.
                if (args.IsInterimResult)
                {
                    // For example, with Prompt "Hello" and an interim "wor", the footer shows
                    // "Hello wor"; with an empty Prompt it shows just "wor".
                    var interimText = this.Prompt?.Length > 0 ? this.Prompt + " " + args.Transcript : args.Transcript;
                    await this.UpdateFooterValue(interimText).ConfigureAwait(true);
                }
                else
                {
                    // A final result is added to Prompt with a single space, so "Hello" plus
                    // "world" gives "Hello world"; a null or empty Prompt becomes just the
                    // transcript.
                    this.Prompt = this.Prompt + (this.Prompt?.Length > 0 ? " " : "") + args.Transcript;
                    this.liveTranscript = string.Empty;// Clear interim transcript when final result comes
                    // The backing field and the text area value are synced before the footer
                    // update and the PromptChanged notice, so all three hold the same text.
                    this._prompt = this.textAreaValue = this.Prompt;
                    await this.UpdateFooterValue(this.Prompt).ConfigureAwait(true);
                    await this.PromptChanged.InvokeAsync(this.Prompt).ConfigureAwait(true);
                }

                // The settings receive only the latest transcript piece, whether interim or final,
                // and not the combined prompt text.
                this.speechToTextSettings.UpdateTranscript(args.Transcript);

                if (this.speechToTextSettings.TranscriptChanged.HasDelegate)
                {
                    await this.speechToTextSettings.TranscriptChanged.InvokeAsync(args).ConfigureAwait(true);
                }
            }
        }

        #endregion

        #region Updation of properties

        /// <summary>
        /// Handles the client-side changes of the AssistView component.
        /// </summary>
        /// <param name="keys">The keys of the data that should be passed to client side</param>
        internal async Task ClientSideHandler(List<string> keys)
        {
            try
            {
                // dataId is always sent so the script can find this instance; EnableScrollToBottom
                // is the only key added, and other keys in the list are ignored.
                var clientProperties = new Dictionary<string, object>
                {
                    { "dataId", dataId }
                };

                foreach (var clientKey in keys)
                {
                    if (clientKey == "EnableScrollToBottom")
                    {
                        // Property names are sent in camelCase, as the script-side handler
                        // receives them.
                        clientProperties.Add("enableScrollToBottom", EnableScrollToBottom);
                    }
                }
                await this.InvokeMethod("sfBlazor.AIAssistView.propertyChangeHandler", new object[] { clientProperties }).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // Errors are written to the console and then thrown again, so the caller still
                // sees the failure.
                Console.WriteLine("An unexpected error occurred: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Called by child components when they register; template views and toolbars are stored
        /// here and used on later renders.
        /// </summary>
        internal async Task UpdateViewProperties(AssistView view)
        {
            this.assistviewTemplate = view;
            await this.RefreshView().ConfigureAwait(true);
        }

        internal async Task UpdateAssistToolbarItemViewTemplate(AssistViewToolbarItem view)
        {
            // Toolbar item and custom view templates are added to lists, so each registered child
            // adds one entry and repeated registration adds duplicates.
            this.assistToolbarItemViewTemplate.Add(view);
        }

        internal async Task UpdateAIAssistToolbarView(AssistViewToolbar view)
        {
            this.assistToolbarView = view;
        }

        internal async Task UpdateCustomViewProperties(CustomView view)
        {
            this.customViewTemplate.Add(view);
        }

        internal async Task UpdatePromptToolbarView(PromptToolbar view)
        {
            this.promptToolbarView = view;
        }

        /// <summary>
        /// Adding a prompt toolbar item also rebuilds the prompt toolbar items, so each registered
        /// item appears without a separate refresh.
        /// </summary>
        internal async Task UpdatePromptToolbarViewTemplate(PromptToolbarItem view)
        {
            promptToolbarItemViewTemplate.Add(view);
            this.UpdateToolbarItems("prompt");
        }

        internal async Task UpdateResponseToolbarView(ResponseToolbar view)
        {
            this.responseToolbarView = view;
        }

        /// <summary>
        /// Response toolbar items are rebuilt the same way on each registration, under the
        /// "response" key scheme.
        /// </summary>
        internal async Task UpdateResponseToolbarViewTemplate(ResponseToolbarItem view)
        {
            responseToolbarItemViewTemplate.Add(view);
            this.UpdateToolbarItems("response");
        }

        /// <summary>
        /// The footer toolbar is rebuilt when speech-to-text settings arrive, because those
        /// settings affect which footer items are shown.
        /// </summary>
        internal void UpdateSpeechToTextSettings(AssistViewSpeechToText settings)
        {
            this.speechToTextSettings = settings;
            BuildFooterToolbarItems();
        }

        /// <summary>
        /// Read-aloud uses these settings when a response is spoken; until they are set, the
        /// defaults in the response toolbar handler apply.
        /// </summary>
        internal void UpdateTextToSpeechSettings(AssistViewTextToSpeech settings)
        {
            this.assistViewTextToSpeech = settings;
        }
        /// <summary>
        /// The footer position class is updated before the refresh so the next render uses the new
        /// toolbar's position.
        /// </summary>
        internal async Task UpdateFooterToolbar(AssistViewFooterToolbar view)
        {
            // This is used to update the footer toolbar properties.
            this.footerToolbar = view;
            this.UpdateFooterPositionClass();
            await this.RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// The order matters: footer items are rebuilt first, then custom items are matched to
        /// their entries, then the send button item is updated, and only then is the view
        /// refreshed.
        /// </summary>
        internal async Task UpdateFooterToolbarItems(AssistViewFooterToolbarItem footerToolbarItem)
        {
            this.customFooterToolbarItems.Add(footerToolbarItem);
            BuildFooterToolbarItems();
            MapCustomFooterItemReferences();
            UpdateSendButtonToolbarItem();
            await this.RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// This method is used to automatically submit prompts into the AI Assist View.
        /// </summary>
        /// <param name="Prompt"></param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task ExecutePromptAsync(string Prompt)
        {
            // A null or empty prompt is ignored; otherwise upload flags are cleared before the
            // prompt is processed like a typed one.
            if (!string.IsNullOrEmpty(Prompt))
            {
                this.isFilesUploadFailure = false;
                this.isFileUploadedInFooter = false;
                await this.FindPrompt(Prompt).ConfigureAwait(true);
                // If files are still in UploadedFiles after processing, the footer is marked as
                // holding uploaded files.
                if (UploadedFiles.Count > 0)
                {
                    this.isFileUploadedInFooter = true;
                }
            }
        }

        /// <summary>
        /// Scrolls the AssistView content region to the bottom position.
        /// Use this method to programmatically scroll to the latest messages.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        /// <example>
        /// <code>
        /// @code {
        ///     SfAIAssistView? viewRef;
        ///     public async Task ScrollConversationEnd()
        ///     {
        ///         await this.viewRef.ScrollToBottomAsync();
        ///     }
        /// }
        /// </code>
        /// </example>
        public async Task ScrollToBottomAsync()
        {
            // Only dataId is passed; the script finds the content area for this instance and
            // scrolls it.
            await this.InvokeMethod("sfBlazor.AIAssistView.updateScrollPosition", new object[] { dataId }).ConfigureAwait(true);
        }

        /// <summary>
        /// Handle regenerate click and support cycling through regenerated responses
        /// </summary>
        private async Task HandleRegenerateClick(int promptIndex)
        {
            // Out-of-range indices and clicks made while another regeneration is running are
            // ignored, so only one regeneration runs at a time.
            if (promptIndex < 0 || promptIndex >= Prompts.Count)
                return;

            if (isRegenerating)
                return;

            AssistViewPrompt prompt = Prompts[promptIndex];

            // If this is the first regeneration, initialize our history
            if (!regeneratedResponses.ContainsKey(promptIndex))
            {
                // Store the original response at index 0 and initialize with it
                regeneratedResponses[promptIndex] = new List<string> { prompt.Response };
                // On the first regeneration the current answer is stored as entry 0 of the history
                // and as the original answer, so it can still be reached through navigation.
                currentRegeneratedIndex[promptIndex] = 0;
                originalResponses[promptIndex] = prompt.Response;
            }

            // Set up for regeneration
            isRegenerating = true;
            // Streams compare against this index and stop when it changes; UpdateResponseAsync
            // also uses it to route the new answer to this prompt instead of the last one.
            regeneratingPromptIndex = promptIndex;

            // Clear the current response completely for regeneration
            await ResetResponse(promptIndex).ConfigureAwait(true);

            // Start loading state and show response text area for streaming
            isLoaded = true;
            // The send icon is toggled after the streaming flag is set, so the footer shows the
            // in-progress state while the answer is requested.
            isStreaming = true;
            ToggleSendIcon();

            // Make sure UI refreshes to show empty response area
            await RefreshView().ConfigureAwait(true);

            // Request a new response
            if (PromptRequested.HasDelegate)
            {
                // The application receives the stored question and fills Response (and optionally
                // Blocks) on the event arguments.
                var eventArgs = new AssistViewPromptRequestedEventArgs { Prompt = prompt.Prompt };
                await PromptRequested.InvokeAsync(eventArgs).ConfigureAwait(true);

                // If another regeneration started or this one was finished while the handler ran,
                // regeneratingPromptIndex no longer matches and the returned answer is dropped.
                if (regeneratingPromptIndex != promptIndex) { return; }

                // Process the new response
                if (!eventArgs.Cancel && !string.IsNullOrEmpty(eventArgs.Response))
                {
                    // Blocks are copied into a new list before the answer is written, so the
                    // prompt does not share the caller's list.
                    if (eventArgs.Blocks != null && eventArgs.Blocks.Count > 0) { Prompts[promptIndex].Blocks = new List<IResponseBlock>(eventArgs.Blocks); }
                    // UpdateResponseAsync adds the new answer to this prompt's history, either
                    // directly or after streaming finishes.
                    await UpdateResponseAsync(eventArgs.Response).ConfigureAwait(true);
                    isStreaming = false;
                    isLoaded = false;

                    // The regeneration flags are cleared here as well, because a streamed answer
                    // that was stopped skips the history step that would otherwise clear them.
                    isRegenerating = false;
                    regeneratingPromptIndex = -1;
                    ToggleSendIcon();
                    await RefreshView().ConfigureAwait(true);
                }
                else
                {
                    // If cancelled or empty response, restore previous state
                    isRegenerating = false;
                    // A cancelled or empty reply adds nothing to the history; the flags are
                    // cleared and the send icon is toggled back.
                    isStreaming = false;
                    regeneratingPromptIndex = -1;
                    isLoaded = false;
                    ToggleSendIcon();
                    await RefreshView().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Resets the response text to empty
        /// </summary>
        private async Task ResetResponse(int promptIndex)
        {
            // An index outside Prompts does nothing; otherwise the answer is emptied and the
            // loading indicator turned on before the refresh.
            if (promptIndex >= 0 && promptIndex < Prompts.Count)
            {
                Prompts[promptIndex].Response = string.Empty;
                isLoaded = true;
                await RefreshView().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Navigate between regenerated responses
        /// </summary>
        private async Task NavigateRegeneratedResponse(int promptIndex, int direction)
        {
            // direction is added to the current position; for a history of three answers at
            // position 2, -1 moves to 1 and +1 is ignored as out of range.
            if (promptIndex < 0 || promptIndex >= Prompts.Count)
                return;

            // Prompts that were never regenerated have no history, so navigation does nothing for
            // them.
            if (!regeneratedResponses.TryGetValue(promptIndex, out var responseList) ||
                !currentRegeneratedIndex.TryGetValue(promptIndex, out var currentIndex))
                return;

            int newIndex = currentIndex + direction;
            if (newIndex < 0 || newIndex >= responseList.Count)
                return;

            currentRegeneratedIndex[promptIndex] = newIndex;

            // Update the displayed response
            string newResponse = responseList[newIndex];
            // Only Response changes; the prompt's blocks stay as they are when switching between
            // stored answers.
            Prompts[promptIndex].Response = newResponse;

            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Checks if navigation should be shown for this prompt (needs more than just the original response)
        /// </summary>
        private bool ShouldShowNavigation(int promptIndex)
        {
            // The history always starts with the original answer, so navigation appears only after
            // at least one regenerated answer has been added.
            return regeneratedResponses.ContainsKey(promptIndex) && regeneratedResponses[promptIndex].Count > 1;
        }

        /// <summary>
        /// Checks if navigation is disabled in the given direction
        /// </summary>
        private bool IsNavigationDisabled(int promptIndex, int direction)
        {
            // Without a history for this prompt, both directions count as disabled.
            if (!currentRegeneratedIndex.TryGetValue(promptIndex, out int currentIdx) ||
                !regeneratedResponses.TryGetValue(promptIndex, out var responses))
            {
                return true;
            }

            int totalResponses = responses.Count;

            // Disable back button if we're at the first response
            if (direction < 0)
            {
                // Any negative direction means back; zero or positive is treated as forward.
                return currentIdx <= 0;
            }
            // Disable forward button if we're at the last response
            else
            {
                return currentIdx >= totalResponses - 1;
            }
        }

        /// <summary>
        /// Gets the tabindex for navigation buttons based on their disabled state
        /// </summary>
        private int GetNavigationTabIndex(int promptIndex, int direction)
        {
            // A disabled button gets -1, which removes it from keyboard tab order; an enabled one
            // gets 0.
            return IsNavigationDisabled(promptIndex, direction) ? -1 : 0;
        }

        /// <summary>
        /// Gets the navigation index text with fallback
        /// </summary>
        private string GetNavigationIndexText(int promptIndex)
        {
            // Returns an empty string for prompts with no history; otherwise a 1-based position,
            // so position 1 of 3 answers reads "2 / 3".
            if (!currentRegeneratedIndex.TryGetValue(promptIndex, out int currentIdx) ||
                !regeneratedResponses.TryGetValue(promptIndex, out var responses))
                return "";

            int totalResponses = responses.Count;
            return $"{currentIdx + 1} / {totalResponses}";
        }

        /// <summary>
        /// Public method to update AI response with support for structured blocks
        /// </summary>
        public async Task UpdateResponseAsync(string response, List<IResponseBlock>? blocks = null)
        {
            // A stopped answer takes no further pieces, nor does a handler whose request a newer one followed.
            if (shouldStopResponse || handlerRequestNumber.Value != 0 && handlerRequestNumber.Value != promptRequestCount) { return; }
            // Content that is already HTML is kept; otherwise markdown is converted, and when
            // MarkdownObj is null htmlResponse is null.
            string? htmlResponse = IsHtmlContent(response) ? response : MarkdownObj?.ToHtml(response);
            // Block streaming starts only when no stream is running; calls made during a stream
            // fall through to the direct write further below.
            if (EnableStreaming && blocks != null && blocks.Count > 0 && !startStreaming)
            {
                await HandleStreamingBlocks(htmlResponse, blocks).ConfigureAwait(true);
                return;
            }

            // Handle streaming for string responses when EnableStreaming is true
            if (EnableStreaming && htmlResponse != null && !startStreaming && blocks == null)
            {
                // The regeneration state is captured before streaming, because the nested updates
                // made during streaming see startStreaming as true and do not complete the
                // regeneration.
                var wasRegenerating = isRegenerating;
                var regeneratingIdx = regeneratingPromptIndex;
                await StreamResponse(htmlResponse).ConfigureAwait(true);

                // Handle regeneration completion after streaming finishes
                if (wasRegenerating && regeneratingIdx >= 0 && !shouldStopResponse)
                {
                    // After streaming ends and no stop was requested, the full answer is added to
                    // the history and the regeneration flags are cleared.
                    UpdateRegeneratedResponseState(regeneratingIdx, htmlResponse);
                    ToggleSendIcon();
                    await RefreshView().ConfigureAwait(true);
                }
                return;
            }

            // Convert markdown in blocks when streaming is disabled
            if (!EnableStreaming && blocks != null && blocks.Count > 0)
            {
                // Text blocks are converted in place, so the caller's TextBlock objects hold HTML
                // afterwards.
                ConvertMarkdownInBlocks(blocks);
            }

            // With no prompts, the answer becomes a new prompt with an empty question instead of
            // being dropped.
            if (Prompts.Count == 0)
            {
                var newPrompt = new AssistViewPrompt
                {
                    Prompt = string.Empty,
                    Response = htmlResponse ?? string.Empty,
                    Blocks = blocks != null ? new List<IResponseBlock>(blocks) : new List<IResponseBlock>()
                };
                Prompts.Add(newPrompt);
            }
            else
            {
                // Without a regeneration, answers always go to the last prompt.
                var lastPromptIndex = Prompts.Count - 1;

                // Handle regeneration case
                if (isRegenerating && regeneratingPromptIndex >= 0)
                {
                    // If streaming is still active, just update the response without completing
                    if (startStreaming)
                    {
                        // During a regeneration stream each partial answer is written to the
                        // prompt being regenerated without touching its history.
                        Prompts[regeneratingPromptIndex].Response = htmlResponse ?? string.Empty;
                        if (blocks != null)
                        {
                            Prompts[regeneratingPromptIndex].Blocks = new List<IResponseBlock>(blocks);
                        }
                    }
                    else
                    {
                        // Normal completion - store in history and reset state
                        UpdateRegeneratedResponseState(regeneratingPromptIndex, htmlResponse);
                        // Blocks are copied into a new list, so later additions to or removals
                        // from the caller's list do not change the prompt.
                        if (blocks != null)
                        {
                            Prompts[regeneratingPromptIndex].Blocks = new List<IResponseBlock>(blocks);
                        }
                    }
                }
                else
                {
                    // Normal response update
                    Prompts[lastPromptIndex].Response = htmlResponse ?? string.Empty;
                    if (blocks != null)
                    {
                        Prompts[lastPromptIndex].Blocks = new List<IResponseBlock>(blocks);
                    }
                }
            }
            // The loading indicator is cleared once an answer has been written, whichever path was
            // taken.
            if (isLoaded) { isLoaded = false; }
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Loads the response history from the initial prompts
        /// </summary>
        private void InitializeResponseHistory()
        {
            // History is keyed by position in Prompts, so it must be built from the initial list
            // before prompts are added or removed.
            for (int i = 0; i < Prompts.Count; i++)
            {
                var prompt = Prompts[i];

                // Only prompts that already carry regenerated answers get a history; for Response
                // "A" with RegeneratedResponses "B" and "C" the history is A, B, C.
                if (prompt.RegeneratedResponses != null && prompt.RegeneratedResponses.Count > 0)
                {
                    // Initialize with the original response and all regenerated ones
                    var responseHistory = new List<string> { prompt.Response };
                    responseHistory.AddRange(prompt.RegeneratedResponses);

                    // Store the complete history
                    regeneratedResponses[i] = responseHistory;

                    // Set current index to the last response (the one displayed)
                    currentRegeneratedIndex[i] = responseHistory.Count - 1;

                    // Store the original response for reference
                    originalResponses[i] = prompt.Response;

                    // Display the latest response
                    prompt.Response = responseHistory[responseHistory.Count - 1];
                }
            }
        }

        /// <summary>
        /// Updates the regenerated response state and resets regeneration flags
        /// </summary>
        private void UpdateRegeneratedResponseState(int promptIndex, string htmlResponse)
        {
            // A null answer is stored as an empty string, so the history never holds null entries.
            string response = htmlResponse ?? string.Empty;
            if (!regeneratedResponses.TryGetValue(promptIndex, out var responseList))
            {
                // If no history exists yet, the prompt's current answer becomes entry 0 before the
                // new one is added.
                regeneratedResponses[promptIndex] = new List<string> { Prompts[promptIndex].Response };
            }

            // The new answer is appended and selected: a history of A with new answer B becomes A,
            // B with index 1 and B displayed.
            regeneratedResponses[promptIndex].Add(response);
            currentRegeneratedIndex[promptIndex] = regeneratedResponses[promptIndex].Count - 1;
            Prompts[promptIndex].Response = response;

            // Reset regeneration state
            isRegenerating = false;
            isStreaming = false;
            // Setting -1 also ends any stream still running for this prompt, because the streams
            // compare against this index.
            regeneratingPromptIndex = -1;
        }

        /// <summary>
        /// Converts markdown content to HTML in all TextBlock objects within the blocks list
        /// </summary>
        private void ConvertMarkdownInBlocks(List<IResponseBlock> blocks)
        {
            // A null list is ignored; blocks that are not text, empty, or already HTML keep their
            // content.
            if (blocks == null) return;
            foreach (var block in blocks)
            {
                if (block is TextBlock textBlock && !string.IsNullOrEmpty(textBlock.Content) && !IsHtmlContent(textBlock.Content))
                {
                    // When MarkdownObj is null the original markdown is kept, so Content never
                    // becomes null here.
                    textBlock.Content = MarkdownObj?.ToHtml(textBlock.Content) ?? textBlock.Content;
                }
            }
        }

        /// <summary>
        /// Public method to refresh the AI Assist View UI, updating the textarea height and footer focus.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        public async Task RefreshUIAsync()
        {
            // The text area height is updated before the footer focus is applied.
            await updateTextAreaHeight(true).ConfigureAwait(true);
            await HandleFooterFocus().ConfigureAwait(true);
        }

        #endregion Updation of properties
    }
}
