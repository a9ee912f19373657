/*
 * Supplies fixed identity data for an emulated encoder, so flows that show encoder details can run
 * without hardware. Each static method returns a constant string and touches no port, so every
 * call gives the same answer.
 */
using System.IO.Ports;


namespace Communication.Emulation
{
    /// <summary>
    /// Emulation_EncoderInfo is a simulated encoder info class for testing and validation purposes, when no actual hardware is available.
    /// It mimics the behavior of a real encoder, but always returns predefined values for testing purposes.
    /// This is used for e.g. checking the plugging orientation of the cable and the UI response, when no actual hardware is available.
    /// </summary>
    public class Emulation_EncoderInfo
    {
        /// <summary>
        /// The FW version of the UUT encoder.
        /// Will be returned from the UUT encoder.
        /// </summary>
        public static string GetFwVersion()
        {
            // Returned as text, so callers that compare versions must parse it themselves.
            return "4.3.21";
        }   

        /// <summary>
        /// The encoder catalog number.
        /// Will be returned from the UUT encoder.
        /// </summary>
        public static string GetCatlogNumber()
        {
            return "DS-90-SH-SC";
        }

        /// <summary>
        /// The encoder serial number.
        /// Will be returned from the UUT encoder.
        /// </summary>
        public static string GetSerialNumber()
        {
            return "240700211";
        }

        /// <summary>
        /// The encoder resolution.
        /// Will be returned from the UUT encoder.
        /// </summary>
        public static string GetResolution()
        {
            // 524288 is 2^19, so the count and the bit figure in the text agree.
            return "524288 CPR (19 bits)";
        }
    }
}
