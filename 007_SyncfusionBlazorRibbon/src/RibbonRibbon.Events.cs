namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Represents the event arguments for the Expand event.
/// </summary>
public class ExpandEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether to cancel the event.
    /// </summary>
    public bool Cancel { get; set; }
}

/// <summary>
/// Represents the event arguments for the Collapse event.
/// </summary>
public class CollapseEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether to cancel the event.
    /// </summary>
    public bool Cancel { get; set; }
}

/// <summary>
/// Represents the event arguments for the GroupHeaderLauncherClick event.
/// </summary>
public class LauncherClickEventArgs
{
    /// <summary>
    /// Gets or sets the GroupId property of the ribbon group header.
    /// </summary>
    public string? GroupId { get; set; }
}

/// <summary>
/// Represents the event arguments for the overflow popup event.
/// </summary>
public class OverflowPopupEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether to cancel the event.
    /// </summary>
    public bool Cancel { get; set; }
}
