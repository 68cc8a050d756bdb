/*
 * Moves one climbing limb's IK target in steps. While the player climbs, the limb waits until its
 * target lags too far behind or a movement timer runs out. It then casts onto the climb surface
 * and arcs the target to the hit point. A limb with a partner steps only when the partner is still
 * and it holds the turn, and the partner hands over the turn at the end of its own step, so paired
 * limbs alternate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class PlayerProceduralLimb : MonoBehaviour
{
	Player player;
	[HideInInspector] public GameObject legTarget;
	Transform legTargetEndPosTransform;
	[HideInInspector] public TwoBoneIKConstraint ik;
	bool lerping;
	[HideInInspector] public bool grounded;
	bool active = true;
	[HideInInspector] public Vector3 contactPoint;
	[HideInInspector] public Vector3 endPos;
	public float legLerpDistance = 1;
	public float randomOffset = 0.2f;
	public float moveTime = 0.2f;
	public float legHeight = 0.2f;
	public float overshoot = 1f;
	public float afterLerpYield = 0.5f;
	public float maxLerpYieldTime = 0.1f;
	[NaughtyAttributes.ReadOnly] public int index;
	public Transform climbFallback;
	float timeSinceLastLerp;
	public AnimationCurve legMoveCurve;
	public PlayerProceduralLimb otherLimb;
	[HideInInspector] public bool myTurn;
	public bool isHand;
	Vector3 climbUp;
	Vector3 climbPrevUp;
	RaycastHit hitInfo;

	void Awake()
	{
		player = GetComponentInParent<Player>();
		ik = GetComponent<TwoBoneIKConstraint>();

		// Creates separate target objects for each limb and points the IK at one, so the target
		// can stay planted while the body moves.
		legTarget = new GameObject(gameObject.name + "_Target");
		legTargetEndPosTransform = new GameObject(gameObject.name + "_TargetEndPosTransform").transform;
		legTarget.transform.position = transform.position;
		ik.data.target = legTarget.transform;
		contactPoint = transform.position;
		endPos = contactPoint;
	}

	void Update()
	{
		if (player.isActiveAndEnabled && player.climbing)
		{
			// The timer grows with the sum of the input axes, so it stands still with no input or
			// with opposite axes such as 1 and -1.
			timeSinceLastLerp += Time.deltaTime * (player.input.GetHorizontalAxis() + player.input.GetVerticalAxis());

			// Norm Leg move
			if (!lerping)
			{
				if(Vector3.Distance(legTarget.transform.position, transform.position) > legLerpDistance || timeSinceLastLerp > maxLerpYieldTime)
				{
					if(otherLimb != null)
					{
						if (!otherLimb.lerping && myTurn)
						{
							myTurn = false;
							LerpLeg();
							timeSinceLastLerp = 0;
						}
					}
					else
					{
						LerpLeg();
						timeSinceLastLerp = 0;
					}
				}
			}
		}
	}

	public void ResetLeg()
    {
		StopAllCoroutines();
		StartCoroutine(LerpLegRoutine(0.05f));
		// A quick 0.05 second step that cancels any step in progress, whatever lerping says, and
		// skips the hand climb boost.
		lerping = true;
	}

	public void LerpLeg()
	{
		if (!lerping)
		{
			if (isHand)
            {
				player.ClimbBoost();
            }

			StopAllCoroutines();
			StartCoroutine(LerpLegRoutine(moveTime));
			lerping = true;
		}
	}

	IEnumerator LerpLegRoutine(float moveTime)
	{
		// do line cast and lerp to target
		Vector3 startPos = legTarget.transform.position;
		Vector3 randomOffset = Random.insideUnitCircle * this.randomOffset;
		Vector3 localPos = transform.position - player.transform.position;
		climbPrevUp = climbUp;
		climbUp = player.climbConstraint.transform.up;
		Vector3 forward = -player.climbConstraint.transform.forward;

		Debug.DrawLine(player.transform.position - forward * 5, player.transform.position);

		// Predicted foothold: the limb's position, plus the player's velocity flattened onto the
		// wall and scaled by overshoot, plus how much the climb up direction changed since the
		// last step.
		endPos = transform.position + Vector3.ProjectOnPlane(player.rb.velocity * overshoot, forward) + (climbUp - climbPrevUp);

		// Casts a 0.1 radius sphere from one unit off the wall toward it, up to 5 units. On a
		// miss, a second cast aims toward climbFallback; if that also misses, the predicted point
		// is kept and grounded is false.
		if (Physics.SphereCast(endPos - forward, 0.1f, forward, out hitInfo, 5, GlobalSettings.settings.environmentLayers))
		{
			endPos = hitInfo.point;
			grounded = true;
		}
		else
		{
			if (climbFallback)
			{
				if (Physics.SphereCast(endPos - forward, 0.1f, climbFallback.position - transform.position, out hitInfo, 5, GlobalSettings.settings.environmentLayers))
				{
					endPos = hitInfo.point;
					grounded = true;
				}
				else
				{
					grounded = false;
				}
			}
			else
            {
				grounded = false;
			}
		}

		legTargetEndPosTransform.position = endPos;

		float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime / moveTime;
			// The arc lifts the target off the wall by legHeight, shaped by legMoveCurve; t can
			// pass 1 on the last frame, so the target is snapped to the end afterwards.
			legTarget.transform.position = Vector3.Lerp(startPos, legTargetEndPosTransform.position, t) + (-forward * legHeight) * legMoveCurve.Evaluate(t);
			yield return null;
		}

		legTarget.transform.position = legTargetEndPosTransform.position;

		if (otherLimb != null)
		{
			otherLimb.myTurn = true;
		}

		// The partner already holds the turn, but it sees this limb still lerping for
		// afterLerpYield seconds, so it cannot start until then.
		yield return new WaitForSeconds(afterLerpYield);

		lerping = false;
		contactPoint = legTargetEndPosTransform.position;
	}

	void OnDrawGizmosSelected()
	{
		if (player && player.isActiveAndEnabled)
		{
			if (Application.isPlaying)
			{
				Gizmos.color = grounded ? Color.green : Color.red;
				Gizmos.DrawSphere(legTarget.transform.position, 0.4f);
			}
		}
	}
}
