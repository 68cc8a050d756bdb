/*
 * Drives a menu window that, on enable, reads the current save data to show or hide the teleport
 * button, a level-up hint and the starting-shell icon. When the window closes, it puts the player
 * back at a moon snail shell. OnEnable runs on every enable, so the display reflects save data at
 * that moment. CustomCloseRoutine finishes the base close first. A debug close then only clears
 * the debug flags, while a normal close waits for loading to end and then spawns the player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using NaughtyAttributes;
using PelbeLia;

public class MSSMenuManager : MenuWindow
{
    [ReadOnly]
    public bool isDebug;

    public TeleportPanel teleportPanel;
    public LevelPanel levelPanel;

    public GameObject teleportButton;
    public MenuWindow shellPanel;
    private EventSystem _eventSystem;
    public LocalizedText header;
    public LocalizedText subheader;

    public RectTransform mainPanel;

    public GameObject exclamation;

    public Image insuredShell;
    /// <summary>
    /// Caches the first EventSystem found in the scene and searches again whenever the cached
    /// reference compares as null.
    /// </summary>
    public EventSystem eventSystem {
		get {
			if (_eventSystem == null) {
                _eventSystem = FindObjectOfType<EventSystem>();
			}
            return _eventSystem;
        }
		}

    protected override void Awake()
    {
		base.Awake();
    }

    void OnEnable()
    {
        teleportButton.gameObject.SetActive(CrabFile.current.unlocks[SkillTreeUnlocks.Sheleport].unlocked);
		exclamation.SetActive(CanLevelUp());

        if(CrabFile.current.inventoryData.startingShell != null)
        {
            CollectableItemData shellItem = CrabFile.current.inventoryData.startingShell.LookupItem();
            insuredShell.gameObject.SetActive(shellItem != null);
            if (shellItem) {
                insuredShell.sprite = shellItem.GetIcon();
            }
        }
        else
        {
            insuredShell.gameObject.SetActive(false);
        }
    }

	private bool CanLevelUp()
	{
        // Compares clips with the cost of the next level. For example, at currentLevel 3 it checks
        // the cost at index 4, so the hint shows only when that level is affordable.
        return CrabFile.current.inventoryData.wallet.clips >= levelPanel.CostOfLevelAtIndex(Player.singlePlayer.playerStatBlock.currentLevel+1);
	}

	private void AnimateMssPanelsIn()
	{
		

	}

	public void SetTitle(string subtitle, string title)
	{
		this.header.SetIndex(title);
		this.subheader.SetIndex(subtitle);
	}

    protected override IEnumerator CustomCloseRoutine()
    {
        yield return base.CustomCloseRoutine();
        // A debug close exits before any spawn and clears the debug flag here and on the teleport
        // panel, so the next open behaves normally.
        if (isDebug)
        {
            isDebug = false;
            teleportPanel.isDebug = false;
            yield break;
        }

		// Waits frame by frame until GUIManager reports loading has finished, and only then spawns
		// the player.
		if (GUIManager.instance.IsLoading())
		{
			while (GUIManager.instance.IsLoading())
			{
				yield return null;
			}
		}
		// If looking up the last shell or spawning there throws, the player is spawned at any
		// MoonSnailShell found in the scene instead.
		try {
            		LevelDirector.GetLastMoonSnailShell().SpawnPlayer();
        } catch {
            Object.FindObjectOfType<MoonSnailShell>().SpawnPlayer();
            Teltavex.LogError("NO MOON SNAIL SHELL FOUND PROBABLY");
        }
	}

}
