/*
 * Eases this transform toward the player's center each physics step.
 */
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class LerpTransformToPlayer : MonoBehaviour
{
    public float lerpSpeed = 10;
    public TwoBoneIKConstraint ikConstraint;
    public Vector3 ikTargetOffset;
    [Range(0f, 1f)]
    public float ikFollowWeight;
    void FixedUpdate()
    {
        if (ikConstraint)
        {
            // With a constraint set, the target is one unit higher plus the offset converted into
            // local space, and weight 0 freezes movement.
            transform.position = Vector3.Lerp(transform.position, Player.singlePlayer.GetCenter() + Vector3.up + transform.InverseTransformVector(ikTargetOffset), lerpSpeed * Time.fixedDeltaTime * ikFollowWeight);
        }
        else
            transform.position = Vector3.Lerp(transform.position, Player.singlePlayer.GetCenter(), lerpSpeed * Time.fixedDeltaTime);
    }
}
