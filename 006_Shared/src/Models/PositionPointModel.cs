/*
 * Pairs an integer X with a double Y.
 */
namespace Shared.Models;

/// <summary>
/// Generic point model.
/// </summary>
public class PositionPointModel
{
    public int X { get; set; }
    public double Y { get; set; }
}
