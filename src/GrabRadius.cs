/*
 * Keeps a list of interactable entities overlapping this trigger and picks one as
 * closestInteractable when UpdateClosestInteractable is called. Trigger enter and stay add,
 * without duplicates, each interactable entity found on a collider that passes the active and
 * interactable test, and exit removes them. Selection drops entries that no longer pass, ranks the
 * rest by a fixed per-kind priority, and breaks ties with a distance, view-angle and height score
 * where lower wins.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;

public class GrabRadius : MonoBehaviour
{
    [HideInInspector] public Player player;

    [SerializeField] private List<InteractableEntity> _interactablesInRadius = new List<InteractableEntity>();
    public List<InteractableEntity> interactablesInRadius
    {
        get
        {
            return _interactablesInRadius;
        }
    }

    private bool CanInteractWith(Entity e)
    {
        return e && e.isActiveAndEnabled && e.interactable;
    }

    private void FlushInteractables()
    {
        // Iterates backwards so RemoveAt does not shift entries not yet visited.
        for(int i = interactablesInRadius.Count - 1; i >= 0; i--)
        {
            if(!CanInteractWith(interactablesInRadius[i]))
            {
                interactablesInRadius.RemoveAt(i);
            }
        }
    }
    public void ClearAllInteractables()
    {
        interactablesInRadius.Clear();
    }
    public InteractableEntity closestInteractable {get; private set;}
    void OnEnable()
    {
        if(!player)
        {
            player = GetComponentInParent<Player>();
        }
    }
    void OnTriggerEnter(Collider coll)
    {
        if(Entity.TryGetTypedEntityFromCollider<InteractableEntity>(coll, out var ents))
        {
            foreach(var ent in ents)
            {
                if(CanInteractWith(ent) && !interactablesInRadius.Contains(ent))
                {
                    interactablesInRadius.Add(ent);
                }
            }
        }
    }

    void OnTriggerStay(Collider coll)
    {
        // Re-running the enter logic each physics step picks up entities that become interactable
        // while already inside the trigger.
        OnTriggerEnter(coll);
    }

    void OnTriggerExit(Collider coll)
    {
        if(Entity.TryGetTypedEntityFromCollider<InteractableEntity>(coll, out var ents))
        {
            foreach(var ent in ents)
            {
                // Removal skips the interactable test, so an entity that turned non-interactable
                // inside still leaves the list.
                interactablesInRadius.Remove(ent);
            }
        }
    }

    public void RemoveFromInteractables(InteractableEntity ent)
    {
        if(_interactablesInRadius.Contains(ent))
        {
            _interactablesInRadius.Remove(ent);
        }
    }

    bool ObjectBlocking(InteractableEntity ent)
    {
        return Physics.Linecast(ent.transform.position, Player.singlePlayer.GetCenter(), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore);
    }

    InteractableEntity GetClosestInteractable()
    {
        if(interactablesInRadius.Count == 0) return null;
        try
        {
            FlushInteractables();

            InteractableEntity closestEntity = null;
            // Seeded so the first interactable entry always wins on priority, since
            // FirstPassPriority never returns int.MinValue; currentPointPriority only matters
            // among equal priorities.
            int currentPriority = int.MinValue;
            float currentPointPriority = int.MaxValue;
            foreach(var i in interactablesInRadius)
            {
                if(i.interactable == false) continue;
                int ip = FirstPassPriority(i);
                if(ip < currentPriority) continue;
                float pp = SecondPassPriority(i);

                if(ip > currentPriority)
                {
                    closestEntity = i;
                    currentPriority = ip;
                    currentPointPriority = pp;
                }
                else if(pp <= currentPointPriority)
                {
                    // Ties go to the lower score, and on equal scores the later entry in the list
                    // wins because of the <= test.
                    closestEntity = i;
                    currentPointPriority = pp;
                }
            }
            return closestEntity;
        }
        catch(System.Exception e)
        {
            // Any exception during selection is passed to Teltavex.LogError and leaves no closest
            // entity for this update.
            Teltavex.LogError(e);
            //the exceptions here don't really matter, but we wrap in a try catch because we do modify a list maybe every frame and sometimes it gets wonky.
            return null;
        }
    }

    /// <summary>
    /// Priority is how it sorts entities even if they are physically closer.
    /// </summary>
    public int FirstPassPriority(InteractableEntity e)
    {
        // Checks run in order, so an entity flagged as both shell and NPC gets 100; higher wins,
        // so shells beat plain interactables (50), NPCs (20) and emote interactables (1).
        if(e.isShell)
        {
            return 100;
        }
        else if(e.isNPC)
        {
            return 20;
        }
        else if(e.isEmoteInteractable)
        {
            return 1;
        }
        else
        {
            return 50;
        }
    }

    [Button("Debug items in radius")]
    private void DebugPrint()
    {
        foreach(var entity in interactablesInRadius)
        {
            SecondPassPriority(entity, true);
        }
    }

    public float SecondPassPriority(InteractableEntity e, bool debug = false)
    {
        // Scores from a point 3 units above the player's root plus one unit along the view's
        // forward.
        Vector3 middle = player.transform.position + Vector3.up * 3;
        Vector3 lookPoint = middle + player.view.transform.forward.normalized;

        Vector3 closestPoint;
        if(e.physicalColliders.Length > 0)
        {
            // Only the first physical collider is sampled; entities without any use their
            // transform position.
            closestPoint = e.physicalColliders[0].ClosestPoint(lookPoint);
        }
        else
        {
            closestPoint = e.transform.position;
        }

        float pointDist = Vector3.Distance(lookPoint, closestPoint);
        // Example: a closest point 2 units from lookPoint, 40 degrees off the view forward in the
        // horizontal plane, on an entity at height 1, scores 2 + 2 - 1 = 3; higher entities score
        // lower and so win ties.
        float angle = Vector3.Angle(player.view.transform.forward ,  Util.ZeroY(closestPoint - player.transform.position)) * 0.05f;
        float heightCost = -e.transform.position.y;

        return pointDist + angle + heightCost;
    }


    public void UpdateClosestInteractable()
    {
        closestInteractable = GetClosestInteractable();
    }
}
