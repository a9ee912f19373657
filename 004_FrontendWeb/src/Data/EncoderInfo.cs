/*
 * Text fields describing a connected encoder, each empty until set.
 */
namespace Frontend.Web.Data;

public class EncoderInfo {
    public string CatalogNumber { get; set; } = "";
    public string FW_Version { get; set; } = "";
    public string SerialNumber { get; set; } = "";
    public string Resulution { get; set; } = "";
}
