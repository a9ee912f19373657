/*
 * The other half of DeviceDetector: the USB location path of a device, through WMI device
 * properties on Windows, and the whole device list through sysfs elsewhere, with any devices a
 * setting adds (such as a device stand-in on a pseudo-terminal). On both paths the location path
 * is that of the hub the USB device hangs on, so a NanoMIC and the FTDI encoder port in the same
 * box share it.
 */
using System.Collections.Generic;
using System.IO;
using System.Management;
using Shared.Models;

namespace Communication
{
    public static partial class DeviceDetector
    {
        /// <summary>
        /// Root of the sysfs tree read off Windows; tests point it at a copy.
        /// </summary>
        internal static string SysfsRoot = "/sys";

        /// <summary>
        /// Windows: the first DEVPKEY_Device_LocationPaths entry of the device or, when it has
        /// none (FTDI ports sit below their USB device), of its parent, with the last "#USB(n)"
        /// hop removed. For example "PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(2)#USB(3)" gives
        /// "PCIROOT(0)#PCI(1400)#USBROOT(0)#USB(2)". Empty when nothing is found.
        /// </summary>
        private static string GetUsbLocationPath(string pnpDeviceId)
        {
            try
            {
                string? path = GetDeviceProperty(pnpDeviceId, "DEVPKEY_Device_LocationPaths") as string;
                if (string.IsNullOrEmpty(path) && GetDeviceProperty(pnpDeviceId, "DEVPKEY_Device_Parent") is string parent)
                    path = GetDeviceProperty(parent, "DEVPKEY_Device_LocationPaths") as string;
                if (string.IsNullOrEmpty(path))
                    return "";

                int lastHop = path.LastIndexOf("#USB(", System.StringComparison.Ordinal);
                return lastHop > 0 ? path.Substring(0, lastHop) : path;
            }
            catch (ManagementException)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads one device property through Win32_PnPEntity.GetDeviceProperties; a string array
        /// gives its first element.
        /// </summary>
        private static object? GetDeviceProperty(string pnpDeviceId, string key)
        {
            using var entity = new ManagementObject($"Win32_PnPEntity.DeviceID='{pnpDeviceId.Replace("\\", "\\\\")}'");
            using var inParams = entity.GetMethodParameters("GetDeviceProperties");
            inParams["devicePropertyKeys"] = new[] { key };
            using var outParams = entity.InvokeMethod("GetDeviceProperties", inParams, null);
            if (outParams?["deviceProperties"] is not ManagementBaseObject[] properties || properties.Length == 0)
                return null;
            object? data = properties[0]["Data"];
            return data is string[] values ? (values.Length > 0 ? values[0] : null) : data;
        }

        /// <summary>
        /// Linux: one entry per /sys/class/tty device that sits below a USB device (ttyUSB*,
        /// ttyACM*). Port is "/dev/&lt;name&gt;", VID/PID come from idVendor/idProduct in upper
        /// case, and the location path is the sysfs name of the parent hub (e.g. "1-2" for the
        /// device "1-2.3"). The labels are those of the Windows path.
        /// </summary>
        internal static List<DeviceInfoModel> GetComDevicesFromSysfs(string sysfsRoot)
        {
            var list = new List<DeviceInfoModel>();
            string ttyClass = Path.Combine(sysfsRoot, "class", "tty");
            if (!Directory.Exists(ttyClass))
                return list;

            var names = new List<string>();
            foreach (string entry in Directory.GetFileSystemEntries(ttyClass))
                names.Add(Path.GetFileName(entry));
            names.Sort(System.StringComparer.Ordinal);

            foreach (string name in names)
            {
                var deviceLink = new DirectoryInfo(Path.Combine(ttyClass, name, "device"));
                if (!deviceLink.Exists)
                    continue;

                // Walk up from the tty's device to the first folder that has idVendor: the USB
                // device. Serial ports without one (ttyS*) are skipped.
                DirectoryInfo? usbDevice = new DirectoryInfo((deviceLink.ResolveLinkTarget(true) ?? deviceLink).FullName);
                while (usbDevice != null && !File.Exists(Path.Combine(usbDevice.FullName, "idVendor")))
                    usbDevice = usbDevice.Parent;
                if (usbDevice == null)
                    continue;

                var info = new DeviceInfoModel
                {
                    Port = "/dev/" + name,
                    VID = File.ReadAllText(Path.Combine(usbDevice.FullName, "idVendor")).Trim().ToUpperInvariant(),
                    PID = ReadTrimmed(Path.Combine(usbDevice.FullName, "idProduct")).ToUpperInvariant(),
                    UsbLocationPath = usbDevice.Parent?.Name ?? ""
                };
                info.DeviceType = Classify(info.VID, info.PID);
                list.Add(info);
            }

            return list;
        }

        /// <summary>
        /// The environment variable naming devices that sysfs does not show, such as a device
        /// stand-in on a pseudo-terminal.
        /// </summary>
        internal const string ExtraDevicesVariable = "DEVICEDETECTOR_EXTRA_DEVICES";

        /// <summary>
        /// The devices of the ExtraDevicesVariable setting: "port=VID:PID" entries separated by
        /// ';', e.g. "/dev/pts/3=03EB:2404" for a NanoMIC. They have no location path and take the
        /// labels of the sysfs devices.
        /// </summary>
        internal static List<DeviceInfoModel> GetExtraDevices(string? setting)
        {
            var list = new List<DeviceInfoModel>();
            foreach (string entry in (setting ?? "").Split(';', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries))
            {
                int separator = entry.LastIndexOf('=');
                string[] ids = entry.Substring(separator + 1).ToUpperInvariant().Split(':');
                var info = new DeviceInfoModel
                {
                    Port = entry.Substring(0, System.Math.Max(separator, 0)),
                    VID = ids[0],
                    PID = ids.Length > 1 ? ids[1] : "",
                    UsbLocationPath = ""
                };
                info.DeviceType = Classify(info.VID, info.PID);
                list.Add(info);
            }
            return list;
        }

        private static string ReadTrimmed(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : "";

        /// <summary>
        /// The same VID/PID labels as the WMI path.
        /// </summary>
        private static string Classify(string vid, string pid)
        {
            if (vid == "03EB" && pid == "2404") return "NanoMIC";
            if (vid == "0403" && pid == "6014") return "FTDI/BlueBox Encoder";
            if (vid == "0403") return "FTDI/BlueBox";
            if (vid == "05F9") return "BarcodeScanner";
            if (vid == "2238" && pid == "0003") return "ELMO";
            return "Other";
        }
    }
}
