/*
 * Runs each rendered camera image through mat; the static instance holds whichever component woke
 * last.
 */
using UnityEngine;
[ExecuteInEditMode]
public class FogEffect: MonoBehaviour
{
    public static FogEffect instance;
    public Material mat;

    void Awake()
    {
        instance = this;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, mat);
    }
}
