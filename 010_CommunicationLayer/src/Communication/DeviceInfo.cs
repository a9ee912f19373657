/*
 * Plain holder for a serial device's port, USB identifiers, location path and type; ToString shows
 * the port followed by the type in parentheses.
 */
namespace Communication
{
    public class DeviceInfo
    {
        public string Port { get; set; }
        public string VID { get; set; }
        public string PID { get; set; }
        public string UsbLocationPath { get; set; }
        public string DevicePathPrefix { get; set; }
        public string DeviceType { get; set; }

        public override string ToString()
        {
            return Port + " (" + DeviceType + ")";
        }
    }
}
