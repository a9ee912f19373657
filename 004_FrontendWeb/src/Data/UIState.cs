/*
 * Holds the UI state enum in a static field shared by all instances and raises DataChanged on each
 * set; LastReadingType is static too but raises no event.
 */
using Shared.Enums;
using System;

namespace Frontend.Web.Data;

public class UIState
{
    public event EventHandler<Shared.Enums.UIStateEnums> DataChanged = (sender, value) => { };
    static Shared.Enums.UIStateEnums currentState;
    public Shared.Enums.UIStateEnums CurrentState
    {
        get => currentState;
        set
        {
            currentState = value;
            DataChanged?.Invoke(this, value);
        }
    }
    // Which reading the user last triggered.
    public static PositionReadingType LastReadingType { get; set; }
}
