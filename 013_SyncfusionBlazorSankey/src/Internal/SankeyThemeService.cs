/*
 * Resolves the Sankey chart's theme styling from one Theme value that is fixed when the object is
 * built. The constructor hands that value to seven per-element theme services, then runs
 * GetSankeyChartThemeStyle. That method fills the shared background colour, tab colour and
 * dark-or-high-contrast flag, which later getters read. The text-style properties pass through to
 * the element services, and each font-key property turns a style into a weight_style_family
 * string. CurrentTheme is only assigned in the constructor, so calling GetSankeyChartThemeStyle
 * again recomputes the same values, and switching theme means building a new instance.
 */
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Service class to handle theme related calculation for Sankey component
    /// </summary>
    public class SankeyThemeService
    {
        /// <summary>
        /// Theme service instance for label
        /// </summary>
        private SankeyLabelThemeService labelThemeService;

        /// <summary>
        /// Theme service instance for title
        /// </summary>
        private SankeyTitleThemeService titleThemeService;

        /// <summary>
        /// Theme service instance for subtitle
        /// </summary>
        private SankeySubtitleThemeService subtitleThemeService;

        /// <summary>
        /// Theme service instance for legend
        /// </summary>
        private SankeyLegendThemeService legendThemeService;

        /// <summary>
        /// Theme service instance for legend title
        /// </summary>
        private SankeyLegendTitleThemeService legendTitleThemeService;

        /// <summary>
        /// Theme service for Tooltip.
        /// </summary>
        private SankeyTooltipThemeService tooltipThemeService;

        /// <summary>
        /// Theme service for Node.
        /// </summary>
        private SankeyNodeThemeService nodeThemeService;

        /// <summary>
        /// Color for the area.
        /// </summary>
        private string _backgroundColor { get; set; }

        /// <summary>
        /// Define the Dark or HighContrast Theme.
        /// </summary>
        private bool _isDarkOrHighContrastTheme { get; set; }

        /// <summary>
        /// Color for the Tab.
        /// </summary>
        private string _tabColor { get; set; }

        /// <summary>
        /// Gets the current theme of the component.
        /// </summary>
        public Theme CurrentTheme { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SankeyThemeService"/> class.
        /// </summary>
        /// <param name="theme">The current theme to be applied.</param>
        public SankeyThemeService(Theme theme)
        {
            // CurrentTheme must be set first, because GetSankeyChartThemeStyle at the end switches
            // on it; if this were skipped, that switch would run on the enum's default value
            // instead of the requested theme.
            CurrentTheme = theme;
            // Every sub-service receives the same theme value, so all element styles and the
            // background chosen below agree on one theme; none of these services is replaced later
            // in this class.
            this.labelThemeService = new SankeyLabelThemeService(theme);
            this.titleThemeService = new SankeyTitleThemeService(theme);
            this.subtitleThemeService = new SankeySubtitleThemeService(theme);
            this.legendThemeService = new SankeyLegendThemeService(theme);
            this.legendTitleThemeService = new SankeyLegendTitleThemeService(theme);
            this.tooltipThemeService = new SankeyTooltipThemeService(theme);
            this.nodeThemeService = new SankeyNodeThemeService(theme);
            // Runs last so the background, tab colour and dark flag exist before any getter is
            // read; without this call GetBackgroundColor and GetTabColor would return empty
            // strings and IsDarkOrHighContrast would return false.
            this.GetSankeyChartThemeStyle();
        }

        /// <summary>
        /// Gets the text style for the label.
        /// </summary>
        public SankeyThemeTextStyle GetLabelTextStyle
        {
            get
            {
                return this.labelThemeService.GetFontStyle;
            }
        }

        /// <summary>
        /// Gets the key for the label font.
        /// </summary>
        public string GetLabelFontKey
        {
            get
            {
                // Reads the label style once into a local so all three parts of the key come from
                // the same style object.
                SankeyThemeTextStyle font = this.GetLabelTextStyle;
                // Joins weight, style and family with underscores; size and colour are left out,
                // so two styles that differ only in FontSize or FontColor produce the same key.
                return $"{font.FontWeight}_{font.FontStyle}_{font.FontFamily}";
            }
        }

        /// <summary>
        /// Gets the text style for the title.
        /// </summary>
        public SankeyThemeTextStyle GetTitleTextStyle
        {
            get
            {
                return this.titleThemeService.GetFontStyle;
            }
        }

        /// <summary>
        /// Gets the key for the title font.
        /// </summary>
        public string GetTitleFontKey
        {
            get
            {
                SankeyThemeTextStyle font = this.GetTitleTextStyle;
                // Same key format as the label key; with Theme.Material the title service returns
                // weight "600", style "Normal" and family "Roboto", so this returns
                // "600_Normal_Roboto".
                return $"{font.FontWeight}_{font.FontStyle}_{font.FontFamily}";
            }
        }

        /// <summary>
        /// Gets the text style for the subtitle.
        /// </summary>
        public SankeyThemeTextStyle GetSubtitleTextStyle
        {
            get
            {
                return this.subtitleThemeService.GetFontStyle;
            }
        }

        /// <summary>
        /// Gets the key for the subtitle font.
        /// </summary>
        public string GetSubtitleFontKey
        {
            get
            {
                SankeyThemeTextStyle font = this.GetSubtitleTextStyle;
                // Uses the same weight_style_family pattern, so a subtitle style with the same
                // weight, style and family as the title or label style yields an equal key.
                return $"{font.FontWeight}_{font.FontStyle}_{font.FontFamily}";
            }
        }

        /// <summary>
        /// Gets the text style for the legend.
        /// </summary>
        public SankeyThemeTextStyle GetLegendTextStyle
        {
            get
            {
                return this.legendThemeService.GetFontStyle;
            }
        }

        /// <summary>
        /// Gets the key for the legend text font.
        /// </summary>
        public string GetLegendTextFontKey
        {
            get
            {
                SankeyThemeTextStyle font = this.GetLegendTextStyle;
                // Legend key built the same way; the legend title style below has no key property
                // of its own in this class.
                return $"{font.FontWeight}_{font.FontStyle}_{font.FontFamily}";
            }
        }

        /// <summary>
        /// Gets the text style for the legend title.
        /// </summary>
        public SankeyThemeTextStyle GetLegendTitleTextStyle
        {
            get
            {
                return this.legendTitleThemeService.GetFontStyle;
            }
        }

        /// <summary>
        /// Gets the text style for the Tooltip.
        /// </summary>
        public SankeyThemeTextStyle GetTooltipTextStyle
        {
            get
            {
                return this.tooltipThemeService.GetFontStyle;
            }
        }

        /// <summary>
        /// Gets the key for the Tooltip text font.
        /// </summary>
        public string GetTooltipTextFontKey
        {
            get
            {
                // Tooltip styles are all weight "400" and style "Normal", so this key varies only
                // by family; with Theme.Tailwind it is "400_Normal_Inter".
                SankeyThemeTextStyle font = this.GetTooltipTextStyle;
                return $"{font.FontWeight}_{font.FontStyle}_{font.FontFamily}";
            }
        }

        /// <summary>
        /// Gets the Node colors for the current theme.
        /// </summary>
        /// <returns>The Node colors for the current theme.</returns>
        public string[] GetNodeColors()
        {
            // Node colours come only from the node service; the background and tab colours chosen
            // in GetSankeyChartThemeStyle play no part in them.
            return this.nodeThemeService.GetNodeColors();
        }

        /// <summary>
        /// Gets the Tooltip fill color.
        /// </summary>
        public string GetTooltipFill
        {
            get
            {
                // The fill is read from the tooltip service on every access, and that service
                // resolved it in its own constructor; this class stores no copy of it.
                return this.tooltipThemeService.GetBackgroundColor;
            }
        }

        /// <summary>
        /// Sets the background and tab color.
        /// </summary>
        /// <param name="background">The background color.</param>
        /// <param name="tabColor">The tab color.</param>
        private void SetBackgroundAndTabColor(string background, string tabColor)
        {
            // Called only from GetSankeyChartThemeStyle, so background and tab colour are always
            // written together from the same switch branch.
            _backgroundColor = background;
            _tabColor = tabColor;
        }

        /// <summary>
        /// Gets the background color.
        /// </summary>
        public string GetBackgroundColor
        {
            get
            {
                // Every branch of GetSankeyChartThemeStyle writes a literal, so after construction
                // the empty-string fallback is not reached; it only covers a field that was never
                // set.
                return this._backgroundColor ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets whether the current theme is dark or high contrast.
        /// </summary>
        /// <returns>Returns <c>true</c> if the theme is dark or high contrast; otherwise, <c>false</c>.</returns>
        public bool IsDarkOrHighContrast()
        {
            // Returns the flag chosen alongside the background in GetSankeyChartThemeStyle: true
            // for the dark and high-contrast branches, false for the light branches and the
            // default.
            return _isDarkOrHighContrastTheme;
        }

        /// <summary>
        /// Gets the Tab color.
        /// </summary>
        public string GetTabColor
        {
            get
            {
                // Like GetBackgroundColor, the fallback applies only if the field was never set.
                return this._tabColor ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the Sankey chart theme best background and tab color style.
        /// </summary>
        public void GetSankeyChartThemeStyle()
        {
            // Maps each theme to its dark flag, background and tab colour. Stacked labels share
            // one branch; for example, Tailwind and Tailwind3 both get "#FFFFFF" and "#4F46E5". C#
            // case labels do not fall through, so the order of the cases does not change which
            // branch matches.
            switch (CurrentTheme)
            {
                case Theme.Material:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#E3165B");
                    break;

                case Theme.MaterialDark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#303030", "#00B0FF");
                    break;

                case Theme.Fabric:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#0078D6");
                    break;

                case Theme.FabricDark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#201F1F", "#0074CC");
                    break;

                case Theme.Bootstrap:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#317AB9");
                    break;

                case Theme.BootstrapDark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#1A1A1A", "#0070F0");
                    break;

                case Theme.Bootstrap4:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#007BFF");
                    break;

                // HighContrastLight and HighContrast share one branch, so both report true and get
                // the same background and tab colours.
                case Theme.HighContrastLight:
                case Theme.HighContrast:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#000000", "#FFD939");
                    break;

                case Theme.Tailwind:
                case Theme.Tailwind3:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#4F46E5");
                    break;

                case Theme.TailwindDark:
                case Theme.Tailwind3Dark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#1F2937", "#22D3EE");
                    break;

                case Theme.Bootstrap5:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#0D6EFD");
                    break;

                case Theme.Bootstrap5Dark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#212529", "#0D6EFD");
                    break;

                case Theme.Fluent:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#0078D4");
                    break;

                case Theme.FluentDark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#1B1A19", "#0078D4");
                    break;

                case Theme.Material3:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#6200EE");
                    break;

                case Theme.Material3Dark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#1C1B1F", "#D0BCFF");
                    break;

                case Theme.Fluent2:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#0F6CBD");
                    break;

                // Worked case: Theme.Fluent2Dark sets the flag to true, the background to
                // "#1c1b1f" and the tab to "#115EA3", so GetBackgroundColor returns "#1c1b1f". The
                // Fluent2 values are written in lower-case hex, and a case-sensitive string
                // comparison treats them as different from upper-case spellings.
                case Theme.Fluent2Dark:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#1c1b1f", "#115EA3");
                    break;

                // Fluent2HighContrast has the same background as Fluent2Dark and differs only in
                // its tab colour.
                case Theme.Fluent2HighContrast:
                    _isDarkOrHighContrastTheme = true;
                    this.SetBackgroundAndTabColor("#1c1b1f", "#1AEBFF");
                    break;

                // Any Theme value not named above lands here: not dark, background "#FFFFFF", tab
                // "#000000".
                default:
                    _isDarkOrHighContrastTheme = false;
                    this.SetBackgroundAndTabColor("#FFFFFF", "#000000");
                    break;
            }
        }
    }
}
