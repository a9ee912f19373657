/*
 * Angle units for positions: degrees, degrees-minutes-seconds or microradians.
 */
namespace Shared.Enums;

public enum PositionUnit
{
    Degree,
    DegreesMinutesSeconds,
    MicroRadian
}
