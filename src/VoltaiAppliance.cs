/*
 * Base for the boss's appliances. Each enabled instance joins a shared static list. Plug and
 * Unplug switch the animator's Active flag, play the plug-in sound and send the detached plug
 * back. Subclasses supply AttackRoutine and extend Plug and Unplug.
 */
using DG.Tweening;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VoltaiAppliance : MonoBehaviour
{
    public static List<VoltaiAppliance> allAppliances = new List<VoltaiAppliance>();
    protected Animator anim;
    [Required]
    public VoltaiPlug plug;
    [BoxGroup("Basic Behavior")] public Vector2 randomActiveTime;
    [BoxGroup("Basic Behavior")] [ReadOnly] public bool active;
    protected float activeTime;
    protected Vector3 startingPosLocal;
    protected Voltai voltai;
    protected virtual void Awake()
    {
        // Unity moves only root objects between scenes, so the plug is detached first. After that
        // it no longer follows the appliance's transform.
        plug.transform.SetParent(null);
        SceneManager.MoveGameObjectToScene(plug.gameObject, gameObject.scene);
        anim = GetComponent<Animator>();
    }
    private void OnEnable()
    {
        allAppliances.Add(this);
    }
    private void OnDisable()
    {
        allAppliances.Remove(this);
    }

    protected virtual string plugSound => "Voltai/Voltai_Plugin";

    public virtual void Plug()
    {
        active = true;
        AudioManager.PlayOneShot(plugSound, transform.position, false);
        anim.SetBool("Active", true);
        // A new value is drawn within randomActiveTime on every Plug.
        activeTime = Random.Range(randomActiveTime.x, randomActiveTime.y);
    }
    public virtual void Unplug()
    {
        active = false;
        anim.SetBool("Active", false);
        // Stops every coroutine on this component, including the ShootRoutine that subclasses
        // start here.
        StopAllCoroutines();
        plug.PopOut();
    }
    public virtual IEnumerator AttackRoutine(Voltai voltai)
    {
        yield return null;
    }
    public static VoltaiAppliance GetClosestAppliance(Vector3 position)
    {
        if (allAppliances.Count == 0)
        {
            return null;
        }
        // Returns null when no appliance is enabled; otherwise the nearest by world distance, with
        // earlier list entries winning ties.
        return allAppliances.OrderBy(a => Vector3.Distance(a.transform.position, position)).ToArray()[0];
    }
}
