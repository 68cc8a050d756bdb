/*
 * When an object tagged Player enters the trigger, it interacts and then asks the game events to
 * check progress.
 */
using UnityEngine;

public class TriggerInteractable : SaveStateInteractableEntity
{
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            Interact();
            GameManager.events.CheckProgress();
        }
    }
}
