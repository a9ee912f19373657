/*
 * Round options button for one container panel, shown and hidden by app-wide events that carry the
 * panel's ClientID. Handlers registered in OnInitialized flip the visibility flag only for
 * matching Ids and re-render through InvokeAsync. A click then raises the chart-options event for
 * that panel with Data set to true. The style block is static, with fixed grey borders, and is
 * emitted on every render.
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
    public class OptionsButton : ComponentBase, IDisposable
    {
        [Parameter]
        public string ClientID { get; set; } = "";

        [Inject]
        private EventNotification EventNotification { get; set; }

        private Syncfusion.Blazor.Popups.Position tooltipPosition => Syncfusion.Blazor.Popups.Position.TopLeft;
        /// <summary>
        /// False until a matching ShowOptionsButton event arrives; while it is false, only the
        /// style markup renders.
        /// </summary>
        private bool showOptionsButton { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (showOptionsButton)
            {
                builder.OpenComponent<SfTooltip>(0);
                builder.AddComponentParameter(1, "Position", tooltipPosition);
                builder.AddComponentParameter(2, "Content", "Options");
                builder.AddComponentParameter(3, "CssClass", "dallerel-tooltip");
                builder.AddComponentParameter(4, "OffsetX", -8d);
                builder.AddComponentParameter(5, "OffsetY", 14d);
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(tooltipContent =>
                {
                    tooltipContent.OpenComponent<SfButton>(7);
                    tooltipContent.AddComponentParameter(8, "CssClass", "contianer-page-options-button");
                    // EventCallback.Factory binds HandleClick to this component, so Blazor
                    // re-renders this component after the click, as it does for any event
                    // callback.
                    tooltipContent.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
                    tooltipContent.AddAttribute(10, "ChildContent", (RenderFragment)(buttonContent =>
                    {
                        // The glyph uses Bootstrap Icons classes rather than Syncfusion's e-icons,
                        // so the page needs that icon font loaded.
                        buttonContent.AddMarkupContent(11, "<span class=\"contianer-page-options-icon\" aria-hidden=\"true\"><i class=\"bi bi-three-dots contianer-page-options-icon-glyph\"></i></span>");
                    }));
                    tooltipContent.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // Unlike HomeButton, every colour here is literal, so the whole block is one constant
            // markup string.
            builder.AddMarkupContent(12, "<style>\n    .contianer-page-options-button.e-btn,\n    .contianer-page-options-button.e-css.e-btn {\n        min-width: 40px;\n        width: 40px;\n        height: 40px;\n        margin-top: 20px;\n        border-radius: 999px;\n        background-color: #ffffff;\n        border: 1px solid #d1d5db;\n        color: #000000;\n        box-shadow: 0 4px 12px rgba(0, 0, 0, 0.08);\n        padding: 0;\n        display: inline-flex;\n        align-items: center;\n        justify-content: center;\n        line-height: 0;\n    }\n\n    .contianer-page-options-button.e-btn:hover,\n    .contianer-page-options-button.e-css.e-btn:hover {\n        background-color: #f5f5f5;\n        border-color: #bdbdbd;\n    }\n\n    .contianer-page-options-icon {\n        display: inline-flex;\n        align-items: center;\n        justify-content: center;\n        width: 16px;\n        height: 16px;\n        line-height: 1;\n        margin: 0 auto;\n    }\n\n    .contianer-page-options-icon-glyph {\n        font-size: 16px;\n        line-height: 1;\n        color: currentColor;\n    }\n</style>");
        }

        protected override void OnInitialized()
        {
            EventNotification.ShowOptionsButton += ShowOptionsButton;
            EventNotification.HideOptionsButton += HideOptionsButton;
        }

        /// <summary>
        /// Only an event whose Id equals ClientID exactly (ordinal, case-sensitive) changes the
        /// flag. InvokeAsync moves the re-render onto the component's dispatcher, because the event
        /// may be raised from another context.
        /// </summary>
        private async void ShowOptionsButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                showOptionsButton = true;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Hiding needs the same Id match; an event for another panel leaves this button as it is.
        /// </summary>
        private async void HideOptionsButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                showOptionsButton = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private void HandleClick()
        {
            // With a blank ClientID no event is raised, since no panel could be targeted.
            if (string.IsNullOrWhiteSpace(ClientID) == false)
            {
                // The bool payload is always true here. The Id, for example "c1", tells the
                // receiver which panel's chart options to open.
                EventNotification.NotifyOn_OpenChartOptions(new PairRecord<bool>
                {
                    Id = ClientID,
                    Data = true
                });
            }
        }

        /// <summary>
        /// Blazor calls this when the component leaves the tree. It detaches both handlers from the
        /// shared EventNotification.
        /// </summary>
        void IDisposable.Dispose()
        {
            EventNotification.ShowOptionsButton -= ShowOptionsButton;
            EventNotification.HideOptionsButton -= HideOptionsButton;
        }
    }
}
