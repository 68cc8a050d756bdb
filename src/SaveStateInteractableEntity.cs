/*
 * Makes a world object whose interaction, or its destruction when set to hit-to-interact, unlocks
 * a progress entry in the current save file and then removes or hides itself. OnEnable reads that
 * entry so an object already unlocked does not come back after a reload. Hits pass through
 * ProcessHitEvent, which can require the player to be in front and in line of sight before damage
 * is taken. Activate is the shared unlock path used by Interact and by Die, and it can also run a
 * camera cutscene, play sounds and show notices.
 */
using System.Collections;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

public class SaveStateInteractableEntity : InteractableEntity {
    public bool showHealthBar;
    [HideIf("disableOnInteract")] public bool destroyOnInteract;
    [HideIf("destroyOnInteract")] public bool disableOnInteract;
    [Label("Hit To Interact")] public bool interactOnDestroy;
    public bool damageableByEnemy;
    public bool requireLOS;
    public bool onlyInteractFromFront;
    public bool displayShortcutNotification;
    public string soundOnActivate;
    public ProgressReaderBase.ChoiceEnum choice;
    [BoxGroup("Cutscene")] public bool activationCutscene;
    [BoxGroup("Cutscene")] [ShowIf("activationCutscene")] public float cutsceneDuration = 2;
    [BoxGroup("Cutscene")] public bool snapCutsceneCameraToCameraRotation;

    [BoxGroup("Cutscene")] [ShowIf("snapCutsceneCameraToCameraRotation")]
    public Transform cutsceneCameraRotator;

    [BoxGroup("Cutscene")] [ShowIf("activationCutscene")]
    public Transform cutsceneCameraTransform;

    /// <summary>
    /// An object damageable by enemies reports neutral rather than enemy.
    /// </summary>
    public override TEAM team {
        get {
            if (damageableByEnemy) return TEAM.Neutral;
            return TEAM.Enemy;
        }
    }

    protected override void Awake() {
        base.Awake();
        if (showHealthBar) {
            ehb = GUIManager.instance.HUD.SpawnEnemyHealthBar(this);
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        // Restores saved state on each enable: a destroy-on-interact object dies again, and a
        // disabled or hit-to-interact one is hidden.
        if (CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked) {
            if (destroyOnInteract) Die(null);
            else if (disableOnInteract || interactOnDestroy) gameObject.SetActive(false);
        }
    }

    protected override bool ProcessHitEvent(HitEvent e) {
        // Hits without a hitbox, or from a dodge hitbox, are ignored entirely.
        if (!e.hitbox || e.hitbox is DodgeHitbox) return false;
        if (onlyInteractFromFront) {
            if (!IsAngleValid()) return false;
        }

        quadador.print(gameObject.name + "HIT");
        // Blocked when any environment geometry lies between this object's pivot and the player's
        // center.
        if (requireLOS) {
            if (Physics.Linecast(transform.position, Player.singlePlayer.GetCenter(),
                    GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore)) return false;
        }

        damageCache.Add(e);
        TakeDamage(e);
        if (interactOnDestroy) {
            AudioManager.PlayOneShot("WeaponImpact", e.contactPoint);
            CameraController.instance.Shake(1f);
            ParticleManager.instance.SpawnHitEnemy(e.contactPoint,
                GetCenter() - (e.source ? e.source.GetCenter() : e.contactPoint) + Vector3.up);
        }

        if (e.source) e.source.OnSuccessfulHit(e);
        return true;
    }

    public override bool interactable {
        get {
            // Only objects that destroy or disable themselves on interact can be interacted with
            // directly; hit-to-interact ones are handled through destroyable.
            if (!destroyOnInteract && !disableOnInteract) return false;
            return true;
        }
    }

    public override bool destroyable {
        get { return interactOnDestroy; }
    }

    public override void Interact() {
        base.Interact();
        Activate();
    }

    protected override void OnSetHealth(float health) {
        // Shows the health bar only once health drops below its starting value.
        if (showHealthBar && health < startingHealth)
            if (ehb) ehb.gameObject.SetActive(true);
        base.OnSetHealth(health);
    }

    bool IsAngleValid() {
        // True when the player is in the front half-plane, under 90 degrees from the flat forward
        // direction.
        return Vector3.Angle(Util.ZeroY(transform.forward), Util.ZeroY(Player.singlePlayer.transform.position - transform.position)) < 90;
    }
    
    protected virtual void Activate() {
        if (onlyInteractFromFront) {
            if (!IsAngleValid()) {
                // The wrong-side notice is shown only when no notification is queued, so repeated
                // attempts do not stack it.
                if (GUIManager.instance.HUD.itemNotification.queuedNotifs.Count == 0) {
                    GUIManager.instance.HUD.itemNotification.Play(LocalizedText.GetText("Notif_WrongSide"));
                    AudioManager.PlayOneShot("UI/UI_Skill_Locked");
                }
                return;
            }
        }

        if(!string.IsNullOrEmpty(soundOnActivate))AudioManager.PlayOneShot(soundOnActivate, transform.position);
        if (activationCutscene) {
            // Run on the GameManager so the cutscene keeps going after this object is disabled or
            // destroyed a few lines below.
            GameManager.instance.StartCoroutine(CutsceneRoutine());
        }

        if (displayShortcutNotification) {
            GUIManager.instance.HUD.itemNotification.Play(LocalizedText.GetText("Notif_ShortcutDiscovered"));
        }

        AudioManager.PlayOneShot("UI/ShellAbility/UI_ShellAbilityDiscover");
        // The unlock must be set before CheckProgress so the progress check sees it.
        CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked = true;
        GameManager.events.CheckProgress();
        if (destroyOnInteract) Die(null);
        else if (disableOnInteract) gameObject.SetActive(false);
    }

    public IEnumerator CutsceneRoutine() {
        if (snapCutsceneCameraToCameraRotation) {
            // Faces the cutscene rotator opposite to the camera's flat viewing direction.
            cutsceneCameraRotator.transform.forward =
                -Vector3.ProjectOnPlane(CameraController.instance.cam.transform.forward, Vector3.up);
        }

        CameraController.instance.StartCutscene(cutsceneCameraTransform, 1, true);
        yield return new WaitForSeconds(cutsceneDuration);
        CameraController.instance.StopCutscene(0.6f);
    }

    public override void Die(HitEvent killEvent) {
        // The unlocked check keeps a destroyed hit-to-interact object from activating a second
        // time.
        if (interactOnDestroy && !CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked) {
            Activate();
        }
        base.Die(killEvent);
    }
}
