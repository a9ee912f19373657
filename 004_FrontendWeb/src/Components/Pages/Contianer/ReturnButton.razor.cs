/*
 * Back button for one container panel, whose visibility and target are both carried in returnTo. A
 * matching show event stores the page name from the event's Data, a matching hide clears it, and
 * each change re-renders via InvokeAsync. A click then raises a menu selection event for that
 * page. The button reuses HomeButton's round-button classes and only clears the border colour.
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
    public class ReturnButton : ComponentBase, IDisposable
    {
        [Parameter]
        public string ClientID { get; set; } = "";
        [Inject]
        private EventNotification EventNotification { get; set; }

        private Syncfusion.Blazor.Popups.Position tooltipPosition => Syncfusion.Blazor.Popups.Position.TopLeft;
        /// <summary>
        /// Null or empty means hidden. Any other value is both the tooltip text after "Back to "
        /// and the menu item sent on click.
        /// </summary>
        private string returnTo;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!string.IsNullOrEmpty(returnTo))
            {
                builder.OpenComponent<SfTooltip>(0);
                builder.AddComponentParameter(1, "Position", tooltipPosition);
                builder.AddComponentParameter(2, "Content", "Back to " + returnTo);
                builder.AddComponentParameter(3, "CssClass", "dallerel-tooltip");
                builder.AddComponentParameter(4, "OffsetX", -8d);
                builder.AddComponentParameter(5, "OffsetY", 14d);
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(tooltipContent =>
                {
                    tooltipContent.OpenComponent<SfButton>(7);
                    // The home classes supply the round 40px shape and the icon sizing, which are
                    // defined only in HomeButton's style block, so that block needs to be on the
                    // page. The extra class lets the rule below override the border.
                    tooltipContent.AddComponentParameter(8, "CssClass", "contianer-page-home-button contianer-page-return-button");
                    tooltipContent.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
                    tooltipContent.AddAttribute(10, "ChildContent", (RenderFragment)(buttonContent =>
                    {
                        buttonContent.AddMarkupContent(11, "<span class=\"contianer-page-home-icon\" aria-hidden=\"true\"><i class=\"bi bi-arrow-left contianer-page-home-icon-glyph\"></i></span>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // The selector combines both classes, which makes it more specific than the home
            // rules, so the transparent border wins in both the normal and hover states.
            builder.AddMarkupContent(12, "<style>\n    /* Same round button as Home, without its green border. */\n    .contianer-page-home-button.contianer-page-return-button.e-btn,\n    .contianer-page-home-button.contianer-page-return-button.e-btn:hover {\n        border-color: transparent;\n    }\n</style>");
        }

        protected override void OnInitialized()
        {
            EventNotification.ShowReturnButton += ShowReturnButton;
            EventNotification.HideReturnButton += HideReturnButton;
        }

        private async void ShowReturnButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                // A show event with empty or null Data leaves the button hidden; for example, Data
                // "" gives no tooltip and no button.
                returnTo = value.Data;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async void HideReturnButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                returnTo = null;
                await InvokeAsync(StateHasChanged);
            }
        }

        private void HandleClick()
        {
            // returnTo is checked again at click time because a hide event may have cleared it
            // after the button rendered.
            if (!string.IsNullOrEmpty(returnTo) && string.IsNullOrWhiteSpace(ClientID) == false)
            {
                EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>
                {
                    Id = ClientID,
                    Data = returnTo
                });
            }
        }

        public void Dispose()
        {
        }

        void IDisposable.Dispose()
        {
            EventNotification.ShowReturnButton -= ShowReturnButton;
            EventNotification.HideReturnButton -= HideReturnButton;
        }
    }
}
