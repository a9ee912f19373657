using System.Collections.Generic;
using Shared.Enums;

namespace Shared.Dtos;

/// <summary>
/// Fortschrittsstatus der manuellen Vermessung der Nullpunktversätze eines
/// Lagegeberkanals. Reines Status-DTO.
/// </summary>
/// <param name="Channel">Kanal, den dieser Status betrifft.</param>
/// <param name="Collected">Anzahl der bislang erfassten Messpunkte für diesen Kanal.</param>
/// <param name="Required">Anzahl der benötigten Messpunkte.</param>
/// <param name="Points">Detailergebnisse der erfassten Messpunkte.</param>
/// <param name="SineOffsetAfterMv">Sinus-Nullpunktversatz des Kanals;
/// <see langword="null"/>, solange kein Wert vorliegt.</param>
/// <param name="CosineOffsetAfterMv">Cosinus-Nullpunktversatz des Kanals;
/// <see langword="null"/>, solange kein Wert vorliegt.</param>
public record ManualCalibrationOffsetsChannelDto(
    ChannelType Channel,
    int Collected,
    int Required,
    List<ManualCalibrationPointDto> Points,
    double? SineOffsetAfterMv,
    double? CosineOffsetAfterMv);

/// <summary>
/// Fortschrittsstatus der manuellen Nullpunktversatz-Vermessung beider
/// Lagegeberkanäle.
/// </summary>
/// <param name="Phase">Ablaufphase.</param>
/// <param name="CurrentChannel">Kanal, dessen Messreihe gerade läuft.</param>
/// <param name="RotateWarning">Gibt an, ob ein Drehhinweis angezeigt werden soll.</param>
/// <param name="Message">Benutzerführung.</param>
/// <param name="Error">Fehlermeldung, falls der Ablauf scheitert; null im Erfolgsfall.</param>
/// <param name="Channels">Fortschrittsstatus der einzelnen Kanäle.</param>
public record ManualCalibrationOffsetsStatusDto(
    ManualCalibrationPhase Phase,
    ChannelType CurrentChannel,
    bool RotateWarning,
    string? Message,
    string? Error,
    List<ManualCalibrationOffsetsChannelDto> Channels);

/// <summary>
/// Fortschrittsstatus der manuellen Clock-Asymmetry-Vermessung eines
/// Lagegeberkanals. Reines Anzeige-DTO.
/// </summary>
/// <param name="Phase">Ablaufphase.</param>
/// <param name="Mode">Messvariante.</param>
/// <param name="Sampled">Anzahl der bislang erfassten Messpunkte für den aktuellen Lauf.</param>
/// <param name="Total">Größe des Messsatzes.</param>
/// <param name="IncrementalPositionDeg">Winkelposition beim erfassten Punkt in Grad.</param>
/// <param name="NextPositionText">Für Benutzerführung lesbarer Text der als nächstes anzufahrenden Position.</param>
/// <param name="ContinueEnabled">Gibt an, ob der Ablauf fortgesetzt werden kann.</param>
/// <param name="StopEnabled">Gibt an, ob die Aufzeichnung abgebrochen werden kann.</param>
/// <param name="Message">Benutzerführung.</param>
/// <param name="ShaftMovementMessage">Benutzerführung zur Wellenbewegung.</param>
/// <param name="SlipLimitReached">Gibt an, ob die Schlupfgrenze erreicht wurde.</param>
/// <param name="Error">Fehlermeldung, falls der Ablauf scheitert; null im Erfolgsfall.</param>
/// <param name="CaaAfterDeg">Ergebniswert in Grad; <see langword="null"/>, solange kein Wert vorliegt.</param>
/// <param name="MaaAfterDeg">Ergebniswert in Grad; <see langword="null"/>, solange kein Wert vorliegt.</param>
public record ManualCalibrationCaaStatusDto(
    ManualCalibrationPhase Phase,
    ManualCalibrationCaaMode Mode,
    int Sampled,
    int Total,
    double IncrementalPositionDeg,
    string? NextPositionText,
    bool ContinueEnabled,
    bool StopEnabled,
    string? Message,
    string? ShaftMovementMessage,
    bool SlipLimitReached,
    string? Error,
    double? CaaAfterDeg,
    double? MaaAfterDeg);

/// <summary>
/// Allgemeines Ergebnis einer ausgelösten Kalibrieraktion.
/// </summary>
/// <param name="Success">True, wenn die Aktion erfolgreich war.</param>
/// <param name="Message">Erfolgs- oder Fehlermeldung.</param>
public record ManualCalibrationResultDto(bool Success, string Message);
