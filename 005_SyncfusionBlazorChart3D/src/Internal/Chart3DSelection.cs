/*
 * Selection and highlight of series and points. The browser script marks the chosen elements (by
 * their "-series-N-point-M" ids) with the classes styled here, and reports a changed selection
 * back through SfChart3D.Chart3DSelectionChange; the selection module keeps the selected indexes
 * and raises SelectionChanged. Patterns (when a pattern is chosen) are written as SVG pattern
 * definitions filled with each series' colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    public abstract class Chart3DInteractionBase
    {
        protected Chart3DInteractionBase(SfChart3D chart)
        {
            Chart = chart;
        }

        protected SfChart3D Chart { get; }

        /// <summary>
        /// ApppendSelectionPattern hands ReqPatterns to this component. When it is null, the
        /// patterns are built but not rendered.
        /// </summary>
        internal SelectionStyleComponent StyleRender { get; set; }

        internal List<PatternOptions> ReqPatterns { get; set; } = new List<PatternOptions>();

        protected abstract string Kind { get; }

        protected abstract SelectionPattern Pattern { get; }

        protected abstract StyleElement StyleInstance { get; }

        /// <summary>The CSS of the marked and dimmed elements, and one pattern per visible series when a pattern is chosen.</summary>
        internal void CallSeriesStyles(bool ShouldSetPathOption = true)
        {
            // The list is recreated if null and cleared first, so patterns do not pile up across
            // calls.
            ReqPatterns ??= new List<PatternOptions>();
            ReqPatterns.Clear();
            if (Pattern != SelectionPattern.None)
            {
                foreach (Chart3DSeriesRenderer renderer in Chart.Chart3DVisibleSeriesRenderers)
                {
                    // The id joins the chart id, pattern name, kind and series index. For example,
                    // chart c1 highlighting series 2 gives c1_{pattern}_Highlight_2.
                    ReqPatterns.Add(new PatternOptions { Id = Chart.ID + "_" + Pattern + "_" + Kind + "_" + renderer.Index, Pattern = Pattern.ToString(), Color = renderer.Interior ?? string.Empty, Opacity = 1 });
                }
            }
            // Only highlight with a HighlightColor set adds a fill rule; selection keeps the
            // element's own fill.
            string color = Kind == "Highlight" && !string.IsNullOrEmpty(Chart.HighlightColor) ? "fill:" + Chart.HighlightColor + ";" : string.Empty;
            // For selection on chart c1 this writes "#c1 .e-chart3d-selection { opacity:1; } #c1
            // .e-chart3d-selection-dimmed { opacity:0.3; }".
            StyleInstance?.SetStyle("#" + Chart.ID + " .e-chart3d-" + Kind.ToLowerInvariant() + " { " + color + "opacity:1; } #" + Chart.ID + " .e-chart3d-" + Kind.ToLowerInvariant() + "-dimmed { opacity:0.3; }");
        }

        internal void ApppendSelectionPattern()
        {
            StyleRender?.Refresh(ReqPatterns);
        }

        internal void PropertyChanged()
        {
            // Styles run first because CallSeriesStyles rebuilds ReqPatterns, which the next call
            // then renders.
            CallSeriesStyles();
            ApppendSelectionPattern();
        }
    }

    public class Chart3DSelection : Chart3DInteractionBase
    {
        public Chart3DSelection(SfChart3D chart)
            : base(chart)
        {
            // Starts from a copy of the chart's indexes. Edits to this list do not reach the chart
            // until RedrawSelection copies them back.
            SelectedDataIndexes = chart?.SelectedDataIndexes?.ToList() ?? new List<Chart3DSelectedDataIndex>();
        }

        internal List<Chart3DSelectedDataIndex> SelectedDataIndexes { get; set; }

        protected override string Kind => "Selection";

        protected override SelectionPattern Pattern => Chart.SelectionPattern;

        protected override StyleElement StyleInstance => Chart.Chart3DSelectionStyleInstance;

        internal void InvokeSelection()
        {
            CallSeriesStyles();
            RedrawSelection();
        }

        /// <summary>Hands the selected indexes to the script, which marks their elements.</summary>
        internal void RedrawSelection()
        {
            // The chart always receives a copy. The script runs only when it is loaded and the
            // chart is not disposed, and its task is discarded rather than awaited.
            Chart.SelectedDataIndexes = SelectedDataIndexes.ToList();
            if (Chart.IsScriptLoaded && !Chart.IsDisposed)
            {
                Chart.SetChart3DUserIntaeractionBase();
                _ = Chart.InvokeMethod("sfBlazor.Chart3D.select3DDataIndex", new object[] { Chart.dataId });
            }
        }

        internal void RemoveSelectedElements()
        {
            if (Chart.IsScriptLoaded && !Chart.IsDisposed)
            {
                // Makes the same script call as RedrawSelection, but does not copy the indexes to
                // the chart first.
                _ = Chart.InvokeMethod("sfBlazor.Chart3D.select3DDataIndex", new object[] { Chart.dataId });
            }
        }

        internal void SelectionModeChanged()
        {
            // A mode change empties the selection and pushes the empty set to the script.
            SelectedDataIndexes.Clear();
            RedrawSelection();
        }

        internal void OnPropertyChanged()
        {
            // Without multi-selection only the first index is kept. For example, [series 0 point
            // 1, series 1 point 2] becomes [series 0 point 1].
            if (!Chart.AllowMultiSelection && SelectedDataIndexes.Count > 1)
            {
                SelectedDataIndexes = SelectedDataIndexes.Take(1).ToList();
            }
            RedrawSelection();
        }

        /// <summary>Keeps the selection the script reports and raises SelectionChanged.</summary>
        internal void TriggerSelectionComplete(List<PointXY> points)
        {
            // A null list means nothing is selected. Each point's SeriesIndex becomes Series and
            // its PointIndex becomes Point.
            SelectedDataIndexes = (points ?? new List<PointXY>()).Select(p => new Chart3DSelectedDataIndex { Series = p.SeriesIndex, Point = p.PointIndex }).ToList();
            Chart.SelectedDataIndexes = SelectedDataIndexes.ToList();
            // The event arguments get their own copy of the indexes.
            var args = new Chart3DSelectionChangedEventArgs { Name = "SelectionChanged", SelectedDataValues = SelectedDataIndexes.ToList() };
            DataVizCommonHelper.InvokeEvent(Chart.SelectionChanged, args);
        }
    }

    public class Chart3DHighlight : Chart3DInteractionBase
    {
        public Chart3DHighlight(SfChart3D chart)
            : base(chart)
        {
        }

        protected override string Kind => "Highlight";

        protected override SelectionPattern Pattern => Chart.HighlightPattern;

        protected override StyleElement StyleInstance => Chart.Chart3DHighlightStyleInstance;

        internal void InvokeHighlight()
        {
            CallSeriesStyles();
        }
    }
}
