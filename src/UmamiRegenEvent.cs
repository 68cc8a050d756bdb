/*
 * Holds a base umami regen amount plus an adjustable multiplier.
 */
using UnityEngine;

public class UmamiRegenEvent
{
	public float initialValue;
	public float regenValue
	{
		get
		{
			// Recomputed on each read and needs PassengerManager.instance; e.g. 10 with multiplier
			// 1 and bonus 0.5 gives 15, and the factor is clamped to 0–5.
			return initialValue * Mathf.Clamp(multiplier + PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.UmamiRegenRate), 0, 5f);
		}
	}
	public float multiplier = 1f;

	public UmamiRegenEvent(float initialValue)
	{
		this.initialValue = initialValue;
		this.multiplier = 1f;
	}
}
