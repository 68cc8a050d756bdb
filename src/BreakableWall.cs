/*
 * A trigger zone that breaks a wall the first time something enters it. Breaking swaps in the
 * broken wall and fires its effects. It also wakes a lobster enemy and records a progress flag for
 * the break.
 */
using UnityEngine;

public class BreakableWall : TriggerZone
{
	public GameObject intactWall;

	public GameObject brokenWall;

	public GameObject brokenPiecesHolder;

	public Rigidbody[] brokenPieces;

	public Vector3 breakForce;

	public float screenShake;

	public Transform breakPoint;

	public GameObject fx;

	private bool hasBroken;

	public Enemy lobster;

	public override void EnterZone()
	{
		if (!hasBroken)
		{
			Break();
			// The flag guards only zone entry. A direct call to Break runs again.
			hasBroken = true;
		}
	}

	public void Break()
	{
		intactWall.SetActive(value: false);
		brokenWall.SetActive(value: true);
		brokenPiecesHolder.SetActive(value: true);
		fx.SetActive(value: true);
		fx.GetComponentInChildren<ParticleSystem>().Play();
		CameraController.instance.Shake(screenShake);
		for (int i = 0; i < brokenPieces.Length; i++)
		{
			brokenPieces[i].AddForceAtPosition(breakForce, breakPoint.position);
			// Pieces are pushed from breakPoint and removed after 5 seconds.
			Object.Destroy(brokenPieces[i].gameObject, 5f);
		}
		// The lobster becomes a physics-driven enemy with its AI, IK and a scripted animation
		// active.
		lobster.rb.isKinematic = false;
		lobster.hasBrain = true;
		lobster.ForceIKActive(enabled: true);
		lobster.view.anim.Play("KoolAid");
		CrabFile.current.progressData[ProgressData.ShallowsProgress.LobsterWallPermaBroken].unlocked = true;
	}
}
