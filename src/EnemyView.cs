/*
 * Adds enemy-specific visuals and hooks to the entity view: death and decay effects, focus, music
 * and damage helpers, and animation callbacks forwarded to the enemy. Awake caches the enemy as a
 * Crab when it is one, so decay and leg calls can reach its leg controller. It also makes the
 * animator update in the physics loop. DieRoutine plays "Die" and sets the Dead flag a frame
 * later. DecayRoutine ramps the _Dead shader property in two phases, split by dieDelay and a
 * death-smoke spawn.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyView : EntityView {
    private const string deadString = "_Dead";

    public float dieDelay = 2f;
    private BossBanter _bb;
    private bool triedAccessingBossBanter = false;

    /// <summary>
    /// Null for any enemy that is not a Crab, and also when there is no enemy.
    /// </summary>
    protected Crab EntityAsCrab { get; set; }

    protected override void Awake() {
        base.Awake();
        if (entityAsEnemy) {
            if (entityAsEnemy is Crab crab) {
                EntityAsCrab = crab;
            } else {
                EntityAsCrab = null;
            }
        }
        if (anim) {
            // AnimatePhysics steps the animator alongside FixedUpdate rather than per rendered
            // frame.
            anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
        }
    }

    protected override void Start() {
        SetUmamiEyes();
        base.Start();
    }

    /// <summary>
    /// The emission colour is set only for enemies that drop umami, don't skip its emission, and
    /// have a SaveStateKillableEntity child not killed previously. Without that child, nothing
    /// changes.
    /// </summary>
    void SetUmamiEyes() {
        if (entity && entity.isEnemy && entityAsEnemy.umamiDrops > 0 && !entityAsEnemy.skipUmamiEmission) {
            var skillkElEnt = entity.GetComponentInChildren<SaveStateKillableEntity>();
            if (skillkElEnt && !skillkElEnt.killedPreviously) {
                SetProperty("_MaskedEmissionColor", GlobalSettings.settings.umamiEyesColor);
            }
        }
    }

    public override IEnumerator DieRoutine() {
        if (anim) anim.Play("Die");

        ResetAllAnimationParameters();

        yield return null;

        if (anim) anim.SetBool("Dead", true);
    }

    public void StopAllVFX() {
        for (int i = 0; i < vfx.Length; i++) {
            if (vfx[i]) vfx[i].Stop();
        }
    }

    /// <summary>
    /// With dieTime 1, the first loop stops once t passes 0.16, leaving _Dead near 0.16. After
    /// dieDelay (default 2 s) and the smoke spawn, the second loop continues from that t up to 1.
    /// </summary>
    public virtual IEnumerator DecayRoutine() {
        float t = 0f;
        var dieTime = 1f;

        ResetAllAnimationParameters();

        while (t < (dieTime * 0.16f)) {
            t += Time.deltaTime;
            SetProperty(deadString, Mathf.Lerp(0f, 1f, t / dieTime));
            yield return null;
        }

        yield return new WaitForSeconds(dieDelay);

        if (mainRenderer) {
            StartCoroutine(ParticleManager.instance.SpawnDeathSmoke(mainRenderer, transform));
        }

        while (t < dieTime) {
            t += Time.deltaTime;
            if (EntityAsCrab != null && EntityAsCrab.legController) {
                // The leg weight is zeroed on every frame of the second phase.
                EntityAsCrab.legController.deadLegWeight = 0f;
            }
            SetProperty(deadString, Mathf.Lerp(0, 1, t / dieTime));
            yield return null;
        }
    }

    public void LerpAllLegs() {
        if (EntityAsCrab != null && EntityAsCrab.legController) {
            ProceduralLegController.ResetLegs(EntityAsCrab.legController);
        }
    }

    public void WarpToTeltavexTarget(float radius) {
        if (entity.isEnemy) {
            entityAsEnemy.WarpToTeltavexTarget(radius);
        }
    }

    /// <summary>
    /// Turns off focusEnabled as well as dropping the player's focus. BreakFocus below only drops
    /// the focus.
    /// </summary>
    public void DisableFocus() {
        if (entityAsEnemy) {
            entityAsEnemy.focusEnabled = false;
            if (Player.singlePlayer.focusedEnemy == entityAsEnemy) {
                Player.singlePlayer.SetFocus(null);
            }
        }
    }
    public void BreakFocus() {
        if (entityAsEnemy && Player.singlePlayer.focusedEnemy == entityAsEnemy) {
            Player.singlePlayer.SetFocus(null);
        }
    }

    public void TakeDamage(int amt) {
        // The damage goes through the entity's normal RegisterHitEvent path instead of changing
        // health directly.
        HitEvent h = new HitEvent(entity, null, amt, Vector3.zero, entity.GetCenter(), HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE);
        entity.RegisterHitEvent(h);
    }

    public void StopMusic() {
        AudioManager.StopAllMusic(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
    #region ANIMATION CALLBACKS
    /// <summary>
    /// Left and right steps sound only when moveDirectionY is exactly 0. Forward and back steps
    /// sound whenever Y has the matching sign. For example, X -1 with Y 0.5 plays only the forward
    /// step.
    /// </summary>
    public void TryFootstepLeft(string eventName) {
        if (anim.GetFloat("moveDirectionX") < 0 && anim.GetFloat("moveDirectionY") == 0) {
            AudioManager.PlayOneShot(eventName, transform.position);
        }
    }
    public void TryFootstepRight(string eventName) {
        if (anim.GetFloat("moveDirectionX") > 0 && anim.GetFloat("moveDirectionY") == 0) {
            AudioManager.PlayOneShot(eventName, transform.position);
        }
    }
    public void TryFootstepForward(string eventName) {
        if (anim.GetFloat("moveDirectionY") > 0) {
            AudioManager.PlayOneShot(eventName, transform.position);
        }
    }
    public void TryFootstepBack(string eventName) {
        if (anim.GetFloat("moveDirectionY") < 0) {
            AudioManager.PlayOneShot(eventName, transform.position);
        }
    }
    public override void AnimationTrigger(int index) {
        // Boss banter gets each trigger index before the entity does.
        if (bossBanter) {
            bossBanter.TryPlayOnAnimationTrigger(index);
        }
        entity.AnimationTrigger(index);
    }

    private BossBanter bossBanter {
        get {
            // triedAccessingBossBanter limits the lookup to one attempt, so an enemy without
            // BossBanter doesn't call GetComponent every time. While entity is null, no attempt is
            // recorded.
            if(_bb == null && entity && !triedAccessingBossBanter) {
                _bb = entity.GetComponent<BossBanter>();
                triedAccessingBossBanter = true;
            }
            return _bb;
        }
    }
    #endregion
}
