/*
 * Modes for manual Caa calibration, with explicit values 0, 1 and 2.
 */
namespace Shared.Enums;

public enum ManualCalibrationCaaMode
{
    FullRotation = 0,
    LimitedSection = 1,
    Free = 2,
}
