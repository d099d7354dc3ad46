using UnityEngine;

/// <summary>
/// An empty placeholder component for now.
/// </summary>
public class HintController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
