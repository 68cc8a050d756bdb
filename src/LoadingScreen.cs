/*
 * Runs a queue of loading coroutines behind a full-screen canvas, then removes itself. Load starts
 * LoadingRoutine, which shows the canvas, waits, and then takes processes off a list one at a
 * time. StartLoading wraps each process in LoadProcess, and its processRunning flag tells the
 * routine when to start the next one. After the last process it runs the callback and fires
 * LOAD_EVENT. It then clears the loading flag, which stamps lastFinishedLoading, plays the Stop
 * trigger, fires endEvent and destroys its own object, so each instance serves one load. The
 * static events and timestamps are shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.Events;

public class LoadingScreen : MonoBehaviour
{
    public AreaMap areaMap;
    private Animator anim;

    [ReadOnly]
	public bool processRunning;

    /// <summary>
    /// Realtime seconds between the Start trigger and the first process being launched.
    /// </summary>
    public float loadStartYieldTime = 1.8f;

    /// <summary>
    /// Scaled seconds between the Stop trigger and endEvent followed by self-destruction.
    /// </summary>
    public float loadEndYieldTime = 3;

    protected bool _loading;

    public static float lastFinishedLoading;

    public static bool playerRespawningFromCliff;

    Canvas canvas;

    public bool debugLoad;

    [HideInInspector]
    public bool blockingAudio;

    protected static UnityEvent _L;
    protected static UnityEvent _endEvent;

    bool subscribed;

	/// <summary>
	/// The setter writes Time.time into lastFinishedLoading only on a change from true to false, so
	/// assigning false again does not move the timestamp.
	/// </summary>
	protected bool loading
    {
        get
        {
            return _loading;
        }
        set
        {
            if(value != _loading)
            {
                _loading = value;
                if (!_loading)
                {
                    lastFinishedLoading = Time.time;
                }
            }
        }
    }
    /// <summary>
    /// Seconds since the last load ended; while lastFinishedLoading is still 0 this equals
    /// Time.time.
    /// </summary>
    public static float timeSinceLoaded
    {
        get { return Time.time - lastFinishedLoading; }
    }

    /// <summary>
    /// Created lazily so listeners can subscribe before any loading screen exists; the same static
    /// instance serves every later load.
    /// </summary>
    public static UnityEvent LOAD_EVENT
    {
        get
        {
            if (_L == null) { _L = new UnityEvent(); }
            return _L;
        }
    }
     
    public static UnityEvent endEvent
    {
        get
        {
            if (_endEvent == null) { _endEvent = new UnityEvent(); }
            return _endEvent;
        }
    }

    public LocalizedText loadingText;
    string loadingString;

    void Awake()
    {
        canvas = GetComponentInChildren<Canvas>(true);
        anim = GetComponent<Animator>();

		// The canvas starts hidden and LoadingRoutine enables it; passing true to
		// GetComponentInChildren finds it even on an inactive child.
		canvas.enabled = false;
		if (loadingText)
        {
            StartCoroutine(UpdateLoadingText());
        }
	}

	/// <summary>
	/// Cycles the localized label through zero to three trailing dots, one step per scaled second,
	/// for as long as the object lives.
	/// </summary>
	IEnumerator UpdateLoadingText()
    {
        loadingString = LocalizedText.GetText("LOADING", true);
        while (true)
        {
            loadingText.SetText(loadingString);
            yield return new WaitForSeconds(1);
            loadingText.SetText(loadingString + ".");
            yield return new WaitForSeconds(1);
            loadingText.SetText(loadingString + "..");
            yield return new WaitForSeconds(1);
            loadingText.SetText(loadingString + "...");
            yield return new WaitForSeconds(1);
        }
    }

	/// <summary>
	/// Does nothing while a load is in progress; the routine itself also returns at once on a null
	/// or empty process array.
	/// </summary>
	public void Load(bool save, Action runAfter, IEnumerator[] processes, float delay)
	{
		if (!loading)
		{
			StartCoroutine(LoadingRoutine(processes, save, runAfter, delay));
		}
	}

	protected IEnumerator currentProcess;

	protected void StartLoading()
	{
		if (!processRunning)
		{
			StartCoroutine(LoadProcess(currentProcess));
		}
	}

	protected void FinishLoading()
	{
		loading = false;
	}

	/// <summary>
	/// The waits before and during processing use realtime or unscaled clocks, so they advance
	/// while the game is paused; the waits after loading ends use scaled time.
	/// </summary>
	protected virtual IEnumerator LoadingRoutine(IEnumerator[] processes, bool save, Action runAfter, float delay)
	{
        // A second routine started while a process is running returns without touching the canvas
        // or flags.
        if (processRunning) { yield break; }
        if (processes == null || processes.Length == 0) { yield break; }

        List<IEnumerator> processList = new List<IEnumerator>(processes);

		loading = true;
        blockingAudio = true;

		canvas.enabled = true;
		GameManager.instance.ResetRumble();

        yield return new WaitForSecondsRealtime(delay);

        if (anim)
		{
			anim.SetTrigger("Start");
		}

		// The first process is taken off the list before the start delay but is launched only
		// after it, once the Start animation has had loadStartYieldTime to play.
		currentProcess = processList[0];
		processList.RemoveAt(0);

		yield return new WaitForSecondsRealtime(loadStartYieldTime);


		if (processRunning) { yield break; }
		if (save)
		{
			StartCoroutine(WaitAndSave());

		}
        if (!processRunning)
        {
            StartLoading();
            processRunning = true;
        }

		float t = 0;
		// Polls once per frame, starting the next process only when the current one has cleared
		// processRunning, so processes run strictly in array order and never overlap. For example,
		// with three processes the first is started above, the loop starts the second and third as
		// each one before it finishes, and exits when the third ends with the list empty.
		while (processRunning || processList.Count > 0)
		{
			if (!processRunning)
			{
				currentProcess = processList[0];
				processList.RemoveAt(0);

				StartLoading();
				processRunning = true;
			}

			t += Time.unscaledDeltaTime;

			yield return null;
		}

		yield return null;
        yield return null;
        if (runAfter != null) { runAfter(); }

        LOAD_EVENT.Invoke();

		if (CameraController.instance)
		{
			// The cutscene is left running only while the single player is inside the moon shell;
			// when there is no single player it is always stopped.
			if (!Player.singlePlayer || !Player.singlePlayer.inMoonShell)
			{
				CameraController.instance.StopCutscene();
			}
		}


        blockingAudio = false;

        yield return null;
        yield return null;

		yield return new WaitForSeconds(0.5f);
        // loading is cleared before the Stop animation and the loadEndYieldTime wait, so IsLoading
        // reports false while the screen is still visible.
        loading = false;
        GUIManager.instance.lastLoaded = Time.unscaledTime;
        yield return null;

		if (anim)
		{
			anim.SetTrigger("Stop");
		}

		GUIManager.instance.Blackout(false);

		yield return new WaitForSeconds(loadEndYieldTime);

        endEvent.Invoke();

        playerRespawningFromCliff = false;
        // The screen destroys itself here, so an instance handles a single load;
        // playerRespawningFromCliff is reset just before that.
        Destroy(gameObject);
	}

	IEnumerator WaitAndSave()
	{
		yield return new WaitForSecondsRealtime(0.5f);
	}

	/// <summary>
	/// processRunning brackets the nested coroutine, and LoadingRoutine polls it to decide when to
	/// start the next process.
	/// </summary>
	IEnumerator LoadProcess(IEnumerator process)
	{
		processRunning = true;
		yield return StartCoroutine(process);
		processRunning = false;
	}

	public bool IsLoading()
	{
        return loading;
	}

    public AnimationCurve textOpacityCurve;
}
