namespace Shared.Dtos;

/// <summary>
/// A single (x, y) point with an integer X and a floating-point Y.
/// </summary>
/// <param name="X">X coordinate.</param>
/// <param name="Y">Y coordinate.</param>
public record PositionPointDto(
    int X,
    double Y
);
