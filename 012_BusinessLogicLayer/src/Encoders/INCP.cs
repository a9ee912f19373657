/*
 * Declares the operations a desktop tool uses on a device reached through a named port. These
 * cover connecting and checking the link, and reading or setting catalog and serial numbers,
 * protocol, resolution and rotation direction. They also cover reading position, sine/cosine and
 * temperature, adjusting channel offsets and potentiometers, and running calibration steps. The
 * rest read or write parameter blocks, harmonic maps and error flags. Most members report success
 * as a bool and return data through out parameters, while some return ExecutionResult or DTOs.
 * SaveToFlash, SaveParamsToFlash and the potentiometer SaveToEeprom members sit apart from the
 * plain setters.
 */
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;

namespace BusinessLogicLayer.Encoders;

public interface INCP
{
    double GetK();
    bool Connect(string portName);
    string Disconnect();
    string GetPortName();
    string GetNCPName();
    bool IsCommunicationEstablished();
    bool IsCommunicationAlive();
    string GetCatlogNumber();
    bool SetCatalogNumber(string catlogNumberStr);
    string GetSerialNumber();
    bool SetSerialNumber(string serialNumberStr);
    bool SetFilterEnable(uint enable);
    int GetSsiResolution();
    int GetBissResolution();
    int GetAqbResolution();
    void SetResolution(int protocolType, int resolution);
    ProtocolType GetProtocol();
    bool SetProtocol(int protocolType);
    void StartSendingIMUData();
    void StopSendingIMUData();
    string GetFwVersionAsStr();
    bool GetCAA_OfLastNM(out double caaOfLastNM);
    string GetFPGAVersion();
    float GetAqbIndex();
    bool SetAqbIndex(float index);
    int GetReverseRotation();
    bool SetReverseRotation(int reverseRotation);
    bool SaveToFlash();
    /// <summary>
    /// The caller passes the resolution, and positionUnit defaults to PositionUnit.Degree when
    /// omitted.
    /// </summary>
    bool GetPositionAndCounts(out double position, out int counts, int resolution, PositionUnit positionUnit = PositionUnit.Degree);
    bool GetSinCos(out int sin, out int cos);
    double GetTemperature();
    int GetFineSineOffset();
    int GetFineCosineOffset();
    int GetMediumSineOffset();
    int GetMediumCosineOffset();
    int GetCoarseSineOffset();
    int GetCoarseCosineOffset();
    bool SetFineSineOffset(int offset);
    bool SetFineCosineOffset(int offset);
    bool SetCoarseSineOffset(int offset);
    bool SetCoarseCosineOffset(int offset);
    int BytesToRead();
    byte[]? ReadExistingBytes(int desiredLength);
    double GetSignalAmplitudeMinLimit(ChannelType channelType);
    double GetSignalAmplitudeMaxLimit(ChannelType channelType);
    bool SetUZP(int counts);
    int GetUZP();
    bool IsMultiTurnEncoder();
    int GetMultiTurnSize();
    MultiTurnModel GetMultiTurnModel();
    bool SetMultiTurn(bool enabled, int sizeBits);
    List<PositionPointModel> GetPositionsPointList();
    /// <summary>
    /// Parameters are read and written by address range as int lists, or singly through
    /// WriteParameter, either by byte ID or by name with a string value.
    /// </summary>
    bool ReadParameters(ushort startAddress, ushort length, out List<int> values);
    bool WriteParameter(byte parameterId, int value);
    bool WriteParameters(ushort startAddress, List<int> values);
    /// <summary>
    /// catParams has the same type as the list DataAccess.GetAllParamsForCAT returns, so merged
    /// display-name and value pairs can be passed straight in; skippedNames comes back as an out
    /// list of names.
    /// </summary>
    bool BurnParametersToEncoder(List<KeyValuePair<string, object>> catParams, out List<string> skippedNames);
    ExecutionResult ReadBuffer(ushort bufferId, ushort startAddress, ushort length, out byte[] bufferData);
    bool GetAbsolutePosition(out float absolutePosition);
    bool GetFinePotentiometerValue(out int potentiometerValue);
    bool GetCoarsePotentiometerValue(out int potentiometerValue);
    bool GetElectricalAngle(out double electricalAngle);
    bool GetFirmwareVersion(out int fwVersion, out int fwRevision);
    ExecutionResult StartFpgaBurning();
    ExecutionResult StopFpgaBurning();
    bool SwitchToFineMode();
    bool SwitchToMidMode();
    bool SwitchToCoarseMode();
    bool SoftwareReset();
    bool HardwareReset();
    bool SwitchToBootloader();
    bool SwitchToNCP();
    bool SwitchToSSI();
    bool SaveParamsToFlash();
    bool FinePotentiometerClickUp();
    bool FinePotentiometerClickDown();
    bool FinePotentiometerSaveToEeprom();
    bool CoarsePotentiometerClickUp();
    bool CoarsePotentiometerClickDown();
    bool CoarsePotentiometerSaveToEeprom();
    ExecutionResult SaveErrorMap();
    ExecutionResult StartAdcDump();
    PotentiometerInfoDto GetPotentiometerInfo();
    bool StepPotentiometer(ChannelType channel, bool up);
    bool SavePotentiometer(ChannelType channel, int value);
    /// <summary>
    /// Calibration is driven one AutoCalibrationStateEnums step per call, each returning an
    /// AutoCalibrationDto; GetCalibrationIdleSeconds can return null, so callers must handle that
    /// case.
    /// </summary>
    AutoCalibrationDto RunCalibrationStep(AutoCalibrationStateEnums step);
    double? GetCalibrationIdleSeconds();
    void CancelCalibrationStep();
    List<ParameterModel> GetOffsetsList();
    List<ParameterModel> GetCaaMaaList();
    CalibrationMeasurementRangeDto GetCalibrationMeasurementRange();
    bool SetCalibrationMeasurementRange(bool limitedSection);
    CalibrationAmplitudeCheckDto CheckCalibrationAmplitude();
    bool IsMediumChannelAvailable();
    int GetFineEcr();
    int GetMediumEcr();
    int GetCoarseEcr();
    float GetEncoderCAA();
    bool SetEncoderCAA(float v);
    bool WriteParameterFloat(ushort address, float value);
    /// <summary>
    /// Harmonic maps are lists of doubles, read and written whole or by address range; both write
    /// members also return a status byte through an out parameter.
    /// </summary>
    bool ReadFullHarmonicMap(out List<double> map);
    bool WriteFullHarmonicMap(List<double> map3600, out byte status);
    bool ReadHarmonicMap(ushort startAddress, ushort length, out List<double> values);
    bool WriteHarmonicMap(ushort startAddress, List<double> values, out byte status);
    bool GetBuiltInTest();
    bool SetBuiltInTest(bool newBitStatus);
    int GetWorkingFrequency();
    bool SetWorkingFrequency(int frequencyHz);
    uint GetExcitationFrequency1();
    Dictionary<string, List<object>> ReadParametersBuffer();
    bool WriteParameter(string parameterName, string value);
    bool ResetCalculationError();
    bool ResetError();
    byte? GetErrorBitmap();
    /// <summary>
    /// resetOccurredLastTime defaults to true when omitted; GetErrorBitmap above returns a nullable
    /// byte, so callers must handle null.
    /// </summary>
    ErrorFlagsDto GetErrorFlags(bool resetOccurredLastTime = true);
}
