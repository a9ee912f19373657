/*
 * Wraps a single angle as a double; no unit or range is enforced here.
 */
namespace Shared.Dtos;

public record ElectricAngleDto(double Angle);
