using Syncfusion.Office.Markdown;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
	/// <summary>
	/// The InlineAIAssist is a text-based user interface designed to interact with AI to generate content using prompts,
	/// suggestions, or specific inputs. It is typically used to create or edit text content such as sentences,
	/// paragraphs, or messages.
	/// </summary>
	public partial class SfInlineAIAssist
	{
		/// <summary>
		/// Executes the specified command from the Command Toolbar programmatically.
		/// </summary>
		/// <param name="prompt">The prompt to execute.</param>
		/// <returns>The task result contains nothing.</returns>
		public async Task ExecutePromptAsync(string prompt)
		{
			if (!string.IsNullOrEmpty(prompt))
			{
				await FindPrompt(prompt).ConfigureAwait(true);
			}
		}

		/// <summary>
		/// Updates the response text programmatically within the InlineAIAssist component.
		/// </summary>
		/// <param name="response">The response string.</param>
		/// <param name="isFinalUpdate">Determines the response is final.</param>
		/// <returns>The task result contains nothing.</returns>
		public async Task UpdateResponseAsync(string response, bool isFinalUpdate = true)
		{
			if (this.shouldStopResponse)
			{
				return;
			}

			// Detect HTML and convert markdown to HTML when not already HTML
			string? htmlResponse = IsHtmlContent(response) ? response : MarkdownObj?.ToHtml(response);

			// Update current response
			if (ResponseMode == ResponseDisplayMode.Inline)
			{
				isResponseGenerated = true;
				if (isFinalUpdate)
				{
					await HideTypingIndicatorAsync().ConfigureAwait(true);
				}
				else
				{
					string indicatorText = this.Localizer!.GetText("InlineAIAssist_EditingIndicatorText") ?? "Editing";
					await ShowTypingIndicatorAsync(indicatorText);
				}
			}
			else
			{
				this.currentResponse = htmlResponse;
				// Handle streaming mode specifically: a whole answer is streamed word by word, an answer
				// handed in pieces (isFinalUpdate false) is shown piece by piece as it comes
				if (EnableStreaming && htmlResponse != null && !this.startStreaming)
				{
					if (!isFinalUpdate)
					{
						this.startStreaming = true;
					}
					else
					{
						await StreamResponse(htmlResponse).ConfigureAwait(true);
						return; // Exit early: streaming handles its own render traversal inside the loop.
					}
				}
			}

			// Always update the last prompt response with the latest response
			if (Prompts.Count == 0)
			{
				// If Prompts is empty, create a new prompt response
				var promptResponse = new PromptResponse() { Prompt = "", Response = htmlResponse ?? string.Empty };
				Prompts.Add(promptResponse);
			}
			else
			{
				// Update the last prompt response instead of adding a new one
				var lastIndex = Prompts.Count - 1;
				Prompts[lastIndex].Response = htmlResponse ?? string.Empty;
			}

			if (this.isLoaded)
			{
				this.isLoaded = false;
			}
			if (isFinalUpdate)
			{
				this.isStreaming = false;
				this.startStreaming = false;
				this.isResponseGenerated = true;
			}

			await RefreshView();

			if (isFinalUpdate)
			{
				await ShowResponseActionPopup();
			}
		}

		/// <summary>
		/// Displays the popup.
		/// </summary>
		/// <param name="x">Specifies the X coordinate position where the popup will be displayed.</param>
		/// <param name="y">Specifies the Y coordinate position where the popup will be displayed.</param>
		/// <returns>The task result contains nothing.</returns>
		public async Task ShowPopupAsync(int? x = 0, int? y = 0)
		{
			await InvokeMethod("sfBlazor.InlineAIAssist.showPopup", this.dataId, this.RelateTo, x, y).ConfigureAwait(true);
			await ShowCommandActionPopup().ConfigureAwait(true);
		}

		/// <summary>
		/// Hides the popup.
		/// </summary>
		/// <returns>The task result contains nothing.</returns>
		public async Task HidePopupAsync()
		{
			await HideMentionPopupsAsync();
			this.isResponseRequested = false;
			this.isResponseGenerated = false;
			ToggleSendIcon();
			await ToggleFooterTemplateSendIcon().ConfigureAwait(true);
			await InvokeMethod("sfBlazor.InlineAIAssist.hidePopup", this.dataId).ConfigureAwait(true);
		}

		/// <summary>
		/// Show the commands list popup.
		/// </summary>
		/// <returns>The task result contains nothing.</returns>
		public async Task ShowCommandPopupAsync()
		{
			if (!this.isInlinePopupOpen)
			{
				return;
			}
			if (responseActionsMentionRef != null)
			{
				await responseActionsMentionRef.HidePopupAsync().ConfigureAwait(true);
			}
			await ShowCommandActionPopup().ConfigureAwait(true);
		}

		/// <summary>
		/// Hide the commands list popup.
		/// </summary>
		/// <returns>The task result contains nothing.</returns>
		public async Task HideCommandPopupAsync()
		{
			if (commandActionsMentionRef != null)
			{
				await commandActionsMentionRef.HidePopupAsync().ConfigureAwait(true);
			}
		}
	}
}
