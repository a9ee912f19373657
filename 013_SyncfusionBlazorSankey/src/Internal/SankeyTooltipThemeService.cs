/*
 * Supplies the tooltip's text style and area colours for one Theme that is fixed when the object
 * is built. The constructor stores the theme and immediately runs GetTooltipAreaStyle, which fills
 * the private background, border colour and border width through SetThemeAreaStyle. Only the
 * background is exposed, through GetBackgroundColor, which SankeyThemeService reads as the tooltip
 * fill. GetFontStyle is computed from the theme on every read. For each theme, the font colour in
 * one switch and the fill in the other are chosen as a pair, so a change to one should be checked
 * against the other.
 */
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Service class to handle theme related calculation for tooltip component
    /// </summary>
    public class SankeyTooltipThemeService
    {
        /// <summary>
        /// Color for the area.
        /// </summary>
        private string BackgroundColor { get; set; }

        /// <summary>
        /// Color for border.
        /// </summary>
        private string BorderColor { get; set; }

        /// <summary>
        /// Width for border.
        /// </summary>
        private int BorderWidth { get; set; }

        /// <summary>
        /// Gets the current theme of the component.
        /// </summary>
        public Theme CurrentTheme { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SankeyTooltipThemeService"/> class.
        /// </summary>
        /// <param name="theme">The current theme to be applied.</param>
        public SankeyTooltipThemeService(Theme theme)
        {
            // The theme must be stored before GetTooltipAreaStyle runs, because that method
            // switches on CurrentTheme.
            CurrentTheme = theme;
            // Resolving the area style here means GetBackgroundColor is ready as soon as the
            // object exists; without this call it would return an empty string.
            this.GetTooltipAreaStyle();
        }

        /// <summary>
        /// Gets the theme-specific text style for the tooltip.
        /// </summary>
        public SankeyThemeTextStyle GetFontStyle
        {
            // Builds a new SankeyThemeTextStyle on each read and caches nothing, so a caller can
            // change the returned object without affecting later reads.
            get
            {
                // Every tooltip font is 12px at weight 400 with style "Normal"; only the family
                // and colour vary by theme. The parent's tooltip key therefore depends on the
                // family alone, for example "400_Normal_Roboto" for all three Material themes. As
                // in the area switch, stacked labels share a branch and there is no fall-through.
                switch (CurrentTheme)
                {
                    case Theme.Material:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Roboto",
                            FontWeight = "400",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal"
                        };
                    // MaterialDark pairs "rgba(18, 18, 18, 1)" text with the "#F4F4F4" fill that
                    // GetTooltipAreaStyle sets for the same theme.
                    case Theme.MaterialDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Roboto",
                            FontWeight = "400",
                            FontColor = "rgba(18, 18, 18, 1)",
                            FontStyle = "Normal"
                        };
                    case Theme.Fabric:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal"
                        };
                    case Theme.FabricDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#DADADA",
                            FontStyle = "Normal"
                        };
                    // Bootstrap4 shares Bootstrap's Helvetica Neue style, just as it shares
                    // Bootstrap's branch in GetTooltipAreaStyle.
                    case Theme.Bootstrap:
                    case Theme.Bootstrap4:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Helvetica Neue",
                            FontWeight = "400",
                            FontColor = "#F9FAFB",
                            FontStyle = "Normal"
                        };
                    // BootstrapDark's text "#1A1A1A" sits on the "#F4F4F4" fill that it shares
                    // with MaterialDark in the area switch.
                    case Theme.BootstrapDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Helvetica Neue",
                            FontWeight = "400",
                            FontColor = "#1A1A1A",
                            FontStyle = "Normal"
                        };
                    case Theme.Bootstrap5:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal"
                        };
                    case Theme.Bootstrap5Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#212529",
                            FontStyle = "Normal"
                        };
                    // Tailwind and Tailwind3 share "#F9FAFB" text, set on their shared "#111827"
                    // fill.
                    case Theme.Tailwind:
                    case Theme.Tailwind3:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Inter",
                            FontWeight = "400",
                            FontColor = "#F9FAFB",
                            FontStyle = "Normal"
                        };
                    case Theme.TailwindDark:
                    case Theme.Tailwind3Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Inter",
                            FontWeight = "400",
                            FontColor = "#1F2937",
                            FontStyle = "Normal"
                        };
                    // The Fluent text colour "#323130" is the same value used as the Fluent
                    // tooltip border colour, with the fill set to "#FFFFFF".
                    case Theme.Fluent:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#323130",
                            FontStyle = "Normal"
                        };
                    case Theme.FluentDark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#F3F2F1",
                            FontStyle = "Normal"
                        };
                    // Material3 and Material3Dark reuse each other's colours: the light theme's
                    // text "#F4EFF4" is the dark theme's border, and the dark theme's text
                    // "#313033" is the light theme's fill.
                    case Theme.Material3:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Roboto",
                            FontWeight = "400",
                            FontColor = "#F4EFF4",
                            FontStyle = "Normal"
                        };
                    case Theme.Material3Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Roboto",
                            FontWeight = "400",
                            FontColor = "#313033",
                            FontStyle = "Normal"
                        };
                    case Theme.Fluent2:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#242424",
                            FontStyle = "Normal"
                        };
                    case Theme.Fluent2Dark:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal"
                        };
                    // HighContrastLight and HighContrast share "#000000" text, set on their shared
                    // "#FFFFFF" fill.
                    case Theme.HighContrastLight:
                    case Theme.HighContrast:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#000000",
                            FontStyle = "Normal"
                        };
                    // Fluent2HighContrast uses the same text values as Fluent2Dark, and in the
                    // area switch it also shares that theme's "#292929" fill.
                    case Theme.Fluent2HighContrast:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal"
                        };
                    // Themes without their own case get 12px Segoe UI in "#FFFFFF", paired with
                    // the default "#000000" fill set in GetTooltipAreaStyle.
                    default:
                        return new SankeyThemeTextStyle()
                        {
                            FontSize = "12px",
                            FontFamily = "Segoe UI",
                            FontWeight = "400",
                            FontColor = "#FFFFFF",
                            FontStyle = "Normal"
                        };
                }
            }
        }

        /// <summary>
        /// Tooltip Theme service for Area background.
        /// </summary>
        /// <param name="backgroundColor">The background color.</param>
        /// <param name="borderColor">The border color.</param>
        /// <param name="borderWidth">The border width.</param>
        private void SetThemeAreaStyle(string backgroundColor, string borderColor, int borderWidth)
        {
            // Writes all three area values in one call, so a single switch branch fully defines
            // the area style and no value is left over from another theme.
            BackgroundColor = backgroundColor;
            BorderColor = borderColor;
            BorderWidth = borderWidth;
        }

        /// <summary>
        /// Gets the Tooltip fill color.
        /// </summary>
        public string GetBackgroundColor
        {
            get
            {
                // Every branch of GetTooltipAreaStyle writes a literal, so after construction this
                // returns that literal; the empty-string fallback only covers a background that
                // was never set.
                return this.BackgroundColor ?? string.Empty;
            }
        }

        /// <summary>
        /// Sets the Tooltip area background and border style for the current theme.
        /// </summary>
        public void GetTooltipAreaStyle()
        {
            // Chooses the fill, border colour and border width for each theme. Every branch passes
            // width 1, so only the colours vary. Calling this again repeats the same assignment,
            // because CurrentTheme is only set in the constructor.
            switch (CurrentTheme)
            {
                // Material and Fabric get identical values ("#000816" fill, "#ffffff" border) but
                // keep separate cases.
                case Theme.Material:
                    this.SetThemeAreaStyle("#000816", "#ffffff", 1);
                    break;
                case Theme.MaterialDark:
                    this.SetThemeAreaStyle("#F4F4F4", "#282727", 1);
                    break;
                case Theme.Fabric:
                    this.SetThemeAreaStyle("#000816", "#ffffff", 1);
                    break;
                case Theme.FabricDark:
                    this.SetThemeAreaStyle("#A19F9D", "#282727", 1);
                    break;
                // Bootstrap and Bootstrap4 are stacked, so both get fill "#020202" and border
                // "#ffffff".
                case Theme.Bootstrap:
                case Theme.Bootstrap4:
                    this.SetThemeAreaStyle("#020202", "#ffffff", 1);
                    break;
                case Theme.BootstrapDark:
                    this.SetThemeAreaStyle("#F4F4F4", "#282727", 1);
                    break;
                case Theme.Tailwind:
                case Theme.Tailwind3:
                    this.SetThemeAreaStyle("#111827", "#D1D5DB", 1);
                    break;
                // TailwindDark and Tailwind3Dark share the "#F9FAFB" fill, which is the same value
                // as the light Tailwind text colour.
                case Theme.TailwindDark:
                case Theme.Tailwind3Dark:
                    this.SetThemeAreaStyle("#F9FAFB", "#6B7280", 1);
                    break;
                case Theme.Fluent:
                    this.SetThemeAreaStyle("#FFFFFF", "#323130", 1);
                    break;
                case Theme.FluentDark:
                    this.SetThemeAreaStyle("#252423", "#F3F2F1", 1);
                    break;
                // Bootstrap5's fill is an eight-digit hex value, which CSS reads as #RRGGBBAA with
                // an alpha channel; whatever consumes GetBackgroundColor must accept that form as
                // well as the six-digit form.
                case Theme.Bootstrap5:
                    this.SetThemeAreaStyle("#000000E5", "#FFFFFF", 1);
                    break;
                case Theme.Bootstrap5Dark:
                    this.SetThemeAreaStyle("#FFFFFF", "#212529", 1);
                    break;
                case Theme.Material3:
                    this.SetThemeAreaStyle("#313033", "#F4EFF4", 1);
                    break;
                case Theme.Material3Dark:
                    this.SetThemeAreaStyle("#E6E1E5", "#313033", 1);
                    break;
                case Theme.Fluent2:
                    this.SetThemeAreaStyle("#FFFFFF", "#242424", 1);
                    break;
                case Theme.Fluent2Dark:
                    this.SetThemeAreaStyle("#292929", "#FFFFFF", 1);
                    break;
                // Here the high-contrast labels are stacked in the opposite order from the font
                // switch; the order of stacked labels has no effect on matching.
                case Theme.HighContrast:
                case Theme.HighContrastLight:
                    this.SetThemeAreaStyle("#FFFFFF", "#000000", 1);
                    break;
                // Fluent2HighContrast shares the "#292929" fill with Fluent2Dark but takes
                // "#000000" as its border.
                case Theme.Fluent2HighContrast:
                    this.SetThemeAreaStyle("#292929", "#000000", 1);
                    break;
                // Themes without their own case get fill "#000000", border "#FFFFFF" and width 1,
                // so GetBackgroundColor returns "#000000" for them.
                default:
                    this.SetThemeAreaStyle("#000000", "#FFFFFF", 1);
                    break;
            }
        }
    }
}
