namespace Shared.Dtos;

/// <summary>
/// Data transfer object for operational mode encoder data.
/// </summary>
/// <param name="RawData">Raw encoder data word.</param>
/// <param name="Valid">True if encoder signal detected and data successfully retrieved.</param>
/// <param name="Counts">Calibration counts.</param>
/// <param name="Turns">Turns count for multi-turn devices.</param>
/// <param name="BitRaised">True when the encoder's active bit is set.</param>
/// <param name="ErrorRaised">True when the encoder reports an error condition.</param>
/// <param name="WarningRaised">True when the encoder reports a warning condition.</param>
/// <param name="CrcValid">True if the CRC matches; <see langword="null"/> when unavailable.</param>
public record OperationalModeDataDto(
    uint RawData,
    bool Valid,
    uint Counts,
    uint Turns,
    bool? BitRaised,
    bool? ErrorRaised,
    bool? WarningRaised,
    bool? CrcValid
);
