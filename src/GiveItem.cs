/*
 * After any playing dialogue scene ends, spawns a copy of each listed item and obtains it
 * directly, without pickup visuals.
 */
using UnityEngine;
using System.Collections;

public class GiveItem : MonoBehaviour
{
	public Item[] items;
	public void GiveItems()
	{
		StartCoroutine(GiveItemRoutine());
	}

	IEnumerator GiveItemRoutine()
	{
		while (DialogueManager.instance.playingScene) yield return null;
		for (int i = 0; i < items.Length; i++)
		{
			Instantiate(items[i]).ObtainItem();
		}
	}
}
