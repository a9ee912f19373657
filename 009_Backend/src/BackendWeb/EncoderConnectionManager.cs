/*
 * Keeps one encoder driver (INCP) and at most one NanoMIC bridge per client id, for the whole
 * process. GetDictionary hands out the live driver dictionary, so ncp/disconnectall can clear it.
 * A client id with no driver registered through ncp/setncp is an error.
 */
using BusinessLogicLayer.Devices;
using BusinessLogicLayer.Encoders;

namespace BackendWeb;

public class EncoderConnectionManager : IEncoderConnectionManager
{
    private readonly Dictionary<string, INCP> encoderConnections = new Dictionary<string, INCP>();
    private readonly Dictionary<string, NanoMicBll> nanoMics = new Dictionary<string, NanoMicBll>();

    /// <summary>
    /// Adds the client's driver, or replaces it; a replaced driver is disposed when it holds a port.
    /// </summary>
    public bool AddEncoderConnection(string clientId, INCP nCP)
    {
        if (string.IsNullOrEmpty(clientId) || nCP == null)
        {
            return false;
        }
        lock (encoderConnections)
        {
            if (encoderConnections.TryGetValue(clientId, out INCP? old) && !ReferenceEquals(old, nCP))
            {
                (old as IDisposable)?.Dispose();
            }
            encoderConnections[clientId] = nCP;
        }
        return true;
    }

    public INCP GetNCP(string clientId)
    {
        lock (encoderConnections)
        {
            if (clientId != null && encoderConnections.TryGetValue(clientId, out INCP? ncp))
            {
                return ncp;
            }
        }
        throw new KeyNotFoundException($"No encoder driver is set for client {clientId}: call ncp/setncp first.");
    }

    public Dictionary<string, INCP> GetDictionary() => encoderConnections;

    /// <summary>
    /// Binds the NanoMIC to the client; a different one bound before is released first.
    /// </summary>
    public void SetNanoMic(string clientId, NanoMicBll nanoMic)
    {
        lock (nanoMics)
        {
            if (nanoMics.TryGetValue(clientId, out NanoMicBll? old) && !ReferenceEquals(old, nanoMic))
            {
                old.Dispose();
            }
            nanoMics[clientId] = nanoMic;
        }
    }

    public NanoMicBll? GetNanoMic(string clientId)
    {
        lock (nanoMics)
        {
            return clientId != null && nanoMics.TryGetValue(clientId, out NanoMicBll? nanoMic) ? nanoMic : null;
        }
    }

    /// <summary>
    /// Unbinds and closes the client's NanoMIC; nothing happens when none is bound.
    /// </summary>
    public void ReleaseNanoMic(string clientId)
    {
        NanoMicBll? nanoMic;
        lock (nanoMics)
        {
            if (clientId == null || !nanoMics.Remove(clientId, out nanoMic))
            {
                return;
            }
        }
        nanoMic.Dispose();
    }
}
