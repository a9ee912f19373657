// Stand-in: Syncfusion.Blazor.Inputs (replaces the vendor's inputs): SfNumericTextBox,
// SfTextBox, SfColorPicker with ColorPickerEventArgs, FloatLabelType and the input base SfInputBase
// (with IInputBase) that other widgets build on. Each renders a plain HTML input bound to its value;
// the colour picker shows a palette of tiles in Palette mode, the browser's colour input in Picker
// mode, and a button that switches between them when ModeSwitcher is set.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Spinner;

namespace Syncfusion.Blazor.Inputs
{
    public enum FloatLabelType
    {
        Never,
        Always,
        Auto,
    }

    /// <summary>Implemented by components that host an SfInputBase.</summary>
    public partial interface IInputBase
    {
    }

    /// <summary>
    /// A text input in an input-group container, with optional clear button, icon buttons and a
    /// spinner. Its owner reads InputTextValue and the element references, and sets the shown text
    /// through SetValue.
    /// </summary>
    public partial class SfInputBase : ComponentBase
    {
        private bool focused;

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public bool Readonly { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public bool EnableRtl { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public bool ShowClearButton { get; set; }

        [Parameter]
        public FloatLabelType FloatLabelType { get; set; }

        /// <summary>Icon classes of buttons shown after the input (for example a drop-down arrow).</summary>
        [Parameter]
        public List<string> Buttons { get; set; }

        /// <summary>Attributes of the input element (ARIA, autocomplete...).</summary>
        [Parameter]
        public Dictionary<string, object> InputAttributes { get; set; }

        /// <summary>Attributes of the container element.</summary>
        [Parameter]
        public Dictionary<string, object> ContainerAttributes { get; set; }

        [Parameter]
        public EventCallback<Microsoft.AspNetCore.Components.ChangeEventArgs> OnInput { get; set; }

        [Parameter]
        public EventCallback<Microsoft.AspNetCore.Components.ChangeEventArgs> OnChange { get; set; }

        [Parameter]
        public EventCallback<FocusEventArgs> OnFocus { get; set; }

        [Parameter]
        public EventCallback<FocusEventArgs> OnBlur { get; set; }

        [Parameter]
        public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnContainerClick { get; set; }

        /// <summary>Raised when one of the Buttons is clicked, with that button's icon class.</summary>
        [Parameter]
        public EventCallback<string> OnButtonClick { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnClearClick { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>The text currently in the input.</summary>
        public string InputTextValue { get; set; }

        /// <summary>Classes of the root element.</summary>
        public string RootClass { get; set; } = "e-control e-lib";

        /// <summary>Classes of the input-group container.</summary>
        public string ContainerClass { get; set; } = "e-input-group e-control-wrapper";

        public ElementReference ContainerElement { get; set; }

        public ElementReference InputElement { get; set; }

        public SfSpinner SpinnerObj { get; set; }

        private string lastValue;

        protected override void OnParametersSet()
        {
            if (Value != lastValue)
            {
                lastValue = Value;
                InputTextValue = Value;
            }
        }

        /// <summary>Shows <paramref name="value"/> in the input.</summary>
        public Task SetValue(string value, FloatLabelType floatLabelType, bool showClearButton = false)
        {
            InputTextValue = value;
            FloatLabelType = floatLabelType;
            ShowClearButton = showClearButton;
            return InvokeAsync(StateHasChanged);
        }

        public async Task FocusAsync()
        {
            try
            {
                await InputElement.FocusAsync().ConfigureAwait(true);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is Microsoft.JSInterop.JSException)
            {
            }
        }

        private async Task Input(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            InputTextValue = args.Value?.ToString();
            await SfBaseUtils.InvokeEvent(OnInput, args).ConfigureAwait(true);
        }

        private async Task Change(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            InputTextValue = args.Value?.ToString();
            await SfBaseUtils.InvokeEvent(OnChange, args).ConfigureAwait(true);
        }

        private async Task Focus(FocusEventArgs args)
        {
            focused = true;
            await SfBaseUtils.InvokeEvent(OnFocus, args).ConfigureAwait(true);
        }

        private async Task Blur(FocusEventArgs args)
        {
            focused = false;
            await SfBaseUtils.InvokeEvent(OnBlur, args).ConfigureAwait(true);
        }

        private async Task Clear(MouseEventArgs args)
        {
            InputTextValue = string.Empty;
            await SfBaseUtils.InvokeEvent(OnClearClick, args).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, ContainerAttributes ?? new Dictionary<string, object>());
            builder.AddAttribute(2, "class", WidgetHelpers.Classes(ContainerClass, RootClass, focused ? "e-input-focus" : null, Enabled ? null : "e-disabled", EnableRtl ? "e-rtl" : null, CssClass));
            builder.AddAttribute(3, "style", "position:relative;display:inline-flex;align-items:center;box-sizing:border-box;width:" + (WidgetHelpers.Length(Width) ?? "100%"));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SfBaseUtils.InvokeEvent(OnContainerClick, args)));
            builder.AddElementReferenceCapture(5, reference => ContainerElement = reference);
            builder.OpenElement(6, "input");
            builder.AddMultipleAttributes(7, InputAttributes ?? new Dictionary<string, object>());
            builder.AddAttribute(8, "id", ID);
            builder.AddAttribute(9, "class", "e-input");
            builder.AddAttribute(10, "style", "flex:1 1 auto;min-width:0");
            builder.AddAttribute(11, "value", InputTextValue);
            builder.AddAttribute(12, "placeholder", FloatLabelType == FloatLabelType.Never ? Placeholder : null);
            builder.AddAttribute(13, "readonly", Readonly);
            builder.AddAttribute(14, "disabled", !Enabled);
            builder.AddAttribute(15, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Input));
            builder.AddAttribute(16, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Change));
            builder.AddAttribute(17, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, Focus));
            builder.AddAttribute(18, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, Blur));
            builder.AddAttribute(19, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, args => SfBaseUtils.InvokeEvent(OnKeyDown, args)));
            builder.AddElementReferenceCapture(20, reference => InputElement = reference);
            builder.CloseElement();
            if (FloatLabelType != FloatLabelType.Never && !string.IsNullOrEmpty(Placeholder))
            {
                builder.OpenElement(21, "label");
                builder.AddAttribute(22, "class", WidgetHelpers.Classes("e-float-text", string.IsNullOrEmpty(InputTextValue) && FloatLabelType == FloatLabelType.Auto && !focused ? "e-label-bottom" : "e-label-top"));
                builder.AddContent(23, Placeholder);
                builder.CloseElement();
            }
            if (ShowClearButton && !string.IsNullOrEmpty(InputTextValue) && Enabled && !Readonly)
            {
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, "class", "e-clear-icon");
                builder.AddAttribute(26, "role", "button");
                builder.AddAttribute(27, "aria-label", "close");
                builder.AddAttribute(28, "style", "cursor:pointer;padding:0 6px");
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
                builder.AddContent(30, "\u00D7");
                builder.CloseElement();
            }
            foreach (string button in Buttons ?? new List<string>())
            {
                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", WidgetHelpers.Classes("e-input-group-icon", button));
                builder.AddAttribute(33, "style", "cursor:pointer;padding:0 6px");
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SfBaseUtils.InvokeEvent(OnButtonClick, button)));
                if (button != null && (button.Contains("ddl-icon", StringComparison.Ordinal) || button.Contains("down", StringComparison.Ordinal)))
                {
                    builder.AddContent(35, "\u25BE");
                }
                builder.CloseElement();
            }
            builder.OpenComponent<SfSpinner>(36);
            builder.AddComponentReferenceCapture(37, spinner => SpinnerObj = (SfSpinner)spinner);
            builder.CloseComponent();
            builder.AddContent(38, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>A text box bound to a string value.</summary>
    public partial class SfTextBox : SfBaseComponent
    {
        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public Expression<Func<string>> ValueExpression { get; set; }

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public bool Readonly { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public bool ShowClearButton { get; set; }

        [Parameter]
        public FloatLabelType FloatLabelType { get; set; }

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public InputType Type { get; set; }

        [Parameter]
        public bool EnableRtl { get; set; }

        /// <summary>Raised on each keystroke.</summary>
        [Parameter]
        public EventCallback<InputEventArgs> Input { get; set; }

        [Parameter]
        public EventCallback<Microsoft.AspNetCore.Components.ChangeEventArgs> OnInput { get; set; }

        /// <summary>Raised when the input loses focus.</summary>
        [Parameter]
        public EventCallback<FocusOutEventArgs> Blur { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        [CascadingParameter]
        private EditContext EditContext { get; set; }

        private string typed;

        private async Task Changed(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            string previous = Value;
            Value = args.Value?.ToString();
            await SfBaseUtils.UpdateProperty(Value, previous, ValueChanged, EditContext, ValueExpression).ConfigureAwait(true);
        }

        private async Task Typed(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            string previous = typed ?? Value;
            typed = args.Value?.ToString();
            await SfBaseUtils.InvokeEvent(OnInput, args).ConfigureAwait(true);
            await SfBaseUtils.InvokeEvent(Input, new InputEventArgs { Value = typed, PreviousValue = previous }).ConfigureAwait(true);
        }

        private Task Left(FocusEventArgs args) => SfBaseUtils.InvokeEvent(Blur, new FocusOutEventArgs { Value = typed ?? Value });

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfInputBase>(0);
            builder.AddComponentParameter(1, nameof(SfInputBase.Value), Value);
            builder.AddComponentParameter(2, nameof(SfInputBase.Placeholder), Placeholder);
            builder.AddComponentParameter(3, nameof(SfInputBase.CssClass), CssClass);
            builder.AddComponentParameter(4, nameof(SfInputBase.Enabled), Enabled);
            builder.AddComponentParameter(5, nameof(SfInputBase.Readonly), Readonly);
            builder.AddComponentParameter(6, nameof(SfInputBase.Width), Width);
            builder.AddComponentParameter(7, nameof(SfInputBase.ShowClearButton), ShowClearButton);
            builder.AddComponentParameter(8, nameof(SfInputBase.FloatLabelType), FloatLabelType);
            builder.AddComponentParameter(9, nameof(SfInputBase.InputAttributes), new Dictionary<string, object>(HtmlAttributes ?? new Dictionary<string, object>()) { ["type"] = Type.ToString().ToLowerInvariant() });
            builder.AddComponentParameter(10, nameof(SfInputBase.OnChange), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Changed));
            builder.AddComponentParameter(11, nameof(SfInputBase.OnClearClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => Changed(new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = string.Empty })));
            builder.AddComponentParameter(12, nameof(SfInputBase.ID), ID);
            builder.AddComponentParameter(13, nameof(SfInputBase.EnableRtl), EnableRtl);
            builder.AddComponentParameter(14, nameof(SfInputBase.OnInput), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Typed));
            builder.AddComponentParameter(15, nameof(SfInputBase.OnBlur), EventCallback.Factory.Create<FocusEventArgs>(this, Left));
            builder.CloseComponent();
        }
    }

    /// <summary>A numeric input; shows the value in Format (a .NET numeric format such as "0.## Degrees") when not edited.</summary>
    public partial class SfNumericTextBox<TValue> : SfBaseComponent
    {
        private bool editing;

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public Expression<Func<TValue>> ValueExpression { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public int? Decimals { get; set; }

        [Parameter]
        public string Format { get; set; }

        [Parameter]
        public bool Readonly { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public bool ShowSpinButton { get; set; } = true;

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public TValue Min { get; set; }

        [Parameter]
        public TValue Max { get; set; }

        [Parameter]
        public TValue Step { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        [CascadingParameter]
        private EditContext EditContext { get; set; }

        private string Text
        {
            get
            {
                if (Value == null)
                {
                    return string.Empty;
                }
                if (Value is IFormattable formattable)
                {
                    if (!editing && !string.IsNullOrEmpty(Format))
                    {
                        try
                        {
                            return formattable.ToString(Format, CultureInfo.CurrentCulture);
                        }
                        catch (FormatException)
                        {
                        }
                    }
                    double number = Convert.ToDouble(Value, CultureInfo.InvariantCulture);
                    return Decimals.HasValue ? Math.Round(number, Decimals.Value).ToString(CultureInfo.CurrentCulture) : formattable.ToString(null, CultureInfo.CurrentCulture);
                }
                return Value.ToString();
            }
        }

        private async Task Changed(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            editing = false;
            string text = args.Value?.ToString();
            TValue previous = Value;
            if (string.IsNullOrWhiteSpace(text))
            {
                Value = default;
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number) || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                if (Decimals.HasValue)
                {
                    number = Math.Round(number, Decimals.Value);
                }
                Value = Clamp((TValue)((object)number).ChangeType(typeof(TValue)));
            }
            await SfBaseUtils.UpdateProperty(Value, previous, ValueChanged, EditContext, ValueExpression).ConfigureAwait(true);
        }

        private TValue Clamp(TValue value)
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // A Min or Max equal to the type's default, such as 0, counts as unset here. So Min =
            // 0 does not stop negative numbers, unlike Syncfusion's numeric text box, where a Min
            // of 0 is a real lower bound.
            if (Min != null && !EqualityComparer<TValue>.Default.Equals(Min, default) && number < Convert.ToDouble(Min, CultureInfo.InvariantCulture))
            {
                return Min;
            }
            if (Max != null && !EqualityComparer<TValue>.Default.Equals(Max, default) && number > Convert.ToDouble(Max, CultureInfo.InvariantCulture))
            {
                return Max;
            }
            return value;
        }

        private async Task Spin(int direction)
        {
            double step = Step == null || EqualityComparer<TValue>.Default.Equals(Step, default) ? 1 : Convert.ToDouble(Step, CultureInfo.InvariantCulture);
            double current = Value == null ? 0 : Convert.ToDouble(Value, CultureInfo.InvariantCulture);
            await Changed(new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = (current + (direction * step)).ToString(CultureInfo.InvariantCulture) }).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-control-wrapper e-numeric e-input-group", Enabled ? null : "e-disabled", CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(3, "style", "display:inline-flex;align-items:center;width:" + (WidgetHelpers.Length(Width) ?? "100%"));
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "class", "e-control e-numerictextbox e-lib e-input");
            builder.AddAttribute(6, "type", "text");
            builder.AddAttribute(7, "inputmode", "decimal");
            builder.AddAttribute(8, "style", "flex:1 1 auto;min-width:0");
            builder.AddAttribute(9, "value", Text);
            builder.AddAttribute(10, "placeholder", Placeholder);
            builder.AddAttribute(11, "readonly", Readonly);
            builder.AddAttribute(12, "disabled", !Enabled);
            builder.AddAttribute(13, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, () => editing = !Readonly));
            builder.AddAttribute(14, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, () => editing = false));
            builder.AddAttribute(15, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Changed));
            builder.CloseElement();
            if (ShowSpinButton && !Readonly && Enabled)
            {
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "e-input-group-icon e-spin-down");
                builder.AddAttribute(18, "role", "button");
                builder.AddAttribute(19, "style", "cursor:pointer;padding:0 4px");
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Spin(-1)));
                builder.AddContent(21, "\u2212");
                builder.CloseElement();
                builder.OpenElement(22, "span");
                builder.AddAttribute(23, "class", "e-input-group-icon e-spin-up");
                builder.AddAttribute(24, "role", "button");
                builder.AddAttribute(25, "style", "cursor:pointer;padding:0 4px");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Spin(1)));
                builder.AddContent(27, "+");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    public enum ColorPickerMode
    {
        Picker,
        Palette,
    }

    /// <summary>A colour in the forms the colour picker reports.</summary>
    public class ColorPickerValue
    {
        public string Hex { get; set; }

        public string Rgba { get; set; }
    }

    public class ColorPickerEventArgs
    {
        public ColorPickerValue CurrentValue { get; set; }

        public ColorPickerValue PreviousValue { get; set; }

        public string Name { get; set; }
    }

    /// <summary>Base of palette tile event args (used by other parts as a base class).</summary>
    public class PaletteTileEventArgs
    {
        public string Value { get; set; }

        public string[] CssClass { get; set; }

        public string Name { get; set; }
    }

    /// <summary>Base of open/close event args (used by other parts as a base class).</summary>
    public class BeforeOpenCloseEventArgs
    {
        public bool Cancel { get; set; }

        public object Event { get; set; }

        public string Name { get; set; }
    }

    /// <summary>Base of open event args (used by other parts as a base class).</summary>
    public class OpenEventArgs
    {
        public bool Cancel { get; set; }

        public string Name { get; set; }
    }

    /// <summary>A colour input; ValueChange reports the chosen colour as hex ("#rrggbb").</summary>
    public partial class SfColorPicker : SfBaseComponent
    {
        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<ColorPickerEventArgs> ValueChange { get; set; }

        [Parameter]
        public bool Inline { get; set; }

        [Parameter]
        public ColorPickerMode Mode { get; set; }

        [Parameter]
        public bool ModeSwitcher { get; set; } = true;

        /// <summary>
        /// ShowButtons is ignored in this stub, and every palette click or colour input change is
        /// committed at once. Syncfusion's picker with ShowButtons on shows Apply and Cancel
        /// buttons, and the value only changes on Apply.
        /// </summary>
        [Parameter]
        public bool ShowButtons { get; set; } = true;

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        /// <summary>Raised after the mode was switched (Palette or Picker).</summary>
        [Parameter]
        public EventCallback<ModeSwitchEventArgs> ModeSwitched { get; set; }

        /// <summary>Raised when a colour was chosen and the picker is done (it closes).</summary>
        [Parameter]
        public EventCallback<BeforeOpenCloseEventArgs> OnClose { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        /// <summary>The tiles of the palette.</summary>
        private static readonly string[] PaletteColors =
        {
            "#000000", "#ffffff", "#e7e6e6", "#44546a", "#4472c4", "#ed7d31", "#a5a5a5", "#ffc000", "#5b9bd5", "#70ad47",
            "#c00000", "#ff0000", "#ffc000", "#ffff00", "#92d050", "#00b050", "#00b0f0", "#0070c0", "#002060", "#7030a0",
        };

        /// <summary>The mode shown; starts at Mode and changes with the mode switcher.</summary>
        private ColorPickerMode? shownMode;

        private async Task SwitchModeAsync()
        {
            shownMode = (shownMode ?? Mode) == ColorPickerMode.Palette ? ColorPickerMode.Picker : ColorPickerMode.Palette;
            await SfBaseUtils.InvokeEvent(ModeSwitched, new ModeSwitchEventArgs { Mode = shownMode.Value }).ConfigureAwait(true);
        }

        /// <summary>"#rgb", "#rrggbb" or "#rrggbbaa" (also with "!important" or spaces) as "#rrggbb".</summary>
        internal static string ToInputColor(string value)
        {
            string text = (value ?? string.Empty).Replace("!important", string.Empty, StringComparison.OrdinalIgnoreCase).Trim();
            if (text.StartsWith('#'))
            {
                if (text.Length == 4)
                {
                    return ("#" + text[1] + text[1] + text[2] + text[2] + text[3] + text[3]).ToLowerInvariant();
                }
                if (text.Length >= 7)
                {
                    return text.Substring(0, 7).ToLowerInvariant();
                }
            }
            try
            {
                var color = Syncfusion.Drawing.ColorTranslator.FromHtml(text);
                return color.IsEmpty ? "#000000" : Syncfusion.Drawing.ColorTranslator.ToHtml(color).ToLowerInvariant();
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
            {
                return "#000000";
            }
        }

        private static ColorPickerValue ToValue(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return new ColorPickerValue();
            }
            string color = ToInputColor(hex);
            int r = Convert.ToInt32(color.Substring(1, 2), 16);
            int g = Convert.ToInt32(color.Substring(3, 2), 16);
            int b = Convert.ToInt32(color.Substring(5, 2), 16);
            // Rgba always ends in an alpha of 1 and Hex has six digits, so any opacity in the
            // value is dropped. Syncfusion's picker carries opacity in its value when opacity is
            // enabled.
            return new ColorPickerValue { Hex = color, Rgba = $"rgba({r},{g},{b},1)" };
        }

        private Task Changed(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            return ChooseAsync(args.Value?.ToString());
        }

        private async Task ChooseAsync(string chosen)
        {
            string previous = Value;
            ColorPickerValue current = ToValue(chosen);
            Value = current.Hex;
            await SfBaseUtils.InvokeEvent(ValueChanged, Value).ConfigureAwait(true);
            await SfBaseUtils.InvokeEvent(ValueChange, new ColorPickerEventArgs { CurrentValue = current, PreviousValue = ToValue(previous), Name = "ValueChange" }).ConfigureAwait(true);
            // OnClose is raised after every choice, even when Inline is set. Syncfusion's inline
            // picker has no popup, so it does not close.
            await SfBaseUtils.InvokeEvent(OnClose, new BeforeOpenCloseEventArgs { Name = "OnClose" }).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This stub always renders the picker in place, whatever Inline says. Syncfusion's
            // picker with Inline false shows a split button that opens the palette or picker in a
            // popup.
            bool palette = (shownMode ?? Mode) == ColorPickerMode.Palette;
            builder.OpenElement(0, "span");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "class", WidgetHelpers.Classes("e-colorpicker-wrapper", palette ? "e-palette-mode" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            if (palette)
            {
                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "e-palette");
                builder.AddAttribute(11, "style", "display:grid;grid-template-columns:repeat(10,18px);gap:2px;padding:4px");
                foreach (string color in PaletteColors)
                {
                    string tile = color;
                    builder.OpenElement(12, "span");
                    builder.AddAttribute(13, "class", WidgetHelpers.Classes("e-tile", ToInputColor(Value) == tile ? "e-selected" : null));
                    builder.AddAttribute(14, "title", tile);
                    builder.AddAttribute(15, "aria-label", tile);
                    builder.AddAttribute(16, "style", "width:18px;height:18px;box-sizing:border-box;border:1px solid #ccc;cursor:pointer;background:" + tile);
                    builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Disabled ? Task.CompletedTask : ChooseAsync(tile)));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(3, "input");
                builder.AddAttribute(4, "type", "color");
                builder.AddAttribute(5, "class", "e-colorpicker");
                builder.AddAttribute(6, "value", ToInputColor(Value));
                builder.AddAttribute(7, "disabled", Disabled);
                builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, Changed));
                // A click on the input opens the browser's dialog; it is not a click on what holds the picker.
                builder.AddEventStopPropagationAttribute(18, "onclick", true);
                builder.CloseElement();
            }
            // The mode switch button appears only when Inline is set here. Syncfusion's picker
            // also shows the mode switcher inside its popup when Inline is false.
            if (ModeSwitcher && Inline)
            {
                builder.OpenElement(19, "button");
                builder.AddAttribute(20, "type", "button");
                builder.AddAttribute(21, "class", "e-mode-switch-btn e-btn");
                builder.AddAttribute(22, "title", palette ? "Picker" : "Palette");
                builder.AddAttribute(23, "disabled", Disabled);
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchModeAsync));
                builder.AddEventStopPropagationAttribute(25, "onclick", true);
                builder.AddContent(26, palette ? "Picker" : "Palette");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
namespace Syncfusion.Blazor.Inputs.Internal
{
    /// <summary>Marker of the Inputs.Internal namespace (imported by other parts).</summary>
    public static class InputsInternalNamespaceMarker
    {
    }
}
