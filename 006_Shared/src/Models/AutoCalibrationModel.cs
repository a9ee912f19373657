/*
 * Carries an auto calibration's boolean result and an error text.
 */
namespace Shared.Models;

/// <summary>
/// Represents the result of an auto calibration.
/// </summary>
public class AutoCalibrationModel
{
    public bool Result { get; set; }
    public string Error { get; set; } = default!;
}
