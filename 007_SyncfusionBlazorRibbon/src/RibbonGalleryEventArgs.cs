using Microsoft.AspNetCore.Components;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Provides data for the GalleryPopupOpen event.
/// </summary>
public class GalleryPopupOpenEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether to cancel the event.
    /// </summary>
    public bool Cancel { get; set; }
}

/// <summary>
/// Provides data for the GalleryPopupClose event.
/// </summary>
public class GalleryPopupCloseEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether to cancel the event.
    /// </summary>
    public bool Cancel { get; set; }
}

/// <summary>
/// Provides data for the GalleryItemHover event.
/// </summary>
public class GalleryItemHoverEventArgs
{
    /// <summary>
    /// Gets or sets the gallery item being hovered.
    /// </summary>
    public GalleryItem Item { get; set; } = default!;
}

/// <summary>
/// Provides data for the GalleryItemRender event.
/// </summary>
public class GalleryItemRenderEventArgs
{
    /// <summary>
    /// Gets or sets the gallery item being rendered.
    /// </summary>
    public GalleryItem Item { get; set; } = default!;
}

/// <summary>
/// Provides data for the GallerySelect event.
/// </summary>
public class GallerySelectEventArgs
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
    /// Gets the previously selected gallery item.
    /// </summary>
    public GalleryItem? PreviousItem { get; internal set; }

    /// <summary>
    /// Gets the currently selected gallery item.
    /// </summary>
    public GalleryItem? CurrentItem { get; internal set; }
}

/// <summary>
/// Provides data for the GallerySelected event.
/// </summary>
public class GallerySelectedEventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether the event was triggered by user interaction.
    /// </summary>
    public bool IsInteracted { get; set; }

    /// <summary>
    /// Gets the previously selected gallery item.
    /// </summary>
    public GalleryItem? PreviousItem { get; internal set; }

    /// <summary>
    /// Gets the currently selected gallery item.
    /// </summary>
    public GalleryItem? CurrentItem { get; internal set; }
}
