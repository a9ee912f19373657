// Stand-in: Syncfusion.Blazor.Navigations menu (replaces the vendor's SfMenu), written from the
// members 007 ribbon's file menu calls: SfMenu<TValue>, MenuEvents<TValue>, MenuTemplates<TValue>,
// MenuItem, MenuAnimationSettings, Orientation and the menu event args. Renders the items as a
// list; an item with sub-items opens them on click (OnOpen cancellable, then Opened), a leaf
// raises ItemSelected and closes open sub-menus (OnClose, Closed), as does a press outside the
// menu's element (through wwwroot/scripts/dropdownbutton.js). Partial, so other parts' helpers may
// add members.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Navigations
{
    public enum Orientation
    {
        Horizontal,
        Vertical,
    }

    /// <summary>One menu entry, with optional sub-items.</summary>
    public partial class MenuItem
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public string IconCss { get; set; }

        /// <summary>
        /// Url is only stored: this stub renders no link for it, unlike Syncfusion, where a menu
        /// item with a Url becomes an anchor that navigates to that address.
        /// </summary>
        public string Url { get; set; }

        public bool Separator { get; set; }

        public bool Disabled { get; set; }

        public List<MenuItem> Items { get; set; }

        public Dictionary<string, object> HtmlAttributes { get; set; }
    }

    /// <summary>The sub-menu open/close animation (kept; the stand-in opens without animating).</summary>
    public partial class MenuAnimationSettings : ComponentBase
    {
        [Parameter]
        public string Effect { get; set; } = "SlideDown";

        [Parameter]
        public double Duration { get; set; } = 400;

        [Parameter]
        public string Easing { get; set; } = "ease";
    }

    /// <summary>Raised before a sub-menu opens or closes; Cancel keeps it as it is.</summary>
    public partial class BeforeOpenCloseMenuEventArgs<T>
    {
        public bool Cancel { get; set; }

        public List<T> Items { get; set; }

        public T ParentItem { get; set; }
    }

    /// <summary>Raised after a sub-menu opened or closed.</summary>
    public class OpenCloseMenuEventArgs<T>
    {
        public List<T> Items { get; set; }

        public T ParentItem { get; set; }
    }

    /// <summary>Raised for one menu item (rendered or selected).</summary>
    public class MenuEventArgs<T>
    {
        public T Item { get; set; }

        public object Event { get; set; }
    }

    /// <summary>Connects event callbacks to the enclosing SfMenu.</summary>
    public partial class MenuEvents<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfMenu<TValue> Parent { get; set; }

        [Parameter]
        public EventCallback<BeforeOpenCloseMenuEventArgs<TValue>> OnOpen { get; set; }

        [Parameter]
        public EventCallback<BeforeOpenCloseMenuEventArgs<TValue>> OnClose { get; set; }

        [Parameter]
        public EventCallback<OpenCloseMenuEventArgs<TValue>> Opened { get; set; }

        [Parameter]
        public EventCallback<OpenCloseMenuEventArgs<TValue>> Closed { get; set; }

        [Parameter]
        public EventCallback<MenuEventArgs<TValue>> OnItemRender { get; set; }

        [Parameter]
        public EventCallback<MenuEventArgs<TValue>> ItemSelected { get; set; }

        [Parameter]
        public EventCallback<object> Created { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
        }

        protected override Task OnAfterRenderAsync(bool firstRender) => firstRender ? Created.InvokeAsync(null) : Task.CompletedTask;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }

    /// <summary>Gives the enclosing SfMenu a template for each item.</summary>
    public partial class MenuTemplates<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfMenu<TValue> Parent { get; set; }

        [Parameter]
        public RenderFragment<TValue> Template { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null && !ReferenceEquals(Parent.Templates, this))
            {
                Parent.Templates = this;
                Parent.Refresh();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }

    /// <summary>A menu of items (MenuItem) with sub-menus opened on click.</summary>
    public partial class SfMenu<TValue> : SfBaseComponent
    {
        /// <summary>The open sub-menus, outermost first.</summary>
        private readonly List<TValue> openPath = new List<TValue>();
        private readonly HashSet<object> renderedItems = new HashSet<object>();
        private bool refreshQueued;

        /// <summary>The id of the menu's element (a press outside it closes the open sub-menus).</summary>
        private readonly string menuId = SfBaseUtils.GenerateID("menu");

        /// <summary>Whether the browser listens for a press outside the menu.</summary>
        private bool outsideClickBound;

        [Parameter]
        public List<TValue> Items { get; set; }

        [Parameter]
        public Orientation Orientation { get; set; }

        [Parameter]
        public bool EnableRtl { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        /// <summary>
        /// ShowItemOnClick is ignored: in this stub, sub-menus always open on click, while
        /// Syncfusion's menu opens them on hover unless this is true.
        /// </summary>
        [Parameter]
        public bool ShowItemOnClick { get; set; }

        [Parameter]
        public MenuAnimationSettings AnimationSettings { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal MenuEvents<TValue> Events { get; set; }

        internal MenuTemplates<TValue> Templates { get; set; }

        internal void Refresh()
        {
            if (refreshQueued)
            {
                return;
            }
            refreshQueued = true;
            _ = InvokeAsync(() =>
            {
                refreshQueued = false;
                if (!IsDisposed)
                {
                    StateHasChanged();
                }
            });
        }

        /// <summary>The same item, also when the owner rebuilt its item list (same text and id).</summary>
        private static bool SameItem(TValue a, TValue b)
        {
            return EqualityComparer<TValue>.Default.Equals(a, b) || (a is MenuItem x && b is MenuItem y && x.Text == y.Text && x.Id == y.Id);
        }

        private static List<TValue> SubItems(TValue item)
        {
            return (item as MenuItem)?.Items?.OfType<TValue>().ToList();
        }

        private async Task ItemClickAsync(TValue item, int level, MouseEventArgs args)
        {
            if (item is MenuItem menuItem && (menuItem.Disabled || menuItem.Separator))
            {
                return;
            }
            List<TValue> subItems = SubItems(item);
            // Clicking an item closes the sub-menus deeper than its own level first.
            await CloseFromAsync(level).ConfigureAwait(true);
            if (subItems != null)
            {
                var opening = new BeforeOpenCloseMenuEventArgs<TValue> { Items = subItems, ParentItem = item };
                await SfBaseUtils.InvokeEvent(Events?.OnOpen ?? default, opening).ConfigureAwait(true);
                if (opening.Cancel)
                {
                    return;
                }
                openPath.Add(item);
                StateHasChanged();
                await SfBaseUtils.InvokeEvent(Events?.Opened ?? default, new OpenCloseMenuEventArgs<TValue> { Items = subItems, ParentItem = item }).ConfigureAwait(true);
                return;
            }
            await SfBaseUtils.InvokeEvent(Events?.ItemSelected ?? default, new MenuEventArgs<TValue> { Item = item, Event = args }).ConfigureAwait(true);
            await CloseFromAsync(0).ConfigureAwait(true);
            await OnItemSelectedAsync().ConfigureAwait(true);
        }

        /// <summary>Called after a leaf item was chosen (a context menu closes itself here).</summary>
        internal virtual Task OnItemSelectedAsync() => Task.CompletedTask;

        /// <summary>Closes the open sub-menus from <paramref name="level"/> on, innermost first.</summary>
        private async Task CloseFromAsync(int level)
        {
            while (openPath.Count > level)
            {
                TValue parent = openPath[openPath.Count - 1];
                List<TValue> subItems = SubItems(parent);
                var closing = new BeforeOpenCloseMenuEventArgs<TValue> { Items = subItems, ParentItem = parent };
                await SfBaseUtils.InvokeEvent(Events?.OnClose ?? default, closing).ConfigureAwait(true);
                if (closing.Cancel)
                {
                    return;
                }
                openPath.RemoveAt(openPath.Count - 1);
                StateHasChanged();
                await SfBaseUtils.InvokeEvent(Events?.Closed ?? default, new OpenCloseMenuEventArgs<TValue> { Items = subItems, ParentItem = parent }).ConfigureAwait(true);
            }
        }

        /// <summary>Called by the script on a press outside the menu while a sub-menu is open.</summary>
        [JSInvokable]
        public async Task ClosePopupOnOutsideClick()
        {
            outsideClickBound = false;
            await CloseFromAsync(0).ConfigureAwait(true);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            // A context menu closes itself on a press outside it (contextmenu.js).
            bool listen = openPath.Count > 0 && this is not SfContextMenu<TValue>;
            if (listen != outsideClickBound && !IsDisposed)
            {
                outsideClickBound = listen;
                await InvokeMethod(listen ? "sfBlazor.DropDownButton.bindOutsideClick" : "sfBlazor.DropDownButton.unbindOutsideClick", menuId, DotnetObjectReference).ConfigureAwait(true);
            }
            if (Events != null && Events.OnItemRender.HasDelegate)
            {
                var shown = new List<TValue>(Items ?? new List<TValue>());
                foreach (TValue parent in openPath)
                {
                    shown.AddRange(SubItems(parent) ?? new List<TValue>());
                }
                foreach (TValue item in shown.Where(item => item != null && renderedItems.Add(item)).ToList())
                {
                    await Events.OnItemRender.InvokeAsync(new MenuEventArgs<TValue> { Item = item }).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Only mouse clicks are handled here; Syncfusion's menu also lets the user move through
        /// items and open or close sub-menus with the arrow keys, which this stub does not render
        /// handlers for.
        /// </summary>
        private void RenderList(RenderTreeBuilder builder, List<TValue> list, int level)
        {
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", level == 0 ? WidgetHelpers.Classes("e-menu-parent", Orientation == Orientation.Vertical ? "e-vertical" : "e-horizontal") : "e-menu-parent e-ul");
            builder.AddAttribute(2, "role", "menu");
            builder.AddAttribute(3, "style", "list-style:none;margin:0;padding:2px 0;" + (Orientation == Orientation.Horizontal && level == 0 ? "display:flex" : "") + (level > 0 ? "padding-left:12px" : ""));
            foreach (TValue item in list ?? new List<TValue>())
            {
                TValue current = item;
                var menuItem = current as MenuItem;
                List<TValue> subItems = SubItems(current);
                if (menuItem?.Hidden == true)
                {
                    continue;
                }
                bool open = openPath.Count > level && SameItem(openPath[level], current);
                builder.OpenElement(4, "li");
                builder.SetKey(current);
                builder.AddMultipleAttributes(5, WidgetHelpers.Without(menuItem?.HtmlAttributes, "class", "onclick"));
                if (!string.IsNullOrEmpty(menuItem?.Id))
                {
                    builder.AddAttribute(6, "id", menuItem.Id);
                }
                builder.AddAttribute(7, "class", WidgetHelpers.Classes(menuItem?.Separator == true ? "e-separator" : "e-menu-item",
                    menuItem?.Disabled == true ? "e-disabled" : null, subItems != null ? "e-menu-caret-icon" : null, open ? "e-selected" : null));
                builder.AddAttribute(8, "role", "menuitem");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "style", menuItem?.Separator == true ? "border-top:1px solid #ccc;margin:4px 0" : "padding:4px 12px;cursor:pointer;white-space:nowrap");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => ItemClickAsync(current, level, args)));
                if (Templates?.Template != null)
                {
                    builder.AddContent(12, Templates.Template(current));
                }
                else if (menuItem != null && !menuItem.Separator)
                {
                    if (!string.IsNullOrEmpty(menuItem.IconCss))
                    {
                        builder.OpenElement(13, "span");
                        builder.AddAttribute(14, "class", WidgetHelpers.Classes("e-menu-icon", menuItem.IconCss));
                        builder.CloseElement();
                    }
                    builder.AddContent(15, menuItem.Text);
                    if (subItems != null)
                    {
                        builder.AddContent(16, open ? " \u25BE" : " \u25B8");
                    }
                }
                else if (menuItem == null)
                {
                    builder.AddContent(17, current?.ToString());
                }
                builder.CloseElement();
                if (open)
                {
                    RenderList(builder, subItems, level + 1);
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", menuId);
            builder.AddMultipleAttributes(2, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(3, "class", WidgetHelpers.Classes("e-control e-menu-wrapper e-lib", EnableRtl ? "e-rtl" : null, CssClass));
            builder.OpenComponent<CascadingValue<SfMenu<TValue>>>(4);
            builder.AddComponentParameter(5, "Value", this);
            builder.AddComponentParameter(6, "IsFixed", true);
            builder.AddComponentParameter(7, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.AddContent(8, inner => RenderList(inner, Items, 0));
            builder.CloseElement();
        }
    }
}
