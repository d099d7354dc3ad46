/*
 * Serializable containers describing a graph as node and edge arrays, each edge holding two
 * integer node fields.
 */
using UnityEngine;

[System.Serializable]
public class EdgeData {
    public int Id;
    public int Node1;
    public int Node2;
    public bool Destroy;
    public bool DisabledAtStart;
}

[System.Serializable]
public class GraphData {
    public NodeData[] Nodes;
    public EdgeData[] Edges;
}
