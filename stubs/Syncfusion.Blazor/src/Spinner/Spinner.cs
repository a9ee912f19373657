// Stand-in: Syncfusion.Blazor.Spinner (replaces the vendor's spinner): SfSpinner and SpinnerType.
// A visible spinner renders a rotating ring over its container.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Spinner
{
    public enum SpinnerType
    {
        None,
        Material,
        Material3,
        Fabric,
        Bootstrap,
        Bootstrap4,
        Bootstrap5,
        HighContrast,
        Tailwind,
        Fluent,
        FluentSpinner,
        Fluent2,
    }

    public partial class SfSpinner : ComponentBase
    {
        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public EventCallback<bool> VisibleChanged { get; set; }

        /// <summary>
        /// Type is ignored and every spinner draws the same ring in this stub, unlike the
        /// Syncfusion spinner, which changes its look for each SpinnerType.
        /// </summary>
        [Parameter]
        public SpinnerType Type { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public string Size { get; set; } = "30";

        [Parameter]
        public double ZIndex { get; set; } = 1000;

        public Task ShowAsync()
        {
            return SetVisible(true);
        }

        public Task HideAsync()
        {
            return SetVisible(false);
        }

        private async Task SetVisible(bool visible)
        {
            if (Visible == visible)
            {
                return;
            }
            Visible = visible;
            await SfBaseUtils.InvokeEvent(VisibleChanged, visible).ConfigureAwait(true);
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
            {
                return;
            }
            string size = WidgetHelpers.Length(Size) ?? "30px";
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", WidgetHelpers.Classes("e-spinner-pane e-spin-show", CssClass));
            builder.AddAttribute(2, "role", "progressbar");
            builder.AddAttribute(3, "aria-busy", "true");
            builder.AddAttribute(4, "style", "position:absolute;inset:0;display:flex;flex-direction:column;align-items:center;justify-content:center;z-index:" + (int)ZIndex);
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "e-spinner-inner");
            builder.AddAttribute(7, "style", "box-sizing:border-box;border:3px solid rgba(0,0,0,.15);border-top-color:#0d6efd;border-radius:50%;animation:sf-spin 0.8s linear infinite;width:" + size + ";height:" + size);
            builder.CloseElement();
            if (!string.IsNullOrEmpty(Label))
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "e-spin-label");
                builder.AddContent(10, Label);
                builder.CloseElement();
            }
            builder.AddMarkupContent(11, "<style>@keyframes sf-spin{to{transform:rotate(360deg)}}</style>");
            builder.CloseElement();
        }
    }
}
