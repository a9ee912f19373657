/*
 * Talks to TELTANOR mechanism controllers over a 921600-baud serial port obtained from
 * SerialPortManager, using framed packets. Requests start with AA AA and replies with BB BB. Both
 * then carry a two-byte big-endian count of the bytes after the four-byte header, and end in a
 * big-endian CRC from Utilities.CalculateCRC. A caller sends with SendRequest or SendPacket, which
 * clear pending input first, then reads the reply with a ReceivePacket overload or
 * ReceiveLargePacket. Errors are written to the console and become empty results rather than
 * exceptions.
 */
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using System;
using Shared.Code;

using CommunicationLayer.ObroLin;

/// <summary>
/// Communication package for all TELTANOR_ Mechanisim.
/// </summary>
namespace Communication.TELTANOR {
    
        /// <summary>
        /// Communication class for TELTANOR devices.
        /// Manages serial port communication for TELTANOR devices.
        /// </summary>
        public class TELTANOR_Communication : IMIC_Communication
        {
            /// <summary>
            /// Comes from SerialPortManager.Instance. It stays null if Connect throws and is null
            /// again after Dispose; every method checks it before touching the port.
            /// </summary>
            private CommunicationLayer.SerialPortUSB.ISerialPortHandle? serialPortHandle;
            
            public TELTANOR_Communication(string portName){
                try
                {
                    serialPortHandle?.Dispose();
                    
                    // 921600 baud, no parity.
                    serialPortHandle = CommunicationLayer.SerialPortUSB.SerialPortManager.Instance.Connect(portName, 921600, Parity.None);

                    // The 100 ms read and write timeouts are set only when this constructor opens
                    // the port itself. A handle that comes back already open keeps its existing
                    // timeouts.
                    if (!serialPortHandle.Port.IsOpen)
                    {
                        serialPortHandle.Port.Open();
                        serialPortHandle.Port.ReadTimeout = 100; // milliseconds
                        serialPortHandle.Port.WriteTimeout = 100; // milliseconds
                    }
                    
                    
                }
                catch (Exception ex)
                {
                    // A failure is only logged. The object still exists, and later sends and
                    // receives log that the port is not open.
                    Console.WriteLine("Error opening port " + portName + ": " + ex.Message);
                }
            }

            /// <summary>
            /// Returns true if the TELTANOR_Communication is still valid.
            /// </summary>
            public bool IsPortOpen()
            {
                // False when the handle is null, that is, when Connect failed or Dispose has run.
                return serialPortHandle?.IsOpen ?? false;
            }

            /// <summary>
            /// Destructor for TELTANOR_Communication.
            /// Closes the serial port connection when the object is destroyed.
            /// </summary>
            ~TELTANOR_Communication() {
                // Runs on the finalizer thread and disposes the handle from there.
                Dispose();
            }

            /// <summary>
            /// Creates a packet to send to the TELTANOR devices.
            /// </summary>
            /// <param name="requestId">The request id.</param>
            /// <param name="data">The data to send.</param>
            /// <returns>The packet to send.</returns>
            public byte[] CreatePacket(byte requestId, byte[] data)
            {
                // Layout is AA AA, length MSB, length LSB, requestId, data, CRC MSB, CRC LSB, so a
                // 2-byte payload gives a 9-byte packet. data must not be null, because its Length
                // is read here.
                byte[] packet = new byte[5 + data.Length + 2]; // 5 for header+opcode, data, 2 for CRC
                packet[0] = 0xAA;
                packet[1] = 0xAA;
                // The length field is data.Length + 3, which counts the opcode, data and CRC, i.e.
                // everything after the four-byte header. For 2 data bytes it is 00 05.
                packet[2] = (byte)((data.Length + 3) >> 8);
                packet[3] = (byte)((data.Length + 3)& 0xFF);
                packet[4] = requestId;
                Array.Copy(data, 0, packet, 5, data.Length);

                // Calculate CRC from start of header (0xAA, 0xAA) to end of payload
                ushort crc = Utilities.CalculateCRC(packet, (uint)(packet.Length - 2));

                // The CRC covers every byte before it, starting at the first AA. It is stored MSB
                // first, the same order ValidateCrc reads.
                packet[packet.Length - 2] = (byte)(crc >> 8);
                packet[packet.Length - 1] = (byte)(crc & 0xFF);

                return packet;
            }

