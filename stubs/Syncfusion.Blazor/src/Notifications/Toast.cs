// Stand-in: Syncfusion.Blazor.Notifications toast (replaces the vendor's SfToast): SfToast,
// ToastModel, ToastPosition, ToastAnimationSettings with its show/hide settings, ToastEffect and
// ToastEasing. ShowAsync adds a toast to a fixed corner stack; it hides after its Timeout (0 keeps
// it), through its close button or through HideAsync.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Notifications
{
    public enum ToastEffect
    {
        None,
        FadeIn,
        FadeOut,
        FadeZoomIn,
        FadeZoomOut,
        SlideBottomIn,
        SlideBottomOut,
        SlideLeftIn,
        SlideLeftOut,
        SlideRightIn,
        SlideRightOut,
        SlideTopIn,
        SlideTopOut,
        ZoomIn,
        ZoomOut,
    }

    public enum ToastEasing
    {
        Ease,
        Linear,
    }

    /// <summary>The values of one toast; unset values come from the SfToast parameters.</summary>
    public class ToastModel
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public string CssClass { get; set; }

        public string Icon { get; set; }

        public bool? ShowCloseButton { get; set; }

        public bool? ShowProgressBar { get; set; }

        public int? Timeout { get; set; }

        public string Width { get; set; }

        public string Height { get; set; }

        public bool? NewestOnTop { get; set; }
    }

    public partial class SfToast : SfBaseComponent
    {
        private readonly List<ShownToast> shown = new List<ShownToast>();

        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string Icon { get; set; }

        [Parameter]
        public int Timeout { get; set; } = 5000;

        [Parameter]
        public string Width { get; set; } = "300px";

        [Parameter]
        public string Height { get; set; } = "auto";

        [Parameter]
        public bool NewestOnTop { get; set; } = true;

        [Parameter]
        public bool ShowCloseButton { get; set; }

        [Parameter]
        public bool ShowProgressBar { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal string PositionX { get; set; } = "Right";

        internal string PositionY { get; set; } = "Top";

        internal void Refresh() => InvokeAsync(StateHasChanged);

        /// <summary>Shows a toast built from <paramref name="model"/> (or from the parameters when null).</summary>
        public Task ShowAsync(ToastModel model = null)
        {
            model ??= new ToastModel();
            var toast = new ShownToast
            {
                Key = SfBaseUtils.GenerateID("toast"),
                Title = model.Title ?? Title,
                Content = model.Content ?? Content,
                CssClass = model.CssClass ?? CssClass,
                Icon = model.Icon ?? Icon,
                ShowCloseButton = model.ShowCloseButton ?? ShowCloseButton,
                ShowProgressBar = model.ShowProgressBar ?? ShowProgressBar,
                Timeout = model.Timeout ?? Timeout,
                Width = model.Width ?? Width,
                Height = model.Height ?? Height,
            };
            bool newestOnTop = model.NewestOnTop ?? NewestOnTop;
            return InvokeAsync(() =>
            {
                if (newestOnTop)
                {
                    shown.Insert(0, toast);
                }
                else
                {
                    shown.Add(toast);
                }
                StateHasChanged();
                if (toast.Timeout > 0)
                {
                    _ = HideLaterAsync(toast);
                }
            });
        }

        /// <summary>Hides every toast for "All"; otherwise the oldest one.</summary>
        public Task HideAsync(object element = null)
        {
            return InvokeAsync(() =>
            {
                if (element is string all && string.Equals(all, "All", StringComparison.OrdinalIgnoreCase))
                {
                    shown.Clear();
                }
                else if (shown.Count > 0)
                {
                    shown.RemoveAt(NewestOnTop ? shown.Count - 1 : 0);
                }
                StateHasChanged();
            });
        }

        private async Task HideLaterAsync(ShownToast toast)
        {
            // The delay runs to its end whatever the pointer does, whereas Syncfusion pauses a
            // toast's timeout while it is hovered and hides it only after the extended timeout.
            await Task.Delay(toast.Timeout).ConfigureAwait(false);
            if (IsDisposed)
            {
                return;
            }
            await InvokeAsync(() =>
            {
                if (shown.Remove(toast))
                {
                    StateHasChanged();
                }
            }).ConfigureAwait(false);
        }

        private void Close(ShownToast toast)
        {
            shown.Remove(toast);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfToast>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
            string vertical = string.Equals(PositionY, "Bottom", StringComparison.OrdinalIgnoreCase) ? "bottom:10px;" : "top:10px;";
            // Any X other than Left or Center, such as a pixel offset, falls back to the right
            // edge here, and the value still goes into the class name; Syncfusion also accepts
            // numeric offsets for the position.
            string horizontal = string.Equals(PositionX, "Left", StringComparison.OrdinalIgnoreCase) ? "left:10px;" :
                string.Equals(PositionX, "Center", StringComparison.OrdinalIgnoreCase) ? "left:50%;transform:translateX(-50%);" : "right:10px;";
            builder.OpenElement(4, "div");
            builder.AddMultipleAttributes(5, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(6, "id", ID);
            builder.AddAttribute(7, "class", WidgetHelpers.Classes("e-control e-toast e-lib e-toast-container", "e-toast-" + PositionY.ToLowerInvariant() + "-" + PositionX.ToLowerInvariant(), WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddAttribute(8, "style", "position:fixed;z-index:10100;display:flex;flex-direction:column;gap:8px;" + vertical + horizontal + (shown.Count == 0 ? "pointer-events:none" : string.Empty));
            foreach (ShownToast toast in shown)
            {
                builder.OpenElement(9, "div");
                builder.SetKey(toast.Key);
                builder.AddAttribute(10, "class", WidgetHelpers.Classes("e-toast", toast.CssClass, string.IsNullOrEmpty(toast.Icon) ? null : "e-toast-header-icon"));
                builder.AddAttribute(11, "role", "alert");
                builder.AddAttribute(12, "style", "position:relative;display:flex;align-items:flex-start;gap:8px;padding:10px 12px;box-sizing:border-box;overflow:hidden;width:" +
                    (WidgetHelpers.Length(toast.Width) ?? "300px") + ";height:" + (WidgetHelpers.Length(toast.Height) ?? "auto"));
                if (!string.IsNullOrEmpty(toast.Icon))
                {
                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", WidgetHelpers.Classes("e-toast-icon e-icons", toast.Icon));
                    builder.CloseElement();
                }
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "e-toast-message");
                builder.AddAttribute(17, "style", "flex:1 1 auto;min-width:0");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "e-toast-title");
                builder.AddAttribute(20, "style", "font-weight:600");
                builder.AddContent(21, toast.Title);
                builder.CloseElement();
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "e-toast-content");
                builder.AddMarkupContent(24, toast.Content);
                builder.CloseElement();
                builder.CloseElement();
                if (toast.ShowCloseButton)
                {
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "e-toast-close-icon e-icons e-toast-header-close-icon");
                    builder.AddAttribute(27, "role", "button");
                    builder.AddAttribute(28, "aria-label", "Close");
                    builder.AddAttribute(29, "tabindex", "0");
                    builder.AddAttribute(30, "style", "cursor:pointer;font-size:16px;line-height:1");
                    builder.AddAttribute(31, "onclick", EventCallback.Factory.Create(this, () => Close(toast)));
                    builder.AddContent(32, "\u00D7");
                    builder.CloseElement();
                }
                if (toast.ShowProgressBar && toast.Timeout > 0)
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "e-toast-progress");
                    builder.AddAttribute(35, "style", "position:absolute;left:0;bottom:0;height:3px;background:currentColor;opacity:.5;animation:sf-toast-progress " + toast.Timeout + "ms linear forwards");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            if (shown.Count > 0)
            {
                // Default look with zero specificity, so the page's own toast classes win.
                builder.AddMarkupContent(36, "<style>:where(.e-toast-container>.e-toast){background:#fff;border:1px solid #ccc;border-radius:4px;box-shadow:0 3px 12px rgba(0,0,0,.2)}@keyframes sf-toast-progress{from{width:100%}to{width:0}}</style>");
            }
            builder.CloseElement();
        }

        private sealed class ShownToast
        {
            public string Key { get; set; }

            public string Title { get; set; }

            public string Content { get; set; }

            public string CssClass { get; set; }

            public string Icon { get; set; }

            public bool ShowCloseButton { get; set; }

            public bool ShowProgressBar { get; set; }

            public int Timeout { get; set; }

            public string Width { get; set; }

            public string Height { get; set; }
        }
    }

    /// <summary>The corner of the toast stack: X "Left", "Center" or "Right"; Y "Top" or "Bottom".</summary>
    public partial class ToastPosition : ComponentBase
    {
        [CascadingParameter]
        internal SfToast Parent { get; set; }

        [Parameter]
        public string X { get; set; } = "Right";

        [Parameter]
        public string Y { get; set; } = "Top";

        protected override void OnParametersSet()
        {
            if (Parent != null && (Parent.PositionX != X || Parent.PositionY != Y))
            {
                Parent.PositionX = X ?? "Right";
                Parent.PositionY = Y ?? "Top";
                Parent.Refresh();
            }
        }
    }

    /// <summary>Holds the show and hide animation settings (the stand-in shows and hides at once).</summary>
    public partial class ToastAnimationSettings : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    public partial class ToastShowAnimationSettings : ComponentBase
    {
        [Parameter]
        public ToastEffect Effect { get; set; } = ToastEffect.FadeIn;

        [Parameter]
        public ToastEasing Easing { get; set; } = ToastEasing.Ease;

        [Parameter]
        public int Duration { get; set; } = 400;
    }

    public partial class ToastHideAnimationSettings : ComponentBase
    {
        [Parameter]
        public ToastEffect Effect { get; set; } = ToastEffect.FadeOut;

        [Parameter]
        public ToastEasing Easing { get; set; } = ToastEasing.Ease;

        [Parameter]
        public int Duration { get; set; } = 400;
    }
}
