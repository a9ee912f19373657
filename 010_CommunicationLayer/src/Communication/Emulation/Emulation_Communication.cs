using System.IO.Ports;

namespace Communication.Emulation
{
    /// <summary>
    /// Emulation_Communication is a simulated communication class for testing and validation purposes, when no actual hardware is available.
    /// It mimics the behavior of a real NanoMIC communication setup, but always returns predefined values for testing purposes.
    /// </summary>
    public class Emulation_Communication
    {
        public static bool IsCommunicationEstablished()
        {
            return true;
        }

        public static bool IsCommunicationAlive()
        {
            return false;
        }
    }
}
