/*
 * Draws an edge between two nodes with a world-space LineRenderer and animates one endpoint, so
 * the line grows out of a node or collapses back into it. Show and Hide choose which line index
 * moves and where it goes. Update then advances that index each frame until it arrives, and at the
 * end of a hide it deactivates the object. A count of moving nodes, registered by
 * RegisterMovableNode and changed by Enable and Disable, decides when the edge becomes usable or
 * disabled. Activate and Deactivate only recolour the line.
 */
using UnityEngine;

public class EdgeComponent : MonoBehaviour
{
    [SerializeField] private NodeComponent startNode;
    [SerializeField] private NodeComponent endNode;

    public EdgeData Data { get; private set; }
    public bool Disabled { get; private set; }

    private Vector3 _endCurrentPosition;
    private Vector3 _targetPosition;

    private LineRenderer _lineRenderer;

    /// <summary>
    /// World units per second for the animated endpoint; at 60 frames per second one step is about
    /// 0.58 units.
    /// </summary>
    private float _speed = 35f;

    [SerializeField] private bool _inActivationProcess;
    /// <summary>
    /// True when the given node is not the start node, so line index 0 is the animated one instead
    /// of index 1.
    /// </summary>
    private bool _endPositionIsCloser;
    private bool _deactivating;

    [SerializeField] private int _requiredActiveMovableNodes;
    [SerializeField] private int _activeMovableNodes;

    void Start()
    {
        _lineRenderer = GetComponent<LineRenderer>();
    }
    // Update is called once per frame
    void Update()
    {
        if (_inActivationProcess)
        {
            float step = _speed * Time.deltaTime;
            // MoveTowards never overshoots, so the exact equality check below is reached on the
            // arrival frame.
            _endCurrentPosition = Vector3.MoveTowards(_endCurrentPosition, _targetPosition, step);
            if (_endPositionIsCloser)
            {
                _lineRenderer.SetPosition(0, _endCurrentPosition);
            }
            else
            {
                _lineRenderer.SetPosition(1, _endCurrentPosition);
            }

            if (_endCurrentPosition == _targetPosition)
            {
                _inActivationProcess = false;
                if (_deactivating)
                {
                    gameObject.SetActive(false);
                    _deactivating = false;
                }
            }
        }
    }

    public void Activate(int nodeId)
    {
        // The enabled colour is applied even to a disabled edge; only the grow animation is
        // skipped for it.
        _lineRenderer.startColor = Constants.EdgeColorEnabled;
        _lineRenderer.endColor = Constants.EdgeColorEnabled;
        if (!Disabled)
        {
            Show(nodeId);
        }
    }

    public void Deactivate()
    {
        _lineRenderer.startColor = Constants.EdgeColorDisabled;
        _lineRenderer.endColor = Constants.EdgeColorDisabled;
    }

    public void Enable(int nodeId)
    {
        // The edge becomes usable and grows from nodeId only when the count reaches the number
        // registered; with two registered colliders, the second call does it.
        _activeMovableNodes++;
        if (_requiredActiveMovableNodes == _activeMovableNodes)
        {
            Disabled = false;
            Show(nodeId);
        }
    }

    public void SetUp(NodeComponent start, NodeComponent end, EdgeData edgeData)
    {
        // SetUp runs right after Instantiate, before Start, so the renderer is fetched here too.
        _lineRenderer = GetComponent<LineRenderer>();
        _lineRenderer.useWorldSpace = true;
        startNode = start;
        endNode = end;
        Data = edgeData;
        _lineRenderer.SetPosition(0, GetStartPosition());
        _lineRenderer.SetPosition(1, GetEndPosition());
        Disabled = edgeData.DisabledAtStart;
    }

    public void UpdateByWalker(int movingNodeId, Vector3 position)
    {
        // Follows a node carried along a path: the line end tied to that node's id takes the new
        // position, and both ends move if both ids match.
        if (startNode.Id == movingNodeId)
        {
            _lineRenderer.SetPosition(0, position);
        }
        if (endNode.Id == movingNodeId)
        {
            _lineRenderer.SetPosition(1, position);
        }
    }

    public void Disable(int nodeId)
    {
        _activeMovableNodes--;
        // Fires only when the count drops from full to one short. With 2 required, going from 2 to
        // 1 hides the edge, while a further drop to 0 gives a difference of 2 and does nothing.
        if (_requiredActiveMovableNodes - _activeMovableNodes == 1)
        {
            Disabled = true;
            Hide(nodeId);
        }
    }

    public void Hide(int nodeId)
    {
        // Collapses the line onto nodeId: the animated end starts at the other node and travels to
        // nodeId, then Update deactivates the object. Unlike Show, this runs even while another
        // animation is under way.
        _endPositionIsCloser = startNode.Id != nodeId;
        _endCurrentPosition = GetTargetPosition(nodeId);
        _targetPosition = GetCurrentPosition(nodeId);
        _inActivationProcess = true;
        _deactivating = true;
    }

    public void Show(int nodeId)
    {
        // A Show during a running grow or hide animation is ignored.
        if (_inActivationProcess)
        {
            return;
        }
        // Reactivated first, because a finished Hide or DisabledAtStart leaves the object
        // inactive.
        gameObject.SetActive(true);
        _endPositionIsCloser = startNode.Id != nodeId;
        // When nodeId is the start node, index 1 moves from the start position to the end
        // position, so the line grows away from nodeId.
        _endCurrentPosition = GetCurrentPosition(nodeId);
        _targetPosition = GetTargetPosition(nodeId);
        _inActivationProcess = true;
    }

    private Vector3 GetStartPosition()
    {
        return startNode.transform.position;
    }

    private Vector3 GetEndPosition()
    {
        return endNode.transform.position;
    }

    private Vector3 GetCurrentPosition(int nodeId)
    {
        return startNode.Id == nodeId ? startNode.transform.position : endNode.transform.position;
    }

    private Vector3 GetTargetPosition(int nodeId)
    {
        return startNode.Id == nodeId ? endNode.transform.position : startNode.transform.position;
    }

    public void RegisterMovableNode()
    {
        _requiredActiveMovableNodes++;
    }
}
