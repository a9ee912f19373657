/*
 * Supplies fixed readings for an emulated encoder: GetPosition returns degrees as a double and
 * GetCounts returns raw counts. Each is a constant with no port access.
 */
using System.IO.Ports;


namespace Communication.Emulation
{
    /// <summary>
    /// Emulation_Position is a simulated position retriever class for testing and validation purposes, when no actual hardware is available.
    /// It mimics the behavior of a real encoder, but always returns predefined values for testing purposes.
    /// This is used for e.g. checking the photoscan process and the UI response, when no actual hardware is available.
    /// </summary>
    public class Emulation_Position
    {
        /// <summary>
        /// Returns the position as a double (deg).
        /// </summary>
        public static double GetPosition()
        {
            return 129.0;
        }

        /// <summary>
        /// Retrieves the counts from the encoder.
        /// </summary>
        /// <returns>Returns the counts as an unsigned integer.</returns>
        public static uint GetCounts()
        {
            // Independent of GetPosition; neither value is computed from the other.
            return 71113;
        }
    }
}
