/*
 * Gives the player an ATK bonus, shows an aggravation visual while active, and ends on the first
 * melee hit by an affected entity. The constructor sizes the bonus once from the player's base
 * ATK. OnApplied adds the modifier and OnRemoved takes it out. A qualifying hit starts a coroutine
 * on the game manager that removes the effect after a short delay and hides the visual later. The
 * effect also decays on its own after the configured aggravation time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class Aggravation : StatusEffect
{
    public StatBlock.GameStat stat;
    
    private UnityEngine.Events.UnityEvent cancelEvent;
    /// <summary>
    /// Set on the first melee proc and never cleared here, so one instance procs at most once.
    /// </summary>
    private bool destroying = false;

    public Aggravation() : base(-1f)
    {
        totalDecayTime = GlobalSettings.settings.statusEffects.aggravationTime;
        decayOverTime = true;
        decayTime = totalDecayTime;
        // Computed when the effect is constructed, not when it is applied.
        var inc = Player.singlePlayer.playerStatBlock.MultiplyBaseStat(StatBlock.StatType.ATK, GlobalSettings.settings.statusEffects.aggravationDamageBuff);
        stat = new StatBlock.GameStat(StatBlock.StatType.ATK,inc, "Aggravation");
    }

    public override void OnApplied(Entity target)
    {
        AudioManager.PlayOneShot("Player/Skills/AggravateAppear", null, false);
        Player.singlePlayer.playerStatBlock.AddNewStatModifier(stat);
        Player.singlePlayer.view.aggravation.gameObject.SetActive(true);
    }
    
    public IEnumerator CancelAggravation()
    {
        // Removal comes 0.15 s after the proc. The visual is hidden 0.5 s after that, about 0.65 s
        // after the hit.
        yield return new WaitForSeconds(0.15f);
        Remove(Player.singlePlayer);
        
        yield return new WaitForSeconds(0.5f);
        Player.singlePlayer.view.aggravation.gameObject.SetActive(false);
    }

    public override void UpdateEffect(Entity target)
    {
        // Runs each frame so the visual keeps facing the camera's direction.
        Player.singlePlayer.view.aggravation.transform.forward =
            CameraController.instance.cam.transform.forward;
    }

    public override void UpdateTime(Entity target)
    {
        base.UpdateTime(target);
        // When the timer path marks the effect destroyed, the visual is hidden here, because the
        // proc coroutine never runs in that path.
        if (destroyed)
        {
            Player.singlePlayer.view.aggravation.gameObject.SetActive(false);
        }
    }

    public override void OnRemoved(Entity target)
    {
        Player.singlePlayer.playerStatBlock.RemoveStatModifier(stat);
        Destroy();
    }

    protected override void SubscribeToEvents()
    {
        GameManager.events.OnHitCreated += OnHit;
        base.SubscribeToEvents();
    }

    protected override void UnsubscribeFromEvents()
    {
        GameManager.events.OnHitCreated -= OnHit;
        base.UnsubscribeFromEvents();
    }

        private void OnHit(HitEvent e)
        {
            if (affectedEntities.Contains(e.source))
            {
                if (e.damageType == HitEvent.DAMAGETYPE.MELEE)
                {
                    e.source.view.AddHitPause(HITWEIGHT.Heavy);
                    if(!destroying) {
                        destroying = true;
                        // The coroutine runs on GameManager.instance.
                        GameManager.instance.StartCoroutine(CancelAggravation());
                        Player.singlePlayer.view.aggravation.Play("Proc");
                        AudioManager.PlayOneShot("Player/Skills/AggravateProc", null, false);
                    }
                }
            }
        }
}
