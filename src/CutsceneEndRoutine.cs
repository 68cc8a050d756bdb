/*
 * Base end-of-cutscene hook whose default coroutine ends at once; subclasses override it.
 */
using System.Collections;
using UnityEngine;

public class CutsceneEndRoutine : MonoBehaviour
{
    public virtual IEnumerator EndOfSceneRoutine()
    {
        yield break;
    }
}
