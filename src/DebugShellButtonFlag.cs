/*
 * List entry for a shell in a debug list: Initialize fills in the name, count and thumbnail from
 * an inventory slot, Select previews the shell in the list's thumbnail, and Click equips it as the
 * starting shell and closes the list.
 */
using PelbeLia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugShellButtonFlag : ButtonFlag
{
	public TextMeshProUGUI amountText;
	public Image thumbnail;
	private DebugShellList list;
	private InventoryData.InventorySlot item;

	public void Initialize(DebugShellList list, InventoryData.InventorySlot item)
	{
		this.list = list;
		this.item = item;
		label.text = LocalizedText.GetText((item.LookupItem() as ShellCollectable).GetNameIndex());
		amountText.text = item.amount.ToString() ?? "";
		if(!thumbnail)
		{
			return;
		}
		// The thumbnail hides when the item has no icon.
		thumbnail.enabled = item.LookupItem().GetIcon() != null;
		thumbnail.sprite = item.LookupItem().GetIcon();
	}

	public void Select()
	{
		if(!list.thumbnail)
		{
			return;
		}
		if(item == null)
		{
			return;
		}
		list.thumbnail.Set(item.LookupItem());
	}

	public void Click()
	{
		var shell = item.LookupItem() as ShellCollectable;
		if(shell == null)
		{
			Teltavex.LogError("NO SHELL FOUND", this);
			return;
		}
		shell.SetStartAndEquip();
		list.CloseList();
	}
}
