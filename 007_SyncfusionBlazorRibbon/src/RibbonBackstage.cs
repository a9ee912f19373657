/*
 * Renders the ribbon's backstage either as the button that opens it or as the popup container
 * holding its menu or template, and drives that popup through script calls. On first render it
 * waits 300 ms and then asks the script side to create the popup, passing the parent ribbon's IDs,
 * the right-to-left setting and the backstage width and height. A click on the button shows the
 * popup and then refreshes the parent ribbon. The script calls return early when Parent is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Buttons;
namespace Syncfusion.Blazor.Ribbon
{
    /// <summary>
    /// Represents the Blazor Ribbon Backstage Component.
    /// </summary>
    public class RibbonBackstage : SfBaseComponent
    {
        /// <summary>
        /// Gets or sets a reference to the parent <see cref="Syncfusion.Blazor.Ribbon.SfRibbon"/> instance.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SfRibbon Parent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to render the backstage in a popup.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool RenderPopup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to make backstage as tooltip target.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsTooltip { get; set; }

        /// <summary>
        /// Counts of regular and footer menu items, gathered while building the popup and passed on
        /// only as whether each is above zero.
        /// </summary>
        private int itemCount = 0;
        private int footerItemCount = 0;

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            // The popup is created once, 300 ms after the first render, and not on later renders.
            if (firstRender)
            {
                await Task.Delay(300).ConfigureAwait(true);
                await CreateBackstagePopup().ConfigureAwait(true);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Parent = null;
            }
        }

        /// <summary>
        /// Always asks for the popup to be shown, never hidden, and then re-renders the parent
        /// ribbon when one is set.
        /// </summary>
        internal async Task TogglePopupVisibility()
        {
            await this.ShowHidePopup(true).ConfigureAwait(true);
            if (Parent != null)
            {
                await Parent.RefreshComponent().ConfigureAwait(true);
            }
        }

        internal async Task ShowHidePopup(bool isShowPopup = true)
        {
            if (Parent == null)
            {
                return;
            }

            // Sends the ribbon's dataId and ID, with empty strings in place of null, along with
            // the show or hide flag.
            var args = new Dictionary<string, object>()
            {
                { "dataId", Parent.dataId ?? string.Empty },
                { "ID", Parent.ID ?? string.Empty },
                { "isShowPopup", isShowPopup },
            };

            await this.InvokeMethod("sfBlazor.Ribbon.showHideBackstagePopup", new object[] { args }).ConfigureAwait(true);
        }

        private async Task CreateBackstagePopup()
        {
            if (Parent == null)
            {
                return;
            }

            // Width and height fall back to "auto" when BackstageSettings or the value itself is
            // null.
            var args = new Dictionary<string, object>()
            {
                { "dataId", Parent.dataId ?? string.Empty },
                { "ID", Parent.ID ?? string.Empty },
                { "enableRtl", this.SyncfusionService.options.EnableRtl },
                { "width", Parent.BackstageSettings?.Width ?? "auto" },
                { "height", Parent.BackstageSettings?.Height ?? "auto" },
            };

            await this.InvokeMethod("sfBlazor.Ribbon.createBackstagePopup", new object[] { args }).ConfigureAwait(true);
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Button mode: the button's id is the ribbon ID plus "_backstage", and it gets the
            // tooltip-target class when IsTooltip is set.
            if (!this.RenderPopup)
            {
                __builder.OpenComponent<SfButton>(0);
                __builder.AddComponentParameter(1, "id", Parent.ID + "_backstage");
                __builder.AddComponentParameter(2, "Content", Parent.BackstageSettings.Text);
                __builder.AddComponentParameter(3, "EnableRtl", this.SyncfusionService.options.EnableRtl);
                __builder.AddComponentParameter(4, "CssClass", "e-ribbon-backstage" + (this.IsTooltip ? " e-ribbon-tooltip-target" : string.Empty));
                __builder.AddComponentParameter(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.TogglePopupVisibility));
                __builder.CloseComponent();
                return;
            }

            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "id", Parent.ID + "_backstagepopup");
            // The popup starts with e-popup-close, so it renders closed until the script side
            // shows it.
            __builder.AddAttribute(8, "class", "e-ribbon-backstage-popup e-popup e-popup-close");
            if (Parent.BackstageSettings.Template == null)
            {
                // Sorts the menu items into footer and regular counts; a null entry is counted as
                // a regular item.
                for (int index = 0; index < Parent.BackstageSettings.BackstageMenuItems?.backStageItems?.Count; index++)
                {
                    var menuItem = Parent.BackstageSettings.BackstageMenuItems?.backStageItems?[index];
                    if (menuItem != null && menuItem.IsFooter)
                    {
                        footerItemCount++;
                    }
                    else
                    {
                        itemCount++;
                    }
                }

                __builder.OpenComponent<RibbonBackstageMenuItem>(9);
                // The menu component learns only whether any regular items and any footer items
                // exist, plus the parent ribbon.
                __builder.AddComponentParameter(10, "ItemContent", itemCount > 0);
                __builder.AddComponentParameter(11, "IsFooter", footerItemCount > 0);
                __builder.AddComponentParameter(12, "Parent", Parent);
                __builder.CloseComponent();
            }
            else
            {
                // When a Template is set, it replaces the menu completely and is rendered inside
                // its own template div.
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "id", Parent.ID + "_backstage_template");
                __builder.AddAttribute(15, "class", "e-ribbon-backstage-template");
                __builder.AddContent(16, Parent.BackstageSettings.Template);
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
    }
}
