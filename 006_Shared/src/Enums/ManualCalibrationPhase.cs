/*
 * Phases of manual calibration; Idle is 0, so a new value starts idle.
 */
namespace Shared.Enums;

/// <summary>
/// Steuert den Ablauf des manuellen Caa- und MaaKomp-Prozesses.
/// </summary>
public enum ManualCalibrationPhase
{
    Idle,
    Sampling,
    Calculated,
    Failed,
    Applying,
    Applied,
}
