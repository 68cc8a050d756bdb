/*
 * Shows exactly one GameObject from the frames list at a time, picked by a 0..1 scrubber. When
 * looping is on, FixedUpdate moves the scrubber up in 0.01 steps every t seconds and wraps it back
 * to 0 after it reaches 1.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using System.Linq;

public class AfterImage : MonoBehaviour
{
    /// <summary>
    /// OnValueChanged makes inspector edits of the scrubber refresh the visible frame right away.
    /// </summary>
    [Range(0, 1), OnValueChanged("UpdateActiveFrame")]
    public float scrubber = 0;
    public float timer = 0;
    public float t = 1;
    public bool looping;
    public List<GameObject> frames;

    private void Start()
    {
    }
    private void FixedUpdate()
    {
        // timer holds the fixedTime of the last step, so with t = 1 the scrubber moves once per
        // second.
        if (looping && Time.fixedTime - timer > t)
        {

            if (scrubber >= 1)
            {
                scrubber = 0;
            }
            else
            {
                scrubber += 0.01f;
            }

            UpdateActiveFrame();
            timer = Time.fixedTime;
        }
    }

    bool IsThisInteger(float myFloat)
    {
        return Mathf.Approximately(myFloat, Mathf.RoundToInt(myFloat));
    }

    public void UpdateActiveFrame()
    {
        SetActiveFrame(scrubber);
    }

    public void SetActiveFrame(float percent)
    {
        int l = frames.Count;
        // Flooring over 0..Count gives each frame an equal share; a percent of 1 yields Count,
        // which is clamped to the last frame.
        int activeFrame = Mathf.Min(Mathf.FloorToInt(Mathf.Lerp(0, l, percent)), l - 1);

        // Example: with 4 frames, a percent of 0.6 gives Lerp 2.4, which floors to 2, so only
        // frames[2] stays active. An empty list gives -1 and the loop does nothing.
        for (int i = 0; i < l; i++)
        {
            frames[i].SetActive(i == activeFrame);
        }
    }

    public void SetFrames(GameObject[] newFrames)
    {
        frames = newFrames.ToList();
    }
}
