/*
 * One row of the product catalogue: an encoder model keyed by EncoderName (the family part of a
 * catalogue number, e.g. "VLP-140"), with its description texts, feature list ("a;b;c"), the four
 * specification sections ("Title;Value;Title;Value..."), and the image, drawing, guide and ATR paths.
 */
namespace Shared.DB;

public class EncoderProduct
{
    public int Id { get; set; }
    public string EncoderName { get; set; } = "";
    public string? FamilyCode { get; set; }
    public string? EncoderDescription1 { get; set; }
    public string? EncoderDescription2 { get; set; }
    public string? EncoderFeatures { get; set; }
    public string? EncoderUniqueValues { get; set; }
    public string? EncoderGeneral { get; set; }
    public string? EncoderMechanical { get; set; }
    public string? EncoderElectrical { get; set; }
    public string? EncoderEnvironmental { get; set; }
    public string? EncoderImage { get; set; }
    public string? ProductUrl { get; set; }
    public string? EncoderDrawing { get; set; }
    public string? ProductGuide { get; set; }
    public string? EncoderATR { get; set; }
}
