// Stand-in: Syncfusion.Blazor.Cards (replaces the vendor's card): SfCard, CardHeader and CardContent,
// rendered as plain div blocks.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Cards
{
    public partial class SfCard : SfBaseComponent
    {
        [Parameter]
        public string ID { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMultipleAttributes(1, WidgetHelpers.Without(HtmlAttributes, "class"));
            builder.AddAttribute(2, "id", ID);
            builder.AddAttribute(3, "class", WidgetHelpers.Classes("e-card", CssClass, WidgetHelpers.Attribute(HtmlAttributes, "class")));
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }
    }

    public partial class CardHeader : ComponentBase
    {
        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string SubTitle { get; set; }

        [Parameter]
        public string ImageUrl { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-card-header");
            if (!string.IsNullOrEmpty(ImageUrl))
            {
                builder.OpenElement(2, "img");
                builder.AddAttribute(3, "class", "e-card-header-image");
                builder.AddAttribute(4, "src", ImageUrl);
                builder.AddAttribute(5, "alt", string.Empty);
                builder.CloseElement();
            }
            if (!string.IsNullOrEmpty(Title) || !string.IsNullOrEmpty(SubTitle))
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "e-card-header-caption");
                if (!string.IsNullOrEmpty(Title))
                {
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "e-card-header-title");
                    builder.AddContent(10, Title);
                    builder.CloseElement();
                }
                if (!string.IsNullOrEmpty(SubTitle))
                {
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "e-card-sub-title");
                    builder.AddContent(13, SubTitle);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.AddContent(14, ChildContent);
            builder.CloseElement();
        }
    }

    public partial class CardContent : ComponentBase
    {
        [Parameter]
        public string Content { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-card-content");
            builder.AddContent(2, Content);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
