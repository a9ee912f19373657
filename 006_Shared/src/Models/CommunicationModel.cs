/*
 * Reports whether communication is established and still alive, together with the NCP type. It
 * repeats the two flags of StatusInfoModel and adds NcpType.
 */
using Shared.Enums;

namespace Shared.Models;

/// <summary>
/// Represents the status of the communication between both NCP and the encoder.
/// </summary>
public class CommunicationModel
{
    /// <summary>
    /// Indicates whether the communication is established or not.
    /// </summary>
    public bool CommunicationEstablished { get; set; }

    /// <summary>
    /// Indicates whether the communication is alive or not.
    /// </summary>
    public bool CommunicationAlive { get; set; }

    public NCPTYPE NcpType { get; set; }
}
