/*
 * Answers every INCP call with fixed values or small in-memory state, standing in for a real
 * encoder so screens run without hardware. Most setters return true and discard their input.
 * Potentiometer save, measurement range, multi-turn and working frequency instead store into
 * fields that the matching getters read back. Position and sine/cosine readings advance on each
 * call so live views move. The offset and CAA/MAA lists alternate between before- and
 * after-calibration data from EmulationGeneratedData on successive calls.
 */
using Communication;
using System;
using System.IO.Ports;
using Shared.Code;
using Shared.Enums;
using Shared.Models;
using System.Collections.Generic;
using Shared.Dtos;

namespace BusinessLogicLayer.Encoders;

public partial class Emulation_Quadro_NCP : INCP
{    

    /// <summary>
    /// Returns kConst, which GetSinCos divides by when scaling the emulated
    /// amplitude.
    /// </summary>
    public double GetK() 
    {
        return kConst;
    }

    /// <summary>
    /// Returned unchanged by all three resolution getters; SetResolution does not alter it.
    /// </summary>
    const int encoderResolution = 19;
    const double kConst = 7.1806618e-005;
    #region Signal emulation
    const double SIGNAL_AMPLITUDE_MV = 300.0;
    const double SIGNAL_ANGLE_STEP_RAD = 0.1;
    /// <summary>
    /// Per-instance phase advanced by GetSinCos; starting at 0 makes the first reading sin 0 and
    /// cos at full amplitude.
    /// </summary>
    double signalAngleRad = 0;
    #endregion

    public double GetPosition()
    {
        return 134.300;
    }

    /// <summary>
    /// Static, so every emulator instance shares this counter and sees one common sequence of
    /// counts.
    /// </summary>
    private static int lastCount = 0;

    public bool GetPositionAndCounts(out double position, out int counts, int resolution, PositionUnit positionUnit = PositionUnit.Degree)
    {
        // Converts the count before it is advanced, so each call reports the previous step: the
        // first call 0, the next 1172, then 2344.
        position = Utilities.ConvertCountsToPosition(lastCount, resolution, positionUnit);
        counts = lastCount;
        lastCount += 1172;
        // Once the counts reach a full turn (360 degrees in any unit) both outputs become 0 and
        // the counter restarts, so the following call reports 0 again before stepping on to 1172.
        if (counts >= 1 << resolution)
        {
            position = 0;
            counts = 0;
            lastCount = 0;
        }
        return true;
    }

    #region Ethernet Emulation
    public bool IsCommunicationEstablished()
    {
        return true;
    }
    public bool IsCommunicationAlive()
    {
        return true;
    }
    public string GetFwVersionAsStr()
    {
        return "4.5.0";
    }
    public string GetCatlogNumber()
    {
        return "VLP-140-SH-S0-EVL";
    }
    public bool SetCatalogNumber(string catlogNumberStr)
    {
        return true;
    }
    public string GetSerialNumber()
    {
        return "225100064";
    }
    public bool SetSerialNumber(string serialNumberStr)
    {
        return true;
    }
    public ProtocolType GetProtocol()
    {
        return ProtocolType.SSi;
    }
    public bool SetProtocol(int protocolType)
    {
        return true;
    }
    public int GetSsiResolution()
    {
        return encoderResolution;
    }
    public int GetBissResolution()
    {
        return encoderResolution;
    }
    public int GetAqbResolution()
    {
        return encoderResolution;
    }
    public void SetResolution(int protocolType, int resolution)
    {
    }
    public void StartSendingIMUData()
    {
    }
    public void StopSendingIMUData()
    {
    }
    public float GetAqbIndex()
    {
        return 1;
    }
    public bool SetAqbIndex(float index)
    {
        return true;
    }
    public bool GetSinCos(out int sin, out int cos)
    {
        // 300 divided by 1000 gives 0.3, and dividing by kConst gives about 4178, so sin and cos
        // swing between roughly -4178 and 4178.
        double amplitude = SIGNAL_AMPLITUDE_MV / 1000.0 / kConst;

        sin = (int)Math.Round(amplitude * Math.Sin(signalAngleRad));
        cos = (int)Math.Round(amplitude * Math.Cos(signalAngleRad));
        // Steps 0.1 rad per call and wraps at 2π, so one full circle takes about 63 calls and the
        // angle never grows without bound.
        signalAngleRad = (signalAngleRad + SIGNAL_ANGLE_STEP_RAD) % (Math.PI * 2.0);
        return true;
    }
    public List<Shared.Models.PositionPointModel> GetPositionsPointList()
    {
        return EmulationGeneratedData.GetPositionsPointList();
    }
    public bool Connect(string portName)
    {
        return true;
    }
    public string Disconnect()
    {
        return "111";
    }
    public string GetPortName()
    {
        return "COM100";
    }
    public string GetNCPName()
    {
        return "Emulation_Quadro";
    }
    public string GetFPGAVersion()
    {
        return "14.02";
    }
    public bool SaveToFlash()
    {
        return true;
    }
    public Dictionary<string, List<object>> ReadParametersBuffer()
    {
        // Returns null, not an empty dictionary, so callers must handle null; GetErrorBitmap,
        // GetErrorFlags and ReadExistingBytes below do the same.
        return null;
    }
    public uint GetExcitationFrequency1()
    {
        return 0;
    }
    public bool WriteParameter(string parameterName, string value)
    {
        return true;
    }

