/*
 * Wraps a single electric angle reading as a double.
 */
namespace Shared.Models;

/// <summary>
/// Electric angle model.
/// </summary>
public class ElectricAngleModel
{
    public double Angle { get; set; } = default!;
}
