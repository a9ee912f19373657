/*
 * Small data and event classes of the ribbon: the shrink range the browser script reports for a
 * group or collection, the gallery item template context, the group button click arguments and
 * the file menu's open/close/render/select arguments.
 */
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Item range (as index strings) and popup width of a shrink container, as the script reports it.
/// </summary>
public class ShrinkData
{
    public string Start { get; set; } = string.Empty;

    public string End { get; set; } = string.Empty;

    public string LargeWidth { get; set; } = string.Empty;
}

/// <summary>
/// Context of a gallery item template: the item and its index in its group.
/// </summary>
public class GalleryItemContext
{
    public GalleryItem Item { get; set; } = default!;

    public int ItemIndex { get; set; }
}

/// <summary>
/// Raised before a group button's selection changes; Cancel keeps the selection.
/// </summary>
public class GroupButtonClickEventArgs
{
    public bool Cancel { get; set; }

    public List<GroupButtonItem> PreviousItems { get; set; } = new List<GroupButtonItem>();

    public List<GroupButtonItem> SelectedItems { get; set; } = new List<GroupButtonItem>();

    public GroupButtonItem CurrentItem { get; set; } = default!;
}

/// <summary>
/// Raised before the file menu (or one of its sub-menus) opens; Cancel keeps it closed.
/// </summary>
public class FileMenuOpenEventArgs
{
    public bool Cancel { get; set; }

    public List<MenuItem> Items { get; set; }

    public MenuItem ParentItem { get; set; }
}

/// <summary>
/// Raised before the file menu (or one of its sub-menus) closes; Cancel keeps it open.
/// </summary>
public class FileMenuCloseEventArgs
{
    public bool Cancel { get; set; }

    public List<MenuItem> Items { get; set; }

    public MenuItem ParentItem { get; set; }
}

/// <summary>
/// Raised after the file menu (or one of its sub-menus) opened.
/// </summary>
public class FileMenuOpenedEventArgs
{
    public List<MenuItem> Items { get; set; }

    public MenuItem ParentItem { get; set; }
}

/// <summary>
/// Raised after the file menu (or one of its sub-menus) closed.
/// </summary>
public class FileMenuClosedEventArgs
{
    public List<MenuItem> Items { get; set; }

    public MenuItem ParentItem { get; set; }
}

/// <summary>
/// Raised for each file menu item as it renders.
/// </summary>
public class FileMenuItemRenderEventArgs
{
    public MenuItem Item { get; set; }
}

/// <summary>
/// Raised when a file menu item is selected.
/// </summary>
public class FileMenuItemSelectEventArgs
{
    public MenuItem Item { get; set; }
}
