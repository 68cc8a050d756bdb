/*
 * Paged list that builds one debug button for each non-null shell in the game's asset collection.
 * It opens by initialising and activating its GameObject, and closes by clearing and hiding it.
 */
using System;
using TMPro;
using UnityEngine;

public class DebugShellList : PagedButtonList
{
	protected override void SpawnCapsules()
	{
		foreach (Shell shell in GameManager.instance.assetCollection.shells)
		{
			if (shell != null)
			{
				// buttonPrefab must carry a DebugShellButtonFlag; otherwise the cast gives null
				// and the next lines cannot run.
				DebugShellButtonFlag debugShellButtonFlag = UnityEngine.Object.Instantiate<ButtonFlag>(this.buttonPrefab) as DebugShellButtonFlag;
				debugShellButtonFlag.transform.SetParent(base.transform);
				debugShellButtonFlag.transform.localScale = Vector3.one;
				debugShellButtonFlag.Initialize(this, shell.stats.shellCollectable.GetInventorySlot());
				this.listElements.Add(debugShellButtonFlag.GetComponent<UnityEngine.UI.Selectable>());
			}
		}
		// The first spawned button becomes the starting selection. With no shells, the previous
		// starting selection is kept.
		if (this.listElements.Count > 0)
		{
			this._startingSelectedObject = this.listElements[0];
		}
	}

	public void OpenList()
	{
		this.Initialize();
		base.gameObject.SetActive(true);
	}

	public void CloseList()
	{
		this.ClearList();
		base.gameObject.SetActive(false);
	}
}
