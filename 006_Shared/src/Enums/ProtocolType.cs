/*
 * Sensor readout protocols; SSi is 0, so it is the default.
 */
namespace Shared.Enums;

public enum ProtocolType
{
    SSi,
    BiSS,
    AqB
}
