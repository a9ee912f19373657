/*
 * Hosts a three-dimensional column and bar chart and coordinates its Blazor render lifecycle with
 * a browser script. After parameters are first set, OnInitialized prepares the theme and 3D helper
 * objects. The render tree then cascades this instance to child renderer and container components.
 * Child subcomponents count themselves in and out through the tracker interface, and the
 * containers are prerendered when the last one finishes. OnAfterRenderAsync measures text and
 * element sizes, loads data, builds modules and lays the chart out once. OnAfterScriptRendered
 * hands axes, series points and a callback reference to the script, which later calls back through
 * the JSInvokable methods. Parameter setters either redraw one part at once or raise layout flags
 * that OnParametersSet acts on.
 */
using System;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Globalization;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Chart3D.Internal;
using Syncfusion.Blazor.DataVizCommon;
using Syncfusion.PdfExport;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Internal;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Syncfusion.Blazor.Chart3D
{
    /// <summary>
    /// The Chart3D component is used to visualize and analyze the large amount of data.
    /// It also represents the data graphically, to easily understand the market trends and values.
    /// </summary>
    public partial class SfChart3D : SfDataBoundComponent, IChart3DSubcomponentTracker
    {
        /// <summary>
        /// Triggered after the axis range is calculated. This event enables you to customize the axis range. 
        /// </summary>
        [Parameter] public Action<Chart3DAxisRangeRenderedEventArgs> AxisRangeRendered { get; set; }
        
        /// <summary>
        /// Triggered before the legend is rendered. This event allows you to customize the legend item.
        /// </summary>
        [Parameter] public Action<Chart3DLegendRenderEventArgs> LegendItemRendering { get; set; }
        
        /// <summary>
        /// Triggered before the axis label is going to render. This event enables you to customize the axis lable.
        /// </summary>
        [Parameter] public Action<Chart3DAxisLabelRenderEventArgs> AxisLabelRendering { get; set; }
        
        /// <summary>
        /// Triggered before the series is rendered. This event allows you to customize the series.
        /// </summary>
        [Parameter] public Action<Chart3DSeriesRenderEventArgs> SeriesRendering { get; set; }
        
        /// <summary>
        /// Triggered before visual points in series are rendered. This event allows you to customize the points.
        /// </summary>
        [Parameter] public Action<Chart3DPointRenderEventArgs> PointRendering { get; set; }
        
        /// <summary>
        /// Triggered before the data label is going to render. This event enables you to customize the data label.
        /// </summary>
        [Parameter] public Action<Chart3DTextRenderEventArgs> DataLabelRendering { get; set; }
        
        /// <summary>
        /// Triggered after the size is changed and it is going to resized. This event enables you to customize the size.
        /// </summary>
        [Parameter] public Action<Chart3DResizedEventArgs> SizeChanged { get; set; }
        
        /// <summary>
        /// Triggered before the tooltip is going to render. This event enables you to customize the shape and template of tooltip.    
        /// </summary>
        [Parameter] public Action<Chart3DTooltipRenderEventArgs> TooltipRendering { get; set; }
        
        /// <summary>
        /// Triggered when a point is being selected. This event enables you to customize the selected point and indices.
        /// </summary>
        [Parameter] public Action<Chart3DSelectionChangedEventArgs> SelectionChanged { get; set; }

        /// <summary>
        /// Triggered when a legend is clicked. This event enables you to customize the legend click action.
        /// </summary>
        [Parameter] public Action<Chart3DLegendClickEventArgs> LegendClick { get; set; }

        /// <summary>
        /// Triggered when the Chart3D is clicked. This event enables you to get the cursor coordinates when the chart is clicked.
        /// </summary>
        [Parameter] public Action<Chart3DMouseEventArgs> MouseClick { get; set; }

        /// <summary>
        /// Triggered when a mouse pointer is pressed. This event enables you to get the position of cursor when the mouse pointer is pressed on the chart.
        /// </summary>	
        [Parameter] public Action<Chart3DMouseEventArgs> MouseDown { get; set; }

        /// <summary>
        /// Triggered when a mouse pointer is released. This event lets you get the position of cursor when the mouse pointer is released on the chart.
        /// </summary>	
        [Parameter] public Action<Chart3DMouseEventArgs> MouseUp { get; set; }

        /// <summary>
        /// Triggered when a mouse pointer is moved. This event enables you to get the position of cursor whenever mouse pointer is moved on the chart.
        /// </summary>	
        [Parameter] public Action<Chart3DMouseEventArgs> MouseMove { get; set; }
        
        /// <summary>
        /// This event is triggered when a chart is printed.
        /// </summary>
        [Parameter] public Action PrintCompleted { get; set; }
        
        /// <summary>
        /// Triggered when a point is clicked.
        /// </summary>
        [Parameter] public Action<Chart3DPointClickEventArgs> PointClick { get; set; }

        /// <summary>
        /// This event is triggered after the successful exporting of a chart.
        /// </summary>	
        [Parameter] public Action<Chart3DExportedEventArgs> ExportCompleted { get; set; }
        
        /// <summary>
        /// Triggered when a chart is rendered.
        /// </summary>
        [Parameter] public Action<Chart3DCreatedEventArgs> Created { get; set; }

        /// <summary>
        /// Backing store for Height; compared against new values so that an assignment of the same
        /// string triggers no layout work.
        /// </summary>
        private string height { get; set; }
        /// <summary>
        /// Sets the height for the Chart3D component. For example,you can set either pixel or percentage value like '100px' or '100%'.
        /// </summary>
        [Parameter]
        public string Height
        {
            get
            {
                return height;
            }
            set
            {
                if (this.height != value)
                {
                    this.height = value;
                    // A change raises a resize only after the first render; OnParametersSet reads
                    // this flag, clears it and calls OnChart3DDimensionChanged once for the
                    // parameter pass. Before that, the value is just stored and the initial
                    // measuring in OnAfterRenderAsync picks it up.
                    this.updateLayout = base.IsRendered ? true : false;
                }
            }
        }

        private string width { get; set; }
        /// <summary>
        /// Sets the width for the Chart3D component. For example,you can set either pixel or percentage value like '100px' or '100%'.
        /// </summary>
        [Parameter]
        public string Width
        {
            get
            {
                return width;
            }

            set
            {
                if (this.width != value)
                {
                    this.width = value;
                    // Same rule as Height: only a change after the first render schedules a
                    // dimension pass in OnParametersSet.
                    this.updateLayout = base.IsRendered ? true : false;
                }
            }
        }

        private string title { get; set; }
        /// <summary>
        /// Title of the Chart3D which is placed on the chart.
        /// </summary>
        [Parameter]
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    // A new title redraws only the title renderer: it recomputes the title text
                    // collection against the current InitialRect and re-runs its render queue,
                    // without a full chart layout.
                    if (base.IsRendered && Chart3DTitleRenderer != null)
                    {
                        Chart3DTitleRenderer.RendererShouldRender = true;
                        Chart3DTitleRenderer.SetTitleCollection(InitialRect);
                        Chart3DTitleRenderer.ProcessRenderQueue();
                    }
                }
            }
        }
        
        /// <summary>
        ///  Subtitle of the Chart3D which is placed on the chart.
        /// </summary>
        [Parameter] public string SubTitle { get; set; }

        /// <summary>
        /// The ID of the component.
        /// </summary>
        [Parameter] public string ID { get; set; }

        private string[] palettes { get; set; }
        /// <summary>
        /// Specifies the colors palette for the Chart3D series. You can apply custom palettes to the Chart3D.
        /// </summary>
        [Parameter]
        public string[] Palettes
        {
            get
            {
                return palettes;
            }

            set
            {
                if (!this.palettes.SequenceEqual(value))
                {
                    if (value == null)
                    {
                        return;
                    }

                    // Keeps a copy of the array, so later edits to the caller's array do not reach
                    // the palette unless it is assigned again.
                    this.palettes = value.Clone() as string[];
                }
            }
        }

        private Theme theme { get; set; }
        /// <summary>
        /// Sets the theme for the Chart3D component. The Chart3D provides the themes such as `Material` and `HighContrast`.
        /// </summary>
        [Parameter]
        public Theme Theme
        {
            get
            {
                return theme;
            }

            set
            {
                if (this.theme != value)
                {
                    this.theme = value;
                    // Before the first render the theme is only stored, because OnInitialized
                    // builds Chart3DThemeStyle from it; afterwards the style is rebuilt from the
                    // theme name and each part is told to restyle.
                    if (base.IsRendered)
                    {
                        Chart3DThemeStyle = Chart3DHelper.GetChart3DThemeStyle(this.theme.ToString());
                        OnChart3DThemeChanged();
                    }
                }
            }
        }

        private HighlightMode highlightMode { get; set; }
        /// <summary>
        /// Specifies the highlight customization feature for a series or a point in a series.
        /// </summary>
        [Parameter]
        public HighlightMode HighlightMode
        {
            get
            {
                return highlightMode;
            }

            set
            {
                if (this.highlightMode != value)
                {
                    this.highlightMode = value;
                    // The flag passed here is true only when a selection module already exists and
                    // the script is loaded, which makes the helper also ask the script to
                    // re-select the current data indexes.
                    this.CallJSInteropForChart3DSelectionHighlightOption(Chart3DSelectionModule != null && IsScriptLoaded);
                    // The highlight module is created lazily the first time a mode is set once the
                    // script is loaded; it needs the highlight style component and pattern list
                    // before InvokeHighlight, and selection series styles are re-applied after it.
                    if (Chart3DHighlightModule == null && IsScriptLoaded)
                    {
                        Chart3DHighlightModule = new Chart3DHighlight(this);
                        Chart3DHighlightModule.StyleRender = HighlightStyle;
                        Chart3DHighlightModule.ReqPatterns = HighLightPatternCollection;
                        Chart3DHighlightModule.InvokeHighlight();
                        Chart3DSelectionModule?.CallSeriesStyles();
                    }
                    // Runs for every change, including the one that just created the module, so
                    // the module always sees the new mode.
                    Chart3DHighlightModule?.PropertyChanged();
                }
            }
        }
        
        private string highlightColor { get; set; }
        /// <summary>
        /// Sets the color to highlight the series or data index.
        /// </summary>
        [Parameter]
        public string HighlightColor
        {
            get
            {
                return highlightColor;
            }

            set
            {
                if (this.highlightColor != value)
                {
                    this.highlightColor = value;
                    // Sends the updated interaction options to the script; the helper only does
                    // this when a selection or highlight module exists.
                    this.CallJSInteropForChart3DSelectionHighlightOption();
                    if (Chart3DHighlightModule != null)
                    {
                        // Existing highlight styling is refreshed with the new color, passing
                        // ShouldSetPathOption false.
                        Chart3DHighlightModule.CallSeriesStyles(ShouldSetPathOption: false);
                    }
                }
            }
        }

        private SelectionMode selectionMode { get; set; }
        /// <summary>
        /// Specifies the selection customization feature for a series or a point in a series.
        /// </summary>
        [Parameter]
        public SelectionMode SelectionMode
        {
            get
            {
                return selectionMode;
            }

            set
            {
                if (this.selectionMode != value)
                {
                    this.selectionMode = value;
                    // The flag is true only when no selection module exists yet and the script is
                    // loaded; the options call happens before the module is created, so
                    // select3DDataIndex is requested for the first selection setup.
                    this.CallJSInteropForChart3DSelectionHighlightOption(Chart3DSelectionModule == null && IsScriptLoaded);
                    // Lazily builds the selection module with its style component and pattern
                    // list, then invokes selection once so existing selected indexes are drawn.
                    if (Chart3DSelectionModule == null && IsScriptLoaded)
                    {
                        Chart3DSelectionModule = new Chart3DSelection(this);
                        Chart3DSelectionModule.StyleRender = SelectionStyle;
                        Chart3DSelectionModule.ReqPatterns = SelectionPatternCollection;
                        Chart3DSelectionModule.InvokeSelection();
                    }
                    // Runs for every mode change, whether the module was just created or already
                    // existed.
                    Chart3DSelectionModule?.SelectionModeChanged();
                }
            }
        }

        private bool allowMultiSelection { get; set; }
        /// <summary>
        /// Allows to select the multiple points in a series.
        /// </summary>
        [Parameter]
        public bool AllowMultiSelection
        {
            get
            {
                return allowMultiSelection;
            }
            set
            {
                if (allowMultiSelection != value)
                {
                    this.allowMultiSelection = value;
                    // Re-sends options and asks for re-selection only when the selection module
                    // exists and the script is loaded, then lets the module react to the new
                    // multi-select setting.
                    this.CallJSInteropForChart3DSelectionHighlightOption(Chart3DSelectionModule != null && IsScriptLoaded);
                    if (Chart3DSelectionModule != null)
                    {
                        Chart3DSelectionModule.OnPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Allows the segregate number of digits in group separatorly, if it cross data type range. By default, it is set to false. <br></br>
        /// If it is set to true, then the group separator can cross data type range.
        /// </summary>
        [Parameter] public bool UseGroupingSeparator { get; set; }

        private double depth { get; set; }
        /// <summary>
        /// Depth of the 3D object.
        /// </summary>
        [Parameter]
        public double Depth
        {
            get
            {
                return depth;
            }
            set
            {
                if (depth != value)
                {
                    depth = value;
                    // After the first render, axes are reassigned at once and refreshLayout is
                    // raised; OnParametersSet then calls OnChart3DLayoutChange(false), which
                    // redraws the renderers and re-sends interaction data. Inside this branch
                    // refreshLayout is always set to true.
                    if (base.IsRendered)
                    {
                        InitiChart3DAxis();
                        refreshLayout = base.IsRendered;
                    }
                }
            }
        }

        private bool enableRotation { get; set; }
        /// <summary>
        /// Enables or disables the rotation of 3D object.
        /// </summary>
        [Parameter]
        public bool EnableRotation
        {
            get
            {
                return enableRotation;
            }
            set
            {
                if (enableRotation != value)
                {
                    // Only stored; the flag reaches the script through Get3DInstance at
                    // initialization and through GetChart3DInteractionBase whenever interaction
                    // data is next sent.
                    this.enableRotation = value;
                }
            }
        }

        private double rotationAngle { get; set; }
        /// <summary>
        /// It provides horizontal rotation for the 3D object.
        /// </summary>
        [Parameter]
        public double RotationAngle
        {
            get
            {
                return rotationAngle;
            }
            set
            {
                if (rotationAngle != value)
                {
                    rotationAngle = value;
                    if (base.IsRendered)
                    {
                        // Rotation follows the same path as Depth: axes are reassigned now and the
                        // redraw waits for OnParametersSet.
                        InitiChart3DAxis();
                        refreshLayout = base.IsRendered;
                    }
                    
                }
            }
        }

        private double tiltAngle { get; set; }
        /// <summary>
        /// It provides vertical rotation for the 3D object.
        /// </summary>
        [Parameter]
        public double TiltAngle
        {
            get
            {
                return tiltAngle;
            }
            set
            {
                if (tiltAngle != value)
                {
                    tiltAngle = value;
                    if (base.IsRendered)
                    {
                        // Tilt changes follow the same deferred refresh path as rotation and
                        // depth.
                        InitiChart3DAxis();
                        refreshLayout = base.IsRendered;
                    }
                }
            }
        }

        private double wallSize { get; set; }
        /// <summary>
        /// Size of the wall.
        /// </summary>
        [Parameter]
        public double WallSize
        {
            get
            {
                return wallSize;
            }
            set
            {
                if (wallSize != value)
                {
                    wallSize = value;
                    if (base.IsRendered)
                    {
                        // A wall size change reassigns axes and defers the 3D redraw to
                        // OnParametersSet.
                        InitiChart3DAxis();
                        refreshLayout = base.IsRendered;
                    }
                }
            }
        }
        
        /// <summary>
        /// The description for the component, which will be read by the screen reader. 
        /// </summary>
        [Parameter] public string AccessibilityDescription { get; set; }
        
        /// <summary>
        /// Mentions the order in which objects are selected by pressing the tab.
        /// </summary>
        [Parameter] public double TabIndex { get; set; }

        /// <summary>
        /// Specifies the background image value.
        /// </summary>
        [Parameter] public string BackgroundImage { get; set; }
        
        /// <summary>
        /// Specifies the CSS class name that allows you to customize the appearance and layout of the Chart3D.
        /// </summary>
        [Parameter] public string CssClass { get; set; }

        private string backgroundColor { get; set; }
        /// <summary>
        /// Background color of the chart3D which accepts value in hex and rgba as a valid CSS color string.
        /// </summary>
        [Parameter]
        public string BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    // Only the border renderer is redrawn for a new background color, since no
                    // layout value depends on it.
                    if (base.IsRendered && Chart3DBorderRenderer != null)
                    {
                        Chart3DBorderRenderer.RendererShouldRender = true;
                        Chart3DBorderRenderer.ProcessRenderQueue();
                    }
                }
            }
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // A dimension change takes priority; when both flags were raised in the same pass,
            // refreshLayout stays set and is handled on a later pass, while
            // OnChart3DDimensionChanged already redraws the renderers through
            // OnChart3DLayoutChange.
            if (updateLayout)
            {
                updateLayout = false;
                OnChart3DDimensionChanged();
            }
            else if (refreshLayout)
            {
                refreshLayout = false;
                // Passing false makes OnChart3DLayoutChange also re-send the interaction data to
                // the script after redrawing.
                OnChart3DLayoutChange(false);
            }
        }

        private IEnumerable<object> dataSource { get; set; }
        /// <summary>
        /// With the Chart3D, you can visualize data from various data sources. <br></br>
        /// DataSource takes the IEnumerable record. When using the remote data, the Adapter property of the DataManager class can be extended to use adaptors like ODataV4Adaptor.
        /// </summary>
        [Parameter]
        public IEnumerable<object> DataSource
        {
            get
            {
                return dataSource;
            }

            set
            {
                // The comparison is by reference, so assigning the same collection instance again
                // does not re-subscribe its events.
                if (dataSource != value)
                {
                    this.dataSource = value;
                    // Observable collections report adds, removes and resets through
                    // OnChart3DDataCollectionChanged, which forwards them to every series.
                    if (this.dataSource != null && this.dataSource is INotifyCollectionChanged)
                    {
                        ((INotifyCollectionChanged)this.dataSource).CollectionChanged += this.OnChart3DDataCollectionChanged;

                        // Only the first item is tested, so every item must implement
                        // INotifyPropertyChanged for the cast in the loop to succeed; item edits
                        // then reach each series through OnChart3DPropertyChanged.
                        if (this.dataSource.Any() && this.dataSource.First() is INotifyPropertyChanged)
                        {
                            foreach (object data in this.dataSource)
                            {
                                ((INotifyPropertyChanged)data).PropertyChanged += this.OnChart3DPropertyChanged;
                            }
                        }
                    }
                 }
            }
        }

        /// <summary>
        /// Keeps the child content fragment out of JSON serialization of the component.
        /// </summary>
        [JsonIgnore]
        /// <summary>
        /// Used to render the child options.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        private bool enableSideBySidePlacement { get; set; }
        /// <summary>
        /// Specifies whether the multiple columns or bar series are to be placed one after the other or over the plain.
        /// </summary>
        [Parameter]
        public bool EnableSideBySidePlacement
        {
            get
            {
                return enableSideBySidePlacement;
            }
            set
            {
                if (enableSideBySidePlacement != value)
                {
                    this.enableSideBySidePlacement = value;
                    // Side-by-side placement changes column widths, so it goes through the full
                    // dimension pass rather than the lighter refresh.
                    this.updateLayout = base.IsRendered ? true : false;
                }
            }
        }

        private double perspectiveAngle { get; set; }
        /// <summary>
        /// It sets perspective to the objects.
        /// </summary>
        [Parameter]
        public double PerspectiveAngle
        {
            get
            {
                return perspectiveAngle;
            }
            set
            {
                if (perspectiveAngle != value)
                {
                    perspectiveAngle = value;
                    if (base.IsRendered)
                    {
                        // Perspective changes reassign axes and defer the redraw to
                        // OnParametersSet, like the other 3D view settings.
                        InitiChart3DAxis();
                        refreshLayout = base.IsRendered;
                    }
                }
            }
        }

        private string wallColor { get; set; }
        /// <summary>
        /// Sets the color for wall.
        /// </summary>
        [Parameter]
        public string WallColor
        {
            get
            {
                return wallColor;
            }
            set
            {
                if (wallColor != value)
                {
                    wallColor = value;
                    if (base.IsRendered)
                    {
                        // A new wall color is applied through the same deferred 3D refresh as the
                        // view angles.
                        InitiChart3DAxis();
                        refreshLayout = base.IsRendered;
                    }
                }
            }
        }

        private bool isTransposed { get; set; }
        /// <summary>
        /// Toggle the axis orientation. By default, it is set to false.
        /// </summary>
        [Parameter]
        public bool IsTransposed
        {
            get
            {
                return isTransposed;
            }
            set
            {
                if (isTransposed != value)
                {
                    isTransposed = value;
                    if (base.IsRendered)
                    {
                        // Transposing flips the axes; InitiChart3DAxis recomputes
                        // RequireInvertedAxis from the first series type before axes are
                        // reassigned.
                        InitiChart3DAxis();
                        refreshLayout = base.IsRendered;
                    }
                }
            }
        }

        private SelectionPattern selectionPattern { get; set; }
        /// <summary>
        /// Specifies the pattern type for selection customization feature.
        /// </summary>
        [Parameter]
        public SelectionPattern SelectionPattern
        {
            get
            {
                return selectionPattern;
            }

            set
            {
                if (this.selectionPattern != value)
                {
                    this.selectionPattern = value;
                    // Re-sends options to the script, then restyles selected series and re-appends
                    // the pattern definitions so the new pattern is used.
                    this.CallJSInteropForChart3DSelectionHighlightOption();
                    if (Chart3DSelectionModule != null)
                    {
                        Chart3DSelectionModule.CallSeriesStyles();
                        Chart3DSelectionModule.ApppendSelectionPattern();
                    }
                }
            }
        }

        private SelectionPattern highlightPattern { get; set; }
        /// <summary>
        /// Specifies the pattern type for highlight customization feature.
        /// </summary>
        [Parameter]
        public SelectionPattern HighlightPattern
        {
            get
            {
                return highlightPattern;
            }

            set
            {
                if (this.highlightPattern != value)
                {
                    this.highlightPattern = value;
                    // Mirrors the selection pattern setter for the highlight module, passing
                    // ShouldSetPathOption false when restyling.
                    this.CallJSInteropForChart3DSelectionHighlightOption();
                    if (Chart3DHighlightModule != null)
                    {
                        Chart3DHighlightModule.CallSeriesStyles(ShouldSetPathOption: false);
                        Chart3DHighlightModule.ApppendSelectionPattern();
                    }
                }
            }
        }

        /// <summary>
        /// Sets and gets the query data for remote data.
        /// </summary>
        private Query query { get; set; }

        [Parameter]
        public Query Query
        {
            get
            {
                return query;
            }

            set
            {
                // Any value is accepted while no query is stored; otherwise Equals decides, and
                // after the first render a change refetches data and reloads each series through
                // OnChart3DQueryChanged.
                if (this.query == null || !this.query.Equals(value))
                {
                    this.query = value;
                    if (base.IsRendered)
                    {
                        OnChart3DQueryChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Size available to the chart in pixels; any changed value marks isSizeSet, which stops
        /// OnAfterRenderAsync from re-running its initial measuring block and lets
        /// OnChart3DLayoutChange redraw.
        /// </summary>
        internal Size AvailableSize
        {
            get
            {
                return this.availableSize;
            }
            set
            {
                if (this.availableSize != value)
                {
                    this.availableSize = value;
                    this.isSizeSet = true;
                }
            }
        }

        private Size availableSize { get; set; }

        /// <summary>
        /// Plot area left after margins and border, computed by SetChart3DInitialRect; setting a
        /// different value also marks isSizeSet.
        /// </summary>
        internal Rect InitialRect
        {
            get
            {
                return this.initialRect;
            }
            set
            {
                if (this.initialRect != value)
                {
                    this.initialRect = value;
                    this.isSizeSet = true;
                }
            }
        }

        private Rect initialRect { get; set; }

        /// <summary>
        /// Raised by Height, Width and side-by-side placement after the first render; consumed and
        /// cleared in OnParametersSet.
        /// </summary>
        private bool updateLayout { get; set; }

        /// <summary>
        /// Raised by the 3D view setters after the first render; consumed in OnParametersSet when
        /// no dimension change is pending.
        /// </summary>
        private bool refreshLayout { get; set; }

        /// <summary>
        /// True once a size or initial rectangle has been stored; gates the initial measuring
        /// block, layout and interaction updates.
        /// </summary>
        private bool isSizeSet { get; set; }

        /// <summary>
        /// Passed to GetChart3DOtherLanguageCharSize as its gate; while it is false that method
        /// queues no characters for measuring.
        /// </summary>
        private bool updateDataSource { get; set; }

        /// <summary>
        /// While true, the mouse callbacks return without doing anything, so pointer input is
        /// ignored during a layout change.
        /// </summary>
        private bool isLayoutChange { get; set; }

        /// <summary>
        /// Passed to the license context provider component in the render tree.
        /// </summary>
        private LicenseContext chart3DLicenseContext;

        /// <summary>
        /// Identifies this chart instance in every script call, such as initialize3D, destroy3D and
        /// the tooltip and selection updates.
        /// </summary>
        internal string dataId;

        /// <summary>
        /// Number of child subcomponents that have pushed but not yet popped; PerformChart3DLayout
        /// only lays out while it is zero.
        /// </summary>
        private int pendingParametersSetCount = 0;

        void IChart3DSubcomponentTracker.PushSubcomponent()
        {
            // Each subcomponent pushes before its parameters are processed.
            pendingParametersSetCount++;
        }

        void IChart3DSubcomponentTracker.PopSubcomponent()
        {
            pendingParametersSetCount--;
            // When the last pending subcomponent pops, the containers are prerendered once, so
            // they see all children registered.
            if (pendingParametersSetCount == 0)
            {
                RenderChart3DFrame();
            }
        }

        /// <summary>
        /// Set on every pointer callback by IsTouchEnabled and read by the same callback to choose
        /// touch or mouse behaviour.
        /// </summary>
        internal bool IsTouch { get; set; }

        /// <summary>
        /// Gates legend clicks for mouse input in OnChart3DMouseDown; a touch press on the legend
        /// clears it, so the mouse press that follows the touch does not click a second time.
        /// </summary>
        private bool isLegendClick { get; set; } = true;

        /// <summary>
        /// Snapshot of the selection module's selected indexes, taken in PerformChart3DSelection so
        /// they can be restored after selection is re-invoked.
        /// </summary>
        private List<Chart3DSelectedDataIndex> selectedDataIndexes;

        /// <summary>
        /// Created in InitChart3DPrivateVariable; while it is null, PrintAsync prints nothing and
        /// ExportAsync gets a null export type.
        /// </summary>
        private SvgPrintExport chart3DPrintExportModule;

        /// <summary>
        /// Timestamp shared by ProcessOnChart3DLayoutChange, PerformChart3DDelayAnimation and
        /// DelayChart3DLayoutChange to drop requests that arrive within their windows.
        /// </summary>
        private DateTime previousRequestTime;

        internal bool isRefreshed;

        internal Dictionary<string, string> Colors;

        /// <summary>
        /// Compared against a 100 ms window in Chart3DRotate and OnChart3DMouseDown; while it holds
        /// DateTime.MinValue both checks pass.
        /// </summary>
        private DateTime previousMouseMoveReqTime;

        /// <summary>
        /// Called by the script with the new element size as JSON; blank text or a payload that
        /// deserializes to null is ignored. The resize task is started without being awaited, so
        /// the callback returns to the script at once.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void OnChart3DResize(string size)
        {
            if (string.IsNullOrWhiteSpace(size))
            {
                return;
            }
            
            Size availabelSize = JsonSerializer.Deserialize<Size>(size);
            if (availabelSize == null)
            {
                return;
            }
            
            ResizeChart3D(availabelSize);
        }

        private async Task ResizeChart3D(Size availabelSize)
        {
            // The old size is copied before recalculation so the SizeChanged handler receives both
            // the previous and the new size.
            Size oldSize = new Size(AvailableSize.Width, AvailableSize.Height);
            
            // while dynamically changing the height and width, update the available width and height
            ElementOffset.Width = availabelSize.Width;
            ElementOffset.Height = availabelSize.Height;
            // CalculateChart3DAvailableSize resolves Height and Width against the element offset
            // just updated, so percentage sizes follow the new container size.
            CalculateChart3DAvailableSize();
            Chart3DResizedEventArgs args = new Chart3DResizedEventArgs("SizeChanged", false, AvailableSize, oldSize);
            
            if (SizeChanged != null)
            {
                this.SizeChanged(args);
            }
            
            // Cancelling skips the layout and SVG resize steps; AvailableSize already holds the
            // recalculated size at this point.
            if (!args.Cancel)
            {
                // A handler may replace CurrentSize; whatever it holds becomes the size used for
                // the initial rectangle, the SVG and the layout.
                AvailableSize = args.CurrentSize;
                SetChart3DInitialRect();
                SetChart3DSvgDimension("sfBlazor.Chart3D.set3DSvgDimensions");
                OnChart3DLayoutChange();
                // Data label templates and the selection are refreshed only after a 500 ms pause
                // following the layout.
                await Task.Delay(500).ConfigureAwait(true);
                Chart3DDataLabelTemplateContainer?.InvalidateRender();
                // Selected elements are removed and selection is invoked again so the highlighted
                // shapes match the resized geometry.
                if (isSizeSet && Chart3DSelectionModule != null && SelectedDataIndexes.Count > 0)
                {
                    Chart3DSelectionModule.RemoveSelectedElements();
                    Chart3DSelectionModule.InvokeSelection();
                }
                if (isSizeSet && IsScriptLoaded)
                {
                    // Re-sends axes, series points and clip rectangles to the script so its hit
                    // testing uses the new layout.
                    SetChart3DUserIntaeractionBase();
                }
            }
        }
        
        /// <summary>
        /// Called by the script while the user drags to rotate; a visible tooltip template is faded
        /// out first, and the view is rotated only when the 100 ms window on
        /// previousMouseMoveReqTime allows it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void Chart3DRotate(double tilt, double rotation)
        {
            int timer = 100; // Time in milliseconds
            if (Chart3DTooltipTemplate != null)
            {
                ChartTooltipComponent?.TemplateFadeOut();
            }
            if (previousMouseMoveReqTime == DateTime.MinValue || (DateTime.Now - previousMouseMoveReqTime).TotalMilliseconds >= timer)
            {
                Chart3DViewRenderer?.OnRotate3D(tilt, rotation);
            }
        }
        
        /// <summary>
        /// Called by the script to release the callback reference created in OnAfterScriptRendered.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void Chart3DDisposeDotNetReference()
        {
            ChartDotNetReference?.Dispose();
        }
        
        /// <summary>
        /// Method to get Stacking total value when hover the point from the data.
        /// </summary>
        private static double GetStackedTotalValue(Chart3DSeriesRenderer seriesRenderer, int pointIndex)
        {
            // Returns 0 for a null renderer, an index at or past the point count, or when no
            // stacked values exist; otherwise it returns the StackedPointValues entry keyed by the
            // point's XValue.
            if (seriesRenderer == null) return 0;
            
            var pointsCount = seriesRenderer.Points?.Count ?? 0;
            var point = pointsCount > 0 && pointIndex < pointsCount && seriesRenderer.Points != null ? seriesRenderer.Points[pointIndex] : null;
            
            return point != null && seriesRenderer.StackedPointValues.Count > 0 ? 
                seriesRenderer.StackedPointValues[point.XValue] : 0;
        }

        /// <summary>
        /// Called by the script with the template location in SVG coordinates; only the first
        /// tooltip entry is used, and nothing is rendered unless tooltips are enabled and a
        /// template exists.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void Chart3DSetTooltipTemplateElementSizeAsync(double templateLocationX, double templateLocationY, List<IChart3DTooltipInfo> tooltipTemp)
        {
            // Shifts the location into the secondary element's coordinates; if the SVG starts 12
            // px right of the host, an x of 100 becomes 112.
            templateLocationX += SecondaryElementOffset.Left;
            templateLocationY += SecondaryElementOffset.Top;  
            
            if (tooltipTemp != null)
            {
                double stackedTotalValue = 0;
                if (Chart3DTooltipSettings.Enable && Chart3DTooltipTemplate != null)
                {
                    // SeriesIndex from the script is used as a position in the visible series
                    // list.
                    var seriesRenderer = Chart3DVisibleSeriesRenderers.Count > 0 ? Chart3DVisibleSeriesRenderers[(int)tooltipTemp[0].SeriesIndex] : null;
                    if (seriesRenderer != null && seriesRenderer.Series != null)
                    {
                        // Any series type whose name contains "Stacking", such as the stacking
                        // column and bar types, gets the stack total for the hovered point.
                        if (seriesRenderer.Series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture))
                        {
                            stackedTotalValue = GetStackedTotalValue(seriesRenderer, (int)tooltipTemp[0].PointIndex);
                        }
                    }
                    
                    var tooltipArg = new Chart3DTooltipInfo
                    {
                        PointX = tooltipTemp[0].PointX, 
                        PointY = tooltipTemp[0].PointY, 
                        PointIndex = tooltipTemp[0].PointIndex, 
                        PointText = tooltipTemp[0].PointText, 
                        SeriesIndex = tooltipTemp[0].SeriesIndex, 
                        SeriesName = tooltipTemp[0].SeriesName, 
                        X = tooltipTemp[0].X, 
                        Y = tooltipTemp[0].Y,
                        StackedTotalValue = stackedTotalValue
                    };

                    ChartTooltipComponent?.ChangeChart3DContent(Chart3DTooltipTemplate, new Chart3DEventLocation(templateLocationX, templateLocationY, 0), tooltipArg, true, this, null, null, false, false);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void Chart3DRemoveTemplateTooltip()
        {
            ChartTooltipComponent?.TemplateFadeOut();
        }

        /// <summary>
        /// Called by the script before a tooltip shows, so the TooltipRendering handler can change
        /// it. This method returns void, so the script does not wait for it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public async void Chart3DTooltipEventTriggered(IChart3DTooltipRenderEventArgs args)
        {
            if (args != null && Chart3DVisibleSeriesRenderers.Count > 0)
            {
                // Calculate stacked total value
                double stackedTotalValue = 0;
                var seriesRenderer = Chart3DVisibleSeriesRenderers[(int)args.Data.SeriesIndex];
                var series = seriesRenderer?.Series;
                
                // The stack total is looked up through the series' own renderer, which must exist
                // once the series is set.
                if (series != null && series.Renderer.Series != null)
                {
                    if (series.Renderer.Series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture))
                    {
                        stackedTotalValue = GetStackedTotalValue(series.Renderer, (int)args.Data.PointIndex);
                    }
                }
                
                string eventName = "TooltipRendering";
                bool cancel = false;
                
                var chart3DDataPointInfo = new Chart3DDataPointInfo()
                {
                    PointX = args.Data.PointX,
                    PointY = args.Data.PointY,
                    SeriesIndex = args.Data.SeriesIndex,
                    SeriesName = args.Data.SeriesName,
                    PointIndex = args.Data.PointIndex,
                    PointText = args.Data.PointText,
                    StackedTotalValue = stackedTotalValue
                };
                
                string headerText = args.HeaderText;
                // The point is taken from the series renderer by PointIndex and passed to the
                // handler with the series.
                var point = series?.Renderer.Points?[(int)args.Data.PointIndex];
                
                var eventArgs = new Chart3DTooltipRenderEventArgs(eventName, cancel, chart3DDataPointInfo, headerText, point, series, args.Text, Chart3DTooltipSettings.TextStyle);

                if (TooltipRendering != null)
                {
                    TooltipRendering(eventArgs);
                    // Only a handler that leaves Cancel false sends its header and text back to
                    // the script; with no handler, or when cancelled, nothing is sent.
                    if (!eventArgs.Cancel)
                    {
                        try
                        {
                            if (!IsDisposed)
                            {
                                await InvokeMethod("sfBlazor.Chart3D.set3DTooltipArgsData", new object[] { dataId, eventArgs.HeaderText, eventArgs.Text }).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
                    }
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void Chart3DSelectionChange(List<PointXY> args)
        {
            // The script reports the selected points, and the selection module raises its
            // completion from them.
            Chart3DSelectionModule?.TriggerSelectionComplete(args);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void OnChart3DMouseMove(Chart3DInternalMouseEventArgs args)
        {
            // All pointer callbacks return early on null input, a blank target or while a layout
            // change is running.
            if (args == null || isLayoutChange || string.IsNullOrWhiteSpace(args.Target))
            {
                return;
            }
            IsTouchEnabled(args);
            Chart3DMouseEventArgs eventArgs = new Chart3DMouseEventArgs("MouseMove", args.MouseX, args.MouseY, args.ID);
            DataVizCommonHelper.InvokeEvent<Chart3DMouseEventArgs>(MouseMove, eventArgs);
            // With a mouse, trimmed title and axis label tooltips follow the hover; touch input
            // shows them on press instead.
            if (!IsTouch)
            {
                Title3DTooltip(args);
                Axis3DTooltip(args);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void OnChart3DMouseDown(Chart3DInternalMouseEventArgs args)
        {
            if (args == null || isLayoutChange || string.IsNullOrWhiteSpace(args.Target))
            {
                return;
            }
            IsTouchEnabled(args);
            Chart3DMouseEventArgs eventArgs = new Chart3DMouseEventArgs("MouseDown", args.MouseX, args.MouseY, args.ID);
            DataVizCommonHelper.InvokeEvent<Chart3DMouseEventArgs>(MouseDown, eventArgs);
            // Touch has no hover, so the press shows trimmed-text tooltips.
            if (IsTouch)
            {
                Title3DTooltip(args);
                Axis3DTooltip(args);
            }
            
            // legendClick code start
            if (IsTouch && args.Target.Contains("legend", StringComparison.OrdinalIgnoreCase))
            {
                isLegendClick = false;
                Chart3DLegendRenderer?.Click3D(args, false);
            }

            // Mouse presses click the legend unless a touch press has just cleared isLegendClick;
            // that skipped press sets it again below.
            if (!IsTouch && isLegendClick)
            {
                Chart3DLegendRenderer?.Click3D(args, false);
            }

            int timer = 100; // Time in milliseconds
            if (!IsTouch && !isLegendClick)
            {
                if (previousMouseMoveReqTime == DateTime.MinValue || (DateTime.Now - previousMouseMoveReqTime).TotalMilliseconds >= timer)
                {
                    isLegendClick = true;
                }
            }
            // legendClick code ends
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void OnChart3DMouseUp(Chart3DInternalMouseEventArgs args)
        {
            if (args == null || isLayoutChange || string.IsNullOrWhiteSpace(args.Target))
            {
                return;
            }
            IsTouchEnabled(args);
            Chart3DMouseEventArgs eventArgs = new Chart3DMouseEventArgs("MouseUp", args.MouseX, args.MouseY, args.ID);
            DataVizCommonHelper.InvokeEvent<Chart3DMouseEventArgs>(MouseUp, eventArgs);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void OnChart3DMouseClick(Chart3DInternalMouseEventArgs args)
        {
            if (args == null || isLayoutChange || string.IsNullOrWhiteSpace(args.Target))
            {
                return;
            }
            IsTouchEnabled(args);
            Chart3DMouseEventArgs eventArgs = new Chart3DMouseEventArgs("MouseClick", args.MouseX, args.MouseY, args.ID);
            DataVizCommonHelper.InvokeEvent<Chart3DMouseEventArgs>(MouseClick, eventArgs);
            if (PointClick != null)
            {
                // Point click events are only worked out when a handler is attached, which avoids
                // parsing the target ID otherwise.
                Trigger3DPointEvent("PointClick", PointClick, args);
            }
            if (!IsTouch)
            {
                Title3DTooltip(args);
                Axis3DTooltip(args);
            }
        }

        private void IsTouchEnabled(Chart3DInternalMouseEventArgs Args)
        {
            // Touch is detected from an event type containing "touch", or a pointer type equal to
            // "touch" or to the literal "2".
            IsTouch = Args.Type.Contains("touch", StringComparison.InvariantCulture) || Args.PointerType == "touch" || Args.PointerType == "2";
        }

        private void Trigger3DPointEvent(string eventName, Action<Chart3DPointClickEventArgs> action, Chart3DInternalMouseEventArgs evt, bool isRightClick = false)
        {
            if (evt == null || string.IsNullOrWhiteSpace(evt.Target) || action == null)
            {
                return;
            }
            
            Chart3DSeries series = null;
            Chart3DPoint point = null;
            // Only targets whose ID contains "point" in any case can produce a point click; other
            // targets fall through with no event.
            if (evt.Target.Contains("point", StringComparison.OrdinalIgnoreCase))
            {
                // The last two digit runs in the ID are taken as series and point indexes; for an
                // ID ending "_Series_1_Point_4" the matches end with 1 and 4, so seriesIndex is 1
                // and pointIndex is 4.
                Regex regex = new Regex(@"(\d+)");
                MatchCollection matches = regex.Matches(evt.Target);
                int pointIndex = int.Parse(matches[matches.Count - 1].Value);
                int seriesIndex = int.Parse(matches[matches.Count - 2].Value);
                // The series is found by its renderer Index, not by its position in the visible
                // list.
                series = Chart3DVisibleSeriesRenderers
                            .Where(item => item.Index == seriesIndex)
                            .FirstOrDefault()
                            ?.Series;
                point = series?.Renderer?.Points?[pointIndex];
            }

            if (series != null && point != null)
            {
                // The event carries both client coordinates and chart-relative mouse coordinates,
                // with Cancel initially false.
                Chart3DPointClickEventArgs eventArgs = new Chart3DPointClickEventArgs(
                    eventName,
                    false,
                    evt.ClientX,
                    evt.ClientY,
                    point,
                    point.Index,
                    series,
                    series.Renderer.Index,
                    evt.MouseX,
                    evt.MouseY,
                    isRightClick
                );
                action(eventArgs);
            }
        }
        
        /// <summary>
        /// Called by the script for key actions on a focused element; an empty target ID does
        /// nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public async Task OnChart3DKeyboardNavigations(string actionKey, string targetId)
        {
            if (!string.IsNullOrEmpty(targetId))
            {
                Chart3DInternalMouseEventArgs args = new Chart3DInternalMouseEventArgs
                {
                    Target = targetId
                };

                switch (actionKey)
                {
                    case "Enter":
                        Chart3DLegendRenderer?.ProcessNavigation3DLegendEnter(args.Target);
                        if (this.PointClick != null)
                        {
                            Trigger3DPointEvent("PointClick", this.PointClick, args);
                        }
                        if (Chart3DLegendRenderer != null)
                        {
                            // Only legend targets, whose IDs contain "_legend_", are kept as the
                            // focus target; OnAfterRenderAsync also uses it to restore focus after
                            // a re-render.
                            Chart3DLegendRenderer.KeyboardFocusTarget = targetId.Contains("_legend_", StringComparison.InvariantCulture) ? targetId : string.Empty;
                        }
                        if (Chart3DLegendRenderer != null && !string.IsNullOrEmpty(Chart3DLegendRenderer.KeyboardFocusTarget))
                        {
                            try
                            {
                                if (!IsDisposed)
                                {
                                    // Moves focus back to the legend item in the browser, since
                                    // the legend click may have redrawn it.
                                    await this.InvokeMethod<bool>("sfBlazor.Chart3D.focusTarget3D", false, new object[] { Chart3DLegendRenderer.KeyboardFocusTarget }).ConfigureAwait(true);
                                }
                            }
                            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
                        }
                        break;
                    case "CtrlP":
                        // The print task is started without awaiting it.
                        PrintAsync();
                        break;
                    case "Equal":
                    case "Minus":
                        if (Chart3DLegendRenderer != null)
                        {
                            // Equal and Minus clear the legend focus target so a later render does
                            // not pull focus back to the legend.
                            Chart3DLegendRenderer.KeyboardFocusTarget = string.Empty;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the full text of a trimmed title, subtitle, axis title or legend title as a
        /// tooltip; trimmed text is recognised by "..." in the rendered SVG text element with the
        /// same ID.
        /// </summary>
        private void Title3DTooltip(Chart3DInternalMouseEventArgs args)
        {
            if (args == null || string.IsNullOrWhiteSpace(args.Target))
            {
                return;
            }
            string targetId = args.Target;
            string tooltipContent;
            int axisRendererIndex = 0;
            SvgText element = SvgRenderer?.TextElementList?.Find((SvgText element) => element.Id == targetId);

            bool hasTooltipTriggerPoint = targetId == this.ID + "-chart-title" || 
                                        targetId == this.ID + "-chart-sub-title" || 
                                        targetId.Contains("-axis-title", StringComparison.InvariantCulture) || 
                                        targetId.Contains("_legend_title", StringComparison.InvariantCulture);
            
            if (targetId.Contains("-axis-title", StringComparison.InvariantCulture))
            {
                // For ID "chart" and target "chart-svg-1-axis-title", removing "chart-svg" and
                // "-axis-title" leaves "-1", splitting on "-" gives "" and "1", so the axis
                // renderer index is 1.
                axisRendererIndex = Convert.ToInt32(targetId.Replace(this.ID + "-svg", string.Empty, StringComparison.InvariantCulture)
                                                            .Replace("-axis-title", string.Empty, StringComparison.InvariantCulture)
                                                            .Split("-")[1], 10);
            }
            if (hasTooltipTriggerPoint)
            {
                if ((element?.Text ?? string.Empty).Contains("...", StringComparison.InvariantCulture))
                {
                    string tooltipTextValue;
                    if (targetId == this.ID + "-chart-title")
                    {
                        tooltipTextValue = this.Title;
                    }
                    else if (targetId.Contains("-axis-title", StringComparison.InvariantCulture))
                    {
                        // Axis renderers are looked up by position in the axis container, so the
                        // parsed index must be within its renderer list.
                        tooltipTextValue = (Chart3DAxisRendererContainer?.Renderers[axisRendererIndex] as Chart3DAxisRenderer)?.Axis?.Title ?? string.Empty;
                    }
                    else if (targetId.Contains("-chart-sub-title", StringComparison.InvariantCulture))
                    {
                        tooltipTextValue = this.SubTitle ?? string.Empty;
                    }
                    else if (targetId.Contains("_legend_title", StringComparison.InvariantCulture))
                    {
                        tooltipTextValue = Chart3DLegendRenderer?.Legend?.Title ?? string.Empty;
                    }
                    else
                    {
                        tooltipTextValue = string.Empty;
                    }
                    
                    tooltipContent = tooltipTextValue;
                    Chart3DBorder border = Chart3DBorderRenderer?.ChartBorder;
                    if (TrimTooltip != null)
                    {
                        // The tooltip is kept within the available size minus the border width,
                        // and title tooltips use a separate ID so they can be hidden separately
                        // from axis label tooltips.
                        TrimTooltip.ShowTooltip(tooltipContent, args.MouseX, args.MouseY,
                        AvailableSize.Width - border.Width,
                        AvailableSize.Height - border.Width, this.ID + "_EJ2_Title_Tooltip");
                    }
                    return;
                }
            }
            if (TrimTooltip != null)
            {
                // Any target that is not trimmed title text hides the title tooltip.
                TrimTooltip.ChangeContent(this.ID + "_EJ2_Title_Tooltip", false);
            }
        }

        private void Axis3DTooltip(Chart3DInternalMouseEventArgs args)
        {
            if (args == null || string.IsNullOrWhiteSpace(args.Target))
            {
                return;
            }
            string targetId = args.Target;

            SvgText element = SvgRenderer?.TextElementList?.Find((SvgText element) => element.Id == targetId);
            // Only axis label IDs, containing "axis-label", can show this tooltip, and only when
            // their rendered text was trimmed.
            if (targetId.Contains("axis-label", StringComparison.InvariantCulture))
            {
                if ((element?.Text ?? string.Empty).Contains("...", StringComparison.InvariantCulture))
                {
                    Chart3DBorder border = Chart3DBorderRenderer?.ChartBorder;
                    if (TrimTooltip != null)
                    {
                        // Unlike titles, the position is shifted by SecondaryElementOffset because
                        // the tooltip sits in the secondary element rather than the SVG.
                        TrimTooltip.ShowTooltip(FindAxisLabel(targetId), args.MouseX + SecondaryElementOffset.Left, args.MouseY + SecondaryElementOffset.Top, AvailableSize.Width - border.Width, AvailableSize.Height - border.Width, this.ID + "_EJ2_AxisLabel_Tooltip");
                    }
                    return;
                }
            }

            if (TrimTooltip != null)
            {
                TrimTooltip.ChangeContent(this.ID + "_EJ2_AxisLabel_Tooltip", false);
            }
        }

        /// <summary>
        /// For ID "chart" and target "chart-0-2-axis-label", the stripped text "0-2" gives axis 0
        /// and visible label 2, whose untrimmed OriginalText is returned.
        /// </summary>
        private string FindAxisLabel(string text)
        {
            string [] splitText = text.Replace(ID + "-", string.Empty, StringComparison.InvariantCulture).Replace("-axis-label", string.Empty, StringComparison.InvariantCulture).Split("-");
            Chart3DAxisRenderer axisRenderer = Chart3DAxisRendererContainer?.Renderers[Convert.ToInt32(splitText[0], 10)] as Chart3DAxisRenderer;
            return axisRenderer.VisibleLabels[Convert.ToInt32(splitText[1], 10)].OriginalText;
        }
        
        /// <summary>
        /// Prints the rendered chart based on the provided element reference or JavaScript selector.
        /// </summary>
        public async Task PrintAsync(ElementReference elementRef = default(ElementReference))
        {
            if (chart3DPrintExportModule != null)
            {
                // A default ElementReference has a null Id, so calling without an argument prints
                // the chart's own host element.
                if (elementRef.Id != null)
                {
                    await chart3DPrintExportModule.Print(elementRef).ConfigureAwait(true);
                }
                else
                {
                    await chart3DPrintExportModule.Print(Element).ConfigureAwait(true);
                }
            }
            // PrintCompleted is raised even when no print module exists yet.
            if (PrintCompleted != null)
            {
                this.PrintCompleted();
            }
        }
        
        /// <summary>
        /// Exports the Chart3D in PDF, JPEG, PNG or SVG format.
        /// </summary>
        /// <param name="type">
        /// Specifies the type of the export e.g., PDF, JPEG, PNG and SVG.
        /// </param>
        /// <param name="fileName">
        /// Specifies the file name for export.
        /// </param>
        /// <param name="orientation">
        /// Specifies the orientation when exporting to PDF format.
        /// </param>
        /// <param name="allowDownload">
        /// Indicates whether the exported file should be downloaded or opened in a new window.
        /// </param>
        /// <param name="isBase64">
        /// Indicates whether the exported file should be returned as a Base64-encoded string.
        /// </param>
        /// <returns>
        /// returns the type of the export.
        /// </returns>
        public async Task ExportAsync(ExportType type, string fileName, PdfPageOrientation? orientation = null, bool allowDownload = true, bool isBase64 = false)
        {
            // The export runs on a thread pool task; if the print and export module has not been
            // created, the result is null and the completion handler receives that.
            string exportType = await Task.Run(() => chart3DPrintExportModule?.Export(type, fileName, SvgId(), orientation, allowDownload)).ConfigureAwait(true);
            if (ExportCompleted != null)
            {
                // isBase64 only affects how the completion event reports the result; the export
                // itself does not read it.
                SvgPrintExport.TriggerOnExportCompleted(this, exportType, isBase64);
            }
        }
        
        /// <summary>
        /// Refreshes the Chart3D component.
        /// </summary>
        /// <param name="shouldAnimate">
        /// Indicates whether the refresh should trigger animation of the elements.
        /// </param>
        public async Task RefreshAsync(bool shouldAnimate = true)
        {
            // The flag is read by PerformChart3DDelayAnimation at the end and cleared there once
            // the animation runs.
            ShouldAnimateChart3DSeries = shouldAnimate;
            // Steps run in order: measure bounds, recompute size, resize the SVG, refresh series
            // and remote data, rebuild modules, prerender, redraw, update the script and animate.
            await GetChart3DElementOffset("sfBlazor.Chart3D.get3DRefreshElementBoundsById").ConfigureAwait(false);
            CalculateChart3DAvailableSize();
            SetChart3DSvgDimension("sfBlazor.Chart3D.set3DSvgDimensions");
            // UpdateData returns void, so its series updates are not awaited before the remote
            // fetch starts.
            UpdateData();
            await GetChart3DRemoteData().ConfigureAwait(false);
            InitChart3DPrivateVariable();
            InitChart3DModules();
            Prerender();
            RefreshChart();
            if (isSizeSet && IsScriptLoaded)
            {
                SetChart3DUserIntaeractionBase();
            }
            await PerformChart3DDelayAnimation().ConfigureAwait(false);
        }
        
        /// <summary>
        /// Method to render the Chart3D component.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The service counter is incremented only while it lies between 0 and 5: 3 becomes 4,
            // 5 becomes 6, and from 6 on it stays unchanged, as does a negative value.
            this.SyncfusionService.ComponentCount = (this.SyncfusionService.ComponentCount + ((this.SyncfusionService.ComponentCount < 0 || this.SyncfusionService.ComponentCount > 5) ? 0 : 1));
            // The module init component is added once per service, so only the first chart
            // rendered with that service includes it.
            if (!this.SyncfusionService.IsModuleInitComponentInitialized)
            {
                this.SyncfusionService.IsModuleInitComponentInitialized = true;
                __builder.OpenComponent<Syncfusion.Blazor.Internal.ModuleInitComponent>(0);
                __builder.CloseComponent();
            }
            __builder.OpenComponent<LicenseContextProvider>(1);
            __builder.AddComponentParameter(2, "Context", this.chart3DLicenseContext);
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n\r\n    ");
            // Child renderer components and ChildContent receive this instance through the
            // cascading value.
            __builder.OpenComponent<CascadingValue<SfChart3D>>(4);
            __builder.AddComponentParameter(5, "Value", this);
            __builder.AddComponentParameter(6, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(7, "style");
                // The focus outline color comes from TabColor, which OnInitialized takes from the
                // theme style.
                __builder2.AddMarkupContent(8, "\r\n        .e-chart-focused:focus-visible {\r\n            outline: 1.5px ");
                __builder2.AddContent(9, this.TabColor);
                __builder2.AddMarkupContent(10, " solid\r\n        }\r\n    ");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(11, "\r\n\r\n    ");
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "id", this.ID);
                __builder2.AddAttribute(14, "align", "center");
                __builder2.AddAttribute(15, "class", "e-control e-chart e-lib e-touch " + this.CssClass + " e-chart-focused");
                __builder2.AddAttribute(16, "role", "region");
                __builder2.AddAttribute(17, "tabindex", "0");
                // Screen readers get AccessibilityDescription when set, otherwise the title.
                __builder2.AddAttribute(18, "aria-label", !string.IsNullOrEmpty(this.AccessibilityDescription) ? this.AccessibilityDescription : this.Title);
                __builder2.AddAttribute(19, "dir", this.GetDirection());
                __builder2.AddAttribute(20, "style", this.SetChartContainerStyle());
                __builder2.AddElementReferenceCapture(21, (__value) => {
                    this.Element = __value;
                }
                );
                __builder2.OpenElement(22, "div");
                __builder2.AddAttribute(23, "id", this.ID + "_pinch_target");
                // An invisible 100 px square placed above and left of the container, given the
                // pinch target ID.
                __builder2.AddAttribute(24, "style", "opacity: 0; position: absolute; display: block; width: 100px; height: 100px; background: transparent; top: -100px; left: -100px; transform: translate(-50%, -50%)");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(25, "\r\n        ");
                __builder2.OpenElement(26, "div");
                // Tooltips are placed in this relatively positioned element, so their positions
                // are shifted by SecondaryElementOffset computed from the SVG and host bounds.
                __builder2.AddAttribute(27, "id", this.ID + "_Secondary_Element");
                __builder2.AddAttribute(28, "style", "position: relative;");
                __builder2.OpenComponent<ChartTooltipComponent>(29);
                __builder2.AddComponentParameter(30, "ID", this.ID + "_tooltip");
                __builder2.AddComponentParameter(31, "Class", "ejSVGTooltip");
                __builder2.AddComponentParameter(32, "Style", "pointer-events:none; position:absolute;z-index: 1;");
                __builder2.AddComponentReferenceCapture(33, (__value) => {
                    this.ChartTooltipComponent = (ChartTooltipComponent)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(34, "\r\n            ");
                __builder2.OpenComponent<Chart3DDataLabelTemplateContainer>(35);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(36, "\r\n            ");
                __builder2.OpenComponent<TrimTooltipBase>(37);
                __builder2.AddComponentReferenceCapture(38, (__value) => {
                    this.TrimTooltip = (TrimTooltipBase)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(39, "\r\n        ");
                // Parts render inside the SVG in document order, so later parts such as the series
                // and 3D view paint over the border, title and legend drawn before them.
                __builder2.OpenElement(40, "svg");
                __builder2.AddAttribute(41, "id", this.GetChart3DSvgId());
                __builder2.AddAttribute(42, "height", this.GetChart3DSvgHeight());
                __builder2.AddAttribute(43, "width", this.GetChart3DSvgWidth());
                __builder2.AddElementReferenceCapture(44, (__value) => {
                    this.SvgElement = __value;
                }
                );
                __builder2.OpenComponent<Chart3DBorderRenderer>(45);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(46, "\r\n            ");
                __builder2.OpenComponent<Chart3DTitleRenderer>(47);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(48, "\r\n            ");
                __builder2.OpenComponent<Chart3DLegendRenderer>(49);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(50, "           \r\n            ");
                __builder2.OpenComponent<Chart3DColumnRendererContainer>(51);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(52, "\r\n            ");
                __builder2.OpenComponent<Chart3DRowRendererContainer>(53);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(54, "\r\n\r\n            ");
                // Axes, walls, series and the 3D view are grouped under one region element whose
                // ID is the chart ID plus "-svg-chart".
                __builder2.OpenElement(55, "g");
                __builder2.AddAttribute(56, "id", this.ID + "-svg-chart");
                __builder2.AddAttribute(57, "role", "region");
                __builder2.AddAttribute(58, "aria-hidden", "false");
                __builder2.OpenComponent<Chart3DAxisRendererContainer>(59);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(60, "\r\n                ");
                __builder2.OpenComponent<Chart3DWallUpdateRenderer>(61);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(62, "\r\n                ");
                __builder2.OpenComponent<Chart3DSeriesRendererContainer>(63);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(64, "\r\n                ");
                __builder2.OpenComponent<Chart3DViewRenderer>(65);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(66, "\r\n             ");
                __builder2.OpenComponent<Chart3DCustomLegendRenderer>(67);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(68, "\r\n             ");
                // Two style components hold the selection and highlight pattern definitions; their
                // references are handed to the modules as StyleRender.
                __builder2.OpenComponent<SelectionStyleComponent>(69);
                __builder2.AddComponentParameter(70, "ComponentId", this.ID + "_selection");
                __builder2.AddComponentParameter(71, "GivenPattern", this.SelectionPatternCollection);
                __builder2.AddComponentReferenceCapture(72, (__value) => {
                    this.SelectionStyle = (SelectionStyleComponent)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(73, "\r\n             ");
                __builder2.OpenComponent<SelectionStyleComponent>(74);
                __builder2.AddComponentParameter(75, "ComponentId", this.ID + "_highlight");
                __builder2.AddComponentParameter(76, "GivenPattern", this.HighLightPatternCollection);
                __builder2.AddComponentReferenceCapture(77, (__value) => {
                    this.HighlightStyle = (SelectionStyleComponent)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(78, "\r\n     ");
                __builder2.OpenComponent<StyleElement>(79);
                __builder2.AddComponentReferenceCapture(80, (__value) => {
                    this.Chart3DSelectionStyleInstance = (StyleElement)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(81, "\r\n     ");
                __builder2.OpenComponent<StyleElement>(82);
                __builder2.AddComponentReferenceCapture(83, (__value) => {
                    this.Chart3DHighlightStyleInstance = (StyleElement)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(84, "\r\n");
                // ChildContent renders last inside the cascading value, so series, axis and other
                // option components can find this chart.
                __builder2.AddContent(85, this.ChildContent);
            }
            ));
            __builder.CloseComponent();
        }

    /// <summary>
    /// Loads data through DataManager when one is set and stores Result and Count on the chart and
    /// the series container; with no DataManager it changes nothing.
    /// </summary>
    private async Task GetChart3DRemoteData()
    {
        try
        {
            if (this.DataManager != null)
            {
                DataResult dataResult;
                // The query is cloned so running it does not change the Query parameter.
                Query queryClone = (Query)Query.Clone();
                // An offline manager with a local DataSource runs the query in memory; otherwise
                // the query is executed through the manager.
                if (this.DataManager.Offline && this.DataSource != null)
                {
                    dataResult = this.DataManager.ExecuteLocal(queryClone, DataSource) as DataResult;
                }
                else
                {
                    var task = this.GenerateAndExecuteQuery(queryClone);
                    dataResult = (DataResult)await task;
                }

                // When Result is null, the returned object itself is used as the data.
                this.Result = (dataResult.Result != null) ? dataResult.Result : dataResult;
                // With a Result, Count is used or 0 if missing; otherwise a Count property on the
                // returned object's runtime type is read through reflection, 0 when it holds null,
                // and without that property the object is treated as a List<object>.
                this.Count = dataResult.Result != null ? (dataResult.Count ?? 0) : (dataResult.GetType().GetProperty("Count") != null ? (dataResult.GetType().GetProperty("Count").GetValue(dataResult) != null ? (int)dataResult.GetType().GetProperty("Count").GetValue(dataResult) : 0) : ((object)dataResult as List<object>).Count);
                if (this.Chart3DSeriesRendererContainer != null)
                {
                    this.Chart3DSeriesRendererContainer.Data = this.Result;
                }

                if (this.Chart3DSeriesRendererContainer != null)
                {
                    this.Chart3DSeriesRendererContainer.Count = this.Count;
                }
            }
        }
        catch
        {
            // Errors are swallowed only after disposal; while the chart is live they propagate to
            // the caller.
            if (!IsDisposed)
            {
                throw;
            }
        }
    }
    
        /// <summary>
        /// Outline color for keyboard focus, taken from the theme style.
        /// </summary>
        internal string TabColor { get; set; }

        private async Task<object> GenerateAndExecuteQuery(Query query)
        {
            if (this.DataManager != null)
            {
                return await this.DataManager.ExecuteQuery<object>(query).ConfigureAwait(false);
            }
            // With no data manager an empty list is returned.
            return new List<object>();
        }
        
        /// <summary>
        /// Set by PerformChart3DLayout once the first layout has run; OnChart3DLayoutChange does
        /// nothing until then.
        /// </summary>
        internal bool IsChart3DFirstRender { get; set; }
        /// <summary>
        /// Sends the interaction settings, axes, series points and date and number value pairs to
        /// the script; globalization values are refreshed first so those pairs match the current
        /// data. This method returns void, so callers do not wait for the call.
        /// </summary>
        internal async void SetChart3DUserIntaeractionBase()
        {
            if (Chart3DSeriesRendererContainer != null)
            {
                Chart3DSeriesRendererContainer.SetGlobalizationValues();
                try
                {
                    if (!IsDisposed)
                    {
                        await this.InvokeMethod("sfBlazor.Chart3D.set3DUserInteractionBase", new object[] { this.dataId, this.GetChart3DInteractionBase(), this.Chart3DAxes.ToArray(), this.Chart3DSeries.ToArray(), Chart3DSeriesRendererContainer.DateValuePairs, Chart3DSeriesRendererContainer.NumberValuePairs }).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
            }
        }
        /// <summary>
        /// Asks every series that has options to reload its data; this method returns void, so
        /// callers do not wait for it.
        /// </summary>
        private async void UpdateData()
        {
            if (Chart3DSeriesRendererContainer != null)
            {
                foreach (Chart3DSeriesRenderer renderer in Chart3DSeriesRendererContainer.Renderers)
                {
                    if (renderer.Series != null)
                    {
                        await renderer.Series.UpdateSeriesData().ConfigureAwait(false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Keeps the rendered SVG text elements that the title and axis tooltips search to detect
        /// trimmed text.
        /// </summary>
        internal SvgRendering SvgRenderer { get; set; }

        internal Chart3DTransformRenderer Chart3DTransformRenderer { get; set; }

        internal List<Chart3DPolygon> Chart3DPolygons { get; set; }

        internal Chart3DTooltipSettings Chart3DTooltipSettings { get; set; }

        internal List<Chart3DRenderer> Chart3DRenderers { get; private set; }

        internal Chart3DTitleRenderer Chart3DTitleRenderer { get; set; }

        internal Chart3DThemeStyle Chart3DThemeStyle { get; set; }

        internal Chart3DMargin Chart3DMargin { get; set; }

        internal Chart3DBorderRenderer Chart3DBorderRenderer { get; set; }

        internal Chart3DLegendRenderer Chart3DLegendRenderer { get; set; }

        internal Chart3DCustomLegendRenderer Chart3DCustomLegendRenderer { get; set; }

        /// <summary>
        /// Indexed by the series index the script reports, so script indexes must follow this
        /// list's order.
        /// </summary>
        internal List<Chart3DSeriesRenderer> Chart3DVisibleSeriesRenderers { get; set;}

        /// <summary>
        /// Host element bounds; CalculateChart3DAvailableSize resolves percentage Height and Width
        /// against them.
        /// </summary>
        internal DomRect ElementOffset { get; set; }
        
        internal ElementReference SvgElement { get; set; }

        internal ElementReference Element { get; set; }

        internal Chart3DColumnRendererContainer Chart3DColumnRendererContainer { get; set; }

        internal Chart3DRowRendererContainer Chart3DRowRendererContainer { get; set; }

        internal bool RequireInvertedAxis { get; set; }

        internal Chart3DAxisRendererContainer Chart3DAxisRendererContainer { get; set; }

        internal Chart3DSeriesRendererContainer Chart3DSeriesRendererContainer { get; set; }

        internal Chart3DVectorRenderer Chart3DVectorRenderer { get; set; }

        internal Chart3DMatrixRenderer Chart3DMatrixRenderer { get; set; }

        internal Chart3DBinaryTreeBuilder Chart3DBinaryTreeBuilder { get; set; }

        internal Chart3DPolygonRenderer Chart3DPolygonRenderer { get; set; }

        internal Chart3DGraphicsRenderer Chart3DGraphicsRenderer { get; set; }

        internal Chart3DBasicRenderer Chart3DBasicRenderer { get; set; }

        internal Chart3DViewRenderer Chart3DViewRenderer { get; set; }

        internal Chart3DWallRenderer Chart3DWallRenderer { get; set; }

        internal Chart3DWallUpdateRenderer Chart3DWallUpdateRenderer { get; set; }

        internal bool ShouldAnimateChart3DSeries { get; set; }
        
        internal Chart3DDataLabelRenderer Chart3DDataLabelRenderer { get; set; }
        
        internal Chart3DDataLabelTemplateContainer Chart3DDataLabelTemplateContainer { get; set; }

        /// <summary>
        /// SVG bounds stored by CalculateChart3DSecondaryElementPosition.
        /// </summary>
        internal DomRect SvgElementOffset { get; set; }

        /// <summary>
        /// Offset of the SVG from the host, never negative; this object is updated in place, so it
        /// must exist before positions are measured.
        /// </summary>
        internal DomRect SecondaryElementOffset { get; set; }

        /// <summary>
        /// Set at the start of OnAfterScriptRendered; setters use it to decide whether modules may
        /// be created and options sent.
        /// </summary>
        internal bool IsScriptLoaded { get; set; }

        /// <summary>
        /// Created in OnAfterScriptRendered and passed to initialize3D so the script can call the
        /// JSInvokable methods; released when the script calls Chart3DDisposeDotNetReference.
        /// </summary>
        internal DotNetObjectReference<object> ChartDotNetReference { get; set; }

        internal Browser Browser { get; set; }

        /// <summary>
        /// Rebuilt by GetChart3DAxisValues and sent to the script as an array.
        /// </summary>
        internal List<IChart3DAxis> Chart3DAxes { get; set; }

        /// <summary>
        /// Rebuilt by GetChart3DPoints with one entry per visible series and sent to the script as
        /// an array.
        /// </summary>
        internal List<IChart3DSeries> Chart3DSeries { get; set; }

        internal ChartTooltipComponent ChartTooltipComponent { get; set; }

        /// <summary>
        /// Taken from the tooltip settings after the script loads; its presence switches tooltips
        /// to template mode.
        /// </summary>
        internal RenderFragment<object> Chart3DTooltipTemplate { get; set; }

        internal Chart3DSelection Chart3DSelectionModule { get; set; }

        internal Chart3DHighlight Chart3DHighlightModule { get; set; }

        internal List<Chart3DSelectedDataIndex> SelectedDataIndexes { get; set; }

        internal StyleElement Chart3DSelectionStyleInstance { get; set; }

        internal StyleElement Chart3DHighlightStyleInstance { get; set; }

        internal SelectionStyleComponent SelectionStyle { get; set; }

        internal List<PatternOptions> SelectionPatternCollection { get; set; }

        internal SelectionStyleComponent HighlightStyle { get; set; }

        internal List<PatternOptions> HighLightPatternCollection { get; set; }

        internal TrimTooltipBase TrimTooltip { get; set; }

        /// <summary>
        /// Collects the font keys of title, subtitle, each axis title and label style and the
        /// legend, with theme weights and families as defaults, and removes duplicates.
        /// </summary>
        private List<string> SetChart3DFontKeys()
        {
            List<string> fontKeys = new List<string>();
            if (Chart3DTitleRenderer != null)
            {
                fontKeys.Add(Chart3DTitleRenderer.GetTitleFontKey());
                fontKeys.Add(Chart3DTitleRenderer.GetSubTitleFontKey());
            }
            if (Chart3DAxisRendererContainer != null)
            {
                foreach (KeyValuePair<string, Chart3DAxis> kvp in Chart3DAxisRendererContainer.Axes)
                {
                    Chart3DAxis axis = kvp.Value;
                    fontKeys.Add(axis.TitleStyle.GetFontKey(Chart3DThemeStyle?.AxisTitleFontWeight ?? string.Empty, Chart3DThemeStyle?.AxisTitleFontFamily ?? string.Empty));
                    fontKeys.Add(axis.LabelStyle.GetFontKey(Chart3DThemeStyle?.AxisLabelFontWeight ?? string.Empty, Chart3DThemeStyle?.AxisLabelFontFamily ?? string.Empty));
                }
            }
            if (Chart3DLegendRenderer != null)
            {
                fontKeys.Add(Chart3DLegendRenderer.GetFontKey());
            }
            return fontKeys.Distinct().ToList();
        }

        internal async Task GetChart3DCharSizeList(List<string> fontKeys)
        {
            List<string> uniqueKeys = new List<string>();
            foreach (string key in fontKeys)
            {
                // Font keys are recorded in a shared helper list as soon as they are requested, so
                // keys already asked for, by this or another chart, are not measured again.
                if (!Chart3DHelper.ChartFontKeys.Contains(key))
                {
                    uniqueKeys.Add(key);
                    Chart3DHelper.ChartFontKeys.Add(key);
                }
            }

            if (uniqueKeys.Count == 0)
            {
                return;
            }

            string methodName = "sfBlazor.Chart3D.get3DCharCollectionSize";
            try
            {
                if (!IsDisposed)
                {
                    string result = await this.InvokeMethod<string>(methodName, false, new object[] { uniqueKeys }).ConfigureAwait(false);
                    if (result == null)
                    {
                        return;
                    }

                    // The script returns one width per character: each key takes a run from code
                    // 33 through 590, which is 558 entries, then the counter wraps to 33 and the
                    // next key starts. With keys A and B, entry 557 belongs to A and entry 558
                    // starts B.
                    string[] charLocationCollection = JsonSerializer.Deserialize<string[]>(result);
                    int charCode = 33;
                    int i = 0;
                    if (charLocationCollection != null)
                    {
                        foreach (var loc in charLocationCollection)
                        {
                            // Sizes are stored under "<character>_<font key>"; TryAdd keeps the
                            // first size stored for a key.
                            Chart3DHelper.sizePerCharacter.TryAdd((char)Convert.ToChar(charCode) + "_" + uniqueKeys[i], new Size()
                            {
                                Width = Convert.ToInt16(loc),
                                Height = 133
                            });
                            charCode++;
                            if (charCode > 590)
                            {
                                charCode = 33;
                                i++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
        }
        /// <summary>
        /// Reports disposal either through the component flag or through the renderer's own
        /// disposed state.
        /// </summary>
        internal bool Chart3DDisposed()
        {
            return IsDisposed || IsRendererDisposed();
        }
        private bool IsRendererDisposed()
        {
            // Walks four base types up to find the private render handle field, then reads its
            // renderer and that renderer's base type disposed field through reflection; if any
            // field is missing, the result is false.
            var renderHandleField = this.GetType().BaseType?.BaseType?.BaseType?.BaseType?.GetField("_renderHandle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            RenderHandle renderHandle = renderHandleField?.GetValue(this) is RenderHandle handle ? (RenderHandle)renderHandleField?.GetValue(this) : default;
            var renderer = renderHandle.GetType().GetField("_renderer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(renderHandle);
            var disposedField = renderer?.GetType().BaseType?.GetField("_disposed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return (bool)(disposedField?.GetValue(renderer) ?? false);
        }
        /// <summary>
        /// Column, row and axis registration forwards to the containers and does nothing until the
        /// container exists.
        /// </summary>
        internal void AddColumn(Chart3DColumn column)
        {
            Chart3DColumnRendererContainer?.AddElement(column);
        }

        internal void RemoveColumn(Chart3DColumn column)
        {
            Chart3DColumnRendererContainer?.RemoveElement(column);
        }

        internal void AddRow(Chart3DRow row)
        {
            Chart3DRowRendererContainer?.AddElement(row);
        }

        internal void RemoveRow(Chart3DRow row)
        {
            Chart3DRowRendererContainer?.RemoveElement(row);
        }

        internal void AddAxis(Chart3DAxis axis)
        {
            Chart3DAxisRendererContainer?.AddElement(axis);
        }

        internal void RemoveAxis(Chart3DAxis axis)
        {
            Chart3DAxisRendererContainer?.RemoveElement(axis);
        }

        private void RenderChart3DFrame()
        {
            this.Prerender();
        }

        /// <summary>
        /// Series are prerendered first, then axes, columns and rows.
        /// </summary>
        private void Prerender()
        {
            Chart3DSeriesRendererContainer?.Prerender();
            Chart3DAxisRendererContainer?.Prerender();
            Chart3DColumnRendererContainer?.Prerender();
            Chart3DRowRendererContainer?.Prerender();
        }

        internal void IsInvertedAxis()
        {
            // Only the first registered series decides the orientation.
            Chart3DSeries primarySeries = Chart3DSeriesRendererContainer != null ? Chart3DSeriesRendererContainer.Elements.Count > 0 ? Chart3DSeriesRendererContainer.Elements[0] as Chart3DSeries : null : null;
            if (primarySeries != null)
            {
                bool isBar = primarySeries.Type.ToString().Contains("Bar", StringComparison.InvariantCulture);
                // Bar types flip the axes unless transposed, and other types flip only when
                // transposed: Bar not transposed gives true, Column transposed gives true, Bar
                // transposed gives false.
                this.RequireInvertedAxis = isBar && !this.IsTransposed || !isBar && this.IsTransposed;
            }
        }

        internal void InitiChart3DAxis()
        {
            // Inversion is recomputed before axes are assigned to series, rows and columns.
            this.IsInvertedAxis();
            if (Chart3DSeriesRendererContainer != null)
            {
                Chart3DAxisRendererContainer?.AssignAxisToSeries(Chart3DSeriesRendererContainer.ElementsRequiredAxis, false);
            }
            Chart3DRowRendererContainer?.AssignAxisToRow();
            Chart3DColumnRendererContainer?.AssignAxisToColumn();
        }

        /// <summary>
        /// Gives the chart fresh 3D helpers, with the vector renderer starting at the origin, and
        /// an empty polygon list.
        /// </summary>
        internal void InitiChart3DPrivateVariables()
        {
            Chart3DPolygons = new List<Chart3DPolygon>();
            Chart3DVectorRenderer = new Chart3DVectorRenderer(0, 0, 0);
            Chart3DMatrixRenderer = new Chart3DMatrixRenderer();
            Chart3DBinaryTreeBuilder = new Chart3DBinaryTreeBuilder();
            Chart3DPolygonRenderer = new Chart3DPolygonRenderer();
            Chart3DGraphicsRenderer = new Chart3DGraphicsRenderer();
            Chart3DWallRenderer = new Chart3DWallRenderer();
        }

        private void ProcessChart3DData()
        {
            Chart3DSeriesRendererContainer?.ProcessData();
        }

        internal void AddSeries(Chart3DSeries series)
        {
            // The default placeholder series renderer is removed once a real series registers.
            Chart3DSeriesRenderer renderer = Chart3DSeriesRendererContainer?.Renderers.Find(renderer => renderer.GetType().Equals(typeof(Default3DSeriesRenderer))) as Chart3DSeriesRenderer;
            if (renderer != null)
            {
                Chart3DSeriesRendererContainer?.RemoveRenderer(renderer);
            }

            // Once series exist, a new series is only added when its orientation matches the first
            // one: bar types join a bar chart and all other types join a non-bar chart. A
            // StackingBar added to a chart that starts with a Column is dropped.
            if (Chart3DSeriesRendererContainer?.Elements.Count > 0 && !Chart3DSeriesRendererContainer.Elements.Contains(series))
            {
                bool isBar = ((Chart3DSeries)Chart3DSeriesRendererContainer.Elements[0]).Type.ToString().Contains("Bar", StringComparison.InvariantCulture);
                switch (series.Type)
                {
                    case Chart3DSeriesType.Bar:
                    case Chart3DSeriesType.StackingBar:
                    case Chart3DSeriesType.StackingBar100:
                        if (isBar)
                        {
                            Chart3DSeriesRendererContainer.AddElement(series);
                        }
                        break;
                    default:
                        if (!isBar)
                        {
                            Chart3DSeriesRendererContainer.AddElement(series);
                        }
                        break;
                }
            }
            else
            {
                // The first series, or any series while the container is empty, is added unless
                // already present.
                if (Chart3DSeriesRendererContainer != null && !Chart3DSeriesRendererContainer.Elements.Contains(series))
                {
                    Chart3DSeriesRendererContainer.AddElement(series);
                }
            }
        }

        #region Helper methods
        
        /// <summary>
        /// Asks the script to measure the queued text keys and stores each returned width and
        /// height under the same key; an empty list or a null result stores nothing.
        /// </summary>
        private async Task LoadChart3DCharacterDictionary(List<string> distinctKeys)
        {
            if (distinctKeys.Count == 0)
            {
                return;
            }

            string methodName = "sfBlazor.Chart3D.get3DCharSizeByFontKeys";
            try
            {
                if (!IsDisposed)
                {
                    string result = await this.InvokeMethod<string>(methodName, false, new object[] { distinctKeys }).ConfigureAwait(false);
                    if (result == null)
                    {
                        return;
                    }

                    Dictionary<string, SymbolLocation> tempResult = JsonSerializer.Deserialize<Dictionary<string, SymbolLocation>>(result);
                    if (tempResult != null)
                    {
                        foreach (var res in tempResult)
                        {
                            Chart3DHelper.sizePerCharacter.TryAdd(res.Key, new Size()
                            {
                                Width = res.Value.X,
                                Height = res.Value.Y
                            });
                        }
                        return;
                    }
                }
            }
            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
        }

        /// <summary>
        /// Gathers the characters of titles, axis titles, category labels, legend names, label
        /// format text and data label values that still need measuring, then measures them in one
        /// script call.
        /// </summary>
        private async Task GetChart3DOtherLanguageCharSize(bool updateDataSource)
        {
            Chart3DAxis xAxis;
            Chart3DAxis yAxis;
            Chart3DDataLabel dataLabel;
            if (updateDataSource)
            {
                var distinctKeys = new List<string>();
                if (Chart3DTitleRenderer != null && Chart3DThemeStyle != null)
                {
                    GetChart3DDistinctCharacter(Title, Chart3DTitleRenderer.TitleStyle?.GetFontOptions(Chart3DThemeStyle), distinctKeys);
                    GetChart3DDistinctCharacter(SubTitle, Chart3DTitleRenderer.SubTitleStyle?.GetFontOptions(Chart3DThemeStyle), distinctKeys);
                }
                if (Chart3DAxisRendererContainer != null && Chart3DThemeStyle != null)
                {
                    foreach (KeyValuePair<string, Chart3DAxis> kvp in Chart3DAxisRendererContainer.Axes)
                    {
                        Chart3DAxis axis = kvp.Value;
                        GetChart3DDistinctCharacter(axis.Title, axis.TitleStyle.GetChartFontOptions(Chart3DThemeStyle), distinctKeys);
                    }
                }
                if (Chart3DSeriesRendererContainer != null)
                {
                    foreach (Chart3DSeriesRenderer renderer in Chart3DSeriesRendererContainer.Renderers)
                    {
                        xAxis = renderer.XAxisRenderer.Axis ?? null;
                        yAxis = renderer.YAxisRenderer.Axis ?? null;
                        dataLabel = renderer.Series?.DataLabel ?? null;
                        // A y-axis format containing "{value}" means the axis labels and data
                        // labels carry extra literal text that must also be measured.
                        bool isdataLabelValue = yAxis.LabelFormat.Contains("{value}", StringComparison.InvariantCulture);
                        if (xAxis.ValueType == ValueType.Category && Chart3DThemeStyle != null)
                        {
                            renderer.XAxisRenderer.Labels.ForEach(label =>
                            {
                                GetChart3DDistinctCharacter(label, xAxis.LabelStyle.GetChartFontOptions(Chart3DThemeStyle), distinctKeys);
                            });
                        }
                        if (Chart3DLegendRenderer != null && Chart3DThemeStyle != null)
                        {
                            string legendText = renderer.Series?.Name ?? string.Empty;
                            GetChart3DDistinctCharacter(legendText, Chart3DLegendRenderer.LegendSettings?.TextStyle.GetChartFontOptions(Chart3DThemeStyle), distinctKeys);
                        }
                        // For numeric x axes with a "{value}" format, the literal part of the
                        // format is measured.
                        if (xAxis.ValueType == ValueType.Double && xAxis.LabelFormat.Contains("{value}", StringComparison.InvariantCulture) && Chart3DThemeStyle != null)
                        {
                            GetChart3DDistinctCharacter(Chart3DHelper.SplitLabelFormat(xAxis.LabelFormat, "{value}"), xAxis.LabelStyle.GetChartFontOptions(Chart3DThemeStyle), distinctKeys);
                        }

                        if (isdataLabelValue && Chart3DThemeStyle != null)
                        {
                            GetChart3DDistinctCharacter(Chart3DHelper.SplitLabelFormat(yAxis.LabelFormat, "{value}"), yAxis.LabelStyle.GetChartFontOptions(Chart3DThemeStyle), distinctKeys);
                        }
                        if (dataLabel.Visible && renderer.Points != null)
                        {
                            if (isdataLabelValue || !string.IsNullOrEmpty(dataLabel.NameField))
                            {
                                Chart3DPoint[] points = renderer.Points.ToArray();
                                string dataValue;
                                foreach (Chart3DPoint point in points)
                                {
                                    if (!string.IsNullOrEmpty(dataLabel.NameField))
                                    {
                                        dataValue = point.Text;
                                    }
                                    else
                                    {
                                        // With no name field, the data label text is the y-axis
                                        // format with the value inserted using invariant culture;
                                        // "{value}K" and 12.5 give "12.5K".
                                        dataValue = yAxis.LabelFormat.Replace("{value}", Convert.ToString(point.YValue, CultureInfo.InvariantCulture), StringComparison.InvariantCulture);
                                    }
                                    if (Chart3DThemeStyle != null)
                                    {
                                        GetChart3DDistinctCharacter(dataValue, renderer.Series?.DataLabel.Font.GetFontOptions(Chart3DThemeStyle), distinctKeys);
                                    }
                                }
                            }
                        }
                    }
                }
                await LoadChart3DCharacterDictionary(distinctKeys).ConfigureAwait(false);
            }
        }

        private static void GetChart3DDistinctCharacter(string text, ChartFontOptions font, List<string> distinctKeys)
        {
            // Text is treated as a single key when IsRTLText reports right-to-left text; otherwise
            // each character is measured separately.
            if (Chart3DHelper.IsRTLText(text))
            {
                //For RTL text do not split to char and calculate the size for the whole text.
                string key = text + "_" + font.FontWeight + "_" + font.FontStyle + "_" + font.FontFamily;
                if (!Chart3DHelper.sizePerCharacter.ContainsKey(key) && !Chart3DHelper.ChartFontKeys.Contains(key))
                {
                    distinctKeys.Add(key);
                    Chart3DHelper.ChartFontKeys.Add(key);
                }
            }
            else
            {
                foreach (char ch in text)
                {
                    // Keys join the character with weight, style and family; "A" in weight
                    // "Normal", style "Normal" and family "Serif" gives "A_Normal_Normal_Serif".
                    string key = ch.ToString() + "_" + font.FontWeight + "_" + font.FontStyle + "_" + font.FontFamily;
                    if (!Chart3DHelper.sizePerCharacter.ContainsKey(key) && !Chart3DHelper.ChartFontKeys.Contains(key))
                    {
                        // Characters already in the helper's built-in font table are skipped;
                        // while that table is null, no per-character key is queued.
                        if (Chart3DHelper.Font.Chars != null)
                        {
                            if (!Chart3DHelper.Font.Chars.ContainsKey(ch))
                            {
                                distinctKeys.Add(key);
                                Chart3DHelper.ChartFontKeys.Add(key);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// True only when both Height and Width contain "px"; "100px" with "50%" gives false, so
        /// the host element must be measured.
        /// </summary>
        private bool IsDimensionContainsPixel()
        {
            return !string.IsNullOrEmpty(this.Height) && this.Height.Contains("px", StringComparison.InvariantCulture) &&
                   !string.IsNullOrEmpty(this.Width) && this.Width.Contains("px", StringComparison.InvariantCulture);
        }

        private async Task GetChart3DElementOffset(string getElementBounds)
        {
            DomRect elementBound;
            // Pixel sizes need no host bounds, so the script call is skipped; a null result keeps
            // the previous offset.
            if (!IsDimensionContainsPixel())
            {
                try
                {
                    elementBound = await this.InvokeMethod<DomRect>(getElementBounds, false, new object[] { this.ID }).ConfigureAwait(false);
                    if (elementBound != null)
                    {
                        this.ElementOffset = elementBound;
                    }
                }
                catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
            }
        }

        private async void SetChart3DSvgDimension(string methodName)
        {
            // Runs only after the SVG element reference has been captured, since its Id is null
            // before that.
            if (this.SvgElement.Id != null)
            {
                try
                {
                    if (!IsDisposed)
                    {
                        // Sizes are written with invariant culture, so 600.5 becomes "600.5px"
                        // whatever the current culture's decimal separator.
                        await this.InvokeMethod(methodName, new object[] { this.SvgElement, this.AvailableSize.Width.ToString(CultureInfo.InvariantCulture) + "px", this.AvailableSize.Height.ToString(CultureInfo.InvariantCulture) + "px" }).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
            }
        }

        private async Task CalculateChart3DSecondaryElementPosition()
        {
            try
            {
                if (!IsDisposed)
                {
                    // Both the SVG and the host bounds are measured; if either comes back null,
                    // all stored offsets stay as they were.
                    DomRect svgOffset = await this.InvokeMethod<DomRect>("sfBlazor.Chart3D.get3DElementBoundsById", false, new object[] { SvgId(), false }).ConfigureAwait(false);
                    DomRect sfCharOffset = await this.InvokeMethod<DomRect>("sfBlazor.Chart3D.get3DElementBoundsById", false, new object[] { this.ID }).ConfigureAwait(false);
                    
                    if (svgOffset == null || sfCharOffset == null)
                    {
                        return;
                    }
                    
                    this.ElementOffset = sfCharOffset;
                    this.SvgElementOffset = svgOffset;
                    // The offsets are differences clamped at zero: an SVG top of 140 and a host
                    // top of 100 give 40, while an SVG above the host gives 0.
                    this.SecondaryElementOffset.Left = Math.Max(svgOffset.Left - sfCharOffset.Left, 0);
                    this.SecondaryElementOffset.Top = Math.Max(svgOffset.Top - sfCharOffset.Top, 0);
                }
            }
            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
        }

        /// <summary>
        /// Same ID as GetChart3DSvgId, used for export and bounds lookups.
        /// </summary>
        internal string SvgId()
        {
            return this.ID + "_svg";
        }

        /// <summary>
        /// Redraws the chart for the current size and angles: polygons and SVG text are reset, the
        /// initial rectangle recomputed and passed to every renderer, and the 3D view prepared
        /// before any renderer draws.
        /// </summary>
        internal void UpdateRenderers()
        {
            this.Chart3DPolygons = new List<Chart3DPolygon>();
            this.SvgRenderer?.RefreshElementList();
            SetChart3DInitialRect();
            foreach (Chart3DRenderer renderer in this.Chart3DRenderers)
            {
                renderer.HandleChartSizeChange(this.InitialRect);
            }
            this.Chart3DGraphicsRenderer?.PrepareView(this.PerspectiveAngle, this.Depth, this.RotationAngle, this.TiltAngle, this.AvailableSize, this);
            foreach (Chart3DRenderer renderer in this.Chart3DRenderers)
            {
                renderer.ProcessRenderQueue();
            }
            // The offset measurement is started without awaiting, and the points for the script
            // are collected right after.
            CalculateChart3DSecondaryElementPosition();
            this.GetChart3DPoints();
        }

        internal void OnChart3DLayoutChange(bool skip = true)
        {
            // Nothing is redrawn until a size exists and the first layout has run.
            if (isSizeSet && IsChart3DFirstRender)
            {
                this.UpdateRenderers();
            }

            // The default skip returns after the redraw without sending interaction data; callers
            // that need the script updated pass false or send it themselves.
            if (skip)
            {
                return;
            }

            if (isSizeSet && IsScriptLoaded)
            {
                this.SetChart3DUserIntaeractionBase();
            }
        }

        /// <summary>
        /// Feature flags sent once to the script in initialize3D; legend highlight defaults to
        /// false when no legend is set.
        /// </summary>
        private Dictionary<string, object> Get3DInstance()
        {
            return new Dictionary<string, object>()
            {
                { "enableSelection", this.SelectionMode != SelectionMode.None },
                { "enableHighlight", this.HighlightMode != HighlightMode.None },
                { "enableLegendHighlight", Chart3DLegendRenderer?.Legend?.EnableHighlight ?? default },
                { "enableRotation", this.EnableRotation }
            };
        }

        internal override void ComponentDispose()
        {
            this.UnWireEventsChart3D();
        }

        private async void UnWireEventsChart3D()
        {
            try
            {
                // The script instance is destroyed only if the component rendered, since before
                // that no script instance exists for this dataId.
                if (base.IsRendered)
                {
                    await this.InvokeMethod("sfBlazor.Chart3D.destroy3D", new object[] { this.dataId }).ConfigureAwait(false);
                    await this.WindowInstanceDispose(dataId).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
        }

        private void RenderDatalabelTemplate()
        {
            if (Chart3DSeriesRendererContainer != null)
            {
                foreach (Chart3DSeries series in Chart3DSeriesRendererContainer.Elements)
                {
                    // Only series with a data label renderer reposition their templates.
                    if (series.DataLabel.Renderer != null)
                    {
                        series.DataLabel.Renderer.UpdateChart3DDatalabelTemplatePosition();
                    }
                }
            }
        }

        /// <summary>
        /// Runs in two modes over the same traversal: with an ID list it collects template IDs, and
        /// with a null list it hands out the measured sizes in that order. Points with template IDs
        /// [a] and [b, c] give the list a, b, c, and sizes s0, s1, s2 go to the first point as s0
        /// and to the second as s1 and s2.
        /// </summary>
        private void GetSetChart3DDataLabelTemplateInfo(List<string> templateIdCollection, List<SymbolLocation> templateSizeList)
        {
            int collectIndex = 0;
            if (Chart3DSeriesRendererContainer != null)
            {
                foreach (var seriesRenderer in Chart3DSeriesRendererContainer.Renderers)
                {
                    // Both passes skip hidden series and series without points, so the collected
                    // IDs and the returned sizes line up one to one.
                    if (seriesRenderer.Series != null && seriesRenderer.Points != null && seriesRenderer.Series.Visible)
                    {
                        foreach (Chart3DPoint point in seriesRenderer.Points)
                        {
                            for (int j = 0; j < point.TemplateID.Count; j++)
                            {
                                if (templateIdCollection != null)
                                {
                                    templateIdCollection.Add(point.TemplateID[j]);
                                }
                                else
                                {
                                    point.TemplateSize.Add(new Size(templateSizeList[collectIndex].X, templateSizeList[collectIndex].Y));
                                    collectIndex++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Measures every data label template element in the browser, assigns the sizes to points,
        /// then positions the templates; with no template IDs nothing is done.
        /// </summary>
        internal async void UpdateChart3DDatalabelTemplate()
        {
            var templateIdCollection = new List<string>();
            GetSetChart3DDataLabelTemplateInfo(templateIdCollection, null);
            if (templateIdCollection.Count > 0)
            {
                try
                {
                    if (!IsDisposed)
                    {
                        var templateSizeObject = await this.InvokeMethod<string>("sfBlazor.Chart3D.get3DDatalabelTemplateSize", false, new object[] { templateIdCollection }).ConfigureAwait(false);
                        List<SymbolLocation> templateSizeList = JsonSerializer.Deserialize<List<SymbolLocation>>(templateSizeObject);
                        // A null size list skips the size assignment, but templates are still
                        // repositioned.
                        if (templateSizeList != null)
                        {
                            GetSetChart3DDataLabelTemplateInfo(null, templateSizeList);
                        }
                        RenderDatalabelTemplate();
                    }
                }
                catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
            }
        }

        /// <summary>
        /// Asks the script for browser and device details and stores them in Browser.
        /// </summary>
        private async Task GetChart3DBrowserDeviceInfo()
        {
            try
            {
                if (!IsDisposed)
                {
                    Browser browser = await this.InvokeMethod<Browser>("sfBlazor.Chart3D.get3DBrowserDeviceInfo", false, new object[] { }).ConfigureAwait(false);
                    this.Browser = browser;
                }
            }
            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
        }

        private async Task PerformChart3DAnimation()
        {
            List<Chart3DInitialAnimationInfo> animationInfo = new List<Chart3DInitialAnimationInfo>();
            // Each series adds its animation details; the script is called only when at least one
            // series added something.
            Chart3DSeriesRendererContainer?.PerformChart3DAnimation(animationInfo);
            if (animationInfo.Count > 0)
            {
                try
                {
                    if (!IsDisposed)
                    {
                        await this.InvokeMethod("sfBlazor.Chart3D.doInitial3DAnimation", new object[] { animationInfo }).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
            }
            // Cleared in every case, so only the first render after a request animates.
            ShouldAnimateChart3DSeries = false;
        }

        /// <summary>
        /// Builds a snapshot of settings for the script; a missing axis layout gives a zero clip
        /// rectangle, the legend mode defaults to Series, and toggle visibility defaults to true.
        /// </summary>
        private Chart3DUserInteractionBase GetChart3DInteractionBase()
        {
            var userInteractionSettings = new Chart3DUserInteractionBase
            {
                SeriesClipRect = Chart3DAxisRendererContainer?.AxisLayout?.SeriesClipRect ?? new Rect(0, 0, 0, 0),
                AvailableSize = this.AvailableSize,
                Tilt = this.TiltAngle,
                Rotation = this.RotationAngle,
                ChartBorderWidth = Chart3DBorderRenderer?.ChartBorder?.Width ?? default,
                Tooltip = this.Chart3DTooltipSettings,
                TemplateString = this.Chart3DTooltipTemplate != null ? "tooltip_template" : null,
                UseGrouping = UseGroupingSeparator,
                HighlightMode = this.HighlightMode.ToString(),
                TooltipEventCalled = TooltipRendering != null,
                LegendMode = this.Chart3DLegendRenderer?.LegendSettings?.Mode.ToString() ?? Chart3DLegendMode.Series.ToString(),
                ToggleVisibility = this.Chart3DLegendRenderer?.Legend != null ? this.Chart3DLegendRenderer.Legend.ToggleVisibility : true,
                SelectionMode = this.SelectionMode.ToString(),
                SelectedDataIndexes = this.SelectedDataIndexes.ToArray(),
                HighlightColor = this.HighlightColor,
                HighlightPattern = Enum.GetName<SelectionPattern>(this.HighlightPattern) ?? string.Empty,
                SelectionPattern = Enum.GetName<SelectionPattern>(this.SelectionPattern) ?? string.Empty,
                IsMultiSelect = this.AllowMultiSelection,
                IsInverted = this.RequireInvertedAxis,
                EnableRTL = SyncfusionService.options.EnableRtl,
                EnableRotation = this.EnableRotation,
                Theme = this.Theme.ToString()
            };
            return userInteractionSettings;
        }

        /// <summary>
        /// Expands the standard short date, long time and short time specifiers to the current
        /// culture's patterns, such as "M/d/yyyy" for short dates in en-US; other formats pass
        /// through unchanged.
        /// </summary>
        internal static string GetFormat(string labelFormat)
        {
            switch (labelFormat)
            {
                case "d":
                    return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                case "T":
                    return CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                case "t":
                    return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                default:
                    return labelFormat;
            }
        }

        internal void GetChart3DAxisValues()
        {
            // The axis list is rebuilt in axis renderer order, one entry per renderer.
            this.Chart3DAxes?.Clear();
            var renderers = Chart3DAxisRendererContainer?.Renderers.Cast<Chart3DAxisRenderer>().ToList();
            var len = renderers?.Count ?? 0;
            for (int i = 0, j = len; i < j; i++)
            {
                var axisRenderer = renderers?[i];

                var axis = axisRenderer?.Axis;
                this.Chart3DAxes?.Add(new IChart3DAxis
                {
                    Name = axis?.Name ?? string.Empty,
                    Rect = axisRenderer?.Rect ?? null,
                    DateFormat = GetFormat(axisRenderer?.DateFormat?.ToString() ?? string.Empty),
                    LabelFormat = GetFormat(axis?.LabelFormat?.ToString() ?? string.Empty),
                    Format = GetFormat(axis?.Format ?? string.Empty),
                    ValueType = axis != null ? axis.ValueType.ToString() : string.Empty,
                    IsUniversalDateTime = IsUniversalDateTime(axisRenderer),
                });
            }
        }

        /// <summary>
        /// Collects each visible series' point text for the script; the axis values are rebuilt
        /// first so both lists match the same layout.
        /// </summary>
        internal void GetChart3DPoints()
        {
            string chart3DPoints = string.Empty;
            this.Chart3DSeries?.Clear();
            this.GetChart3DAxisValues();
            foreach (Chart3DSeriesRenderer renderer in this.Chart3DVisibleSeriesRenderers)
            {
                if (renderer != null && renderer.Series != null && renderer.Series.Visible)
                {
                    chart3DPoints = renderer.Chart3DPoints?.ToString() ?? string.Empty;
                    try
                    {
                        if (!string.IsNullOrEmpty(chart3DPoints) && renderer.Series.Visible)
                        {
                            // The point text ends with a comma, so removing the last character and
                            // adding brackets turns "{a},{b}," into "[{a},{b}]".
                            this.Chart3DSeries?.Add(new IChart3DSeries { ClipRect = renderer.ClipRect ?? null, ChartPoints = "[" + chart3DPoints.Remove((renderer.Chart3DPoints?.Length ?? 0) - 1, 1) + "]" }); // Remove Last "," Before continue.
                        }
                        else
                        {
                            this.Chart3DSeries?.Add(new IChart3DSeries { ClipRect = renderer.ClipRect ?? null, ChartPoints = "" });
                        }
                    }
                    catch
                    {
                        if (!IsDisposed)
                        {
                            // Errors are swallowed after disposal, or for a series updating its
                            // data source after the chart was refreshed; otherwise they propagate.
                            if (!(renderer.Series.UpdateDataSource && this.isRefreshed))
                            {
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For date-time and date-time category axes, checks whether the first point's x value
        /// parses to a UTC DateTime; each series overwrites the result, so the last series with
        /// points decides.
        /// </summary>
        internal static bool IsUniversalDateTime(Chart3DAxisRenderer axisRenderer)
        {
            bool isUniversalDateTime = false;
            if (axisRenderer.Axis?.ValueType == ValueType.DateTime || axisRenderer.Axis?.ValueType == ValueType.DateTimeCategory)
            {
                if (axisRenderer.SeriesRenderer != null)
                {
                    foreach (Chart3DSeriesRenderer renderer in axisRenderer.SeriesRenderer)
                    {
                        if (renderer != null)
                        {
                            if (renderer.Points?.Count > 0 && DateTime.TryParse(renderer.Points[0].X.ToString(), out _))
                            {
                                // Date-only, time-only and offset values are first turned into
                                // invariant-culture text before conversion.
                                if (renderer.XAxisRenderer.IsDateOnly || renderer.XAxisRenderer.IsTimeOnly || renderer.IsDateTimeOffset)
                                {
                                    isUniversalDateTime = Convert.ToDateTime(Convert.ToString(renderer.Points[0].X, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture).Kind == DateTimeKind.Utc;
                                }
                                else
                                {
                                    isUniversalDateTime = Convert.ToDateTime(renderer.Points[0].X, CultureInfo.InvariantCulture).Kind == DateTimeKind.Utc;
                                }
                            }
                        }
                    }
                }
            }
            return isUniversalDateTime;
        }

        /// <summary>
        /// Renders the tooltip template once with the first point of the first visible series that
        /// has points, at location zero; it stops after the first such point or when no template
        /// exists.
        /// </summary>
        internal void GetTemplateOptions()
        {
            bool isTemplateAvailable = this.Chart3DTooltipSettings.Chart3DTooltipTemplate != null;
            if (isTemplateAvailable)
            {
                for (int i = 0; i < this.Chart3DVisibleSeriesRenderers.Count; i++)
                {
                    Chart3DSeries series = Chart3DVisibleSeriesRenderers[i].Series ?? null;
                    if (series.Visible)
                    {
                        if (series.Renderer.Points?.Count > 0)
                        {
                            Chart3DPoint point = series.Renderer.Points[0];
                            Chart3DTooltipInfo arg = new Chart3DTooltipInfo()
                            {
                                PointX = point.X,
                                PointY = point.Y,
                                PointIndex = point.Index,
                                PointText = point.Text,
                                SeriesIndex = series.Renderer.Index,
                                SeriesName = series.Name,
                                X = point.X,
                                Y = point.Y
                            };
                            if (Chart3DTooltipTemplate == null)
                            {
                                break;
                            }
                            ChartTooltipComponent?.ChangeChart3DContent(Chart3DTooltipTemplate, new Chart3DEventLocation(0, 0, 0), arg, false, this, null, null, false, false);
                            return;
                        }
                    }
                }
            }
        }

        private void PerformChart3DSelection()
        {
            if (Chart3DSelectionModule != null)
            {
                // The selected indexes are copied before InvokeSelection runs, so the selection
                // that existed before can be restored and redrawn afterwards.
                selectedDataIndexes = new List<Chart3DSelectedDataIndex>();
                selectedDataIndexes = Chart3DSelectionModule.SelectedDataIndexes.GetRange(0, Chart3DSelectionModule.SelectedDataIndexes.Count);
                Chart3DSelectionModule.InvokeSelection();
                Chart3DSelectionModule.ApppendSelectionPattern();
            }
            if (Chart3DHighlightModule != null)
            {
                Chart3DHighlightModule.InvokeHighlight();
                Chart3DHighlightModule.ApppendSelectionPattern();
            }
            if (selectedDataIndexes?.Count > 0)
            {
                if (Chart3DSelectionModule != null)
                {
                    // A range copy is assigned so the module and the saved snapshot do not share
                    // one list.
                    Chart3DSelectionModule.SelectedDataIndexes = selectedDataIndexes.GetRange(0, selectedDataIndexes.Count);
                    Chart3DSelectionModule.RedrawSelection();
                }
            }
        }

        #endregion

        #region Initialize private variables

        private void InitChart3DPrivateVariable()
        {
            chart3DPrintExportModule = new SvgPrintExport(base.JSRuntime);
        }

        /// <summary>
        /// Modules are created only when needed: selection when a mode is set, highlight when a
        /// mode is set or the legend enables highlighting; an existing module is kept.
        /// </summary>
        internal void InitChart3DModules()
        {
            if (Chart3DSelectionModule == null && this.SelectionMode != SelectionMode.None)
            {
                Chart3DSelectionModule = new Chart3DSelection(this);
                Chart3DSelectionModule.StyleRender = SelectionStyle;
                Chart3DSelectionModule.ReqPatterns = SelectionPatternCollection;
            }
            if (Chart3DHighlightModule == null)
            {
                if (this.HighlightMode != HighlightMode.None || (Chart3DLegendRenderer != null && Chart3DLegendRenderer.Legend != null && Chart3DLegendRenderer.Legend.EnableHighlight))
                {
                    Chart3DHighlightModule = new Chart3DHighlight(this);
                    Chart3DHighlightModule.StyleRender = HighlightStyle;
                    Chart3DHighlightModule.ReqPatterns = HighLightPatternCollection;
                }
            }
        }

        #endregion

        #region Method for Refresh chart3D on property dynamic change and load the static design baased on need.

        /// <summary>
        /// Recalculates axes, series fields and data, measures any new text, then redraws; this
        /// method returns void, and errors from script disconnects or disposal are ignored.
        /// </summary>
        internal async void RefreshChart()
        {
            try
            {
                this.InitiChart3DAxis();
                this.Chart3DSeriesRendererContainer?.InitSeriesRendererFields();
                this.ProcessChart3DData();
                await this.GetChart3DOtherLanguageCharSize(updateDataSource).ConfigureAwait(true);
                // Marks the chart as refreshed while it redraws, which lets GetChart3DPoints
                // ignore errors from series that are updating their data source; cleared after
                // the redraw so later collection changes reach RefreshSeries again.
                isRefreshed = true;
                this.UpdateRenderers();
                isRefreshed = false;
            }
            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
        }

        internal async void ProcessOnChart3DLayoutChange()
        {
            if (!IsDisposed && IsRendered)
            {
                // Requests within 10 ms of the previous one are dropped; an accepted request raises
                // the flag (mouse input is ignored meanwhile), waits 10 ms on the renderer's
                // dispatcher and then prerenders, refreshes, updates templates and re-sends
                // interaction data.
                if (previousRequestTime == DateTime.MinValue || (DateTime.Now - previousRequestTime).TotalMilliseconds > 10)
                {
                    isLayoutChange = true;
                    previousRequestTime = DateTime.Now;
                    await Task.Delay(10).ConfigureAwait(true);
                    this.Prerender();
                    this.RefreshChart();
                    UpdateChart3DDatalabelTemplate();
                    this.SetChart3DUserIntaeractionBase();
                    isLayoutChange = false;
                }
            }
        }

        #endregion

        #region Delay Animation / Layout Change

        private async Task PerformChart3DDelayAnimation()
        {
            if (ShouldAnimateChart3DSeries && !IsDisposed) // Ensure animation is allowed
            {
                // Shares previousRequestTime with the layout methods, so a layout request within
                // 100 ms also suppresses this animation, and ShouldAnimateChart3DSeries then stays
                // set.
                if (previousRequestTime == DateTime.MinValue || (DateTime.Now - previousRequestTime).TotalMilliseconds > 100)
                {
                    previousRequestTime = DateTime.Now; // Update last execution time
                    await Task.Delay(100).ConfigureAwait(false); // Delay execution by 100ms
                    var animationInfo = new List<Chart3DInitialAnimationInfo>();
                    this.Chart3DSeriesRendererContainer?.PerformChart3DAnimation(animationInfo);
                    try
                    {
                        if (!this.IsDisposed)
                        {
                            await this.InvokeMethod("sfBlazor.Chart3D.doInitial3DAnimation", new object[] { animationInfo }).ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
                    
                    ShouldAnimateChart3DSeries = false;
                }
            }
        }

        // created for checking whether the Layout Changes run in each and every few milliseconds(i.e not thresold time)
        internal async void DelayChart3DLayoutChange()
        {
            if (!IsDisposed)
            {
                // Drops calls within 100 ms of the previous request; an accepted call waits 100
                // ms, redraws without sending data and then sends interaction data itself.
                if (this.previousRequestTime == DateTime.MinValue || (DateTime.Now - this.previousRequestTime).TotalMilliseconds > 100)
                {
                    isLayoutChange = true;
                    this.previousRequestTime = DateTime.Now;
                    await Task.Delay(100).ConfigureAwait(true);
                    this.OnChart3DLayoutChange();
                    this.SetChart3DUserIntaeractionBase();
                    isLayoutChange = false;
                }
            }
        }

        #endregion

        #region Render Elements on interactions
        internal void InitializeStaticChart3D()
        {
            // Sizes are only computed here while none has been set yet.
            if (!this.isSizeSet)
            {
                this.CalculateChart3DAvailableSize();
                this.SetChart3DInitialRect();
            }
        }

        /// <summary>
        /// Prepares the 3D view from the current angles and size, then redraws only the view
        /// renderer.
        /// </summary>
        internal void InitializeChart3DViewRendering()
        {
            this.Chart3DGraphicsRenderer?.PrepareView(this.PerspectiveAngle, this.Depth, this.RotationAngle, this.TiltAngle, this.AvailableSize, this);
            this.Chart3DViewRenderer?.HandleChartSizeChange(this.InitialRect);
            this.Chart3DViewRenderer?.ProcessRenderQueue();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override void OnInitialized()
        {
            // Runs after the first parameters are set, so Theme already holds the supplied value
            // when the theme style is built.
            base.ScriptModules = SfScriptModules.SfChart3D;
            SvgRenderer = new SvgRendering();
            Chart3DThemeStyle = Chart3DHelper.GetChart3DThemeStyle(this.Theme.ToString());
            TabColor = Chart3DThemeStyle.TabColor;
            InitiChart3DPrivateVariables();
            base.OnInitialized();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                // The measuring and first layout block runs while no size is stored; once
                // AvailableSize or InitialRect is set it is skipped on later renders.
                if (!isSizeSet)
                {
                    // Character widths are measured before the host bounds and the layout, because
                    // layout uses them for text sizes.
                    await SetChart3DCharSize().ConfigureAwait(true);
                    await GetChart3DElementOffset("sfBlazor.Chart3D.get3DParentElementBoundsById").ConfigureAwait(true);
                    CalculateChart3DAvailableSize();
                    SetChart3DInitialRect();
                    SetChart3DSvgDimension("sfBlazor.Chart3D.set3DSvgDimensions");
                    await GetChart3DRemoteData().ConfigureAwait(true);
                    InitChart3DPrivateVariable();
                    InitChart3DModules();
                    // Containers are prerendered again when any container has no renderers or when
                    // the axis renderer count differs from the number of registered axes.
                    if (Chart3DAxisRendererContainer?.Renderers.Count == 0 || Chart3DColumnRendererContainer?.Renderers.Count == 0 || Chart3DRowRendererContainer?.Renderers.Count == 0 ||
                        Chart3DAxisRendererContainer?.Renderers.Count != Chart3DAxisRendererContainer?.Axes.Count)
                    {
                        RenderChart3DFrame();
                    }
                    await CalculateChart3DSecondaryElementPosition().ConfigureAwait(true);
                    await PerformChart3DLayout().ConfigureAwait(true);
                    TriggerChart3DLoadedEvent();
                    await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
                    isLayoutChange = false;
                    if (Chart3DLegendRenderer != null && !string.IsNullOrEmpty(Chart3DLegendRenderer.KeyboardFocusTarget))
                    {
                        try
                        {
                            if (!IsDisposed)
                            {
                                await this.InvokeMethod<bool>("sfBlazor.Chart3D.focusTarget3D", false, new object[] { Chart3DLegendRenderer.KeyboardFocusTarget }).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
                    }
                    // On later renders with a stored size, existing selections are removed and
                    // drawn again.
                    if (!firstRender && isSizeSet && Chart3DSelectionModule != null && SelectedDataIndexes.Count > 0)
                    {
                        Chart3DSelectionModule.RemoveSelectedElements();
                        Chart3DSelectionModule.InvokeSelection();
                    }
                }
                if (IsScriptLoaded)
                {
                    if (Chart3DTooltipSettings.Enable)
                    {
                        // The template is moved out of the tooltip settings and the settings copy
                        // cleared, so it is taken only once.
                        Chart3DTooltipTemplate = Chart3DTooltipSettings.Chart3DTooltipTemplate != null ? Chart3DTooltipSettings.Chart3DTooltipTemplate : Chart3DTooltipTemplate;
                        Chart3DTooltipSettings.Chart3DTooltipTemplate = null;
                    }
                    SetChart3DUserIntaeractionBase();
                }
            }
            catch
            {
                // Exceptions propagate while the chart is live and are swallowed after disposal.
                if (!IsDisposed)
                {
                    throw;
                }
            }
        }

        internal override async Task OnAfterScriptRendered()
        {
            try
            {
                // Set first so setters running during this method may create modules and send
                // options.
                IsScriptLoaded = true;
                if (!IsDimensionContainsPixel())
                {
                    string getElementBounds = "sfBlazor.Chart3D.get3DParentElementBoundsById";
                    try
                    {
                        if (!IsDisposed)
                        {
                            var elementBound = await InvokeMethod<DomRect>(getElementBounds, false, new object[] { ID }).ConfigureAwait(true);
                            if (elementBound != null)
                            {
                                ElementOffset = elementBound;
                                Size oldSize = new Size(AvailableSize.Width, AvailableSize.Height);
                                CalculateChart3DAvailableSize();
                                SetChart3DSvgDimension("sfBlazor.Chart3D.set3DSvgDimensions");
                                // The layout is only redrawn when the measured size differs from
                                // the stored one.
                                if (oldSize.Width != AvailableSize.Width || oldSize.Height != AvailableSize.Height)
                                {
                                    OnChart3DLayoutChange();
                                }
                            }
                        }
                    }
                    catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
                }
                else
                {
                    SetChart3DSvgDimension("sfBlazor.Chart3D.set3DSvgDimensions");
                }
                await CalculateChart3DSecondaryElementPosition().ConfigureAwait(true);
                // The reference passed to initialize3D lets the script call the JSInvokable
                // methods on this instance.
                ChartDotNetReference = DotNetObjectReference.Create<object>(this);
                // Points and axes are collected before initialize3D so the arrays sent match the
                // current layout.
                GetChart3DPoints();
                if (Chart3DTooltipSettings.Chart3DTooltipTemplate != null)
                {
                    // The template must be in Chart3DTooltipTemplate before GetTemplateOptions
                    // runs, since that method returns early when it is null.
                    Chart3DTooltipTemplate = Chart3DTooltipSettings.Chart3DTooltipTemplate;
                    GetTemplateOptions();
                    Chart3DTooltipSettings.Chart3DTooltipTemplate = null;
                }

                Chart3DSeriesRendererContainer?.SetGlobalizationValues();
                if (Chart3DSeriesRendererContainer != null)
                {
                    try
                    {
                        if (!IsDisposed)
                        {
                            await this.InvokeMethod("sfBlazor.Chart3D.initialize3D", new object[] { dataId, Element, ChartDotNetReference, Get3DInstance(), GetChart3DInteractionBase(), Chart3DAxes.ToArray(), Chart3DSeries.ToArray(), Chart3DSeriesRendererContainer.DateValuePairs, Chart3DSeriesRendererContainer.NumberValuePairs }).ConfigureAwait(true);
                        }
                    }
                    catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
                }
                await GetChart3DBrowserDeviceInfo().ConfigureAwait(true);
                UpdateChart3DDatalabelTemplate();
                await PerformChart3DAnimation().ConfigureAwait(true);
                // Selection is applied last, after animation has been started, so selected shapes
                // exist to be styled.
                PerformChart3DSelection();
            }
            catch
            {
                if (!IsDisposed)
                {
                    throw;
                }
            }
        }

        private void SetChart3DContainerSize()
        {
            CalculateChart3DAvailableSize();
            SetChart3DInitialRect();
        }

        /// <summary>
        /// With AvailableSize 600 by 450, margins unset, no device mode and a 1 px border: X is 10,
        /// Y is 10, width is 600 minus 21, or 579, and height is 450 minus 21.25, or 428.75.
        /// </summary>
        private void SetChart3DInitialRect()
        {
            var borderWidth = Chart3DBorderRenderer?.ChartBorder?.Width ?? 0;
            // Each margin side defaults to 5 in device mode and 10 otherwise when it is NaN.
            double width = AvailableSize.Width - ((!double.IsNaN(this.Chart3DMargin.Left) ? this.Chart3DMargin.Left : (base.SyncfusionService.IsDeviceMode ? 5 : 10)) +
                (!double.IsNaN(this.Chart3DMargin.Right) ? this.Chart3DMargin.Right : (base.SyncfusionService.IsDeviceMode ? 5 : 10)) +
                borderWidth);
            double height = AvailableSize.Height - ((!double.IsNaN(this.Chart3DMargin.Top) ? this.Chart3DMargin.Top : (base.SyncfusionService.IsDeviceMode ? 5 : 10)) +
                (!double.IsNaN(this.Chart3DMargin.Bottom) ? this.Chart3DMargin.Bottom : (base.SyncfusionService.IsDeviceMode ? 5 : 10)) +
                borderWidth + 0.25);
            this.InitialRect = new Rect()
            {
                X = !double.IsNaN(this.Chart3DMargin.Left) ? this.Chart3DMargin.Left : (base.SyncfusionService.IsDeviceMode ? 5 : 10),
                Y = !double.IsNaN(this.Chart3DMargin.Top) ? this.Chart3DMargin.Top : (base.SyncfusionService.IsDeviceMode ? 5 : 10),
                Width = width,
                Height = height,
            };
        }

        private string GetDirection()
        {
            // Right-to-left layout follows the service option.
            return base.SyncfusionService.options.EnableRtl ? "rtl" : string.Empty;
        }

        private string SetChartContainerStyle()
        {
            string style = string.Empty;
            // Touch actions are disabled whenever selection or highlight is on.
            bool disableTouchAction = this.SelectionMode != SelectionMode.None || this.HighlightMode != HighlightMode.None;
            style += "touch-action: " + (disableTouchAction ? "none;" : "element;");
            style += "-ms-touch-action: " + (disableTouchAction ? "none;" : "element;");
            return style + "-ms-user-select: none; user-select: none; webkit-user-select: none; position: relative; display: block; overflow: hidden;";
        }

        internal string GetChart3DSvgId()
        {
            return this.ID + "_svg";
        }

        private string GetChart3DSvgHeight()
        {
            double svgHeight;
            // Empty Height defaults to 450; a non-positive parsed value falls back to the
            // available height, and a null size gives "0px".
            svgHeight = !string.IsNullOrEmpty(this.Height) ? Chart3DHelper.StringToNumber((this.Height), this.ElementOffset.Height) : 450;
            return AvailableSize != null ? Convert.ToString(svgHeight > 0 ? svgHeight : AvailableSize.Height, CultureInfo.InvariantCulture) + "px" : "0px";
        }

        private string GetChart3DSvgWidth()
        {
            double svgWidth;
            // Empty Width defaults to 600, with the same fallbacks as the height.
            svgWidth = !string.IsNullOrEmpty(this.Width) ? Chart3DHelper.StringToNumber(this.Width, this.ElementOffset.Width) : 600;
            return AvailableSize != null ? Convert.ToString(svgWidth > 0 ? svgWidth : AvailableSize.Width, CultureInfo.InvariantCulture) + "px" : "0px";
        }

        private void CalculateChart3DAvailableSize()
        {
            double elementHeight, elementWidth;
            // Only the literal string "null" selects the 450 by 450 defaults; for other values
            // StringToNumber resolves them against the element offset.
            elementHeight = this.Height != "null" ? Chart3DHelper.StringToNumber(this.Height, this.ElementOffset.Height) : 450;
            elementWidth = this.Width != "null" ? Chart3DHelper.StringToNumber(this.Width, this.ElementOffset.Width) : 600;
            // A non-positive parsed dimension keeps the previous available value for that side.
            AvailableSize = new Size(elementWidth > 0 ? elementWidth : AvailableSize.Width, elementHeight > 0 ? elementHeight : AvailableSize.Height);
        }

        private void ProcessChart3DRenderQueue()
        {
            foreach (Chart3DRenderer renderer in this.Chart3DRenderers)
            {
                renderer.ProcessRenderQueue();
            }
        }

        internal async Task PerformChart3DLayout()
        {
            this.InitiChart3DAxis();
            // Layout runs only when a size exists and no subcomponent is still pending; otherwise
            // only the axes are reassigned.
            if (this.isSizeSet && this.pendingParametersSetCount == 0)
            {
                this.ProcessChart3DData();
                await this.GetChart3DOtherLanguageCharSize(updateDataSource).ConfigureAwait(false);
                this.SetChart3DContainerSize();

                Rect rect = InitialRect;
                foreach (Chart3DRenderer renderer in this.Chart3DRenderers)
                {
                    renderer.HandleChartSizeChange(rect);
                }

                // Set before the first render queue runs, which enables later redraws through
                // OnChart3DLayoutChange.
                this.IsChart3DFirstRender = true;
                this.Chart3DGraphicsRenderer?.PrepareView(this.PerspectiveAngle, this.Depth, this.RotationAngle, this.TiltAngle, this.AvailableSize, this);
                this.ProcessChart3DRenderQueue();
            }
        }

        private async Task SetChart3DCharSize()
        {
            await this.GetChart3DCharSizeList(SetChart3DFontKeys()).ConfigureAwait(false);
        }

        private void TriggerChart3DLoadedEvent()
        {
            DataVizCommonHelper.InvokeEvent<Chart3DCreatedEventArgs>(this.Created, new Chart3DCreatedEventArgs() { Name = "Created" });
        }

        #endregion

        #region Property changes.

        /// <summary>
        /// Sends the selection and highlight options when either module exists; with neither, the
        /// options call is skipped but a true flag still asks the script to re-select data indexes.
        /// This method returns void, so setters do not wait for it.
        /// </summary>
        private async void CallJSInteropForChart3DSelectionHighlightOption(bool isSelectionModule = false)
        {
            try
            {
                if (this.Chart3DHighlightModule != null)
                {
                    if (!IsDisposed)
                    {
                        await this.InvokeMethod("sfBlazor.Chart3D.set3DHighlightSelectionOptions", new object[] { dataId, GetChart3DInteractionBase() }).ConfigureAwait(false);
                    }
                }
                else if (this.Chart3DSelectionModule != null)
                {
                    if (!IsDisposed)
                    {
                        await this.InvokeMethod("sfBlazor.Chart3D.set3DHighlightSelectionOptions", new object[] { dataId, GetChart3DInteractionBase() }).ConfigureAwait(false);
                    }
                }
                if (isSelectionModule)
                {
                    if (!IsDisposed)
                    {
                        await this.InvokeMethod("sfBlazor.Chart3D.select3DDataIndex", new object[] { dataId }).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception ex) when (ex is System.ObjectDisposedException || ex is System.InvalidOperationException || ex is System.Threading.Tasks.TaskCanceledException || ex is JSDisconnectedException) { }
        }

        private async void OnChart3DDimensionChanged()
        {
            this.CalculateChart3DAvailableSize();
            // The redraw waits until the series container has finished prerendering.
            if (this.Chart3DSeriesRendererContainer != null && !this.Chart3DSeriesRendererContainer.ContainerPrerender)
            {
                foreach (Chart3DSeriesRenderer renderer in this.Chart3DSeriesRendererContainer.Renderers.ToArray())
                {
                    // Any series renderer without both axes stops the whole method, since layout
                    // needs both.
                    if (renderer.XAxisRenderer == null || renderer.YAxisRenderer == null)
                    {
                        return;
                    }
                }
                this.InitiChart3DAxis();
                this.OnChart3DLayoutChange();
                // The interaction data is re-sent only when a size exists and the script has
                // loaded.
                if (isSizeSet && IsScriptLoaded)
                {
                    this.SetChart3DUserIntaeractionBase();
                }

            }
            return;
        }

        private void OnChart3DDataCollectionChanged(object source, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (this.Chart3DSeriesRendererContainer != null)
            {
                foreach (Chart3DSeriesRenderer renderer in this.Chart3DSeriesRendererContainer.Renderers)
                {
                    // Collection changes are forwarded to every series, which decides whether they
                    // affect its own data.
                    renderer.Series?.DataCollectionChanged(source, e);
                }
            }
        }

        private void OnChart3DPropertyChanged(object source, PropertyChangedEventArgs e)
        {
            if (this.Chart3DSeriesRendererContainer != null)
            {
                foreach (Chart3DSeriesRenderer renderer in this.Chart3DSeriesRendererContainer.Renderers)
                {
                    renderer.Series?.PropertyChanged(source, e);
                }
            }
        }

        private async void OnChart3DQueryChanged()
        {
            // Data is fetched with the new query before each series renderer swaps in the new view
            // data and reloads.
            await this.GetChart3DRemoteData().ConfigureAwait(false);
            if (this.Chart3DSeriesRendererContainer != null)
            {
                foreach (Chart3DSeriesRenderer renderer in this.Chart3DSeriesRendererContainer.Renderers)
                {
                    renderer.UpdateCurrentViewData(this.Chart3DSeriesRendererContainer.Data);
                    await renderer.UpdateSeriesData(true).ConfigureAwait(false);
                }
            }
        }

        private void OnChart3DThemeChanged()
        {
            // Parts restyle in order: border, title, axes, series, then legend.
            Chart3DBorderRenderer?.OnChart3DThemeChanged();
            Chart3DTitleRenderer?.OnChart3DThemeChanged();
            Chart3DAxisRendererContainer?.OnChart3DThemeChanged();
            Chart3DSeriesRendererContainer?.OnChart3DThemeChanged();
            Chart3DLegendRenderer?.OnChart3DThemeChanged();
        }

        #endregion
    }
}
