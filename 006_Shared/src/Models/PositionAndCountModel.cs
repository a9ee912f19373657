/*
 * Carries a position, its counts and a rotation counter. ToString shows Position to four decimals
 * and leaves out RotationCounter.
 */
namespace Shared.Models;

public class PositionAndCountModel : BaseModel
{
    public double Position { get; set; }
    public int Counts { get; set; }
    public int RotationCounter { get; set; }
    public override string ToString() => $"{Id}: Position={Position:F4}, Counts={Counts}";

}
