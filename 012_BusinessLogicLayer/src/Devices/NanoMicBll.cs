/*
 * Wraps a NanoMIC interface box and adds guarded access, logging and an operational sampling mode.
 * Most members check for disposal and then delegate directly to NanoMIC. StartOperationalMode
 * writes protocol-specific parameters and applies them, waits for the hardware to settle, and
 * creates an OperationalModeDecoder. The Read methods then turn each 32-bit sample word into
 * single-turn, multi-turn, status and CRC results. IsInOperationalMode and the decoder field are
 * shared state: they are set on start, cleared by StopOperationalMode, and raw PassToEncoder
 * traffic is refused while the mode is active.
 */
using CommunicationLayer.DalteTix;
using NLog;
using Shared.Dtos;
using Shared.Enums;
namespace BusinessLogicLayer.Devices
{
    /// <summary>
    /// Every public operation except PortName and IsAlive throws ObjectDisposedException once
    /// Dispose has run.
    /// </summary>
    public class NanoMicBll : Communication.Quadro.IEncoderPacketTransport, IDisposable
    {
        private readonly NanoMIC nanoMIC;
        private bool disposed;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        // Timing constants.
        private const int MinimalDelayAfterPowerOffMs = 250;
        private const int MinimalDelayAfterPowerOnMs = 250;
        /// <summary>
        /// This extra wait runs after the power-on wait, giving a total of 1.25 s for UFB and 1.5 s
        /// for SSI/BiSS before sampling starts.
        /// </summary>
        private const int DelayBeforeSamplingMs = 1000;

        // SSI sampling: 1 MHz clock and 100 us time interval.
        private const uint SsiClockFrequencyHz = 1_000_000;
        /// <summary>
        /// This value is both the SSI time interval written to the box and the value
        /// OperationalModeSampleIntervalUs reports in microseconds.
        /// </summary>
        private const uint SsiTimeInterval = 100;
        /// <summary>
        /// Samples are decoded as one uint per frame, so a frame wider than 32 bits cannot be
        /// represented.
        /// </summary>
        private const int MaxBitsForSampling = 32;

        // BiSS-C frame: 4-bit header (0b1010) + 6-bit CRC.
        private const int BissHeaderBits = 4;
        private const int BissCrcBits = 6;

        /// <summary>
        /// This field is non-null only between a StartOperationalMode that passed its bit check and
        /// the next StopOperationalMode.
        /// </summary>
        private OperationalModeDecoder operationalModeDecoder;

        public NanoMicBll(string portName, int baudRate = 115200)
        {
            nanoMIC = new NanoMIC(portName, baudRate);
        }

        public string PortName => nanoMIC.PortName;

        public bool IsAlive => !disposed && nanoMIC.IsAlive;

        public bool GetEncoderPower()
        {
            ThrowIfDisposed();
            return nanoMIC.GetEncoderPower();
        }

        public void SetEncoderPower(bool on)
        {
            ThrowIfDisposed();
            nanoMIC.SetEncoderPower(on);
        }

        public bool GetExternalPowerMode()
        {
            ThrowIfDisposed();
            return nanoMIC.GetExternalPowerMode();
        }

        public void SetExternalPowerMode()
        {
            ThrowIfDisposed();
            nanoMIC.SetExternalPowerMode();
        }

        public void SetInternalPowerMode()
        {
            ThrowIfDisposed();
            nanoMIC.SetInternalPowerMode();
        }

        public void EnsureExternalPowerMode()
        {
            ThrowIfDisposed();
            nanoMIC.EnsureExternalPowerMode();
        }

        public void EnsureInternalPowerMode()
        {
            ThrowIfDisposed();
            nanoMIC.EnsureInternalPowerMode();
        }

        public void WriteParameters(NanoMicParameters parameters)
        {
            ThrowIfDisposed();
            nanoMIC.WriteParameters(parameters);
        }

        public int ReadParameters(int count, int firstIndex, out NanoMicParameters parameters)
        {
            ThrowIfDisposed();
            return nanoMIC.ReadParameters(count, firstIndex, out parameters);
        }

