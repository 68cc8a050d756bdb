/*
 * Every frame, edit mode included, copies var into global shader float id.
 */
using UnityEngine;

[ExecuteAlways]
public class GlobalShaderPropertyUpdater : MonoBehaviour
{
    public string id;
    public float var;
    void Update()
    {
        Shader.SetGlobalFloat(id, var);
    }
}
