/*
 * Interface states; the default value 0 is NotInitialized.
 */
namespace Shared.Enums;

public enum UIStateEnums
{
    NotInitialized,
    Initialized,
    EmulationMode,
    DroppedInPositionPageState
}
