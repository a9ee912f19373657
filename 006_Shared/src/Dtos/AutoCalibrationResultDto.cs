/*
 * Immutable record holding one named parameter's value before and after, compared by value.
 */
namespace Shared.Dtos;

public record AutoCalibrationResultDto(string ParameterName, double BeforeValue, double AfterValue);
