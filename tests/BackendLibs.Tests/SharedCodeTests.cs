/*
 * Checks the static helpers in Utilities with fixed inputs: counts to a position in each unit and
 * back, counts to millivolts, resolution text parsing, ASCII packed into parameter words,
 * catalogue family extraction, the XOR frame checksum, and the CRC.
 */
using Shared.Code;
using Shared.Enums;

namespace BackendLibs.Tests;

public class SharedCodeTests
{
    [Theory]
    [InlineData(131072, 19, PositionUnit.Degree, 90.0)]
    [InlineData(262144, 19, PositionUnit.Radian, Math.PI)]
    [InlineData(1234, 19, PositionUnit.Counts, 1234.0)]
    [InlineData(16384, 16, PositionUnit.Mils, 1600.0)]
    public void CountsConvertToTheUnit(int counts, int bits, PositionUnit unit, double expected)
    {
        // At 19 bits a turn is 524288 counts, so 131072 is a quarter turn (90°) and 262144 is half
        // a turn (π). At 16 bits, 16384 of 65536 is a quarter of 6400 mils, which gives 1600.
        // Counts come back unchanged.
        Assert.Equal(expected, Utilities.ConvertCountsToPosition(counts, bits, unit), 6);
    }

    [Fact]
    public void PositionAndVoltageConversions()
    {
        // This is the inverse of the first theory row: 90° at 19 bits gives 131072.
        Assert.Equal(131072, Utilities.ConvertPositionToCounts(90.0, 19));
        // 1000 counts × 0.000125 V = 0.125 V, which is 125 mV.
        Assert.Equal(125.0, Utilities.ConvertCountToMilliVolt(1000, 0.000125), 9);
        // 4178 counts × 7.18e-5 V = 300.00 mV; the integer form rounds.
        Assert.Equal(300, Utilities.ConvertCountToMilliVolt1(4178, 7.1806618e-05));
        // The number of bits is read from either text form.
        Assert.Equal(19, Utilities.ConvertResolutionStringToInt("19 bit"));
        Assert.Equal(19, Utilities.ConvertResolutionStringToInt("524288 CPR (19 bits)"));
        // Empty text gives 0.
        Assert.Equal(0, Utilities.ConvertResolutionStringToInt(""));
    }

    [Fact]
    public void CatalogTexts()
    {
        // Parameter words pack up to four ASCII characters, most significant byte first.
        Assert.Equal("S0", Utilities.NumToString(21296));
        // 21296 is 0x5330, whose two bytes read "S0"; 0x564C50 has three bytes, so the text has
        // three characters.
        Assert.Equal("VLP", Utilities.NumToString(0x564C50));
        // The family is the text up to the second dash; text with no dash comes back whole, and
        // null gives an empty string.
        Assert.Equal("VLP-140", Utilities.GetFamilyTypeFromCatalogNumber("VLP-140-SH-S0-EVL"));
        Assert.Equal("DL", Utilities.GetFamilyTypeFromCatalogNumber("DL"));
        Assert.Equal("", Utilities.GetFamilyTypeFromCatalogNumber(null));
    }

    [Fact]
    public void ChecksumsOfTheEncoderLinks()
    {
        byte[] frame = Utilities.AppendChecksum(new byte[] { 0xB0, 0x0B, 0x45 });
        // The checksum byte is the XOR of all preceding bytes.
        Assert.Equal(new byte[] { 0xB0, 0x0B, 0x45, 0xB0 ^ 0x0B ^ 0x45 }, frame);
        Assert.True(Utilities.VerifyChecksum(frame));
        // Flipping a single bit of a data byte breaks the checksum.
        frame[2] ^= 0x01;
        Assert.False(Utilities.VerifyChecksum(frame));
        // A one-byte frame has no checksum to verify and is refused.
        Assert.False(Utilities.VerifyChecksum(new byte[] { 0xB0 }));

        // CRC-16/CCITT-FALSE check value, over the first length bytes only.
        byte[] text = System.Text.Encoding.ASCII.GetBytes("123456789XX");
        // The length of 9 leaves the trailing XX out of the CRC.
        Assert.Equal(0x29B1, Utilities.CalculateCRC(text, 9));
    }
}
