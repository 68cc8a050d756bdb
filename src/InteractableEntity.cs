/*
 * Base for entities the player can interact with. Interact fires the onInteract UnityEvent, and
 * subclasses override the virtual flags for prompts, input type, fishing and destroyability. Each
 * late update creates a HUD indicator if needed, except for shells, moon snail shells, characters
 * and items other than ForkItem, and refreshes its visibility. The indicator is also refreshed on
 * disable and destroyed with the entity.
 */
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;
using UnityEngine.Events;
using DG.Tweening;

public class InteractableEntity : Entity
{
    public UnityEvent onInteract;
    public bool showInteractableIndicator = true;
    [ReadOnly]
    private Indicator interactableIndicator;

    [SerializeField]
    [Localized]
    [ShowIf("showInteractFields")]
    protected string interactVerb;

    public virtual bool isShell { get { return false; } }
    public virtual bool isNPC { get { return false; } }
    public virtual bool isEmoteInteractable { get { return false; } }

    /// <summary>
    /// The explicit values fix Interact as 0 and Attack as 1.
    /// </summary>
    public enum INTERACTABLEINPUTTYPE { Interact=0, Attack=1 }
    public virtual INTERACTABLEINPUTTYPE interactType { get { return INTERACTABLEINPUTTYPE.Interact; } }
    public virtual bool showInteractPrompt { get { return true; } }

    public override bool interactable => true;
    /// <summary>
    /// Defaults to interactable, which is true at this level.
    /// </summary>
    public virtual bool interactableDetailed => interactable;
    protected virtual bool showInteractFields => true;

    public virtual bool requireFishingGame => false;
    public virtual float GetFishingSuccessTime()
    {
        return 0f;
    }

    public virtual bool destroyable => false;

    protected override void Awake()
    {
        if(interactableIndicator == null)
            interactableIndicator = null;
        base.Awake();
    }

    protected override void UpdateEntityLate()
    {
        UpdateInteractableIndicator();
        base.UpdateEntityLate();
    }

    public virtual string GetInteractVerb()
    {
        return interactVerb;
    }

    /// <summary>
    /// Subclasses such as HealthyEgg override this and call it through base to fire the event.
    /// </summary>
    public virtual void Interact()
    {
        OnInteract();
    }

    public void OnInteract()
    {
        if (onInteract != null)
            onInteract.Invoke();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (interactableIndicator)
        {
            interactableIndicator.UpdateVisibility();
        }
    }
    /// <summary>
    /// The indicator is parented under the HUD rather than this entity, so it must be destroyed
    /// explicitly.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (interactableIndicator)
        {
            Destroy(interactableIndicator.gameObject);
            interactableIndicator = null;
        }
    }
    public virtual void UpdateInteractableIndicator()
    {
        if (!showInteractableIndicator) return;

        // A ForkItem gets an indicator, while any other Item, Shell, MoonSnailShell or Character
        // gets none.
        if (interactableIndicator == null && !(this is Shell || this is MoonSnailShell || (this is Item && this is not ForkItem) || this is Character))
        {
            interactableIndicator = Instantiate(GlobalSettings.settings.interactableIndicator);
            interactableIndicator.transform.SetParent(GUIManager.instance.HUD.interactablesTF);
            interactableIndicator.entity = this;
        }

        if (interactableIndicator != null)
            interactableIndicator.UpdateVisibility();
    }
}
