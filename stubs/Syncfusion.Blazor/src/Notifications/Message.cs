// Stand-in: Syncfusion.Blazor.Notifications message and skeleton (replace the vendor's SfMessage
// and SfSkeleton): a coloured message box with an icon, and a grey placeholder block.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Notifications
{
    public enum MessageSeverity
    {
        Normal,
        Success,
        Info,
        Warning,
        Error,
    }

    public enum MessageVariant
    {
        Text,
        Outlined,
        Filled,
    }

    public partial class SfMessage : SfBaseComponent
    {
        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public MessageSeverity Severity { get; set; }

        [Parameter]
        public MessageVariant Variant { get; set; }

        [Parameter]
        public bool ShowIcon { get; set; } = true;

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        private string Color => Severity switch
        {
            MessageSeverity.Success => "#1b7f3b",
            MessageSeverity.Info => "#0b5cad",
            MessageSeverity.Warning => "#8a5300",
            MessageSeverity.Error => "#b3261e",
            _ => "#333",
        };

        /// <summary>
        /// This stub has no ShowCloseIcon parameter, so no close button can be shown, unlike
        /// Syncfusion's message component, which offers one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
            {
                return;
            }
            string style = Variant switch
            {
                MessageVariant.Outlined => "border:1px solid " + Color + ";color:" + Color + ";background:transparent",
                MessageVariant.Filled => "border:1px solid " + Color + ";color:#fff;background:" + Color,
                _ => "border:1px solid transparent;color:" + Color + ";background:rgba(0,0,0,.04)",
            };
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "id", ID);
            builder.AddAttribute(3, "class", WidgetHelpers.Classes("e-control e-message e-lib", "e-" + Severity.ToString().ToLowerInvariant(), "e-" + Variant.ToString().ToLowerInvariant(), CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(4, "role", "alert");
            builder.AddAttribute(5, "style", "display:flex;gap:8px;padding:6px 10px;border-radius:4px;" + style);
            if (ShowIcon)
            {
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "e-msg-icon");
                builder.AddAttribute(8, "aria-hidden", "true");
                builder.AddContent(9, Severity switch { MessageSeverity.Success => "\u2714", MessageSeverity.Warning => "\u26A0", MessageSeverity.Error => "\u2716", _ => "\u2139" });
                builder.CloseElement();
            }
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "e-msg-content");
            builder.AddContent(12, Content);
            builder.AddContent(13, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>A grey placeholder block shown while content loads.</summary>
    public partial class SfSkeleton : ComponentBase
    {
        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string Height { get; set; } = "16px";

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
            {
                return;
            }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-skeleton e-skeleton-text", CssClass));
            // The block is static, with no shimmer animation and no shape other than a text bar,
            // unlike Syncfusion's skeleton, whose default Wave effect animates it.
            builder.AddAttribute(2, "style", "background:#e0e0e0;border-radius:4px;width:" + WidgetHelpers.Length(Width) + ";height:" + WidgetHelpers.Length(Height));
            builder.CloseElement();
        }
    }
}
