using UnityEngine;

/// <summary>
/// Empty component. It may serve only as a marker in scenes.
/// </summary>
public class DepressionField : MonoBehaviour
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
