/*
 * The ribbon's enums: item sizes and types, the two layouts, per-item display modes, group button
 * selection, the ribbon's own group orientation and the size mode 001 names. RibbonItemSize and
 * DisplayMode are flag sets: the code combines and tests them with | and &.
 */
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The sizes a ribbon item can take; AllowedSizes combines them.
/// </summary>
[Flags]
public enum RibbonItemSize
{
    /// <summary>Icon only.</summary>
    Small = 1,
    /// <summary>Icon with the text beside it.</summary>
    Medium = 2,
    /// <summary>Icon above the text, the full group height.</summary>
    Large = 4,
}

/// <summary>
/// The ribbon layouts: Classic (tall groups with headers) or Simplified (one row).
/// </summary>
public enum RibbonLayout
{
    Classic,
    Simplified,
}

/// <summary>
/// The kind of control a ribbon item renders.
/// </summary>
public enum RibbonItemType
{
    Button,
    CheckBox,
    ColorPicker,
    ComboBox,
    DropDownButton,
    SplitButton,
    Gallery,
    GroupButton,
    Template,
}

/// <summary>
/// In which layouts an item shows; Auto shows it everywhere, Overflow puts it in the overflow popup.
/// </summary>
[Flags]
public enum DisplayMode
{
    Auto = 0,
    Classic = 1,
    Simplified = 2,
    Overflow = 4,
}

/// <summary>
/// How the buttons of a group button item are selected.
/// </summary>
public enum GroupButtonSelection
{
    Single,
    Multiple,
    None,
}

/// <summary>
/// A size choice named by 001's spreadsheet ribbon (in a using alias only; no value of it is used
/// in the repository). Its values are the item sizes.
/// </summary>
public enum SizeMode
{
    Small,
    Medium,
    Large,
}

/// <summary>
/// How a group arranges its collections: side by side (Row) or stacked (Column).
/// </summary>
public enum Orientation
{
    Row,
    Column,
}
