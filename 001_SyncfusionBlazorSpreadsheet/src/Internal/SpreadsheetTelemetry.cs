/*
 * Reports that the spreadsheet component is in use, or that a named feature was used, to the
 * Telemetry service. Each call first checks whether telemetry is on and whether the feature still
 * needs reporting. It then reads the assembly name and version once under a shared lock and reuses
 * them in the options for every report.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Syncfusion.Telemetry;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal static class SpreadsheetTelemetry
    {
        /// <summary>
        /// Guards the one-time assembly lookup and the Track calls, so concurrent callers never
        /// read half-set name and version fields.
        /// </summary>
        private static readonly object _telemetrySync = new object();
        private static bool _telemetryConfigured;
        private static string _assemblyName;
        private static string _sdkVersion;

        /// <summary>
        /// Tracking depends on FeatureList.Add returning false for a name already present, so only
        /// the first use of a non-empty name is reported.
        /// </summary>
        private static bool IsTrackFeatureRequired(SfSpreadsheet spreadsheet, string featureName)
        {
            return !string.IsNullOrEmpty(featureName) && spreadsheet.FeatureList.Add(featureName);
        }

        internal static void LogTelemetry(SfSpreadsheet spreadsheet, bool isFeature, string featureName)
        {
            // The enabled flag is checked first, so feature names are never added to FeatureList
            // while telemetry is off.
            if (!Syncfusion.Telemetry.Telemetry.IsTelemetryEnabled || (isFeature && !IsTrackFeatureRequired(spreadsheet, featureName)))
            {
                return;
            }

            lock (_telemetrySync)
            {
                if (!_telemetryConfigured)
                {
                    if (string.IsNullOrEmpty(_assemblyName) || string.IsNullOrEmpty(_sdkVersion))
                    {
                        Assembly assembly = typeof(SfSpreadsheet).Assembly;
                        if (assembly != null)
                        {
                            AssemblyName assemblyDetails = assembly.GetName();
                            if (assemblyDetails != null && assemblyDetails.Name != null && assemblyDetails.Version != null)
                            {
                                _assemblyName = assemblyDetails.Name.ToString();
                                _sdkVersion = assemblyDetails.Version.ToString();
                            }
                        }
                    }

                    // The flag is set even when the name or version could not be read, so the
                    // lookup runs at most once.
                    _telemetryConfigured = true;
                }

                var options = new Syncfusion.Telemetry.TelemetryOptions
                {
                    AssemblyName = _assemblyName,
                    SdkVersion = _sdkVersion,
                    SdkName = "SpreadsheetEditorSDK"
                };
                if (isFeature)
                {
                    Syncfusion.Telemetry.Telemetry.TrackFeature(featureName, ComponentName.Spreadsheet, options);
                }
                else
                {
                    Syncfusion.Telemetry.Telemetry.TrackComponent(ComponentName.Spreadsheet, options);
                }
            }
        }
    }
}
