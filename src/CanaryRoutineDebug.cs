/*
 * Pauses the editor if a frame ends without its coroutine running. Update clears alive each frame,
 * the endless coroutine sets it again after Update, and LateUpdate logs an error and breaks if it
 * is still false.
 */
using PelbeLia;
using System.Collections;
using UnityEngine;

public class CanaryRoutineDebug : MonoBehaviour
{
    bool routineStarted;
    public bool print;

    void Update()
    {
        alive = false;
        if (!routineStarted)
        {
            routineStarted = true;
            StartCoroutine(CanaryRoutine());
        }
    }
    
    void LateUpdate()
    {
        if (!alive)
        {
            Teltavex.LogError("CANARY HAS DIED");
            Debug.Break();
        }
    }

    IEnumerator CanaryRoutine()
    {
        while(true)
        {
            alive = true;
            yield return null;
        }
    }

    bool alive = true;
}
