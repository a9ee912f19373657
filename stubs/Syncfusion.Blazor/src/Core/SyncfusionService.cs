// Stand-in: Syncfusion.Blazor.SyncfusionService, SyncfusionBlazorOptions, GlobalAnimationMode and
// the AddSyncfusionBlazor registration call (replace the vendor's service and options).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Syncfusion.Blazor
{
    /// <summary>Whether components animate.</summary>
    public enum GlobalAnimationMode
    {
        Default,
        Enable,
        Disable,
    }

    public class SyncfusionBlazorOptions
    {
        public bool EnableRtl { get; set; }

        public bool EnableRippleEffect { get; set; }

        public GlobalAnimationMode Animation { get; set; } = GlobalAnimationMode.Default;
    }

    /// <summary>Per-circuit state shared by the components.</summary>
    public partial class SyncfusionService
    {
        public SyncfusionService()
        {
        }

        public SyncfusionService(SyncfusionBlazorOptions options)
        {
            this.options = options ?? new SyncfusionBlazorOptions();
        }

        public SyncfusionBlazorOptions options { get; set; } = new SyncfusionBlazorOptions();

        /// <summary>True on touch devices; the stand-in serves the desktop layout.</summary>
        public bool IsDeviceMode { get; set; }

        /// <summary>Counted by data-visualisation components as they render.</summary>
        public int ComponentCount { get; set; }

        /// <summary>Set by the first component that rendered the ModuleInitComponent.</summary>
        public bool IsModuleInitComponentInitialized { get; set; }
    }

    public static partial class SyncfusionBlazorExtensions
    {
        /// <summary>Registers the service and the string localizer the components inject.</summary>
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services, Action<SyncfusionBlazorOptions> configure = null)
        {
            var options = new SyncfusionBlazorOptions();
            configure?.Invoke(options);
            services.TryAddSingleton(options);
            services.TryAddScoped(provider => new SyncfusionService(provider.GetRequiredService<SyncfusionBlazorOptions>()));
            services.TryAddSingleton<ISyncfusionStringLocalizer, SyncfusionStringLocalizer>();
            services.TryAddScoped<Popups.SfDialogService>();
            return services;
        }
    }
}
