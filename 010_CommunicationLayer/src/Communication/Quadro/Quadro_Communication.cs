/*
 * Sends Quadro encoder requests and returns their replies through one of two backends, chosen by
 * the constructor. The port-name constructor opens a 115200-baud serial port from
 * SerialPortManager and reads replies by polling until the line goes quiet. The transport
 * constructor hands each request to an IEncoderPacketTransport, which completes the whole exchange
 * inside SendPacket and caches the reply for the next ReceivePacket. Callers pair one SendPacket
 * with one ReceivePacket per request. Both run under a single lock and throw
 * ObjectDisposedException after Dispose.
 */
using System.Linq;
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.Collections.Generic;

namespace Communication.Quadro
{
    /// <summary>
    /// High-level transport contract for talking to a Quadro encoder.
    /// Implementations may encapsulate direct serial access, bridged transports,
    /// or emulation logic while keeping Quadro packet semantics unchanged.
    /// </summary>
    public interface IEncoderPacketTransport
    {
        /// <summary>
        /// Returns the number of bytes written into encoderRx; Quadro_Communication treats zero or
        /// less as a failed exchange and keeps no data. maxBytesToRead receives the expected reply
        /// length when it is known.
        /// </summary>
        int PassToEncoder(
            byte[] encoderTx,
            int encoderTxLength,
            byte[] encoderRx,
            int readTimeoutMs = 1200,
            int maxBytesToRead = 1024);
    }

    /// <summary>
    /// Communication class for Quadro devices.
    /// Manages serial port communication for Quadro devices.
    /// </summary>
    public class Quadro_Communication : IDisposable
    {
        /// <summary>
        /// Applies to every transport exchange; ReceivePacket's timeout argument has no effect on
        /// that path.
        /// </summary>
        private const int DefaultEncoderReadTimeoutMs = 1200;
        private const int DefaultMaxEncoderBytesToRead = 1024;

        /// <summary>
        /// Null when built from a port name. Whether it is set decides the path taken in
        /// SendPacket, ReceivePacket and IsPortOpen.
        /// </summary>
        private readonly IEncoderPacketTransport packetTransport;
        private CommunicationLayer.SerialPortUSB.ISerialPortHandle? serialPortHandle;
        private bool disposed;
        /// <summary>
        /// Guards pendingResponse, disposed and the serial handle across send, receive and dispose.
        /// </summary>
        private readonly object sync = new();
        /// <summary>
        /// Holds the reply of the last transport exchange until one ReceivePacket takes it.
        /// </summary>
        private byte[] pendingResponse = Array.Empty<byte>();

