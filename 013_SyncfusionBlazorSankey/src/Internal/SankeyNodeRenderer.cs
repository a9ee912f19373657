/*
 * Turns the chart's node levels into SVG drawing options: node rectangles, closed curved link
 * bands, label text, gradient data and marker circles. CalculateNodesAndLinks first builds
 * LevelInfo, NodeInfo and LinkInfo records from the level data and chart settings, and tracks the
 * heaviest level's weight. ProcessAndGetData then lays out every node before any link, because
 * each band reads the stored rectangles at both of its ends. A link is stored on the node that
 * receives the flow and points back to its upstream node through TargetInfo. The rendering hooks
 * can change fills, label text and label style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Globalization;
using System.Drawing;
using Syncfusion.Blazor.DataVizCommon;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Handles node and link rendering for Sankey charts.
    /// Orchestrates the positioning, sizing, and styling of nodes and connecting links.
    /// </summary>
    public class SankeyNodeRenderer
    {
        /// <summary>
        /// Identifier string from the Sankey container.
        /// </summary>
        private string containerId;

        /// <summary>
        /// Rendering size information for nodes.
        /// </summary>
        public ElementSize RenderingSize { get; set; }

        /// <summary>
        /// Dictionary of SVG rectangle options for different nodes, keyed by NodeId.
        /// </summary>
        private Dictionary<string, RectOptions> _rectOptions;

        /// <summary>
        /// Gets the dictionary of SVG rectangle options for different nodes.
        /// </summary>
        public Dictionary<string, RectOptions> GetRectOptions
        {
            // This is the live map that ProcessAndGetData clears and refills, keyed by node id. A
            // node for which GetNodeRectOption returned null has no entry.
            get { return _rectOptions; }
        }

        /// <summary>
        /// Dictionary of path options for different links, keyed by SourceNodeId_TargetNodeId.
        /// </summary>
        private Dictionary<string, PathOptions> _pathOptions;

        /// <summary>
        /// Gets the dictionary of path options for different links.
        /// </summary>
        public Dictionary<string, PathOptions> GetPathOptions
        {
            // This is the live link map, keyed by owning node id, an underscore, then upstream
            // node id. Only links whose two end nodes were both drawn are present, and a repeated
            // key keeps its first path.
            get { return _pathOptions; }
        }

        /// <summary>
        /// Collection of text options for node labels.
        /// </summary>
        private List<TextOptions> _textOptions;

        /// <summary>
        /// Gets the collection of text options for node labels.
        /// </summary>
        public List<TextOptions> GetTextOptions
        {
            // Labels appear in level-then-node order, one for each node whose label was neither
            // hidden nor cancelled.
            get { return _textOptions; }
        }

        /// <summary>
        /// Information about the levels for nodes.
        /// </summary>
        public List<LevelInfo> LevelInfos { get; set; }

        /// <summary>
        /// Colors available for node rendering.
        /// </summary>
        private string[] palette { get; set; }

        /// <summary>
        /// Dictionary of node levels.
        /// </summary>
        private Dictionary<int, NodeLevel> nodeLevels { get; set; }

        /// <summary>
        /// SfSankey instance.
        /// </summary>
        private SfSankey _sankeyChart;

        /// <summary>
        /// Orientation of the Sankey chart.
        /// </summary>
        private SankeyOrientation _orientation;

        /// <summary>
        /// Maximum weight of a single level.
        /// </summary>
        private double _maxLevelWeight;

        /// <summary>
        /// List to store the center coordinates of the circles
        /// along with their assigned colors.
        /// </summary>
        private List<(double cx, double cy, string color)> _circleCenterPositions = new List<(double cx, double cy, string color)>();

        /// <summary>
        /// Dictionary that stores linear gradient identifiers with their corresponding gradient information.
        /// </summary>
        private Dictionary<string, GradientInfo> _gradientDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="SankeyNodeRenderer"/> class.
        /// </summary>
        /// <param name="renderingSize">Size of the rendering area.</param>
        /// <param name="palette">Color palette for nodes.</param>
        /// <param name="nodeLevels">Dictionary of node levels.</param>
        /// <param name="sankeyChart">Sankey chart instance.</param>
        public SankeyNodeRenderer(ElementSize renderingSize, string[] palette, Dictionary<int, NodeLevel> nodeLevels, SfSankey sankeyChart)
        {
            RenderingSize = renderingSize;
            this.palette = palette;
            this.nodeLevels = nodeLevels;
            _sankeyChart = sankeyChart;
            // The container id prefixes every element id built here: rectangles, labels, links and
            // circles.
            containerId = _sankeyChart.ID;
            // These collections are created once. ProcessAndGetData only clears them and never
            // replaces them, so references handed out by the Get properties see every later
            // recalculation.
            _rectOptions = new Dictionary<string, RectOptions>();
            _textOptions = new List<TextOptions>();
            _pathOptions = new Dictionary<string, PathOptions>();
            _gradientDictionary = new Dictionary<string, GradientInfo>();
            // Orientation is read only once, here, so a later change to the chart's Orientation
            // does not reach this instance. Right-to-left, by contrast, is asked of the chart on
            // every layout call.
            _orientation = _sankeyChart.Orientation;
        }

        /// <summary>
        /// Determines whether the Sankey chart is vertically oriented.
        /// </summary>
        /// <returns><c>true</c> if the chart is vertical; otherwise, <c>false</c>.</returns>
        private bool IsVertical()
        {
            // Any other orientation takes the horizontal branches. Right-to-left is a separate
            // flag, read through IsRTL.
            return _orientation == SankeyOrientation.Vertical;
        }

        /// <summary>
        /// Creates an SVG rectangle element for node representation with appropriate styling.
        /// Applies all node properties including color, opacity, and interactive elements.
        /// </summary>
        /// <param name="levelInfo">Information about the level for which the node is to be created.</param>
        /// <param name="nodeInfo">Information about the node to be created.</param>
        /// <returns>
        /// The <see cref="RectOptions"/> corresponding to the specified <paramref name="nodeInfo"/>.
        /// If the node should not be rendered, returns <c>null</c>.
        /// </returns>
        public RectOptions GetNodeRectOption(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // Position and size are computed first. A null level or node yields a zero rectangle
            // at the origin instead of an exception.
            ElementSize nodeElementSize = GetNodeElementSize(levelInfo, nodeInfo);
            // The id is built from the level and node indexes. The tab index comes from the chart,
            // so every node gets the same tab stop value.
            RectOptions rectOption = new RectOptions()
            {
                X = nodeElementSize.X,
                Y = nodeElementSize.Y,
                Width = nodeElementSize.Width,
                Height = nodeElementSize.Height,
                AriaHidden = "false",
                DashArray = "",
                Fill = nodeInfo?.NodeColor ?? string.Empty,
                Id = GetNodeRectElementId(levelInfo?.LevelIndex ?? 0, nodeInfo?.NodeIndex ?? 0),
                Opacity = nodeInfo?.NodeOpacity ?? 1,
                Stroke = "Black",
                StrokeWidth = 0,
                TabIndex = GetTabIndex(),
                AccessibilityText = $"Node: {nodeInfo?.NodeId}",
            };
            // The rendering hook may change the fill before the result is recorded on the node.
            bool shouldRender = HandleNodeRendering(levelInfo, nodeInfo, ref rectOption);
            // ShouldRender is stored on the node so that the link pass in ProcessAndGetData can
            // skip links attached to undrawn nodes.
            if (nodeInfo != null)
            {
                nodeInfo.ShouldRender = shouldRender;
            }
            if (!shouldRender)
            {
                // A null return tells ProcessAndGetData to store no rectangle, and therefore no
                // label, for this node.
                return null!;
            }

            return rectOption;
        }
        
        /// <summary>
        /// Generates the tabindex for sankey.
        /// </summary>
        /// <returns>Returns the tabindex in a string format.</returns>
        public string GetTabIndex()
        {
            // The invariant culture makes a negative value such as -1 format with a plain
            // hyphen-minus, whatever the thread culture is.
            return _sankeyChart.TabIndex.ToString(CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Processes node rendering event and updates fill color if needed.
        /// </summary>
        /// <param name="levelInfo">Level information for the node.</param>
        /// <param name="nodeInfo">Node information.</param>
        /// <param name="rectOptions">The current rectangle options to update.</param>
        /// <returns>True to continue rendering, false to skip.</returns>
        private bool HandleNodeRendering(LevelInfo? levelInfo, NodeInfo? nodeInfo, ref RectOptions rectOptions)
        {
            // Without a subscriber, the node is drawn with its computed fill.
            if (_sankeyChart.NodeRendering == null)
            {
                return true;
            }

            // The handler gets the node data looked up by id, plus the fill already chosen from
            // the node colour, the NodeSettings colour or the palette.
            SankeyNodeRenderEventArgs args = new SankeyNodeRenderEventArgs()
            {
                Node = _sankeyChart.GetNodeDataById(nodeInfo != null ? nodeInfo.NodeId : string.Empty),
                Fill = rectOptions.Fill
            };
            // Only Fill is read back after the handler runs. This method returns true even with a
            // subscriber, so this hook can recolour a node but cannot hide it.
            _sankeyChart.NodeRendering.Invoke(args);
            rectOptions.Fill = args.Fill;
            return true;
        }

        /// <summary>
        /// Calculates the dimensions and position of a node for rendering.
        /// </summary>
        /// <param name="levelInfo">Information about current level</param>
        /// <param name="nodeInfo">Information about current node</param>
        /// <returns>ElementSize with calculated X, Y, width and height</returns>
        public ElementSize GetNodeElementSize(LevelInfo? levelInfo, NodeInfo? nodeInfo)
        {
            // Both inputs are needed: position depends on the level index and on the earlier nodes
            // of the level, and size depends on the node's weight.
            if (levelInfo == null || nodeInfo == null)
            {
                return new ElementSize(0, 0, 0, 0);
            }

            double height, positionX, positionY, width;
            // In vertical layout the axes swap: levels stack along Y and the nodes of a level run
            // along X. The weight-scaled extent from GetNodeWidth becomes the rectangle's width,
            // and the fixed thickness NodeWidth becomes its height. The locals named height and
            // width hold those swapped values, which is why they are passed in reverse order.
            if (IsVertical())
            {
                positionX = CalculateVerticalNodeXPosition(levelInfo, nodeInfo);
                positionY = CalculateVerticalNodeYPosition(levelInfo, nodeInfo);
                width = nodeInfo.NodeWidth;
                height = GetNodeWidth(levelInfo, nodeInfo);
                return new ElementSize(positionX, positionY, height, width);
            }
            else
            {
                // In horizontal layout, levels spread across X and nodes stack down Y. The fixed
                // thickness NodeWidth is the width and the weight-scaled GetNodeHeight is the
                // height.
                positionX = CalculateNodeXPosition(levelInfo, nodeInfo);
                positionY = CalculateNodeYPosition(levelInfo, nodeInfo);
                height = GetNodeHeight(levelInfo, nodeInfo);
                width = nodeInfo.NodeWidth;
                return new ElementSize(positionX, positionY, width, height);
            }
        }

        /// <summary>
        /// Gets the total number of levels.
        /// </summary>
        public int GetLevelCount => LevelInfos?.Count ?? 1;

        /// <summary>
        /// Calculates the vertical X position for a node based on its level and index.
        /// </summary>
        /// <param name="levelInfo">The level information for the node.</param>
        /// <param name="nodeInfo">The node information to calculate position for.</param>
        /// <returns>The calculated X position for the node.</returns>
        private double CalculateVerticalNodeXPosition(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // This sums the weight-scaled widths of every earlier node in the same level. If
            // NodeInfos is null, a fresh NodeInfo stands in for each earlier slot.
            double totalOffset = 0;
            for (int i = 1; i <= nodeInfo.NodeIndex; i++)
            {
                totalOffset += GetNodeWidth(levelInfo, levelInfo.NodeInfos?[i - 1] ?? new NodeInfo());
            }
            double previousNodesPadding = CalculatePreviousNodesPadding(levelInfo, nodeInfo.NodeIndex);
            // Example: two earlier nodes 100 and 60 wide, with nodes 1 and 2 each padded by 10.
            // The third node (index 2) starts at RenderingSize.X + 20 + 160, which is X + 180.
            double positionX = RenderingSize.X + previousNodesPadding + totalOffset;
            return positionX;
        }

        /// <summary>
        /// Calculates the vertical Y position for a node based on its level and index.
        /// </summary>
        /// <param name="levelInfo">The level information for the node.</param>
        /// <param name="nodeInfo">The node information to calculate position for.</param>
        /// <returns>The calculated Y position for the node.</returns>
        private double CalculateVerticalNodeYPosition(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // Levels are spaced evenly, so the first level touches the top of the area and the
            // last level's node touches the bottom.
            int levelCount = GetLevelCount;
            double totalWidth = RenderingSize.Height - nodeInfo.NodeWidth;
            // Example: height 500, thickness 20 and 5 levels give a spacing of (500 - 20) / 4 =
            // 120, so level 2 sits at Y + 240. A single level gives a spacing of 0 and sits at the
            // top edge.
            double levelSpacing = levelCount > 1 ? totalWidth / (levelCount - 1) : 0;
            double positionY;
            // Right-to-left mirrors the layout along Y. Level 0 goes to Y + Height - NodeWidth at
            // the bottom, and higher levels move up by the same spacing.
            if (_sankeyChart.IsRTL())
            {
                positionY = RenderingSize.Y + RenderingSize.Height - levelInfo.LevelIndex * levelSpacing - nodeInfo.NodeWidth;
            }
            else
            {
                positionY = RenderingSize.Y + levelInfo.LevelIndex * levelSpacing;
            }
            double positionOffsetY = 0.0;
            // The offset applies only to Top-aligned nodes. It is negated in right-to-left so that
            // it still points toward the higher levels.
            if (nodeInfo.NodeAlign == SankeyNodeAlign.Top)
            {
                positionOffsetY = _sankeyChart.IsRTL() ? -1 * nodeInfo.NodeOffset : nodeInfo.NodeOffset;
            }
            // The clamp keeps the whole thickness inside the area, so the result lies between Y
            // and Y + Height - NodeWidth even when an offset pushes beyond either bound.
            positionY = Math.Max(RenderingSize.Y, Math.Min(positionY + positionOffsetY, RenderingSize.Y + RenderingSize.Height - nodeInfo.NodeWidth));
            return positionY;
        }

        /// <summary>
        /// Calculates the horizontal X position for a node based on its level and index.
        /// </summary>
        /// <param name="levelInfo">The level information for the node.</param>
        /// <param name="nodeInfo">The node information to calculate position for.</param>
        /// <returns>The calculated X position for the node.</returns>
        private double CalculateNodeXPosition(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // Example: width 800, thickness 20 and 4 levels give a spacing of (800 - 20) / 3 =
            // 260. Level 3 starts at X + 780, flush with the right edge.
            int levelCount = GetLevelCount;
            double totalWidth = RenderingSize.Width - nodeInfo.NodeWidth;
            double levelSpacing = levelCount > 1 ? totalWidth / (levelCount - 1) : 0;
            double positionX;
            // In right-to-left, level 0 starts at the right edge and later levels step leftwards
            // by the same spacing.
            if (_sankeyChart.IsRTL())
            {
                positionX = RenderingSize.X + RenderingSize.Width - levelInfo.LevelIndex * levelSpacing - nodeInfo.NodeWidth;
            }
            else
            {
                positionX = RenderingSize.X + levelInfo.LevelIndex * levelSpacing;
            }
            double positionOffsetX = 0.0;
            // The offset is honoured only for Left alignment and is mirrored in right-to-left. The
            // clamp below keeps the node between X and X + Width - NodeWidth.
            if (nodeInfo.NodeAlign == SankeyNodeAlign.Left)
            {
                positionOffsetX = _sankeyChart.IsRTL() ? -1 * nodeInfo.NodeOffset : nodeInfo.NodeOffset;
            }
            positionX = Math.Max(RenderingSize.X, Math.Min(positionX + positionOffsetX, RenderingSize.X + RenderingSize.Width - nodeInfo.NodeWidth));
            return positionX;
        }

        /// <summary>
        /// Calculates the horizontal Y position for a node based on its level and index.
        /// </summary>
        /// <param name="levelInfo">The level information for the node.</param>
        /// <param name="nodeInfo">The node information to calculate position for.</param>
        /// <returns>The calculated Y position for the node.</returns>
        private double CalculateNodeYPosition(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // This is the same stacking rule as the vertical X position, applied down Y with
            // weight-scaled heights. Each node starts below all earlier nodes plus the paddings of
            // nodes 1 through its own index.
            double totalOffset = 0;
            for (int i = 1; i <= nodeInfo.NodeIndex; i++)
            {
                totalOffset += GetNodeHeight(levelInfo, levelInfo.NodeInfos?[i - 1] ?? new NodeInfo());
            }
            double previousNodesPadding = CalculatePreviousNodesPadding(levelInfo, nodeInfo.NodeIndex);
            double positionY = RenderingSize.Y + previousNodesPadding + totalOffset;
            return positionY;
        }

        /// <summary>
        /// Calculates cumulative padding from previous nodes in the same level.
        /// </summary>
        /// <param name="levelInfo">The level information for the node.</param>
        /// <param name="currentNodeIndex">The current node index.</param>
        /// <returns>The cumulative padding from previous nodes.</returns>
        private static double CalculatePreviousNodesPadding(LevelInfo levelInfo, int currentNodeIndex)
        {
            // Node 0, a missing level and a missing node list all give zero padding.
            if (levelInfo == null || levelInfo.NodeInfos == null || currentNodeIndex <= 0)
            {
                return 0;
            }

            double cumulativePadding = 0;
            // Each node's padding is the gap before it, so node 0's own padding is never used. For
            // index 3 the sum is padding[1] + padding[2] + padding[3], which matches
            // CalculatePaddingSum starting at index 1.
            for (int i = 1; i <= currentNodeIndex; i++)
            {
                cumulativePadding += levelInfo.NodeInfos![i].NodePadding;
            }
            return cumulativePadding;
        }

        /// <summary>
        /// Calculates the height of a node based on its weight and the total rendering height.
        /// </summary>
        /// <param name="levelInfo">The level information for the node.</param>
        /// <param name="nodeInfo">The node information to calculate height for.</param>
        /// <returns>The calculated height of the node.</returns>
        public double GetNodeHeight(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // The available extent is the area height minus this level's inner gaps. The heaviest
            // level in the chart fills that extent exactly.
            double totalPadding = RenderingSize.Height - CalculatePaddingSum(levelInfo);
            if (nodeInfo == null)
            {
                return 0;
            }

            // Example: height 400 and three nodes padded by 10 leave 400 - 20 = 380. With a
            // heaviest level weight of 100, a node weighing 50 gets 190. _maxLevelWeight is final
            // only once CalculateNodesAndLinks has added every level.
            return (nodeInfo.NodeWeight / _maxLevelWeight) * totalPadding;
        }

        /// <summary>
        /// Calculates the width of a node based on its weight and the total rendering width.
        /// </summary>
        /// <param name="levelInfo">The level information for the node.</param>
        /// <param name="nodeInfo">The node information to calculate width for.</param>
        /// <returns>The calculated width of the node.</returns>
        public double GetNodeWidth(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // Vertical layout puts the weight-scaled extent along X. The formula is the same as in
            // GetNodeHeight, using the area width instead of the height.
            double totalPadding = RenderingSize.Width - CalculatePaddingSum(levelInfo);
            if (nodeInfo == null)
            {
                return 0;
            }

            return (nodeInfo.NodeWeight / _maxLevelWeight) * totalPadding;
        }

        /// <summary>
        /// Calculates the sum of padding values for nodes in a given level.
        /// </summary>
        /// <param name="levelInfo">The level information containing node padding data.</param>
        /// <returns>The sum of padding values for nodes in the given level.</returns>
        private static double CalculatePaddingSum(LevelInfo levelInfo)
        {
            // A level with zero or one node has no inner gaps.
            if (levelInfo == null || levelInfo.NodeInfos == null || levelInfo.NodeInfos.Count <= 1)
            {
                return 0;
            }

            double paddingSum = 0;
            // This adds one gap per neighbouring pair, taken from nodes 1 to Count - 1. Three
            // nodes give padding[1] + padding[2].
            for (int i = 1; i < levelInfo.NodeInfos.Count; i++)
            {
                paddingSum += levelInfo.NodeInfos[i].NodePadding;
            }
            return paddingSum;
        }

        /// <summary>
        /// Calculates the rendering size and position of nodes and links based on their weights and dependencies.
        /// </summary>
        public void CalculateNodesAndLinks()
        {
            // LevelInfos is rebuilt on each call, following the enumeration order of nodeLevels.
            // _maxLevelWeight is raised with Math.Max as each level is added.
            LevelInfos = new List<LevelInfo>();
            // The palette index runs across all levels instead of restarting per level. It also
            // advances for nodes that carry their own colour.
            int paletteIndex = 0;
            foreach (KeyValuePair<int, NodeLevel> kvp in nodeLevels)
            {
                int levelIndex = kvp.Key;
                NodeLevel level = kvp.Value;
                var levelInfo = new LevelInfo
                {
                    LevelIndex = levelIndex,
                    LevelWeight = level.Nodes.Sum(node => node.Weight),
                    NodeInfos = new List<NodeInfo>()
                };
                // nodeIndex is the node's position in level.Nodes. Ids, stacking, label placement
                // and navigation order all use it.
                int nodeIndex = 0;
                foreach (var node in level.Nodes)
                {
                    // The user-side data for this node is read unconditionally below for its
                    // Padding, Width, Offset, Opacity and label.
                    SankeyDataNode nodeData = _sankeyChart.GetNodeDataById(node.Id);
                    // Per-node values override chart-wide NodeSettings, which override defaults:
                    // padding 10, width 20, offset 0, opacity 1. NaN marks an unset number. Colour
                    // comes from the node, else a non-empty NodeSettings colour, else
                    // palette[paletteIndex % palette.Length]. Alignment, by contrast, comes from
                    // NodeSettings whenever it exists. The label is the label text or the id, a
                    // space, and the weight in the current culture.
                    var nodeInfo = new NodeInfo
                    {
                        NodeId = node.Id,
                        NodeWeight = node.Weight,
                        NodeColor = string.IsNullOrEmpty(node.Color) ? ((_sankeyChart.NodeSettings != null && !string.IsNullOrEmpty(_sankeyChart.NodeSettings.Color)) ? _sankeyChart.NodeSettings.Color : palette[paletteIndex % palette.Length]) : node.Color,
                        NodeIndex = nodeIndex,
                        NodePadding = double.IsNaN(nodeData.Padding) ? _sankeyChart.NodeSettings != null ? _sankeyChart.NodeSettings.Padding : 10 : nodeData.Padding,
                        NodeLabel = (nodeData.Label != null && !string.IsNullOrEmpty(nodeData.Label.Text) ? nodeData.Label.Text : node.Id) + " " + node.Weight.ToString(),
                        NodeWidth = double.IsNaN(nodeData.Width) ? _sankeyChart.NodeSettings != null ? _sankeyChart.NodeSettings.Width : 20 : nodeData.Width,
                        LinkInfos = new List<LinkInfo>(),
                        NodeAlign = _sankeyChart.NodeSettings != null ? _sankeyChart.NodeSettings.Alignment : nodeData.Alignment,
                        NodeOffset = double.IsNaN(nodeData.Offset) ? _sankeyChart.NodeSettings != null ? _sankeyChart.NodeSettings.Offset : 0 : nodeData.Offset,
                        NodeOpacity = double.IsNaN(nodeData.Opacity) ? (_sankeyChart.NodeSettings != null ? _sankeyChart.NodeSettings.Opacity : 1) : nodeData.Opacity
                    };
                    nodeIndex++;
                    paletteIndex++;
                    int linkIndex = 0;
                    // Links are created on the node that receives the flow. Each IncomingNodes
                    // entry names an upstream node and the flow weight coming from it. The keys
                    // are copied with ToList before iterating.
                    foreach (string sourceNodeId in node.IncomingNodes.Keys.ToList())
                    {
                        // An incoming id that no level contains is skipped. linkIndex advances
                        // only for links actually created, so LinkIndex always equals the link's
                        // position in LinkInfos, which the cumulative offset helpers rely on.
                        NodeDetails? sourceNode = GetNodeDetailsById(sourceNodeId);
                        SankeyDataLink linkData = _sankeyChart.GetLinkDataByIds(sourceNodeId, node.Id);
                        if (sourceNode != null)
                        {
                            // Each value falls back from the link data to LinkSettings to a
                            // default: no colour, Blend colour type, opacity 0.4, highlight 1,
                            // inactive 0.3. LinkId holds the upstream node id.
                            var linkInfo = new LinkInfo
                            {
                                LinkColor = string.IsNullOrEmpty(linkData?.Color) ? _sankeyChart.LinkSettings != null ? _sankeyChart.LinkSettings.Color : null : linkData.Color,
                                LinkIndex = linkIndex,
                                LinkId = sourceNodeId,
                                LinkWeight = node.IncomingNodes[sourceNodeId],
                                LinkCurvature = _sankeyChart.LinkCurvature,
                                LinkColorType = linkData?.ColorType == null ? _sankeyChart.LinkSettings != null ? (_sankeyChart.LinkSettings.ColorType == null ? SankeyColorType.Blend : _sankeyChart.LinkSettings.ColorType.Value) : SankeyColorType.Blend : linkData.ColorType.Value,
                                LinkOpacity = double.IsNaN(linkData?.Opacity ?? 0)? _sankeyChart.LinkSettings != null ? (double.IsNaN(_sankeyChart.LinkSettings.Opacity) ? 0.4 : _sankeyChart.LinkSettings.Opacity) : 0.4 : linkData?.Opacity ?? 0,
                                HighlightOpacity = _sankeyChart.LinkSettings != null ? (double.IsNaN(_sankeyChart.LinkSettings.HighlightOpacity) ? 1 : _sankeyChart.LinkSettings.HighlightOpacity) : 1,
                                InactiveOpacity = _sankeyChart.LinkSettings != null ? (double.IsNaN(_sankeyChart.LinkSettings.InactiveOpacity) ? 0.3 : _sankeyChart.LinkSettings.InactiveOpacity) : 0.3
                            };
                            // The upstream node is passed as the metrics target and this node as
                            // the source. TargetInfo therefore describes the upstream end: its
                            // level, index and weight, and where this flow starts among its
                            // outgoing links.
                            linkInfo.TargetInfo = CalculateNodeMetrics(sourceNode.Id, node.Id, nodeLevels);
                            nodeInfo.LinkInfos.Add(linkInfo);
                            linkIndex++;
                        }
                    }
                    levelInfo.NodeInfos.Add(nodeInfo);
                }
                // The heaviest level's weight becomes the scale divisor in GetNodeHeight and
                // GetNodeWidth.
                _maxLevelWeight = Math.Max(_maxLevelWeight, levelInfo.LevelWeight);
                LevelInfos.Add(levelInfo);
            }
            // Layout runs only once every level exists. Node sizes need the final maximum weight,
            // and links can reach nodes in any level.
            ProcessAndGetData(LevelInfos);
        }

        /// <summary>
        /// Processes the node and link rendering options from the levels definition and calculates the corresponding SVG / HTML attributes and grouped node dictionary.
        /// </summary>
        /// <param name="levelInfos">List of level information.</param>
        private void ProcessAndGetData(List<LevelInfo> levelInfos)
        {
            // Clearing the collections, instead of replacing them, keeps the references returned
            // by the public getters valid.
            _rectOptions.Clear();
            _pathOptions.Clear();
            _textOptions.Clear();
            _gradientDictionary.Clear();
            foreach (LevelInfo levelInfo in levelInfos)
            {
                if (levelInfo.NodeInfos == null)
                {
                    break;
                }
                
                // First pass: every rectangle is stored before any link is built, because a link
                // reads the rectangles at both of its ends. Within a node, the rectangle must be
                // added before GetNodeTextOption, because the label is positioned from it.
                foreach (NodeInfo nodeInfo in levelInfo.NodeInfos)
                {
                    RectOptions rectOption = GetNodeRectOption(levelInfo, nodeInfo);
                    if (rectOption != null)
                    {
                        // TryAdd keeps the first rectangle when two nodes share an id.
                        _rectOptions.TryAdd(nodeInfo.NodeId, rectOption);
                    }

                    TextOptions textOption = GetNodeTextOption(levelInfo, nodeInfo);
                    if (textOption != null)
                    {
                        _textOptions.Add(textOption);
                    }
                }
            }
            
            // Second pass: links are built only from the rectangles stored above.
            foreach (LevelInfo levelInfo in levelInfos)
            {
                if (levelInfo.NodeInfos == null)
                {
                    break;
                }
                
                foreach (NodeInfo nodeInfo in levelInfo.NodeInfos)
                {
                    // A node that was not drawn contributes no links at all.
                    if (!nodeInfo.ShouldRender)
                    {
                        continue;
                    }
                    
                    if (nodeInfo.LinkInfos == null)
                    {
                        break;
                    }

                    foreach (LinkInfo linkInfo in nodeInfo.LinkInfos)
                    {
                        if (linkInfo.TargetInfo == null)
                        {
                            continue;
                        }
                        
                        // The upstream node is found by level and index from TargetInfo. A link
                        // whose upstream node was not drawn is dropped too.
                        NodeInfo? targetNode = GetNodeInfo(linkInfo.TargetInfo);
                        if (targetNode != null && targetNode.ShouldRender)
                        {
                            // The upstream colour is copied into TargetInfo before the path is
                            // built, because GetLinkPathOption reads it for the stroke, the fill
                            // and the gradient.
                            linkInfo.TargetInfo.TargetNodeColor = targetNode.NodeColor;
                            // The key is owning node id then upstream node id, and a duplicate
                            // keeps its first path.
                            _pathOptions.TryAdd(nodeInfo.NodeId + "_" + targetNode.NodeId, GetLinkPathOption(levelInfo, nodeInfo, linkInfo));
                        }
                    }
                }
            }
            // Each level's navigation map is rebuilt by inserting its entries in ascending key
            // order. This puts node index first, with link index breaking ties, as encoded by
            // GetLinkOrder.
            foreach (KeyValuePair<int, Dictionary<int, string>> pair in _sankeyChart.NavigationOrderForPaths)
            {
                Dictionary<int, string> linkOrder = pair.Value.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
                _sankeyChart.NavigationOrderForPaths[pair.Key] = linkOrder;
            }
        }

        /// <summary>
        /// Generates and returns the text options for the specified node based on the given level information.
        /// </summary>
        /// <param name="levelInfo">Contains the current level details.</param>
        /// <param name="nodeInfo">Contains the specific node details.</param>
        /// <returns>The instance of <see cref="TextOptions"/> containing configuration for rendering node text.</returns>
        private TextOptions GetNodeTextOption(LevelInfo levelInfo, NodeInfo nodeInfo)
        {
            // Labels are hidden only when LabelSettings.Visible is false; a null LabelSettings
            // still shows them. A node without a stored rectangle gets no label.
            RectOptions nodeRect = GetRectOptionByNodeInfo(nodeInfo.NodeId);
            if (nodeRect == null || _sankeyChart.LabelSettings?.Visible == false)
            {
                return null!;
            }
            // The fill may be an rgb() or rgba() string, a hex colour or a colour name;
            // GetRGBValue handles each form.
            Color rgbValue = GetRGBValue(nodeRect.Fill);
            // Black or white is chosen from perceived brightness, (299 R + 587 G + 114 B) / 1000,
            // using integer division before rounding. Example: rgb(255,165,0) gives (76245 + 96855
            // + 0) / 1000 = 173, which is at least 128, so black. rgb(0,0,255) gives 29, so white.
            string color = Math.Round(Convert.ToDouble(((rgbValue.R * 299) + (rgbValue.G * 587) + (rgbValue.B * 114)) / 1000, CultureInfo.InvariantCulture), 1) >= 128 ? "black" : "white";
            // The style comes from LabelSettings' text style, else the theme's label style, else a
            // new default SankeyThemeTextStyle.
            ISankeyThemeTextStyle tempStyle = _sankeyChart.LabelSettings?.GetTextStyle() ?? (_sankeyChart.ThemeService == null ? new SankeyThemeTextStyle() : _sankeyChart.ThemeService.GetLabelTextStyle);
            ISankeyThemeTextStyle nodeLabelStyle = tempStyle;
            string? backgroundColor = _sankeyChart.LabelSettings?.Color;
            // The cast aliases nodeLabelStyle, so setting FontColor here changes the style used
            // below. A style of any other ISankeyThemeTextStyle type makes the cast throw
            // InvalidCastException.
            SankeyThemeTextStyle labelStyle = (SankeyThemeTextStyle)nodeLabelStyle;
            // A non-empty LabelSettings colour wins. With no theme service, the colour is that
            // setting or empty. Otherwise, dark and high-contrast themes force white, and other
            // themes use the contrast colour computed above.
            labelStyle.FontColor = !string.IsNullOrEmpty(backgroundColor) || _sankeyChart.ThemeService == null
                ? backgroundColor ?? string.Empty
                : _sankeyChart.ThemeService.IsDarkOrHighContrast() ? "white" : color;
            // A handler may cancel the label, rewrite its text or replace its style. Cancelling
            // returns null, which ProcessAndGetData skips.
            if (HandleLabelRendering(levelInfo, nodeInfo, ref nodeLabelStyle))
            {
                return null!;
            }
            // The measured size decides whether the label fits on its preferred side of the node.
            var (actual_Width, actual_Height) = SankeyHelper.MeasureText(nodeInfo.NodeLabel, nodeLabelStyle);
            double text_X, text_Y;
            string text_Anchor;
            bool isRTL = _sankeyChart.IsRTL();
            if (IsVertical())
            {
                // In vertical layout the label is centred horizontally on the node with a middle
                // anchor, 10 units beyond the node's edge.
                text_X = nodeRect.X + nodeRect.Width / 2;
                text_Anchor = "middle";
                // In right-to-left, level 0 sits at the bottom, so the label prefers the space
                // above the node. It moves below when its height would cross the top of the area.
                if (isRTL)
                {
                    // Above node
                    text_Y = nodeRect.Y - 10;
                    if (text_Y - actual_Height < RenderingSize.Y)
                    {
                        // Below node
                        text_Y = nodeRect.Y + nodeRect.Height + 10;
                    }
                }
                else
                {
                    // Below node
                    text_Y = nodeRect.Y + nodeRect.Height + 10;
                    // Otherwise the label goes below the node and flips above when it would pass
                    // RenderingSize.Height.
                    if (text_Y + actual_Height > RenderingSize.Height)
                    {
                        // Above node
                        text_Y = nodeRect.Y - 10;
                    }
                }
            }
            else
            {
                // In horizontal right-to-left, the label prefers the left side with an end anchor.
                // It moves right with a start anchor when its measured width would cross
                // RenderingSize.X.
                if (isRTL)
                {
                    // Left to node
                    text_X = nodeRect.X - 10;
                    text_Anchor = "end";
                    if (text_X - actual_Width < RenderingSize.X)
                    {
                        // Right to node
                        text_X = nodeRect.X + nodeRect.Width + 10;
                        text_Anchor = "start";
                    }
                }
                else
                {
                    // Right to node
                    text_X = nodeRect.X + nodeRect.Width + 10;
                    text_Anchor = "start";
                    // Example: a node's right edge at 580, a label 40 wide and an area width of
                    // 600 give text_X = 590. Since 590 + 40 > 600, the label flips to the node's
                    // left side at X - 10 with an end anchor.
                    if (text_X + actual_Width > RenderingSize.Width)
                    {
                        // Left to node
                        text_X = nodeRect.X - 10;
                        text_Anchor = "end";
                    }
                }
                // Horizontal labels are centred vertically on the node. DominantBaseline "middle"
                // centres the glyphs on this Y.
                text_Y = nodeRect.Y + nodeRect.Height / 2;
            }
            // Coordinates use the invariant culture so that decimals stay as dots in SVG
            // attributes. The id combines the container, level index and node index.
            TextOptions textOption = new TextOptions()
            {
                Id = $"{containerId}_label_{levelInfo.LevelIndex}_{nodeInfo.NodeIndex}",
                Text = nodeInfo.NodeLabel,
                X = text_X.ToString(CultureInfo.InvariantCulture),
                Y = text_Y.ToString(CultureInfo.InvariantCulture),
                FontStyle = nodeLabelStyle.FontStyle,
                FontWeight = nodeLabelStyle.FontWeight,
                FontSize = nodeLabelStyle.FontSize,
                FontFamily = nodeLabelStyle.FontFamily,
                Fill = nodeLabelStyle.FontColor,
                TextAnchor = text_Anchor,
                DominantBaseline = "middle"
            };
            return textOption;
        }

        /// <summary>
        /// Parses the color and returns the RGB value based on color string format.
        /// </summary>
        /// <param name="colorString">The color letter.</param>
        /// <returns>The RGB value of the color.</returns>
        static Color GetRGBValue(string colorString)
        {
            // Normalize input
            colorString = colorString.Trim().ToLower(CultureInfo.CurrentCulture);

            // Handle RGB format
            if (colorString.StartsWith("rgb(", StringComparison.Ordinal) ||
                colorString.StartsWith("rgba(", StringComparison.Ordinal))
            {
                // Removing the prefix and the closing bracket leaves comma-separated components.
                // Both prefixes are removed because "rgb(" is not a substring of "rgba(".
                string[] rgba = colorString
                    .Replace("rgba(", "", StringComparison.Ordinal)
                    .Replace("rgb(", "", StringComparison.Ordinal)
                    .Replace(")", "", StringComparison.Ordinal)
                    .Split(',');

                // Components must be integers: a decimal or a percentage makes int.Parse throw
                // FormatException. Values outside 0–255 make Color.FromArgb throw. Any fourth,
                // alpha component is never read.
                int r = int.Parse(rgba[0].Trim(), CultureInfo.InvariantCulture);
                int g = int.Parse(rgba[1].Trim(), CultureInfo.InvariantCulture);
                int b = int.Parse(rgba[2].Trim(), CultureInfo.InvariantCulture);

                // Ignore alpha if present
                return System.Drawing.Color.FromArgb(r, g, b);
            }

            // Handle hex format
            if (colorString.StartsWith('#'))
            {
                // Expand 3-digit hex to 6-digit
                if (colorString.Length == 4)
                {
                    // Shorthand hex is doubled digit by digit, so #abc becomes #aabbcc.
                    colorString = $"#{colorString[1]}{colorString[1]}{colorString[2]}{colorString[2]}{colorString[3]}{colorString[3]}";
                }

                // ColorTranslator.FromHtml parses the six-digit form.
                return System.Drawing.ColorTranslator.FromHtml(colorString);
            }

            // Handle named colors (e.g., "red", "blue", "transparent")
            return System.Drawing.Color.FromName(colorString);
        }


        /// <summary>
        /// Processes label rendering event and updates font color if needed.
        /// </summary>
        /// <param name="levelInfo">Level information for the node.</param>
        /// <param name="nodeInfo">Node information.</param>
        /// <param name="labelStyle">The current text style to update.</param>
        /// <returns>True to cancel rendering, false to continue.</returns>
        private bool HandleLabelRendering(LevelInfo levelInfo, NodeInfo nodeInfo, ref ISankeyThemeTextStyle labelStyle)
        {
            // With no subscriber, the label keeps the text and style computed by the caller.
            if (_sankeyChart.LabelRendering == null)
            {
                return false;
            }

            // The event receives the current text, a node stub carrying only the id, the node
            // weight, and a copy of the style with opacity 1.
            SankeyLabelRenderEventArgs args = new SankeyLabelRenderEventArgs()
            {
                Text = nodeInfo.NodeLabel,
                Node = new SankeyDataNode() { Id = nodeInfo.NodeId },
                Value = nodeInfo.NodeWeight,
                Cancel = false,
                LabelStyle = new SankeyEventFont()
                {
                    Color = labelStyle.FontColor,
                    FontFamily = labelStyle.FontFamily,
                    Size = labelStyle.FontSize,
                    FontStyle = labelStyle.FontStyle,
                    FontWeight = labelStyle.FontWeight,
                    Opacity = 1
                },
            };
            // Text changed by the handler is written back to NodeInfo, so later reads of NodeLabel
            // see it. The style is replaced by a new object built from the event, and the opacity
            // is not carried over.
            _sankeyChart.LabelRendering.Invoke(args);
            nodeInfo.NodeLabel = args.Text;
            labelStyle = new SankeyThemeTextStyle()
            {
                FontColor = args.LabelStyle.Color,
                FontFamily = args.LabelStyle.FontFamily,
                FontSize = args.LabelStyle.Size,
                FontStyle = args.LabelStyle.FontStyle,
                FontWeight = args.LabelStyle.FontWeight,
            };
            // True means the label is cancelled.
            return args.Cancel;
        }

        /// <summary>
        /// Generates the path option for a link based on node and link information.
        /// </summary>
        /// <param name="levelInfo">Level information of the source node.</param>
        /// <param name="nodeInfo">Source node information.</param>
        /// <param name="linkInfo">Link information.</param>
        /// <returns>The rendered path for the link.</returns>
        private PathOptions GetLinkPathOption(LevelInfo levelInfo, NodeInfo nodeInfo, LinkInfo linkInfo)
        {
            // The upstream node and its level are resolved from TargetInfo, falling back to empty
            // objects. Both end rectangles come from the stored map, or are defaults when missing.
            NodeInfo targetNode = GetNodeInfo(linkInfo.TargetInfo ?? new TargetInfo()) ?? new NodeInfo();
            LevelInfo targetLevel = GetLevelInfo(linkInfo.TargetInfo ?? new TargetInfo()) ?? new LevelInfo();
            RectOptions sourceNodeRect = GetRectOptionByNodeInfo(nodeInfo.NodeId);
            RectOptions targetNodeRect = GetRectOptionByNodeInfo(targetNode.NodeId);
            // The base coordinates assume left-to-right flow. Right-to-left overrides one
            // coordinate at each end below.
            var (sourceLinkStart_X, sourceLinkStart_Y, targetLinkStart_X, targetLinkStart_Y) = CalculateLinkCoordinates(levelInfo, nodeInfo, targetNode, linkInfo);
            string sourceNodeColor = nodeInfo.NodeColor;
            string? targetNodeColor = linkInfo.TargetInfo?.TargetNodeColor ?? string.Empty;
            string linkPath;
            if (IsVertical())
            {
                // Vertical band thickness is this link's share of each end's weight-scaled width.
                // The upstream end uses TargetNodeWeight and that node's own width.
                double sourceLinkHeight = linkInfo.LinkWeight / (nodeInfo.NodeWeight) * GetNodeWidth(levelInfo, nodeInfo);
                double targetLinkHeight = (linkInfo.LinkWeight / (linkInfo.TargetInfo?.TargetNodeWeight) ?? 0) * GetNodeWidth(targetLevel, targetNode);
                // In vertical right-to-left, this node lies above its upstream node. The band
                // therefore leaves this node's bottom edge and meets the upstream node's top edge.
                if (_sankeyChart.IsRTL())
                {
                    sourceLinkStart_Y = sourceNodeRect.Y + sourceNodeRect.Height;
                    targetLinkStart_Y = targetNodeRect.Y;
                }
                linkPath = CalculateSmoothCurvedSplinePath(sourceLinkStart_X, sourceLinkStart_Y, targetLinkStart_X, targetLinkStart_Y, sourceLinkHeight, targetLinkHeight, linkInfo.LinkCurvature);
            }
            else
            {
                // Thickness at each end is that end's share of its node's height. Example: a link
                // of weight 20 on a node weighing 80 and 160 tall is 20 / 80 × 160 = 40 thick, and
                // the two ends can differ.
                double sourceLinkHeight = linkInfo.LinkWeight / (nodeInfo.NodeWeight) * GetNodeHeight(levelInfo, nodeInfo);
                double targetLinkHeight = (linkInfo.LinkWeight / (linkInfo.TargetInfo?.TargetNodeWeight) ?? 0) * GetNodeHeight(targetLevel, targetNode);
                // In horizontal right-to-left, this node lies left of its upstream node. The band
                // therefore leaves this node's right edge and meets the upstream node's left edge.
                if (_sankeyChart.IsRTL())
                {
                    sourceLinkStart_X = sourceNodeRect.X + sourceNodeRect.Width;
                    targetLinkStart_X = targetNodeRect.X;
                }
                linkPath = CalculateSmoothCurvedSplinePath(sourceLinkStart_X, sourceLinkStart_Y, targetLinkStart_X, targetLinkStart_Y, sourceLinkHeight, targetLinkHeight, linkInfo.LinkCurvature);
            }
            // The id names the owning level, node and link index plus the upstream level and node.
            // It also seeds the gradient id.
            string linkId = GetLinkPathElementId(levelInfo.LevelIndex, nodeInfo.NodeIndex, linkInfo.LinkIndex, linkInfo.TargetInfo?.TargetLevelIndex ?? 0, targetNode.NodeIndex);
            string gradientId = "gradient-" + linkId;
            // The colours go in as (upstream colour, this node's colour), matching GetPathFill's
            // (sourceColor, targetColor) parameters.
            string fill = GetPathFill(linkInfo, gradientId, targetNodeColor!, sourceNodeColor);
            // Gradient data is recorded for every link, even when the fill ends up a solid colour.
            // The upstream colour is given first.
            _gradientDictionary[gradientId] = new GradientInfo(targetNodeColor, sourceNodeColor, _sankeyChart.IsRTL(), IsVertical());
            // The link hook receives the chosen fill and the link data looked up from the upstream
            // node to this node. The fill it returns replaces the computed one.
            if (_sankeyChart.LinkRendering != null)
            {
                SankeyLinkRenderEventArgs linkRenderArgs = new SankeyLinkRenderEventArgs()
                {
                    Fill = fill,
                    Link = _sankeyChart.GetLinkDataByIds(targetNode.NodeId, nodeInfo.NodeId)
                };
                _sankeyChart.LinkRendering.Invoke(linkRenderArgs);
                fill = linkRenderArgs.Fill;
            }
            
            // With a stroke width of 0, the band is drawn by its fill alone. Its opacity is the
            // resolved LinkOpacity.
            PathOptions pathOption = new PathOptions()
            {
                Id = linkId,
                Stroke = targetNodeColor,
                StrokeWidth = 0,
                Fill = fill,
                Direction = linkPath,
                Opacity = linkInfo.LinkOpacity,
                AccessibilityText = $"Link: {targetNode.NodeId} {targetNode.NodeWeight} to {nodeInfo.NodeId} {nodeInfo.NodeWeight}"
            };
            // Navigation order is grouped by the upstream node's level. That level's map is
            // created on first use and stored on the chart.
            if (!_sankeyChart.NavigationOrderForPaths.TryGetValue(linkInfo.TargetInfo?.TargetLevelIndex ?? 0, out Dictionary<int, string>? linkOrder))
            {
                linkOrder = new Dictionary<int, string>();
                _sankeyChart.NavigationOrderForPaths[linkInfo.TargetInfo?.TargetLevelIndex ?? 0] = linkOrder;
            }
            // TryAdd keeps the first path id for a repeated order key.
            linkOrder.TryAdd(GetLinkOrder(targetNode.NodeIndex, linkInfo.TargetInfo?.TargetLinkIndex ?? 0), pathOption.Id!);
            return pathOption;
        }

        /// <summary>
        /// Gets the fill value for a link path based on the specified link configuration and gradient information.
        /// </summary>
        /// <param name="linkInfo">Contains link color settings.</param>
        /// <param name="gradientId">Contains the unique identifier of the gradient.</param>
        /// <param name="sourceColor">Contains the color from the source node.</param>
        /// <param name="targetColor">Contains the color from the target node.</param>
        /// <returns>The fill value for the link path.</returns>
        private static string GetPathFill(LinkInfo linkInfo, string gradientId, string sourceColor, string targetColor)
        {
            // An explicit link colour overrides the colour type.
            if (!string.IsNullOrEmpty(linkInfo.LinkColor))
            {
                return linkInfo.LinkColor;
            }

            // Blend, and any unlisted value, refer to the gradient by id. Source and Target return
            // the colour passed in under that name.
            return linkInfo.LinkColorType switch
            {
                SankeyColorType.Blend => $"url(#{gradientId})",
                SankeyColorType.Source => sourceColor,
                SankeyColorType.Target => targetColor,
                _ => $"url(#{gradientId})",
            };
        }

        /// <summary>
        /// Calculates the link order based on node and link indices.
        /// </summary>
        /// <param name="nodeIndex">Index of the node.</param>
        /// <param name="linkIndex">Index of the link.</param>
        /// <returns>The calculated sequence value.</returns>
        private static int GetLinkOrder(int nodeIndex, int linkIndex)
        {
            // Example: node index 2 with link index 0 gives 3 × 1000 + 1 = 3001. While link
            // indexes stay below 1000, one node's keys stay below the next node's, so sorting
            // groups links by node first.
            return ((nodeIndex + 1) * 1000) + (linkIndex + 1);
        }

        /// <summary>
        /// The function calculates a smooth curved spline path between two points and
        /// applies a specified curvature to determine the path's shape.
        /// </summary>
        /// <param name="startX">The link start point top X value.</param>
        /// <param name="startY">The link start point top Y value.</param>
        /// <param name="endX">The end bottom X position of the link's end point.</param>
        /// <param name="endY">The end bottom Y position of the link's end point.</param>
        /// <param name="sourceLinkHeight">Height of the source link.</param>
        /// <param name="targetLinkHeight">Height of the targetNode link.</param>
        /// <param name="linkCurvature">A value between 0(no curvature) - 1(maximum curvature) that determines the curvature.</param>
        /// <returns>A string representing the path.</returns>
        private string CalculateSmoothCurvedSplinePath(double startX, double startY, double endX, double endY, double sourceLinkHeight, double targetLinkHeight, double linkCurvature)
        {
            // The band is a closed shape: a cubic along one edge from start to end, a straight
            // segment across the end thickness, a cubic back along the other edge, then a close
            // across the start thickness.
            double curveFactor = linkCurvature * 0.5;
            if (IsVertical())
            {
                // Here the axes are swapped: point1X and point2X hold Y values, and point1Y and
                // point2Y hold X values. That is why they are written as point1Y,point1X in the
                // path, and the thickness extends along +X.
                double point1X = startY + (endY - startY) * curveFactor;
                double point1Y = startX - targetLinkHeight * 0.1;
                double point2X = endY - (endY - startY) * curveFactor;
                double point2Y = endX + sourceLinkHeight * 0.1;
                // Each vertical path also records its start point as green and its end point as
                // red, which GetCircleOptions turns into markers. The list is only ever appended
                // to.
                _circleCenterPositions.Add((startX, startY, "green"));
                _circleCenterPositions.Add((endX, endY, "red"));
                return
                $"M {startX.ToString(CultureInfo.InvariantCulture)},{startY.ToString(CultureInfo.InvariantCulture)} " +
                $"C {point1Y.ToString(CultureInfo.InvariantCulture)},{point1X.ToString(CultureInfo.InvariantCulture)} {point2Y.ToString(CultureInfo.InvariantCulture)},{point2X.ToString(CultureInfo.InvariantCulture)} {endX.ToString(CultureInfo.InvariantCulture)},{endY.ToString(CultureInfo.InvariantCulture)} " +
                $"L {(endX + targetLinkHeight).ToString(CultureInfo.InvariantCulture)},{endY.ToString(CultureInfo.InvariantCulture)} " +
                $"C {(point2Y + targetLinkHeight).ToString(CultureInfo.InvariantCulture)},{point2X.ToString(CultureInfo.InvariantCulture)} {(point1Y + sourceLinkHeight).ToString(CultureInfo.InvariantCulture)},{point1X.ToString(CultureInfo.InvariantCulture)} {(startX + sourceLinkHeight).ToString(CultureInfo.InvariantCulture)},{startY.ToString(CultureInfo.InvariantCulture)} Z";
            }
            else
            {
                // The control points lie curveFactor of the way in from each end along the flow
                // axis. Example: start X 100, end X 300 and curvature 0.5 give a factor of 0.25,
                // so control X values of 150 and 250. Across the flow they are nudged by 10% of a
                // thickness.
                double point1X = startX + (endX - startX) * curveFactor;
                double point1Y = startY - targetLinkHeight * 0.1;
                double point2X = endX - (endX - startX) * curveFactor;
                double point2Y = endY + sourceLinkHeight * 0.1;
                // The top edge runs from (startX, startY) to (endX, endY), drops by
                // targetLinkHeight, returns along the bottom edge to (startX, startY +
                // sourceLinkHeight), and closes.
                return
                $"M {startX.ToString(CultureInfo.InvariantCulture)},{startY.ToString(CultureInfo.InvariantCulture)} " +
                $"C {point1X.ToString(CultureInfo.InvariantCulture)},{point1Y.ToString(CultureInfo.InvariantCulture)} {point2X.ToString(CultureInfo.InvariantCulture)},{point2Y.ToString(CultureInfo.InvariantCulture)} {endX.ToString(CultureInfo.InvariantCulture)},{endY.ToString(CultureInfo.InvariantCulture)} " +
                $"L {endX.ToString(CultureInfo.InvariantCulture)},{(endY + targetLinkHeight).ToString(CultureInfo.InvariantCulture)} " +
                $"C {point2X.ToString(CultureInfo.InvariantCulture)},{(point2Y + targetLinkHeight).ToString(CultureInfo.InvariantCulture)} {point1X.ToString(CultureInfo.InvariantCulture)},{(point1Y + sourceLinkHeight).ToString(CultureInfo.InvariantCulture)} {startX.ToString(CultureInfo.InvariantCulture)},{(startY + sourceLinkHeight).ToString(CultureInfo.InvariantCulture)} Z";
            }
        }

        /// <summary>
        /// Calculates the starting and ending coordinates for linking the source node to the target node.
        /// </summary>
        /// <param name="levelInfo">Contains the source level information.</param>
        /// <param name="nodeInfo">Contains the source node information.</param>
        /// <param name="targetInfo">Contains the target node information.</param>
        /// <param name="linkInfo">Contains the link path information.</param>
        /// <returns>The starting and ending coordinates for linking the source node to the target node.</returns>
        private (double, double, double, double) CalculateLinkCoordinates(LevelInfo levelInfo, NodeInfo nodeInfo, NodeInfo targetInfo, LinkInfo linkInfo)
        {
            // A missing rectangle comes back as a default RectOptions, so the band is built from
            // default coordinates instead of failing.
            RectOptions sourceNodeRect = GetRectOptionByNodeInfo(nodeInfo.NodeId);
            RectOptions targetNodeRect = GetRectOptionByNodeInfo(targetInfo.NodeId);
            double linkStartX, linkStartY, targetLinkStart_X, targetLinkStart_Y;
            if (IsVertical())
            {
                // The vertical band leaves this node's top edge at an X shifted past earlier
                // links. It arrives at the upstream node's bottom edge, shifted by the flow that
                // node sends out before this link.
                linkStartX = CalculateLinkStartX(sourceNodeRect, nodeInfo, linkInfo);
                linkStartY = sourceNodeRect.Y;
                // Example: an upstream node of weight 100 and width 200, with 30 units of outgoing
                // flow listed before this link, gives an offset of 30 / 100 × 200 = 60.
                targetLinkStart_X = targetNodeRect.X + (linkInfo.TargetInfo?.TargetLinkStart ?? 0) / (linkInfo.TargetInfo?.TargetNodeWeight ?? 0) * targetNodeRect.Width;
                targetLinkStart_Y = targetNodeRect.Y + targetNodeRect.Height;
                return (linkStartX, linkStartY, targetLinkStart_X, targetLinkStart_Y);
            }
            else
            {
                // The horizontal band leaves this node's left edge and arrives at the upstream
                // node's right edge. Both ends are offset by earlier flow, so bands stack without
                // overlapping.
                linkStartX = sourceNodeRect.X;
                linkStartY = CalculateLinkStartY(sourceNodeRect, nodeInfo, linkInfo);
                targetLinkStart_X = targetNodeRect.X + targetNodeRect.Width;
                targetLinkStart_Y = targetNodeRect.Y + (linkInfo.TargetInfo?.TargetLinkStart ?? 0) / (linkInfo.TargetInfo?.TargetNodeWeight ?? 0) * targetNodeRect.Height;
                return (linkStartX, linkStartY, targetLinkStart_X, targetLinkStart_Y);
            }
        }

        /// <summary>
        /// Calculates the link start position X based on cumulative weights of previous links in the node.
        /// </summary>
        /// <param name="nodeRect">The node rectangle that the link belongs to.</param>
        /// <param name="nodeInfo">The node instance containing the link.</param>
        /// <param name="linkInfo">The link instance for which to calculate the start X position.</param>
        /// <returns>The X position for the link start.</returns>
        private static double CalculateLinkStartX(RectOptions nodeRect, NodeInfo nodeInfo, LinkInfo linkInfo)
        {
            // LinkIndex matches the link's position in LinkInfos, so the offset covers every
            // earlier link of this node.
            return nodeRect.X + GetCumulativePreviousLinksWidth(nodeInfo, linkInfo.LinkIndex, nodeRect.Width);
        }

        /// <summary>
        /// Calculates the cumulative width of all links before the current link in the node's link list.
        /// </summary>
        /// <param name="nodeInfo">Contains the node instance containing the links.</param>
        /// <param name="currentLinkIndex">Contains the index of the current link.</param>
        /// <param name="nodeWidth">Contains the width of the node for proportional calculation.</param>
        /// <returns>The cumulative width of all previous links.</returns>
        private static double GetCumulativePreviousLinksWidth(NodeInfo nodeInfo, int currentLinkIndex, double nodeWidth)
        {
            // Example: earlier links weighing 10 and 30 on a node of weight 80 and width 160 give
            // (10 + 30) / 80 × 160 = 80. Link index 0 gives 0.
            double cumulativeWidth = 0;
            for (int i = 0; i < currentLinkIndex; i++)
            {
                LinkInfo link = nodeInfo.LinkInfos?[i] ?? new LinkInfo();
                cumulativeWidth += (link.LinkWeight / nodeInfo.NodeWeight) * nodeWidth;
            }
            return cumulativeWidth;
        }

        /// <summary>
        /// Calculates the link start position Y based on cumulative weights of previous links in the node.
        /// </summary>
        /// <param name="nodeRect">The node rectangle that the link belongs to.</param>
        /// <param name="nodeInfo">The node instance containing the link.</param>
        /// <param name="linkInfo">The link instance for which to calculate the start Y position.</param>
        /// <returns>The Y position for the link start.</returns>
        private static double CalculateLinkStartY(RectOptions nodeRect, NodeInfo nodeInfo, LinkInfo linkInfo)
        {
            // This is the horizontal counterpart of CalculateLinkStartX, working in heights.
            return nodeRect.Y + GetCumulativePreviousLinksHeight(nodeInfo, linkInfo.LinkIndex, nodeRect.Height);
        }

        /// <summary>
        /// Calculates the cumulative height of all links before the current link in the node's link list.
        /// </summary>
        /// <param name="nodeInfo">Contains the node instance containing the links.</param>
        /// <param name="currentLinkIndex">Contains the index of the current link.</param>
        /// <param name="nodeHeight">Contains the height of the node for proportional calculation.</param>
        /// <returns>The cumulative height of all previous links.</returns>
        private static double GetCumulativePreviousLinksHeight(NodeInfo nodeInfo, int currentLinkIndex, double nodeHeight)
        {
            // This is the same proportional sum as the width version. A link at index 2 whose
            // predecessors weigh 10 and 30, on a node of weight 80 and height 160, starts 80 below
            // the node's top.
            double cumulativeHeight = 0;
            for (int i = 0; i < currentLinkIndex; i++)
            {
                LinkInfo link = nodeInfo.LinkInfos?[i] ?? new LinkInfo();
                cumulativeHeight += (link.LinkWeight / nodeInfo.NodeWeight) * nodeHeight;
            }
            return cumulativeHeight;
        }

        /// <summary>
        /// Retrieves rendering options for a node based on its unique identifier.
        /// </summary>
        /// <param name="nodeId">The unique identifier of the node whose rendering options are to be retrieved. Cannot be null.</param>
        /// <returns>A <see cref="RectOptions"/> object containing the rendering options for the specified node. If no options are
        /// found for the node, returns a default <see cref="RectOptions"/> instance.</returns>
        private RectOptions GetRectOptionByNodeInfo(string nodeId)
        {
            // This never returns null: an unknown node id yields a new default RectOptions.
            RectOptions? rectOptions = _rectOptions.TryGetValue(nodeId, out RectOptions? opt) ? opt : null;
            rectOptions = rectOptions == null ? new RectOptions() : rectOptions;
            return rectOptions;
        }

        /// <summary>
        /// Retrieves the target node information based on the specified target node details.
        /// </summary>
        /// <param name="targetInfo">Contains the target node layers.</param>
        /// <returns>NodeInfo for the specified target node.</returns>
        private NodeInfo? GetNodeInfo(TargetInfo targetInfo)
        {
            // Matching is by the LevelIndex and NodeIndex values, not by list position. If the
            // level exists but lacks the node, an empty NodeInfo is returned; only a missing level
            // returns null.
            LevelInfo? levelInfo = LevelInfos?.FirstOrDefault(level => level.LevelIndex == targetInfo.TargetLevelIndex);
            if (levelInfo != null)
            {
                NodeInfo? nodeInfo = levelInfo.NodeInfos?.FirstOrDefault(node => node.NodeIndex == targetInfo.TargetNodeIndex);
                nodeInfo ??= new NodeInfo();
                return nodeInfo;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the target level information based on the specified target node details.
        /// </summary>
        /// <param name="targetInfo">Contains the target node layers.</param>
        /// <returns>LevelInfo for the specified target node.</returns>
        private LevelInfo? GetLevelInfo(TargetInfo targetInfo)
        {
            // This uses the same level lookup as GetNodeInfo and returns the level, or null.
            LevelInfo? levelInfo = LevelInfos?.FirstOrDefault(level => level.LevelIndex == targetInfo.TargetLevelIndex);
            if (levelInfo != null)
            {
                return levelInfo;
            }
            return null;
        }

        /// <summary>
        /// Gets the circle options for rendering.
        /// </summary>
        public List<CircleOptions> GetCircleOptions()
        {
            // Every recorded link end point becomes a circle of radius 5 with a 1-unit black
            // outline. Ids count from 0 in recording order, prefixed by the container id.
            List<CircleOptions> circleOptions = new List<CircleOptions>();
            int circleIndex = 0;
            foreach ((double cx, double cy, string color) coordinates in _circleCenterPositions)
            {
                (double cx, double cy, string color) = coordinates;
                CircleOptions circleOption = new CircleOptions()
                {
                    Id = $"{containerId}_circle_{circleIndex}",
                    Cx = cx.ToString(CultureInfo.InvariantCulture),
                    Cy = cy.ToString(CultureInfo.InvariantCulture),
                    R = "5",
                    Fill = color,
                    Stroke = "Black",
                    StrokeWidth = 1,
                    Opacity = 1
                };
                circleIndex++;
                circleOptions.Add(circleOption);
            }
            return circleOptions;
        }

        /// <summary>
        /// Gets the gradient dictionary containing gradient information for link rendering.
        /// </summary>
        public Dictionary<string, GradientInfo> GetGradientDictionary => _gradientDictionary;

        /// <summary>
        /// Retrieves the NodeDetails object associated with the specified node ID from the node levels.
        /// </summary>
        /// <param name="nodeId">The unique identifier of the node to retrieve. Cannot be null or empty.</param>
        /// <returns>The NodeDetails object for the specified node ID if found; otherwise, <c>null</c> if no matching node
        /// exists.</returns>
        private NodeDetails? GetNodeDetailsById(string nodeId)
        {
            // Levels are searched in dictionary enumeration order, and the first node with the id
            // is returned.
            foreach (NodeLevel level in nodeLevels.Values)
            {
                NodeDetails? node = level.Nodes.FirstOrDefault(node => node.Id == nodeId);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Calculates comprehensive metrics for a target node based on its level and position within the dataset.
        /// </summary>
        /// <param name="targetId">The unique identifier of the target node for which to calculate metrics.</param>
        /// <param name="sourceId">The unique identifier of the source node to match outgoing connections.</param>
        /// <param name="nodeLevels">Contains the complete dataset of node levels and their node collections.</param>
        /// <returns>A TargetInfo object containing the calculated metrics for the target node including level information,
        /// weights, and indices.</returns>
        public static TargetInfo CalculateNodeMetrics(string targetId, string sourceId, Dictionary<int, NodeLevel> nodeLevels)
        {
            // These are the defaults when the node is not found: zero weights, padding 10 and an
            // empty colour. The caller fills in the colour later.
            int targetLevelIndex = 0;
            double targetLevelWeight = 0;
            int targetNodeCount = 0;
            int targetNodeIndex = 0;
            double targetNodeWeight = 0;
            string targetNodeColor = string.Empty;
            double targetNodePadding = 10;
            int targetLinkIndex = 0;
            double targetLinkWeight = 0;
            double targetLinkStart = 0;
            // A null or empty level map returns a default TargetInfo.
            if (nodeLevels == null || nodeLevels.Count == 0)
            {
                return new TargetInfo();
            }

            // The walk stops after the level holding targetId. The level weight still sums every
            // node of that level, because the inner loop does not stop at the match. If the id is
            // never found, the result carries the last level's index, weight and count, with node
            // index and weight 0.
            foreach (var kvp in nodeLevels)
            {
                targetLevelIndex = kvp.Key;
                NodeLevel level = kvp.Value;
                targetLevelWeight = 0;
                targetNodeCount = level.Nodes.Count;
                bool nodeFound = false;

                foreach (var node in level.Nodes)
                {
                    targetLevelWeight += node.Weight;
                    if (node.Id == targetId)
                    {
                        nodeFound = true;
                        targetNodeIndex = level.Nodes.FindIndex(node => node.Id == targetId);
                        targetNodeWeight = node.Weight;
                        // The link index is sourceId's position among the outgoing links, or -1
                        // when absent. The start is the sum of outgoing flow before it. Example:
                        // outgoing A 5, B 10, C 20 with sourceId C gives index 2 and start 15. If
                        // sourceId is absent, TakeWhile sums all outgoing flow.
                        targetLinkIndex = node.OutgoingNodes.ToList().FindIndex(x => x.Key == sourceId);
                        targetLinkStart = node.OutgoingNodes.TakeWhile(x => x.Key != sourceId).Sum(x => x.Value);
                    }
                }
                if (nodeFound)
                {
                    break;
                }
            }
            TargetInfo targetInfo = new TargetInfo
            {
                TargetLevelIndex = targetLevelIndex,
                TargetLevelWeight = targetLevelWeight,
                TargetNodeCount = targetNodeCount,
                TargetNodeIndex = targetNodeIndex,
                TargetNodeWeight = targetNodeWeight,
                TargetNodeColor = targetNodeColor,
                TargetNodePadding = targetNodePadding,
                TargetLinkIndex = targetLinkIndex,
                TargetLinkWeight = targetLinkWeight,
                TargetLinkStart = targetLinkStart
            };
            return targetInfo;
        }

        /// <summary>
        /// Retrieves the level and node information for the specified level index and node index.
        /// </summary>
        /// <param name="level">Contains the index of the level for which to retrieve node information.</param>
        /// <param name="nodeIndex">Contains the index of the node within the specified level for which to retrieve information.</param>
        /// <returns>A tuple containing the LevelInfo and NodeInfo for the given indices, or null values if the indices are out of range.</returns>
        public (LevelInfo?, NodeInfo?) GetLevelNodeInfo(int level, int nodeIndex)
        {
            // LevelInfos is indexed by list position here, which matches LevelIndex only when
            // levels were added as 0, 1, 2 in order. A bad level gives (null, null) and a bad node
            // index gives (level, null).
            if (LevelInfos == null || level < 0 || level >= LevelInfos.Count)
            {
                return (null, null);
            }
            LevelInfo levelInfo = LevelInfos[level];
            // When NodeInfos is null, the lifted comparison is false, so the check passes and the
            // ?? below supplies an empty NodeInfo.
            if (nodeIndex < 0 || nodeIndex >= levelInfo.NodeInfos?.Count)
            {
                return (levelInfo, null);
            }
            NodeInfo? nodeInfo = levelInfo.NodeInfos?[nodeIndex] ?? new NodeInfo();
            return (levelInfo, nodeInfo);
        }

        /// <summary>
        /// Retrieves the node information for the specified level and node index.
        /// </summary>
        /// <param name="level">Contains the index of the level from which to retrieve the node information.</param>
        /// <param name="nodeIndex">Contains the index of the node within the specified level to retrieve.</param>
        /// <returns>The NodeInfo object for the specified level and node index, or null if the level index is invalid.</returns>
        public NodeInfo? GetNodeInfo(int level, int nodeIndex)
        {
            // Only the level index is checked, so callers must pass a nodeIndex inside that
            // level's NodeInfos. A null NodeInfos list yields an empty NodeInfo.
            if (LevelInfos == null || level < 0 || level >= LevelInfos.Count)
            {
                return null;
            }
            return LevelInfos[level].NodeInfos?[nodeIndex] ?? new NodeInfo();
        }

        /// <summary>
        /// Retrieves information about a specific link by its level, node, and link index.
        /// </summary>
        /// <param name="levelIndex">The zero-based index of the level containing the node.</param>
        /// <param name="nodeIndex">The zero-based index of the node within the specified level.</param>
        /// <param name="linkIndex">The zero-based index of the link within the specified node.</param>
        /// <returns>A LinkInfo object containing details about the link, or null if the specified indices are out of range.</returns>
        public LinkInfo? GetLinkInfo(int levelIndex, int nodeIndex, int linkIndex)
        {
            // Every index is range-checked and any miss returns null. A null NodeInfos or
            // LinkInfos makes the lifted comparison false, which also returns null.
            if (LevelInfos != null && levelIndex >= 0 && levelIndex < LevelInfos.Count)
            {
                LevelInfo level = LevelInfos[levelIndex];
                if (nodeIndex >= 0 && nodeIndex < level.NodeInfos?.Count)
                {
                    NodeInfo node = level.NodeInfos[nodeIndex];
                    if (linkIndex >= 0 && linkIndex < node.LinkInfos?.Count)
                    {
                        return node.LinkInfos[linkIndex];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Generates a unique element identifier for a node rectangle based on its level and position indices.
        /// </summary>
        /// <param name="levelIndex">The zero-based index of the level that contains the node.</param>
        /// <param name="nodeIndex">The zero-based index of the node within its containing level.</param>
        /// <returns>A formatted string representing the unique element identifier in the format
        /// "{containerId}_{levelIndex}_{nodeIndex}".</returns>
        internal string GetNodeRectElementId(int? levelIndex, int nodeIndex)
        {
            // A null level index interpolates as an empty segment. Example: container "chart",
            // level 1 and node 2 give "chart_1_2".
            return $"{containerId}_{levelIndex}_{nodeIndex}";
        }

        /// <summary>
        /// Generates a unique identifier for an SVG path element that represents a link between two nodes.
        /// </summary>
        /// <param name="sourceLevel">The zero-based index of the level containing the source node.</param>
        /// <param name="sourceNode">The zero-based index of the source node within its level.</param>
        /// <param name="linkIndex">The zero-based index of the link within the source node.</param>
        /// <param name="targetLevel">The zero-based index of the level containing the target node.</param>
        /// <param name="targetNode">The zero-based index of the target node within its level.</param>
        /// <returns>
        /// A formatted string in the format "{containerId}_{sourceLevel}_{sourceNode}_{linkIndex}_{targetLevel}_{targetNode}"
        /// that uniquely identifies the SVG path element representing the specified link.
        /// </returns>
        internal string GetLinkPathElementId(int sourceLevel, int sourceNode, int linkIndex, int targetLevel, int targetNode)
        {
            // Both ends appear in the id. Example: "chart_2_0_1_1_3" is link 1 of node 0 in level
            // 2, whose upstream node is node 3 in level 1.
            return $"{containerId}_{sourceLevel}_{sourceNode}_{linkIndex}_{targetLevel}_{targetNode}";
        }
    }

}
