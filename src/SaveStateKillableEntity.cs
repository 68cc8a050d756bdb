/*
 * Treats any saved state above zero as killed. When killPermanently is set, loading that state
 * raises the entity-destroyed event for an attached Entity and destroys the GameObject.
 */
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

public class SaveStateKillableEntity : SaveStateObject
{
    public enum KILLABLESTATE { Alive = 0, Killed = 1 }

    [SerializeField] protected bool killPermanently = false;

    public bool killedPreviously => state > 0;

    [Button("Force Load")]
    public override void LoadFromFile()
    {
        base.LoadFromFile();

        if(killedPreviously && killPermanently)
        {
            Teltavex.LogError(gameObject.name + " Already killed: deleting.");
            var entity = GetComponent<Entity>();
            if (entity)
                GameManager.events.TriggerEntityDestroyedFromSave(entity);

            Destroy(gameObject);
        }
    }
}
