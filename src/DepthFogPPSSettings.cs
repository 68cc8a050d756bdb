/*
 * Declares the inspector-editable parameter set for a Post Processing Stack v2 effect. The
 * PostProcess attribute binds these settings to DepthFogPPSRenderer, which runs at the
 * BeforeTransparent injection point and is listed in the volume menu as LayeredFog. Each field is
 * a ParameterOverride that volumes blend, so the renderer sees blended values rather than these
 * initializers directly. Besides fog, the set carries colors for terrain and algae, lighting and
 * ambient colors, caustics, culling scalars and two enum presets for ambience and reverb zones.
 * Every field uses NaughtyAttributes' OnValueChanged naming one method, ValueChange, so inspector
 * edits all go to that single callback.
 */
using System;
using NaughtyAttributes;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Serializable lets Unity store the settings in a profile asset, and the final true in PostProcess
/// lets the effect also render in the Scene view.
/// </summary>
[Serializable]
[PostProcess(typeof(DepthFogPPSRenderer), PostProcessEvent.BeforeTransparent, "LayeredFog", true)]
public sealed class DepthFogPPSSettings : PostProcessEffectSettings
{
    /// <summary>
    /// Private and without SerializeField, so Unity does not save this LightController reference in
    /// the profile; it starts as null.
    /// </summary>
    LightController controller = null;

    /// <summary>
    /// As with every field here, the initializer sets only value and leaves overrideState false, so
    /// a volume feeds this parameter into blending only after its override box is ticked. With no
    /// ColorUsage attribute, this color gets the default picker, with alpha and without HDR.
    /// </summary>
    [OnValueChanged("ValueChange")]
    public ColorParameter _SandColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    public ColorParameter _SandShadowColor = new ColorParameter { value = Color.black };

    /// <summary>
    /// ColorUsage(false, true) hides alpha and opens an HDR picker, so channels may exceed 1. The
    /// default is written as bytes over 255, for example 40 / 255f ≈ 0.157 for red.
    /// </summary>
    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _SandFresnelColor = new ColorParameter { value = new Color(40 / 255f, 149 / 255f, 241 / 255f) };

    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _GrassColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _RockColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _RockFresnelColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _AlgaeColorA1 = new ColorParameter { value = new Color(130 / 255f, 180 / 255f, 100 / 255f) };

    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _AlgaeColorA2 = new ColorParameter { value = new Color(132 / 255f, 171 / 255f, 123 / 255f) };

    /// <summary>
    /// 248f / 255 divides a float by an int, so it gives the same float (≈ 0.973) as the 255f form
    /// used in the other channels.
    /// </summary>
    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _AlgaeColorB1 = new ColorParameter { value = new Color(248f / 255, 200 / 255f, 13 / 255f) };

    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _AlgaeColorB2 = new ColorParameter { value = new Color(238 / 255f, 190 / 255f, 82 / 255f) };

    [OnValueChanged("ValueChange")]
    [ColorUsage(false, true)]
    public ColorParameter _GrassColorB = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    public FloatParameter _GrassColorBIntensity = new FloatParameter { value = 0.07f };

