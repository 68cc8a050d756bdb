/*
 * A pickup that is collected by interaction when placed normally, or by spearing, and possibly
 * fishing, when buried or underwater, gated by the Fishing unlock. On enable it finds its save
 * component, loads saved state at end of frame unless isInstantiated is set, and adds itself to a
 * shared static list for a ground raycast. Collection runs ObtainItem, which writes the save state
 * and adds to the inventory, then PickupVisually, whose notification coroutine runs on the GUI
 * manager so it outlives the 0.2 second destroy delay. Particles come from a rarity-indexed pool
 * or from sand and water VFX prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Rendering;


public class Item : InteractableEntity
{
    public enum PlacementType { Normal, Underwater, Underground }

    /// <summary>
    /// Looked up on first enable; when absent, ObtainItem writes no save state.
    /// </summary>
    SaveStateKillableEntity save;
    /// <summary>
    /// Set by ObtainItem; Interact checks it so a second interaction before the delayed destroy
    /// does nothing.
    /// </summary>
    protected bool obtained;
    [SerializeField, HideIf("hasItemData"), Localized] string displayName;

    [BoxGroup("Item Info"), OnValueChanged("SetDisplayName")]
    public CollectableItemData item;
    [BoxGroup("Item Info")]
    public int amount = 1;
    [NaughtyAttributes.ReadOnly]
    public bool isInstantiated;
    [BoxGroup("Item Info")]
    public bool raycastToGround = true;
    [BoxGroup("Item Info")]
    public PlacementType placementType;

    [BoxGroup("Item References")]
    public GameObject particle;
    [BoxGroup("Item References")]
    public Transform itemVfxTransform;
    [BoxGroup("Item References")]
    public MeshRenderer itemMR;
    [BoxGroup("Item References")]
    public GameObject VFXSand, VFXUnderwater;
    [BoxGroup("Item References")]
    public EnemyStats overrideFishingMinigameStats;
    public ParticleSystem overrideRarityParticle; //Assign to use a special particle effect instead of the automatic rarity effect
    public Sprite overrideIcon;
    public bool hideNotification;

    [HideInInspector]
    public bool hasParticle;

    /// <summary>
    /// Shared by all items; QueueRaycast adds to it, and both OnEnable and Start call QueueRaycast,
    /// so an item can be added more than once.
    /// </summary>
    public static List<Item> waitingForRaycastList = new List<Item>();

    #region Variable Functions
    public string DisplayName
    {
        get
        {
            // Item data wins over the serialized displayName, which the inspector hides when item
            // data is set.
            if (item) return item.GetNameIndex();

            return displayName;
        }
    }
    public bool hasItemData => item != null;
    /// <summary>
    /// Only normally placed items are interacted with; buried and underwater ones are reached
    /// through spearing.
    /// </summary>
    public override bool interactable => placementType == PlacementType.Normal;

    public override bool currentlySpearable
    {
        get
        {
            // True only when the component is enabled, the item is buried or underwater, and the
            // Fishing skill is unlocked; normal placement is never spearable.
            if (enabled)
            {
                if (placementType == PlacementType.Underground || placementType == PlacementType.Underwater)
                {
                    //Fishing Gate
                    return CrabFile.current.unlocks[SkillTreeUnlocks.Fishing].unlocked;
                }
            }

            return false;
        }
    }

    public override bool NeedsUpdate => false;
    public override bool requireFishingGame => fishingMinigameStats != null;

    public EnemyStats fishingMinigameStats
    {
        get
        {
            // No item data means no minigame; an assigned override wins; otherwise the global
            // table is indexed by rarity, so any item with data and no override requires the
            // fishing game.
            if (!item) return null;
            if (overrideFishingMinigameStats) return overrideFishingMinigameStats;

            return GlobalSettings.settings.itemFishingMinigameStats[GetRarity()];
        }
    }

    public override SpearTech.SPEARHITTYPE spearableType
    {
        get
        {
            if (placementType == PlacementType.Underwater || placementType == PlacementType.Underground) return SpearTech.SPEARHITTYPE.ITEM;

            return SpearTech.SPEARHITTYPE.NONE;
        }
    }
    #endregion

    #region Unity Functions
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (save == null) save = GetComponent<SaveStateKillableEntity>();

        // Loading waits until the end of the current frame, and items with isInstantiated set skip
        // it.
        StartCoroutine(LoadFromSave());
        QueueRaycast();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Releases the particle and clears hasParticle so a later SpawnParticles can create a new
        // one.
        DisableParticles();
    }

    public IEnumerator LoadFromSave()
    {
        yield return new WaitForEndOfFrame();
        if (save && !isInstantiated)
            save.LoadFromFile();
    }

    protected override void Start()
    {
        base.Start();
        QueueRaycast();

        //Underground Item VFX
        if (placementType != PlacementType.Normal)
        {
            // For buried or underwater items, casts from 5 units above down 10 units onto
            // environment layers and moves the VFX anchor to the hit, leaving it in place on a
            // miss; the mesh is lowered half a unit and hidden so only the VFX shows.
            RaycastHit hit = new RaycastHit();
            Debug.DrawLine(transform.position + Vector3.up * 5f, transform.position - Vector3.up * 10f, new Color(1, 0.5f, 0, 1), 10f);
            if (Physics.Raycast(transform.position + Vector3.up * 5f, Vector3.down, out hit, 10f, GlobalSettings.settings.environmentLayers))
                itemVfxTransform.transform.position = hit.point;

            if (itemMR) 
            {
                itemMR.transform.localPosition = new Vector3(0f, -0.5f, 0f);
                itemMR.enabled = false;
            }
        }
    }
    #endregion

    #region Pickup Functions
    public virtual void SpawnParticles()
    {
        // hasParticle keeps repeated calls from stacking effects, and inactive objects get none.
        if (hasParticle || !gameObject.activeInHierarchy) return;

        // Falls back to the first child as the anchor when none is assigned.
        if (!itemVfxTransform) itemVfxTransform = transform.GetChild(0);

        //Underground Item VFX
        if (placementType != PlacementType.Normal)
        {
            // Buried and underwater effects are instantiated rather than taken from the pool, and
            // the early return skips the rarity effect.
            particle = Instantiate(placementType == PlacementType.Underwater ? VFXUnderwater : VFXSand);
            particle.transform.localScale = Vector3.one;
            particle.transform.SetParent(itemVfxTransform);
            particle.transform.localPosition = Vector3.zero;
            hasParticle = true;
            return;
        }

        //Normal Item VFX
        if (overrideRarityParticle)
        {
            particle = ParticleManager.instance.SpawnFromPool(overrideRarityParticle.gameObject, itemVfxTransform.position);
            particle.transform.SetParent(itemVfxTransform);
            particle.transform.localPosition = Vector3.zero;

            hasParticle = true;
        }
        else
        {
            var rarity = GetRarity();
            if (rarity != -1)
            {
                // Rarity is clamped into the pool array: rarity 6 with 4 particles uses index 3; a
                // rarity of -1 (no item data) spawns nothing.
                particle = ParticleManager.instance.SpawnFromPool(ParticleManager.instance.rarityParticles[Mathf.Clamp(rarity, 0, ParticleManager.instance.rarityParticles.Length - 1)].gameObject, itemVfxTransform.position);
                particle.transform.SetParent(itemVfxTransform);
                particle.transform.localPosition = Vector3.zero;

                hasParticle = true;
            }
        }
    }

    void DisableParticles()
    {
        if (particle)
            ParticleManager.instance.ReturnToPool(particle);

        // Reset even when no particle existed, so both fields always agree.
        particle = null;
        hasParticle = false;
    }

    protected virtual int GetRarity()
    {
        // -1 means no item data; SpawnParticles checks for it. Subclasses may override the rarity.
        if (!item) return -1;
        return (int)item.rarity;
    }

    public void QueueRaycast()
    {
        base.Awake();// I don't know why, but on certain objects, the save state or something initializes the object before awake is called and causes
                // issues with queued raycasts

        if (raycastToGround && placementType == PlacementType.Normal)
        {
            waitingForRaycastList.Add(this);
        }
    }

    public static void TryRaycastItem(Item item)
    {
        RaycastHit hit = new RaycastHit();

        // The cast starts 5 units above and reaches 50 down. On a miss the item keeps its
        // position.
        if (Physics.Raycast(item.transform.position + Vector3.up * 5, Vector3.down, out hit, 50, (int)GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            item.transform.position = hit.point;
        // The body is made kinematic whether or not the cast hit.
        item.rb.isKinematic = true;
    }

    public override void Interact()
    {
        // Order matters: inventory and save are updated first, the visuals then read item and
        // amount, and the object is destroyed last with a short delay.
        if (obtained == false)
        {
            ObtainItem();
            PickupVisually();
            Destroy();
        }
    }

    public void PickupVisually(float visualDelay = 0)
    {
        // Run on the GUI manager because a coroutine stops with its host, and this item is
        // destroyed 0.2 seconds after Interact.
        if (item)
            GUIManager.instance.StartCoroutine(DelayedPickupRoutine(visualDelay));
        else if (!hideNotification) //No item
            GUIManager.instance.HUD.itemNotification.Play(LocalizedText.GetText(this.DisplayName), false, overrideIcon, "", 0);

        // The pickup event fires even when the notification is hidden.
        GameManager.events.TriggerItemPickedUp(this);
    }

    protected virtual IEnumerator DelayedPickupRoutine(float visualDelay)
    {
        //Wait if Dialogue
        if (DialogueManager.instance.playingScene)
        {
            // After a dialogue scene ends, waits one more second; with no scene, only visualDelay
            // applies.
            while (DialogueManager.instance.playingScene)
                yield return null;

            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(visualDelay);

        // Plays before the hideNotification check, so hidden pickups still animate.
        PlayPickupAnimation();

        //Notification
        if (hideNotification) yield break;

        if (item is AdaptationCollectable adapt)
        {
            // Adaptation pickups show their tutorial and fill umami; the TechRoyalWave tutorial
            // also chains the UmamiAttacks popup once interaction is unblocked plus one second.
            TutorialPopup.ActivatePopUp(adapt.tutorialData, 0.5f, true, false, adapt, false);
            Player.singlePlayer.FillUmami();

            yield return null;
            if (adapt.GetAttackData.tutorial == TutorialCollection.Tutorials.TechRoyalWave)
            {
                while (Player.singlePlayer.interactBlocked) yield return null;
                yield return new WaitForSeconds(1f);
                TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.UmamiAttacks, 0f, false, false, false);
            }

            // The attack already in the current umami slot, if any, moves to the other slot, then
            // the new adaptation takes the current slot.
            if (Player.singlePlayer.EquippedUmamiAttack(HUDManager.currentUmamiTechIndex)) Player.singlePlayer.AssignUmamiAttackToSlot(Player.singlePlayer.EquippedUmamiAttack(HUDManager.currentUmamiTechIndex), HUDManager.nonCurrentUmamiTechIndex);
            Player.singlePlayer.AssignUmamiAttackToSlot((AdaptationCollectable)item, HUDManager.currentUmamiTechIndex);
        }
        else
        {
            // Regular items show their localized name, icon, description and the picked-up amount.
            CrabFile.current.inventoryData.TryShowStopper(item);
            GUIManager.instance.HUD.itemNotification.Play(item.GetLocalizedName(), false, item.GetIcon(), item.GetLocalizedDesc(), amount);
        }
    }

    public override float GetFishingSuccessTime()
    {
        if (!fishingMinigameStats) return 0;
        return fishingMinigameStats.fishingStats.defaultFishingSuccessTime;
    }

    public override Vector3 GetCenter()
    {
        return transform.position;
    }

    protected virtual void PlayPickupAnimation()
    {
        Player.singlePlayer.anim.CrossFade("Pickup", 0.25f, 1, 0f);
    }

    protected virtual void Destroy()
    {
        // The two-argument call resolves to Object.Destroy, not this parameterless override.
        Destroy(gameObject, 0.2f); //Little Delay To Allow Visuals To Persist
    }

    public virtual void ObtainItem()
    {
        obtained = true;

        if (save)
        {
            // Sets the save state to 1 and writes it at once, before the inventory changes.
            save.state = 1;
            save.SaveToFile();
        }

        if (item)
        {
            // Adds amount to the inventory; the stowaway tutorial pops up only if it has not been
            // seen.
            CrabFile.current.inventoryData.AdjustAmount(item, amount);

            if (item.isStowaway)
            {
                if (!CrabFile.IsTutorialSeen(TutorialCollection.Tutorials.Stowaways.ToString(), false))
                {
                    TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.Stowaways, 2, true, false, true);
                }
            }
        }
    }
    #endregion

    #region Spear Targeting
    public void AddToSpearTargetableList()
    {
        ALL_SPEAR_TARGETABLES.Add(this);
    }

    public void RemoveFromSpearTargetableList()
    {
        ALL_SPEAR_TARGETABLES.Remove(this);
    }

    public bool CurrentlySpearable()
    {
        return currentlySpearable;
    }
    #endregion

}
