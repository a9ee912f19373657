/*
 * Renders a calibration failure panel by building the Blazor render tree by hand. The panel holds
 * a tab title component, a heading showing Title, the Recommendation text with a <br> between its
 * lines, and a Syncfusion button whose click is passed on to the parent's OnReturnToCalibration
 * callback. The page's CSS is written into a trailing style element, put together from two
 * constant halves with the shared button color placed between them. The component keeps no state
 * beyond its parameters, so every render splits the text and rebuilds the style again.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.Calibration
{
    public class Calibration_Error : ComponentBase
    {
        /// <summary>
        /// Ends just after "background-color: " so the color written next completes that
        /// declaration, and it leaves the return-button rule open for StyleAfterButtonColor to
        /// close; the two halves only form valid CSS when written in this order around the color.
        /// </summary>
        private const string StyleBeforeButtonColor = """

    .calibration-error-layout {
        width: 100%;
        height: calc(100vh - 220px);
        min-height: 520px;
        padding: 0 2%;
        box-sizing: border-box;
    }

    .calibration-error-card {
        width: 100%;
        height: 100%;
        display: flex;
        align-items: center;
        justify-content: center;
        background-color: #ffffff;
        border-radius: 14px;
    }

    .calibration-error-content {
        display: flex;
        flex-direction: column;
        align-items: center;
        gap: 12px;
    }

    .calibration-error-title {
        font-family: 'Montserrat', "Segoe UI", Tahoma, Geneva, Verdana, sans-serif;
        font-size: 20px;
        font-weight: 700;
        color: #1d1d1d;
        margin: 0;
        text-align: center;
    }

    .calibration-error-actions {
        display: flex;
        justify-content: center;
        align-self: stretch;
        margin-top: 20px;
    }

    /* Same colors as the calibration Start button (its first-run look). */
    .calibration-error-return-button.e-btn,
    .calibration-error-return-button.e-css.e-btn {
        background-color: 
""";

        /// <summary>
        /// Starts with the ";" that ends the border-color declaration written between the halves,
        /// then finishes and closes the return-button rule that StyleBeforeButtonColor opened.
        /// </summary>
        private const string StyleAfterButtonColor = """
;
        color: #ffffff;
        border-radius: 999px;
        min-width: 150px;
        height: 34px;
        padding: 0 18px;
        font-size: 18px;
        font-weight: 400 !important;
        display: inline-flex;
        align-items: center;
        justify-content: center;
    }

    .calibration-error-return-button.e-btn:hover,
    .calibration-error-return-button.e-css.e-btn:hover {
        background-color: #E9E9F0 !important;
        color: #171833 !important;
    }

    .calibration-error-message {
        font-family: 'Montserrat', "Segoe UI", Tahoma, Geneva, Verdana, sans-serif;
        font-size: 18px;
        color: #3f3f3f;
        text-align: left;
        margin: 0;
        align-self: stretch;
    }

""";

        [Inject]
        private Frontend.Web.Data.UIApparence UIApparence { get; set; }

        [Inject]
        private ConfigService ConfigService { get; set; }

        [Inject]
        private Frontend.Web.Data.EventNotification EventNotification { get; set; }

        [Inject]
        private Frontend.Web.Clients.GeneralClient GeneralClient { get; set; }

        [Inject]
        private Frontend.Web.Data.ToastNotification ToastNotification { get; set; }

        [Inject]
        private Frontend.Web.Clients.AutoCalibrationClient AutoCalibrationClient { get; set; }

        [Inject]
        private Frontend.Web.Data.AutoCalibrationState AutoCalibrationState { get; set; }

        [Parameter]
        public string ClientID { get; set; }

        /// <summary>
        /// Title shown on the error panel (e.g. "Calibration Failed").
        /// </summary>
        [Parameter]
        public string Title { get; set; } = "Calibration Failed";

        /// <summary>
        /// The calibration recommendation shown below the title.
        /// Newlines render as line breaks.
        /// </summary>
        [Parameter]
        public string Recommendation { get; set; } = "";

        /// <summary>
        /// Called when the user clicks the return button.
        /// </summary>
        [Parameter]
        public EventCallback OnReturnToCalibration { get; set; }

        // The recommendation text, split into lines for rendering.
        private string[] MessageLines => Recommendation.Split('\n');

        /// <summary>
        /// Sequence numbers are fixed literals so that Blazor's diff can match the same frames
        /// across renders; the text and &lt;br&gt; frames inside the loop reuse 12 and 13 on every
        /// pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Frontend.Web.Components.Pages.Common.TabTitle>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "calibration-error-layout");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "calibration-error-card");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "calibration-error-content");

            builder.OpenElement(7, "h2");
            builder.AddAttribute(8, "class", "calibration-error-title");
            builder.AddContent(9, Title);
            builder.CloseElement();

            builder.OpenElement(10, "p");
            builder.AddAttribute(11, "class", "calibration-error-message");
            var lines = MessageLines;
            // With Recommendation "Check probe\nRetry", lines is ["Check probe", "Retry"], so the
            // output is text, <br>, text. An empty Recommendation gives one empty line and no
            // <br>. A "\r" before a newline stays at the end of that line's text.
            for (int index = 0; index < lines.Length; index++)
            {
                // AddContent writes the line as encoded text, so markup in the recommendation
                // shows literally; only the <br> frames are raw markup.
                builder.AddContent(12, lines[index]);
                bool isLastLine = index == lines.Length - 1;
                if (!isLastLine)
                {
                    builder.AddMarkupContent(13, "<br>");
                }
            }
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "calibration-error-actions");
            builder.OpenComponent<SfButton>(16);
            builder.AddComponentParameter(17, "CssClass", "calibration-error-return-button btn rounded-5");
            // The callback is created with this component as its receiver, so this component
            // re-renders after OnReturnClicked finishes.
            builder.AddComponentParameter(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReturnClicked));
            // The button label is raw markup: an empty btn-dot span followed by the text.
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(20, "<span class=\"btn-dot\"></span>\n                    Return To Calibration\n                ")));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the content, card and layout divs, in the reverse of the order they were
            // opened.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Read from the UIApparence type itself, not from the injected instance.
            string buttonColor = Frontend.Web.Data.UIApparence.DallerelButton_BackgroundColor;
            builder.OpenElement(21, "style");
            builder.AddMarkupContent(22, StyleBeforeButtonColor);
            builder.AddContent(23, buttonColor);
            // Puts the same color into both background-color and border-color, which gives
            // "background-color: X;\n border-color: X;" before StyleAfterButtonColor continues.
            builder.AddMarkupContent(24, ";\n        border-color: ");
            builder.AddContent(25, buttonColor);
            builder.AddMarkupContent(26, StyleAfterButtonColor);
            builder.CloseElement();
        }

        /// <summary>
        /// If the parent bound no handler, InvokeAsync on the default EventCallback completes
        /// without doing anything.
        /// </summary>
        private async Task OnReturnClicked()
        {
            await OnReturnToCalibration.InvokeAsync();
        }

        protected override async Task OnInitializedAsync()
        {
          
        }
    }
}
