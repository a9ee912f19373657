namespace Shared.Models;

/// <summary>
/// Represents the status of the communication: if it's established or not and alive or not.
/// </summary>
public class StatusInfoModel
{
    /// <summary>
    /// Indicates whether the communication is established or not.
    /// </summary>
    public bool CommunicationEstablished { get; set; }

    /// <summary>
    /// Indicates whether the communication is alive or not.
    /// </summary>
    public bool CommunicationAlive { get; set; }
}
