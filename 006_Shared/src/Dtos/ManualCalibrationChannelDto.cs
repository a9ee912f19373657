using Shared.Enums;

namespace Shared.Dtos
{
    /// <summary>
    /// Describes a single manual-calibration channel's current state and the protocol limits used by the UI.
    /// </summary>
    /// <param name="Channel">sample channel being calibrated</param>
    /// <param name="Sampled">whether the instrument reports that this channel has already been sampled</param>
    /// <param name="MinRadiusMv">minimum sine/cosine radius allowed by the reference protocol</param>
    /// <param name="MaxRadiusMv">maximum sine/cosine radius allowed by the reference protocol</param>
    /// <param name="OffsetLimitMv">maximum allowed sine/cosine offset in mV</param>
    /// <param name="SineOffsetBeforeMv">current sine offset in mV</param>
    /// <param name="CosineOffsetBeforeMv">current cosine offset in mV</param>
    public record ManualCalibrationChannelDto(
        ChannelType Channel,
        bool Sampled,
        double MinRadiusMv,
        double MaxRadiusMv,
        double OffsetLimitMv,
        double SineOffsetBeforeMv,
        double CosineOffsetBeforeMv);
}
