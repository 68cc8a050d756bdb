/*
 * Deletes its own GameObject at once whenever Update runs outside play mode.
 */
using UnityEngine;

[ExecuteAlways]
public class DestroyIfNotPlaying : MonoBehaviour
{
    private void Update()
    {
        if (!Application.isPlaying)
        {
            DestroyImmediate(gameObject);
        }
    }
}