        public void ConfigureSampling(
            NanoMic_nano_mic_modes mode,
            byte ssiNumBits,
            uint ssiClockFrequency,
            uint ssiTimeInterval,
            bool keepPowerOn = true)
        {
            ThrowIfDisposed();
            nanoMIC.ConfigureSampling(mode, ssiNumBits, ssiClockFrequency, ssiTimeInterval, keepPowerOn);
        }

        public int ReadUUTPositionBuffer(int numberOfSamples, out byte[] data)
        {
            ThrowIfDisposed();
            return nanoMIC.ReadUUTPositionBuffer(numberOfSamples, out data);
        }

        public int ReadUUTAndRefferencePositionBuffer(int numberOfSamples, out byte[] encoderData, out byte[] referenceData)
        {
            ThrowIfDisposed();
            return nanoMIC.ReadUUTAndRefferencePositionBuffer(numberOfSamples, out encoderData, out referenceData);
        }

        /// <summary>
        /// Raw COM bridge: pushes caller-supplied bytes straight onto the encoder-side serial line
        /// and returns the number of reply bytes written to <paramref name="encoderRx"/>.
        /// Refused while operational mode is active.
        /// </summary>
        public int PassToEncoder(byte[] encoderTx, int encoderTxLength, byte[] encoderRx, int readTimeoutMs = 1200, int maxBytesToRead = 1024)
        {
            ThrowIfDisposed();

            if (IsInOperationalMode)
            {
                throw new InvalidOperationException($"{PortName}: NanoMIC is in operational mode.");
            }

            // The hex string is built before the call, so the warning log still shows what was
            // sent if the transfer throws. BitConverter formats the bytes as hyphen-separated
            // pairs such as "0A-FF".
            string txHex = BitConverter.ToString(encoderTx, 0, encoderTxLength);
            try
            {
                int received = nanoMIC.PassToEncoder(encoderTx, encoderTxLength, encoderRx, readTimeoutMs, maxBytesToRead);
                // Only the first received bytes of encoderRx are logged, matching the count the
                // call returned.
                logger.Debug($"{PortName}: PassToEncoder TX {txHex} -> RX ({received}) {BitConverter.ToString(encoderRx, 0, received)}");
                return received;
            }
            catch (Exception ex)
            {
                logger.Warn($"{PortName}: PassToEncoder TX {txHex} failed: {ex.Message}");
                throw;
            }
        }

        public void ApplyChanges()
        {
            ThrowIfDisposed();
            nanoMIC.ApplyChanges();
        }

        /// <summary>
        /// Switches to NCP mode: writes HMIs=0 and ExtPower=1, applies the changes and waits.
        /// </summary>
        public void PowerOnInNcpMode(int delayAfterPowerOnMs = DelayBeforeSamplingMs)
        {
            ThrowIfDisposed();
            // The box enters NCP mode with HMIs disabled and external power on, and the caller is
            // blocked for the settle delay afterwards.
            nanoMIC.WriteParameters(new NanoMicParameters
            {
                new NanoMicParameter((byte)ParameterCode.EnableHmis, 0),
                new NanoMicParameter((byte)ParameterCode.EnableExtPower, 1),
            });
            nanoMIC.ApplyChanges();
            Thread.Sleep(delayAfterPowerOnMs);
        }

        public void StartSsiSampling(int resolutionBits, uint clockHz)
        {
            ThrowIfDisposed();
            nanoMIC.StartSsiSampling(resolutionBits, clockHz);
        }

        /// <summary>
        /// This flag is set before any hardware write in StartOperationalMode and is cleared only
        /// in StopOperationalMode's finally block.
        /// </summary>
        public bool IsInOperationalMode { get; private set; }

