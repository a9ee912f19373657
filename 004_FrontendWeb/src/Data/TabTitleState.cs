/*
 * Builds the tab title from an encoder family and announces it through DataChanged.
 */
namespace Frontend.Web.Data;

public class TabTitleState
{
    public const string NoEncoderTitle = "NES";

    // The primary selected-encoder series (e.g. "NERA Plus", "NAR Air", "ZOOM"), or "" to clear.
    public event EventHandler<string> DataChanged = (sender, value) => { };

    public string Title { get; private set; } = "NES";

    public void SetFamily(string? family)
    {
        // An empty family clears the title back to NES.
        var newTitle = string.IsNullOrWhiteSpace(family) ? NoEncoderTitle : "NES " + family;
        // Equal titles raise nothing, so SetFamily(null) while the initial title is still showing
        // stays silent.
        if (newTitle == Title) return;
        Title = newTitle;
        DataChanged?.Invoke(this, newTitle);
    }
}
