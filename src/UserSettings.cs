/*
 * Keeps the game's integer settings and controller mapping strings in two tables on a shared,
 * lazily built instance. It moves them between those tables, two JSON files under the persistent
 * data path and the engine. Static GetInt, SetInt and the Rewired helpers all read and write that
 * shared instance. At startup InitSettings builds the resolution list and loads both files; on a
 * failed or first load it sets the language from the system culture and writes the files.
 * ApplySettings then pushes the values to post-processing, audio, language, display mode,
 * resolution, vsync and the frame cap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections;
using FMODUnity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

using SCPE;
using Debug = UnityEngine.Debug;

public class UserSettings {
    /// <summary>
    /// Both paths are rebuilt from GameManager.persistentDataPath on each read; the main file holds
    /// valueTable and the other holds controllerMapTable, each as a JSON object.
    /// </summary>
    static string MAINPATH => GameManager.persistentDataPath + "/UserSettings.userSettings";
    static string REWIREDPATH => GameManager.persistentDataPath + "/ControlMapping.userSettings";

    /// <summary>
    /// Widths and heights are paired by index, so 3840 goes with 2160 and 854 goes with 480.
    /// InitResolutions uses the widths alone for native-aspect entries and the pairs for its
    /// fallback entries.
    /// </summary>
    public static int[] validResolutionWidths = {3840, 2560, 1920, 1600, 1366, 1280, 854};
    public static int[] validResolutionHeights = {2160, 1440, 1080, 900,  768,  720,  480};

    /// <summary>
    /// After InitResolutions, index 0 is the display's native size; the stored "resolution" setting
    /// is an index into this list.
    /// </summary>
    public static List<Resolution> resolutions = new List<Resolution>();

    private static UserSettings _current = null;
    private static UserSettings _defaults = null;

    /// <summary>
    /// Built on first read with the constructor's values; every static getter and setter works on
    /// this one instance, and LoadUserSettings replaces its tables.
    /// </summary>
    public static UserSettings current
    {
        get {
            if (_current == null)
            {
                _current = new UserSettings();
            }
            return _current;
        }
        
    }
    
    /// <summary>
    /// Each read returns a newly built instance, so callers see the constructor's values and an
    /// edit made through one read does not carry over to the next.
    /// </summary>
    public static UserSettings defaults
    {
        get {
            if (_defaults == null) {
                _defaults = new UserSettings();
            }
            return new UserSettings();
        }
    }


    /// <summary>
    /// Integer settings by key, with booleans stored as 1 or 0. Loading the file replaces the whole
    /// table, so keys absent from the file are missing until LoadNewDefaults, GetInt or SetInt adds
    /// them.
    /// </summary>
    protected Dictionary<string, int> valueTable;

    /// <summary>
    /// Controller mapping strings by key, read and written through the Rewired helpers and saved to
    /// the second file.
    /// </summary>
    protected Dictionary<string, string> controllerMapTable;
    
    public static bool stereoEnabled
    {
        // True only for exactly 1, so a stored 2 counts as off here although GetBool would treat
        // it as on.
        get { return GetInt("stereoEnabled") == 1; }
    }

    #region Preferences

     public UserSettings()
    {
        // Every new instance starts from these values, and they also serve as the source for
        // LoadNewDefaults and ResetToDefaults.
        valueTable = new Dictionary<string, int>()
        {
            {"masterVolume", 10},
            {"sfxVolume", 8},
            {"ambienceVolume", 8},
            {"musicVolume", 8},
            {"stereoEnabled", 1},
            
            {"mouseSensitivity", 10},
            {"controllerSensitivity", 10},
            
            {"rumblePower", 10},
            
            {"focusLetterboxing", 1},
            {"focusNewAfterKill", 1},
            
            {"screenshakeStrength", 10},
            {"screenshakeEnabled", 1},
            
            {"invertYAxis", 0},
            {"invertXAxis", 0},
            {"wigglyMenus", 1},
            
            {"framerateCap", 60},
            
            {"focusControlType", 0},
            
            {"languageIndex", -1},
            
            {"displayMode", 2},
            {"resolution", 0},
            
            {"subtitleFontSize", 24},
            
            {"tutorialPopupsActive", 1},
            
            {"post_motionBlur", 1},
            {"post_bloom", 1},
            {"post_antialiasing", 1},
            {"post_ambientOcclusion", 1},
            {"post_sunShafts", 1},
            
            {"hudActive", 1},
            
            {"fontEffectsActive", 1},
            
            {"voiceActingVolume", 8},
            
            {"textureQuality", 0},
            {"graphicsQuality", 0},
            
            {"vSync", 0},
            {"sprintMode", 0},
            
            {"assist_preset", 0},
            {"assist_shellDurability", 0},
            {"assist_damageTaken", 0},
            {"assist_enemyHealth", 0},
            {"assist_DodgeInvincibility", 0},
            {"assist_parryWindow", 0},
            {"assist_preventItemLoss", 0},
            {"assist_preventPitfallDamage", 0},
            {"assist_slowDownGameSpeed", 0},
            {"assist_giveKrilGun", 0},
            
            {"maxFPS", 0}
        };

        controllerMapTable = new Dictionary<string, string>();
    }
    
    
    /// <summary>
    /// Returns true as soon as any key that begins with "assist" holds a nonzero value,
    /// assist_preset included; the keys come from the table itself, so GetInt adds nothing here.
    /// </summary>
    public static bool AnyTrue()
    {
        foreach (var key in current.valueTable.Keys)
        {
            if (key.StartsWith("assist"))
            {
                if (GetInt(key) != 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Keys come from a fresh defaults instance, so keys that exist only in the loaded table are
    /// left out.
    /// </summary>
    public static string[] GetKeys() {
        return defaults.valueTable.Keys.ToArray();
    }
    
     public static bool DefaultsContainKey(string index) {
        return defaults.valueTable.ContainsKey(index);
    }
    
    public static void ResetDefaults() {
        _defaults = new UserSettings();
    }

    #region Debug
     public static void DebugOptionsState()
    {
        var keys = current.valueTable.Keys;
        var text = "";
        foreach (var k in keys)
        {
            text += k + " : " + current.valueTable[k] + "\n";
        }
    }
    
    public static void DebugDefaultsOptionsState()
    {
        var keys = defaults.valueTable.Keys;
        var text = "";
        foreach (var k in keys)
        {
            text += k + " : " + defaults.valueTable[k] + "\n";
        }
    }
    #endregion
    
    
    
    
    /// <summary>
    /// Get an integer value stored in the instance table. If it isn't there, it is stored as 0.
    /// 
    /// </summary>
    public static int GetInt(string index)
    {
        try {
            int dict_output;
            if(current.valueTable.TryGetValue(index, out dict_output))
                return dict_output;
            
            // A missing key is stored as 0, so the next save writes it out; for example
            // GetInt("unknown") returns 0 and adds that entry.
            current.valueTable.Add(index, 0);
            return 0;
        }
        catch (Exception e) {
            return 0;
        }
    }

    public static bool GetBool(string index) {
        // Any positive value counts as true; 0 and negative values count as false.
        return GetInt(index) > 0;
    }

    public static void SetBool(string index, bool val) {
        int valInt = val ? 1 : 0;
        SetInt(index, valInt);
    }

    public static void SetInt(string index, int value)
    {
        try {
            // Adds the key when it is missing, so this can create settings the defaults never
            // listed; any exception is swallowed and the table is left as it was.
            if (current.valueTable.ContainsKey(index))
                current.valueTable[index] = value;
            else
                current.valueTable.Add(index, value);
        }
        catch (Exception e) {
            
        }
    }

    public static string GetRewiredData(string index) {
        try
        {
            string dict_output;
            if( current.controllerMapTable.TryGetValue(index, out dict_output))
                return dict_output;

            // Unlike GetInt, a missing key returns an empty string and adds no entry.
            return string.Empty;
        }
        catch (Exception e)
        {
            return string.Empty;
        }
    }

    public static void SetRewiredData(string index, string value) {
        try {
            if (current.controllerMapTable.ContainsKey(index))
                current.controllerMapTable[index] = value;
            else
                current.controllerMapTable.Add(index, value);
        }
        catch (Exception e) {
            
        }
    }

    public static bool HasRewiredData(string key) {
        return current.controllerMapTable.ContainsKey(key);
    }
    
    
    #endregion
    
    
    #region Startup

    public static void InitializeSystemLanguage()
    {
        // The exact culture name is tried against the regional table first, then its first two
        // letters against the other table, and otherwise the index stays 0. For example "zh-TW"
        // gives TraditionalChinese and "fr-CA" falls back to "fr" for French. "zh-Hant-TW" matches
        // neither table, because "zh" is only listed in the regional one, so it stays 0.
        var systemCulture = CultureInfo.CurrentCulture.Name;

        var index = 0;

        var languages2Digit = new Dictionary<string, int>() {
            {"en", (int) LocalizedText.Language.English},
            {"fr", (int) LocalizedText.Language.French},
            {"it", (int) LocalizedText.Language.Italian},
            {"de", (int) LocalizedText.Language.German},
            {"es", (int) LocalizedText.Language.Spanish},
            {"pt", (int) LocalizedText.Language.Portuguese},
            {"ru", (int) LocalizedText.Language.Russian},
            
            {"ja", (int) LocalizedText.Language.Japanese},
            {"ko", (int) LocalizedText.Language.Korean}
        };

        var languagesRegional = new Dictionary<string, int>()
        {
            {"zh-Hans", (int) LocalizedText.Language.SimplifiedChinese},
            {"zh", (int) LocalizedText.Language.SimplifiedChinese},
            {"zh-CN", (int) LocalizedText.Language.SimplifiedChinese},
            {"zh-SG", (int) LocalizedText.Language.SimplifiedChinese},
            
            {"zh-Hant", (int) LocalizedText.Language.TraditionalChinese},
            {"zh-HK", (int) LocalizedText.Language.TraditionalChinese},
            {"zh-MO", (int) LocalizedText.Language.TraditionalChinese},
            {"zh-TW", (int) LocalizedText.Language.TraditionalChinese}
        };

        if (languagesRegional.ContainsKey(systemCulture))
            index = languagesRegional[systemCulture];
        else if (systemCulture.Length>=2 && languages2Digit.ContainsKey(systemCulture.Substring(0,2)))
            index = languages2Digit[systemCulture.Substring(0, 2)];

        // This overwrites any stored language choice with the detected one.
        SetInt("languageIndex", index);
    }

    /// <summary>
    /// Runs on a first load and after a failed load: it sets the language from the system culture,
    /// then writes both files from whatever the tables hold at that moment.
    /// </summary>
    public static void FirstInitialization() {
        InitializeSystemLanguage();
        SaveSettingsToFile();
    }
    
    
    public static void SaveSettingsToFile()
    {
        string json = JsonConvert.SerializeObject(current.valueTable);
        // Both writers open with append false, so each save replaces the whole file.
        StreamWriter writer = new StreamWriter(MAINPATH, false);
        writer.WriteLine(json);
        writer.Close();
        
        string jsonController = JsonConvert.SerializeObject(current.controllerMapTable);
        StreamWriter controllerWriter = new StreamWriter(REWIREDPATH, false);
        controllerWriter.WriteLine(jsonController);
        controllerWriter.Close();
    }
    public static void LoadUserSettings(bool loadRewired = true)
    {
        // When the main file is absent, the mapping file is not read either, and
        // FirstInitialization writes both files fresh.
        if (File.Exists(MAINPATH))
          
        {
            try
            {
                StreamReader reader = new StreamReader(MAINPATH);
                var mainText = reader.ReadToEnd();
                reader.Close();
                var jObj = JObject.Parse(mainText);
                // A value that is not an integer makes this conversion throw, which sends control
                // to the catch below.
                var dict = jObj.ToObject<Dictionary<string, int>>();
                if (dict != null)
                {
                    current.valueTable =  dict;
                }
                
                
                // The mapping file is skipped on a pre-load pass, where InitSettings passes
                // loadRewired as false.
                if (loadRewired && File.Exists(REWIREDPATH))
                {
                    StreamReader controllerReader = new StreamReader(REWIREDPATH);
                    var rewiredText = controllerReader.ReadToEnd();
                    controllerReader.Close();
                    var jObjRewired = JObject.Parse(rewiredText);
                    
                    var dictRewired = jObjRewired.ToObject<Dictionary<string, string>>();
                    if (dictRewired != null)
                    {
                        current.controllerMapTable = dictRewired;
                    }

                        // This starts whenever the mapping file exists, even if its dictionary
                        // came back null, and it needs GameManager.instance to host the coroutine.
                        GameManager.instance.StartCoroutine(LoadRewiredDataRoutine());

                        
                }
                
            }
            catch (Exception e)
            {
                // Any failure ends here, including one in the mapping file after the main table
                // was already replaced. It is logged, then FirstInitialization resets
                // languageIndex from the system culture and rewrites both files from the current
                // tables.
                Debug.LogError(e);
                FirstInitialization();
            }
        }
        else {
            FirstInitialization();
        }
    }

    /// <summary>
    /// Waits a frame, then checks whether ReInput.userDataStore exists; once it does, it loads the
    /// store, refreshes all localized text and stops. An exception is ignored and the check repeats
    /// on the next frame.
    /// </summary>
    static IEnumerator LoadRewiredDataRoutine() {
        while (true) {
            yield return null;
            try {
                if (ReInput.userDataStore != null)
                {
                    ReInput.userDataStore.Load();
                    LocalizedText.RefreshAllText(true, false);
                    break;
                }
            }
            catch {

            }
        }
    }
    #endregion

    

    /// <summary>
    /// Update the state of thePostFX profile to match our bool toggles.
    /// </summary>
    public static void UpdatePostEffects()
    {
        // Returning here skips every setter below, so graphics and texture quality are not applied
        // either when no camera controller exists.
        if (CameraController.instance == null) {
            return;
        }
        
        current.SetMotionBlur(GetBool("post_motionBlur"));
        current.SetSunShafts(GetBool("post_sunShafts"));
        current.SetBloom(GetBool("post_bloom"));
        current.SetAO(GetBool("post_ambientOcclusion"));
        
        current.SetGraphicsQuality(GetInt("graphicsQuality"));
        current.SetTextureQuality(GetInt("textureQuality"));
        
        current.SetAntialiasing(GetBool("post_antialiasing"));
    }


    public void SetAntialiasing(bool on) {
        // True selects FXAA on the camera's post-process layer; false turns antialiasing off.
        CameraController.instance.layer.antialiasingMode = on ? PostProcessLayer.Antialiasing.FastApproximateAntialiasing : PostProcessLayer.Antialiasing.None;

    }

    public void SetTextureQuality(int choice) {
        // masterTextureLimit drops mipmap levels: 0 keeps full resolution, 1 halves it and 2
        // quarters it.
        QualitySettings.masterTextureLimit = choice;
    }

    public void SetGraphicsQuality(int choice) {
        // The stored number is used directly as an index into the project's quality levels.
        QualitySettings.SetQualityLevel(choice);
    }

    public void SetMotionBlur(bool choice) {
        MotionBlur m = null;
        if (CameraController.instance) {
            // This writes to the shared profile asset, so every volume that uses that profile
            // changes. If the profile has no motion blur, m stays null and the check below skips
            // it.
            CameraController.instance.optionalPostProcessing.sharedProfile.TryGetSettings(out m);
        }

        if (m != null) m.enabled.value = choice;
    }
    
    public void SetSunShafts(bool choice) {
        Sunshafts s = null;
        CameraController.instance.optionalPostProcessing.sharedProfile.TryGetSettings(out s);
        s.enabled.value = choice;
    }
    public void SetBloom(bool choice) {
        Bloom b = null;
        CameraController.instance.optionalPostProcessing.sharedProfile.TryGetSettings(out b);
        b.enabled.value = choice;
    }
    public void SetAO(bool choice) {
        AmbientOcclusion ao = null;
        CameraController.instance.optionalPostProcessing.sharedProfile.TryGetSettings(out ao);
        ao.enabled.value = choice;
    }

    public static void InitSettings(bool isPreLoad = false) {
        InitResolutions();
        // A pre-load pass skips the mapping file here. In ApplySettings it also skips the
        // game-speed notification and passes false as the second SetLanguage argument. Resolution
        // is applied on both passes.
        LoadUserSettings(loadRewired: !isPreLoad);
        ApplySettings(true, isPreLoad);
    }
    public static void ApplySettings(bool effectResolution = false, bool isPreLoad = false)
    {
        UpdatePostEffects();
        AudioManager.UpdateVolume();
        if (!isPreLoad) {
            GameManager.instance.OptionsChanged("assist_slowDownGameSpeed");
        }
        LocalizedText.SetLanguage(GetInt("languageIndex"), !isPreLoad );
        // Display mode is set before SetResolution, which passes the current Screen.fullScreenMode
        // through.
        SetDisplayMode();
        if (effectResolution) {
            SetResolution();
        }
        SetVSync();
        SetFramerateCap();
    }

    /// <summary>
    /// Run at start, it checks to see if any keys have been added. If they have,
    /// it adds them in to the instance.
    /// </summary>
    public static void LoadNewDefaults()
    {
        // Adds only keys that are missing and leaves existing values, including ones the user
        // changed, as they are. For example, a file saved before "maxFPS" existed gains maxFPS set
        // to 0.
        foreach (var key in defaults.valueTable.Keys)
        {
            if (!current.valueTable.ContainsKey(key))
            {
                current.valueTable.Add(key, defaults.valueTable[key]);
            }
        }
    }



    /// <summary>
    /// restore all instance values to default. One by One.
    /// </summary>
    public static void ResetToDefaults()
    {
        ResetDefaults();
        
        
       
        foreach (var key in defaults.valueTable.Keys) {
            // Language, resolution and display mode keep the user's values; every other default
            // key is overwritten and announced through TriggerOptionsChanged, one key at a time.
            if (key == "languageIndex" || key == "resolution" || key == "displayMode") {
                continue;
            }
            
            current.valueTable[key] = defaults.valueTable[key];
            GameManager.events.TriggerOptionsChanged(key);
        }

        // Saving comes first because InitSettings reloads the tables from the file, which would
        // otherwise bring back the old values; InitSettings then reapplies everything, resolution
        // included.
        SaveSettingsToFile();
        
        InitSettings();
    }

    #region Resolution

    /// <summary>
    /// Run at startup. Init the list of possible resolutions.
    /// </summary>
    public static void InitResolutions()
    {
        Resolution defaultResolution = new Resolution();
        // systemWidth and systemHeight give the monitor's native size rather than the current
        // window's size.
        defaultResolution.width = Display.main.systemWidth;
        defaultResolution.height = Display.main.systemHeight;
        
        resolutions.Add(defaultResolution);
        
        // Height over width: 1920x1080 gives 0.5625 and 2560x1080 gives 0.421875.
        float ratio = (float)defaultResolution.height / defaultResolution.width;
        for (int i = 0; i < validResolutionWidths.Length; i++)
        {
            // Only widths below native are offered, with heights scaled to the native aspect. For
            // 1920x1080 this adds 1600x900, 1366x768 (768.375 rounded), 1280x720 and 854x480.
            if (validResolutionWidths[i] < defaultResolution.width) {
                Resolution resolution1SeventhGen = new Resolution();
                resolution1SeventhGen.width = validResolutionWidths[i];
                resolution1SeventhGen.height = Mathf.RoundToInt(validResolutionWidths[i] * ratio);
                resolutions.Add(resolution1SeventhGen);
            
            }
        }

        // Ratios in this band around 16:9 (0.5625) stop here; any other ratio also gets the fixed
        // pairs. For example 1280x1024 (ratio 0.8) first gains 854x683 and then 854x480.
        if (ratio > 0.4625f && ratio < 0.6625f){
            return;
        }
        for (int i = 0; i < validResolutionWidths.Length; i++)
        {
            if (validResolutionWidths[i] < defaultResolution.width) {
                Resolution resolution1SeventhGen = new Resolution();
                resolution1SeventhGen.width = validResolutionWidths[i];
                resolution1SeventhGen.height = validResolutionHeights[i];
                resolutions.Add(resolution1SeventhGen);

            }
        }
    }

    /// <summary>
    /// Set the actual resolution of the actual game to related the resolution index.
    /// </summary>
    public static void SetResolution()
    {
        int index = GetInt("resolution");
        // An index past the end, for example one saved when the list had more entries, falls back
        // to the native entry and is stored back.
        if (index >= resolutions.Count)
        {
            index = 0;
            SetInt("resolution", 0);
        }

        Screen.SetResolution(resolutions[index].width, resolutions[index].height, Screen.fullScreenMode);
    }

    #endregion
    

    /// <summary>
    /// Set Vsync from the stored setting.
    /// </summary>
    public static void SetVSync() {
        // The stored value goes straight to vSyncCount: 0 turns vsync off, 1 syncs to every
        // vertical blank and 2 to every second one.
        QualitySettings.vSyncCount = GetInt("vSync");
    }

    /// <summary>
    /// Set a max cap on the frame rate.
    /// </summary>
    public static void SetFramerateCap()
    {
        // 0 removes the cap (-1 is the platform default), and 1 to 4 select 120, 90, 60 and 30;
        // any other value leaves the current target unchanged.
        int cap = GetInt("maxFPS");

        if (cap == 0) {
            Application.targetFrameRate = -1;
        }
        else if (cap == 1) {
            Application.targetFrameRate = 120;
        }
        else if (cap == 2) {
            Application.targetFrameRate = 90;
        }
        else if (cap == 3) {
            Application.targetFrameRate = 60;
        }
        else if (cap == 4) {
            Application.targetFrameRate = 30;
        }
    }


    public static void SetDisplayMode()
    {
        // 0 is exclusive fullscreen, 1 windowed and 2 a borderless fullscreen window, which is the
        // default; any other value leaves the mode as it is.
        int displayMode = GetInt("displayMode");
        
        if (displayMode == 0) {
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        } 
        else if (displayMode == 1) {
            Screen.fullScreenMode = FullScreenMode.Windowed;
        } 
        else if (displayMode == 2) {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }
}
