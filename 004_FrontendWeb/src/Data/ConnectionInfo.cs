/*
 * Tracks one connection attempt's step, mode, NCP type and port, raising ConnectionStepChanged on
 * every Step assignment.
 */
using Shared.Enums;

namespace Frontend.Web.Data;

public class ConnectionInfo {
    private ConnectionStep step;

    public ConnectionStep Step {
        get { return this.step; }
        set {
            this.step = value;
            this.ConnectionStepChanged?.Invoke(this, value);
        }
    }

    /// <summary>
    /// Plain fields, so changing them raises no event.
    /// </summary>
    public bool UsingAutoMode;
    public NCPTYPE NcpType;
    public string Port;
        
    public event EventHandler<ConnectionStep> ConnectionStepChanged = delegate { };
}
