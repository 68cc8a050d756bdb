/*
 * Registers each instance's GameObject, line-of-sight flag and activation distance as a DoD entry
 * in a static list shared by all instances. The entry is added in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableOnDistance : MonoBehaviour
{
	public static float defaultDistance = 50;
	public bool lineOfSightRequired;

	public float localDisableOnDistance;

	public static List<DoD> disableList = new List<DoD>();

	public struct DoD
	{
		public GameObject obj;
		public bool requireLoS;
		public float distanceForOn;

		public DoD(GameObject obj, bool requireLoS, float distanceForOn)
		{
			this.obj = obj;
			this.requireLoS = requireLoS;
			this.distanceForOn = distanceForOn;
		}
	}

	DoD data;
	private void Awake()
	{
		Init();
	}

	public void Init()
	{
		float boxSize = defaultDistance;
		// Any localDisableOnDistance of 0 or more overrides defaultDistance; only a negative value
		// falls back to it.
		if (localDisableOnDistance >= 0)
			boxSize = localDisableOnDistance;

		data = new DoD(gameObject, lineOfSightRequired, boxSize);
		if (!disableList.Contains(data))
			disableList.Add(data);
	}

	void OnDestroy()
	{
		if (disableList.Contains(data))
			disableList.Remove(data);
	}

	public void FixedUpdate()
	{
	}
}
