/*
 * Captures a 1024 by 1024 image from a camera and saves it as a PNG asset. Screenshot renders once
 * into a temporary render texture and copies its pixels into a new texture. SaveScreenshotToFile
 * encodes that texture and writes it to disk.
 */
using UnityEngine;
using NaughtyAttributes;
using System.IO;

public class DistanceCardGenerator : MonoBehaviour
{

    public Camera cam;
    public GameObject target;

    public string outputName = "";
    void Awake()
    {
        cam = GetComponentInChildren<Camera>();
        
    }
    Texture2D Screenshot ()
    {
        int width = 1024;
        int height = 1024;
        
        // setup cam
        RenderTexture rt = new RenderTexture(width, height, 32);
        Camera cam = this.cam;
        cam.targetTexture = rt;
        Texture2D cardTex = new Texture2D(width, height, TextureFormat.ARGB32, false);

        cam.Render();

        // render and save screenshot
        RenderTexture.active = rt;
        // ReadPixels copies from RenderTexture.active, which is why rt is made active first.
        cardTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        cardTex.Apply();

        
        cam.targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(rt);

        return cardTex;
    }

    [Button("Capture Card Texture")]
    public Texture2D SaveScreenshotToFile()
    {
        var location = "";
        if(outputName.Length > 0)
        {
            // A non-empty outputName names the file; otherwise the target's name is used, so a
            // target named Boulder gives Boulder.png.
            location = "Assets/Resources/DistanceCardAssets/" + outputName + ".png";
        }
        else
        {
            location = "Assets/Resources/DistanceCardAssets/" + target.name + ".png";
        }
        
        var cardTex = this.Screenshot();
        var bytes = cardTex.EncodeToPNG();
        File.WriteAllBytes(location, bytes);

        

        return cardTex;
    }
}
