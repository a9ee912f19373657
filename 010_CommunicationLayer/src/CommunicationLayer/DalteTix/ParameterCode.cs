/*
 * The NanoMIC parameter and mode codes under the names the business layer (NanoMicBll) writes
 * them with. Each value is the NanoMic_Parameters / NanoMic_nano_mic_modes code it stands for,
 * so the same byte reaches the wire.
 */
namespace CommunicationLayer.DalteTix
{
    public enum ParameterCode
    {
        /// <summary>
        /// Sampling mode of the box (0 = NCP, 3 = SSI time trigger, 4 = A/B counter time trigger).
        /// </summary>
        EnableHmis = NanoMic_Parameters.nano_mic_mode,
        EnableExtPower = NanoMic_Parameters.uut_power_internal_external,
        /// <summary>
        /// Counter wrap of the A/B counter mode, in counts per revolution.
        /// </summary>
        CntrMode = NanoMic_Parameters.UUT_AqB_resolution,
        SsiClockFrequency = NanoMic_Parameters.ssi_clock_frequency,
        SsiTimeInterval = NanoMic_Parameters.SSITimeInterval,
        SsiNumBits = NanoMic_Parameters.ssi_num_of_bits,
    }

    public enum NanoMic_encoder_cpi_hmi_modes
    {
        MODE_NCP = NanoMic_nano_mic_modes.NCP,
        MODE_SSI = NanoMic_nano_mic_modes.time_trigger_Ssi,
        MODE_AQB = NanoMic_nano_mic_modes.time_trigger_AqB,
    }
}
