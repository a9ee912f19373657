/*
 * Runs the emulated Quadro encoder, which the desktop driver factory hands out by default, through
 * its INCP interface without hardware. The tests cover its identity after connecting, successive
 * position reads, the signal amplitude, the calibration result lists, and settings written and
 * read back. Each test builds a fresh instance through CreateEmulation, which also checks that the
 * factory reports the same type it returned.
 */
using BusinessLogicLayer.Encoders;
using Shared.Code;
using Shared.Enums;

namespace BackendLibs.Tests;

/// <summary>
/// The emulated encoder the back end selects by default, through the driver factory.
/// </summary>
public class EmulatedEncoderTests
{
    /// <summary>
    /// Checks the instance's runtime type and the factory's own type report, so a mismatch between
    /// the two fails here rather than in a later assertion.
    /// </summary>
    private static INCP CreateEmulation()
    {
        var factory = new DesktopNCPFactory();
        INCP ncp = factory.GetNCPInstance();
        Assert.IsType<Emulation_Quadro_NCP>(ncp);
        Assert.Equal(NCPTYPE.Emulation_Quadro_NCP, factory.GetNCPTYPE());
        return ncp;
    }

    [Fact]
    public void ConnectsAndIdentifies()
    {
        INCP ncp = CreateEmulation();
        // The emulation accepts any port name; no serial port is opened.
        Assert.True(ncp.Connect("COM100"));
        Assert.True(ncp.IsCommunicationEstablished());
        Assert.True(ncp.IsCommunicationAlive());
        // The family is taken from the catalogue number, so this checks the text the emulation
        // reports as its catalogue number.
        Assert.Equal("VLP-140", Utilities.GetFamilyTypeFromCatalogNumber(ncp.GetCatlogNumber()));
        Assert.Equal("225100064", ncp.GetSerialNumber());
        Assert.Equal(ProtocolType.SSi, ncp.GetProtocol());
    }

    [Fact]
    public void PositionAdvancesAndSignalsStayOnTheCircle()
    {
        INCP ncp = CreateEmulation();
        // The encoder's own SSI resolution is passed back in, so the degrees and counts below are
        // converted at the same bit width.
        int bits = ncp.GetSsiResolution();
        Assert.True(ncp.GetPositionAndCounts(out double first, out int firstCounts, bits));
        Assert.True(ncp.GetPositionAndCounts(out double second, out int secondCounts, bits));
        // Two reads in a row give different counts, so the emulated position moves on each call.
        Assert.NotEqual(firstCounts, secondCounts);
        Assert.InRange(second, 0.0, 360.0);
        // The degrees must equal the counts converted at the same resolution, to nine decimals.
        Assert.Equal(Utilities.ConvertCountsToPosition(secondCounts, bits), second, 9);

        // The emulated amplitude is 300 mV on every reading.
        for (int i = 0; i < 5; i++)
        {
            Assert.True(ncp.GetSinCos(out int sin, out int cos));
            // The radius is computed in counts and converted to millivolts with the encoder's K
            // factor. Casting before multiplying keeps a large count from overflowing int
            // arithmetic.
            double radiusMv = Utilities.ConvertCountToMilliVolt(Math.Sqrt((double)sin * sin + (double)cos * cos), ncp.GetK());
            Assert.Equal(300.0, radiusMv, 0);
        }
    }

    [Fact]
    public void CalibrationStepsAndResultLists()
    {
        INCP ncp = CreateEmulation();
        var step = ncp.RunCalibrationStep(AutoCalibrationStateEnums.RunAutoCalibration);
        Assert.True(step.Result);

        // First the values before the calibration, then after it.
        var before = ncp.GetOffsetsList();
        // The second call returns the after-calibration list, so swapping these two calls would
        // make the magnitude check below fail.
        var after = ncp.GetOffsetsList();
        Assert.Equal(6, before.Count);
        Assert.Contains(before, p => p.Name == "Fine Sine Offset");
        // Only the first entry is compared: its magnitude must shrink after calibration.
        Assert.True(Math.Abs(after[0].Value) < Math.Abs(before[0].Value));
        Assert.Equal(new[] { "CAA", "MAA" }, ncp.GetCaaMaaList().Select(p => p.Name));
    }

    [Fact]
    public void KeepsTheSettingsWrittenToIt()
    {
        INCP ncp = CreateEmulation();
        Assert.True(ncp.SavePotentiometer(ChannelType.Fine, 40));
        Assert.True(ncp.SavePotentiometer(ChannelType.Coarse, 12));
        var pots = ncp.GetPotentiometerInfo();
        // Medium was never written and reads 32, while Fine and Coarse keep the values just saved.
        Assert.Equal((40, 32, 12), (pots.Fine, pots.Medium, pots.Coarse));

        Assert.True(ncp.SetMultiTurn(true, 12));
        Assert.Equal(12, ncp.GetMultiTurnSize());
        // A multi-turn size of 40 is refused where 12 was accepted.
        Assert.False(ncp.SetMultiTurn(true, 40));

        // Measurement range and working frequency are both written and then read back from the
        // same instance.
        Assert.True(ncp.SetCalibrationMeasurementRange(true));
        Assert.True(ncp.GetCalibrationMeasurementRange().LimitedSection);
        Assert.True(ncp.SetWorkingFrequency(30));
        Assert.Equal(30, ncp.GetWorkingFrequency());
    }
}
