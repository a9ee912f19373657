/*
 * Round home button for one container panel, identified by ClientID. It subscribes to the app-wide
 * show and hide events in OnInitialized, reacts only to events whose Id equals its ClientID, and
 * then re-renders. While the button is visible, a click raises a menu selection event asking that
 * panel to go to the Position page. The style block that defines the round button is written on
 * every render, even while the button is hidden, and its border colour comes from UIApparence.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.Contianer
{
    public class HomeButton : ComponentBase, IDisposable
    {
        [Parameter]
        public string ClientID { get; set; } = "";

        [Inject]
        private EventNotification EventNotification { get; set; }

        private Syncfusion.Blazor.Popups.Position tooltipPosition => Syncfusion.Blazor.Popups.Position.TopLeft;
        /// <summary>
        /// Starts false, so only the style block renders until a matching show event arrives.
        /// </summary>
        private bool showHomeButton { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (showHomeButton)
            {
                builder.OpenComponent<SfTooltip>(0);
                builder.AddComponentParameter(1, "Position", tooltipPosition);
                builder.AddComponentParameter(2, "Content", "Go to Position page");
                builder.AddComponentParameter(3, "CssClass", "dallerel-tooltip");
                builder.AddComponentParameter(4, "OffsetX", -8d);
                builder.AddComponentParameter(5, "OffsetY", 14d);
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(tooltipContent =>
                {
                    tooltipContent.OpenComponent<SfButton>(7);
                    tooltipContent.AddComponentParameter(8, "CssClass", "contianer-page-home-button");
                    tooltipContent.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
                    tooltipContent.AddAttribute(10, "ChildContent", (RenderFragment)(buttonContent =>
                    {
                        buttonContent.AddMarkupContent(11, "<span class=\"contianer-page-home-icon\" aria-hidden=\"true\"><i class=\"e-icons e-saturation contianer-page-home-icon-glyph\"></i></span>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // Emitted outside the if, so these rules exist whether or not the button is shown.
            // ReturnButton also takes its round shape from these classes.
            builder.OpenElement(12, "style");
            builder.AddMarkupContent(13, "\n    .contianer-page-home-button.e-btn,\n    .contianer-page-home-button.e-css.e-btn {\n        min-width: 40px;\n        width: 40px;\n        height: 40px;\n        margin-top: 20px;\n        border-radius: 999px;\n        background-color: #ffffff;\n        border: 1px solid ");
            // The configured colour is spliced between the markup pieces, once for the normal
            // border and once for the hover border.
            builder.AddContent(14, UIApparence.Dallerel_PersianGreen_Color);
            builder.AddMarkupContent(15, ";\n        color: #000000;\n        box-shadow: 0 4px 12px rgba(0, 0, 0, 0.08);\n        padding: 0;\n        display: inline-flex;\n        align-items: center;\n        justify-content: center;\n        line-height: 0;\n    }\n\n    .contianer-page-home-button.e-btn:hover,\n    .contianer-page-home-button.e-css.e-btn:hover {\n        background-color: #f5f5f5;\n        border-color: ");
            builder.AddContent(16, UIApparence.Dallerel_PersianGreen_Color);
            builder.AddMarkupContent(17, ";\n    }\n\n    .contianer-page-home-icon {\n        display: inline-flex;\n        align-items: center;\n        justify-content: center;\n        width: 16px;\n        height: 16px;\n        line-height: 1;\n        margin: 0 auto;\n    }\n\n    .contianer-page-home-icon-glyph {\n        font-size: 16px;\n        line-height: 1;\n        color: currentColor;\n    }\n");
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            EventNotification.ShowHomeButton += ShowHomeButton;
            EventNotification.HideHomeButton += HideHomeButton;
        }

        /// <summary>
        /// Events can be raised outside the renderer's synchronisation context, so the re-render is
        /// dispatched through InvokeAsync. The Id comparison is ordinal and case-sensitive; with
        /// the default empty ClientID, only events with an empty Id match.
        /// </summary>
        private async void ShowHomeButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                showHomeButton = true;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async void HideHomeButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                showHomeButton = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private void HandleClick()
        {
            // A blank ClientID would address no panel, so the click is dropped instead of sending
            // an event.
            if (string.IsNullOrWhiteSpace(ClientID) == false)
            {
                // "Position" is the menu item the tooltip names. For example, ClientID "c1" yields
                // Id "c1" and Data "Position".
                EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>
                {
                    Id = ClientID,
                    Data = "Position"
                });
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Blazor disposes components through the IDisposable interface, so this explicit
        /// implementation is the one that runs. It removes both handlers so the shared
        /// EventNotification stops holding this component.
        /// </summary>
        void IDisposable.Dispose()
        {
            EventNotification.ShowHomeButton -= ShowHomeButton;
            EventNotification.HideHomeButton -= HideHomeButton;
        }
    }
}
