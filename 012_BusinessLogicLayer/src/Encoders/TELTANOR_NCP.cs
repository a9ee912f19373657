/*
 * INCP driver for TELTANOR encoders over 010's TELTANOR_Communication (921600 baud; requests
 * AA AA len id data CRC16, replies BB BB len id data CRC16). Every exchange is one request and one
 * reply that echoes the request id; a one-byte reply payload is a status, 0 meaning success.
 * Parameters are 32-bit big-endian words addressed by a 16-bit address, which is what
 * BurnParametersToEncoder writes through DbToTeltanorFwParamSpec and FwEncoding.
 * The request ids are not in this repository: the RequestId table below is this driver's own
 * numbering and must match the firmware's before the driver is used on a device. Calls with no
 * request here (potentiometers, calibration steps, multi-turn, operational options) answer as
 * unsupported: false, 0, empty or ExecutionResult.NotSupported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Communication.TELTANOR;
using Shared.Code;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;

namespace BusinessLogicLayer.Encoders;

/// <summary>
/// Implements INCP by turning each supported call into one request and reply through Request or
/// RequestOk. All exchanges share the single connection field and exchangeLock. While connection is
/// null, every device call fails in the same way as a missing reply, so Connect has to open a port
/// before anything returns data.
/// </summary>
public class TELTANOR_NCP : INCP, IDisposable
{
    /// <summary>
    /// Request ids of this driver (see the file header).
    /// </summary>
    private static class RequestId
    {
        /// <summary>
        /// Each id goes out as the request id and must come back at byte 4 of the reply before
        /// Request accepts it. Two constants with the same value would let one request's reply pass
        /// for the other's.
        /// </summary>
        public const byte FirmwareVersion = 0x01;
        public const byte ReadParameters = 0x02;
        public const byte WriteParameters = 0x03;
        public const byte Position = 0x04;
        public const byte SinCos = 0x05;
        public const byte Temperature = 0x06;
        public const byte ResetErrors = 0x07;
        public const byte SoftwareReset = 0x08;
        public const byte HardwareReset = 0x09;
        public const byte Bootloader = 0x0A;
        public const byte SaveToFlash = 0x0B;
        public const byte FpgaStart = 0x0C;
        public const byte FpgaData = 0x0D;
        public const byte FpgaStop = 0x0E;
        public const byte FpgaVersion = 0x0F;
    }

    /// <summary>
    /// The default reply wait. Flash saving uses 2000 ms instead, and the FPGA start, data and stop
    /// requests use 5000 ms.
    /// </summary>
    private const int ReplyTimeoutMs = 500;
    /// <summary>
    /// GetK returns this value unchanged; no other member of this class reads it.
    /// </summary>
    const double kConst = 7.1806618e-5;
    /// <summary>
    /// Holds a whole send-and-receive pair, so one thread cannot pick up the reply to another
    /// thread's request. Disconnect takes it too, so the port is never disposed in the middle of an
    /// exchange.
    /// </summary>
    private readonly object exchangeLock = new();
    /// <summary>
    /// Null before Connect, after a port fails to open, and after Disconnect. Request treats null
    /// as no reply.
    /// </summary>
    private TELTANOR_Communication? connection;
    /// <summary>
    /// Set once the port opens, even if the version check that follows fails. Disconnect clears it
    /// and returns the old value.
    /// </summary>
    private string portNameStr;
    /// <summary>
    /// Fixed by the version read in Connect and cleared by Disconnect. Unlike IsCommunicationAlive,
    /// it never asks the device again.
    /// </summary>
    private bool established;

    #region Link
    /// <summary>
    /// Sends one request and returns the reply payload (the bytes between the echoed id and the
    /// CRC), or null when no valid reply with the same id came back.
    /// </summary>
    private byte[]? Request(byte requestId, byte[] data, int timeoutMs = ReplyTimeoutMs)
    {
        lock (exchangeLock)
        {
            if (connection == null)
                return null;
            connection.SendRequest(requestId, data);
            byte[] reply = connection.ReceivePacket(timeoutMs);
            // The code takes the echoed id from index 4 and the payload from index 5 up to the
            // last two bytes. A 7-byte reply therefore passes with an empty payload, and anything
            // shorter is dropped.
            if (reply.Length < 7 || reply[4] != requestId)
                return null;
            // The range copies out index 5 through Length-3. For a 12-byte reply that is 5 payload
            // bytes.
            return reply[5..^2];
        }
    }

    /// <summary>
    /// Success means a payload of exactly one byte equal to 0. A missing reply, a non-zero status
    /// and a reply that carries data all count as failure.
    /// </summary>
    private bool RequestOk(byte requestId, byte[] data, int timeoutMs = ReplyTimeoutMs)
    {
        byte[]? payload = Request(requestId, data, timeoutMs);
        return payload != null && payload.Length == 1 && payload[0] == 0;
    }

    /// <summary>
    /// Start address then length, each as two big-endian bytes. For example, start 0x0102 with
    /// length 3 gives 01 02 00 03.
    /// </summary>
    private static byte[] Address(ushort start, ushort length) =>
        new[] { (byte)(start >> 8), (byte)start, (byte)(length >> 8), (byte)length };

    /// <summary>
    /// Builds a signed 32-bit value, big-endian, from four bytes starting at index. The shift by 24
    /// puts the first byte's top bit in the sign, so 80 00 00 01 gives int.MinValue + 1.
    /// </summary>
    private static int Word(byte[] bytes, int index) =>
        (bytes[index] << 24) | (bytes[index + 1] << 16) | (bytes[index + 2] << 8) | bytes[index + 3];

    /// <summary>
    /// Opens the port and reads the firmware version; only an answered version counts as
    /// connected.
    /// </summary>
    public bool Connect(string portName)
    {
        // Clears any earlier connection first, so reconnecting disposes the old port before the
        // new one opens.
        Disconnect();
        connection = new TELTANOR_Communication(portName);
        // A port that fails to open is disposed and dropped, which leaves the same state
        // Disconnect leaves.
        if (!connection.IsPortOpen())
        {
            connection.Dispose();
            connection = null;
            return false;
        }
        portNameStr = portName;
        // The version request is the handshake. If an open port gives no valid version reply,
        // Connect returns false but keeps connection, so later requests still go to that port.
        established = GetFirmwareVersion(out _, out _);
        return established;
    }

    /// <summary>
    /// Returns the port name that was in use. A second call returns null.
    /// </summary>
    public string Disconnect()
    {
        lock (exchangeLock)
        {
            connection?.Dispose();
            connection = null;
            established = false;
            var lastPortName = portNameStr;
            portNameStr = null;
            return lastPortName;
        }
    }

    public void Dispose() => Disconnect();

    public string GetPortName() => portNameStr;
    public string GetNCPName() => "TELTANOR";
    public bool IsCommunicationEstablished() => established;
    /// <summary>
    /// Sends a real version request every time, so each call may wait up to ReplyTimeoutMs.
    /// </summary>
    public bool IsCommunicationAlive() => connection != null && GetFirmwareVersion(out _, out _);
    public double GetK() => kConst;
    #endregion

    #region Identity
    /// <summary>
    /// Reply: version and revision, 16 bits each, big-endian.
    /// </summary>
    public bool GetFirmwareVersion(out int fwVersion, out int fwRevision)
    {
        fwVersion = 0;
        fwRevision = 0;
        byte[]? payload = Request(RequestId.FirmwareVersion, Array.Empty<byte>());
        // Only a four-byte payload is accepted. For example, 00 02 00 0A gives version 2 and
        // revision 10, which GetFwVersionAsStr shows as "2.10".
        if (payload == null || payload.Length != 4)
            return false;
        fwVersion = (payload[0] << 8) | payload[1];
        fwRevision = (payload[2] << 8) | payload[3];
        return true;
    }

    /// <summary>
    /// Empty string when the version cannot be read.
    /// </summary>
    public string GetFwVersionAsStr() => GetFirmwareVersion(out int version, out int revision) ? $"{version}.{revision}" : "";

    public string GetFPGAVersion()
    {
        byte[]? payload = Request(RequestId.FpgaVersion, Array.Empty<byte>());
        // Expects exactly two bytes and pads the second to two digits, so 01 05 shows as "1.05".
        // Any other length gives an empty string.
        return payload != null && payload.Length == 2 ? $"{payload[0]}.{payload[1]:00}" : "";
    }

    /// <summary>
    /// Catalog and serial numbers have no request here: the getters return empty strings and the
    /// setters return false.
    /// </summary>
    public string GetCatlogNumber() => "";
    public bool SetCatalogNumber(string catlogNumberStr) => false;
    public string GetSerialNumber() => "";
    public bool SetSerialNumber(string serialNumberStr) => false;
    #endregion

    #region Parameters
    public bool ReadParameters(ushort startAddress, ushort length, out List<int> values)
    {
        values = new List<int>();
        // Asks for length words starting at startAddress. The reply must hold exactly 4 × length
        // bytes, one big-endian word each.
        byte[]? payload = Request(RequestId.ReadParameters, Address(startAddress, length));
        // A one-byte status reply can never equal 4 × length, so a refusal from the device also
        // ends here, with values left empty. A length of 0 expects an empty payload.
        if (payload == null || payload.Length != 4 * length)
            return false;
        for (int i = 0; i < payload.Length; i += 4)
            values.Add(Word(payload, i));
        return true;
    }

    public bool WriteParameters(ushort startAddress, List<int> values)
    {
        // Null and empty lists are refused without any exchange. Counts above ushort.MaxValue are
        // refused too, because the count travels as 16 bits.
        if (values == null || values.Count == 0 || values.Count > ushort.MaxValue)
            return false;
        // The payload is the 4-byte address header followed by four big-endian bytes per value, so
        // two values make 12 bytes.
        var data = new List<byte>(Address(startAddress, (ushort)values.Count));
        foreach (int value in values)
            data.AddRange(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        // The device answers a write with one status byte, not with the words written.
        return RequestOk(RequestId.WriteParameters, data.ToArray());
    }

    /// <summary>
    /// The one-byte id is widened to a 16-bit address, so id 0x06 writes address 0x0006.
    /// </summary>
    public bool WriteParameter(byte parameterId, int value) => WriteParameters(parameterId, new List<int> { value });

    /// <summary>
    /// The float goes out as its IEEE 754 bit pattern, not as a rounded integer: 1.0f is sent as
    /// 0x3F800000.
    /// </summary>
    public bool WriteParameterFloat(ushort address, float value) =>
        WriteParameters(address, new List<int> { BitConverter.SingleToInt32Bits(value) });

    public bool WriteParameter(string parameterName, string value)
    {
        // An unknown name returns false without any exchange. Exceptions thrown by EncodeToWords
        // are not caught here and reach the caller.
        if (!DbToTeltanorFwParamSpec.Map.TryGetValue(parameterName, out ParamSpec spec))
            return false;
        return WriteParameters(spec.Address, FwEncoding.EncodeToWords(value, spec.Kind));
    }

    /// <summary>
    /// Writes every parameter the firmware table knows, each as the words FwEncoding makes of its
    /// value; names without an address, and values that cannot be encoded, come back in
    /// skippedNames. True when every known parameter was written.
    /// </summary>
    public bool BurnParametersToEncoder(List<KeyValuePair<string, object>> catParams, out List<string> skippedNames)
    {
        skippedNames = new List<string>();
        bool allWritten = true;
        // A null list counts as empty, which returns true with nothing skipped.
        foreach (var (name, value) in catParams ?? new List<KeyValuePair<string, object>>())
        {
            // A name missing from the map is skipped but does not clear allWritten.
            if (!DbToTeltanorFwParamSpec.Map.TryGetValue(name, out ParamSpec spec))
            {
                skippedNames.Add(name);
                continue;
            }

            List<int> words;
            try
            {
                // Only the four exception types in the filter below mark a value as unencodable
                // and skip its name. Any other exception from FwEncoding ends the burn and reaches
                // the caller.
                words = FwEncoding.EncodeToWords(value, spec.Kind);
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
                skippedNames.Add(name);
                continue;
            }

            // A failed write clears allWritten, but the loop carries on with the remaining
            // parameters. The name of a failed write is not added to skippedNames.
            allWritten &= WriteParameters(spec.Address, words);
        }
        return allWritten;
    }

    /// <summary>
    /// Returns null, not an empty dictionary.
    /// </summary>
    public Dictionary<string, List<object>> ReadParametersBuffer() => null;
    public ExecutionResult ReadBuffer(ushort bufferId, ushort startAddress, ushort length, out byte[] bufferData)
    {
        bufferData = Array.Empty<byte>();
        return ExecutionResult.NotSupported;
    }
    /// <summary>
    /// Flash saving gets 2000 ms to answer. SaveParamsToFlash sends this same request.
    /// </summary>
    public bool SaveToFlash() => RequestOk(RequestId.SaveToFlash, Array.Empty<byte>(), 2000);
    public bool SaveParamsToFlash() => SaveToFlash();
    #endregion

    #region Position and signals
    /// <summary>
    /// Reply: the single-turn position as a 32-bit big-endian count.
    /// </summary>
    public bool GetAbsolutePosition(out float absolutePosition)
    {
        absolutePosition = 0;
        byte[]? payload = Request(RequestId.Position, Array.Empty<byte>());
        if (payload == null || payload.Length != 4)
            return false;
        // The count is stored in a float, which holds integers exactly only up to 2^24. A count of
        // 16777217 reads back as 16777216.
        absolutePosition = Word(payload, 0);
        return true;
    }

    public bool GetPositionAndCounts(out double position, out int counts, int resolution, PositionUnit positionUnit = PositionUnit.Degree)
    {
        // counts is cast back from that float. counts and position are filled even when the read
        // fails, from the zero GetAbsolutePosition sets first.
        bool read = GetAbsolutePosition(out float absolute);
        counts = (int)absolute;
        // Resolution and unit are passed through unchanged.
        position = Utilities.ConvertCountsToPosition(counts, resolution, positionUnit);
        return read;
    }

    /// <summary>
    /// Reply: sine then cosine, signed 16-bit big-endian.
    /// </summary>
    public bool GetSinCos(out int sin, out int cos)
    {
        sin = 0;
        cos = 0;
        byte[]? payload = Request(RequestId.SinCos, Array.Empty<byte>());
        if (payload == null || payload.Length != 4)
            return false;
        // The short cast sign-extends each pair, so bytes FF 38 give -200.
        sin = (short)((payload[0] << 8) | payload[1]);
        cos = (short)((payload[2] << 8) | payload[3]);
        return true;
    }

    /// <summary>
    /// Reply: tenths of a degree Celsius, signed 16-bit big-endian; NaN when unanswered.
    /// </summary>
    public double GetTemperature()
    {
        byte[]? payload = Request(RequestId.Temperature, Array.Empty<byte>());
        if (payload == null || payload.Length != 2)
            return double.NaN;
        // Bytes 00 FB give 251, which is 25.1 °C. Bytes FF 9C give -100, which is -10.0 °C.
        return (short)((payload[0] << 8) | payload[1]) / 10.0;
    }

    public bool GetElectricalAngle(out double electricalAngle)
    {
        electricalAngle = 0;
        if (!GetSinCos(out int sin, out int cos))
            return false;
        // Atan2 gives -180 to 180 degrees, and adding 360 before the remainder moves the result
        // into 0 up to 360. For example, sin -100 with cos 0 gives -90, which becomes 270.
        electricalAngle = (Math.Atan2(sin, cos) * 180.0 / Math.PI + 360.0) % 360.0;
        return true;
    }

    /// <summary>
    /// The streaming and IMU members do nothing here: an empty list, zero bytes to read, null
    /// reads, and start and stop calls with no effect.
    /// </summary>
    public List<PositionPointModel> GetPositionsPointList() => new List<PositionPointModel>();
    public int BytesToRead() => 0;
    public byte[]? ReadExistingBytes(int desiredLength) => null;
    public void StartSendingIMUData() { }
    public void StopSendingIMUData() { }
    #endregion

    #region Resets, bootloader and FPGA
    /// <summary>
    /// Each reset, and the bootloader switch, is one request with no data whose status byte decides
    /// the result. The connection and established are left as they are afterwards.
    /// </summary>
    public bool SoftwareReset() => RequestOk(RequestId.SoftwareReset, Array.Empty<byte>());
    public bool HardwareReset() => RequestOk(RequestId.HardwareReset, Array.Empty<byte>());
    public bool SwitchToBootloader() => RequestOk(RequestId.Bootloader, Array.Empty<byte>());
    public bool ResetError() => RequestOk(RequestId.ResetErrors, Array.Empty<byte>());

    /// <summary>
    /// The FPGA start and stop requests wait up to 5000 ms and map the status to Success or Error,
    /// never NotSupported.
    /// </summary>
    public ExecutionResult StartFpgaBurning() =>
        RequestOk(RequestId.FpgaStart, Array.Empty<byte>(), 5000) ? ExecutionResult.Success : ExecutionResult.Error;

    public ExecutionResult StopFpgaBurning() =>
        RequestOk(RequestId.FpgaStop, Array.Empty<byte>(), 5000) ? ExecutionResult.Success : ExecutionResult.Error;

    /// <summary>
    /// One packet of SVF text; the device answers once it has executed it.
    /// </summary>
    public bool BurnFpga(byte[] data) => RequestOk(RequestId.FpgaData, data, 5000);
    #endregion

    #region Not supported by this driver
    /// <summary>
    /// Every member from here down answers without touching the port, so each one returns the same
    /// value whether or not a connection exists.
    /// </summary>
    public bool SetFilterEnable(uint enable) => false;
    public int GetSsiResolution() => 0;
    public int GetBissResolution() => 0;
    public int GetAqbResolution() => 0;
    public void SetResolution(int protocolType, int resolution) { }
    /// <summary>
    /// A fixed value, not one read from the device.
    /// </summary>
    public ProtocolType GetProtocol() => ProtocolType.SSi;
    public bool SetProtocol(int protocolType) => false;
    public bool GetCAA_OfLastNM(out double caaOfLastNM)
    {
        caaOfLastNM = 0;
        return false;
    }
    public float GetAqbIndex() => 0;
    public bool SetAqbIndex(float index) => false;
    public int GetReverseRotation() => 0;
    public bool SetReverseRotation(int reverseRotation) => false;
    public int GetFineSineOffset() => 0;
    public int GetFineCosineOffset() => 0;
    public int GetMediumSineOffset() => 0;
    public int GetMediumCosineOffset() => 0;
    public int GetCoarseSineOffset() => 0;
    public int GetCoarseCosineOffset() => 0;
    public bool SetFineSineOffset(int offset) => false;
    public bool SetFineCosineOffset(int offset) => false;
    public bool SetCoarseSineOffset(int offset) => false;
    public bool SetCoarseCosineOffset(int offset) => false;
    public double GetSignalAmplitudeMinLimit(ChannelType channelType) => 0;
    public double GetSignalAmplitudeMaxLimit(ChannelType channelType) => 0;
    public bool SetUZP(int counts) => false;
    public int GetUZP() => 0;
    public bool IsMultiTurnEncoder() => false;
    public int GetMultiTurnSize() => 0;
    public MultiTurnModel GetMultiTurnModel() => new MultiTurnModel();
    public bool SetMultiTurn(bool enabled, int sizeBits) => false;
    public bool GetFinePotentiometerValue(out int potentiometerValue)
    {
        potentiometerValue = 0;
        return false;
    }
    public bool GetCoarsePotentiometerValue(out int potentiometerValue)
    {
        potentiometerValue = 0;
        return false;
    }
    public bool SwitchToFineMode() => false;
    public bool SwitchToMidMode() => false;
    public bool SwitchToCoarseMode() => false;
    public bool SwitchToNCP() => false;
    public bool SwitchToSSI() => false;
    public bool FinePotentiometerClickUp() => false;
    public bool FinePotentiometerClickDown() => false;
    public bool FinePotentiometerSaveToEeprom() => false;
    public bool CoarsePotentiometerClickUp() => false;
    public bool CoarsePotentiometerClickDown() => false;
    public bool CoarsePotentiometerSaveToEeprom() => false;
    public ExecutionResult SaveErrorMap() => ExecutionResult.NotSupported;
    public ExecutionResult StartAdcDump() => ExecutionResult.NotSupported;
    public PotentiometerInfoDto GetPotentiometerInfo() => new PotentiometerInfoDto(false, false, false, 0, 0, 0, 0, 1);
    public bool StepPotentiometer(ChannelType channel, bool up) => false;
    public bool SavePotentiometer(ChannelType channel, int value) => false;
    /// <summary>
    /// A calibration step comes back as a result carrying a message, not as an exception.
    /// </summary>
    public AutoCalibrationDto RunCalibrationStep(AutoCalibrationStateEnums step) => new AutoCalibrationDto(false, "Not supported by the TELTANOR driver.");
    public double? GetCalibrationIdleSeconds() => null;
    public void CancelCalibrationStep() { }
    public List<ParameterModel> GetOffsetsList() => new List<ParameterModel>();
    public List<ParameterModel> GetCaaMaaList() => new List<ParameterModel>();
    public CalibrationMeasurementRangeDto GetCalibrationMeasurementRange() => new CalibrationMeasurementRangeDto(false, false, false);
    public bool SetCalibrationMeasurementRange(bool limitedSection) => false;
    public CalibrationAmplitudeCheckDto CheckCalibrationAmplitude() => new CalibrationAmplitudeCheckDto(true, null, 0, 0);
    public bool IsMediumChannelAvailable() => false;
    public int GetFineEcr() => 0;
    public int GetMediumEcr() => 0;
    public int GetCoarseEcr() => 0;
    public float GetEncoderCAA() => 0;
    public bool SetEncoderCAA(float v) => false;
    public bool ReadFullHarmonicMap(out List<double> map)
    {
        map = new List<double>();
        return false;
    }
    public bool WriteFullHarmonicMap(List<double> map3600, out byte status)
    {
        status = 0;
        return false;
    }
    public bool ReadHarmonicMap(ushort startAddress, ushort length, out List<double> values)
    {
        values = new List<double>();
        return false;
    }
    public bool WriteHarmonicMap(ushort startAddress, List<double> values, out byte status)
    {
        status = 0;
        return false;
    }
    public bool GetBuiltInTest() => false;
    public bool SetBuiltInTest(bool newBitStatus) => false;
    public int GetWorkingFrequency() => 0;
    public bool SetWorkingFrequency(int frequencyHz) => false;
    public uint GetExcitationFrequency1() => 0;
    public bool ResetCalculationError() => false;
    /// <summary>
    /// Both error readouts return null, so callers have to check for null before reading a bitmap
    /// or flags.
    /// </summary>
    public byte? GetErrorBitmap() => null;
    public ErrorFlagsDto GetErrorFlags(bool resetOccurredLastTime = true) => null;
    #endregion
}
