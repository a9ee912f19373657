/*
 * Creates one encoder driver per factory on first request, choosing a real or emulated
 * implementation from an NCPTYPE that defaults to the Quadro emulation. GetNCPInstance builds it
 * through SetNCP under a lock. A direct SetNCP call replaces the driver, and later GetNCPInstance
 * calls return the replacement.
 */
using BusinessLogicLayer.Encoders;
using Shared.Enums;
using System;

namespace BusinessLogicLayer.Encoders;

public sealed class DesktopNCPFactory : IDesktopNCPFactory
{
    private static readonly Random random = new Random();
    /// <summary>
    /// Static, so one lock serializes driver creation across every factory instance.
    /// </summary>
    private static readonly object padlock = new object();
    private string ncpInstanceId;
    private NCPTYPE ncpType = NCPTYPE.Emulation_Quadro_NCP;

    public Guid InstanceID { get; private set; } = Guid.NewGuid();

    public INCP ncp { get; set; }

    public DesktopNCPFactory()
    {
    }

    /// <summary> Gets the current NCP instance, creating it from the current NCP type on first use. </summary>
    /// <returns>The active <see cref="INCP"/> interface reference.</returns>
    public INCP GetNCPInstance()
    {
        Console.WriteLine("ID: {0}", InstanceID);
        // The unlocked check skips locking once a driver exists; the second check stops two
        // threads that both saw null from each building one.
        if (ncp == null)
        {
            lock (padlock)
            {
                // Double-Check Locking
                if (ncp == null)
                {
                    SetNCP(ncpType);
                    ncpInstanceId = "NCP-" + random.Next(100000, 999999).ToString();
                }
            }
            Console.WriteLine("[GetNCPInstance] Created new NCP instance. ID: " + ncpInstanceId);
        }
        return ncp;
    }

    public Shared.Enums.NCPTYPE GetNCPTYPE()
    {
        return ncpType;
    }

    public void SetNCP(Shared.Enums.NCPTYPE newNCPType)
    {
        switch (newNCPType)
        {
            case NCPTYPE.TELTANOR_NCP:
                ncp = new TELTANOR_NCP();
                Console.WriteLine("Set NCP to: TELTANOR Mode.");
                break;
            case NCPTYPE.Quadro_NCP:
                ncp = new Quadro_NCP();
                Console.WriteLine("Set NCP to: Quadro Mode.");
                break;
            case NCPTYPE.Emulation_Quadro_NCP:
                ncp = new Emulation_Quadro_NCP();
                Console.WriteLine("Set NCP to: Quadro Emulation Mode.");
                break;
            // An unlisted value keeps the current driver, yet ncpType is still overwritten below,
            // so GetNCPTYPE reports the new value.
            default:
                break;
        }
        ncpType = newNCPType;
    }
}
