/*
 * Immutable record pairing a boolean outcome with an error string; equality compares both values.
 */
namespace Shared.Dtos;

public record AutoCalibrationDto(bool Result, string Error);
