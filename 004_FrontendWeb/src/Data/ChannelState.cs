/*
 * Holds the selected channel and raises SelectedChannelTypeChanged on every assignment, even when
 * the value does not change.
 */
using Shared.Enums;

namespace Frontend.Web.Data;

public class ChannelState {
    private ChannelType selectedChannel;

    public ChannelType SelectedChannel {
        get { return this.selectedChannel; }
        set {
            this.selectedChannel = value;
            this.SelectedChannelTypeChanged?.Invoke(this, value);
        }
    }
    
    public event EventHandler<ChannelType> SelectedChannelTypeChanged = delegate { };
}
