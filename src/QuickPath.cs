/*
 * Moves this object back and forth along its local forward axis for as long as the coroutine runs.
 * Each cycle steps forward for moveTime seconds, waits waitTime, steps back the same distance and
 * waits again.
 */
using PelbeLia;
using System.Collections;
using UnityEngine;

public class QuickPath : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float moveTime = 2f;
    public float waitTime = 1f;

    void Start()
    {
        StartCoroutine(MoveRoutine());
    }


    IEnumerator MoveRoutine()
    {
        while (true)
        {
            float t = 0;
            while(t < moveTime)
            {
                // Each step covers moveSpeed times the fixed step. With the defaults of 5 and 2
                // and a 0.02 step, 100 steps move the object 10 units each way.
                transform.Translate(Vector3.forward * Time.fixedDeltaTime * moveSpeed);
                t += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForSeconds(waitTime);
            t = 0;

            while (t < moveTime)
            {
                transform.Translate(-Vector3.forward * Time.fixedDeltaTime * moveSpeed);
                t += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForSeconds(waitTime);
            
        }
        
    }
}
