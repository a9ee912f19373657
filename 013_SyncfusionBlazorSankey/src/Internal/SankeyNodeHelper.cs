/*
 * Groups the diagram's nodes into numbered stages from their links and totals the flow through
 * each node. CalculateNodeLevels indexes links per node and sums the values. AssignLevels then
 * walks forward from every node without incoming links, placing each node in the stage of its
 * longest path from such a start. Nodes are wrapped as NodeDetails with their incoming and
 * outgoing amounts, and ArrangeNodesInLevels reorders each node's outgoing targets to match their
 * order in the next stage.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Sankey.Internal
{
    public static class SankeyNodeHelper
    {
        /// <summary>
        /// Processes the Sankey data to calculate the positions of nodes and links, ensuring nodes are placed sequentially after processing their incoming nodes.
        /// </summary>
        /// <param name="data">The Sankey data containing nodes and links.</param>
        /// <returns>A dictionary mapping levels to their corresponding rendering nodes.</returns>
        public static Dictionary<int, NodeLevel> CalculateNodeLevels(SankeyDataModel data)
        {
            // Null data returns this empty result; with no nodes no levels are created.
            var nodeLevels = new Dictionary<int, NodeLevel>();

            var nodeValues = new Dictionary<string, double>();
            var nodeLevelMap = new Dictionary<string, int>();
            var incomingLinks = new Dictionary<string, List<SankeyDataLink>>();
            var outgoingLinks = new Dictionary<string, List<SankeyDataLink>>();

            // Handle null or insufficient data
            if (data == null)
            {
                return nodeLevels;
            }

            // Initialize node data structures
            if (data.Nodes != null)
            {
                foreach (var node in data.Nodes)
                {
                    // Every node gets a zero value, level -1 meaning not yet reached, and empty
                    // link lists, so later lookups by id find an entry.
                    nodeValues[node.Id] = 0; // Initialize node value
                    nodeLevelMap[node.Id] = -1; // Initialize level
                    incomingLinks[node.Id] = new List<SankeyDataLink>();
                    outgoingLinks[node.Id] = new List<SankeyDataLink>();
                }
            }

            // Categorize links based on their source and target
            if (data.Links != null)
            {
                foreach (var link in data.Links)
                {
                    // Each link is indexed under its target as incoming and under its source as
                    // outgoing.
                    incomingLinks[link.TargetId].Add(link);
                    outgoingLinks[link.SourceId].Add(link);
                }
            }

            // Calculate node values based on incoming and outgoing links
            if (data.Nodes != null)
            {
                foreach (var node in data.Nodes)
                {
                    // A node's value is the total it receives, or for a start node the total it
                    // sends: links A→B 5 and A→C 3 give A 8 and B 5; a node with no links gets 0.
                    if (incomingLinks[node.Id].Count == 0)
                    {
                        // It's an input-only node
                        nodeValues[node.Id] = outgoingLinks[node.Id].Sum(link => link.Value);
                    }
                    else
                    {
                        // It's an intermediate/output node
                        nodeValues[node.Id] = incomingLinks[node.Id].Sum(link => link.Value);
                    }
                }

                // Determine levels based on the structure of the graph
                foreach (var startNode in data.Nodes.Where(n => incomingLinks[n.Id].Count == 0).Select(n => n.Id).ToList())
                {
                    AssignLevels(startNode, 0, nodeLevelMap, outgoingLinks);
                }

                // Create NodeLevel instances based on calculated levels
                int maxLevel = nodeLevelMap.Count > 0 ? System.Math.Max(nodeLevelMap.Values.Max(), 0) : -1;
                for (int i = 0; i <= maxLevel; i++)
                {
                    nodeLevels[i] = new NodeLevel(i);
                }

                // Populate RenderingNodes with calculated values
                foreach (var node in data.Nodes)
                {
                    var level = System.Math.Max(nodeLevelMap[node.Id], 0);
                    var nodeInfo = new NodeDetails(node.Id, nodeValues[node.Id])
                    {
                        IncomingNodes = incomingLinks[node.Id].GroupBy(link => link.SourceId).ToDictionary(group => group.Key, group => group.Sum(link => link.Value)),
                        OutgoingNodes = outgoingLinks[node.Id].GroupBy(link => link.TargetId).ToDictionary(group => group.Key, group => group.Sum(link => link.Value)),
                        Color = node.Color,
                        Padding = node.Padding,
                        Width = node.Width
                    };
                    nodeLevels[level].Nodes.Add(nodeInfo);
                }
            }
            return ArrangeNodesInLevels(nodeLevels, data);
        }

        /// <summary>
        /// Depth-first walk that raises a node's level only when the new path is longer, and only
        /// then revisits its targets. With A→B, B→C and A→C, C ends at level 2 whichever link comes
        /// first, one stage after B.
        /// </summary>
        private static void AssignLevels(string nodeId, int level, Dictionary<string, int> nodeLevelMap, Dictionary<string, List<SankeyDataLink>> outgoingLinks)
        {
            AssignLevels(nodeId, level, nodeLevelMap, outgoingLinks, new HashSet<string>());
        }

        private static void AssignLevels(string nodeId, int level, Dictionary<string, int> nodeLevelMap, Dictionary<string, List<SankeyDataLink>> outgoingLinks, HashSet<string> path)
        {
            // Update the node's level if it hasn't been set or if we found a longer path
            if (nodeLevelMap[nodeId] < level && path.Add(nodeId))
            {
                nodeLevelMap[nodeId] = level;
                foreach (var link in outgoingLinks[nodeId])
                {
                    AssignLevels(link.TargetId, level + 1, nodeLevelMap, outgoingLinks, path);
                }
                path.Remove(nodeId);
            }
        }

        private static Dictionary<int, NodeLevel> ArrangeNodesInLevels(Dictionary<int, NodeLevel> nodeLevels, SankeyDataModel data)
        {
            // Order outgoing nodes to minimize crossings
            foreach (var level in nodeLevels.Values)
            {
                foreach (var node in level.Nodes)
                {
                    // Sort outgoing nodes based on the order in the next level
                    var orderedOutgoingNodes = node.OutgoingNodes.OrderBy(entry => GetNodeOrderInNextLevel(nodeLevels, level.Level + 1, entry.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
                    node.OutgoingNodes = orderedOutgoingNodes;
                }
            }

            return nodeLevels;
        }

        /// <summary>
        /// Linear search of the next level's node list for the id; an absent level or id gives
        /// int.MaxValue.
        /// </summary>
        private static int GetNodeOrderInNextLevel(Dictionary<int, NodeLevel> nodeLevels, int nextLevelIndex, string nodeId)
        {
            if (nodeLevels.TryGetValue(nextLevelIndex, out var nextLevelNodes))
            {
                for (int i = 0; i < nextLevelNodes.Nodes.Count; i++)
                {
                    if (nextLevelNodes.Nodes[i].Id == nodeId)
                    {
                        return i;
                    }
                }
            }
            return int.MaxValue; // Return max value if node not found for sorting purposes
        }
    }
}
