/*
 * Holds the stepper's current step in a static field, so every instance shares it, and raises
 * StepChanged on each set.
 */
namespace Frontend.Web.Data;

public class StepperState
{
    public event EventHandler<int> StepChanged = (sender, value) => { };

    private static int currentStep = -1;
    public int CurrentStep
    {
        get => currentStep;
        set
        {
            currentStep = value;
            StepChanged?.Invoke(this, value);
        }
    }
}
