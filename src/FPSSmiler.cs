/*
 * Drives a debug overlay every frame from DebugSettings: an FPS readout, a face sprite chosen by
 * frame rate, and a music jukebox. Frame rates sampled from frame times feed fpsQueue and are
 * averaged into avgFps, which both the text and the sprite choice read. Arrow keys move musicIndex
 * within the current list or jukeboxSelection across the five lists from GetJukebox. PlayJukebox
 * starts the chosen event through AudioManager and refreshes the current, previous and next
 * labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FMODUnity;
using NaughtyAttributes;
using TMPro;

using UnityEngine.UI;

public class FPSSmiler : MonoBehaviour
{
    /// <summary>
    /// Starts at 60, so the sprite check has a value before the first average is ready.
    /// </summary>
    double avgFps = 60;
    /// <summary>
    /// Holds one sample per counted frame. Samples taken at or below the 5 fps cutoff stay in the
    /// list and count toward the next batch average.
    /// </summary>
    public List<double> fpsQueue = new List<double>();

    double fps;
    [Required]
    public GameObject smiler;
    [Required]
    public GameObject jukebox;
    [Required]
    public TextMeshProUGUI jukeboxText;
    [Required]
    public TextMeshProUGUI jukeboxPrevious;
    [Required]
    public TextMeshProUGUI jukeboxNext;
    [Required]
    public TextMeshProUGUI nowPlaying;
    [Required]
    public TextMeshProUGUI fpsText;

    [Required]
    public Image smilerImage;
    /// <summary>
    /// Indexed in parallel with smilerThresholds, so it needs at least as many entries; entry 0 is
    /// the fallback sprite.
    /// </summary>
    public Sprite[] smilerSprites;
    public float[] smilerThresholds;



    double fpsSum;

    int musicIndex;
    /// <summary>
    /// Matches the five cases in SetJukeboxType and GetJukebox; selection wraps within 0 to 4.
    /// </summary>
    int jukeboxTypes = 5;
    int jukeboxSelection;

    // Start is called before the first frame update
    void Start()
    {
        // Both indices start at 0, so this plays the first area music entry, and nowPlaying stays
        // unset until the category changes.
        PlayJukebox();
    }

    // Update is called once per frame
    void Update()
    {
        smiler.SetActive(DebugSettings.settings.EnableFpsCounter);
        // Set from this component's own enabled flag, which is true whenever Update is running.
        smilerImage.enabled = enabled;
        if (DebugSettings.settings.EnableFpsCounter)
        {
            // Unscaled time keeps the count independent of Time.timeScale; a 0.02 s frame gives
            // 50.
            fps = (1f / Time.unscaledDeltaTime);
            fpsQueue.Add(fps);
            // At or below 5 fps the instant value is shown at once instead of waiting for a batch;
            // a 0.25 s frame shows 4.
            if (fps <= 5)
            {
                avgFps = Math.Round(fps, 1);
                fpsText.text = avgFps.ToString();
            }
            else
            {
                // A batch is averaged once the list holds nine samples, then cleared; nine frames
                // at 60 show 60.
                if (fpsQueue.Count > 8)
                {
                    fpsSum = 0;
                    for (int i = 0; i < fpsQueue.Count; i++)
                    {
                        fpsSum += fpsQueue[i];

                    }
                    avgFps = Math.Round(fpsSum / fpsQueue.Count, 1);
                    fpsQueue.Clear();
                    fpsText.text = avgFps.ToString();
                }
            }


        }
        if (DebugSettings.settings.EnableFpsSmiler)
        {
            smilerImage.sprite = smilerSprites[0];
            // With thresholds 0, 30 and 55, an avgFps of 58 picks sprite 2, 40 picks sprite 1, and
            // 20 keeps sprite 0. The thresholds need to be ascending for the highest one met to
            // win.
            for (int i = smilerThresholds.Length - 1; i >= 1; i--)
            {
                if (avgFps >= (double)smilerThresholds[i])
                {
                    smilerImage.sprite = smilerSprites[i];
                    // The first matching threshold above index 0 wins; jukebox handling below
                    // still runs.
                    break;
                }
            }
        }

        jukebox.SetActive(DebugSettings.settings.EnableJukebox);

        if (DebugSettings.settings.EnableJukebox)
        {
            // Down and Up are exclusive within a frame, and each wraps musicIndex around the list
            // length; Up from 0 on a 6-entry list goes to 5.
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                musicIndex++;
                if (musicIndex >= GetJukebox().Length)
                {
                    musicIndex = 0;
                }
                PlayJukebox();
            }
            else
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                musicIndex--;
                if (musicIndex < 0)
                {
                    musicIndex = GetJukebox().Length - 1;
                }
                PlayJukebox();
            }

            // Left and Right are checked independently of Up and Down, so both kinds of change can
            // happen in one frame.
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                jukeboxSelection++;
                if (jukeboxSelection >= jukeboxTypes)
                {
                    jukeboxSelection = 0;
                }
                SetJukeboxType();
                PlayJukebox();
            }
            else
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                jukeboxSelection--;
                if (jukeboxSelection < 0)
                {
                    jukeboxSelection = jukeboxTypes - 1;
                }
                SetJukeboxType();
                PlayJukebox();
            }
        }
    }

    void SetJukeboxType()
    {
        // Reset because the new category's list may be shorter than the previous one.
        musicIndex = 0;
        switch (jukeboxSelection)
        {
            case 0:
                nowPlaying.text = "Now Playing: Area Music";
                break;
            case 1:
                nowPlaying.text = "Now Playing: Combat Music";
                break;
            case 2:
                nowPlaying.text = "Now Playing: Shop Music";
                break;
            case 3:
                nowPlaying.text = "Now Playing: Cutscene Music";
                break;
            case 4:
                nowPlaying.text = "Now Playing: Ambience";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the debug event list for the current category; out-of-range selections fall back to
    /// the area music list.
    /// </summary>
    string[] GetJukebox()
    {
        switch (jukeboxSelection)
        {
            case 0:
                return DebugSettings.settings.jukeboxMusicEvents;
            case 1:
                return DebugSettings.settings.jukeboxCombatMusicEvents;
            case 2:
                return DebugSettings.settings.jukeboxShopMusicEvents;
            case 3:
                return DebugSettings.settings.jukeboxCutsceneMusicEvents;
            case 4:
                return DebugSettings.settings.jukeboxAmbienceEvents;
            default:
                return DebugSettings.settings.jukeboxMusicEvents;
        }
    }

    /// <summary>
    /// Returns the text after the last '/', or the whole string if there is none; "a/b/c" yields
    /// "c".
    /// </summary>
    string SubString(string index)
    {
        string[] spl = index.Split('/');
        return spl[spl.Length - 1];
    }
    /// <summary>
    /// musicIndex must be a valid index into the selected list, so that list needs at least one
    /// entry. Category 4 goes to the ambience channel and every other category to area music, each
    /// with the event:/ prefix removed.
    /// </summary>
    void PlayJukebox()
    {
        if (DebugSettings.settings.EnableJukebox)
        {
            int i;

            i = musicIndex;
            jukeboxText.text = i.ToString() + " " + SubString(GetJukebox()[i]);

            if (jukeboxSelection == 4)
            {
                AudioManager.StartAmbience(GetJukebox()[i].Replace("event:/", ""));
            }
            else
            {
                AudioManager.StartAreaMusic(GetJukebox()[i].Replace("event:/", ""));
            }

            int j;

            // The neighbour labels wrap. On a four-entry list, index 0 shows 3 as previous and 1
            // as next, and index 3 shows 0 as next.
            jukeboxPrevious.text = (j = i - 1) < 0 ? (GetJukebox().Length - 1).ToString() + " " + SubString(GetJukebox()[GetJukebox().Length - 1]) : j.ToString() + " " + SubString(GetJukebox()[j]);

            jukeboxNext.text = (j = i + 1) >= GetJukebox().Length ? "0" + " " + SubString(GetJukebox()[0]) : j.ToString() + " " + SubString(GetJukebox()[j]);
        }

    }
}
