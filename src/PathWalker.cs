/*
 * Moves a star along its path on each frame, unless the game is paused or the walker has no
 * target. It advances progress by deltaTime/duration and puts the star at that point of the
 * PathScript. It then moves every edge touching the star, and carries the player when they stand
 * still on it. The one-argument Init copies only the data and leaves _target null, so Update does
 * nothing. The five-argument Init also wires in the scene objects.
 */
using UnityEngine;

/// <summary>
/// Moves a star along its path: one run lasts duration seconds, and the mode says what follows
/// it. The edges of the star follow it, and so does a player standing on it.
/// </summary>
public class PathWalker : MonoBehaviour
{
    public PathWalkerMode mode;
    public int targetNodeId;
    public float duration;

    private PathScript _path;
    private Transform _target;
    private PlayerScript _player;
    private GameLevelManager _glm;
    private GraphComponent _graph;
    private float _progress;
    private bool _goingBack;

    public void Init(PathData pathData)
    {
        mode = pathData.Mode;
        targetNodeId = pathData.TargetNodeId;
        duration = pathData.Duration;
    }

    public void Init(PathData pathData, Transform target, PlayerScript player, GameLevelManager glm, GraphComponent graph)
    {
        Init(pathData);
        _path = GetComponent<PathScript>();
        _target = target;
        _player = player;
        _glm = glm;
        _graph = graph;
    }

    void Update()
    {
        // After the one-argument Init, as in the builder, _target is null and the walker never
        // moves.
        if (_target == null || _glm.State == GameState.PAUSED)
        {
            return;
        }

        // With a duration of 4 at 50 frames a second, each frame adds 0.02 / 4 = 0.005 to the
        // progress.
        Advance(Time.deltaTime / duration);
        Vector3 position = _path.GetPoint(_progress);
        // The player rides only while standing on this star and not moving, so a player in
        // mid-move is left alone.
        bool carriesPlayer = _glm.ActualNodeId == targetNodeId && !_player.IsMoving();
        _target.position = position;
        foreach (EdgeComponent edge in _graph.Edges.Values)
        {
            if (edge.Data.Node1 == targetNodeId || edge.Data.Node2 == targetNodeId)
            {
                edge.UpdateByWalker(targetNodeId, position);
            }
        }

        if (carriesPlayer)
        {
            _player.transform.position = position;
        }
    }

    private void Advance(float step)
    {
        _progress += _goingBack ? -step : step;
        // Once stops at 1. Loop wraps around, so 1.02 becomes 0.02. PingPong reflects the
        // overshoot, so 1.02 becomes 0.98, and turns back.
        if (_progress > 1f)
        {
            switch (mode)
            {
                case PathWalkerMode.Once:
                    _progress = 1f; break;
                case PathWalkerMode.Loop:
                    _progress -= 1f; break;
                case PathWalkerMode.PingPong:
                    _progress = 2f - _progress;
                    _goingBack = true;
                    break;
            }
        }
        else if (_progress < 0f)
        {
            // Going back below 0 reflects as well, so -0.01 becomes 0.01, and the walker turns
            // forward again. Only PingPong ever sets _goingBack.
            _progress = -_progress;
            _goingBack = false;
        }
    }
}
