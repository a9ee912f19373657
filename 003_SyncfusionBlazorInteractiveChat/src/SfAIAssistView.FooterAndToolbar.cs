/*
 * Handles the footer and toolbar behaviour of the assist view. It validates attachment selections
 * and shows a timed failure banner, tracks footer focus and expanded state inside the FooterClass
 * string, and decides when the send button is enabled. It also carries a prompt from send, through
 * the PromptRequested handler, to a stored response. Keyboard, toolbar and JS-invokable entry
 * points all lead to GenerateContent, StopResponse or ClearPrompt, which reset textAreaValue,
 * _prompt and Prompt together and then call ToggleSendIcon so the send or stop item matches
 * isStreaming. Focus handling depends on three shared flags, isFocused, isFooterToolbarFocused and
 * preventBlurRefresh, and blur handling is skipped while either of the last two is set. FindPrompt
 * sets isLoaded and isStreaming while the handler runs, then clears them, the stop flag and
 * UploadedFiles afterwards.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Office.Markdown;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using static Syncfusion.Blazor.InteractiveChat.SfAIAssistView;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents an interactive AIAssistView component with full component lifecycle support.
    /// </summary>
    public partial class SfAIAssistView
    {

        #region Handling file upload failure - Upload failure message and failer messages count and size updating the clear button icons template - section
        /// <summary>
        /// Validates a file selection in a fixed order: empty selection, invalid type, total count,
        /// then size. The count check adds files already held in UploadedFiles, so with
        /// MaximumCount 3, two held files plus two new ones give 4 &gt; 3 and the whole selection
        /// is cancelled. The count and size branches show the failure banner, wait three seconds,
        /// then hide it through HandleFailureClose.
        /// </summary>
        private async Task OnAttachmentSelelcted(SelectedEventArgs args)
        {
            // Prevent interaction if no files were passed
            if (args?.FilesData == null || args.FilesData.Count == 0)
            {
                args.Cancel = true;
                return;
            }

            // Validation for file type
            if (args.FilesData.Any(file => file.Status == (Localizer.GetText("Uploader_InvalidFileType") ?? "File type is not allowed")))
            {
                // Each file's Status is compared with the localized invalid-type text, which falls
                // back to the English string when the localizer returns null. A single such file
                // cancels the whole selection, and no banner is shown for it.
                args.Cancel = true;
                return;
            }

            // Validation for Maximum Count
            if ((UploadedFiles.Count + args.FilesData.Count) > AttachmentSettings.MaximumCount)
            {
                isFilesUploadFailure = true;
                failureMessage = Localizer.GetText("AIAssistView_FileCountFailure") ?? "Upload limit reached: Maximum {0} files allowed. Remove extra files to proceed uploading";
                failureType = "e-count-failure";
                // {0} is replaced with the limit formatted for the current culture, so a limit of
                // 5 gives "Maximum 5 files allowed" with the default text.
                failureMessage = failureMessage.Replace("{0}", AttachmentSettings.MaximumCount.ToString(CultureInfo.CurrentCulture), StringComparison.Ordinal);
                if (AttachmentSettings.MaximumCount == 1)
                {
                    // With a limit of 1, the ordinal replace turns every "files" into "file",
                    // giving "Maximum 1 file allowed". A localized text without the word "files"
                    // is left unchanged.
                    failureMessage = failureMessage.Replace("files", "file", StringComparison.Ordinal);
                }
                // Cancelling before the delay keeps the uploader from accepting any of the
                // selected files while the banner is displayed.
                args.Cancel = true;
                // ConfigureAwait(true) resumes on the component's context, so the flag change
                // afterwards runs there. The banner stays until this delay ends unless another
                // path clears isFilesUploadFailure first, such as sending a prompt or clicking a
                // suggestion.
                await Task.Delay(3000).ConfigureAwait(true);
                HandleFailureClose();
                return;
            }

            // Validation for file size
            var sizeFailedCount = args.FilesData.Count(file => IsFileSizeFailure(file));
            if (sizeFailedCount > 0)
            {
                // Unlike the count branch, this branch leaves args.Cancel unchanged, so the
                // selection continues while the banner is set.
                isFilesUploadFailure = true;
                failureType = "e-size-failure";
                var message = Localizer.GetText("AIAssistView_FileSize_Failure") ?? "Upload failed: {0} files size is too large";
                failureMessage = message.Replace("{0}", sizeFailedCount.ToString(CultureInfo.CurrentCulture), StringComparison.Ordinal);
                if (sizeFailedCount == 1)
                {
                    failureMessage = failureMessage.Replace("files", "file", StringComparison.Ordinal);
                }
                await Task.Delay(3000).ConfigureAwait(true);
                HandleFailureClose();
            }
        }

        /// <summary>
        /// Returns true when an already uploaded file has the same Name. Only names are compared,
        /// with ordinal case-sensitive equality, so two files with equal names but different
        /// content count as already selected.
        /// </summary>
        private bool IsSelectedFile(FileInfo newFile)
        {
            bool isSelectedFile = false;
            foreach (FileInfo uploadedFile in this.UploadedFiles)
            {
                if (uploadedFile.Name == newFile.Name)
                {
                    isSelectedFile = true;
                    break;
                }
            }
            return isSelectedFile;
        }

        private bool IsFileSizeFailure(FileInfo file)
        {
            // Status must equal the localized max-size text exactly; unlike the type check, there
            // is no English fallback here.
            return file.Status == Localizer.GetText("Uploader_InvalidMaxFileSize");
        }

        private void HandleFailureClose()
        {
            // Only hides the banner. failureMessage and failureType keep their last values until
            // the next failure overwrites them.
            isFilesUploadFailure = false;
        }

        /// <summary>
        /// Appends className to FooterClass only once. The presence test is a substring check, so a
        /// class whose name is contained inside an existing class name is treated as already
        /// present. FooterClass must be non-null because Contains is called on it first.
        /// </summary>
        private void UpdateFooterClass(string className)
        {
            if (!FooterClass.Contains(className, StringComparison.Ordinal))
            {
                FooterClass = string.IsNullOrWhiteSpace(FooterClass) ? className : $"{FooterClass} {className}";
            }
        }

        #endregion Handling file upload failure - Upload failure message and failer messages count and size updating the clear button icons template - section

        #region Handling clear prompt -DOM interaction - section
        /// <summary>
        /// Handles the clear prompt logic.
        /// </summary>
        private async Task ClearPrompt()
        {
            // Clears all three copies of the prompt together. The live transcript is emptied only
            // when a speech-to-text component is attached.
            Prompt = _prompt = textAreaValue = string.Empty;
            if (speechToTextRef != null)
            {
                liveTranscript = string.Empty;
            }
            // The parent binding is notified before the client editor is emptied and its height
            // recomputed. The footer then collapses, the clear icon hides and the send item is
            // recomputed, which with empty text gives a disabled send button unless a successful
            // attachment remains.
            await PromptChanged.InvokeAsync(Prompt).ConfigureAwait(true);
            await base.InvokeMethod("sfBlazor.AIAssistView.emptyFooterValue", new object[] { dataId }).ConfigureAwait(true);
            await updateTextAreaHeight().ConfigureAwait(true);
            SetFooterExpandedState(false);
            UpdateClearIconVisibility(false);
            ToggleSendIcon();
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Marks the footer toolbar as focused and suspends the footer blur handling.
        /// Also refreshes the clear-icon visibility so it stays visible while a toolbar
        /// button holds the focus.
        /// </summary>
        private void HandleFooterToolbarFocusIn()
        {
            // Setting preventBlurRefresh here makes HandleFooterBlur, and the clear-icon update in
            // UpdateFooterState, skip until the toolbar releases focus.
            isFooterToolbarFocused = true;
            preventBlurRefresh = true;
            UpdateClearIconVisibility(isFocus: true);
        }

        /// <summary>
        /// Mirrors <see cref="HandleFooterToolbarFocusIn"/>. Resets the toolbar focus flag and
        /// releases the blur-refresh lock, then runs the footer blur handling when the footer
        /// is no longer focused.
        /// </summary>
        private async Task HandleFooterToolbarFocusOut()
        {
            isFooterToolbarFocused = false;
            preventBlurRefresh = false;
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the focus event for the footer by adding the focus styles and re-evaluating the clear icon visibility.
        /// </summary>
        private async Task HandleFooterFocus()
        {
            // The isFocused guard means FooterClass and the clear icon are changed only on the
            // first focus event after a blur; repeated focus events do nothing.
            if (!isFocused)
            {
                isFocused = true;

                if (!FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass) ? "e-footer-focused" : $"{FooterClass} e-footer-focused";
                }
                UpdateClearIconVisibility(isFocus: true);
            }
        }

        /// <summary>
        /// Handles the blur event for the footer by removing focus styles and re-evaluating the clear icon visibility based on whether text is present.
        /// </summary>
        private async Task HandleFooterBlur()
        {
            // Skip the blur handling while a toolbar interaction is in progress or a toolbar button holds the focus.
            if (isFocused && !preventBlurRefresh && !isFooterToolbarFocused)
            {
                // Removes e-footer-focused by splitting on spaces and rejoining. This also
                // collapses repeated spaces, and the other classes keep their order.
                isFocused = false;
                if (FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    FooterClass = string.Join(" ", FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(c => !string.Equals(c, "e-footer-focused", StringComparison.Ordinal)));
                }
                UpdateClearIconVisibility(isFocus: false);
            }
        }

        /// <summary>
        /// Updates the visibility of the clear icon based on whether there is text in the prompt textarea and whether the footer is currently focused.
        /// </summary>
        /// <param name="isFocus">True if the footer is currently focused; false otherwise.</param>
        private void UpdateClearIconVisibility(bool isFocus)
        {
            // The clear icon shows only when the footer is focused and the text is non-empty.
            // Whitespace-only text counts as non-empty here, unlike in RecomputeSendEnabled.
            if (isFocus && textAreaValue != null && textAreaValue.Length > 0)
            {
                clearButtonToolbarItem.UpdateAssistViewToolbarVisiblity(true, true);
            }
            else
            {
                clearButtonToolbarItem.UpdateAssistViewToolbarVisiblity(true, false);
            }
        }

        /// <summary>
        /// Updates toolbar items for all prompts in the Prompts list, using custom templates if provided.
        /// </summary>
        private void UpdateToolbarItems(string value)
        {
            // Returns early when there are no prompts. It also returns while
            // shouldRestrictValueUpdate is set, that is during a running request or after a prompt
            // toolbar interaction, so the stored item lists are left untouched.
            if (Prompts == null || Prompts.Count == 0)
            {
                return;
            }

            if (shouldRestrictValueUpdate)
            {
                return;
            }

            // Keys have the form "prompt-N" or "response-N", where N is the prompt's position, and
            // GetToolbarItemState reads them with the same format. IndexOf returns the first
            // matching position, so a prompt that appears twice in the list writes the first key
            // twice.
            foreach (AssistViewPrompt prompt in Prompts)
            {
                // Any value other than "prompt" is treated as the response side. Custom items are
                // used only when the view exists and its template list is non-empty. Otherwise a
                // new default list is built for each entry, whereas the custom list instance is
                // shared by all entries.
                if (value == "prompt")
                {
                    // For prompts: Use template if available, else default items
                    promptToolbarItemsState[$"prompt-{Prompts.IndexOf(prompt)}"] =
                        (promptToolbarView != null && promptToolbarItemViewTemplate != null && promptToolbarItemViewTemplate.Count > 0) ?
                        promptToolbarItemViewTemplate : new List<AssistViewToolbarItem>() { editToolbarItem, copyToolbarItem };
                }
                else
                {
                    // For responses: Use template if available, else default items
                    responseToolbarItemsState[$"response-{Prompts.IndexOf(prompt)}"] =
                        (responseToolbarView != null && responseToolbarItemViewTemplate != null && responseToolbarItemViewTemplate.Count > 0) ?
                        responseToolbarItemViewTemplate : new List<AssistViewToolbarItem>() { copyToolbarItem, likeToolbarItem, disLikeToolbarItem };
                }
            }
        }

        /// <summary>
        /// Compares two lists of <see cref="AssistViewPrompt"/> objects for equality.
        /// </summary>
        /// <param name="list1">The first list of prompts.</param>
        /// <param name="list2">The second list of prompts.</param>
        /// <returns>True if the lists are equal (same length and matching prompts); otherwise, false.</returns>
        private static bool AreListsEqual(List<AssistViewPrompt> list1, List<AssistViewPrompt> list2)
        {
            // Prompts are compared pair by pair by position, so reordered prompts count as
            // different. Prompt, Response and IsResponseHelpful are compared with ==, and attached
            // files are not compared at all.
            if (list1.Count != list2.Count)
            {
                return false;
            }
            for (int i = 0; i < list1.Count; i++)
            {
                if (list1[i].Prompt != list2[i].Prompt ||
                    list1[i].Response != list2[i].Response ||
                    list1[i].IsResponseHelpful != list2[i].IsResponseHelpful)
                {
                    return false;
                }

                // Compare Blocks
                if ((list1[i].Blocks != null && list1[i].Blocks.Count > 0) || (list2[i].Blocks != null && list2[i].Blocks.Count > 0))
                {
                    if (!AreBlocksEqual(list1[i].Blocks, list2[i].Blocks))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two lists of <see cref="IResponseBlock"/> objects for equality.
        /// </summary>
        /// <param name="blocks1">The first list of response blocks.</param>
        /// <param name="blocks2">The second list of response blocks.</param>
        /// <returns>True if the lists are equal (same length, matching types, and content where applicable); otherwise, false.</returns>
        private static bool AreBlocksEqual(List<IResponseBlock> blocks1, List<IResponseBlock> blocks2)
        {
            // A null list equals only another null list, and the counts must match before any
            // elements are compared.
            if (blocks1 == null && blocks2 == null)
            {
                return true;
            }

            if (blocks1 == null || blocks2 == null || blocks1.Count != blocks2.Count)
            {
                return false;
            }

            for (int i = 0; i < blocks1.Count; i++)
            {
                var block1 = blocks1[i];
                var block2 = blocks2[i];

                // For TextBlock, compare content
                if (block1 is TextBlock textBlock1 && block2 is TextBlock textBlock2)
                {
                    if (textBlock1.Content != textBlock2.Content)
                    {
                        return false;
                    }
                }
                else if (block1.GetType() != block2.GetType())
                {
                    // Different block types
                    return false;
                }
            }

            return true;
        }

        #endregion Handling clear prompt -DOM interaction - section

        /// <summary>
        /// Handle the suggestion clicking
        /// </summary>
        /// <param name="args">The text of the clicked suggestion.</param>
        /// <returns>A task that completes when the suggestion has been sent as a prompt.</returns>
        private async Task OnSuggestionClick(string args)
        {
            // Picking a suggestion hides any upload failure banner and sends the suggestion text
            // directly as the prompt, discarding the typed textarea text. isSuggestionClicked
            // stays set unless FindPrompt sees that Prompt changed during the handler.
            isFilesUploadFailure = false;
            isSuggestionClicked = true;
            textAreaValue = string.Empty;
            _prompt = Prompt = args;
            await base.InvokeMethod("sfBlazor.AIAssistView.emptyFooterValue", new object[] { dataId }).ConfigureAwait(true);
            await updateTextAreaHeight().ConfigureAwait(true);
            // Goes straight to FindPrompt, without the isLoaded check that GenerateContent
            // performs.
            await FindPrompt(args).ConfigureAwait(true);
        }

        /// <summary>
        /// Handles the keydown press event for suggestion card.
        /// </summary>
        /// <param name="e">The keyboard event arguments.</param>
        /// <param name="suggestion">The text of the focused suggestion.</param>
        /// <returns>A task that completes when the key has been handled.</returns>
        private async Task HandleKeyDown(KeyboardEventArgs e, string suggestion)
        {
            // Shift+Enter does nothing here and is left to the browser.
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                await OnSuggestionClick(suggestion).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Checks whether the given file has failed during upload.
        /// </summary>
        /// <param name="file">The file to check, or null. A null file is treated as failed.</param>
        /// <returns>True if the file is null or has been marked as failed in the upload-progress map; otherwise, false.</returns>
        private bool IsAttachmentFailed(FileInfo file)
        {
            // A null file counts as failed. A file with no Id, or with no progress entry, is not
            // failed here, and RecomputeSendEnabled then classes it as successful.
            if (file == null)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(file.Id) &&
                fileUploadProgress.TryGetValue(file.Id, out var tracked) &&
                tracked.IsFailed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputes whether the footer send button should be enabled, based on the current
        /// textarea content and the upload state of attached files (in-progress / failed / successful).
        /// </summary>
        /// <returns>True when there is non-whitespace text, or when at least one uploaded file succeeded; otherwise, false.</returns>
        private bool RecomputeSendEnabled()
        {
            // Whitespace-only text does not count as a prompt.
            bool hasPrompt = !string.IsNullOrWhiteSpace(textAreaValue);

            int totalFileCount = UploadedFiles.Count;
            // With no attachments, sending depends only on whether there is text.
            if (totalFileCount == 0)
            {
                return hasPrompt;
            }

            // Classify each uploaded file by its tracked upload progress.
            bool IsInProgress(FileInfo f) =>
                !string.IsNullOrEmpty(f?.Id)
                && fileUploadProgress.TryGetValue(f.Id, out var tracked)
                && !tracked.IsFailed
                && !tracked.IsUploadSuccess;

            // A file is in progress when it has a progress entry that is neither failed nor
            // successful, and any in-progress file disables sending. Otherwise the counts decide:
            // two failed files return hasPrompt, and two files with one failed and one successful
            // return true regardless of text.
            int inProgressCount = 0;
            int failedCount = 0;
            int successCount = 0;
            foreach (FileInfo file in UploadedFiles)
            {
                if (IsInProgress(file))
                {
                    inProgressCount++;
                }
                else if (IsAttachmentFailed(file))
                {
                    failedCount++;
                }
                else
                {
                    successCount++;
                }
            }

            if (inProgressCount > 0)
            {
                return false;
            }

            // With a single file, a successful upload enables sending even when the text is empty,
            // while a failed upload falls back to whether text is present.
            if (totalFileCount == 1)
            {
                if (successCount == 1)
                {
                    return true;
                }

                if (failedCount == 1)
                {
                    return hasPrompt;
                }

                return false;
            }

            if (successCount == totalFileCount)
            {
                return true;
            }

            if (failedCount == totalFileCount)
            {
                return hasPrompt;
            }

            // Mixed results reach this line. At least one success enables sending, so three files
            // with two failed and one successful return true.
            return successCount > 0;
        }

        /// <summary>
        /// Stops the generation of new content.
        /// </summary>
        private async Task StopResponse()
        {
            // FindPrompt reads shouldStopResponse after the PromptRequested handler returns. A
            // stop pressed during the handler therefore discards the stored response and any new
            // suggestions, and FindPrompt resets the flag afterwards.
            shouldStopResponse = true;
            isLoaded = false;
            // Attachments are dropped, and regeneration tracking is reset with the index set to
            // -1.
            UploadedFiles.Clear();
            isRegenerating = false;
            regeneratingPromptIndex = -1;
            isStreaming = false;
            ToggleSendIcon();
            providedSuggestions = null;
            if (ResponseStopped.HasDelegate)
            {
                // The event reports the last prompt in the list. With an empty Prompts list,
                // DataIndex is -1 and Prompt is empty.
                var lastIndex = Prompts.Count - 1;
                var eventArgs = new ResponseStoppedEventArgs()
                {
                    Prompt = lastIndex >= 0 ? Prompts[lastIndex].Prompt : string.Empty,
                    DataIndex = lastIndex
                };
                await ResponseStopped.InvokeAsync(eventArgs).ConfigureAwait(true);

            }
        }

        /// <summary>
        /// Generates content based on the current text area value.
        /// </summary>
        private async Task GenerateContent()
        {
            // Ignored while a request is in progress (isLoaded), so repeated Enter presses or
            // clicks cannot start a second request.
            if (!isLoaded)
            {
                // Stop active speech recognition so it doesn't include stale text after the prompt is sent.
                if (speechToTextRef != null)
                {
                    await speechToTextRef.StopListeningAsync().ConfigureAwait(true);
                }

                isFilesUploadFailure = false;

                // appearance classes update
                string userPrompt = textAreaValue;
                // The text is captured before the three prompt fields are cleared, so the request
                // runs with the text the user typed. PromptChanged receives the empty string.
                textAreaValue = _prompt = Prompt = string.Empty;
                if (PromptChanged.HasDelegate)
                {
                    await PromptChanged.InvokeAsync(textAreaValue).ConfigureAwait(true);
                }
                // The client editor is emptied, the footer collapsed, the clear icon hidden and
                // the send item recomputed before FindPrompt runs. FindPrompt then switches the
                // item to stop when a PromptRequested handler is attached.
                await base.InvokeMethod("sfBlazor.AIAssistView.emptyFooterValue", new object[] { dataId }).ConfigureAwait(true);
                SetFooterExpandedState(false);
                UpdateClearIconVisibility(false);
                ToggleSendIcon();
                await updateTextAreaHeight().ConfigureAwait(true);
                await FindPrompt(userPrompt).ConfigureAwait(true);
            }
        }

        private async Task updateTextAreaHeight(bool toUpdateServer = false)
        {
            // toRefresh is sent as the inverse of toUpdateServer. The boolean the client returns
            // picks the scrollbar value: true gives show-scrollbar, false gives hide-scrollbar.
            var param = new Dictionary<string, object>
            {
                { "dataId", dataId },
                { "toRefresh", !toUpdateServer }
            };
            var scrollbarNeeded = await base.InvokeMethod<bool>("sfBlazor.AIAssistView.updateTextArea", false, new object[] { param }).ConfigureAwait(true);
            scrollbarDisplay = scrollbarNeeded ? "show-scrollbar" : "hide-scrollbar";
        }

        private void SetFooterExpandedState(bool isExpanded)
        {
            // Adding is guarded by a substring check, and removing splits on spaces and filters
            // exact matches. Both directions can therefore be called repeatedly without
            // duplicating or erroring.
            if (isExpanded)
            {
                if (!FooterClass.Contains("e-footer-expanded", StringComparison.Ordinal))
                {
                    // Add the class
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                        ? "e-footer-expanded"
                        : $"{FooterClass} e-footer-expanded";
                }
            }
            else
            {
                // Remove the class if it exists
                var classes = FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                FooterClass = string.Join(" ", classes.Where(cls => !string.Equals(cls, "e-footer-expanded", StringComparison.Ordinal)));
            }
        }

        /// <summary>
        /// Returns the current text content of the footer editor, read through
        /// <c>sfBlazor.AIAssistView.getEditorTextContent</c>, falling back to the stored
        /// textarea value when none is returned.
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<string> GetEditorTextContent()
        {
            // The client value takes priority. The stored textAreaValue is used only when the call
            // yields null, and an empty string is the last fallback, so the result is never null.
            return await base.InvokeMethod<string>("sfBlazor.AIAssistView.getEditorTextContent", false, new object[] { dataId }).ConfigureAwait(true) ?? textAreaValue ?? string.Empty;
        }

        /// <summary>
        /// Pulls the live editor textarea content through the JS interop and writes it
        /// to <see cref="textAreaValue"/>. Used before reading the textarea's value
        /// during keyboard / send-button kickoffs so the latest content is captured.
        /// </summary>
        private async Task SyncEditorTextContent()
        {
            var freshValue = await GetEditorTextContent().ConfigureAwait(true);
            // Overwrites textAreaValue without updating _prompt, Prompt or the send icon.
            // GenerateContent reads textAreaValue right after this call.
            textAreaValue = freshValue;
        }

        /// <summary>
        /// Handles the key down action for the specified element.
        /// </summary>
        /// <param name="e">The keyboard event arguments containing information about the key pressed.</param>
        /// <param name="value">The identifier of the element on which the key action is performed. Cannot be null or empty.</param>
        private async Task HandleKeyDownAction(KeyboardEventArgs e, string value)
        {
            // Only plain Enter acts. For the textarea, the send rule is checked on the stored
            // value before syncing with the client. The send-icon path skips both the isLoaded and
            // send-enabled checks here, but GenerateContent still returns early while isLoaded is
            // set.
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                if (!isLoaded && value == "textarea" && RecomputeSendEnabled())
                {
                    await SyncEditorTextContent().ConfigureAwait(true);
                    await GenerateContent().ConfigureAwait(true);
                }
                if (value == "sendicon")
                {
                    await SyncEditorTextContent().ConfigureAwait(true);
                    await GenerateContent().ConfigureAwait(true);
                }
                if (value == "stopresponse")
                {
                    await StopResponse().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Stops response generation when Escape is pressed inside the textarea editor.
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task StopResponseGenerating()
        {
            await StopResponse().ConfigureAwait(true);
        }

        /// <summary>
        /// Receives the scroll position state from the client and updates the visibility
        /// of the scroll-down button accordingly.
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task UpdateScrollButton(bool atBottom)
        {
            // Show the button whenever the user is not at the bottom, EXCEPT during streaming.
            var shouldShow = !atBottom && !isStreaming;
            // Each call re-renders, even when the visibility value is unchanged.
            showScrollDownBtn = shouldShow;
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Receives content/state updates from the client-side AIAssistView interactions.
        /// This keeps the Blazor render state aligned with the native editor-driven UI changes.
        /// </summary>
        /// <param name="value">The current textarea content.</param>
        /// <param name="isExpanded">Indicates whether the footer has expanded layout state.</param>
        /// <param name="isScrollbarNeeded">Indicates whether the textarea needs a scrollbar.</param>
        /// <param name="isFromInput">Whether change is triggered from the input rather than clearing text.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task UpdateFooterState(string value, bool isExpanded, bool isScrollbarNeeded, bool isFromInput)
        {
            // The expanded state is applied on every call. The prompt fields and send item change
            // only when the text differs ordinally from textAreaValue, and the clear icon update
            // and re-render are skipped while a toolbar interaction holds preventBlurRefresh.
            SetFooterExpandedState(isExpanded);

            var newValue = value ?? string.Empty;
            if (!string.Equals(textAreaValue, newValue, StringComparison.Ordinal))
            {
                // Typing after picking a suggestion clears isSuggestionClicked.
                isSuggestionClicked = false;
                textAreaValue = _prompt = Prompt = newValue;
                ToggleSendIcon();

                if (!preventBlurRefresh)
                {
                    UpdateClearIconVisibility(isFocus: true);
                    await RefreshView().ConfigureAwait(true);
                }
            }
            // PromptChanged fires for input-driven calls even when the text is unchanged, and it
            // does not fire for calls that come from clearing.
            if (isFromInput)
            {
                if (PromptChanged.HasDelegate)
                {
                    await PromptChanged.InvokeAsync(textAreaValue).ConfigureAwait(true);
                }
            }
        }


        #region Handling toolbar for each prompt and response

        /// <summary>
        /// Wraps the string as markup with sequence number 0, so the content is rendered as HTML
        /// rather than as encoded text.
        /// </summary>
        private static RenderFragment GetRawContent(string content)
        {
            return builder =>
            {
                builder.AddMarkupContent(0, content);
            };
        }

        /// <summary>
        /// Updates the Send button icon and tooltip based on the current processing state.
        /// </summary>
        private void ToggleSendIcon()
        {
            // During streaming, the send item becomes a stop item with localized text. Otherwise,
            // the send state comes from RecomputeSendEnabled.
            if (isStreaming)
            {
                sendButtonToolbarItem.UpdateAssistViewToolbar((Localizer.GetText("AIAssistView_StopResponseText") ?? "Stop Responding"), "e-icons e-assist-stop");
                sendButtonToolbarItem.UpdateAssistViewToolbarVisiblity(false, false);
            }
            else
            {
                UpdateSendButtonToolbarItem();
            }
        }

        /// <summary>
        /// Toggles the send icon of a custom footer template or a custom footer toolbar send
        /// item through the JS interop. The call is made only when such a template or item
        /// has been supplied.
        /// </summary>
        private async Task ToggleFooterTemplateSendIcon()
        {
            bool hasFooterTemplate = this.assistviewTemplate != null && this.assistviewTemplate.FooterTemplate != null;
            // A custom toolbar item counts as a send item when IsSendIcon accepts its IconCss.
            bool hasCustomToolbarSendIcon = customFooterToolbarItems.Any(item => IsSendIcon(item.IconCss));

            if (hasFooterTemplate || hasCustomToolbarSendIcon)
            {
                await base.InvokeMethod("sfBlazor.AIAssistView.toggleCustomSendIcon", new object[] { dataId }).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Updates the send button toolbar item to show the send icon with an enabled or disabled state.
        /// </summary>
        private void UpdateSendButtonToolbarItem()
        {
            // One boolean drives both the CSS class and the second visibility argument. For
            // example, empty text and no files give "e-icons e-assist-send disabled" with that
            // argument set to true.
            bool showEnabledSendButton = RecomputeSendEnabled();
            var iconCssClass = showEnabledSendButton ? "enabled" : "disabled";
            var fullIconCss = "e-icons e-assist-send " + iconCssClass;
            sendButtonToolbarItem.UpdateAssistViewToolbar((Localizer.GetText("AIAssistView_Send") ?? "Send"), fullIconCss);
            sendButtonToolbarItem.UpdateAssistViewToolbarVisiblity(false, !showEnabledSendButton);
        }

        private async Task FindPrompt(string userPrompt)
        {
            // With no PromptRequested handler, nothing is added to Prompts. Only the state reset
            // at the end runs, so the prompt text is dropped.
            AssistViewPromptRequestedEventArgs eventArgs = new AssistViewPromptRequestedEventArgs();
            // Trigger the prompt requested event
            if (PromptRequested.HasDelegate)
            {
                // A stop belongs to the request it was pressed on, so this one starts unstopped.
                int requestNumber = handlerRequestNumber.Value = ++promptRequestCount;
                shouldStopResponse = false;
                // isLoaded blocks GenerateContent, and shouldRestrictValueUpdate blocks
                // UpdateToolbarItems, until the cleanup at the end of this method.
                isLoaded = true;
                isStreaming = true;
                ToggleSendIcon();
                isFileUploadedInFooter = false;
                shouldRestrictValueUpdate = true;
                // Attachments are copied into new lists for both the event and the stored prompt,
                // so clearing UploadedFiles at the end does not empty either of them.
                eventArgs = new AssistViewPromptRequestedEventArgs()
                {
                    Cancel = false,
                    Response = string.Empty,
                    Prompt = userPrompt,
                    Blocks = new List<IResponseBlock>(),
                    PromptSuggestions = this.PromptSuggestions,
                    ResponseToolbarItems = (responseToolbarView != null && responseToolbarItemViewTemplate != null && responseToolbarItemViewTemplate.Count > 0) ? responseToolbarItemViewTemplate : new List<AssistViewToolbarItem>(),
                    AttachedFiles = new List<FileInfo>(UploadedFiles)
                };
                AssistViewPrompt newContent = new AssistViewPrompt() { Prompt = userPrompt, AttachedFiles = new List<FileInfo>(UploadedFiles) };
                // The prompt is added and rendered before the handler runs, so the user's message
                // appears while the response is still pending.
                Prompts.Add(newContent);
                await RefreshView().ConfigureAwait(true);
                await ToggleFooterTemplateSendIcon().ConfigureAwait(true);

                // Ensure new response div starts from the top 
                int latestResponseMinimumHeight = await base.InvokeMethod<int>("sfBlazor.AIAssistView.renderPromptAtTheTop",false, new object[] { dataId }).ConfigureAwait(true);
                latestResponseMinHeight = latestResponseMinimumHeight; // Set minimum height for latest response div

                // The handler may fill Response, Blocks and PromptSuggestions, or set Cancel.
                // Everything below reads these values after the handler completes.
                await this.PromptRequested.InvokeAsync(eventArgs).ConfigureAwait(true);
                // A newer request started while the handler ran (after a stop, which has already
                // reset the state): this one's answer is dropped and the newer one's state kept.
                if (requestNumber != promptRequestCount)
                {
                    return;
                }

                await ScrollToBottomAsync().ConfigureAwait(true);

                // If Prompt changed during the handler, for example because the user typed into
                // the editor, the suggestion flag is dropped.
                if (userPrompt != Prompt)
                {
                    isSuggestionClicked = false;
                }
                // Check if the task was canceled
                if (eventArgs.Cancel)
                {
                    // A cancelled request keeps the prompt but stores an empty response.
                    newContent.Response = string.Empty;
                }
                else if (!shouldStopResponse)
                {
                    // The stored response starts empty, so this branch runs unless it was filled
                    // during the handler and the handler's Response is also empty.
                    if (string.IsNullOrEmpty(newContent.Response) || eventArgs.Response.Length > 0)
                    {
                        // Handle streaming if enabled
                        if (EnableStreaming)
                        {
                            if (eventArgs.Blocks != null && eventArgs.Blocks.Count > 0)
                            {
                                // Stream blocks incrementally
                                await HandleStreamingBlocks(eventArgs.Response, eventArgs.Blocks).ConfigureAwait(true);
                            }
                            else
                            {
                                // For backward compatibility: stream single markdown response
                                await UpdateResponseAsync(eventArgs.Response, null).ConfigureAwait(true);
                            }
                        }
                        else
                        {
                            // Non-streaming mode
                            if (eventArgs.Blocks != null && eventArgs.Blocks.Count > 0)
                            {
                                // Markdown inside the blocks is converted first and the list is
                                // copied, so later additions to or removals from eventArgs.Blocks
                                // do not change the stored prompt.
                                ConvertMarkdownInBlocks(eventArgs.Blocks);
                                newContent.Blocks = new List<IResponseBlock>(eventArgs.Blocks);
                            }

                            // Convert the Markdown into HTML
                            // Assuming eventArgs.Response holds the Markdown content
                            bool isHtml = IsHtmlContent(eventArgs.Response);
                            // HTML responses are stored as given, and anything else goes through
                            // the Markdown converter. A null converter leaves Response null.
                            string content = isHtml ? eventArgs.Response : MarkdownObj?.ToHtml(eventArgs.Response);
                            newContent.Response = content;
                        }
                    }
                }
            }
            // This reset runs on every path, including when no handler is attached, so the send
            // item and any custom footer send icon always return to the idle state.
            isLoaded = false;
            isStreaming = false;
            ToggleSendIcon();
            await ToggleFooterTemplateSendIcon().ConfigureAwait(true);

            // Suggestions from the handler replace the shown ones only when the request was not
            // stopped and the list is non-empty. StopResponse has already cleared
            // providedSuggestions.
            if (!shouldStopResponse && eventArgs.PromptSuggestions != null && eventArgs.PromptSuggestions.Count > 0)
            {
                providedSuggestions = eventArgs.PromptSuggestions;
            }
            isEditIconClicked = false;
            shouldRestrictValueUpdate = false;
            // Clearing the stop flag lets the next request run normally. Attachments are cleared
            // last because the event and the stored prompt already hold their own copies.
            shouldStopResponse = false;
            UploadedFiles.Clear();
        }

        /// <summary>
        /// Marks a footer toolbar button as the current interaction target so the footer's
        /// blur handling is skipped while the toolbar interaction is in progress, and cancels
        /// any pending release of that guard.
        /// </summary>
        private void BeginToolbarInteraction()
        {
            preventBlurRefresh = true;
            toolbarInteractionCts?.Cancel();
            toolbarInteractionCts = new CancellationTokenSource();
        }

        /// <summary>
        /// Clears the <see cref="preventBlurRefresh"/> guard once the toolbar interaction has
        /// settled, after a short delay, and then runs the footer blur handling when the footer
        /// is no longer focused.
        /// </summary>
        private async Task EndToolbarInteractionAsync()
        {
            // The token is read before the delay, so a BeginToolbarInteraction during the 75 ms
            // cancels this wait. The cancellation is swallowed and the guard is cleared either
            // way. Without a source, the delay cannot be cancelled.
            var token = toolbarInteractionCts?.Token ?? CancellationToken.None;
            try
            {
                await Task.Delay(75, token).ConfigureAwait(true);
            }
            catch (TaskCanceledException)
            {
            }
            preventBlurRefresh = false;
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles click events for the footer toolbar's clear/send/stop buttons. Raises the
        /// footer toolbar's ItemClick event first, which may cancel the built-in behaviour,
        /// and then dispatches the built-in action based on the item's icon.
        /// </summary>
        private async Task OnFooterToolbarClicked(ClickEventArgs args)
        {
            using AssistViewFooterToolbarItem toolbarItem = new AssistViewFooterToolbarItem();
            // The clicked item is copied into a footer item wrapper. The using declaration
            // disposes it when the method ends, after the click has been handled.
            toolbarItem.UpdateAssistViewToolbar(args.Item, default, default);
            if (footerToolbar != null)
            {
                // When an ItemClick handler exists, it can set Cancel to skip the built-in action.
                // Without a handler or a footer toolbar, the built-in action always runs.
                if (footerToolbar.ItemClick.HasDelegate)
                {
                    var eventArgs = new AssistViewToolbarItemClickedEventArgs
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

                    await HandleFooterToolbarItemClick(toolbarItem).ConfigureAwait(true);
                    return;
                }
            }

            await HandleFooterToolbarItemClick(toolbarItem).ConfigureAwait(true);
        }

        /// <summary>
        /// Dispatches the built-in send / stop / clear behaviour for a footer toolbar item.
        /// Shared between the cancellable ItemClick path and the no-op fallback.
        /// </summary>
        private async Task HandleFooterToolbarItemClick(AssistViewFooterToolbarItem item)
        {
            // The icon is normalised by BaseIconCss before matching, then compared against send,
            // the exact stop classes and clear in that order. Any other icon only causes a
            // re-render.
            string iconCss = BaseIconCss(item.IconCss);
            if (IsSendIcon(iconCss))
            {
                await GenerateContent().ConfigureAwait(true);
            }
            else if (iconCss == "e-icons e-assist-stop")
            {
                await StopResponse().ConfigureAwait(true);
            }
            else if (IsClearIcon(iconCss))
            {
                await ClearPrompt().ConfigureAwait(true);
            }

            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Click Event.
        /// </summary>
        private async Task OnToolbarHeaderClick(ClickEventArgs args)
        {
            // Access custom attribute
            if (args.Item.HtmlAttributes != null && args.Item.HtmlAttributes.TryGetValue("data-index", out var htmlAttribute))
            {
                // Takes the trailing digits of the data-index attribute, so "view-2" selects view
                // 2. Values without trailing digits, or values too large for int, are ignored.
                string pattern = @"\d+$";
                Match match = Regex.Match(htmlAttribute.ToString() ?? string.Empty, pattern);
                if (match.Success && int.TryParse(match.Value, out int value))
                {
                    // Clicking the current view does nothing and raises no ActiveViewChanged
                    // event.
                    if (prevActiveView == value)
                    {
                        return;
                    }
                    ActiveView = value;
                    await ActiveViewChanged.InvokeAsync(ActiveView).ConfigureAwait(true);
                    // Textarea events are bound only when moving back to view 0 (once its editor
                    // has rendered again) and unbound only when leaving it, so switching between
                    // two non-zero views makes no client call.
                    if (prevActiveView != 0 && ActiveView == 0)
                    {
                        bindTextAreaAfterRender = true;
                    }
                    else if (prevActiveView == 0 && ActiveView != 0)
                    {
                        await base.InvokeMethod("sfBlazor.AIAssistView.unBindTextAreaEvent", new object[] { dataId }).ConfigureAwait(true);
                    }
                    prevActiveView = ActiveView;
                }
            }
        }

        /// <summary>
        /// Handles the click event for toolbar items within the AssistView component.
        /// Invokes the external ItemClicked handler when one is attached.
        /// </summary>
        /// <param name="args">The click event arguments containing information about the clicked toolbar item.</param>
        private async Task AssistViewToolbarItemClick(ClickEventArgs args)
        {
            if (assistToolbarView != null)
            {
                if (assistToolbarView.ItemClicked.HasDelegate)
                {
                    // The handler receives a copy of the item. args.Cancel is passed in, but
                    // eventArgs.Cancel is not read back afterwards.
                    AssistViewToolbarItem item = new AssistViewToolbarItem();
                    item.UpdateAssistViewToolbar(args.Item, default, default);
                    var eventArgs = new AssistViewToolbarItemClickedEventArgs()
                    {
                        Item = item,
                        Event = args.OriginalEvent,
                        Cancel = args.Cancel
                    };

                    await assistToolbarView.ItemClicked.InvokeAsync(eventArgs).ConfigureAwait(true);
                }
            }
        }

        private static string GetIconClass(AssistViewToolbarItem Item, AssistViewPrompt Prompt)
        {
            // Like and dislike icons are chosen from IsResponseHelpful: true fills like, false
            // fills dislike, and null shows both outlined. Any other icon passes through
            // unchanged.
            if ((Item.IconCss == "e-icons e-assist-like-filled" || Item.IconCss == "e-icons e-assist-like"))
            {
                return Prompt.IsResponseHelpful != true ? "e-icons e-assist-like" : "e-icons e-assist-like-filled";
            }
            else if ((Item.IconCss == "e-icons e-assist-dislike-filled" || Item.IconCss == "e-icons e-assist-dislike"))
            {
                return Prompt.IsResponseHelpful != false ? "e-icons e-assist-dislike" : "e-icons e-assist-dislike-filled";
            }

            return Item.IconCss;
        }

        private AssistViewToolbarItem GetToolbarItemState(int promptIndex, int itemIndex, string value)
        {
            // Returns null when the key is missing or itemIndex is at or beyond the end of the
            // stored list.
            var dict = value == "prompt" ? promptToolbarItemsState : responseToolbarItemsState;
            if (dict.TryGetValue($"{value}-{promptIndex}", out var items) && itemIndex < items.Count)
            {
                return items[itemIndex];
            }
            return null;
        }

        private async Task HandlePromptToolbarItemInteraction(ClickEventArgs args, string promptText, int promptIndex, int itemIndex)
        {
            // Sets shouldRestrictValueUpdate so UpdateToolbarItems leaves the stored toolbar lists
            // alone. This method does not clear the flag; FindPrompt does at its end.
            shouldRestrictValueUpdate = true;
            if (args.Item.PrefixIcon == "e-icons e-assist-copy")
            {
                // Copy passes the prompt text to the client copy handler and then updates the
                // item's icon through UpdateIcon.
                await base.InvokeMethod("sfBlazor.AIAssistView.copyHandler", new object[] { promptText }).ConfigureAwait(true);
                await UpdateIcon(promptIndex, itemIndex, "prompt").ConfigureAwait(true);
            }
            if (args.Item.PrefixIcon == "e-icons e-assist-edit")
            {
                // Edit loads the prompt text into all three prompt fields and the client editor so
                // it can be changed and resent. isEditIconClicked stays set until FindPrompt
                // finishes.
                isEditIconClicked = true;
                isSuggestionClicked = false;
                Prompt = textAreaValue = _prompt = promptText;
                await UpdateFooterValue(promptText).ConfigureAwait(true);
            }
        }

        private async Task UpdateFooterValue(string prompt)
        {
            var param = new Dictionary<string, object>
        {
            { "dataId", dataId },
            { "value", prompt },
        };
            // After the client editor receives the text, the send item and textarea height are
            // recomputed. The clear icon is shown for non-empty text unless a toolbar interaction
            // holds the blur guard, and the footer is then marked focused and re-rendered.
            await base.InvokeMethod("sfBlazor.AIAssistView.updateFooterValue", new object[] { param }).ConfigureAwait(true);
            ToggleSendIcon();
            await updateTextAreaHeight().ConfigureAwait(true);
            if (!preventBlurRefresh)
            {
                UpdateClearIconVisibility(Prompt.Length > 0);
            }
            // Ensure footer is focused and icons/styles are updated immediately
            await HandleFooterFocus().ConfigureAwait(true);
            await RefreshView().ConfigureAwait(true);
        }

        #endregion Handling toolbar for each prompt and response

    }
}
