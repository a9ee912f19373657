/*
 * Describes one set of sensor evaluation settings, and separately the outcome of applying them as
 * lists of applied and unsupported items.
 */
namespace Shared.Dtos;

public record EvaluationOptionsDto(int ProtocolType, int ResolutionBits, bool ShaftCounterEnabled, int ShaftCounterBits, bool BuiltInTestEnabled, bool WorkingFrequency35Khz);

public record EvaluationOptionsApplyResultDto(bool Success, string[] Applied, string[] Unsupported);
