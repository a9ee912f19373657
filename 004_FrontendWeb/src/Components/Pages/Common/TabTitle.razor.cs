/*
 * Renders the shared tab-title state as the page title and re-renders whenever that state raises
 * its change event, unsubscribing on disposal.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Frontend.Web.Components.Pages.Common;

public class TabTitle : ComponentBase, IDisposable
{
    [Inject] private TabTitleState TabTitleState { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, TabTitleState.Title);
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        TabTitleState.DataChanged += TitleChanged;
    }

    private void TitleChanged(object sender, string title)
    {
        // InvokeAsync schedules the re-render on the renderer's dispatcher, whichever thread
        // raises the event.
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        // Unsubscribing stops the shared state from calling back into a disposed component.
        TabTitleState.DataChanged -= TitleChanged;
    }
}
