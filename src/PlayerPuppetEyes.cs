/*
 * Updates the eye tracker every frame, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayerPuppetEyes : MonoBehaviour
{
    public EyeTracker eyeTracker;

    private void Update()
    {
        eyeTracker.UpdateEyes();
    }
}
