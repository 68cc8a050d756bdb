/*
 * Crab that latches onto the player after a successful hit: it parents itself to the chest pivot,
 * turns kinematic, disables colliders and AI, and adds a SwarmiteLatchEffect. It detaches when the
 * player dodges, when it dies, or via DestroyLatchedSwarmites. Detaching restores physics and its
 * original scene, and after detatchCooldownTime it regains its brain unless dead. Latched
 * instances are tracked in a static list.
 */
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class Swarmite : Crab
{
    /// <summary>
    /// Non-null only while latched; LatchOn and Detatch both check it.
    /// </summary>
    Player latchedEntity;

    
    [BoxGroup("Swarmite")]
    public float latchDamagePerSecond;

    [BoxGroup("Swarmite")]
    public float latchSpeedModifier;

    [BoxGroup("Swarmite")]
    public float detatchCooldownTime;

    /// <summary>
    /// Parenting to the player moves this object into the player's scene, so Detatch moves it back
    /// to this one.
    /// </summary>
    Scene previousScene;

    public static List<Swarmite> latchedSwarmites = new List<Swarmite>();

    StatusEffect effect;

    public override void OnSuccessfulHit(HitEvent e)
    {
        base.OnSuccessfulHit(e);

        if (e.target.isPlayer)
        {
            LatchOn(e.target as Player);
        }
    }

    protected override void UpdateEntity()
    {
        base.UpdateEntity();

        if (latchedEntity)
        {
            SetLook(VectorToEntity(latchedEntity));

            // StartCoroutine runs Detatch up to its first yield right away, clearing
            // latchedEntity, so later frames of the same dodge don't start it again.
            if (latchedEntity.dodging)
            {
                StartCoroutine(Detatch());
            }
        }
    }

    public override void Die(HitEvent killEvent)
    {
        // Detaching first undoes the parenting and the status effect before the base death
        // handling runs.
        StartCoroutine(Detatch());
        base.Die(killEvent);
    }

    private void LatchOn(Player p)
    {
        if (latchedEntity)
        {
            return;
        }

        previousScene = gameObject.scene;

        SetPhysicalCollidersActive(false);

        transform.SetParent(p.chestPivotTransform, true);
        rb.isKinematic = true;
        rb.velocity = Vector3.zero;
        latchedEntity = p;

        BreakAI();
        hasBrain = false;
        view.DisableFocus();

        //enables poison effect
        //status effect handles position by itself lol

        if (effect == null)
        {
            // Detatch nulls the effect, so each latch creates a fresh one.
            effect = new SwarmiteLatchEffect(latchDamagePerSecond, latchSpeedModifier, this);
        }

        p.statusEffects.AddStatusEffect(effect);
        latchedSwarmites.Add(this);
    }

    public static void DestroyLatchedSwarmites()
    {
        // Runs in reverse because Detatch removes the swarmite from this list before its first
        // yield; destroyed entries are skipped but stay in the list.
        for (int i = latchedSwarmites.Count - 1; i >= 0; i--)
        {
            Swarmite s = latchedSwarmites[i];

            if (s != null)
            {
                s.StartCoroutine(s.Detatch());
                Destroy(s.gameObject);
            }
        }
    }

    void TestPlayerRolled()
    {
    }

    /// <summary>
    /// Does nothing unless latched, so repeated calls are harmless.
    /// </summary>
    public IEnumerator Detatch()
    {
        if (!latchedEntity)
        {
            yield break;
        }

        transform.SetParent(null, true);
        SceneManager.MoveGameObjectToScene(gameObject, previousScene);

        rb.isKinematic = false;

        latchedEntity = null;

        SetPhysicalCollidersActive(true);

        effect.Destroy();
        effect = null;

        latchedSwarmites.Remove(this);

        yield return new WaitForSeconds(detatchCooldownTime);

        // Restores AI only if the object still exists and hasn't died during the cooldown.
        if (this != null)
        {
            if (!dead)
            {
                hasBrain = true;
            }
        }
    }
}
