namespace Shared.Dtos;

/// <summary>
/// Wire representation of a batch of operational-mode samples.
/// </summary>
/// <param name="SampleIntervalUs">Spacing between consecutive samples in microseconds.</param>
/// <param name="Counts">Calibration counts, one element per requested sample.</param>
/// <param name="Valid">One element per requested sample.</param>
public record OperationalModeBatchDto(
    uint SampleIntervalUs,
    uint[] Counts,
    bool[] Valid
);
