/*
 * Channel kinds Fine, Medium and Coarse; None is 0, the default.
 */
namespace Shared.Enums;

public enum ChannelType
{
    None,

    Fine,
    Medium,
    Coarse
}
