/*
 * Three boolean flags: support, limited-section state, and whether the limited section is the
 * default.
 */
namespace Shared.Dtos;

public record CalibrationMeasurementRangeDto(bool Supported, 
    bool LimitedSection, 
    bool LimitedSectionByDefault);
