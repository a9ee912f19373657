/*
 * Part of the device stand-in (stubs/DeviceStandIn), which replaces a real Quadro encoder. A plain
 * simulated encoder answering the NCP frames that 012's Quadro_NCP sends (0xB0 <command> ...
 * <XOR checksum>), as read from that driver: entry into NCP mode, position, electrical angle,
 * sin/cos, NM index, resets, parameter reads and writes, error flags, firmware version,
 * calibration steps, potentiometer and temperature; and the position word of its SSI / BiSS-C
 * line, which a NanoMIC box samples (NanoMicSimulator). The shaft turns by itself, slowly
 * and stepwise (it moves by an eighth of a turn, then holds still), so sampled sin/cos points run
 * round the circle and the CAA points can be taken at rest. Parameter values are sample values of a
 * three-channel encoder with catalogue number VLP-170-SH-S0-SIM.
 */
namespace DeviceStandIn;

public class QuadroEncoderSimulator : ISerialDevice
{
    /// <summary>mV per count of the sin/cos values, as the driver's K.</summary>
    private const double K = 7.1806618e-5;
    private const double AmplitudeMv = 350;
    /// <summary>The shaft turns by one step in MoveSeconds, then holds still for HoldSeconds.</summary>
    private const double StepTurns = 1.0 / 8;
    private const double MoveSeconds = 1;
    private const double HoldSeconds = 2;
    private const int OutputResolutionBits = 19;
    private const int FirmwareVersion = 5;

    private readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    private readonly Dictionary<byte, int> parameters = new()
    {
        [0x02] = 3,     // coarse ECR
        [0x05] = 64,    // fine ECR
        [0x06] = 1200,  // CAA
        [0x09] = 2,     // output resolution code: 19 bit with the fine ECR above
        [0x10] = 1,     // built-in test on
        [0x2B] = 16,    // medium ECR
        [0x2C] = 1,     // medium channel present
        [0x40] = 1,     // protocol SSI
        [0x45] = 2,     // firmware revision
        [0x46] = Pack("VLP"), [0x47] = Pack("170"), [0x48] = Pack("SH"), [0x49] = Pack("S0"), [0x50] = Pack("SIM"),
        [0x22] = Pack("SIM0"), [0x23] = Pack("0001"),
    };

    /// <summary>Which channel the sin/cos and electrical angle come from: 0x05 fine, 0x07 medium, 0x06 coarse.</summary>
    private byte channelMode = 0x05;

    private static int Pack(string text)
    {
        int value = 0;
        foreach (char c in text)
        {
            value = (value << 8) | c;
        }
        return value;
    }

    /// <summary>
    /// Length of the request frame that starts with 0xB0 and this command, or null while not enough
    /// bytes have come to tell; 0 for an unknown command.
    /// </summary>
    public static int? RequestLength(IReadOnlyList<byte> buffer)
    {
        if (buffer.Count < 2)
        {
            return null;
        }
        switch (buffer[1])
        {
            case 0x01: case 0x02: case 0x03: case 0x04: case 0x05: case 0x06: case 0x07:
            case 0x0E: case 0x0F: case 0x12: case 0x1C: case 0x22: case 0x28:
                return 3;
            case 0x09: case 0x0B: case 0x10: case 0x16:
                return 4;
            case 0x21:
                return 5;
            case 0x0D: case 0x11: case 0x13:
                return 7;
            case 0x0A:
                return 9;
            case 0x15:
                return 9;
            case 0x0C:
                return buffer.Count < 4 ? null : 7 + 4 * ((buffer[2] << 8) | buffer[3]);
            default:
                return 0;
        }
    }

    byte ISerialDevice.FrameStart => 0xB0;

    int? ISerialDevice.RequestLength(IReadOnlyList<byte> buffer) => RequestLength(buffer);

