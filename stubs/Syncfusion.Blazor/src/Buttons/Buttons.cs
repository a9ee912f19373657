// Stand-in: Syncfusion.Blazor.Buttons (replaces the vendor's buttons): SfButton, SfSwitch,
// SfRadioButton, SfCheckBox, SfFab, SfSpeedDial with its items, and their enums and event args.
// Each renders a plain HTML control and raises its events.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Buttons
{
    public enum IconPosition
    {
        Left,
        Right,
        Top,
        Bottom,
    }

    /// <summary>Switch change: the new checked state.</summary>
    public class ChangeEventArgs<TChecked>
    {
        public TChecked Checked { get; set; }

        public EventArgs Event { get; set; }
    }

    /// <summary>Radio button change: the new value.</summary>
    public class ChangeArgs<TChecked>
    {
        public TChecked Value { get; set; }

        public EventArgs Event { get; set; }
    }

    public partial class SfButton : SfBaseComponent
    {
        private ElementReference element;

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        [Parameter]
        public IconPosition IconPosition { get; set; }

        [Parameter]
        public bool IsPrimary { get; set; }

        [Parameter]
        public bool IsToggle { get; set; }

        [Parameter]
        public bool EnableRtl { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        public async Task FocusAsync()
        {
            try
            {
                await element.FocusAsync().ConfigureAwait(true);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is Microsoft.JSInterop.JSException)
            {
            }
        }

        public Task ClickAsync() => HandleClick(new MouseEventArgs());

        private async Task HandleClick(MouseEventArgs args)
        {
            if (Disabled)
            {
                return;
            }
            await SfBaseUtils.InvokeEvent(OnClick, args).ConfigureAwait(true);
            await WidgetHelpers.InvokeAttributeHandler(HtmlAttributes, "onclick", args).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool vertical = IconPosition == IconPosition.Top || IconPosition == IconPosition.Bottom;
            bool iconFirst = IconPosition == IconPosition.Left || IconPosition == IconPosition.Top;
            bool hasText = !string.IsNullOrEmpty(Content) || ChildContent != null;
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddMultipleAttributes(2, WidgetHelpers.Without(HtmlAttributes, "onclick", "class", "type"));
            builder.AddAttribute(3, "class", WidgetHelpers.Classes("e-control e-btn e-lib", IsPrimary ? "e-primary" : null,
                vertical ? "e-top-icon-btn" : null, !hasText && !string.IsNullOrEmpty(IconCss) ? "e-icon-btn" : null,
                EnableRtl ? "e-rtl" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(4, "disabled", Disabled);
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
            builder.AddElementReferenceCapture(6, reference => element = reference);
            if (iconFirst)
            {
                RenderIcon(builder, 7);
            }
            builder.AddContent(8, Content);
            builder.AddContent(9, ChildContent);
            if (!iconFirst)
            {
                RenderIcon(builder, 10);
            }
            builder.CloseElement();
        }

        private void RenderIcon(RenderTreeBuilder builder, int sequence)
        {
            if (string.IsNullOrEmpty(IconCss))
            {
                return;
            }
            builder.OpenElement(sequence, "span");
            builder.AddAttribute(sequence + 100, "class", WidgetHelpers.Classes("e-btn-icon", IconCss, "e-icon-" + IconPosition.ToString().ToLowerInvariant()));
            builder.AddAttribute(sequence + 101, "style", IconPosition == IconPosition.Left ? "margin-right:4px" : IconPosition == IconPosition.Right ? "margin-left:4px" : "display:block");
            builder.CloseElement();
        }
    }

    /// <summary>An on/off switch bound to a bool (or bool?) value.</summary>
    public partial class SfSwitch<TChecked> : SfBaseComponent
    {
        [Parameter]
        public TChecked Checked { get; set; }

        [Parameter]
        public EventCallback<TChecked> CheckedChanged { get; set; }

        [Parameter]
        public Expression<Func<TChecked>> CheckedExpression { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public string OnLabel { get; set; }

        [Parameter]
        public string OffLabel { get; set; }

        [Parameter]
        public EventCallback<ChangeEventArgs<TChecked>> ValueChange { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        private bool IsOn => Checked is bool value && value;

        private async Task Toggle(MouseEventArgs args)
        {
            if (Disabled)
            {
                return;
            }
            TChecked next = (TChecked)(object)!IsOn;
            Checked = next;
            await SfBaseUtils.InvokeEvent(CheckedChanged, next).ConfigureAwait(true);
            await SfBaseUtils.InvokeEvent(ValueChange, new ChangeEventArgs<TChecked> { Checked = next, Event = args }).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool on = IsOn;
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-switch-wrapper", Disabled ? "e-switch-disabled" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "e-switch-track");
            builder.AddAttribute(5, "role", "switch");
            builder.AddAttribute(6, "tabindex", Disabled ? "-1" : "0");
            builder.AddAttribute(7, "aria-checked", on ? "true" : "false");
            builder.AddAttribute(8, "aria-disabled", Disabled ? "true" : "false");
            builder.AddAttribute(9, "style", "display:inline-flex;align-items:center;cursor:" + (Disabled ? "default" : "pointer"));
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", WidgetHelpers.Classes("e-switch-inner", on ? "e-switch-active" : null));
            // The switch is drawn with inline styles, fixed colours and pixel sizes in this stub,
            // unlike Syncfusion's switch, whose look comes from the theme stylesheet.
            builder.AddAttribute(13, "style", "position:relative;display:inline-block;width:36px;height:20px;border-radius:10px;transition:background .2s;background:" + (on ? "#0d6efd" : "#adb5bd") + (Disabled ? ";opacity:.5" : string.Empty));
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", WidgetHelpers.Classes("e-switch-handle", on ? "e-switch-active" : null));
            builder.AddAttribute(16, "style", "position:absolute;top:2px;width:16px;height:16px;border-radius:50%;background:#fff;transition:left .2s;left:" + (on ? "18px" : "2px"));
            builder.CloseElement();
            builder.CloseElement();
            if (!string.IsNullOrEmpty(on ? OnLabel : OffLabel))
            {
                builder.OpenElement(17, "span");
                builder.AddAttribute(18, "class", on ? "e-switch-on" : "e-switch-off");
                builder.AddContent(19, on ? OnLabel : OffLabel);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>A radio button: checked when Checked equals its Value; choosing it sets Checked to Value.</summary>
    public partial class SfRadioButton<TChecked> : SfBaseComponent
    {
        private readonly string inputId = SfBaseUtils.GenerateID("radio");

        [Parameter]
        public TChecked Checked { get; set; }

        [Parameter]
        public EventCallback<TChecked> CheckedChanged { get; set; }

        [Parameter]
        public Expression<Func<TChecked>> CheckedExpression { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public EventCallback<ChangeArgs<TChecked>> ValueChange { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        private bool IsChecked => Checked != null && string.Equals(Convert.ToString(Checked, System.Globalization.CultureInfo.InvariantCulture), Value, StringComparison.Ordinal);

        private async Task Choose(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            if (Disabled)
            {
                return;
            }
            TChecked next = (TChecked)Value.ChangeType(typeof(TChecked));
            Checked = next;
            await SfBaseUtils.InvokeEvent(CheckedChanged, next).ConfigureAwait(true);
            await SfBaseUtils.InvokeEvent(ValueChange, new ChangeArgs<TChecked> { Value = next, Event = args }).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-radio-wrapper", Disabled ? "e-radio-disabled" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(3, "style", "display:inline-flex;align-items:center;gap:4px");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "radio");
            builder.AddAttribute(6, "id", inputId);
            builder.AddAttribute(7, "class", "e-control e-radio e-lib");
            builder.AddAttribute(8, "name", Name);
            builder.AddAttribute(9, "value", Value);
            builder.AddAttribute(10, "checked", IsChecked);
            builder.AddAttribute(11, "disabled", Disabled);
            builder.AddAttribute(12, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Choose));
            builder.CloseElement();
            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(13, "label");
                builder.AddAttribute(14, "for", inputId);
                builder.OpenElement(15, "span");
                builder.AddAttribute(16, "class", "e-label");
                builder.AddContent(17, Label);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>A check box bound to a bool value.</summary>
    public partial class SfCheckBox<TChecked> : SfBaseComponent
    {
        private readonly string inputId = SfBaseUtils.GenerateID("checkbox");

        [Parameter]
        public TChecked Checked { get; set; }

        [Parameter]
        public EventCallback<TChecked> CheckedChanged { get; set; }

        [Parameter]
        public Expression<Func<TChecked>> CheckedExpression { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public EventCallback<ChangeEventArgs<TChecked>> ValueChange { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        private async Task Change(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            TChecked next = (TChecked)(object)(args.Value is bool value && value);
            Checked = next;
            await SfBaseUtils.InvokeEvent(CheckedChanged, next).ConfigureAwait(true);
            await SfBaseUtils.InvokeEvent(ValueChange, new ChangeEventArgs<TChecked> { Checked = next, Event = args }).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-checkbox-wrapper", CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "checkbox");
            builder.AddAttribute(5, "id", inputId);
            builder.AddAttribute(6, "checked", Checked is bool on && on);
            builder.AddAttribute(7, "disabled", Disabled);
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Change));
            builder.CloseElement();
            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(9, "label");
                builder.AddAttribute(10, "for", inputId);
                builder.AddContent(11, Label);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    public enum FabPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    /// <summary>A floating action button placed in a corner of its target (or the page).</summary>
    public partial class SfFab : SfButton
    {
        [Parameter]
        public FabPosition Position { get; set; } = FabPosition.BottomRight;

        [Parameter]
        public string Target { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
            {
                return;
            }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-fab-wrapper", "e-fab-" + Position.ToString().ToLowerInvariant()));
            builder.AddAttribute(2, "style", FabPlacement.Style(Position, string.IsNullOrEmpty(Target)));
            base.BuildRenderTree(builder);
            builder.CloseElement();
        }
    }

    internal static class FabPlacement
    {
        internal static string Style(FabPosition position, bool fixedToPage)
        {
            string name = position.ToString();
            string vertical = name.StartsWith("Top", StringComparison.Ordinal) ? "top:16px;" : name.StartsWith("Bottom", StringComparison.Ordinal) ? "bottom:16px;" : "top:50%;";
            string horizontal = name.EndsWith("Left", StringComparison.Ordinal) ? "left:16px;" : name.EndsWith("Right", StringComparison.Ordinal) ? "right:16px;" : "left:50%;";
            return (fixedToPage ? "position:fixed;" : "position:absolute;") + vertical + horizontal + "z-index:1000;";
        }
    }

    public enum LinearDirection
    {
        Up,
        Down,
        Left,
        Right,
        Auto,
    }

    /// <summary>How the speed dial opens: on click or on mouse hover.</summary>
    public enum SpeedDialMode
    {
        Click,
        Hover,
    }

    public class SpeedDialItemEventArgs
    {
        public SpeedDialItem Item { get; set; }

        public MouseEventArgs Event { get; set; }
    }

    /// <summary>A button that opens a list of action items.</summary>
    public partial class SfSpeedDial : SfBaseComponent
    {
        private bool isOpen;

        internal List<SpeedDialItem> Items { get; } = new List<SpeedDialItem>();

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string OpenIconCss { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public LinearDirection Direction { get; set; } = LinearDirection.Auto;

        [Parameter]
        public SpeedDialMode Mode { get; set; } = SpeedDialMode.Click;

        [Parameter]
        public FabPosition Position { get; set; } = FabPosition.BottomRight;

        [Parameter]
        public string Target { get; set; }

        [Parameter]
        public EventCallback<SpeedDialItemEventArgs> ItemClicked { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal void Refresh() => InvokeAsync(StateHasChanged);

        /// <summary>
        /// Opening here only sets a flag and re-renders, with no popup or animation, unlike
        /// Syncfusion's speed dial, which animates its items as it opens and closes.
        /// </summary>
        public Task ShowAsync()
        {
            isOpen = true;
            StateHasChanged();
            return Task.CompletedTask;
        }

        public Task HideAsync()
        {
            isOpen = false;
            StateHasChanged();
            return Task.CompletedTask;
        }

        private void Toggle()
        {
            if (!Disabled)
            {
                isOpen = !isOpen;
            }
        }

        private async Task ItemClick(SpeedDialItem item, MouseEventArgs args)
        {
            isOpen = false;
            await SfBaseUtils.InvokeEvent(ItemClicked, new SpeedDialItemEventArgs { Item = item, Event = args }).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool column = Direction == LinearDirection.Up || Direction == LinearDirection.Down || Direction == LinearDirection.Auto;
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-speeddial-wrapper", isOpen ? "e-speeddial-open" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(3, "style", "position:relative;display:inline-block");
            if (Mode == SpeedDialMode.Hover)
            {
                builder.AddAttribute(4, "onmouseenter", EventCallback.Factory.Create(this, () => isOpen = true));
                builder.AddAttribute(5, "onmouseleave", EventCallback.Factory.Create(this, () => isOpen = false));
            }
            builder.OpenComponent<CascadingValue<SfSpeedDial>>(6);
            builder.AddComponentParameter(7, "Value", this);
            builder.AddComponentParameter(8, "IsFixed", true);
            builder.AddComponentParameter(9, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", "e-control e-btn e-lib e-fab e-speeddial");
            builder.AddAttribute(13, "aria-expanded", isOpen ? "true" : "false");
            builder.AddAttribute(14, "disabled", Disabled);
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create(this, Toggle));
            if (isOpen && !string.IsNullOrEmpty(OpenIconCss))
            {
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", WidgetHelpers.Classes("e-btn-icon", OpenIconCss));
                builder.CloseElement();
            }
            builder.AddContent(18, Content);
            builder.CloseElement();
            if (isOpen)
            {
                string placement = Direction switch
                {
                    LinearDirection.Up => "bottom:100%;right:0;",
                    LinearDirection.Left => "right:100%;top:0;",
                    LinearDirection.Right => "left:100%;top:0;",
                    _ => "top:100%;right:0;",
                };
                builder.OpenElement(19, "ul");
                builder.AddAttribute(20, "class", WidgetHelpers.Classes("e-speeddial-ul", column ? "e-speeddial-vertical" : "e-speeddial-horizontal"));
                builder.AddAttribute(21, "role", "menu");
                builder.AddAttribute(22, "style", "position:absolute;" + placement + "list-style:none;margin:0;padding:4px;display:flex;gap:4px;z-index:1001;flex-direction:" + (column ? "column" : "row"));
                foreach (SpeedDialItem item in Items.ToList())
                {
                    builder.OpenElement(23, "li");
                    builder.SetKey(item);
                    builder.AddAttribute(24, "class", WidgetHelpers.Classes("e-speeddial-li", item.CssClass));
                    builder.AddAttribute(25, "role", "menuitem");
                    builder.OpenElement(26, "button");
                    builder.AddAttribute(27, "type", "button");
                    builder.AddAttribute(28, "id", item.ID);
                    builder.AddAttribute(29, "class", "e-btn e-speeddial-li-btn");
                    builder.AddAttribute(30, "title", item.Title);
                    builder.AddAttribute(31, "aria-label", item.Title ?? item.Text);
                    builder.AddAttribute(32, "disabled", item.Disabled);
                    builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => ItemClick(item, args)));
                    if (!string.IsNullOrEmpty(item.IconCss))
                    {
                        builder.OpenElement(34, "span");
                        builder.AddAttribute(35, "class", WidgetHelpers.Classes("e-speeddial-li-icon", item.IconCss));
                        builder.CloseElement();
                    }
                    if (!string.IsNullOrEmpty(item.Text))
                    {
                        builder.OpenElement(36, "span");
                        builder.AddAttribute(37, "class", "e-speeddial-li-text");
                        builder.AddContent(38, item.Text);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>Holds the speed dial's item tags.</summary>
    public partial class SpeedDialItems : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    /// <summary>One action of a speed dial.</summary>
    public partial class SpeedDialItem : ComponentBase, IDisposable
    {
        [CascadingParameter]
        internal SfSpeedDial Parent { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        protected override void OnInitialized()
        {
            Parent?.Items.Add(this);
        }

        protected override void OnParametersSet()
        {
            Parent?.Refresh();
        }

        public void Dispose()
        {
            if (Parent != null && Parent.Items.Remove(this))
            {
                Parent.Refresh();
            }
        }
    }
}
