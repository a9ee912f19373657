/*
 * Shows a card titled "Status" whose CSS class comes from StatusType and whose content is the
 * Message text. Both values are parameters set by the parent, and the card re-renders when they
 * change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Cards;

namespace Frontend.Web.Components.Pages.Common;

[RenderModeInteractiveServer]
public class Status : ComponentBase
{
    [Parameter] public string Message { get; set; } = default!;
    [Parameter] public string StatusType { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfCard>(0);
        // StatusType goes straight into the card's CssClass, so the caller picks the styling by
        // class name.
        builder.AddComponentParameter(1, "CssClass", StatusType);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<CardHeader>(0);
            card.AddComponentParameter(1, "Title", "Status");
            card.CloseComponent();

            card.OpenComponent<CardContent>(2);
            card.AddComponentParameter(3, "Content", Message);
            card.CloseComponent();

            card.OpenComponent<CardContent>(4);
            card.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(3, "<style></style>");
    }
}
