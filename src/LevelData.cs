using System.Collections.Generic;
using UnityEngine;
using static SceneStructure;

[CreateAssetMenu(fileName = "NewLevelData", menuName = "Game Data/Levels/Level Data")]
public class LevelData : ScriptableObject
{
    /// <summary>
    /// Serializable so sections can be edited inside the LevelData asset.
    /// </summary>
    [System.Serializable]
    public class SectionData
    {
        public string name;
        public string artScene; // all alt scenes reference the artscene, since they don't have art scenes
        
        public string gameScene;
        public string altArtScene;
        public string altGameScene;
        public bool isAlt;

        public int levelIndex; // where in the level list does this scene appear

        public string artPath; 
        public string gamePath;
    }
    /// <summary>
    /// Not copied by TakeValues.
    /// </summary>
    public Vector3[] worldPos;
    public Vector3[] mssPos;
    public string levelManagerSceneName;
    public List<SectionData> sections;

    public List<string> scenePaths;

    // top right bottom left of the wrld map
    public Vector2 treasureMapTopRight;
    /// <summary>
    /// Together with treasureMapTopRight, this defines the rectangle of the treasure map.
    /// </summary>
    public Vector2 treasureMapBottomLeft;

    /// <summary>
    /// The lists are assigned by reference, so both assets share the same lists and later edits
    /// show in both. worldPos, mssPos and the treasure map corners are left unchanged. A null inc
    /// throws.
    /// </summary>
    public void TakeValues(LevelData inc)
    {
        levelManagerSceneName = inc.levelManagerSceneName;
        sections = inc.sections;
        scenePaths = inc.scenePaths;
        
    }



}
