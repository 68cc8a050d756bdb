/*
 * When any collider enters, plays two impact sounds, hides walls, enables the lobster Enemy
 * component and disables this object's colliders so the sequence runs once.
 */
using UnityEngine;

public class KoolAidTrigger : MonoBehaviour
{
    public Enemy lobster;
    public Transform walls;

    private void OnTriggerEnter(Collider coll)
    {
        BreakWall();
        lobster.enabled = true;

        SetTriggersEnabled(false);
    }

    private void SetTriggersEnabled(bool enabled)
    {
        foreach (Collider c in GetComponents<Collider>())
        {
            c.enabled = enabled;
        }
    }

    private void BreakWall()
    {
        AudioManager.PlayOneShot("Lobster_Impact", this.transform.position, false);
        AudioManager.PlayOneShot("BreakStone", this.transform.position, false);
        walls.gameObject.SetActive(false);
    }
}
