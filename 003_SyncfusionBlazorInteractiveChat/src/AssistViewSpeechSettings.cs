/*
 * Declares the speech settings children. AssistViewSpeechToText and InlineAIAssistSpeechToText
 * (one base, SpeechToTextSettings, told apart by their parent) switch on the dictation button of
 * the assist view and of the inline assistant, carry the recognition options and the events the
 * components relay, and keep the last listening state and transcript the components report back.
 * AssistViewTextToSpeech carries the voice options of the read-aloud response action. Each
 * registers with its cascaded component on first initialization.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Speech-to-text settings of a footer, shared by the assist view's and the inline assistant's.
    /// </summary>
    public abstract class SpeechToTextSettings<TParent> : SfOwningComponentBase where TParent : class
    {
        /// <summary>
        /// Gets or sets the cascaded parent component.
        /// </summary>
        [CascadingParameter]
        internal TParent? Parent { get; set; }

        /// <summary>
        /// Gets or sets whether the footer shows the dictation button.
        /// </summary>
        [Parameter]
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the recognition language, such as en-US.
        /// </summary>
        [Parameter]
        public string Language { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets whether interim results are shown while speaking.
        /// </summary>
        [Parameter]
        public bool AllowInterimResults { get; set; } = true;

        /// <summary>
        /// Gets or sets the CSS class of the dictation button.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the listening state; the parent updates it as recognition starts and
        /// stops.
        /// </summary>
        [Parameter]
        public SpeechToTextState ListeningState { get; set; }

        /// <summary>
        /// Gets the last transcript piece the parent received.
        /// </summary>
        public string Transcript { get; private set; } = string.Empty;

        [Parameter]
        public EventCallback<SpeechRecognitionStartedEventArgs> RecognitionStart { get; set; }

        [Parameter]
        public EventCallback<SpeechRecognitionStoppedEventArgs> RecognitionStop { get; set; }

        [Parameter]
        public EventCallback<SpeechRecognitionErrorEventArgs> RecognitionError { get; set; }

        [Parameter]
        public EventCallback<TranscriptChangeEventArgs> TranscriptChanged { get; set; }

        internal void UpdateListeningState(SpeechToTextState state)
        {
            ListeningState = state;
        }

        internal void UpdateTranscript(string transcript)
        {
            Transcript = transcript;
        }

        /// <summary>
        /// Clears the parent reference after base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Parent = null;
            }
        }
    }

    /// <summary>
    /// Speech-to-text settings of the assist view's footer.
    /// </summary>
    public class AssistViewSpeechToText : SpeechToTextSettings<SfAIAssistView>
    {
        /// <summary>
        /// Registers the settings with the parent.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            Parent?.UpdateSpeechToTextSettings(this);
        }
    }

    /// <summary>
    /// Voice options used when a response is read aloud. The values match the ones used when no
    /// settings are given.
    /// </summary>
    public class AssistViewTextToSpeech : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the cascaded SfAIAssistView parent component.
        /// </summary>
        [CascadingParameter]
        internal SfAIAssistView? Parent { get; set; }

        [Parameter]
        public string Language { get; set; } = "en-US";

        [Parameter]
        public double SpeechPitch { get; set; } = 1.0;

        [Parameter]
        public double SpeechRate { get; set; } = 1.0;

        [Parameter]
        public double Volume { get; set; } = 1.0;

        /// <summary>
        /// Gets or sets the name of the browser voice; empty uses the browser's default voice.
        /// </summary>
        [Parameter]
        public string Voice { get; set; } = string.Empty;

        /// <summary>
        /// Registers the settings with the parent.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            Parent?.UpdateTextToSpeechSettings(this);
        }

        /// <summary>
        /// Clears the parent reference after base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Parent = null;
            }
        }
    }

    /// <summary>
    /// Speech-to-text settings of the inline assistant's footer.
    /// </summary>
    public class InlineAIAssistSpeechToText : SpeechToTextSettings<SfInlineAIAssist>
    {
        /// <summary>
        /// Registers the settings with the parent.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            Parent?.UpdateSpeechToTextSettings(this);
        }
    }
}
