/*
 * Holds caustics and camera fade settings as public static fields, so every caller sees one shared
 * copy with no instance or accessor in between.
 */
using UnityEngine;

public static class CausticsGlobals
{
    /// <summary>
    /// Left unset, this struct defaults to all zeros rather than the identity matrix, and the
    /// texture below defaults to null.
    /// </summary>
    public static Matrix4x4 _causticsMatrix;
    public static Texture2D _causticsTexture;
    public static float _causticsTiling;
    public static Color _causticsColor;
    public static float _causticsDistortion;
    public static float _causticsSpeed;
    public static float _causticsFalloff;
    public static float _causticsBrightness;
    public static float _causticsHeight;
    public static float _causticsDepth;
    public static float _causticsShallowsBias;
    public static float _causticsLightWrap;
    public static float _steppedTimeScale;
    public static float _caustics_SplitDistance;
    public static float _caustics_MaxCameraDistance;
    public static float _cameraFadeDistance;
    public static float _cameraFadeOffset;
    public static Vector4 _kelpGlowDir;
}
