/*
 * Command bytes and parameter ids of the Quadro NCP protocol (frames 0xB0 <command> ... <XOR
 * checksum>). Each enum value goes on the wire as a byte. Values shown by Quadro_NCP's own reads
 * and writes and by Quadro_Communication's reply table are taken from there; the others, marked
 * "not in the code", follow the declaration order or the neighbouring ids and are to be checked
 * against the firmware's protocol table before they are used on a device.
 */
namespace BusinessLogicLayer.Encoders;

public static class QuadroNcpCommand
{
    /// <summary>
    /// The value is the command byte itself (0xB0 mode cs, 3-byte acknowledgement). Commands 5, 6
    /// and 7 are the free 3-byte-acknowledged ones; their order follows the switch methods (Mid
    /// last: the medium channel is optional).
    /// </summary>
    public enum EncoderResolutionMode : byte
    {
        Fine = 0x05,
        Coarse = 0x06,
        Mid = 0x07,
    }

    /// <summary>
    /// Byte after 0xB0 0x09. Not in the code: declaration order.
    /// </summary>
    public enum ResetKind : byte
    {
        Software = 0x00,
        Hardware = 0x01,
        Reset = 0x02,
    }

    /// <summary>
    /// Byte after 0xB0 0x13 0x58 0x37 0x25. Not in the code: declaration order.
    /// </summary>
    public enum ProtocolMode : byte
    {
        Ncp = 0x00,
        SsiNormal = 0x01,
    }

    /// <summary>
    /// Byte after 0xB0 0x21; also the byte index (8 × channel) in parameter 0x42.
    /// </summary>
    public enum PotentiometerChannel : byte
    {
        Fine = 0,
        Medium = 1,
        Coarse = 2,
    }

    /// <summary>
    /// Byte after 0xB0 0x21 channel. Not in the code: declaration order.
    /// </summary>
    public enum PotentiometerAction : byte
    {
        Up = 0,
        Down = 1,
        Save = 2,
    }

    /// <summary>
    /// The 24 error flag bits of 0xB0 0x0E (e2 e1 e0, bit 23 first); names as in
    /// Quadro_NCP.GetErrorBitNames (firmware below 4 / 4 and above).
    /// </summary>
    [Flags]
    public enum ErrorBits : uint
    {
        None = 0,
        EncoderSignals = 1u << 0,
        Memory = 1u << 1,
        Register = 1u << 2,
        Permission = 1u << 3,
        Checksum = 1u << 4,
        Ncp = 1u << 5,
        Command = 1u << 6,
        Fhrl = 1u << 7,
        Flrl = 1u << 8,
        Chrl = 1u << 9,
        Clrl = 1u << 10,
        Cfel = 1u << 11,
        NmShaftMovement = 1u << 12,
        WakeUpOutOfSection = 1u << 13,
        NmAlgorithmFailure = 1u << 14,
        MemoryInconsistency = 1u << 15,
        Switching = 1u << 16,
        Mhrl = 1u << 17,
        Mlrl = 1u << 18,
        RuntimeHrl = 1u << 19,
        RuntimeLrl = 1u << 20,
        VddOrMultiTurn = 1u << 21,
        General = 1u << 22,
        Aqb = 1u << 23,
    }

    /// <summary>
    /// Parameter addresses (0xB0 0x0B read / 0x0A write). "Position" is the fine channel, "Mid"
    /// the medium one, "MCaa" the coarse one.
    /// </summary>
    public enum ParameterId : byte
    {
        MCaaSineOffset = 0x00,
        MCaaCosineOffset = 0x01,
        CoarseEcr = 0x02,
        PositionSineOffset = 0x03,
        PositionCosineOffset = 0x04,
        FineEcr = 0x05,
        /// <summary>
        /// CAA (electrical shift between the fine and medium channels), on a 32768-count circle.
        /// </summary>
        MidEcr = 0x06,
        UserZeroPosition = 0x07,
        OutputResolution = 0x09,
        FirmwareId = 0x0D,
        ReverseRotation = 0x0F,
        BuiltInTest = 0x10,
        AutoCalibrationFlags = 0x16,
        LimitedSectionFlags = 0x19,
        MultiTurn = 0x26,
        MidSineOffset = 0x28,
        MidCosineOffset = 0x29,
        /// <summary>
        /// MAA (electrical shift between the medium and coarse channels).
        /// </summary>
        AutoPosApFmEcr = 0x2A,
        MediumEcr = 0x2B,
        /// <summary>
        /// Not in the code: next free id after the medium channel block.
        /// </summary>
        AutoPosApMode = 0x2D,
        /// <summary>
        /// Not in the code: follows AutoPosApMode.
        /// </summary>
        AutoPosApFineOnlyShift = 0x2E,
        /// <summary>
        /// Squared-radius limits (counts²), maximum then minimum, fine / medium / coarse.
        /// </summary>
        ApMaximumRadius = 52,
        ApminimumRadius = 53,
        MidMaximumRadius = 54,
        MidMinimumRadius = 55,
        MCaaMaximumRadius = 56,
        MCaaMinimumRadius = 57,
        /// <summary>
        /// Not in the code: the offset limits follow the radius limits, fine / medium / coarse.
        /// </summary>
        PositionOffsetLimit = 58,
        CaaOffsetLimit = 59,
        MCaaOffsetLimit = 60,
        Protocol = 0x40,
        SpecialFlags = 0x41,
        Potentiometers = 0x42,
    }
}
