/*
 * Keeps application-wide values in static members, so every instance and every client in the
 * process shares the same ConnectionIndex, names, folder settings and NCPList.
 */
using Shared.Enums;

namespace Frontend.Web.Data;
public class GlobalsShared
{
    public GlobalsShared() { }

    public static int ConnectionIndex { get; set; } = -1;
    public static string ApplicationIcon { get; set; } = "images/Encoder Studio.png";
    public static string ApplicationName { get; set; } = "Encoder Studio ™";

    public static string DataRootFolder = "";
    public static string PositionLogsFolder = "Position_Logs";
    /// <summary>
    /// FolderSeparatorChar is a string, unlike CsvSeparatorChar, which is a char.
    /// </summary>
    public static string FolderSeparatorChar = Path.DirectorySeparatorChar.ToString();
    public static string CsvRecordedFileExt = "csv";
    public static char CsvSeparatorChar = ',';

    public static List<NCPTYPE> NCPList { get; set; } = new List<NCPTYPE>();

}
