/*
 * A skill tree node button. Its look depends on whether its skill and its prerequisite nodes are
 * unlocked in the current save. Clicking it spends umami crystals to unlock the skill, after which
 * it may play unlock dialogue and a tutorial popup. Flags on the parent SkillTreeWindow (isDebug,
 * isStandalone, preventUnlockingSkills) decide whether a click does anything. Cost, unlock state
 * and display all come from selectedData[0], while every entry gets its ClickAction on purchase.
 * After a purchase or a debug relock, all nodes are redrawn through the window, so locked states
 * and costs update together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Linq;
using TMPro;
using DG.Tweening;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;
using PelbeLia;




public class SkillTreeButtonFlag : ButtonFlag, ISelectHandler, IEventSystemHandler, IPointerEnterHandler
{		
	[BoxGroup("Skill Data")]

	[OnValueChanged("OnValueChangedEditorCallback")]
	public SkillTreeData[] selectedData;
	public RectTransform rect;
	public Image[] purchaseImages;
	public Image icon;
    public Image costicon;
    public GameObject costObject;
	public TextMeshProUGUI cost;

	public GameObject activeObject;
	public GameObject inactiveObject;


	public Color unpurchasedColor;
	public Color purchasedColor;
    public bool closeWindowAfterUnlock;
    private SkillTreeWindow _skillTree;

    /// <summary>
    /// When set, this node can only be bought once preReq's skill is unlocked, and the connecting
    /// stick is drawn toward it. rootPreReq instead decides whether the node is visible at all.
    /// </summary>
    public SkillTreeButtonFlag preReq;
	public SkillTreeButtonFlag rootPreReq;
    public TextMeshProUGUI associatedTitle;

	/// <summary>
	/// Shown in the thumbnail instead of selectedData[0] while the visibility prerequisites are
	/// unmet.
	/// </summary>
	public SkillTreeData lockedData;


	public Transform stick;
	public RectTransform stickChild;
	public float stickPosOffset = 0;
	/// <summary>
	/// Scales the world distance between the stick's end points into the stick's width.
	/// </summary>
	public float stickLengthMultiplier = 2f;

	public Transform stickTarget;
	public RectTransform stickTargetChild;

    //unlock dialogue 
    private string skillUnlockDialogue;
    private TutorialData skillTutorialData;
    /// <summary>
    /// Static, so one flag is shared by every node. OnClick ignores clicks while it is true, and
    /// OnEnable and the end of PostUpgradeDialogueRoutine reset it.
    /// </summary>
    public static bool runningUnlockDialogue = false;
    /// <summary>
    /// Static queue shared by all nodes, drained one popup at a time by PlayQueuedTutorialsRoutine.
    /// </summary>
    private static Queue<TutorialData> queuedTutorials = new Queue<TutorialData>();
    private static bool hasQueuedTutorials = false;

    public SkillTreeWindow skillTreePanel {
		get {
			if (_skillTree == null)
			{
                _skillTree = GetComponentInParent <SkillTreeWindow>();

            }
			return _skillTree;
		}
	}

	private bool purchased
	{
		get
		{
			return CrabFile.current.unlocks[selectedData[0].skill].unlocked;
		}
	}

	/// <summary>
	/// True when there is no preReq. If preReq is locked, or demo mode is on, the result falls back
	/// to whether this skill is owned. For example, a locked preReq with this skill unlocked gives
	/// true, and both locked gives false.
	/// </summary>
	private bool meetsPurchasablePrereqs
	{
		get
		{
			if (preReq)
			{
				if (!CrabFile.current.unlocks[preReq.selectedData[0].skill].unlocked || DebugSettings.settings.debugBuildSettings.demoModeActive)
				{
					return purchased;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Same fallback as above, but checked against rootPreReq. A node with a preReq and no
	/// rootPreReq is visible only once purchased.
	/// </summary>
	private bool meetsPreviewPrerequisites
	{
		get
		{
			if (preReq)
			{
				if (!rootPreReq || !CrabFile.current.unlocks[rootPreReq.selectedData[0].skill].unlocked || DebugSettings.settings.debugBuildSettings.demoModeActive)
				{
					return purchased;
				}
			}
			return true;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Both controller selection and pointer hover call Select, so the thumbnail follows either
		// kind of input.
		this.onSelect.AddListener(new UnityAction(this.Select));
		this.onEnter.AddListener(new UnityAction(this.Select));
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		skillTreePanel.isDebug = false;
		// Gives each node's animator a random Offset between 0 and 1.
		button.animator.SetFloat("Offset", UnityEngine.Random.value);
		runningUnlockDialogue = false;
		UpdateDisplay(false);
	}

	private void OnValueChangedEditorCallback()
	{
		UpdateButton(selectedData[0]);
	}

	public void UpdateButton(SkillTreeData newData)
	{
		gameObject.name = newData.gameObjectName;
		label.text = LocalizedText.GetText(newData.buttonLabel);
	}

	public void DataCheck()
	{
		// Reapplies the primary skill with its saved unlock state, then refreshes the HUD and this
		// node's display.
		selectedData[0].SetSkill(selectedData[0].skill, CrabFile.current.unlocks[selectedData[0].skill].unlocked);
		GUIManager.instance.HUD.RefreshHUD();
		UpdateDisplay(false);
    }
		
	public void Select()
	{
		// Hidden nodes preview lockedData. Whether the skill can be bought is passed separately,
		// and owned skills tint the thumbnail icon.
		skillTreePanel.SetThumbnail(meetsPreviewPrerequisites ? selectedData[0] : lockedData, meetsPurchasablePrereqs);
		skillTreePanel.thumbnail.icon.color = purchased ? purchasedColor : unpurchasedColor;
	}

	public void UpdateDisplay(bool canSpawn = false)
	{
		if (Application.isPlaying)
		{
			if (associatedTitle)
			{
				// When the title first appears for a purchased skill, its colour is set to clear
				// and tweened back to the stored colour over one second.
				if (!associatedTitle.gameObject.activeSelf && purchased)
				{
					Color cachedColor = associatedTitle.color;
					associatedTitle.color = Color.clear;
					associatedTitle.DOColor(cachedColor, 1);
                }
				associatedTitle.gameObject.SetActive(purchased);
			}
			for (int i = 0; i < purchaseImages.Length; i++)
			{
				purchaseImages[i].color = purchased ? purchasedColor : unpurchasedColor;
			}
			// In debug, a node whose visibility prerequisites fail is forced locked. Relocking a
			// parent therefore carries down the tree on the next full redraw.
			if (skillTreePanel && skillTreePanel.isDebug && rootPreReq && !meetsPreviewPrerequisites)
			{
				CrabFile.current.unlocks[selectedData[0].skill].unlocked = false;
            }

            // A node that just became visible pops in from scale zero. SetUpdate(true) makes the
            // tween ignore timeScale, so it still plays while the game is paused.
            if (!activeObject.activeSelf && meetsPreviewPrerequisites && canSpawn)
			{
				transform.localScale = Vector3.zero;
				transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetUpdate<Tweener>(true);
			}
			activeObject.SetActive(meetsPreviewPrerequisites);
			inactiveObject.SetActive(!meetsPreviewPrerequisites);
			// A node shown as inactive cannot stay unlocked, so its unlock is cleared in the save
			// data.
			if (inactiveObject.activeInHierarchy && CrabFile.current.unlocks[selectedData[0].skill].unlocked)
			{
				CrabFile.current.unlocks[selectedData[0].skill].unlocked = false;
            }
            // The cost shows only for skills that are not yet owned but can be bought.
            costObject.SetActive(!purchased && meetsPurchasablePrereqs);
            cost.text = selectedData[0].cost + "";
			if (skillTreePanel)
			{
				// Outside standalone mode, the cost text and icon drop to 0.3 alpha. This matches
				// OnClick, which refuses purchases unless the window is standalone or in debug.
				this.cost.color = (skillTreePanel.isStandalone ? Color.white : new Color(1, 1, 1, 0.3f));
                this.costicon.color = (skillTreePanel.isStandalone ? new Color(costicon.color.r, costicon.color.g, costicon.color.b, 1 ) : new Color(costicon.color.r, costicon.color.g, costicon.color.b, 0.3f));
            }

		}
		else if (!Application.isPlaying)
		{
			icon.sprite = selectedData[0].displayImage;
			for (int j = 0; j < purchaseImages.Length; j++)
			{
				purchaseImages[j].color = unpurchasedColor;
			}
		}
	}

	/// <summary>
	/// Turns the stick so its right axis points from preReq toward this node, and turns preReq's
	/// stick target the opposite way. The width is the distance between the two child points times
	/// the multiplier, at height 3. For example, a distance of 50 with multiplier 2 gives width
	/// 100.
	/// </summary>
	public void UpdateStick()
	{
		if (preReq)
		{
			stick.transform.right = -(preReq.transform.position - this.transform.position);
			preReq.stickTarget.transform.right = -stick.transform.right;
			stickChild.sizeDelta = new Vector2(Vector2.Distance(stickChild.position, preReq.stickTargetChild.position) * stickLengthMultiplier, 3);
			stickChild.anchoredPosition = new Vector2(stickPosOffset, 0);
			preReq.stickTargetChild.anchoredPosition = new Vector2(stickPosOffset, 0);
			stick.gameObject.SetActive(true);
			return;
		}
		stick.gameObject.SetActive(false);
	}

	private float GetStickDistanceOffset()
	{
		return rect.sizeDelta.x - 80;
	}

	public override void OnClick()
	{
		// In god mode the window is switched into debug before the checks below, which skips the
		// crystal check and the charge.
		if (GameManager.instance.IsGodMode())
		{
			this.skillTreePanel.isDebug = GameManager.instance.IsGodMode();
		}
		if (!skillTreePanel.isStandalone && !skillTreePanel.isDebug)
		{
			return;
		}
		if (skillTreePanel.preventUnlockingSkills)
		{
			return;
		}
		bool flag = true;
		// An owned skill can only be relocked, and only in debug. Otherwise the click does
		// nothing.
		if (CrabFile.current.unlocks[selectedData[0].skill].unlocked)
		{
			if (skillTreePanel.isDebug)
			{
				CrabFile.current.unlocks[selectedData[0].skill].unlocked = false;
				flag = false;
                skillTreePanel.UpdateAllButtonDisplays(true);
            }
			return;
		}
		if (preReq && !CrabFile.current.unlocks[preReq.selectedData[0].skill].unlocked)
		{
			AudioManager.PlayOneShot("UI/UI_Skill_Locked");
			return;
		}
		if (runningUnlockDialogue)
		{
			return;
		}
		// For example, a cost of 5 with 3 crystals plays the locked sound and changes nothing. The
		// check is skipped in debug.
		if (CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.UmamiCrystals) < selectedData[0].cost && !skillTreePanel.isDebug)
		{
			AudioManager.PlayOneShot("UI/UI_Skill_Locked");
			return;
		}
		if (!skillTreePanel.isDebug)
		{
			CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, -selectedData[0].cost);
		}
		AudioManager.PlayOneShot("UI/UI_Level_Up");
		skillUnlockDialogue = "";
		skillTutorialData = null;
		// Keeps the first non-empty dialogue and the first non-null tutorial across selectedData,
		// while running every entry's ClickAction.
		foreach (SkillTreeData skillTreeData in selectedData) {
			if (string.IsNullOrEmpty(skillUnlockDialogue)) {
				skillUnlockDialogue = skillTreeData.afterUnlockDialogue;
			}
            if (skillTutorialData == null)
            {
                skillTutorialData = skillTreeData.tutorial;
            }
			skillTreeData.ClickAction(flag, skillTreePanel.isDebug);
		}
		button.animator.SetTrigger("EquipSucceed");
        skillTreePanel.counter.Refresh();
        GUIManager.instance.HUD.RefreshHUD();
        skillTreePanel.UpdateAllButtonDisplays(true);
        Select();
        base.OnClick();
        if (!string.IsNullOrEmpty(skillUnlockDialogue) || skillTutorialData != null)
        {
			// Started on GameManager, so the routine keeps running if this node's object is
			// disabled when the window closes.
			GameManager.instance.StartCoroutine(PostUpgradeDialogueRoutine());
        }
	}

    /// <summary>
    /// Shows queued tutorials one at a time. Before each one it waits until no dialogue scene is
    /// playing and no window has recently opened or closed. It then waits for the popup to close
    /// plus two more frames. hasQueuedTutorials stays true throughout.
    /// </summary>
    private IEnumerator PlayQueuedTutorialsRoutine()
    {
        hasQueuedTutorials = true;
        while(queuedTutorials.Count > 0)
        {
            while(DialogueManager.instance.playingScene || GUIManager.instance.windowOpenOrClosedRecently)
            {
                yield return null;
            }
            TutorialPopup popup = TutorialPopup.ActivatePopUp(queuedTutorials.Dequeue());
            while (popup != null && popup.windowActive)
            {
                yield return null;
            }
            yield return null;
            yield return null;
        }
        hasQueuedTutorials = false;
    }
    /// <summary>
    /// Blocks manual closing and further unlocks, then waits 1.5 seconds of real time so timeScale
    /// does not stretch the wait. Dialogue plays only if it has not been seen before. Afterwards
    /// the window either closes or is re-enabled, and the blocks are lifted.
    /// </summary>
    private IEnumerator PostUpgradeDialogueRoutine()
    {
		Teltavex.LogError("Run Upgrade Dialogue");
		bool hasDialogue = !string.IsNullOrEmpty(skillUnlockDialogue);
        bool hasTutorial = skillTutorialData != null;
        skillTreePanel.preventManualClosing = true;
        skillTreePanel.preventUnlockingSkills = true;
        yield return new WaitForSecondsRealtime(1.5f);

		if (hasDialogue)
		{
            // Only the dialogue path disables the window, but the else branch below re-enables it
            // on every path that does not close it.
            skillTreePanel.SetEnabled(false);
            if (hasDialogue && !DialogueManager.SeenDialogue(skillUnlockDialogue))
            {
                DialogueManager.instance.StartChatter(skillUnlockDialogue);
                yield return null;
                while (DialogueManager.instance.playingDialogue)
                {
                    yield return null;
                }
                yield return null;
            }
        }
        if (hasTutorial)
        {
            TutorialPopup.ActivatePopUp(skillTutorialData, yieldForWindows:true);

        }
        if (closeWindowAfterUnlock)
        {
            skillTreePanel.Close();
        }
        else
        {
            skillTreePanel.SetEnabled(true);
        }
        skillTreePanel.preventManualClosing = false;
        skillTreePanel.preventUnlockingSkills = false;
        runningUnlockDialogue = false;

    }
    private void PostUpgradeDialogue()
	{
		skillTreePanel.Close();
	}
}
