using BusinessLogicLayer.Encoders;

namespace BackendLibs.Tests;

/// <summary>
/// The manual calibration maths on signals made from a known geometry.
/// </summary>
public class CalibrationMathsTests
{
    private static (double[] sin, double[] cos) Circle(double radius, double sinOffset, double cosOffset, int points = 72)
    {
        var angles = Enumerable.Range(0, points).Select(i => i * 2 * Math.PI / points).ToArray();
        return (angles.Select(a => radius * Math.Sin(a) + sinOffset).ToArray(),
                angles.Select(a => radius * Math.Cos(a) + cosOffset).ToArray());
    }

    [Fact]
    public void BothOffsetSearchesFindTheCircleCentre()
    {
        var (sin, cos) = Circle(1000, 120, -80);

        Assert.True(ManualCalibrationAlgorithms.CalculateOffsets(sin, cos, ManualCalibrationAlgorithms.OffsetsFinalStep,
            out double sineShift, out double cosineShift, out double radius));
        Assert.Equal(-120, sineShift, 0);
        Assert.Equal(80, cosineShift, 0);
        Assert.InRange(radius, 998, 1002);

        Assert.True(Calibration.CalculateOffsets(sin, cos, 1.0, out double sineOffset, out double cosineOffset, out double fitted));
        Assert.Equal(120, Math.Abs(sineOffset), 0);
        Assert.Equal(80, Math.Abs(cosineOffset), 0);
        Assert.Equal(1000, fitted, 0);

        Assert.False(ManualCalibrationAlgorithms.CalculateOffsets(sin, cos[..10], 1.0, out _, out _, out _));
    }

    [Fact]
    public void AnglesRoundnessAndRounding()
    {
        Assert.Equal(90, ManualCalibrationAlgorithms.ElectricAngleDeg(1, 0), 9);
        Assert.Equal(270, ManualCalibrationAlgorithms.ElectricAngleDeg(-1, 0), 9);
        Assert.Equal(98, ManualCalibrationAlgorithms.RoundnessPercent(new[] { 99.0, 101.0, 100.0 }), 9);
        Assert.Equal(3, ManualCalibrationAlgorithms.RoundToInt(2.5));
        Assert.Equal(-3, ManualCalibrationAlgorithms.RoundToInt(-2.5));
    }

    [Theory]
    [InlineData(0.0)]
    [InlineData(2.5)]
    public void CaaIsTheShiftOfTheCoarseChannel(double shift)
    {
        // Fine and coarse electric angles of one mechanical turn, the coarse channel shifted. With
        // ECRs 64 and 3 a shift is told apart only within ±2.8 coarse degrees (half of a third of
        // the 5.625° mechanical fine period, times 3); larger ones come back modulo 5.625°.
        const double fineEcr = 64, coarseEcr = 3;
        var mech = Enumerable.Range(0, 40).Select(i => i * 9.0 + 1.3).ToArray();
        double[] fine = mech.Select(m => m * fineEcr % 360).ToArray();
        double[] coarse = mech.Select(m => (m * coarseEcr + shift) % 360).ToArray();

        Assert.True(ManualCalibrationAlgorithms.CalculateCaa(fine, coarse, fineEcr, coarseEcr, out double caa, out bool overflow, out _));
        Assert.False(overflow);
        Assert.Equal(shift, caa, 6);
    }
}
