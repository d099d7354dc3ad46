using UnityEngine;

/// <summary>
/// The shape of a path: a chain of cubic Bezier curves. Point 0 starts the chain, then each curve
/// adds three points: two controls and the curve's end.
/// </summary>
public class PathScript : MonoBehaviour
{
    [SerializeField] private Vector3[] _points;
    [SerializeField] private BezierControlPointMode[] _modes;
    [SerializeField] private bool _loop;

    public bool Loop => _loop;

    public void Init(PathData pathData)
    {
        _points = pathData.Points;
        _modes = pathData.Modes;
        _loop = pathData.Loop;
    }

    public Vector3[] GetPoints()
    {
        return _points;
    }

    public BezierControlPointMode[] GetModes()
    {
        return _modes;
    }

    /// <summary>
    /// t runs from 0 to 1 over the whole chain; the point is relative to the path's position.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        int curveCount = (_points.Length - 1) / 3;
        int i;
        if (t >= 1f)
        {
            t = 1f;
            i = (curveCount - 1) * 3;
        }
        else
        {
            t = System.Math.Max(t, 0f) * curveCount;
            int curve = (int)t;
            t -= curve;
            i = curve * 3;
        }

        float u = 1f - t;
        Vector3 point = _points[i] * (u * u * u) + _points[i + 1] * (3f * u * u * t)
                        + _points[i + 2] * (3f * u * t * t) + _points[i + 3] * (t * t * t);
        return transform.position + point;
    }
}
