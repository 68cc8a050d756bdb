/*
 * A pillar that breaks after a set number of heavy hits. It then releases its physics pieces and
 * plays a sound, and it destroys itself at once while the pieces last 5 more seconds.
 */
using UnityEngine;

public class BreakablePillar : Entity
{
	public GameObject brokenPiecesHolder;

	public Rigidbody[] brokenPieces;

	public string breakSFX;

	/// <summary>
	/// Example: 3 means the third heavy or ultra-heavy hit breaks the pillar.
	/// </summary>
	public int hits;

	protected override bool ProcessHitEvent(HitEvent e)
	{
		if (e.hitWeight == HITWEIGHT.Heavy || e.hitWeight == HITWEIGHT.UltraHeavy)
		{
			if ((bool)e.source && e.source.hasView)
			{
				e.source.view.AddHitPause(0.02f);
			}
			hits--;
			if (hits <= 0)
			{
				brokenPiecesHolder.SetActive(value: true);
				CameraController.instance.Shake(3f);
				for (int i = 0; i < brokenPieces.Length; i++)
				{
					brokenPieces[i].AddForceAtPosition(e.knockback, e.contactPoint);
					Object.Destroy(brokenPieces[i].gameObject, 5f);
				}
				AudioManager.PlayOneShot(breakSFX, base.transform.position);
				Object.Destroy(base.gameObject);
			}
			return true;
		}
		// Lighter hits are not handled and leave the count unchanged.
		return false;
	}
}
