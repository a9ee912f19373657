using BusinessLogicLayer.Encoders;
using Communication.Quadro;
using DeviceStandIn;
using Shared.Code;
using Shared.Enums;
using static BusinessLogicLayer.Encoders.QuadroNcpCommand;

namespace BackendLibs.Tests;

/// <summary>
/// The real Quadro driver on the device stand-in's Quadro encoder, handed each frame in memory:
/// framing, checksums and the parameter jobs. A test may change a reply before the driver reads it.
/// </summary>
public class QuadroDriverTests : IEncoderPacketTransport
{
    private readonly QuadroEncoderSimulator encoder = new();
    private readonly List<byte[]> received = new();
    private Func<byte[], byte[]> change = reply => reply;
    private readonly Quadro_NCP ncp = new();

    public QuadroDriverTests()
    {
        ncp.SetEncoderPacketTransport(this);
        Assert.True(ncp.Connect("stand-in"));
    }

    public int PassToEncoder(byte[] tx, int txLength, byte[] rx, int readTimeoutMs = 1200, int maxBytesToRead = 1024)
    {
        received.Add(tx[..txLength]);
        byte[] reply = change(encoder.Handle(tx[..txLength]));
        reply.CopyTo(rx, 0);
        return reply.Length;
    }

    [Fact]
    public void ConnectsAndReadsIdentity()
    {
        // The NCP mode entry frame: B0 13 58 37 25 mode checksum.
        Assert.Contains(received, f => f.Length == 7 && f[1] == 0x13 && f[2] == 0x58 && f[5] == (byte)ProtocolMode.Ncp);
        Assert.True(ncp.IsCommunicationEstablished());
        // Firmware 5, revision 2; the catalogue and serial words as the stand-in packs them.
        Assert.Equal("5.2", ncp.GetFwVersionAsStr());
        Assert.Equal("VLP-170-SH-S0-SIM", ncp.GetCatlogNumber());
        Assert.Equal("SIM00001", ncp.GetSerialNumber());
        Assert.Equal("stand-in", ncp.Disconnect());
    }

    [Fact]
    public void ReadsPositionAndSignals()
    {
        Assert.True(ncp.GetPositionAndCounts(out double degrees, out int counts, 19, PositionUnit.Degree));
        Assert.Equal(counts * 360.0 / (1 << 19), degrees, 6);
        // The stand-in's 350 mV circle (4874 counts) around its built-in offsets of 40 and -25.
        Assert.True(ncp.GetSinCos(out int sin, out int cos));
        Assert.InRange(Math.Sqrt(Math.Pow(sin - 40, 2) + Math.Pow(cos + 25, 2)), 4873, 4876);

        // A reply with a wrong checksum is refused.
        change = reply => [.. reply[..^1], (byte)(reply[^1] ^ 0xFF)];
        Assert.False(ncp.GetSinCos(out _, out _));
    }

    [Fact]
    public void WritesAndReadsParameters()
    {
        Assert.True(ncp.WriteParameter((byte)ParameterId.MidSineOffset, -123));
        Assert.Equal(-123, ncp.GetMediumSineOffset());
        Assert.True(ncp.SetFineCosineOffset(77));
        Assert.Equal(77, ncp.ReadParameter((byte)ParameterId.PositionCosineOffset));
        Assert.True(ncp.ReadParameters(0x03, 2, out List<int> values));
        Assert.Equal(new[] { 0, 77 }, values);
        // 300 registers in one request: a 1203-byte reply, longer than the 1024-byte default.
        Assert.True(ncp.ReadParameters(0x00, 300, out values));
        Assert.Equal(300, values.Count);
        Assert.Equal(new[] { "Fine Cosine Offset", "Medium Sine Offset" }, ncp.GetOffsetsList().Select(p => p.Name));
    }

    [Fact]
    public void ErrorFlagsAndCalibrationStepStatus()
    {
        change = reply => reply[1] == 0x0E ? Utilities.AppendChecksum([0xB0, 0x0E, 0x00, 0x01, 0x20]) : reply;
        Assert.True(ncp.ReadErrorFlags(out ErrorBits flags));
        Assert.Equal(ErrorBits.Ncp | ErrorBits.Flrl, flags);

        // Firmware 410 is version 4.1, whose bit 21 is the VDD error (from 4.2 on the MT error).
        change = reply => reply[1] == 0x12 ? Utilities.AppendChecksum([0xB0, 0x12, 0x00, 0x00, 0x01, 0x9A]) : reply;
        Assert.Equal("VDD Error", ncp.GetErrorFlags()!.Bits[21].Name);

        // The stand-in finishes each step at once; the step byte is the 006 value.
        Assert.True(ncp.RunCalibrationStep(AutoCalibrationStateEnums.FineJitterTest).Result);
        Assert.Equal((byte)AutoCalibrationStateEnums.FineJitterTest, received.Last(f => f[1] == 0x15)[7]);

        // A step the encoder reports failed: the status byte (before the checksum) is changed.
        change = reply => reply[1] == 0x15 ? Utilities.AppendChecksum([.. reply[..^2], (byte)AutoCalibrationStatusEnums.FailedJitter]) : reply;
        var failed = ncp.RunCalibrationStep(AutoCalibrationStateEnums.MediumJitterTest);
        Assert.Equal((false, "FailedJitter"), (failed.Result, failed.Error));
    }
}
