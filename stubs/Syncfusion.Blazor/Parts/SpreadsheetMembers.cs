// Stand-in: members of the Syncfusion.Blazor widgets that only the 001 spreadsheet uses (replaces
// the vendor's dialog events, icon, tab header and tab methods, tree-view check methods, menu item
// visibility, popup offsets, text-box input type and chart data-label and minor-gridline settings).
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Popups
{
    /// <summary>The events of a dialog, raised when its visibility changes; OnClose also before a close by the close icon or Escape, which its Cancel stops.</summary>
    public class DialogEvents : ComponentBase
    {
        private bool? lastVisible;
        private bool closeRaised;

        [CascadingParameter]
        internal SfDialog Parent { get; set; }

        [Parameter]
        public EventCallback<object> Created { get; set; }

        [Parameter]
        public EventCallback<object> OnOpen { get; set; }

        [Parameter]
        public EventCallback<OpenEventArgs> Opened { get; set; }

        [Parameter]
        public EventCallback<BeforeCloseEventArgs> OnClose { get; set; }

        [Parameter]
        public EventCallback<CloseEventArgs> Closed { get; set; }

        protected override Task OnInitializedAsync()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
            return Created.InvokeAsync(null);
        }

        /// <summary>Raises OnClose for a close by the user; true when the handler cancelled it.</summary>
        internal async Task<bool> CloseCancelledAsync(string closedBy)
        {
            var args = new BeforeCloseEventArgs { IsInteracted = true, ClosedBy = closedBy };
            await OnClose.InvokeAsync(args);
            closeRaised = !args.Cancel;
            return args.Cancel;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            bool visible = Parent?.Visible ?? false;
            // A dialog rendered open (first render) counts as opened too.
            if ((lastVisible ?? false) != visible)
            {
                if (visible)
                {
                    await OnOpen.InvokeAsync(null);
                    await Opened.InvokeAsync(new OpenEventArgs());
                }
                else
                {
                    if (!closeRaised)
                    {
                        await OnClose.InvokeAsync(new BeforeCloseEventArgs { IsInteracted = true });
                    }
                    closeRaised = false;
                    await Closed.InvokeAsync(new CloseEventArgs { IsInteracted = true });
                }
            }
            lastVisible = visible;
        }
    }

    /// <summary>The position of a dialog inside its target ("center", "top" or a pixel offset).</summary>
    public class DialogPositionData : ComponentBase
    {
        [Parameter]
        public string X { get; set; }

        [Parameter]
        public string Y { get; set; }
    }
}

namespace Syncfusion.Blazor.Buttons
{
    public enum IconName { Warning, Info, Error, Success, Close }

    public enum IconSize { Small, Medium, Large }

    /// <summary>A font icon.</summary>
    public class SfIcon : ComponentBase
    {
        [Parameter]
        public IconName Name { get; set; }

