/*
 * Updates the eyes every late frame, in the editor too, and fires a blink trigger at random
 * intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ForceUpdateEyes : MonoBehaviour
{
    public EyeTracker eyeTracker;
    public Animator anim;
    const string blinkString = "Blink";

    private void OnEnable()
    {
        StartCoroutine(BlinkRoutine());
    }

    void LateUpdate()
    {
        eyeTracker.UpdateEyes();
    }

    IEnumerator BlinkRoutine()
    {
        while (true)
        {
            // Waits a random 2 to 6 seconds between blinks, for as long as the object stays
            // enabled.
            yield return new WaitForSeconds(Random.Range(2f, 6f));
            anim.SetTrigger(blinkString);
        }
    }
}
