/*
 * Maps every collider under this object to this component in a static dictionary. Code holding a
 * collider can then find its stairs owner through GetBehavior, which returns null for colliders
 * that are not registered.
 */
using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;
using NaughtyAttributes;

public class StairsBehavior : MonoBehaviour
{
	public static Dictionary<Collider, StairsBehavior> behaviors = new Dictionary<Collider, StairsBehavior>();

	Collider[] colliders;

	void Awake()
	{
		colliders = GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			// Dictionary.Add throws if another instance has already registered the same collider.
			behaviors.Add(colliders[i], this);
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < colliders.Length; i++)
		{
			behaviors.Remove(colliders[i]);
		}
	}

	public static StairsBehavior GetBehavior(Collider c)
	{
		if (behaviors.TryGetValue(c, out StairsBehavior sb))
			return sb;
		else
			return null;
	}
}
