/*
 * Makes an entity take extra damage for a configured time and overlays a copy of its main renderer
 * drawn with a vulnerable material. While subscribed, every created hit whose target is in
 * affectedEntities has its damage multiplier scaled. For skinned meshes the copy's blend shape
 * weights are copied from the original each frame so the overlay follows its deformation. The copy
 * is destroyed on removal or when the target dies.
 */
using UnityEngine;

public class VulnerableEffect : StatusEffect {

    Renderer vulnerableRenderer;

    SkinnedMeshRenderer vulnerableSMR;

    SkinnedMeshRenderer originalSMR;

    public VulnerableEffect() : base() {
        decayTime = GlobalSettings.settings.statusEffects.vulnerableTime;
        totalDecayTime = decayTime;
        decayOverTime = true;
    }

    protected override void SubscribeToEvents() {
        GameManager.events.OnHitCreated += ModifyHitEvent;
    }

    protected override void UnsubscribeFromEvents() {
        GameManager.events.OnHitCreated -= ModifyHitEvent;
    }

    void ModifyHitEvent(HitEvent e) {
        if (affectedEntities.Contains(e.target)) {
            e.damageMultiplier *= GlobalSettings.settings.statusEffects.vulnerableDamageMultiplier;
        }
    }

    public override void UpdateEffect(Entity target) {
        if (vulnerableSMR && vulnerableSMR.sharedMesh.blendShapeCount > 0) {
            for (int i = 0; i < vulnerableSMR.sharedMesh.blendShapeCount; i++) {
                vulnerableSMR.SetBlendShapeWeight(i, originalSMR.GetBlendShapeWeight(i));
            }
        }

        if (target && target.dead) {
            // Calls OnRemoved directly to destroy the overlay; the effect itself is not flagged
            // destroyed here.
            OnRemoved(target);
        }
    }

    public override void OnApplied(Entity target) {
        // The clone shares the original renderer's parent so it follows the same transform.
        vulnerableRenderer = GameObject.Instantiate(target.view.mainRenderer, target.view.mainRenderer.transform.parent);
        SkinnedMeshRenderer targetSMesh = target.view.mainRenderer as SkinnedMeshRenderer;
        if (targetSMesh != null) {
            originalSMR = targetSMesh;
            SkinnedMeshRenderer vulnSMesh = vulnerableRenderer as SkinnedMeshRenderer;
            if (vulnSMesh != null) {
                vulnerableSMR = vulnSMesh;
            }
        }
        // Every material slot gets the same material: the player one for a Player, the generic one
        // otherwise.
        Material[] mats = new Material[vulnerableRenderer.sharedMaterials.Length];
        for (int i = 0; i < vulnerableRenderer.sharedMaterials.Length; i++) {
            mats[i] = target is Player ? GlobalSettings.settings.statusEffects.vulnerableMaterialFirth : GlobalSettings.settings.statusEffects.vulnerableMaterial;
        }
        vulnerableRenderer.sharedMaterials = mats;
    }

    public override void OnRemoved(Entity target) {
        if (vulnerableRenderer) {
            GameObject.Destroy(vulnerableRenderer.gameObject);
        } 
    }
}
