/*
 * When this object is destroyed, turns on the Active flag of the assigned vent animator.
 */
using UnityEngine;

public class ActivateUpCurrentOnDeath : MonoBehaviour
{
	public Animator airVentAnimator;

	void OnDestroy()
	{
		airVentAnimator.SetBool("Active", true);
	}
}
