/*
 * Describes one detected device by its port, USB identifiers, location path, path prefix and type.
 */
namespace Shared.Models;

public class DeviceInfoModel
{
    public string Port { get; set; } = default!;
    public string VID { get; set; } = default!;
    public string PID { get; set; } = default!;
    public string UsbLocationPath { get; set; } = default!;
    public string DevicePathPrefix { get; set; } = default!;
    public string DeviceType { get; set; } = default!;

    /// <summary>
    /// For example, Port "COM3" and DeviceType "USB" give "COM3 (USB)".
    /// </summary>
    public override string ToString() => $"{Port} ({DeviceType})";
}
