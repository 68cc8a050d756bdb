/*
 * A paired electrified switch. Each instance sets its claw animator bool when shocked, and it
 * activates only if its buddy is already electrocuted at that moment; otherwise it resets after a
 * delay. Saved progress decides whether it stays permanently electrocuted, and this is rechecked
 * on every progress event. Only hits from hitboxes carrying ElectrocuteOnHit count: door-opening
 * ones deal damage, while the rest cause a brief fake shock.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class EelectrocuteInteractable : SaveStateInteractableEntity
{
    public Animator electroCrabAnim;
    public string clawString;
    [BoxGroup("Cutscene")] public string playDialogueOnLesserElectrocute;
    public EelectrocuteInteractable buddyInteractable;
    public bool electrocuted;
    public bool permanentlyElectrocuted;
    /// <summary>
    /// Shared by all instances; entries are added on enable and removed on disable.
    /// </summary>
    public static List<EelectrocuteInteractable> allEelectrocutables = new List<EelectrocuteInteractable>();

    public UnityEvent eventOnInteract;

    protected override void OnEnable()
    {
        base.OnEnable();
        allEelectrocutables.Add(this);
        // Runs once immediately so the animator matches saved progress before any progress event
        // fires.
        CheckActive(CrabFile.current.progressData);
        GameManager.events.OnProgressCheck += CheckActive;
        // OnDisable unsubscribes under the same test, so the two conditions must stay identical.
        if (!string.IsNullOrEmpty(playDialogueOnLesserElectrocute))
        {
            GameManager.events.OnShellAbilityUsed += TestShellAbility;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        allEelectrocutables.Remove(this);
        GameManager.events.OnProgressCheck -= CheckActive;
        if (!string.IsNullOrEmpty(playDialogueOnLesserElectrocute))
        {
            GameManager.events.OnShellAbilityUsed -= TestShellAbility;
        }
    }


    private void TestShellAbility(TechHolder.ShellTech shellTech)
    {
        if (shellTech == TechHolder.ShellTech.Shellshock)
        {
            // Chatter plays only when the player is within 7 units.
            if (VectorToEntity(Player.singlePlayer).magnitude <= 7 &&
                !string.IsNullOrEmpty(playDialogueOnLesserElectrocute))
            {
                DialogueManager.instance.StartChatter(playDialogueOnLesserElectrocute, null);
            }
        }
    }

    protected override bool ProcessHitEvent(HitEvent e)
    {
        // With requireLOS set, environment geometry between this object and the player's center
        // rejects the hit before it is cached.
        if (requireLOS && Physics.Linecast(transform.position, Player.singlePlayer.GetCenter(),
                (int)GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
        {
            return false;
        }

        damageCache.Add(e);
        var gotBlastHit = e.hitbox.gameObject.GetComponent<ElectrocuteOnHit>();
        if (gotBlastHit == null) return false;
        if (gotBlastHit.opensDoors)
        {
            TakeDamage(e);
            return true;
        }

        // A non-door blast only shows a temporary shock and never activates.
        FakeInteract();
        return false;
    }

    public override bool interactable
    {
        get { return destroyOnInteract; }
    }

    public void FakeInteract()
    {
        // Skipped entirely when the buddy is already electrocuted; otherwise the shock clears
        // after 1 second.
        if (!buddyInteractable.electrocuted)
        {
            electrocuted = true;
            electroCrabAnim.SetBool(clawString, true);
            view.PlaySound("BlockMetal");
            view.PlaySound("ShellAbilities/ShellShock");
            Invoke(nameof(Deactivate), 1);
        }
    }

    public override void Interact()
    {
        if (!permanentlyElectrocuted)
        {
            electrocuted = true;
            electroCrabAnim.SetBool(clawString, true);
            view.PlaySound("BlockMetal");
            view.PlaySound("ShellAbilities/ShellShock");
            // For example, A is interacted and stays electrocuted for 2 seconds; if B is
            // interacted within that window, B activates.
            if(buddyInteractable.electrocuted)
            {
                Activate();
            }
            else
            {
                Invoke(nameof(Deactivate), 2);
            }
        }
    }

    protected override void Activate()
    {
        base.Activate();
        // Hosted on the player, so disabling this object does not stop the delayed event.
        Player.singlePlayer.StartCoroutine(ActivateEvent());
    }

    private System.Collections.IEnumerator ActivateEvent()
    {
        yield return new WaitForSeconds(2f);
        if(eventOnInteract != null) {
            eventOnInteract.Invoke();
        }
    }

    private void CheckActive(ProgressData progressData)
    {
        // Reads the current file's progress data, not the passed argument.
        if (CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked)
        {
            permanentlyElectrocuted = true;
            if (electroCrabAnim)
            {
                electroCrabAnim.SetBool("Active", true);
            }
        }
        else
        {
            permanentlyElectrocuted = false;
            if (electroCrabAnim)
            {
                electroCrabAnim.SetBool("Active", false);
            }
        }
    }
    private void Deactivate()
    {
        // When permanently electrocuted, the claw stays set.
        if (!permanentlyElectrocuted)
        {
            electrocuted = false;
            electroCrabAnim.SetBool(clawString, false);
        }
    }
}
