/*
 * Inspector tool that isolates one cutscene: PrepareCutscene hides scene objects that would
 * clutter it, and Restore brings them back. Preparation finds the CutsceneContent on this object
 * and restores anything hidden earlier. It then deactivates NPC progress activators, cutscene
 * spots and, if hideAllNpcs is set, active NPCs that share the cutscene's scene but are not inside
 * its hierarchy, plus every other active cutscene. Each hidden object is recorded in
 * hiddenObjects, which Reset walks to reactivate them.
 */
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;

public class CutsceneVisibilityHelper : MonoBehaviour
{
    CutsceneContent cutscene;
    [ReadOnly] public List<GameObject> hiddenObjects = new List<GameObject>();
    public bool hideAllNpcs = false;

    [Button("Prepare Cutscene")]
    public void PrepareCutscene()
    {
        if (!cutscene)
        {
            cutscene = GetComponent<CutsceneContent>();
        }

        if (!cutscene)
            return;
        
        // Restoring first brings back objects hidden by an earlier preparation and empties the
        // list before it is refilled.
        Reset();

        // Every object under the cutscene, inactive ones included; NPCs, activators and spots
        // found in this set are kept visible.
        List<Transform> cutsceneTransforms = cutscene.GetComponentsInChildren<Transform>(true).ToList();
        List<NPC> allNpcsInScene = new();
        
        if (hideAllNpcs)
        {
            // Includes inactive NPCs, but the loop below skips those not active in the hierarchy,
            // so only visible ones are hidden and later restored.
            allNpcsInScene = FindObjectsOfType<NPC>(true).Where(n => n.gameObject.scene == cutscene.gameObject.scene).ToList();
        }
        
        // These searches return only active objects; other cutscenes are taken from every loaded
        // scene, while activators and spots are limited to the cutscene's scene.
        IEnumerable<CutsceneContent> allCutscenes = FindObjectsOfType<CutsceneContent>().Where(c => c != cutscene);
        IEnumerable<NPCProgressActivator> allNpcActivators = FindObjectsOfType<NPCProgressActivator>().Where(n => n.gameObject.scene == cutscene.gameObject.scene);
        IEnumerable<CutsceneSpot> allSpots = FindObjectsOfType<CutsceneSpot>().Where(n => n.gameObject.scene == cutscene.gameObject.scene);
        
        if (hideAllNpcs)
        {
            foreach (var npc in allNpcsInScene)
            {
                if (npc.gameObject.activeInHierarchy && !cutsceneTransforms.Any(t => t.gameObject == npc.gameObject))
                {
                    npc.gameObject.SetActive(false);
                    hiddenObjects.Add(npc.gameObject);
                }
            }
        }
        
        foreach (var activator in allNpcActivators)
        {
            if (!cutsceneTransforms.Any(t => t.gameObject == activator.gameObject))
            {
                activator.gameObject.SetActive(false);
                hiddenObjects.Add(activator.gameObject);
            }
        }
        
        foreach (var spot in allSpots)
        {
            if (!cutsceneTransforms.Any(t => t.gameObject == spot.gameObject))
            {
                spot.gameObject.SetActive(false);
                hiddenObjects.Add(spot.gameObject);
            }
        }

        foreach (var c in allCutscenes)
        {
            c.gameObject.SetActive(false);
            hiddenObjects.Add(c.gameObject);
        }
    }
    
    [Button("Restore")]
    public void Reset()
    {
        // Entries destroyed since they were hidden compare equal to null and are skipped.
        foreach (var go in hiddenObjects)
        {
            if (go != null)
            {
                go.SetActive(true);
            }
        }
        hiddenObjects.Clear();
    }
}
