/*
 * Renders a full-height white card that centres a bold title above a message. The message is split
 * on newline characters, and each piece is written as escaped text with a raw <br> between pieces.
 * The page's CSS is emitted as an inline style block after the markup. No data is loaded, so the
 * output depends only on Title and Message.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Frontend.Web.Components.Pages.SignalVerification;

public class SignalVerification_Error : ComponentBase
{
    /// <summary>
    /// These defaults apply only when the caller omits the parameter; an explicit value, including
    /// an empty string, replaces them.
    /// </summary>
    [Parameter] public string Title { get; set; } = "Signal Verification Failed";
    [Parameter] public string Message { get; set; } = "Please verify that the encoder is installed correctly.";
    [Parameter] public string ClientID { get; set; }

    [Inject] private ConfigService ConfigService { get; set; }
    [Inject] private EventNotification EventNotification { get; set; }
    [Inject] private GeneralClient GeneralClient { get; set; }
    [Inject] private ToastNotification ToastNotification { get; set; }
    [Inject] private AutoCalibrationClient AutoCalibrationClient { get; set; }
    [Inject] private AutoCalibrationState AutoCalibrationState { get; set; }

    /// <summary>
    /// Message must not be null, because Split is called on it. "a\nb" yields ["a","b"], and a
    /// trailing newline adds an empty last element. With "\r\n" endings, the "\r" stays at the end
    /// of each line.
    /// </summary>
    private string[] MessageLines => Message.Split('\n');

    protected override async Task OnInitializedAsync()
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants, so Blazor's diff can match the same positions
        // across renders.
        builder.OpenComponent<TabTitle>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\n\n");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "signal-verification-error-layout");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "signal-verification-error-card");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "signal-verification-error-content");

        builder.OpenElement(8, "h2");
        builder.AddAttribute(9, "class", "signal-verification-error-title");
        // AddContent escapes the text, so a title containing markup shows as literal characters.
        builder.AddContent(10, Title);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n            ");

        builder.OpenElement(12, "p");
        builder.AddAttribute(13, "class", "signal-verification-error-message");
        var lines = MessageLines;
        // Sequences 14 and 15 repeat on every pass, which Blazor allows inside a loop.
        for (var index = 0; index < lines.Length; index++)
        {
            builder.AddContent(14, lines[index]);
            // The <br> goes only between lines, so "a\nb\nc" renders as a<br>b<br>c with no
            // trailing break.
            if (index < lines.Length - 1)
            {
                builder.AddMarkupContent(15, "<br>");
            }
        }
        builder.CloseElement();

        // These close, in order, the content div, the card div and the layout div.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n\n\n");

        // The rules match only by these class names, and the card's flex centring places the
        // content in the middle.
        builder.AddMarkupContent(17, """
            <style>
                .signal-verification-error-layout {
                    width: 100%;
                    height: calc(100vh - 220px);
                    min-height: 520px;
                    padding: 0 2%;
                    box-sizing: border-box;
                }

                .signal-verification-error-card {
                    width: 100%;
                    height: 100%;
                    display: flex;
                    align-items: center;
                    justify-content: center;
                    background-color: #ffffff;
                    border-radius: 14px;
                }

                .signal-verification-error-content {
                    display: flex;
                    flex-direction: column;
                    align-items: center;
                    gap: 12px;
                }

                .signal-verification-error-title {
                    font-family: 'Montserrat', "Segoe UI", Tahoma, Geneva, Verdana, sans-serif;
                    font-size: 20px;
                    font-weight: 700;
                    color: #1d1d1d;
                    margin: 0;
                    text-align: center;
                }

                .signal-verification-error-message {
                    font-family: 'Montserrat', "Segoe UI", Tahoma, Geneva, Verdana, sans-serif;
                    font-size: 18px;
                    color: #3f3f3f;
                    text-align: center;
                    margin: 0;
                }
            </style>
            """);
    }
}
