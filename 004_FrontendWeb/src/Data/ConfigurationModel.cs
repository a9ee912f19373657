/*
 * Display preferences for the encoder views and built-in test results, with their default values.
 */
namespace Frontend.Web.Data;

public record ConfigurationModel {
    public bool AutoCollapse { get; set; } = false;
    public bool ShowLeftToRightViews { get; set; } = true;
    public bool FullEncoderIdentification { get; set; } = false;
    public bool BuiltInTestShowDetailedInformation { get; set; } = false;
    public bool BuiltInTestShowOnlyUsedBits { get; set; } = true;
    public bool BuiltInTestShowErrorsOnly { get; set; } = false;
    public bool BuiltInTestShowDescription { get; set; } = true;
    /// <summary>
    /// Starts with the Encoder Information card expanded; each card name is kept once.
    /// </summary>
    public HashSet<string> ExpandedPositionCards { get; set; } = new() { "Encoder Information" };
}
