using Shared.Enums;

namespace Shared.Models;

/// <summary>
/// Information related to the NCP connection.
/// </summary>
public class ConnectionInformationModel
{
    /// <summary>
    /// Status of the connection.
    /// </summary>
    public STATUS ConnectionStatus { get; set; }

    /// <summary>
    /// Protocol currently loaded.
    /// </summary>
    public string NCPstr { get; set; } = default!;

    /// <summary>
    /// Port.
    /// </summary>
    public string Portstr { get; set; } = default!;
}
