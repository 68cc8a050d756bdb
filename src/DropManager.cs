/*
 * Spawns a copy of the given prefab and marks its Item component, if it has one, as instantiated.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class DropManager : MonoBehaviour
{
    
    
    
    public GameObject DropItem(GameObject choice)
    {
        var drop = Instantiate(choice);

        var item = drop.GetComponent<Item>();
        if (item)
        {
            item.isInstantiated = true;
        }
        return drop;
    }
}
