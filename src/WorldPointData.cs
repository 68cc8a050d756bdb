/*
 * Asset holding a world point's localized display name, a thumbnail sprite or resource path, and
 * free-text notes shown only in the inspector.
 */
using System;using UnityEngine;
using NaughtyAttributes;
using Rewired;
using Debug = UnityEngine.Debug;

[CreateAssetMenu(fileName = "NewWorldPointData", menuName = "Game Data/Levels/WorldPoint Data", order = 0)]
public class WorldPointData : ScriptableObject {

    [Localized]
    public string displayName;

    [ShowAssetPreview(64, 64)]
    public Sprite thumbnail;
    
    [TextArea(0, 5)]
    [InfoBox("Just To Keep Notes", EInfoBoxType.Normal)]
    public string body;

    public string thumbnailResourceLocation;
    
    public Sprite GetThumbnail() {
        // A non-empty resource path wins over the assigned sprite; Resources.Load returns null if
        // no sprite exists at that path.
        if (!string.IsNullOrEmpty(thumbnailResourceLocation)) {
            return Resources.Load<Sprite>(thumbnailResourceLocation);
        }
        else {
            return thumbnail;
        }
    }

}
