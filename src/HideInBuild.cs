/*
 * Deactivates its GameObject whenever enabled outside the editor, so it shows only in the editor.
 */
using UnityEngine;

public class HideInBuild : MonoBehaviour
{
    void OnEnable()
    {
        if (!Application.isEditor)
        {
            gameObject.SetActive(false);
        }
    }
}
