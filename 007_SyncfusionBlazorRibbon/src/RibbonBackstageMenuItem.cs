/*
 * Renders the backstage view inside the backstage popup: a back button, the menu items, the
 * footer items and, beside them, the content of the selected item. A click raises the backstage
 * ItemClick event (cancellable). An uncancelled click on an item with content selects it; on an
 * item without content, or on the back button, it closes the backstage through the script.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Renders the Ribbon backstage menu and the selected item's content.
/// </summary>
public class RibbonBackstageMenuItem : SfBaseComponent
{
    /// <summary>
    /// Gets or sets whether there are menu items outside the footer.
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ItemContent { get; set; }

    /// <summary>
    /// Gets or sets whether there are footer items.
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsFooter { get; set; }

    /// <summary>
    /// Gets or sets the ribbon the backstage belongs to.
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public SfRibbon? Parent { get; set; }

    /// <summary>
    /// The item whose content is shown; the first item with content until one is clicked.
    /// </summary>
    private BackstageMenuItem? selectedItem;

    private List<BackstageMenuItem> MenuItems => Parent?.BackstageSettings.BackstageMenuItems?.backStageItems ?? new List<BackstageMenuItem>();

    private async Task ItemClickHandler(BackstageMenuItem? item, bool isBackButton)
    {
        if (Parent == null)
        {
            return;
        }
        var args = new BackstageItemClickEventArgs { MenuItem = item!, IsBackButton = isBackButton };
        await Parent.BackstageSettings.ItemClick.InvokeAsync(args).ConfigureAwait(true);
        if (args.Cancel)
        {
            return;
        }
        if (!isBackButton && item?.Content != null)
        {
            selectedItem = item;
            return;
        }
        // The back button, and an item that only runs an action, close the backstage.
        await InvokeMethod("sfBlazor.Ribbon.showHideBackstagePopup", new object[] { new Dictionary<string, object>
        {
            { "dataId", Parent.dataId ?? string.Empty },
            { "ID", Parent.ID ?? string.Empty },
            { "isShowPopup", false },
        } }).ConfigureAwait(true);
    }

    private void RenderItems(RenderTreeBuilder builder, bool footer)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", footer ? "e-ribbon-backstage-footer" : "e-ribbon-backstage-items");
        builder.AddAttribute(2, "role", "menu");
        foreach (BackstageMenuItem item in MenuItems.Where(menuItem => menuItem.IsFooter == footer))
        {
            BackstageMenuItem current = item;
            builder.OpenElement(3, "li");
            builder.SetKey(current);
            builder.AddAttribute(4, "id", current.ID);
            builder.AddAttribute(5, "class", "e-ribbon-backstage-item" + (current == selectedItem ? " e-selected" : string.Empty) + (current.Separator ? " e-separator" : string.Empty));
            builder.AddAttribute(6, "role", "menuitem");
            builder.AddAttribute(7, "tabindex", "0");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClickHandler(current, false)));
            if (!string.IsNullOrEmpty(current.IconCss))
            {
                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "e-ribbon-backstage-icon " + current.IconCss);
                builder.CloseElement();
            }
            builder.AddContent(11, current.Text);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Parent == null)
        {
            return;
        }
        selectedItem ??= MenuItems.FirstOrDefault(item => !item.IsFooter && item.Content != null);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-ribbon-backstage-wrapper");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "e-ribbon-backstage-menu");
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "id", Parent.ID + "_backstage_backbutton");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", "e-ribbon-backstage-back-btn e-btn");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClickHandler(null, true)));
        builder.AddContent(9, "\u2190 " + Parent.BackstageSettings.BackButtonText);
        builder.CloseElement();
        if (ItemContent)
        {
            RenderItems(builder, false);
        }
        if (IsFooter)
        {
            RenderItems(builder, true);
        }
        builder.CloseElement();
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "e-ribbon-backstage-content");
        builder.AddContent(12, selectedItem?.Content);
        builder.CloseElement();
        builder.CloseElement();
    }
}
