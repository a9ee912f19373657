/*
 * Renders the ribbon's file menu as a dropdown button whose popup holds either a custom template
 * or a vertical menu of the configured items. It relays the open, close, render and select events
 * of both controls to the callbacks in the parent ribbon's FileMenuSettings. Each relay checks for
 * a bound delegate, builds the ribbon's own event args and invokes the callback through
 * InvokeAsync; for opening and closing it copies Cancel back onto the source args. The shared
 * canClose flag links the two controls: it is set when a submenu opens, cleared on a menu close or
 * leaf selection, and read by the dropdown's closing handler to veto a close.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Configures the settings of the Ribbon file menu.
    /// </summary>
    public class RibbonFileMenu : SfBaseComponent
    {
        /// <summary>
        /// Set by the reference capture at the end of BuildRenderTree, so it is null until the
        /// first render completes; the leaf-selection handler uses it to close the dropdown.
        /// </summary>
        internal SfDropDownButton fileMenuBtnRef;
        /// <summary>
        /// True only from a submenu opening until the next menu close or leaf selection; while
        /// true, TriggerDDBMenuClosing turns an uncancelled dropdown close into a cancelled one.
        /// </summary>
        internal bool canClose;
        /// <summary>
        /// Represents the Ribbon component.
        /// </summary>
        /// <value>
        /// Initialize the <see cref="Parent"/> property.
        /// </value>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SfRibbon Parent { get; set; }

        /// <summary>
        /// Defines whether the File Menu is displayed inside a tooltip or not.
        /// </summary>
        /// <value>
        /// Initialize the <see cref="IsTooltip"/> property
        /// </value>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsTooltip { get; set; }

        //Triggers the OnFileMenutClosed from FileMenu
        internal async void TriggerFileMenuClosed(List<MenuItem> Items, MenuItem ParentItem)
        {
            // Nothing is raised when the ribbon, its settings or a handler is missing; the menu's
            // own Items and ParentItem are passed through unchanged.
            if (Parent?.FileMenuSettings != null)
            {
                if (Parent.FileMenuSettings.FileMenuClosed.HasDelegate)
                {
                    FileMenuClosedEventArgs eventArgs = new FileMenuClosedEventArgs { Items = Items, ParentItem = ParentItem };
                    // InvokeAsync runs the user callback through the component's dispatcher and
                    // ConfigureAwait(true) keeps the continuation on the captured context; every
                    // relay below follows the same pattern.
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuClosed.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                }
            }
        }

        //Triggers the OnFileMenuOpened from FileMenu
        internal async void TriggerFileMenuOpened(List<MenuItem> Items, MenuItem ParentItem)
        {
            if (Parent?.FileMenuSettings != null)
            {
                if (Parent.FileMenuSettings.FileMenuOpened.HasDelegate)
                {
                    FileMenuOpenedEventArgs eventArgs = new FileMenuOpenedEventArgs { Items = Items, ParentItem = ParentItem };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuOpened.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                }
            }
        }

        //Triggers the OnFileMenuItemRendering from FileMenu
        internal async void TriggerFileMenuItemRendering(MenuItem item)
        {
            if (Parent?.FileMenuSettings != null)
            {
                if (Parent.FileMenuSettings.FileMenuItemRendering.HasDelegate)
                {
                    FileMenuItemRenderEventArgs args = new FileMenuItemRenderEventArgs { Item = item };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuItemRendering.InvokeAsync(args).ConfigureAwait(true); }).ConfigureAwait(true);
                }
            }
        }

        //Triggers the OnFileMenuClosing
        internal async Task TriggerFileMenuClosing(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            if (Parent?.FileMenuSettings != null)
            {
                if (Parent.FileMenuSettings.FileMenuClosing.HasDelegate)
                {
                    FileMenuCloseEventArgs eventArgs = new FileMenuCloseEventArgs
                    {
                        Items = args.Items,
                        ParentItem = args.ParentItem,
                        Cancel = false
                    };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuClosing.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                    // Copies the subscriber's choice back to the menu args, so a handler that sets
                    // Cancel to true asks the menu to keep the submenu open.
                    args.Cancel = eventArgs.Cancel;
                }
            }
            // Runs whether or not a handler exists or cancelled, so any submenu close attempt
            // clears canClose and the next dropdown close is no longer vetoed.
            canClose = false;
        }

        //Triggers the OnFileMenuOpening
        internal async Task TriggerFileMenuOpening(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            if (Parent?.FileMenuSettings != null)
            {
                if (Parent.FileMenuSettings.FileMenuOpening.HasDelegate)
                {
                    FileMenuOpenEventArgs eventArgs = new FileMenuOpenEventArgs
                    {
                        Items = args.Items,
                        ParentItem = args.ParentItem,
                        Cancel = false
                    };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuOpening.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                    // Lets the subscriber stop the submenu from opening by setting Cancel to true.
                    args.Cancel = eventArgs.Cancel;
                }
            }
        }

        //Triggers the OnItemSelecting for FileMenu
        internal async void TriggerItemSelecting(MenuItem item)
        {
            if (Parent?.FileMenuSettings != null)
            {
                if (Parent.FileMenuSettings.ItemSelecting.HasDelegate)
                {
                    FileMenuItemSelectEventArgs args = new FileMenuItemSelectEventArgs { Item = item };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.ItemSelecting.InvokeAsync(args).ConfigureAwait(true); }).ConfigureAwait(true);
                }
            }
        }

        //Triggers the OnFileMenuClosing from DropDownButton
        internal async Task TriggerDDBMenuClosing(BeforeOpenCloseMenuEventArgs args)
        {
            if (Parent != null)
            {
                if (Parent.FileMenuSettings.FileMenuClosing.HasDelegate)
                {
                    // Dropdown-level events carry the whole configured MenuItems list and no
                    // ParentItem, unlike the menu-level relays above that forward the menu's own
                    // args.
                    FileMenuCloseEventArgs eventArgs = new FileMenuCloseEventArgs
                    {
                        Cancel = false,
                        Items = Parent.FileMenuSettings.MenuItems
                    };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuClosing.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                    args.Cancel = eventArgs.Cancel;
                }
            }
            // Only a close no subscriber cancelled is checked against canClose: with a submenu
            // open (canClose true) the close is cancelled, while after a leaf selection canClose
            // is false and the close goes ahead.
            if ((!args.Cancel) && (Parent != null))
            {
                args.Cancel = canClose;
                // Called only for an uncancelled close request, with true as the first argument,
                // where TriggerDDBMenuOpened passes false.
                await Parent.ControlPopupKeyboardEvent(true, true).ConfigureAwait(true);
            }
        }

        //Triggers the OnFileMenuOpening from DropDownButton
        internal async Task TriggerDDBMenuOpening(BeforeOpenCloseMenuEventArgs args)
        {
            if (Parent != null)
            {
                if (Parent.FileMenuSettings.FileMenuOpening.HasDelegate)
                {
                    FileMenuOpenEventArgs eventArgs = new FileMenuOpenEventArgs
                    {
                        Cancel = false,
                        Items = Parent.FileMenuSettings.MenuItems
                    };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuOpening.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                    // A subscriber that sets Cancel to true keeps the dropdown from opening;
                    // canClose is not consulted on this path.
                    args.Cancel = eventArgs.Cancel;
                }
            }
        }

        //Triggers the OnFileMenuClosed from DropDownButton
        internal async void TriggerDDBMenuClosed(OpenCloseMenuEventArgs args)
        {
            if (Parent != null)
            {
                if (Parent.FileMenuSettings.FileMenuClosed.HasDelegate)
                {
                    FileMenuClosedEventArgs eventArgs = new FileMenuClosedEventArgs { Items = Parent.FileMenuSettings.MenuItems };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuClosed.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                }
            }
        }

        //Triggers the OnFileMenuOpened from DropDownButton
        internal async void TriggerDDBMenuOpened(OpenCloseMenuEventArgs args)
        {
            if (Parent != null)
            {
                if (Parent.FileMenuSettings.FileMenuOpened.HasDelegate)
                {
                    FileMenuOpenedEventArgs eventArgs = new FileMenuOpenedEventArgs { Items = Parent.FileMenuSettings.MenuItems };
                    await InvokeAsync(async () => { await Parent.FileMenuSettings.FileMenuOpened.InvokeAsync(eventArgs).ConfigureAwait(true); }).ConfigureAwait(true);
                }
            }
            if (Parent != null)
            {
                // Runs after the Opened relay even when no handler is bound, passing false as the
                // first argument where the closing path passes true.
                await Parent.ControlPopupKeyboardEvent(false, true).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Renders the file menu drop-down button and its menu.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diff can match each frame across
            // renders; any structural change must keep them unique and constant.
            builder.OpenComponent<SfDropDownButton>(0);
            // The button id derives from the ribbon ID, so a ribbon with ID ribbon1 gets
            // ribbon1_filemenu.
            builder.AddComponentParameter(1, "id", Parent.ID + "_filemenu");
            builder.AddComponentParameter(2, "Content", Parent.FileMenuSettings.Text);
            builder.AddComponentParameter(3, "EnableRtl", SyncfusionService.options.EnableRtl);
            // The tooltip class is appended only when IsTooltip is true, giving
            // "e-ribbon-file-menu e-caret-hide e-ribbon-tooltip-target".
            builder.AddComponentParameter(4, "CssClass", "e-ribbon-file-menu e-caret-hide" + (IsTooltip ? " e-ribbon-tooltip-target" : ""));
            builder.AddComponentParameter(5, "tabindex", "0");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                // Attaches the four dropdown-level relays, each created with this component as the
                // callback receiver.
                buttonBuilder.OpenComponent<DropDownButtonEvents>(7);
                buttonBuilder.AddComponentParameter(8, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, TriggerDDBMenuOpening));
                buttonBuilder.AddComponentParameter(9, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, TriggerDDBMenuClosing));
                buttonBuilder.AddComponentParameter(10, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, TriggerDDBMenuOpened));
                buttonBuilder.AddComponentParameter(11, "Closed", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, TriggerDDBMenuClosed));
                buttonBuilder.CloseComponent();
            }));
            builder.AddAttribute(12, "PopupContent", (RenderFragment)(popupBuilder =>
            {
                // A PopupTemplate takes precedence: the early return skips the menu, so MenuItems,
                // ItemTemplate and all menu-level events go unused.
                if (Parent.FileMenuSettings.PopupTemplate != null)
                {
                    popupBuilder.AddContent(13, Parent.FileMenuSettings.PopupTemplate);
                    return;
                }
                popupBuilder.OpenComponent<SfMenu<MenuItem>>(14);
                popupBuilder.AddComponentParameter(15, "Orientation", Syncfusion.Blazor.Navigations.Orientation.Vertical);
                popupBuilder.AddComponentParameter(16, "EnableRtl", SyncfusionService.options.EnableRtl);
                popupBuilder.AddComponentParameter(17, "CssClass", "e-ribbon-menu");
                // The same MenuItems list rendered here is also sent as Items in the
                // dropdown-level events.
                popupBuilder.AddComponentParameter(18, "Items", Parent.FileMenuSettings.MenuItems);
                popupBuilder.AddComponentParameter(19, "ShowItemOnClick", Parent.FileMenuSettings.ShowItemOnClick);
                popupBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<MenuEvents<MenuItem>>(21);
                    menuBuilder.AddComponentParameter(22, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs<MenuItem>>(this, TriggerFileMenuOpening));
                    menuBuilder.AddComponentParameter(23, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs<MenuItem>>(this, TriggerFileMenuClosing));
                    menuBuilder.AddComponentParameter(24, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs<MenuItem>>(this, (OpenCloseMenuEventArgs<MenuItem> args) =>
                    {
                        TriggerFileMenuOpened(args.Items, args.ParentItem);
                        // Marks a submenu as open so the dropdown's next close request is held
                        // back.
                        canClose = true;
                    }));
                    menuBuilder.AddComponentParameter(25, "Closed", EventCallback.Factory.Create<OpenCloseMenuEventArgs<MenuItem>>(this, (OpenCloseMenuEventArgs<MenuItem> args) =>
                    {
                        TriggerFileMenuClosed(args.Items, args.ParentItem);
                    }));
                    menuBuilder.AddComponentParameter(26, "OnItemRender", EventCallback.Factory.Create<MenuEventArgs<MenuItem>>(this, (MenuEventArgs<MenuItem> args) =>
                    {
                        TriggerFileMenuItemRendering(args.Item);
                    }));
                    menuBuilder.AddComponentParameter(27, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs<MenuItem>>(this, (MenuEventArgs<MenuItem> args) =>
                    {
                        TriggerItemSelecting(args.Item);
                        // An item with no child Items is a leaf; parent items only expand their
                        // submenu and leave the dropdown open.
                        if (args.Item.Items == null)
                        {
                            // Must be cleared before Toggle, otherwise TriggerDDBMenuClosing would
                            // copy true into args.Cancel and the dropdown would stay open after
                            // the selection.
                            canClose = false;
                            // Toggling the open dropdown closes it; the null-conditional skips the
                            // call when no reference has been captured yet.
                            fileMenuBtnRef?.Toggle();
                        }
                    }));
                    menuBuilder.CloseComponent();
                    // The item template wraps each MenuItem only on the menu path and is ignored
                    // when PopupTemplate is set.
                    if (Parent.FileMenuSettings.ItemTemplate != null)
                    {
                        menuBuilder.OpenComponent<MenuTemplates<MenuItem>>(28);
                        menuBuilder.AddAttribute(29, "Template", (RenderFragment<MenuItem>)(context => templateBuilder =>
                        {
                            templateBuilder.AddContent(30, Parent.FileMenuSettings.ItemTemplate(context));
                        }));
                        menuBuilder.CloseComponent();
                    }
                }));
                popupBuilder.CloseComponent();
            }));
            // Stores the rendered dropdown in fileMenuBtnRef for use by the leaf-selection
            // handler.
            builder.AddComponentReferenceCapture(31, value => fileMenuBtnRef = (SfDropDownButton)value);
            builder.CloseComponent();
        }
    }
}
