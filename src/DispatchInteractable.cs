/*
 * Interactable that follows an enemy's dispatch point and runs a scripted finishing move when
 * used. The player is locked, made invincible and focused for one frame, then moved onto the enemy
 * along a height curve. The player is held there, the damage is dealt, and the player is carried
 * back to the starting position. Afterwards the player gains umami based on whether the enemy
 * died, and focus is restored or moved to a new enemy. The routine runs on GameManager because it
 * deactivates this object at the end. Use is refused for 1.25 s after enabling and whenever the
 * enemy is already dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DispatchInteractable : EmoteInteractable
{
    private float timeSpawned;

    public Enemy enemy;
    public float preDispatchYield = 0.5f;

    public float enterTime = 1;
    public float exitTime = 1;

    public string endStateName;

    public AnimationCurve yCurve;
    public AnimationCurve yCurveOut;

    protected override void OnEnable() {
        base.OnEnable();

        // Resetting this on every enable restarts the 1.25 s window before interaction is allowed.
        timeSpawned = Time.time;
    }

    public override void Interact() {
        if (enemy.dead) return;

        enemy.lookVector = enemy.VectorToEntity(Player.singlePlayer);
        // The coroutine is hosted on GameManager; a coroutine running on this object would stop
        // when the routine deactivates it.
        GameManager.instance.StartCoroutine(DispatchRoutine());
    }
    protected override void UpdateEntityLate() {
        // Follow enemy
        if (enemy) {
            // Tracking the dispatch point in late update keeps the interactable on the enemy as it
            // moves.
            transform.position = enemy.GetDispatchPoint();
        }
        base.UpdateEntityLate();
    }

    public override bool showInteractPrompt => false;

    public override bool interactable => base.interactable && Time.time > timeSpawned + 1.25f;

    public override INTERACTABLEINPUTTYPE interactType => INTERACTABLEINPUTTYPE.Attack;

    protected virtual void Destroy() {
        Destroy(gameObject, 0.2f);
    }

    public void SetEnemy(Character inc) {
        // Anything that is not an Enemy gets no dispatch, and the interactable removes itself.
        if (!(inc is Enemy)) {
            Destroy(gameObject);
            return;
        }
        this.enemy = inc as Enemy;
    }
    public override void AnimationEnd() {
        base.AnimationEnd();
    }
    public void DealDispatchDamage() {
        // Deal Damage
        float defStat = Player.singlePlayer.stats.dispatch_Damage;
        if (Player.singlePlayer.equippedShellHammer) {
            defStat += Player.singlePlayer.equippedShellHammer.stats.defStat;
            Player.singlePlayer.equippedShellHammer.TakeHammerDamage(10);
        }
        var e = new HitEvent(enemy, Player.singlePlayer, defStat, Vector3.zero, enemy.rb.position, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE);
        e.hitboxTag = HitboxTag.Dispatch;
        // The hammer is damaged before this check, so a hammer broken by this very dispatch
        // already doubles the damage.
        if (Player.singlePlayer.equippedShellHammer && Player.singlePlayer.equippedShellHammer.dead) e.damageMultiplier *= 2;
        enemy.RegisterHitEvent(e);
        CameraController.instance.Shake(8);
        AudioManager.PlayOneShot("Consortium/Consortium_Claw_Impact");
    }

    public IEnumerator DispatchRoutine() {
        print("Dispatch Triggered: " + gameObject.name);
        if (!enemy) yield break;

        enemy.DisableDispatch();
        enemy.rb.isKinematic = true;

        Player.singlePlayer.LockMovement(true);
        // The invincibility covers the wait, the approach and 3 s more; for example, enterTime 1
        // and preDispatchYield 0.5 give 4.5 s. It is cancelled explicitly near the end.
        Player.singlePlayer.MakeInvincible(3 + enterTime + preDispatchYield);
        CameraController.StartDispatchTakeover(enemy.GetDispatchPoint(), enemy.view.transform);
        // The focus state is recorded before it changes so the end of the routine can decide
        // whether to lock on again.
        bool playerWasFocusing = Player.singlePlayer.focusing;
        if (enemy != Player.singlePlayer.focusedEnemy) Player.singlePlayer.SetFocus(enemy);
        yield return null;
        Player.singlePlayer.SetFocus(null);
        CameraController.instance.SetFocused(false);

        enemy.CancelFlippedTimer();
        // The flipped loop runs 0.5 s longer than the wait plus the approach, so it outlasts the
        // player's arrival.
        enemy.StartFlippedLoop(0.5f + enterTime + preDispatchYield);

        yield return new WaitForSeconds(preDispatchYield);
        AudioManager.PlayOneShot("Player/Skills/Dispatch", transform.position);

        Player.singlePlayer.anim.Play(stateName);

        Vector3 startPos = Player.singlePlayer.transform.position;
        Vector3 endPos = enemy.GetDispatchPoint();
        Vector3 startFwd = Player.singlePlayer.lookVector;
        Vector3 endFwd = snapTransform.forward;

        float t = 0;
        // Approach phase: t reaches 1 after about enterTime seconds. The target is read every
        // frame so the player tracks a moving enemy, and yCurve adds a vertical arc. Lerp clamps
        // t, so the last frame lands exactly on the point.
        while (t < 1) {
            t += Time.deltaTime / enterTime;
            Player.singlePlayer.transform.position = Vector3.Lerp(startPos, enemy.GetDispatchPoint(), t) + Vector3.up * yCurve.Evaluate(t);
            Player.singlePlayer.SnapLook(Vector3.Lerp(startFwd, endFwd, t));
            yield return null;
        }
        ParticleManager.instance.SpawnHitEnemy(enemy.GetDispatchPoint(), endFwd);
        CameraController.instance.Shake(6, Vector3.down);
        GameManager.instance.SlowMo(0.1f, 0.5f);

        t = 0;
        // Hold phase: the player stays pinned to the dispatch point for about exitTime seconds
        // before the hit lands.
        while (t < 1) {
            t += Time.deltaTime / exitTime;
            Player.singlePlayer.transform.position = enemy.GetDispatchPoint();
            yield return null;
        }
        Player.singlePlayer.anim.Play(endStateName);
        DealDispatchDamage();
        GameManager.instance.SlowMo(0.2f, 0.35f);
        // Read right after the damage so the umami reward reflects whether this blow was fatal.
        bool enemyWasKilled = enemy.dead;

        CameraController.instance.StopTakeover(CameraController.instance);

        t = 0;
        // Return phase: a fixed speed of about 0.5 s carries the player from the endPos sampled
        // before the approach back to startPos.
        while (t < 1) {
            t += Time.deltaTime * 2;
            Player.singlePlayer.transform.position = Vector3.Lerp(endPos, startPos, t) + Vector3.up * yCurveOut.Evaluate(t);
            Player.singlePlayer.SnapLook(Vector3.Lerp(endFwd, startFwd, t));
            yield return null;
        }
        CameraController.instance.CenterDefaultCamera(true, true, CameraController.instance.settings.quickReCenterTime);
        Player.singlePlayer.PlayLandingJuice();
        
        // The base is 100 on a kill and 50 otherwise, scaled by one plus the stowaway mod; for
        // example, a mod of 0.2 on a kill gives 120.
        float umamiRegen = (enemyWasKilled ? 100 : 50);
        umamiRegen *= (1 + PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.DispatchUmamiRegen));
        Player.singlePlayer.GainUmami(umamiRegen);
        
        
        Player.singlePlayer.LockMovement(false);
        enemy.rb.isKinematic = enemy.alwaysKinematic;

        yield return new WaitForSeconds(CameraController.instance.settings.dispatchSleepTime);

        Player.singlePlayer.CancelInvincibility();
        // No focus if the player was not focusing before. A surviving enemy is locked again. For a
        // dead enemy, a nearby enemy is chosen only when the settings allow auto-lock.
        Enemy lockTarget = !playerWasFocusing ? null : enemy.dead ? (CameraController.instance.settings.allowAutoLockAfterDispatch ? CameraController.instance.GetNewEnemyIfAllowed(enemy.GetFocusPos(false)) : null) : enemy;
        Player.singlePlayer.SetFocus(lockTarget);

        // The object is deactivated here rather than destroyed.
        gameObject.SetActive(false);
    }
}