            /// <summary>
            /// Builds a packet and sends it to the TELTANOR devices.
            /// </summary>
            /// <param name="requestId">The request id.</param>
            /// <param name="data">The data to send.</param>
            public void SendRequest(byte requestId, byte[] data)
            {
                // Sends and returns without waiting for a reply; a ReceivePacket call collects it.
                byte[] packet = CreatePacket(requestId, data);
                SendPacket(packet);
            }

            public void SendPacket(byte[] packet)
            {
                // Writes only when the handle exists and its port is open. Otherwise it logs and
                // returns, so the caller gets no error signal.
                if (serialPortHandle?.Port is { IsOpen: true } port)
                {
                    try
                    {
                        // Discarding input first drops leftover bytes, so the next ReceivePacket
                        // sees only what arrives after this request. A reply still unread from an
                        // earlier request is lost.
                        port.DiscardInBuffer();  // Clears unread input
                        port.DiscardOutBuffer(); // Optional: flush output buffer

                        // Write one complete packet in one call
                        port.Write(packet, 0, packet.Length);
                    }
                    catch (Exception ex)
                    {
                        // Write failures, including the write timeout, are logged and swallowed.
                        Console.WriteLine("SendPacket error: " + ex.Message);
                    }
                }
                else
                {
                    Console.WriteLine("Serial port is not open.");
                }
            }

            /// <summary>
            /// Receives a packet from the TELTANOR devices.
            /// </summary>
            /// <returns>The response from the TELTANOR devices.</returns>
            public byte[] ReceivePacket()
            {
                // Uses defaults of 500 ms and 40000 bytes. A call with no arguments binds here
                // rather than to the overload whose parameters are all optional.
                return ReceivePacket(500, 40000);
            }

            /// <summary>
            /// Receives a packet from the TELTANOR devices.
            /// </summary>
            /// <returns>The response from the TELTANOR devices.</returns>
            public byte[] ReceivePacket(int timeoutMs = 500, int maxPacketLength = 40000)
            {
                // Backward-compatible overload.
                // Existing callers keep working, but now they share the shared hardened logic.
                int headerTimeoutMs = Math.Max(100, timeoutMs / 2);
                // The total is split in half with a 100 ms floor on each part. 500 gives 250 +
                // 250, while 100 gives 100 + 100, so short timeouts effectively grow.
                int bodyTimeoutMs = Math.Max(100, timeoutMs - headerTimeoutMs);
                return ReceivePacket(headerTimeoutMs, bodyTimeoutMs, maxPacketLength);
            }

            /// <summary>
            /// Receives one TELTANOR protocol frame using the hardened state-machine style read.
            /// This method reads exactly the 4-byte header first, validates it, and only then
            /// reads exactly the declared body length.
            ///
            /// This avoids guessing from partial serial reads and improves robustness for
            /// medium-size responses that may arrive across multiple USB/serial chunks.
            /// </summary>
            public byte[] ReceivePacket(int headerTimeoutMs, int bodyTimeoutMs, int maxPacketLength)
            {
                var port = serialPortHandle?.Port;
                if (port == null || !port.IsOpen)
                {
                    Console.WriteLine("Serial port is not open.");
                    return Array.Empty<byte>();
                }

                try
                {
                    // Step 1: read and validate the fixed-size start + length header
                    byte[] header = new byte[4];
                    // The 4-byte header must arrive within headerTimeoutMs. On timeout nothing is
                    // logged and an empty array is returned.
                    if (!ReadExact(port, header, 0, 4, headerTimeoutMs))
                        return Array.Empty<byte>();

                    // A reply must start with BB BB, unlike the AA AA of requests. On a mismatch,
                    // the rest of the frame stays in the input buffer until the next SendPacket
                    // discards it.
                    if (header[0] != 0xBB || header[1] != 0xBB)
                    {
                        Console.WriteLine($"Bad start bytes: {header[0]:X2} {header[1]:X2}");
                        return Array.Empty<byte>();
                    }

                    // The big-endian length counts every byte after the header, including the two
                    // CRC bytes.
                    int packetLength = (header[2] << 8) | header[3];

                    // The minimum of 3 is one byte before the CRC plus the two CRC bytes.
                    if (packetLength < 3)
                    {
                        Console.WriteLine($"Invalid packet length: {packetLength}");
                        return Array.Empty<byte>();
                    }

                    // The cap keeps a corrupt length from causing a large allocation and a long
                    // read; it is 40000 unless the caller passes another limit.
                    if (packetLength > maxPacketLength)
                    {
                        Console.WriteLine($"Packet length too large: {packetLength} > {maxPacketLength}");
                        return Array.Empty<byte>();
                    }

                    // Step 2: read exactly the remaining body + CRC bytes
                    byte[] body = new byte[packetLength];
                    // The body has its own timeout, measured from the start of this read.
                    if (!ReadExact(port, body, 0, packetLength, bodyTimeoutMs))
                        return Array.Empty<byte>();

                    // Step 3: rebuild the original full packet after frame length is known
                    byte[] response = new byte[4 + packetLength];
                    // Header and body are joined because the CRC covers both. For example, length
                    // 5 gives a 9-byte response with the CRC in bytes 7 and 8.
                    Buffer.BlockCopy(header, 0, response, 0, 4);
                    Buffer.BlockCopy(body, 0, response, 4, packetLength);

                    // Step 4: validate CRC only after full frame assembly
                    if (!ValidateCrc(response, (uint)(response.Length - 2)))
                    {
                        Console.WriteLine("CRC validation failed.");
                        return Array.Empty<byte>();
                    }

                    // The returned frame keeps the header and CRC, so the payload starts at index
                    // 4.
                    return response;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged and gives an empty array, the same result as a
                    // timeout or a bad frame.
                    Console.WriteLine("ReceivePacket error: " + ex.Message);
                    return Array.Empty<byte>();
                }
            }

