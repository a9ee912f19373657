/*
 * Carries an allowed flag, a nullable millivolt amplitude, and millivolt minimum and maximum
 * bounds.
 */
namespace Shared.Dtos;

public record CalibrationAmplitudeCheckDto(bool Allowed, 
    double? AmplitudeMv, 
    double MinMv, 
    double MaxMv);
