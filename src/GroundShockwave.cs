/*
 * Drives a ground shockwave shader: Start puts the epicenter at this object's position and zeroes
 * the radius, then each physics step sets the radius to the rings' x scale times ringSize, so
 * scale 0.3 with size 100 gives radius 30.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GroundShockwave : MonoBehaviour
{
    public Transform ringsTF;
    public MeshRenderer groundMR;
    public float ringSize = 100;

    void Start()
    {
        if (groundMR)
        {
            // Edit mode writes the shared material; play mode uses material, a per-renderer copy.
            if (!Application.isPlaying)
            {
                groundMR.sharedMaterial.SetVector("_epicenter", transform.position);
                groundMR.sharedMaterial.SetFloat("_Radius1", 0.0f);
            }
            else
            {
                groundMR.material.SetVector("_epicenter", transform.position);
                groundMR.material.SetFloat("_Radius1", 0.0f);
            }
        }
    }

    void FixedUpdate()
    {
        if (groundMR)
        {
            if (!Application.isPlaying)
                groundMR.sharedMaterial.SetFloat("_Radius1", ringsTF.localScale.x * ringSize);
            else
                groundMR.material.SetFloat("_Radius1", ringsTF.localScale.x * ringSize);
        }
    }
}
