/*
 * Acts as a destructible enemy that throws out a loose Shell each time it is struck. Every hit
 * spawns a shell from the prefab, takes a fixed slice of health and, when regenerating, gives that
 * slice back a second later. Death breaks the pile with particles, camera shake and sound, but a
 * regenerating pile ignores death. The launch runs on the new shell, so it still finishes after
 * the pile is gone.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using NaughtyAttributes;
using UnityEngine;

public class ShellPile : Enemy
{
    [BoxGroup("Shell Pile")]
    public Shell shellPrefab;

    [BoxGroup("Stuck Shell")][Range(0, 50)] public float spawnForce = 25;
    [BoxGroup("Stuck Shell")][Range(0, 100)] public float spawnTorque = 45;

    [BoxGroup("Shell Pile")]
    public int startCount;

    [BoxGroup("Shell Pile")]
    public bool regenerating;

    [BoxGroup("Shell Pile")]
    public GameObject breakParticle;

    public override void Die(HitEvent killEvent)
    {
        // A regenerating pile never dies: its state stays as it was and it is not broken.
        if (regenerating)
        {
            return;
        }

        state = CHARACTERSTATE.Dead;
        BreakPile();
    }

    /// <summary>
    /// Always targetable, never bounces the player, and never takes teltavex; the setter ignores
    /// assignments.
    /// </summary>
    public override bool canBeFocused { 
        get
        {
            return true;
        }
    }
    
    public override bool bouncePlayer
    {
        get 
        {
            return false;
        }
    }
    public override bool teltavex { 
        get { 
            return false;
        } 
        set {
            
        }
    }

    /// <summary>
    /// Health is split evenly across startCount hits: startingHealth 30 with startCount 5 gives 6
    /// per hit.
    /// </summary>
    float hitDamage
    {
        get
        {
            return startingHealth / startCount;
        }
    }
    
    protected override bool ProcessHitEvent(HitEvent e)
    {
        // StartCoroutine runs ReleaseShell up to its first yield at once, so the shell is spawned
        // before TakeDamage can kill the pile.
        StartCoroutine(ReleaseShell());
        TakeDamage(hitDamage);
        if (regenerating)
        {
            // Gives the same slice back one second after each hit.
            Invoke(nameof(Regenerate), 1f);
        }
        return base.ProcessHitEvent(e);
    }

    public void Regenerate() 
    {
        Heal(hitDamage, false);
    }

    public IEnumerator ReleaseShell()
    {
        // With no prefab, hits still deal damage but release nothing.
        if (!shellPrefab)
        {
            yield break;
        }
        
        // Release shell
        GameObject shellObj = Instantiate(shellPrefab.gameObject, transform.position, transform.rotation);
        Shell tempShell = shellObj.GetComponent<Shell>();

        tempShell.rb.isKinematic = true;
        // Running the launch on the shell's own MonoBehaviour keeps it going if BreakPile destroys
        // the pile in the meantime. The pile's position and parent are read now and passed in.
        yield return tempShell.StartCoroutine(LaunchShell(tempShell, transform.position, transform.parent));
    }

    private IEnumerator LaunchShell(Shell tempShell, Vector3 pilePosition, Transform pileParent)
    {
        yield return new WaitForSeconds(0.1f);
        tempShell.transform.parent = pileParent;

        tempShell.showInteractableIndicator = true;
        tempShell.blockInteraction = false;
        tempShell.transform.position = new Vector3(pilePosition.x, pilePosition.y + 3f, pilePosition.z);

        tempShell.rb.isKinematic = false;

        // With y fixed at 1 and x, z in [-1, 1], the direction stays at least about 35 degrees
        // above horizontal after normalizing.
        Vector3 launchDirection = new Vector3(Random.Range(-1f, 1f), 1, Random.Range(-1f, 1f)).normalized;
        tempShell.rb.AddForce(launchDirection * spawnForce, ForceMode.Impulse);
        
        // The axis is not normalized, so the torque ranges from 0 up to about 1.73 times
        // spawnTorque.
        Vector3 randomAxis = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        tempShell.rb.AddTorque(randomAxis * spawnTorque, ForceMode.Impulse);
        
        yield return new WaitForSeconds(0.1f);
    }

    public void BreakPile()
    {
        if (breakParticle)
        {
            Instantiate(breakParticle, transform.position, Quaternion.identity);
        }

        CameraController.instance.Shake(3);
        view.PlaySound("BreakGlass");
        Destroy(gameObject);
    }

}
