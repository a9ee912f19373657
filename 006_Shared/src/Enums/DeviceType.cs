/*
 * Device kinds; an unset field defaults to Other, value 0.
 */
namespace Shared.Enums;

public enum DeviceType
{
    Other,
    BlueBox,
    FTDI,
    NanoMIC,
    BarcodeScanner,
    ELMO,
    Agito,
    Emulation
}
