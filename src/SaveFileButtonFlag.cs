/*
 * Drives one save-slot button on the save menu. It fills the slot's labels, thumbnail, currency
 * counters and date from a CrabFile, or shows a new-game or error state, and starts the game from
 * that file when pressed. Initialize sets the new-game flag and the file that the other methods
 * read, so it must run before LoadGame, the deletion hold or the label updates can show anything
 * useful. In deletion mode, Update turns a held pointer or confirm button into a fill. Once the
 * fill is full it calls TryDelete, which has the menu delete and reload the slot and then
 * re-enters deletion mode. Helpers start explorer.exe on a slot folder and move a slot's first
 * file into a cache folder capped at twenty files.
 */
using System;
using System.IO;
using PelbeLia;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using STOP_MODE = FMOD.Studio.STOP_MODE;

public class SaveFileButtonFlag : ButtonFlag, ISelectHandler, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler {
  /// <summary>
  /// Appended straight to GameManager.persistentDataPath, so it keeps its leading slash; CacheFile
  /// creates the folder when it is missing.
  /// </summary>
  private static string cacheFolder = "/CachedFile";
  [BoxGroup("References")] public SaveMenu menu;
  [BoxGroup("References")] public TextMeshProUGUI fileText;
  [BoxGroup("References")] public TextMeshProUGUI playtimeText;
  [BoxGroup("References")] public TextMeshProUGUI dateText;
  [BoxGroup("References")] public TextMeshProUGUI levelText;
  [BoxGroup("References")] public LocalizedText areaText;
  [BoxGroup("References")] public LocalizedText lastSavedTime;
  [FormerlySerializedAs("mssNameText"), BoxGroup("References")]
  public LocalizedText subAreaText;

  [BoxGroup("References")] public Image thumbnail;
  [BoxGroup("References")] public GameObject newGame;
  [BoxGroup("References")] public GameObject existingGame;
  [BoxGroup("References")] public GameObject error;

  [BoxGroup("References")] public CurrencyCounter breadCounter;
  [BoxGroup("References")] public CurrencyCounter umamiCounter;

  /// <summary>
  /// Zero-based index: UpdateFileText shows it plus one, and -1 leaves the number out of the label.
  /// </summary>
  [ReadOnly] public int saveSlot;

  public CrabFile saveFile;
  public Color newGameColor;

  public Image panel;

  public Image map1;
  public Image map2;
  public Image map3;
  /// <summary>
  /// True when Initialize got a null file; such slots show starter data and ignore the delete hold.
  /// </summary>
  private bool isNewGame;

  /// <summary>
  /// Makes LoadGame use slot 2 instead of saveSlot.
  /// </summary>
  public bool isPresetSave;
  /// <summary>
  /// Makes Init show the running game's file and slot instead of the serialized ones.
  /// </summary>
  public bool isCurrent;

  public GameObject continueText;
  private bool deletionMode;
  /// <summary>
  /// Fill added per unscaled second of holding; at 0.5 a delete takes two seconds of continuous
  /// hold.
  /// </summary>
  public float deleteButtonFillRate = 0.5f;
  public Image loadFill;
  private float deleteButtonFillAmount;

  private EventInstance confirmLoopInstance;
  /// <summary>
  /// Tracks whether the hold sound loop was started, so it starts once per hold and is stopped on
  /// release or completion.
  /// </summary>
  private bool loopInstanceExists;
  
  /// <summary>
  /// Re-runs Init each time the button is enabled, so its labels follow the latest data.
  /// </summary>
  void OnEnable() {
    Init();
  }

  [Button()]
  public void Init() {
    // The current-game slot always rebuilds everything from the live file and slot.
    if (isCurrent) {
      Initialize(GameManager.instance.saveSlot, CrabFile.current);
      return;
    }

    // In edit mode (the inspector button) the serialized slot and file are shown in full; at play
    // time other slots only refresh the level and file labels here.
    if (!Application.isPlaying) {
      Initialize(saveSlot, saveFile);
      return;
    }

    UpdateLevelText();
    UpdateFileText();

  }

  /// <summary>
  /// Shows the error panel for a slot that could not be loaded, and makes a click open the slot
  /// folder in explorer instead of starting a game.
  /// </summary>
  public void InitializeFailed(int index, SaveMenu m = null) {
    Teltavex.LogError($"Save Slot: {index} Failed");
    error.SetActive(true);
    newGame.SetActive(false);
    existingGame.SetActive(false);
    saveSlot = index;
    menu = m;

    isNewGame = false;
    onClick.AddListener(OpenExplorerToSlot);
  }

