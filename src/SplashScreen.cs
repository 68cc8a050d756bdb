/*
 * Splash menu window: Tab cycles levelIndex through crabFiles, wrapping to 0, and shows verb plus
 * that file's current level in areaText. The UICancel button of Rewired player 0 closes this
 * window and opens startButtons. Load enables the HUD when a GUIManager exists, then loads
 * sceneToLoad asynchronously, replacing the open scenes.
 */
using NaughtyAttributes;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MenuWindow
{
    public string sceneToLoad;
    public Animator splashAnimator;
    public string verb = "Load: ";
    public TextMeshProUGUI areaText;
    public MenuWindow startButtons;

    public int levelIndex = 0;
    public CrabFile[] crabFiles;

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            levelIndex++;
            if(levelIndex >= crabFiles.Length)
            {
                levelIndex = 0;
            }
            CrabFile file = crabFiles[levelIndex];
            // For example, with verb "Load: " the label reads the verb followed by the level's
            // enum name.
            areaText.text = verb + file.locationData.currentLevel.ToString();
        }
        if (ReInput.players.GetPlayer(0).GetButtonDown("UICancel"))
        {
            Close();
            startButtons.Open();
        }
    }

    void Load()
    {
        if (GUIManager.instance)
        {
            GUIManager.instance.EnableHUD(true);
        }
        SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single);
    }
}
