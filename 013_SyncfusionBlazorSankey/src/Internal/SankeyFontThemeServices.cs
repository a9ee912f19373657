/*
 * The theme fonts of the node labels, subtitle, legend texts and legend title, and the node
 * palette. The fonts take the family and colour of the theme's title at their own size and
 * weight; each getter builds a new style object. The palette is never empty: the node renderer
 * divides by its length.
 */
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Node label font: the family, colour and style of the theme's title, at 12px and weight 400.
    /// </summary>
    public class SankeyLabelThemeService
    {
        /// <summary>
        /// Set only by the constructor. Each getter reads it at the moment it is called.
        /// </summary>
        public Theme CurrentTheme { get; private set; }

        public SankeyLabelThemeService(Theme theme) => CurrentTheme = theme;

        /// <summary>
        /// Each read of this property builds a new style object through ThemeFont, so changing a
        /// returned object has no effect on later reads.
        /// </summary>
        public SankeyThemeTextStyle GetFontStyle => SankeyHelper.ThemeFont(CurrentTheme, "12px", "400");
    }

    /// <summary>
    /// Subtitle font: 14px at weight 400, the largest size of these services.
    /// </summary>
    public class SankeySubtitleThemeService
    {
        public Theme CurrentTheme { get; private set; }

        public SankeySubtitleThemeService(Theme theme) => CurrentTheme = theme;

        public SankeyThemeTextStyle GetFontStyle => SankeyHelper.ThemeFont(CurrentTheme, "14px", "400");
    }

    public class SankeyLegendThemeService
    {
        public Theme CurrentTheme { get; private set; }

        public SankeyLegendThemeService(Theme theme) => CurrentTheme = theme;

        public SankeyThemeTextStyle GetFontStyle => SankeyHelper.ThemeFont(CurrentTheme, "12px", "400");
    }

    /// <summary>
    /// The legend title differs from the legend text only in weight, 600 against 400.
    /// </summary>
    public class SankeyLegendTitleThemeService
    {
        public Theme CurrentTheme { get; private set; }

        public SankeyLegendTitleThemeService(Theme theme) => CurrentTheme = theme;

        public SankeyThemeTextStyle GetFontStyle => SankeyHelper.ThemeFont(CurrentTheme, "12px", "600");
    }

    public class SankeyNodeThemeService
    {
        public Theme CurrentTheme { get; private set; }

        public SankeyNodeThemeService(Theme theme) => CurrentTheme = theme;

        /// <summary>
        /// Returns a new array on every call, so callers may change it. Light and dark variants of
        /// a theme share one palette.
        /// </summary>
        public string[] GetNodeColors()
        {
            // A theme not named in any case gets the default palette. Every branch returns exactly
            // ten colours, so the array is never empty.
            switch (CurrentTheme)
            {
                case Theme.Material:
                case Theme.MaterialDark:
                    return new[] { "#00BDAE", "#404041", "#357CD2", "#E56590", "#F8B883", "#70AD47", "#DD8ABD", "#7F84E8", "#7BB4EB", "#EA7A57" };
                case Theme.Fabric:
                case Theme.FabricDark:
                    return new[] { "#4472C4", "#ED7D31", "#FFC000", "#70AD47", "#5B9BD5", "#C1C1C1", "#6F6FE2", "#E269AE", "#9E480E", "#997300" };
                case Theme.Bootstrap:
                case Theme.BootstrapDark:
                case Theme.Bootstrap4:
                case Theme.Bootstrap5:
                case Theme.Bootstrap5Dark:
                    return new[] { "#6355C7", "#FFB400", "#2196F5", "#F7523F", "#963C70", "#4BE0BC", "#FD7400", "#C9E422", "#DE3D8A", "#162F88" };
                case Theme.HighContrast:
                case Theme.HighContrastLight:
                case Theme.Fluent2HighContrast:
                    return new[] { "#79ECE4", "#E98272", "#DFE6B6", "#C6E773", "#BA98FF", "#FA83C3", "#00C27A", "#43ACEF", "#D681EF", "#D8BC6E" };
                case Theme.Tailwind:
                case Theme.TailwindDark:
                case Theme.Tailwind3:
                case Theme.Tailwind3Dark:
                    return new[] { "#5A61F6", "#65A30D", "#334155", "#14B8A6", "#8B5CF6", "#0369A1", "#F97316", "#9333EA", "#F59E0B", "#15803D" };
                // Nine of the Bootstrap group's colours, in a different order, with one of them
                // replaced.
                case Theme.Material3:
                case Theme.Material3Dark:
                    return new[] { "#6355C7", "#00AEE0", "#FFB400", "#F7523F", "#963C70", "#FD7400", "#4BE0BC", "#2196F5", "#DE3D8A", "#162F88" };
                default:
                    return new[] { "#1AC9E6", "#DA4CB2", "#EDBB40", "#AF4BCF", "#FF7266", "#1BD565", "#EE993D", "#5887FF", "#EC548D", "#7D39C0" };
            }
        }
    }
}
