/*
 * Editor helper that snaps kelp onto the ground below by casting a ray down, for one object or,
 * through an inspector button, every active one in the scene.
 */
using UnityEngine;
using NaughtyAttributes;

public class KelpTree : MonoBehaviour
{
    public LayerMask layers;

    [Button()]
    public void GroundAllKelp()
    {
        var all = FindObjectsOfType<KelpTree>();

        foreach (var kelp in all)
        {
            kelp.Ground();
        }
    }

    public void Ground()
    {
        RaycastHit hit = new RaycastHit();

        //if we hit, position at point
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 100, layers.value))
        {
            transform.position = hit.point;
        }
    }
}
