/*
 * Drives the scene's global look and sound from the DepthFogPPSSettings found on the post-process
 * layer. Start clones the main skybox and resolves those settings. In play mode it gets them from
 * the camera's layer; in edit mode it uses a scene CameraController or the debug profile.
 * LateUpdate runs in edit mode too and writes colours, ambient light, sun and caustics time to
 * global shader state each frame; in play mode it also moves the follow transforms and detects
 * air-pocket changes. A coroutine started in OnEnable spreads the slower updates over six frames
 * per loop: fog, algae, god rays, cull distances, ambience, reverb and distance culling.
 * SetAirPocket, also run on level load, swaps skybox and ocean objects and plays a short blur
 * fade.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using NaughtyAttributes;
using System.Runtime.CompilerServices;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using SCPE;

[ExecuteAlways]
public class LightController : MonoBehaviour
{
    #region Singleton Instance

    /// <summary>
    /// Assigned only in play mode by Awake, so edit-mode instances never register themselves.
    /// </summary>
    public static LightController instance;

    #endregion
    #region Shader Property Names

    /// <summary>
    /// Public because other code can use the same global name; it gets the followed position every
    /// play-mode frame.
    /// </summary>
    public const string playerPositionString = "PlayerPosition";
    private const string skyColorString = "SkyColor";
    private const string horizonColorString = "SkyHorizonColor";
    private const string groundColorString = "SkyGroundColor";
    private const string fogColorString = "_FogFarColor";
    private const string fogMidColorString = "_FogMidColor";
    private const string fogDensityString = "FogDensity";
    private const string fogMaxDensityString = "FogMaxDensity";
    private const string sandColorString = "SandColor";
    private const string sandFresnelColorString = "SandFresnelColor";
    private const string glowstickString = "_Glowstick";
    private const string sandShadowColorString = "SandShadowColor";
    private const string grassColorString = "GrassColor";
    private const string rockColorString = "RockColor";
    private const string rockFresnelColorString = "RockFresnelColor";
    private const string yappHsvString = "YappHsv";
    private const string algaeColorStringA1 = "AlgaeColorA1";
    private const string algaeColorStringA2 = "AlgaeColorA2";
    private const string algaeColorStringB1 = "AlgaeColorB1";
    private const string algaeColorStringB2 = "AlgaeColorB2";
    private const string tideLine = "TideLine";
    private const string grassColorBString = "GrassColorB";
    private const string grassColorBIntensityString = "GrassColorBIntensity";
    private const string grassCurrentSpeedString = "GrassCurrentSpeed";
    private const string oceanSurfaceCookieColorString = "OceanSurfaceCookieColor";

    #endregion
    #region Shader ID Caching

    // God Rays
    static int GODRAYS_ID = Shader.PropertyToID("GodRays");

    // Caustics
    static int CAUSTICS_MATRIX_ID = Shader.PropertyToID("_CausticsMatrix");
    static int TEXTURE_ID = Shader.PropertyToID("_CausticsTexture");
    static int TILING_ID = Shader.PropertyToID("_CausticsTiling");
    static int COLOR_ID = Shader.PropertyToID("_CausticsColor");
    static int DISTORTION_ID = Shader.PropertyToID("_CausticsDistortion");
    /// <summary>
    /// Despite the name, this receives the wrapped accumulated causticsTime, not the speed setting.
    /// </summary>
    static int SPEED_ID = Shader.PropertyToID("_CausticsTime");
    static int FALLOFF_ID = Shader.PropertyToID("_CausticsFalloff");
    static int BRIGHTNESS_ID = Shader.PropertyToID("_CausticsBrightness");
    static int CAUSTICS_HEIGHT_ID = Shader.PropertyToID("_CausticsHeight");
    static int CAUSTICS_DEPTH_ID = Shader.PropertyToID("_CausticsDepth");
    static int SHALLOWS_BIAS_ID = Shader.PropertyToID("_CausticsShallowsBias");
    static int LIGHT_WRAP_ID = Shader.PropertyToID("_CausticsLightWrap");


    static int TIMESCALE_ID = Shader.PropertyToID("TimeScale");
    static int SURFACECOLOR_ID = Shader.PropertyToID("SurfaceColor");
    static int OCEANSURFACECOOKIECOLOR_ID = Shader.PropertyToID("OceanSurfaceCookieColor");
    static int PORTRAITCOLOR_ID = Shader.PropertyToID("PortraitColor");
    static int UMAMICRYSTALGLOW_ID = Shader.PropertyToID("UmamiCrystalGlow");

    #endregion

    /// <summary>
    /// Accumulated caustics clock. It is zeroed in Awake during play, advanced and wrapped in
    /// LateUpdate, and published through SPEED_ID.
    /// </summary>
    [HideInInspector] public float causticsTime;

    /// <summary>
    /// Play-mode copy of mainSkybox, so runtime changes never touch the asset. SetAirPocket
    /// switches back to it when leaving an air pocket.
    /// </summary>
    Material skybox;
    [BoxGroup("References")] public PostProcessLayer layer;
    [BoxGroup("References")] public Light sun;
    [BoxGroup("References")] public CausticsController caustics;
    [BoxGroup("References")] public ParticleSystem godRays;
    [BoxGroup("References")] public ParticleSystem godRays_switch;

    /// <summary>
    /// Null until Start resolves it. While it is null, LateUpdate returns at once and each
    /// coroutine stage skips its work.
    /// </summary>
    DepthFogPPSSettings settings;
    [BoxGroup("Debug")] public PostProcessProfile debugProfile;
    /// <summary>
    /// In edit mode, lets Start take settings from a scene CameraController's layer in preference
    /// to debugProfile.
    /// </summary>
    [BoxGroup("Debug")] public bool debugUpdate;

    /// <summary>
    /// Moved each play frame to the cutscene puppet, the ragdoll of a dead player, or the player.
    /// </summary>
    [BoxGroup("References")] public Transform followPlayer;
    [BoxGroup("References")] public Transform followViewport;

    [BoxGroup("References")] public Transform north;
    [BoxGroup("References")] public Transform surface;

    /// <summary>
    /// Start enables this camera and reads its orthographicSize to derive the global
    /// TextureProjectionSize.
    /// </summary>
    [BoxGroup("Trail Rendering")]
    public Camera snowCamera;
    [BoxGroup("Trail Rendering")]
    public ParticleSystem snowParticleRenderer;
    [BoxGroup("Trail Rendering")]
    public SpriteRenderer snowParticleSprite;

    #region Skybox

    /// <summary>
    /// When true, air-pocket changes also swap skybox, fog, ocean mesh and surface object; when
    /// false SetAirPocket leaves them alone.
    /// </summary>
    [BoxGroup("Skybox")] public bool useSurfaceSkybox;
    [BoxGroup("Skybox")] public Material surfaceSkybox;
    [BoxGroup("Skybox")] public Material mainSkybox;

    #endregion

    /// <summary>
    /// Bound globally as PainterlyTex at the end of Start, whichever settings branch ran.
    /// </summary>
    [BoxGroup("Global Properties")] public Texture painterlyTex;

    /// <summary>
    /// The coroutine calls UpdateCullDistances on this every loop, so it needs to be assigned for
    /// play mode.
    /// </summary>
    public LayerCullDistanceManager layerCullDistanceManager = null;

    private float lerpedFog = 0.01f;

    #region Ambience Flags

    /// <summary>
    /// Forces the first UpdateAmbience call to start a preset even when it equals the default None;
    /// reverbZoneInitialized does the same for reverb.
    /// </summary>
    private bool ambienceInitialized = false;
    public DepthFogPPSSettings.Ambience currAmbience = DepthFogPPSSettings.Ambience.None;
    private bool reverbZoneInitialized = false;
    public DepthFogPPSSettings.ReverbZone currReverbZone = DepthFogPPSSettings.ReverbZone.None;
    /// <summary>
    /// Makes Falling take effect only once per instance.
    /// </summary>
    private bool fallen = false;

    #endregion

    /// <summary>
    /// Limited to play mode so ExecuteAlways editor instances neither claim the singleton nor reset
    /// the clock.
    /// </summary>
    void Awake()
    {
        if (Application.isPlaying)
        {
            instance = this;
            causticsTime = 0;
        }
    }

    /// <summary>
    /// The level-load subscription is paired with the removal in OnDisable, so re-enabling doesn't
    /// add a second handler.
    /// </summary>
    void OnEnable() {
        if(Application.isPlaying) {
            GameManager.events.OnLevelLoadingComplete += SetAirPocket;
            StartCoroutine(UpdatePPSettingsRoutine());
        }
    }
    void OnDisable() {
        if (Application.isPlaying) {
            GameManager.events.OnLevelLoadingComplete -= SetAirPocket;
        }
    }

    void Start()
    {
        // Clone the skybox so that we don't overwrite original mat
        if (Application.isPlaying)
        {
            skybox = UnityEngine.Object.Instantiate(mainSkybox); // make a copy cuz we're changing values, don't wanna change project data
            RenderSettings.skybox = skybox;

            // Falls back to the camera's layer; this needs CameraController.instance to exist by
            // the time Start runs.
            if(layer == null) {
                layer = CameraController.instance.layer;
            }
            settings = layer.GetSettings<DepthFogPPSSettings>();

            snowCamera.enabled = true;
            // orthographicSize is half the view height, so scale * 2 is the full width covered.
            // Example: size 50 gives 1 / 100 = 0.01, mapping 100 world units to a 0..1 texture
            // range.
            float scale = snowCamera.orthographicSize;
            float texProjectionSize = 1 / (scale * 2);

            Shader.SetGlobalFloat("TextureProjectionSize", texProjectionSize); // multiply by scale * 2 if you want to use for something else other than trail renderer
        }

        else if (debugUpdate)
        {
            // Without a layer or a CameraController in the scene, settings stay null and
            // LateUpdate does nothing in the editor.
            if(!layer)
            {
                CameraController camDebug = FindObjectOfType<CameraController>();
                if(camDebug)
                {
                    layer = camDebug.layer;
                }
            }
            if(layer)
            {
                settings = layer.GetSettings<DepthFogPPSSettings>();
            }


        }
        else if(debugProfile != null)
        {
            // TryGetSettings leaves settings null when the profile has no DepthFogPPSSettings.
            debugProfile.TryGetSettings<DepthFogPPSSettings>(out settings);
        }

        Shader.SetGlobalTexture("PainterlyTex", painterlyTex);
    }

    #region Editor Things
    /// <summary>
    /// Inspector button that, outside play mode, reruns Start and then one LateUpdate so edited
    /// values show immediately.
    /// </summary>
    [Button]
    public void OnValueChanged()
    {
        if(!Application.isPlaying)
        {
            Start();
            LateUpdate();
        }
    }
    /// <summary>
    /// After clearing, a later edit-mode Start only finds settings through debugUpdate.
    /// </summary>
    [Button]
    public void ClearDebugProfile() {
        debugProfile = null;
    }
    #endregion

    /// <summary>
    /// Runs in the editor as well because of ExecuteAlways; the play-mode block is skipped there
    /// and only the shader and lighting writes apply.
    /// </summary>
    void LateUpdate() {
        
        if (settings == null) return;

        // Pausing returns before anything is written, so causticsTime also stops advancing.
        if (GameManager.instance != null && GameManager.instance.IsPaused()) return;

        if (Application.isPlaying) {

            #region Position / Rotation
            // Everything tied to the player waits until both the player and the camera controller
            // exist.
            if (Player.singlePlayer != null && CameraController.instance != null) {
                if(CameraController.instance.inCutscene && CutsceneContent.activePlayerPuppet) {
                    followPlayer.position = CutsceneContent.activePlayerPuppet.view.transform.position;
                } else {
                    followPlayer.position = Player.singlePlayer.dead && Player.singlePlayer.view.ragdoll != null ? Player.singlePlayer.view.ragdoll.transform.position: Player.singlePlayer.transform.position;
                }
                
                Shader.SetGlobalVector(playerPositionString, followPlayer.position);

                // Occlusion culling is toggled per area from the settings each frame.
                CameraController.instance.cam.useOcclusionCulling = settings._UseOcclusionCulling.value;

                followViewport.forward = Util.ZeroY(CameraController.instance.cam.transform.forward);
                if(CameraController.debugLockCamera) {
                    followViewport.position = CameraController.instance.cam.transform.position;
                } else {
                    followViewport.position = Player.singlePlayer.transform.position;
                }
                

                sun.transform.localEulerAngles = new Vector3(settings._sunAngle.value.x, settings._sunAngle.value.y, settings._sunAngle.value.z);

                // Keeps the surface object under the player at the current surfaceHeight, which
                // Falling can raise over time.
                surface.position = new Vector3(Player.singlePlayer.transform.position.x, surfaceHeight, Player.singlePlayer.transform.position.z);

                // True when the settings mark an air pocket or the player is above surfaceHeight.
                // Example: surfaceHeight 200 and player y 210 gives true.
                Player.inAirPocket = settings._IsAirPocket.value || Player.singlePlayer && Player.singlePlayer.transform.position.y > surfaceHeight;
                
                // SetAirPocket runs only on a change against the static wasInAirPocket, or once if
                // setFirstTimeAirPocket is still false; both are statics shared by every instance.
                if (wasInAirPocket != Player.inAirPocket || !setFirstTimeAirPocket) {
                    setFirstTimeAirPocket = true;
                    SetAirPocket();
                    caustics.UpdateCausticsAngle();
                }
            }
            // Sits outside the player check, so the god rays follow the sun on every play frame.
            godRays.transform.forward = sun.transform.forward;

            #endregion

            #region Secret God Rays Switch
            // Editor-only toggle; the coroutine reads previewSwitch to scale cull and shadow
            // distances.
            if (Application.isEditor && Input.GetKeyDown(KeyCode.Alpha0)) {
                FogRenderer.previewSwitch = !FogRenderer.previewSwitch;
            }
            #endregion
        }
        #region Shader Properties


        // Colours go through .linear before reaching shaders and ambient light, while sun.color
        // below takes the raw value.
        Shader.SetGlobalColor(skyColorString, settings._SkyboxSkyColor.value.linear);
        Shader.SetGlobalColor(horizonColorString, settings._SkyboxEquatorColor.value.linear);
        Shader.SetGlobalColor(groundColorString, settings._FogColor.value.linear);

        Shader.SetGlobalColor(sandColorString, settings._SandColor.value.linear);
        Shader.SetGlobalColor(sandShadowColorString, settings._SandShadowColor.value.linear);
        Shader.SetGlobalColor(sandFresnelColorString, settings._SandFresnelColor.value.linear);

        Shader.SetGlobalColor(grassColorString, settings._GrassColor.value.linear);
        Shader.SetGlobalColor(rockColorString, settings._RockColor.value.linear);

        Shader.SetGlobalFloat(tideLine, settings._tideLine);

        {

            RenderSettings.ambientSkyColor = settings._AmbientSkyColor.value.linear;
            RenderSettings.ambientEquatorColor = settings._AmbientEquatorColor.value.linear;
            RenderSettings.ambientGroundColor = settings._AmbientGroundColor.value.linear;

        }

        Shader.SetGlobalColor(oceanSurfaceCookieColorString, settings._OceanSurfaceCookieColor.value.linear);
        Shader.SetGlobalFloat(BRIGHTNESS_ID, settings._CausticsBrightness.value);

        Shader.SetGlobalColor(groundColorString, settings._FogColor.value.linear);

        sun.color = settings._LightColor.value;
        sun.intensity = settings._LightIntensity.value;
        // Below or at 0.1 intensity, shadows are turned off.
        sun.shadows = sun.intensity <= 0.1f ? LightShadows.None : LightShadows.Soft;


        // Advance time
        causticsTime += settings._CausticsSpeed.value * Time.deltaTime + Time.deltaTime;

        // Wrap period shrinks as tiling grows. Example: tiling 2 gives 5, so 5.02 becomes 0.02. A
        // tiling of 0 makes the period infinite and the clock never wraps.
        var reset = 10f / CausticsGlobals._causticsTiling;

        if (causticsTime > reset)
            causticsTime -= reset;

        Shader.SetGlobalFloat(SPEED_ID, causticsTime);
        Shader.SetGlobalColor(SURFACECOLOR_ID, settings._SurfaceColor.value.linear);
        sun.transform.localEulerAngles = settings._sunAngle.value;

        #endregion        
    }




    /// <summary>
    /// One loop spans six frames with a yield between stages. Each stage rechecks settings, and
    /// continue restarts from the top, which yields again before the first stage.
    /// </summary>
    IEnumerator UpdatePPSettingsRoutine()
    {
        while (true)
        {
            yield return null;

            if (!settings) continue;

            Shader.SetGlobalColor(GODRAYS_ID, settings._GodRayColor.value.linear);

            Shader.SetGlobalColor(fogColorString, settings._FogColor.value.linear); //underwater fog

            Shader.SetGlobalFloat(fogDensityString, settings._FogDistance.value);
            Shader.SetGlobalFloat(fogMaxDensityString, settings._FogMaxDistance.value);
            Shader.SetGlobalFloat(grassCurrentSpeedString, settings._GrassCurrentSpeed.value);

            RenderSettings.reflectionIntensity = settings._EnviroReflectionIntensity.value;

            Shader.SetGlobalFloat(glowstickString, settings._Glowstick.value);

            Shader.SetGlobalVector(yappHsvString, settings.YappHsv.value);

            yield return null;

            if (!settings) continue;

            Shader.SetGlobalColor(rockFresnelColorString, settings._RockFresnelColor.value.linear);
            Shader.SetGlobalColor(grassColorBString, settings._GrassColorB.value.linear);
            Shader.SetGlobalFloat(grassColorBIntensityString, settings._GrassColorBIntensity.value);

            Shader.SetGlobalColor(algaeColorStringA1, settings._AlgaeColorA1.value.linear);
            Shader.SetGlobalColor(algaeColorStringA2, settings._AlgaeColorA2.value.linear);
            Shader.SetGlobalColor(algaeColorStringB1, settings._AlgaeColorB1.value.linear);
            Shader.SetGlobalColor(algaeColorStringB2, settings._AlgaeColorB2.value.linear);

            Shader.SetGlobalFloat(UMAMICRYSTALGLOW_ID, settings._UmamiCrystalGlowIntensity.value);
            Shader.SetGlobalColor(PORTRAITCOLOR_ID, settings._PortraitColor.value.linear);
            yield return null;

            if (!settings) continue;

            // Uses 0.1 alpha as the threshold in both directions; exactly 0.1 leaves the particle
            // system in its current state.
            if (godRays.isPlaying)
            {
                if (settings._GodRayColor.value.linear.a < 0.1f)
                {
                    godRays.Stop();
                }
            }
            else
            {
                if (settings._GodRayColor.value.linear.a > 0.1f)
                {
                    godRays.Play();
                }
            }
            yield return null;

            if (!settings) continue;

            // With the editor preview switch on, the default cull distance is scaled. Example: 100
            // * 0.5 gives 50.
            if(Application.isEditor && FogRenderer.previewSwitch) {
                LayerCullDistanceManager.defaultCullDist = settings.defaultCullDistance.value * settings.switchCullDistanceScalar.value;
            } else {
                LayerCullDistanceManager.defaultCullDist = settings.defaultCullDistance.value;
            }
                


            layerCullDistanceManager.UpdateCullDistances();
            // Shadow distance is written only in preview mode; otherwise it is left as it was.
            if(Application.isEditor && FogRenderer.previewSwitch) {
                QualitySettings.shadowDistance = GlobalSettings.settings.defaultShadowDistance_activeValue * settings.switchShadowDistanceScalar.value;
            }
                

            yield return null;

            if (!settings) continue;

            UpdateAmbience();
            UpdateReverbZone();
            yield return null;

            // Runs without a settings check because it only depends on the player and the static
            // list.
            UpdateDistanceCulling();
        }
    }






    /// <summary>
    /// Calls DistanceCheck on every entry in the shared static list, and does nothing while no
    /// player exists.
    /// </summary>
    void UpdateDistanceCulling()
    {
        if (Player.singlePlayer == null) return;

        for (int i = 0; i < CULLABLE_OBJECTS.Count; i++)
        {
            CULLABLE_OBJECTS[i].DistanceCheck();
        }
    }

    #region Ambience

    /// <summary>
    /// Acts only when the preset changes or on the first call. It maps each preset to an FMOD
    /// ambience event path; unknown values are logged and leave the current ambience playing.
    /// </summary>
    private void UpdateAmbience()
    {
        if (settings.ambiencePreset.value != currAmbience || !ambienceInitialized)
        {
            ambienceInitialized = true;
            currAmbience = settings.ambiencePreset.value;
            switch (currAmbience)
            {
                case DepthFogPPSSettings.Ambience.Default:
                    AudioManager.StartAmbience("Ambience/Amb_Youtube");
                    break;
                case DepthFogPPSSettings.Ambience.Caves:
                    AudioManager.StartAmbience("Ambience/Amb_Cave_1");
                    break;
                case DepthFogPPSSettings.Ambience.Coastal:
                    AudioManager.StartAmbience("Ambience/Amb_Coastal");
                    break;
                case DepthFogPPSSettings.Ambience.Facility:
                    AudioManager.StartAmbience("Ambience/Amb_Facility");
                    break;
                case DepthFogPPSSettings.Ambience.Grove:
                    AudioManager.StartAmbience("Ambience/Amb_Grove");
                    break;
                case DepthFogPPSSettings.Ambience.NCLower:
                    AudioManager.StartAmbience("Ambience/Amb_NC_Lower");
                    break;
                case DepthFogPPSSettings.Ambience.NCUpper:
                    AudioManager.StartAmbience("Ambience/Amb_NC_Upper");
                    break;
                case DepthFogPPSSettings.Ambience.Unfathom:
                    AudioManager.StartAmbience("Ambience/Amb_Unfathom");
                    break;
                case DepthFogPPSSettings.Ambience.UnfathomWakeup:
                    AudioManager.StartAmbience("Ambience/Amb_WakeUp");
                    break;
                case DepthFogPPSSettings.Ambience.TrashIslandDescent:
                    AudioManager.StartAmbience("Ambience/Amb_Trash_Island_Descending_Loop");
                    // This preset also starts the one-time rise of surfaceHeight.
                    Falling();
                    break;
                case DepthFogPPSSettings.Ambience.None:
                    // None stops the ambience with a fade-out instead of starting an event.
                    AudioManager.StopAmbience(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    break;
                default:
                    PelbeLia.Teltavex.LogError("AMBIENCE NOT FOUND - Sam", null);
                    break;
            }
        }
    }

    /// <summary>
    /// Read every play frame for the surface position and the above-surface air-pocket test.
    /// </summary>
    [BoxGroup("References")]
    public float surfaceHeight = 200f;
    /// <summary>
    /// On the first call it jumps surfaceHeight to 2500, then tweens it to 6000 over 60 seconds.
    /// Later calls do nothing because fallen stays set.
    /// </summary>
    void Falling() {
        if(!fallen) {
            fallen = true;
            surfaceHeight = 2500f;
            DOTween.To(() => surfaceHeight, x => surfaceHeight = x, 6000.0f, 60f);
        }
        
    }

    #endregion

    #region ReverbZone
    /// <summary>
    /// Same change detection as UpdateAmbience, but None starts a dedicated snapshot and unknown
    /// values fall back to the default reverb.
    /// </summary>
    private void UpdateReverbZone()
    {
        if (settings.reverbZonePreset.value != currReverbZone || !reverbZoneInitialized)
        {
            currReverbZone = settings.reverbZonePreset.value;
            reverbZoneInitialized = true;
            switch (currReverbZone)
            {
                case DepthFogPPSSettings.ReverbZone.Default:
                    AudioManager.StartReverbZone("Snapshots/Default_Verb");
                    break;
                case DepthFogPPSSettings.ReverbZone.CaveSmall:
                    AudioManager.StartReverbZone("Snapshots/Cave_Verb_Small");
                    break;
                case DepthFogPPSSettings.ReverbZone.Cave:
                    AudioManager.StartReverbZone("Snapshots/Cave_Verb");
                    break;
                case DepthFogPPSSettings.ReverbZone.HallSmall:
                    AudioManager.StartReverbZone("Snapshots/Hall_Verb_Small");
                    break;
                case DepthFogPPSSettings.ReverbZone.Hall:
                    AudioManager.StartReverbZone("Snapshots/Hall_Verb");
                    break;
                case DepthFogPPSSettings.ReverbZone.DefaultSurface:
                    AudioManager.StartReverbZone("Snapshots/Default_Verb_Surface");
                    break;
                case DepthFogPPSSettings.ReverbZone.Coral:
                    AudioManager.StartReverbZone("Snapshots/Coral_Verb");
                    break;
                case DepthFogPPSSettings.ReverbZone.Grove:
                    AudioManager.StartReverbZone("Snapshots/Grove_Verb");
                    break;
                case DepthFogPPSSettings.ReverbZone.NCUpper:
                    AudioManager.StartReverbZone("Snapshots/New_Carcinia_Upper_Verb");
                    break;
                case DepthFogPPSSettings.ReverbZone.NCLower:
                    AudioManager.StartReverbZone("Snapshots/New_Carcinia_Lower_Verb");
                    break;
                case DepthFogPPSSettings.ReverbZone.CaveSurface:
                    AudioManager.StartReverbZone("Snapshots/Cave_Verb_Surface");
                    break;
                case DepthFogPPSSettings.ReverbZone.CaveSmallSurface:
                    AudioManager.StartReverbZone("Snapshots/Cave_Verb_Small_Surface");
                    break;
                case DepthFogPPSSettings.ReverbZone.None:
                    AudioManager.StartReverbZone("Snapshots/None");
                    break;
                default:
                    AudioManager.StartReverbZone("Snapshots/Default_Verb");
                    break;
            }
        }

    }
    #endregion

    #region AirPocket
    /// <summary>
    /// Static list shared by all instances; UpdateDistanceCulling walks it every coroutine loop.
    /// </summary>
    public static List<DistanceCull> CULLABLE_OBJECTS = new List<DistanceCull>();

    public GameObject oceanMesh;
    public static bool wasInAirPocket = false;
    public static bool setFirstTimeAirPocket = false;
    /// <summary>
    /// The fade runs on GUIManager's MonoBehaviour, so its lifetime follows that object rather than
    /// this one.
    /// </summary>
    private Coroutine jumpThroughWaterRoutine = null;
    public AnimationCurve oceanBlurCurve = null;

    /// <summary>
    /// Can run when nothing changed, because it is also hooked to level loading. Visuals and the
    /// blur fade happen first, then listeners and the player are told. wasInAirPocket is recorded
    /// last so LateUpdate stops seeing a change.
    /// </summary>
    void SetAirPocket() {
        if(Player.singlePlayer) {

            if (useSurfaceSkybox) {
                RenderSettings.skybox = Player.inAirPocket ? surfaceSkybox : skybox;
                RenderSettings.fog = Player.inAirPocket;

                if (oceanMesh)
                {
                    oceanMesh.SetActive(Player.inAirPocket);
                }

                surface.gameObject.SetActive(!Player.inAirPocket);
            }

            if (CameraController.instance.state != CameraController.CameraState.Cutscene) {

                // Stops any running fade so two routines never drive the blur weight at once.
                if (jumpThroughWaterRoutine != null) GUIManager.instance.StopCoroutine(jumpThroughWaterRoutine);
                jumpThroughWaterRoutine = GUIManager.instance.StartCoroutine(JumpThroughWaterRoutine());

            }

            GameManager.events.TriggerAirPocket(Player.inAirPocket);
            Player.singlePlayer.SetAirPocket();
            wasInAirPocket = Player.inAirPocket;
        }

    }

    /// <summary>
    /// Drives the blur volume's weight along oceanBlurCurve for about one second, then hides it.
    /// The last evaluated t can pass 1; for example, steps of 0.3 evaluate 1.2 before exiting.
    /// </summary>
    IEnumerator JumpThroughWaterRoutine() {

        GUIManager.instance.waterPP.gameObject.SetActive(true);
        GUIManager.instance.waterPP.weight = oceanBlurCurve.Evaluate(0);
        float t = 0;

        while(t < 1) {
            t += Time.deltaTime;
            GUIManager.instance.waterPP.weight = oceanBlurCurve.Evaluate(t);
            yield return null;
        }

        GUIManager.instance.waterPP.gameObject.SetActive(false);
    }
    #endregion
}
