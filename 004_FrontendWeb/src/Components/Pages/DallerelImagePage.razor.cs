/*
 * Code-behind for the welcome image page; its initialisation does nothing.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;

namespace Frontend.Web.Components.Pages
{
    public partial class DallerelImagePage
    {
        protected override void OnInitialized()
        {
        }
    }
}
