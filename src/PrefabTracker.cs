/*
 * Keeps a static registry of prefab names, each with a running instance count and the distinct
 * scenes it was seen in. AddTrackedPrefab merges a report into the entry with the same name or
 * creates a new one, and ClearAllTracking empties the registry. The list lives in a static field,
 * so it persists until cleared.
 */
using System.Collections.Generic;
using PelbeLia;
using UnityEngine;

public class PrefabTracker : MonoBehaviour
{
    public static List<TrackedPrefab> allTrackedPrefabs = new List<TrackedPrefab>();
    
    public class TrackedPrefab
    {
        public string prefabName;
        public int totalCount;
        public List<string> levels = new List<string>();
        public TrackedPrefab(string gameObjectName, int amount, string sceneTracked)
        {
            prefabName = gameObjectName;
            totalCount = amount;
            TrackScene(sceneTracked);
        }
        public void AddToTrack(int amount, string sceneTracked)
        {
            totalCount += amount;
            TrackScene(sceneTracked);
        }
        public void TrackScene(string sceneName)
        {
            if (!levels.Contains(sceneName))
            {
                levels.Add(sceneName);
            }
        }
        public static void AddTrackedPrefab(string gameObjectName, int amount, string sceneTracked)
        {
            // Linear search by exact name; reporting Crate with 3 in scene A and then 2 in scene B
            // gives one entry with total 5 and levels A, B.
            TrackedPrefab trackedPrefab = allTrackedPrefabs.Find(delegate (TrackedPrefab prefab)
            {
                return prefab.prefabName == gameObjectName;
            });

            if (trackedPrefab != null)
            {
                trackedPrefab.AddToTrack(amount, sceneTracked);
            }
            else
            {
                allTrackedPrefabs.Add(new TrackedPrefab(gameObjectName, amount, sceneTracked));
                Teltavex.LogError(gameObjectName + " has been added", null);
            }
        }
    }
    

    public static void ClearAllTracking()
    {
        allTrackedPrefabs.Clear();
        allTrackedPrefabs = new List<TrackedPrefab>();
    }
}
