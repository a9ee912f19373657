using System.Collections.Generic;

namespace Shared.Dtos
{
    /// <summary>
    /// Full metadata required to drive the manual-calibration UI using the protocol's selected-channel semantics.
    /// </summary>
    /// <param name="Supported">true when the attached instrument firmware supports these commands</param>
    /// <param name="Message">additional status or safety message</param>
    /// <param name="ApMode">raw alarm-processing mode reported by the instrument</param>
    /// <param name="ThreeSpeed">whether the instrument is configured for three-speed operation</param>
    /// <param name="FineEcr">fine ECR in LSBs that was active during this page</param>
    /// <param name="MediumEcr">medium ECR in LSBs</param>
    /// <param name="CoarseEcr">coarse ECR in LSBs</param>
    /// <param name="Channels">currently existing manual-calibration channels</param>
    /// <param name="CaaStageAvailable">true when the firmware exposes a written CAA-before measurement command</param>
    /// <param name="CaaBeforeDeg">current CAA before value</param>
    /// <param name="MaaBeforeDeg">current MAA before value when reported, otherwise null</param>
    /// <param name="RecommendedCaaPoints">the maximum CAA point count allowed by this page</param>
    /// <param name="DefaultSamplesPerChannel">default repetition count from the reference protocol</param>
    public record ManualCalibrationInfoDto(
        bool Supported,
        string Message,
        int ApMode,
        bool ThreeSpeed,
        int FineEcr,
        int MediumEcr,
        int CoarseEcr,
        List<ManualCalibrationChannelDto> Channels,
        bool CaaStageAvailable,
        double CaaBeforeDeg,
        double? MaaBeforeDeg,
        int RecommendedCaaPoints,
        int DefaultSamplesPerChannel);
}
