/*
 * Finds USB serial devices through a WMI query for Plug and Play entities whose name contains
 * "(COM", and turns each one into a DeviceInfoModel with port, VID, PID, USB location path and a role
 * label (off Windows the same list comes from sysfs). GetComDevices drives this pass: it takes the port from the friendly name and the VID and
 * PID from the device ID, then picks the label from fixed VID/PID pairs. TryFindEncoderForNanoMic
 * works only on the list it is given, so it sees devices as they were when the query ran. Pairing
 * first looks for an FTDI entry at the same USB location path as the NanoMIC, and otherwise takes
 * any encoder-labelled entry.
 */
using System.Collections.Generic;
using System.Management;
using System.Linq;
using Shared.Models;

namespace Communication
{
    /// <summary>
    /// Utility class for detecting and classifying USB-based serial communication devices supported by the system.
    /// This class enumerates COM ports, extracts device identifiers (VID and PID), and determines device roles
    /// such as NanoMIC, encoder interfaces, and pairing logic between communication components.
    ///
    /// It is specifically designed to support multi-device setups where a device may expose both:
    /// - a NanoMIC communication interface (VID: 03EB, PID: 2404)
    /// - an encoder FTDI interface (VID: 0403, PID: 6014)
    ///
    /// The detector ensures correct pairing by validating that devices share the same USB location path
    /// before assigning them to a shared session group.
    /// </summary>
    public static partial class DeviceDetector
    {
        /// <summary>
        /// Extracts the COM port name from a device name string using parentheses formatting.
        /// Example input format: "Device Name (COM3)".
        /// </summary>
        private static string ExtractComPort(string name)
        {
            // Null or empty names give an empty port. So does any name without "(COM", or without
            // a closing parenthesis after it.
            if (string.IsNullOrEmpty(name))
                return "";

            // LastIndexOf takes the last "(COM", so an earlier one in the name is skipped. For
            // example, with "USB Serial Device (COM3)", open points at "(", start is open + 1, end
            // points at ")", and the result is "COM3".
            int open = name.LastIndexOf("(COM");
            if (open < 0)
                return "";

            // start cannot be negative once open is found, because "(COM" contains "COM". The
            // check below matters for end, which is -1 when no ")" follows.
            int start = name.IndexOf("COM", open);
            int end = name.IndexOf(")", start);

            if (start < 0 || end < 0)
                return "";

            // The length is end minus start, so neither parenthesis is included.
            return name.Substring(start, end - start);
        }

        /// <summary>
        /// Extracts a fixed-length hexadecimal identifier (e.g., VID or PID) from a device description string.
        /// </summary>
        private static string ExtractHex(string text, string marker, int len)
        {
            // The marker is found case-insensitively, but the returned text keeps the case of the
            // source, and the VID/PID comparisons in GetComDevices are exact string matches.
            int i = text.IndexOf(marker, System.StringComparison.OrdinalIgnoreCase);
            if (i < 0) return "";

            // i now points at the first character after the marker. For example,
            // "USB\VID_0403&PID_6014\..." with marker "PID_" and len 4 gives "6014".
            i += marker.Length;

            // If fewer than len characters follow the marker, an empty string is returned rather
            // than a shorter one.
            if (i + len > text.Length)
                return "";

            return text.Substring(i, len);
        }

