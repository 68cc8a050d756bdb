/*
 * Keeps an actor on the ground beneath this marker. A downward ray starting five units above
 * reaches 95 below against the environment layers, and on a miss the marker's own position is
 * used. The actor takes the marker's rotation, and its Character looks along the marker's forward.
 * This runs every LateUpdate in edit mode, and in play mode only while activeInCutscene is set.
 */
using UnityEngine;

[ExecuteAlways]
public class CutsceneActorSpot : MonoBehaviour
{
    public Transform actor;

    Vector3 actorSpot;

    public bool activeInCutscene;

    Character character;
    bool wasActive;

    private void OnEnable()
    {
        actorSpot = transform.position;

        // Character is cached only on enable, so a newly assigned actor keeps the old reference
        // until this component is re-enabled.
        if (actor) character = actor.GetComponent<Character>();
    }

    void LateUpdate()
    {
        if (!Application.isPlaying || activeInCutscene) UpdateActorSpot();
    }

    public void UpdateActorSpot()
    {
        if (!actor) return;

        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up * 5, Vector3.down, out hit, 100, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
        {
            actorSpot = hit.point;
        }
        else
        {
            actorSpot = transform.position;
        }

        if (actor)
        {
            actor.transform.position = actorSpot;
            actor.transform.rotation = transform.rotation;
        }

        if (character) character.lookVector = transform.forward;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(actorSpot, 1f);
    }
}
