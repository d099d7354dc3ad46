using UnityEngine;

/// <summary>
/// An area on a path: while the walker's star is inside it, the edge it targets is open. In the
/// builder, with no walker, it only holds the edge id.
/// </summary>
public class MovingNodeTrigger : MonoBehaviour
{
    public int targetEdgeId;
    public PathWalker walker;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (IsWalkerStar(other))
        {
            FindObjectOfType<GraphComponent>().Edges[targetEdgeId].Enable(walker.targetNodeId);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (IsWalkerStar(other))
        {
            FindObjectOfType<GraphComponent>().Edges[targetEdgeId].Disable(walker.targetNodeId);
        }
    }

    private bool IsWalkerStar(Collider2D other)
    {
        if (walker == null)
        {
            return false;
        }

        NodeComponent node = other.GetComponent<NodeComponent>();
        return node != null && node.Id == walker.targetNodeId;
    }
}
