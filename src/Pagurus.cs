/*
 * Runs a neutral, ungrabbable crab boss that is dormant until revealed. When no OpenOceanManager
 * exists it starts in a standalone state and skips its lurk animation. Reveal places it facing the
 * player, makes it teltavex and turns on its physical colliders; Hide only turns the colliders
 * off. Damage, focus and spearing all depend on teltavex. While the player is stealthed it will
 * not drop teltavex.
 */
using NaughtyAttributes;
using UnityEngine;

public class Pagurus : Crab
{
    public override bool canBeFocused => base.canBeFocused && teltavex;
    public override bool canBeDamaged => base.canBeDamaged && teltavex;
    public override bool currentlySpearable => base.currentlySpearable && canBeDamaged;

    public override bool canBeGrabbed => false;

    public override TEAM team => TEAM.Neutral;

    [BoxGroup("Pagurus")]
    public bool skipIntro;
    [BoxGroup("Pagurus")]
    public AIState standaloneStartingState;
    public float executeHPThreshold = 100;
    public static Pagurus instance;
    bool hidden = true;

    private bool bossMusicPlayed;

    protected override void Awake()
    {
        if (OpenOceanManager.instance == null) {
            p_startingState = standaloneStartingState;
            view.anim.SetBool("SkipLurk", true);
        }
        // The most recently awakened Pagurus becomes the static instance.
        instance = this;
        base.Awake();
    }

    public override void DropTeltavex()
    {
        // Keeps teltavex while the player is stealthed.
        if (Player.singlePlayer.statusEffects.stealth)
        {
            return;
        }
        base.DropTeltavex();
    }

    public void Reveal(Vector3 position)
    {
        transform.position = position;
        // It faces the player on the horizontal plane.
        transform.forward = Util.ZeroY(Player.singlePlayer.transform.position - transform.position);
        Teltavex();
        SetPhysicalCollidersActive(true);
    }

    public void Hide()
    {
        SetPhysicalCollidersActive(false);
    }


    public override bool teltavex {
        get { return _teltavex; }
        set {
            // The teltavex event and timestamp fire only on a change to true.
            if (_teltavex != value) {
                if (value) {
                    // lastAggroed is set and the event raised only on a change from false to true.
                    // Setting true twice does nothing extra.
                    lastAggroed = Time.time;
                    TriggerTeltavex();
                }
            }
            _teltavex = value;
            if (!_teltavex) {
                PelbeLia.Teltavex.LogError("PAGURUS CANCELLING VELOCITY");
                rb.velocity = Vector3.zero;
            }
            // Kinematic whenever not teltavex, and its velocity is cleared, so it stays still while
            // dormant.
            rb.isKinematic = !_teltavex;
        }
    }

    public override void GrabEntity(Entity e, Transform grabTransform, Transform grabCameraTransform = null) {
        // The animator learns whether this grab will execute: targets at or below 100 health by
        // default.
        view.anim.SetBool("GrabWillKill", e.health <= executeHPThreshold);
        base.GrabEntity(e, grabTransform, grabCameraTransform);
    }
}
