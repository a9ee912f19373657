/*
 * The front end's version and build, read once from its assembly, and the backend's version, which
 * GeneralClient caches here after the first read (empty until then).
 */
using System.Reflection;

namespace Frontend.Web.Data;

public class AppVersion
{
    private static readonly Assembly Assembly = typeof(AppVersion).Assembly;

    public static string ApplicationVersion { get; } =
        Assembly.GetName().Version?.ToString(3) ?? "0.0.0";

    /// <summary>The full informational version (with any source revision suffix).</summary>
    public static string ApplicationBuild { get; } =
        Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
        ?? Assembly.GetName().Version?.ToString() ?? "0";

    public static string BackendVersion { get; set; } = "";
}
