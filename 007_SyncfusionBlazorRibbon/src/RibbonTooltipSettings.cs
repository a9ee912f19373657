/*
 * Holds title, content, icon class and CSS class strings for a ribbon tooltip, each empty by
 * default. It is a plain class rather than a component, so it has no lifecycle methods and
 * registers with nothing. Other settings objects reference it through their tooltip properties.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon 
{
    /// <summary> 
    /// Tooltip settings.
    /// </summary>
    public class RibbonTooltipSettings
	{
        [CascadingParameter]
        internal RibbonItem Parent { get; set; }
        /// <summary>
        /// Sets the tooltip title to the item.
        /// </summary>
        [Parameter] public string Title { get; set; } = string.Empty;
        /// <summary>
        /// Sets the tooltip content to the item.
        /// </summary>
        [Parameter] public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Sets the tooltip icon css class to the item.
        /// </summary>
        [Parameter] public string IconCss { get; set; } = string.Empty;
        /// <summary>
        /// Sets the tooltip css class to the item.
        /// </summary>
        [Parameter] public string CssClass { get; set; } = string.Empty;
    }
}
