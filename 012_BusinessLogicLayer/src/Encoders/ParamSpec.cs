/*
 * Declares the fixed table that tells, for each database parameter name, which firmware address it
 * belongs to and which FwValueKind FwEncoding.EncodeToWords uses to turn its value into words. The
 * table is built once, when the class is first used, and is only read afterwards.
 */
using System.Collections.Generic;
using System;

namespace BusinessLogicLayer.Encoders { 
    /// <summary>
    /// Address is a ushort, so addresses range from 0 to 65535. Record equality compares Address
    /// and Kind, so two specs with the same slot and kind are equal.
    /// </summary>
    public sealed record ParamSpec(ushort Address, FwValueKind Kind);

    /// <summary>
    /// Lookups are ordinal and case-sensitive, so keys must match exactly, including the mixed-case
    /// "EncoderType" and "Protocol" beside the upper-case names; "encodertype" would miss. A
    /// duplicate key in the initializer would make Dictionary.Add throw during static
    /// initialization, which surfaces as TypeInitializationException on first use. An F64 value
    /// encodes to two words and Cat6 to six, and the table skips the address after NOTCH_FILTER_A,
    /// going from 13 to 15.
    /// </summary>
    public static class DbToTeltanorFwParamSpec
    {
        /// <summary>
        /// Maps a DB field -> its firmware address + value kind.
        /// Keys are the exact column/ParameterName strings as in the docs.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, ParamSpec> Map =
            new Dictionary<string, ParamSpec>(StringComparer.Ordinal)
            {
                // -------- Motion & Filters --------
                { "EXCITATION_FREQ",    new ParamSpec(0,   FwValueKind.U32) },
                { "NOTCH_FILTER_ENABLE",new ParamSpec(10,  FwValueKind.U32) },
                { "NOTCH_FILTER_WIDTH", new ParamSpec(11,  FwValueKind.F32) },
                { "NOTCH_FILTER_GAIN",  new ParamSpec(12,  FwValueKind.F32) },
                { "NOTCH_FILTER_A",     new ParamSpec(13,  FwValueKind.F64) },  // two addr slots
                { "NOTCH_FILTER_B",     new ParamSpec(15,  FwValueKind.F64) },

                { "LATENCY_ENABLE",     new ParamSpec(50,  FwValueKind.U32) },
                { "LATENCY_SSI",        new ParamSpec(51,  FwValueKind.U32) },
                { "LATENCY_AQB",        new ParamSpec(52,  FwValueKind.U32) },
                { "LATENCY_CONSTANT_DELAY",new ParamSpec(53,FwValueKind.U32) },

                { "ADC_IGNORE_UP_TO",   new ParamSpec(80,  FwValueKind.U32) },
                { "ADC_TAKE_UP_TO",     new ParamSpec(81,  FwValueKind.U32) },

                { "POSITION_LPF_1_ENABLE",   new ParamSpec(100, FwValueKind.U32) },
                { "POSITION_LPF_1_TYPE",     new ParamSpec(101, FwValueKind.U32) },
                { "POSITION_LPF_1_DESIGN",   new ParamSpec(102, FwValueKind.U32) },
                { "POSITION_LPF_1_PASS_1",   new ParamSpec(103, FwValueKind.F32) },
                { "POSITION_LPF_1_STOP_1",   new ParamSpec(104, FwValueKind.F32) },
                { "POSITION_LPF_1_PASS_2",   new ParamSpec(105, FwValueKind.F32) },
                { "POSITION_LPF_1_STOP_2",   new ParamSpec(106, FwValueKind.F32) },
                { "POSITION_LPF_1_PASS_RIPPLE",new ParamSpec(107,FwValueKind.F32) },
                { "POSITION_LPF_1_STOP_RIPPLE",new ParamSpec(108,FwValueKind.F32) },

                { "POSITION_LPF_2_ENABLE",   new ParamSpec(109, FwValueKind.U32) },
                { "POSITION_LPF_2_TYPE",     new ParamSpec(110, FwValueKind.U32) },
                { "POSITION_LPF_2_DESIGN",   new ParamSpec(111, FwValueKind.U32) },
                { "POSITION_LPF_2_PASS_1",   new ParamSpec(112, FwValueKind.F32) },
                { "POSITION_LPF_2_STOP_1",   new ParamSpec(113, FwValueKind.F32) },
                { "POSITION_LPF_2_PASS_2",   new ParamSpec(114, FwValueKind.F32) },
                { "POSITION_LPF_2_STOP_2",   new ParamSpec(115, FwValueKind.F32) },
                { "POSITION_LPF_2_PASS_RIPPLE",new ParamSpec(116,FwValueKind.F32) },
                { "POSITION_LPF_2_STOP_RIPPLE",new ParamSpec(117,FwValueKind.F32) },
                { "POSITION_LPF_LENGTH",     new ParamSpec(118, FwValueKind.U32) },

                { "VELOCITY_LPF_ENABLE",     new ParamSpec(300, FwValueKind.U32) },
                { "VELOCITY_LPF_TYPE",       new ParamSpec(301, FwValueKind.U32) },
                { "VELOCITY_LPF_DESIGN",     new ParamSpec(302, FwValueKind.U32) },
                { "VELOCITY_LPF_PASS_1",     new ParamSpec(303, FwValueKind.F32) },
                { "VELOCITY_LPF_STOP_1",     new ParamSpec(304, FwValueKind.F32) },
                { "VELOCITY_LPF_PASS_2",     new ParamSpec(305, FwValueKind.F32) },
                { "VELOCITY_LPF_STOP_2",     new ParamSpec(306, FwValueKind.F32) },
                { "VELOCITY_LPF_PASS_RIPPLE",new ParamSpec(307, FwValueKind.F32) },
                { "VELOCITY_LPF_STOP_RIPPLE",new ParamSpec(308, FwValueKind.F32) },
                { "VELOCITY_LPF_LENGTH",     new ParamSpec(309, FwValueKind.U32) },

                { "NM_EXCITATION_NUMBER",    new ParamSpec(500, FwValueKind.U32) },
                { "NM_EXCITATION_IGNORE_NUMBER", new ParamSpec(501, FwValueKind.U32) },
                { "NM_ITERATION_NUMBER",     new ParamSpec(502, FwValueKind.U32) },

                // -------- Encoder config --------
                { "ENCODER_SSI_RESOLUTION",      new ParamSpec(511, FwValueKind.U32) },
                { "ENCODER_AQB_RESOLUTION",      new ParamSpec(512, FwValueKind.U32) },
                { "ENCODER_AQB_INDEX",           new ParamSpec(514, FwValueKind.F32) },
                { "ENCODER_AQB_MAX_FREQ",        new ParamSpec(515, FwValueKind.AqbMaxFreq) },
                { "EncoderType",       new ParamSpec(518, FwValueKind.Cat6) },

                // -------- Fine/Coarse calibration --------
                { "FINE_SINE_OFFSET",       new ParamSpec(550, FwValueKind.I32) },
                { "FINE_COSINE_OFFSET",     new ParamSpec(551, FwValueKind.I32) },
                { "FINE_ECR",               new ParamSpec(552, FwValueKind.U32) },
                { "FINE_HARMONIC_LENGTH",   new ParamSpec(553, FwValueKind.U32) },

                { "COARSE_SINE_OFFSET",     new ParamSpec(700, FwValueKind.I32) },
                { "COARSE_COSINE_OFFSET",   new ParamSpec(701, FwValueKind.I32) },
                { "COARSE_ECR",             new ParamSpec(702, FwValueKind.U32) },
                { "COARSE_HARMONIC_LENGTH", new ParamSpec(703, FwValueKind.U32) },

                // -------- Protocol mapping --------
                {"Protocol", new ParamSpec(516, FwValueKind.ProtocolEnum) },
            };
    }

}
