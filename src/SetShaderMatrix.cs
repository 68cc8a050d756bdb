/*
 * Can copy directionTransform's world-to-local matrix into the _TextureProjection matrix of mr's
 * material.
 */
using UnityEngine;
[ExecuteInEditMode]
public class SetShaderMatrix : MonoBehaviour
{
    public MeshRenderer mr;
    public Transform directionTransform;
    void Start()
    {
  
    }

  
    void Update()
    {
       
    }

    private void UpdateMatrix()
    {
        Matrix4x4 world2landing = directionTransform.worldToLocalMatrix;
        // Reading material gives this renderer its own material instance.
        mr.material.SetMatrix("_TextureProjection", world2landing);
    }
}
