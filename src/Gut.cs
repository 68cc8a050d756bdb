/*
 * Gore chunk that picks a random tint from colors on start and destroys itself ten seconds later.
 * The force methods give every listed rigidbody the same push, and the inspector button fills the
 * references from children.
 */
using NaughtyAttributes;
using UnityEngine;

public class Gut : MonoBehaviour
{
    public Rigidbody[] rbs;
    public SkinnedMeshRenderer mr;
    public Color[] colors;
    private void Start()
    {
        // Integer Random.Range excludes its upper bound, so any colors index can come up; colors
        // must not be empty.
        mr.material.color = colors[Random.Range(0, colors.Length)];
        Destroy(this.gameObject, 10f);
    }

    public void AddForce(Vector3 force)
    {
        for (int i = 0; i < rbs.Length; i++)
        {
            rbs[i].AddForce(force);
        }
    }

    public void AddExplosionForce(float force, Vector3 position, float radius)
    {
        for (int i = 0; i < rbs.Length; i++)
        {
            rbs[i].AddExplosionForce(force, position, radius);
        }
    }

    [Button]
    public void SetRigidbodies()
    {
        mr = GetComponentInChildren<SkinnedMeshRenderer>();
        rbs = GetComponentsInChildren<Rigidbody>();
    }
}
