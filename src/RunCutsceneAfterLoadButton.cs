/*
 * Queues a cutscene or chatter to start after a save file is loaded. Clicking the save file button
 * copies this component's scene name and type into static fields and subscribes a static handler
 * to level-load completion. That handler unsubscribes itself and runs a coroutine on the
 * GameManager, which waits for loading to finish plus half a second. It then plays the named
 * cutscene or starts the chatter.
 */
using PelbeLia;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class RunCutsceneAfterLoadButton : MonoBehaviour
{
    public enum CUTSCENETYPE
    {
        Cinematic,
        Chatter
    }
    public CUTSCENETYPE cutsceneType;
    public string sceneName;

    /// <summary>
    /// Static so the static handler and coroutine can read them; the latest click overwrites
    /// earlier ones.
    /// </summary>
    public static CUTSCENETYPE cutsceneTypeToLoad;
    public static string sceneNameToLoad;

    void Awake()
    {
        SaveFileButtonFlag saveFileButtonFlag = GetComponent<SaveFileButtonFlag>();
        // Only objects with a SaveFileButtonFlag hook the click.
        if (saveFileButtonFlag)
        {
            saveFileButtonFlag.onClick.AddListener(InitLoadListener);
        }
    }

    public void InitLoadListener()
    {
        sceneNameToLoad = sceneName;
        cutsceneTypeToLoad = cutsceneType;
        GameManager.events.OnLevelLoadingComplete += FindAndPlayCutscene;
    }

    public static void FindAndPlayCutscene()
    {
        GameManager.instance.StartCoroutine(FindAndPlayCutsceneRoutine());
        // Removing itself means each InitLoadListener subscription runs the handler once.
        GameManager.events.OnLevelLoadingComplete -= FindAndPlayCutscene;
    }

    public static IEnumerator FindAndPlayCutsceneRoutine()
    {
        while (GUIManager.instance.IsLoading())
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        // An empty scene name starts nothing.
        if (!string.IsNullOrEmpty(sceneNameToLoad))
        {
            switch (cutsceneTypeToLoad)
            {
                case CUTSCENETYPE.Cinematic:
                    // Cutscene names match case-insensitively, so a sceneName of intro finds an
                    // object named Intro; a miss is logged and nothing plays.
                    CutsceneContent cinematic = CutsceneContent.currentCutscenes.FirstOrDefault(c => c.gameObject.name.ToLower() == sceneNameToLoad.ToLower());
                    if (cinematic != null)
                    {
                        Teltavex.LogError("Playing cutscene: " + cinematic.gameObject.name, null);
                        cinematic.ForcePlay();
                        yield break;
                    }
                    else
                    {
                        Teltavex.LogError("Couldn't find cutscene: " + sceneNameToLoad, null);
                        yield break;
                    }
                case CUTSCENETYPE.Chatter:
                    DialogueManager.instance.StartChatter(sceneNameToLoad);
                    break;
            }
        }
    }
}
