namespace Shared.Dtos;

/// <summary>
/// Wire representation of potentiometer info.
/// </summary>
/// <param name="Supported">True if the inverter reports a potentiometer block.</param>
/// <param name="Hidden">True if the potentiometer UI should be hidden.</param>
/// <param name="Inverted">True if potentiometer increase/decrease directions are inverted.</param>
/// <param name="Fine">Fine adjustment unit.</param>
/// <param name="Medium">Medium adjustment unit.</param>
/// <param name="Coarse">Coarse adjustment unit.</param>
/// <param name="Maximum">Maximum reachable potentiometer value.</param>
/// <param name="Step">Reported device step.</param>
public record PotentiometerInfoDto(
    bool Supported,
    bool Hidden,
    bool Inverted,
    int Fine,
    int Medium,
    int Coarse,
    int Maximum,
    int Step
);
