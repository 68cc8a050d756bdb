/*
 * Keeps a static registry of managers, in edit mode as well as play mode, and finds or creates the
 * manager for a given scene. A lookup first scans the registry and prunes destroyed entries. It
 * then registers any manager found among the loaded objects and scans again. As a last step it
 * creates a new manager and moves it into the scene.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteAlways]
public class SaveStateObjectManager : MonoBehaviour
{
    /// <summary>
    /// Enable adds and disable removes; entries for destroyed objects are dropped during lookups.
    /// </summary>
    public static List<SaveStateObjectManager> ALL_MANAGERS = new();

    [ReadOnly]
    public List<SaveStateID> registeredIDs = new List<SaveStateID>();

    public void TryAddToList()
    {
        if (!ALL_MANAGERS.Contains(this))
            ALL_MANAGERS.Add(this);
    }

    private void OnEnable()
    {
        TryAddToList();
    }

    private void OnDisable()
    {
        if (ALL_MANAGERS.Contains(this))
            ALL_MANAGERS.Remove(this);
    }

    private static SaveStateObjectManager TryGetManagerFromList(Scene scene)
    {
        for (int i = 0; i < ALL_MANAGERS.Count; i++)
        {
            var manager = ALL_MANAGERS[i];
            if (manager == null)
            {
                // Destroyed managers compare equal to null in Unity; stepping i back keeps the
                // next element from being skipped.
                ALL_MANAGERS.RemoveAt(i);
                i--;
            }
            else if (manager.gameObject.scene == scene)
            {
                return manager;
            }
        }

        return null;
    }

    public static SaveStateObjectManager GetManagerForScene(Scene scene)
    {
        SaveStateObjectManager manager = TryGetManagerFromList(scene);
        
        if (manager)
            return manager;
        
        // Registers any loaded manager that is missing from the registry before scanning again.
        var anyManagers = FindObjectsByType<SaveStateObjectManager>(FindObjectsSortMode.None);
        foreach (var item in anyManagers)
        {
            item.TryAddToList();
        }
        
        manager = TryGetManagerFromList(scene);

        if (manager)
            return manager;

        // Named after the scene. AddComponent on this active object runs OnEnable, which registers
        // the new manager before it is moved.
        var obj = new GameObject("SaveStateObjectManager_" + scene.name);
        manager = obj.AddComponent<SaveStateObjectManager>();
        SceneManager.MoveGameObjectToScene(obj, scene);
        return manager;
    }
    
    public void TryRegisterID(SaveStateID id)
    {
    }

    public void TryUnRegisterID(SaveStateID id)
    {
        // The id is unregistered from UUIDList's main list only if this manager held it.
        if (registeredIDs.Contains(id))
        {
            registeredIDs.Remove(id);
            UUIDList.MainList.TryUnregister(id);
        }
    }
}
