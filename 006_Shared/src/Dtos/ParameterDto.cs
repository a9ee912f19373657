namespace Shared.Dtos;

/// <summary>
/// A single named value.
/// </summary>
/// <param name="Name">Parameter name.</param>
/// <param name="Value">Parameter value.</param>
public record ParameterDto(
    string Name,
    double Value
);
