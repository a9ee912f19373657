/*
 * Renders the manual page as a title component followed by a PDF viewer bound to a fixed document
 * path, and on initialization resolves the client identity, then publishes the page title paired
 * with that client's instance id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Shared.Models;
using Shared.Records;
using Shared.Enums;

namespace Frontend.Web.Components.Pages.Help
{
    /// <summary>
    /// Applies the nested attribute below, so the component renders in interactive server mode.
    /// </summary>
    [UserManual.InteractiveServerRenderModeAttribute]
    public class UserManual : ComponentBase, IDisposable
    {
        [Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; }
        [Inject] private Frontend.Web.Data.EventNotification EventNotification { get; set; }
        [Inject] private Frontend.Web.Data.UIApparence UIApparence { get; set; }
        private string documentPath = "wwwroot/data/UM/EncoderStudio_User_Manual.pdf";
        private string documentTitle = "User Manual";
        private string clientId { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Frontend.Web.Components.Pages.Common.TabTitle>(0);
            builder.CloseComponent();
            // Sequence numbers 0 to 4 are constant literals so the renderer can match frames
            // across renders.
            builder.AddMarkupContent(1, "\r\n\r\n");
            builder.OpenComponent<Frontend.Web.Components.Pages.Common.PDFViewer>(2);
            builder.AddComponentParameter(3, "DocumentPath", documentPath);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n\r\n\r\n\r\n\r\n<style></style>");
        }

        protected override async Task OnInitializedAsync()
        {
            var clientIdentity = await ClientIdentityProvider.GetAsync();
            clientId = clientIdentity.InstanceId;
            // Runs only after the identity await, so Id holds the resolved instance id rather than
            // the empty initial value.
            EventNotification.NotifyOn_NewContianerTitlePage(new PairRecord<string>() { Id = clientId, Data = documentTitle });
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Calls made through an IDisposable reference reach this explicit method, not the public
        /// one above; both do nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
        }
    }
}
