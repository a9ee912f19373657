using AAComm;
using Dapper;
using NLog;
using Shared.Code;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Communication.Quadro;

namespace BusinessLogicLayer.Encoders
{
    /// <summary>
    /// One instance owns at most one connection at a time. Disconnect or Dispose releases it, and
    /// Connect disposes any previous connection before it opens a new one.
    /// </summary>
    public partial class Quadro_NCP : INCP, IDisposable
    {
        #region Variables
        /// <summary>
        /// Holds the resolution in bits that GetPosition and TrackCalibrationRotation use. It keeps
        /// 19 until GetResolution or GetResolutionAsStr computes a new value from parameters 0x05,
        /// 0x09 and 0x41.
        /// </summary>
        private int encoderResolution = 19;
        /// <summary>
        /// Cached value of parameter 0x09. A value of -1 means it has not been read yet; a failed
        /// read stores -1 again, so the next call retries. SetResolution resets it to -1 after
        /// writing.
        /// </summary>
        private int outputRes = -1;
        private int specialFlags = -1;
        /// <summary>
        /// Cached value of parameter 0x05. Zero means it has not been read; once it holds a nonzero
        /// value, the resolution methods never read it again for the life of the instance.
        /// </summary>
        private int fineECR = 0;
        /// <summary>
        /// Set by WriteParameter and WriteParameters, even when the write is not acknowledged, so
        /// that the next resolution calculation reads parameters 0x09 and 0x41 again instead of
        /// using the cached values.
        /// </summary>
        private bool encoderWasUpdated = false;
        /// <summary>
        /// Lock object that BeginExchange holds for one command and its answer. Monitor locks are
        /// reentrant, so a method that holds it can call other exchange methods on the same thread
        /// without deadlocking.
        /// </summary>
        private readonly object exchangeLock = new();
        private string portNameStr;
        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The scale factor passed to ConvertCountToMilliVolt when amplitude counts are turned into
        /// millivolts in the limit getters and in CheckCalibrationAmplitude.
        /// </summary>
        const double kConst = 7.1806618e-5;
        private bool encoderIsConnected = false;
        private Quadro_Communication? connection;
        /// <summary>
        /// When set before Connect, the connection is built on this transport instead of opening
        /// the named port.
        /// </summary>
        private IEncoderPacketTransport? encoderPacketTransport;
        /// <summary>
        /// Bit layout of parameter 0x26: bit 0 is the global enable, bits 2 to 6 hold the size
        /// (mask 0x7C, shift 2, at most 31), and bit 7 is the software flag. SetMultiTurn and
        /// GetMultiTurnModel both use this layout.
        /// </summary>
        private const int MultiTurnGlobalEnableBit = 0x01;
        private const int MultiTurnSizeShift = 2;
        private const int MultiTurnSizeMask = 0x7C;
        private const int MultiTurnSoftwareBit = 0x80;
        private const int MultiTurnMaxSize = 31;
        private const byte MtSubCommandReadPosition = 0x01;
        /// <summary>
        /// Cached result of IsMultiTurnEnabled, where null means unknown. SetMultiTurn clears it so
        /// that the next position readout reads parameter 0x26 again.
        /// </summary>
        private bool? multiTurnEnabled = null;
        /// <summary>
        /// The error word has 24 bits, built from the three flag bytes e2, e1 and e0 of an error
        /// readout. The per-bit arrays below have one slot for each bit.
        /// </summary>
        private const int ErrorBitsCount = 24;
        // The encoder reports the currently active error flags at each readout.
        // The flags are accumulated since the connection was established and since the last reset,
        // the ones occurred since the last reset are kept separately for each readout.
        private readonly object errorFlagsLock = new();
        private uint errorFlagsCurrent = 0;
        private uint errorFlagsOccurredLastTime = 0;
        private uint errorFlagsOccurredFromBegin = 0;
        // The description of the error bits differs by the firmware version (requirement 4.2.15.1),
        // the firmware version is read once per connection.
        private double? errorBitNamesFwVersion = null;
        // Reading and occurrence counters of the error bits - kept in this application.
        private readonly long[] errorBitReadings = new long[ErrorBitsCount];
        /// <summary>
        /// Counts how many times each bit changed from inactive to active between two consecutive
        /// readouts. errorBitReadings counts every readout in which the bit was set.
        /// </summary>
        private readonly long[] errorBitOccurrences = new long[ErrorBitsCount];
        private readonly DateTime?[] errorBitFirstSeen = new DateTime?[ErrorBitsCount];
        private readonly DateTime?[] errorBitLastSeen = new DateTime?[ErrorBitsCount];
        /// <summary>
        /// Time of the first readout counted since the last ResetErrorStatistics.
        /// CountErrorStatistics sets it only while it is null.
        /// </summary>
        private DateTime? errorStatisticsSince;
        private DateTime? errorStatisticsLastReading;
        private long errorStatisticsReadings;
        private long errorStatisticsReadingsWithErrors;
        /// <summary>
        /// Flags of the previous counted readout. Comparing against them turns a bit that stays set
        /// into one occurrence rather than one occurrence per readout.
        /// </summary>
        private uint errorStatisticsPreviousFlags;
        /// <summary>
        /// Serial number shown with the statistics. It is read once after each ResetErrorStatistics
        /// and kept until the next reset.
        /// </summary>
        private string errorStatisticsSerialNumber;
        /// <summary>
        /// Repeated readout decides whether the encoder really rejects the Push-Button state
        /// (the position stays exactly the same, the raw bits do not move).
        /// </summary>
        private const int FROZEN_CHECK_READS = 10;
        /// <summary>
        /// With 10 reads spaced 20 ms apart, the frozen-position check lasts about 200 ms, not
        /// counting the time each exchange takes.
        /// </summary>
        private const int FROZEN_CHECK_INTERVAL_MS = 20;
        /// <summary>
        /// In case of the NCP error state (B0-EE) the encoder cannot be identified
        /// from the FW version answer, the &quot;NCP Error&quot; bit decides.
        /// </summary>
        private bool enterAnsweredNcpError;
        /// <summary>
        /// Bits of parameter 0x41 that GetPotentiometerInfo tests. Bit 1 or bit 16 means the
        /// potentiometers are supported, bit 2 means inverted, and bit 32 means hidden.
        /// </summary>
        private const int SPECIAL_FLAG_POTENTIOMETER_SUPPORTED_OLD = 1;
        private const int SPECIAL_FLAG_POTENTIOMETER_INVERTED = 2;
        private const int SPECIAL_FLAG_POTENTIOMETER_SUPPORTED_NEW = 16;
        private const int SPECIAL_FLAG_POTENTIOMETER_HIDE = 32;
        #endregion

        #region Resolution Methods
        /// <summary>
        /// Counts per turn multiplied by the fine ECR to get the total counts before the output
        /// resolution divides them.
        /// </summary>
        private int EA_Resolution()
        {
            return 32768; // (1<<15) count per turn (1<<15)
        }

        public double GetK()
        {
            return kConst;
        }
        #endregion

        #region Position Methods
        /// <summary>
        /// Uses the counts whatever the read returns; a failed read leaves them at 0. They are
        /// converted with the cached encoderResolution rather than the current parameters.
        /// </summary>
        public double GetPosition()
        {
            GetAbsolutePosition(out int absolutePositionInCounts);
            return Shared.Code.Utilities.ConvertCountsToPosition(absolutePositionInCounts, encoderResolution);
        }

        /// <summary>
        /// Always returns true. The resolution and unit come from the caller, not from the cached
        /// encoderResolution. The multi-turn path is used only when parameter 0x26 has its enable
        /// bit set and the 0xB0 0x16 readout succeeds; otherwise the single-turn readout is used.
        /// </summary>
        public bool GetPositionAndCounts(out double position, out int counts, int resolution, PositionUnit positionUnit = PositionUnit.Counts)
        {
            // For a multi-turn encoder the multi-turn-aware value is used as the position,
            // the reset MT counter must be visible.
            // With the multi-turn disabled the single-turn position (which wraps around) must be seen.
            if (IsMultiTurnEnabled() && GetMultiTurnPosition(out uint multiTurnPosition))
            {
                // The 32-bit multi-turn value is reinterpreted as a signed int for the shared
                // counts output.
                counts = (int)multiTurnPosition;
                position = Shared.Code.Utilities.ConvertCountsToPosition(counts, resolution, positionUnit);
                return true;
            }

            GetAbsolutePosition(out int absolutePositionInCounts);
            counts = absolutePositionInCounts;
            position = Shared.Code.Utilities.ConvertCountsToPosition(absolutePositionInCounts, resolution, positionUnit);
            return true;
        }
        #endregion
        #region Basic Methods
        /// <summary>
        /// Reads parameters 0x46 to 0x49 and then 0x50 and 0x51. Each nonzero value is converted by
        /// NumToString and the parts are joined with "-". Zero values and failed reads, which count
        /// as zero, are skipped, so three nonzero parts give "A-B-C" with no empty segments.
        /// </summary>
        public string GetCatlogNumber()
        {
            logger.Info("GetCatlogNumber");
            List<string> catalogParts = new List<string>();

            for (int i = 0; i < 4; i++)
            {
                int value = ReadParameter((byte)(0x46 + i)) ?? 0;
                if (value != 0)
                {
                    catalogParts.Add(Shared.Code.Utilities.NumToString((uint)value));
                }
            }

            // The two parameters after the four main parts are appended in the same way, after
            // them.
            int value80 = ReadParameter(0x50) ?? 0;
            int value81 = ReadParameter(0x51) ?? 0;
            if (value80 != 0) catalogParts.Add(Shared.Code.Utilities.NumToString((uint)value80));
            if (value81 != 0) catalogParts.Add(Shared.Code.Utilities.NumToString((uint)value81));

            return string.Join("-", catalogParts);
        }

        public bool SetCatalogNumber(string catlogNumberStr)
        {
            return true; //Empty Method for this encoder
        }

        /// <summary>
        /// Reads parameters 0x22 to 0x25. The text is built from the leading nonzero values and
        /// stops at the first zero, so a later nonzero value after a zero is dropped. A failed read
        /// counts as zero.
        /// </summary>
        public string GetSerialNumber()
        {
            int[] serialnum = new int[4];

            for (int i = 0; i < 4; i++)
            {
                serialnum[i] = ReadParameter((byte)(0x22 + i)) ?? 0;
            }

            // When the first part is zero or unreadable, the literal text "null" is returned
            // rather than a null reference. GetErrorStatistics stores whatever text comes back.
            if (serialnum[0] == 0)
            {
                return "null";
            }

            var serialString = new StringBuilder();
            foreach (var num in serialnum)
            {
                // Example: values {A, B, 0, D} give the text of A followed by B, and D is ignored.
                if (num == 0) break; // Stop appending if a 0 is found
                serialString.Append(Shared.Code.Utilities.NumToString((uint)num)); // Convert uint to string
            }

            return serialString.ToString();
        }
        public int GetReverseRotation()
        {
            int? fineReverse = ReadParameter(0x0F);
            if (!fineReverse.HasValue)
            {
                throw new InvalidOperationException("ReverseRotation parameter not found.");
            }

            return fineReverse.Value;
        }
        public bool SetReverseRotation(int reverseRotation)
        {
            return WriteParameter(0x0F, reverseRotation);
        }

        public bool SetSerialNumber(string serialNumberStr)
        {
            return true; //Empty Method for this encoder
        }

        /// <summary>
        /// A value of 1 in parameter 0x40 means SSI. Any other value, including a failed read, is
        /// reported as BiSS.
        /// </summary>
        public ProtocolType GetProtocol()
        {
            int protocol = ReadParameter(0x40) ?? 0;
            return protocol == 1 ? ProtocolType.SSi : ProtocolType.BiSS;
        }

        /// <summary>
        /// Any protocol other than BiSS or SSI is refused without touching the encoder. Otherwise 1
        /// is written for SSI and 0 for BiSS, and the result is the write acknowledgement.
        /// </summary>
        public bool SetProtocol(int protocolType)
        {
            if (protocolType != (int)ProtocolType.BiSS && protocolType != (int)ProtocolType.SSi)
            {
                return false;
            }

            return WriteParameter(0x40, protocolType == (int)ProtocolType.SSi ? 1 : 0);
        }

        /// <summary>
        /// Applies the same calculation and caching as GetResolution and returns the result as
        /// text, with "0" wherever GetResolution would return 0.
        /// </summary>
        public string GetResolutionAsStr()
        {
            if (fineECR == 0)
            {
                fineECR = ReadParameter(0x05) ?? 0;
                if (fineECR == 0) return "0";
            }

            // Parameter 0x09 is read again after any parameter write because encoderWasUpdated is
            // set.
            if (outputRes < 0 || encoderWasUpdated)
            {
                outputRes = ReadParameter(0x09) ?? -1;
                if (outputRes < 0) return "0";
            }
            int n = (int)Math.Pow(2, outputRes);

            if (EA_Resolution() <= 0 || n == 0) return "0";

            // Example: fineECR 64 and 32768 counts per turn give 2^21 counts. An output resolution
            // of 2 divides that by n = 4, giving 2^19 and so a log2 of 19.
            double resol = Math.Log((double)(fineECR * EA_Resolution()) / (double)n, 2);

            if (double.IsInfinity(resol) || double.IsNaN(resol)) return "0";


            if (specialFlags < 0 || encoderWasUpdated)
            {
                specialFlags = ReadParameter(0x41) ?? -1;
            }

            // Bits 6, 7 and 8 of parameter 0x41 add 1, 2 and 4 bits. Example: flags 0x80 turn 19
            // into 21. A failed read stores -1, which skips this step.
            if (specialFlags > 0)
            {
                if ((specialFlags & 0x40) != 0) resol += 1;
                if ((specialFlags & 0x80) != 0) resol += 2;
                if ((specialFlags & 0x100) != 0) resol += 4;
            }

            encoderResolution = (int)resol;
            encoderWasUpdated = false;
            return encoderResolution.ToString();
        }

