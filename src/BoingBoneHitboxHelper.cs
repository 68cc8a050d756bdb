/*
 * On first enable, detaches each listed locker from its parent, remembers that parent, and locks
 * any hurtbox on it to the entity, which is taken from this object if unassigned. Every LateUpdate
 * copies each remembered parent's world position and rotation into its locker and mirrors the
 * parent's activeSelf.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoingBoneHitboxHelper : MonoBehaviour
{
	public List<LockPositionAndRotationFixed> positionLockers;
	private bool initialized;
	public Entity entity;
	public Dictionary<LockPositionAndRotationFixed, Transform> lockersToParents = new Dictionary<LockPositionAndRotationFixed, Transform>();

	public void OnEnable()
	{
        // The initialized flag stops re-enables from adding the same keys again, which
        // Dictionary.Add would reject.
        if (!initialized)
        {
			initialized = true;

			if (!entity)
			{
				entity = GetComponent<Entity>();
			}

			for (int i = 0; i < positionLockers.Count; i++)
			{
				if (positionLockers[i])
				{
					lockersToParents.Add(positionLockers[i], positionLockers[i].transform.parent);
					positionLockers[i].transform.SetParent(null, true);
					Hurtbox component = positionLockers[i].GetComponent<Hurtbox>();
					if (component && entity)
					{
						component.LockEntity(entity);
					}
				}
			}
		}
	}

	public void LateUpdate()
	{
		foreach (LockPositionAndRotationFixed item in lockersToParents.Keys)
		{
			// Destroyed lockers compare equal to null under Unity's overload and are skipped.
			if (item == null)
			{
				continue;
			}
			Transform transform = lockersToParents[item];
			if ((bool)transform)
			{
				item.lockedPosition = transform.transform.position;
				item.lockedRotation = transform.transform.rotation;
				// Following the parent's own active flag keeps the detached locker shown or hidden
				// along with it.
				item.gameObject.SetActive(transform.gameObject.activeSelf);
			}
		}
	}
}
