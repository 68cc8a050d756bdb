/*
 * Counts collected items by name: each ItemTracking keeps a list of name and count pairs, and
 * CreateNewArray returns nine fresh trackers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class TrackedItem
{
    public string itemName;
    public int count;

    public TrackedItem(string n, int c)
    {
        itemName = n;
        count = c;
    }

    public void AddAmount(int add)
    {
        count += add;
    }
}

[Serializable]
public class ItemTracking 
{
    public List<TrackedItem> trackedItems = new List<TrackedItem>();

    public static ItemTracking[] CreateNewArray()
    {
        ItemTracking[] it = new ItemTracking[9];
        for (int i = 0; i < 9; i++)
        {
            it[i] = new ItemTracking();
        }
        return it;
    }

    public void TrackItem(CollectableItemData data)
    {
        if (data == null)
            return;
        // Recreates the list if it was left null, so counting never runs on a missing list.
        if (trackedItems == null) trackedItems = new List<TrackedItem>();

        var trackedItem = trackedItems.Find(item => item.itemName == data.name);
        if (trackedItem == null)
        {
            trackedItems.Add(new TrackedItem(data.name, 1));
        }

        else
        {
            // Find returned the stored object itself, so this increments its count in place; the
            // first sighting of an item starts at 1.
            trackedItems[trackedItems.IndexOf(trackedItem)].count++;
        }
    }
}
