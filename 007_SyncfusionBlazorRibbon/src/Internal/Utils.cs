/*
 * Small helpers shared by the ribbon's render code.
 */
namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Helpers of the Ribbon render code.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// True when tooltip settings are given and have a title, content or icon to show.
        /// </summary>
        internal static bool IsTooltipItem(RibbonTooltipSettings? settings)
        {
            return settings != null && (!string.IsNullOrEmpty(settings.Title) || !string.IsNullOrEmpty(settings.Content) || !string.IsNullOrEmpty(settings.IconCss));
        }
    }
}
