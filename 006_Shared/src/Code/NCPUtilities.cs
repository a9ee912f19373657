/*
 * Display names of the encoder drivers (NCPTYPE) and the way back from a name to the type.
 */
using Shared.Enums;

namespace Shared.Code;

public static class NCPUtilities
{
    private static readonly Dictionary<NCPTYPE, string> Names = new()
    {
        { NCPTYPE.None, "None" },
        { NCPTYPE.TELTANOR_NCP, "TELTANOR" },
        { NCPTYPE.Quadro_NCP, "Quadro" },
        { NCPTYPE.Emulation_Quadro_NCP, "Emulation" },
    };

    public static string GetNcpName(NCPTYPE ncpType)
    {
        return Names.TryGetValue(ncpType, out string? name) ? name : ncpType.ToString();
    }

    /// <summary>
    /// Accepts a display name or the enum name, ignoring case; anything else gives None.
    /// </summary>
    public static NCPTYPE GetNcpType(string ncpName)
    {
        foreach (var pair in Names)
        {
            if (string.Equals(pair.Value, ncpName, StringComparison.OrdinalIgnoreCase))
                return pair.Key;
        }
        return Enum.TryParse(ncpName, true, out NCPTYPE type) && Enum.IsDefined(type) ? type : NCPTYPE.None;
    }
}
