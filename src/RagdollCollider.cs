/*
 * Makes a kinematic rigidbody follow a target transform every physics step. When it has no target,
 * it takes the player's view as one. It destroys itself once the player is dead.
 */
using NaughtyAttributes;
using UnityEngine;

public class RagdollCollider : MonoBehaviour
{
    [SerializeField, ReadOnly] Transform trackingTransform;
    Rigidbody rb;
    public bool initOnAwake;

    public void Init(Transform transformToTrack, Transform parent = null)
    {
        rb = GetComponent<Rigidbody>();
        if (rb)
        {
            rb.isKinematic = true;
            trackingTransform = transformToTrack;

            // The world pose is kept while reparenting, and a null parent moves it to the scene
            // root.
            transform.SetParent(parent, true);
        }
    }

    private void FixedUpdate()
    {
        if (Player.singlePlayer == null)
            return;

        // Destroy takes effect at the end of the frame, so the tracking below still runs this
        // step.
        if(Player.singlePlayer.dead)
            Destroy(gameObject);

        if (trackingTransform)
        {
            // Without a rigidbody, Init sets no target and nothing moves, even after the view has
            // been picked as the target.
            if(rb)
            {
                rb.MovePosition(trackingTransform.position);
                rb.MoveRotation(trackingTransform.rotation);
            }
        }
        else if(Player.singlePlayer.view != null)
        {
            trackingTransform = Player.singlePlayer.view.transform;
        }
    }
}
