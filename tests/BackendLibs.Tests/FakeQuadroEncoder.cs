using Communication.Quadro;
using Shared.Code;

namespace BackendLibs.Tests;

/// <summary>
/// A Quadro encoder in memory, answering the NCP frames (0xB0 command ... XOR checksum) the way
/// Quadro_NCP expects them. Parameters are a table; the position advances on each read.
/// </summary>
internal sealed class FakeQuadroEncoder : IEncoderPacketTransport
{
    public readonly Dictionary<byte, int> Parameters = new();
    public readonly List<byte[]> Received = new();
    public int Position = 1000;
    public short Sin = 3000, Cos = -4000;
    public int FirmwareVersion = 450;
    public uint ErrorFlags;
    /// <summary>Status bytes returned for the calibration step polls, in order; the last repeats.</summary>
    public Queue<byte> StepStatuses = new(new byte[] { 0 });
    public bool CorruptChecksums;

    public int PassToEncoder(byte[] tx, int txLength, byte[] rx, int readTimeoutMs = 1200, int maxBytesToRead = 1024)
    {
        byte[] frame = tx[..txLength];
        Received.Add(frame);
        byte[]? reply = Answer(frame);
        if (reply == null)
            return 0;
        if (CorruptChecksums)
            reply[^1] ^= 0xFF;
        reply.CopyTo(rx, 0);
        return reply.Length;
    }

    private static byte[] Word(int value) =>
        new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

    private static byte[] Reply(params byte[][] parts) => Utilities.AppendChecksum(parts.SelectMany(p => p).ToArray());

    private byte[]? Answer(byte[] f)
    {
        if (f.Length < 2 || f[0] != 0xB0)
            return null;
        byte cmd = f[1];
        switch (cmd)
        {
            case 0x01:
                return Reply(new byte[] { 0xB0, 0x01 }, Word(Position++));
            case 0x03:
                return Reply(new byte[] { 0xB0, 0x03, (byte)(Sin >> 8), (byte)Sin, (byte)(Cos >> 8), (byte)Cos });
            case 0x0A:
                Parameters[f[2]] = (f[3] << 24) | (f[4] << 16) | (f[5] << 8) | f[6];
                return Reply(new byte[] { 0xB0, 0x0A });
            case 0x0B:
                return Reply(new byte[] { 0xB0, 0x0B }, Word(Parameters.GetValueOrDefault(f[2])));
            case 0x0D:
            {
                int start = (f[2] << 8) | f[3], count = (f[4] << 8) | f[5];
                var values = Enumerable.Range(start, count).SelectMany(a => Word(Parameters.GetValueOrDefault((byte)a)));
                return Reply(new byte[] { 0xB0, 0x0D }, values.ToArray());
            }
            case 0x0E:
                return Reply(new byte[] { 0xB0, 0x0E, (byte)(ErrorFlags >> 16), (byte)(ErrorFlags >> 8), (byte)ErrorFlags });
            case 0x12:
                return Reply(new byte[] { 0xB0, 0x12 }, Word(FirmwareVersion));
            case 0x13:
                return new byte[] { 0xB0, 0x13, 0xA3 };
            case 0x15:
            {
                byte status = StepStatuses.Count > 1 ? StepStatuses.Dequeue() : StepStatuses.Peek();
                return Reply(new byte[] { 0xB0, 0x15, 0x01, f[7], status });
            }
            case 0x05 or 0x06 or 0x07 or 0x09 or 0x0F or 0x1C or 0x21:
                return Reply(new byte[] { 0xB0, cmd });
            default:
                return null;
        }
    }
}
