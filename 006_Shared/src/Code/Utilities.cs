/*
 * Helpers shared by the front end, the back end and the device layers: position and voltage
 * conversions, catalog-number handling, the checksums of the encoder links, and the file and
 * process helpers of the recording tool.
 */
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Shared.Enums;

namespace Shared.Code;

public static class Utilities
{
    #region Position and voltage conversions
    /// <summary>
    /// Converts encoder counts of a 2^resolution circle into the unit. Example: 131072 counts at
    /// 19 bits give 90 degrees. Counts returns the counts unchanged.
    /// </summary>
    public static double ConvertCountsToPosition(double counts, int resolution, PositionUnit positionUnit = PositionUnit.Degree)
    {
        double turns = counts / Math.Pow(2, resolution);
        return positionUnit switch
        {
            PositionUnit.MicroRadian => turns * 2.0 * Math.PI * 1e6,
            PositionUnit.Radian => turns * 2.0 * Math.PI,
            PositionUnit.Mils => turns * 6400.0,
            PositionUnit.Counts => counts,
            _ => turns * 360.0,
        };
    }

    /// <summary>
    /// Converts degrees into counts of a 2^resolution circle, rounded to the nearest count.
    /// </summary>
    public static int ConvertPositionToCounts(double degrees, int resolution)
    {
        return (int)Math.Round(degrees * Math.Pow(2, resolution) / 360.0, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Reads the bit count from a resolution text: "19 bit" and "524288 CPR (19 bits)" give 19,
    /// a plain number gives that number, anything else 0.
    /// </summary>
    public static int ConvertResolutionStringToInt(string resolution)
    {
        if (string.IsNullOrWhiteSpace(resolution))
            return 0;
        Match bits = Regex.Match(resolution, @"(\d+)\s*bits?", RegexOptions.IgnoreCase);
        if (bits.Success)
            return int.Parse(bits.Groups[1].Value, CultureInfo.InvariantCulture);
        Match number = Regex.Match(resolution, @"\d+");
        return number.Success && int.TryParse(number.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
    }

    /// <summary>
    /// Rounds half away from zero to the given number of decimals.
    /// </summary>
    public static double RoundUp(double value, int digits)
    {
        return Math.Round(value, digits, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Analog counts to millivolts: counts × k (volts per count) × 1000. Example: 1000 counts with
    /// k = 0.000125 give 125 mV.
    /// </summary>
    public static double ConvertCountToMilliVolt(double counts, double k)
    {
        return counts * k * 1000.0;
    }

    /// <summary>
    /// ConvertCountToMilliVolt rounded to whole millivolts, for the integer sin/cos DTOs.
    /// </summary>
    public static int ConvertCountToMilliVolt1(int counts, double k)
    {
        return (int)Math.Round(ConvertCountToMilliVolt(counts, k), MidpointRounding.AwayFromZero);
    }
    #endregion

    #region Catalog and text helpers
    /// <summary>
    /// The family is the first two dash-separated parts: "VLP-140-SH-S0-EVL" gives "VLP-140",
    /// "DL-25" stays "DL-25". Null or empty gives "".
    /// </summary>
    public static string GetFamilyTypeFromCatalogNumber(string catalogNumber)
    {
        if (string.IsNullOrWhiteSpace(catalogNumber))
            return "";
        string[] parts = catalogNumber.Trim().Split('-');
        return parts.Length < 2 ? parts[0] : parts[0] + "-" + parts[1];
    }

    public static string ConvertNullToEmpty(string? value)
    {
        return value ?? "";
    }

    /// <summary>
    /// A parameter word holds up to four ASCII characters, most significant byte first; zero bytes
    /// are skipped. Example: 0x5330 gives "S0", 0x564C50 gives "VLP".
    /// </summary>
    public static string NumToString(uint value)
    {
        var text = new StringBuilder(4);
        for (int shift = 24; shift >= 0; shift -= 8)
        {
            byte b = (byte)(value >> shift);
            if (b != 0)
                text.Append((char)b);
        }
        return text.ToString();
    }
    #endregion

    #region Link checksums
    /// <summary>
    /// XOR of all bytes; the Quadro NCP frames end with it.
    /// </summary>
    public static byte CalcXorChecksum(byte[] data)
    {
        byte checksum = 0;
        foreach (byte b in data)
            checksum ^= b;
        return checksum;
    }

    /// <summary>
    /// Returns a copy of the frame with its XOR checksum appended.
    /// </summary>
    public static byte[] AppendChecksum(byte[] data)
    {
        byte[] frame = new byte[data.Length + 1];
        Array.Copy(data, frame, data.Length);
        frame[^1] = CalcXorChecksum(data);
        return frame;
    }

    /// <summary>
    /// True when the last byte is the XOR of all bytes before it. Null or shorter than two bytes
    /// is false.
    /// </summary>
    public static bool VerifyChecksum(byte[] frame)
    {
        if (frame == null || frame.Length < 2)
            return false;
        return CalcXorChecksum(frame[..^1]) == frame[^1];
    }

    /// <summary>
    /// CRC of the TELTANOR frames over the first length bytes: CRC-16/CCITT-FALSE (polynomial
    /// 0x1021, initial value 0xFFFF, no reflection, no final XOR); "123456789" gives 0x29B1.
    /// </summary>
    public static ushort CalculateCRC(byte[] data, uint length)
    {
        ushort crc = 0xFFFF;
        for (uint i = 0; i < length; i++)
        {
            crc ^= (ushort)(data[i] << 8);
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
        }
        return crc;
    }
    #endregion

    #region Files and processes
    /// <summary>
    /// Date part of the recording file names, e.g. "2026-12-15_21-04-05".
    /// </summary>
    public static string GenerateDateString()
    {
        return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "name_date.ext"; the extension may be given with or without its dot.
    /// </summary>
    public static string GenerateRecordingFileName(string name, string date, string extension)
    {
        return $"{name}_{date}.{extension.TrimStart('.')}";
    }

    public static void CreateFolder(string path)
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }

    /// <summary>
    /// True when an interface other than loopback or tunnel is up and has a gateway. No host is
    /// contacted.
    /// </summary>
    public static bool IsInternetAvailable()
    {
        try
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;
            return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up &&
                n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                n.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                n.GetIPProperties().GatewayAddresses.Any(g => !g.Address.Equals(System.Net.IPAddress.Any)));
        }
        catch (NetworkInformationException)
        {
            return false;
        }
    }

    /// <summary>
    /// Path of excel.exe from the Windows "App Paths" registry key; "" when not found or not on
    /// Windows.
    /// </summary>
    public static string GetExcelPath()
    {
        if (!OperatingSystem.IsWindows())
            return "";
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\excel.exe");
        string? path = key?.GetValue("") as string;
        return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : "";
    }

    /// <summary>
    /// Writes the comma-separated file into one worksheet; numbers become numeric cells.
    /// </summary>
    public static void ConvertCsvToXlsx(string csvPath, string xlsxPath)
    {
        using var workbook = new XLWorkbook();
        var sheet = workbook.Worksheets.Add("Sheet1");
        int row = 1;
        foreach (string line in File.ReadLines(csvPath))
        {
            int column = 1;
            foreach (string field in SplitCsvLine(line))
            {
                var cell = sheet.Cell(row, column++);
                if (double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                    cell.Value = number;
                else
                    cell.Value = field;
            }
            row++;
        }
        workbook.SaveAs(xlsxPath);
    }

    private static List<string> SplitCsvLine(string line)
    {
        var fields = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"')
            {
                if (quoted && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = !quoted;
            }
            else if (c == ',' && !quoted) { fields.Add(field.ToString()); field.Clear(); }
            else field.Append(c);
        }
        fields.Add(field.ToString());
        return fields;
    }

    /// <summary>
    /// Puts a path that contains spaces in double quotes, for use as a command-line argument.
    /// </summary>
    public static string AddQuotesIfRequiredToFileName(string fileName)
    {
        if (fileName.Contains(' ') && !(fileName.StartsWith('"') && fileName.EndsWith('"')))
            return "\"" + fileName + "\"";
        return fileName;
    }

    public static void RunCommand(string fileName, string arguments)
    {
        Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
    }
    #endregion
}
