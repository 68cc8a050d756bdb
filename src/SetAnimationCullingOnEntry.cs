using UnityEngine;

/// <summary>
/// Has no behaviour of its own and is not an AIStateHelper.
/// </summary>
public class SetAnimationCullingOnEntry : MonoBehaviour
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
