/*
 * Summons a temporary spectral shell for the player. The first UpdateEffect creates and equips the
 * shell, spends umami, stops blocking, dissolves the shell in and slows time; later updates end
 * the effect once the shell is gone or equipped neither as shell nor as shell hammer. On removal
 * the particle stops and, if the shell still exists, DieRoutine dissolves it over five seconds
 * before killing it. It does not decay by time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

[Serializable]
public class SpectralShell : StatusEffect {
    public Shell shellObj;
    public bool hasActivated;
    public float durationOfEffect;
    public SpectralShell() : base() {
        this.decayOverTime = false;
        durationOfEffect = 0;
        hasActivated = false;
    }

    public override void OnApplied(Entity target) {
        target.statusEffects.spectralShell = true;
    }

    public override void UpdateEffect(Entity target) {
        durationOfEffect += Time.deltaTime;
        if (hasActivated) {
            // Since && binds tighter than ||, this ends the effect when the shell is missing, or
            // when it is neither the equipped shell nor the equipped shell hammer.
            if (!shellObj || Player.singlePlayer.equippedShell != shellObj && Player.singlePlayer.equippedShellHammer != shellObj) {
                Destroy();
            }
        } else {
            ActivateSpectralShell();
            hasActivated = true;
        }
    }

    public override void OnRemoved(Entity target) {
        target.statusEffects.spectralShell = false;
        if (particleSystem) {
            particleSystem.Stop();
        }
        if (shellObj) {
            // Run on the GameManager because this class cannot host coroutines itself.
            GameManager.instance.StartCoroutine(DieRoutine());
        }
        Destroy();
    }

    IEnumerator DieRoutine() {
        shellObj.blockInteraction = true;
        shellObj.rb.useGravity = false;
        shellObj.view.mainRenderer.material.DOFloat(1, "_Dissolve", 5);
        // The 0.25 and 4.75 second waits add up to the 5 second dissolve tween, so Die runs as it
        // completes.
        yield return new WaitForSeconds(0.25f);
        shellObj.view.PlaySound("Player/Tech/BubbleBullet_Despawn");
        yield return new WaitForSeconds(4.75f);
        shellObj.Die();
    }

    float size;
    float umamiRegenScale;
    public void ActivateSpectralShell() {
        Player.singlePlayer.view.PlaySound("Player/Tech/SnailSanctum_Spawn_Exciter");
        Player.singlePlayer.view.PlaySound("Player/Tech/SnailSanctum_Spawn");
        CameraController.instance.Shake(2f);
        InstantiateParticle(Player.singlePlayer, GlobalSettings.settings.statusEffects.spectralShellParticlePrefab);

        Player.singlePlayer.CreateAndEquipSpectralShell();
        shellObj = Player.singlePlayer.equippedShell;
        size = 300;
        umamiRegenScale = 1;
        Player.singlePlayer.equippedShell.SetHealthRatio(1);
        // Spends the 300 umami set in size just above.
        Player.singlePlayer.SpendUmami(size, -1, true);
        Player.singlePlayer.StopBlocking();

        // Starts fully dissolved, then tweens to solid over one second.
        shellObj.view.mainRenderer.material.SetFloat("_Dissolve", 1);
        shellObj.view.mainRenderer.material.DOFloat(0, "_Dissolve", 1f);

        GameManager.instance.SlowMo(0.2f, 0.5f);
    }
}
