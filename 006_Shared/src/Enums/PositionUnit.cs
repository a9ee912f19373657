/*
 * Angle units for positions: degrees, degrees-minutes-seconds, microradians, radians, mils or raw counts.
 */
namespace Shared.Enums;

public enum PositionUnit
{
    Degree,
    DegreesMinutesSeconds,
    MicroRadian,
    Radian,
    Mils,
    /// <summary>
    /// Raw encoder counts, no conversion.
    /// </summary>
    Counts
}
