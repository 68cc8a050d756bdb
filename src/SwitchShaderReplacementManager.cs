/*
 * Holds an inspector-edited list of material and shader pairs.
 */
using UnityEngine;

public class SwitchShaderReplacementManager:MonoBehaviour
{
    public MaterialShaderPair[] pairs;

    void Awake()
    {
    }
}

/// <summary>
/// Serializable, so each pair shows and saves in the inspector.
/// </summary>
[System.Serializable]
public class MaterialShaderPair
{
    public Material material;
    public Shader shader;
}
