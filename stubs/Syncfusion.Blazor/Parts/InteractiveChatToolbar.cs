// Stand-in: Syncfusion.Blazor.Navigations toolbar (replaces the vendor's SfToolbar), written from
// the members 003 (AI assist view, inline assistant) calls: SfToolbar, ToolbarItems, ToolbarItem,
// the ItemType and ItemAlign enums and ClickEventArgs. The toolbar is a flex row; each item draws
// itself where it stands (a button with its icon and text, its template, or a separator), left
// items before right ones, and raises OnClick with itself as the clicked item. Partial, so other
// parts' helpers may add members.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Navigations
{
    /// <summary>What a toolbar item is.</summary>
    public enum ItemType
    {
        Button,
        Separator,
        Input,
    }

    /// <summary>Which end of the toolbar an item sits at.</summary>
    public enum ItemAlign
    {
        Left,
        Center,
        Right,
    }

    /// <summary>Raised when a toolbar item is clicked.</summary>
    public class ClickEventArgs
    {
        public ToolbarItem Item { get; set; }

        public bool Cancel { get; set; }

        public MouseEventArgs OriginalEvent { get; set; }
    }

    public partial class SfToolbar : SfBaseComponent
    {
        [Parameter]
        public string Width { get; set; } = "auto";

        [Parameter]
        public string Height { get; set; } = "auto";

        /// <summary>Scrollable lets the row scroll sideways; Popup wraps the items that do not fit.</summary>
        [Parameter]
        public OverflowMode OverflowMode { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-control", "e-toolbar", CssClass));
            builder.AddAttribute(2, "role", "toolbar");
            builder.AddAttribute(3, "style", "display:flex;align-items:center;box-sizing:border-box;width:" + WidgetHelpers.Length(Width) + ";height:" + WidgetHelpers.Length(Height) + ";"
                + (OverflowMode == OverflowMode.Scrollable ? "overflow-x:auto;" : "flex-wrap:wrap;"));
            builder.AddMultipleAttributes(4, HtmlAttributes);
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>The items of a toolbar; a flexible gap keeps right-aligned items at the far end.</summary>
    public partial class ToolbarItems : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-toolbar-items");
            builder.AddAttribute(2, "style", "display:flex;align-items:center;gap:4px;flex:1 1 auto;min-width:0;");
            builder.AddContent(3, ChildContent);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "e-toolbar-spacer");
            builder.AddAttribute(6, "style", "flex:1 1 auto;order:1;");
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public partial class ToolbarItem : ComponentBase
    {
        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string PrefixIcon { get; set; }

        [Parameter]
        public ItemType Type { get; set; }

        [Parameter]
        public ItemAlign Align { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public string TooltipText { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public int TabIndex { get; set; }

        [Parameter]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        [Parameter]
        public RenderFragment Template { get; set; }

        [Parameter]
        public EventCallback<ClickEventArgs> OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
            {
                return;
            }
            // Left items come first, then the toolbar's gap (order 1), then centre and right items.
            string order = Align == ItemAlign.Left ? "order:0;" : "order:2;";
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-toolbar-item", Type == ItemType.Separator ? "e-separator" : null, Template != null ? "e-template" : null, Disabled ? "e-overlay" : null, CssClass));
            builder.AddAttribute(2, "style", order);
            if (!string.IsNullOrEmpty(Id))
            {
                builder.AddAttribute(3, "id", Id);
            }
            builder.AddMultipleAttributes(4, HtmlAttributes);
            if (Type == ItemType.Separator)
            {
                builder.CloseElement();
                return;
            }
            if (Template != null)
            {
                builder.AddContent(5, Template);
                builder.CloseElement();
                return;
            }
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "type", "button");
            builder.AddAttribute(8, "class", "e-tbar-btn e-btn");
            builder.AddAttribute(9, "disabled", Disabled);
            builder.AddAttribute(10, "tabindex", TabIndex);
            if (!string.IsNullOrEmpty(TooltipText))
            {
                builder.AddAttribute(11, "title", TooltipText);
            }
            builder.AddAttribute(12, "aria-label", string.IsNullOrEmpty(TooltipText) ? Text : TooltipText);
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
            if (!string.IsNullOrEmpty(PrefixIcon))
            {
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "class", WidgetHelpers.Classes("e-btn-icon", PrefixIcon));
                builder.CloseElement();
            }
            if (!string.IsNullOrEmpty(Text))
            {
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "e-tbar-btn-text");
                builder.AddContent(18, Text);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task ClickAsync(MouseEventArgs args)
        {
            if (Disabled)
            {
                return;
            }
            await SfBaseUtils.InvokeEvent(OnClick, new ClickEventArgs { Item = this, OriginalEvent = args }).ConfigureAwait(true);
        }
    }
}
