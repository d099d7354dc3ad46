/*
 * Holds the data for one edge: an id, its two NodeScriptEd endpoints, a color and whether it
 * starts disabled. Init sets all five together. In the Scene view it draws a line in that color
 * between the two nodes.
 */
using UnityEngine;

//Is not an editor script, but used in it
public class EdgeScriptEd : MonoBehaviour
{
    [SerializeField]
    public int Id;
    [SerializeField]
    public NodeScriptEd Node1;
    [SerializeField]
    public NodeScriptEd Node2;
    
    [SerializeField]
    public bool DisabledAtStart;

    [SerializeField]
    public Color Color;

    public void Init(int id, NodeScriptEd node1, NodeScriptEd node2, Color color, bool disabledAtStart)
    {
        Node1 = node1;
        Node2 = node2;
        Id = id;
        Color = color;
        DisabledAtStart = disabledAtStart;
    }

    //just for debug
    private void OnDrawGizmos()
    {
        // An edge that lacks either endpoint draws nothing, so no node transform is read.
        if (Node1 == null || Node2 == null)
        {
            return;
        }
        
        Gizmos.color = Color;

        Gizmos.DrawLine(Node1.transform.position, Node2.transform.position);
    }
}
