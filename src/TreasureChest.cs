/*
 * A chest that reveals one child Item when opened, either by the player or automatically once the
 * item's save state shows it was already taken. Start locates the item and loads that state, and
 * the same check reruns on each progress event until the chest is destroyed.
 */
using NaughtyAttributes;
using UnityEngine;

public class TreasureChest : InteractableEntity
{
	public Animator anim;

	[Label("Item Parent")]
	[InfoBox("Place your item object as a child of this transform", EInfoBoxType.Normal)]
	public GameObject itemHolder;

	[ReadOnly]
	public Item item;

	private bool openable;

	private SaveStateKillableEntity saveState;

	public override bool interactable => openable;

	public GameObject[] hideIfShell;

	public GameObject shell;

	/// <summary>
	/// The item must be a child of itemHolder. Without an item, saveState stays null and the holder
	/// is treated as not taken.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// includeInactive finds the item even while the holder is hidden.
		item = itemHolder.GetComponentInChildren<Item>(includeInactive: true);
		if ((bool)item)
		{
			openable = true;
			item.transform.localPosition = Vector3.zero;
			item.raycastToGround = false;
			saveState = item.GetComponent<SaveStateKillableEntity>();
			if ((bool)saveState)
			{
				saveState.LoadFromFile();
			}
		}
		if ((bool)itemHolder && (!saveState || !saveState.killedPreviously))
		{
			itemHolder.SetActive(value: false);
		}
		LazyItemCheckRoutine();
		GameManager.events.OnProgressCheck += LazyItemCheckRoutine;
	}

	private void OnDestroy()
	{
		GameManager.events.OnProgressCheck -= LazyItemCheckRoutine;
	}

	private void LazyItemCheckRoutine(ProgressData data = null)
	{
		if ((bool)saveState && saveState.killedPreviously)
		{
			Open();
		}
	}

	public override void Interact()
	{
		AudioManager.PlayOneShot("Environment/SmallChest", base.transform.position);
		Open();
	}

	private void Open()
	{
		// Clearing openable first makes interactable false.
		openable = false;
		anim.Play("Open");
		if ((bool)item)
		{
			item.gameObject.SetActive(value: true);
			item.SpawnParticles();
			SphereCollider componentInChildren = item.GetComponentInChildren<SphereCollider>();
			if ((bool)componentInChildren)
			{
				// Widens the item's sphere collider to radius 8 once the chest is open.
				componentInChildren.radius = 8f;
			}
		}
	}

	/// <summary>
	/// Hides the listed objects, shows the shell moved under the chest's parent, and removes only
	/// this component.
	/// </summary>
	private void SwapInShell()
	{
		for (int i = 0; i < hideIfShell.Length; i++)
		{
			hideIfShell[i].SetActive(value: false);
		}
		shell.SetActive(value: true);
		shell.transform.parent = base.transform.parent;
		Object.Destroy(this);
	}

	/// <summary>
	/// Shows the holder again with the item recentered and ground raycasting off.
	/// </summary>
	public void PlaceItem()
	{
		if ((bool)itemHolder && (bool)item)
		{
			item.raycastToGround = false;
			itemHolder.SetActive(value: true);
			item.transform.localPosition = Vector3.zero;
		}
	}
}
