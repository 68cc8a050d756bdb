/*
 * Publishes caustics settings as global shader values. On enable it copies the serialized fields
 * into CausticsGlobals and pushes each one to a Shader global through cached property IDs, so
 * every material reading these names shares one setup. The projection rotation is sent as a matrix
 * built from the inverse of this object's rotation, or of externalRotationReference's rotation
 * when that is set. UpdateCausticsAngle is public, so the angle can be re-sent without the rest.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CausticsController : MonoBehaviour
{

    /// <summary>
    /// IDs are resolved once when the type loads, so the setters below avoid string lookups.
    /// </summary>
    static int CAUSTICS_MATRIX_ID = Shader.PropertyToID("_CausticsMatrix");

    static int TEXTURE_ID = Shader.PropertyToID("_CausticsTexture");
    static int TILING_ID = Shader.PropertyToID("_CausticsTiling");
    static int COLOR_ID = Shader.PropertyToID("_CausticsColor");
    static int DISTORTION_ID = Shader.PropertyToID("_CausticsDistortion");

    static int SPEED_ID = Shader.PropertyToID("_CausticsSpeed");
    static int FALLOFF_ID = Shader.PropertyToID("_CausticsFalloff");
    static int BRIGHTNESS_ID = Shader.PropertyToID("_CausticsBrightness");

    static int CAUSTICS_HEIGHT_ID = Shader.PropertyToID("_CausticsHeight");
    static int CAUSTICS_DEPTH_ID = Shader.PropertyToID("_CausticsDepth");

    static int SHALLOWS_BIAS_ID = Shader.PropertyToID("_CausticsShallowsBias");
    static int LIGHT_WRAP_ID = Shader.PropertyToID("_CausticsLightWrap");
    static int TIMESCALE_ID = Shader.PropertyToID("TimeScale");

    static int RGB_SPLIT_DISTANCE_ID = Shader.PropertyToID("_Caustics_SplitDistance");
    static int RGB_SPLIT_CAMERA_DISTANCE_ID = Shader.PropertyToID("_Caustics_MaxCameraDistance");

    static int CAMERA_FADE_DISTANCE_ID = Shader.PropertyToID("CameraFadeDistance");
    static int CAMERA_FADE_OFFSET_ID = Shader.PropertyToID("CameraFadeOffset");

    /// <summary>
    /// Sent from CausticsGlobals._kelpGlowDir, which this component never assigns, so it carries
    /// whatever value the globals already hold.
    /// </summary>
    static int KELP_GLOW_DIR_ID = Shader.PropertyToID("KelpGlowDir");

    [Header("CAUSTICS SETTINGS")]
    [SerializeField] Texture2D causticsTexture;

    /// <summary>
    /// HDR color: ColorUsage(true, true) shows alpha and allows intensity above 1.
    /// </summary>
    [SerializeField, ColorUsage(true, true)]
    Color color = Color.white;

    [SerializeField, Range(0f, 3f)]
    float tiling = 0.75f;

    [SerializeField, Range(0f, 0.3f)]
    float distortion = 0.08f;

    [SerializeField, Range(0f, 10f)]
    float falloff = 2f;

    [Header("HEIGHT AND DEPTH")]
    [SerializeField]
    float causticsHeight = 10f;

    [SerializeField]
    float causticsDepth = -2f;


    [Header("LIGHT BEHAVIOR")]
    [SerializeField, Range(0.5f, 1f)]
    float shallowsBias = 0.6f;

    [SerializeField, Range(0f, 5f)]
    float lightWrap = 2.75f;

    /// <summary>
    /// Pushed as _Caustics_MaxCameraDistance, while rgb_SplitOffsetAmount becomes
    /// _Caustics_SplitDistance.
    /// </summary>
    [SerializeField]
    float rgb_DistanceFromCamera = 100f;
    [SerializeField]
    float rgb_SplitOffsetAmount = 0.5f;

    /// <summary>
    /// Only stored in CausticsGlobals; no shader value is sent for it here.
    /// </summary>
    [SerializeField]
    float steppedTimeScale = 3f;

    [SerializeField]
    float cameraFadeDistance = 50;
    [SerializeField]
    float cameraFadeOffset = 25f;

    [Header("OTHER SETTINGS")]
    [Tooltip("If empty uses this object's rotation for caustics projection")]
    [SerializeField] Transform externalRotationReference = null;

    /// <summary>
    /// With ExecuteInEditMode this also runs on enable or script reload in the editor, but editing
    /// fields alone does not reapply them.
    /// </summary>
    void OnEnable()
    {
        SetGlobalParameters();
    }

    /// <summary>
    /// Unity's bool check also treats a destroyed reference as missing and falls back to this
    /// transform.
    /// </summary>
    Quaternion GetRotation()
    {
        if (!externalRotationReference)
        {
            return transform.rotation;
        }
        else
        {
            return externalRotationReference.rotation;
        }
    }

    public void UpdateCausticsAngle()
    {
        // For a pure rotation the inverse equals its transpose and maps world directions into the
        // reference's local frame; a 90° yaw gives a -90° yaw matrix.
        Quaternion newRotation = Quaternion.Inverse(GetRotation());

        // Kept in CausticsGlobals as well, so code reading the globals sees the same matrix as the
        // shaders.
        CausticsGlobals._causticsMatrix = Matrix4x4.TRS(Vector3.zero, newRotation, Vector3.one);

        Shader.SetGlobalMatrix(CAUSTICS_MATRIX_ID, CausticsGlobals._causticsMatrix);
    }


    void SetGlobalParameters()
    {
        UpdateCausticsAngle();


        // Only logs; the missing texture is still stored and sent below.
        if (!causticsTexture)
        {
            PelbeLia.Teltavex.LogError("CausticsController.cs needs a texture");
        }

        CausticsGlobals._causticsTexture = causticsTexture;
        CausticsGlobals._causticsTiling = tiling;
        CausticsGlobals._causticsColor = color;
        CausticsGlobals._causticsDistortion = distortion;
        CausticsGlobals._causticsFalloff = falloff;
        CausticsGlobals._causticsHeight = causticsHeight;
        CausticsGlobals._causticsDepth = causticsDepth;
        CausticsGlobals._causticsShallowsBias = shallowsBias;
        CausticsGlobals._causticsLightWrap = lightWrap;

        CausticsGlobals._steppedTimeScale = steppedTimeScale;
        CausticsGlobals._caustics_SplitDistance = rgb_SplitOffsetAmount;
        CausticsGlobals._caustics_MaxCameraDistance = rgb_DistanceFromCamera;
        CausticsGlobals._cameraFadeDistance = cameraFadeDistance;
        CausticsGlobals._cameraFadeOffset = cameraFadeOffset;

        // The texture comes straight from the field, while the rest are read back from the
        // just-assigned CausticsGlobals, so both carry the same values.
        Shader.SetGlobalTexture(TEXTURE_ID, causticsTexture);
        Shader.SetGlobalFloat(TILING_ID, CausticsGlobals._causticsTiling);
        Shader.SetGlobalColor(COLOR_ID, CausticsGlobals._causticsColor);
        Shader.SetGlobalFloat(DISTORTION_ID, CausticsGlobals._causticsDistortion);
        Shader.SetGlobalFloat(FALLOFF_ID, CausticsGlobals._causticsFalloff);

        Shader.SetGlobalFloat(CAUSTICS_HEIGHT_ID, CausticsGlobals._causticsHeight);
        Shader.SetGlobalFloat(CAUSTICS_DEPTH_ID, CausticsGlobals._causticsDepth);

        Shader.SetGlobalFloat(SHALLOWS_BIAS_ID, CausticsGlobals._causticsShallowsBias);
        Shader.SetGlobalFloat(LIGHT_WRAP_ID, CausticsGlobals._causticsLightWrap);

        Shader.SetGlobalFloat(RGB_SPLIT_DISTANCE_ID, CausticsGlobals._caustics_SplitDistance);
        Shader.SetGlobalFloat(RGB_SPLIT_CAMERA_DISTANCE_ID, CausticsGlobals._caustics_MaxCameraDistance);

        Shader.SetGlobalFloat(CAMERA_FADE_DISTANCE_ID, CausticsGlobals._cameraFadeDistance);
        Shader.SetGlobalFloat(CAMERA_FADE_OFFSET_ID, CausticsGlobals._cameraFadeOffset);

        Shader.SetGlobalVector(KELP_GLOW_DIR_ID, CausticsGlobals._kelpGlowDir);
    }




}
