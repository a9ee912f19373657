namespace BusinessLogicLayer.Encoders;

/// <summary>
/// DTO representing a pending word write to the encoder.
/// Immutable — can be safely shared in buffers.
/// </summary>
public sealed record WordToWrite(ushort Address, int Word);
