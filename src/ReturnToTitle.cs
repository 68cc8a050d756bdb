/*
 * Lets a scene object invoke RestartGameManager.ReturnToTitle through an instance method.
 */
using UnityEngine;

public class ReturnToTitle : MonoBehaviour
{
    public void RestartFromTitle()
    {
        RestartGameManager.ReturnToTitle();
    }
}
