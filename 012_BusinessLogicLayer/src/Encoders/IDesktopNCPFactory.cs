/*
 * Declares a factory that holds and switches the current INCP by NCPTYPE, and the FwValueKind
 * enumeration.
 */
using Shared.Enums;

namespace BusinessLogicLayer.Encoders;

public interface IDesktopNCPFactory
{
    INCP? ncp { get; set; }
    INCP? GetNCPInstance();
    NCPTYPE GetNCPTYPE();
    void SetNCP(NCPTYPE newNCPType);
}

public enum FwValueKind
{
    U32,
    I32,
    F32,
    F64,
    ProtocolEnum,
    AqbMaxFreq,
    Resolution,
    Cat6
}