        [Parameter]
        public IconSize Size { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "e-icons e-" + Name.ToString().ToLowerInvariant() + " e-" + Size.ToString().ToLowerInvariant());
            builder.AddAttribute(2, "aria-hidden", "true");
            builder.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>The input type of a text box.</summary>
    public enum InputType { Text, Password, Email, Number, Tel, Url }
}

namespace Syncfusion.Blazor.Data
{
    /// <summary>Sequence helpers.</summary>
    public static class EnumerableExtensions
    {
        /// <summary>The position of item in source, or -1.</summary>
        public static int IndexOf<T>(IEnumerable<T> source, T item)
        {
            int index = 0;
            foreach (var element in source)
            {
                if (EqualityComparer<T>.Default.Equals(element, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}

namespace Syncfusion.Blazor.DropDowns
{
    public partial class SfDropDownList<TValue, TItem>
    {
        /// <summary>The position of the selected item in the DataSource.</summary>
        [Parameter]
        public int? Index { get; set; }

        private int? appliedIndex;

        /// <summary>A new Index selects the item at that position (once the field settings are known).</summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            ApplyIndex();
        }

        private void ApplyIndex()
        {
            TItem item = Index is int index && index >= 0 ? Items.ElementAtOrDefault(index) : default;
            if (Index != appliedIndex && item != null && (!string.IsNullOrEmpty(valueField) || item is TValue))
            {
                appliedIndex = Index;
                Value = ValueOf(item);
            }
        }
    }

    /// <summary>The templates of a drop-down list.</summary>
    public class DropDownListTemplates<TItem> : ComponentBase
    {
        [CascadingParameter]
        internal IDropDownFieldsOwner Owner { get; set; }

        [Parameter]
        public RenderFragment<TItem> ItemTemplate { get; set; }
    }

    /// <summary>The popup of a drop-down, positioned by offsets.</summary>
    public class PopupModel
    {
        public int OffsetX { get; set; }

        public int OffsetY { get; set; }
    }

    public partial class PopupEventArgs
    {
        public PopupModel Popup { get; set; } = new PopupModel();
    }
}

namespace Syncfusion.Blazor.Navigations
{
    /// <summary>The header of a tab.</summary>
    public class TabHeader : ComponentBase
    {
        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, Text);
    }

    public partial class TabItem
    {
        [Parameter]
        public TabHeader Header { get; set; }

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public int TabIndex { get; set; }
    }

    public partial class SfTab
    {
        /// <summary>The owner renders its tab items from its own model; adding asks for a render.</summary>
        public Task AddTab(List<TabItem> items, int index) => RefreshAsync();

        /// <summary>The owner renders its tab items from its own model; removing asks for a render.</summary>
        public Task RemoveTab(int index) => RefreshAsync();

        public Task RefreshAsync() => InvokeAsync(StateHasChanged);
    }

    public partial class MenuItem
    {
        public bool Hidden { get; set; }
    }

    public partial class SfTreeView<TValue>
    {
        private bool renderPrevented;

        [Parameter]
        public bool AutoCheck { get; set; } = true;

        [Parameter]
        public bool ShowCheckBox { get; set; }

        [Parameter]
        public string[] CheckedNodes { get; set; }

        [Parameter]
        public EventCallback<string[]> CheckedNodesChanged { get; set; }

        /// <summary>The bound items, or the one whose Id is given.</summary>
        public List<TValue> GetTreeData(string nodeId = null)
        {
            var items = (boundData ?? Enumerable.Empty<TValue>()).ToList();
            return nodeId == null ? items : items.Where(i => string.Equals(NodeIdOf(i), nodeId, StringComparison.Ordinal)).ToList();
        }

        public Task CheckAllAsync(string[] nodeIds = null) => SetCheckedAsync(nodeIds, true);

        public Task UncheckAllAsync(string[] nodeIds = null) => SetCheckedAsync(nodeIds, false);

        private static string NodeIdOf(TValue item) => item?.GetType().GetProperty("Id")?.GetValue(item)?.ToString();

        /// <summary>Whether the next render is skipped.</summary>
        public void PreventRender(bool preventRender = true) => renderPrevented = preventRender;

        private async Task SetCheckedAsync(string[] nodeIds, bool isChecked)
        {
            foreach (var item in GetTreeData())
            {
                if (nodeIds == null || nodeIds.Contains(NodeIdOf(item)))
                {
                    item?.GetType().GetProperty("IsChecked")?.SetValue(item, isChecked);
                }
            }
            CheckedNodes = GetTreeData().Where(i => i?.GetType().GetProperty("IsChecked")?.GetValue(i) is true).Select(IdOf).ToArray();
            await CheckedNodesChanged.InvokeAsync(CheckedNodes);
            Refresh();
        }
    }

    public partial class BeforeOpenCloseMenuEventArgs<T>
    {
        public ElementReference Element { get; set; }

        public string Name { get; set; }

        public double ScrollHeight { get; set; }

        public double? Top { get; set; }

        public double? Left { get; set; }
    }

    public partial class SelectingEventArgs
    {
        /// <summary>The index of the tab being selected (the same as SelectedIndex).</summary>
        public int SelectingIndex { get => SelectedIndex; set => SelectedIndex = value; }
    }

    public partial class SelectEventArgs
    {
        public bool PreventFocus { get; set; }
    }
}

namespace Syncfusion.Blazor.Charts
{
    /// <summary>Minor grid lines of an axis, drawn at its MinorTicksPerInterval between the major ticks.</summary>
    public class ChartAxisMinorGridLines : ChartAxisPart
    {
        [Parameter]
        public double Width { get; set; }

        [Parameter]
        public string Color { get; set; }

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.MinorGridLines = this;
            }
        }
    }

    /// <summary>Data labels of a series' markers: each point's value as text.</summary>
    public class ChartDataLabel : ChartSettingsBase
    {
        [CascadingParameter]
        internal ChartMarker Marker { get; set; }

        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public LabelPosition Position { get; set; }

        internal override void Register()
        {
            if (Marker != null)
            {
                Marker.DataLabel = this;
            }
        }
    }

    /// <summary>The axis an axis label belongs to.</summary>
    public class ChartAxisInfo
    {
        public string Name { get; set; }
    }

    public partial class AxisLabelRenderEventArgs
    {
        public ChartAxisInfo Axis { get; set; } = new ChartAxisInfo();
    }
}

namespace Syncfusion.Blazor.Charts
{
    public partial class ChartEvents
    {
        [Parameter]
        public Action<TooltipRenderEventArgs> TooltipRender { get; set; }
    }

    public partial class ChartLegendSettings
    {
        [Parameter]
        public LegendPosition Position { get; set; }
    }

    public partial class ChartPrimaryXAxis
    {
        [Parameter]
        public IntervalType IntervalType { get; set; }

        [Parameter]
        public double MinorTicksPerInterval { get; set; }
    }

    public partial class ChartPrimaryYAxis
    {
        [Parameter]
        public double MinorTicksPerInterval { get; set; }
    }
}

namespace Syncfusion.Blazor.DropDowns
{
    public partial class DropDownListEvents<TValue, TItem>
    {
        [Parameter]
        public EventCallback<PopupEventArgs> Opened { get; set; }
    }
}

namespace Syncfusion.Blazor.Navigations
{
    public partial class TabAnimationSettings
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
    }

    public partial class TabEvents
    {
        [Parameter]
        public EventCallback<DragEventArgs> Dragged { get; set; }
    }

    public partial class TabItem
    {
        private RenderFragment childContent;

        /// <summary>The header (a TabHeader) when no HeaderTemplate is given.</summary>
        [Parameter]
        public RenderFragment ChildContent
        {
            get => childContent;
            set
            {
                childContent = value;
                HeaderTemplate ??= value;
            }
        }
    }

    public partial class TreeViewEvents<TValue>
    {
        [Parameter]
        public EventCallback<NodeCheckEventArgs> NodeChecking { get; set; }

        [Parameter]
        public EventCallback<NodeClickEventArgs> NodeClicked { get; set; }

        [Parameter]
        public EventCallback<NodeExpandEventArgs> NodeCollapsing { get; set; }

        [Parameter]
        public EventCallback<NodeExpandEventArgs> NodeExpanding { get; set; }
    }

    public partial class TreeViewFieldsSettings<TValue>
    {
        [Parameter]
        public string IsChecked { get; set; }
    }
}
