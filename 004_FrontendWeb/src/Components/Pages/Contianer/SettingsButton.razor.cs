/*
 * Round settings button for one container panel. Show and hide events whose Id matches ClientID
 * toggle its visibility and re-render it through InvokeAsync, and a click raises the
 * show-setting-dialog event for that panel. Unlike the other buttons, it lets SfButton draw the
 * icon from IconCss and sets no tooltip offsets, so its style block only shapes and colours the
 * button.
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
    public class SettingsButton : ComponentBase, IDisposable
    {
        [Parameter]
        public string ClientID { get; set; } = "";
        [Parameter]
        public string SubPage { get; set; }
        [Inject]
        private EventNotification EventNotification { get; set; }

        private bool showSettingsButton { get; set; }
        /// <summary>
        /// Stored once by an auto-property initialiser, unlike the expression-bodied positions in
        /// the other buttons; the value is the same.
        /// </summary>
        private Syncfusion.Blazor.Popups.Position tooltipPosition { get; } = Syncfusion.Blazor.Popups.Position.TopLeft;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (showSettingsButton)
            {
                builder.OpenComponent<SfTooltip>(0);
                builder.AddComponentParameter(1, "Position", tooltipPosition);
                builder.AddComponentParameter(2, "Content", "Settings");
                builder.AddComponentParameter(3, "CssClass", "dallerel-tooltip");
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(tooltipContent =>
                {
                    tooltipContent.OpenComponent<SfButton>(5);
                    tooltipContent.AddComponentParameter(6, "CssClass", "contianer-page-settings-button");
                    // SfButton renders the icon from IconCss itself, so no child content is
                    // supplied.
                    tooltipContent.AddComponentParameter(7, "IconCss", "e-icons e-settings");
                    tooltipContent.AddComponentParameter(8, "Title", "Settings");
                    tooltipContent.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSettings));
                    tooltipContent.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // Static markup with literal grey border and hover colours, at the same 40px round
            // size as the other buttons.
            builder.AddMarkupContent(10, "<style>\n    .contianer-page-settings-button.e-btn,\n    .contianer-page-settings-button.e-css.e-btn {\n        min-width: 40px;\n        width: 40px;\n        height: 40px;\n        margin-top: 20px;\n        border-radius: 999px;\n        background-color: #ffffff;\n        border: 1px solid #d1d5db;\n        color: #000000;\n        box-shadow: 0 4px 12px rgba(0, 0, 0, 0.08);\n    }\n\n    .contianer-page-settings-button.e-btn:hover,\n    .contianer-page-settings-button.e-css.e-btn:hover {\n        background-color: #f5f5f5;\n        border-color: #bdbdbd;\n    }\n</style>");
        }

        protected override void OnInitialized()
        {
            EventNotification.ShowSettingsButton += ShowSettingsButton;
            EventNotification.HideSettingsButton += HideSettingsButton;
        }

        /// <summary>
        /// Matching against ClientID is ordinal and case-sensitive. InvokeAsync runs
        /// StateHasChanged on the renderer's dispatcher, because the event may come from another
        /// context.
        /// </summary>
        private async void ShowSettingsButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                showSettingsButton = true;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async void HideSettingsButton(object sender, PairRecord<string> value)
        {
            if (value.Id == ClientID)
            {
                showSettingsButton = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private void OpenSettings()
        {
            // A blank ClientID sends nothing. The payload names the SubPage this button sits on
            // as its Data.
            if (string.IsNullOrWhiteSpace(ClientID) == false)
            {
                EventNotification.NotifyOn_ShowSettingDialog(new PairRecord<string>
                {
                    Id = ClientID,
                    Data = SubPage
                });
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Blazor calls this explicit IDisposable implementation on disposal, so this is where both
        /// handlers are removed. The public Dispose above is a separate method and does nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            EventNotification.ShowSettingsButton -= ShowSettingsButton;
            EventNotification.HideSettingsButton -= HideSettingsButton;
        }
    }
}