        /// <summary>
        /// Resolution in bits is log2(fineECR × 32768 / 2^outputRes) plus the extra bits from
        /// parameter 0x41. It returns 0 when parameter 0x05 or 0x09 cannot be read. The result is
        /// also stored in encoderResolution and clears encoderWasUpdated.
        /// </summary>
        private int GetResolution()
        {
            // Resolution Calculation for the fine channel - the medium and coarse ones use the same parameters 5, 9, 0x41
            if (fineECR == 0)
            {
                // The read is skipped while a nonzero value is already cached. A zero or failed
                // read leaves the cache at zero, so the next call retries.
                fineECR = ReadParameter(0x05) ?? 0;
                if (fineECR == 0) return 0;
            }

            if (outputRes < 0 || encoderWasUpdated)
            {
                outputRes = ReadParameter(0x09) ?? -1;
                if (outputRes < 0) return 0;
            }
            // 2 raised to outputRes is the divisor of the total counts. For example, outputRes 3
            // gives n = 8.
            int n = (int)Math.Pow(2, outputRes);

            if (EA_Resolution() <= 0 || n == 0) return 0;

            // The logarithm is truncated toward zero when it is stored in encoderResolution below,
            // so a fineECR that is not a power of two loses its fractional bits.
            double resol = Math.Log((double)(fineECR * EA_Resolution()) / (double)n, 2);

            if (double.IsInfinity(resol) || double.IsNaN(resol)) return 0;


            if (specialFlags < 0 || encoderWasUpdated)
            {
                specialFlags = ReadParameter(0x41) ?? -1;
            }

            // A flags value of zero or less, including -1 after a failed read, adds nothing.
            if (specialFlags > 0)
            {
                if ((specialFlags & 0x40) != 0) resol += 1;
                if ((specialFlags & 0x80) != 0) resol += 2;
                if ((specialFlags & 0x100) != 0) resol += 4;
            }

            // The cached resolution is stored and the write flag is cleared only on this
            // successful path. The early returns leave both unchanged.
            encoderResolution = (int)resol;
            encoderWasUpdated = false;
            return encoderResolution;
        }

        public int GetSsiResolution()
        {
            return GetResolution();
        }

        public int GetBissResolution()
        {
            return GetResolution();
        }

        public int GetAqbResolution()
        {
            return GetResolution();
        }

        /// <summary>
        /// The protocol argument does not change the calculation. One resolution is split between
        /// the output resolution (parameter 0x09), which divides the counts, and the extra bits
        /// (bits 6 to 8 of 0x41), which multiply them.
        /// </summary>
        public void SetResolution(int protocolType, int resolution)
        {
            if (fineECR == 0)
            {
                fineECR = ReadParameter(0x05) ?? 0;
                if (fineECR == 0)
                {
                    logger.Warn("SetResolution: the fine ECR could not be read.");
                    return;
                }
            }

            // OutputResolution = log2(fineECR * 32768) - resolution,
            // the shifting bits of specialFlags are its negative part.
            int maximalResolution = (int)Math.Log((double)fineECR * EA_Resolution(), 2);
            // Example: fineECR 64 gives a maximal resolution of 21. A requested 19 yields
            // outputResolution 2 and shiftingBits 0; a requested 23 yields outputResolution 0 and
            // shiftingBits 2.
            int outputResolution = Math.Max(0, maximalResolution - resolution);
            // The two results are never both positive. Below the maximum only the divider is used;
            // above it only the extra bits are used.
            int shiftingBits = Math.Max(0, resolution - maximalResolution);

            // Three flag bits can hold at most 7 extra bits. For example, a request of 29 with a
            // maximum of 21 needs 8 and is refused before anything is written.
            if (shiftingBits > 7)
            {
                logger.Warn($"SetResolution: resolution {resolution} is out of range (maximal {maximalResolution} + 7).");
                return;
            }

            // Only the resolution part of specialFlags is changed, the rest of its bits
            // (10 um, magnetic error, data formats) keeps its value.
            int? currentFlags = ReadParameter(0x41);
            if (!currentFlags.HasValue)
            {
                logger.Warn("SetResolution: the special flags could not be read.");
                return;
            }

            // Mask 0x1C0 covers bits 6 to 8, the same bits that GetResolution reads as +1, +2 and
            // +4. Because of that, shiftingBits << 6 reads back as exactly shiftingBits.
            const int resolutionBitsMask = 0x1C0;
            // Example: current flags 0x0A5 and shiftingBits 2 give (0x0A5 & ~0x1C0) | 0x080 =
            // 0x0A5. The bits outside the mask stay as they were.
            int flags = (currentFlags.Value & ~resolutionBitsMask) | (shiftingBits << 6);
            logger.Info($"SetResolution: resolution={resolution} maximal={maximalResolution} OutputResolution={outputResolution} " +
                $"specialFlags={currentFlags.Value}->{flags}");

            if (!WriteParameter(0x09, outputResolution))
            {
                logger.Warn("SetResolution: writing OutputResolution was not acknowledged.");
            }

            // Parameter 0x41 is written only when the flag word actually changes. A failed write
            // of 0x09 is logged and the method carries on.
            if (flags != currentFlags.Value && !WriteParameter(0x41, flags))
            {
                logger.Warn("SetResolution: writing the special flags was not acknowledged.");
            }

            // The actual resolution must be recalculated on the next readout
            outputRes = -1;
            // fineECR is left cached because SetResolution does not write it.
            specialFlags = -1;
        }

        public float GetAqbIndex()
        {
            return 0f; // There is no Aqb Index in this encoder
        }

        public bool SetAqbIndex(float index)
        {
            return true; // There is no Aqb Index in this encoder
        }
        #endregion
        #region Advanced Methods
        public string GetFPGAVersion()
        {
            return ""; // No FPGA Version in this encoder
        }
        public bool SaveToFlash()
        {
            return true; //Empty Method for this encoder
        }

        public void StartSendingIMUData()
        {
        }

        public void StopSendingIMUData()
        {
        }

        /// <summary>
        /// The exchange lock is taken before the null check, so a missing connection throws while
        /// the lock is held; the using scope still releases it.
        /// </summary>
        public bool GetSinCos(out int sin, out int cos)
        {
            using var _ = BeginExchange();
            sin = 0;
            cos = 0;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x03 };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);
            connection.SendPacket(commandWithChecksum);
            var response = ReceiveExact(7, 500);

            // The answer must be exactly 7 bytes echoing 0xB0 0x03 with a valid checksum.
            // ReceiveExact can gather it from several packets.
            if (response.Length != 7 || response[0] != 0xB0 || response[1] != 0x03 ||
                !Shared.Code.Utilities.VerifyChecksum(response))
                return false;

