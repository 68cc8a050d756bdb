/*
 * Deactivates its object at start in player builds, so it shows only in the editor.
 */
using UnityEngine;

public class DevText : MonoBehaviour
{
    void Start()
    {
        if (Application.isEditor == false)
        {
            gameObject.SetActive(false);
        }
    }
}
