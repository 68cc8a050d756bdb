/*
 * Fires the named Animator trigger when a collider with a Player on it or a parent enters this
 * trigger volume.
 */
using UnityEngine;

public class WorldAnimationTrigger : MonoBehaviour
{
    public string triggerString;
    public Animator animationController;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<Player>())
        {
            animationController.SetTrigger(triggerString);
        }
    }
}