    public byte? GetErrorBitmap()
    {
        return null;
    }

    public ErrorFlagsDto? GetErrorFlags(bool resetOccurredLastTime = true)
    {
        return null;
    }

    public bool ReadParameters(ushort startAddress, ushort length, out List<int> values)
    {
        // An empty list with a true result means a read reports success while carrying no values.
        values = new List<int>();
        return true;
    }
    public bool WriteParameter(byte parameterId, int value)
    {
        return true;
    }
    public bool WriteParameters(ushort startAddress, List<int> values)
    {
        return true;
    }
    public ExecutionResult ReadBuffer(ushort bufferId, ushort startAddress, ushort length, out byte[] bufferData)
    {
        // The empty array pairs with SUCCESS, so a buffer read yields no bytes.
        bufferData = Array.Empty<byte>();
        return ExecutionResult.Success;
    }

    public bool GetAbsolutePosition(out int absolutePosition)
    {
        absolutePosition = 71116;
        return true;
    }
    #endregion


    public Emulation_Quadro_NCP()
    {
    }

    #region Parameters
    public double GetTemperature()
    {
        return 32.100;
    }
    public bool GetFinePotentiometerValue(out int potentiometerValue)
    {
        potentiometerValue = 0;
        return true;
    }
    public bool GetCoarsePotentiometerValue(out int potentiometerValue)
    {
        potentiometerValue = 0;
        return true;
    }
    public bool GetElectricalAngle(out double electricalAngle)
    {
        electricalAngle = 0;
        return true;
    }
    public bool GetFirmwareVersion(out int fwVersion, out int fwRevision)
    {
        fwVersion = 4;
        fwRevision = 21;
        return true;
    }
    public ExecutionResult StartFpgaBurning()
    {
        return ExecutionResult.Success;
    }
    public ExecutionResult StopFpgaBurning()
    {
        return ExecutionResult.Success;
    }
    public int GetReverseRotation()
    {
        return 0; // No reverse rotation
    }
    public bool SetReverseRotation(int reverseRotation)
    {
        return true;
    }
    public bool SwitchToFineMode()
    {
        return true;
    }
    public bool SwitchToMidMode()
    {
        return true;
    }
    public bool SwitchToCoarseMode()
    {
        return true;
    }
    public bool SoftwareReset()
    {
        return true;
    }
    public bool HardwareReset()
    {
        return true;
    }
    public bool SwitchToBootloader()
    {
        return true;
    }
    public bool SwitchToNCP()
    {
        return true;
    }
    public bool SwitchToSSI()
    {
        return true;
    }
    public bool SaveParamsToFlash()
    {
        return true;
    }
    public bool FinePotentiometerClickUp()
    {
        return true;
    }
    public bool FinePotentiometerClickDown()
    {
        return true;
    }
    public bool FinePotentiometerSaveToEeprom()
    {
        return true;
    }
    public bool CoarsePotentiometerClickUp()
    {
        return true;
    }
    public bool CoarsePotentiometerClickDown()
    {
        return true;
    }
    public bool CoarsePotentiometerSaveToEeprom()
    {
        return true;
    }
    /// <summary>
    /// Index 0 holds fine, 1 medium and 2 coarse (the channel value minus one, as SavePotentiometer
    /// stores them); all start at 32.
    /// </summary>
    private readonly int[] emulatedPotentiometerValues = new int[] { 32, 32, 32 };

