/*
 * Number codes for NanoMIC settings and measurements, and for its operating modes. Each member has
 * an explicit value, so casting to or from an integer gives a stable code that does not depend on
 * member order.
 */
namespace CommunicationLayer.DalteTix
{

    /// <summary>
    /// This enum is used to specify the parameters that can be configured on the NanoMIC.
    /// </summary>
    public enum NanoMic_Parameters
    {
        /// <summary>
        /// Parameter codes start at 1 and run without gaps to 29.
        /// </summary>
        SSITimeInterval = 1,
        reference_AqB_dilution = 2,
        ssi_clock_frequency = 3,
        uut_power_internal_external = 4,
        nano_mic_mode = 5,
        uut_power_on_off = 6,
        reference_AqB_position = 7,
        ssi_num_of_bits = 8,
        uut_detection_ssi_AqB = 9,
        uut_overcurrent = 10,
        uut_power_measurement = 11,
        uut_current_measurement = 12,
        external_power_measurement = 13,
        temp_sensor_air = 14,
        temp_sensor_board = 15,
        temp_sensor_fault_flags = 16,
        reference_AqB_direction = 17,
        UUT_AqB_direction = 18,
        Reference_AqB_resolution = 19,
        UUT_AqB_resolution = 20,
        FW_version = 21,
        FW_revision = 22,
        HW_revision = 23,
        plus_15_current_measurement = 24,
        minus_15_current_measurement = 25,
        plus_15_voltage_measurement = 26,
        minus_15_voltage_measurement = 27,
        Encoder_ncp_parity = 28,
        vRef_measurement = 29,
    }

    /// <summary>
    /// This enum is used to specify the NanoMIC mode used.
    /// </summary>
    public enum NanoMic_nano_mic_modes
    {
        NCP = 0,
        reference_trigger_Ssi = 1,
        reference_trigger_AqB = 2,
        time_trigger_Ssi = 3,
        time_trigger_AqB = 4,
        external_trigger_Ssi = 5,
        external_trigger_AqB = 6,
        sniffer_mode = 7,
        /// <summary>
        /// Mode codes 8 and 9 have no member, so casting those numbers gives an unnamed enum value
        /// rather than an error.
        /// </summary>
        sync_Ssi = 10,
    }
}