            // Each value is a signed 16-bit big-endian number. Example: bytes 0xFF 0x38 give -200,
            // and bytes 0x01 0x2C give 300.
            sin = (short)((response[2] << 8) | response[3]);
            cos = (short)((response[4] << 8) | response[5]);
            return true;
        }

        public int BytesToRead()
        {
            return 0; // No Streaming IMU data in this encoder
        }

        public byte[] ReadExistingBytes(int desiredLength)
        {
            return null;
        }

        /// <summary>
        /// Reads the firmware version and revision. "Unknown" means a read failed after its
        /// retries, and "0.0" comes from version 0 with revision 0; both count as no communication.
        /// </summary>
        public bool IsCommunicationEstablished()
        {
            if (connection == null) { return false; }
            string? fwVersion = GetFwVersionAsStr();
            if (fwVersion == null || fwVersion == "" || fwVersion == "Unknown" || fwVersion == "0.0") { return false; }
            return true;
        }

        public bool IsCommunicationAlive()
        {
            if (connection == null) { return false; }
            string? fwVersion = GetFwVersionAsStr();
            if (fwVersion == null || fwVersion == "" || fwVersion == "Unknown" || fwVersion == "0.0") { return false; }
            return true;
        }

        public List<PositionPointModel> GetPositionsPointList()
        {
            return new List<PositionPointModel>(); // No positions points in this encoder
        }

        public void SetEncoderPacketTransport(IEncoderPacketTransport? transport)
        {
            encoderPacketTransport = transport;
        }
        /// <summary>
        /// Holds the exchange lock for the whole sequence: open, NCP entry and push-button
        /// recovery. Other callers therefore cannot interleave commands while the encoder state is
        /// still unknown.
        /// </summary>
        public bool Connect(string portName)
        {
            using var _ = BeginExchange();
            // Only the current flags and the two accumulated flag words are cleared. The per-bit
            // statistics survive a reconnect until ResetErrorStatistics is called.
            connection?.Dispose();
            lock (errorFlagsLock)
            {
                errorFlagsCurrent = 0;
                errorFlagsOccurredLastTime = 0;
                errorFlagsOccurredFromBegin = 0;
            }
            // Setting this to null makes the next error-bit listing read the firmware version
            // again, so the bit names match the newly connected encoder.
            errorBitNamesFwVersion = null;
            connection = encoderPacketTransport != null
                ? new Quadro_Communication(encoderPacketTransport)
                : new Quadro_Communication(portName);
            // When the port did not open, the method returns false right after the 100 ms pause.
            // No command is sent and the previous portNameStr is left unchanged.
            encoderIsConnected = connection.IsPortOpen();
            Thread.Sleep(100);
            if (!encoderIsConnected)
                return encoderIsConnected;

            // The entry result is not checked. The entry also sets enterAnsweredNcpError, which
            // RecoverFromPushButtonState reads next, so these two calls must stay in this order.
            EnterProtocolMode(QuadroNcpCommand.ProtocolMode.Ncp);
            portNameStr = portName;
            // The recovery can end in a hardware reset, with its 2000 ms wait, before Connect
            // returns.
            RecoverFromPushButtonState(portName);
            return encoderIsConnected;
        }

        /// <summary>
        /// The encoder can enter the Push-Button calibration (the config &quot;Legacy Mode&quot; + &quot;Local Error&quot;)
        /// after an unclean exit of the calibration. In that state every command is answered
        /// by B0-EE (NCP Error). The NCP model cannot do the calibration without this recovery,
        /// therefore a found state is reset at the connect.
        ///
        /// The Push-Button state is recognized in two ways. The answer to an unclean entry to
        /// the NCP mode is decisive (the encoder cannot be identified in the NCP error state).
        /// The encoder can also enter the mode without any answer at all and then only report
        /// 0x00000020 in the &quot;NCP Error&quot; bit - repeated readout
        /// of the position decides this case.
        /// </summary>
        private void RecoverFromPushButtonState(string portName)
        {
            try
            {
                // A B0-EE answer with the NCP Error bit leads to a reset only when the firmware
                // version read also fails, because a sensor that still identifies itself is taken
                // as working.
                if (enterAnsweredNcpError && !IsCommunicationEstablished())
                {
                    logger.Warn(portName + ": encoder answers every command with NCP error " +
                        "(encoder left in Push-Button calibration state); resetting the encoder");
                    HardwareReset();
                    return;
                }

                // Any failed read or any change from the first value ends the check without a
                // reset. Only ten identical readings in a row lead to one.
                int? firstPosition = null;
                for (int i = 0; i < FROZEN_CHECK_READS; i++)
                {
                    // The exchange lock is reentrant, so this read works while Connect still holds
                    // it.
                    if (!GetAbsolutePosition(out int position))
                        return;
                    if (!firstPosition.HasValue)
                        firstPosition = position;
                    else if (position != firstPosition)
                        return;
                    Thread.Sleep(FROZEN_CHECK_INTERVAL_MS);
                }

                // Here firstPosition always has a value, because the loop ran all ten reads
                // successfully.
                logger.Warn($"{portName}: position frozen at {firstPosition} counts over {FROZEN_CHECK_READS} reads " +
                    "(encoder left in Push-Button calibration state); resetting the encoder");
                HardwareReset();
            }
            catch (Exception ex)
            {
                // Exceptions, including the one thrown when the connection is missing, are only
                // logged. Connect still returns the port state it found.
                logger.Warn(portName + ": Push-Button calibration state check failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the port name that was in use, or null when nothing was connected. Calling it
        /// twice is harmless because the second call finds no connection.
        /// </summary>
        public string Disconnect()
        {
            using var _ = BeginExchange();
            connection?.Dispose();
            connection = null;
            encoderIsConnected = false;
            var lastPortName = portNameStr;
            portNameStr = null;
            return lastPortName;
        }
        public string GetPortName()
        {
            return portNameStr;
        }

        public string GetNCPName()
        {
            return "Quadro";
        }

        public Dictionary<string, List<object>> ReadParametersBuffer()
        {
            return null; // No parameters buffer in this encoder
        }

        public uint GetExcitationFrequency1()
        {
            return uint.MaxValue; // No Excitation frequency in this encoder
        }


        public bool WriteParameter(string parameterName, string value)
        {
            return false; //Empty Method for this encoder
        }

        public byte? GetErrorBitmap()
        {
            return null; // No Error Bitmap in this encoder
        }
        #endregion
        #region Quadro Specific Methods
        /// <summary>
        /// The request and the answer of the NCP protocol are one exchange of the
        /// single Quadro connection - no other command may be written in between.
        /// The C++ application does all its communication from one thread, the C#
        /// application has several callers at the same time (encoder tab, command
        /// window, NM discovery wait window), therefore the exchanges are serialized.
        /// </summary>
        private ExchangeScope BeginExchange()
        {
            // The lock is released when the returned scope is disposed. Every caller uses `using`,
            // so an exception between the request and its answer still releases it.
            Monitor.Enter(exchangeLock);
            return new ExchangeScope(exchangeLock);
        }

        /// <summary>
        /// A readonly struct, so taking a scope allocates nothing on the heap. Its only job is to
        /// pair Monitor.Exit with the Monitor.Enter in BeginExchange.
        /// </summary>
        private readonly struct ExchangeScope : IDisposable
        {
            private readonly object lockObject;

            public ExchangeScope(object lockObject)
            {
                this.lockObject = lockObject;
            }

            public void Dispose()
            {
                // Must run on the thread that entered the lock, which holds because the scope is
                // disposed in the same method that created it.
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Sends 0xB0 0x0B followed by the parameter id and expects 7 bytes: the echo, 4 value
        /// bytes and the checksum. It returns null on a short answer, a wrong echo or a bad
        /// checksum; many callers turn that null into 0 with ?? 0.
        /// </summary>
        public int? ReadParameter(byte parameterId)
        {
            using var _ = BeginExchange();
            if(connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x0B, parameterId };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);
            connection.SendPacket(commandWithChecksum);
            var response = ReceiveExact(7, 500);

            // The answer does not echo the parameter id, so only its length, its first two bytes
            // and its checksum are checked.
            if (response.Length != 7 || response[0] != 0xB0 || response[1] != 0x0B ||
                !Shared.Code.Utilities.VerifyChecksum(response))
                return null;

            // Big-endian assembly into a signed int. Example: 00 00 01 2C gives 300, and FF FF FF
            // FE gives -2.
            return (response[2] << 24) | (response[3] << 16) | (response[4] << 8) | response[5];
        }

        /// <summary>
        /// Reads several consecutive parameters in one exchange. The command carries the start
        /// address and then the count, each as two big-endian bytes. A count of zero throws before
        /// anything is sent.
        /// </summary>
        public bool ReadParameters(ushort startAddress, ushort length, out List<int> values)
        {
            using var _ = BeginExchange();
            values = new List<int>();

            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            if (length == 0)
                throw new ArgumentException("Count must be greater than zero.");

            // Send command starting with 0xB0
            byte cmd = 0x0D;  // Read parameters command
            // Addresses and counts above 255 are split into high and low bytes. Example: address
            // 0x0146 is sent as 0x01 0x46.
            byte addrHigh = (byte)(startAddress >> 8);
            byte addrLow = (byte)(startAddress & 0xFF);
            byte countHigh = (byte)(length >> 8);
            byte countLow = (byte)(length & 0xFF);

            // Send command first without checksum and after will add checksum
            byte[] commandWithoutChecksum = new byte[]
            {
                0xB0,       // Opening of packet                                                //1
                cmd,        // Command 0x0D                                                     //2
                addrHigh,   // MSB address to start reading from                                //3
                addrLow,    // LSB address to start reading from                                //4
                countHigh,  // High bit of how many parameters needed to read                   //5
                countLow    // low bit of how many parameters needed to read                    //6
            };

            byte checksum = Shared.Code.Utilities.CalcXorChecksum(commandWithoutChecksum);     //7
            var command = commandWithoutChecksum.Append(checksum).ToArray();
            // The whole answer is expected in a single received packet of 2 + 4 × length + 1
            // bytes, so length 3 expects 15 bytes. Any other size fails the call and leaves values
            // empty.
            connection.SendPacket(command);

            // Expected Packet Size
            // 2 bytes: 0xB0 (packet start) and 0x0D (command byte)
            // 4 bytes: Data for each register (each integer takes 4 bytes)
            // 1 byte: Checksum byte
            int expectedResponseLength = 2 + (4 * length) + 1;

            // Recived Packet
            byte[] response = connection.ReceivePacket(1000);

            // Validate the response
            if (response.Length != expectedResponseLength ||
                response[0] != 0xB0 ||
                response[1] != 0x0D ||
                Utilities.CalcXorChecksum(response[..^1]) != response[^1])
                return false;

            // Extract data bytes
            // Response format: [B0][0D][VAL_H][VAL_M][VAL_L][VAL_LL]...[Checksum]
            // Each value consists of 4 bytes.
            for (int i = 2; i < response.Length - 1; i += 4)
            {
                // Combine the 4 bytes into a 32-bit integer (Big-Endian order)
                int value = (response[i] << 24) |       // VAL_H << 24
                            (response[i + 1] << 16) |   // VAL_M << 16
                            (response[i + 2] << 8) |    // VAL_L << 8
                            (response[i + 3]);          // VAL_LL

                // Values are appended in address order, one for every 4 data bytes between the
                // header and the checksum.
                values.Add(value);
            }
            return true;
        }

        /// <summary>
        /// Sends 0xB0 0x0A, the parameter id, the value as four big-endian bytes and a trailing
        /// 0x01, then the checksum. Success requires a 3-byte acknowledgement that echoes 0x0A with
        /// a valid checksum.
        /// </summary>
        public bool WriteParameter(byte parameterId, int value)
        {
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte part1 = (byte)((value >> 24) & 0xFF);
            byte part2 = (byte)((value >> 16) & 0xFF);
            byte part3 = (byte)((value >> 8) & 0xFF);
            byte part4 = (byte)(value & 0xFF);

            byte[] command = new byte[] { 0xB0, 0x0A, parameterId, part1, part2, part3, part4, 0x01 };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);
            connection.SendPacket(commandWithChecksum);
            // The flag is set before the answer arrives, so an unacknowledged write still makes
            // the resolution caches read their parameters again.
            encoderWasUpdated = true;
            var response = connection.ReceivePacket(1000);
            // The answer is read with a single ReceivePacket, so an acknowledgement split over
            // several packets counts as a failure.
            return response.Length == 3 && response[0] == 0xB0 && response[1] == 0x0A &&
                Shared.Code.Utilities.VerifyChecksum(response);
        }

        /// <summary>
        /// Writes consecutive parameters starting at startOffset. Unlike ReadParameters, the header
        /// carries the count first and then the address. A null or empty list throws before
        /// anything is sent.
        /// </summary>
        public bool WriteParameters(ushort startOffset, List<int> values)
        {
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            if (values == null || values.Count == 0)
                throw new ArgumentException("Values list must contain at least one item.", nameof(values));

            // The count is cast to ushort, so it occupies the two length bytes. Example: 3 values
            // give lenH 0x00 and lenL 0x03, followed by 12 data bytes.
            ushort count = (ushort)values.Count;
            byte lenH = (byte)(count >> 8);
            byte lenL = (byte)(count & 0xFF);
            byte addrH = (byte)(startOffset >> 8);
            byte addrL = (byte)(startOffset & 0xFF);

            List<byte> payload = new()
            {
                0xB0,
                0x0C,
                lenH,
                lenL,
                addrH,
                addrL
            };

            foreach (int value in values)
            {
                payload.Add((byte)(value >> 24));
                payload.Add((byte)(value >> 16));
                payload.Add((byte)(value >> 8));
                payload.Add((byte)(value & 0xFF));
            }

            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(payload.ToArray());
            connection.SendPacket(commandWithChecksum);
            encoderWasUpdated = true;
            var response = connection.ReceivePacket(1000);
            return response.Length == 3 && response[0] == 0xB0 && response[1] == 0x0C &&
                Shared.Code.Utilities.VerifyChecksum(response);
        }

        public ExecutionResult ReadBuffer(ushort bufferId, ushort startAddress, ushort length, out byte[] bufferData)
        {
            bufferData = Array.Empty<byte>();
            return ExecutionResult.NotSupported;
        }

        /// <summary>
        /// Sends 0xB0 0x01 and expects 7 bytes, with at most two attempts of about 100 ms each. It
        /// returns false and leaves absolutePosition at 0 when both attempts fail.
        /// </summary>
        public bool GetAbsolutePosition(out int absolutePosition)
        {
            using var _ = BeginExchange();
            absolutePosition = 0;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x01 };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);

            // The same command is sent again on the second attempt, so a first answer that arrives
            // late can be read in place of the second one.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                connection.SendPacket(commandWithChecksum);
                var response = ReceiveExact(7, 100);
                if (response.Length == 7 && response[0] == 0xB0 && response[1] == 0x01 &&
                    Shared.Code.Utilities.VerifyChecksum(response))
                {
                    // The four data bytes form a big-endian int of single-turn counts.
                    absolutePosition = (response[2] << 24) | (response[3] << 16) | (response[4] << 8) | response[5];
                    return true;
                }
            }

            return false;
        }

        // Multi-turn position - MT Counter * (1<<31) + the current single-turn position,
        // while the multi-turn function is disabled the encoder answers with a random value.
        public bool GetMultiTurnPosition(out uint multiTurnPosition)
        {
            // Sends 0xB0 0x16 with the read-position subcommand and expects 8 bytes, including the
            // echoed subcommand, with at most two attempts. The value is unsigned and comes from
            // bytes 3 to 6.
            using var _ = BeginExchange();
            multiTurnPosition = 0;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x16, MtSubCommandReadPosition };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);

            for (int attempt = 0; attempt < 2; attempt++)
            {
                connection.SendPacket(commandWithChecksum);
                var response = ReceiveExact(8, 100);
                if (response.Length == 8 && response[0] == 0xB0 && response[1] == 0x16 &&
                    response[2] == MtSubCommandReadPosition && Shared.Code.Utilities.VerifyChecksum(response))
                {
                    // Big-endian unsigned assembly. Example: 00 00 80 01 gives 32769.
                    multiTurnPosition = (uint)((response[3] << 24) | (response[4] << 16) | (response[5] << 8) | response[6]);
                    return true;
                }
            }

            logger.Warn("GetMultiTurnPosition: no valid response.");
            return false;
        }

        // The multi-turn position is taken into account only when the encoder really is
        // a multi-turn one and the function is enabled (requirement 4.2.21 - the bits of
        // the position command page 2 are not used, the flags in the special flags too).
        private bool IsMultiTurnEnabled()
        {
            // Parameter 0x26 is read only once and then cached. A failed read caches false, so
            // single-turn readout is used until SetMultiTurn clears the cache.
            if (!multiTurnEnabled.HasValue)
            {
                int? specialFlags0 = ReadParameter(0x26);
                multiTurnEnabled = specialFlags0.HasValue && (specialFlags0.Value & MultiTurnGlobalEnableBit) != 0;
            }

            return multiTurnEnabled.Value;
        }

        /// <summary>
        /// Gathers packets until expectedLength bytes have arrived or the deadline passes. The
        /// deadline is checked only between reads and each read is given 1000 ms, so one call can
        /// last longer than timeoutMs. On timeout it returns the partial buffer, which every caller
        /// rejects by its length check.
        /// </summary>
        private byte[] ReceiveExact(int expectedLength, int timeoutMs)
        {
            var buffer = new List<byte>();
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);

            while (buffer.Count < expectedLength)
            {
                // Uses the local clock. Bytes gathered before the deadline are returned as they
                // are.
                if (DateTime.Now > deadline)
                    return buffer.ToArray();
                // The connection is used without a null check, so every caller checks it first.
                var packet = connection.ReceivePacket(1000);
                if (packet != null && packet.Length > 0)
                    buffer.AddRange(packet);
            }

            // Bytes beyond the expected length are dropped, including the start of any later
            // packet that came in the same read.
            return buffer.Take(expectedLength).ToArray();
        }

        /// <summary>
        /// Sends 0xB0 0x22 and expects 5 bytes. Unlike the other readouts the value is
        /// little-endian, low byte first. It returns 0 when the answer is invalid.
        /// </summary>
        public double GetTemperature()
        {
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x22 };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);
            connection.SendPacket(commandWithChecksum);
            var response = connection.ReceivePacket(1000);

            if (response.Length != 5 || response[0] != 0xB0 || response[1] != 0x22 ||
                !Shared.Code.Utilities.VerifyChecksum(response))
                return 0;

            // Example: bytes 0x1A 0x00 give 26, and bytes 0x2C 0x01 give 300.
            byte temp = response[2];
            int dataInt = ((response[3] << 8) | temp);
            return Convert.ToDouble(Convert.ToUInt16(dataInt));
        }

        /// <summary>
        ///  0x42 - Potentiometer Factory Calibration Data [0x15000042...0x15000045]
        /// </summary>
        public bool GetFinePotentiometerValue(out int potentiometerValue)
        {
            return GetPotentiometerComponent(0, out potentiometerValue);
        }

        public bool GetMediumPotentiometerValue(out int potentiometerValue)
        {
            return GetPotentiometerComponent(8, out potentiometerValue);
        }

        public bool GetCoarsePotentiometerValue(out int potentiometerValue)
        {
            return GetPotentiometerComponent(16, out potentiometerValue);
        }

        /// <summary>
        /// All three potentiometers are packed into parameter 0x42, one byte each: fine in bits 0
        /// to 7, medium in bits 8 to 15, coarse in bits 16 to 23. Example: 0x00123456 gives fine
        /// 0x56, medium 0x34 and coarse 0x12.
        /// </summary>
        private bool GetPotentiometerComponent(int bitShift, out int component)
        {
            component = 0;
            int? values = ReadParameter(0x42);
            if (!values.HasValue) return false;
            // The mask keeps the result between 0 and 255 whatever the shift, including for a
            // negative parameter value.
            component = (values.Value >> bitShift) & 0xFF;
            return true;
        }

        /// <summary>
        /// Sends 0xB0 0x02 and expects 5 bytes holding one unsigned 16-bit big-endian count.
        /// </summary>
        public bool GetElectricalAngle(out double electricalAngle)
        {
            using var _ = BeginExchange();
            electricalAngle = 0;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x02 };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);
            connection.SendPacket(commandWithChecksum);
            var response = ReceiveExact(5, 500);
            if (response.Length != 5 || response[0] != 0xB0 || response[1] != 0x02 ||
                !Shared.Code.Utilities.VerifyChecksum(response))
                return false;

            // Example: raw 8192 gives 8192 × 360 / 32768 = 90 degrees, and raw 16384 gives 180.
            ushort raw = (ushort)((response[2] << 8) | response[3]);
            electricalAngle = (raw * 360.0) / 32768; // 1 electrical period = 360 degrees = 32768 counts on express models
            logger.Debug($"GetElectricalAngle: raw counts={raw} -> {electricalAngle:0.00} deg");
            return true;
        }

        /// <summary>
        /// Builds a dotted version string from the firmware version and revision. Example: version
        /// 430 with revision 2 gives "4.3.2", and version 5 with revision 1 gives "5.1".
        /// </summary>
        public string GetFwVersionAsStr()
        {
            if (!GetFirmwareVersion(out int fw, out int fwRev))
            {
                return "Unknown";
            }

            // Versions of 100 or more keep only their hundreds and tens digits. Version 431
            // therefore gives "4.3" and drops the final 1.
            string fwString = fw >= 100 ? $"{fw / 100}.{(fw % 100) / 10}" : fw.ToString();
            return $"{fwString}.{fwRev}";
        }

        /// <summary>
        /// Up to four attempts each, 20 ms apart, for the version and then for the revision. Both
        /// must succeed for the method to return true. Total worst case: eight failed exchanges
        /// plus six pauses.
        /// </summary>
        public bool GetFirmwareVersion(out int fwVersion, out int fwRevision)
        {
            fwVersion = 0;
            fwRevision = 0;

            // On success the loop breaks with fwVersion set. After the fourth failure the method
            // returns false at once, without trying the revision.
            for (int attempt = 0; attempt < 4; attempt++)
            {
                if (GetFirmwareVersionOnly(out fwVersion))
                {
                    break;
                }

                if (attempt < 3)
                {
                    Thread.Sleep(20);
                    continue;
                }

                return false;
            }

            // The revision comes from parameter 0x45 through ReadParameter, not from a dedicated
            // command.
            for (int attempt = 0; attempt < 4; attempt++)
            {
                if (GetFirmwareRevision(out fwRevision))
                {
                    break;
                }

                if (attempt < 3)
                {
                    Thread.Sleep(20);
                    continue;
                }

                return false;
            }

            return true;
        }


        /// <summary>
        /// Sends 0xB0 0x12 and expects 7 bytes, read in one packet. It returns false and leaves
        /// fwVersion at 0 on any mismatch.
        /// </summary>
        public bool GetFirmwareVersionOnly(out int fwVersion)
        {
            using var _ = BeginExchange();
            fwVersion = 0;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x12 };
            var commandWithChecksum = Shared.Code.Utilities.AppendChecksum(command);
            connection.SendPacket(commandWithChecksum);
            var response = connection.ReceivePacket(1000);

            if (response.Length != 7 || response[0] != 0xB0 || response[1] != 0x12 ||
                !Shared.Code.Utilities.VerifyChecksum(response))
                return false;

            // The four data bytes are reversed in place so that BitConverter, on a little-endian
            // machine, reads them as a big-endian int.
            Array.Reverse(response, 2, 4);
            fwVersion = BitConverter.ToInt32(response, 2);
            return true;
        }

        /// <summary>
        /// The INCP interface contract repeats itself below - parts of such an interface
        /// are implemented only by some of the encoders, the others answer NotSupported
        /// or an empty result.
        /// </summary>
        #region Not supported methods
        public bool GetFirmwareRevision(out int fwRevision)
        {
            // ReadParameter returns null on a failed read, and that null leaves fwRevision at 0
            // and makes this method return false.
            fwRevision = 0;
            int? revision = ReadParameter(0x45);
            if (!revision.HasValue) return false;
            fwRevision = revision.Value;
            return true;
        }

        public ExecutionResult StartFpgaBurning() => ExecutionResult.NotSupported;
        public ExecutionResult StopFpgaBurning() => ExecutionResult.NotSupported;

        /// <summary>
        /// Each mode switch sends the mode value itself as the command byte; see SetResolutionMode.
        /// </summary>
        public bool SwitchToFineMode() => SetResolutionMode(QuadroNcpCommand.EncoderResolutionMode.Fine);
        public bool SwitchToCoarseMode() => SetResolutionMode(QuadroNcpCommand.EncoderResolutionMode.Coarse);
        public bool SwitchToMidMode() => SetResolutionMode(QuadroNcpCommand.EncoderResolutionMode.Mid);
        #endregion

        /// <summary>
        /// Runs the automatic identification of the test encoder (non motion algorithm),
        /// the same command as at the auto calibration. The index is the fine channel
        /// index, -1 means the identification failed result.
        /// </summary>
        public bool RunNmAlgorithm(out int index)
        {
            // The answer is read with a 1600 ms window. It is a signed 16-bit big-endian index;
            // index stays -1 when the answer is invalid.
            using var _ = BeginExchange();
            index = -1;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x04 };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            // The window is longer than for the other readouts because the identification runs
            // before the encoder answers.
            var response = ReceiveExact(5, 1600);
            if (response.Length != 5 || response[0] != 0xB0 || response[1] != 0x04 ||
                !Shared.Code.Utilities.VerifyChecksum(response))
                return false;

            // Example: bytes 0xFF 0xFF give -1, and bytes 0x00 0x07 give 7.
            index = (short)((response[2] << 8) | response[3]);
            return true;
        }

        /// <summary>
        /// Goes through ResetDevice, so the wait and the NCP re-entry happen as well.
        /// </summary>
        public bool SoftwareReset()
        {
            return ResetDevice(QuadroNcpCommand.ResetKind.Software);
        }

        public bool HardwareReset()
        {
            return ResetDevice(QuadroNcpCommand.ResetKind.Hardware);
        }

        /// <summary>
        /// 1. Send the software/hardware reset with the command word and wait 2000 ms.
        ///    The ACK of the reset command is not guaranteed - the command can be lost.
        /// </summary>
        public bool ResetDevice(QuadroNcpCommand.ResetKind kind)
        {
            // The exchange lock is held for the whole reset, including the 2000 ms wait, so no
            // other caller can send a command while the encoder restarts.
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            // The third byte is the numeric value of the reset kind.
            byte[] command = new byte[] { 0xB0, 0x09, (byte)kind };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            var response = connection.ReceivePacket(1000);
            // The result reports only whether the acknowledgement arrived. The re-entry into NCP
            // mode runs either way, and its own result is not returned.
            bool resetAcknowledged = response.Length == 3 && response[0] == 0xB0 &&
                response[1] == 0x09 && Shared.Code.Utilities.VerifyChecksum(response);
            if (!resetAcknowledged)
                logger.Warn("ResetDevice: reset ACK not received/parsed; proceeding with NCP re-entry anyway.");

            // 2. Wait at least 2000 msec

            Thread.Sleep(2000);

            // 3. Send the enter to NCP mode command
            EnterProtocolMode(QuadroNcpCommand.ProtocolMode.Ncp);

            return resetAcknowledged;
        }

        /// <summary>
        /// Sends 0xB0 0x1C and reports only whether a 3-byte acknowledgement came back. No NCP
        /// re-entry follows.
        /// </summary>
        public bool SwitchToBootloader()
        {
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x1C };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            var response = connection.ReceivePacket(1000);
            return response.Length == 3 && response[0] == 0xB0 && response[1] == 0x1C &&
                Shared.Code.Utilities.VerifyChecksum(response);
        }

        // NCP and the SSI modes - single encoder connection, ordinary readout only
        public bool SwitchToNCP() => EnterProtocolMode(QuadroNcpCommand.ProtocolMode.Ncp);
        public bool SwitchToSSI() => EnterProtocolMode(QuadroNcpCommand.ProtocolMode.SsiNormal);

        // No protocol command for saving the parameters in this encoder
        public bool SaveParamsToFlash()
        {
            return false;
        }

        /// <summary>
        /// Each click wrapper sends one SetPotentiometer command for its channel. Only Fine and
        /// Coarse have wrappers here; StepPotentiometer also covers Medium.
        /// </summary>
        public bool FinePotentiometerClickUp() =>
            SetPotentiometer(QuadroNcpCommand.PotentiometerChannel.Fine, QuadroNcpCommand.PotentiometerAction.Up);

        public bool FinePotentiometerClickDown() =>
            SetPotentiometer(QuadroNcpCommand.PotentiometerChannel.Fine, QuadroNcpCommand.PotentiometerAction.Down);

        public bool FinePotentiometerSaveToEeprom() =>
            SetPotentiometer(QuadroNcpCommand.PotentiometerChannel.Fine, QuadroNcpCommand.PotentiometerAction.Save);

        public bool CoarsePotentiometerClickUp() =>
            SetPotentiometer(QuadroNcpCommand.PotentiometerChannel.Coarse, QuadroNcpCommand.PotentiometerAction.Up);

        public bool CoarsePotentiometerClickDown() =>
            SetPotentiometer(QuadroNcpCommand.PotentiometerChannel.Coarse, QuadroNcpCommand.PotentiometerAction.Down);

        public bool CoarsePotentiometerSaveToEeprom() =>
            SetPotentiometer(QuadroNcpCommand.PotentiometerChannel.Coarse, QuadroNcpCommand.PotentiometerAction.Save);

        /// <summary>
        /// The command carries the channel and action as their numeric enum values. Success is a
        /// 3-byte acknowledgement that echoes 0x21.
        /// </summary>
        public bool SetPotentiometer(QuadroNcpCommand.PotentiometerChannel channel, QuadroNcpCommand.PotentiometerAction action)
        {
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            // Channel and action are single bytes, so enum values above 255 would be truncated.
            byte[] command = new byte[] { 0xB0, 0x21, (byte)channel, (byte)action };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            var response = connection.ReceivePacket(1000);
            return response.Length == 3 && response[0] == 0xB0 && response[1] == 0x21 &&
                Shared.Code.Utilities.VerifyChecksum(response);
        }

        /// <summary>
        /// The notice, support and maximum/step number of the potentiometers - the order
        /// of the calls is what the requirement 4.2.14.1 sets (it is the order of the C++
        /// application's calls), the order of the reads differs on the protocol version.
        /// </summary>
        public PotentiometerInfoDto? GetPotentiometerInfo()
        {
            // The reads happen in this order: flags, then packed values, then resolution, then
            // firmware version only as a fallback. Any failed required read returns null, so the
            // caller can tell a failure apart from "not supported".
            int? specialFlags = ReadParameter(0x41);
            if (!specialFlags.HasValue)
            {
                logger.Warn("GetPotentiometerInfo: the special flags could not be read.");
                return null;
            }

            const int PotentiometerSupportedBits = SPECIAL_FLAG_POTENTIOMETER_SUPPORTED_OLD | SPECIAL_FLAG_POTENTIOMETER_SUPPORTED_NEW; // Old / new potentiometer write protocol
            bool supported = (specialFlags.Value & PotentiometerSupportedBits) != 0;
            logger.Info($"GetPotentiometerInfo: special flags 0x{specialFlags.Value:X} - supported {supported}, " +
                $"inverted {(specialFlags.Value & SPECIAL_FLAG_POTENTIOMETER_INVERTED) != 0}, hidden {(specialFlags.Value & SPECIAL_FLAG_POTENTIOMETER_HIDE) != 0}");
            if (!supported)
            {
                // Unsupported potentiometers return zero values, a maximum of 0 and a step of 1
                // without reading parameter 0x42.
                return new PotentiometerInfoDto(false, false, false, 0, 0, 0, 0, 1);
            }

            int? values = ReadParameter(0x42);
            if (!values.HasValue)
            {
                logger.Warn("GetPotentiometerInfo: the potentiometer values could not be read.");
                return null;
            }

            if (!ReadPotentiometerResolution(out int maximumNumber, out int stepNumber))
            {
                // Firmware older than 4.4 - the default values of the requirement 4.2.14.1
                GetFirmwareVersionOnly(out int fwVersion);
                // Example: version 430 gives 4, so the maximum is 64; version 3 gives 127. A
                // failed version read leaves 0 and so also 127.
                int fw = fwVersion >= 100 ? fwVersion / 100 : fwVersion;
                maximumNumber = fw >= 4 ? 64 : 127;
                stepNumber = 1;
            }

            // The packed bytes of parameter 0x42 are split the same way as in
            // GetPotentiometerComponent.
            return new PotentiometerInfoDto(
                Supported: true,
                Hidden: (specialFlags.Value & SPECIAL_FLAG_POTENTIOMETER_HIDE) != 0,
                Inverted: (specialFlags.Value & SPECIAL_FLAG_POTENTIOMETER_INVERTED) != 0,
                Fine: values.Value & 0xFF,
                Medium: (values.Value >> 8) & 0xFF,
                Coarse: (values.Value >> 16) & 0xFF,
                Maximum: maximumNumber,
                Step: stepNumber);
        }

        /// <summary>
        /// Sends 0xB0 0x28 and expects 5 bytes: the maximum in byte 2 and the step in byte 3. A
        /// maximum of 0 counts as a failed read, which sends GetPotentiometerInfo to its
        /// firmware-based defaults.
        /// </summary>
        private bool ReadPotentiometerResolution(out int maximum, out int step)
        {
            using var _ = BeginExchange();
            maximum = 0;
            step = 1;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x28 };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            var response = connection.ReceivePacket(1000);
            if (response.Length != 5 || response[0] != 0xB0 ||
                response[1] != 0x28 ||
                !Shared.Code.Utilities.VerifyChecksum(response) || response[2] == 0)
                return false;

            maximum = response[2];
            // A step of 0 is replaced by 1, so the step never comes back as zero.
            step = response[3] != 0 ? response[3] : 1;
            return true;
        }

        /// <summary>
        /// The displayed value is kept in the encoder EEPROM by the encoder - one tap of
        /// a medium potentiometer actually moves the output by one count of it.
        /// </summary>
        public bool StepPotentiometer(ChannelType channel, bool up)
        {
            // Channels other than Fine, Medium and Coarse are refused without sending anything.
            if (!TryGetPotentiometerChannel(channel, out var potentiometerChannel))
                return false;

            return SetPotentiometer(potentiometerChannel,
                up ? QuadroNcpCommand.PotentiometerAction.Up : QuadroNcpCommand.PotentiometerAction.Down);
        }

        /// <summary>
        /// The requirement 4.2.14.1.2.13 does not describe a command for saving the value of
        /// the medium and coarse potentiometers. The channel byte of the command 0x21 accepts
        /// them, their value is written to the encoder the same way as at the auto calibration.
        /// </summary>
        public bool SavePotentiometer(ChannelType channel, int value)
        {
            // Three exchanges in order: the save command, a read-modify-write of parameter 0x42,
            // and a read-back. The method returns true only when all three succeed and the
            // read-back matches exactly.
            if (!TryGetPotentiometerChannel(channel, out var potentiometerChannel))
                return false;

            if (!SetPotentiometer(potentiometerChannel, QuadroNcpCommand.PotentiometerAction.Save))
            {
                logger.Warn($"SavePotentiometer: the {channel} save command was not acknowledged.");
                return false;
            }

            // Parameter 0x42, factory values of all the potentiometers - the order of the
            // potentiometers is fine, medium, coarse with 8 bits on each (requirement 4.2.14.1).
            // The result can move by one count when saving, the value of the channel is
            // written back into the parameter (the way it was already calculated in the auto calibration).
            int? values = ReadParameter(0x42);
            if (!values.HasValue)
            {
                logger.Warn("SavePotentiometer: the potentiometer values could not be read.");
                return false;
            }

            // The byte position is eight times the numeric value of the channel enum. That value
            // must match the fine, medium, coarse byte order of parameter 0x42.
            int shift = 8 * (byte)potentiometerChannel;
            // Example: with packed value 0x00123456, channel value 1 and value 0x5A, the result is
            // 0x00125A56. Only the value's low byte is used.
            int newValues = (values.Value & ~(0xFF << shift)) | ((value & 0xFF) << shift);
            if (!WriteParameter(0x42, newValues))
            {
                logger.Warn("SavePotentiometer: writing the potentiometer values was not acknowledged.");
                return false;
            }

            // The save can still change the value - the parameter is read back and compared.
            int? actual = ReadParameter(0x42);
            // A failed read-back gives null, which never equals newValues, so it also returns
            // false.
            if (actual != newValues)
            {
                logger.Warn($"SavePotentiometer: desired {newValues}, actual {actual}.");
                return false;
            }

            logger.Info($"SavePotentiometer: {channel} = {value} (parameter 0x42 {values.Value} -> {newValues}).");
            return true;
        }

        /// <summary>
        /// Maps the shared channel type to the potentiometer channel of the command. The default
        /// case returns false and sets a Fine placeholder that callers must not use.
        /// </summary>
        private static bool TryGetPotentiometerChannel(ChannelType channel, out QuadroNcpCommand.PotentiometerChannel potentiometerChannel)
        {
            switch (channel)
            {
                case ChannelType.Fine:
                    potentiometerChannel = QuadroNcpCommand.PotentiometerChannel.Fine;
                    return true;
                case ChannelType.Medium:
                    potentiometerChannel = QuadroNcpCommand.PotentiometerChannel.Medium;
                    return true;
                case ChannelType.Coarse:
                    potentiometerChannel = QuadroNcpCommand.PotentiometerChannel.Coarse;
                    return true;
                // The out value is set because the language requires it on every path.
                default:
                    potentiometerChannel = QuadroNcpCommand.PotentiometerChannel.Fine;
                    return false;
            }
        }

        // Not supported methods
        public ExecutionResult SaveErrorMap() => ExecutionResult.NotSupported;
        public ExecutionResult StartAdcDump() => ExecutionResult.NotSupported;

        /// <summary>
        /// Enters the requested protocol mode:
        /// 0xB0 0x13 0x58 0x37 0x25 (mode) + checksum, up to 4 attempts.
        /// Afterwards the AQB index is requested and the error flags are read and reset.
        /// </summary>
        public bool EnterProtocolMode(QuadroNcpCommand.ProtocolMode mode)
        {
            // Lock order: the exchange lock is taken here, and ReadErrorFlags below takes it again
            // on the same thread, which the reentrant Monitor allows.
            using var _ = BeginExchange();
            const int Attempts = 4;
            const int AttemptDelayMs = 100;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            // Cleared on every entry attempt, so only the answer to the latest entry decides
            // whether RecoverFromPushButtonState resets the encoder.
            enterAnsweredNcpError = false;
            var command = new List<byte> { 0xB0, 0x13, 0x58, 0x37, 0x25, (byte)mode };

            // 0xB0 0x13 0xA3 = success; 0xB0 0xEE echo = the encoder can stay in the NCP
            // error state (failed flash manipulation) - not a success at all
            byte checksum = Shared.Code.Utilities.CalcXorChecksum(command.ToArray());
            command.Add(checksum);
            var cmd = command.ToArray();


            // Each attempt sends the same frame and looks in the received bytes for a success
            // marker or a valid error answer. Up to 4 attempts with 100 ms between them; after the
            // fourth without either, the method returns false.
            for (int attempt = 1; attempt <= Attempts; attempt++)
            {
                try
                {
                    connection.SendPacket(cmd);
                    var response = connection.ReceivePacket(1000);
                    var hexString = BitConverter.ToString(response);
                    logger.Debug($"EnterProtocolMode({mode}) attempt {attempt}: RX ({response.Length}) {hexString}");

                    // The answer is searched as a hex string, so the success bytes are found even
                    // when other bytes come before them in the packet.
                    if (hexString.Contains("B0-13-A3"))
                        break;

                    // Each byte takes three characters ("XX-") in the hex string, and the only
                    // matches possible start on a byte boundary. errIdx / 3 is therefore the byte
                    // index: a match at character 3 is byte 1.
                    int errIdx = hexString.IndexOf("B0-EE");
                    if (errIdx >= 0 && response.Length - errIdx / 3 >= 6)
                    {
                        // The length test above guarantees that six bytes, from the B0 to the
                        // checksum, exist from this index on.
                        int i = errIdx / 3;
                        // B0 EE (e2) (e1) (e0) (checksum) - the error state flags of the error bits [23..0]
                        if ((byte)(response[i] ^ response[i + 1] ^ response[i + 2] ^ response[i + 3] ^ response[i + 4]) == response[i + 5])
                        {
                            // Example: flag bytes 00 00 20 give 0x000020, the NCP Error bit that
                            // sets enterAnsweredNcpError.
                            uint flags = ParseErrorFlags(response[i + 2], response[i + 3], response[i + 4]);
                            enterAnsweredNcpError = (flags & 0x20) != 0; // NCP Error bit
                            AccumulateErrorFlags(flags);
                            logger.Warn($"EnterProtocolMode({mode}): encoder answered with error state {hexString}");
                            // A checksummed error answer ends the loop like a success, and the
                            // follow-up commands below are still sent.
                            break;
                        }
                    }
                }
                catch (TimeoutException)
                {
                    // Any exception ends the entry at once without further attempts and without
                    // the follow-up commands.
                    logger.Warn($"EnterProtocolMode({mode}): timeout during protocol switch");
                    return false;
                }
                catch (Exception ex)
                {
                    logger.Warn($"EnterProtocolMode({mode}): {ex.Message}");
                    return false;
                }

                // The pause runs only between attempts, never after the last one.
                if (attempt < Attempts)
                    Thread.Sleep(AttemptDelayMs);
                else
                {
                    logger.Warn($"EnterProtocolMode({mode}): failed after {Attempts} attempts");
                    return false;
                }
            }

            // AQB index request: 0xB0 0x11 0x19 0x09 0x04 0x03 + checksum
            var aqbCommand = new byte[] { 0xB0, 0x11, 0x19, 0x09, 0x04, 0x03 };
            // The answer to the AQB request is read and thrown away, whatever it contains.
            aqbCommand = Shared.Code.Utilities.AppendChecksum(aqbCommand);
            connection.SendPacket(aqbCommand);
            // 0x06 = AQB index not supported: on express models half of Z, on absolute ones vector magnitude
            connection.ReceivePacket(1000);

            // The first NCP command after the protocol switch returns counters registers or a structure
            // fragment with unknown meaning - read the error flags and discard it,
            // then reset the error flags as the C++ application does.
            ReadErrorFlags(out var errorFlags);
            // The error-flag result is not used. The readout still feeds the accumulators and
            // statistics through AccumulateErrorFlags.
            Thread.Sleep(100);
            // Both packets are sent without waiting for their answers, and the first is sent
            // exactly as written, without a checksum being appended. The 100 ms pause follows
            // before the method returns true.
            connection.SendPacket(new byte[] { 0xB0, 0x10, 0x83, 0x23 });
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(new byte[] { 0xB0, 0x0F }));

            Thread.Sleep(100);

            return true;
        }

        /// <summary>
        /// ReadStatusBits - Reads the error bits of the electronic circuitry.
        /// Command word - 0xB0 0x0E, answer - 0xB0 0x0E (e2) (e1) (e0) (checksum), high bits first.
        /// The answer 0xB0 0xEE with the same flag bytes corresponds to the current error state
        /// and keeps it for the next no error reading (requirement 4.2.16.2.1).
        /// </summary>
        public bool ReadErrorFlags(out QuadroNcpCommand.ErrorBits errorFlags)
        {
            // Sends 0xB0 0x0E and expects 6 bytes in one packet. Every valid readout, normal or
            // error-state, updates the shared accumulators and statistics before returning.
            using var _ = BeginExchange();
            errorFlags = 0;
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x0E };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            var response = connection.ReceivePacket(1000);
            // Byte 1 may be either the echo 0x0E or 0xEE. Anything else, a wrong length or a bad
            // checksum returns false and accumulates nothing.
            if (response.Length != 6 || response[0] != 0xB0 ||
                (response[1] != 0x0E && response[1] != 0xEE) ||
                !Shared.Code.Utilities.VerifyChecksum(response))
                return false;

            // response[1] == 0xEE is the same readout in the NCP error state (0x000020)
            uint flags = ParseErrorFlags(response[2], response[3], response[4]);
            AccumulateErrorFlags(flags);
            errorFlags = (QuadroNcpCommand.ErrorBits)flags;
            return true;
        }

        /// <summary>
        /// Big-endian assembly of the three flag bytes into bits 23 to 0. Example: e2 0x00, e1
        /// 0x01, e0 0x20 give 0x000120, which is bits 5 and 8.
        /// </summary>
        private static uint ParseErrorFlags(byte e2, byte e1, byte e0)
        {
            return (uint)((e2 << 16) | (e1 << 8) | e0);
        }

        /// <summary>
        /// The current flags are replaced, while both accumulated words only gain bits through the
        /// OR. A readout of 0 therefore clears the current flags but not what has been accumulated.
        /// </summary>
        private void AccumulateErrorFlags(uint flags)
        {
            lock (errorFlagsLock)
            {
                errorFlagsCurrent = flags;
                errorFlagsOccurredLastTime |= flags;
                errorFlagsOccurredFromBegin |= flags;
                CountErrorStatistics(flags);
            }
        }

        /// <summary>
        /// Runs under errorFlagsLock, since it is called only from AccumulateErrorFlags.
        /// </summary>
        private void CountErrorStatistics(uint flags)
        {
            DateTime now = DateTime.Now;
            // The start time is set on the first counted readout after a reset and stays fixed
            // after that.
            errorStatisticsSince ??= now;
            errorStatisticsLastReading = now;
            errorStatisticsReadings++;
            if (flags != 0)
            {
                errorStatisticsReadingsWithErrors++;
            }

            for (int bit = 0; bit < ErrorBitsCount; bit++)
            {
                uint mask = 1u << bit;
                if ((flags & mask) != 0)
                {
                    errorBitReadings[bit]++;
                    // New occurrence - the bit was not active at the previous readout
                    if ((errorStatisticsPreviousFlags & mask) == 0)
                    {
                        // Example: readouts 0x20, 0x20, 0x00 and 0x20 give bit 5 three readings
                        // but two occurrences.
                        errorBitOccurrences[bit]++;
                    }

                    errorBitFirstSeen[bit] ??= now;
                    errorBitLastSeen[bit] = now;
                }
            }

            // Saved after every readout, including one with no errors, so that a bit which clears
            // and comes back counts as a new occurrence.
            errorStatisticsPreviousFlags = flags;
        }

        /// <summary>
        /// Takes a fresh error readout first, so the statistics include it. It returns null when
        /// there is no connection or the readout fails.
        /// </summary>
        public ErrorStatisticsDto? GetErrorStatistics()
        {
            if (connection == null || !ReadErrorFlags(out _))
            {
                return null;
            }

            var errorBits = GetErrorBits();

            // Requirement 4.2.17.2 - the serial number is read only at the first call after
            // the reset and is kept until the next reset.
            bool readSerialNumber;
            lock (errorFlagsLock)
            {
                // Only the check is done under the lock. The serial number read below is a
                // sequence of exchanges and runs outside errorFlagsLock.
                readSerialNumber = errorStatisticsSerialNumber == null;
            }

            // Trim runs on the returned text. A serial number whose first part is zero comes back
            // as "null" and is stored like any other text.
            string serialNumber = readSerialNumber ? GetSerialNumber().Trim() : null;

            lock (errorFlagsLock)
            {
                // If two callers both read a serial number, the first one to get here keeps its
                // value and the second is discarded.
                if (serialNumber != null && errorStatisticsSerialNumber == null)
                {
                    errorStatisticsSerialNumber = serialNumber;
                }

                return new ErrorStatisticsDto(
                    Since: errorStatisticsSince,
                    LastReading: errorStatisticsLastReading,
                    Readings: errorStatisticsReadings,
                    ReadingsWithErrors: errorStatisticsReadingsWithErrors,
                    SerialNumber: errorStatisticsSerialNumber,
                    Bits: errorBits.Select(b => new ErrorBitStatisticsDto(
                        Bit: b.Bit,
                        Name: b.Name,
                        Readings: errorBitReadings[b.Bit],
                        Occurrences: errorBitOccurrences[b.Bit],
                        FirstSeen: errorBitFirstSeen[b.Bit],
                        LastSeen: errorBitLastSeen[b.Bit])).ToArray());
            }
        }

        /// <summary>
        /// Clears only the statistics and the stored serial number. The current and accumulated
        /// error flags are left as they are.
        /// </summary>
        public void ResetErrorStatistics()
        {
            lock (errorFlagsLock)
            {
                errorStatisticsSince = null;
                errorStatisticsLastReading = null;
                errorStatisticsReadings = 0;
                errorStatisticsReadingsWithErrors = 0;
                errorStatisticsPreviousFlags = 0;
                errorStatisticsSerialNumber = null;
                Array.Clear(errorBitReadings);
                Array.Clear(errorBitOccurrences);
                Array.Clear(errorBitFirstSeen);
                Array.Clear(errorBitLastSeen);
            }
        }

        /// <summary>
        /// Reads the flags first, then takes a snapshot of the three words together with the bit
        /// names. By default it then clears the flags accumulated since the last readout; passing
        /// false only peeks at them.
        /// </summary>
        public ErrorFlagsDto? GetErrorFlags(bool resetOccurredLastTime = true)
        {
            if (connection == null || !ReadErrorFlags(out _))
            {
                return null;
            }

            var errorBits = GetErrorBits();

            lock (errorFlagsLock)
            {
                // The snapshot holds uint copies, so clearing the accumulator afterwards does not
                // change the returned record.
                var result = new ErrorFlagsDto(errorFlagsCurrent, errorFlagsOccurredLastTime, errorFlagsOccurredFromBegin, errorBits);
                // The flags since the last reset are accumulated between the errors readouts -
                // the readout itself is the event they were introduced for
                if (resetOccurredLastTime)
                {
                    errorFlagsOccurredLastTime = 0;
                }

                return result;
            }
        }

        /// <summary>
        /// Returns one entry for each of the 24 bits, with a null name where the firmware's table
        /// has none. The firmware version is cached once a read succeeds; a failed read is tried
        /// again on the next call.
        /// </summary>
        private ErrorBitDto[] GetErrorBits()
        {
            if (!errorBitNamesFwVersion.HasValue && GetFirmwareVersion(out int fwVersion, out int fwRevision))
            {
                // Example: version 4 and revision 2 give the text "4.2", which parses to 4.2.
                // A three-digit version such as 410 keeps its hundreds and tens digits, giving 4.1.
                errorBitNamesFwVersion = fwVersion >= 100
                    ? (fwVersion / 10) / 10.0
                    : double.Parse($"{fwVersion}.{fwRevision}", System.Globalization.CultureInfo.InvariantCulture);
            }

            // Until the firmware version can be read, the names for version 4.2 are used.
            double fw = errorBitNamesFwVersion ?? 4.2;
            var names = GetErrorBitNames(fw);
            return Enumerable.Range(0, ErrorBitsCount)
                .Select(bit => new ErrorBitDto(bit, names.TryGetValue(bit, out string name) ? name : null))
                .ToArray();
        }

        // Requirement 4.2.15.1 - names and assignment of the electronics error bits,
        // the old firmware ones - the list of error flags in datasheet V4.8.
        // From firmware version 4 the bits 22 - General error and 23 - AqB error are added,
        // from version 4.2 the bit 21 is the MT error.
        private static Dictionary<int, string> GetErrorBitNames(double firmwareVersion)
        {
            // Versions below 4 use the full list of bits 0 to 21. Version 4 and above lists fewer
            // bits, adds bits 22 and 23, and names bit 21 by version.
            if (firmwareVersion < 4)
            {
                return new Dictionary<int, string>
                {
                    { 0, "Encoder Signals Error" },
                    { 1, "Memory Error" },
                    { 2, "Register Error" },
                    { 3, "Permission Error" },
                    { 4, "Checksum Error" },
                    { 5, "NCP Error" },
                    { 6, "Command Error" },
                    { 7, "FHRL Error" },
                    { 8, "FLRL Error" },
                    { 9, "CHRL Error" },
                    { 10, "CLRL Error" },
                    { 11, "CFEL Error" },
                    { 12, "NM Shaft movement Error" },
                    { 13, "Wake-up Out Of Section Error" },
                    { 14, "NM algorithm failure" },
                    { 15, "Memory inconsistency Error" },
                    { 16, "Switching Error" },
                    { 17, "MHRL Error" },
                    { 18, "MLRL Error" },
                    { 19, "Runtime HRL Error (current channel)" },
                    { 20, "Runtime LRL Error (current channel)" },
                    { 21, "VDD Error" },
                };
            }

            // Example: 4.1 names bit 21 "VDD Error", while 4.2 and later name it "MT Error".
            return new Dictionary<int, string>
            {
                { 5, "NCP Error" },
                { 7, "FHRL Error" },
                { 8, "FLRL Error" },
                { 9, "CHRL Error" },
                { 10, "CLRL Error" },
                { 12, "NM Shaft movement Error" },
                { 17, "MHRL Error" },
                { 18, "MLRL Error" },
                { 19, "Runtime HRL Error (current channel)" },
                { 20, "Runtime LRL Error (current channel)" },
                { 21, firmwareVersion < 4.2 ? "VDD Error" : "MT Error" },
                { 22, "General error" },
                { 23, "AqB error" },
            };
        }

        /// <summary>
        /// Sends 0xB0 0x0F and reports whether a 3-byte acknowledgement came back. The accumulated
        /// flags kept in this class are not cleared.
        /// </summary>
        public bool ResetErrorFlags()
        {
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            byte[] command = new byte[] { 0xB0, 0x0F };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            var response = connection.ReceivePacket(1000);
            return response.Length == 3 && response[0] == 0xB0 &&
                response[1] == 0x0F && Shared.Code.Utilities.VerifyChecksum(response);
        }

        /// <summary>
        /// The answer for the illegal resolution codes is the 0xB0 0xFF fail packet.
        /// </summary>
        private bool SetResolutionMode(QuadroNcpCommand.EncoderResolutionMode mode)
        {
            using var _ = BeginExchange();
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            // The mode value is the command byte itself, and success is an acknowledgement that
            // echoes it.
            byte[] command = new byte[] { 0xB0, (byte)mode };
            connection.SendPacket(Shared.Code.Utilities.AppendChecksum(command));
            var response = connection.ReceivePacket(1000);
            return response.Length == 3 && response[0] == 0xB0 && response[1] == (byte)mode &&
                Shared.Code.Utilities.VerifyChecksum(response);
        }

        /// <summary>
        /// Closes the connection without taking the exchange lock. Calling it again does nothing
        /// once the connection is null.
        /// </summary>
        public void Dispose()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
                Console.WriteLine("Quadro_NCP: Disposed connection.");
            }
        }
        #endregion
        #region NotImplemented Methods
        /// <summary>
        /// Calibration tab for Quadro:
        /// 01 - Configuration of the software electronics of the sensor for the automatic calibration (StartAutoCalibConfig);
        /// 02 - Check for Overill (CheckForOverill);
        /// 03 - Execute the auto calibration mode algorithm (StartAutoCalibMode);
        /// 04 - Run the automatic identification (non motion algorithm) algorithm (RunNMAlgo);
        /// 05 - Write the calibration results to the FLASH area (WriteResultsToFlash);
        /// 06 - Read the extended mathematical diagnostic readings (ReadMathExtDiag);
        /// 07 - Calculate the harmonics (CalcAngleErrorHarmonics).
        /// </summary>
        public AutoCalibrationDto RunCalibrationStep(AutoCalibrationStateEnums step)
        {
            // Runs one step until the encoder reports a final status or the user cancels. Only
            // Finished counts as success.
            string errorStr = "";
            var result = SendSubCommand_0x01(step, out errorStr);
            if (result == AutoCalibrationStatusEnums.Finished)
            {
                return new AutoCalibrationDto(true, "");
            }
            // The failure text is the status name, or the loop's "Canceled" for a canceled step.
            return new AutoCalibrationDto(false, errorStr != "" ? errorStr : result.ToString());
        }

        // Requirement 4.2.14.2 specifies no condition for stopping the calibration when the
        // encoder does not move - Working (still in progress) keeps the command running
        // until the calibration is finished or canceled by the user.
        // The rotating steps are amplitude, offsets and CAA/MAA; the jitter tests run at standstill.
        private static bool IsRotationCalibrationStep(AutoCalibrationStateEnums step) =>
            step is >= AutoCalibrationStateEnums.FineAmplitudeCalibration
                and <= AutoCalibrationStateEnums.CaaMaa;

        /// <summary>
        /// Requirement 4.2.14.2 - the calibration steps are expected to stop after some time,
        /// when the encoder does not rotate. The movement is followed from this code,
        /// the sensor provides the positions through the absolute position command only.
        /// </summary>
        private const int AutoCalibrationAmplitudeBits = 0x70;       // 112 - PGA gain and offsets
        /// <summary>
        /// Bits of parameter 0x16 that SetCalibrationMeasurementRange maps onto the matching
        /// limited-section bits of parameter 0x19.
        /// </summary>
        private const int AutoCalibrationOffsetsBits = 0x380;        // 896 - the main channels offsets
        private const int AutoCalibrationCaaMaaBit = 0x400;          // 1024 - the tangential and radial amplitudes
        private const int LimitedSectionAmplitudeBit = 0x01;         // Amplitude_Balance_Execution
        private const int LimitedSectionOffsetsBit = 0x02;           // Sine_Cosine_Offset_Calibration
        private const int LimitedSectionCaaMaaBit = 0x04;            // Electrical_Shift_Calibration
        /// <summary>
        /// The firmware id and catalog values that IsVlp94SgS0 compares with parameters 0x0D and
        /// 0x50.
        /// </summary>
        private const int VLP_94_SG_FW_4_1_ID = 13509;
        private const int VLP_94_SG_FW_4_3_ID = 262221;
        private const int VLP_94_SG_S0_CATALOG_POSTFIX_1 = 21296;    // model VLP-94-SG-S0
        private const double VLP_94_SG_AMPLITUDE_MIN_MV = 150.0;
        private const double VLP_94_SG_AMPLITUDE_MAX_MV = 450.0;

        // The movement is followed at this angular distance and idle period
        // (requirement 4.2.15.8.8.2)
        private readonly object calibrationRotationLock = new();
        /// <summary>
        /// Volatile because CancelCalibrationStep sets it from another thread while the step loop
        /// reads it at every poll.
        /// </summary>
        private volatile bool calibrationCancelRequested;
        /// <summary>
        /// This field and the ones below are read and written only under calibrationRotationLock,
        /// because the tracker and GetCalibrationIdleSeconds run on different threads.
        /// </summary>
        private bool calibrationRotationStepRunning;
        private bool calibrationRotationTracked;
        private int? calibrationReferenceCounts;
        private double? calibrationReferenceAngle;
        /// <summary>
        /// UTC time of the last detected movement. Idle time counts from here, and it is kept
        /// across steps that do not reset tracking.
        /// </summary>
        private DateTime calibrationLastMovementUtc;
        private DateTime calibrationLastRotationLogUtc;

        /// <summary>
        /// The encoder movement since the step started - null means no rotation step is running.
        /// The position and the sin/cos readout is on a single comms connection together with
        /// the step command, an encoder busy with the rotation step can refuse it, the readout
        /// is skipped then (the next tick is one second later).
        /// </summary>
        public double? GetCalibrationIdleSeconds()
        {
            // Returns null before the first tracking readout of a running rotation step. After
            // that it returns the seconds since the last detected movement.
            lock (calibrationRotationLock)
            {
                if (!calibrationRotationStepRunning || !calibrationRotationTracked)
                    return null;
                return (DateTime.UtcNow - calibrationLastMovementUtc).TotalSeconds;
            }
        }

        /// <summary>
        /// Takes effect at the next poll of the step loop, that is after the current exchange and
        /// at most one 100 ms pause. A cancel sent before a step starts is lost, because each step
        /// clears the flag.
        /// </summary>
        public void CancelCalibrationStep()
        {
            calibrationCancelRequested = true;
        }

        private void TrackCalibrationRotation()
        {
            // Each readout takes the exchange lock separately, so these two reads can be
            // interleaved with other callers.
            bool hasPosition = GetAbsolutePosition(out int positionCounts);
            bool hasSinCos = GetSinCos(out int sin, out int cos) && (sin != 0 || cos != 0);
            // Computed even when sin/cos failed, which gives Atan2(0, 0) = 0. It is used only when
            // hasSinCos is true.
            double angle = Math.Atan2(sin, cos) * 180.0 / Math.PI;
            if (!hasPosition && !hasSinCos)
                return;

            // Example: with encoderResolution 19 this is 524288 counts per turn, and the threshold
            // below becomes 524288 / 3600 = 145 counts, about 0.1 degree.
            int resolutionCounts = 1 << encoderResolution;
            // The threshold is never below 1 count, even for small resolutions.
            int turnErrorCounts = Math.Max(resolutionCounts / 3600, 1);

            var now = DateTime.UtcNow;
            bool moved = false;
            double idleSeconds;
            lock (calibrationRotationLock)
            {
                // The first readout of a tracking run counts as movement. That sets the references
                // and starts the idle clock.
                if (!calibrationRotationTracked)
                {
                    calibrationRotationTracked = true;
                    moved = true;
                }

                // Both readouts are compared - a breaking connection gives a constant value,
                // comparing the value on its own would keep the idle period growing for good.
                if (hasPosition)
                {
                    if (calibrationReferenceCounts is int reference)
                    {
                        // The difference is wrapped within one turn and then taken the short way
                        // round. Example: reference 524200 and position 100 give 524100, then
                        // min(524100, 188) = 188, which is above 145, so movement is detected.
                        int delta = Math.Abs(positionCounts - reference) % resolutionCounts;
                        // Assumes the counts stay within a range of one turn (1 <<
                        // encoderResolution) for the wrap to work.
                        delta = Math.Min(delta, resolutionCounts - delta);
                        moved |= delta > turnErrorCounts;
                    }
                    else
                    {
                        calibrationReferenceCounts = positionCounts;
                    }
                }

                if (hasSinCos)
                {
                    if (calibrationReferenceAngle is double reference)
                    {
                        // Example: a reference of 359 degrees and an angle of 2 degrees give 357,
                        // then min(357, 3) = 3, which is not above 5, so no movement is detected.
                        double delta = Math.Abs(angle - reference) % 360.0;
                        delta = Math.Min(delta, 360.0 - delta);
                        moved |= delta > 5.0;
                    }
                    else
                    {
                        calibrationReferenceAngle = angle;
                    }
                }

                // The references change only when movement is detected, so slow drift adds up
                // until it crosses the threshold instead of being swallowed by readouts one at a
                // time.
                if (moved)
                {
                    if (hasPosition)
                        calibrationReferenceCounts = positionCounts;
                    if (hasSinCos)
                        calibrationReferenceAngle = angle;
                    calibrationLastMovementUtc = now;
                }

                // Computed under the lock so that the logged idle time matches the state just
                // updated.
                idleSeconds = (now - calibrationLastMovementUtc).TotalSeconds;
            }

            // Logged at most once a second
            if ((now - calibrationLastRotationLogUtc).TotalSeconds >= 1)
            {
                // This log timer is read and written outside calibrationRotationLock and is used
                // only by the tracking thread.
                calibrationLastRotationLogUtc = now;
                logger.Debug(
                    $"Calibration rotation: position={(hasPosition ? positionCounts.ToString() : "n/a")} " +
                    $"sin={(hasSinCos ? sin.ToString() : "n/a")} cos={(hasSinCos ? cos.ToString() : "n/a")} " +
                    $"angle={(hasSinCos ? angle.ToString("F1") : "n/a")} moved={moved} idle={idleSeconds:F1}s");
            }
        }

        /// <summary>
        /// Polls the step command repeatedly until the encoder reports a status other than still in
        /// progress, or until cancel. Rotation tracking runs between polls of rotation steps. The
        /// running flag is always cleared in the finally block, even when an exception is thrown.
        /// </summary>
        private AutoCalibrationStatusEnums SendSubCommand_0x01(AutoCalibrationStateEnums step, out string errorStr)
        {
            if (connection == null)
                throw new InvalidOperationException("No connection established.");
            Console.WriteLine("SendSubCommand_0x01: " + step.ToString());

            AutoCalibrationStatusEnums status = AutoCalibrationStatusEnums.Unknown;
            errorStr = "";
            bool done = false;

            // Apart from the step value in the last byte, the frame is the same for every poll.
            byte[] command = new byte[] { 0xB0, 0x15, 0x01, 0x02, 0x03, 0x04, 0x01, (byte)step };
            command = Shared.Code.Utilities.AppendChecksum(command);

            int cnt = 0;
            // Clears any earlier cancel, so each step starts without one pending.
            calibrationCancelRequested = false;
            bool trackRotation = IsRotationCalibrationStep(step);
            lock (calibrationRotationLock)
            {
                // Only the first rotation step (fine amplitude) resets the tracking references. Later rotation steps keep
                // measuring idle time from the movement recorded in earlier steps.
                if (step == AutoCalibrationStateEnums.FineAmplitudeCalibration)
                {
                    calibrationRotationTracked = false;
                    calibrationReferenceCounts = null;
                    calibrationReferenceAngle = null;
                }
                // Non-rotation steps set this to false, so GetCalibrationIdleSeconds returns null
                // while they run.
                calibrationRotationStepRunning = trackRotation;
            }

            try
            {
                while (!done)
                {
                    // Checked before each poll. A cancel ends the loop with status Unknown.
                    if (calibrationCancelRequested)
                    {
                        logger.Info($"SendSubCommand_0x01: {step} canceled");
                        status = AutoCalibrationStatusEnums.Unknown;
                        errorStr = "Canceled";
                        break;
                    }

                    // The encoder answers the step commands only - a position or sin/cos
                    // request between them gets a no-checksum answer and the step stops.
                    byte[] response;
                    using (BeginExchange())
                    {
                        connection.SendPacket(command);
                        response = connection.ReceivePacket(1000);
                    }
                    cnt++;

                    // The echoed step sits in byte 3 and the status in byte 4. A missing or
                    // mismatched answer is simply polled again, with no pause and no limit on
                    // attempts.
                    if (response != null && response.Length == 6 && response[3] == (int)step)
                    {
                        // The status byte is cast straight to the status enum.
                        status = (AutoCalibrationStatusEnums)response[4];
                        if (status == AutoCalibrationStatusEnums.Working)
                        {
                            // Tracking runs outside the exchange lock, which the poll above has
                            // already released.
                            if (trackRotation)
                                TrackCalibrationRotation();
                            Thread.Sleep(100);
                        }
                        else
                        {
                            done = true;
                        }
                    }
                }
            }
            finally
            {
                // Clearing the flag makes GetCalibrationIdleSeconds return null once the step has
                // ended.
                lock (calibrationRotationLock)
                {
                    calibrationRotationStepRunning = false;
                }
            }

            Console.WriteLine("SendSubCommand_0x01: " + step.ToString() +
                "End: [" + status.ToString() + "] / Count: " + cnt.ToString());

            return status;
        }

        /// <summary>
        /// Reads six offset parameters in a fixed order: fine, medium, then coarse, each sine then
        /// cosine. Zero values and failed reads, which count as 0, are left out of the list.
        /// </summary>
        public List<ParameterModel> GetOffsetsList()
        {
            List<ParameterModel> list = new List<ParameterModel>();
            int value = 0;
            value = ReadParameter(0x03) ?? 0;
            // Because a zero offset is dropped, the list can hold anywhere from 0 to 6 entries.
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "Fine Sine Offset", Value = value });
            }
            value = ReadParameter(0x04) ?? 0;
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "Fine Cosine Offset", Value = value });
            }
            value = ReadParameter(0x28) ?? 0;
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "Medium Sine Offset", Value = value });
            }
            value = ReadParameter(0x29) ?? 0;
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "Medium Cosine Offset", Value = value });
            }
            value = ReadParameter(0x00) ?? 0;
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "Coarse Sine Offset", Value = value });
            }
            value = ReadParameter(0x01) ?? 0;
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "Coarse Cosine Offset", Value = value });
            }
            return list;
        }

        /// <summary>
        /// CAA comes from parameter 0x06 and MAA from 0x2A. Zero and failed reads are left out, as
        /// in GetOffsetsList.
        /// </summary>
        public List<ParameterModel> GetCaaMaaList()
        {
            List<ParameterModel> list = new List<ParameterModel>();
            int value = 0;
            value = ReadParameter(0x06) ?? 0;
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "CAA", Value = value });
            }
            value = ReadParameter(0x2A) ?? 0;
            if (value != 0)
            {
                list.Add(new ParameterModel() { Name = "MAA", Value = value });
            }
            return list;
        }
        /// <summary>
        /// Fine channel offsets 0x03/0x04 (signed - the values can be negative).
        /// </summary>
        public int GetFineSineOffset()
        {
            return ReadParameter(0x03) ?? 0;
        }

        public int GetFineCosineOffset()
        {
            return ReadParameter(0x04) ?? 0;
        }

        public int GetMediumSineOffset()
        {
            return ReadParameter(0x28) ?? 0;
        }

        public int GetMediumCosineOffset()
        {
            return ReadParameter(0x29) ?? 0;
        }

        public int GetCoarseSineOffset()
        {
            return ReadParameter(0x00) ?? 0;
        }

        public int GetCoarseCosineOffset()
        {
            return ReadParameter(0x01) ?? 0;
        }


        #endregion
        #region NotImplemented Methods
        /// <summary>
        /// Only an exact value of 1 in parameter 0x2C counts as available. A failed read gives
        /// false.
        /// </summary>
        public bool IsMediumChannelAvailable()
        {
            // Encoder parameter address 0x2C
            int? val = ReadParameter(0x2c);
            if (val.GetValueOrDefault() == 1) { return true; }
            return false;
        }
        public int GetFineEcr()
        {
            return ReadParameter(0x05) ?? 0;
        }
        public int GetMediumEcr()
        {
            return ReadParameter(0x2B) ?? 0;
        }
        public int GetCoarseEcr()
        {
            return ReadParameter(0x02) ?? 0;
        }
        /// <summary>
        /// Requirement 4.2.14.3 - the limits are kept as squared amplitude parameters,
        /// the square root of each is converted to mV.
        /// </summary>
        public double GetSignalAmplitudeMinLimit(ChannelType channelType)
        {
            // The minimum limits are parameters 53, 55 and 57 in decimal, for fine, medium and
            // coarse; the maximum limits are 52, 54 and 56. Any other channel type leaves the
            // value null.
            int? squared = null;
            switch (channelType)
            {
                case ChannelType.Fine:
                    squared = ReadParameter(53);
                    break;
                case ChannelType.Medium:
                    squared = ReadParameter(55);
                    break;
                case ChannelType.Coarse:
                    squared = ReadParameter(57);
                    break;
            }

            if (!squared.HasValue)
            {
                logger.Warn($"GetSignalAmplitudeMinLimit({channelType}): parameter read failed, returning 0 mV.");
            }
            // Example: a squared value of 40000 has a root of 200 counts, which is then converted
            // to mV with kConst. A failed read converts 0.
            return Shared.Code.Utilities.ConvertCountToMilliVolt(Math.Sqrt(squared ?? 0), kConst);
        }
        public double GetSignalAmplitudeMaxLimit(ChannelType channelType)
        {
            int? squared = null;
            switch (channelType)
            {
                case ChannelType.Fine:
                    squared = ReadParameter(52);
                    break;
                case ChannelType.Medium:
                    squared = ReadParameter(54);
                    break;
                case ChannelType.Coarse:
                    squared = ReadParameter(56);
                    break;
            }

            if (!squared.HasValue)
            {
                logger.Warn($"GetSignalAmplitudeMaxLimit({channelType}): parameter read failed, returning 0 mV.");
            }
            return Shared.Code.Utilities.ConvertCountToMilliVolt(Math.Sqrt(squared ?? 0), kConst);
        }
        /// <summary>
        /// The connection check throws before WriteParameter, which would otherwise throw for the
        /// same reason.
        /// </summary>
        public bool SetUZP(int counts)
        {
            if (connection == null)
                throw new InvalidOperationException("No connection established.");

            return WriteParameter(0x07, counts); // UZP Is at address 0x07
        }
        public int GetUZP()
        {
            return ReadParameter(0x07) ?? 0;
        }

        /// <summary>
        /// True only when parameter 0x26 equals exactly 0x91. With the bit layout above, that is
        /// the enable bit, the software bit and a size field of 4.
        /// </summary>
        public bool IsMultiTurnEncoder()
        {
            int? multiTurn = ReadParameter(0x26);
            // Any other size, any extra bit or a failed read gives false.
            if (multiTurn.GetValueOrDefault() == 0x91)
            {
                return true;
            }

            return false;
        }

        public int GetMultiTurnSize()
        {
            ReadParameter(0x26);
            return 0;
        }

        // MT - MTEnable + SoftwareMT + MTSize -> Supported, Exists, Bit00, Bit01, Size
        // MT position command - 0xB0 0x16 0x01 measurements packet
        public Shared.Models.MultiTurnModel? GetMultiTurnModel()
        {
            // Supported is true whenever parameter 0x26 can be read, whatever its bits hold.
            int? specialFlags0 = ReadParameter(0x26);
            if (specialFlags0.HasValue)
            {
                // Example: 0x91 gives Exists true, Bit00 true, Bit01 false and Size (0x91 & 0x7C)
                // >> 2 = 4.
                return new Shared.Models.MultiTurnModel
                {
                    Supported = true,
                    Exists = (specialFlags0.Value & MultiTurnSoftwareBit) == MultiTurnSoftwareBit,
                    Bit00 = (specialFlags0.Value & MultiTurnGlobalEnableBit) != 0,
                    Bit01 = (specialFlags0.Value & 0x02) != 0,
                    Size = (byte)((specialFlags0.Value & MultiTurnSizeMask) >> MultiTurnSizeShift)
                };
            }

            return new Shared.Models.MultiTurnModel
            {
                Supported = false,
                Exists = false
            };
        }

        /// <summary>
        /// A read-modify-write of parameter 0x26. The size is checked against the 5-bit field
        /// before anything is read.
        /// </summary>
        public bool SetMultiTurn(bool enabled, int sizeBits)
        {
            if (sizeBits < 0 || sizeBits > MultiTurnMaxSize)
            {
                logger.Warn($"SetMultiTurn: size {sizeBits} is out of range.");
                return false;
            }

            int? specialFlags0 = ReadParameter(0x26);
            if (!specialFlags0.HasValue)
            {
                logger.Warn("SetMultiTurn: the multi-turn flags could not be read.");
                return false;
            }

            // Only the multi-turn bits are changed, the rest of the special flags 0 keeps its value
            int flags = specialFlags0.Value & ~(MultiTurnGlobalEnableBit | MultiTurnSizeMask | MultiTurnSoftwareBit);
            // Example: a size of 12 gives 12 << 2 = 0x30.
            flags |= (sizeBits << MultiTurnSizeShift) & MultiTurnSizeMask;
            // Enabling sets both the global and the software bit; disabling clears both. Example:
            // enabled with size 12 and an old value of 0x02 gives 0xB3.
            if (enabled)
                flags |= MultiTurnGlobalEnableBit | MultiTurnSoftwareBit;
            logger.Info($"SetMultiTurn: enabled={enabled} size={sizeBits} flags={specialFlags0.Value}->{flags}");

            // The cache is cleared even if the write then fails, so the next position readout
            // reads parameter 0x26 again.
            multiTurnEnabled = null;
            return WriteParameter(0x26, flags);
        }

        public bool SetBuiltInTest(bool newBitStatus)
        {
            // 0x10 - Built-in test enable
            WriteParameter(0x10, Convert.ToInt32(newBitStatus));
            return true;
        }
        /// <summary>
        /// A value of 1 in parameter 0x94 means 30 Hz. Any other value, including a failed read,
        /// gives 35 Hz.
        /// </summary>
        public int GetWorkingFrequency()
        {
            int currentFrequency = 35;

            int? sfi = ReadParameter(0x94);
            
            // The `is 1` pattern also handles the null from a failed read.
            if (sfi is 1)
            {
                currentFrequency = 30;
            }

            return currentFrequency;
        }

        /// <summary>
        /// 30 Hz is written as 1 and every other frequency as 0.
        /// </summary>
        public bool SetWorkingFrequency(int frequencyHz)
        {
            int writeValue = 0;
            if (frequencyHz == 30) { writeValue = 1; }
            
            WriteParameter(0x94, writeValue);
            return true;
        }

        /// <summary>
        /// A failed read throws. Otherwise only an exact value of 1 counts as enabled.
        /// </summary>
        public bool GetBuiltInTest()
        {
            var newRead = ReadParameter(0x10); // 0x10 - Built-in test enable
            if (!newRead.HasValue)
            {
                throw new InvalidOperationException("BitEnable parameter not found.");
            }
            return (newRead.GetValueOrDefault() == 1);
        }
        #endregion

        #region Auto calibration measurement range
        /// <summary>
        /// Needs parameter 0x50 to match the catalog constant, parameter 0x0D to be one of two
        /// firmware ids, and the firmware version in tenths to match that id. Every check costs an
        /// exchange, and there is no cache.
        /// </summary>
        private bool IsVlp94SgS0()
        {
            int? fwId = ReadParameter(0x0D);
            int? catalogPostfix1 = ReadParameter(0x50);

            // Comparing the nullable with a constant is false when the read failed, so that case
            // returns false too.
            if (!fwId.HasValue || catalogPostfix1 != VLP_94_SG_S0_CATALOG_POSTFIX_1)
            {
                return false;
            }

            if (fwId != VLP_94_SG_FW_4_1_ID && fwId != VLP_94_SG_FW_4_3_ID)
            {
                return false;
            }

            // Each firmware id is paired with its own version: the 4_1 id needs 41 and the 4_3 id
            // needs 43.
            int? firmwareVersion = GetFirmwareVersionTenths();
            return (fwId == VLP_94_SG_FW_4_1_ID && firmwareVersion == 41)
                || (fwId == VLP_94_SG_FW_4_3_ID && firmwareVersion == 43);
        }

        /// <summary>
        /// Normalizes the version to tenths. Example: 430 becomes 43 and 4300 becomes 43. It
        /// returns null above 9999 or when the read fails.
        /// </summary>
        private int? GetFirmwareVersionTenths()
        {
            if (!GetFirmwareVersion(out int fwVersion, out _))
            {
                return null;
            }

            // Values up to 999 have three digits, so dividing by 10 keeps the major and minor
            // digits.
            if (fwVersion <= 999)
            {
                return fwVersion / 10;
            }

            if (fwVersion <= 9999)
            {
                return fwVersion / 100;
            }

            return null;
        }

        /// <summary>
        /// The result carries three values: whether parameter 0x19 could be read, whether any of
        /// its bits is set (the limited-section mode), and whether the model check matched.
        /// </summary>
        public CalibrationMeasurementRangeDto GetCalibrationMeasurementRange()
        {
            // Special flags 2 (0x19) - limited section mode when any of its bits is set
            int? flags2 = ReadParameter(0x19);

            if (!flags2.HasValue)
            {
                return new CalibrationMeasurementRangeDto(false, false, false);
            }

            // The model check runs only after a successful read of parameter 0x19.
            return new CalibrationMeasurementRangeDto(true, flags2.Value != 0, IsVlp94SgS0());
        }

        /// <summary>
        /// Allowed by default. Only the model matched by IsVlp94SgS0 is checked, and only when bits
        /// 0x50 of parameter 0x16 are set. Failed reads make the check fail with Allowed false.
        /// </summary>
        public CalibrationAmplitudeCheckDto CheckCalibrationAmplitude()
        {
            var result = new CalibrationAmplitudeCheckDto(true, null,
                VLP_94_SG_AMPLITUDE_MIN_MV, VLP_94_SG_AMPLITUDE_MAX_MV);

            if (!IsVlp94SgS0())
            {
                return result;
            }

            int? autoCalibrationFlags = ReadParameter(0x16);
            if (!autoCalibrationFlags.HasValue)
            {
                logger.Warn("CheckCalibrationAmplitude: VLP-94-SG-S0, the auto calibration flags could not be read.");
                return result with { Allowed = false };
            }

            // With none of these bits set the amplitude is not measured, and the default result is
            // returned.
            bool skipsAmplitudeBalance = (autoCalibrationFlags.Value & 0x50) != 0;
            if (!skipsAmplitudeBalance)
            {
                return result;
            }

            int fine = 0;
            int medium = 0;
            bool read = false;
            // Up to three sin/cos readouts are tried, stopping at the first success.
            for (int i = 0; i < 3 && !read; i++)
            {
                read = GetSinCos(out fine, out medium);
            }

            if (!read)
            {
                logger.Warn("CheckCalibrationAmplitude: VLP-94-SG-S0, the analog channels could not be read.");
                return result with { Allowed = false };
            }

            // The amplitude is the vector length of sin and cos. Example: 3000 and 4000 give 5000
            // counts before the mV conversion.
            double amplitudeMv = Shared.Code.Utilities.ConvertCountToMilliVolt(
                Math.Sqrt((double)fine * fine + (double)medium * medium), kConst);
            bool allowed = amplitudeMv >= VLP_94_SG_AMPLITUDE_MIN_MV && amplitudeMv <= VLP_94_SG_AMPLITUDE_MAX_MV;
            logger.Info($"CheckCalibrationAmplitude: VLP-94-SG-S0 amplitude {amplitudeMv:0.00} mV, allowed={allowed}");

            return result with { Allowed = allowed, AmplitudeMv = amplitudeMv };
        }

        /// <summary>
        /// Builds the new value of parameter 0x19 from parameter 0x16, writes it only if it
        /// differs, applies it with a software reset and verifies it by reading it back.
        /// </summary>
        public bool SetCalibrationMeasurementRange(bool limitedSection)
        {
            // Both the auto calibration flags and the special flags 2 are read on their own.
            int? autoCalibrationFlags = ReadParameter(0x16);
            int? flags2 = ReadParameter(0x19);
            if (!autoCalibrationFlags.HasValue || !flags2.HasValue)
            {
                logger.Warn("SetCalibrationMeasurementRange: the auto calibration flags could not be read.");
                return false;
            }

            // Example: parameter 0x16 holding 0x470 gives 0x01 (from 0x70) plus 0x04 (from 0x400),
            // so 0x05. A full-range request always gives 0.
            int flags = 0;
            if (limitedSection)
            {
                if ((autoCalibrationFlags.Value & AutoCalibrationAmplitudeBits) != 0)
                    flags |= LimitedSectionAmplitudeBit;
                if ((autoCalibrationFlags.Value & AutoCalibrationOffsetsBits) != 0)
                    flags |= LimitedSectionOffsetsBit;
                if ((autoCalibrationFlags.Value & AutoCalibrationCaaMaaBit) != 0)
                    flags |= LimitedSectionCaaMaaBit;
            }

            // An unchanged value returns true without writing or resetting.
            if (flags == flags2.Value)
            {
                return true;
            }

            logger.Info($"SetCalibrationMeasurementRange: limitedSection={limitedSection} flags2={flags2.Value}->{flags}");

            if (!WriteParameter(0x19, flags))
            {
                logger.Warn("SetCalibrationMeasurementRange: writing the flag failed.");
                return false;
            }

            // The software reset keeps the parameters set in RAM after the reset,
            // the section is changed at the next auto calibration entering.
            SoftwareReset();

            // The read-back happens after the reset and the NCP re-entry. A failed read gives
            // null, which does not match and returns false.
            int? actual = ReadParameter(0x19);
            if (actual != flags)
            {
                logger.Warn($"SetCalibrationMeasurementRange: read back {(actual.HasValue ? actual.Value.ToString() : "nothing")}, expected {flags}.");
                return false;
            }

            return true;
        }
        #endregion
    }
}
