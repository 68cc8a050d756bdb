/*
 * A boss crab whose animation-called methods spawn bubbles and ground shockwaves, play a leg-stab
 * sound and release the scepter. Its death starts the molted king phase. While aimingScepter is
 * set, each physics step runs UpdateAimX before base physics, feeding the animator's AimX from the
 * player's horizontal angle. Die stops the particles that Teltavex started. Only the first time,
 * it also activates the molted king, plays its timeline and schedules its bar visuals and
 * activation by name through Invoke, with the molted king invincible for 25 seconds.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Playables;

public class BleachedKing : Crab
{
	[BoxGroup("Molted King")] public Crab moltedKing;
	[BoxGroup("Molted King")] public float secondsTilMoltedKingBarAppears = 20f;
	[BoxGroup("Molted King")] public float secondsTilMoltedKingActivates = 25f;
	[BoxGroup("Molted King")] public PlayableDirector moltedKingPlayable;
	[BoxGroup("Molted King")] public Transform scepter;

	[BoxGroup("Kinematics")] public Transform aimXExtentRight;
	[BoxGroup("Kinematics")] public Transform aimXExtentLeft;

	[BoxGroup("Bubble")] public ProjectileEntity bubble;
	[BoxGroup("Bubble")] public Transform bubbleSpawnTransform;
	[BoxGroup("Bubble")] public float bubbleSpeed = 10f;
	[BoxGroup("Bubble")] public float maxAimCorrection = 15f;

	[BoxGroup("SFX")] public string legStabSound;
	[BoxGroup("SFX")] public Transform legStabSoundTransform;

	[BoxGroup("VFX")] public ParticleSystem clawParticle;
	[BoxGroup("VFX")] public ParticleSystem scepterParticle;

	[BoxGroup("Ground Shockwave")] public ProjectileEntity groundShockwaveObject;
	[BoxGroup("Ground Shockwave")] public Transform groundShockwaveSpawnPosition;
	[BoxGroup("Ground Shockwave")] public MeshRenderer groundMR;

	private bool aimingScepter;
	private bool playedCutscene;

	protected override void PhysicsUpdate()
	{
		if (aimingScepter) UpdateAimX();
		base.PhysicsUpdate();
	}

	public void UnparentScepter()
    {
		scepter.SetParent(null, true);
		// The scepter keeps its world pose when detached and is destroyed five seconds later.
		Destroy(scepter.gameObject, 5);
    }

	private void StartAimingScepter()
    {
		aimingScepter = true;
    }

	private void StopAimingScepter()
	{
		aimingScepter = false;
	}

	public override void Teltavex()
	{
		base.Teltavex();
		clawParticle.Play();
		scepterParticle.Play();
	}

	public override bool currentlySpearable => false;

	/// <summary>
	/// The king can be focused only while teltavex is true.
	/// </summary>
	public override bool canBeFocused => teltavex;

	public void PlayLegStabSound()
    {
		AudioManager.PlayOneShot(legStabSound, legStabSoundTransform.gameObject);
    }

	public void SpawnBubble()
    {
		SpawnBubbleDir();
    }

	public void SpawnBubbleFloor()
    {
		// A factor of -0.2 reverses and shrinks the launch velocity. With bubbleSpeed 10, the
		// bubble moves at 2 units per second against the spawn transform's forward.
		SpawnBubbleDir(-0.2f);
    }
	protected override void SetRelativeFocusCameraTarget()
	{
		if (hasView && _hasFocusTransform)
		{
			// The focus point is stored in the view's local space, and the override flag is set
			// only when both a view and a focus transform exist.
			relativeFocusCameraTarget = view.transform.InverseTransformPoint(focusTransform.position);
			focusCameraTargetOverridden = true;
		}
	}
	public void SpawnBubbleDir(float dir = 1f)
    {
		ProjectileEntity bullet = Object.Instantiate(bubble);
		bullet.transform.position = bubbleSpawnTransform.transform.position;
		// The direction comes from the spawn transform's forward, not from the target.
		// teltavexTarget is only passed along to Launch.
		bullet.Launch(this, bubbleSpawnTransform.forward * bubbleSpeed * dir, teltavexTarget, false);
    }

	private void UpdateAimX()
	{
		Vector3 toMain = transform.forward;
		Vector3 toPlayer = Player.singlePlayer.transform.position - transform.position;

		// ZeroY flattens the player direction so only the horizontal angle counts.
		float playerAngle = Vector3.SignedAngle(toMain, toPlayer.ZeroY(), Vector3.up);
		float maxImportance = Vector3.SignedAngle(transform.forward, aimXExtentRight.forward, Vector3.up);

		// InverseLerp maps the player angle between the left and right extent angles to 0..1, then
		// the value is remapped to -1..1. Example: extents at -60° and 60° with the player at 30°
		// give 0.75*2-1 = 0.5.
		float playerPercentage = Mathf.InverseLerp(Vector3.SignedAngle(transform.forward, aimXExtentLeft.forward, Vector3.up), maxImportance, playerAngle) * 2 - 1;
		// After clamping and scaling by 0.99, AimX always stays within -0.99..0.99.
		view.anim.SetFloat("AimX", Mathf.Clamp(playerPercentage, -1, 1) * 0.99f);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		// Editor gizmos mark points 40 units along each aim extent's forward.
		Gizmos.DrawSphere(aimXExtentLeft.position + aimXExtentLeft.forward * 40, 1);

		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere(aimXExtentRight.position + aimXExtentRight.forward * 40, 1);
	}
	public void GroundShockwave()
	{
		ProjectileEntity bullet = Instantiate(groundShockwaveObject);
		// The shockwave is launched with zero velocity and no target, and is positioned after
		// Launch.
		bullet.Launch(this, Vector3.zero, null, false);
		bullet.transform.position = groundShockwaveSpawnPosition.position;
		bullet.GetComponent<GroundShockwave>().groundMR = groundMR;
	}

	public override void Die(HitEvent e)
    {
		base.Die(e);

		clawParticle.Stop();
		scepterParticle.Stop();

		Debug.LogError("Crabbos die twice?");
		// playedCutscene makes the molted phase start only once, even if Die runs again.
		if (!playedCutscene)
        {
			playedCutscene = true;
			moltedKing.gameObject.SetActive(true);
			moltedKingPlayable.Play();
			moltedKing.Invoke("StartBossfightVisuals", secondsTilMoltedKingBarAppears);
			moltedKing.MakeInvincible(25);
			moltedKing.Invoke("ActivateMoltedKing", secondsTilMoltedKingActivates);
		}
    }
}
