/*
 * Stores debug build setting presets in an asset, with the array sized to seven entries by
 * default.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "DEBUGPreset", menuName = "Game Data/Settings Files/DEBUGPreset")]
public class DebugBuildPresetCollection : ScriptableObject
{
    public DebugSettings.DebugBuildSettings[] presets = new DebugSettings.DebugBuildSettings[7];
}
