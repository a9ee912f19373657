/*
 * Holds auto-calibration progress and result flags, raising AutoCalibrationDataChanged whenever a
 * new state is accepted.
 */
using Shared.Enums;
using Shared.Models;

namespace Frontend.Web.Data;

public class AutoCalibrationState {
    /// <summary>
    /// Static, so every AutoCalibrationState instance reads and writes the same result flags and
    /// current state.
    /// </summary>
    private static bool isCalibrationSucceeded = false;
    private static bool isCalibrationStale = false;
    private static bool isCalibrationFailed = false;

    public bool AutoCalibrationCanceledbyUser { get; set; } = false;

    private static AutoCalibrationStateEnums currentState = AutoCalibrationStateEnums.NotInitialized;
    public AutoCalibrationStateEnums CurrentState {
        get { return currentState; }
        set {
            // After a user cancel, each assignment is replaced by Invalid and raises no event, so
            // listeners see no further progress until the flag is cleared.
            if (!this.AutoCalibrationCanceledbyUser) {
                currentState = value;
                this.AutoCalibrationDataChanged?.Invoke(this, value);
            }
            else {
                currentState = AutoCalibrationStateEnums.NotInitialized;
            }
        }
    }
    public event EventHandler<AutoCalibrationStateEnums> AutoCalibrationDataChanged = delegate { };

    public bool IsCalibrationSucceeded { get { return isCalibrationSucceeded; } set { isCalibrationSucceeded = value; } }
    public bool IsCalibrationStale { get { return isCalibrationStale; } set { isCalibrationStale = value; } }
    public bool IsCalibrationFailed { get { return isCalibrationFailed; } set { isCalibrationFailed = value; } }

    public AutoCalibrationModel AutoCalibrationModel { get; set; } = new AutoCalibrationModel();
}
