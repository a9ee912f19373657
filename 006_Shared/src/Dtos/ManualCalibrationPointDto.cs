namespace Shared.Dtos
{
    /// <summary>
    /// One sine/cosine measurement point for manual calibration.
    /// </summary>
    /// <param name="Sin">sine voltage in mV</param>
    /// <param name="Cos">cosine voltage in mV</param>
    public record ManualCalibrationPointDto(double Sin, double Cos);
}
