/*
 * NCP kinds; the values jump from 2 to 4, leaving 3 unnamed.
 */
namespace Shared.Enums;

public enum NCPTYPE
{
    None = 0,
    TELTANOR_NCP = 1,
    Quadro_NCP = 2,
    Emulation_Quadro_NCP = 4,
}
