using BusinessLogicLayer.Encoders;
using Shared.Enums;
using static BusinessLogicLayer.Encoders.QuadroNcpCommand;

namespace BackendLibs.Tests;

/// <summary>
/// The real Quadro driver over an in-memory encoder: framing, checksums and the parameter jobs.
/// </summary>
public class QuadroDriverTests
{
    private static (Quadro_NCP ncp, FakeQuadroEncoder encoder) Connect()
    {
        var encoder = new FakeQuadroEncoder();
        encoder.Parameters[0x45] = 3;                          // firmware revision
        encoder.Parameters[0x46] = 0x564C50;                   // "VLP"
        encoder.Parameters[0x47] = 0x313430;                   // "140"
        encoder.Parameters[0x48] = 0x5348;                     // "SH"
        encoder.Parameters[0x50] = 21296;                      // "S0"
        encoder.Parameters[0x22] = 0x32323531;                 // "2251"
        encoder.Parameters[0x23] = 0x30303036;                 // "0006"
        var ncp = new Quadro_NCP();
        ncp.SetEncoderPacketTransport(encoder);
        Assert.True(ncp.Connect("fake"));
        return (ncp, encoder);
    }

    [Fact]
    public void ConnectsAndReadsIdentity()
    {
        var (ncp, encoder) = Connect();
        // The NCP mode entry frame: B0 13 58 37 25 mode checksum.
        Assert.Contains(encoder.Received, f => f.Length == 7 && f[1] == 0x13 && f[2] == 0x58 && f[5] == (byte)ProtocolMode.Ncp);
        Assert.True(ncp.IsCommunicationEstablished());
        Assert.Equal("4.5.3", ncp.GetFwVersionAsStr());
        Assert.Equal("VLP-140-SH-S0", ncp.GetCatlogNumber());
        Assert.Equal("22510006", ncp.GetSerialNumber());
        Assert.Equal("fake", ncp.Disconnect());
    }

    [Fact]
    public void ReadsPositionAndSignals()
    {
        var (ncp, encoder) = Connect();
        encoder.Position = 131072;
        Assert.True(ncp.GetPositionAndCounts(out double degrees, out int counts, 19, PositionUnit.Degree));
        Assert.Equal((131072, 90.0), (counts, degrees));
        Assert.True(ncp.GetSinCos(out int sin, out int cos));
        Assert.Equal((3000, -4000), (sin, cos));

        // A reply with a wrong checksum is refused.
        encoder.CorruptChecksums = true;
        Assert.False(ncp.GetSinCos(out _, out _));
    }

    [Fact]
    public void WritesAndReadsParameters()
    {
        var (ncp, encoder) = Connect();
        Assert.True(ncp.WriteParameter((byte)ParameterId.MidSineOffset, -123));
        Assert.Equal(-123, encoder.Parameters[0x28]);
        Assert.Equal(-123, ncp.GetMediumSineOffset());
        Assert.True(ncp.SetFineCosineOffset(77));
        Assert.Equal(77, ncp.ReadParameter((byte)ParameterId.PositionCosineOffset));
        Assert.True(ncp.ReadParameters(0x03, 2, out List<int> values));
        Assert.Equal(new[] { 0, 77 }, values);
        Assert.Equal(new[] { "Fine Cosine Offset", "Medium Sine Offset" }, ncp.GetOffsetsList().Select(p => p.Name));
    }

    [Fact]
    public void ErrorFlagsAndCalibrationStepStatus()
    {
        var (ncp, encoder) = Connect();
        encoder.ErrorFlags = 0x000120;
        Assert.True(ncp.ReadErrorFlags(out ErrorBits flags));
        Assert.Equal(ErrorBits.Ncp | ErrorBits.Flrl, flags);

        // The encoder reports Working twice, then Finished; the step byte is the 006 value.
        encoder.StepStatuses = new Queue<byte>(new byte[] { (byte)AutoCalibrationStatusEnums.Working, (byte)AutoCalibrationStatusEnums.Working, (byte)AutoCalibrationStatusEnums.Finished });
        Assert.True(ncp.RunCalibrationStep(AutoCalibrationStateEnums.FineJitterTest).Result);
        Assert.Equal((byte)AutoCalibrationStateEnums.FineJitterTest, encoder.Received.Last(f => f[1] == 0x15)[7]);

        encoder.StepStatuses = new Queue<byte>(new byte[] { (byte)AutoCalibrationStatusEnums.FailedJitter });
        var failed = ncp.RunCalibrationStep(AutoCalibrationStateEnums.MediumJitterTest);
        Assert.Equal((false, "FailedJitter"), (failed.Result, failed.Error));
    }
}
