/*
 * Drives the test interface over its serial port with a request/response protocol. Each operation
 * builds a frame with NanoMicCommandHeader, clears both port buffers and writes the frame. It then
 * reads a 7-byte reply header and, for reading commands, a payload whose length that header gives.
 * Multi-byte fields go on the wire big-endian. The _sync lock covers each whole exchange.
 * Higher-level settings such as power and sampling mode are a WriteParameters followed by
 * ApplyChanges. A non-success status or a short read throws rather than returning a code.
 */
using CommunicationLayer.SerialPortUSB;
using Shared.Enums;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace CommunicationLayer.DalteTix
{
    public partial class NanoMIC : IDisposable
    {
        /// <summary>
        /// Reference to the port shared through SerialPortManager. Dispose gives it back, and the
        /// manager disposes the port only when no other holder remains.
        /// </summary>
        private readonly ISerialPortHandle _serialPortHandle;
        /// <summary>
        /// Guards every write-then-read exchange so replies cannot interleave. C# locks are
        /// re-entrant for the same thread, so public methods that call WriteParameters or
        /// ApplyChanges while holding this lock do not block themselves.
        /// </summary>
        private readonly object _sync = new object();
        private readonly NanoMicCommandHeader _commandBuilder =
            new NanoMicCommandHeader();

        // ------------------------------------------------------------
        // INIT

        public NanoMIC(string portName, int baudRate = 921600)
        {
            // If this port name is already registered, the existing port is reused and baudRate is
            // ignored.
            _serialPortHandle =
                SerialPortManager.Instance.Connect(
                    portName,
                    baudRate
                );

            // A reused port may already be open, and calling Open on an open SerialPort throws.
            if (!_serialPortHandle.Port.IsOpen)
                _serialPortHandle.Port.Open();

            // These timeouts are set on the shared port, so they apply to every holder. port.Read
            // in the payload loops throws TimeoutException after 1000 ms with no data.
            _serialPortHandle.Port.ReadTimeout = 1000;
            _serialPortHandle.Port.WriteTimeout = 1000;
        }

        public string PortName =>
            _serialPortHandle.Port.PortName;

        /// <summary>
        /// Only checks that the local port is open; the device itself is not asked.
        /// </summary>
        public bool IsAlive =>
            _serialPortHandle?.Port != null &&
            _serialPortHandle.Port.IsOpen;

        public void Dispose()
        {
            // Taking the lock lets an exchange running on another thread finish before the handle
            // is released.
            lock (_sync)
            {
                _serialPortHandle.Dispose();
            }
        }

        // ------------------------------------------------------------

        public void WriteParameters(
            NanoMicParameters parameters)
        {
            if (parameters == null ||
                parameters.Count == 0)
            {
                throw new ArgumentException(
                    "Parameters list is empty."
                );
            }

            lock (_sync)
            {
                // Splitting sorts the caller's list in place, and each run of consecutive indexes
                // becomes one command.
                var groups =
                    parameters.SplitIntoWritebleGroupsByIndex();

                var port =
                    _serialPortHandle.Port;

                // Clears stale bytes once up front; each group send clears them again before its
                // own write.
                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                foreach (var group in groups)
                {
                    // Groups are sent one at a time and each is checked for a success status. A
                    // failure in a later group throws after the earlier groups were already
                    // accepted.
                    WriteParameterGroup(group);
                }
            }
        }

        // ------------------------------------------------------------

        public int ReadParameters(
            int count,
            int firstIndex,
            out NanoMicParameters parameters
        )
        {
            parameters = null;

            // No request is sent for a count of zero or less, and parameters stays null.
            if (count <= 0)
                return 0;

            lock (_sync)
            {
                int expected = count * 4;

                // The payload is the count and then the first index, each as a 16-bit big-endian
                // value. Count 1 at index 7 gives 00 01 00 07.
                byte[] payload = new byte[4];

                byte[] cntBytes =
                    BitConverter.GetBytes(
                        (short)count
                    );

                byte[] idxBytes =
                    BitConverter.GetBytes(
                        (short)firstIndex
                    );

                // BitConverter gives host order, so on little-endian hosts the bytes are reversed
                // to big-endian.
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(cntBytes);
                    Array.Reverse(idxBytes);
                }

                Array.Copy(
                    cntBytes,
                    0,
                    payload,
                    0,
                    2
                );

                Array.Copy(
                    idxBytes,
                    0,
                    payload,
                    2,
                    2
                );

                byte[] cmd =
                    _commandBuilder.GenerateCommand(
                        NanoMic_Commands.ReadParameters,
                        payload,
                        4
                    );

                var port =
                    _serialPortHandle.Port;

                // Dropping leftovers from earlier exchanges makes sure the next 7 bytes read
                // belong to this reply.
                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                port.Write(
                    cmd,
                    0,
                    cmd.Length
                );

                Thread.Sleep(10);

                byte[] header = new byte[7];

                // The header must arrive within 1000 ms or the call throws.
                if (!ReadExact(
                        port,
                        header,
                        0,
                        7,
                        1000))
                {
                    throw new TimeoutException(
                        "ReadParameters header timeout."
                    );
                }

                var parsed =
                    _commandBuilder.ParseHeader(
                        header
                    );

                if (parsed.Value_Status !=
                    NanoMic_ReturnStatus.HOST_NCP_SUCCESS)
                {
                    throw new InvalidOperationException(
                        $"NanoMic returned status {parsed.Value_Status}"
                    );
                }

                int dataLen =
                    parsed.Value_DataLength;

                // A reply may carry fewer values than requested but not more, and never none.
                // Count 3 allows up to 12 bytes, and an 8-byte reply yields two parameters.
                if (dataLen <= 0 ||
                    dataLen > expected)
                {
                    throw new InvalidOperationException(
                        $"Invalid data length {dataLen}"
                    );
                }

                byte[] data =
                    new byte[dataLen];

                if (!ReadExact(
                        port,
                        data,
                        0,
                        dataLen,
                        1000))
                {
                    throw new TimeoutException(
                        "ReadParameters data timeout."
                    );
                }

                parameters =
                    new NanoMicParameters();

                // Integer division drops a trailing 1 to 3 bytes that do not make a full value.
                int valCount =
                    dataLen / 4;

                for (int i = 0;
                     i < valCount;
                     i++)
                {
                    int raw =
                        ReadInt32BigEndian(
                            data,
                            i * 4
                        );

                    // Values are taken to belong to consecutive indexes starting at firstIndex.
                    parameters.Add(
                        new NanoMicParameter(
                            firstIndex + i,
                            raw
                        )
                    );
                }

                // Returns how many values were decoded, which can be less than count.
                return parameters.Count;
            }
        }

        // ------------------------------------------------------------
        // PUBLIC SETTINGS API

        public void SetEncoderPower(bool on)
        {
            lock (_sync)
            {
                // The write and the commit happen under one lock hold, so no other exchange runs
                // between them. The 100 ms pause afterwards is taken outside the lock.
                WriteParameters(
                    new NanoMicParameters
                    {
                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .uut_power_on_off,
                            on ? 1 : 0)
                    });

                ApplyChanges();
            }

            Thread.Sleep(100);
        }

        public bool GetEncoderPower()
        {
            lock (_sync)
            {
                NanoMicParameters prm;

                ReadParameters(
                    1,
                    (int)
                    NanoMic_Parameters
                        .uut_power_on_off,
                    out prm);

                // A reply with 1 to 3 data bytes decodes to no values, and indexing it then throws
                // ArgumentOutOfRangeException. Any non-zero value counts as on.
                return prm[0]
                           .ValueAsInt != 0;
            }
        }

        public bool GetExternalPowerMode()
        {
            lock (_sync)
            {
                NanoMicParameters prm;

                ReadParameters(
                    1,
                    (int)
                    NanoMic_Parameters
                        .uut_power_internal_external,
                    out prm);

                // Non-zero means external power mode; zero means internal.
                return prm[0]
                           .ValueAsInt != 0;
            }
        }

        public void SetExternalPowerMode()
        {
            lock (_sync)
            {
                // Writes and commits every time, even if the mode is already external.
                WriteParameters(
                    new NanoMicParameters
                    {
                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .uut_power_internal_external,
                            1)
                    });

                ApplyChanges();
            }
        }

        public void SetInternalPowerMode()
        {
            lock (_sync)
            {
                WriteParameters(
                    new NanoMicParameters
                    {
                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .uut_power_internal_external,
                            0)
                    });

                ApplyChanges();
            }
        }

        public void EnsureExternalPowerMode()
        {
            lock (_sync)
            {
                // Reads the current mode first and writes only when it differs, which saves a
                // write and an ApplyChanges. The read and the write share one lock hold.
                bool current =
                    GetExternalPowerMode();

                if (!current)
                {
                    WriteParameters(
                        new NanoMicParameters
                        {
                            new NanoMicParameter(
                                (int)
                                NanoMic_Parameters
                                    .uut_power_internal_external,
                                1)
                        });

                    ApplyChanges();
                }
            }
        }

        public void EnsureInternalPowerMode()
        {
            lock (_sync)
            {
                // The same check as EnsureExternalPowerMode with the condition reversed.
                bool current =
                    GetExternalPowerMode();

                if (current)
                {
                    WriteParameters(
                        new NanoMicParameters
                        {
                            new NanoMicParameter(
                                (int)
                                NanoMic_Parameters
                                    .uut_power_internal_external,
                                0)
                        });

                    ApplyChanges();
                }
            }
        }

        public void ConfigureSampling(
            NanoMic_nano_mic_modes mode,
            byte ssiNumBits,
            uint ssiClockFrequency,
            uint ssiTimeInterval,
            bool keepPowerOn = true)
        {
            lock (_sync)
            {
                // The uint arguments go through the uint constructor, which throws
                // OverflowException above int.MaxValue before anything is sent. The byte bit count
                // is widened to int.
                var prm =
                    new NanoMicParameters
                    {
                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .nano_mic_mode,
                            (int)mode),

                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .ssi_clock_frequency,
                            ssiClockFrequency),

                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .SSITimeInterval,
                            ssiTimeInterval),

                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .ssi_num_of_bits,
                            ssiNumBits)
                    };

                // With keepPowerOn, encoder power is set to 1 in the same write; without it, power
                // is left as it was.
                if (keepPowerOn)
                {
                    prm.Add(
                        new NanoMicParameter(
                            (int)
                            NanoMic_Parameters
                                .uut_power_on_off,
                            1)
                    );
                }

                // WriteParameters splits these parameters into groups of consecutive indexes, so
                // one call may send several commands before the single ApplyChanges.
                WriteParameters(prm);
                ApplyChanges();
            }
        }

        // ------------------------------------------------------------

        public int ReadUUTPositionBuffer(
            int numberOfSamples,
            out byte[] data
        )
        {
            // A count of zero or less throws before anything is sent.
            if (numberOfSamples <= 0)
                throw new ArgumentOutOfRangeException(
                    nameof(numberOfSamples));

            lock (_sync)
            {
                var port =
                    _serialPortHandle.Port;

                // The sample count as a 32-bit big-endian value; 256 gives 00 00 01 00.
                byte[] payload =
                {
                    (byte)(numberOfSamples >> 24),
                    (byte)(numberOfSamples >> 16),
                    (byte)(numberOfSamples >> 8),
                    (byte)numberOfSamples
                };

                byte[] cmd =
                    _commandBuilder.GenerateCommand(
                        NanoMic_Commands.ReadUUTPositionBuffer,
                        payload,
                        payload.Length);

                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                port.Write(
                    cmd,
                    0,
                    cmd.Length);

                byte[] header = new byte[7];

                // ReadAtLeast returns fewer than 7 bytes only when its 1000 ms runs out.
                if (ReadAtLeast(
                        port,
                        header,
                        0,
                        7,
                        1000) < 7)
                {
                    throw new TimeoutException(
                        "NanoMIC header timeout.");
                }

                var parsed =
                    _commandBuilder.ParseHeader(
                        header);

                if (parsed.Value_Status !=
                    NanoMic_ReturnStatus.HOST_NCP_SUCCESS)
                {
                    throw new Exception(
                        $"NanoMIC error: {parsed.Value_Status}");
                }

                int dataLen =
                    parsed.Value_DataLength;

                int expected =
                    numberOfSamples * 4;

                // The payload must be exactly 4 bytes per sample. A mismatch throws and leaves the
                // payload bytes in the input buffer until the next command discards them.
                if (dataLen != expected)
                {
                    throw new Exception(
                        $"Unexpected payload length: {dataLen}, expected {expected}.");
                }

                data =
                    new byte[dataLen];

                int read = 0;

                // port.Read returns at least one byte or throws TimeoutException after the port's
                // ReadTimeout, so the loop ends either with a full buffer or with an exception.
                while (read < dataLen)
                {
                    int rr =
                        port.Read(
                            data,
                            read,
                            dataLen - read);

                    if (rr <= 0)
                    {
                        throw new TimeoutException(
                            "NanoMIC payload timeout.");
                    }

                    read += rr;
                }

                // This is always 4 × numberOfSamples, and the caller splits the buffer into 4-byte
                // words.
                return dataLen;
            }
        }

        /// <summary>
        /// Same exchange as ReadUUTPositionBuffer, but with its own command and 8 bytes per sample.
        /// The device-under-test words and the reference words come back in two halves.
        /// </summary>
        public int ReadUUTAndRefferencePositionBuffer(
    int numberOfSamples,
    out byte[] encoderData,
    out byte[] referenceData)
        {
            if (numberOfSamples <= 0)
                throw new ArgumentOutOfRangeException(
                    nameof(numberOfSamples));

            lock (_sync)
            {
                SerialPort port =
                    _serialPortHandle.Port;

                byte[] payload =
                {
            (byte)(numberOfSamples >> 24),
            (byte)(numberOfSamples >> 16),
            (byte)(numberOfSamples >> 8),
            (byte)(numberOfSamples)
        };

                byte[] cmd =
                    _commandBuilder.GenerateCommand(
                        NanoMic_Commands.ReadUUTAndReferencePositionBuffer,
                        payload,
                        payload.Length);

                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                port.Write(cmd, 0, cmd.Length);

                byte[] header = new byte[7];

                if (ReadAtLeast(
                        port,
                        header,
                        0,
                        7,
                        1000) < 7)
                {
                    throw new TimeoutException(
                        "NanoMIC header timeout.");
                }

                NanoMicCommandHeader parsed =
                    _commandBuilder.ParseHeader(header);

                if (parsed.Value_Status != NanoMic_ReturnStatus.HOST_NCP_SUCCESS)
                {
                    throw new Exception(
                        $"NanoMIC error: {parsed.Value_Status}");
                }

                int totalLen =
                    parsed.Value_DataLength;

                // Each sample contributes one 4-byte word for each of the two encoders.
                int expected =
                    numberOfSamples * 8;

                if (totalLen != expected)
                {
                    throw new Exception(
                        $"Unexpected payload length: {totalLen}, expected {expected}");
                }

                byte[] raw =
                    new byte[totalLen];

                int read = 0;

                while (read < totalLen)
                {
                    int rr =
                        port.Read(
                            raw,
                            read,
                            totalLen - read);

                    if (rr <= 0)
                    {
                        throw new TimeoutException(
                            "NanoMIC payload timeout.");
                    }

                    read += rr;
                }

                // The first half is taken as encoder data and the second half as reference data.
                // Three samples give 24 bytes, split into bytes 0–11 and 12–23.
                int half =
                    totalLen / 2;

                encoderData =
                    new byte[half];

                referenceData =
                    new byte[half];

                Buffer.BlockCopy(
                    raw,
                    0,
                    encoderData,
                    0,
                    half);

                Buffer.BlockCopy(
                    raw,
                    half,
                    referenceData,
                    0,
                    half);

                // Returns the length of both halves together, which is twice the size of each
                // output array.
                return totalLen;
            }
        }

        /// <summary>
        /// Forwards raw bytes to the encoder through the device, copies the encoder's reply into
        /// encoderRx, and returns how many bytes were copied.
        /// </summary>
        public int PassToEncoder(
    byte[] encoderTx,
    int encoderTxLength,
    byte[] encoderRx,
    int readTimeoutMs = 1200,
    int maxBytesToRead = 1024)
        {
            if (encoderTx == null)
                throw new ArgumentNullException(
                    nameof(encoderTx));

            if (encoderRx == null)
                throw new ArgumentNullException(
                    nameof(encoderRx));

            if (encoderTxLength <= 0 ||
                encoderTxLength > encoderTx.Length)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(encoderTxLength));
            }

            // Both limits are sent as 16-bit fields, so they must fit in 0 to 65535.
            if (readTimeoutMs < 0 ||
                readTimeoutMs > UInt16.MaxValue)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(readTimeoutMs));
            }

            if (maxBytesToRead <= 0 ||
                maxBytesToRead > UInt16.MaxValue)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(maxBytesToRead));
            }

            lock (_sync)
            {
                SerialPort port =
                    _serialPortHandle.Port;

                // The payload is the read timeout and the maximum reply size, each as a 16-bit
                // big-endian value, followed by the bytes for the encoder.
                byte[] payload =
                    new byte[4 + encoderTxLength];

                // The default 1200 ms is 0x04B0, which gives bytes 0x04 and 0xB0; a 1024-byte
                // limit gives 0x04 and 0x00.
                payload[0] =
                    (byte)((readTimeoutMs >> 8)
                            & 0xFF);

                payload[1] =
                    (byte)(readTimeoutMs
                            & 0xFF);

                payload[2] =
                    (byte)((maxBytesToRead >> 8)
                            & 0xFF);

                payload[3] =
                    (byte)(maxBytesToRead
                            & 0xFF);

                Buffer.BlockCopy(
                    encoderTx,
                    0,
                    payload,
                    4,
                    encoderTxLength);

                byte[] cmd =
                    _commandBuilder.GenerateCommand(
                        NanoMic_Commands.PassToEncoder,
                        payload,
                        payload.Length);

                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                port.Write(cmd,
                           0,
                           cmd.Length);

                byte[] header = new byte[7];

                // The host waits 200 ms longer than the timeout it sends to the device.
                if (!ReadExact(
                        port,
                        header,
                        0,
                        7,
                        readTimeoutMs + 200))
                {
                    throw new TimeoutException(
                        "PassToEncoder header timeout.");
                }

                NanoMicCommandHeader parsed =
                    _commandBuilder.ParseHeader(header);

                if (parsed.Value_Status != NanoMic_ReturnStatus.HOST_NCP_SUCCESS)
                {
                    throw new InvalidOperationException(
                        $"NanoMIC PassToEncoder failed: {parsed.Value_Status}");
                }

                int dataLen =
                    parsed.Value_DataLength;

                // A length field below 2 gives a negative data length.
                if (dataLen < 0)
                {
                    throw new InvalidOperationException(
                        $"Invalid NanoMIC data length: {dataLen}");
                }

                // This is checked before the payload is read, so a buffer that is too small throws
                // with the reply still unread; the next command's discard clears it.
                if (dataLen > encoderRx.Length)
                {
                    throw new InvalidOperationException(
                        $"Encoder RX buffer too small. Required {dataLen}, actual {encoderRx.Length}.");
                }

                // An empty encoder reply is a valid result and ends the call without another read.
                if (dataLen == 0)
                    return 0;

                if (!ReadExact(
                        port,
                        encoderRx,
                        0,
                        dataLen,
                        readTimeoutMs + 200))
                {
                    throw new TimeoutException(
                        "PassToEncoder payload timeout.");
                }

                return dataLen;
            }
        }

        /// <summary>
        /// Commits the written parameters. The frame has no payload, so it is 6 bytes with a length
        /// field of 1, and only the reply header is read.
        /// </summary>
        public void ApplyChanges()
        {
            lock (_sync)
            {
                var port =
                    _serialPortHandle.Port;

                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                byte[] cmd =
                    _commandBuilder.GenerateCommand(
                        NanoMic_Commands.ApplyChanges,
                        Array.Empty<byte>(),
                        0);

                port.Write(
                    cmd,
                    0,
                    cmd.Length);

                Thread.Sleep(10);

                byte[] header = new byte[7];

                if (!ReadExact(
                        port,
                        header,
                        0,
                        7,
                        1000))
                {
                    throw new TimeoutException(
                        "ApplyChanges timeout.");
                }

                var parsed =
                    _commandBuilder.ParseHeader(
                        header);

                if (parsed.Value_Status !=
                    NanoMic_ReturnStatus.HOST_NCP_SUCCESS)
                {
                    throw new InvalidOperationException(
                        $"NanoMic returned status {parsed.Value_Status}");
                }
            }
        }

        /// <summary>
        /// Sets SSI sampling mode, bit count and clock and commits them, but not the time interval
        /// or power setting that ConfigureSampling also writes. It takes no lock itself, so
        /// WriteParameters and ApplyChanges each take _sync separately.
        /// </summary>
        public void StartSsiSampling(
            int resolutionBits,
            uint clockHz)
        {
            WriteParameters(
                new NanoMicParameters
                {
                    new NanoMicParameter(
                        (int)
                        NanoMic_Parameters
                            .nano_mic_mode,
                        (int)
                        NanoMic_nano_mic_modes
                            .time_trigger_Ssi),

                    new NanoMicParameter(
                        (int)
                        NanoMic_Parameters
                            .ssi_num_of_bits,
                        resolutionBits),

                    new NanoMicParameter(
                        (int)
                        NanoMic_Parameters
                            .ssi_clock_frequency,
                        clockHz)
                });

            ApplyChanges();
        }

        // ------------------------------------------------------------
        // INTERNAL

        private void WriteParameterGroup(
            NanoMicParameters group)
        {
            // An empty group sends nothing.
            if (group.Count == 0)
                return;

            // The layout is a 16-bit count, the 16-bit first index, then one 32-bit value per
            // parameter, all big-endian. Indexes 5 and 6 with values 1 and 300 give 00 02 00 05 00
            // 00 00 01 00 00 01 2C.
            byte[] payload =
                new byte[4 + group.Count * 4];

            byte[] countBytes =
                BitConverter.GetBytes(
                    (short)group.Count);

            if (BitConverter.IsLittleEndian)
                Array.Reverse(countBytes);

            Array.Copy(
                countBytes,
                0,
                payload,
                0,
                2);

            // Only the first index is sent, so the values must belong to consecutive indexes;
            // SplitIntoWritebleGroupsByIndex provides that grouping.
            byte[] firstIndex =
                BitConverter.GetBytes(
                    (short)(group[0].Index));

            if (BitConverter.IsLittleEndian)
                Array.Reverse(firstIndex);

            Array.Copy(
                firstIndex,
                0,
                payload,
                2,
                2);

            for (int i = 0;
                 i < group.Count;
                 i++)
            {
                byte[] valueBytes =
                    BitConverter.GetBytes(
                        group[i].ValueAsInt);

                if (BitConverter.IsLittleEndian)
                    Array.Reverse(valueBytes);

                Array.Copy(
                    valueBytes,
                    0,
                    payload,
                    4 + i * 4,
                    4);
            }

            byte[] cmd =
                _commandBuilder.GenerateCommand(
                    NanoMic_Commands.WriteParameters,
                    payload,
                    payload.Length);

            var port =
                _serialPortHandle.Port;

            port.DiscardInBuffer();
            port.DiscardOutBuffer();

            port.Write(
                cmd,
                0,
                cmd.Length);

            Thread.Sleep(10);

            byte[] hdr =
                new byte[7];

            // A write returns only a header, so its status is checked and no payload is read.
            if (!ReadExact(
                port,
                hdr,
                0,
                7,
                1000))
            {
                throw new TimeoutException(
                    "WriteParameters response timeout.");
            }

            var parsed =
                _commandBuilder.ParseHeader(
                    hdr);

            if (parsed.Value_Status !=
                NanoMic_ReturnStatus.HOST_NCP_SUCCESS)
            {
                throw new InvalidOperationException(
                    $"NanoMic returned status {parsed.Value_Status}");
            }
        }

        /// <summary>
        /// Polls BytesToRead every 2 ms, reads whatever is there, and stops when minBytes have
        /// arrived or time is up; it returns the count read. Each read is capped by the free space
        /// in buf rather than by minBytes, so with a larger buffer it can return more than
        /// minBytes.
        /// </summary>
        private static int ReadAtLeast(
            SerialPort port,
            byte[] buf,
            int offset,
            int minBytes,
            int timeoutMs)
        {
            Stopwatch sw =
                Stopwatch.StartNew();

            int got = 0;

            while (got < minBytes)
            {
                // Time is counted from the start of the call, so a slow trickle of bytes still
                // ends at the timeout.
                if (sw.ElapsedMilliseconds >
                    timeoutMs)
                {
                    break;
                }

                int avail =
                    port.BytesToRead;

                if (avail == 0)
                {
                    Thread.Sleep(2);
                    continue;
                }

                int need =
                    Math.Min(
                        buf.Length - offset - got,
                        avail);

                int rr =
                    port.Read(
                        buf,
                        offset + got,
                        need);

                if (rr > 0)
                    got += rr;
            }

            return got;
        }

        /// <summary>
        /// Works like ReadAtLeast but caps each read at the bytes still missing, so it never reads
        /// past count. It returns false on timeout and leaves any partial bytes in buf.
        /// </summary>
        private static bool ReadExact(
            SerialPort port,
            byte[] buf,
            int offset,
            int count,
            int timeout)
        {
            Stopwatch sw =
                Stopwatch.StartNew();

            int got = 0;

            while (got < count)
            {
                if (sw.ElapsedMilliseconds >
                    timeout)
                {
                    return false;
                }

                int avail =
                    port.BytesToRead;

                if (avail == 0)
                {
                    Thread.Sleep(2);
                    continue;
                }

                int need =
                    Math.Min(
                        count - got,
                        avail);

                int rr =
                    port.Read(
                        buf,
                        offset + got,
                        need);

                if (rr > 0)
                    got += rr;
            }

            return true;
        }

        /// <summary>
        /// Assembles four bytes, most significant first. 00 00 01 2C gives 300, and a first byte of
        /// 0x80 or above gives a negative value.
        /// </summary>
        private static int ReadInt32BigEndian(
            byte[] b,
            int off)
        {
            return
                (b[off] << 24) |
                (b[off + 1] << 16) |
                (b[off + 2] << 8) |
                b[off + 3];
        }
    }
}