        /// <summary>
        /// Enumerates all USB serial (COM) devices currently connected to the system.
        /// Each device is classified based on known VID/PID signatures.
        /// </summary>
        /// <returns>List of detected DeviceInfoModel objects representing connected communication peripherals.</returns>
        public static List<DeviceInfoModel> GetComDevices()
        {
            // WMI exists on Windows only; elsewhere the serial devices are read from sysfs, plus
            // any the setting names.
            if (!System.OperatingSystem.IsWindows())
                return [.. GetComDevicesFromSysfs(SysfsRoot), .. GetExtraDevices(System.Environment.GetEnvironmentVariable(ExtraDevicesVariable))];

            // There is one entry per matching entity, in the order WMI returns them. Entries are
            // never merged or deduplicated.
            var list = new List<DeviceInfoModel>();

            // Query all USB serial devices known to Windows
            using var searcher = new System.Management.ManagementObjectSearcher(
                "SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'");

            foreach (var obj in searcher.Get())
            {
                // Either property may be missing; the null-conditional keeps that as null instead
                // of throwing.
                string? name = obj["Name"]?.ToString();
                string? pnp = obj["DeviceID"]?.ToString();

                // Entries whose device ID has no "VID_" are skipped entirely, so they never appear
                // even as "Other".
                if (string.IsNullOrEmpty(pnp) || !pnp.Contains("VID_"))
                    continue;

                // Port is empty when the name holds no parsable COM port, and such entries still
                // stay in the list.
                var info = new DeviceInfoModel
                {
                    Port = ExtractComPort(name),
                    VID = ExtractHex(pnp, "VID_", 4),
                    PID = ExtractHex(pnp, "PID_", 4),
                    UsbLocationPath = GetUsbLocationPath(pnp)
                };

                // Device classification logic based on known hardware signatures
                if (info.VID == "03EB" && info.PID == "2404")
                    info.DeviceType = "NanoMIC";
                else if (info.VID == "0403" && info.PID == "6014")
                    info.DeviceType = "FTDI/BlueBox Encoder";
                else if (info.VID == "0403")
                    info.DeviceType = "FTDI/BlueBox";
                else if (info.VID == "05F9")
                    info.DeviceType = "BarcodeScanner";
                else if (info.VID == "2238" && info.PID == "0003")
                    info.DeviceType = "ELMO";
                else
                    info.DeviceType = "Other";

                // The order of the checks matters. VID 0403 with PID 6014 is tested before VID
                // 0403 alone, so encoders get the more specific label. Both labels contain
                // "FTDI/BlueBox", which is the text pairing searches for.
                list.Add(info);
            }

            return list;
        }

        /// <summary>
        /// Attempts to locate a paired FTDI encoder interface for a given NanoMIC device.
        /// Pairing is determined by matching USB topology location path or fallback PID detection.
        /// </summary>
        /// <param name="nanoMicPort">COM port used by NanoMIC device.</param>
        /// <param name="devices">Full list of detected COM devices.</param>
        /// <param name="ftdiPort">Output parameter containing the paired encoder COM port if found.</param>
        /// <returns>True if a valid paired encoder device is found; otherwise false.</returns>
        public static bool TryFindEncoderForNanoMic(string nanoMicPort, List<DeviceInfoModel> devices, out string? ftdiPort)
        {
            // ftdiPort stays null on every false return.
            ftdiPort = null;

            // Locate NanoMIC device entry
            var nano = devices.FirstOrDefault(d => d.Port == nanoMicPort);

            // The NanoMIC is matched by exact port string and must have a location path. Without
            // one the method returns false at once, and the PID fallback below is never tried.
            if (nano == null || string.IsNullOrEmpty(nano.UsbLocationPath))
                return false;

            // Prefer devices sharing the same USB physical location path
            var candidate = devices
                .FirstOrDefault(d =>
                    d.UsbLocationPath == nano.UsbLocationPath &&
                    d.DeviceType.Contains("FTDI/BlueBox"));

            // The first entry at the same location path whose label contains "FTDI/BlueBox" wins.
            // That includes both the encoder label and the plain FTDI label, and an entry with an
            // empty Port would still be returned.
            if (candidate != null)
            {
                ftdiPort = candidate.Port;
                return true;
            }

            // Fallback: match any FTDI encoder-like device by PID signature
            var fallback = devices.FirstOrDefault(d =>
                d.PID == "6014" &&
                d.DeviceType.Contains("Encoder"));

            // Only the "FTDI/BlueBox Encoder" label contains "Encoder", so the fallback takes the
            // first VID 0403 / PID 6014 device anywhere on the system, whatever its location. With
            // two such devices, the list order decides.
            if (fallback != null)
            {
                ftdiPort = fallback.Port;
                return true;
            }

            // Reached when neither search finds a match.
            return false;
        }
    }
}
