using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Renders every shell in the asset lists to a 512x512 PNG. In adjustment mode it instead shows one
/// shell at a time so its icon transform can be tuned.
/// </summary>
public class IconGenerator : MonoBehaviour
{
    public static Camera cam;
    public float waitTime = 0.2f;
    public bool adjustmentMode;
    public GameObject adjustmentItem;
    [NaughtyAttributes.ReadOnly]
    public ShellStats shellStats;
    public bool previous, next;

    /// <summary>
    /// This is set in Awake and is never cleared by this class.
    /// </summary>
    public static bool active;
    public AssetListCollection assetListCollection;
    /// <summary>
    /// A value of -1 exports the whole list; any other value exports only the entry at that index.
    /// </summary>
    public int solo = -1;
    public Vector3 weaponRotation;
    void Awake()
    {
        active = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        cam = GetComponentInChildren<Camera>();
        // Icons are rendered with the global caustics brightness at zero.
        Shader.SetGlobalFloat("_CausticsBrightness", 0);
        if (adjustmentMode)
        {
            StartCoroutine(Adjust());
        }
        else
        {
            StartCoroutine(ExportItems());
        }
    }

    /// <summary>
    /// This never returns on its own, so it runs until the coroutine is stopped or the object is
    /// disabled or destroyed.
    /// </summary>
    IEnumerator Adjust()
    {
        cam.clearFlags = CameraClearFlags.SolidColor;
        int i = 0;
        var list = GetList();
        while (true)
        {
            // Indices wrap around: next from the last index goes to 0, and previous from 0 goes to
            // the last index.
            if (next)
            {
                if (i >= GetList().Length - 1)
                    i = 0;
                else i++;
            }
            else if (previous)
            {
                if (i <= 0)
                    i = GetList().Length - 1;
                else i--;
            }

            Shell unitySelected = list[i];
            GameObject newGO = Instantiate(unitySelected.gameObject, Vector3.zero, Quaternion.identity);
            unitySelected = newGO.GetComponent<Shell>();
            unitySelected.view.SetProperty("_ShineAmount", 0);
            newGO.transform.localScale = Vector3.one;
            adjustmentItem = GetList()[i].gameObject;
            shellStats = unitySelected.stats;
            newGO.name = GetList()[i].gameObject.name;
            Entity unityEntity = newGO.GetComponent<Entity>();
            Animator animator =  newGO.GetComponent<Animator>();
            // The animator is removed so it cannot move the copy away from the icon transform set
            // below.
            if (animator)
            {
                Destroy(animator);
            }
            // Both toggles are cleared so that one click advances exactly one item.
            next = false;
            previous = false;
            this.transform.position = unitySelected.GetCenter();
            // The transform is reapplied every frame from the listed shell's stats, so edits to
            // those stats show live. This only happens when the copy has an Entity.
            while (!next && !previous)
            {
                if (unityEntity)
                {
                    newGO.transform.position = GetList()[i].stats.iconPosition;
                    newGO.transform.eulerAngles = GetList()[i].stats.iconEulerAngles;
                    newGO.transform.localScale = Vector3.one * GetList()[i].stats.iconLocalScale;
                }
                yield return null;
            }

            Destroy(newGO);
        }
    }
    IEnumerator ExportItems()
    {
        yield return new WaitForSeconds(1f);
        var list = GetList();
        for (int i = 0; i < list.Length; i++)
        {
            // When solo is set, the loop jumps straight to that index and stops after that single
            // export.
            if (solo > -1)
            {
                i = solo;
            }
            Shell unitySelected = list[i];
            // Empty slots in the list are skipped.
            if (unitySelected == null)
            {
                if (solo > -1)
                {
                    yield break;
                }
                continue;
            }
            GameObject newGO = Instantiate(unitySelected.gameObject, Vector3.zero, Quaternion.identity);
            unitySelected = newGO.GetComponent<Shell>();
            unitySelected.view.SetProperty("_ShineAmount", 0);
            newGO.transform.localScale = Vector3.one;
            Animator mainAnimator = newGO.GetComponent<Animator>();
            if (mainAnimator)
            {
                Destroy(mainAnimator);
            }
            newGO.name = unitySelected.gameObject.name;
            if (unitySelected == null)
            {
                Destroy(newGO);
            }
            else
            {
                // The camera rig moves to the item's center, then the item takes its stored icon
                // position, rotation and uniform scale.
                this.transform.position = unitySelected.GetCenter();
                newGO.transform.position = unitySelected.stats.iconPosition;
                newGO.transform.eulerAngles = unitySelected.stats.iconEulerAngles;
                newGO.transform.localScale = Vector3.one * unitySelected.stats.iconLocalScale;
                // Several frames pass before capture so the new transform and the shine change are
                // rendered.
                yield return null;
                yield return null;
                yield return null;
                yield return null;
                yield return null;
                // The file is named after displayName, so shells that share a display name
                // overwrite each other's icon. WriteAllBytes throws if the ShellIcons folder does
                // not exist.
                SaveScreenshotToFile("Assets/Resources/ShellIcons/" + unitySelected.stats.displayName + ".png");
                Destroy(newGO);

                yield return new WaitForSeconds(waitTime);
            }
            if (solo > -1)
            { 
                yield break; 
            }
        }
    }
    public static Texture2D TakeScreenShot()
    {
        return Screenshot();
    }
    /// <summary>
    /// Renders the static camera into a new 512x512 render texture with a 32-bit depth buffer and
    /// reads the result back as ARGB32. cam is only assigned in Start, so calling this earlier
    /// fails.
    /// </summary>
    static Texture2D Screenshot()
    {
        int width = 512;
        int height = 512;
        RenderTexture renderTexture = new RenderTexture(width, height, 32);

        // Grab the camera and render to the render texture;
        Camera thisCam = cam;
        // This will cause anything the camera 'sees' to be rendered into the this.renderTexture 
        thisCam.targetTexture = renderTexture;

        // Create a destination texture;
        Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, false);

