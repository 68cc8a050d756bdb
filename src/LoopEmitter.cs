using UnityEngine;

//plays a loop tied to this gameobject while it is enabled
public class LoopEmitter : MonoBehaviour {
    public string loopEvent;
    /// <summary>
    /// The transform ties the loop's position and lifetime to this object.
    /// </summary>
    private void OnEnable() {
        AudioManager.StartLoop(loopEvent,transform);
    }

    private void OnDisable() {
        AudioManager.StopLoop(loopEvent, transform);
    }
}