    /// <summary>The reply to one request frame, or an empty array when the frame gets none.</summary>
    public byte[] Handle(byte[] request)
    {
        byte command = request[1];
        double turns = ShaftTurns(clock.Elapsed.TotalSeconds);
        switch (command)
        {
            case 0x01:
                return Reply(command, Int32(AbsoluteCounts(turns)));
            case 0x02:
                return Reply(command, UInt16((int)(Frac(turns * ChannelEcr()) * 32768)));
            case 0x03:
                {
                    double phase = 2 * Math.PI * Frac(turns * ChannelEcr());
                    double amplitude = AmplitudeMv / 1000.0 / K;
                    // A small built-in offset, so that offset calibration has something to find.
                    short sin = (short)Math.Round(amplitude * Math.Sin(phase) + 40);
                    short cos = (short)Math.Round(amplitude * Math.Cos(phase) - 25);
                    return Reply(command, [.. UInt16(sin), .. UInt16(cos)]);
                }
            case 0x04:
                return Reply(command, UInt16((int)(Frac(turns) * parameters.GetValueOrDefault((byte)0x02))));
            case 0x05: case 0x06: case 0x07:
                channelMode = command;
                return Reply(command, []);
            case 0x0B:
                return Reply(command, Int32(parameters.GetValueOrDefault(request[2])));
            case 0x0A:
                parameters[request[2]] = (request[3] << 24) | (request[4] << 16) | (request[5] << 8) | request[6];
                return Reply(command, []);
            case 0x0C:
                {
                    int count = (request[2] << 8) | request[3];
                    int address = (request[4] << 8) | request[5];
                    for (int i = 0; i < count; i++)
                    {
                        int at = 6 + 4 * i;
                        parameters[(byte)(address + i)] = (request[at] << 24) | (request[at + 1] << 16) | (request[at + 2] << 8) | request[at + 3];
                    }
                    return Reply(command, []);
                }
            case 0x0D:
                {
                    int address = (request[2] << 8) | request[3];
                    int count = (request[4] << 8) | request[5];
                    var values = new List<byte>();
                    for (int i = 0; i < count; i++)
                    {
                        values.AddRange(Int32(parameters.GetValueOrDefault((byte)(address + i))));
                    }
                    return Reply(command, [.. values]);
                }
            case 0x0E:
                return Reply(command, [0, 0, 0]);
            case 0x12:
                return Reply(command, Int32(FirmwareVersion));
            case 0x13:
                // 0xB0 0x13 0xA3: NCP mode entered.
                return Reply(command, []);
            case 0x15:
                // Subcommand echo, the step, and status 0 (finished).
                return Reply(command, [request[6], request[7], 0]);
            case 0x16:
                return Reply(command, [request[2], .. Int32(AbsoluteCounts(turns))]);
            case 0x22:
                return Reply(command, [35, 0]);
            case 0x28:
                return Reply(command, [64, 1]);
            case 0x09: case 0x0F: case 0x1C: case 0x21:
                return Reply(command, []);
            default:
                // 0x10 and 0x11 (protocol switches) and unknown commands get no answer.
                return [];
        }
    }

    /// <summary>Seconds on the encoder's clock, the time base of its turning shaft.</summary>
    public double Seconds => clock.Elapsed.TotalSeconds;

    /// <summary>
    /// The position word the encoder clocks out on its position line at this many seconds of its
    /// clock, laid out as 012's OperationalModeDecoder reads it. Parameter 0x40 = 1 gives SSI:
    /// [built-in test error bit, 0][multi-turn][single-turn]; else BiSS-C: [1010][multi-turn]
    /// [single-turn][error, warning: 1 = not raised][CRC-6 of x^6+x+1 over position and status,
    /// inverted]. The multi-turn field is there when parameter 0x26 has bit 0 set, (0x26 &amp;
    /// 0x7C) &gt;&gt; 2 bits wide.
    /// </summary>
    public uint PositionWord(double seconds)
    {
        double turns = ShaftTurns(seconds);
        int flags = parameters.GetValueOrDefault((byte)0x26);
        int multiTurnBits = (flags & 0x01) != 0 ? (flags & 0x7C) >> 2 : 0;
        ulong position = (((ulong)Math.Floor(turns) & ((1UL << multiTurnBits) - 1)) << OutputResolutionBits) | (uint)AbsoluteCounts(turns);
        if (parameters.GetValueOrDefault((byte)0x40) == 1)
        {
            return (uint)position;
        }
        int frameBits = multiTurnBits + OutputResolutionBits + 2;
        ulong frame = (position << 2) | 0b11;
        uint crc = 0;
        for (int i = frameBits - 1; i >= 0; i--)
        {
            uint feedback = (uint)(frame >> i & 1) ^ (crc >> 5);
            crc = ((crc << 1) & 0x3F) ^ (feedback * 0x03);
        }
        return (uint)((0b1010UL << (frameBits + 6)) | (frame << 6) | (~crc & 0x3F));
    }

    /// <summary>
    /// Turns made by the shaft after this many seconds: it moves and stops by turns, so offset
    /// sampling sees it turning and CAA sampling finds it still.
    /// </summary>
    private static double ShaftTurns(double seconds)
    {
        double cycle = MoveSeconds + HoldSeconds;
        double steps = Math.Floor(seconds / cycle);
        return (steps + Math.Min(seconds - steps * cycle, MoveSeconds) / MoveSeconds) * StepTurns;
    }

    private double ChannelEcr() => channelMode switch
    {
        0x07 => parameters.GetValueOrDefault((byte)0x2B),
        0x06 => parameters.GetValueOrDefault((byte)0x02),
        _ => parameters.GetValueOrDefault((byte)0x05),
    };

    private static int AbsoluteCounts(double turns) => (int)(Frac(turns) * (1 << OutputResolutionBits));

    private static double Frac(double value) => value - Math.Floor(value);

    private static byte[] Int32(int value) => [(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value];

    private static byte[] UInt16(int value) => [(byte)(value >> 8), (byte)value];

    /// <summary>0xB0, the command, the payload and the XOR checksum of all of them.</summary>
    private static byte[] Reply(byte command, byte[] payload)
    {
        byte[] frame = [0xB0, command, .. payload, 0];
        byte checksum = 0;
        for (int i = 0; i < frame.Length - 1; i++)
        {
            checksum ^= frame[i];
        }
        frame[^1] = checksum;
        return frame;
    }
}
