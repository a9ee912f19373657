/*
 * Connects pointer hit testing to the tooltip component. It finds the node under a point or
 * resolves a link from its element id, then turns the hit into text or template context. The
 * chart's TooltipRendering handler can edit or cancel that text, and the result is passed to
 * SankeyTooltip. The id of the last item shown is kept so content is rebuilt only when the pointer
 * moves onto a different item, while moves over the same item only reposition the tooltip.
 * HideTooltip clears that id, so the next hover rebuilds the content and raises the event again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.Blazor.DataVizCommon;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Represents a tooltip helper for displaying information regarding the tooltip in a Sankey chart component.
    /// </summary>
    public class SankeyTooltipHelper
    {
        private readonly SankeyTooltip? _sankeyTooltip;
        /// <summary>
        /// Holds the node id for a node hover, or "linkId,nodeId" for a link hover; null after
        /// HideTooltip.
        /// </summary>
        private string? _currentTooltipId;
        private bool _isTooltipVisible;
        private SfSankey? _sankeyChart { get; set; }
        /// <summary>
        /// Node rectangles keyed by element id and searched by FindHitNode, which expects this to
        /// be non-null.
        /// </summary>
        private readonly Dictionary<string, RectOptions>? _rectOptionsList;

        // Dependencies
        private readonly SankeyNodeRenderer _nodeRenderer;

        /// <summary>
        /// Constructor for initializing SankeyTooltipHelper.
        /// </summary>
        /// <param name="sankeyTooltip">SankeyTooltip instance.</param>
        /// <param name="sankeyChart">SfSankey instance.</param>
        /// <param name="rectOptionsList">List of RectOptions instances.</param>
        /// <param name="nodeRenderer">SankeyNodeRenderer instance.</param>
        public SankeyTooltipHelper(
            SankeyTooltip? sankeyTooltip,
            SfSankey? sankeyChart,
            Dictionary<string, RectOptions>? rectOptionsList,
            SankeyNodeRenderer nodeRenderer)
        {
            this._sankeyTooltip = sankeyTooltip;
            this._rectOptionsList = rectOptionsList;
            this._nodeRenderer = nodeRenderer;
            this._sankeyChart = sankeyChart;
            if (sankeyChart != null)
            {
                // The tooltip's element id is derived from the chart ID, e.g. chart "sankey" gives
                // "sankey_tooltip".
                sankeyTooltip?.SetTooltipId(sankeyChart.ID + "_tooltip");
            }
        }

        internal (LevelInfo? LevelInfo, NodeInfo? NodeInfo) FindHitNode(double x, double y)
        {
            // ToList copies the values before the scan; the first rectangle containing the point
            // wins, with its edges inclusive.
            foreach (RectOptions rect in this._rectOptionsList!.Values.ToList())
            {
                if (x >= rect.X && x <= rect.X + rect.Width && y >= rect.Y && y <= rect.Y + rect.Height)
                {
                    // After the chart ID the id must split into exactly three parts whose second and
                    // third parts are integers, e.g. "my_chart_2_5" gives "_2_5", level 2 and node 5.
                    string[] splitId = rect.Id!.Substring(this._sankeyChart!.ID.Length).Split(SankeyConstants.UNDERSCORE);
                    if (splitId.Length == 3 && int.TryParse(splitId[1], out int levelIndex) && int.TryParse(splitId[2], out int id))
                    {
                        return this._nodeRenderer.GetLevelNodeInfo(levelIndex, id);
                    }

                    // A malformed id on the first containing rectangle ends the search without
                    // checking the others.
                    return (null, null);
                }
            }

            return (null, null);
        }

        internal (LinkInfo? linkInfo, NodeInfo? nodeInfo) FindHitLink(string linkId)
        {
            string[] splitted = linkId.StartsWith(this._sankeyChart!.ID, StringComparison.Ordinal) ? linkId.Substring(this._sankeyChart.ID.Length).Split(SankeyConstants.UNDERSCORE) : [];
            // Only ids of this chart with exactly six underscore-separated parts after the chart
            // ID whose numeric parts parse are resolved; anything else yields two nulls.
            if (splitted.Length == 6 && int.TryParse(splitted[1], out int sourceLevel) && int.TryParse(splitted[2], out int sourceIndex) && int.TryParse(splitted[3], out int linkIndex) && int.TryParse(splitted[1], out int targetLevel) && int.TryParse(splitted[2], out int targetIndex))
            {
                return (this._nodeRenderer.GetLinkInfo(sourceLevel, sourceIndex, linkIndex), this._nodeRenderer.GetNodeInfo(targetLevel, targetIndex));
            }
            else
            {
                return (null!, null);
            }
        }

        /// <summary>
        /// Updates the tooltip content and visibility based on the mouse position and hit elements.
        /// </summary>
        /// <param name="tooltipX">The X-coordinate of the tooltip.</param>
        /// <param name="tooltipY">The Y-coordinate of the tooltip.</param>
        /// <param name="hitNode">The information of the hit node.</param>
        /// <param name="hitLink">The information of the hit link.</param>
        public void UpdateTooltipOnMouseMove(double tooltipX, double tooltipY, (LevelInfo? LevelInfo, NodeInfo? NodeInfo) hitNode, (LinkInfo? LinkInfo, NodeInfo? NodeInfo) hitLink)
        {
            // An empty node id means no node was hit, so link handling is tried next.
            string tooltipId = hitNode.NodeInfo?.NodeId ?? string.Empty;
            // Concatenation turns nulls into empty text, so with no link hit this is just ",",
            // which the later split check rejects; a hit gives e.g. "L1,N2".
            string hitLinkId = hitLink.LinkInfo?.LinkId + "," + hitLink.NodeInfo?.NodeId;

            // Handle tooltip for node
            if (!string.IsNullOrEmpty(tooltipId))
            {
                // Content is rebuilt only when the hovered item changes; the id is stored before
                // the Enable check.
                if (this._currentTooltipId != tooltipId)
                {
                    this._currentTooltipId = tooltipId;
                    if (!this._sankeyChart!.TooltipSettings.Enable)
                    {
                        return;
                    }

                    SankeyDataNode? dataNode = this.ConvertToNodeData(hitNode.NodeInfo ?? new NodeInfo());
                    if (this._sankeyChart.TooltipSettings.SankeyNodeTemplate != null)
                    {
                        SankeyNodeContext context = new() { Node = dataNode };
                        this._sankeyTooltip!.UpdateTooltipContentForNode(context, tooltipX, tooltipY, this._sankeyChart.TooltipSettings.SankeyNodeTemplate);
                    }
                    else
                    {
                        // Format text based on the tooltip format settings
                        string nodeText = this.FormatNodeTooltipText(hitNode);
                        // The handler receives the formatted text and may replace Text or set
                        // Cancel; the Text it leaves is what gets shown.
                        SankeyTooltipRenderEventArgs args = new() { Text = nodeText, Cancel = false, Node = this.ConvertToNodeData(hitNode.NodeInfo ?? new NodeInfo()), Link = null };
                        this._sankeyChart?.TooltipRendering?.Invoke(args);
                        if (args.Cancel)
                        {
                            // Cancelling hides the tooltip and clears the current id, so the next
                            // move over the same node raises the event again.
                            this.HideTooltip();
                            return;
                        }

                        if (hitNode.NodeInfo != null)
                        {
                            // The node's own color fills the single square.
                            this._sankeyTooltip!.UpdateTooltipContent(
                                [args.Text], // Wrap in array for compatibility with UpdateTooltipContent
                                [hitNode.NodeInfo.NodeColor],
                                tooltipX,
                                tooltipY);
                        }
                    }

                    this.SetTooltipVisibility(true);
                }
                else
                {
                    this._sankeyTooltip!.UpdateTooltipPosition(tooltipX, tooltipY);
                }
            }

            // Handle tooltip for link if no node hit
            else if (!string.IsNullOrEmpty(hitLinkId) && !string.IsNullOrEmpty(hitLinkId.Split(",")[0]) && !string.IsNullOrEmpty(hitLinkId.Split(",")[1]))
            {
                if (this._currentTooltipId != hitLinkId)
                {
                    this._currentTooltipId = hitLinkId;
                    if (!this._sankeyChart!.TooltipSettings.Enable)
                    {
                        return;
                    }

                    SankeyDataLink? dataLink = this.ConvertToLinkData(hitLink);
                    if (this._sankeyChart.TooltipSettings.SankeyLinkTemplate != null)
                    {
                        SankeyLinkContext context = new() { Link = dataLink };
                        this._sankeyTooltip!.UpdateTooltipContentForLink(context, tooltipX, tooltipY, this._sankeyChart.TooltipSettings.SankeyLinkTemplate);
                    }
                    else
                    {
                        // Format text based on the tooltip format settings
                        string[] linkText = this.FormatLinkTooltipText(hitLink.LinkInfo ?? new LinkInfo(), hitLink.NodeInfo ?? new NodeInfo());
                        // The parts are joined with "_ " and later split on "_", so every part
                        // after the first keeps a leading space: ["A", "B (5)"] becomes "A_ B (5)"
                        // and then ["A", " B (5)"].
                        SankeyTooltipRenderEventArgs args = new() { Text = string.Join("_ ", linkText), Cancel = false, Node = null, Link = this.GetLinkDataFromDataSource(hitLink) };
                        this._sankeyChart?.TooltipRendering?.Invoke(args);

                        if (args.Cancel)
                        {
                            this.HideTooltip();
                            return;
                        }

                        if (hitLink.NodeInfo != null && hitLink.LinkInfo != null)
                        {
                            // The square colors are the link's target color, empty when missing,
                            // and then the hit node's color; a custom format yields one part, so
                            // only the first color is used.
                            this._sankeyTooltip!.UpdateTooltipContent(
                                args.Text.Split("_", StringSplitOptions.None),
                                [hitLink.LinkInfo.TargetInfo?.TargetNodeColor ?? string.Empty, hitLink.NodeInfo.NodeColor],
                                tooltipX,
                                tooltipY);
                        }
                    }

                    this.SetTooltipVisibility(true);
                }
                else
                {
                    this._sankeyTooltip!.UpdateTooltipPosition(tooltipX, tooltipY);
                }
            }
        }

        private SankeyDataNode ConvertToNodeData(NodeInfo nodeInfo)
        {
            // Convert NodeInfo to SankeyDataNode
            return this._sankeyChart!.GetNodeDataById(nodeInfo.NodeId);
        }


        /// <summary>
        /// Without a links data source, a link is built from the LinkId, NodeId and link weight.
        /// Otherwise the first entry whose SourceId equals LinkId and whose TargetId equals NodeId
        /// is returned, or an empty link when none matches.
        /// </summary>
        private SankeyDataLink GetLinkDataFromDataSource((LinkInfo? LinkInfo, NodeInfo? NodeInfo) hitlink)
        {
            if (this._sankeyChart?.GetDataSource()?.Links == null)
            {
                return new SankeyDataLink { SourceId = hitlink.LinkInfo!.LinkId, TargetId = hitlink.NodeInfo!.NodeId, Value = hitlink.LinkInfo.LinkWeight };
            }

            SankeyDataLink link = this._sankeyChart.GetDataSource()?.Links?.FirstOrDefault(link =>
                                  link.SourceId == hitlink.LinkInfo!.LinkId &&
                                 link.TargetId == hitlink.NodeInfo!.NodeId)!;
            return link ?? new SankeyDataLink();
        }

        private SankeyDataLink ConvertToLinkData((LinkInfo? LinkInfo, NodeInfo? NodeInfo) hitlink)
        {
            // Convert LinkInfo to SankeyDataLink
            return this.GetLinkDataFromDataSource(hitlink);
        }

        private string FormatNodeTooltipText((LevelInfo? LevelInfo, NodeInfo? NodeInfo) hitNode)
        {
            // With no NodeFormat the label falls back to "id : weight" and the weight is added in
            // parentheses, placed before the label in right-to-left mode: label "Coal" with weight
            // 40 gives "Coal (40)" or "(40) Coal".
            if (string.IsNullOrEmpty(this._sankeyChart!.TooltipSettings.NodeFormat))
            {
                string nodeLabel = string.IsNullOrEmpty(hitNode.NodeInfo!.NodeLabel) ? $"{hitNode.NodeInfo.NodeId} : {hitNode.NodeInfo.NodeWeight}" : hitNode.NodeInfo.NodeLabel ?? "";
                return this._sankeyTooltip!._isRTL ? $"({hitNode.NodeInfo.NodeWeight}) {nodeLabel}" : $"{nodeLabel} ({hitNode.NodeInfo.NodeWeight})";
            }

            // Replacement is ordinal and case-sensitive: {name} takes the node id and {value} the
            // invariant weight, so "{name}: {value}" gives "Coal: 40.5".
            return this._sankeyChart.TooltipSettings.NodeFormat
                .Replace("{name}", hitNode.NodeInfo!.NodeId, StringComparison.Ordinal)
                .Replace("{value}", hitNode.NodeInfo.NodeWeight.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal);
        }

        private string[] FormatLinkTooltipText(LinkInfo hitLink, NodeInfo nodeInfo)
        {
            // The default builds two parts, the source label and then the target label with the
            // link weight; the source is the first node in any level whose NodeId equals the
            // link's LinkId.
            if (string.IsNullOrEmpty(this._sankeyChart!.TooltipSettings.LinkFormat))
            {
                NodeInfo? sourceNode = null;
                if (this._nodeRenderer.LevelInfos != null)
                {
                    foreach (LevelInfo levelInfo in this._nodeRenderer.LevelInfos)
                    {
                        if (levelInfo.NodeInfos != null)
                        {
                            sourceNode = levelInfo.NodeInfos.FirstOrDefault(node => node.NodeId == hitLink.LinkId) ?? null;
                            if (sourceNode != null)
                            {
                                break;
                            }
                        }
                    }
                }

                // When no source node is found, both interpolated values are empty and the label
                // is a single space.
                string sourceLabel = string.IsNullOrEmpty(sourceNode?.NodeLabel) ? $"{sourceNode?.NodeId} {sourceNode?.NodeWeight}" : sourceNode!.NodeLabel!;
                string targetLabel = !string.IsNullOrEmpty(nodeInfo.NodeLabel) ? nodeInfo.NodeLabel : $"{nodeInfo.NodeId} {nodeInfo.NodeWeight}";

                return [
                    sourceLabel, // Node label for source
                      this._sankeyTooltip!._isRTL ? $"({hitLink.LinkWeight}) {targetLabel}" : $"{targetLabel} ({hitLink.LinkWeight})"  // Link text with value for target
                ];
            }

            // A custom LinkFormat returns a single part with the four placeholders replaced
            // ordinally.
            return
                [this._sankeyChart.TooltipSettings.LinkFormat
                    .Replace("{source}", hitLink.LinkId.ToString()!, StringComparison.Ordinal)
                    .Replace("{source-value}", hitLink.LinkWeight.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal)
                    .Replace("{target}", nodeInfo.NodeId, StringComparison.Ordinal)
                    .Replace("{target-value}", nodeInfo.NodeWeight.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal)
                ];
        }

        /// <summary>
        /// Only records the flag and does not change the tooltip component.
        /// </summary>
        private void SetTooltipVisibility(bool visibility)
        {
            this._isTooltipVisible = visibility;
        }

        /// <summary>
        /// This function is used to hide the tooltip.
        /// </summary>
        public void HideTooltip()
        {
            // The id is cleared so the next hover over any item, including the last one, rebuilds
            // the content.
            this._currentTooltipId = null;
            this._isTooltipVisible = false;
            this._sankeyTooltip!.HideTooltip();
        }

        /// <summary>
        /// Get the current tooltip ID.
        /// </summary>
        /// <returns>Current tooltip ID.</returns>
        internal string? GetCurrentTooltipId()
        {
            // Returns null after HideTooltip.
            return this._currentTooltipId;
        }
    }
}
