// Stand-in: Syncfusion.Blazor.Inputs speech-to-text button (replaces the vendor's SfSpeechToText),
// written from the members 003 (dictation in the AI assist view and the inline assistant) calls:
// SfSpeechToText, SpeechToTextState and the recognition event arguments. The button starts and
// stops the browser's speech recognition through wwwroot/scripts/speechtotext.js, which reports
// back results, start, end and errors; each result raises TranscriptChanging and updates the
// two-way Transcript. Partial, so other parts' helpers may add members.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Inputs
{
    public enum SpeechToTextState
    {
        Inactive,
        Listening,
        Stopped,
    }

    public class SpeechRecognitionStartedEventArgs
    {
        public SpeechToTextState State { get; set; }
    }

    public class SpeechRecognitionStoppedEventArgs
    {
        public SpeechToTextState State { get; set; }
    }

    public class SpeechRecognitionErrorEventArgs
    {
        public string Error { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class TranscriptChangeEventArgs
    {
        public string Transcript { get; set; }

        public bool IsInterimResult { get; set; }

        public bool Cancel { get; set; }
    }

    public partial class SfSpeechToText : SfBaseComponent
    {
        private readonly string dataId = SfBaseUtils.GenerateID("speech-to-text");

        [Parameter]
        public string Language { get; set; }

        [Parameter]
        public SpeechToTextState ListeningState { get; set; }

        [Parameter]
        public bool AllowInterimResults { get; set; } = true;

        [Parameter]
        public bool ShowTooltip { get; set; } = true;

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string Transcript { get; set; }

        [Parameter]
        public EventCallback<string> TranscriptChanged { get; set; }

        [Parameter]
        public EventCallback<TranscriptChangeEventArgs> TranscriptChanging { get; set; }

        [Parameter]
        public EventCallback<SpeechRecognitionStartedEventArgs> SpeechRecognitionStarted { get; set; }

        [Parameter]
        public EventCallback<SpeechRecognitionStoppedEventArgs> SpeechRecognitionStopped { get; set; }

        [Parameter]
        public EventCallback<SpeechRecognitionErrorEventArgs> SpeechRecognitionError { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool listening = ListeningState == SpeechToTextState.Listening;
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-btn", "e-speech-to-text", listening ? "e-listening-state" : null, CssClass));
            builder.AddAttribute(3, "aria-pressed", listening ? "true" : "false");
            // The tooltip here is a plain title attribute with fixed English text, and the icon
            // classes are fixed too. Syncfusion's SfSpeechToText shows a tooltip component and
            // lets both the tooltip text and the button content be set through its settings.
            if (ShowTooltip)
            {
                builder.AddAttribute(4, "title", listening ? "Stop listening" : "Start listening");
            }
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", listening ? "e-icons e-listen-stop" : "e-icons e-listen-icon");
            builder.CloseElement();
            builder.CloseElement();
        }

        private Task ToggleAsync()
        {
            return ListeningState == SpeechToTextState.Listening ? StopListeningAsync() : StartListeningAsync();
        }

        public async Task StartListeningAsync()
        {
            await InvokeMethod("sfBlazor.SpeechToText.startListening", dataId, DotnetObjectReference, Language ?? string.Empty, AllowInterimResults).ConfigureAwait(true);
        }

        public async Task StopListeningAsync()
        {
            if (ListeningState == SpeechToTextState.Listening)
            {
                await InvokeMethod("sfBlazor.SpeechToText.stopListening", dataId).ConfigureAwait(true);
            }
        }

        [JSInvokable]
        public async Task OnSpeechStarted()
        {
            ListeningState = SpeechToTextState.Listening;
            await SfBaseUtils.InvokeEvent(SpeechRecognitionStarted, new SpeechRecognitionStartedEventArgs { State = ListeningState }).ConfigureAwait(true);
            StateHasChanged();
        }

        [JSInvokable]
        public async Task OnSpeechEnded()
        {
            ListeningState = SpeechToTextState.Stopped;
            await SfBaseUtils.InvokeEvent(SpeechRecognitionStopped, new SpeechRecognitionStoppedEventArgs { State = ListeningState }).ConfigureAwait(true);
            StateHasChanged();
        }

        [JSInvokable]
        public async Task OnSpeechError(string error, string message)
        {
            ListeningState = SpeechToTextState.Inactive;
            await SfBaseUtils.InvokeEvent(SpeechRecognitionError, new SpeechRecognitionErrorEventArgs { Error = error, ErrorMessage = message }).ConfigureAwait(true);
            StateHasChanged();
        }

        [JSInvokable]
        public async Task OnTranscript(string transcript, bool isInterim)
        {
            var args = new TranscriptChangeEventArgs { Transcript = transcript, IsInterimResult = isInterim };
            await SfBaseUtils.InvokeEvent(TranscriptChanging, args).ConfigureAwait(true);
            if (args.Cancel)
            {
                return;
            }
            Transcript = args.Transcript;
            await SfBaseUtils.InvokeEvent(TranscriptChanged, Transcript).ConfigureAwait(true);
        }

        internal override void ComponentDispose()
        {
            _ = InvokeMethod("sfBlazor.SpeechToText.stopListening", dataId);
        }
    }
}
