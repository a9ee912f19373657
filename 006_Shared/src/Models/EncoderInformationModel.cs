/*
 * Describes one encoder under the inherited Id. It holds the firmware version, catalog and serial
 * numbers and resolution, plus catalog details such as family, image, descriptions and document
 * references. Every field is a string, so Resolution must be parsed before it can be used as a bit
 * count.
 */
namespace Shared.Models;

/// <summary>
/// Information related to the encoder.
/// </summary>
public class EncoderInformationModel : BaseModel
{
    /// <summary>
    /// Firmware Version.
    /// </summary>
    public string FW_Version { get; set; } = default!;

    /// <summary>
    /// Commertial catalog number.
    /// </summary>
    public string CatalogNumber { get; set; } = default!;

    /// <summary>
    /// Serial Number.
    /// </summary>
    public string SerialNumber { get; set; } = null!;

    /// <summary>
    /// Resolution bits.
    /// </summary>
    public string Resolution { get; set; } = default!;

    /// <summary>
    /// Like the fields above, these start as null, because default! only silences the nullable
    /// warning.
    /// </summary>
    public string Family { get; set; } = default!;
    public string ImageName { get; set; } = default!;
    public string Description1 { get; set; } = default!;
    public string Description2 { get; set; } = default!;
    public string ProductGuide { get; set; } = default!;
    public string Drawing { get; set; } = default!;
    public string ATR { get; set; } = default!;
}
