using UnityEngine;

public class CollisionEnterOneShot : MonoBehaviour {
    public FMODUnity.StudioEventEmitter collisionEmitter;
    public float minimumCollisionVelocity = 20;
    public float minimumRepeatTime = 0.5f;
    private float repeatTime;
    protected void OnCollisionEnter(Collision coll) {
        // Plays only on impacts faster than minimumCollisionVelocity, and at most once per
        // minimumRepeatTime seconds.
        if(coll.relativeVelocity.magnitude > minimumCollisionVelocity && collisionEmitter && Time.time > repeatTime)
        {
            collisionEmitter.Play();
            repeatTime = Time.time + minimumRepeatTime;
        }
    }
}
