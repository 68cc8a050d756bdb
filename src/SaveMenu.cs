/*
 * Runs a three-slot save-file picker built on MenuWindow. InitAllSlots has GameManager set up the
 * slots, then LoadSaveSlot fills loadedFiles and the matching slot button for each index, leaving
 * null for an empty or failed slot. lastUsedFile compares save times so the newest file's button
 * is marked as continue and selected first. Picking a file makes it GameManager's active file and
 * loads the "Player_Main" scene, while a deletion-mode toggle switches the title, the delete icon
 * and every slot button's mode.
 */
using Cinemachine;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveMenu : MenuWindow
{
    [ReadOnly]
    public int selectedSlot;
    public SaveFileButtonFlag[] saveButtons;
    public StartScreen mainMenu;

    [ReadOnly]
    public CrabFile newGame;

    public LocalizedText title;
    public Image deleteButtonImage;
    public Sprite trashcan;
    public Sprite x;

    public List<CrabFile> loadedFiles = new List<CrabFile>(3);
    /// <summary>
    /// Counts the slots holding a file, skipping null entries left by empty or failed loads.
    /// </summary>
    public int usedSlots
    {
        get
        {
            int b = 0;
            foreach (CrabFile cf in loadedFiles)
            {
                if (cf != null) 
                    b++;
            }
            return b;
        }
    }
    /// <summary>
    /// Index of the newest save, or -1 when every slot is empty (all dates -1). The strict &gt;
    /// keeps the first of equal dates: dates {-1, 500, 500} give 1. A file whose date resolves to 0
    /// still beats empty slots, since 0 &gt; -1.
    /// </summary>
    public int lastUsedFile
    {
        get
        {
            long[] longs = GetLongDateArray();
            int output = -1;
            long max = -1;

            for (int i = 0; i < longs.Length; i++) 
            {
                if (longs[i] > max)
                {
                    max = longs[i];
                    output = i;
                }
            }
            return output;
        }
    }

    /// <summary>
    /// Builds one comparable tick value per slot: -1 for an empty slot, otherwise timeOfSaveLong.
    /// When that long is 0 but the older three-part timeOfSave array is filled, its parts are
    /// joined with dashes and parsed, and the parsed ticks are used instead.
    /// </summary>
    private long[] GetLongDateArray()
    {
        long[] dates = new long[3];

        for (int i = 0; i < loadedFiles.Count; i++)
        {
            if (loadedFiles[i] == null)
            {
                dates[i] = -1;
            }
            else
            {
                dates[i] = loadedFiles[i].locationData.analytics.timeOfSaveLong;

                if (loadedFiles[i].locationData.analytics.timeOfSaveLong == 0
                    && loadedFiles[i].locationData.analytics.timeOfSave[0] > 0)
                {
                    DateTime dateConverted = DateTime.Parse(loadedFiles[i].locationData.analytics.timeOfSave[0].ToString() + "-" + loadedFiles[i].locationData.analytics.timeOfSave[1].ToString() + "-" + loadedFiles[i].locationData.analytics.timeOfSave[2].ToString());

                    dates[i] = dateConverted.Ticks;
                }
            }
        }

        return dates;
    }

    /// <summary>
    /// Refreshes the start screen's continue button before the base close runs, so it reflects any
    /// slot deleted while this menu was open.
    /// </summary>
    protected override IEnumerator CustomCloseRoutine()
    {
        if (StartScreen.instance)
            StartScreen.instance.SetContinueButton();
    
        return base.CustomCloseRoutine();
    }
    /// <summary>
    /// Keeps the result of CrabFile.Replicate on the starter asset loaded from Resources, rather
    /// than the loaded asset itself.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        CrabFile tempNewGame = Resources.Load("Data/Starter Data/New Game(NO Touch!)") as CrabFile;
        newGame = CrabFile.Replicate(tempNewGame);
    }

    /// <summary>
    /// Loads slots 0 to 2 in order. The newest file, if any, gets the continue marking and becomes
    /// the window's starting selection.
    /// </summary>
    [Button]
    public void InitAllSlots()
    {
        GameManager.instance.InitSaveSlots();

        for (int i = 0; i <= 2; i++)
        {
            LoadSaveSlot(i);
        }

        int select = lastUsedFile;
        if (select != -1)
        {
            saveButtons[select].IsContinue();
            SetStartingSelectedObject(saveButtons[select].GetComponent<Button>());
        }
    }

    /// <summary>
    /// Inspector buttons that rerun CheckPatch on one loaded slot, passing that slot's index.
    /// </summary>
    [Button]
    public void DebugPatch1()
    {
        if (loadedFiles[0])
        {
            loadedFiles[0].CheckPatch(0);
        }      
    }
    [Button]
    public void DebugPatch2()
    {
        if (loadedFiles[1])
        {
            loadedFiles[1].CheckPatch(1);
        }
           
    }
    [Button]    
    public void DebugPatch3()
    {    
        if (loadedFiles[2])
        {
            loadedFiles[2].CheckPatch(2);
        }
    }
    [Button]    
    public void TestLoad()
    {    
        saveButtons[0].Initialize(0, loadedFiles[0], this);
    }

    /// <summary>
    /// The inner try lets a CheckPatch failure be logged without dropping the file: Init, storing
    /// and button setup still follow. Any exception from loading, Init or the button leaves the
    /// slot null with a failed button. An empty slot (null load) is stored as null and its button
    /// is initialized with null.
    /// </summary>
    public void LoadSaveSlot(int choice)
    {
        try
        {
            CrabFile load = GameManager.instance.LoadCrabFileFromSlot(choice);

            try
            {
                if (load)
                {
                    load.CheckPatch(choice);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Check Patch has failed on: " + load.name);
                Console.WriteLine(e);
            }

            if (load)
            {
                load.Init();
            }

            loadedFiles[choice] = load;
            saveButtons[choice].Initialize(choice, load, this);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            loadedFiles[choice] = null;
            saveButtons[choice].InitializeFailed(choice, this);
        }
        
    }

    /// <summary>
    /// Order matters: the active file must be set before Load starts the scene change.
    /// </summary>
    public void SetFileAsActive(CrabFile selected)
    {
        GameManager.instance.activeCrabfile = selected;
        Load();
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// The x sprite shows while deleting, the trashcan otherwise, and the title key changes to
    /// match.
    /// </summary>
    public void SetDeletionMode(bool mode)
    {
        deletionMode = mode;
        deleteButtonImage.sprite = deletionMode ? x : trashcan;
        title.SetIndex(deletionMode ? "DELETEFILE" : "FILESELECT");

        for (int i = 0; i <= 2; i++)
        {
            saveButtons[i].IsDeletionMode(deletionMode);
        }
    }
    /// <summary>
    /// The sound is picked after the toggle, so entering deletion mode plays the warning and
    /// leaving it plays cancel.
    /// </summary>
    public void SwapDeletionMode()
    {
        SetDeletionMode(!deletionMode);
        AudioManager.PlayOneShot(deletionMode ? "UI/UI_Warning_Delete" : "UI/UI_Cancel");
    }

    /// <summary>
    /// Every opening starts outside deletion mode.
    /// </summary>
    protected override MenuWindow OpenWindow()
    {
        SetDeletionMode(false);
        return base.OpenWindow();
    }

    public bool deletionMode = false;

    public void SetSelectedSlot(int choice)
    {
        selectedSlot = choice;
    }
    public void DeleteSelectedSlot(int choice)
    {
        GameManager.instance.DeleteSaveFileInSlot(choice);
    }
    /// <summary>
    /// LoadSceneMode.Single replaces the loaded scenes, and saveToDisk is set first so later saves
    /// are written to disk.
    /// </summary>
    private void Load()
    {
        if (GUIManager.instance)
        {
            GUIManager.instance.EnableHUD(true);
        }
        
        GameManager.instance.saveToDisk = true;
        SceneManager.LoadSceneAsync("Player_Main", LoadSceneMode.Single);
    }
}
