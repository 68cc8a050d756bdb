/*
 * Unity asset, creatable from the editor's Create menu, storing scene names and scene paths as
 * separate lists.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewLevelList", menuName = "Game Data/Levels/Level List")]
public class LevelList : ScriptableObject {
	public List<string> sceneNames;
	public List<string> scenePaths;
}
