/*
 * At Start, turns off physics contacts between one collider and each listed collider.
 */
using UnityEngine;

public class IgnoreCollisionsOnStart : MonoBehaviour
{
    public Collider c;
    public Collider[] collidersToIgnore;
    // Start is called before the first frame update
    void Start()
    {
        // Falls back to this object's own Collider when none is assigned.
        if (!c)
        {
            c = GetComponent<Collider>();
        }
        for(int i = 0; i < collidersToIgnore.Length; i++)
        {
            // Unity drops this setting if either collider is deactivated, so it only holds while
            // both stay active.
            Physics.IgnoreCollision(c, collidersToIgnore[i], true);
        }
    }
}