        public bool StartOperationalMode(ProtocolType protocol, int resolutionBits, bool bitEnabled, int multiTurnBits)
        {
            ThrowIfDisposed();

            // The frame width is computed per protocol. For example, BiSS with 17 resolution bits
            // and 0 multi-turn bits needs 6+2+17+0+4 = 29 bits, and SSI with 17 resolution bits,
            // an extra bit and 12 multi-turn bits needs 30. UFB needs 0, so it always passes the
            // limit check.
            int totalBits = protocol switch
            {
                ProtocolType.BiSS => BissCrcBits + 2 + resolutionBits + multiTurnBits + BissHeaderBits,
                ProtocolType.AqB => 0,
                _ => resolutionBits + (bitEnabled ? 1 : 0) + multiTurnBits
            };

            // For example, BiSS with 19 resolution bits and 12 multi-turn bits needs 43 bits. The
            // method then returns false before changing any state or hardware.
            if (totalBits > MaxBitsForSampling)
            {
                logger.Warn($"{PortName}: Operational mode needs {totalBits} bits, allowed up to {MaxBitsForSampling}.");
                return false;
            }

            // The flag and decoder are set before the writes so that, if a write fails,
            // StopOperationalMode in the catch block has a consistent state to reset.
            IsInOperationalMode = true;
            operationalModeDecoder = new OperationalModeDecoder(protocol, resolutionBits, bitEnabled, multiTurnBits);

            try
            {
                // In counter mode the counter wraps at 2^resolutionBits. For example, 12 bits
                // writes 4096.
                if (protocol == ProtocolType.AqB)
                {
                    // Counter mode with counts per revolution, external power on.
                    nanoMIC.WriteParameters(new NanoMicParameters
                    {
                        new NanoMicParameter((byte)ParameterCode.EnableHmis, 4),
                        new NanoMicParameter((byte)ParameterCode.CntrMode, 1u << resolutionBits),
                        new NanoMicParameter((byte)ParameterCode.EnableExtPower, 1)
                    });
                    nanoMIC.ApplyChanges();
                    Thread.Sleep(MinimalDelayAfterPowerOnMs);
                }
                else
                {
                    // SSI mode and SSI parameters, external power off.
                    nanoMIC.WriteParameters(new NanoMicParameters
                    {
                        new NanoMicParameter((byte)ParameterCode.EnableHmis, (uint)NanoMic_encoder_cpi_hmi_modes.MODE_SSI),
                        new NanoMicParameter((byte)ParameterCode.SsiClockFrequency, SsiClockFrequencyHz),
                        new NanoMicParameter((byte)ParameterCode.SsiTimeInterval, SsiTimeInterval),
                        new NanoMicParameter((byte)ParameterCode.SsiNumBits, (uint)totalBits),
                        new NanoMicParameter((byte)ParameterCode.EnableExtPower, 0)
                    });
                    nanoMIC.ApplyChanges();
                    Thread.Sleep(MinimalDelayAfterPowerOnMs);

                    nanoMIC.SetEncoderPower(true);
                    Thread.Sleep(MinimalDelayAfterPowerOnMs);
                }

                Thread.Sleep(DelayBeforeSamplingMs);
                logger.Debug($"{PortName}: Operational mode started, Protocol={protocol}, Bits={totalBits}");
                return true;
            }
            catch
            {
                // On any failure the box is returned to NCP mode and the flags are cleared, then
                // the original exception is rethrown.
                StopOperationalMode();
                throw;
            }
        }

        public OperationalModeDataDto ReadOperationalModeData()
        {
            ThrowIfDisposed();

            // The local copy keeps the decoder that was checked as the one used, even if
            // StopOperationalMode clears the field during the read.
            OperationalModeDecoder decoder = operationalModeDecoder;
            if (!IsInOperationalMode || decoder == null)
            {
                throw new InvalidOperationException($"{PortName}: NanoMIC is not in operational mode.");
            }

            nanoMIC.ReadUUTPositionBuffer(numberOfSamples: 1, out byte[] data);
            if (data == null || data.Length < sizeof(uint))
            {
                throw new InvalidOperationException($"{PortName}: Failed to obtain operational mode data.");
            }

            // The first four bytes are read as a uint in the machine's byte order.
            return decoder.Decode(BitConverter.ToUInt32(data, 0));
        }

        /// <summary>Hardware sample interval in microseconds.</summary>
        public uint OperationalModeSampleIntervalUs => SsiTimeInterval;

