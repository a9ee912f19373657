/*
 * Routed placeholder page, served in interactive server mode, that renders only the tab title.
 * After its first interactive render it posts a "not implemented" debug notice through the shared
 * toast notification service.
 */
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Frontend.Web.Components.Pages.Contianer
{
    [Route("/emptysubpage")]
    [EmptySubPage.ServerRenderMode]
    public class EmptySubPage : ComponentBase
    {
        [Inject]
        private ToastNotification ToastNotification { get; set; }

        [Inject]
        private UIApparence UIApparence { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabTitle>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n\r\n\r\n\r\n<style></style>");
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // firstRender limits the notice to one per page instance; later re-renders post
            // nothing.
            if (firstRender)
            {
                ToastData toastData = new()
                {
                    Title = @"Alex:",
                    Content = @"Not implemented yet.",
                    TimeOut = 0,
                    CssClass = "e-toast-debug",
                    Icon = "e-success toast-icons"
                };

                ToastNotification.ToastDebugMsg = toastData;
            }
        }

        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
