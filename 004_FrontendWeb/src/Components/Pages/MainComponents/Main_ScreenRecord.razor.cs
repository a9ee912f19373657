/*
 * Draws a Record/Stop button inside a tooltip and toggles screen recording through the injected
 * ScreenRecorder. Each render reads IsRecording once, and that value sets the button text, the
 * tooltip text and the red "recording" style together. A click starts or stops the recorder.
 * Stopping shows a success toast with the saved file path, and any exception from the recorder
 * becomes an error toast that carries its message. Toasts appear by assigning a new ToastData to
 * ToastNotification.ToastMsg.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.MainComponents
{
    public class Main_ScreenRecord : ComponentBase
    {
        private const string RecordStyle = """
            <style>
                .record-area {
                    display: flex;
                    align-items: center;
                    margin-left: 10px;
                    margin-right: 10px;
                    margin-bottom: 8px;
                }

                .record-button {
                    display: inline-flex;
                    align-items: center;
                    gap: 7px;
                    background: #000000;
                    border: none;
                    box-shadow: none;
                    font-family: 'Montserrat', sans-serif;
                    font-size: 12px;
                    font-weight: 500;
                    text-transform: none;
                    color: #ffffff;
                    cursor: pointer;
                    border-radius: 16px;
                    padding: 5px 15px;
                }

                .record-button:hover,
                .record-button:focus,
                .record-button:active {
                    background: #1a1a1a;
                    color: #ffffff;
                    box-shadow: none;
                }

                .record-button.recording {
                    background: #c62828;
                }

                .record-button.recording:hover,
                .record-button.recording:focus,
                .record-button.recording:active {
                    background: #b71c1c;
                    color: #ffffff;
                }

                .record-dot {
                    width: 9px;
                    height: 9px;
                    border-radius: 50%;
                    background: #ff5252;
                    display: inline-block;
                }

                .record-button.recording .record-dot {
                    background: #ffffff;
                    animation: record-pulse 1.2s ease-in-out infinite;
                }

                @keyframes record-pulse {
                    0%, 100% { opacity: 1; }
                    50% { opacity: 0.25; }
                }
            </style>
            """;

        [Inject]
        private ToastNotification ToastNotification { get; set; } = default!;

        [Inject]
        private ScreenRecorder ScreenRecorder { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Read once so that the tooltip, the button class and the label agree within one
            // render even if the recorder changes state meanwhile.
            bool isRecording = ScreenRecorder.IsRecording;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "record-area");
            builder.OpenComponent<SfTooltip>(2);
            builder.AddComponentParameter(3, "Content", isRecording ? "Stop screen recording" : "Record screen video");
            builder.AddComponentParameter(4, "CssClass", "dallerel-tooltip");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(tooltipContent =>
            {
                tooltipContent.OpenComponent<SfButton>(6);
                tooltipContent.AddComponentParameter(7, "CssClass", isRecording ? "record-button recording" : "record-button");
                // The callback is bound to this component, so after ToggleRecording returns Blazor
                // re-renders it and the label flips between Record and Stop.
                tooltipContent.AddComponentParameter(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleRecording));
                tooltipContent.AddAttribute(9, "ChildContent", (RenderFragment)(buttonContent =>
                {
                    // The dot is styled by CSS alone: red while idle, and white and pulsing once
                    // the button has the recording class.
                    buttonContent.AddMarkupContent(10, "<span class=\"record-dot\"></span>");
                    buttonContent.AddContent(11, isRecording ? "Stop" : "Record");
                }));
                tooltipContent.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(12, RecordStyle);
        }

        /// <summary>
        /// Branches on the recorder's live state, not on the value captured at render. Exceptions
        /// from Start or Stop are caught here, so a failure shows as a toast instead of reaching
        /// the renderer.
        /// </summary>
        private void ToggleRecording()
        {
            try
            {
                if (ScreenRecorder.IsRecording)
                {
                    string? savedFilePath = ScreenRecorder.Stop();
                    // A null path from Stop still counts as success, with a placeholder in place
                    // of the location.
                    ShowToast("Recording saved", savedFilePath ?? "(location unknown)", success: true);
                }
                else
                {
                    // the toolbar has no client id.
                    ScreenRecorder.Start("NA");
                }
            }
            catch (Exception ex)
            {
                ShowToast("Recording error", ex.Message, success: false);
            }
        }

        /// <summary>
        /// Replaces ToastNotification.ToastMsg with a new message. The TimeOut of 10000 is in
        /// milliseconds, so the toast stays 10 seconds. The success flag picks both the colour
        /// classes and the icon, green with a check or red with an error mark.
        /// </summary>
        private void ShowToast(string title, string content, bool success)
        {
            ToastNotification.ToastMsg = new ToastData()
            {
                Title = title,
                Content = content,
                TimeOut = 10000,
                CssClass = success ? "e-toast-success e-toast-title" : "e-toast-danger e-toast-title",
                Icon = success ? "e-success toast-icons" : "e-error toast-icons",
            };
        }
    }
}
