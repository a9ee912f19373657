/*
 * Shows the current time as a 24-hour HH:mm:ss string and refreshes it once a second. A
 * System.Timers.Timer writes the new text from a thread-pool thread, then asks the renderer to
 * redraw. Dispose raises a flag before it stops the timer, so late ticks do nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Frontend.Web.Components.Pages.MainComponents;

public class Main_Clock : ComponentBase, IDisposable
{
    private const string ClockStyle = """
        <style>
            .clock {
                font-family: 'Montserrat';
                font-size: 14px;
                padding-left: 20px;
                padding-top: 5px;
                cursor: default !important;
                color: black;
                width: 100px;
                /* Push the clock left so the floating Support button (top-right) doesn't crowd it. */
                margin-right: 70px;
            }

        </style>
        """;

    /// <summary>
    /// Set when the component is constructed, so the first render already shows a time, e.g.
    /// 14:05:09, before any tick.
    /// </summary>
    private string CurrentTime = DateTime.Now.ToString("HH:mm:ss");
    private System.Timers.Timer? timer;
    private volatile bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "p");
        builder.AddAttribute(2, "class", "clock");
        builder.AddContent(3, CurrentTime);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(4, ClockStyle);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The timer is created only on the first render, so it starts once per component and only
        // after the component is on screen.
        if (firstRender)
        {
            timer = new System.Timers.Timer(1000);
            timer.Elapsed += async (s, e) =>
            {
                // Re-check inside the handler: Dispose can race with an Elapsed that is already
                // queued on the thread pool, and CurrentTime/StateHasChanged are unsynchronized.
                if (_disposed) return;
                CurrentTime = DateTime.Now.ToString("HH:mm:ss");
                try
                {
                    // Elapsed fires off the renderer's thread, so the redraw must go through
                    // InvokeAsync.
                    await InvokeAsync(StateHasChanged);
                }
                catch (Microsoft.JSInterop.JSDisconnectedException)
                {
                    // Circuit gone (client disconnected or app shutting down) — ignore the late tick.
                }
                catch (ObjectDisposedException)
                {
                    // Component already disposed — ignore the late tick.
                }
                catch (TaskCanceledException)
                {
                    // Renderer disposed while waiting for UI thread — ignore the late tick.
                }
            };
            timer.Start();
        }
    }

    public void Dispose()
    {
        // The flag is raised before the timer is disposed, so an Elapsed already queued sees it
        // and returns.
        _disposed = true;

        if (timer is not null)
        {
            timer.Enabled = false;
            timer.Dispose(); // stops and disposes; do not also call Stop()
        }
    }
}
