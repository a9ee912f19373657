/*
 * Contract for a packet link to a controller: check the port, send a packet, receive one and
 * close, with Dispose from IDisposable. TELTANOR_Communication implements it.
 */
namespace CommunicationLayer.ObroLin
{

    /// <summary>
    /// Interface for MIC_Communication
    /// </summary>
    public interface IMIC_Communication : System.IDisposable
    {
        bool IsPortOpen(); // Checks if the port is open

        void SendPacket(byte[] packet); // Sends a packet to the host

        /// <summary>
        /// Takes no timeout; TELTANOR_Communication answers it with its 500 ms, 40000-byte defaults.
        /// </summary>
        byte[] ReceivePacket(); // Receives a packet from the host

        void ClosePort(); // Closes the communication port
    }
}
