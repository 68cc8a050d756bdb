using UnityEngine;

/// <summary>
/// Empty behaviour with no fields or logic.
/// </summary>
public class EnemyPatro : MonoBehaviour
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
