/*
 * Enemy that forms part of a parent Consortium. On Awake it ignores collisions with the parent and
 * locks its hurtbox to itself. It also sets its camera focus target three quarters of the way from
 * the parent's centre toward itself. Hits can be rejected when level geometry blocks the line to
 * the player; accepted hits are cached, applied as damage, optionally shown with effects, and
 * reported to the source. It can be focused only when the parent's teltavex is set. It is never
 * interactable, culled or spearable, and it counts as Neutral instead of Enemy when
 * damageableByEnemy is set.
 */
using UnityEngine;

public class ConsortiumKnot : Enemy {
    public bool showHealthBar;
    public bool showHitEffects;
    public bool damageableByEnemy;
    public bool requireLOS;

    private Consortium _c;
    private Consortium consortium {
        get {
            // The parent lookup is cached and is tried again while it is still null.
            if (!_c) {
                _c = GetComponentInParent<Consortium>();
            }
            return _c;
        }
    }

    public override TEAM team {
        get { return damageableByEnemy ? TEAM.Neutral : TEAM.Enemy; }
    }

    public ProgressReaderBase.ChoiceEnum choice;

    protected override void Awake() {
        base.Awake();
        // The bar is spawned only when showHealthBar is set; OnSetHealth makes it visible once the
        // knot takes damage.
        if (showHealthBar) ehb = GUIManager.instance.HUD.SpawnEnemyHealthBar(this);
        IgnoreCollisions(consortium);
        GetComponentInChildren<Hurtbox>().LockEntity(this);
        Vector3 centerVec = new Vector3(consortium.GetCenter().x, transform.position.y, consortium.GetCenter().z);
        // The parent centre is taken at the knot's height, then Lerp with 0.75 goes 75% of the way
        // toward the knot. For example, a centre at x=0 and a knot at x=4 give x=3. The point is
        // stored in local space so it moves with the knot.
        relativeFocusCameraTarget = transform.InverseTransformPoint(Vector3.Lerp(centerVec, transform.position, 0.75f));
    }

    public override bool canBeFocused => base.canBeFocused && consortium.teltavex;

    public override void PlayEnemyDeathSound() {
        AudioManager.PlayOneShot("Consortium/Consortium_KnotBreak", transform.position);
    }
    protected override bool ProcessHitEvent(HitEvent e) {
        // The line test runs from the knot to the player's centre, not to the hit source, and any
        // environment hit rejects the whole event.
        if (requireLOS && Physics.Linecast(transform.position, Player.singlePlayer.GetCenter(), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore)) return false;

        damageCache.Add(e);
        TakeDamage(e);

        if (showHitEffects) {
            // SPAWN PARTICLES
            AudioManager.PlayOneShot("WeaponImpact", e.contactPoint);
            CameraController.instance.Shake(1);
            view.Flash();
            // Particles appear one unit from the contact point toward the source and point away
            // from the source, tilted upward.
            if (e.source) ParticleManager.instance.SpawnHitEnemy(e.contactPoint + (e.source.GetCenter() - GetCenter()).normalized * 1, GetCenter() - e.source.GetCenter() + Vector3.up, 1);
        }

        if (e.source) e.source.OnSuccessfulHit(e);
        return true;
    }
    public override bool interactable { get { return false; } }
    public override bool canBeCulled => false;
    protected override void OnSetHealth(float health) {
        // The bar is revealed once health falls below its starting value.
        if (health < startingHealth && ehb) ehb.gameObject.SetActive(true);
        base.OnSetHealth(health);
    }

    public override bool currentlySpearable => false;
}
