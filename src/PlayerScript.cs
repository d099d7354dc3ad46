/*
 * Moves the player object to a chosen node at a constant speed, using the travel scale during the
 * trip and the in-node scale on arrival. MoveTo gets the speed from Utils.GetSpeed with the two
 * positions and Traveltime, raised to at least _minSpeed. Update steps toward the node and raises
 * PlayerMoveEnded once it arrives.
 */
using System;
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    [SerializeField] private float _travelScale;
    [SerializeField] private float _inNodeScale;
    
    public Action PlayerMoveEnded;

    private NodeComponent _targetNode;

    private bool _moving;
    private float _speed = 10f;
    private float _minSpeed = 10f;
    
    private const float Traveltime = 0.75f;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!_moving)
        {
            return;
        }

        float step = _speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, _targetNode.transform.position, step);
        // The node's current position is read every frame, so the move ends only when the player
        // reaches where the node is now.
        if (transform.position != _targetNode.transform.position)
        {
            return;
        }
        _moving = false;
        transform.localScale = new Vector3(_inNodeScale, _inNodeScale, _inNodeScale);
        PlayerMoveEnded();
    }

    public void MoveTo(NodeComponent node)
    {
        _targetNode = node;
        transform.localScale = new Vector3(_travelScale, _travelScale, _travelScale);
        _speed = Utils.GetSpeed(transform.position, node.transform.position, Traveltime);
        if (_speed < _minSpeed)
        {
            _speed = _minSpeed;
        }
        _moving = true;
    }

    public bool IsMoving()
    {
        return _moving;
    }
}
