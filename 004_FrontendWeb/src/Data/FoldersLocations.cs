/*
 * Holds a settable folder path for encoder PDF files, defaulting to wwwroot/.
 */
namespace Frontend.Web.Data;
public class FoldersLocations
{
    public string EncodersPDFFolder { get; set; } = "wwwroot/";
}