  public void OpenExplorerToSlot() {
    // In deletion mode a click deletes instead, and the listener stays attached.
    if (TryDelete(true)) return;
    string m_Path = GameManager.persistentDataPath + GameManager.savePaths[saveSlot];
    string[] m_fileNames = Directory.GetFiles(m_Path);
    // With at least one file, the first one is selected in explorer; otherwise the folder path
    // itself is passed.
    if (m_fileNames.Length > 0) {
      ShowExplorer(m_fileNames[0]);
    }
    else {
      ShowExplorer(m_Path);
    }
    // Removing the listener means a failed slot opens explorer on one click only.
    onClick.RemoveListener(OpenExplorerToSlot);
  }

  public static void ShowExplorer(string itemPath) {
    itemPath = itemPath.Replace(@"/", @"\"); // explorer doesn't like front slashes
    // The /select, switch makes explorer open the containing folder with the given item
    // highlighted.
    System.Diagnostics.Process.Start("explorer.exe", "/select," + itemPath);
  }

  private void UpdateLevelText() {
    // Unity object truthiness: a missing or destroyed file leaves the label unchanged.
    if (saveFile) {
      levelText.text = LocalizedText.GetText("LEVEL");
      levelText.text += " " + saveFile.inventoryData.currentLevel;
    }
  }

  private void UpdateFileText() {
    if (saveSlot == -1) {
      // The localized File string holds a # placeholder; here it is removed, while for slot 0 the
      // line below puts 1 in its place.
      fileText.text = LocalizedText.GetText("File").Replace("#", "");
      return;
    }
    fileText.text = LocalizedText.GetText("File").Replace("#", (saveSlot+1)+"");
  }
  public void Initialize(int index, CrabFile file, SaveMenu menu = null) {
    this.menu = menu;
    // Leaves deletion mode and zeroes any hold fill before the slot is redrawn.
    IsDeletionMode(false);
    isNewGame = file == null;
    newGame.SetActive(isNewGame);
    existingGame.SetActive(!isNewGame);
    error.SetActive(false);
    panel.color = isNewGame ? newGameColor : Color.clear;
    saveSlot = index;

    CrabFile starterFile = Resources.Load<CrabFile>("Data/Starter Data/New Game(NO Touch!)");
    // A null file falls back to CrabFile.Replicate of the starter resource, so the play-time and
    // location reads below have data even for an empty slot.
    saveFile = file ? file : CrabFile.Replicate(starterFile); 
    UpdateFileText();
    if (!isNewGame) {
      dateText.text = SetDateText(saveFile);
      
      TimeSpan span = TimeSpan.FromSeconds(saveFile.locationData.analytics.totalPlayTimeLong);
      // Hours are total hours and can pass 24: 90061 seconds gives 25 hours and 1 minute, shown as
      // 25:01.
      playtimeText.text = string.Format("{0:00}:{1:00}", (int)span.TotalHours, span.Minutes);
      UpdateLevelText();
      breadCounter.Refresh(saveFile);
      umamiCounter.Refresh(saveFile);
    }
    TimeSpan span2 = TimeSpan.FromSeconds(saveFile.locationData.analytics.totalPlayTimeLong);
    playtimeText.text = string.Format("{0:00}:{1:00}", (int)span2.TotalHours, span2.Minutes);
    string areaIndex = MoonSnailShell.GetLocIndexForLevel(saveFile.locationData.currentLevel);
    areaText.SetIndex(areaIndex);
    // The spawn kind decides where the sub-area name and thumbnail come from: the level's
    // MSSCollectable array, a world point, or a level section.
    switch (saveFile.locationData.spawnIn) {
      case PlayerLocationData.SpawnIn.MSS:
        var mssHolders = GameManager.instance.mssCollection[saveFile.locationData.currentLevel];

        // Returning here skips RefreshLastSaved and leaves the level number in the sub-area label
        // as a fallback.
        if(mssHolders == null) {

          areaText.SetText("FILE NOT FOUND");
          subAreaText.SetText(saveFile.locationData.currentLevel.ToString());
          thumbnail.enabled = false;
          print("BUG" + saveFile.locationData.mssIndex + "vs none");
          return;
        }
        // An empty array keeps whatever sub-area text and thumbnail the button already had;
        // otherwise mssIndex picks the entry.
        if (mssHolders.Length > 0) {
          MSSCollectable currentMSS = mssHolders[saveFile.locationData.mssIndex];

          subAreaText.SetIndex(currentMSS.GetNameIndex());
          
          if (currentMSS.GetIcon()) {
            thumbnail.sprite = currentMSS.GetIcon();
            thumbnail.enabled = true;
          }
          else {
            thumbnail.enabled = false;
          }
        }
        break;
      case PlayerLocationData.SpawnIn.WorldPoint:
        WorldPointData worldPointData = GameManager.instance.mssCollection.GetWorldPointData(saveFile.locationData.currentLevel, saveFile.locationData.worldIndex);
        if(worldPointData == null) {
          areaText.SetText("FILE NOT FOUND");
          subAreaText.SetText(saveFile.locationData.currentLevel.ToString());
          thumbnail.sprite = null;
          return;
        }
        subAreaText.SetIndex(worldPointData.displayName);
        thumbnail.sprite = worldPointData.GetThumbnail();
        break;
      case PlayerLocationData.SpawnIn.AnyPos:
        SectionSaveFileData sectionData = GameManager.instance.mssCollection.GetSectionData(file.locationData.currentLevel, file.locationData.activeSection);
        // The sub-area label only shows when the section name differs from the area name, ignoring
        // case, so the same name is not shown twice.
        if (!String.Equals(areaIndex, sectionData.displayName, StringComparison.OrdinalIgnoreCase)) {
          subAreaText.gameObject.SetActive(true);
          subAreaText.SetIndex(sectionData.displayName);
        }
        else {
          subAreaText.gameObject.SetActive(false);
        }

        thumbnail.sprite = sectionData.thumbnail;
        
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }

    RefreshLastSaved();
  }

  /// <summary>
  /// The last-saved label is hidden in demo builds and whenever the button belongs to a menu.
  /// </summary>
  public void RefreshLastSaved() {
    if (DebugSettings.settings.debugBuildSettings.demoModeActive) {
      lastSavedTime.gameObject.SetActive(false);
      return;
    }
    lastSavedTime.gameObject.SetActive(menu == null);
    lastSavedTime.RefreshText();
  }

  public void IsContinue() {
    continueText.SetActive(true);
  }

  /// <summary>
  /// While deleting, new-game slots stop being interactable; only existing files get the deletion
  /// animation state and the warning select sound.
  /// </summary>
  public void IsDeletionMode(bool deletionMode) {
    this.deletionMode = deletionMode;
    deleteButtonFillAmount = 0;
    if (isNewGame)
      button.interactable = !deletionMode;
    if(button.animator) {
      button.animator.Play(deletionMode && !isNewGame ? "DeletionNormal" : "Normal");
      button.animator.SetBool("DeletionMode", deletionMode && !isNewGame);
    }
    selectSound = deletionMode && !isNewGame ? "Peril" : "";
    pushSound = deletionMode && !isNewGame ? "" : "";
  }
  
  /// <summary>
  /// Presses do nothing in deletion mode, where holding drives the delete fill instead.
  /// </summary>
  public virtual void LoadGame() {
    if (deletionMode) {
      return;
    }
    GameManager.instance.saveToDisk = true;
    GameManager.instance.SetSaveSlot(isPresetSave ? 2: saveSlot);
    StartScreen.instance.PlayGameWithFile(saveFile, isNewGame);
  }

  /// <summary>
  /// Deletes only an existing file, in deletion mode, when a menu is set; the menu deletes and
  /// reloads the slot, and deletion mode is then applied again so the button stays ready for
  /// deletion.
  /// </summary>
  public bool TryDelete(bool cache = false) {
    if (deletionMode && !isNewGame && menu) {
      AudioManager.PlayOneShot("UI/UI_File_Delete");
      menu.DeleteSelectedSlot(saveSlot);
      menu.LoadSaveSlot(saveSlot);
      IsDeletionMode(true);
      return true;
    }
    return false;
  }

  public override void Update() {
    base.Update();
    UpdateDeletion();
  }

  /// <summary>
  /// Runs every frame, but does nothing outside deletion mode or on new-game slots.
  /// </summary>
  protected void UpdateDeletion() {
    if (!deletionMode || isNewGame)
      return;

    if (deleteButtonFillAmount < 1) {
      bool confirmButtonPressed = false;
      if (GUIManager.uiInputPlayer.GetButton("UIConfirm")) {
        confirmButtonPressed = true;
      }
      // The confirm button only counts while this button is the joystick-selected element; the
      // pointer counts wherever it is.
      if (isPointerPressed || (GUIManager.instance.joystickSelectedElement == gameObject && confirmButtonPressed)) {
        if (!loopInstanceExists) {
          confirmLoopInstance = AudioManager.StartLoop("UI/Tutorial/UI_Tutorial_Accept", transform);
          loopInstanceExists = true;
        }

        // Unscaled time keeps the hold working when timeScale is zero. At rate 0.5 and 60 fps each
        // frame adds about 0.0083, capped at 1.
        deleteButtonFillAmount = Mathf.Min(1, deleteButtonFillAmount + deleteButtonFillRate * Time.unscaledDeltaTime);
        if (loopInstanceExists && confirmLoopInstance.isValid()) {
          // Pitch goes from 0.2 at empty to 0.3 at full.
          confirmLoopInstance.setParameterByName("Pitch", Mathf.Lerp(.2f, .3f, deleteButtonFillAmount));
        }
      }
      else {
        // Letting go at any point drops the fill back to zero, so partial holds never add up.
        deleteButtonFillAmount = 0;
        if (loopInstanceExists) {
          AudioManager.StopLoop("UI/Tutorial/UI_Tutorial_Accept", transform, STOP_MODE.ALLOWFADEOUT);
          loopInstanceExists = false;
        }
      }
    }

    loadFill.fillAmount = deleteButtonFillAmount;

    // A delete reapplies deletion mode, which resets the fill, so a new full hold is needed before
    // the next delete.
    if (deleteButtonFillAmount >= 1) {
      AudioManager.StopLoop("UI/Tutorial/UI_Tutorial_Accept", transform, STOP_MODE.ALLOWFADEOUT);
      loopInstanceExists = false;
      TryDelete(true);
    }
  }
  
  /// <summary>
  /// Set by pointer down and up events so UpdateDeletion can test the hold each frame.
  /// </summary>
  private bool isPointerPressed = false;
  public void OnPointerDown(PointerEventData data) {
    isPointerPressed = true;
  }
  public void OnPointerUp(PointerEventData data) {
    isPointerPressed = false;
  }
  
  /// <summary>
  /// Moves the slot's first save file into the cache folder, renamed with the cached-file count as
  /// a prefix; with 3 cached files it becomes 3_ plus its name.
  /// </summary>
  public void CacheFile(int slot) {
    if (!Directory.Exists(GameManager.persistentDataPath + cacheFolder)) {
      Directory.CreateDirectory(GameManager.persistentDataPath + cacheFolder);
    }
    string[] m_CacheFileNames = Directory.GetFiles(GameManager.persistentDataPath + cacheFolder);
    // At 20 or more cached files the first listed one is deleted, but the prefix still uses the
    // count read before the deletion.
    if (m_CacheFileNames.Length >= 20) {
      Teltavex.LogError(" Max Limit of files cached. Making room...");
      File.Delete(m_CacheFileNames[0]);
    }
    string m_Path = GameManager.persistentDataPath + GameManager.savePaths[saveSlot];
    string[] m_FileNames = Directory.GetFiles(m_Path);

    string oldFileName = m_FileNames[0];
    // The name is taken after the last forward slash only.
    int fileNameIndex = oldFileName.LastIndexOf('/');
    string fileName =
      oldFileName.Substring(fileNameIndex + 1);
    string fileBuffer = m_CacheFileNames.Length.ToString() + "_";
    File.Move(m_FileNames[0], GameManager.persistentDataPath + cacheFolder + "/" + fileBuffer + fileName);
  }
  /// <summary>
  /// Prefers the saved tick count; when that is zero and the first timeOfSave part is positive, it
  /// parses the three parts joined by dashes instead.
  /// </summary>
  private string SetDateText(CrabFile data) {
    if (data) {
      DateTime saveTime = new DateTime(0);
      if (data.locationData.analytics.timeOfSaveLong > 0) {
        saveTime = new DateTime(data.locationData.analytics.timeOfSaveLong);
      }

      if (data.locationData.analytics.timeOfSaveLong == 0 && data.locationData.analytics.timeOfSave[0] > 0) {
        saveTime = DateTime.Parse(data.locationData.analytics.timeOfSave[0] + "-" + data.locationData.analytics.timeOfSave[1] + "-" + saveFile.locationData.analytics.timeOfSave[2]);
      }

      string format = data.locationData.GetDateFormat();

      // Zero ticks means neither source gave a date, so the label stays empty.
      if (saveTime.Ticks > 0) {
        return saveTime.ToString(format);
      }
      
      return "";
    }
    return "";
  }

}
