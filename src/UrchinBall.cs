/*
 * A big urchin that starts rolling the first time something enters its trigger zone. Roll plays a
 * sound, hands the rigidbody to physics and pushes it with a constant relative force and torque,
 * which stopRolling sets to zero after 14 seconds.
 */
using UnityEngine;

public class UrchinBall : TriggerZone
{
    public Rigidbody rb;
    public ConstantForce cf;
    private bool hasTriggered = false;
    private bool stopForce = false;

    public override void EnterZone()
    {
        // hasTriggered limits zone entries to one roll; calling Roll directly bypasses this guard.
        if (!hasTriggered) 
        {
            Roll();
            hasTriggered = true;
        }
    }

    public void Roll()
    {
        AudioManager.PlayOneShot("Environment/Slacktide_BigUrchinDrop", transform.position);
        rb.isKinematic = false;
        // The force of (7, 0, 5) and the torque of 20 around local z are in the ball's own frame,
        // so the push turns with the ball as it spins.
        cf.relativeForce = new Vector3(7, 0, 5);
        cf.relativeTorque = new Vector3(0, 0, 20);
        // The timer finds stopRolling by its string name; afterwards the rigidbody stays
        // non-kinematic and keeps moving under physics.
        Invoke("stopRolling", 14);
    }

    public void stopRolling()
    {
        cf.relativeForce = new Vector3(0, 0, 0);
        cf.relativeTorque = new Vector3(0, 0, 0);
    }
}
