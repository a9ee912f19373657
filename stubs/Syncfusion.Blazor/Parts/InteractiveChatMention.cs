// Stand-in: Syncfusion.Blazor.DropDowns mention popup (replaces the vendor's SfMention), written
// from the members 003 (the inline assistant's command and response lists) calls: SfMention<T>,
// MentionFieldSettings and MentionValueSelectingEventArgs<T>. The owner opens and closes the list
// with ShowPopupAsync / HidePopupAsync; the list (id "<ID>_popup") shows each item's text and icon
// from the mapped fields, grouped when a group field is mapped, and a click on an enabled item
// raises ValueSelecting and closes the list. Partial, so other parts' helpers may add members.
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.DropDowns
{
    public class MentionValueSelectingEventArgs<T>
    {
        public T ItemData { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>The mention whose fields a MentionFieldSettings maps.</summary>
    internal interface IMentionFieldsOwner
    {
        void SetFields(MentionFieldSettings fields);
    }

    /// <summary>Names of the item properties the list shows.</summary>
    public partial class MentionFieldSettings : ComponentBase
    {
        [CascadingParameter]
        internal IMentionFieldsOwner Parent { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public string GroupBy { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        [Parameter]
        public string Disabled { get; set; }

        protected override void OnParametersSet()
        {
            Parent?.SetFields(this);
        }
    }

    public partial class SfMention<T> : SfBaseComponent, IMentionFieldsOwner
    {
        private MentionFieldSettings fields;

        private bool isOpen;

        [Parameter]
        public string ID { get; set; }

        /// <summary>Selector of the element the mention belongs to.</summary>
        [Parameter]
        public string Target { get; set; }

        [Parameter]
        public IEnumerable<T> DataSource { get; set; }

        /// <summary>The character that opens the list when typed; the owners here open it themselves.</summary>
        [Parameter]
        public char MentionChar { get; set; } = '@';

        [Parameter]
        public string PopupWidth { get; set; } = "auto";

        [Parameter]
        public string PopupHeight { get; set; } = "300px";

        [Parameter]
        public EventCallback<MentionValueSelectingEventArgs<T>> ValueSelecting { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        void IMentionFieldsOwner.SetFields(MentionFieldSettings settings)
        {
            fields = settings;
        }

        public Task ShowPopupAsync()
        {
            isOpen = true;
            return InvokeAsync(StateHasChanged);
        }

        public Task HidePopupAsync()
        {
            isOpen = false;
            return InvokeAsync(StateHasChanged);
        }

        private static string Read(object item, string field)
        {
            if (item == null || string.IsNullOrEmpty(field))
            {
                return null;
            }
            PropertyInfo property = item.GetType().GetProperty(field);
            return property?.GetValue(item)?.ToString();
        }

        private async Task SelectAsync(T item)
        {
            var args = new MentionValueSelectingEventArgs<T> { ItemData = item };
            await SfBaseUtils.InvokeEvent(ValueSelecting, args).ConfigureAwait(true);
            // Cancel on the event arguments is never read, so a ValueSelecting handler cannot stop
            // the selection as it can in Syncfusion's SfMention. Nothing is inserted into the
            // Target element either, whereas Syncfusion's component writes the chosen item's text
            // into it.
            isOpen = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<IMentionFieldsOwner>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "IsFixed", true);
            builder.AddAttribute(3, "ChildContent", ChildContent);
            builder.CloseComponent();
            if (!isOpen || DataSource == null)
            {
                return;
            }
            // The list is rendered in place, right after the field settings and with no
            // positioning of its own, whereas Syncfusion's SfMention shows its popup beside the
            // caret in the Target element.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", ID + "_popup");
            builder.AddAttribute(6, "class", "e-mention e-popup e-popup-open");
            builder.AddAttribute(7, "role", "listbox");
            builder.AddAttribute(8, "style", "background:#fff;border:1px solid #E4E4E7;border-radius:8px;overflow-y:auto;width:" + WidgetHelpers.Length(PopupWidth) + ";max-height:" + WidgetHelpers.Length(PopupHeight) + ";");
            builder.OpenElement(9, "ul");
            builder.AddAttribute(10, "class", "e-list-parent e-ul");
            builder.AddAttribute(11, "style", "list-style:none;margin:0;padding:4px 0;");
            string group = null;
            // Every item of DataSource is listed, while Syncfusion's SfMention filters the list by
            // the text typed after the mention character. A group heading is written only where
            // the group changes from the previous item, so items of one group that are not next to
            // each other get the heading again; Syncfusion's component gathers each group's items
            // under a single heading.
            foreach (T item in DataSource)
            {
                string itemGroup = Read(item, fields?.GroupBy);
                if (!string.IsNullOrEmpty(itemGroup) && itemGroup != group)
                {
                    group = itemGroup;
                    builder.OpenElement(12, "li");
                    builder.AddAttribute(13, "class", "e-list-group-item");
                    builder.AddAttribute(14, "style", "padding:4px 12px;font-weight:600;");
                    builder.AddContent(15, itemGroup);
                    builder.CloseElement();
                }
                bool disabled = string.Equals(Read(item, fields?.Disabled), bool.TrueString, StringComparison.OrdinalIgnoreCase);
                string icon = Read(item, fields?.IconCss);
                builder.OpenElement(16, "li");
                builder.AddAttribute(17, "class", WidgetHelpers.Classes("e-list-item", disabled ? "e-disabled" : null));
                builder.AddAttribute(18, "role", "option");
                builder.AddAttribute(19, "style", "padding:6px 12px;cursor:" + (disabled ? "default;opacity:0.5;" : "pointer;"));
                if (!disabled)
                {
                    T value = item;
                    builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(value)));
                }
                if (!string.IsNullOrEmpty(icon))
                {
                    builder.OpenElement(21, "span");
                    builder.AddAttribute(22, "class", WidgetHelpers.Classes("e-list-icon", icon));
                    builder.CloseElement();
                }
                builder.AddContent(23, Read(item, fields?.Text ?? "Text") ?? item?.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