        /// <summary>
        /// Legacy constructor that preserves the original direct serial-port connection path.
        /// </summary>
        public Quadro_Communication(string portName)
        {
            try
            {
                // No read or write timeouts are set on this path; the port keeps whatever it
                // already has.
                serialPortHandle = CommunicationLayer.SerialPortUSB.SerialPortManager.Instance.Connect(portName, 115200, Parity.None);
                
                if (!serialPortHandle.Port.IsOpen)
                {
                    serialPortHandle.Port.Open();
                }
            }
            catch (Exception ex)
            {
                // Only logged. The instance still exists; sends log "Serial port is not open." and
                // receives return empty arrays.
                Console.WriteLine("Error opening port " + portName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Creates a communication facade that delegates packet handling to an encoder transport.
        /// This allows callers to replace internal serial ownership with a shared encoder transport while
        /// keeping the existing Quadro packet processing pipeline intact.
        /// </summary>
        public Quadro_Communication(IEncoderPacketTransport packetTransport)
        {
            // A null transport throws at once rather than falling back to serial.
            this.packetTransport = packetTransport ?? throw new ArgumentNullException(nameof(packetTransport));
        }

        /// <summary>
        /// Sends a packet to the Quadro device.
        /// </summary>
        public void SendPacket(byte[] packet)
        {
            // Checked before taking the lock, so a null packet throws ArgumentNullException even
            // on a disposed instance.
            if (packet == null)
                throw new ArgumentNullException(nameof(packet));

            // Serialize per-component usage so overlapping TX/RX operations do not interleave.
            lock (sync)
            {
                ThrowIfDisposed();

                // Reset the cached response before each send so callers can safely treat the
                // next ReceivePacket() call as the answer to this specific request.
                pendingResponse = Array.Empty<byte>();

                // The transport path finishes the whole request and reply inside this call, while
                // the lock is held.
                if (packetTransport != null)
                {
                    SendPacketViaTransport(packet);
                    return;
                }

                // The serial path only writes; ReceivePacket collects the reply later.
                SendPacketDirectSerial(packet);
            }
        }

        /// <summary>
        /// Receives the reply for the most recent packet sent to the Quadro device.
        /// Transport-backed instances use the cached encoder response; direct-serial instances
        /// continue polling the serial port for incoming bytes.
        /// </summary>
        public byte[] ReceivePacket(int timeoutMilliseconds = 1000)
        {
            lock (sync)
            {
                ThrowIfDisposed();

                if (packetTransport != null)
                {
                    // Take-and-clear: a second ReceivePacket without a new SendPacket returns an
                    // empty array.
                    var cachedResponse = pendingResponse;
                    pendingResponse = Array.Empty<byte>();
                    return cachedResponse;
                }

                // On the serial path, timeoutMilliseconds bounds the whole wait.
                return ReceivePacketDirectSerial(timeoutMilliseconds);
            }
        }

        /// <summary>
        /// Returns true if the underlying communication channel is usable.
        /// For transport-backed instances this reflects the availability of the injected transport.
        /// </summary>
        public bool IsPortOpen()
        {
            // Always true with a transport, because nothing here checks its state.
            if (packetTransport != null)
                return true;

            return serialPortHandle?.IsOpen ?? false;
        }

        /// <summary>
        /// Disposes the direct-serial backend if one was created.
        /// Transport-backed instances do not own the lifecycle of the shared transport layer.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                // Repeat calls return early. After the first call, SendPacket and ReceivePacket
                // throw ObjectDisposedException.
                if (disposed)
                    return;

                // Only the serial handle is disposed; an injected transport is left to its owner.
                serialPortHandle?.Dispose();
                serialPortHandle = null;
                pendingResponse = Array.Empty<byte>();
                disposed = true;
            }
        }

        /// <summary>
        /// Attempts to determine the exact response length implied by the packet we just sent.
        /// This is used by the transport bridge to return an exact-length response buffer to the
        /// existing Quadro parsing layer.
        /// </summary>
        private static int? GetExpectedResponseLength(byte[] packet)
        {
            // packet[1] selects the reply length. A packet shorter than 2 bytes or an unknown
            // value gives null, and the caller then allows up to 1024 bytes.
            if (packet.Length < 2)
                return null;

            // Worked cases: packet[1] = 2 expects 5 bytes; packet[1] = 13 with packet[4] = 0 and
            // packet[5] = 3 expects 3 + 4 × 3 = 15; packet[1] = 22 expects 8 only when packet[2]
            // is 1.
            return packet[1] switch
            {
                1 => 7,
                2 => 5,
                3 => 7,
                5 or 6 or 7 or 9 or 10 or 12 or 15 or 16 or 17 or 28 or 33 => 3,
                11 => 7,
                13 => packet.Length >= 6 ? 3 + 4 * ((packet[4] << 8) | packet[5]) : null,
                14 => 6,
                18 => 7,
                22 => (packet.Length >= 3 && packet[2] == 1) ? 8 : null,
                34 => 5,
                _ => null
            };
        }

        /// <summary>
        /// Writes one Quadro request through the injected encoder transport and caches the response.
        /// Unlike the direct-serial path, this method must use PassToEncoder() because the transport
        /// owns encoder TX/RX sequencing and exposes only the encoder-facing transaction API.
        /// </summary>
        private void SendPacketViaTransport(byte[] packet)
        {
            // The receive buffer holds at least the expected reply length and is trimmed afterwards.
            int expectedLength = GetExpectedResponseLength(packet) ?? DefaultMaxEncoderBytesToRead;
            var encoderRx = new byte[Math.Max(expectedLength, DefaultMaxEncoderBytesToRead)];
            int bytesReceived = packetTransport.PassToEncoder(
                packet,
                packet.Length,
                encoderRx,
                DefaultEncoderReadTimeoutMs,
                expectedLength);

            // Do not expose stale data after a failed transaction.
            if (bytesReceived <= 0)
            {
                // A failed or empty exchange leaves an empty cache, so ReceivePacket cannot return
                // the reply to an earlier request.
                pendingResponse = Array.Empty<byte>();
                return;
            }

            // Copies only the received bytes, so callers get an array of exactly the reply's
            // length.
            pendingResponse = encoderRx.Take(bytesReceived).ToArray();
        }

        /// <summary>
        /// Sends one packet through the legacy direct-serial backend.
        /// Kept for compatibility with existing non-bridge tools/controllers.
        /// </summary>
        private void SendPacketDirectSerial(byte[] packet)
        {
            if (serialPortHandle?.Port is { IsOpen: true } port)
            {
                try
                {
                    // Clearing both buffers before writing keeps bytes left over from an earlier
                    // exchange out of the next reply.
                    port.DiscardInBuffer();
                    port.DiscardOutBuffer();
                    port.Write(packet, 0, packet.Length);
                }
                catch (Exception ex)
                {
                    // Write errors are logged and not rethrown. ReceivePacket then returns
                    // whatever arrives, or an empty array after its timeout.
                    Console.WriteLine("SendPacket error: " + ex.Message);
                }
            }
            else
            {
                Console.WriteLine("Serial port is not open.");
            }
        }

        /// <summary>
        /// Polls the direct serial backend until enough idle time has elapsed after the last byte.
        /// This legacy path intentionally keeps the original timing behavior to avoid changing
        /// existing direct-connect readback semantics.
        /// </summary>
        private byte[] ReceivePacketDirectSerial(int timeoutMilliseconds)
        {
            if (serialPortHandle?.Port is not { IsOpen: true } port)
            {
                Console.WriteLine("Serial port is not open.");
                return Array.Empty<byte>();
            }

            try
            {
                var buffer = new List<byte>();
                var sw = Stopwatch.StartNew();
                // Stays -1 until the first byte arrives, so the idle rule cannot end the read
                // before any data has come.
                long lastReceiveTime = -1;

                // timeoutMilliseconds bounds the whole read, measured from here. If it runs out
                // mid-reply, the bytes gathered so far are returned.
                while (sw.ElapsedMilliseconds < timeoutMilliseconds)
                {
                    int available = port.BytesToRead;

                    if (available > 0)
                    {
                        byte[] temp = new byte[available];
                        int bytesRead = port.Read(temp, 0, temp.Length);

                        if (bytesRead > 0)
                        {
                            buffer.AddRange(temp.Take(bytesRead));
                            // Each chunk restarts the idle clock.
                            lastReceiveTime = sw.ElapsedMilliseconds;
                        }
                    }
                    else
                    {
                        // Consider the response complete after a short idle gap to preserve the
                        // original direct-serial framing behavior.
                        if (buffer.Count > 0 &&
                            lastReceiveTime >= 0 &&
                            (sw.ElapsedMilliseconds - lastReceiveTime) >= 20) // 20 ms idle = done
                        {
                            // For example, bytes at 5 ms and 8 ms followed by silence end the read
                            // once 20 ms have passed since 8 ms, at 28 ms or slightly later.
                            break;
                        }

                        // Sleeps only while the port is empty, so a burst of incoming data is read
                        // without delay.
                        System.Threading.Thread.Sleep(2); // brief wait to avoid CPU thrash
                    }
                }

                // Empty when nothing arrived within the timeout.
                return buffer.ToArray();
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine("ReceivePacket timeout: " + ex.Message);
            }
            catch (System.IO.IOException ex)
            {
                Console.WriteLine("Serial communication error: " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ReceivePacket error: " + ex.Message);
            }

            // Any exception gives an empty array, and data gathered before it is dropped.
            return Array.Empty<byte>();
        }

        /// <summary>
        /// Guards the public Quadro surface after disposal so misuse fails loudly instead of producing
        /// subtle null-reference or transport-state errors deeper in the stack.
        /// </summary>
        private void ThrowIfDisposed()
        {
            // Called by SendPacket and ReceivePacket; IsPortOpen and Dispose do not call it.
            if (disposed)
                throw new ObjectDisposedException(nameof(Quadro_Communication));
        }
    }
}
