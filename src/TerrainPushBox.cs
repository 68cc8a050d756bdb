/*
 * While the GroundDetector reports ground, each physics step adds pushForce × fixedDeltaTime as a
 * velocity change to the parent Character's rigidbody, so pushForce acts as an acceleration;
 * (0,0,5) at a 0.02 s step adds 0.1 per step.
 */
using UnityEngine;

[RequireComponent(typeof(GroundDetector))]
public class TerrainPushBox : MonoBehaviour
{
    GroundDetector groundDetector;
    Character character;

    public Vector3 pushForce;

    private void Awake()
    {
        groundDetector = GetComponent<GroundDetector>();
        character = GetComponentInParent<Character>();
    }

    private void FixedUpdate()
    {
        if (character && character.rb && groundDetector.touchingGround)
        {
            character.rb.AddForce(pushForce * Time.fixedDeltaTime, ForceMode.VelocityChange);
        }
    }
}