    [OnValueChanged("ValueChange")]
    public FloatParameter _GrassCurrentSpeed = new FloatParameter { value = 2.0f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Fog Color")]
    [ColorUsage(false, true)]
    public ColorParameter _FogColor = new ColorParameter { value = Color.white };

    /// <summary>
    /// Both fog distances start at 1, so a fresh profile begins with the two values equal.
    /// </summary>
    [OnValueChanged("ValueChange")]
    [Tooltip("Fog Distance")]
    public FloatParameter _FogDistance = new FloatParameter { value = 1f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Fog Distance")]
    public FloatParameter _FogMaxDistance = new FloatParameter { value = 1f };
    
    [OnValueChanged("ValueChange")]
    [Tooltip("Light Color")]
    public ColorParameter _LightColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Light Intensity")]
    public FloatParameter _LightIntensity = new FloatParameter { value = 1f };
    
    [OnValueChanged("ValueChange")]
    [Tooltip("Light Color")]
    [ColorUsage(false, true)]
    public ColorParameter _AmbientSkyColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Light Color")]
    [ColorUsage(false, true)]
    public ColorParameter _AmbientEquatorColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Light Color")]
    [ColorUsage(false, true)]
    public ColorParameter _AmbientGroundColor = new ColorParameter { value = Color.white };
    
    [OnValueChanged("ValueChange")]
    [Tooltip("Light Color")]
    [ColorUsage(false, true)]
    public ColorParameter _SkyboxSkyColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Light Color")]
    [ColorUsage(false, true)]
    public ColorParameter _SkyboxEquatorColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Caustics")]
    public FloatParameter _CausticsTiling = new FloatParameter { value = 0.5f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Caustics")]
    public FloatParameter _CausticsSpeed = new FloatParameter { value = 3f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Caustics")]
    public FloatParameter _CausticsBrightness = new FloatParameter { value = 2f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    [ColorUsage(false, true)]
    public ColorParameter _SurfaceColor = new ColorParameter { value = Color.white };

    /// <summary>
    /// This is the only color here with ColorUsage(true, true), so its picker shows alpha as well
    /// as HDR.
    /// </summary>
    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    [ColorUsage(true, true)]
    public ColorParameter _GodRayColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    [ColorUsage(false, true)]
    public ColorParameter _PortraitColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public FloatParameter _EnviroReflectionIntensity = new FloatParameter { value = 1.0f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public FloatParameter _UmamiCrystalGlowIntensity = new FloatParameter { value = 1f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public BoolParameter _IsAirPocket = new BoolParameter { value = false };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public BoolParameter _UseOcclusionCulling = new BoolParameter { value = false };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public ColorParameter _OceanSurfaceCookieColor = new ColorParameter { value = Color.white };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public FloatParameter defaultCullDistance = new FloatParameter { value = 500f };

    /// <summary>
    /// Range(0, 1) limits the inspector slider to that span but does not clamp values assigned from
    /// code; this scalar and the one below both start at 0.5.
    /// </summary>
    [OnValueChanged("ValueChange")]
    [Range(0f, 1f)]
    [Tooltip("Miscellaneous")]
    public FloatParameter switchCullDistanceScalar = new FloatParameter { value = .5f };

    [OnValueChanged("ValueChange")]
    [Range(0f, 1f)]
    [Tooltip("Miscellaneous")]
    public FloatParameter switchShadowDistanceScalar = new FloatParameter { value = .5f };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public FloatParameter _Glowstick = new FloatParameter { value = 0f };

    /// <summary>
    /// Defaults to (0, -1, 0), a unit vector pointing straight down the negative Y axis.
    /// </summary>
    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public Vector3Parameter _sunAngle = new Vector3Parameter { value = new Vector3(0.0f, -1.0f, 0.0f) };

    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public Vector3Parameter YappHsv = new Vector3Parameter { value = new Vector3(0.0f, 0.0f, 0.0f) };

    [OnValueChanged("ValueChange")]
    [Tooltip("Fog Distance")]
    public FloatParameter _tideLine = new FloatParameter { value = -10000f };

    /// <summary>
    /// The enum presets use the nested override classes below. The base
    /// ParameterOverride&lt;T&gt;.Interp snaps to the target value once the blend factor is above
    /// 0, so during volume blending these switch presets rather than fade between them.
    /// </summary>
    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public AmbiencePreset ambiencePreset = new AmbiencePreset { value = Ambience.Default };
    
    [OnValueChanged("ValueChange")]
    [Tooltip("Miscellaneous")]
    public ReverbZonePreset reverbZonePreset = new ReverbZonePreset { value = ReverbZone.Default };
    /// <summary>
    /// Unity's serializer cannot store a generic class field, so each enum gets a concrete,
    /// Serializable subclass of ParameterOverride&lt;T&gt; with no extra members.
    /// </summary>
    [Serializable]
    public sealed class AmbiencePreset : ParameterOverride<Ambience> { }
    [Serializable]
    public sealed class ReverbZonePreset : ParameterOverride<ReverbZone> { }

    /// <summary>
    /// Unity saves enums by their integer value, so Default through NCLower take 0 to 9 in order.
    /// Inserting a name before NCLower would shift the later numbers and change what saved profiles
    /// select, while appending after NCLower gives 10.
    /// </summary>
    public enum Ambience
    {
        [InspectorName("Default")]
        Default,
        [InspectorName("Unfathom")]
        Unfathom,
        [InspectorName("Caves")]
        Caves,
        [InspectorName("Coastal")]
        Coastal,
        [InspectorName("UnfathomWakeup")]
        UnfathomWakeup,
        [InspectorName("TrashIslandDescent")]
        TrashIslandDescent,
        [InspectorName("Facility")]
        Facility,
        [InspectorName("Grove")]
        Grove,
        [InspectorName("NCUpper")]
        NCUpper,
        [InspectorName("NCLower")]
        NCLower,
        /// <summary>
        /// Pinned to 1000, so None keeps its stored value however many entries are added above it.
        /// </summary>
        [InspectorName("None")]
        None=1000
    }
    /// <summary>
    /// Same layout as Ambience: Default is 0 and SBC is 12. The InspectorName labels match the
    /// member names, so renaming a member does not change the shown label unless its attribute is
    /// edited too.
    /// </summary>
    public enum ReverbZone
    {
        [InspectorName("Default")]
        Default,
        [InspectorName("HallSmall")]
        HallSmall,
        [InspectorName("CaveSmallSurface")]
        CaveSmallSurface,
        [InspectorName("CaveSmall")]
        CaveSmall,
        [InspectorName("Hall")]
        Hall,
        [InspectorName("DefaultSurface")]
        DefaultSurface,
        [InspectorName("Cave")]
        Cave,
        [InspectorName("CaveSurface")]
        CaveSurface,
        [InspectorName("NCUpper")]
        NCUpper,
        [InspectorName("NCLower")]
        NCLower,
        [InspectorName("Coral")]
        Coral,
        [InspectorName("Grove")]
        Grove,
        [InspectorName("SBC")]
        SBC,
        /// <summary>
        /// None is 1000 here as well, so the None of Ambience and the None of ReverbZone store the
        /// same integer.
        /// </summary>
        [InspectorName("None")]
        None=1000
    }
}
