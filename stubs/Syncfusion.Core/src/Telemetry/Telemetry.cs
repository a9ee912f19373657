// Stand-in: Syncfusion.Telemetry (replaces the vendor's usage telemetry). Telemetry is off:
// IsTelemetryEnabled is false and the Track calls send nothing.
namespace Syncfusion.Telemetry
{
    /// <summary>Component names the callers report under.</summary>
    public enum ComponentName
    {
        Spreadsheet,
    }

    public class TelemetryOptions
    {
        public string AssemblyName { get; set; }

        public string SdkVersion { get; set; }

        public string SdkName { get; set; }
    }

    public static class Telemetry
    {
        /// <summary>Always false: nothing is collected or sent.</summary>
        public static bool IsTelemetryEnabled => false;

        /// <summary>Does nothing (telemetry is off).</summary>
        public static void TrackComponent(ComponentName component, TelemetryOptions options)
        {
        }

        /// <summary>Does nothing (telemetry is off).</summary>
        public static void TrackFeature(string featureName, ComponentName component, TelemetryOptions options)
        {
        }
    }
}
