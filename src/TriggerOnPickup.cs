/*
 * Base for reactions to picking up the owner Item. While enabled it listens to OnItemPickedUp and
 * calls the overridable Trigger when the picked item is this one; unlike TriggerOnDie it has no
 * UnityEvent.
 */
using UnityEngine;

[RequireComponent(typeof(Item))]
public class TriggerOnPickup : MonoBehaviour
{
    protected Item item;

    private void OnEnable()
    {
        item = GetComponent<Item>();
        GameManager.events.OnItemPickedUp += TestPickedUp;
    }

    private void OnDisable()
    {
        GameManager.events.OnItemPickedUp -= TestPickedUp;
    }

    private void TestPickedUp(Item i)
    {
        if (!item) return;

        if (i == item)
        {
            Trigger();
        }
    }

    protected virtual void Trigger() { }
}