    public PotentiometerInfoDto GetPotentiometerInfo()
    {
        return new PotentiometerInfoDto(
            Supported: true,
            Hidden: false,
            Inverted: false,
            Fine: emulatedPotentiometerValues[0],
            Medium: emulatedPotentiometerValues[1],
            Coarse: emulatedPotentiometerValues[2],
            Maximum: 64,
            Step: 1
        );
    }

    public bool StepPotentiometer(ChannelType channel, bool up)
    {
        // Accepts any channel except NONE but never changes the stored values; only
        // SavePotentiometer does.
        return channel != ChannelType.None;
    }

    public bool SavePotentiometer(ChannelType channel, int value)
    {
        if (channel == ChannelType.None) return false;
        // The channel's numeric value minus one is the index, so only channel values 1 to 3 land
        // inside the three-element array.
        emulatedPotentiometerValues[(int)channel - 1] = value;
        return true;
    }
    public bool GetCAA_OfLastNM(out double caaOfLastNM)
    {
        caaOfLastNM = 0;
        return true;
    }
    public ExecutionResult SaveErrorMap()
    {
        return ExecutionResult.Success;
    }
    public ExecutionResult StartAdcDump()
    {
        return ExecutionResult.Success;
    }
    public int BytesToRead()
    {
        return 0;
    }
    public byte[] ReadExistingBytes(int desiredLength)
    {
        return null;
    }
    #endregion

    #region Calibration menu section
    public AutoCalibrationDto RunCalibrationStep(AutoCalibrationStateEnums step)
    {
        // 3000 points per cycle applies to every step except the three run steps below, which
        // request only 5.
        int pointsPerCycle = 3000;
        switch (step)
        {
            case AutoCalibrationStateEnums.RunManualCalibration:
            case AutoCalibrationStateEnums.RunAutoCalibration:
            case AutoCalibrationStateEnums.RunAutoCalibrationFinal:
                pointsPerCycle = 5;
                break;
        }

        return EmulationGeneratedData.GetAutoCalibrationDto(success: true, message: "", pointsPerCycle: pointsPerCycle);
    }
    public double? GetCalibrationIdleSeconds() => null;
    public void CancelCalibrationStep()
    {
        // Emulation: no-op.
    }
    public List<ParameterModel> GetOffsetsList()
    {
        // The flag starts true, so the first call returns before-calibration offsets, the second
        // after-calibration ones, and calls keep alternating per instance.
        if(readBeforeOffsetsSet)
        {
            readBeforeOffsetsSet = false;
            return Shared.Code.EmulationGeneratedData.ReadOffsetsBeforeCalibration();
        }
        else
        {
            readBeforeOffsetsSet = true;
            return Shared.Code.EmulationGeneratedData.ReadOffsetsAfterCalibration();
        }
    }

    public CalibrationMeasurementRangeDto GetCalibrationMeasurementRange()
    {
        // LimitedSection echoes the last value given to SetCalibrationMeasurementRange, false
        // until one is set.
        return new CalibrationMeasurementRangeDto(
            Supported: true,
            LimitedSection: emulatedLimitedSection,
            LimitedSectionByDefault: false);
    }

    public bool SetCalibrationMeasurementRange(bool limitedSection)
    {
        emulatedLimitedSection = limitedSection;
        return true;
    }

