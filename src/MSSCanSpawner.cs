/*
 * Keeps its animator frozen at speed zero from Awake. SpawnShell creates a single can from
 * canPrefab at canSpawn, parents it there with a kinematic body, and only then lets the animation
 * run. It does nothing while the previous can still exists.
 */
using UnityEngine;

public class MSSCanSpawner : MonoBehaviour
{
    private Animator anim;
    public Transform canSpawn;
    public Shell canPrefab;
    private Shell currentCan;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        anim.speed = 0;
    }

    private void SpawnShell()
    {
        if (currentCan)
        {
            return;
        }

        currentCan = Instantiate(canPrefab, canSpawn.transform.position, Quaternion.identity);
        currentCan.transform.SetParent(canSpawn.transform, true);
        currentCan.rb.isKinematic = true;
        anim.speed = 1;
    }

    private void DropCan()
    {
    }


}