        public List<OperationalModeDataDto> ReadOperationalModeBatch(int numberOfSamples)
        {
            ThrowIfDisposed();

            OperationalModeDecoder decoder = operationalModeDecoder;
            if (!IsInOperationalMode || decoder == null)
            {
                throw new InvalidOperationException($"{PortName}: NanoMIC is not in operational mode.");
            }

            nanoMIC.ReadUUTPositionBuffer(numberOfSamples, out byte[] data);
            if (data == null || data.Length < sizeof(uint))
            {
                throw new InvalidOperationException($"{PortName}: Failed to obtain operational mode data.");
            }

            // Bytes left over after the last whole four-byte frame are ignored. For example, 10
            // bytes give 2 frames.
            int frames = data.Length / sizeof(uint);
            var result = new List<OperationalModeDataDto>(frames);
            for (int i = 0; i < frames; i++)
            {
                result.Add(decoder.Decode(BitConverter.ToUInt32(data, i * sizeof(uint))));
            }
            return result;
        }

        /// <summary>
        /// External power is switched off first and then back on through PowerOnInNcpMode, so a
        /// full stop takes about 1.25 s.
        /// </summary>
        public void StopOperationalMode()
        {
            ThrowIfDisposed();
            try
            {
                // HMIs off and external power off, then back to NCP mode.
                nanoMIC.WriteParameters(new NanoMicParameters
                {
                    new NanoMicParameter((byte)ParameterCode.EnableHmis, 0),
                    new NanoMicParameter((byte)ParameterCode.EnableExtPower, 0)
                });
                nanoMIC.ApplyChanges();
                Thread.Sleep(MinimalDelayAfterPowerOnMs);

                PowerOnInNcpMode(DelayBeforeSamplingMs);
            }
            finally
            {
                // This runs even when a write throws, so the object always leaves operational
                // mode.
                IsInOperationalMode = false;
                operationalModeDecoder = null;
            }
            logger.Debug($"{PortName}: Operational mode stopped");
        }

