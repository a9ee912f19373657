using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the Syncfusion Blazor AIAssistView component.
    /// </summary>
    public partial class SfAIAssistView : SfBaseComponent
    {
        /// <summary>
        /// Re-renders the component on its dispatcher, so state changed by interop callbacks,
        /// child registrations and streaming shows.
        /// </summary>
        private async Task RefreshView()
        {
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }
    }
}
