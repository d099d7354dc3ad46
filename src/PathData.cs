/*
 * Serializable path: points with control-point modes, loop flag, target node, duration, walker
 * mode and colliders.
 */
using Assets.Scripts;
using UnityEngine;

[System.Serializable]
public class PathData {
    public Vector3[] Points;
    public BezierControlPointMode[] Modes;
    public bool Loop;
    public int TargetNodeId;
    public float Duration;
    public PathWalkerMode Mode;
    public PathCollisionAreaData[] Colliders;
}
