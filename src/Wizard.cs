/*
 * Supplies the skeleton of a simple enemy brain. While alive, Update runs navigation and view and
 * FixedUpdate runs movement; navigation and movement are gated by pathfinding, which Start turns
 * on. Subclasses fill the empty hooks. TestAttack starts AttackRoutine when AttackTrigger allows,
 * and AttackRoutine turns pathfinding off and fires the attack animation trigger without turning
 * it back on. Death ramps a shader property and then destroys the object.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Rendering;

public class Wizard : Character
{
    public float lookRate = 180;
    public bool brainActive = true;
    protected Vector3 lookVector;
    [SerializeField] protected string animTriggerAttack = "Bite";
    public float attackDistance = 3;
    
    protected bool _pathfinding;
    
    protected virtual void Start()
    {
        pathfinding = true;
    }
    
    public Character teltavexTarget
    {
        get
        {
            if (Player.singlePlayer)
            {
                return Player.singlePlayer;
            }
            return null;
        }
    }
    
    private void Update()
    {
        if (!dead)
        {
            if (pathfinding)
            {
                UpdateNavigation();
            }

            UpdateView();
        }
    }

    private void FixedUpdate()
    {
        if (dead)
        {
            return;
        }

        if (pathfinding)
        {
            UpdateMovement();
        }
    }

    [ShowNativeProperty]
    protected virtual bool pathfinding
    {
        get
        {
            return _pathfinding;
        }
        set
        {
            _pathfinding = value;
        }
    }

    /// <summary>
    /// Needs Player.singlePlayer to exist, since teltavexTarget returns null without it.
    /// </summary>
    protected Vector3 vectorToPlayer => teltavexTarget.transform.position - transform.position;

    protected virtual void UpdateNavigation()
    {
        
    }

    protected virtual void UpdateMovement()
    {
    }

    protected virtual void TestAttack()
    {
        if (AttackTrigger())
        {
            StartCoroutine(AttackRoutine());
        }
    }

    protected virtual bool AttackTrigger()
    {
        return false;
    }

    protected virtual IEnumerator AttackRoutine()
    {
        pathfinding = false;
        view.anim.SetTrigger(animTriggerAttack);
        yield return null;
    }

    protected virtual void UpdateView()
    {
        UpdateFacing();
    }

    protected virtual void UpdateFacing()
    {
        
    }

    public override void Die(HitEvent killEvent)
    {
        StartCoroutine(DieRoutine());
    }

    IEnumerator DieRoutine()
    {
        float ratchet = 0;
        // ratchet climbs 10 per second, so the loop lasts about 0.175 s, roughly 11 frames at 60
        // fps, feeding _Chonk from 0 up to 1.75.
        while (ratchet < 1.75f)
        {
            ratchet += Time.deltaTime * 10;
            view.SetProperty("_Chonk", ratchet);
            yield return null;
        }

        Destroy(gameObject);
    }
    
    /// <summary>
    /// Casts 2 units forward from a point 1 unit above the pivot, against environment layers only.
    /// </summary>
    public bool obstacleInFace => Physics.Raycast(GetCenter(), transform.forward, 2, GlobalSettings.settings.environmentLayers);

    public Vector3 GetCenter()
    {
        return transform.position + Vector3.up;
    }
}
