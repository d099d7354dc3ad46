/*
 * Randomly searches for edges and visit requirements that give a level, or one part of it, a
 * wanted solution profile. Each iteration rerolls the visit requirement of the nodes in scope,
 * replaces the edges in the part's id range with random ones through LevelBuilder.InstantiateEdge,
 * and runs LevelBuilder's solver. It stops at the first result with between 1 and
 * _maxSolutionsCount solutions and at least _minDeadEndsCount dead ends; otherwise the scene keeps
 * the last attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelGenerator : MonoBehaviour {
    /// <summary>
    /// Edges are compared as (lower id, higher id), so a blocked pair must list the lower id first
    /// to match.
    /// </summary>
    [SerializeField] private Vector2[] _blockedEdges;

    private List<Vector2> _blockedEdgesList;

    //Node settings
    [SerializeField] private int _minNodeRequirement;
    [SerializeField] private int _maxNodeRequirement;

    //Edge settings
    [SerializeField] private int _minEdgeCount;
    [SerializeField] private int _maxEdgeCount;

    [SerializeField] private PartScriptEd _part;
    [SerializeField] private Transform _edgesContainer;
    [SerializeField] private Transform _nodesContainer;

    // Level builder reference
    [SerializeField] private LevelBuilder _levelBuilder;
    [SerializeField] private GameObject _edgePrefab;

    [SerializeField] private int _maxSolutionsCount = 20;
    [SerializeField] private int _minDeadEndsCount = 500;
    [SerializeField] private int _maxIterations = 10000;

    public void GenerateLevel() {
        _blockedEdgesList = new List<Vector2>();
        foreach (Vector2 vector2 in _blockedEdges) {
            _blockedEdgesList.Add(vector2);
        }

        // Fills LevelBuilder's node map for the part, which InstantiateEdge needs to resolve
        // endpoints.
        _levelBuilder.LoadDataStructure(_part);

        for (int i = 0; i < _maxIterations; i++) {
            SetNodeRequireVisits();
            GenerateEdges();
            LevelSolution solution = _levelBuilder.FindAndDisplaySolutions(10, _part);
            if (solution.SolutionsCount > 0
                && solution.SolutionsCount <= _maxSolutionsCount
                && solution.deadEndsCount >= _minDeadEndsCount
            ) {
                Debug.Log(solution.ToString());
                return;
            }
        }

        Debug.Log("level generated - NO SOLUTIONS!");
    }

    private void GenerateEdges() {
        ClearEdges();
        CreateEdges();
    }

    private void ClearEdges() {
        if (_part == null) {
            // Without a part every edge is rebuilt; with one, only edges in its id range are
            // destroyed, so other parts keep theirs.
            _levelBuilder.ClearLevelGameObjects(_edgesContainer);
            return;
        }

        EdgeScriptEd[] edgeScriptEds = _edgesContainer.GetComponentsInChildren<EdgeScriptEd>();
        int firstEdgeId = _part.GetFirstEdgeId();
        int maxEdgeId = _part.GetMaxEdgeId();
        foreach (EdgeScriptEd edgeScriptEd in edgeScriptEds) {
            if (edgeScriptEd.Id >= firstEdgeId && edgeScriptEd.Id <= maxEdgeId) {
                DestroyImmediate(edgeScriptEd.gameObject);
            }
        }
    }

    private void CreateEdges() {
        int firstEdgeId = GetFirstEdgeId();
        int minNodeId = GetMinNodeId();
        int maxNodeId = GetMaxNodeId();
        
        // Unity's integer Random.Range excludes the maximum, so +1 makes it inclusive: 3 to 5
        // gives 3, 4 or 5.
        int edgeCount = Random.Range(_minEdgeCount, _maxEdgeCount + 1);

        List<Vector2> currentEdgesList = new List<Vector2>();
        //Create Edges
        int edgeCounter = 0;
        int startNodeId = -1;
        int targetNodeId = -1;

        // Limitsiz döng yaratmamak için sayı kullandım
        int deathCounter = 1000;
        int currentCounter = 0;
        while (edgeCounter < edgeCount && deathCounter > currentCounter) {
            currentCounter++;
            startNodeId = Random.Range(minNodeId, maxNodeId + 1);
            targetNodeId = Random.Range(minNodeId, maxNodeId + 1);
            if (startNodeId == targetNodeId) {
                continue;
            }

            Vector2 edgeVector;
            // Ordering the pair makes 4-2 and 2-4 the same edge for the blocked and duplicate
            // checks.
            if (startNodeId > targetNodeId) {
                edgeVector = new Vector2(targetNodeId, startNodeId);
            }
            else {
                edgeVector = new Vector2(startNodeId, targetNodeId);
            }

            // Check edge validity
            if (_blockedEdgesList.Contains(edgeVector)) {
                continue;
            }

            if (!currentEdgesList.Contains(edgeVector)) {
                edgeCounter++;
                currentEdgesList.Add(edgeVector);
                // Ids run upward from the part's first edge id, so ClearEdges and
                // LoadDataStructure find these edges in the part's range.
                EdgeData edgeData = new EdgeData {Id = firstEdgeId, Node1 = (int) edgeVector.x, Node2 = (int) edgeVector.y};
                _levelBuilder.InstantiateEdge(edgeData, _edgesContainer, Color.yellow);
                firstEdgeId++;
            }
        }
    }

    private void SetNodeRequireVisits() {
        NodeScriptEd[] nodeScripts = _nodesContainer.GetComponentsInChildren<NodeScriptEd>();
        foreach (NodeScriptEd nodeScript in nodeScripts) {
            if (CanSetVisitCount(nodeScript.Id)) {
                nodeScript.SetVisitRequirement(Random.Range(_minNodeRequirement, _maxNodeRequirement + 1));
            }
        }
    }

    private bool CanSetVisitCount(int nodeId) {
        if (_part != null) {
            return Array.IndexOf(_part.NodeIds, nodeId) >= 0;
        }

        return true;
    }

    private int GetFirstEdgeId() {
        if (_part != null) {
            return _part.GetFirstEdgeId();
        }

        return 1;
    }

    private int GetMinNodeId() {
        if (_part != null) {
            return _part.NodeIds.Min();
        }

        return 0;
    }

    private int GetMaxNodeId() {
        if (_part != null) {
            return _part.NodeIds.Max();
        }

        // Assumes node ids run from 0 to count - 1, e.g. 6 nodes give 5.
        return _nodesContainer.GetComponentsInChildren<NodeScriptEd>().Length - 1;
    }
}
