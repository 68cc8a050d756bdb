/*
 * Holds in-memory save state as a string-keyed table of boxed values, and moves whole game files
 * to and from disk. SaveData.instance is created lazily and stamped with the version text read
 * from Resources. The typed Get and Set helpers box values into valueTable and mostly turn lookup
 * or cast errors into default values. Saving turns a CrabFile into a CRABJson whose fields are
 * each a nested JSON string, then writes it as one .CRAB file under
 * GameManager.persistentDataPath. Loading reads that file, CreateFromJSON normalises the two
 * dictionary fields, and ParseCrabJson rebuilds each section as a fresh ScriptableObject.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using PelbeLia;

/// <summary>
/// Each section is held as its own JSON text, so the outer JsonUtility pass writes them as escaped
/// strings. valueTable and assistTable go through Newtonsoft instead because JsonUtility cannot
/// serialise dictionaries.
/// </summary>
[Serializable]
public  class CRABJson
{   //This Is the JSON Formatted object that translates data such as a dict to be saved to file
    public String valueTable;
    public String assistTable;
    public String unlocks;
    /// <summary>
    /// Copied from CrabFile.VERSION on save. When it is empty, ParseCrabJson keeps the new
    /// CrabFile's own VERSION.
    /// </summary>
    public String VERSION = "";


    //v1.1
    public String progressData;
    public String inventoryData;
    public String locationData;
    public String storeData;
}


public class SaveData
{
    private static SaveData _i;
    public string filePathofChoice;

    /// <summary>
    /// The first access builds a SaveData and runs Init, so the "version" entry is in the table
    /// before any caller reads it.
    /// </summary>
    public static SaveData instance
    {
        get
        {
            if (_i == null)
            {
                _i = new SaveData();
                _i.Init();
            }
            return _i;
        }
        private set { _i = value; }
    }

    /// <summary>
    /// Init runs again on s, so the "version" entry stored in s is overwritten with this build's
    /// version text.
    /// </summary>
    public static void MountSave(SaveData s)
    {
        instance = s;
        s.Init();
    }

    private bool broken = false;

    public bool isBroken
    {
        get { return broken; }
        set { broken = value; }
    }

    /// <summary>
    /// True when the stored "version" entry is missing, empty or different from VERSION. Init
    /// writes VERSION into the table, so right after Init this is false unless VERSION itself is
    /// empty.
    /// </summary>
    private bool versionMismatch
    {
        get 
        {
            string version = GetString("version");

            if (string.IsNullOrEmpty(version) || version != VERSION)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Stays "" when Resources holds no Version TextAsset.
    /// </summary>
    private string VERSION = "";
    /// <summary>
    /// Values are boxed, and the typed getters unbox directly, so each key must hold the exact type
    /// its getter expects; for example, an int read through GetFloat fails the unbox and yields 0.
    /// </summary>
    public Dictionary<string, System.Object> valueTable;

    /// <summary>
    /// Seeds the two moon-shell keys with empty strings, so GetString on them returns "" straight
    /// from the table.
    /// </summary>
    public SaveData()
    {
        valueTable = new Dictionary<string, object>();
        valueTable.Add("currentMoonShellID", "");
        valueTable.Add("currentMoonShellScene", "");
    }

    public void Init()
    {
        ReadVersion();
        WriteVersion();
    }

    private void ReadVersion()
    {
        // The whole text of the Resources "Version" asset becomes VERSION, including any trailing
        // newline.
        TextAsset versionText = Resources.Load("Version") as TextAsset;
        if (versionText != null)
        {
            VERSION = versionText.text;
        }
    }

    private void WriteVersion()
    {
        SetString("version", VERSION);
    }

    //--- Base Handler Methods
    public string GetString(string index)
    {
        try
        {
            // A missing key throws KeyNotFoundException and a non-string value throws
            // InvalidCastException; both return "". A stored null comes back as null.
            return (string)valueTable[index];
        }
        catch (Exception e)
        {
            return "";
        }
    }
    public void SetString(string index, string value)
    {
        try
        {
            if (valueTable.ContainsKey(index))
            {
                valueTable[index] = value;
            }
            else
            {
                valueTable.Add(index, value);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Unlike GetString, a missing key is inserted with 0, so reading adds the key. A stored value
    /// that is not a boxed int fails the unbox and returns 0 without changing the entry.
    /// </summary>
    public int GetInt(string index)
    {
        try
        {
            // If Key Not Found, Returns 0;
            if (valueTable.TryGetValue(index, out object value))
            {
                return (int)value;
            }
            valueTable.Add(index, 0);
            return 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Example: with 3 stored and amt 4, GetInt returns 3, SetInt stores 7, and 7 is returned. A
    /// non-int entry reads as 0 and is replaced by amt.
    /// </summary>
    public int AddToInt(string index, int amt)
    {
        int oldVal = GetInt(index);
        SetInt(index, oldVal + amt);
        return oldVal + amt;
    }

    /// <summary>
    /// Expects the entry to hold an int[]. A missing key, an out-of-range arrIndex or a wrong type
    /// all return 0, and unlike GetInt nothing is inserted.
    /// </summary>
    public int GetIntFromArray(string index, int arrIndex)
    {
        try
        {
            if (valueTable.TryGetValue(index, out object value))
            {
                return ((int[])value)[arrIndex];
            }
            else
            {
                return 0;
            }
        }
        catch (IndexOutOfRangeException)
        {
            return 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    protected bool ContainsIndex(string index)
    {
        return valueTable.ContainsKey(index);
    }

    /// <summary>
    /// Gives the same result as AddToInt. GetInt has already inserted a missing key as 0, so the
    /// indexer write overwrites that entry.
    /// </summary>
    public int AdjustInt(string index, int value)
    {
        try
        {
            int oldValue = GetInt(index);
            valueTable[index] = (oldValue + value);
            return oldValue + value;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public void SetInt(string index, int value)
    {
        try
        {
            if (valueTable.ContainsKey(index))
            {
                valueTable[index] = value;
            }
            else
            {
                valueTable.Add(index, value);
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Only a boxed float unboxes here. A missing key or any other type returns 0 and inserts
    /// nothing.
    /// </summary>
    public float GetFloat(string index)
    {
        try
        {
            return (float)valueTable[index];	//Boxed to Float
        }
        catch (System.Exception)
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// A missing key lands in the catch, which stores it as false, so the next read finds the key.
    /// </summary>
    public bool GetBool(string index)
    {
        try
        {
            return (bool)valueTable[index];
        }
        catch (System.Exception)
        {
            valueTable.Add(index, false);
            return false;
        }
    }
    public void SetBool(string index, bool value)
    {
        try
        {
            if (valueTable.ContainsKey(index))
            {
                valueTable[index] = value;
            }
            else
            {
                valueTable.Add(index, value);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Example: ID "A3" gives the key "moonShellStatus_A3". GetMoonShellStatus reads it through
    /// GetInt, so an unknown shell reads 0 and gets that key added.
    /// </summary>
    public static string MoonShellStatusString(string moonShellID)
    {
        return ("moonShellStatus_" + moonShellID);
    }

    public int GetMoonShellStatus(string moonShellID)
    {
        return (GetInt(MoonShellStatusString(moonShellID)));
    }

    /// <summary>
    /// Unlike the typed setters there is no try/catch, so a null index throws to the caller.
    /// </summary>
    public void SetValue(string index, System.Object value)
    {
        if (valueTable.ContainsKey(index))
        {
            valueTable[index] = value;
        }
        else
        {
            valueTable.Add(index, value);
        }
    }

    /// <summary>
    /// An existing value is left as it is; only the first call for a key stores anything.
    /// </summary>
    public void InitValue(string index, System.Object value)
    {
        if (!valueTable.ContainsKey(index))
        {
            valueTable.Add(index, value);
        }
    }

    /// <summary>
    /// Returns oldData when it is a live Unity object; otherwise it returns a new, empty WorldData.
    /// </summary>
    public WorldData CollectWorldData(WorldData oldData)
    {
        WorldData worldData = ScriptableObject.CreateInstance<WorldData>();

        if (oldData)
        {
            worldData = oldData;
        }

        return worldData;
    }

    #region DataFile Writing
    /// <summary>
    /// Each section is serialised separately by JsonUtility, with storeData pretty-printed, and the
    /// two dictionaries by Newtonsoft. The result is a flat CRABJson whose fields are JSON text.
    /// </summary>
    public static CRABJson CreateJsonFile(CrabFile fileToSave)
    {
        CRABJson saveJson = new CRABJson();

        saveJson.VERSION = fileToSave.VERSION;
        saveJson.unlocks = JsonUtility.ToJson(fileToSave.unlocks);
        saveJson.progressData = JsonUtility.ToJson(fileToSave.progressData);
        saveJson.inventoryData = JsonUtility.ToJson(fileToSave.inventoryData);
        saveJson.locationData = JsonUtility.ToJson(fileToSave.locationData);
        saveJson.storeData = JsonUtility.ToJson(fileToSave.storeData, true);

        saveJson.valueTable = JsonConvert.SerializeObject(fileToSave.valueTable);
        saveJson.assistTable = JsonConvert.SerializeObject(fileToSave.assistTable);

        return saveJson;
    }

    /// <summary>
    /// Creates or truncates Save1/SaveFile_0.CRAB with one empty line and records the path. The
    /// Save1 folder must already exist, because StreamWriter does not create directories.
    /// </summary>
    public void DebugSaveToFile()
    {
        string path = GameManager.persistentDataPath + "/Save1/SaveFile_0.CRAB";
        StreamWriter sr = new StreamWriter(path, false);
        sr.WriteLine("");
        sr.Close();
        sr.Dispose();
        filePathofChoice = path;
    }

    /// <summary>
    /// Dialogue state is written and save slots are initialised before serialising, and timesSaved
    /// is bumped first so the written file counts this save. file is joined without separators; for
    /// example, "/Save1/" with slot 2 gives persistentDataPath + "/Save1/SaveFile_2.CRAB".
    /// </summary>
    public string SaveActiveToFile(string file, string name = "")
    {
        DialogueManager.instance.WriteStoryState();
        GameManager.instance.InitSaveSlots();
        GameManager.instance.activeCrabfile.locationData.analytics.timesSaved++;

        //Write Our save data to a json CRABJson object
        if (name == "")
        {
            name = "SaveFile_" + GameManager.instance.saveSlot;
        }
        string jsonString = JsonUtility.ToJson(CreateJsonFile(GameManager.instance.activeCrabfile), false);
        string path = GameManager.persistentDataPath + file + name + ".CRAB";
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(jsonString);
        writer.Close();
        writer.Dispose();
        filePathofChoice = path;
        return path;
    }

    /// <summary>
    /// Works like SaveActiveToFile but on the given CrabFile and slot, and leaves the timesSaved
    /// counter alone.
    /// </summary>
    public string SaveScrobToFile(string file, CrabFile scrob, int slot, string name = "")
    {
        DialogueManager.instance.WriteStoryState();
        GameManager.instance.InitSaveSlots();

        //Write Our save data to a json CRABJson object
        if (name == "")
        {
            name = "SaveFile_" + slot;
        }
        string jsonString = JsonUtility.ToJson(CreateJsonFile(scrob), false);
        string path = GameManager.persistentDataPath + file + name + ".CRAB";
        StreamWriter writer = new StreamWriter(path, false);
        writer.WriteLine(jsonString);
        writer.Close();
        writer.Dispose();
        filePathofChoice = path;
        return path;
    }

    /// <summary>
    /// Example: saveSlot 1 gives "/BossCheckpoints/File1/".
    /// </summary>
    private static string cacheBossFile
    {
        get
        {
            return "/BossCheckpoints/File" + GameManager.instance.saveSlot + "/";
        }
    }

    /// <summary>
    /// Runs only when the debug setting cacheSaveOnboss is on. It creates the folder first, then
    /// saves the active file under the boss name.
    /// </summary>
    public static void CacheBossSave(string bossName)
    {
        if (DebugSettings.settings.debugBuildSettings.cacheSaveOnboss)
        {
            if (!Directory.Exists(GameManager.persistentDataPath + cacheBossFile))
            {
                Directory.CreateDirectory(GameManager.persistentDataPath + cacheBossFile);
            }
            instance.SaveActiveToFile(SaveData.cacheBossFile, bossName);
        }
    }
    /// <summary>
    /// Starts from an empty CrabFile, so a null CRABJson still yields an object. Read or parse
    /// errors are reported and then rethrown to the caller.
    /// </summary>
    public CrabFile LoadFromFile(string path)
    {
        CrabFile encodedCRAB = ScriptableObject.CreateInstance<CrabFile>();
        try
        {
            StreamReader reader = new StreamReader(path);
            string jsonString = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            CRABJson crab = CreateFromJSON(jsonString);
            if (crab == null)
            {
                Teltavex.LogError("NO SAVE DATA FOUND");
            }
            else
            {
                encodedCRAB = ParseCrabJson(crab);
            }

            return encodedCRAB;
        }
        catch (Exception e)
        {
            Teltavex.LogError("Load From File Error: " + e);
            throw;
        }

    }

    /// <summary>
    /// A section is replaced only when its string is non-empty, so absent sections keep the new
    /// CrabFile's defaults. FromJsonOverwrite fills freshly created ScriptableObjects because
    /// JsonUtility.FromJson cannot construct ScriptableObject types.
    /// </summary>
    public static CrabFile ParseCrabJson(CRABJson cJson)
    {
        CrabFile newCrabFile = ScriptableObject.CreateInstance<CrabFile>();

        if (!string.IsNullOrEmpty(cJson.VERSION))
        {
            newCrabFile.VERSION = cJson.VERSION;
        }
        if (!string.IsNullOrEmpty(cJson.unlocks))
        {
            UnlockableData unlockData = ScriptableObject.CreateInstance<UnlockableData>();
            JsonUtility.FromJsonOverwrite(cJson.unlocks, unlockData);
            newCrabFile.unlocks = unlockData;
        }

        if (!string.IsNullOrEmpty(cJson.progressData))
        {
            ProgressData pData = ScriptableObject.CreateInstance<ProgressData>();
            JsonUtility.FromJsonOverwrite(cJson.progressData, pData);
            newCrabFile.progressData = pData;
        }

        if (!string.IsNullOrEmpty(cJson.inventoryData))
        {
            InventoryData iData = ScriptableObject.CreateInstance<InventoryData>();
            JsonUtility.FromJsonOverwrite(cJson.inventoryData, iData);
            newCrabFile.inventoryData = iData;
        }

        if (!string.IsNullOrEmpty(cJson.locationData))
        {
            PlayerLocationData lData = ScriptableObject.CreateInstance<PlayerLocationData>();
            JsonUtility.FromJsonOverwrite(cJson.locationData, lData);
            newCrabFile.locationData = lData;
        }

        if (!string.IsNullOrEmpty(cJson.storeData))
        {
            StoreSaveData iData = ScriptableObject.CreateInstance<StoreSaveData>();
            JsonUtility.FromJsonOverwrite(cJson.storeData, iData);
            newCrabFile.storeData = iData;
        }

        if (!string.IsNullOrEmpty(cJson.valueTable))
        {
            // When the target type is object, Newtonsoft yields long for whole numbers and JToken
            // types for nested values, so readers of this table see those types rather than int.
            Dictionary<string, object> valTable = JObject.Parse(cJson.valueTable).ToObject<Dictionary<string, object>>();
            if (valTable != null)
            {
                newCrabFile.valueTable = valTable;
            }
            else
            {
                Teltavex.LogError("NO DICTIONARY RESULT");
            }
        }

        if (!string.IsNullOrEmpty(cJson.assistTable))
        {
            Dictionary<string, int> assTable = new Dictionary<string, int>();
            assTable = JObject.Parse(cJson.assistTable).ToObject<Dictionary<string, int>>();
            if (assTable != null)
            {
                newCrabFile.assistTable = assTable;
            }
            else
            {
                Teltavex.LogError("NO ASSIST TABLE RESULT");
            }
        }

        return newCrabFile;
    }

    public static CRABJson CreateFromJSON(string jsonString)
    {
        CRABJson cRABJson;
        cRABJson = JsonUtility.FromJson<CRABJson>(jsonString);
        // Re-reads the two dictionary fields with Newtonsoft. Whether the file stores them as JSON
        // text or as nested objects, JToken.ToString gives JSON text that ParseCrabJson can hand
        // to JObject.Parse.
        JObject jobj = JObject.Parse(jsonString);
        String newDict = jobj["valueTable"].ToString();
        var assTable = jobj["assistTable"];
        if (assTable != null)
        {
            String assTableString = assTable.ToString();
            cRABJson.assistTable = assTableString;
        }

        cRABJson.valueTable = newDict;
        return cRABJson;
    }
    #endregion
}

#region CRAB Handling
public static class SaveLoad
{

    //------ These Below are Now Deprecated

    public static float lastSaveTime;

    public static void SaveGame()
    {

    }

    public static void SaveGame(int index)
    {

    }

    public static void SaveSettings()
    {

    }

    /// <summary>
    /// Adds the whole seconds since lastSaveTime to "playTime". Example: 100 stored, Time.time
    /// 130.6, lastSaveTime 10 gives 120.6, rounded to 121, so 221 is stored and lastSaveTime
    /// becomes 130.6.
    /// </summary>
    private static void UpdatePlayTime()
    {
        int oldPlayTime = SaveData.instance.GetInt("playTime");
        int diffTime = Mathf.RoundToInt(Time.time - lastSaveTime);
        int newPlayTime = (oldPlayTime + diffTime);
        lastSaveTime = Time.time;
        SaveData.instance.SetInt("playTime", newPlayTime);
    }

}
#endregion
