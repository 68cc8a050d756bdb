/*
 * Tracks climbable colliders inside this trigger: each physics step the stay event lists any
 * climbable collider not yet listed and sets inClimbableTrigger, and exit removes it, clearing the
 * flag only once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ClimbDetector : MonoBehaviour
{
    //this component expects to be on a trigger collider that has a rigidbody somewhere that it can connect to

    public bool inClimbableTrigger {get; private set;}
    [SerializeField] private List<Collider> climbColliders = new List<Collider>();
    public Rigidbody climbRigidbody = null;

    void OnTriggerStay(Collider other)
    {
        if(Player.CanClimbOn(other.gameObject) && !climbColliders.Contains(other))
        {

            climbColliders.Add(other);

            if(other.attachedRigidbody)
            {
                climbRigidbody = other.attachedRigidbody;
            }

            inClimbableTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if(Player.CanClimbOn(other.gameObject) && climbColliders.Contains(other))
        {
            climbColliders.Remove(other);

            // Only the stored rigidbody is cleared, so leaving a collider whose rigidbody was
            // replaced by a later one keeps the newer reference.
            if(other.attachedRigidbody && other.attachedRigidbody == climbRigidbody)
            {
                climbRigidbody = null;
            }

            if(climbColliders.Count == 0)
            {
                inClimbableTrigger = false;
            }
        }
    }

}
