namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Represents the event arguments for the Backstage item.
/// </summary>
public class BackstageItemClickEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether to cancel the event.
    /// </summary>
    public bool Cancel { get; set; }

    /// <summary>
    /// Gets or sets the menu item associated with the event.
    /// </summary>
    public BackstageMenuItem MenuItem { get; set; } = default!;

    /// <summary>
    /// Gets or sets a value indicating whether the clicked item is the back button.
    /// </summary>
    public bool IsBackButton { get; set; }
}
