/*
 * Runs in both edit and play mode, and finds and caches the CinemachineBrain among its children on
 * first use.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Playables;

[ExecuteAlways]
public class CutsceneDirector : MonoBehaviour
{

    public bool debugCamera;
    private Cinemachine.CinemachineBrain _b;
    private Cinemachine.CinemachineBrain brain
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed brain as missing, so it is
            // looked up again.
            if (!_b)
            {
                _b = GetComponentInChildren<Cinemachine.CinemachineBrain>();
            }
            return _b;
        }
    }
}
