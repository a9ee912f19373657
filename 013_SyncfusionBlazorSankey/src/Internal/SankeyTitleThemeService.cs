/*
 * Picks the title font for a Sankey chart from the Theme given at construction. The GetFontStyle
 * getter switches on CurrentTheme and builds a new SankeyThemeTextStyle on every read, so a caller
 * that changes the returned object does not affect later reads or other callers.
 * SankeyThemeService reads this getter for both its title style and its title font key. Every
 * branch sets FontStyle to "Normal", so title keys differ only by weight and family.
 */
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Service class to handle theme related calculation for title component.
    /// </summary>
    public class SankeyTitleThemeService
    {
        /// <summary>
        /// Gets the current theme of the component.
        /// </summary>
        public Theme CurrentTheme { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SankeyTitleThemeService"/> class.
        /// </summary>
        /// <param name="theme">The current theme to be applied.</param>
        public SankeyTitleThemeService(Theme theme) => CurrentTheme = theme;

        /// <summary>
        /// Gets the theme-specific text style for the title.
        /// </summary>
        public SankeyThemeTextStyle GetFontStyle
        {
            // Nothing is cached: each read allocates a new style object, which keeps every result
            // independent at the cost of one small allocation per call.
            get
            {
                // Each case returns directly, so nothing falls through. Stacked labels such as
                // Bootstrap and Bootstrap4 share one style definition, and the order of the cases
                // does not affect which one matches.
                switch (CurrentTheme)
                {
                    // In the Material pair, both themes use 16px Roboto at weight 600; only the
                    // colour switches between the light and dark variants, and both colours are
                    // rgba values with alpha 0.87.
                    case Theme.Material:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Roboto",
                            FontWeight = "600",
                            FontColor = "rgba(0, 0, 0, 0.87)",
                            FontStyle = "Normal",
                        };
                    case Theme.MaterialDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Roboto",
                            FontWeight = "600",
                            FontColor = "rgba(255, 255, 255, 0.87)",
                            FontStyle = "Normal",
                        };
                    // Fabric and FabricDark use 16px Segoe UI at weight 600 and differ only in
                    // FontColor.
                    case Theme.Fabric:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#333333",
                            FontStyle = "Normal",
                        };
                    case Theme.FabricDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#DADADA",
                            FontStyle = "Normal",
                        };
                    // Bootstrap4 has no case of its own, so it gets the same Helvetica style as
                    // Bootstrap: 16px, weight 600, "#212529", with key "600_Normal_Helvetica".
                    case Theme.Bootstrap:
                    case Theme.Bootstrap4:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Helvetica",
                            FontWeight = "600",
                            FontColor = "#212529",
                            FontStyle = "Normal",
                        };
                    case Theme.BootstrapDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Helvetica",
                            FontWeight = "600",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal",
                        };
                    // Bootstrap5 drops to 14px while keeping weight 600. The 14px size is also
                    // used by the Tailwind and Fluent2 groups, and every other branch uses 16px.
                    case Theme.Bootstrap5:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "14px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#212529",
                            FontStyle = "Normal",
                        };
                    case Theme.Bootstrap5Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "14px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#DEE2E6",
                            FontStyle = "Normal",
                        };
                    // The Tailwind branches are the only ones at weight 500. TailwindDark and
                    // Tailwind3Dark share this branch, just as Tailwind and Tailwind3 share the
                    // next one.
                    case Theme.TailwindDark:
                    case Theme.Tailwind3Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "14px",
                            FontFamily = "Inter",
                            FontWeight = "500",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal",
                        };
                    case Theme.Tailwind:
                    case Theme.Tailwind3:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "14px",
                            FontFamily = "Inter",
                            FontWeight = "500",
                            FontColor = "#111827",
                            FontStyle = "Normal",
                        };
                    // Fluent and FluentDark keep the 16px Segoe UI style at weight 600 and change
                    // only the colour, so they share one font key, "600_Normal_Segoe UI".
                    case Theme.Fluent:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#201F1E",
                            FontStyle = "Normal",
                        };
                    case Theme.FluentDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#C8C6C4",
                            FontStyle = "Normal",
                        };
                    // Material3 returns to Roboto at 16px; its light and dark variants differ only
                    // in FontColor.
                    case Theme.Material3:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Roboto",
                            FontWeight = "600",
                            FontColor = "#1C1B1F",
                            FontStyle = "Normal",
                        };
                    case Theme.Material3Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Roboto",
                            FontWeight = "600",
                            FontColor = "#E6E1E5",
                            FontStyle = "Normal",
                        };
                    // Fluent2 and its dark and high-contrast variants all use 14px Segoe UI at
                    // weight 600, so they share a key but differ in colour.
                    case Theme.Fluent2:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "14px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#242424",
                            FontStyle = "Normal",
                        };
                    case Theme.Fluent2Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "14px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal",
                        };
                    // HighContrastLight is stacked with HighContrast, so it also gets "#FFFFFF"
                    // text at 16px.
                    case Theme.HighContrastLight:
                    case Theme.HighContrast:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal",
                        };
                    // Fluent2HighContrast returns exactly the same values as the Fluent2Dark
                    // branch: 14px Segoe UI, weight 600, "#FFFFFF".
                    case Theme.Fluent2HighContrast:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "14px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal",
                        };
                    // Themes without their own case get 16px Segoe UI, weight 600, colour
                    // "#424242"; with the parent's key format this gives "600_Normal_Segoe UI",
                    // the same key as the Fabric and Fluent titles.
                    default:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "16px",
                            FontFamily = "Segoe UI",
                            FontWeight = "600",
                            FontColor = "#424242",
                            FontStyle = "Normal",
                        };
                }
            }
        }
    }
}
