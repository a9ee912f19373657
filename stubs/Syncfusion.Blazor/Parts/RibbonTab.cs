// Stand-in: Syncfusion.Blazor.Navigations tab (replaces the vendor's SfTab), written from the
// members 007 ribbon calls: SfTab, TabItems, TabItem, TabEvents, the selecting/selected event args,
// the animation settings and the ContentLoad, AnimationEffect and OverflowMode enums. TabItems
// draws the header strip (one clickable header per TabItem) where it stands among the tab's child
// content; the tab draws the selected item's content below. Partial, so other parts' helpers may
// add members.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Navigations
{
    /// <summary>When tab contents are rendered: Dynamic renders only the selected one.</summary>
    public enum ContentLoad
    {
        Dynamic,
        Init,
        Demand,
    }

    /// <summary>What the header strip does with headers that do not fit.</summary>
    public enum OverflowMode
    {
        Scrollable,
        Popup,
    }

    public enum AnimationEffect
    {
        None,
        FadeIn,
        FadeOut,
        SlideLeftIn,
        SlideRightIn,
    }

    /// <summary>Raised before a tab is selected; Cancel keeps the current one.</summary>
    public partial class SelectingEventArgs
    {
        public bool Cancel { get; set; }

        public bool IsInteracted { get; set; }

        public int PreviousIndex { get; set; }

        public int SelectedIndex { get; set; }
    }

    /// <summary>Raised after a tab was selected.</summary>
    public partial class SelectEventArgs
    {
        public bool IsInteracted { get; set; }

        public int PreviousIndex { get; set; }

        public int SelectedIndex { get; set; }
    }

    public partial class TabAnimationPrevious : ComponentBase
    {
        [Parameter]
        public AnimationEffect Effect { get; set; } = AnimationEffect.SlideLeftIn;

        [Parameter]
        public double Duration { get; set; } = 600;

        [Parameter]
        public string Easing { get; set; } = "ease";
    }

    public partial class TabAnimationNext : ComponentBase
    {
        [Parameter]
        public AnimationEffect Effect { get; set; } = AnimationEffect.SlideRightIn;

        [Parameter]
        public double Duration { get; set; } = 600;

        [Parameter]
        public string Easing { get; set; } = "ease";
    }

    /// <summary>The content switch animation (kept; the stand-in switches without animating).</summary>
    public partial class TabAnimationSettings : ComponentBase
    {
        [Parameter]
        public TabAnimationPrevious Previous { get; set; }

        [Parameter]
        public TabAnimationNext Next { get; set; }
    }

    /// <summary>Connects event callbacks to the enclosing SfTab.</summary>
    public partial class TabEvents : ComponentBase
    {
        [CascadingParameter]
        internal SfTab Parent { get; set; }

        [Parameter]
        public EventCallback<object> Created { get; set; }

        [Parameter]
        public EventCallback<SelectingEventArgs> Selecting { get; set; }

        [Parameter]
        public EventCallback<SelectEventArgs> Selected { get; set; }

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

    /// <summary>Declares the tab items and draws their header strip.</summary>
    public partial class TabItems : ComponentBase
    {
        [CascadingParameter]
        internal SfTab Parent { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
            // The strip is a component of its own, so it draws after the items above have taken
            // this render's parameters (a new header, class or visibility).
            builder.OpenComponent<TabHeaderStrip>(1);
            builder.AddComponentParameter(2, "Tab", Parent);
            builder.CloseComponent();
        }
    }

    /// <summary>The header strip of a tab, drawn where TabItems stands.</summary>
    internal sealed class TabHeaderStrip : ComponentBase
    {
        [Parameter]
        public SfTab Tab { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => Tab?.RenderHeaders(builder);
    }

    /// <summary>One tab: its header and its content.</summary>
    public partial class TabItem : ComponentBase, IDisposable
    {
        [CascadingParameter]
        internal SfTab Parent { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public RenderFragment HeaderTemplate { get; set; }

        [Parameter]
        public RenderFragment ContentTemplate { get; set; }

        protected override void OnInitialized()
        {
            Parent?.AddItem(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            BuildItemContent(builder);
        }

        /// <summary>Hook for other parts' members declared inside the item (none for the ribbon).</summary>
        partial void BuildItemContent(RenderTreeBuilder builder);

        public void Dispose()
        {
            Parent?.RemoveItem(this);
        }
    }

    /// <summary>A strip of tab headers over the selected tab's content.</summary>
    public partial class SfTab : SfBaseComponent
    {
        private readonly List<TabItem> items = new List<TabItem>();
        // Hidden and disabled states belong to positions, as the index-based calls set them, so
        // they hold for items declared again (or later) at those positions.
        private readonly HashSet<int> hiddenIndexes = new HashSet<int>();
        private readonly HashSet<int> disabledIndexes = new HashSet<int>();
        private bool refreshQueued;

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string Height { get; set; } = "auto";

        [Parameter]
        public bool EnableRtl { get; set; }

        [Parameter]
        public ContentLoad LoadOn { get; set; }

        [Parameter]
        public TabAnimationSettings Animation { get; set; }

        [Parameter]
        public OverflowMode OverflowMode { get; set; }

        [Parameter]
        public int SelectedItem { get; set; }

        [Parameter]
        public EventCallback<int> SelectedItemChanged { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal TabEvents Events { get; set; }

        /// <summary>The tab items in declaration order.</summary>
        internal IReadOnlyList<TabItem> Items => items;

        internal void AddItem(TabItem item)
        {
            items.Add(item);
            Refresh();
        }

        internal void RemoveItem(TabItem item)
        {
            if (items.Remove(item) && !IsDisposed)
            {
                Refresh();
            }
        }

        /// <summary>Re-renders once after the current batch (items register while it renders).</summary>
        internal void Refresh()
        {
            if (refreshQueued || IsDisposed)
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

        /// <summary>Hides (or shows again) the tab at <paramref name="index"/>.</summary>
        public Task HideTabAsync(int index, bool hide = true)
        {
            if (index >= 0)
            {
                if (hide)
                {
                    hiddenIndexes.Add(index);
                }
                else
                {
                    hiddenIndexes.Remove(index);
                }
                StateHasChanged();
                if (hide && index == SelectedItem)
                {
                    // The selection moves to the nearest visible tab, the next one first.
                    int next = Enumerable.Range(0, items.Count).Where(i => i > index).Concat(Enumerable.Range(0, Math.Min(index, items.Count)).Reverse())
                        .FirstOrDefault(i => !hiddenIndexes.Contains(i) && items[i].Visible, -1);
                    return next >= 0 ? SelectAsync(next) : Task.CompletedTask;
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>Enables (or disables) the tab at <paramref name="index"/>.</summary>
        public Task EnableTabAsync(int index, bool isEnable)
        {
            if (index >= 0)
            {
                if (isEnable)
                {
                    disabledIndexes.Remove(index);
                }
                else
                {
                    disabledIndexes.Add(index);
                }
                StateHasChanged();
            }
            return Task.CompletedTask;
        }

        /// <summary>Selects the tab at <paramref name="index"/>, raising Selecting (cancellable) and Selected.</summary>
        public Task SelectAsync(int index)
        {
            return SelectAsync(index, false);
        }

        private async Task SelectAsync(int index, bool isInteracted)
        {
            if (index < 0 || index >= items.Count || index == SelectedItem)
            {
                return;
            }
            int previous = SelectedItem;
            var selecting = new SelectingEventArgs { IsInteracted = isInteracted, PreviousIndex = previous, SelectedIndex = index };
            await SfBaseUtils.InvokeEvent(Events?.Selecting ?? default, selecting).ConfigureAwait(true);
            if (selecting.Cancel)
            {
                return;
            }
            SelectedItem = index;
            await SelectedItemChanged.InvokeAsync(index).ConfigureAwait(true);
            StateHasChanged();
            await SfBaseUtils.InvokeEvent(Events?.Selected ?? default, new SelectEventArgs { IsInteracted = isInteracted, PreviousIndex = previous, SelectedIndex = index }).ConfigureAwait(true);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            if (firstRender)
            {
                await SfBaseUtils.InvokeEvent(Events?.Created ?? default, null).ConfigureAwait(true);
            }
        }

        /// <summary>Hooks for other parts' header and content members (the ribbon gives templates).</summary>
        partial void RenderItemHeader(RenderTreeBuilder builder, TabItem item);

        partial void RenderItemContent(RenderTreeBuilder builder, TabItem item);

        /// <summary>The header strip; drawn by TabItems where it stands.</summary>
        internal void RenderHeaders(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "e-toolbar-items e-tab-header-items");
            builder.AddAttribute(12, "role", "tablist");
            builder.AddAttribute(13, "style", "display:flex;flex-wrap:wrap");
            for (int index = 0; index < items.Count; index++)
            {
                TabItem item = items[index];
                int current = index;
                bool disabled = item.Disabled || disabledIndexes.Contains(index);
                bool hidden = hiddenIndexes.Contains(index) || !item.Visible;
                builder.OpenElement(14, "div");
                builder.SetKey(item);
                if (!string.IsNullOrEmpty(item.ID))
                {
                    builder.AddAttribute(15, "id", item.ID);
                }
                builder.AddAttribute(16, "class", WidgetHelpers.Classes("e-toolbar-item", index == SelectedItem ? "e-active" : null,
                    disabled ? "e-disabled" : null, hidden ? "e-hidden" : null, item.CssClass));
                builder.AddAttribute(17, "role", "tab");
                builder.AddAttribute(18, "aria-selected", index == SelectedItem ? "true" : "false");
                builder.AddAttribute(19, "style", (hidden ? "display:none;" : "") + "padding:6px 12px;cursor:pointer;"
                    + (index == SelectedItem ? "border-bottom:2px solid #0078d4;" : "") + (disabled ? "opacity:.5;pointer-events:none;" : ""));
                if (!disabled)
                {
                    builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(current, true)));
                }
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "e-tab-wrap");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "e-tab-text");
                if (item.HeaderTemplate != null)
                {
                    builder.AddContent(25, item.HeaderTemplate);
                }
                else
                {
                    RenderItemHeader(builder, item);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class", "style"));
            if (!string.IsNullOrEmpty(ID))
            {
                builder.AddAttribute(2, "id", ID);
            }
            builder.AddAttribute(3, "class", WidgetHelpers.Classes("e-control e-tab e-lib", EnableRtl ? "e-rtl" : null, CssClass));
            builder.AddAttribute(4, "style", "width:" + WidgetHelpers.Length(Width) + (Height != "auto" ? ";height:" + WidgetHelpers.Length(Height) : ""));
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "e-tab-header");
            builder.AddAttribute(7, "style", "display:flex;align-items:center;gap:4px;position:relative");
            builder.OpenComponent<CascadingValue<SfTab>>(8);
            builder.AddComponentParameter(9, "Value", this);
            builder.AddComponentParameter(10, "IsFixed", true);
            builder.AddComponentParameter(11, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "e-content");
            for (int index = 0; index < items.Count; index++)
            {
                TabItem item = items[index];
                bool selected = index == SelectedItem;
                if (!selected && LoadOn == ContentLoad.Dynamic)
                {
                    continue;
                }
                builder.OpenElement(14, "div");
                builder.SetKey(item);
                builder.AddAttribute(15, "class", WidgetHelpers.Classes("e-item", selected ? "e-active" : null));
                builder.AddAttribute(16, "role", "tabpanel");
                if (!selected)
                {
                    builder.AddAttribute(17, "style", "display:none");
                }
                if (item.ContentTemplate != null)
                {
                    builder.AddContent(18, item.ContentTemplate);
                }
                else
                {
                    RenderItemContent(builder, item);
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
