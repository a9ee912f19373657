/*
 * Outcome codes of an automatic calibration run.
 */
namespace Shared.Enums;

public enum AutoCalibrationStatusEnums
{
    Finished,
    Working,
    /// <summary>
    /// Each Failed member is a separate failure reason.
    /// </summary>
    FailedFeatureDisabled,
    FailedTimeout,
    FailedNominalAmpError,
    FailedRadiiLimits,
    FailedOffsetesLimits,
    FailedRoundness,
    FailedJitter,
    FailedAngleAdjustmentError,
    FailedInterchannelError,
    Unknown,
}
