/*
 * The INCP members the emulated encoder lacked, in its own manner: setters accept and discard,
 * reads report success with the fixed values of the emulation.
 */
using System.Collections.Generic;

namespace BusinessLogicLayer.Encoders;

public partial class Emulation_Quadro_NCP
{
    /// <summary>
    /// The integer read's success flag passes through unchanged and its count is widened to float,
    /// so a count of 1234 becomes 1234.0.
    /// </summary>
    public bool GetAbsolutePosition(out float absolutePosition)
    {
        bool read = GetAbsolutePosition(out int counts);
        absolutePosition = counts;
        return read;
    }

    public bool ResetError() => true;
    public bool ResetCalculationError() => true;
    public bool SetFilterEnable(uint enable) => true;

    public bool SetFineSineOffset(int offset) => true;
    public bool SetFineCosineOffset(int offset) => true;
    public bool SetCoarseSineOffset(int offset) => true;
    public bool SetCoarseCosineOffset(int offset) => true;

    /// <summary>
    /// The emulated CAA is always 0 and, unlike the other reads, carries no success flag.
    /// </summary>
    public float GetEncoderCAA() => 0;
    public bool SetEncoderCAA(float v) => true;
    public bool WriteParameterFloat(ushort address, float value) => true;

    /// <summary>
    /// Callers that check only the returned flag get true with a map of zero entries.
    /// </summary>
    public bool ReadFullHarmonicMap(out List<double> map)
    {
        map = new List<double>();
        return true;
    }

    public bool WriteFullHarmonicMap(List<double> map3600, out byte status)
    {
        status = 0;
        return true;
    }

    /// <summary>
    /// The start address and length are ignored: asking for 10 values still yields an empty list.
    /// </summary>
    public bool ReadHarmonicMap(ushort startAddress, ushort length, out List<double> values)
    {
        values = new List<double>();
        return true;
    }

    public bool WriteHarmonicMap(ushort startAddress, List<double> values, out byte status)
    {
        status = 0;
        return true;
    }

    /// <summary>
    /// No name is reported skipped, whereas Quadro_NCP lists every name as skipped and returns
    /// false.
    /// </summary>
    public bool BurnParametersToEncoder(List<KeyValuePair<string, object>> catParams, out List<string> skippedNames)
    {
        skippedNames = new List<string>();
        return true;
    }
}
