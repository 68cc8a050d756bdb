/*
 * Holds one pre-placed Shell locked in place and frees it when struck. Init freezes the shell:
 * kinematic, no interaction and no indicator. Any hit starts ReleaseShell, which after a short
 * delay moves the shell out of this object and places it above. It then flings the shell with
 * random force and spin and breaks this object. The releasing flag makes Die leave the destruction
 * to that routine, so the shell is out before BreakPile runs.
 */
using System.Collections;
using FMODUnity;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Serialization;

public class StuckShell : Enemy
{
    [BoxGroup("Stuck Shell")]
    [OnValueChanged("Set")]public Shell shellPrefab;
    
    [BoxGroup("Stuck Shell")]
    [DisableIf(nameof(EnableShell))]public Shell shell;

    [BoxGroup("Stuck Shell")][Range(0, 50)] public float spawnForce = 25;
    [BoxGroup("Stuck Shell")][Range(0, 100)] public float spawnTorque = 45;
    
    bool enableShell;
    bool releasing;
    
    [BoxGroup("Stuck Shell")]
    public GameObject breakParticle;
    [BoxGroup("Stuck Shell")]
    public Transform shellTransform;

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
    /// Feeds the DisableIf on shell: the field is greyed out in the inspector whenever a shell
    /// prefab is assigned.
    /// </summary>
    public bool EnableShell()
    {
        return shellPrefab;
    }
    
    public void Init()
    {
        if (shell)
        {
            shell.blockInteraction = true;
            shell.showInteractableIndicator = false;
            shell.rb.isKinematic = true;
        }
    }

    /// <summary>
    /// Editor marker for shellTransform: a grey sphere plus 5-unit rays, green up, blue forward and
    /// red to both sides.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (!shellTransform)
        {
            return;
        }
        Gizmos.color = Color.gray;
        Gizmos.DrawSphere(shellTransform.position, 0.5f);
        Gizmos.color = Color.green;
        Gizmos.DrawRay(shellTransform.position, shellTransform.up * 5);
        
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(shellTransform.position, shellTransform.forward * 5);
        
        Gizmos.color = Color.red;
        Gizmos.DrawRay(shellTransform.position, shellTransform.right * 5);
        Gizmos.DrawRay(shellTransform.position, -shellTransform.right * 5);
    }
    protected override bool ProcessHitEvent(HitEvent e)
    {
        TriggerOnRelease();
        return base.ProcessHitEvent(e);
    }

    public void TriggerOnRelease()
    {
        StartCoroutine(ReleaseShell());
    }

    [Button]
    public IEnumerator ReleaseShell()
    {
        if (!shell)
        {
            yield break;
        }

        // Set before the first wait, so a Die arriving during the release skips its own BreakPile.
        releasing = true;

        yield return new WaitForSeconds(0.1f);
        
        // Moving the shell under this object's parent takes it out of this hierarchy, so the
        // Destroy in BreakPile does not take it along.
        shell.transform.parent = transform.parent;

        shell.showInteractableIndicator = true;
        shell.blockInteraction = false;
        shell.transform.position = new Vector3(transform.position.x, transform.position.y + 3f, transform.position.z);

        shell.rb.isKinematic = false;

        // Same upward bias as the pile: y is 1 and x, z lie in [-1, 1], so the direction is at
        // least about 35 degrees above horizontal.
        Vector3 launchDirection = new Vector3(Random.Range(-1f, 1f), 1, Random.Range(-1f, 1f)).normalized;
        shell.rb.AddForce(launchDirection * spawnForce, ForceMode.Impulse);
        
        Vector3 randomAxis = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        shell.rb.AddTorque(randomAxis * spawnTorque, ForceMode.Impulse);
        
        yield return new WaitForSeconds(0.1f);
        // BreakPile destroys this object, which also ends this coroutine.
        BreakPile();
    }

    public override void Die(HitEvent killEvent)
    {
        state = CHARACTERSTATE.Dead;
        // State becomes Dead either way. During a release, the BreakPile at the end of
        // ReleaseShell destroys the object instead.
        if (releasing)
        {
            return;
        }
        BreakPile();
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

    [Button]
    public void Editor_ClearShell()
    {
        
    }
    
    [Button]
    public void Editor_AddShell()
    {
        
    }
    
    [Button]
    public void Editor_SetupShell()
    {
        
    }

}
