/*
 * Declares a public _Imports class whose Execute method has an empty body, alongside using
 * directives for the component namespaces.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.InteractiveChat;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>Represents the _Imports</summary>
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
