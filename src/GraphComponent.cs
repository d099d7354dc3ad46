/*
 * Builds the playable graph from LevelData and answers GameLevelManager's questions about it.
 * LoadGraph creates node objects keyed by id, then edge objects whose ends look those nodes up,
 * then per-node neighbour arrays, then optional paths. Each path collider registers itself on an
 * edge, so this order has to be kept. Selecting a node greys every edge and disables every node,
 * then activates the unlocked edges around it and enables its unlocked neighbours. Move checks
 * combine lock state, adjacency and the edge's Disabled flag; end checks ask each NodeComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;

public class GraphComponent : MonoBehaviour
{
    [SerializeField] private GameObject _edgePrefab;
    [SerializeField] private GameObject _edgeContainer;
    [SerializeField] private Color _edgeEnabledColor;
    [SerializeField] private Color _edgeDisabledColor;
    [SerializeField] private GameObject _nodesContainer;
    [SerializeField] private GameObject _nodePrefab;
    [SerializeField] private GameObject _pathPrefab;
    [SerializeField] private GameObject _pathColliderPrefab;
    [SerializeField] private GameObject _pathsContainer;
    
    private Dictionary<int, NodeData> _nodes;
    /// <summary>
    /// Maps each node id to the ids joined to it by any edge, disabled ones included; every node
    /// has an entry, possibly empty.
    /// </summary>
    private Dictionary<int, int[]> _neighbours;
    /// <summary>
    /// Maps each node id to the edge objects touching it; only nodes with at least one edge get an
    /// entry.
    /// </summary>
    private Dictionary<int, List<EdgeComponent>> _adjacentEdges;

    private GameLevelManager _levelManager;
    private PlayerScript _player;

    public Dictionary<int, EdgeComponent> Edges { get; private set; }
    public Dictionary<int, NodeComponent> NodeComponents { get; private set; }

    public void LoadGraph(LevelData levelData, PlayerScript player, GameLevelManager levelManager)
    {
        _levelManager = levelManager;
        _player = player;
        CreateNodes(levelData.GameGraph.Nodes);
        CreateEdges(levelData.GameGraph.Edges);
        CalculateNeighbours(levelData.GameGraph.Edges);
        if (levelData.Paths != null)
        {
            CreatePaths(levelData.Paths);
        }
    }

    private void CreateNodes(NodeData[] nodeData)
    {
        NodeComponents = new Dictionary<int, NodeComponent>();
        _nodes = new Dictionary<int, NodeData>();
        foreach (NodeData node in nodeData)
        {
            GameObject nodeObj = Instantiate(_nodePrefab, _nodesContainer.transform);
            nodeObj.name = node.ID.ToString();
            nodeObj.transform.position = new Vector3(node.PosX, node.PosY, node.PosZ);
            NodeComponent nodeComponent = nodeObj.GetComponent<NodeComponent>();
            nodeComponent.Init(node);
            // Dictionary.Add throws on a repeated node ID.
            NodeComponents.Add(node.ID, nodeComponent);
            _nodes.Add(node.ID, node);
        }
    }

    private void CreateEdges(EdgeData[] edgeData)
    {
        _adjacentEdges = new Dictionary<int, List<EdgeComponent>>();
        Edges = new Dictionary<int, EdgeComponent>();
        foreach (EdgeData edge in edgeData)
        {
            // Both node ids must already be in NodeComponents, so nodes are created first.
            EdgeComponent edgeComponent = CreateAndSetUpEdge(NodeComponents[edge.Node1], NodeComponents[edge.Node2], edge);
            AddEdgeToNode(edge.Node1, edgeComponent);
            AddEdgeToNode(edge.Node2, edgeComponent);
            Edges.Add(edge.Id, edgeComponent);

            // An edge disabled at start is hidden as well as flagged Disabled by SetUp;
            // EdgeComponent.Enable can show it again.
            if (edge.DisabledAtStart)
            {
                edgeComponent.gameObject.SetActive(false);
            }
        }
    }

    private void AddEdgeToNode(int nodeId, EdgeComponent edge)
    {
        List<EdgeComponent> edges = GetOrCreateAdjacentEdges(nodeId);
        edges.Add(edge);
    }

    private List<EdgeComponent> GetOrCreateAdjacentEdges(int nodeId)
    {
        if (_adjacentEdges.ContainsKey(nodeId))
        {
            return _adjacentEdges[nodeId];
        }

        List<EdgeComponent> adjacentEdges = new List<EdgeComponent>();
        _adjacentEdges.Add(nodeId, adjacentEdges);
        return adjacentEdges;
    }

    private EdgeComponent CreateAndSetUpEdge(NodeComponent startNode, NodeComponent endNode, EdgeData edgeData)
    {
        GameObject edgeObj = Instantiate(_edgePrefab, _edgeContainer.transform);
        EdgeComponent edgeComponent = edgeObj.GetComponent<EdgeComponent>();
        edgeComponent.SetUp(startNode, endNode, edgeData);
        return edgeComponent;
    }

    /// <summary>
    /// Scans every edge for each node, so the cost is nodes times edges. Edges (1,2) and (2,3) give
    /// node 2 the array [1,3]. A parallel edge adds the same id twice, and the continue statements
    /// keep a loop edge from adding its node twice.
    /// </summary>
    private void CalculateNeighbours(EdgeData[] edgeData)
    {
        _neighbours = new Dictionary<int, int[]>();
        foreach (NodeData node in _nodes.Values)
        {
            List<int> neighbours = new List<int>();
            foreach (EdgeData edge in edgeData)
            {
                if (edge.Node1 == node.ID)
                {
                    neighbours.Add(edge.Node2);
                    continue;
                }

                if (edge.Node2 == node.ID)
                {
                    neighbours.Add(edge.Node1);
                    continue;
                }
            }
            _neighbours.Add(node.ID, neighbours.ToArray());
        }
    }

    private void CreatePaths(PathData[] pathsData)
    {
        foreach (PathData path in pathsData)
        {
            CreatePath(path);
        }
    }

    private void CreatePath(PathData path)
    {
        GameObject pathObject = Instantiate(_pathPrefab, _pathsContainer.transform);
        PathScript pathScript = pathObject.GetComponent<PathScript>();
        pathScript.Init(path);
        PathWalker pathWalker = pathObject.GetComponent<PathWalker>();
        // The walker gets the target node's transform and references to the player, the manager
        // and this graph.
        pathWalker.Init(path, NodeComponents[path.TargetNodeId].transform, _player, _levelManager, this);

        // Each collider registers once, so an edge covered by two colliders needs two Enable calls
        // before it becomes usable.
        foreach (PathCollisionAreaData pathColliderData in path.Colliders)
        {
            GameObject pathCollider = Instantiate(_pathColliderPrefab, pathObject.transform);
            BoxCollider2D boxCollider = pathCollider.GetComponent<BoxCollider2D>();
            boxCollider.offset = pathColliderData.Offset;
            boxCollider.size = pathColliderData.Size;
            MovingNodeTrigger movingNodeTrigger = pathCollider.GetComponent<MovingNodeTrigger>();
            movingNodeTrigger.targetEdgeId = pathColliderData.TargetEdgeId;
            movingNodeTrigger.walker = pathWalker;
            // Requires TargetEdgeId to be an id that exists in Edges, so edges have to be created
            // before paths.
            Edges[movingNodeTrigger.targetEdgeId].RegisterMovableNode();
        }
    }

    public void NodeSelected(int nodeId)
    {
        // Clearing first leaves only the new node's surroundings lit.
        DeselectAllEdges();
        DisableAllNodes();

        SelectNode(nodeId);
    }

    public void SelectNode(int nodeId)
    {
        NodeComponent node = NodeComponents[nodeId];
        // Requires nodeId to touch at least one edge, since _adjacentEdges has no entry otherwise.
        foreach (EdgeComponent edge in _adjacentEdges[nodeId])
        {
            // Edges touching a locked node keep the disabled colour.
            if (!CanActivateEdge(edge))
            {
                continue;
            }
            edge.Activate(node.Id);
        }
        // Neighbours are enabled without checking the joining edge's Disabled flag; CanMoveToNode
        // still refuses such a move.
        IEnumerable<int> nodes = _neighbours[nodeId]
            .Where(connectedNode => !IsNodeLocked(connectedNode));
        foreach (int neighbour in nodes)
        {
            NodeComponents[neighbour].Enable();
        }
    }

    private bool CanActivateEdge(EdgeComponent edge)
    {
        return !IsNodeLocked(edge.Data.Node1) && !IsNodeLocked(edge.Data.Node2);
    }

    private bool IsNodeLocked(int nodeId)
    {
        return NodeComponents[nodeId].IsLocked();
    }

    private void DeselectAllEdges()
    {
        foreach (EdgeComponent edgeComponent in Edges.Values)
        {
            edgeComponent.Deactivate();
        }
    }

    public void DisableAllNodes()
    {
        foreach (NodeComponent node in NodeComponents.Values)
        {
            node.Disable();
        }
    }

    public bool CanMoveToNode(int actualNodeId, int targetNodeId)
    {
        // Checks run in order and stop early. An unknown target id throws on lookup, while an
        // unknown current node just yields false.
        return !NodeComponents[targetNodeId].IsLocked() 
               && _neighbours.ContainsKey(actualNodeId)
               && _neighbours[actualNodeId].Contains(targetNodeId) 
               && IsEdgeEnabled(actualNodeId, targetNodeId);
    }

    public void PlayerMovedToNode(int nodeId)
    {
        NodeComponents[nodeId].VisitNode();
    }

    public bool IsNodeVisitCountExceded(int nodeId)
    {
        return NodeComponents[nodeId].IsNodeVisitCountExceded();
    }

    public bool IsAllNodesRequirementsFilled()
    {
        // All returns true for an empty node set.
        return NodeComponents.Values.All((node) => node.IsAllRequirementsFilled());
    }

    private bool IsEdgeEnabled(int node1, int node2)
    {
        // Linear scan in either direction: the first matching edge decides, and no match means
        // false.
        foreach (EdgeComponent edge in Edges.Values)
        {
            if ((edge.Data.Node1 == node1 && edge.Data.Node2 == node2) ||
                (edge.Data.Node1 == node2 && edge.Data.Node2 == node1))
            {
                return !edge.Disabled;
            }
        }

        return false;
    }
}
