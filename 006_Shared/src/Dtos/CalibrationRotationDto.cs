/*
 * Wraps a nullable idle time in seconds, so readers must handle null.
 */
namespace Shared.Dtos;

public record CalibrationRotationDto(double? IdleSeconds);
