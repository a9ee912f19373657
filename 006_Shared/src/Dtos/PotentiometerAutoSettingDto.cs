namespace Shared.Dtos;

/// <summary>
/// Result of the potentiometer auto setting of one channel.
/// </summary>
/// <param name="Success">True if a level with the radius inside the limits was found and set.</param>
/// <param name="Message">Text for the user.</param>
/// <param name="Level">Potentiometer level that was set.</param>
/// <param name="Radius">Signal radius (mV) at that level.</param>
/// <param name="Target">Radius (mV) that was aimed at, mid-way between the limits.</param>
/// <param name="LowLimit">Lower radius limit (mV).</param>
/// <param name="HighLimit">Upper radius limit (mV).</param>
public record PotentiometerAutoSettingDto(
    bool Success,
    string Message,
    int Level,
    double Radius,
    double Target,
    double LowLimit,
    double HighLimit
);
