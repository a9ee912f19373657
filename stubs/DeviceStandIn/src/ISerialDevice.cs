/*
 * Part of the device stand-in (stubs/DeviceStandIn), which replaces real devices on USB serial
 * ports (a Quadro encoder, a NanoMIC box). What SerialLine needs of a simulated device: where its
 * request frames start and end, and the reply to each.
 */
namespace DeviceStandIn;

public interface ISerialDevice
{
    /// <summary>The first byte of every request frame; bytes before it are dropped.</summary>
    byte FrameStart { get; }

    /// <summary>
    /// Length of the request frame at the start of the buffer, or null while not enough bytes
    /// have come to tell; 0 for a frame the device does not know.
    /// </summary>
    int? RequestLength(IReadOnlyList<byte> buffer);

    /// <summary>The reply to one request frame, or an empty array when the frame gets none.</summary>
    byte[] Handle(byte[] request);
}
