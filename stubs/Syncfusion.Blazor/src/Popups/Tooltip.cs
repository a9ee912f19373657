// Stand-in: Syncfusion.Blazor.Popups tooltip (replaces the vendor's SfTooltip): SfTooltip, the
// Position enum, OpenMode and TooltipEventArgs. The tip text (Content or ContentTemplate) is
// rendered hidden beside the wrapped content; the browser script tooltip.js shows it next to the
// hovered target (the wrapped content, or the elements matching Target) and hides it again.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Popups
{
    public enum Position
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        LeftTop,
        LeftCenter,
        LeftBottom,
        RightTop,
        RightCenter,
        RightBottom,
    }

    /// <summary>Raised before the tooltip opens; Cancel keeps it closed.</summary>
    public class TooltipEventArgs
    {
        public bool Cancel { get; set; }

        public string Name { get; set; }

        public bool HasText { get; set; }

        public ElementReference Element { get; set; }

        public object Event { get; set; }
    }

    public partial class SfTooltip : SfBaseComponent
    {
        private ElementReference wrapper;
        private ElementReference popup;
        private readonly string dataId = SfBaseUtils.GenerateID("tooltip");
        private bool initialized;

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public RenderFragment ContentTemplate { get; set; }

        [Parameter]
        public string Target { get; set; }

        [Parameter]
        public string TargetContainer { get; set; }

        [Parameter]
        public Position Position { get; set; } = Position.TopCenter;

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public double OffsetX { get; set; }

        [Parameter]
        public double OffsetY { get; set; }

        [Parameter]
        public bool ShowTipPointer { get; set; } = true;

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool WindowCollision { get; set; }

        /// <summary>
        /// EnableRtl is accepted but never used, so the tooltip keeps left-to-right layout in this
        /// stub, unlike the Syncfusion tooltip, which renders right-to-left when it is set.
        /// </summary>
        [Parameter]
        public bool EnableRtl { get; set; }

        /// <summary>"Auto"/"Hover" (default), "Click" or "Focus".</summary>
        [Parameter]
        public string OpensOn { get; set; } = "Auto";

        [Parameter]
        public string Width { get; set; } = "auto";

        [Parameter]
        public EventCallback<TooltipEventArgs> OnOpen { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        private object Options => new
        {
            target = Target,
            targetContainer = TargetContainer,
            position = Position.ToString(),
            offsetX = OffsetX,
            offsetY = OffsetY,
            showTipPointer = ShowTipPointer,
            disabled = Disabled,
            windowCollision = WindowCollision,
            opensOn = OpensOn,
            hasOpenHandler = OnOpen.HasDelegate,
        };

        /// <summary>Hides the tooltip.</summary>
        public Task CloseAsync() => InvokeMethod("sfBlazor.Tooltip.close", dataId);

        /// <summary>Shows the tooltip at the first target (or the given element).</summary>
        public Task OpenAsync(ElementReference? element = null) => InvokeMethod("sfBlazor.Tooltip.open", dataId, element);

        /// <summary>Re-reads the targets and options.</summary>
        public async Task RefreshAsync()
        {
            StateHasChanged();
            await InvokeMethod("sfBlazor.Tooltip.update", dataId, Options).ConfigureAwait(true);
        }

        /// <summary>Called by the script before it shows the tooltip; true keeps it closed.</summary>
        [Microsoft.JSInterop.JSInvokable]
        public async Task<bool> BeforeOpen()
        {
            // Only Name and HasText are filled here, so Element and Event reach the OnOpen handler
            // unset in this stub, unlike the Syncfusion tooltip, which fills them in before
            // raising the event.
            var args = new TooltipEventArgs { Name = "beforeOpen", HasText = !string.IsNullOrEmpty(Content) || ContentTemplate != null };
            await SfBaseUtils.InvokeEvent(OnOpen, args).ConfigureAwait(true);
            return args.Cancel;
        }

        internal override async Task OnAfterScriptRendered()
        {
            initialized = true;
            await InvokeMethod("sfBlazor.Tooltip.initialize", dataId, wrapper, popup, Options, DotnetObjectReference).ConfigureAwait(true);
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            if (initialized)
            {
                await InvokeMethod("sfBlazor.Tooltip.update", dataId, Options).ConfigureAwait(true);
            }
        }

        internal override void ComponentDispose()
        {
            _ = InvokeMethod("sfBlazor.Tooltip.destroy", dataId);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "id", ID);
            builder.AddAttribute(3, "class", WidgetHelpers.Classes("e-control e-tooltip e-lib", WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(4, "style", ChildContent == null ? "display:contents" : "display:inline-block");
            builder.AddElementReferenceCapture(5, reference => wrapper = reference);
            builder.AddContent(6, ChildContent);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", WidgetHelpers.Classes("e-tooltip-wrap e-popup e-lib", ShowTipPointer ? null : "e-tooltip-no-tip", CssClass));
            builder.AddAttribute(9, "role", "tooltip");
            builder.AddAttribute(10, "style", "display:none;position:fixed;z-index:10010;pointer-events:none;width:" + Width +
                (string.IsNullOrEmpty(CssClass) ? ";max-width:360px;background:#333;color:#fff;padding:4px 8px;border-radius:4px;font-size:12px" : string.Empty));
            builder.AddElementReferenceCapture(11, reference => popup = reference);
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "e-tip-content");
            if (ContentTemplate != null)
            {
                builder.AddContent(14, ContentTemplate);
            }
            else
            {
                builder.AddContent(15, Content);
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
