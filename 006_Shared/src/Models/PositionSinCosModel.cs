/*
 * Holds integer sine and cosine readings for one position.
 */
namespace Shared.Models;

/// <summary>
/// Represents a sine and cosine position.
/// </summary>
public class PositionSinCosModel
{
    public int Sin { get; set; }
    public int Cos { get; set; }
}
