namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Provides data for the TabSelecting event.
/// </summary>
public class TabSelectingEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether to cancel the event.
    /// </summary>
    public bool Cancel { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the event was triggered by user interaction.
    /// </summary>
    public bool IsInteracted { get; set; }

    /// <summary>
    /// Gets or sets the index of the previously selected tab.
    /// </summary>
    public int PreviousIndex { get; set; }

    /// <summary>
    /// Gets or sets the index of the currently selected tab.
    /// </summary>
    public int SelectedIndex { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the selected tab is contextual.
    /// </summary>
    public bool IsContextual { get; set; }
}

/// <summary>
/// Provides data for the TabSelected event.
/// </summary>
public class TabSelectedEventArgs
{
    /// <summary>
    /// Gets or sets the index of the previously selected tab.
    /// </summary>
    public int PreviousIndex { get; set; }

    /// <summary>
    /// Gets or sets the index of the currently selected tab.
    /// </summary>
    public int SelectedIndex { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the selected tab is contextual.
    /// </summary>
    public bool IsContextual { get; set; }
}
