// Stand-in: root enums of Syncfusion.Blazor (replace the vendor's Theme, ExportType and
// SfScriptModules). Only the names the callers use.
namespace Syncfusion.Blazor
{
    public enum Theme
    {
        Material,
        MaterialDark,
        MaterialLight,
        Material3,
        Material3Dark,
        Fabric,
        FabricDark,
        Bootstrap,
        BootstrapDark,
        Bootstrap4,
        Bootstrap5,
        Bootstrap5Dark,
        HighContrast,
        HighContrastLight,
        Tailwind,
        TailwindDark,
        Tailwind3,
        Tailwind3Dark,
        Fluent,
        FluentDark,
        Fluent2,
        Fluent2Dark,
        Fluent2HighContrast,
    }

    /// <summary>Export formats of the data-visualisation components.</summary>
    public enum ExportType
    {
        PNG,
        JPEG,
        SVG,
        PDF,
        CSV,
        XLSX,
    }

    /// <summary>
    /// Script modules a component declares. Informative in the stand-in: each browser function is
    /// loaded from wwwroot/scripts/ by its name (see SfBaseUtils.InvokeMethod).
    /// </summary>
    [Flags]
    public enum SfScriptModules
    {
        None = 0,
        Base = 1,
        Popup = 2,
        PopupsBase = 4,
        AIAssistView = 8,
        SfInlineAIAssist = 16,
        RIBBON = 32,
        SfChart3D = 64,
        BlazorSankey = 128,
    }
}