        public void Dispose()
        {
            // A second call does nothing. After the first call, IsAlive returns false.
            if (disposed) return;
            nanoMIC.Dispose();
            disposed = true;
            GC.SuppressFinalize(this);
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(NanoMicBll));
            }
        }
    }

    /// <summary>
    /// Decodes raw NanoMIC sample words: SSI is optional bit + MultiTurnBits + ResolutionBits;
    /// BiSS-C is 4-bit header + MultiTurnBits + ResolutionBits + 2 status bits + 6-bit CRC;
    /// UFB is a counter value taken modulo the resolution.
    /// </summary>
    public sealed class OperationalModeDecoder
    {
        private const int BissCrcBits = 6;
        private const int BissHeaderBits = 4;
        private const uint BissHeaderValue = 0b1010;
        private const int BissWarningBit = 6;
        private const int BissErrorBit = 7;

        private readonly ProtocolType protocol;
        private readonly int resolutionBits;
        private readonly bool bitEnabled;
        private readonly int multiTurnBits;

        public OperationalModeDecoder(ProtocolType protocol, int resolutionBits, bool bitEnabled, int multiTurnBits)
        {
            this.protocol = protocol;
            this.resolutionBits = resolutionBits;
            this.bitEnabled = bitEnabled;
            this.multiTurnBits = multiTurnBits;
        }

        public ProtocolType Protocol => protocol;

        public int ResolutionBits => resolutionBits;

        public OperationalModeDataDto Decode(uint rawData)
        {
            // For example, 12 resolution bits give 4096 positions per turn. In UFB mode a raw
            // count of 5000 then decodes to singleTurn 904.
            uint resolution = (uint)(1 << resolutionBits);

            switch (protocol)
            {
                case ProtocolType.BiSS:
                    return DecodeBiss(rawData, resolution);
                case ProtocolType.AqB:
                    return new OperationalModeDataDto(
                        RawData: rawData,
                        Valid: true,
                        Counts: rawData % resolution,
                        Turns: 0,
                        BitRaised: null, WarningRaised: null, ErrorRaised: null, CrcValid: null);
                default:
                    return DecodeSsi(rawData, resolution);
            }
        }

        // SSI word from MSB: [Bit][MultiTurn ...][SingleTurn ...]
        private OperationalModeDataDto DecodeSsi(uint rawData, uint resolution)
        {
            uint value = rawData;
            bool? extraBit = null;
            if (bitEnabled)
            {
                // For example, with 12 multi-turn bits and 13 resolution bits, the extra bit is
                // bit 25. It is removed from the value before the position is split.
                uint bitMask = (uint)1 << (multiTurnBits + resolutionBits);
                extraBit = (rawData & bitMask) != 0;
                value = rawData & ~bitMask;
            }

            // Everything above the single-turn bits counts as multi-turn. For example, with 13
            // resolution bits a value of 8200 gives singleTurn 8 and multiTurn 1.
            uint singleTurn = value & (resolution - 1);
            uint multiTurn = value / resolution;

            return new OperationalModeDataDto(
                RawData: rawData,
                Valid: true,
                Counts: singleTurn,
                Turns: multiTurn,
                BitRaised: extraBit,
                WarningRaised: null,
                ErrorRaised: null,
                CrcValid: null);
        }

        // BiSS-C word from MSB: [1010 header][MultiTurn][SingleTurn][2 status bits][6-bit CRC]; valid iff CRC and header match.
        private OperationalModeDataDto DecodeBiss(uint rawData, uint resolution)
        {
            // For example, with 17 resolution bits and 0 multi-turn bits the frame is 29 bits. The
            // header is then bits 28–25 and the position is (raw >> 8) & 0x1FFFF.
            int positionBits = resolutionBits + multiTurnBits;
            int frameBits = BissCrcBits + 2 + positionBits + BissHeaderBits;

            uint header = (rawData >> (frameBits - BissHeaderBits)) & 0xF;
            // The mask is computed in long, so a 32-bit position width still yields a full mask
            // without overflow.
            uint position = (rawData >> (BissCrcBits + 2)) & (uint)((1L << positionBits) - 1);
            uint warningFlag = (rawData >> BissWarningBit) & 0x1;
            uint errorFlag = (rawData >> BissErrorBit) & 0x1;
            uint crc = rawData & 0x3F;
            uint calculatedCrc = CalculateBissCrc(rawData, positionBits);

            bool crcValid = crc == calculatedCrc;
            bool valid = crcValid && (header == BissHeaderValue);

            // An invalid frame keeps the raw word for inspection but reports a zero position and
            // crcValid false, even when only the header was wrong.
            if (!valid)
            {
                return new OperationalModeDataDto(
                    RawData: rawData,
                    Valid: false,
                    Counts: 0,
                    Turns: 0,
                    BitRaised: null,
                    WarningRaised: null,
                    ErrorRaised: null,
                    CrcValid: false);
            }

            uint singleTurn = position & (resolution - 1);
            uint multiTurn = position / resolution;

            return new OperationalModeDataDto(
                RawData: rawData,
                Valid: true,
                Counts: singleTurn,
                Turns: multiTurn,
                BitRaised: null,
                WarningRaised: warningFlag == 0,
                ErrorRaised: errorFlag == 0,
                CrcValid: true);
        }

        // BiSS CRC-6 LFSR over position and status bits.
        private static uint CalculateBissCrc(uint rawData, int positionBits)
        {
            int requestToSendFrameLen = positionBits + 2;
            // The CRC covers only the position and the two status bits, which sit just above the 6
            // CRC bits. The header is not included.
            uint frame = (rawData >> BissCrcBits) & (uint)((1L << requestToSendFrameLen) - 1);

            uint[] crcArray = new uint[6];
            // Bits are fed MSB first. Feedback goes into stages 0 and 1, which gives the
            // polynomial x^6 + x + 1.
            for (int i = requestToSendFrameLen - 1; i >= 0; i--)
            {
                uint invert = ((frame >> i) & 1U) ^ crcArray[5];
                crcArray[5] = crcArray[4];
                crcArray[4] = crcArray[3];
                crcArray[3] = crcArray[2];
                crcArray[2] = crcArray[1];
                crcArray[1] = crcArray[0] ^ invert;
                crcArray[0] = invert;
            }

            // Because the result is inverted, an all-zero frame leaves the register at zero and
            // yields 0x3F.
            uint crcValue = 0;
            for (int i = 0; i < 6; i++)
            {
                // The CRC is transmitted inverted.
                if (crcArray[i] == 0)
                    crcValue |= (uint)(1 << i);
            }
            return crcValue;
        }
    }
}
