/*
 * Turns the node and link lists into drawing options for the chart, then handles pointer,
 * keyboard, resize, print and export requests against them. CalculateSankeyChart runs the layout
 * in a fixed order: size, then margins, titles, node levels, legend and finally node rectangles,
 * link paths, labels and gradients; the render tree in the other partial draws these collections.
 * Sizing waits until OnAfterScriptRendered has measured the host element and the characters. Every
 * later change goes through RequestReRenderAsync, which reruns the layout and rebuilds the tooltip
 * helper. Pointer callbacks classify what is under the pointer and drive tooltips, callbacks and
 * link opacity, while keys move focus through captured element references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using Syncfusion.Blazor.Internal;
using System.Collections.Concurrent;
using Syncfusion.Blazor.DataVizCommon;
using Syncfusion.Blazor.Sankey.Internal;

namespace Syncfusion.Blazor.Sankey
{
    /// <summary>
    /// The Sankey Chart component is a visual representation of data that illustrates how values move between multiple entities.
    /// It displays flow as connected lines or bands, where the thickness corresponds to the magnitude of the data being transferred.
    /// Values are rendered proportionally, making it easy to understand the volume or quantity at different points in a process; for example, energy distribution, budget allocation, or user flow.
    /// It supports features such as animation, customizable appearance, multi-level flows, and interactive functionalities including tooltips, labels, and legends, making it suitable for both reporting and analysis scenarios.
    /// </summary>
    public partial class SfSankey : SfBaseComponent, IHandleEvent
    {
        /// <summary>
        /// Gets or sets the height of the chart.
        /// @default 100%.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "100%";

        /// <summary>
        /// <para>Configures the size of the chart by specifying the <c>Width</c> property.</para>
        /// @default 100%.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the chart title.
        /// </summary>
        [Parameter]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// <para>
        /// Sets the subtitle text for the Sankey chart.
        /// </para>
        /// </summary>
        [Parameter]
        public string SubTitle { get; set; } = string.Empty;

        /// <summary>
        /// A unique identifier for the Sankey. It is used as an identifier for the generated DOM elements.
        /// @default It contains the unique string value starting with "sankeychart".
        /// </summary>
        [Parameter]
        public string ID { get; set; } = SfBaseUtils.GenerateID("sankeychart");

        /// <summary>
        /// Backing field for Theme. It starts as Fluent2, and OnInitialized builds the first
        /// ThemeService from it, so this default decides the colors, text styles and font keys of
        /// any chart that never sets Theme.
        /// </summary>
        private Theme _theme = Theme.Fluent2;

        /// <summary>
        /// Gets or sets a description that provides an overview of the data represented in the Chart.
        /// </summary>
        [Parameter]
        public string AccessibilityDescription { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the tab index to make an element focusable and enable it to be navigated by using pressing the tab key.
        /// </summary>
        [Parameter]
        public double TabIndex { get; set; }

        /// <summary>
        /// Gets or sets the background image URL for the sankey chart area.
        /// </summary>
        [Parameter]
        public string BackgroundImage { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the user-defined CSS class name.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// The link data items to be rendered in the Sankey chart. Follows the IEnumerable pattern.
        /// </summary>
        [Parameter]
        public List<SankeyDataLink> Links { get; set; }

        /// <summary>
        /// The node data items to be rendered in the Sankey chart. Follows the IEnumerable pattern.
        /// </summary>
        [Parameter]
        public List<SankeyDataNode> Nodes { get; set; }

        /// <summary>
        /// Gets or sets the background color of the sankey chart area.
        /// </summary>
        [Parameter]
        public string BackgroundColor { get; set; } = string.Empty;

        /// <summary>
        /// <para>Gets or sets the duration in milliseconds of the chart animation.</para>
        /// </summary>
        [Parameter]
        public double AnimationDuration { get; set; } = 2000d;

        /// <summary>
        /// <para>Gets or sets the delay in milliseconds before the chart animation begins. This allows for staggered animations across multiple charts or elements.</para>
        /// </summary>
        [Parameter]
        public double AnimationDelay { get; set; }

        /// <summary>
        /// Gets or sets whether enabling right to left text direction for enhancing the accessibility support for specific languages.
        /// @default false
        /// </summary>
        [Parameter]
        public bool EnableRTL
        {
            get { return _enableRTL; }
            set
            {
                // A re-render happens only on a real change. RequestReRenderAsync returns at once
                // before the first render, so a value assigned with the initial parameters is
                // simply stored and used by the first layout.
                if (_enableRTL != value)
                {
                    _enableRTL = value;
                    RequestReRenderAsync();
                }
            }
        }

        /// <summary>
        /// Replaced through UpdateComponent by a margin child. ConfigureMargins subtracts its sides
        /// from AvailableSize to give the drawing area, and when it is null no drawing area is
        /// created.
        /// </summary>
        internal SankeyMargin Margin { get; set; } = new SankeyMargin();

        /// <summary>
        /// Gets or sets whether enabling animation rendering when the chart is initially displayed.
        /// @default true.
        /// </summary>
        [Parameter]
        public bool EnableAnimation
        {
            get { return _enableAnimation; }
            set
            {
                // Unlike EnableRTL and Orientation, a change here reruns no layout. It is read at
                // the next render, by ShouldAnimate for the reveal animation and by the render
                // tree to attach or drop the reveal clip. DisableAnimation writes the backing
                // field directly after a resize.
                if (_enableAnimation != value)
                {
                    _enableAnimation = value;
                }
            }
        }

        /// <summary>
        /// <para>
        /// Gets or sets the border color of the Sankey chart.
        /// </para>
        /// <para>
        /// The border color can be specified using standard CSS color formats such as named colors (like red, blue), hex codes (like #ff5733), RGB/RGBA values, and more.
        /// </para>
        /// </summary>
        [Parameter]
        public string BorderColor { get; set; } = string.Empty;

        /// <summary>
        /// <para>
        /// Gets or sets the border width of the Sankey chart, in pixels.
        /// </para>
        /// <para>The width determines how thick the border will appear around the chart.</para>
        /// @default 1
        /// </summary>
        [Parameter]
        public double BorderWidth { get; set; } = 1d;

        /// <summary>
        /// <para>
        /// Gets or sets a value indicating whether auto layout should be enabled for the Sankey chart.
        /// </para>
        /// <para>When enabled, the control automatically organizes nodes to avoid overlaps and maintain clarity.</para>
        /// @default true
        /// </summary>
        [Parameter]
        public bool EnableAutoLayout { get; set; } = true;

        /// <summary>
        /// Gets or sets the orientation of the Sankey chart layout.
        /// </summary>
        [Parameter]
        public SankeyOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                // Orientation changes where nodes and links are placed, so a real change reruns
                // the whole layout instead of waiting for the next parameter-driven render.
                if (_orientation != value)
                {
                    _orientation = value;
                    RequestReRenderAsync();
                }
            }
        }

        /// <summary>
        /// Gets or sets the curvature factor for Sankey chart links.
        /// Controls the bezier curve control point distance relative to horizontal gap between nodes.
        /// @default 1
        /// </summary>
        [Parameter]
        public double LinkCurvature { get; set; } = 1d;

        /// <summary>
        /// Legend event triggers when an item is rendered in the Sankey chart control.
        /// </summary>
        [Parameter]
        public Action<SankeyLegendRenderEventArgs> LegendItemRendering { get; set; }

        /// <summary>
        /// Triggers when the legend items get hovered in the Sankey chart control.
        /// </summary>
        [Parameter]
        public Action<SankeyLegendItemHoverEventArgs> LegendItemHover { get; set; }

        /// <summary>
        /// Label event triggers when an item is rendered in the Sankey chart control.
        /// </summary>
        [Parameter]
        public Action<SankeyLabelRenderEventArgs> LabelRendering { get; set; }

        /// <summary>
        /// Node event triggers when an item is rendered in the Sankey chart control.
        /// </summary>
        [Parameter]
        public Action<SankeyNodeRenderEventArgs> NodeRendering { get; set; }

        /// <summary>
        /// Link event triggers when an item is rendered in the Sankey chart control.
        /// </summary>
        [Parameter]
        public Action<SankeyLinkRenderEventArgs> LinkRendering { get; set; }

        /// <summary>
        /// Triggers after the sankey has been resized.
        /// </summary>
        [Parameter]
        public Action<SankeySizeChangedEventArgs> SizeChanged { get; set; }

        /// <summary>
        /// Triggers after the tooltip for sankey is rendered.
        /// </summary>
        [Parameter]
        public Action<SankeyTooltipRenderEventArgs> TooltipRendering { get; set; }

        /// <summary>
        /// Triggers when the print action is completed.
        /// </summary>
        [Parameter]
        public Action PrintCompleted { get; set; }

        /// <summary>
        /// Triggers after export is completed.
        /// </summary>
        [Parameter]
        public Action<SankeyExportedEventArgs> ExportCompleted { get; set; }

        /// <summary>
        /// Triggers after the Sankey has been rendered completely.
        /// </summary>
        [Parameter]
        public Action Created { get; set; }

        /// <summary>
        /// Triggers when the node gets clicked in Sankey.
        /// </summary>
        [Parameter]
        public Action<SankeyNodeEventArgs> NodeClick { get; set; }

        /// <summary>
        /// Triggers when hovering over a node occurs (mouse enters a node).
        /// </summary>
        [Parameter]
        public Action<SankeyNodeEventArgs> NodeEnter { get; set; }

        /// <summary>
        /// Triggers when node hovering ends (mouse leaves a node).
        /// </summary>
        [Parameter]
        public Action<SankeyNodeEventArgs> NodeLeave { get; set; }

        /// <summary>
        /// Triggers when the link gets clicked in Sankey.
        /// </summary>
        [Parameter]
        public Action<SankeyLinkEventArgs> LinkClick { get; set; }

        /// <summary>
        /// Triggers when hovering over a link occurs (mouse enters a link).
        /// </summary>
        [Parameter]
        public Action<SankeyLinkEventArgs> LinkEnter { get; set; }

        /// <summary>
        /// Triggers when link hovering ends (mouse leaves a link).
        /// </summary>
        [Parameter]
        public Action<SankeyLinkEventArgs> LinkLeave { get; set; }

        /// <summary>
        /// Configures the legend in Sankey chart.
        /// </summary>
        internal SankeyLegendSettings LegendSettings { get; set; } = new SankeyLegendSettings();

        /// <summary>
        /// Configures the label in Sankey chart.
        /// </summary>
        internal SankeyLabelSettings LabelSettings { get; set; }

        /// <summary>
        /// Configures the link in Sankey chart.
        /// </summary>
        internal SankeyLinkSettings LinkSettings { get; set; }

        /// <summary>
        /// Configures the node in Sankey chart.
        /// </summary>
        internal SankeyNodeSettings NodeSettings { get; set; }

        /// <summary>
        /// Configures the tooltip in Sankey chart.
        /// </summary>
        internal SankeyTooltipSettings TooltipSettings { get; set; } = new SankeyTooltipSettings();

        /// <summary>
        /// Options to customize the sub title of the Sankey.
        /// </summary>
        internal SankeySubtitleStyle SubtitleStyle { get; set; }

        /// <summary>
        /// Options to customize the title of the Sankey.
        /// </summary>
        internal SankeyTitleStyle TitleStyle { get; set; }

        internal SankeyLegendMargin LegendMargin { get; set; }

        /// <summary>
        /// GetFontKeys uses this style's font key when it is set, and otherwise the theme's legend
        /// text font key.
        /// </summary>
        internal SankeyLegendTextStyle LegendTextStyle { get; set; }

        internal SankeyLegendTitleStyle LegendTitleStyle { get; set; }

        /// <summary>
        /// Sets the options to customize padding in tooltip text for a Sankey chart.
        /// </summary>
        internal SankeyTooltipTextStyle TooltipTextStyle { get; set; }

        /// <summary>
        /// Theme used to style chart graphically.
        /// </summary>
        [Parameter]
        public Theme Theme
        {
            get { return _theme; }
            set
            {
                // Only a real change rebuilds ThemeService and re-renders. The true argument makes
                // RequestReRenderAsync measure character widths again first, because text that has
                // no explicit style takes its font keys from ThemeService.
                if (_theme != value)
                {
                    _theme = value;
                    ThemeService = new SankeyThemeService(value);
                    RequestReRenderAsync(true);
                }
            }
        }

        /// <summary>
        /// Source of the default palette, text styles, font keys, background and focus color.
        /// OnInitialized creates it and the Theme setter replaces it, and callers still guard it
        /// with ?. and fall back to empty defaults.
        /// </summary>
        internal SankeyThemeService ThemeService { get; set; }

        /// <summary>
        /// Whole chart size in pixels, used for the svg and its background. It starts at 600 by 450
        /// and is replaced by InitializeAvailableSize when both sizes are pixel values, or by
        /// DetermineElementSizeAsync and ResizeSankeyChart from the measured parent.
        /// </summary>
        internal ElementSize AvailableSize { get; set; } = new ElementSize(600, 450);

        /// <summary>
        /// SVG transform text for the legend group, taken from the legend helper. The render tree
        /// applies it, and FindHitLegendItem parses its offsets back out to move legend regions
        /// into chart coordinates.
        /// </summary>
        private string _legendTranslateString = string.Empty;

        /// <summary>
        /// Per-instance key handed to the script's initializeSankey along with the element and the
        /// .NET reference. A new GUID for each instance keeps charts on the same page apart.
        /// </summary>
        internal string dataId = "sfSankey-" + Guid.NewGuid().ToString();

        /// <summary>
        /// Kind of element under the pointer at the latest move. ResetNodesAndLinksHighlight reads
        /// it after its delay to decide whether the pointer is still over nothing.
        /// </summary>
        private TargetType targetType = TargetType.None;

        /// <summary>
        /// Kind of element from the move before the current one. DetermineTargetType copies
        /// targetType here before its hit test, so the empty-area and leave handlers know what the
        /// pointer has just left.
        /// </summary>
        private TargetType previousTargetType = TargetType.None;

        /// <summary>
        /// Gets or sets the content to the component.
        /// ChildContent property allows you to notify the component when the component is initialized or destroyed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Parameter]
        [JsonIgnore]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Sets the timeout in milliseconds for to fade out the tooltip.
        /// </summary>
        private double fadeOutDuration = 1000;

        /// <summary>
        /// Nodes grouped by level index, rebuilt from the data on every layout. The legend and node
        /// renderer read it, and keyboard navigation uses its count and each level's Nodes to bound
        /// arrow moves.
        /// </summary>
        private Dictionary<int, NodeLevel> _nodeLevels = new Dictionary<int, NodeLevel>();

        /// <summary>
        /// Rectangles keyed by element id. SetupLegend adds the legend bounds as Legend_Rect, then
        /// CalculateNodeRenderingOptions merges in the node rectangles. The render tree draws them
        /// in enumeration order and puts only the second entry in the tab order.
        /// </summary>
        private Dictionary<string, RectOptions> _rectOptionsList = new Dictionary<string, RectOptions>();

        /// <summary>
        /// Link paths keyed by ids built from node names and underscores. The highlight methods
        /// match node names against these keys and set Opacity on the stored options in place, and
        /// the next StateHasChanged draws the new opacities.
        /// </summary>
        private Dictionary<string, PathOptions> _linkPathOptionsList = new Dictionary<string, PathOptions>();

        private List<CircleOptions> _circleOptionsList = new List<CircleOptions>();

        /// <summary>
        /// Gradient definitions keyed by the id the render tree gives the linearGradient element.
        /// IsVertical selects a top-to-bottom gradient instead of left-to-right.
        /// </summary>
        private Dictionary<string, GradientInfo> _gradientInfoDictionary = new Dictionary<string, GradientInfo>();

        /// <summary>
        /// Title and subtitle lines first, then the node labels that CalculateNodeRenderingOptions
        /// appends. The render tree sorts them into groups by whether the id contains title_ or
        /// label_.
        /// </summary>
        private List<TextOptions> _textOptionsList = new List<TextOptions>();

        /// <summary>
        /// Legend marker paths, drawn in pairs with _legendTextOptions by index. Only as many items
        /// as the shorter of the two lists are drawn.
        /// </summary>
        private List<PathOptions> _legendShapePathOptions = new List<PathOptions>();

        private List<TextOptions> _legendTextOptions = new List<TextOptions>();

        /// <summary>
        /// Hit rectangles of the legend items in legend-local coordinates. FindHitLegendItem adds
        /// the legend translation before it tests them.
        /// </summary>
        private List<LegendRegion> _legendRegions = new List<LegendRegion>();

        /// <summary>
        /// Most recent link hit from DetermineTargetType, together with the node at its end.
        /// ProcessChartMouseMove replaces null parts with empty objects before passing it on, and
        /// ResetAll and ProcessLinkMouseLeave clear it.
        /// </summary>
        private (LinkInfo linkInfo, NodeInfo nodeInfo) currentLinkInfo;

        private (LevelInfo levelInfo, NodeInfo nodeInfo) currentNodeInfo;

        /// <summary>
        /// Link element ids per level, keyed first by level and then by position. Up and Down walk
        /// the Values of one level in enumeration order with linkIndex as the position, and Left
        /// and Right pick the neighbouring level.
        /// </summary>
        internal Dictionary<int, Dictionary<int, string>> NavigationOrderForPaths { get; set; } = new Dictionary<int, Dictionary<int, string>>();

        /// <summary>
        /// Name of the legend item under the pointer at the latest hit test. HandleLegendHighlight
        /// works from this value rather than testing the coordinates again.
        /// </summary>
        private string currentLegendItem;

        private bool _enableAnimation = true;

        /// <summary>
        /// Element references captured while rendering, keyed by element id. The focus methods look
        /// elements up here and skip an id that has no reference yet.
        /// </summary>
        private Dictionary<string, ElementReference> NodeRefs = new Dictionary<string, ElementReference>();

        private Dictionary<string, ElementReference> LinkRefs = new Dictionary<string, ElementReference>();

        private Dictionary<string, ElementReference> LegendRefs = new Dictionary<string, ElementReference>();

        /// <summary>
        /// Id of the element focused by keyboard. The render tree adds the focus class to the
        /// element with this id, and the navigation methods read level and index numbers from its
        /// underscore-separated parts.
        /// </summary>
        private string _currentFocusedElementId;

        /// <summary>
        /// Holds node, link or legend while keyboard focus is in the chart. The starting value none
        /// is not in HandleTabNavigation's group list, so IndexOf gives -1 and the first Tab moves
        /// to index 0, the node group.
        /// </summary>
        private string _currentFocusGroup = "none";

        /// <summary>
        /// Position within the current level's link list for Up and Down. It is set to 0 whenever
        /// focus moves to another level.
        /// </summary>
        private int linkIndex = 0;

        /// <summary>
        /// Node reported by the latest NodeEnter. It is compared by reference with the node under
        /// the pointer to decide when NodeLeave and NodeEnter are raised.
        /// </summary>
        private SankeyDataNode _lastHitNode = null;

        /// <summary>
        /// Link reported by the latest LinkEnter. RaiseLinkLeave raises LinkLeave for it and then
        /// clears it.
        /// </summary>
        private SankeyDataLink _lastHoveredLink = null;

        /// <summary>
        /// Legend item currently highlighted. It stops repeated highlighting while the pointer
        /// moves over the same item, and it tells Tab handling to clear the legend highlight first.
        /// </summary>
        private string _currentHighlightedLegendItem;

        /// <summary>
        /// Parent element size reported by the script. A null value or a zero width or height falls
        /// back to AvailableSize when percentage sizes are resolved.
        /// </summary>
        private DomRect _elementSize;

        /// <summary>
        /// Drawing area left after margins, title and subtitle. ConfigureMargins builds a new one
        /// from AvailableSize on each layout, so the reductions do not add up across layouts.
        /// </summary>
        private ElementSize _renderingSize;

        /// <summary>
        /// Becomes true once a size has been found, either from pixel parameters or from the
        /// measured parent. Until then OnAfterRenderAsync skips its post-render work.
        /// </summary>
        private bool _isSizeSet = false;

        private TextOptions _legendTitleTextOption;

        /// <summary>
        /// The three link opacities are set by InitializeTooltipHelper from LinkSettings. Each
        /// falls back when LinkSettings is null or the value is NaN: 0.8 for highlighted links, 0.2
        /// for inactive ones and 0.4 at rest.
        /// </summary>
        private double highlightOpacity;

        private double inactiveOpacity;

        private double linkOpacity;

        /// <summary>
        /// Tooltip child component, captured by reference in the render tree. It is null until the
        /// first render.
        /// </summary>
        private SankeyTooltip _sankeyTooltip = null;

        /// <summary>
        /// Layout engine built on each layout that has data. The tooltip helper uses it for hit
        /// tests, and Tab navigation asks it for the ids of the first node and link.
        /// </summary>
        private SankeyNodeRenderer? nodeRenderer;

        internal LegendHelper? legendHelper;

        /// <summary>
        /// Created only when a node renderer exists. Until then DetermineTargetType reports None,
        /// highlighting returns early and clicks resolve to empty hit objects.
        /// </summary>
        private SankeyTooltipHelper? _tooltipHelper;

        private bool _enableRTL;

        private SankeyOrientation _orientation;

        /// <summary>
        /// Pairs Nodes and Links once both are non-empty. The id lookups return null while it is
        /// unset.
        /// </summary>
        private SankeyDataModel _dataSource;

        /// <summary>
        /// Overrides the OnInitialized event of the Blazor Component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Chooses the chart's script module. OnAfterScriptRendered starts the interactive
            // sizing once it is ready.
            ScriptModules = SfScriptModules.BlazorSankey;
            this.ThemeService = new SankeyThemeService(this.Theme);
            // Under static server rendering the layout is computed here, with the pixel parameters
            // or the 600 by 450 default. In other modes the first layout happens after the script
            // has measured the element.
            if (IsStaticServerRendering())
            {
                CalculateSankeyChart();
            }
        }

        /// <summary>
        /// The order matters: the drawing area must exist before titles shrink it, titles must take
        /// their height before nodes are placed, and the levels must exist before the legend and
        /// node renderer read them. Legend and nodes are laid out only when both Nodes and Links
        /// are non-empty, so empty data draws titles and background only.
        /// </summary>
        private void CalculateSankeyChart()
        {
            InitializeAvailableSize();
            if (Margin != null)
            {
                ConfigureMargins(Margin);
            }
            // Empties the previous layout's rectangles, link paths, texts and gradients, so a
            // rerun cannot draw stale elements next to new ones.
            ClearRenderingCollections();

            CalculateTitleAndSubtitleBounds();
            if (Nodes != null && Nodes.Count > 0 && Links != null && Links.Count > 0)
            {
                _dataSource = new SankeyDataModel
                {
                    Nodes = Nodes,
                    Links = Links
                };
                // Groups the nodes into levels, which the legend, the node renderer and keyboard
                // navigation all depend on.
                CalculateNodeLevels(_dataSource);

                SetupLegend();
                // The legend runs before the node layout so that its Legend_Rect entry is first in
                // _rectOptionsList when the node rectangles are merged in after it.
                CalculateNodeRenderingOptions();
            }
        }

        /// <summary>
        /// Initializes available size based on Height/Width settings.
        /// </summary>
        private void InitializeAvailableSize()
        {
            // Both Width and Height must be pixel values before the size can be used without
            // measuring. Otherwise the size is left to the script measurement. _isSizeSet keeps a
            // later layout from overwriting a measured or resized size.
            if (!_isSizeSet && SankeyHelper.IsPixelValueSet(Height) && SankeyHelper.IsPixelValueSet(Width))
            {
                this.AvailableSize = new ElementSize(
                    SankeyHelper.ParsePixelValue(Width),
                    SankeyHelper.ParsePixelValue(Height)
                );
                _isSizeSet = true;
            }
        }

        private void ConfigureMargins(SankeyMargin margin)
        {
            if (margin == null)
            {
                return;
            }
            // Starts from a new copy of AvailableSize each time, so margins are subtracted once
            // per layout. Right and bottom are removed together, then top and left.
            _renderingSize = new ElementSize(AvailableSize.Width, AvailableSize.Height);
            _renderingSize.ReduceDimensions(margin.Right, margin.Bottom);
            _renderingSize.ReduceHeight(margin.Top);
            _renderingSize.ReduceWidth(margin.Left);
        }

        private void SetupLegend()
        {
            // A missing settings object still yields a legend, with default settings. Only
            // settings whose Visible is false skip the legend.
            var legendSettings = LegendSettings;
            if (legendSettings == null)
            {
                legendSettings = new SankeyLegendSettings();
            }
            else if (!legendSettings.Visible)
            {
                return;
            }

            var nodeColors = ThemeService?.GetNodeColors();
            // Legend items come from the node keys in _nodeLevels, colored from the theme palette
            // and NodeSettings. The LegendItemRendering callback is passed along to the helper.
            var legendItems = LegendHelper.GetNodeKeysAsLegend(_nodeLevels,
                nodeColors ?? Array.Empty<string>(),
                this.NodeSettings,
                this.LegendItemRendering
            );
            legendHelper = new LegendHelper(
                legendItems,
                _renderingSize ?? new ElementSize(0, 0),
                legendSettings,
                this
            );
            // One pass returns marker paths, texts, the group transform, hit regions and the
            // optional title. They are stored apart because the render tree and the legend hit
            // test read them separately.
            var (maps, legendTexts, translateString, regions, titleOptions) = legendHelper.CalculateLegendRendering();
            _legendTranslateString = translateString;
            _legendShapePathOptions = maps;
            _legendTextOptions = legendTexts;
            _legendRegions = regions;
            _legendTitleTextOption = titleOptions;
            // TryAdd keeps an existing Legend_Rect entry if there is one. In a normal layout the
            // key is absent because ClearRenderingCollections has just emptied the dictionary.
            _rectOptionsList.TryAdd("Legend_Rect", legendHelper.GetLegendBoundsRectOptions);
        }

        private string GetLegendTranslate()
        {
            return _legendTranslateString;
        }

        private void CalculateTitleAndSubtitleBounds()
        {
            // For both title and subtitle the style is chosen in order: the explicit style
            // component, then the theme style, then a new default style. Measuring therefore never
            // gets a null style.
            ISankeyThemeTextStyle TitleTextStyle = TitleStyle?.GetTextStyle();
            if (TitleTextStyle == null)
            {
                TitleTextStyle = ThemeService?.GetTitleTextStyle;
                if (TitleTextStyle == null)
                {
                    TitleTextStyle = new SankeyThemeTextStyle();
                }
            }
            // Item2 of the measured size is used as one line's height, and it is multiplied by the
            // number of laid-out lines below.
            var measureTitle = SankeyHelper.MeasureText(Title, TitleTextStyle).Item2;
            ISankeyThemeTextStyle SubtitleTextStyle = SubtitleStyle?.GetTextStyle();
            if (SubtitleTextStyle == null)
            {
                SubtitleTextStyle = ThemeService?.GetSubtitleTextStyle;
                if (SubtitleTextStyle == null)
                {
                    SubtitleTextStyle = new SankeyThemeTextStyle();
                }
            }
            var measureSubtitle = SankeyHelper.MeasureText(SubTitle, SubtitleTextStyle).Item2;
            // Titles are laid out only when a drawing area exists, because both positioning and
            // the height reduction work on _renderingSize.
            if (_renderingSize != null)
            {
                List<TextOptions> titleOptions = SankeyHelper.CalculateTextOptions(Title, _renderingSize, TitleTextStyle, ID);
                // Each title line takes one line height from the drawing area, and the subtitle is
                // then placed in what remains. For example, two title lines of height 20 remove
                // 40, and one subtitle line of height 14 removes a further 14 plus a fixed 10.
                _renderingSize.ReduceHeight(titleOptions.Count * measureTitle);
                List<TextOptions> subTitleOptions = SankeyHelper.CalculateTextOptions(SubTitle, _renderingSize, SubtitleTextStyle, ID);
                _renderingSize.ReduceHeight(subTitleOptions.Count * measureSubtitle + 10);
                // Title lines come first in the list, and CalculateNodeRenderingOptions appends
                // the node labels after them.
                _textOptionsList = titleOptions.Concat(subTitleOptions).ToList();
            }
        }

        private void CalculateNodeRenderingOptions()
        {
            // The renderer gets the reduced drawing area, the theme palette, the node levels and
            // this component. An absent drawing area becomes a 0 by 0 size.
            nodeRenderer = new SankeyNodeRenderer(_renderingSize ?? new ElementSize(0, 0), ThemeService?.GetNodeColors() ?? Array.Empty<string>(),
                _nodeLevels, this);
            nodeRenderer.CalculateNodesAndLinks();
            // Concat followed by ToDictionary keeps the legend rectangle first. ToDictionary
            // throws if a node rectangle reuses a key already in the dictionary.
            _rectOptionsList = _rectOptionsList.Concat(nodeRenderer.GetRectOptions).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            _linkPathOptionsList = nodeRenderer.GetPathOptions;
            _textOptionsList.AddRange(nodeRenderer.GetTextOptions);
            _gradientInfoDictionary = nodeRenderer.GetGradientDictionary;
            _circleOptionsList = nodeRenderer.GetCircleOptions();
        }

        /// <summary>
        /// Overrides the OnAfterRendererAsync event of the Blazor Component.
        /// </summary>
        /// <param name="firstRender">To check if the component is rendered initially.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                await base.OnAfterRenderAsync(firstRender);
                // Nothing runs here until a size is known. After that, every render rebuilds the
                // tooltip helper and schedules another removal of the reveal clip paths; the first
                // render, which has sized and laid out the chart, raises Created.
                if (_isSizeSet)
                {
                    InitializeTooltipHelper();
                    if (firstRender) Created?.Invoke();
                    await ScheduleRemoveClipPaths();
                }
            }
            catch
            {
                // Exceptions are rethrown unless the component has already been disposed.
                if (!IsDisposed)
                {
                    throw;
                }
            }
        }

        // Initializes the tooltip helper if node renderer is available
        private void InitializeTooltipHelper()
        {
            if (nodeRenderer != null)
            {
                // The helper is given the current layout's rectangles and renderer. It must be
                // rebuilt after every layout, which RequestReRenderAsync does straight after
                // CalculateSankeyChart.
                _tooltipHelper = new SankeyTooltipHelper(
                _sankeyTooltip ?? new SankeyTooltip(),
                this,
                _rectOptionsList,
                nodeRenderer
                );
                // Until the parent has been measured, the tooltip gets an empty DomRect for the
                // element size.
                _sankeyTooltip?.UpdateTooltipTheme(
                TooltipSettings,
                ThemeService ?? new SankeyThemeService(this.Theme),
                AvailableSize,
                IsRTL(),
                _elementSize ?? new DomRect()
                );
                // Set the highlight, inactive opacity and fadeout duration values from link settings and tooltip settings
                highlightOpacity = LinkSettings != null ? (!double.IsNaN(LinkSettings.HighlightOpacity) ? LinkSettings.HighlightOpacity : 0.8) : 0.8;
                // The NaN checks let an unset setting fall back to its default instead of drawing
                // links with an undefined opacity.
                inactiveOpacity = LinkSettings != null ? (!double.IsNaN(LinkSettings.InactiveOpacity) ? LinkSettings.InactiveOpacity : 0.2) : 0.2;
                linkOpacity = LinkSettings != null ? (!double.IsNaN(LinkSettings.Opacity) ? LinkSettings.Opacity : 0.4) : 0.4;
                // FadeOutDuration sets how long ResetNodesAndLinksHighlight waits. Without tooltip
                // settings the earlier value stays, 1000 at the start.
                fadeOutDuration = TooltipSettings != null ? TooltipSettings.FadeOutDuration : fadeOutDuration;
            }
        }

        internal override async Task OnAfterScriptRendered()
        {
            // The first interactive sizing measures characters and the parent, resolves percentage
            // sizes and re-renders. It happens only when pixel parameters did not already supply a
            // size.
            if (!_isSizeSet)
            {
                await DetermineElementSizeAsync(Height, Width, ID);
                _isSizeSet = true;
            }
            // The reference given to initializeSankey is what the script uses to call this class's
            // JSInvokable handlers for pointer, resize and key events.
            SankeyChartDotNetReference = DotNetObjectReference.Create(this as object);
            await InvokeMethod("sfBlazor.Sankey.initializeSankey", dataId, Element, SankeyChartDotNetReference);
        }

        internal ElementReference Element { get; set; }

        internal DotNetObjectReference<object> SankeyChartDotNetReference { get; set; } = null!;

        private async Task DetermineElementSizeAsync(string height, string width, string id)
        {
            // Character widths are measured before the re-render at the end, so the first real
            // layout measures text with them.
            await MeasureCharacterSizesAsync();
            if (!_isSizeSet)
            {
                await GetSankeyParentSizeAsync(id);
                _isSizeSet = true;
            }
            // A missing or zero parent dimension falls back to the current AvailableSize. For
            // example, a parent width of 0 with AvailableSize 600 and Width 50% gives a chart
            // width of 300, and a 1000-wide parent gives 500.
            double parentWidth = (_elementSize != null && _elementSize.Width == 0) || _elementSize == null ? AvailableSize.Width : _elementSize.Width;
            double parentHeight = (_elementSize != null && _elementSize.Height == 0) || _elementSize == null ? AvailableSize.Height : _elementSize.Height;
            bool isWidthPercentage = !string.IsNullOrEmpty(Width) && Width.EndsWith('%');
            bool isHeightPercentage = !string.IsNullOrEmpty(Height) && Height.EndsWith('%');
            double chartWidth = isWidthPercentage ? SankeyHelper.ConvertPercentageToPixels(Width, parentWidth)
                : SankeyHelper.ParsePixelValue(Width);
            double chartHeight = isHeightPercentage ? SankeyHelper.ConvertPercentageToPixels(Height, parentHeight)
                : SankeyHelper.ParsePixelValue(Height);
            if (chartWidth != AvailableSize.Width || chartHeight != AvailableSize.Height)
            {
                AvailableSize = new ElementSize(chartWidth, chartHeight);
            }
            // The re-render happens even when the size did not change, because this is where the
            // first measured layout is drawn.
            await RequestReRenderAsync();
        }

        private async Task GetSankeyParentSizeAsync(string id)
        {
            DomRect size = await InvokeMethod<DomRect>("sfBlazor.Sankey.getSankeyParentSize", false, id);
            _elementSize = size;
        }

        private void CalculateNodeLevels(SankeyDataModel data)
        {
            _nodeLevels = SankeyNodeHelper.CalculateNodeLevels(data);
        }

        private void ClearRenderingCollections()
        {
            _rectOptionsList.Clear();
            _linkPathOptionsList.Clear();
            _textOptionsList.Clear();
            _gradientInfoDictionary.Clear();
            _legendShapePathOptions.Clear();
            _legendTextOptions.Clear();
            _legendTitleTextOption = null;
        }

        /// <summary>
        /// Collects one font key for each kind of text, using the explicit style's key and
        /// otherwise the theme's. The HashSet removes duplicates, so a font shared by several kinds
        /// of text is measured once.
        /// </summary>
        private List<string> GetFontKeys()
        {
            var set = new HashSet<string>();

            set.Add(LabelSettings?.GetFontKey() ?? ThemeService?.GetLabelFontKey ?? string.Empty);
            set.Add(SubtitleStyle?.GetFontKey() ?? ThemeService?.GetSubtitleFontKey ?? string.Empty);
            set.Add(TitleStyle?.GetFontKey() ?? ThemeService?.GetTitleFontKey ?? string.Empty);
            set.Add(LegendTextStyle?.GetFontKey() ?? ThemeService?.GetLegendTextFontKey ?? string.Empty);
            set.Add(TooltipTextStyle?.GetFontKey() ?? ThemeService?.GetTooltipTextFontKey ?? string.Empty);

            return set.Where(key => key != null).ToHashSet().ToList();
        }

        private async Task MeasureCharacterSizesAsync()
        {
            // When there are no font keys, no script call is made and the widths table is left as
            // it is.
            var uniqueKeys = GetFontKeys();
            if (uniqueKeys.Count == 0)
            {
                return;
            }

            var methodName = "sfBlazor.Sankey.getSankeyCharCollectionSize";
            // The script returns a JSON array of strings. The loop below reads them as one width
            // per character for each font key, in key order.
            var measuredSizesString = await InvokeMethod<string>(methodName, false, uniqueKeys);

            if (measuredSizesString == null) return;

            var measuredSizes = JsonSerializer.Deserialize<string[]>(measuredSizesString) ?? Array.Empty<string>();

            // Entries are used in order. For each font key the counter runs from 33 to 590, so
            // each key takes 558 entries; after 590 it wraps to 33 and the next key begins.
            var uniqueKeyIndex = 0;
            var startUnicode = 33;

            foreach (var measuredSize in measuredSizes)
            {
                // Entries beyond the last font key are ignored.
                if (uniqueKeyIndex >= uniqueKeys.Count) break;

                // Each width is stored in the shared static table under the character with the
                // counter's code, an underscore and the font key. TryAdd keeps the first value, so
                // a later measurement of the same font does not replace it.
                SankeyHelper.sizePerCharacter.TryAdd($"{Convert.ToChar(startUnicode)}{SankeyConstants.UNDERSCORE}{uniqueKeys[uniqueKeyIndex]}",
                    new CharSize { Width = Convert.ToInt16(measuredSize), Height = 133 });

                startUnicode++;

                if (startUnicode > 590)
                {
                    startUnicode = 33;
                    uniqueKeyIndex++;
                }
            }
        }

        private async Task ScheduleRemoveClipPaths()
        {
            // The wait is the animation delay plus its duration plus 2000 ms. With the defaults,
            // delay 0 and duration 2000, the clip paths are removed after 4000 ms.
            var timeoutDelay = AnimationDelay;
            timeoutDelay += AnimationDuration;
            timeoutDelay += 2000;
            PeriodicTimer timer = new PeriodicTimer(TimeSpan.FromMilliseconds(timeoutDelay));
            // Runs in the background so OnAfterRenderAsync is not held up. The script call goes
            // back through InvokeAsync onto the component's dispatcher, and the timer is disposed
            // after its single tick.
            _ = Task.Run(async () =>
            {
                try
                {
                    if (await timer.WaitForNextTickAsync().ConfigureAwait(true))
                    {
                        await this.InvokeAsync(RemoveClipPathsAsync).ConfigureAwait(true);
                    }
                }
                finally
                {
                    timer.Dispose();
                }
            });
        }

        private async Task RemoveClipPathsAsync()
        {
            await InvokeMethod(SankeyConstants.REMOVE_CLIP_PATHS_FROM_GROUPS, ID).ConfigureAwait(true);
        }

        /// <summary>
        /// Entry point for configuration child components. The name selects the property to
        /// replace, a cast that fails is ignored, and an unknown name throws ArgumentException. The
        /// legend and tooltip style entries are written into LegendSettings and TooltipSettings
        /// rather than into the separate style properties.
        /// </summary>
        internal async void UpdateComponent<T>(string componentName, T component)
        {
            if (string.IsNullOrWhiteSpace(componentName)) return;
            switch (componentName)
            {
                case "SankeyMargin":
                    var margin = component as SankeyMargin;
                    if (margin != null) this.Margin = margin;
                    break;
                case "SankeyLegendSettings":
                    var legendSettings = component as SankeyLegendSettings;
                    if (legendSettings != null) this.LegendSettings = legendSettings;
                    break;
                case "SankeyTooltipSettings":
                    var tooltipSettings = component as SankeyTooltipSettings;
                    if (tooltipSettings != null) this.TooltipSettings = tooltipSettings;
                    break;
                case "SankeyLabelSettings":
                    var labelSettings = component as SankeyLabelSettings;
                    if (labelSettings != null) this.LabelSettings = labelSettings;
                    break;
                case "SankeyLinkSettings":
                    var linkSettings = component as SankeyLinkSettings;
                    if (linkSettings != null) this.LinkSettings = linkSettings;
                    break;
                case "SankeyNodeSettings":
                    var nodeSettings = component as SankeyNodeSettings;
                    if (nodeSettings != null) this.NodeSettings = nodeSettings;
                    break;
                case "SankeySubtitleStyle":
                    var subtitleStyle = component as SankeySubtitleStyle;
                    if (subtitleStyle != null) this.SubtitleStyle = subtitleStyle;
                    break;
                case "SankeyTitleStyle":
                    var titleStyle = component as SankeyTitleStyle;
                    if (titleStyle != null) this.TitleStyle = titleStyle;
                    break;
                case "SankeyLegendMargin":
                    var legendMargin = component as SankeyLegendMargin;
                    if (legendMargin != null) this.LegendSettings.Margin = legendMargin;
                    break;
                case "SankeyLegendTextStyle":
                    var legendTextStyle = component as SankeyLegendTextStyle;
                    if (legendTextStyle != null) this.LegendSettings.TextStyle = legendTextStyle;
                    break;
                case "SankeyLegendTitleStyle":
                    var legendTitleStyle = component as SankeyLegendTitleStyle;
                    if (legendTitleStyle != null) this.LegendSettings.TitleStyle = legendTitleStyle;
                    break;
                case "SankeyTooltipTextStyle":
                    var tooltipTextStyle = component as SankeyTooltipTextStyle;
                    if (tooltipTextStyle != null) this.TooltipSettings.TextStyle = tooltipTextStyle;
                    break;
                default:
                    throw new ArgumentException("Invalid parent and child component configuration", nameof(componentName));
            }
            // Children that register before the first render only store their settings for the
            // first layout. After that, each registration reruns the layout.
            if (IsRendered)
            {
                await RequestReRenderAsync();
            }
        }

        /// <summary>
        /// Every change after the first render goes through here. It re-measures fonts when asked,
        /// reruns the layout, rebuilds the tooltip helper against the new layout and then renders.
        /// Before the first render it does nothing, since sizing happens in OnAfterScriptRendered.
        /// </summary>
        private async Task RequestReRenderAsync(bool shouldReMeasureCharacterSizes = false)
        {
            if (!IsRendered) return;
            if (shouldReMeasureCharacterSizes)
            {
                await MeasureCharacterSizesAsync();
            }
            CalculateSankeyChart();
            InitializeTooltipHelper();
            base.StateHasChanged();
        }

        internal bool IsRTL()
        {
            // Right-to-left applies when this chart asks for it or when the global service option
            // enables it.
            return EnableRTL || SyncfusionService!.options.EnableRtl;
        }

        /// <summary>
        /// Returns the Sankey data source used for rendering.
        /// </summary>
        /// <returns>The Sankey data source.</returns>
        internal SankeyDataModel GetDataSource()
        {
            return _dataSource;
        }

        /// <summary>
        /// Prints the Sankey chart.
        /// </summary>
        /// <param name="elementRef">The element to be printed; the chart element is printed when it is not set.</param>
        /// <returns></returns>
        public async Task PrintAsync(ElementReference elementRef = new ElementReference())
        {
            SvgPrintExport printExport = new SvgPrintExport(JSRuntime);
            // An ElementReference with a blank Id counts as not supplied, which is the case for
            // the default parameter, so the chart's own element is printed.
            if (!string.IsNullOrWhiteSpace(elementRef.Id))
            {
                await printExport.Print(elementRef);
            }
            else
            {
                await printExport.Print(Element);
            }
            if (PrintCompleted != null)
                PrintCompleted();
        }

        /// <summary>
        /// Initiates file export and invokes callback event.
        /// <param name="type">Specifies the type of the exported file. The possible types are PDF, PNG, JPEG, and SVG.</param>
        /// <param name="fileName">Specifies the name of the exported file(including its extension).</param>
        /// <param name="orientation">Specifies the orientation of the exported file.</param>
        /// <param name="allowDownload">Determines whether the file should be downloaded automatically or not. By default, it is true. If it is false, the exported file can be loaded from the callback function.</param>
        /// <param name="isBase64">Determines whether the exported file should be converted as base64 string or not.</param>
        /// <returns></returns>
        public async Task ExportAsync(SankeyExportType type, string fileName, Syncfusion.PdfExport.PdfPageOrientation? orientation = null, bool allowDownload = true, bool isBase64 = false)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = "SankeyChart";
            }
            SvgPrintExport printExport = new SvgPrintExport(JSRuntime);
            // The reveal clip is dropped first, so an export during the animation shows the whole
            // diagram.
            await RemoveClipPathsAsync();
            // Exports the svg whose id SvgId builds. A null result becomes an empty string before
            // it is handed to the completion event.
            var blobUrl = await Task.Run(() => printExport.Export(type, fileName, SvgId(), orientation, allowDownload)) ?? string.Empty;
            if (ExportCompleted != null)
            {
                SvgPrintExport.TriggerOnExportCompleted(this, blobUrl, isBase64);
            }
        }

        /// <summary>
        /// Clears and re-renders the chart.
        /// Use the Refresh method to update the chart when the associated data changes.
        /// </summary>
        public async Task RefreshAsync()
        {
            await RequestReRenderAsync(true);
        }

        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async void OnMouseEnd(SankeyMouseEventArgs? args)
        {
            // Only touch and pointer event types are handled. The 300 ms wait means a tap's
            // tooltip and highlight stay up that long before the leave processing hides them.
            if (args != null && !string.IsNullOrEmpty(args.Type))
            {
                if (args.Type.Contains("touch", StringComparison.InvariantCulture) || args.Type.Contains("pointer", StringComparison.InvariantCulture))
                {
                    await Task.Delay(300).ConfigureAwait(true);
                    ProcessChartMouseLeave(args);
                }
            }
        }
        /// <summary>
        /// Resizes the Sankey chart on window resize event.
        /// </summary>
        /// <param name="size">The available size</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public void OnSankeyResize(string size)
        {
            if (string.IsNullOrWhiteSpace(size))
            {
                return;
            }
            // The size arrives as JSON. The resize is started without being awaited, so the script
            // call returns at once.
            var availableSize = JsonSerializer.Deserialize<SankeySize>(size) ?? new SankeySize();
            _ = ResizeSankeyChart(availableSize);
        }

        private async Task ResizeSankeyChart(SankeySize availableSize)
        {
            try
            {
                // Only a chart whose Width or Height is not a pixel value follows its container.
                // Fixed pixel sizes ignore resize notifications.
                if (ShouldResize())
                {
                    var currentSankeySize = new SankeySize { Width = AvailableSize.Width, Height = AvailableSize.Height };
                    // SizeChanged gets the sizes before they are used, and args.CurrentSize is
                    // read back below as the parent size.
                    var args = new SankeySizeChangedEventArgs(availableSize, currentSankeySize);
                    if (SizeChanged != null)
                        SizeChanged(args);

                    // A zero or missing width falls back to AvailableSize, but a zero height falls
                    // back to a fixed 450. For example, a parent of 1000 by 0 with both sizes at
                    // 100% gives 1000 by 450.
                    double parentWidth = args.CurrentSize != null && args.CurrentSize.Width != 0
                        ? args.CurrentSize?.Width ?? 0
                        : AvailableSize.Width;
                    double parentHeight = args.CurrentSize != null && args.CurrentSize.Height != 0
                        ? args.CurrentSize?.Height ?? 0
                        : 450;

                    bool isWidthPercentage = !string.IsNullOrEmpty(Width) && Width.EndsWith('%');
                    bool isHeightPercentage = !string.IsNullOrEmpty(Height) && Height.EndsWith('%');

                    double chartWidth = isWidthPercentage ? SankeyHelper.ConvertPercentageToPixels(Width, parentWidth)
                        : SankeyHelper.ParsePixelValue(Width);
                    double chartHeight = isHeightPercentage ? SankeyHelper.ConvertPercentageToPixels(Height, parentHeight)
                        : SankeyHelper.ParsePixelValue(Height);


                    // Only a real change re-renders. Animation is switched off first, so the
                    // reveal wipe does not play again after the resize.
                    if (chartWidth != AvailableSize.Width || chartHeight != AvailableSize.Height)
                    {
                        AvailableSize = new ElementSize(chartWidth, chartHeight);
                        _isSizeSet = true;
                        DisableAnimation();
                        await RequestReRenderAsync();
                    }
                }
            }
            catch
            {
                if (!IsDisposed)
                {
                    throw;
                }
            }
        }

        private bool ShouldResize()
        {
            return !SankeyHelper.IsPixelValueSet(Width) || !SankeyHelper.IsPixelValueSet(Height);
        }

        /// <summary>
        /// Determines which chart element (link, node or legend item) is under the mouse pointer.
        /// </summary>
        /// <param name="args">The mouse event args.</param>
        /// <returns>The type of the element under the pointer.</returns>
        private TargetType DetermineTargetType(SankeyMouseEventArgs args)
        {
            if (_tooltipHelper == null)
            {
                return TargetType.None;
            }
            // Saved before the new hit test so the handlers can compare this move with the
            // previous one.
            previousTargetType = targetType;
            // The first match wins, in this order: link, found from the event's target element;
            // node, found from the coordinates; legend item. A point where a link and a node
            // overlap therefore counts as a link.
            var hitLinkInfo = _tooltipHelper.FindHitLink(args.Target);
            var (hitLink, hitLinkNode) = hitLinkInfo;
            if (hitLink != null || hitLinkNode != null)
            {
                currentLinkInfo = hitLinkInfo;
                return TargetType.Link;
            }
            var hitNodeInfo = _tooltipHelper.FindHitNode(args.MouseX, args.MouseY);
            var (hitLevel, hitNode) = hitNodeInfo;
            if (hitLevel != null || hitNode != null)
            {
                currentNodeInfo = hitNodeInfo;
                return TargetType.Node;
            }
            var legendItem = FindHitLegendItem(args.MouseX, args.MouseY);
            if (legendItem != null)
            {
                currentLegendItem = legendItem;
                return TargetType.Legend;
            }
            // Nothing was hit, so the cached hits are cleared and later handlers cannot reuse
            // stale link, node or legend data.
            ResetAll();
            return TargetType.None;
        }

        private void ResetAll()
        {
            // The null-forgiving operator only silences nullable warnings; the tuples really hold
            // nulls afterwards.
            currentLinkInfo = (null, null)!;
            currentNodeInfo = (null, null)!;
            currentLegendItem = null;
        }

        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnChartMouseMove(SankeyMouseEventArgs? args)
        {
            if (args != null && !string.IsNullOrEmpty(args.Type))
            {
                // Order matters: the tooltip offset is set first, then the hit test stores
                // targetType, which both the move handling and the highlighting read.
                SetSvgOffset(args);
                targetType = DetermineTargetType(args);
                ProcessChartMouseMove(args);
                HighlightTooltipNodeOrLink(highlightOpacity, inactiveOpacity);
            }
        }

        private void SetSvgOffset(SankeyMouseEventArgs args)
        {
            if (_sankeyTooltip != null)
            {
                _sankeyTooltip.SetSvgOffset(args.SvgOffsetX);
            }
        }

        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnChartMouseClick(SankeyMouseEventArgs args)
        {
            if (args != null)
            {
                ProcessChartClick(args);
            }
        }

        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnChartMouseLeave(SankeyMouseEventArgs args)
        {
            if (args != null)
            {
                ProcessChartMouseLeave(args);
            }
        }

        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnChartKeyDown(SankeyKeyboardEventArgs args)
        {
            if (args != null)
            {
                ProcessChartKeyDown(args);
            }
        }

        /// <summary>
        /// Processes mouse move events based on current target type (Node, Link, Legend, or None) and triggers appropriate handlers.
        /// </summary>
        /// <param name="args">The mouse event args containing coordinates.</param>
        private void ProcessChartMouseMove(SankeyMouseEventArgs args)
        {
            // A node or link the pointer is no longer over is left first, whatever it moved onto.
            if (targetType != TargetType.Node) RaiseNodeLeave();
            if (targetType != TargetType.Link) RaiseLinkLeave();
            switch (targetType)
            {
                // Null parts of the cached hit are replaced by empty objects, so the handlers
                // always get non-null values.
                case TargetType.Node:
                    (LevelInfo levelInfo, NodeInfo nodeInfo) hitNodeInfo = (currentNodeInfo.levelInfo ?? new LevelInfo(), currentNodeInfo.nodeInfo ?? new NodeInfo());
                    ProcessNodeMouseMove(args, hitNodeInfo);
                    break;

                case TargetType.Link:
                    (LinkInfo linkInfo, NodeInfo nodeInfo) currentLinkInfo = (this.currentLinkInfo.linkInfo ?? new LinkInfo(), this.currentLinkInfo.nodeInfo ?? new NodeInfo());
                    ProcessLinkMouseMove(args, currentLinkInfo);
                    break;
                case TargetType.Legend:
                    ProcessLegendMouseMove(args);
                    break;
                case TargetType.None:
                    ProcessChartAreaMouseMove(args);
                    break;
            }
        }

        /// <summary>
        /// Handles mouse move over a node: updates tooltip, tracks last hit node, and triggers enter/leave events.
        /// </summary>
        /// <param name="args">The mouse event args.</param>
        /// <param name="hitNodeInfo">The hit node information.</param>
        private void ProcessNodeMouseMove(SankeyMouseEventArgs args, (LevelInfo levelInfo, NodeInfo nodeInfo) hitNodeInfo)
        {
            // Update tooltip
            SankeyDataNode? currentNode = hitNodeInfo.nodeInfo?.NodeId != null ? GetNodeDataById(hitNodeInfo.nodeInfo.NodeId) : null;
            // The tooltip is placed at the pointer position plus the svg offset, while the hit
            // tests use the position without the offset.
            double x = args.MouseX + args.SvgOffsetX;
            double y = args.MouseY + args.SvgOffsetY;
            if (_tooltipHelper != null)
            {
                _tooltipHelper.UpdateTooltipOnMouseMove(x, y, hitNodeInfo, (null, null));
            }

            // Track last hit node and trigger enter/leave events
            if (currentNode != _lastHitNode)
            {
                // Leave and enter fire only when the node changes. Moving from A to B raises
                // NodeLeave for A and then NodeEnter for B, and staying on A raises nothing.
                RaiseNodeLeave();
                if (currentNode != null && NodeEnter != null)
                {
                    var enterArgs = new SankeyNodeEventArgs { Node = currentNode };
                    NodeEnter(enterArgs);
                }
                _lastHitNode = currentNode;
            }
        }

        /// <summary>
        /// Handles mouse move over a link: updates tooltip, tracks last hovered link, and triggers enter events.
        /// </summary>
        /// <param name="args">The mouse event args.</param>
        /// <param name="currentLinkInfo">The current link information.</param>
        private void ProcessLinkMouseMove(SankeyMouseEventArgs args, (LinkInfo linkInfo, NodeInfo nodeInfo) currentLinkInfo)
        {
            (LinkInfo? linkInfo, NodeInfo? nodeInfo) = currentLinkInfo;
            double x = args.MouseX + args.SvgOffsetX;
            double y = args.MouseY + args.SvgOffsetY;
            if (_tooltipHelper != null)
            {
                _tooltipHelper.UpdateTooltipOnMouseMove(x, y, (null, null), currentLinkInfo);
            }

            // LinkEnter fires once for each new link under the pointer, after LinkLeave for the
            // link it moved from. _lastHoveredLink changes only when a LinkEnter or LinkLeave
            // handler exists, and RaiseLinkLeave uses it to raise LinkLeave.
            if (LinkEnter != null || LinkLeave != null)
            {
                if (linkInfo != null || nodeInfo != null)
                {
                    // The link's LinkId is matched as the source id and the node's NodeId as the
                    // target id.
                    var currentLink = GetLinkDataByIds(currentLinkInfo.linkInfo.LinkId!, currentLinkInfo.nodeInfo.NodeId!);
                    if (currentLink != null && currentLink != _lastHoveredLink)
                    {
                        RaiseLinkLeave();
                        var enterArgs = new SankeyLinkEventArgs { Link = currentLink };
                        LinkEnter?.Invoke(enterArgs);
                        _lastHoveredLink = currentLink;
                    }
                }
            }
        }
        /// <summary>
        /// Handles mouse move over legend: Handles highlight and unhighlight for legends.
        /// </summary>
        /// <param name="args">The mouse event args.</param>
        private void ProcessLegendMouseMove(SankeyMouseEventArgs args)
        {
            if (LegendSettings?.Visible == true)
            {
                if (LegendSettings?.EnableHighlight == true)
                {
                    HandleLegendHighlight(args.MouseX, args.MouseY);
                }
            }
        }

        /// <summary>
        /// Handles mouse move over chart area: Handles unhighlight for legends and links while chart not contains these elements.
        /// </summary>
        /// <param name="args">The mouse event args.</param>
        private void ProcessChartAreaMouseMove(SankeyMouseEventArgs args)
        {
            // The cleanup depends on what the pointer has just left. A link clears the cached link
            // and hides the tooltip, a node hides the tooltip, and a legend item clears the legend
            // highlight. previousTargetType is refreshed on every move, so this runs only on the
            // first empty-area move.
            if (previousTargetType == TargetType.Link)
            {
                ProcessLinkMouseLeave();
            }
            else if (previousTargetType == TargetType.Node)
            {
                _tooltipHelper?.HideTooltip();
            }
            else if (previousTargetType == TargetType.Legend)
            {
                UnhighlightAllLegendItems();
            }
        }

        /// <summary>
        /// Handles mouse leave events when mouse leaves the chart area.
        /// </summary>
        /// <param name="args">The mouse event args.</param>
        private void ProcessChartMouseLeave(SankeyMouseEventArgs args)
        {
            // Set to None first, so the delayed ResetNodesAndLinksHighlight sees the pointer as
            // gone and restores the resting link opacity.
            targetType = TargetType.None;
            if (TooltipSettings.Enable)
            {
                _tooltipHelper?.HideTooltip();
            }
            if (previousTargetType == TargetType.Legend)
            {
                UnhighlightAllLegendItems();
            }
            RaiseNodeLeave();
            RaiseLinkLeave();
            ResetNodesAndLinksHighlight();
        }

        /// <summary>
        /// Handles chart click events for nodes and links.
        /// </summary>
        /// <param name="args">The mouse event args.</param>
        private void ProcessChartClick(SankeyMouseEventArgs args)
        {
            // Handle node click
            if (NodeClick != null)
            {
                // A click runs its own hit tests instead of using the cached move results, so it
                // is resolved even with no move before it. Node and link are tested separately, so
                // both callbacks can fire for one click.
                (LevelInfo levelInfo, NodeInfo nodeInfo) hitNodeInfo = _tooltipHelper != null ? _tooltipHelper.FindHitNode(args.MouseX, args.MouseY) : (new LevelInfo(), new NodeInfo());
                SankeyDataNode? clickedNode = hitNodeInfo.nodeInfo?.NodeId != null ? GetNodeDataById(hitNodeInfo.nodeInfo.NodeId) : null;
                if (clickedNode != null)
                {
                    var eventArgs = new SankeyNodeEventArgs { Node = clickedNode };
                    NodeClick(eventArgs);
                }
            }

            // Handle link click
            if (LinkClick != null)
            {
                // Without a tooltip helper the empty objects yield a null LinkId and NodeId, and
                // no link is found.
                (LinkInfo linkInfo, NodeInfo nodeInfo) hitLinkInfo = _tooltipHelper != null ? _tooltipHelper.FindHitLink(args.Target) : (new LinkInfo(), new NodeInfo());
                SankeyDataLink? clickedLink = hitLinkInfo.linkInfo != null && hitLinkInfo.nodeInfo != null ? GetLinkDataByIds(hitLinkInfo.linkInfo.LinkId!, hitLinkInfo.nodeInfo.NodeId!) : null;
                if (clickedLink != null)
                {
                    var eventArgs = new SankeyLinkEventArgs { Link = clickedLink };
                    LinkClick(eventArgs);
                }
            }
        }

        /// <summary>
        /// Raises NodeLeave for the node last entered and forgets it.
        /// </summary>
        private void RaiseNodeLeave()
        {
            if (_lastHitNode != null) NodeLeave?.Invoke(new SankeyNodeEventArgs { Node = _lastHitNode });
            _lastHitNode = null;
        }

        /// <summary>
        /// Raises LinkLeave for the link last entered and forgets it; the tooltip is left to the
        /// caller.
        /// </summary>
        private void RaiseLinkLeave()
        {
            if (_lastHoveredLink != null) LinkLeave?.Invoke(new SankeyLinkEventArgs { Link = _lastHoveredLink });
            _lastHoveredLink = null;
        }

        /// <summary>
        /// Handles link mouse leave events.
        /// </summary>
        private void ProcessLinkMouseLeave()
        {
            // ProcessChartMouseMove has already raised LinkLeave. Clearing the cached link keeps
            // later moves from using it after the pointer has left.
            if (currentLinkInfo.linkInfo != null && currentLinkInfo.nodeInfo != null)
            {
                currentLinkInfo = (null, null)!;
            }
            _tooltipHelper?.HideTooltip();
        }

        /// <summary>
        /// Handles legend highlight for mouse move events.
        /// </summary>
        /// <param name="x">Mouse X coordinate.</param>
        /// <param name="y">Mouse Y coordinate.</param>
        private void HandleLegendHighlight(double x, double y)
        {
            // Highlights only when the item under the pointer differs from the one already
            // highlighted, so staying on an item does not re-render on every move.
            var currentItem = currentLegendItem;
            if (currentItem != null && _currentHighlightedLegendItem != currentItem)
            {
                HighlightLegendItem(currentItem);
            }
        }

        /// <summary>
        /// Finds the legend item at the specified coordinates.
        /// </summary>
        /// <param name="x">The X coordinate to check.</param>
        /// <param name="y">The Y coordinate to check.</param>
        /// <returns>The name of the legend item at the specified coordinates, or null if none found.</returns>
        private string? FindHitLegendItem(double x, double y)
        {
            // Legend regions are stored in legend-local coordinates, so the group translation is
            // added. For example, with translate(100,50), a 20 by 10 region at 10,5 matches x from
            // 110 to 130 and y from 55 to 65, edges included.
            var (translateX, translateY) = ParseTranslation(_legendTranslateString);
            foreach (var region in _legendRegions)
            {
                if (x >= region.X + translateX && x <= region.X + translateX + region.Width &&
                    y >= region.Y + translateY && y <= region.Y + translateY + region.Height)
                {
                    return region.ItemName;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses a translate string into X and Y coordinates.
        /// </summary>
        /// <param name="translateString">The translate string to parse.</param>
        /// <returns>A tuple containing the X and Y coordinates.</returns>
        private static (double x, double y) ParseTranslation(string translateString)
        {
            // Accepts only translate(x,y) with two numbers read in the invariant culture;
            // translate(12.5, 40) gives (12.5, 40). Any other form gives (0, 0).
            var parts = translateString.Replace("translate(", "", StringComparison.InvariantCulture).Replace(")", "", StringComparison.InvariantCulture).Split(',');
            if (parts.Length == 2 &&
                double.TryParse(parts[0].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out double tx) &&
                double.TryParse(parts[1].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out double ty))
            {
                return (tx, ty);
            }
            return (0, 0);
        }

        /// <summary>
        /// Highlights the specified legend item and its associated nodes and links in the chart.
        /// Updates the current highlighted legend item and triggers UI update if changed.
        /// </summary>
        /// <param name="itemName">The name of the legend item to highlight.</param>
        private void HighlightLegendItem(string itemName)
        {
            if (_currentHighlightedLegendItem != itemName)
            {
                _currentHighlightedLegendItem = itemName;
                // The hover callback may cancel the highlight. The item is still recorded as
                // highlighted, so it is not offered again on the next move over it.
                var node = GetNodeDataById(itemName);
                if (LegendItemHover != null)
                {
                    var args = new SankeyLegendItemHoverEventArgs { Cancel = false, Node = node };
                    LegendItemHover(args);
                    if (args.Cancel) return;
                }
                HighlightNodesAndLinks(itemName, highlightOpacity, inactiveOpacity);
                StateHasChanged();
            }
        }

        internal SankeyDataNode? GetNodeDataById(string itemName)
        {
            if (_dataSource != null && _dataSource.Nodes != null)
            {
                // An id with no match yields a new empty node rather than null. Null comes back
                // only when there is no data source.
                return _dataSource.Nodes.FirstOrDefault(node => node.Id == itemName) ?? new SankeyDataNode();
            }
            return null;
        }

        internal SankeyDataLink? GetLinkDataByIds(string sourceId, string targetId)
        {
            if (_dataSource != null && _dataSource.Links != null)
            {
                // Returns the first link whose source and target ids both match, so a later
                // duplicate pair is never returned.
                return _dataSource.Links.FirstOrDefault(link => link.SourceId == sourceId && link.TargetId == targetId);
            }
            return null;
        }

        /// <summary>
        /// Unhighlights all legend items and re-renders the chart.
        /// </summary>
        private void UnhighlightAllLegendItems()
        {
            _currentHighlightedLegendItem = null;

            // Puts every link back to the resting opacity at once, unlike
            // ResetNodesAndLinksHighlight, which waits first.
            double opacity = this.LinkSettings != null ? (double.IsNaN(this.LinkSettings.Opacity) ? 0.4 : this.LinkSettings.Opacity) : 0.4;
            ResetLinksHighlight(opacity);
            StateHasChanged();
        }

        /// <summary>
        /// Highlights nodes and links with matching name while makes other elements with inactive opacity value.
        /// </summary>
        /// <param name="itemName">Legend item to highlight</param>
        /// <param name="highlightOpacity">Opacity value to be set for highlighted elements.</param>
        /// <param name="inactiveOpacity">Opacity value to be set for elements inactive to hover.</param>
        private void HighlightNodesAndLinks(string itemName, double highlightOpacity, double inactiveOpacity)
        {
            // A link is highlighted when its key contains the item name followed by an underscore,
            // or an underscore followed by the name. Matching ignores case, and every other link
            // is set to the inactive opacity.
            foreach (KeyValuePair<string, PathOptions> pathOption in _linkPathOptionsList.ToList())
            {
                if (pathOption.Key.Contains(itemName + "_", StringComparison.OrdinalIgnoreCase) ||
                    pathOption.Key.Contains("_" + itemName, StringComparison.OrdinalIgnoreCase))
                {
                    pathOption.Value.Opacity = highlightOpacity;
                }
                else
                {
                    pathOption.Value.Opacity = inactiveOpacity;
                }
            }
        }

        /// <summary>
        /// Highlights the link or node for the current tooltip being displayed.
        /// </summary>
        /// <param name="highlightOpacity">The opacity value to apply to highlighted elements.</param>
        /// <param name="inactiveOpacity">The opacity value to apply to non-highlighted elements.</param>
        private void HighlightTooltipNodeOrLink(double highlightOpacity, double inactiveOpacity)
        {
            if (_tooltipHelper == null) return;

            // The tooltip id is a node name for a node hit and a comma-separated source,target
            // pair for a link hit.
            var tooltipId = _tooltipHelper.GetCurrentTooltipId() ?? "";
            if (targetType == TargetType.Node)
            {
                foreach (var kvp in _linkPathOptionsList.ToList())
                {
                    if (kvp.Key.Contains(tooltipId + "_", StringComparison.OrdinalIgnoreCase) ||
                        kvp.Key.Contains("_" + tooltipId, StringComparison.OrdinalIgnoreCase))
                    {
                        kvp.Value.Opacity = highlightOpacity;
                    }
                    else
                    {
                        kvp.Value.Opacity = inactiveOpacity;
                    }
                }
                StateHasChanged();
            }
            else if (targetType == TargetType.Link)
            {
                // For a tooltip id A,B, only keys that contain both B_ and _A are highlighted, and
                // every other link is dimmed.
                var sourceName = tooltipId.Split(',')[0];
                var targetName = tooltipId.Split(',')[1];
                foreach (var kvp in _linkPathOptionsList.ToList())
                {
                    if (kvp.Key.Contains(targetName + "_", StringComparison.OrdinalIgnoreCase) &&
                        kvp.Key.Contains("_" + sourceName, StringComparison.OrdinalIgnoreCase))
                    {
                        kvp.Value.Opacity = highlightOpacity;
                    }
                    else
                    {
                        kvp.Value.Opacity = inactiveOpacity;
                    }
                }
                StateHasChanged();
            }
            else
            {
                // A move over a legend item or empty space hands over to the delayed reset.
                ResetNodesAndLinksHighlight();
            }
        }

        /// <summary>
        /// Sets the opacity of all links to the specified value.
        /// </summary>
        /// <param name="opacity">Opacity percentage.</param>
        private void ResetLinksHighlight(double opacity)
        {
            foreach (var pathOption in _linkPathOptionsList.Values.ToList())
            {
                pathOption.Opacity = opacity;
            }
        }

        /// <summary>
        /// Method that invokes timer to reset nodes and links upon opacity.
        /// </summary>
        private async void ResetNodesAndLinksHighlight()
        {
            // Waits for the fade-out time, then resets only if the pointer is still over nothing.
            // If the pointer returns to an element during the wait, the reset is skipped and the
            // new highlight stays.
            await Task.Delay((int)fadeOutDuration).ConfigureAwait(true);
            if (targetType == TargetType.None)
            {
                ResetLinksHighlight(linkOpacity);
                StateHasChanged();
            }
        }

        private async Task ProcessChartKeyDown(SankeyKeyboardEventArgs args)
        {
            // Arrow keys work within the current focus group, Tab changes the group and Ctrl+P
            // prints.
            switch (args.Key)
            {
                case "ArrowUp":
                case "ArrowDown":
                    await NavigateVertically(args.Key == "ArrowDown").ConfigureAwait(true);
                    break;

                case "ArrowLeft":
                case "ArrowRight":
                    await NavigateHorizontally(args.Key == "ArrowRight").ConfigureAwait(true);
                    break;

                case "Tab":
                    await HandleTabNavigation(args.ShiftKey).ConfigureAwait(true);
                    break;
            }
            if (args.CtrlKey && args.Key.Equals("p", StringComparison.OrdinalIgnoreCase))
            {
                await PrintAsync().ConfigureAwait(true);
            }
            // A render is queued after every key, so the focus classes in the render tree follow
            // _currentFocusedElementId.
            InvokeAsync(StateHasChanged);
        }

        private async Task HandleTabNavigation(bool isShiftKey)
        {
            string[] groups = { "node", "link", "legend" };
            // The group order is node, link, legend. Tab from legend or Shift+Tab from node leaves
            // focus mode by clearing the group and the focused id. IndexOf then gives -1 again, so
            // the next Tab starts at node.
            var currentIndex = Array.IndexOf(groups, _currentFocusGroup);
            if (_currentHighlightedLegendItem != null)
            {
                UnhighlightAllLegendItems();
            }
            int nextIndex;
            if (isShiftKey)
            {
                nextIndex = currentIndex - 1;
            }
            else
            {
                nextIndex = currentIndex + 1;
            }
            if (nextIndex < 0 || nextIndex >= groups.Length)
            {
                // Exit focus mode
                _currentFocusGroup = null!;
                _currentFocusedElementId = null!;
                return;
            }

            _currentFocusGroup = groups[nextIndex];
            switch (_currentFocusGroup)
            {
                case "node":
                    // Entering a group focuses its first element: node 0 of level 0, the link id
                    // the renderer builds for 1,0,0,0,0, or legend item 0, which is also
                    // highlighted.
                    var nodeElementId = nodeRenderer != null ?
                    nodeRenderer.GetNodeRectElementId(0, 0) : string.Empty;
                    await FocusElement(nodeElementId, "node").ConfigureAwait(false);
                    break;
                case "link":
                    var linkElementId = nodeRenderer != null ? nodeRenderer.GetLinkPathElementId(1, 0, 0, 0, 0) : string.Empty;
                    await FocusElement(linkElementId, "link").ConfigureAwait(false);
                    break;
                case "legend":
                    await FocusElement(ID + "_legenditem_" + 0.ToString(), "legend").ConfigureAwait(true);
                    HighLightLegendByIndex(0);
                    break;
            }
        }

        private async Task NavigateHorizontally(bool moveRight)
        {
            switch (_currentFocusGroup)
            {
                case "node":
                    await NavigateNodesHorizontally(moveRight).ConfigureAwait(false);
                    break;
                case "link":
                    await NavigateLinksHorizontally(moveRight).ConfigureAwait(false);
                    break;
                case "legend":
                    await NavigateLegendHorizontally(moveRight).ConfigureAwait(false);
                    break;
            }
        }

        private async Task NavigateVertically(bool moveDown)
        {
            // Legend items have no vertical order, so Up and Down do nothing in the legend group.
            switch (_currentFocusGroup)
            {
                case "node":
                    await NavigateNodesVertically(moveDown).ConfigureAwait(false);
                    break;
                case "link":
                    await NavigateLinksVertically(moveDown).ConfigureAwait(false);
                    break;
            }
        }

        private async Task NavigateNodesHorizontally(bool moveRight)
        {
            int currentLevel = GetCurrentNodeLevel();
            // Left and Right switch level and always land on the first node there. A move before
            // the first level or past the last is ignored.
            int nextLevel = moveRight ? currentLevel + 1 : currentLevel - 1;

            if (nextLevel >= 0 && nextLevel < _nodeLevels.Count)
            {
                await FocusNode(nextLevel, 0).ConfigureAwait(false);
            }
        }

        private async Task NavigateNodesVertically(bool moveDown)
        {
            int currentLevel = GetCurrentNodeLevel();
            int currentIndex = GetCurrentNodeIndex();
            int nextIndex = moveDown ? currentIndex + 1 : currentIndex - 1;

            // Up and Down stay within the level. For example, on node 2 of a level with 3 nodes,
            // Down computes 3 and is ignored.
            if (nextIndex >= 0 && nextIndex < _nodeLevels[currentLevel].Nodes.Count)
            {
                await FocusNode(currentLevel, nextIndex).ConfigureAwait(false);
            }
        }

        private async Task FocusNode(int level, int index)
        {
            // Node reference keys have the form ID_level_index. GetCurrentNodeLevel and
            // GetCurrentNodeIndex read parts 1 and 2 back, so with ID chart, chart_2_3 gives level
            // 2 and index 3; this needs an ID without underscores.
            string nodeRefKey = $"{ID}_{level}_{index}";

            if (NodeRefs.TryGetValue(nodeRefKey, out ElementReference nodeRef))
            {
                _currentFocusedElementId = nodeRefKey;
                _currentFocusGroup = "node";
                await nodeRef.FocusAsync().ConfigureAwait(false);
            }
        }

        private int GetCurrentNodeLevel()
        {
            var parts = _currentFocusedElementId?.Split('_') ?? Array.Empty<string>();
            if (parts.Length > 1)
            {
                return int.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            return 0;
        }

        private int GetCurrentNodeIndex()
        {
            var parts = _currentFocusedElementId?.Split('_') ?? Array.Empty<string>();
            if (parts.Length > 2)
            {
                return int.Parse(parts[2], CultureInfo.InvariantCulture);
            }
            return 0;
        }

        private async Task NavigateLinksHorizontally(bool moveRight)
        {
            Direction dir = moveRight ? Direction.Right : Direction.Left;
            // The position is reset before moving, and the neighbouring level is entered at its
            // first link.
            ResetLinkIndex();
            string focusedLink = GetNextFocusLink(dir);
            if (!string.IsNullOrEmpty(focusedLink))
            {
                await FocusLink(focusedLink).ConfigureAwait(false);
            }
        }

        private void ResetLinkIndex()
        {
            linkIndex = 0;
        }

        private async Task NavigateLinksVertically(bool moveDown)
        {
            Direction dir = moveDown ? Direction.Down : Direction.Up;
            string focusedLink = GetNextFocusLink(dir);
            if (!string.IsNullOrEmpty(focusedLink))
            {
                await FocusLink(focusedLink).ConfigureAwait(false);
            }
        }

        private async Task FocusLink(string linkIdRef)
        {
            if (LinkRefs.TryGetValue(linkIdRef, out ElementReference linkRef))
            {
                _currentFocusedElementId = linkIdRef;
                _currentFocusGroup = "link";
                await linkRef.FocusAsync().ConfigureAwait(false);
            }
        }

        private int GetCurrentLinkIndex()
        {
            // The level is taken from the fifth underscore-separated part of the focused link id,
            // and 0 is used when there is no focused id.
            var parts = _currentFocusedElementId?.Split('_') ?? Array.Empty<string>();
            if (parts.Length > 2)
            {
                return int.Parse(parts[4], CultureInfo.InvariantCulture);
            }
            return 0;
        }

        private string GetNextFocusLink(Direction direction)
        {
            var linkId = "";

            var levelIndex = GetCurrentLinkIndex();
            switch (direction)
            {
                case Direction.Right:
                    return GetLinkInNextLevel(levelIndex);
                case Direction.Left:
                    return GetLinkInPreviousLevel(levelIndex);
                case Direction.Down:
                    return GetNextLinkInSameLevel(levelIndex);
                case Direction.Up:
                    return GetPreviousLinkInSameLevel(levelIndex);
            }
            return linkId;
        }

        private string GetLinkInNextLevel(int currentLevelIndex)
        {
            // Only levels present in NavigationOrderForPaths can be reached. An absent or empty
            // level returns an empty id and focus stays where it was.
            if (NavigationOrderForPaths.TryGetValue(currentLevelIndex + 1, out var nextLevel) && nextLevel.Count > 0)
            {
                linkIndex = 0;
                return nextLevel.Values.ToArray()[linkIndex];
            }
            return string.Empty;
        }

        private string GetLinkInPreviousLevel(int currentLevelIndex)
        {
            // Level 0 has no previous level, so Left from it returns an empty id.
            if (currentLevelIndex > 0 && NavigationOrderForPaths.TryGetValue(currentLevelIndex - 1, out var prevLevel) && prevLevel.Count > 0)
            {
                linkIndex = 0;
                return prevLevel.Values.ToArray()[linkIndex];
            }
            return string.Empty;
        }

        private string GetNextLinkInSameLevel(int levelIndex)
        {
            // For example, with 3 links and linkIndex 1, Down moves to index 2. At index 2 it
            // returns an empty id and focus stays.
            if (NavigationOrderForPaths.TryGetValue(levelIndex, out var levelDict) && linkIndex < levelDict.Count - 1)
            {
                linkIndex++;
                return levelDict.Values.ToArray()[linkIndex];
            }
            return string.Empty;
        }

        private string GetPreviousLinkInSameLevel(int levelIndex)
        {
            // Up at index 0 returns an empty id, so focus stays on the first link of the level.
            if (NavigationOrderForPaths.TryGetValue(levelIndex, out var levelDict) && linkIndex > 0)
            {
                linkIndex--;
                return levelDict.Values.ToArray()[linkIndex];
            }
            return string.Empty;
        }

        private async Task NavigateLegendHorizontally(bool moveRight)
        {
            int focusLegendIndex = GetNextFocusLegend(moveRight ? Direction.Right : Direction.Left);
            string legendId = $"{ID}_legenditem_{focusLegendIndex}";
            // The bound is the number of captured legend references. For example, with 4 items,
            // Right from item 3 computes 4 and is ignored.
            if (focusLegendIndex >= 0 && focusLegendIndex < LegendRefs.Values.Count)
            {
                await FocusLegend(legendId).ConfigureAwait(true);
                HighLightLegendByIndex(focusLegendIndex);
            }
        }

        private void HighLightLegendByIndex(int index)
        {
            // A missing item becomes an empty name, which is still passed to HighlightLegendItem.
            var legendItem = legendHelper?.GetLegendItemByIndex(index);
            HighlightLegendItem(legendItem?.Name ?? string.Empty);
        }

        private int GetNextFocusLegend(Direction direction)
        {
            int legendIndex = GetCurrentLegendIndex();
            legendIndex = direction == Direction.Right ? legendIndex + 1 : legendIndex - 1;
            return legendIndex;
        }

        private async Task FocusLegend(string legendRef)
        {
            if (LegendRefs.TryGetValue(legendRef, out ElementReference legendElementRef))
            {
                _currentFocusedElementId = legendRef;
                _currentFocusGroup = "legend";
                await legendElementRef.FocusAsync().ConfigureAwait(false);
            }
        }

        private int GetCurrentLegendIndex()
        {
            // Legend ids have the form ID_legenditem_i, so part 2 is the item index; with ID
            // chart, chart_legenditem_2 gives 2.
            var parts = _currentFocusedElementId?.Split('_') ?? Array.Empty<string>();
            if (parts.Length > 2)
            {
                return int.Parse(parts[2], CultureInfo.InvariantCulture);
            }
            return 0;
        }

        private async Task FocusElement(string elementId, string group)
        {
            // The group and focused id are stored even when no reference exists, so the render
            // still marks the id and later arrow keys start from it.
            _currentFocusedElementId = elementId;
            _currentFocusGroup = group;

            switch (group)
            {
                case "node":
                    if (NodeRefs.TryGetValue(elementId, out var nodeRef))
                        await nodeRef.FocusAsync().ConfigureAwait(false);
                    break;

                case "link":
                    if (LinkRefs.TryGetValue(elementId, out var linkRef))
                        await linkRef.FocusAsync().ConfigureAwait(false);
                    break;

                case "legend":
                    if (LegendRefs.TryGetValue(elementId, out var legendRef))
                        await legendRef.FocusAsync().ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Direction of an arrow move, passed to link navigation and to legend navigation.
        /// </summary>
        private enum Direction
        {
            Left,
            Right,
            Up,
            Down
        }

        /// <summary>
        /// Defines the types of targets that can be encountered in the Sankey chart.
        /// </summary>
        internal enum TargetType
        {
            /// <summary>
            /// Represents a node in the Sankey chart.
            /// </summary>
            Node,

            /// <summary>
            /// Represents a link between nodes in the Sankey chart.
            /// </summary>
            Link,

            /// <summary>
            /// Represents a legend item in the Sankey chart.
            /// </summary>
            Legend,

            /// <summary>
            /// Represents no valid target (empty space) in the Sankey chart.
            /// </summary>
            None
        }
    }
}
