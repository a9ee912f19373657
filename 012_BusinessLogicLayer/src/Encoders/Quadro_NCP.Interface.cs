/*
 * The INCP members that Quadro_NCP carries under other names, joined here: offsets and CAA are
 * plain parameter writes, ResetError is ResetErrorFlags, the float position wraps the integer
 * one. Harmonic maps, filters, calculation errors and database burns are TELTANOR features that
 * this encoder has no command for; they return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusinessLogicLayer.Encoders
{
    public partial class Quadro_NCP
    {
        public bool GetAbsolutePosition(out float absolutePosition)
        {
            bool read = GetAbsolutePosition(out int counts);
            absolutePosition = counts;
            return read;
        }

        public bool ResetError() => ResetErrorFlags();

        // The same parameters the offset getters read.
        public bool SetFineSineOffset(int offset) => WriteParameter((byte)QuadroNcpCommand.ParameterId.PositionSineOffset, offset);
        public bool SetFineCosineOffset(int offset) => WriteParameter((byte)QuadroNcpCommand.ParameterId.PositionCosineOffset, offset);
        public bool SetCoarseSineOffset(int offset) => WriteParameter((byte)QuadroNcpCommand.ParameterId.MCaaSineOffset, offset);
        public bool SetCoarseCosineOffset(int offset) => WriteParameter((byte)QuadroNcpCommand.ParameterId.MCaaCosineOffset, offset);

        /// <summary>
        /// CAA is parameter 0x06 (the one GetCaaMaaList reports), in counts of a 32768 circle.
        /// </summary>
        public float GetEncoderCAA() => ReadParameter((byte)QuadroNcpCommand.ParameterId.MidEcr) ?? 0;

        public bool SetEncoderCAA(float v) => WriteParameter((byte)QuadroNcpCommand.ParameterId.MidEcr, (int)Math.Round(v));

        /// <summary>
        /// Parameter ids are one byte here; the float goes as its 32-bit pattern.
        /// </summary>
        public bool WriteParameterFloat(ushort address, float value)
        {
            if (address > byte.MaxValue)
                return false;
            return WriteParameter((byte)address, BitConverter.SingleToInt32Bits(value));
        }

        /// <summary>
        /// No readout of the last NM result in this encoder; RunNmAlgorithm gives its index.
        /// </summary>
        public bool GetCAA_OfLastNM(out double caaOfLastNM)
        {
            caaOfLastNM = 0;
            return false;
        }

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

        public bool SetFilterEnable(uint enable) => false;

        public bool ResetCalculationError() => false;

        /// <summary>
        /// The database parameter burn is a TELTANOR job: every name comes back skipped.
        /// </summary>
        public bool BurnParametersToEncoder(List<KeyValuePair<string, object>> catParams, out List<string> skippedNames)
        {
            skippedNames = catParams?.Select(p => p.Key).ToList() ?? new List<string>();
            return false;
        }
    }
}
