namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Provides context information for a RibbonItem, including its current active size.
/// </summary>
public class RibbonItemContext
{
    /// <summary>
    /// Gets or sets the active size of the RibbonItem.
    /// </summary>
    public RibbonItemSize ActiveSize { get; set; }
}