        //now the camera and render texture have been setup, i can call the render funcution to render what the camera sees
        // to the render texture. This will cause OnRenderImage to fire
        thisCam.Render();

        // We should now have whatever the camera sees in this.renderTexture. Time to read the pixels.
        // make this . renderTexture the 'active' one
        RenderTexture.active = renderTexture;

        //ReadPixels is a texture2D function that reads pixels from the active texture slot into the texture , 
        // i need to set the active texture to be this.renderTexture ( by default the back buffer is active during update)
        result.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
        result.Apply();

        // null cameras target texture and active again. let things get back to normal.
        // more notes: this is here because, the texture bit was being written to by is the camera, so we need to null it out
        // so it can be rendered normally. Further, we are going to be doing this alot, over and over and over. NOT nulling, and reusing causes
        // it to crash or corrupt by texture being written to by the camera and you get a crash. Always good to clean up so you can preform
        // successive renders that are the same.
        thisCam.targetTexture = null;
        RenderTexture.active = null;
        // A new render texture is allocated on every call, so each one is destroyed here.
        Destroy(renderTexture);

        return result;
    }
    /// <summary>
    /// The returned texture is not destroyed here; the caller owns it.
    /// </summary>
    public static Texture2D SaveScreenshotToFile(string fileName)
    {
        Texture2D screenshot = Screenshot();
        byte[] bytes = screenshot.EncodeToPNG();
        System.IO.File.WriteAllBytes(fileName, bytes);
        return screenshot;
    }

    /// <summary>
    /// Listed shells come first, then unlisted ones, and solo and the adjustment index follow that
    /// order. A new array is built on every call.
    /// </summary>
    public Shell[] GetList()
    {
        List<Shell> allShells = new List<Shell>();
        allShells.AddRange(assetListCollection.shells.ToArray());
        allShells.AddRange(assetListCollection.unlistedShells.ToArray());
        return allShells.ToArray();
    }
}
