/*
 * A point whose X is text while Y stays a double.
 */
namespace Shared.Models;

/// <summary>
/// Generic point string model.
/// </summary>
public class PositionPointStrModel
{
    public string X { get; set; } = default!;
    public double Y { get; set; }
}
