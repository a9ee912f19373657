/*
 * Declares how encoder connections are tracked per client id, and how the NanoMicBll device bound
 * to each client is set, read and released.
 */
using BusinessLogicLayer.Devices;
using BusinessLogicLayer.Encoders;

namespace BackendWeb
{
    /// <summary>
    /// Interface for managing encoder connection containers
    /// </summary>
    public interface IEncoderConnectionManager
    {
        bool AddEncoderConnection(string clientId, INCP nCP);
        INCP GetNCP(string clientId);
        Dictionary<string, INCP> GetDictionary();
        void SetNanoMic(string clientId, NanoMicBll nanoMic);
        /// <summary>
        /// The nullable return allows a client with no microphone bound.
        /// </summary>
        NanoMicBll? GetNanoMic(string clientId);
        void ReleaseNanoMic(string clientId);
    }
}
