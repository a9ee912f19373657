// Stand-in: Syncfusion.Blazor.Popups dialog (replaces the vendor's SfDialog): SfDialog,
// DialogTemplates, DialogButtons, DialogButton, DialogAnimationSettings, DialogEffect and
// CloseEventArgs. A visible dialog renders a centred box (over a shaded overlay when modal) with its
// header, content and footer buttons; the close icon and Escape first raise its DialogEvents'
// OnClose (a cancel there keeps it open), then hide it and raise VisibleChanged and Closed. The
// owner's Visible shows or hides it when the owner hands a new value.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Popups
{
    public enum DialogEffect
    {
        None,
        Fade,
        FadeZoom,
        FlipLeftDown,
        FlipLeftUp,
        FlipRightDown,
        FlipRightUp,
        FlipXDown,
        FlipXUp,
        FlipYLeft,
        FlipYRight,
        SlideBottom,
        SlideLeft,
        SlideRight,
        SlideTop,
        Zoom,
    }

    /// <summary>Raised after the dialog is hidden.</summary>
    public class CloseEventArgs
    {
        public bool Cancel { get; set; }

        public bool IsInteracted { get; set; }

        public string ClosedBy { get; set; }

        public object Event { get; set; }
    }

    public partial class SfDialog : SfBaseComponent
    {
        private ElementReference dialogElement;
        private bool wasVisible;
        private bool focusPending;
        private bool? handedVisible;
        private bool keepVisible;

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public EventCallback<bool> VisibleChanged { get; set; }

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string Height { get; set; } = "auto";

        [Parameter]
        public string MinHeight { get; set; }

        [Parameter]
        public bool IsModal { get; set; }

        [Parameter]
        public bool ShowCloseIcon { get; set; }

        [Parameter]
        public bool CloseOnEscape { get; set; } = true;

        [Parameter]
        public bool AllowDragging { get; set; }

        /// <summary>The element the dialog is shown over (the stand-in centres it in the window).</summary>
        [Parameter]
        public string Target { get; set; }

        /// <summary>
        /// EnableRtl is stored but never read, so this stub always renders left to right, while
        /// Syncfusion's dialog switches to right-to-left layout when it is true.
        /// </summary>
        [Parameter]
        public bool EnableRtl { get; set; }

        /// <summary>Renders the content (hidden) before the dialog is first shown, so its child components exist.</summary>
        [Parameter]
        public bool AllowPrerender { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public double ZIndex { get; set; } = 1000;

        [Parameter]
        public string Header { get; set; }

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public EventCallback<CloseEventArgs> Closed { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal DialogEffect Effect { get; set; } = DialogEffect.Fade;

        /// <summary>The DialogEvents declared inside the dialog.</summary>
        internal DialogEvents Events { get; set; }

        /// <summary>
        /// isFullScreen is ignored in this stub; in Syncfusion's dialog a true value opens the
        /// dialog over the whole viewport.
        /// </summary>
        public Task ShowAsync(bool? isFullScreen = null) => SetVisibleAsync(true, false, null);

        public Task HideAsync() => SetVisibleAsync(false, false, "user action");

        internal async Task CloseByUserAsync(string closedBy, object args)
        {
            if (Events == null || !await Events.CloseCancelledAsync(closedBy).ConfigureAwait(true))
            {
                await SetVisibleAsync(false, true, closedBy, args).ConfigureAwait(true);
            }
        }

        private async Task SetVisibleAsync(bool visible, bool interacted, string closedBy, object args = null)
        {
            if (Visible == visible)
            {
                return;
            }
            Visible = visible;
            wasVisible = visible;
            focusPending = visible;
            await SfBaseUtils.InvokeEvent(VisibleChanged, visible).ConfigureAwait(true);
            if (!visible)
            {
                await SfBaseUtils.InvokeEvent(Closed, new CloseEventArgs { IsInteracted = interacted, ClosedBy = closedBy, Event = args }).ConfigureAwait(true);
            }
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Visible counts only when the owner hands a value other than its last one, so a dialog closed
            // by its close icon or Escape stays closed while the owner keeps handing the same value.
            bool handed = parameters.TryGetValue(nameof(Visible), out bool visible);
            keepVisible = handed && visible == handedVisible;
            handedVisible = handed ? visible : handedVisible;
            return base.SetParametersAsync(parameters);
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            if (keepVisible)
            {
                Visible = wasVisible;
            }
            else if (wasVisible && !Visible)
            {
                // Hidden by the owner (Visible bound to false): Closed is raised as for a user close.
                wasVisible = false;
                await SfBaseUtils.InvokeEvent(Closed, new CloseEventArgs { ClosedBy = "user action" }).ConfigureAwait(true);
            }
            else if (!wasVisible && Visible)
            {
                wasVisible = true;
                focusPending = true;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            if (Visible && focusPending)
            {
                focusPending = false;
                try
                {
                    await dialogElement.FocusAsync().ConfigureAwait(true);
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is Microsoft.JSInterop.JSException || ex is TaskCanceledException)
                {
                }
                if (AllowDragging)
                {
                    await InvokeMethod("sfBlazor.Dialog.enableDrag", dialogElement).ConfigureAwait(true);
                }
            }
        }

        private async Task OnKeyDown(KeyboardEventArgs args)
        {
            if (CloseOnEscape && args.Key == "Escape")
            {
                await CloseByUserAsync("Escape", args).ConfigureAwait(true);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible && !AllowPrerender)
            {
                return;
            }
            string zIndex = ((int)ZIndex).ToString(System.Globalization.CultureInfo.InvariantCulture);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-dlg-container", IsModal ? "e-dlg-modal" : null));
            builder.AddAttribute(2, "style", "position:fixed;inset:0;display:flex;align-items:center;justify-content:center;z-index:" + zIndex + (IsModal ? string.Empty : ";pointer-events:none") + (Visible ? ";visibility:visible" : ";visibility:hidden"));
            if (IsModal)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "e-dlg-overlay");
                builder.AddAttribute(5, "style", "position:absolute;inset:0;background:rgba(0,0,0,.4)");
                builder.CloseElement();
            }
            builder.OpenElement(6, "div");
            builder.AddMultipleAttributes(7, WidgetHelpers.Without(HtmlAttributes, "class", "style"));
            builder.AddAttribute(8, "id", ID);
            builder.AddAttribute(9, "class", WidgetHelpers.Classes("e-control e-dialog e-lib e-popup e-popup-open", IsModal ? "e-dlg-modal" : null, CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(10, "role", "dialog");
            builder.AddAttribute(11, "aria-modal", IsModal ? "true" : "false");
            builder.AddAttribute(12, "tabindex", "-1");
            builder.AddAttribute(13, "style", "position:relative;pointer-events:auto;display:flex;flex-direction:column;max-width:96vw;max-height:92vh;overflow:auto;background:#fff;border-radius:4px;box-shadow:0 6px 24px rgba(0,0,0,.3);width:" + WidgetHelpers.Length(Width) +
                ";height:" + (WidgetHelpers.Length(Height) ?? "auto") + (string.IsNullOrEmpty(MinHeight) ? string.Empty : ";min-height:" + WidgetHelpers.Length(MinHeight)) + ";" + WidgetHelpers.Attribute(HtmlAttributes, "style"));
            builder.AddAttribute(14, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            builder.AddElementReferenceCapture(15, reference => dialogElement = reference);
            if (ShowCloseIcon)
            {
                builder.OpenElement(16, "button");
                builder.AddAttribute(17, "type", "button");
                builder.AddAttribute(18, "class", "e-dlg-closeicon-btn e-btn e-flat e-icon-btn");
                builder.AddAttribute(19, "aria-label", "Close");
                builder.AddAttribute(20, "title", "Close");
                builder.AddAttribute(21, "style", "position:absolute;top:6px;right:8px;border:none;background:transparent;font-size:18px;line-height:1;cursor:pointer;z-index:1");
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => CloseByUserAsync("Close Icon", args)));
                builder.AddContent(23, "\u00D7");
                builder.CloseElement();
            }
            if (!string.IsNullOrEmpty(Header))
            {
                DialogTemplates.RenderHeader(builder, 24, Header);
            }
            if (!string.IsNullOrEmpty(Content))
            {
                DialogTemplates.RenderContent(builder, 25, Content);
            }
            builder.OpenComponent<CascadingValue<SfDialog>>(26);
            builder.AddComponentParameter(27, "Value", this);
            builder.AddComponentParameter(28, "IsFixed", true);
            builder.AddComponentParameter(29, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>The dialog's header and content, rendered where the tag stands inside the dialog.</summary>
    public partial class DialogTemplates : ComponentBase
    {
        [Parameter]
        public RenderFragment Header { get; set; }

        [Parameter]
        public RenderFragment Content { get; set; }

        [Parameter]
        public RenderFragment FooterTemplate { get; set; }

        internal static void RenderHeader(RenderTreeBuilder builder, int sequence, object header)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-header-content");
            builder.AddAttribute(2, "style", "padding:12px 40px 8px 16px;font-weight:600;font-size:1.1em");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "e-dlg-header");
            if (header is RenderFragment fragment)
            {
                builder.AddContent(5, fragment);
            }
            else
            {
                builder.AddContent(6, header?.ToString());
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        internal static void RenderContent(RenderTreeBuilder builder, int sequence, object content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-content");
            builder.AddAttribute(2, "style", "padding:8px 16px;overflow:auto;flex:1 1 auto");
            if (content is RenderFragment fragment)
            {
                builder.AddContent(3, fragment);
            }
            else
            {
                builder.AddContent(4, content?.ToString());
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Header != null)
            {
                RenderHeader(builder, 0, Header);
            }
            if (Content != null)
            {
                RenderContent(builder, 1, Content);
            }
            if (FooterTemplate != null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "e-footer-content");
                builder.AddContent(4, FooterTemplate);
                builder.CloseElement();
            }
        }
    }

    /// <summary>The dialog's footer with its buttons.</summary>
    public partial class DialogButtons : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-footer-content");
            builder.AddAttribute(2, "style", "display:flex;justify-content:flex-end;gap:8px;padding:8px 16px 12px");
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>A footer button of the dialog.</summary>
    public partial class DialogButton : ComponentBase
    {
        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public bool IsPrimary { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public string IconCss { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfButton>(0);
            builder.AddComponentParameter(1, nameof(SfButton.Content), Content);
            builder.AddComponentParameter(2, nameof(SfButton.IsPrimary), IsPrimary);
            builder.AddComponentParameter(3, nameof(SfButton.CssClass), WidgetHelpers.Classes("e-flat", CssClass));
            builder.AddComponentParameter(4, nameof(SfButton.Disabled), Disabled);
            builder.AddComponentParameter(5, nameof(SfButton.IconCss), IconCss);
            builder.AddComponentParameter(6, nameof(SfButton.OnClick), OnClick);
            if (HtmlAttributes != null)
            {
                builder.AddMultipleAttributes(7, HtmlAttributes);
            }
            builder.CloseComponent();
        }
    }

    /// <summary>The dialog's open/close animation (the stand-in shows and hides at once).</summary>
    public partial class DialogAnimationSettings : ComponentBase
    {
        [CascadingParameter]
        internal SfDialog Parent { get; set; }

        [Parameter]
        public DialogEffect Effect { get; set; } = DialogEffect.Fade;

        /// <summary>
        /// Duration and Delay are never read in this stub, whereas in Syncfusion they time the open
        /// and close animation.
        /// </summary>
        [Parameter]
        public double Duration { get; set; } = 400;

        [Parameter]
        public double Delay { get; set; }

        protected override void OnParametersSet()
        {
            if (Parent != null)
            {
                Parent.Effect = Effect;
            }
        }
    }
}
