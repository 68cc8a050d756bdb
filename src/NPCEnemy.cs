/*
 * NPC that can be turned into a physics-driven enemy, also from the inspector context menu.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class NPCEnemy : NPC
{
    [ContextMenu("Enable Teltavex")]
    public virtual void EnableTeltavex()
    {
        enabled = false;
        rb.isKinematic = false;
        Enemy e = GetComponent<Enemy>();
        if (e)
        {
            e.ReAwaken();
            return;
        }
    }
}
