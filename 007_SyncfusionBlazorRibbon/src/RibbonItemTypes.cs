using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.SplitButtons;
using System.Text.Json.Serialization;
using Syncfusion.Blazor.Notifications;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Represents the event arguments for the DropDownSettings close event.
/// </summary>
public class DropDownPopupCloseEventArgs : Syncfusion.Blazor.SplitButtons.BeforeOpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the DropDownSettings open event.
/// </summary>
public class DropDownPopupOpenEventArgs : Syncfusion.Blazor.SplitButtons.BeforeOpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for DropDownSettings item render event.
/// </summary>
public class DropDownItemRenderEventArgs : Syncfusion.Blazor.SplitButtons.MenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the DropDownSettings closed event.
/// </summary>
public class DropDownPopupClosedEventArgs : Syncfusion.Blazor.SplitButtons.OpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the DropDownSettings opened event.
/// </summary>
public class DropDownPopupOpenedEventArgs : Syncfusion.Blazor.SplitButtons.OpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for DropDownSettings item select event.
/// </summary>
public class DropDownItemSelectEventArgs : Syncfusion.Blazor.SplitButtons.MenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the SplitButtonSettings close event.
/// </summary>
public class SplitButtonPopupCloseEventArgs : Syncfusion.Blazor.SplitButtons.BeforeOpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the SplitButtonSettings open event.
/// </summary>
public class SplitButtonPopupOpenEventArgs : Syncfusion.Blazor.SplitButtons.BeforeOpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the SplitButtonSettings closed event.
/// </summary>
public class SplitButtonPopupClosedEventArgs : Syncfusion.Blazor.SplitButtons.OpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the SplitButtonSettings opened event.
/// </summary>
public class SplitButtonPopupOpenedEventArgs : Syncfusion.Blazor.SplitButtons.OpenCloseMenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for SplitButtonSettings item render event.
/// </summary>
public class SplitButtonItemRenderEventArgs : Syncfusion.Blazor.SplitButtons.MenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for SplitButtonSettings item selected event.
/// </summary>
public class SplitButtonItemSelectedEventArgs : Syncfusion.Blazor.SplitButtons.MenuEventArgs
{
}

/// <summary>
/// Represents the event arguments for the SplitButtonSettings click event.
/// </summary>
public class SplitButtonClickedEventArgs : Syncfusion.Blazor.SplitButtons.ClickEventArgs
{
}

/// <summary>
/// Represents the event arguments for the ComboBoxSettings close event.
/// </summary>
public class ComboBoxPopupCloseEventArgs : Syncfusion.Blazor.DropDowns.PopupEventArgs
{
}

/// <summary>
/// Represents the event arguments for the ComboBoxSettings open event.
/// </summary>
public class ComboBoxPopupOpenEventArgs : Syncfusion.Blazor.DropDowns.BeforeOpenEventArgs
{
}

/// <summary>
/// Represents the event arguments for the ComboBoxSettings opened event.
/// </summary>
public class ComboBoxPopupOpenedEventArgs : Syncfusion.Blazor.DropDowns.PopupEventArgs
{
}

/// <summary>
/// Represents the event arguments for the ComboBoxSettings closed event.
/// </summary>
public class ComboBoxPopupClosedEventArgs : Syncfusion.Blazor.DropDowns.ClosedEventArgs
{
}

/// <summary>
/// Represents the event arguments for the ComboBoxSettings filtering event.
/// </summary>
public class ComboBoxFilterEventArgs : Syncfusion.Blazor.DropDowns.FilteringEventArgs
{
}

/// <summary>
/// Represents the event arguments for the ComboBoxSettings change event.
/// </summary>
public class ComboBoxChangeEventArgs : Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, object>
{
}

/// <summary>
/// Represents the event arguments for the ComboBoxSettings select event.
/// </summary>
public class ComboBoxSelectEventArgs : Syncfusion.Blazor.DropDowns.SelectEventArgs<object>
{
}
