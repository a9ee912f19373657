namespace Shared.Dtos;

/// <summary>
/// Raw Sin/Cos pair from the encoder.
/// </summary>
/// <param name="Sin">Sine component raw value.</param>
/// <param name="Cos">Cosine component raw value.</param>
public record PositionSinCosDto(
    int Sin,
    int Cos
);
