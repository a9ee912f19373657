/*
 * Wraps ribbon content in an SfTooltip that opens on hover over the element matched by TargetID.
 * BuildRenderTree builds the tooltip template from TooltipSettings: an optional title line, then a
 * text row with an optional icon and optional content. ChildContent is placed inside the tooltip
 * so that the target markup is part of it. The OnOpen handler checks the cascaded SfRibbon and
 * cancels the tooltip when the currently open popup is the one with the target's ID.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Renders the Ribbon control UI tooltip functionality.
    /// </summary>
    public class RibbonTooltip : SfBaseComponent
    {
        /// <summary>
        /// Get set the tooltip settings to show the tooltip on hover.
        /// </summary>
        [Parameter]
        public RibbonTooltipSettings? TooltipSettings { get; set; }

        /// <summary>
        /// Gets or sets the ID for the tooltip.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string? ID { get; set; }

        /// <summary>
        /// Specifies the target element selector for the tooltip.
        /// </summary>
        [Parameter]
        public string TargetID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the content to render inside the tooltip.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Cascading parameter to reference the parent SfRibbon instance.
        /// </summary>
        [CascadingParameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SfRibbon? Ribbon { get; set; }

        /// <summary>
        /// Prevents the Ribbon tooltip from opening while the popup of its target is open.
        /// </summary>
        private void HideRibbonToolip(Syncfusion.Blazor.Popups.TooltipEventArgs args)
        {
            // TargetID is an id selector, so its leading '#' is stripped before the comparison.
            // For example, '#b1_container' matches an open popup ID of 'b1_container'. With no
            // cascaded ribbon the comparison fails and the tooltip opens normally.
            if (this.Ribbon?.currentOpenPopupID == this.TargetID.TrimStart('#'))
            {
                args.Cancel = true;
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With null settings nothing is rendered, not even ChildContent.
            if (this.TooltipSettings != null)
            {
                string title = this.TooltipSettings.Title;
                string content = this.TooltipSettings.Content;
                string icon = this.TooltipSettings.IconCss;
                // The tooltip's ID is the ID parameter with a 'ribbon_tooltip_' prefix, and
                // e-ribbon-tooltip is appended to any user CssClass.
                string tooltipId = "ribbon_tooltip_" + this.ID;
                string cssClass = this.TooltipSettings.CssClass + " e-ribbon-tooltip";
                builder.OpenComponent<SfTooltip>(0);
                builder.AddComponentParameter(1, "ID", tooltipId);
                builder.AddComponentParameter(2, "Target", this.TargetID);
                builder.AddComponentParameter(3, "CssClass", cssClass);
                // Text direction follows the global EnableRtl option of the service.
                builder.AddComponentParameter(4, "EnableRtl", this.SyncfusionService.options.EnableRtl);
                builder.AddComponentParameter(5, "OnOpen", EventCallback.Factory.Create<TooltipEventArgs>(this, this.HideRibbonToolip));
                builder.AddComponentParameter(6, "OpensOn", "Hover");
                builder.AddAttribute(7, "ContentTemplate", (RenderFragment)((templateBuilder) =>
                {
                    templateBuilder.OpenElement(8, "div");
                    templateBuilder.AddAttribute(9, "id", "e-ribbon-tooltip-container");
                    // The title row is left out when the title is null or empty. The text
                    // container below is always emitted, even when both the icon and the content
                    // are empty.
                    if (!string.IsNullOrEmpty(title))
                    {
                        templateBuilder.OpenElement(10, "div");
                        templateBuilder.AddAttribute(11, "class", "e-ribbon-tooltip-title");
                        templateBuilder.AddContent(12, title);
                        templateBuilder.CloseElement();
                    }

                    templateBuilder.OpenElement(13, "div");
                    templateBuilder.AddAttribute(14, "class", "e-ribbon-text-container");
                    if (!string.IsNullOrEmpty(icon))
                    {
                        templateBuilder.OpenElement(15, "div");
                        // IconCss supplies the icon's classes directly, with e-ribbon-tooltip-icon
                        // appended.
                        templateBuilder.AddAttribute(16, "class", icon + " e-ribbon-tooltip-icon");
                        templateBuilder.CloseElement();
                    }

                    if (!string.IsNullOrEmpty(content))
                    {
                        templateBuilder.OpenElement(17, "div");
                        templateBuilder.AddAttribute(18, "class", "e-ribbon-tooltip-content");
                        templateBuilder.AddContent(19, content);
                        templateBuilder.CloseElement();
                    }

                    templateBuilder.CloseElement();
                    templateBuilder.CloseElement();
                }));
                builder.AddAttribute(20, "ChildContent", (RenderFragment)((childBuilder) =>
                {
                    childBuilder.AddContent(21, this.ChildContent);
                }));
                builder.CloseComponent();
            }
        }
    }
}
