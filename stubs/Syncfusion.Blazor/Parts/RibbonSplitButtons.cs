// Stand-in: Syncfusion.Blazor.SplitButtons (replaces the vendor's drop-down and split buttons),
// written from the members 007 ribbon calls: SfDropDownButton, SfSplitButton, their events
// components (DropDownButtonEvents, SplitButtonEvents), DropDownMenuItems/DropDownMenuItem, the
// open/close/select/click event args and SplitButtonIconPosition. A button toggles a popup rendered
// under it: the PopupContent when given, else a list of the Items; choosing an item raises
// ItemSelected and closes the popup; a click outside the button and its popup closes it too
// (wwwroot/scripts/dropdownbutton.js). Partial, so other parts' helpers may add members.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.SplitButtons
{
    public enum SplitButtonIconPosition
    {
        Left,
        Right,
        Top,
        Bottom,
    }

    /// <summary>Raised before a popup opens or closes; Cancel keeps it as it is.</summary>
    public class BeforeOpenCloseMenuEventArgs
    {
        public bool Cancel { get; set; }

        public List<DropDownMenuItem> Items { get; set; }

        public object Event { get; set; }
    }

    /// <summary>Raised after a popup opened or closed.</summary>
    public class OpenCloseMenuEventArgs
    {
        public List<DropDownMenuItem> Items { get; set; }
    }

    /// <summary>Raised for one popup item (rendered or selected).</summary>
    public class MenuEventArgs
    {
        public DropDownMenuItem Item { get; set; }

        public object Event { get; set; }
    }

    /// <summary>Raised when the primary part of a split button is clicked.</summary>
    public class ClickEventArgs
    {
        public MouseEventArgs Event { get; set; }
    }

    /// <summary>What a popup item list registers with: a drop-down or split button.</summary>
    internal interface IDropDownMenuOwner
    {
        void AddMenuItem(DropDownMenuItem item);

        void RemoveMenuItem(DropDownMenuItem item);
    }

    /// <summary>Declares the popup items of the enclosing button.</summary>
    public partial class DropDownMenuItems : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    /// <summary>One popup item; declared inside DropDownMenuItems or created in code.</summary>
    public partial class DropDownMenuItem : ComponentBase, IDisposable
    {
        [CascadingParameter]
        internal IDropDownMenuOwner Owner { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool Separator { get; set; }

        /// <summary>
        /// Url is only stored: the popup list in this stub renders no link for it, unlike
        /// Syncfusion, where an item with a Url becomes an anchor that navigates to that address.
        /// </summary>
        [Parameter]
        public string Url { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        protected override void OnInitialized()
        {
            Owner?.AddMenuItem(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }

        public void Dispose()
        {
            Owner?.RemoveMenuItem(this);
        }
    }

    /// <summary>Connects event callbacks to the enclosing SfDropDownButton.</summary>
    public partial class DropDownButtonEvents : ComponentBase
    {
        [CascadingParameter]
        internal SfDropDownButton Parent { get; set; }

        [Parameter]
        public EventCallback<BeforeOpenCloseMenuEventArgs> OnOpen { get; set; }

        [Parameter]
        public EventCallback<BeforeOpenCloseMenuEventArgs> OnClose { get; set; }

        [Parameter]
        public EventCallback<OpenCloseMenuEventArgs> Opened { get; set; }

        [Parameter]
        public EventCallback<OpenCloseMenuEventArgs> Closed { get; set; }

        [Parameter]
        public EventCallback<MenuEventArgs> OnItemRender { get; set; }

        [Parameter]
        public EventCallback<MenuEventArgs> ItemSelected { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }

    /// <summary>Connects event callbacks to the enclosing SfSplitButton.</summary>
    public partial class SplitButtonEvents : ComponentBase
    {
        [CascadingParameter]
        internal SfSplitButton Parent { get; set; }

        [Parameter]
        public EventCallback<BeforeOpenCloseMenuEventArgs> OnOpen { get; set; }

        [Parameter]
        public EventCallback<BeforeOpenCloseMenuEventArgs> OnClose { get; set; }

        [Parameter]
        public EventCallback<OpenCloseMenuEventArgs> Opened { get; set; }

        [Parameter]
        public EventCallback<OpenCloseMenuEventArgs> Closed { get; set; }

        [Parameter]
        public EventCallback<MenuEventArgs> OnItemRender { get; set; }

        [Parameter]
        public EventCallback<MenuEventArgs> ItemSelected { get; set; }

        [Parameter]
        public EventCallback<ClickEventArgs> Clicked { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }

    /// <summary>
    /// Shared part of the drop-down and split buttons: the item list, the popup state and its
    /// rendering (an absolutely placed box under the button).
    /// </summary>
    public abstract partial class SplitButtonBase : SfBaseComponent, IDropDownMenuOwner
    {
        private readonly List<DropDownMenuItem> declaredItems = new List<DropDownMenuItem>();
        private readonly HashSet<DropDownMenuItem> renderedItems = new HashSet<DropDownMenuItem>();

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        [Parameter]
        public SplitButtonIconPosition IconPosition { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool EnableRtl { get; set; }

        [Parameter]
        public List<DropDownMenuItem> Items { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public RenderFragment PopupContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        /// <summary>The id of the popup element.</summary>
        internal string dataId = SfBaseUtils.GenerateID("dropdown");

        /// <summary>True while the popup is open (rendered).</summary>
        internal bool renderPopup;

        /// <summary>The items shown: the Items parameter, else the declared DropDownMenuItem children.</summary>
        internal List<DropDownMenuItem> MenuItems => Items ?? declaredItems;

        void IDropDownMenuOwner.AddMenuItem(DropDownMenuItem item)
        {
            declaredItems.Add(item);
            StateHasChanged();
        }

        void IDropDownMenuOwner.RemoveMenuItem(DropDownMenuItem item)
        {
            declaredItems.Remove(item);
        }

        protected abstract EventCallback<BeforeOpenCloseMenuEventArgs> OnOpenCallback { get; }

        protected abstract EventCallback<BeforeOpenCloseMenuEventArgs> OnCloseCallback { get; }

        protected abstract EventCallback<OpenCloseMenuEventArgs> OpenedCallback { get; }

        protected abstract EventCallback<OpenCloseMenuEventArgs> ClosedCallback { get; }

        protected abstract EventCallback<MenuEventArgs> ItemRenderCallback { get; }

        protected abstract EventCallback<MenuEventArgs> ItemSelectedCallback { get; }

        /// <summary>Opens a closed popup or closes an open one.</summary>
        internal void Toggle()
        {
            _ = InvokeAsync(ToggleAsync);
        }

        /// <summary>Opens a closed popup or closes an open one, raising the open/close events.</summary>
        public async Task ToggleAsync()
        {
            if (renderPopup)
            {
                await ClosePopupAsync().ConfigureAwait(true);
            }
            else
            {
                await OpenPopupAsync().ConfigureAwait(true);
            }
        }

        private async Task OpenPopupAsync()
        {
            if (Disabled)
            {
                return;
            }
            var args = new BeforeOpenCloseMenuEventArgs { Items = MenuItems };
            await SfBaseUtils.InvokeEvent(OnOpenCallback, args).ConfigureAwait(true);
            if (args.Cancel)
            {
                return;
            }
            renderPopup = true;
            StateHasChanged();
            await SfBaseUtils.InvokeEvent(OpenedCallback, new OpenCloseMenuEventArgs { Items = MenuItems }).ConfigureAwait(true);
        }

        private async Task ClosePopupAsync()
        {
            var args = new BeforeOpenCloseMenuEventArgs { Items = MenuItems };
            await SfBaseUtils.InvokeEvent(OnCloseCallback, args).ConfigureAwait(true);
            if (args.Cancel)
            {
                return;
            }
            renderPopup = false;
            StateHasChanged();
            await SfBaseUtils.InvokeEvent(ClosedCallback, new OpenCloseMenuEventArgs { Items = MenuItems }).ConfigureAwait(true);
        }

        private async Task SelectItemAsync(DropDownMenuItem item, MouseEventArgs args)
        {
            if (item.Disabled || item.Separator)
            {
                return;
            }
            await SfBaseUtils.InvokeEvent(ItemSelectedCallback, new MenuEventArgs { Item = item, Event = args }).ConfigureAwait(true);
            if (renderPopup)
            {
                await ClosePopupAsync().ConfigureAwait(true);
            }
        }

        /// <summary>Whether the browser listens for a click outside the open popup.</summary>
        private bool outsideClickBound;

        /// <summary>Called by the script on a click outside the button and its open popup.</summary>
        [JSInvokable]
        public async Task ClosePopupOnOutsideClick()
        {
            outsideClickBound = false;
            if (renderPopup)
            {
                await ClosePopupAsync().ConfigureAwait(true);
                if (renderPopup)
                {
                    // The close was cancelled: render again so the next outside click is heard.
                    StateHasChanged();
                }
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            if (renderPopup != outsideClickBound && !IsDisposed)
            {
                outsideClickBound = renderPopup;
                await InvokeMethod(renderPopup ? "sfBlazor.DropDownButton.bindOutsideClick" : "sfBlazor.DropDownButton.unbindOutsideClick", dataId, DotnetObjectReference).ConfigureAwait(true);
            }
            if (renderPopup && PopupContent == null && ItemRenderCallback.HasDelegate)
            {
                foreach (DropDownMenuItem item in MenuItems.Where(item => renderedItems.Add(item)).ToList())
                {
                    await ItemRenderCallback.InvokeAsync(new MenuEventArgs { Item = item }).ConfigureAwait(true);
                }
            }
        }

        /// <summary>The button's icon span.</summary>
        protected void RenderIcon(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(IconCss))
            {
                return;
            }
            bool vertical = IconPosition == SplitButtonIconPosition.Top || IconPosition == SplitButtonIconPosition.Bottom;
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-btn-icon", IconCss, "e-icon-" + IconPosition.ToString().ToLowerInvariant()));
            builder.AddAttribute(2, "style", vertical ? "display:block" : "margin-right:4px");
            builder.CloseElement();
        }

        /// <summary>The popup, when open: the PopupContent or the item list.</summary>
        protected void RenderPopup(RenderTreeBuilder builder)
        {
            if (!renderPopup)
            {
                return;
            }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", dataId);
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-dropdown-popup e-popup e-popup-open", EnableRtl ? "e-rtl" : null, CssClass));
            builder.AddAttribute(3, "style", "position:absolute;top:100%;" + (EnableRtl ? "right:0" : "left:0") + ";z-index:1000;min-width:100%;background:#fff;border:1px solid #ccc;box-shadow:0 2px 6px rgba(0,0,0,.2)");
            if (PopupContent != null)
            {
                builder.AddContent(4, PopupContent);
            }
            else
            {
                builder.OpenElement(5, "ul");
                builder.AddAttribute(6, "class", "e-dropdown-menu");
                builder.AddAttribute(7, "style", "list-style:none;margin:0;padding:4px 0");
                foreach (DropDownMenuItem item in MenuItems)
                {
                    DropDownMenuItem current = item;
                    builder.OpenElement(8, "li");
                    builder.SetKey(current);
                    builder.AddMultipleAttributes(9, WidgetHelpers.Without(current.HtmlAttributes, "class", "onclick"));
                    if (!string.IsNullOrEmpty(current.Id))
                    {
                        builder.AddAttribute(10, "id", current.Id);
                    }
                    builder.AddAttribute(11, "class", WidgetHelpers.Classes(current.Separator ? "e-separator" : "e-item", current.Disabled ? "e-disabled" : null));
                    builder.AddAttribute(12, "style", current.Separator ? "border-top:1px solid #ccc;margin:4px 0" : "padding:4px 12px;cursor:pointer;white-space:nowrap");
                    builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SelectItemAsync(current, args)));
                    if (!current.Separator)
                    {
                        if (!string.IsNullOrEmpty(current.IconCss))
                        {
                            builder.OpenElement(14, "span");
                            builder.AddAttribute(15, "class", WidgetHelpers.Classes("e-menu-icon", current.IconCss));
                            builder.CloseElement();
                        }
                        builder.AddContent(16, current.Text);
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>The ChildContent (events and declared items) with this button cascaded.</summary>
        protected abstract void RenderChildContent(RenderTreeBuilder builder);
    }

    /// <summary>A button that opens a popup of items or of custom content.</summary>
    public partial class SfDropDownButton : SplitButtonBase
    {
        internal DropDownButtonEvents Events { get; set; }

        protected override EventCallback<BeforeOpenCloseMenuEventArgs> OnOpenCallback => Events?.OnOpen ?? default;

        protected override EventCallback<BeforeOpenCloseMenuEventArgs> OnCloseCallback => Events?.OnClose ?? default;

        protected override EventCallback<OpenCloseMenuEventArgs> OpenedCallback => Events?.Opened ?? default;

        protected override EventCallback<OpenCloseMenuEventArgs> ClosedCallback => Events?.Closed ?? default;

        protected override EventCallback<MenuEventArgs> ItemRenderCallback => Events?.OnItemRender ?? default;

        protected override EventCallback<MenuEventArgs> ItemSelectedCallback => Events?.ItemSelected ?? default;

        protected override void RenderChildContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfDropDownButton>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenComponent<CascadingValue<IDropDownMenuOwner>>(0);
                inner.AddComponentParameter(1, "Value", (IDropDownMenuOwner)this);
                inner.AddComponentParameter(2, "IsFixed", true);
                inner.AddComponentParameter(3, "ChildContent", ChildContent);
                inner.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool vertical = IconPosition == SplitButtonIconPosition.Top || IconPosition == SplitButtonIconPosition.Bottom;
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "e-dropdown-wrapper");
            builder.AddAttribute(2, "style", "position:relative;display:inline-block");
            builder.AddContent(3, RenderChildContent);
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddMultipleAttributes(6, WidgetHelpers.Without(HtmlAttributes, "class", "type", "onclick"));
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-control e-dropdown-btn e-lib e-btn", vertical ? "e-top-icon-btn" : null,
                renderPopup ? "e-active" : null, EnableRtl ? "e-rtl" : null, CssClass));
            builder.AddAttribute(8, "disabled", Disabled);
            builder.AddAttribute(9, "aria-expanded", renderPopup ? "true" : "false");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            if (IconPosition != SplitButtonIconPosition.Right && IconPosition != SplitButtonIconPosition.Bottom)
            {
                builder.AddContent(11, RenderIcon);
            }
            builder.AddContent(12, Content);
            if (IconPosition == SplitButtonIconPosition.Right || IconPosition == SplitButtonIconPosition.Bottom)
            {
                builder.AddContent(13, RenderIcon);
            }
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "e-btn-icon e-icons e-caret");
            builder.AddAttribute(16, "style", "margin-left:4px");
            builder.AddContent(17, "\u25BE");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddContent(18, RenderPopup);
            builder.CloseElement();
        }
    }

    /// <summary>A primary button with a second, arrow button that opens a popup of items.</summary>
    public partial class SfSplitButton : SplitButtonBase
    {
        internal SplitButtonEvents Events { get; set; }

        protected override EventCallback<BeforeOpenCloseMenuEventArgs> OnOpenCallback => Events?.OnOpen ?? default;

        protected override EventCallback<BeforeOpenCloseMenuEventArgs> OnCloseCallback => Events?.OnClose ?? default;

        protected override EventCallback<OpenCloseMenuEventArgs> OpenedCallback => Events?.Opened ?? default;

        protected override EventCallback<OpenCloseMenuEventArgs> ClosedCallback => Events?.Closed ?? default;

        protected override EventCallback<MenuEventArgs> ItemRenderCallback => Events?.OnItemRender ?? default;

        protected override EventCallback<MenuEventArgs> ItemSelectedCallback => Events?.ItemSelected ?? default;

        private async Task PrimaryClickAsync(MouseEventArgs args)
        {
            if (Disabled)
            {
                return;
            }
            await SfBaseUtils.InvokeEvent(Events?.Clicked ?? default, new ClickEventArgs { Event = args }).ConfigureAwait(true);
        }

        protected override void RenderChildContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfSplitButton>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenComponent<CascadingValue<IDropDownMenuOwner>>(0);
                inner.AddComponentParameter(1, "Value", (IDropDownMenuOwner)this);
                inner.AddComponentParameter(2, "IsFixed", true);
                inner.AddComponentParameter(3, "ChildContent", ChildContent);
                inner.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool vertical = IconPosition == SplitButtonIconPosition.Top || IconPosition == SplitButtonIconPosition.Bottom;
            builder.OpenElement(0, "span");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class", "type", "onclick"));
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-split-btn-wrapper", vertical ? "e-vertical" : null, EnableRtl ? "e-rtl" : null, CssClass));
            builder.AddAttribute(3, "style", "position:relative;display:inline-flex;" + WidgetHelpers.Attribute(HtmlAttributes, "style"));
            builder.AddContent(4, RenderChildContent);
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-control e-split-btn e-lib e-btn", vertical ? "e-top-icon-btn" : null));
            builder.AddAttribute(8, "disabled", Disabled);
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrimaryClickAsync));
            builder.AddContent(10, RenderIcon);
            builder.AddContent(11, Content);
            builder.CloseElement();
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "type", "button");
            builder.AddAttribute(14, "class", WidgetHelpers.Classes("e-control e-dropdown-btn e-lib e-btn e-icon-btn", renderPopup ? "e-active" : null));
            builder.AddAttribute(15, "disabled", Disabled);
            builder.AddAttribute(16, "aria-expanded", renderPopup ? "true" : "false");
            builder.AddAttribute(17, "aria-label", "dropdownbutton");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            builder.AddContent(19, "\u25BE");
            builder.CloseElement();
            builder.AddContent(20, RenderPopup);
            builder.CloseElement();
        }
    }
}
