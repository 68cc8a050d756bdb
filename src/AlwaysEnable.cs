/*
 * On Start, activates the first root object of this object's scene.
 */
using UnityEngine;

public class AlwaysEnable : MonoBehaviour
{
    private void Start()
    {
        gameObject.scene.GetRootGameObjects()[0].SetActive(true);
    }
}
