// Stand-in: Syncfusion.Blazor.DropDowns drop-down list (replaces the vendor's SfDropDownList):
// SfDropDownList, DropDownListFieldSettings, DropDownListEvents, the change/popup/filter event args.
// Renders a button-like input that opens a list of the DataSource items (with ItemTemplate,
// HeaderTemplate and optional filtering); choosing an item sets Value and raises ValueChange.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>Raised after the selected value changed.</summary>
    public class ChangeEventArgs<TValue, TItem>
    {
        public TValue Value { get; set; }

        public TValue PreviousValue { get; set; }

        public TItem ItemData { get; set; }

        public TItem PreviousItemData { get; set; }

        public bool IsInteracted { get; set; }

        public object Event { get; set; }
    }

    public partial class PopupEventArgs
    {
        public bool Cancel { get; set; }

        public object Event { get; set; }
    }

    public class BeforeOpenEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ClosedEventArgs
    {
    }

    public class FilteringEventArgs
    {
        public bool Cancel { get; set; }

        public string Text { get; set; }

        public bool PreventDefaultAction { get; set; }

        public object BaseEventArgs { get; set; }
    }

    public class SelectEventArgs<T>
    {
        public bool Cancel { get; set; }

        public T ItemData { get; set; }

        public bool IsInteracted { get; set; }

        public object Event { get; set; }
    }

    /// <summary>The item members used for the shown text and the value.</summary>
    public partial class DropDownListFieldSettings : ComponentBase
    {
        [CascadingParameter]
        internal IDropDownFieldsOwner Parent { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string Value { get; set; }

        /// <summary>
        /// GroupBy, IconCss and Disabled are not passed to the drop-down, which takes only Text and
        /// Value. So this stub neither groups items nor shows item icons, unlike Syncfusion.
        /// </summary>
        [Parameter]
        public string GroupBy { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        [Parameter]
        public string Disabled { get; set; }

        protected override void OnParametersSet()
        {
            Parent?.UpdateFields(Text, Value);
        }
    }

    internal interface IDropDownFieldsOwner
    {
        void UpdateFields(string text, string value);
    }

    internal interface IDropDownEventsOwner<TValue, TItem>
    {
        void UpdateEvents(DropDownListEvents<TValue, TItem> events);
    }

    /// <summary>The drop-down list's events.</summary>
    public partial class DropDownListEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter]
        internal IDropDownEventsOwner<TValue, TItem> Parent { get; set; }

        [Parameter]
        public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        [Parameter]
        public EventCallback<PopupEventArgs> OnOpen { get; set; }

        [Parameter]
        public EventCallback<ClosedEventArgs> Closed { get; set; }

        [Parameter]
        public EventCallback<FilteringEventArgs> Filtering { get; set; }

        [Parameter]
        public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }

        protected override void OnParametersSet()
        {
            Parent?.UpdateEvents(this);
        }
    }

    public partial class SfDropDownList<TValue, TItem> : SfBaseComponent, IDropDownFieldsOwner, IDropDownEventsOwner<TValue, TItem>
    {
        private bool isOpen;
        private string filterText = string.Empty;
        private string textField;
        private string valueField;
        private DropDownListEvents<TValue, TItem> events;

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public Expression<Func<TValue>> ValueExpression { get; set; }

        [Parameter]
        public IEnumerable<TItem> DataSource { get; set; }

        /// <summary>
        /// Query is never read in this stub. Its where, sort, skip and take clauses therefore do
        /// not shape the listed items, unlike Syncfusion, which runs the query against the data
        /// source.
        /// </summary>
        [Parameter]
        public Query Query { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public bool Readonly { get; set; }

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public string PopupHeight { get; set; } = "300px";

        [Parameter]
        public string PopupWidth { get; set; } = "100%";

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public bool AllowFiltering { get; set; }

        [Parameter]
        public string FilterBarPlaceholder { get; set; }

        [Parameter]
        public RenderFragment HeaderTemplate { get; set; }

        [Parameter]
        public RenderFragment<TItem> ItemTemplate { get; set; }

        [Parameter]
        public RenderFragment<TItem> ValueTemplate { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        [CascadingParameter]
        private EditContext EditContext { get; set; }

        void IDropDownFieldsOwner.UpdateFields(string text, string value)
        {
            if (textField != text || valueField != value)
            {
                textField = text;
                valueField = value;
                ApplyIndex();
                InvokeAsync(StateHasChanged);
            }
        }

        void IDropDownEventsOwner<TValue, TItem>.UpdateEvents(DropDownListEvents<TValue, TItem> events)
        {
            this.events = events;
        }

        /// <summary>The item whose value equals Value, or default.</summary>
        public TItem GetDataByValue(TValue value)
        {
            return Items.FirstOrDefault(item => SfBaseUtils.Equals(ValueOf(item), value));
        }

        public Task ShowPopupAsync()
        {
            isOpen = Enabled && !Readonly;
            return InvokeAsync(StateHasChanged);
        }

        public Task HidePopupAsync()
        {
            isOpen = false;
            return InvokeAsync(StateHasChanged);
        }

        private IEnumerable<TItem> Items => DataSource ?? Enumerable.Empty<TItem>();

        private TValue ValueOf(TItem item)
        {
            object value = string.IsNullOrEmpty(valueField) ? item : DataUtil.GetObject(valueField, item);
            // Before the field settings have registered, an item that is not itself a value has none yet.
            if (value == null || (string.IsNullOrEmpty(valueField) && item is not TValue))
            {
                return default;
            }
            return (TValue)value.ChangeType(typeof(TValue));
        }

        private string TextOf(TItem item)
        {
            object text = string.IsNullOrEmpty(textField) ? (string.IsNullOrEmpty(valueField) ? item : DataUtil.GetObject(valueField, item)) : DataUtil.GetObject(textField, item);
            return Convert.ToString(text, CultureInfo.CurrentCulture);
        }

        private async Task Toggle()
        {
            if (!Enabled || Readonly)
            {
                return;
            }
            if (!isOpen && events != null)
            {
                var args = new PopupEventArgs();
                await SfBaseUtils.InvokeEvent(events.OnOpen, args).ConfigureAwait(true);
                if (args.Cancel)
                {
                    return;
                }
            }
            isOpen = !isOpen;
            filterText = string.Empty;
            if (!isOpen && events != null)
            {
                await SfBaseUtils.InvokeEvent(events.Closed, new ClosedEventArgs()).ConfigureAwait(true);
            }
        }

        private async Task Close()
        {
            isOpen = false;
            if (events != null)
            {
                await SfBaseUtils.InvokeEvent(events.Closed, new ClosedEventArgs()).ConfigureAwait(true);
            }
        }

        private async Task Choose(TItem item, MouseEventArgs mouse)
        {
            if (events != null)
            {
                var select = new SelectEventArgs<TItem> { ItemData = item, IsInteracted = true, Event = mouse };
                await SfBaseUtils.InvokeEvent(events.OnValueSelect, select).ConfigureAwait(true);
                if (select.Cancel)
                {
                    return;
                }
            }
            TValue previous = Value;
            TItem previousItem = GetDataByValue(previous);
            TValue next = ValueOf(item);
            await Close().ConfigureAwait(true);
            if (SfBaseUtils.Equals(previous, next))
            {
                return;
            }
            Value = next;
            await SfBaseUtils.UpdateProperty(next, previous, ValueChanged, EditContext, ValueExpression).ConfigureAwait(true);
            if (events != null)
            {
                await SfBaseUtils.InvokeEvent(events.ValueChange, new ChangeEventArgs<TValue, TItem>
                {
                    Value = next,
                    PreviousValue = previous,
                    ItemData = item,
                    PreviousItemData = previousItem,
                    IsInteracted = true,
                    Event = mouse,
                }).ConfigureAwait(true);
            }
        }

        private async Task Filter(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            filterText = args.Value?.ToString() ?? string.Empty;
            if (events != null)
            {
                // The Filtering handler is only told the typed text. Its Cancel and
                // PreventDefaultAction are never read, so the list below is always filtered
                // locally, unlike Syncfusion, where PreventDefaultAction stops the built-in
                // filtering.
                await SfBaseUtils.InvokeEvent(events.Filtering, new FilteringEventArgs { Text = filterText, BaseEventArgs = args }).ConfigureAwait(true);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<IDropDownFieldsOwner>>(0);
            builder.AddComponentParameter(1, "Value", (IDropDownFieldsOwner)this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenComponent<CascadingValue<IDropDownEventsOwner<TValue, TItem>>>(0);
                inner.AddComponentParameter(1, "Value", (IDropDownEventsOwner<TValue, TItem>)this);
                inner.AddComponentParameter(2, "IsFixed", true);
                inner.AddComponentParameter(3, "ChildContent", ChildContent);
                inner.CloseComponent();
            }));
            builder.CloseComponent();

            TItem selected = Value == null ? default : GetDataByValue(Value);
            bool hasSelection = Value != null && Items.Any(item => SfBaseUtils.Equals(ValueOf(item), Value));
            builder.OpenElement(4, "span");
            builder.AddMultipleAttributes(5, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(6, "id", ID);
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-control-wrapper e-ddl e-lib e-input-group", Enabled ? null : "e-disabled", isOpen ? "e-input-focus" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(8, "style", "position:relative;display:inline-flex;align-items:center;box-sizing:border-box;cursor:" + (Enabled ? "pointer" : "default") + ";width:" + (WidgetHelpers.Length(Width) ?? "100%"));
            builder.AddAttribute(9, "role", "combobox");
            builder.AddAttribute(10, "aria-expanded", isOpen ? "true" : "false");
            builder.AddAttribute(11, "aria-disabled", Enabled ? "false" : "true");
            // The wrapper can take focus, but no key is handled. Unlike Syncfusion, the list
            // cannot be opened or moved through by keyboard in this stub.
            builder.AddAttribute(12, "tabindex", Enabled ? "0" : "-1");
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "e-input e-ddl-value");
            builder.AddAttribute(15, "style", "flex:1 1 auto;min-width:0;overflow:hidden;text-overflow:ellipsis;white-space:nowrap;padding:2px 6px");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, Toggle));
            if (hasSelection && ValueTemplate != null)
            {
                builder.AddContent(17, ValueTemplate(selected));
            }
            else if (hasSelection)
            {
                builder.AddContent(18, TextOf(selected));
            }
            else
            {
                builder.OpenElement(19, "span");
                builder.AddAttribute(20, "class", "e-placeholder");
                builder.AddAttribute(21, "style", "opacity:.6");
                builder.AddContent(22, Placeholder);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "e-input-group-icon e-ddl-icon");
            builder.AddAttribute(25, "style", "padding:0 6px");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create(this, Toggle));
            builder.AddContent(27, "\u25BE");
            builder.CloseElement();
            if (isOpen)
            {
                // A transparent layer behind the popup closes it on an outside click.
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "e-ddl-backdrop");
                builder.AddAttribute(30, "style", "position:fixed;inset:0;z-index:1099;cursor:default");
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create(this, Close));
                builder.CloseElement();
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "e-ddl e-popup e-popup-open");
                builder.AddAttribute(34, "role", "listbox");
                builder.AddAttribute(35, "style", "position:absolute;top:100%;left:0;z-index:1100;background:#fff;border:1px solid #ccc;box-shadow:0 4px 12px rgba(0,0,0,.15);overflow:auto;cursor:default;width:" +
                    (WidgetHelpers.Length(PopupWidth) ?? "100%") + ";max-height:" + (WidgetHelpers.Length(PopupHeight) ?? "300px"));
                if (AllowFiltering)
                {
                    builder.OpenElement(36, "span");
                    builder.AddAttribute(37, "class", "e-filter-parent");
                    builder.OpenElement(38, "input");
                    builder.AddAttribute(39, "class", "e-input-filter e-input");
                    builder.AddAttribute(40, "style", "width:100%;box-sizing:border-box");
                    builder.AddAttribute(41, "placeholder", FilterBarPlaceholder);
                    builder.AddAttribute(42, "value", filterText);
                    builder.AddAttribute(43, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Filter));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (HeaderTemplate != null)
                {
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "e-ddl-header");
                    builder.AddContent(46, HeaderTemplate);
                    builder.CloseElement();
                }
                builder.OpenElement(47, "ul");
                builder.AddAttribute(48, "class", "e-list-parent e-ul");
                builder.AddAttribute(49, "style", "list-style:none;margin:0;padding:0");
                // An item is kept when its text contains the typed text anywhere, ignoring case.
                // There is no FilterType here, unlike Syncfusion's drop-down list, which matches
                // from the start of the text by default.
                foreach (TItem item in Items.Where(item => string.IsNullOrEmpty(filterText) || (TextOf(item) ?? string.Empty).Contains(filterText, StringComparison.OrdinalIgnoreCase)))
                {
                    bool active = hasSelection && SfBaseUtils.Equals(ValueOf(item), Value);
                    builder.OpenElement(50, "li");
                    builder.AddAttribute(51, "class", WidgetHelpers.Classes("e-list-item", active ? "e-active" : null));
                    builder.AddAttribute(52, "role", "option");
                    builder.AddAttribute(53, "aria-selected", active ? "true" : "false");
                    builder.AddAttribute(54, "style", "padding:4px 8px;cursor:pointer;" + (active ? "background:#e7f1ff" : string.Empty));
                    builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => Choose(item, args)));
                    if (ItemTemplate != null)
                    {
                        builder.AddContent(56, ItemTemplate(item));
                    }
                    else
                    {
                        builder.AddContent(57, TextOf(item));
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
