/*
 * While enabled, listens for player death and then caches the first level manager from
 * LevelDirector, logging any exception from that lookup instead of letting it escape.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class ShallowsCheckpoints : MonoBehaviour
{
	private LevelManager levelManager;

	[FormerlySerializedAs("thresholdSpawnPoint")]
	public WorldPoint thresholdWorldPoint;

	public LoadingZone thresholdGate;

	[FormerlySerializedAs("shallowsSpawnPoint")]
	public WorldPoint shallowsWorldPoint;

	public LoadingZone shallowsGate;

	private void OnEnable()
	{
		GameManager.events.OnPlayerDied += SetSpawnPoints;
	}

	/// <summary>
	/// Unsubscribing here stops a disabled component from receiving death events.
	/// </summary>
	private void OnDisable()
	{
		GameManager.events.OnPlayerDied -= SetSpawnPoints;
	}

	private void SetSpawnPoints()
	{
		try
		{
			levelManager = LevelDirector.instance.levelManagers[0];
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}
	}
}
