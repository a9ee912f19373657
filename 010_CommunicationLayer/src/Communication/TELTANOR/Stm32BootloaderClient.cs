/*
 * Drives the STM32 UART bootloader over one serial port to sync, read the device ID, erase pages,
 * and write or read memory blocks of up to 256 bytes. Every command sends an opcode followed by
 * its bitwise complement, then waits for the ACK byte 0x79 before each further stage; a missing or
 * wrong byte ends the command with false. OpenAndSync must run first, because later calls only
 * open the port and do not sync it. Command methods catch every error, store a message in
 * LastError and return false. After Dispose, the null port makes every command return false.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Communication.TELTANOR
{
    /// <summary>
    /// Implements a minimal client for the STM32 UART system bootloader using the v3.x protocol.
    /// Provides core operations required for firmware update: synchronization, device identification,
    /// memory erase, memory write, and memory read.
    /// </summary>
    public sealed class Stm32BootloaderClient : IDisposable
    {
        /// <summary>
        /// Null only after Dispose. EnsureNotDisposed and EnsureOpen treat null as disposed, and
        /// IsOpen copies the field into a local before testing it twice.
        /// </summary>
        private SerialPort? serialPort;

        /// <summary>
        /// These are single reply bytes from the bootloader. Only Ack counts as success; Nack just
        /// adds "(NACK)" to the error text.
        /// </summary>
        private const byte Ack  = 0x79;
        private const byte Nack = 0x1F;

        /// <summary>
        /// How much longer than ReadTimeout the final erase ACK is awaited, per page erased: a
        /// page can take seconds to erase, e.g. the 128 KB pages the firmware upgrader erases.
        /// </summary>
        private const int ErasePageTimeoutMs = 5000;

        /// <summary>Stores last error message for diagnostics.</summary>
        public string? LastError { get; private set; }

        /// <summary>True only if serial port state is valid and currently open.</summary>
        public bool IsOpen { get { var sp = serialPort; return sp != null && sp.IsOpen; } }

        /// <summary>
        /// Configures serial communication parameters required by STM32 UART bootloader.
        /// Does not open the port; call OpenAndSync() to start communication.
        /// </summary>
        public Stm32BootloaderClient(
            string portName,
            int baudRate = 115200,
            Parity parity = Parity.Even,
            int dataBits = 8,
            StopBits stopBits = StopBits.One,
            int readTimeoutMs = 2000,
            int writeTimeoutMs = 1000)
        {
            // Even parity, 8 data bits and one stop bit are the defaults. The port object is
            // created here but stays closed until OpenAndSync or the first command.
            serialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits)
            {
                ReadTimeout = readTimeoutMs,
                WriteTimeout = writeTimeoutMs
            };
        }

        /// <summary>
        /// Opens the serial port, discards pending buffers, and sends the bootloader auto-baud sync byte (0x7F).
        /// Returns true if STM32 replies with an ACK (0x79).
        /// </summary>
        public bool OpenAndSync()
        {
            try
            {
                // Open throws if the port cannot be opened; the catch turns that into false. An
                // already open port is reused, so OpenAndSync can be called again after a failed sync.
                if (!serialPort!.IsOpen)
                    serialPort.Open();
                // Discarding both buffers before the sync byte keeps stale input from being taken
                // as the reply.
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();

                // STM32 bootloader sync: 0x7F must be sent first to adapt baud rate
                serialPort.Write(new byte[] { 0x7F }, 0, 1);
                // The 20 ms pause comes before ReadByte. ReadByte then blocks for up to
                // ReadTimeout (2000 ms by default) and throws TimeoutException into the catch.
                System.Threading.Thread.Sleep(20);

                int resp = serialPort.ReadByte();
                // A non-ACK reply, including NACK, returns false without setting LastError, so
                // LastError can still hold an older message.
                return resp == Ack;
            }
            catch (Exception ex)
            {
                LastError = "OpenAndSync error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends the bootloader GetID command to read the STM32 product ID.
        /// </summary>
        public bool SendGetID(out ushort deviceId)
        {
            // deviceId stays 0 on every failure path.
            deviceId = 0;
            try
            {
                // Cleared first, so a true result always leaves LastError null.
                LastError = null;
                EnsureNotDisposed();
                EnsureOpen();

                // Command: GetID opcode + XOR checksum
                WriteBytes(new byte[] { 0x02, 0xFD }, "GetID cmd");

                // Response: ACK + N + pid(2 bytes) + ACK
                var resp = new byte[5];
                // The reply is read as a fixed five bytes. The count byte resp[1] is not checked,
                // so the layout is taken as a two-byte ID between two ACKs.
                if (!ReadExact(resp, "GetID response")) return false;

                // Both the leading and the trailing ACK must be present; the message shows the two
                // bytes actually received.
                if (resp[0] != Ack || resp[4] != Ack)
                {
                    LastError = $"GetID failed: bad ACKs (0x{resp[0]:X2}, 0x{resp[4]:X2})";
                    return false;
                }

                // The ID is big-endian: resp[2] = 0x12 and resp[3] = 0x34 give 0x1234.
                deviceId = (ushort)((resp[2] << 8) | resp[3]);
                return true;
            }
            catch (Exception ex)
            {
                LastError = "SendGetID error: " + ex.Message;
                return false;
            }
        }

        /// <summary>Legacy helper: performs GetID but discards returned device ID.</summary>
        public bool SendGetID()
        {
            // Runs the same exchange and keeps only the success flag.
            return SendGetID(out _);
        }

        /// <summary>
        /// Sends an Extended Erase command (0x44) for the given number of pages.
        /// Page numbers in the list are zero-based (0..n-1).
        /// </summary>
        public bool SendExtendedErasePages(int numberOfPages)
        {
            try
            {
                LastError = null;
                EnsureNotDisposed();
                EnsureOpen();

                // The count must fit the two-byte N - 1 field: 1 page is sent as 0x0000 and 65535
                // pages as 0xFFFE.
                if (numberOfPages <= 0 || numberOfPages > 0xFFFF)
                {
                    LastError = $"ExtendedErase: invalid numberOfPages={numberOfPages}";
                    return false;
                }

                // Stage 1: 0x44 + 0xBB
                WriteBytes(new byte[] { 0x44, 0xBB }, "ExtendedErase header");
                // The body is sent only after the header is ACKed; otherwise LastError already
                // names the failing stage.
                if (!ExpectAck("ExtendedErase header ACK")) return false;

                // The body holds N - 1 as MSB, LSB, then every page number from 0 to numberOfPages
                // - 1 as MSB, LSB, then one XOR byte. For 3 pages it is 00 02 00 00 00 01 00 02
                // with checksum 0x01. Pages always start at 0, so a range that begins elsewhere
                // cannot be erased.
                var body = new List<byte>();
                // N = numberOfPages - 1 (two bytes MSB, LSB)
                body.Add((byte)(((numberOfPages - 1) >> 8) & 0xFF));
                body.Add((byte)((numberOfPages - 1) & 0xFF));

                // List of zero-based page numbers (2 bytes per page: MSB, LSB)
                for (int page = 0; page < numberOfPages; page++)
                {
                    // (page >> 8) & 0xFF keeps the high byte and the cast below keeps the low
                    // byte, so page 0x0102 is sent as 01 02.
                    body.Add((byte)((page >> 8) & 0xFF)); // MSB
                    body.Add((byte)page);
                }

                // XOR checksum
                byte checksum = 0x00;
                // The XOR covers only the body, not the 0x44/0xBB header, which was acknowledged
                // on its own.
                foreach (var b in body) checksum ^= b;
                body.Add(checksum);

                // All body bytes go out in one write. The final ACK is awaited ReadTimeout plus
                // ErasePageTimeoutMs per page, then ReadTimeout is restored for later commands.
                WriteBytes(body.ToArray(), "ExtendedErase body");

                // Wait for final ACK after erase completes (can take seconds per page)
                int readTimeout = serialPort!.ReadTimeout;
                serialPort.ReadTimeout = readTimeout + numberOfPages * ErasePageTimeoutMs;
                try
                {
                    return ExpectAck("ExtendedErase final ACK");
                }
                finally
                {
                    serialPort.ReadTimeout = readTimeout;
                }
            }
            catch (Exception ex)
            {
                LastError = "SendExtendedErasePages error: " + ex.Message;
                return false;
            }
        }

        /// <summary>Alias for compatibility — sends full erase of N pages (0-based).</summary>
        public bool SendExtendedErase(int numberOfPages)
        {
            // Behaves exactly like SendExtendedErasePages.
            return SendExtendedErasePages(numberOfPages);
        }

        /// <summary>
        /// Writes a memory block to the specified absolute address (up to 256 bytes).
        /// Runs a minimal two-stage sequence: WriteMemory command header + payload with checksum.
        /// </summary>
        public bool WriteMemory(uint address, byte[] data)
        {
            try
            {
                LastError = null;
                EnsureNotDisposed();
                EnsureOpen();

                // Null, empty and over-256-byte blocks are refused before anything is sent; the
                // message reports 0 for null.
                if (data == null || data.Length == 0 || data.Length > 256)
                {
                    LastError = $"WriteMemory: invalid data length {(data?.Length ?? 0)} (must be 1..256)";
                    return false;
                }

                // Stage 1: 0x31 + 0xCE
                WriteBytes(new byte[] { 0x31, 0xCE }, "WriteMemory cmd");
                // The address is sent only after the command ACK, and the data only after the
                // address ACK.
                if (!ExpectAck("WriteMemory cmd ACK")) return false;

                // Send address: 4 bytes MSB→LSB + XOR checksum
                if (!SendAddress(address, "WriteMemory address")) return false;

                // Stage 2: length byte (N-1) + data bytes + XOR checksum
                var pkt = new byte[1 + data.Length + 1];
                // The length byte is N - 1, so 1 byte is sent as 0x00 and 256 bytes as 0xFF.
                pkt[0] = (byte)(data.Length - 1);
                Array.Copy(data, 0, pkt, 1, data.Length);

                // The checksum starts from the length byte and XORs in every data byte. For data
                // {0x01, 0x02} the packet is 01 01 02 02, since 0x01 ^ 0x01 ^ 0x02 = 0x02.
                byte checksum = pkt[0];
                for (int i = 0; i < data.Length; i++)
                    checksum ^= data[i];

                pkt[pkt.Length - 1] = checksum;
                WriteBytes(pkt, "WriteMemory data");

                // One ACK after the data means the block was accepted. The data is not read back
                // here; ReadMemory is the way to compare it.
                return ExpectAck("WriteMemory data ACK");
            }
            catch (Exception ex)
            {
                LastError = "WriteMemory error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads a memory block from the specified absolute address into the provided buffer.
        /// Returns true only when all requested bytes are received correctly.
        /// </summary>
        public bool ReadMemory(uint address, byte[] buffer)
        {
            try
            {
                LastError = null;
                EnsureNotDisposed();
                EnsureOpen();

                // Same 1..256 limit as WriteMemory, because the length goes out as a single N - 1
                // byte.
                if (buffer == null || buffer.Length == 0 || buffer.Length > 256)
                {
                    LastError = $"ReadMemory: invalid buffer length {(buffer?.Length ?? 0)} (must be 1..256)";
                    return false;
                }

                // Stage 1: 0x11 + 0xEE
                WriteBytes(new byte[] { 0x11, 0xEE }, "ReadMemory cmd");
                if (!ExpectAck("ReadMemory cmd ACK")) return false;

                // Address: 4 bytes + XOR
                if (!SendAddress(address, "ReadMemory address")) return false;

                // Stage 2: length-1 + ~length (invert all bits, no checksum!)
                byte lenMinus1 = (byte)(buffer.Length - 1);
                // Unlike WriteMemory, the length is followed by its complement rather than an XOR
                // over data. 256 bytes go out as FF 00 and 4 bytes as 03 FC.
                WriteBytes(new byte[] { lenMinus1, (byte)~lenMinus1 }, "ReadMemory length");
                // After this ACK the data follows with no ACK before or after it, so ReadExact
                // fills the whole buffer directly.
                if (!ExpectAck("ReadMemory length ACK")) return false;

                // Read data
                return ReadExact(buffer, "ReadMemory data");
            }
            catch (Exception ex)
            {
                LastError = "ReadMemory error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends a 4-byte address (MSB→LSB) plus XOR checksum and waits for single ACK.
        /// Used for both WriteMemory and ReadMemory commands.
        /// </summary>
        private bool SendAddress(uint address, string context)
        {
            // BitConverter.GetBytes gives host byte order, and reversing it gives MSB first on a
            // little-endian host. For example, 0x12345678 becomes 12 34 56 78.
            byte[] addrBytes = BitConverter.GetBytes(address).Reverse().ToArray(); // MSB first
            // The checksum is the XOR of the four address bytes: 0x12 ^ 0x34 ^ 0x56 ^ 0x78 = 0x08.
            byte checksum = (byte)(addrBytes[0] ^ addrBytes[1] ^ addrBytes[2] ^ addrBytes[3]);

            // The address and checksum are two writes, but the bootloader sees five consecutive
            // bytes and answers with one ACK.
            WriteBytes(addrBytes, context + " bytes");
            WriteBytes(new byte[] { checksum }, context + " checksum");

            return ExpectAck(context + " ACK");
        }

        /// <summary>Waits for single ACK byte. Sets LastError on mismatch or timeout.</summary>
        private bool ExpectAck(string context)
        {
            try
            {
                // These checks throw inside the try, so a disposed client becomes a false return
                // with the exception text in LastError.
                EnsureNotDisposed();
                EnsureOpen();

                // ReadByte blocks up to ReadTimeout. A timeout is reported separately from a wrong
                // byte.
                int b = serialPort!.ReadByte();
                if (b == Ack)
                    return true;

                // Any byte other than ACK fails. NACK gets a marker in the message so it can be
                // told apart from noise.
                LastError = $"{context}: expected ACK 0x79, got 0x{b:X2}"
                          + (b == Nack ? " (NACK)" : "");
                return false;
            }
            catch (TimeoutException)
            {
                LastError = context + ": timeout waiting for ACK.";
                return false;
            }
            catch (Exception ex)
            {
                LastError = context + ": error waiting for ACK: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads exactly buffer.Length bytes from the serial port (blocking with ReadTimeout).
        /// </summary>
        private bool ReadExact(byte[] buffer, string context)
        {
            try
            {
                EnsureNotDisposed();
                EnsureOpen();

                // Read may deliver fewer bytes than asked for, so the loop advances total until
                // the buffer is full.
                int total = 0;
                int count = buffer.Length;

                while (total < count)
                {
                    int read;
                    try
                    {
                        // Each Read can wait up to ReadTimeout, so the whole buffer can take
                        // ReadTimeout once per chunk rather than once in total.
                        read = serialPort!.Read(buffer, total, count - total);
                    }
                    catch (TimeoutException)
                    {
                        // The message records how many bytes had arrived, e.g. "timeout after 3/5
                        // bytes."
                        LastError = $"{context}: timeout after {total}/{count} bytes.";
                        return false;
                    }

                    // A zero or negative count is treated as a failure rather than retried, so the
                    // loop cannot spin.
                    if (read <= 0)
                    {
                        LastError = $"{context}: read returned {read}.";
                        return false;
                    }

                    total += read;
                }

                return true;
            }
            catch (Exception ex)
            {
                LastError = context + ": read error: " + ex.Message;
                return false;
            }
        }

        /// <summary>Writes raw bytes to the serial port, ensuring it is open and not disposed.</summary>
        private void WriteBytes(byte[] data, string context)
        {
            EnsureNotDisposed();
            EnsureOpen();
            serialPort!.Write(data, 0, data.Length);
        }

        /// <summary>Ensures that serial port object exists; opens it if necessary.</summary>
        private void EnsureOpen()
        {
            // Null means disposed, so this throws rather than creating a new port.
            if (serialPort == null)
                throw new ObjectDisposedException(nameof(Stm32BootloaderClient));

            // Opens lazily, so a command called before OpenAndSync opens the port but never sends
            // the 0x7F sync byte.
            if (!serialPort.IsOpen)
                serialPort.Open();
        }

        /// <summary>Validates that serial port instance is not disposed before use.</summary>
        private void EnsureNotDisposed()
        {
            if (serialPort == null)
                throw new ObjectDisposedException(nameof(Stm32BootloaderClient));
        }

        /// <summary>Cleans up serial resource safely and marks object as disposed.</summary>
        public void Dispose()
        {
            // Returns at once on a second call, so Dispose can be called repeatedly.
            if (serialPort == null)
                return;

            try
            {
                // Close and Dispose errors are swallowed separately, so the method always reaches
                // the null assignment.
                if (serialPort.IsOpen)
                    serialPort.Close();
            }
            catch { }

            try { serialPort.Dispose(); } catch { }

            // From here on IsOpen is false and every command returns false.
            serialPort = null;
        }
    }
}
