/*
 * Sets per-layer cull distances on the CameraController camera, once: in Awake if playOnAwake is
 * set, otherwise in Start. The inspector button runs it again.
 */
using UnityEngine;

public class LayerCullDistanceManager : MonoBehaviour {

    public const float cullDistanceScalar = 1.0f;
    public static float defaultCullDist = 500f;
    public float farCullingCullDist = 7000f;
    public int farCullingLayer = 29;
    public bool playOnAwake = false;

    void Awake () {
        if(this.playOnAwake == true) {
            this.UpdateCullDistances();
        }
    }

    void Start () {
        if(this.playOnAwake == false) {
            this.UpdateCullDistances();
        }
    }

    [NaughtyAttributes.Button]
    public void UpdateCullDistances () {
        if (CameraController.instance && CameraController.instance.cam) {
            float baseCullDist = defaultCullDist;
            // There is one entry per Unity layer. With the default values, layer 29 culls at 7000
            // and the other 31 layers at 500. farCullingLayer must lie in 0–31, and nothing
            // happens when there is no camera.
            float [] cullingDistances = new float [32];
            for(int i = 0; i < cullingDistances.Length; i ++) {
                cullingDistances[i] = baseCullDist;
            }
            cullingDistances [this.farCullingLayer] = this.farCullingCullDist;
            CameraController.instance.cam.layerCullDistances = cullingDistances;
        }
    }
}