            /// <summary>
            /// Reads an exact number of bytes with timeout protection.
            /// Each call to port.Read may return only a partial chunk, so we keep reading in a loop
            /// until the requested count has been collected or the timeout expires.
            /// </summary>
            private bool ReadExact(SerialPort port, byte[] buffer, int offset, int count, int timeoutMs)
            {
                // totalRead is relative to offset, so the buffer is filled from offset to offset +
                // count.
                int totalRead = 0;
                int waitedMs = 0;
                // The stopwatch starts once per call and is never reset when data arrives, so
                // timeoutMs bounds the whole read, not the gap between chunks.
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

                while (totalRead < count)
                {
                    try
                    {
                        // Only call Read when data is actually available.
                        // This avoids relying on SerialPort.ReadTimeout for every loop iteration.
                        if (port.BytesToRead > 0)
                        {
                            // Read is called only when bytes are waiting, so it returns without
                            // blocking, often with fewer bytes than asked for.
                            int n = port.Read(buffer, offset + totalRead, count - totalRead);

                            totalRead += n;
                        }
                        else
                        {
                            // Polls every 10 ms. waitedMs counts only sleep time while the
                            // stopwatch also counts read time, and either one reaching timeoutMs
                            // ends the read; 250 ms allows about 25 idle polls.
                            System.Threading.Thread.Sleep(10);
                            waitedMs += 10;

                            if (waitedMs >= timeoutMs || sw.ElapsedMilliseconds >= timeoutMs)
                                return false;
                        }
                    }
                    catch (TimeoutException)
                    {
                        // A timeout from Read is retried while time remains, instead of ending the
                        // read.
                        if (sw.ElapsedMilliseconds >= timeoutMs)
                            return false;
                    }
                    catch (InvalidOperationException)
                    {
                        // InvalidOperationException, which SerialPort throws for a closed port,
                        // and IOException both end the read at once without logging.
                        return false;
                    }
                    catch (System.IO.IOException)
                    {
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ReadExact error: " + ex.Message);
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Receives a large packet from the TELTANOR devices.
            /// </summary>
            /// <returns>The response from the TELTANOR devices.</returns>
            public byte[] ReceiveLargePacket(int expectedPayloadLength)
            {
                // Total packet size = 5 header + payload + 2 CRC
                int totalExpectedLength = expectedPayloadLength + 5 + 2;
                
                // Assumes a 5-byte header before the payload, so the total is payload + 7. It
                // checks no start bytes or length field, only the CRC.
                var port = serialPortHandle?.Port;
                if (port is { IsOpen: true })
                {
                    try
                    {
                        List<byte> buffer = new List<byte>();
                        int retryCount = 0;

                        // Reads until at least the expected count has arrived. Each pass takes
                        // everything available, so the buffer can end up longer than that count.
                        while (buffer.Count < totalExpectedLength)
                        {
                            int available = port.BytesToRead;
                            if (available > 0)
                            {
                                byte[] temp = new byte[available];
                                int bytesRead = port.Read(temp, 0, available);
                                buffer.AddRange(temp.Take(bytesRead));
                                // Resetting on every new chunk makes the limit about 5 seconds of
                                // silence (500 polls of 10 ms), not 5 seconds in total.
                                retryCount = 0; // reset retry on new data
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(10);
                                retryCount++;
                                if (retryCount > 500) // timeout: ~5 seconds
                                {
                                    Console.WriteLine("ReceiveLargePacket timeout.");
                                    return Array.Empty<byte>();
                                }
                            }
                        }

                        // The whole buffer is used, so if extra bytes arrived, the CRC is taken
                        // from the last two bytes of all received data.
                        var response = buffer.ToArray();

                        // Validate CRC
                        if (ValidateCrc(response, (uint)(response.Length - 2)))
                            return response;
                        else
                        {
                            Console.WriteLine("CRC failed in large packet.");
                            return Array.Empty<byte>();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged and fall through to the empty result below.
                        Console.WriteLine("ReceiveLargePacket error: " + ex.Message);
                    }
                }
                return Array.Empty<byte>();
            }

            /// <summary>
            /// Validates the CRC of a response.
            /// </summary>
            /// <param name="response">The response to validate.</param>
            /// <param name="length">The length of the response.</param>
            /// <returns>True if the CRC is valid, false otherwise.</returns>
            private bool ValidateCrc(byte[] response, uint length)
            {
                // Reads the CRC MSB first at length and length + 1, so response must hold at least
                // length + 2 bytes. Callers pass Length - 2, so the check covers everything before
                // the last two bytes.
                ushort receivedCrc = (ushort)((response[length] << 8) | response[length + 1]);
                ushort calculatedCrc = Utilities.CalculateCRC(response, length);
                return receivedCrc == calculatedCrc;
            }

            /// <summary>
            /// Closes the serial port.
            /// </summary>
            public void ClosePort()
            {
                // Closes the port but keeps the handle, so a later Dispose still releases it.
                if (serialPortHandle?.Port.IsOpen ?? false)
                    serialPortHandle.Port.Close();
            }

            /// <summary>
            /// Disposes of the serial port.
            /// </summary>
            public void Dispose()
            {
                // Second and later calls do nothing, because the handle is null after the first.
                serialPortHandle?.Dispose();
                serialPortHandle = null;
            }

            /// <summary>
            /// Returns the number of bytes available to read.
            /// </summary>
            public int BytesToRead()
            {
                var port = serialPortHandle?.Port;
                if (port is { IsOpen: true })
                {
                    // The number of bytes already received and not yet read.
                    return port.BytesToRead;
                }
                else
                {
                    Console.WriteLine("Serial port is not open.");
                    // -1 signals a closed or missing port, distinct from 0 bytes waiting.
                    return -1;
                }
            }

            /// <summary>
            /// Reads all available bytes from the serial port into a buffer.
            /// </summary>
            /// <returns>A byte array containing the available data.</returns>
            public byte[] ReadExistingBytes(int desiredLength)
            {
                var port = serialPortHandle?.Port;
                if (port is { IsOpen: true })
                {
                    byte[] buffer = new byte[desiredLength];
                    // Makes a single Read call. It blocks until at least one byte arrives or the
                    // port's ReadTimeout passes, and a TimeoutException is not caught here, so it
                    // reaches the caller.
                    int bytesRead = port.Read(buffer, 0, desiredLength);

                    if (bytesRead <= 0)
                    {
                        Console.WriteLine("No bytes read from port.");
                        return Array.Empty<byte>();
                    }

                    // A short read returns a trimmed copy; 3 of 8 requested bytes gives a 3-byte
                    // array, and the log line is written too.
                    if (bytesRead != desiredLength)
                    {
                        Console.WriteLine($"Desired {desiredLength} bytes, actual read {bytesRead}.");
                        if (bytesRead < desiredLength)
                        {
                            byte[] trimmedBuffer = new byte[bytesRead];
                            Buffer.BlockCopy(buffer, 0, trimmedBuffer, 0, bytesRead);
                            return trimmedBuffer;
                        }
                    }

                    return buffer;
                }
                else
                {
                    Console.WriteLine("Serial port is not open.");
                    // Unlike the other read methods, a closed port gives null here rather than an
                    // empty array.
                    return null;
                }
            }

            /// <summary>
            /// Flushes the input buffer of the serial port.
            /// This is useful for discarding unwanted data in the input buffer.
            /// </summary>
            public void FlushInputBuffer()
            {
                var port = serialPortHandle?.Port;
                if (port is { IsOpen: true })
                {
                    // Does nothing when the port is closed or missing.
                    port.DiscardInBuffer();
                }
            }

        }
}
