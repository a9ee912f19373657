/*
 * Steps of an automatic calibration run, ordered from Start to End.
 */
namespace Shared.Enums;

public enum AutoCalibrationStateEnums
{
    /// <summary>
    /// Pinned to -1, so Start is 0.
    /// </summary>
    NotInitialized = -1,
    Start,
    FineJitterTest,
    MediumJitterTest,
    CoarseJitterTest,
    FineAmplitudeCalibration,
    MediumAmplitudeCalibration,
    CoarseAmplitudeCalibration,
    FineOffsetsCalibration,
    MediumOffsetsCalibration,
    CoarseOffsetsCalibration,
    CaaMaa,
    Results,
    End,
    Unknown,
    /// <summary>
    /// Whole-run requests that the emulated encoder answers with a short point set.
    /// </summary>
    RunManualCalibration,
    RunAutoCalibration,
    RunAutoCalibrationFinal,
}
