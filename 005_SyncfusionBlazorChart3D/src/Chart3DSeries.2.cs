/*
 * Loads the rows a series plots and keeps them as its current view data. Remote sources go through
 * the chart's persisted-data step, which fills in the data and the shared table. Local collections
 * are aggregated on the Y field, adapted to the value type and sorted by the renderer. The other
 * members hide or show a series' data labels when its legend item is clicked. They keep the
 * chart's list of series with hidden labels and its list of template ids in step, and they force
 * the series container to render again while clearing each axis's list of series renderers.
 */
using Microsoft.AspNetCore.Components;
using System.Text.Json.Serialization;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Internal;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace Syncfusion.Blazor.Chart3D
{
    /// <summary>
    /// Defines the Series of the chart3D
    /// </summary>
    public partial class Chart3DSeries : AxisBase
    {
        /// <summary>
        /// Get the data from the data source.
        /// </summary>
        /// <returns>A task that represents the get data method IEnumerable objects.</returns>
        internal async Task<IEnumerable<object>?> UpdateSeriesData()
        {
            // DataOptions goes into AddOnPersistData and is read back afterwards, so Data and
            // Table hold the fetched rows only after the await.
            if (Chart3D is not null && IsRemoteData())
            {
                DataOptions dataOptions = new()
                {
                    Table = Chart3D.Table,
                    Data = DataSource,
                    DataManager = DataManager,
                    Query = Query
                };
                await Chart3D.AddOnPersistData(dataOptions, Key);
                CurrentViewData = dataOptions.Data;
                Chart3D.Table = dataOptions.Table;
                return CurrentViewData;
            }
            else if (DataSource is not null && (DataSource is IEnumerable<object> or IJsonDataSource) && !string.IsNullOrEmpty(YName))
            {
                // A cached non-empty view is returned as it is; local data is aggregated and
                // sorted again only when the view is null or empty.
                if (CurrentViewData is null || !CurrentViewData.Any())
                {
                    CurrentViewData = DataOperations.PerformSorting(DataService.AdaptorModifications(DataService.PerformAggregation(DataSource, Chart3D, YName, ValueType), ValueType), Renderer);
                }

                return CurrentViewData;
            }
            // Null means there is no chart for remote data, no enumerable or JSON source, or no
            // YName to aggregate on.
            return null;
        }
        /// <summary>
        /// Unlike UpdateSeriesData, this always recomputes local data and returns nothing; Chart3D
        /// is dereferenced without a null check on the remote path.
        /// </summary>
        internal async Task GetData()
        {
            if (IsRemoteData())
            {
                DataOptions dataOptions = new()
                {
                    Table = Chart3D!.Table,
                    Data = DataSource,
                    DataManager = DataManager,
                    Query = Query
                };
                await Chart3D.AddOnPersistData(dataOptions, Key);
                // A null remote result becomes an empty sequence, so callers that use Any() or
                // Count() on CurrentViewData get no rows instead of null.
                CurrentViewData = dataOptions.Data ?? Enumerable.Empty<object>();
                Chart3D.Table = dataOptions.Table;
            }
            else
            {
                if (DataSource is not null && (DataSource is IEnumerable<object> or IJsonDataSource) && !string.IsNullOrEmpty(YName))
                {
                    CurrentViewData = DataOperations.PerformSorting(DataService.AdaptorModifications(DataService.PerformAggregation(DataSource, Chart3D, YName, ValueType), ValueType), Renderer);
                }
            }
        }

        internal void DisableDataLabelOnLegendClick()
        {
            if (DataLabel.Visible)
            {
                // Records this series index so that EnableDataLabelOnLegendClick can tell that its
                // labels were hidden by the legend and not by configuration.
                Chart3D!.DataLabelVisibleIndex.Add(Index);
                DataLabel.Visible = false;
                if (DataLabel.Renderer!.SeriesTemplateID.Count > 0 && Chart3D.TemplateId.Count > 0)
                {
                    // Only the first template id of this series is taken out of the chart's
                    // template list.
                    int index = Chart3D.TemplateId.IndexOf(DataLabel.Renderer.SeriesTemplateID[0]);
                    if (index > -1)
                    {
                        Chart3D.TemplateId.Remove(DataLabel.Renderer.SeriesTemplateID[0]);
                    }
                }
            }
        }

        internal void EnableDataLabelOnLegendClick()
        {
            DataLabel.Visible = true;
            // The visible flag is always restored, but axes render again only if this index was
            // recorded when the legend hid the labels.
            if (Chart3D!.DataLabelVisibleIndex.Count > 0)
            {
                int visibleIndex = Chart3D.DataLabelVisibleIndex.IndexOf(Index);
                if (visibleIndex > -1)
                {
                    Chart3D.DataLabelVisibleIndex.Remove(Index);
                    Chart3D.Chart3DAxisRendererContainer?.RenderAxes();
                }
            }
        }

        internal void UpdateSeriesCollection()
        {
            // Requests a forced render of every series, then empties each axis's list of series
            // renderers.
            Chart3D!.Chart3DSeriesRendererContainer?.ForceRenderSeries();
            if (Chart3D!.Chart3DAxisRendererContainer is not null)
            {
                foreach (Chart3DAxisRenderer axis in Chart3D.Chart3DAxisRendererContainer.Axes)
                {
                    axis.SeriesRenderer.Clear();
                }
            }
        }
    }
}
