/*
 * Defines one filter whose values are all strings; both delay fields default to empty when
 * omitted.
 */
namespace Shared.Dtos;

public record FilterDto(
    string Id,
    string WorkingFrequency,
    string Bandwidth,
    string MaxVelocity,
    string NoiseStd,
    string Coefficients,
    string FilterDelay30Khz = "",
    string FilterDelay35Khz = "");
