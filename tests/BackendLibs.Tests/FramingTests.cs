/*
 * Checks byte-level framing against fixed expected arrays: building and parsing the NanoMIC
 * command header, building a TELTANOR packet with its length and CRC, an STM32 bootloader erase
 * answered by a scripted device on a pseudo-terminal, and serial device discovery from a sysfs
 * tree faked in a temp directory. In the bootloader test the device side runs on its own task, so
 * the client's reads and the device's delays interleave as they would on a line.
 */
using Communication;
using Communication.TELTANOR;
using CommunicationLayer.DalteTix;
using DeviceStandIn;
using Shared.Code;

namespace BackendLibs.Tests;

/// <summary>
/// 010's frames: NanoMIC command header, TELTANOR packet with CRC, the bootloader's erase, and the
/// device list off Windows.
/// </summary>
public class FramingTests
{
    [Fact]
    public void NanoMicHeaderBuildsAndParses()
    {
        var header = new NanoMIC.NanoMicCommandHeader();
        // Four data bytes give a length byte of 5, one more than the data, followed by command
        // 0x05 and the data itself.
        byte[] frame = header.GenerateCommand(NanoMIC.NanoMic_Commands.ReadParameters, new byte[] { 1, 2, 3, 4 }, 4);
        Assert.Equal(new byte[] { 0xB2, 0, 0, 0, 5, 0x05, 1, 2, 3, 4 }, frame);

        var reply = header.ParseHeader(new byte[] { 0xB2, 0, 0, 0, 10, 0x05, 0 });
        // A length byte of 10 yields a data length of 8, two less than the length.
        Assert.Equal((10, 8, 0x05), (reply.Value_Length, reply.Value_DataLength, reply.Value_Command));
        Assert.Equal(NanoMIC.NanoMic_ReturnStatus.HOST_NCP_SUCCESS, reply.Value_Status);
        // A six-byte buffer is one byte shorter than the seven-byte reply above and is rejected
        // with an exception.
        Assert.Throws<ArgumentException>(() => header.ParseHeader(new byte[6]));
    }

    [Fact]
    public void TeltanorPacketCarriesLengthAndCrc()
    {
        // The port name points nowhere, and constructing the link does not open it, so building a
        // packet needs no device.
        using var link = new TELTANOR_Communication("/dev/null-port-for-tests");
        Assert.False(link.IsPortOpen());
        byte[] packet = link.CreatePacket(0x21, new byte[] { 0x10, 0x20 });
        // Two 0xAA sync bytes come first, then a big-endian length of 5, which counts the command
        // byte, two data bytes and the two CRC bytes.
        Assert.Equal(new byte[] { 0xAA, 0xAA, 0x00, 0x05, 0x21, 0x10, 0x20 }, packet[..7]);
        ushort crc = Utilities.CalculateCRC(packet, 7);
        // The CRC covers the first seven bytes and is appended high byte first.
        Assert.Equal(new[] { (byte)(crc >> 8), (byte)crc }, packet[7..]);
    }

    [Fact]
    public void BootloaderEraseWaitsLongerThanReadTimeoutForItsFinalAck()
    {
        // A bootloader on a pseudo-terminal ACKs the erase header at once and the erase itself
        // only after 600 ms, three times the client's 200 ms read timeout.
        using var pty = new Pty();
        // This task plays the device; it returns the seven request bytes it read so they can be
        // checked after the client finishes.
        var device = Task.Run(() =>
        {
            byte[] request = new byte[7];
            // The first two bytes are the erase header, and they are acknowledged before the rest
            // is read.
            pty.Master.ReadExactly(request, 0, 2);
            pty.Master.Write(new byte[] { 0x79 });
            pty.Master.ReadExactly(request, 2, 5);
            // Sleeping delays the final acknowledgement past three client read timeouts, so the
            // client has to keep waiting.
            Thread.Sleep(600);
            pty.Master.Write(new byte[] { 0x79 });
            return request;
        });
        using var boot = new Stm32BootloaderClient(pty.SlavePath, readTimeoutMs: 200);

        // LastError is shown as the failure message if the erase reports false.
        Assert.True(boot.SendExtendedErasePages(1), boot.LastError);
        // The second header byte is the bitwise complement of the first (0x44 ^ 0xFF = 0xBB);
        // device.Result also waits for the device task to finish.
        Assert.Equal(new byte[] { 0x44, 0xBB, 0, 0, 0, 0, 0 }, device.Result);
    }

    [Fact]
    public void DevicesComeFromSysfsOffWindows()
    {
        // The tree is built under a fresh temp directory that is passed as the sysfs root, so the
        // real /sys is never read.
        string root = Directory.CreateTempSubdirectory("sysfs").FullName;
        try
        {
            // /sys/devices/.../1-2 (hub) / 1-2.3 (USB device) / 1-2.3:1.0 (interface) / ttyUSB0
            string hub = Path.Combine(root, "devices", "usb1", "1-2");
            // Writes idVendor and idProduct with a trailing newline, then links
            // class/tty/<tty>/device to the tty's device directory. For ACM the link points at the
            // interface directory itself; otherwise it points one level deeper, into a tty
            // subdirectory.
            void UsbDevice(string name, string vid, string pid, string tty, bool acm)
            {
                string device = Path.Combine(hub, name);
                string ttyDevice = acm ? Path.Combine(device, name + ":1.0") : Path.Combine(device, name + ":1.0", tty);
                Directory.CreateDirectory(ttyDevice);
                File.WriteAllText(Path.Combine(device, "idVendor"), vid + "\n");
                File.WriteAllText(Path.Combine(device, "idProduct"), pid + "\n");
                string classEntry = Path.Combine(root, "class", "tty", tty);
                Directory.CreateDirectory(classEntry);
                File.CreateSymbolicLink(Path.Combine(classEntry, "device"), ttyDevice);
            }
            UsbDevice("1-2.1", "03eb", "2404", "ttyACM0", acm: true);
            UsbDevice("1-2.2", "0403", "6014", "ttyUSB0", acm: false);
            // A tty class entry with no device link stands for a plain serial port and must not
            // appear in the result.
            Directory.CreateDirectory(Path.Combine(root, "class", "tty", "ttyS0"));

            var devices = DeviceDetector.GetComDevicesFromSysfs(root);

            // Only the two USB ttys are listed, in this order, each labelled from its vendor and
            // product pair.
            Assert.Equal(new[] { "/dev/ttyACM0 (NanoMIC)", "/dev/ttyUSB0 (FTDI/BlueBox Encoder)" }, devices.Select(d => d.ToString()));
            // Both devices sit under hub 1-2, which is reported as their USB location.
            Assert.All(devices, d => Assert.Equal("1-2", d.UsbLocationPath));
            // The encoder port for the NanoMIC is found among the detected devices; here it is the
            // other device under the same hub.
            Assert.True(DeviceDetector.TryFindEncoderForNanoMic("/dev/ttyACM0", devices, out string? encoderPort));
            Assert.Equal("/dev/ttyUSB0", encoderPort);
        }
        finally
        {
            // Deleted recursively in finally, so the temp tree is removed even when an assertion
            // fails.
            Directory.Delete(root, true);
        }
    }
}
