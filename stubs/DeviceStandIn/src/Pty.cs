/*
 * Part of the device stand-in (stubs/DeviceStandIn), which replaces a real Quadro encoder on a USB
 * serial port. Opens a Linux pseudo-terminal pair in raw mode: the stand-in reads and writes the
 * master side, and the back end opens the slave path (/dev/pts/N) as its serial port. The stand-in
 * keeps its own slave descriptor open, so the back end may close and reopen the port.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace DeviceStandIn;

public sealed class Pty : IDisposable
{
    [DllImport("libc.so.6", SetLastError = true)]
    private static extern int openpty(out int master, out int slave, byte[] name, IntPtr termios, IntPtr winsize);

    [DllImport("libc.so.6", SetLastError = true)]
    private static extern int tcgetattr(int fd, byte[] termios);

    [DllImport("libc.so.6")]
    private static extern void cfmakeraw(byte[] termios);

    [DllImport("libc.so.6", SetLastError = true)]
    private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);

    [DllImport("libc.so.6")]
    private static extern int close(int fd);

    private readonly int slaveFd;

    /// <summary>The path the back end opens as its serial port, e.g. /dev/pts/3.</summary>
    public string SlavePath { get; }

    /// <summary>The master side: what the back end writes is read here, and replies are written here.</summary>
    public FileStream Master { get; }

    public Pty()
    {
        byte[] name = new byte[256];
        if (openpty(out int masterFd, out slaveFd, name, IntPtr.Zero, IntPtr.Zero) != 0)
        {
            throw new IOException("openpty failed, errno " + Marshal.GetLastWin32Error());
        }
        // The termios structure is 60 bytes on Linux; the buffer leaves room.
        byte[] termios = new byte[128];
        if (tcgetattr(slaveFd, termios) == 0)
        {
            cfmakeraw(termios);
            tcsetattr(slaveFd, 0, termios);
        }
        SlavePath = System.Text.Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
        Master = new FileStream(new SafeFileHandle(masterFd, ownsHandle: true), FileAccess.ReadWrite, bufferSize: 0);
    }

    public void Dispose()
    {
        Master.Dispose();
        close(slaveFd);
    }
}
