/*
 * Holds debug actions that act on the player, the current save's inventory and the game manager.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugManager : MonoBehaviour
{
	private static DebugManager _instance;

	public static DebugManager instance
	{
		// Looks the instance up in the scene on first access and caches it; returns null if none
		// exists.
		get
		{
			if (DebugManager._instance == null)
			{
				DebugManager._instance = UnityEngine.Object.FindObjectOfType<DebugManager>();
			}
			return DebugManager._instance;
		}
	}

	public void KillPlayer()
	{
		// Deals twice the starting health, so the hit is lethal even at full health.
		Player.singlePlayer.TakeDamage(Player.singlePlayer.startingHealth * 2f);
	}

	public void UnlockAllMSS()
	{
		CrabFile.current.inventoryData.MaxInv();
	}

	public void GiveShell()
	{
		Player.singlePlayer.RefreshStarterShell();
	}

	public void GodMode()
	{
		GameManager.instance.ToggleGodmode();
	}

	public void Add10kClips()
	{
		CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, 10000, true);
	}

	public void Add1kCrystals()
	{
		CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, 1000, true);
	}

	/// <summary>
	/// Unity gives no direct handle to the DontDestroyOnLoad scene. A temporary object is moved
	/// into it to read its scene, then destroyed, and that scene's roots are returned.
	/// </summary>
	public static GameObject[] GetDontDestroyOnLoadObjects()
	{
		GameObject gameObject = null;
		try
		{
			gameObject = new GameObject();
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			Scene scene = gameObject.scene;
			UnityEngine.Object.DestroyImmediate(gameObject);
			gameObject = null;
			return scene.GetRootGameObjects();
		}
		finally
		{
			// Reached with a live object only if an exception interrupted the steps above, so the
			// temporary object is not left behind.
			if (gameObject != null)
			{
				UnityEngine.Object.DestroyImmediate(gameObject);
			}
		}
	}
}
