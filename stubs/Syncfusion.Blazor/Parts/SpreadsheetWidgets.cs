// Stand-in: the Syncfusion.Blazor widgets only the 001 spreadsheet uses (replaces the vendor's
// list view, date picker, combo box, auto-complete, context menu and event-argument classes).
// Each renders plain HTML from its parameters and raises its events.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Lists
{
    /// <summary>Raised when a list item is clicked.</summary>
    public class ClickEventArgs<T>
    {
        public T ItemData { get; set; }

        public string Text { get; set; }

        public int Index { get; set; }
    }

    /// <summary>Names the fields of the list items.</summary>
    public class ListViewFieldSettings<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfListView<TValue> Parent { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Text { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null)
            {
                Parent.FieldId = Id;
                Parent.FieldText = Text;
            }
        }
    }

    /// <summary>The item template of a list view.</summary>
    public class ListViewTemplates<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfListView<TValue> Parent { get; set; }

        [Parameter]
        public RenderFragment<TValue> Template { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null)
            {
                // The list rendered its items before the template registered: render them again.
                bool first = Parent.ItemTemplate == null && Template != null;
                Parent.ItemTemplate = Template;
                if (first)
                {
                    Parent.Refresh();
                }
            }
        }
    }

    /// <summary>The events of a list view.</summary>
    public class ListViewEvents<TValue> : ComponentBase
    {
        [CascadingParameter]
        internal SfListView<TValue> Parent { get; set; }

        [Parameter]
        public EventCallback<ClickEventArgs<TValue>> Clicked { get; set; }

        [Parameter]
        public EventCallback<object> Created { get; set; }

        protected override async Task OnInitializedAsync()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
            await Created.InvokeAsync(null);
        }
    }

    /// <summary>A list of the DataSource items; clicking one raises Clicked.</summary>
    public class SfListView<TValue> : SfBaseComponent
    {
        internal string FieldId { get; set; }

        internal string FieldText { get; set; } = "Text";

        internal RenderFragment<TValue> ItemTemplate { get; set; }

        internal ListViewEvents<TValue> Events { get; set; }

        [Parameter]
        public IEnumerable<TValue> DataSource { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal void Refresh() => InvokeAsync(StateHasChanged);

        private string TextOf(TValue item) => item?.GetType().GetProperty(FieldText ?? "Text")?.GetValue(item)?.ToString() ?? item?.ToString();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, HtmlAttributes);
            builder.AddAttribute(2, "id", ID);
            builder.AddAttribute(3, "class", WidgetHelpers.Classes("e-control e-listview e-lib", CssClass));
            builder.AddAttribute(4, "style", string.IsNullOrEmpty(Height) ? null : "height:" + Height + ";overflow:auto");
            builder.OpenComponent<CascadingValue<SfListView<TValue>>>(5);
            builder.AddComponentParameter(6, "Value", this);
            builder.AddComponentParameter(7, "IsFixed", true);
            builder.AddComponentParameter(8, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(9, "ul");
            builder.AddAttribute(10, "class", "e-list-parent e-ul");
            int index = 0;
            foreach (var item in DataSource ?? Enumerable.Empty<TValue>())
            {
                int itemIndex = index++;
                builder.OpenElement(11, "li");
                builder.AddAttribute(12, "class", "e-list-item");
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Events?.Clicked.InvokeAsync(new ClickEventArgs<TValue> { ItemData = item, Text = TextOf(item), Index = itemIndex }) ?? Task.CompletedTask));
                if (ItemTemplate != null)
                {
                    builder.AddContent(14, ItemTemplate(item));
                }
                else
                {
                    builder.AddContent(15, TextOf(item));
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Calendars
{
    /// <summary>The events of a date picker.</summary>
    public class DatePickerEvents<TValue> : ComponentBase
    {
        [Parameter]
        public EventCallback<object> Created { get; set; }

        protected override Task OnInitializedAsync() => Created.InvokeAsync(null);
    }

    /// <summary>A date input; choosing a date sets Value.</summary>
    public class SfDatePicker<TValue> : SfBaseComponent
    {
        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Format is never read; the native date input shows the date in the browser's locale
        /// format. Syncfusion's date picker instead displays and parses the typed text by this
        /// pattern.
        /// </summary>
        [Parameter]
        public string Format { get; set; }

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        private async Task OnChange(ChangeEventArgs args)
        {
            // An empty value fails TryParse, so clearing the field leaves Value as it was and
            // raises nothing in this stub. Syncfusion's date picker sets a cleared nullable value
            // to null and raises ValueChanged.
            if (DateTime.TryParse(args.Value?.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date))
            {
                Value = (TValue)(object)date;
                await ValueChanged.InvokeAsync(Value);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "e-input-group e-date-wrapper");
            builder.OpenElement(2, "input");
            builder.AddMultipleAttributes(3, HtmlAttributes);
            builder.AddAttribute(4, "type", "date");
            builder.AddAttribute(5, "id", ID);
            builder.AddAttribute(6, "class", "e-input e-datepicker");
            builder.AddAttribute(7, "disabled", !Enabled);
            builder.AddAttribute(8, "placeholder", Placeholder);
            builder.AddAttribute(9, "value", Value is DateTime date ? date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : null);
            builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            builder.CloseElement();
            builder.AddContent(11, ChildContent);
            builder.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>Text, value and icon of a drop-down item.</summary>
    public class FieldSettingsModel
    {
        public string Text { get; set; }

        public string Value { get; set; }

        public string IconCss { get; set; }
    }

    /// <summary>Names the value field of an auto-complete.</summary>
    public class AutoCompleteFieldSettings : ComponentBase
    {
        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public string Text { get; set; }
    }

    /// <summary>The events of an auto-complete.</summary>
    public class AutoCompleteEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter]
        internal SfAutoComplete<TValue, TItem> Parent { get; set; }

        [Parameter]
        public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
        }
    }

    /// <summary>The events of a combo box.</summary>
    public class ComboBoxEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter]
        internal SfComboBox<TValue, TItem> Parent { get; set; }

        [Parameter]
        public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        /// <summary>
        /// Filtering is never invoked by this stub, even when AllowFiltering is true. Syncfusion's
        /// combo box raises it as the user types into a filterable list.
        /// </summary>
        [Parameter]
        public EventCallback<FilteringEventArgs> Filtering { get; set; }

        protected override void OnInitialized()
        {
            if (Parent != null)
            {
                Parent.Events = this;
            }
        }
    }

    /// <summary>The templates of a combo box.</summary>
    public class ComboBoxTemplates<TItem> : ComponentBase
    {
        /// <summary>
        /// Neither template is ever rendered, because nothing links this class to its combo box.
        /// Syncfusion's combo box shows the footer template below its popup list and the no-records
        /// template when the list has no items.
        /// </summary>
        [Parameter]
        public RenderFragment FooterTemplate { get; set; }

        [Parameter]
        public RenderFragment NoRecordsTemplate { get; set; }
    }

    /// <summary>A text input with a list of suggestions (a datalist of the DataSource items).</summary>
    public class SfAutoComplete<TValue, TItem> : SfBaseComponent
    {
        private readonly string listId = "ac-" + Guid.NewGuid().ToString("N");

        internal AutoCompleteEvents<TValue, TItem> Events { get; set; }

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public IEnumerable<TItem> DataSource { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        private async Task OnChange(ChangeEventArgs args)
        {
            var previous = Value;
            Value = (TValue)(object)args.Value?.ToString();
            await ValueChanged.InvokeAsync(Value);
            if (Events != null)
            {
                await Events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem> { Value = Value, PreviousValue = previous, IsInteracted = true });
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "e-input-group e-ddl");
            builder.OpenComponent<CascadingValue<SfAutoComplete<TValue, TItem>>>(2);
            builder.AddComponentParameter(3, "Value", this);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(6, "input");
            builder.AddMultipleAttributes(7, HtmlAttributes);
            builder.AddAttribute(8, "id", ID);
            builder.AddAttribute(9, "class", "e-input e-autocomplete");
            builder.AddAttribute(10, "list", listId);
            builder.AddAttribute(11, "disabled", !Enabled);
            builder.AddAttribute(12, "placeholder", Placeholder);
            builder.AddAttribute(13, "value", Value?.ToString());
            builder.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            builder.CloseElement();
            builder.OpenElement(15, "datalist");
            builder.AddAttribute(16, "id", listId);
            foreach (var item in DataSource ?? Enumerable.Empty<TItem>())
            {
                builder.OpenElement(17, "option");
                // Each suggestion is the item's ToString(), so the fields named by
                // AutoCompleteFieldSettings are ignored in this stub. Syncfusion's auto-complete
                // shows and returns those fields of each item.
                builder.AddAttribute(18, "value", item?.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>A combo box: a text input with a list of the DataSource items.</summary>
    public class SfComboBox<TValue, TItem> : SfAutoCompleteBase<TValue, TItem>
    {
        internal ComboBoxEvents<TValue, TItem> Events { get; set; }

        /// <summary>
        /// AllowFiltering, CssClass, PopupWidth and Width are accepted but never read when
        /// rendering, so they change nothing here. Syncfusion's combo box applies them to its input
        /// and popup.
        /// </summary>
        [Parameter]
        public bool AllowFiltering { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string PopupWidth { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public System.Linq.Expressions.Expression<Func<TValue>> ValueExpression { get; set; }

        /// <summary>Renders the items again.</summary>
        public Task RefreshDataAsync()
        {
            StateHasChanged();
            return Task.CompletedTask;
        }

        protected override async Task OnValueChangedAsync(TValue previous)
        {
            if (Events != null)
            {
                await Events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem> { Value = Value, PreviousValue = previous, IsInteracted = true });
            }
        }

        protected override void RenderCascade(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfComboBox<TValue, TItem>>>(2);
            builder.AddComponentParameter(3, "Value", this);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    /// <summary>The input and datalist of a combo box.</summary>
    public abstract class SfAutoCompleteBase<TValue, TItem> : SfBaseComponent
    {
        private readonly string listId = "cb-" + Guid.NewGuid().ToString("N");

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public IEnumerable<TItem> DataSource { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        protected abstract Task OnValueChangedAsync(TValue previous);

        protected abstract void RenderCascade(RenderTreeBuilder builder);

        private async Task OnChange(ChangeEventArgs args)
        {
            var previous = Value;
            string text = args.Value?.ToString();
            Value = typeof(TValue) == typeof(string) ? (TValue)(object)text : (TValue)Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue), System.Globalization.CultureInfo.InvariantCulture);
            await ValueChanged.InvokeAsync(Value);
            await OnValueChangedAsync(previous);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "e-input-group e-ddl");
            RenderCascade(builder);
            builder.OpenElement(6, "input");
            builder.AddMultipleAttributes(7, HtmlAttributes);
            builder.AddAttribute(8, "class", "e-input e-combobox");
            builder.AddAttribute(9, "list", listId);
            builder.AddAttribute(10, "value", Value?.ToString());
            builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            builder.CloseElement();
            builder.OpenElement(12, "datalist");
            builder.AddAttribute(13, "id", listId);
            foreach (var item in DataSource ?? Enumerable.Empty<TItem>())
            {
                builder.OpenElement(14, "option");
                // Each option is the item's ToString() rather than a named text or value field, as
                // Syncfusion's combo box would use.
                builder.AddAttribute(15, "value", item?.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Navigations
{
    /// <summary>
    /// A vertical menu shown at a position on OpenAsync and hidden on CloseAsync or an item choice.
    /// A right click in the Target element opens it at the pointer (OnOpen first, cancellable) and a
    /// press outside it closes it (OnClose), through wwwroot/scripts/contextmenu.js.
    /// </summary>
    public class SfContextMenu<TValue> : SfMenu<TValue>
    {
        private bool open;
        private double left;
        private double top;

        /// <summary>The selector of the element whose right click opens the menu.</summary>
        [Parameter]
        public string Target { get; set; }

        /// <summary>
        /// EnableScrolling is never read, so a long menu grows past the viewport here. Syncfusion's
        /// context menu adds scroll arrows when it is set.
        /// </summary>
        [Parameter]
        public bool EnableScrolling { get; set; }

        public Task OpenAsync(double? left = null, double? top = null)
        {
            this.left = left ?? 0;
            this.top = top ?? 0;
            open = true;
            StateHasChanged();
            return Task.CompletedTask;
        }

        public Task CloseAsync()
        {
            open = false;
            StateHasChanged();
            return Task.CompletedTask;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            Orientation = Orientation.Vertical;
        }

        internal override Task OnAfterScriptRendered()
        {
            return string.IsNullOrEmpty(Target) ? Task.CompletedTask : InvokeMethod("sfBlazor.ContextMenu.register", Target, DotnetObjectReference);
        }

        /// <summary>A right click in the target: OnOpen may cancel or move the menu, then it opens there.</summary>
        [Microsoft.JSInterop.JSInvokable]
        public async Task OpenFromBrowserAsync(double x, double y)
        {
            var opening = new BeforeOpenCloseMenuEventArgs<TValue> { Items = Items, Left = x, Top = y };
            await SfBaseUtils.InvokeEvent(Events?.OnOpen ?? default, opening).ConfigureAwait(true);
            if (!opening.Cancel)
            {
                await OpenAsync(opening.Left ?? x, opening.Top ?? y).ConfigureAwait(true);
            }
        }

        /// <summary>A press outside the open menu, or an item choice: OnClose may keep it open.</summary>
        [Microsoft.JSInterop.JSInvokable]
        public async Task CloseFromBrowserAsync()
        {
            if (!open)
            {
                return;
            }
            var closing = new BeforeOpenCloseMenuEventArgs<TValue> { Items = Items };
            await SfBaseUtils.InvokeEvent(Events?.OnClose ?? default, closing).ConfigureAwait(true);
            if (!closing.Cancel)
            {
                await CloseAsync().ConfigureAwait(true);
            }
        }

        internal override Task OnItemSelectedAsync() => CloseFromBrowserAsync();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-contextmenu-wrapper");
            builder.AddAttribute(2, "style", open ? FormattableString.Invariant($"position:fixed;left:{left}px;top:{top}px;z-index:1000;background:#fff;border:1px solid #ccc;box-shadow:0 2px 6px rgba(0,0,0,.2)") : "display:none");
            builder.AddContent(3, base.BuildRenderTree);
            builder.CloseElement();
        }
    }

    /// <summary>Raised when a tab is dragged.</summary>
    public class DragEventArgs
    {
        public bool Cancel { get; set; }

        public TabItem DraggedItem { get; set; }

        public int Index { get; set; }
    }

    /// <summary>Raised when a tree node expands or collapses.</summary>
    public class NodeExpandEventArgs
    {
        public bool Cancel { get; set; }

        public NodeData NodeData { get; set; }

        public bool IsInteracted { get; set; }
    }

    /// <summary>Raised when a tree node is clicked.</summary>
    public class NodeClickEventArgs
    {
        public NodeData NodeData { get; set; }
    }

    /// <summary>Raised when a tree node is checked.</summary>
    public class NodeCheckEventArgs
    {
        public bool Cancel { get; set; }

        public bool IsInteracted { get; set; }

        public List<NodeData> Data { get; set; }
    }
}

namespace Syncfusion.Blazor.Inputs
{
    /// <summary>Raised on each keystroke of a text box.</summary>
    public class InputEventArgs
    {
        public string Value { get; set; }

        public string PreviousValue { get; set; }
    }

    /// <summary>Raised when a text box loses focus.</summary>
    public class FocusOutEventArgs
    {
        public string Value { get; set; }
    }

    /// <summary>Raised after a text box value changed.</summary>
    public class ChangedEventArgs
    {
        public string Value { get; set; }

        public string PreviousValue { get; set; }

        public bool IsInteracted { get; set; }
    }

    /// <summary>Raised when a colour picker switches between picker and palette.</summary>
    public class ModeSwitchEventArgs
    {
        public ColorPickerMode Mode { get; set; }
    }

    /// <summary>Mask kinds of a masked text box.</summary>
    public enum TextBoxMaskType
    {
        None,
        Default,
    }
}

namespace Syncfusion.Blazor.Popups
{
    /// <summary>Raised before a dialog closes.</summary>
    public class BeforeCloseEventArgs
    {
        public bool Cancel { get; set; }

        public bool IsInteracted { get; set; }

        public string ClosedBy { get; set; }
    }

    /// <summary>The position of a dialog.</summary>
    public class DialogPosition
    {
        public string X { get; set; }

        public string Y { get; set; }
    }
}
