/*
 * Builds a level's scene objects from a JSON resource and turns the edited scene back into
 * LevelData. LoadLevel clears the five containers, parses the text, and creates nodes first,
 * because both edge sets look their endpoints up in _nodeMap, then parts and paths. For solving,
 * LoadDataStructure rebuilds the node, edge and part maps from the components now in the scene,
 * optionally narrowed to one part, and hands them to LevelSoutionFinder. GetLevelData reads every
 * container into sorted arrays, derives rank limits, solves each part, and stores the result in
 * _levelData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;

public class LevelBuilder : MonoBehaviour {
    [SerializeField] private GameObject _nodePrefab;
    [SerializeField] private GameObject _edgePrefab;
    [SerializeField] private GameObject _partPrefab;
    [SerializeField] private GameObject _pathPrefab;
    [SerializeField] private GameObject _pathColliderPrefab;
    [SerializeField] private Transform _nodesContainer;
    [SerializeField] private Transform _edgesContainer;
    [SerializeField] private Transform _finalGraphContainer;
    [SerializeField] private Transform _partsContainer;
    [SerializeField] private Transform _pathsContainer;
    [SerializeField] private int _levelId;
    [SerializeField] private string _levelName;
    [SerializeField] private Vector3 _finalCameraPosition;
    [SerializeField] private bool _shouldCameraMoveAfterFinish;
    [SerializeField] private float _menuDelayAfterFinish;
    [SerializeField] private float _finalCameraRotation;
    [SerializeField] private float _finalGraphScale;
    /// <summary>
    /// Step budget handed to LevelSoutionFinder.FindSolutions on every solve.
    /// </summary>
    [SerializeField] private int _maxStepCount = 10000;

    private LevelData _levelData;
    
    /// <summary>
    /// Keyed by id. CreateNodes, CreateEdges and CreateParts fill these on load; LoadDataStructure
    /// replaces them from the scene, narrowed to one part when one is given.
    /// </summary>
    private Dictionary<int, NodeScriptEd> _nodeMap;
    private Dictionary<int, EdgeScriptEd> _edgeMap;
    private Dictionary<int, PartScriptEd> _partMap;
    /// <summary>
    /// Undirected adjacency built by CalculateNeighbours from the current _edgeMap.
    /// </summary>
    private Dictionary<int, List<int>> _neighbours;

    public void SetLevelId(int newId) {
        _levelId = newId;
        // LoadLevel later overwrites this name with the one stored in the JSON.
        _levelName = "level-" + _levelId;
    }

    public void LoadLevel() {
        Debug.Log("Load Level - START");
        // The resource path is built from the id with an underscore, while SetLevelId builds the
        // name with a hyphen; the two are separate strings. With no file the scene stays as it is.
        TextAsset textAsset = (TextAsset) Resources.Load(Constants.LevelNameUrlPart + _levelId);
        if (textAsset == null) return;
        // Clearing happens only after the resource is found, so a missing level leaves the current
        // scene intact.
        ClearLevelGameObjects(_nodesContainer);
        ClearLevelGameObjects(_edgesContainer);
        ClearLevelGameObjects(_partsContainer);
        ClearLevelGameObjects(_finalGraphContainer);
        ClearLevelGameObjects(_pathsContainer);

        _levelData = JsonUtility.FromJson<LevelData>(textAsset.text);

        _levelName = _levelData.Name;
        _finalCameraPosition = _levelData.FinalCameraPosition;
        _shouldCameraMoveAfterFinish = _levelData.ShouldCameraMoveAfterFinish;
        _menuDelayAfterFinish = _levelData.MenuDelayAfterFinish;
        _finalCameraRotation = _levelData.FinalCameraRotation;
        _finalGraphScale = _levelData.FinalGraphScale;

        // Nodes must exist before CreateEdges and CreateFinalGraph, since InstantiateEdge reads
        // both endpoints from _nodeMap.
        CreateNodes();
        CreateEdges();
        CreateFinalGraph();
        CreateParts();
        CreatePaths();
        Debug.Log("Load Level - FINISH");
    }

    /// <summary>
    /// DestroyImmediate removes the child at once, so childCount drops each pass; a deferred
    /// destroy would leave child 0 in place and the loop would not end.
    /// </summary>
    public void ClearLevelGameObjects(Transform container) {
        while (container.childCount > 0) {
            DestroyImmediate(container.GetChild(0).gameObject);
        }
    }

    private void CreateNodes() {
        _nodeMap = new Dictionary<int, NodeScriptEd>();
        NodeData[] nodes = _levelData.GameGraph.Nodes;
        foreach (NodeData nodeData in nodes) {
            _nodeMap.Add(nodeData.ID, CreateNode(nodeData));
        }
    }
    
    private NodeScriptEd CreateNode(NodeData nodeData) {
        GameObject nodeObject = Instantiate(_nodePrefab, _nodesContainer);
        nodeObject.name = nodeData.ID.ToString();
        nodeObject.transform.position = new Vector3(nodeData.PosX, nodeData.PosY, 0); 
        
        NodeScriptEd nodeScript = nodeObject.GetComponent<NodeScriptEd>();
        nodeScript.Init(nodeData.ID, nodeData.VisitCountRequired);
        
        return nodeScript;
    }

    private void CreateEdges() {
        EdgeData[] edges = _levelData.GameGraph.Edges;
        _edgeMap = new Dictionary<int, EdgeScriptEd>();
        // Edges with Id 0 get 1, 2, 3 in file order; the counter advances only when an id is
        // assigned. If that collides with an explicit id, _edgeMap.Add throws.
        int currentEdgeId = 1;        
        foreach (EdgeData edge in edges) {
            if(edge.Id == 0) {
                // EdgeData is a reference type here, so the assigned id also stays in the loaded
                // _levelData.
                edge.Id = currentEdgeId++;
            }
            EdgeScriptEd edgeInstance = InstantiateEdge(edge, _edgesContainer, Color.green);
            _edgeMap.Add(edge.Id, edgeInstance);
        }
    }

    private void CreateFinalGraph() {
        // Final-graph edges reuse the game-graph nodes through _nodeMap and are not added to
        // _edgeMap, so the solver never sees them.
        EdgeData[] edges = _levelData.FinalGraph.Edges;
        foreach (EdgeData edge in edges) {
            InstantiateEdge(edge, _finalGraphContainer, Color.blue);
        }
    }

    public EdgeScriptEd InstantiateEdge(EdgeData edge, Transform parent, Color color) {
        GameObject edgeObject = Instantiate(_edgePrefab, parent);
        edgeObject.name = edge.Node1 + "-" + edge.Node2;
         
        EdgeScriptEd edgeScript = edgeObject.GetComponent<EdgeScriptEd>();
        // Throws KeyNotFoundException if either endpoint id is missing from _nodeMap; after
        // LoadDataStructure with a part, only that part's nodes are present.
        edgeScript.Init(edge.Id, _nodeMap[edge.Node1], _nodeMap[edge.Node2], color, edge.DisabledAtStart);
        return edgeScript;
    }

    private void CreateParts() {
        LevelPartData[] parts = _levelData.Parts;
        // The map is created before the null check, so a level without parts leaves it empty
        // rather than null.
        _partMap = new Dictionary<int, PartScriptEd>();
        if (parts == null) return;
        foreach (LevelPartData partData in parts) {
            CreatePart(partData);
        }
    }

    private void CreatePart(LevelPartData partData) {
        GameObject partObject = GameObject.Instantiate(_partPrefab, _partsContainer);
        PartScriptEd partScript = partObject.GetComponent<PartScriptEd>();
        partScript.Init(partData);
        partObject.name = partData.Id.ToString();
        
        // AddPart can run before any load, when _partMap is still null; the part object is then
        // created but not recorded.
        _partMap?.Add(partData.Id, partScript);
    }

    private void CreatePaths() {
        PathData[] paths = _levelData.Paths;
        if (paths == null) return;
        
        foreach (PathData pathData in paths) {
            // PathScript and PathWalker on the same prefab are both initialised from one PathData;
            // each collision area becomes a child collider object whose trigger carries its target
            // edge id.
            GameObject pathContainerObject = GameObject.Instantiate(_pathPrefab, _pathsContainer);
            PathScript pathScript = pathContainerObject.GetComponent<PathScript>();
            pathScript.Init(pathData);
            PathWalker pathWalker = pathContainerObject.GetComponent<PathWalker>();
            pathWalker.Init(pathData);

            foreach (PathCollisionAreaData collisionData in pathData.Colliders) {
                GameObject colliderObject = GameObject.Instantiate(_pathColliderPrefab, pathContainerObject.transform);
                BoxCollider2D collider = colliderObject.GetComponent<BoxCollider2D>();
                collider.offset = collisionData.Offset;
                collider.size = collisionData.Size;
                MovingNodeTrigger trigger = colliderObject.GetComponent<MovingNodeTrigger>();
                trigger.targetEdgeId = collisionData.TargetEdgeId;
            }            
        }
    }

    public List<LevelSolution> FindSolutionsForAllLevelParts() {
        List<LevelSolution> result = new List<LevelSolution>();
        // Parts are read from the scene, not from _partMap. With none, one solve runs over the
        // whole graph with a null part.
        PartScriptEd[] parts = _partsContainer.GetComponentsInChildren<PartScriptEd>();
        if (parts == null || parts.Length == 0) {
            result.Add(FindAndDisplaySolutions(10, null));
            return result;
        }
        foreach (PartScriptEd part in parts) {
            LevelSolution levelSolution = FindAndDisplaySolutions(10, part);
            result.Add(levelSolution);
        }
        return result;
    }

    public LevelSolution FindAndDisplaySolutions(int solutionCountLimit, PartScriptEd part) {
        // Reloading first makes the solve reflect the scene as it is now, including edges added by
        // LevelGenerator.
        LoadDataStructure(part);
        LevelSoutionFinder levelSoutionFinder = new LevelSoutionFinder(_nodeMap, _edgeMap, part);
        return levelSoutionFinder.FindSolutions(_maxStepCount);
    }

    private int GetMaxRequiredMoves() {
        // Sums requirements over the nodes in the current map, e.g. nodes needing 1, 2 and 2
        // visits give 5.
        return _nodeMap.Values.Sum(node => node.VisitCountRequired);
    }

    private void CalculateNeighbours() {
        _neighbours = new Dictionary<int, List<int>>();
        if (_edgeMap.Count == 0) return;

        // Each edge is added in both directions, e.g. edges 1-2 and 2-3 give 1:[2], 2:[1,3],
        // 3:[2]. Nodes without edges get no key, and repeated edges repeat entries.
        foreach (EdgeScriptEd edge in _edgeMap.Values) {
            AddNeighbour(edge.Node1.Id, edge.Node2.Id);
            AddNeighbour(edge.Node2.Id, edge.Node1.Id);
        }
    }

    private void AddNeighbour(int source, int target) {
        if (!_neighbours.ContainsKey(source)) {
            List<int> neighbourList = new List<int>() {target};
            _neighbours.Add(source, neighbourList);
        }
        else {
            List<int> neighbourList = _neighbours[source];
            neighbourList.Add(target);
            _neighbours[source] = neighbourList;
        }
    }

    private int GetPartVisitRequirementForNode(int nodeId) {
        // Checks the loaded data's parts but reads _partMap; when no part contains the node,
        // FirstOrDefault yields 0.
        if (_levelData == null || _levelData.Parts == null || _levelData.Parts.Length==0) return 0;
        
        return _partMap.Values
            .Where(part => part.NodeIds.Contains(nodeId))
            .Select(part => part.RequiredStarsVisitToUnlock)
            .FirstOrDefault();
    }
    
    public void LoadDataStructure(PartScriptEd part) {
        _nodeMap = new Dictionary<int, NodeScriptEd>();
        NodeScriptEd[] nodeScripts = _nodesContainer.GetComponentsInChildren<NodeScriptEd>();
        foreach (NodeScriptEd nodeScript in nodeScripts) {
            // Duplicate ids among scene components make Add throw here and for edges and parts
            // below.
            if (CanAddNodeToMap(part, nodeScript.Id)) {
                _nodeMap.Add(nodeScript.Id, nodeScript);
            }
        }

        _edgeMap = new Dictionary<int, EdgeScriptEd>();
        EdgeScriptEd[] edgeScripts = _edgesContainer.GetComponentsInChildren<EdgeScriptEd>();
        foreach (EdgeScriptEd edgeScript in edgeScripts) {
            if (CanAddEdgeToMap(part, edgeScript)) {
                _edgeMap.Add(edgeScript.Id, edgeScript);
            }
        }

        _partMap = new Dictionary<int, PartScriptEd>();
        PartScriptEd[] partScripts = _partsContainer.GetComponentsInChildren<PartScriptEd>();
        foreach (PartScriptEd partScript in partScripts) {
            // Parts are never filtered, so the part map always holds every part in the scene.
            _partMap.Add(partScript.Id, partScript);
        }
        // Runs last because it reads the _edgeMap just built.
        CalculateNeighbours();
    }

    private bool CanAddNodeToMap(PartScriptEd part, int nodeId) {
        if (part != null) {
            return Array.IndexOf(part.NodeIds, nodeId) >= 0;
        }        
        return true;
    }

    private bool CanAddEdgeToMap(PartScriptEd part, EdgeScriptEd edge) {
        if (part != null) {
            int firstEdgeId = part.GetFirstEdgeId();
            int maxEdgeId = part.GetMaxEdgeId();
            // Inclusive range: first 5 and max 9 keep edges 5 through 9.
            return edge.Id >= firstEdgeId && edge.Id <= maxEdgeId;
        }        
        return true;
    }

    public LevelData GetLevelData() {
        NodeData[] nodeDatas = ConvertNodes();
        
        GraphData gameGraph = new GraphData();
        gameGraph.Nodes = nodeDatas;
        gameGraph.Edges = ConvertGameGraphEdges();
        
        GraphData finalGraph = new GraphData();
        finalGraph.Edges = ConvertFinalGraphEdges();

        LevelPartData[] convertParts = ConvertParts();
        PathData[] paths = ConvertPaths();

        // Rank limits
        int[] rankLimits = CalculateRankLimits(nodeDatas, convertParts, paths);

        // Assigned before solving so the new data is current; FindSolutionsForAllLevelParts then
        // replaces the three maps through LoadDataStructure.
        _levelData = new LevelData {
            Name = _levelName,
            Id = _levelId,
            RankLimits = rankLimits,
            FinalCameraPosition = _finalCameraPosition,
            MenuDelayAfterFinish = _menuDelayAfterFinish,
            ShouldCameraMoveAfterFinish = _shouldCameraMoveAfterFinish,
            FinalCameraRotation = _finalCameraRotation,
            FinalGraphScale = _finalGraphScale,
            Parts = convertParts,
            GameGraph = gameGraph,
            FinalGraph = finalGraph,
            Paths = paths,
        };
        List<LevelSolution> levelSolutions = FindSolutionsForAllLevelParts();
        // Solutions follow the hierarchy order of the part components, which can differ from the
        // id-sorted Parts array; each entry carries its PartId.
        _levelData.Solutions = new LevelSolutionData[levelSolutions.Count];
        int solutionCounter = 0;
        foreach (LevelSolution levelSolution in levelSolutions) {
            _levelData.Solutions[solutionCounter] = levelSolution.GetData();
            solutionCounter++;
        }

        return _levelData;
    }

    private LevelPartData[] ConvertParts() {
        PartScriptEd[] partScripts = _partsContainer.GetComponentsInChildren<PartScriptEd>();
        List<LevelPartData> list = partScripts.Select(partScript => new LevelPartData {
            Id = partScript.Id,
            RequiredStarsVisitToUnlock = partScript.RequiredStarsVisitToUnlock,
            NodeIds = partScript.NodeIds,
            ShouldCameraMove = partScript.ShouldCameraMove,
            CameraPosition = partScript.CameraPosition,
            EnterNodeId = partScript.EnterNodeId,
            RequiredEndNodeIds = partScript.RequiredEndNodeIds,
            CameraRotation = partScript.CameraRotation
        }).ToList();
        
        // Sorting by id keeps the saved order independent of hierarchy order.
        list.Sort(((o1, o2) => o1.Id.CompareTo(o2.Id)));
        return list.ToArray();
    }
    
    private NodeData[] ConvertNodes() {
        NodeScriptEd[] nodeScripts = _nodesContainer.GetComponentsInChildren<NodeScriptEd>();
        List<NodeData> list = nodeScripts.Select(nodeScript => new NodeData {
            ID = nodeScript.Id,
            VisitCountRequired = nodeScript.VisitCountRequired,
            PosX = nodeScript.transform.position.x,
            PosY = nodeScript.transform.position.y,
            PosZ = nodeScript.transform.position.z,
        }).ToList();
        list.Sort((o1, o2) => o1.ID.CompareTo(o2.ID));
        return list.ToArray();
    }

    private EdgeData[] ConvertEdges(Transform container) {
        EdgeScriptEd[] edgeScripts = container.GetComponentsInChildren<EdgeScriptEd>();
        List<EdgeData> list = edgeScripts.Select(edgeScript => new EdgeData {
            Node1 = edgeScript.Node1.Id, 
            Node2 = edgeScript.Node2.Id, 
            Id = edgeScript.Id,
            DisabledAtStart = edgeScript.DisabledAtStart
        }).ToList();
        // Orders by Node1, then Node2: (2,5), (1,7), (2,3) become (1,7), (2,3), (2,5). Edge ids
        // are kept, so they need not be ordered.
        list.Sort((o1, o2) => {
            int compareTo = o1.Node1.CompareTo(o2.Node1);
            return compareTo == 0 ? o1.Node2.CompareTo(o2.Node2) : compareTo;
        });
        return list.ToArray();
    }

    private EdgeData[] ConvertGameGraphEdges() {
        return ConvertEdges(_edgesContainer);
    }
    
    private EdgeData[] ConvertFinalGraphEdges() {
        return ConvertEdges(_finalGraphContainer);
    }
    
    private PathData[] ConvertPaths() {
        PathScript[] pathScripts = _pathsContainer.GetComponentsInChildren<PathScript>();
        PathData[] pathDatas = new PathData[pathScripts.Length];

        int counter = 0;
        foreach (PathScript pathScript in pathScripts) {
            // Each PathScript object must also carry a PathWalker, whose mode, target and duration
            // are saved with the path.
            PathWalker pathWalker = pathScript.GetComponent<PathWalker>();
            PathData data = new PathData {
                Mode = pathWalker.mode,
                TargetNodeId = pathWalker.targetNodeId,
                Duration = pathWalker.duration,
                Modes = pathScript.GetModes(),
                Points = pathScript.GetPoints(),
                Loop = pathScript.Loop,
                Colliders = ConvertColliders(pathScript.gameObject)
            };
            pathDatas[counter] = data;
            counter++;
        }
		
        return pathDatas;
    }

    private PathCollisionAreaData[] ConvertColliders(GameObject parent) {
        // GetComponentsInChildren also returns a collider on the parent itself; every collider
        // found needs a MovingNodeTrigger.
        BoxCollider2D[] colliders = parent.GetComponentsInChildren<BoxCollider2D>();
        PathCollisionAreaData[] colliderDatas = new PathCollisionAreaData[colliders.Length];

        int counter = 0;
        foreach (BoxCollider2D collider in colliders) {
            MovingNodeTrigger movingNodeTrigger = collider.GetComponent<MovingNodeTrigger>();
            PathCollisionAreaData data = new PathCollisionAreaData {
                Offset = collider.offset,
                Size = collider.size,
                TargetEdgeId = movingNodeTrigger.targetEdgeId,
            };
            colliderDatas[counter] = data;
            counter++;
        }

        return colliderDatas;
    }

    public void AddNode() {
        // Last in hierarchy order, not the highest id: with ids 0, 4, 1 in that order the new node
        // gets 2.
        NodeScriptEd lastOrDefault = _nodesContainer.GetComponentsInChildren<NodeScriptEd>().LastOrDefault();
        NodeData data;
        if (lastOrDefault != null) {
            // The new node sits exactly on the previous one and keeps the default visit
            // requirement; it is not added to _nodeMap.
            data = new NodeData {
                ID = lastOrDefault.Id + 1,
                PosX = lastOrDefault.transform.position.x,
                PosY = lastOrDefault.transform.position.y,
            };
        }
        else {
            // With no nodes, the default NodeData gives id 0 at the origin.
            data = new NodeData();
        }

        CreateNode(data);
    }

    public void AddPart() {
        LevelPartData data = new LevelPartData();
        PartScriptEd[] parts = _partsContainer.GetComponentsInChildren<PartScriptEd>();
        if (parts != null && parts.Length>0) {
            PartScriptEd partScriptEd = parts.Last();
            // Same last-in-hierarchy rule as AddNode; with no parts the new part keeps the default
            // id.
            data.Id = partScriptEd.Id + 1;
        }

        CreatePart(data);
    }
    
    private int[] CalculateRankLimits(NodeData[] nodes, LevelPartData[] parts, PathData[] paths) {
        int nodeScore = GetTotalNodeVisitCount(nodes);
        int partScore = parts.Length;
        int pathScore = paths.Length;

        // Skor ağırlık katsayıları
        float nodeWeight = 0.75f;
        float partWeight = 1.5f;
        float pathWeight = 1.0f;

        // Example: 10 required visits, 2 parts and 1 path give 7.5 + 3 + 1 = 11.5.
        float totalScore = (nodeScore * nodeWeight) + (partScore * partWeight) + (pathScore * pathWeight);

        // Casting truncates: 11.5 gives 23 and 34 (from 34.5); the third limit is fixed.
        int tier1 = (int)(totalScore * 2);
        int tier2 = (int)(totalScore * 3);
        int tier3 = 999999;

        return new int[] { tier1, tier2, tier3 };
    }

    private int GetTotalNodeVisitCount(NodeData[] nodes) {
        int sum = 0;
        foreach (NodeData node in nodes) {
            sum += node.VisitCountRequired;
        }

        return sum;
    }
}
