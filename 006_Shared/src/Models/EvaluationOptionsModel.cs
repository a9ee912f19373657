/*
 * Holds the evaluation settings for one encoder: protocol, resolution, frequency, bandwidth, shaft
 * counter and built-in test.
 */
using Shared.Enums;

namespace Shared.Models;

public class EvaluationOptionsModel : BaseModel
{
    public ProtocolType Protocol { get; set; }
    public int SelectedResolutionBits { get; set; }
    /// <summary>
    /// Defaults to true, so new options select 35 kHz.
    /// </summary>
    public bool WorkingFrequency35Khz { get; set; } = true;
    public string BandwidthValue { get; set; } = "default";
    public bool ShaftCounterSoftwareType { get; set; }
    public int ShaftCounterBits { get; set; }
    public bool BuiltInTestEnabled { get; set; }
}
