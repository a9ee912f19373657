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
    }
}
