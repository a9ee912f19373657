/*
 * Records multi-turn support and presence, two flag bits and a byte Size.
 */
namespace Shared.Models;

public class MultiTurnModel : BaseModel
{
    public bool Supported { get; set; }
    public bool Exists { get; set; }
    public bool Bit00 { get; set; }
    public bool Bit01 { get; set; }
    public byte Size { get; set; }
}
