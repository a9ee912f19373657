using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Represents the event arguments for the RibbonColorPickerSettings close event.
/// </summary>
public class ColorPickerCloseEventArgs : Syncfusion.Blazor.Inputs.BeforeOpenCloseEventArgs
{
}

/// <summary>
/// Represents the event arguments for RibbonColorPickerSettings open event.
/// </summary>
public class ColorPickerOpenEventArgs : Syncfusion.Blazor.Inputs.BeforeOpenCloseEventArgs
{
}

/// <summary>
/// Represents the event arguments for the RibbonColorPickerSettings opened event.
/// </summary>
public class ColorPickerOpenedEventArgs : Syncfusion.Blazor.Inputs.OpenEventArgs
{
}
