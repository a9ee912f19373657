/*
 * Part of the device stand-in (stubs/DeviceStandIn), which replaces a real Quadro encoder or
 * NanoMIC box on a USB serial port. Serves a simulated device (by default the Quadro encoder) on a
 * pseudo-terminal: gathers the bytes the back end writes into request frames and writes each reply
 * back. Runs on a background thread until disposed.
 */
namespace DeviceStandIn;

public sealed class SerialLine : IDisposable
{
    private readonly Pty pty = new Pty();
    private readonly ISerialDevice device;
    private readonly Thread reader;

    /// <summary>The serial port name the back end connects to.</summary>
    public string PortName => pty.SlavePath;

    public SerialLine() : this(new QuadroEncoderSimulator())
    {
    }

    public SerialLine(ISerialDevice device)
    {
        this.device = device;
        reader = new Thread(Serve) { IsBackground = true, Name = "DeviceStandIn" };
        reader.Start();
    }

    private void Serve()
    {
        var buffer = new List<byte>();
        byte[] chunk = new byte[1024];
        try
        {
            while (true)
            {
                int read = pty.Master.Read(chunk, 0, chunk.Length);
                if (read <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                buffer.AddRange(chunk.AsSpan(0, read).ToArray());
                while (buffer.Count > 0)
                {
                    if (buffer[0] != device.FrameStart)
                    {
                        buffer.RemoveAt(0);
                        continue;
                    }
                    int? length = device.RequestLength(buffer);
                    if (length == 0)
                    {
                        // An unknown command: drop what has come.
                        buffer.Clear();
                        break;
                    }
                    if (length is null || buffer.Count < length)
                    {
                        break;
                    }
                    byte[] request = buffer.GetRange(0, length.Value).ToArray();
                    buffer.RemoveRange(0, length.Value);
                    byte[] reply = device.Handle(request);
                    if (reply.Length > 0)
                    {
                        pty.Master.Write(reply, 0, reply.Length);
                        pty.Master.Flush();
                    }
                }
            }
        }
        catch (Exception ex) when (ex is IOException or ObjectDisposedException)
        {
            // The line was closed.
        }
    }

    public void Dispose() => pty.Dispose();
}
