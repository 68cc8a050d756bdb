/*
 * Runs a hidden hermit mimic boss that starts the fight when the player interacts with it.
 * Interact calls TriggerMimic, which turns off blocking colliders and runs a timed cutscene. The
 * cutscene locks the player, knocks them back with a zero-damage parry hit, moves them to yeetPos
 * and ends in Teltavex. Teltavex shows the mesh, unparents the boss and turns the hurtbox on. The
 * interacted and hiding flags gate focus, interaction, hit handling and teltavex radius along the
 * way.
 */
using DG.Tweening;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MoonHermit : HermitMimic
{
    public override bool canBeFocused => base.canBeFocused && interacted;

    [BoxGroup("Moon Hermit")]
    public bool hideUntilInteracted;

    private bool interacted = false;
    public Hurtbox hurtbox;
    public Collider[] collidersToDisableOnStartFight;
    public Transform playerSpawnTransform;
    public Transform cutsceneCameraTransform;
    public Transform cutsceneCameraTransform2;

    protected override void Awake()
    {
        // Hidden before base Awake runs; shown again only by Teltavex.
        view.mainRenderer.enabled = false;
        base.Awake();
        // The hurtbox stays off until Teltavex, so it cannot be hit while hidden.
        hurtbox.gameObject.SetActive(false);
        
    }
    /// <summary>
    /// Blocking raises the weight class one step, and blocking also prevents spearing.
    /// </summary>
    public override CHARACTERWEIGHT weight => blocking ? CHARACTERWEIGHT.UltraColossal : CHARACTERWEIGHT.Colossal;
    public override bool currentlySpearable => base.currentlySpearable && !blocking;
    /// <summary>
    /// Interaction is offered only for a hide-until-interacted hermit and only until the first
    /// interaction.
    /// </summary>
    public override bool interactable => hideUntilInteracted && !interacted;
    public Transform yeetPos;

    

    public override void Interact()
    {
        TriggerMimic();
    }

    protected override void OnDestroy() {
        AchievementThrower.SetValue("BossDefeated_Petroc", 1);
        base.OnDestroy();
    }

    void MakeVisible()
    {
        view.mainRenderer.enabled = true;
    }

    protected override void TriggerMimic()
    {
        StartCoroutine(EnterShellRoutine());
        for (int i = 0; i < collidersToDisableOnStartFight.Length; i++)
        {
            // Empty slots in the array are skipped.
            if (collidersToDisableOnStartFight[i])
            {
                collidersToDisableOnStartFight[i].enabled = false;
            }
        }
    }
    IEnumerator EnterShellRoutine()
    {
        // Set first so focus turns on and the interact offer closes before the cutscene's first
        // wait.
        interacted = true;
        Player.singlePlayer.anim.Play("EnterMoonShellPetroch");
        AudioManager.PlayOneShot("MSS/MSS_Enter", null, true);
        // The player faces opposite the spawn point's forward, turned 180° about the vertical axis
        // and flattened.
        CameraController.instance.LockPlayer(playerSpawnTransform.position, Util.ZeroY(Quaternion.Euler(0, 180, 0)*playerSpawnTransform.forward));
        CameraController.instance.StartCutscene(cutsceneCameraTransform, 0.6f, true, DG.Tweening.Ease.InOutCubic, true);
        yield return new WaitForSeconds(1.5f);
        CameraController.instance.Earthquake(0.5f,1);
        yield return new WaitForSeconds(1);
        CameraController.instance.UnlockPlayer();
        CameraController.instance.state = CameraController.CameraState.TrackingPlayer;
        Player.singlePlayer.anim.Play("PlayerIdle");
        
        // Three frames pass after the player animation returns to idle before the knock-back.
        yield return null;
        yield return null;
        yield return null;
        // Hiding is cleared only here, so hits and teltavex radius stay blocked until the knock-back.
        hiding = false;
        // A zero-damage heavy parry from the player with force yeetPos.forward×50 plus 20 upward
        // throws the player back.
        HitEvent hit = new HitEvent(Player.singlePlayer, null, 0.0f, yeetPos.forward*50 + Vector3.up*20, transform.position, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.PARRY);
        Player.singlePlayer.RegisterHitEvent(hit);
        AudioManager.PlayOneShot("ParryMetal", hit.contactPoint, false);
        AudioManager.PlayOneShot("Enemy/Petroch/PetrochVO_Teltavex", hit.contactPoint, false);
        AudioManager.PlayOneShot("Player/Efforts/Kril_Fall_Die", hit.contactPoint, false);
        CameraController.instance.Shake(5);
        CameraController.instance.AddImpactZoom(1);
        ParticleManager.instance.SpawnParrySparks(hit.contactPoint);
        Player.singlePlayer.SnapLook(Util.ZeroY(playerSpawnTransform.forward));

        // The player is also placed at yeetPos directly, then three frames pass before the second
        // camera shot.
        Player.singlePlayer.transform.position = yeetPos.position;
        yield return null;
        yield return null;
        yield return null;
        CameraController.instance.StartCutscene(cutsceneCameraTransform2, 1, true, DG.Tweening.Ease.OutCubic, true);
        yield return new WaitForSeconds(1);
        CameraController.instance.StopCutscene(1,DG.Tweening.Ease.InOutCubic, false, false);
        CameraController.instance.UnlockPlayer();
        Teltavex();
        
    }

    public override void Teltavex()
    {
        MakeVisible();
        // The hermit is detached from its parent, keeping its world position, before base teltavex
        // runs.
        transform.SetParent(null, true);
        hurtbox.gameObject.SetActive(true);
        base.Teltavex();
    }
    protected override void OnCollisionEnter(Collision coll)
    {
        // Crystal summons shatter on contact only while the hermit is attacking.
        if (coll.gameObject.tag == "CrystalSummon")
        {
            if (attacking)
            {
                coll.gameObject.GetComponent<CrystalSummon>().ShatterCrystal();
            }
        }
        base.OnCollisionEnter(coll);
    }

    float moonHermitAdditiveFloat;
    protected override void UpdateBlocking() {
        // The additive block layer eases toward 1 while blocking outside the shell and toward 0
        // otherwise, at rate 5 per second. It is written to layer 2 after base blocking runs.
        moonHermitAdditiveFloat = Mathf.Lerp(moonHermitAdditiveFloat, (blocking && !hiding) ? 1 : 0, Time.deltaTime * 5);
        base.UpdateBlocking();
        view.anim.SetLayerWeight(2, moonHermitAdditiveFloat);
    }

    public override float teltavexRadius {
        get {
            // A hidden hide-until-interacted hermit reports radius 0. Otherwise a scaler override
            // wins over the stat value.
            if (hideUntilInteracted && hiding) {
                return 0;
            }
            if (scaler && scaler.overrideTeltavexRadius) {
                return scaler.teltavexRadiusOverrideValue;
            }
            return stats.teltavexRadius;
        }
    }

    protected override bool ProcessHitEvent(HitEvent e) {
        if (hiding) {
            return false;
        }
        // While blocking, only player hits can be parried, each with chance randomParryChance, and
        // not during the no-parry window. A FalconPunch interrupts the hermit instead. Either way
        // base hit handling is skipped.
        if (blocking && Random.value < randomParryChance && !cantParryWindowActive && e.source == Player.singlePlayer) {
            if (e.hitWeight == HITWEIGHT.FalconPunch) {
                GetInterrupted();
            } else {
                Parry(e);
            }
            return false;
        }
        return base.ProcessHitEvent(e);
    }

    public override void Die(HitEvent killEvent) {
        base.Die(killEvent);
        rb.isKinematic = true;
        // Death also makes the body kinematic and unlocks the Petroch progress entry in the
        // current save.
        CrabFile.current.progressData[ProgressData.TheUnfathomProgress.PetrochDefeated].unlocked = true;
    }
}
