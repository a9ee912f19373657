/*
 * Fixed data of the emulated encoder: a position-error curve, calibration step results and the
 * offset and CAA/MAA parameter lists before and after a calibration. Names match those of the
 * real Quadro driver, values are in encoder counts (CAA/MAA on a 32768-count circle).
 */
using Shared.Dtos;
using Shared.Models;

namespace Shared.Code;

public static class EmulationGeneratedData
{
    /// <summary>
    /// Emulated sampling rate of a calibration step, in samples per second.
    /// </summary>
    private const int SamplesPerSecond = 10000;

    /// <summary>
    /// One point per degree, X 0 to 359, Y the position error in arc seconds.
    /// </summary>
    public static List<PositionPointModel> GetPositionsPointList()
    {
        var points = new List<PositionPointModel>(360);
        for (int x = 0; x < 360; x++)
        {
            double rad = x * Math.PI / 180.0;
            double error = 3.0 * Math.Sin(rad) + 1.2 * Math.Sin(2 * rad + Math.PI / 6) + 0.4 * Math.Cos(4 * rad);
            points.Add(new PositionPointModel { X = x, Y = Math.Round(error, 3) });
        }
        return points;
    }

    /// <summary>
    /// The step takes as long as sampling pointsPerCycle points, then reports the given result.
    /// </summary>
    public static AutoCalibrationDto GetAutoCalibrationDto(bool success, string message, int pointsPerCycle)
    {
        Thread.Sleep(Math.Max(0, pointsPerCycle) * 1000 / SamplesPerSecond);
        return new AutoCalibrationDto(success, message);
    }

    public static List<ParameterModel> ReadOffsetsBeforeCalibration()
    {
        return Offsets(412, -367, 298, -254, 521, -433);
    }

    public static List<ParameterModel> ReadOffsetsAfterCalibration()
    {
        return Offsets(12, -9, 7, -6, 15, -11);
    }

    public static List<ParameterModel> ReadCaaMaaBeforeCalibration()
    {
        return CaaMaa(8011, 16573);
    }

    public static List<ParameterModel> ReadCaaMaaAfterCalibration()
    {
        return CaaMaa(8190, 16386);
    }

    private static List<ParameterModel> Offsets(int fineSin, int fineCos, int mediumSin, int mediumCos, int coarseSin, int coarseCos)
    {
        return new List<ParameterModel>
        {
            new() { Name = "Fine Sine Offset", Value = fineSin },
            new() { Name = "Fine Cosine Offset", Value = fineCos },
            new() { Name = "Medium Sine Offset", Value = mediumSin },
            new() { Name = "Medium Cosine Offset", Value = mediumCos },
            new() { Name = "Coarse Sine Offset", Value = coarseSin },
            new() { Name = "Coarse Cosine Offset", Value = coarseCos },
        };
    }

    private static List<ParameterModel> CaaMaa(int caa, int maa)
    {
        return new List<ParameterModel>
        {
            new() { Name = "CAA", Value = caa },
            new() { Name = "MAA", Value = maa },
        };
    }
}
