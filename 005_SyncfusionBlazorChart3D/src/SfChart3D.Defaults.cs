/*
 * What the chart needs before its first render and no other file sets: the lists and holders it
 * reads without null checks (renderers, axes and series payloads, offsets, margin, tooltip settings,
 * selected indexes, visible series, colour names), and the data result of a remote query.
 */
using System.Collections.Generic;
using Syncfusion.Blazor.Chart3D.Internal;

namespace Syncfusion.Blazor.Chart3D
{
    public partial class SfChart3D
    {
        public SfChart3D()
        {
            Chart3DRenderers = new List<Chart3DRenderer>();
            Chart3DVisibleSeriesRenderers = new List<Chart3DSeriesRenderer>();
            Chart3DPolygons = new List<Chart3DPolygon>();
            Chart3DTransformRenderer = new Chart3DTransformRenderer();
            Chart3DBasicRenderer = new Chart3DBasicRenderer();
            Chart3DAxes = new List<IChart3DAxis>();
            Chart3DSeries = new List<IChart3DSeries>();
            ElementOffset = new DomRect();
            SvgElementOffset = new DomRect();
            SecondaryElementOffset = new DomRect();
            Chart3DMargin = new Chart3DMargin();
            Chart3DTooltipSettings = new Chart3DTooltipSettings();
            SelectedDataIndexes = new List<Chart3DSelectedDataIndex>();
            SelectionPatternCollection = new List<PatternOptions>();
            HighLightPatternCollection = new List<PatternOptions>();
            Colors = new Dictionary<string, string>();
            palettes = System.Array.Empty<string>();
            AvailableSize = new Size(600, 450);
            dataId = Syncfusion.Blazor.Internal.SfBaseUtils.GenerateID("chart3d");
            depth = 50;
            wallSize = 2;
            perspectiveAngle = 90;
            enableSideBySidePlacement = true;
            isSizeSet = false;
        }

        /// <summary>The records of the last data manager query.</summary>
        internal dynamic Result { get; set; }

        /// <summary>The record count of the last data manager query.</summary>
        internal int Count { get; set; }
    }
}
