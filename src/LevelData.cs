/*
 * Serializable description of one level, marked so its public fields can be serialized: timing,
 * star and rank thresholds, two graphs, parts, post-finish camera settings, paths and solutions.
 */
using UnityEngine;

[System.Serializable]
public class LevelData {
    public int Id;
    public string Name;
    public int ThemeId;
    public string LevelType;
    public int TimeLimit;
    public int[] StarLimit;
    public string ConstellationName;
    public string Picture;
    public int UnlockCondition;
    /// <summary>
    /// GameGraph and FinalGraph share the GraphData type, so each carries its own separate node and
    /// edge arrays.
    /// </summary>
    public GraphData GameGraph;
    public GraphData FinalGraph;
    public LevelPartData[] Parts;
    public Vector3 FinalCameraPosition;
    public bool ShouldCameraMoveAfterFinish;
    public int[] RankLimits;
    public float FinalCameraRotation;
    public float FinalGraphScale;
    public float MenuDelayAfterFinish;
    public PathData[] Paths;
    public LevelSolutionData[] Solutions;
}
