/*
 * How a position reading was triggered; None is the default value 0.
 */
namespace Shared.Enums;

public enum PositionReadingType
{
    None,

    Manual,         //vom Anwender aktiv gelesen
    AutomaticOn,    //mit Status=On einmalig
    AutomaticOff,   //mit Status=Off einmalig
}
