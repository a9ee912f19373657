// Stand-in: Syncfusion.Blazor.Navigations tree view (replaces the vendor's SfTreeView):
// SfTreeView, TreeViewFieldsSettings, TreeViewEvents, TreeViewTemplates, NodeSelectEventArgs and
// NodeData. Renders a flat, self-referencing DataSource (Id/ParentID) as a nested list with
// expand/collapse arrows; clicking a node selects it and raises NodeSelected.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Navigations
{
    /// <summary>The selected node's data.</summary>
    public class NodeData
    {
        public string Id { get; set; }

        public string ParentID { get; set; }

        public string Text { get; set; }

        public bool Expanded { get; set; }

        public bool HasChildren { get; set; }

        public string IsChecked { get; set; }
    }

    public class NodeSelectEventArgs
    {
        public string Action { get; set; }

        public bool IsInteracted { get; set; }

        public NodeData NodeData { get; set; }

        public bool Cancel { get; set; }
    }

    public partial class TreeViewFieldsSettings<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfTreeView<TValue> Parent { get; set; }

        [Parameter]
        public IEnumerable<TValue> DataSource { get; set; }

        [Parameter]
        public string Id { get; set; } = "id";

        [Parameter]
        public string ParentID { get; set; } = "pid";

        [Parameter]
        public string Text { get; set; } = "text";

        [Parameter]
        public string HasChildren { get; set; } = "hasChildren";

        [Parameter]
        public string Expanded { get; set; } = "expanded";

        [Parameter]
        public string Selected { get; set; } = "selected";

        /// <summary>
        /// Child is never read in this stub, so only flat data linked through ParentID is nested;
        /// Syncfusion's tree view also builds the tree from nested child collections named by this
        /// field.
        /// </summary>
        [Parameter]
        public string Child { get; set; }

        protected override void OnParametersSet()
        {
            Parent?.UpdateFields(this);
        }
    }

    public partial class TreeViewEvents<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfTreeView<TValue> Parent { get; set; }

        [Parameter]
        public EventCallback<NodeSelectEventArgs> NodeSelected { get; set; }

        [Parameter]
        public EventCallback<NodeSelectEventArgs> NodeSelecting { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
        }
    }

    public partial class TreeViewTemplates<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfTreeView<TValue> Parent { get; set; }

        [Parameter]
        public RenderFragment<TValue> NodeTemplate { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null && Parent.NodeTemplate != NodeTemplate)
            {
                bool first = Parent.NodeTemplate == null;
                Parent.NodeTemplate = NodeTemplate;
                if (first)
                {
                    Parent.Refresh();
                }
            }
        }
    }

    public partial class SfTreeView<TValue> : SfBaseComponent
    {
        private readonly Dictionary<string, bool> expanded = new Dictionary<string, bool>();
        private readonly HashSet<string> selected = new HashSet<string>();
        private TreeViewFieldsSettings<TValue> fields;
        private IEnumerable<TValue> boundData;

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool AllowMultiSelection { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal TreeViewEvents<TValue> Events { get; set; }

        internal RenderFragment<TValue> NodeTemplate { get; set; }

        /// <summary>Ids of the selected nodes.</summary>
        public string[] SelectedNodes => selected.ToArray();

        internal void Refresh() => InvokeAsync(StateHasChanged);

        internal void UpdateFields(TreeViewFieldsSettings<TValue> settings)
        {
            bool changed = fields == null || !ReferenceEquals(boundData, settings.DataSource);
            fields = settings;
            if (changed)
            {
                boundData = settings.DataSource;
                expanded.Clear();
                selected.Clear();
                foreach (TValue item in boundData ?? Enumerable.Empty<TValue>())
                {
                    string id = IdOf(item);
                    if (id == null)
                    {
                        continue;
                    }
                    if (Flag(item, fields.Expanded))
                    {
                        expanded[id] = true;
                    }
                    if (Flag(item, fields.Selected))
                    {
                        selected.Add(id);
                    }
                }
                Refresh();
            }
        }

        private static bool Flag(TValue item, string field)
        {
            return !string.IsNullOrEmpty(field) && DataUtil.GetObject(field, item) is bool value && value;
        }

        private string IdOf(TValue item) => Convert.ToString(DataUtil.GetObject(fields?.Id ?? "id", item), CultureInfo.InvariantCulture);

        private string ParentOf(TValue item) => Convert.ToString(DataUtil.GetObject(fields?.ParentID ?? "pid", item), CultureInfo.InvariantCulture);

        private string TextOf(TValue item) => Convert.ToString(DataUtil.GetObject(fields?.Text ?? "text", item), CultureInfo.CurrentCulture);

        private List<TValue> ChildrenOf(string parentId)
        {
            var all = boundData ?? Enumerable.Empty<TValue>();
            var ids = new HashSet<string>(all.Select(IdOf).Where(id => id != null));
            return all.Where(item =>
            {
                string parent = ParentOf(item);
                return parentId == null ? string.IsNullOrEmpty(parent) || !ids.Contains(parent) : parent == parentId;
            }).ToList();
        }

        private async Task Select(TValue item, MouseEventArgs mouse)
        {
            string id = IdOf(item);
            var args = new NodeSelectEventArgs
            {
                Action = "select",
                IsInteracted = true,
                NodeData = new NodeData { Id = id, ParentID = ParentOf(item), Text = TextOf(item), Expanded = expanded.ContainsKey(id), HasChildren = ChildrenOf(id).Count > 0 },
            };
            if (Events != null)
            {
                await SfBaseUtils.InvokeEvent(Events.NodeSelecting, args).ConfigureAwait(true);
                if (args.Cancel)
                {
                    return;
                }
            }
            if (!AllowMultiSelection || !(mouse?.CtrlKey ?? false))
            {
                selected.Clear();
            }
            selected.Add(id);
            if (Events != null)
            {
                await SfBaseUtils.InvokeEvent(Events.NodeSelected, args).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Opening or closing a node raises no event here, unlike Syncfusion, whose tree view fires
        /// NodeExpanding, NodeExpanded, NodeCollapsing and NodeCollapsed around it.
        /// </summary>
        private void Toggle(string id)
        {
            if (!expanded.Remove(id))
            {
                expanded[id] = true;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfTreeView<TValue>>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(4, "div");
            builder.AddMultipleAttributes(5, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(6, "id", ID);
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-control e-treeview e-lib", CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(8, "role", "tree");
            if (fields != null)
            {
                RenderLevel(builder, null, 1);
            }
            builder.CloseElement();
        }

        private void RenderLevel(RenderTreeBuilder builder, string parentId, int level)
        {
            List<TValue> nodes = ChildrenOf(parentId);
            if (nodes.Count == 0)
            {
                return;
            }
            builder.OpenRegion(level);
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", level == 1 ? "e-list-parent e-ul" : "e-list-parent e-ul e-sub-list");
            builder.AddAttribute(2, "style", "list-style:none;margin:0;padding-left:" + (level == 1 ? "0" : "18px"));
            foreach (TValue node in nodes)
            {
                string id = IdOf(node);
                bool hasChildren = ChildrenOf(id).Count > 0 || Flag(node, fields.HasChildren);
                bool open = hasChildren && expanded.ContainsKey(id);
                bool isSelected = selected.Contains(id);
                // Items take no focus and no keys are handled in this stub, while Syncfusion's
                // tree view supports keyboard navigation between and into nodes.
                builder.OpenElement(3, "li");
                builder.SetKey(id);
                builder.AddAttribute(4, "class", WidgetHelpers.Classes("e-list-item", "e-level-" + level, isSelected ? "e-active" : null, open ? "e-node-expanded" : null));
                builder.AddAttribute(5, "role", "treeitem");
                builder.AddAttribute(6, "aria-selected", isSelected ? "true" : "false");
                builder.AddAttribute(7, "aria-expanded", hasChildren ? (open ? "true" : "false") : null);
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "e-text-content");
                builder.AddAttribute(10, "style", "display:flex;align-items:center;gap:4px;padding:2px 4px;cursor:pointer;" + (isSelected ? "background:#e7f1ff" : string.Empty));
                builder.OpenElement(11, "span");
                builder.AddAttribute(12, "class", hasChildren ? (open ? "e-icons e-icon-collapsible" : "e-icons e-icon-expandable") : "e-icons");
                builder.AddAttribute(13, "style", "display:inline-block;width:14px;text-align:center");
                if (hasChildren)
                {
                    builder.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => Toggle(id)));
                    builder.AddEventStopPropagationAttribute(15, "onclick", true);
                    builder.AddContent(16, open ? "\u25BE" : "\u25B8");
                }
                builder.CloseElement();
                builder.OpenElement(17, "span");
                builder.AddAttribute(18, "class", "e-list-text");
                // A click on the text only selects, and a node opens only through its arrow; by
                // default Syncfusion's tree view also expands a node on double-click.
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => Select(node, args)));
                if (NodeTemplate != null)
                {
                    builder.AddContent(20, NodeTemplate(node));
                }
                else
                {
                    builder.AddContent(21, TextOf(node));
                }
                builder.CloseElement();
                builder.CloseElement();
                if (open)
                {
                    RenderLevel(builder, id, level + 1);
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
namespace Syncfusion.Blazor.Navigations.Internal
{
    /// <summary>Marker of the Navigations.Internal namespace (imported by other parts).</summary>
    public static class NavigationsInternalNamespaceMarker
    {
    }
}
