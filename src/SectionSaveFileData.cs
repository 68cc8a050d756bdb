/*
 * Inspector-authored asset holding a localized display name, a thumbnail sprite and free-form
 * notes for a level section.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(fileName = "newSectionSaveFileData", menuName = "Game Data/Levels/SectionSaveFile Data", order = 0)]
public class SectionSaveFileData : ScriptableObject
{
    [Localized]
    public string displayName;

    [ShowAssetPreview(64, 64)]
    public Sprite thumbnail;

    [InfoBox("Just To Keep Notes")]
    [TextArea(0, 5)]
    public string notes;
}
