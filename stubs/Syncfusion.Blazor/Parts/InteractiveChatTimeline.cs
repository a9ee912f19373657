// Stand-in: Syncfusion.Blazor.Layouts timeline (replaces the vendor's SfTimeline), written from
// the members 003 (the AI assist view's thinking stages) calls: SfTimeline, TimelineItems,
// TimelineItem, the TimelineOrientation and TimelineAlignment enums and the template context. The
// items register in declaration order; the timeline draws them as a list, each through the
// timeline's Template when one is given, else as a dot and the item's Content. Partial, so other
// parts' helpers may add members.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Layouts
{
    public enum TimelineOrientation
    {
        Vertical,
        Horizontal,
    }

    public enum TimelineAlignment
    {
        Before,
        After,
        Alternate,
        AlternateReverse,
        Left,
        Right,
    }

    /// <summary>One drawn item and its position, given to Template and to an item's Content.</summary>
    public class TimelineTemplateContext
    {
        public TimelineItem Item { get; set; }

        public int ItemIndex { get; set; }
    }

    public partial class SfTimeline : SfBaseComponent
    {
        private readonly List<TimelineItem> items = new List<TimelineItem>();

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public TimelineOrientation Orientation { get; set; }

        [Parameter]
        public TimelineAlignment Alignment { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public RenderFragment<TimelineTemplateContext> Template { get; set; }

        internal void AddItem(TimelineItem item)
        {
            if (!items.Contains(item))
            {
                items.Add(item);
                InvokeAsync(StateHasChanged);
            }
        }

        internal void RemoveItem(TimelineItem item)
        {
            if (items.Remove(item) && !IsDisposed)
            {
                InvokeAsync(StateHasChanged);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            if (!string.IsNullOrEmpty(ID))
            {
                builder.AddAttribute(1, "id", ID);
            }
            // Alignment only becomes a class name here and nothing moves the content to either
            // side, unlike Syncfusion's timeline, which places each item's content before, after
            // or alternating around the dot by this setting.
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-timeline", Orientation == TimelineOrientation.Vertical ? "e-vertical" : "e-horizontal", "e-align-" + Alignment.ToString().ToLowerInvariant(), CssClass));
            builder.OpenComponent<CascadingValue<SfTimeline>>(3);
            builder.AddAttribute(4, "Value", this);
            builder.AddAttribute(5, "IsFixed", true);
            builder.AddAttribute(6, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(7, "ol");
            builder.AddAttribute(8, "class", "e-timeline-list");
            builder.AddAttribute(9, "style", "list-style:none;margin:0;padding:0;display:flex;flex-direction:" + (Orientation == TimelineOrientation.Vertical ? "column;" : "row;"));
            for (int i = 0; i < items.Count; i++)
            {
                var context = new TimelineTemplateContext { Item = items[i], ItemIndex = i };
                builder.OpenElement(10, "li");
                builder.AddAttribute(11, "class", WidgetHelpers.Classes("e-timeline-item", items[i].CssClass));
                if (Template != null)
                {
                    builder.AddContent(12, Template(context));
                }
                else
                {
                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", WidgetHelpers.Classes("e-dot", items[i].DotCss));
                    builder.CloseElement();
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "e-content");
                    if (items[i].Content != null)
                    {
                        builder.AddContent(17, items[i].Content(context));
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>Holds the timeline's item tags; it draws nothing itself.</summary>
    public partial class TimelineItems : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    public partial class TimelineItem : ComponentBase, IDisposable
    {
        [CascadingParameter]
        internal SfTimeline Parent { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string DotCss { get; set; }

        [Parameter]
        public RenderFragment<TimelineTemplateContext> Content { get; set; }

        protected override void OnInitialized()
        {
            Parent?.AddItem(this);
        }

        public void Dispose()
        {
            Parent?.RemoveItem(this);
        }
    }
}
