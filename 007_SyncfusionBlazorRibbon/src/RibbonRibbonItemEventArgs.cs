namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Represents the event arguments for the ColorPicker event.
/// </summary>
public class TileRenderEventArgs : Syncfusion.Blazor.Inputs.PaletteTileEventArgs
{

}

///<inheritdoc />
public class ColorPickerSelectedEventArgs : Syncfusion.Blazor.Inputs.ColorPickerEventArgs
{

}
