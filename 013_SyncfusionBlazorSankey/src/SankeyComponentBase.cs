/*
 * Base of the configuration children (settings, margins and text styles). Each child reaches the
 * chart through the cascading SfSankey and hands itself over under its own type name, once when
 * it is first initialised and again whenever a setter sees a changed value.
 */
namespace Syncfusion.Blazor.Sankey
{
    using Microsoft.AspNetCore.Components;
    using Syncfusion.Blazor.Sankey.Internal;

    public class SankeyComponentBase : ComponentBase
    {
        /// <summary>
        /// Blazor fills this from the nearest ancestor that cascades an SfSankey. Without such an
        /// ancestor it stays null, and every MarkAsChanged call does nothing, so the child's values
        /// never reach a chart.
        /// </summary>
        [CascadingParameter]
        internal SfSankey SankeyChart { get; set; }

        /// <summary>
        /// Blazor may run the parameter setters before the cascading value is assigned, so their
        /// MarkAsChanged calls can be lost. A setter also stays silent when a value equals its
        /// default: `&lt;SankeyMargin /&gt;` with no attributes calls none. This override makes
        /// sure the chart receives the child once with its initial values.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            MarkAsChanged();
        }

        /// <summary>
        /// Passes this child to the chart, which stores it under the type name and redraws once it
        /// has rendered. Before the chart is known the call does nothing.
        /// </summary>
        protected void MarkAsChanged()
        {
            // GetType().Name is the runtime type, so a SankeyLegendTextStyle hands itself over as
            // "SankeyLegendTextStyle", not as SankeyBaseTextStyle. Renaming a subclass changes the
            // key the chart receives.
            SankeyChart?.UpdateComponent(GetType().Name, this);
        }
    }

    /// <summary>
    /// Font options shared by every text style child. Unset values are resolved from the theme by
    /// GetTextStyle.
    /// </summary>
    public class SankeyBaseTextStyle : SankeyComponentBase
    {
        /// <summary>
        /// The empty string is the "unset" state that Resolve fills from the theme. Resolve tests
        /// with IsNullOrEmpty, so a parameter given as null is also treated as unset.
        /// </summary>
        private string _fontFamily = string.Empty;
        private string _fontSize = string.Empty;
        private string _fontStyle = string.Empty;
        private string _fontWeight = string.Empty;
        private string _color = string.Empty;

        [Parameter]
        public string FontFamily
        {
            get { return _fontFamily; }
            // String != compares by value, so when the parent re-renders with the same text, the
            // chart is not notified again. Going from "" to null does count as a change, although
            // both resolve the same way.
            set { if (_fontFamily != value) { _fontFamily = value; MarkAsChanged(); } }
        }

        [Parameter]
        public string FontSize
        {
            get { return _fontSize; }
            set { if (_fontSize != value) { _fontSize = value; MarkAsChanged(); } }
        }

        [Parameter]
        public string FontStyle
        {
            get { return _fontStyle; }
            set { if (_fontStyle != value) { _fontStyle = value; MarkAsChanged(); } }
        }

        [Parameter]
        public string FontWeight
        {
            get { return _fontWeight; }
            set { if (_fontWeight != value) { _fontWeight = value; MarkAsChanged(); } }
        }

        [Parameter]
        public string Color
        {
            get { return _color; }
            set { if (_color != value) { _color = value; MarkAsChanged(); } }
        }

        /// <summary>
        /// The resolved style; the base has no theme source, so it returns its own values.
        /// </summary>
        public virtual ISankeyThemeTextStyle GetTextStyle()
        {
            // The plain base applies no theme, so unset properties stay unset here. It returns a
            // new object on each call, so changing the result does not change the child.
            return new SankeyThemeTextStyle { FontFamily = FontFamily, FontSize = FontSize, FontStyle = FontStyle, FontWeight = FontWeight, FontColor = Color };
        }

        /// <summary>
        /// The key under which character widths of this font are measured: weight_style_family.
        /// </summary>
        public string GetFontKey()
        {
            // GetTextStyle is virtual, so in the subclasses the key is built from theme-resolved
            // values, not raw parameters. FontSize and Color are not part of the key. Example:
            // weight "600", style "normal" and family "Roboto" give "600_normal_Roboto", whatever
            // the size.
            ISankeyThemeTextStyle style = GetTextStyle();
            return $"{style.FontWeight}_{style.FontStyle}_{style.FontFamily}";
        }

        /// <summary>
        /// Fills each unset property from the theme style.
        /// </summary>
        internal ISankeyThemeTextStyle Resolve(ISankeyThemeTextStyle themeTextStyle)
        {
            // Each property is resolved on its own. If FontFamily is "Arial" and FontSize is unset
            // while the theme's size is "14px", the result has "Arial" and "14px". When the chart
            // or its ThemeService is missing, themeTextStyle is null and unset properties come out
            // empty.
            return new SankeyThemeTextStyle
            {
                FontFamily = string.IsNullOrEmpty(FontFamily) ? (themeTextStyle?.FontFamily ?? string.Empty) : FontFamily,
                FontSize = string.IsNullOrEmpty(FontSize) ? (themeTextStyle?.FontSize ?? string.Empty) : FontSize,
                FontStyle = string.IsNullOrEmpty(FontStyle) ? (themeTextStyle?.FontStyle ?? string.Empty) : FontStyle,
                FontWeight = string.IsNullOrEmpty(FontWeight) ? (themeTextStyle?.FontWeight ?? string.Empty) : FontWeight,
                FontColor = string.IsNullOrEmpty(Color) ? (themeTextStyle?.FontColor ?? string.Empty) : Color
            };
        }
    }

    /// <summary>
    /// Font of the subtitle.
    /// </summary>
    public class SankeySubtitleStyle : SankeyBaseTextStyle
    {
        /// <summary>
        /// The theme style is read afresh on every call, so a theme change on the chart shows up
        /// the next time the style is resolved. The three other text-style children below work the
        /// same way, each with its own theme getter.
        /// </summary>
        public override ISankeyThemeTextStyle GetTextStyle() => Resolve(SankeyChart?.ThemeService?.GetSubtitleTextStyle);
    }

    /// <summary>
    /// Font of the legend item texts.
    /// </summary>
    public class SankeyLegendTextStyle : SankeyBaseTextStyle
    {
        public override ISankeyThemeTextStyle GetTextStyle() => Resolve(SankeyChart?.ThemeService?.GetLegendTextStyle);
    }

    /// <summary>
    /// Font of the legend title.
    /// </summary>
    public class SankeyLegendTitleStyle : SankeyBaseTextStyle
    {
        public override ISankeyThemeTextStyle GetTextStyle() => Resolve(SankeyChart?.ThemeService?.GetLegendTitleTextStyle);
    }

    /// <summary>
    /// Node labels: whether they show, and their font.
    /// </summary>
    public class SankeyLabelSettings : SankeyBaseTextStyle
    {
        /// <summary>
        /// Labels show by default. Writing Visible="true" equals the default, so the setter makes
        /// no call; the child still reaches the chart through OnInitialized.
        /// </summary>
        private bool _visible = true;

        [Parameter]
        public bool Visible
        {
            get { return _visible; }
            set { if (_visible != value) { _visible = value; MarkAsChanged(); } }
        }

        public override ISankeyThemeTextStyle GetTextStyle() => Resolve(SankeyChart?.ThemeService?.GetLabelTextStyle);
    }

    /// <summary>
    /// Space kept free around the chart.
    /// </summary>
    public class SankeyMargin : SankeyComponentBase
    {
        /// <summary>
        /// Each side defaults to 10. An explicit Left="10" is equal to it, so that setter does not
        /// notify the chart.
        /// </summary>
        private double _left = 10;
        private double _right = 10;
        private double _top = 10;
        private double _bottom = 10;

        [Parameter]
        public double Left { get { return _left; } set { if (_left != value) { _left = value; MarkAsChanged(); } } }

        [Parameter]
        public double Right { get { return _right; } set { if (_right != value) { _right = value; MarkAsChanged(); } } }

        [Parameter]
        public double Top { get { return _top; } set { if (_top != value) { _top = value; MarkAsChanged(); } } }

        [Parameter]
        public double Bottom { get { return _bottom; } set { if (_bottom != value) { _bottom = value; MarkAsChanged(); } } }
    }

    /// <summary>
    /// Space kept free around the legend.
    /// </summary>
    public class SankeyLegendMargin : SankeyComponentBase
    {
        /// <summary>
        /// Unlike the chart margin, the legend margin defaults to 0 on every side.
        /// </summary>
        private double _left;
        private double _right;
        private double _top;
        private double _bottom;

        [Parameter]
        public double Left { get { return _left; } set { if (_left != value) { _left = value; MarkAsChanged(); } } }

        [Parameter]
        public double Right { get { return _right; } set { if (_right != value) { _right = value; MarkAsChanged(); } } }

        [Parameter]
        public double Top { get { return _top; } set { if (_top != value) { _top = value; MarkAsChanged(); } } }

        [Parameter]
        public double Bottom { get { return _bottom; } set { if (_bottom != value) { _bottom = value; MarkAsChanged(); } } }
    }

    /// <summary>
    /// Chart-wide node options; a node's own values win over these.
    /// </summary>
    public class SankeyNodeSettings : SankeyComponentBase
    {
        private string _color = string.Empty;
        /// <summary>
        /// Padding defaults to 10 and Width to 20. Offset is 0 and Alignment is the enum's first
        /// member, Left, because neither field is initialised.
        /// </summary>
        private double _padding = 10;
        private double _width = 20;
        private double _offset;
        private double _opacity = 1;
        private SankeyNodeAlign _alignment;

        [Parameter]
        public string Color { get { return _color; } set { if (_color != value) { _color = value; MarkAsChanged(); } } }

        [Parameter]
        public double Padding { get { return _padding; } set { if (_padding != value) { _padding = value; MarkAsChanged(); } } }

        [Parameter]
        public double Width { get { return _width; } set { if (_width != value) { _width = value; MarkAsChanged(); } } }

        [Parameter]
        public double Offset { get { return _offset; } set { if (_offset != value) { _offset = value; MarkAsChanged(); } } }

        [Parameter]
        public double Opacity { get { return _opacity; } set { if (_opacity != value) { _opacity = value; MarkAsChanged(); } } }

        [Parameter]
        public SankeyNodeAlign Alignment { get { return _alignment; } set { if (_alignment != value) { _alignment = value; MarkAsChanged(); } } }
    }

    /// <summary>
    /// Chart-wide link options; NaN leaves an opacity to its default.
    /// </summary>
    public class SankeyLinkSettings : SankeyComponentBase
    {
        private string _color = string.Empty;
        /// <summary>
        /// Null means no colour type is chosen. The != comparison on nullable enums treats null and
        /// any value as different, so setting or clearing it notifies the chart.
        /// </summary>
        private SankeyColorType? _colorType;
        /// <summary>
        /// The opacities default to NaN. Because NaN != NaN is true, each assignment of NaN passes
        /// the setter's test and calls MarkAsChanged, even when the value has not changed.
        /// </summary>
        private double _opacity = double.NaN;
        private double _highlightOpacity = double.NaN;
        private double _inactiveOpacity = double.NaN;

        [Parameter]
        public string Color { get { return _color; } set { if (_color != value) { _color = value; MarkAsChanged(); } } }

        [Parameter]
        public SankeyColorType? ColorType { get { return _colorType; } set { if (_colorType != value) { _colorType = value; MarkAsChanged(); } } }

        [Parameter]
        public double Opacity { get { return _opacity; } set { if (_opacity != value) { _opacity = value; MarkAsChanged(); } } }

        [Parameter]
        public double HighlightOpacity { get { return _highlightOpacity; } set { if (_highlightOpacity != value) { _highlightOpacity = value; MarkAsChanged(); } } }

        [Parameter]
        public double InactiveOpacity { get { return _inactiveOpacity; } set { if (_inactiveOpacity != value) { _inactiveOpacity = value; MarkAsChanged(); } } }
    }

    /// <summary>
    /// The legend of node colours: placement, size, spacing, look and its margin and fonts.
    /// </summary>
    public class SankeyLegendSettings : SankeyComponentBase
    {
        private bool _visible = true;
        private bool _enableHighlight = true;
        private string _title = string.Empty;
        private bool _reverse;
        private bool _isInversed;
        /// <summary>
        /// Position starts at Auto. Width and Height are strings, left empty unless the markup sets
        /// them.
        /// </summary>
        private SankeyLegendPosition _position = SankeyLegendPosition.Auto;
        private string _width = string.Empty;
        private string _height = string.Empty;
        private double _padding = 8;
        private double _itemPadding = 8;
        private double _shapeWidth = 10;
        private double _shapeHeight = 10;
        private double _shapePadding = 8;
        /// <summary>
        /// Unlike the other colour fields, which start empty, the background has a concrete
        /// default, "transparent".
        /// </summary>
        private string _background = "transparent";
        private string _borderColor = string.Empty;
        private double _borderWidth;
        private double _opacity = 1;

        [Parameter]
        public bool Visible { get { return _visible; } set { if (_visible != value) { _visible = value; MarkAsChanged(); } } }

        [Parameter]
        public bool EnableHighlight { get { return _enableHighlight; } set { if (_enableHighlight != value) { _enableHighlight = value; MarkAsChanged(); } } }

        [Parameter]
        public string Title { get { return _title; } set { if (_title != value) { _title = value; MarkAsChanged(); } } }

        [Parameter]
        public bool Reverse { get { return _reverse; } set { if (_reverse != value) { _reverse = value; MarkAsChanged(); } } }

        [Parameter]
        public bool IsInversed { get { return _isInversed; } set { if (_isInversed != value) { _isInversed = value; MarkAsChanged(); } } }

        [Parameter]
        public SankeyLegendPosition Position { get { return _position; } set { if (_position != value) { _position = value; MarkAsChanged(); } } }

        [Parameter]
        public string Width { get { return _width; } set { if (_width != value) { _width = value; MarkAsChanged(); } } }

        [Parameter]
        public string Height { get { return _height; } set { if (_height != value) { _height = value; MarkAsChanged(); } } }

        [Parameter]
        public double Padding { get { return _padding; } set { if (_padding != value) { _padding = value; MarkAsChanged(); } } }

        [Parameter]
        public double ItemPadding { get { return _itemPadding; } set { if (_itemPadding != value) { _itemPadding = value; MarkAsChanged(); } } }

        [Parameter]
        public double ShapeWidth { get { return _shapeWidth; } set { if (_shapeWidth != value) { _shapeWidth = value; MarkAsChanged(); } } }

        [Parameter]
        public double ShapeHeight { get { return _shapeHeight; } set { if (_shapeHeight != value) { _shapeHeight = value; MarkAsChanged(); } } }

        [Parameter]
        public double ShapePadding { get { return _shapePadding; } set { if (_shapePadding != value) { _shapePadding = value; MarkAsChanged(); } } }

        [Parameter]
        public string Background { get { return _background; } set { if (_background != value) { _background = value; MarkAsChanged(); } } }

        [Parameter]
        public string BorderColor { get { return _borderColor; } set { if (_borderColor != value) { _borderColor = value; MarkAsChanged(); } } }

        [Parameter]
        public double BorderWidth { get { return _borderWidth; } set { if (_borderWidth != value) { _borderWidth = value; MarkAsChanged(); } } }

        [Parameter]
        public double Opacity { get { return _opacity; } set { if (_opacity != value) { _opacity = value; MarkAsChanged(); } } }

        /// <summary>
        /// Margin, TextStyle and TitleStyle are plain properties with no [Parameter] attribute and
        /// no change check. Assigning them does not call MarkAsChanged.
        /// </summary>
        public SankeyLegendMargin Margin { get; set; }

        public SankeyLegendTextStyle TextStyle { get; set; }

        public SankeyLegendTitleStyle TitleStyle { get; set; }
    }
}
