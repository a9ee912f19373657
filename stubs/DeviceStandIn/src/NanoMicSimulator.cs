/*
 * Part of the device stand-in (stubs/DeviceStandIn), which replaces a real NanoMIC test interface
 * box on a USB serial port, with a Quadro encoder on its encoder line (a QuadroEncoderSimulator).
 * It speaks the box's protocol as 010's NanoMIC classes frame it: a request is 0xB2, a 4-byte
 * big-endian length (command byte plus payload), the command byte and the payload; a reply is
 * 0xB2, the length (command, status and data), the echoed command, a status byte (0 = success) and
 * the data. Multi-byte fields are big-endian. It answers:
 *   0x01 PassToEncoder: the encoder frame after the 16-bit timeout and reply limit goes to the
 *        encoder, and its reply (no more than the limit) comes back; an unpowered encoder gives none;
 *   0x02 ReadUUTPositionBuffer: the last N samples of the encoder's position word, one every SSI
 *        time interval (parameter 1, in microseconds), cut to the SSI bit count (parameter 8),
 *        each as a 32-bit word in the byte order NanoMicBll reads it (this machine's);
 *   0x04 WriteParameters (16-bit count, 16-bit first index, 32-bit values), 0x05 ReadParameters
 *        (16-bit count, 16-bit first index) and 0x06 ApplyChanges, which puts the written
 *        values into effect.
 * Other commands get status 4 (unknown command), a payload of the wrong size status 5, and
 * sampling while the box is in NCP mode (parameter 5 = 0) status 6. The encoder is powered while
 * external power (parameter 4) or encoder power (parameter 6) is on. The A/B counter mode is not
 * simulated apart: in every sampling mode the box samples the encoder's SSI / BiSS-C word.
 */
namespace DeviceStandIn;

public class NanoMicSimulator : ISerialDevice
{
    private const byte FrameType = 0xB2;
    private const byte StatusSuccess = 0;
    private const byte StatusUnknownCommand = 4;
    private const byte StatusWrongLength = 5;
    private const byte StatusUnknownRequest = 6;

    private const int SsiTimeInterval = 1;
    private const int ExternalPower = 4;
    private const int Mode = 5;
    private const int EncoderPower = 6;
    private const int SsiNumberOfBits = 8;

    private readonly QuadroEncoderSimulator encoder = new QuadroEncoderSimulator();

    /// <summary>The values in effect: at power-up NCP mode, power off, SSI at 1 MHz every 100 us.</summary>
    private readonly Dictionary<int, int> parameters = new()
    {
        [SsiTimeInterval] = 100,
        [3] = 1_000_000,        // SSI clock frequency
        [ExternalPower] = 0,
        [Mode] = 0,
        [EncoderPower] = 0,
        [SsiNumberOfBits] = 32,
        [21] = 1, [22] = 2, [23] = 1, // firmware version and revision, hardware revision
    };

    /// <summary>Values written and not yet applied.</summary>
    private readonly Dictionary<int, int> written = new();

    byte ISerialDevice.FrameStart => FrameType;

    public int? RequestLength(IReadOnlyList<byte> buffer)
    {
        if (buffer.Count < 5)
        {
            return null;
        }
        long length = ((long)buffer[1] << 24) | ((long)buffer[2] << 16) | ((long)buffer[3] << 8) | buffer[4];
        // A frame longer than the protocol's 16-bit fields allow is no frame: drop it.
        return length is < 1 or > 0x1_0000 ? 0 : 5 + (int)length;
    }

    public byte[] Handle(byte[] request)
    {
        byte command = request[5];
        byte[] payload = request[6..];
        switch (command)
        {
            case 0x01:
                {
                    if (payload.Length < 5)
                    {
                        return Reply(command, StatusWrongLength, []);
                    }
                    int maxBytes = (payload[2] << 8) | payload[3];
                    byte[] tx = payload[4..];
                    bool powered = parameters[ExternalPower] != 0 || parameters[EncoderPower] != 0;
                    // A frame the encoder does not know, or one it leaves unanswered, gives an empty reply.
                    byte[] rx = powered && QuadroEncoderSimulator.RequestLength(tx) == tx.Length ? encoder.Handle(tx) : [];
                    return Reply(command, StatusSuccess, rx[..Math.Min(rx.Length, maxBytes)]);
                }
            case 0x02:
                {
                    if (payload.Length != 4)
                    {
                        return Reply(command, StatusWrongLength, []);
                    }
                    if (parameters[Mode] == 0)
                    {
                        return Reply(command, StatusUnknownRequest, []);
                    }
                    int count = Int32(payload, 0);
                    double now = encoder.Seconds;
                    double interval = parameters[SsiTimeInterval] / 1e6;
                    ulong mask = (1UL << Math.Clamp(parameters[SsiNumberOfBits], 0, 32)) - 1;
                    var data = new List<byte>(count * 4);
                    for (int i = 0; i < count; i++)
                    {
                        uint word = (uint)(encoder.PositionWord(now - (count - 1 - i) * interval) & mask);
                        data.AddRange(BitConverter.GetBytes(word));
                    }
                    return Reply(command, StatusSuccess, [.. data]);
                }
            case 0x04:
                {
                    if (payload.Length < 4 || payload.Length != 4 + 4 * ((payload[0] << 8) | payload[1]))
                    {
                        return Reply(command, StatusWrongLength, []);
                    }
                    int first = (payload[2] << 8) | payload[3];
                    for (int at = 4; at < payload.Length; at += 4)
                    {
                        written[first + (at - 4) / 4] = Int32(payload, at);
                    }
                    return Reply(command, StatusSuccess, []);
                }
            case 0x05:
                {
                    if (payload.Length != 4)
                    {
                        return Reply(command, StatusWrongLength, []);
                    }
                    int count = (payload[0] << 8) | payload[1];
                    int first = (payload[2] << 8) | payload[3];
                    var data = new List<byte>(count * 4);
                    for (int i = 0; i < count; i++)
                    {
                        int value = parameters.GetValueOrDefault(first + i);
                        data.AddRange([(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value]);
                    }
                    return Reply(command, StatusSuccess, [.. data]);
                }
            case 0x06:
                foreach (var (index, value) in written)
                {
                    parameters[index] = value;
                }
                written.Clear();
                return Reply(command, StatusSuccess, []);
            default:
                return Reply(command, StatusUnknownCommand, []);
        }
    }

    private static int Int32(byte[] bytes, int at) => (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];

    /// <summary>0xB2, the length of command, status and data, the command, the status and the data.</summary>
    private static byte[] Reply(byte command, byte status, byte[] data)
    {
        int length = 2 + data.Length;
        return [FrameType, (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length, command, status, .. data];
    }
}
