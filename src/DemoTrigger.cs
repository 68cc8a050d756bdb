/*
 * One-shot trigger: the first player collider to enter queues each listed dialogue index with
 * DemoManager, unforced, then destroys this whole object.
 */
using UnityEngine;

public class DemoTrigger : MonoBehaviour
{
    public int[] indices;
    bool played;

    void OnTriggerEnter(Collider coll)
    {
        if (!played && coll.GetComponentInParent<Player>())
        {
            // Setting this stops a second entry from queueing again before Destroy takes effect.
            played = true;
            foreach (int i in indices)
            {
                DemoManager.instance.QueueDialogueSnippet(i, false);
            }
            Destroy(this.gameObject);
        }
    }
}
public class DemoTriggerShell : MonoBehaviour
{
}