    private bool emulatedLimitedSection = false;

    public CalibrationAmplitudeCheckDto CheckCalibrationAmplitude()
    {
        return new CalibrationAmplitudeCheckDto(
            Allowed: true,
            AmplitudeMv: null,
            MinMv: 0,
            MaxMv: 0);
    }
    public List<ParameterModel> GetCaaMaaList()
    {
        // Same alternation as GetOffsetsList but with its own flag, so the two lists toggle
        // independently of each other.
        if(readBeforeCaaMaaSet)
        {
            readBeforeCaaMaaSet = false;
            return Shared.Code.EmulationGeneratedData.ReadCaaMaaBeforeCalibration();
        }
        else
        {
            readBeforeCaaMaaSet = true;
            return Shared.Code.EmulationGeneratedData.ReadCaaMaaAfterCalibration();
        }
    }
    private bool readBeforeOffsetsSet = true;
    private bool readBeforeCaaMaaSet = true;
    #endregion

    #region Parameters
    public int GetFineSineOffset()
    {
        return 0; // Emulation: no offset adjustment
    }

    public int GetFineCosineOffset()
    {
        return 0; // Emulation: no offset adjustment
    }

    public int GetMediumSineOffset()
    {
        return 0; // Emulation: no offset adjustment
    }

    public int GetMediumCosineOffset()
    {
        return 0; // Emulation: no offset adjustment
    }

    public int GetCoarseSineOffset()
    {
        return 0; // Emulation: no offset adjustment
    }

    public int GetCoarseCosineOffset()
    {
        return 0; // Emulation: no offset adjustment
    }

    public bool IsMediumChannelAvailable()
    {
        return true;
    }

    public int GetFineEcr()
    {
        return 64; // Default value for emulation
    }

    public int GetMediumEcr()
    {
        return 16; // Default value for emulation
    }

    public int GetCoarseEcr()
    {
        return 3; // Default value for emulation
    }

    public double GetSignalAmplitudeMinLimit(ChannelType channelType)
    {
        return 200;
    }

    public double GetSignalAmplitudeMaxLimit(ChannelType channelType)
    {
        return 400;
    }

    public bool SetUZP(int counts)
    {
        return true;
    }

    public int GetUZP()
    {
        return 0; // Emulation: no UZP offset
    }

    public bool IsMultiTurnEncoder()
    {
        return false;
    }
    public int GetMultiTurnSize()
    {
        return emulatedMultiTurnSize;
    }

    /// <summary>
    /// Exists and Bit00 both mirror the enabled flag, while IsMultiTurnEncoder is unaffected and
    /// still returns false.
    /// </summary>
    public MultiTurnModel GetMultiTurnModel()
    {
        return new MultiTurnModel
        {
            Supported = true,
            Exists = emulatedMultiTurnEnabled,
            Bit00 = emulatedMultiTurnEnabled,
            Size = emulatedMultiTurnSize
        };
    }

    public bool SetMultiTurn(bool enabled, int sizeBits)
    {
        // Sizes outside 0 to 31 are rejected before any field changes, so a failed call keeps the
        // old flag and size; accepted sizes always fit the byte field.
        if (sizeBits < 0 || sizeBits > 31) return false;
        emulatedMultiTurnEnabled = enabled;
        emulatedMultiTurnSize = (byte)sizeBits;
        return true;
    }

    private byte emulatedMultiTurnSize = 4;
    private bool emulatedMultiTurnEnabled = false;
    #endregion

    public bool GetBuiltInTest()
    {
        return true;
    }
    public bool SetBuiltInTest(bool newBitStatus)
    {
        return true;
    }

    private int workingFrequencyHz = 35;
    public int GetWorkingFrequency() { return workingFrequencyHz; }
    /// <summary>
    /// Stores any integer without a range check; reads 35 until first set.
    /// </summary>
    public bool SetWorkingFrequency(int frequencyHz) { workingFrequencyHz = frequencyHz; return true; }
}
