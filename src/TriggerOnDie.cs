/*
 * Base for reactions to the owner Entity's death. While enabled it listens to OnEntityKilled, and
 * when the killed target is this entity it runs the Trigger hook, then eventOnDie.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Entity))]
public class TriggerOnDie : MonoBehaviour
{
    protected Entity entity;

    public UnityEvent eventOnDie;

    private void OnEnable()
    {
        entity = GetComponent<Entity>();
        GameManager.events.OnEntityKilled += TestEntityKilled;
    }

    private void OnDisable()
    {
        // Unsubscribing on disable stops callbacks reaching disabled or destroyed components.
        GameManager.events.OnEntityKilled -= TestEntityKilled;
    }

    private void TestEntityKilled(HitEvent killEvent)
    {
        if (!entity) return;

        if (killEvent.target == entity)
        {
            Trigger();
            eventOnDie.Invoke();
        }
    }

    protected virtual void Trigger() { }
}
