// Stand-in: the header text of a tab item given as a TabHeader (the 001 spreadsheet's sheet tabs
// name their sheets this way); replaces the vendor tab's header rendering for such items.
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations
{
    public partial class SfTab
    {
        partial void RenderItemHeader(RenderTreeBuilder builder, TabItem item)
        {
            builder.AddContent(26, item.Header?.Text);
        }
    }
}
