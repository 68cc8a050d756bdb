/*
 * Drives the visual and audio side of an entity: it lazily finds the parent Entity, its child
 * Animator and its body renderers, then turns flash, hit-pause, sound and animation-event requests
 * into renderer, animator, particle and FMOD calls. ManagedUpdate is the per-frame entry point and
 * must be called from outside, since this class defines no Update. Each frame it decays the
 * emission flash into one shared MaterialPropertyBlock, pushes that block to every renderer only
 * if something changed, freezes or restores the animator and active particle system for hit pause,
 * and moves cached one-shot sounds to the sound origin. The remaining public methods are mostly
 * thin handlers that forward to the entity, camera, player or audio manager, plus the grab-damage
 * logic for characters holding another entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.Rendering;
using FMOD;

public class EntityView : MonoBehaviour
{
  /// <summary>
  /// Filled by InitializeMeshes: in play mode an already assigned array is kept as is, otherwise it
  /// is rebuilt from active children with particle renderers and null entries removed.
  /// </summary>
  public Renderer[] renderers;

  /// <summary>
  /// One-shot instances started by PlaySoundForced, oldest first; CacheOneShotInstance releases the
  /// oldest once there are more than ONESHOTCACHEMAXSIZE.
  /// </summary>
  protected List<FMOD.Studio.EventInstance> currentOneShots = new List<FMOD.Studio.EventInstance>();
  protected const int ONESHOTCACHEMAXSIZE = 20;

  /// <summary>
  /// When set, every one-shot gets its "EntityVariant" parameter set to FMODVariantParam, which the
  /// inspector only shows while this is ticked.
  /// </summary>
  [SerializeField]
  private bool isFMODVariant;
  [SerializeField]
  [ShowIf("isFMODVariant")]
  private int FMODVariantParam;

  private Entity _entity { get; set; }

  /// <summary>
  /// Searched for once in the parents; the tried flag also caches a null result, so an Entity added
  /// to a parent later is never found.
  /// </summary>
  public virtual Entity entity
  {
    get
    {
      if (!triedGetEntity)
      {
        _entity = GetComponentInParent<Entity>();
        triedGetEntity = true;
      }

      return _entity;
    }
  }


  private Enemy _entityAsEnemy { get; set; }

  /// <summary>
  /// Cached like entity, and null whenever the entity is not an Enemy.
  /// </summary>
  protected virtual Enemy entityAsEnemy
  {
    get
    {
      if (!triedGetEntityAsEnemy)
      {
        _entityAsEnemy = entity as Enemy;
        triedGetEntityAsEnemy = true;
      }

      return _entityAsEnemy;
    }
  }

  private bool triedGetEntity { get; set; }
  private bool triedGetEntityAsEnemy { get; set; }

  /// <summary>
  /// Picks the first SkinnedMeshRenderer whose GameObject is active in the hierarchy, then any
  /// active one, else null. For [MeshRenderer active, SkinnedMeshRenderer inactive] it returns the
  /// MeshRenderer. It checks GameObject activity, not Renderer.enabled, so renderers hidden by
  /// SetVisible still count.
  /// </summary>
  public Renderer firstEnabledRenderer
  {
    get
    {
      if (renderers == null || renderers.Length == 0)
      {
        InitializeMeshes();
      }

      if (renderers.Length > 0)
      {
        for (int i = 0; i < renderers.Length; i++)
        {
          if (renderers[i] is SkinnedMeshRenderer &&
              renderers[i].gameObject.activeInHierarchy)
          {
            return renderers[i];
          }
        }

        for (int i = 0; i < renderers.Length; i++)
        {
          if (renderers[i].gameObject.activeInHierarchy)
          {
            return renderers[i];
          }
        }
      }

      return null;
    }
  }

  /// <summary>
  /// Returns the first SkinnedMeshRenderer whether or not it is active, else the first renderer.
  /// With no renderers it rescans the children on every call.
  /// </summary>
  public Renderer mainRenderer
  {
    get
    {
      if (renderers == null || renderers.Length == 0)
      {
        InitializeMeshes();
      }

      if (renderers.Length > 0)
      {
        for (int i = 0; i < renderers.Length; i++)
        {
          if (renderers[i] is SkinnedMeshRenderer)
          {
            return renderers[i];
          }
        }

        return renderers[0];
      }

      return null;
    }
  }

  private MaterialPropertyBlock _mpb;
  /// <summary>
  /// One block is shared by all renderers, so every property written through SetProperty reaches
  /// all of them with the same value.
  /// </summary>
  protected MaterialPropertyBlock mpb
  {
    get
    {
      if (_mpb == null)
      {
        _mpb = new MaterialPropertyBlock();
      }
      return _mpb;
    }
  }
  /// <summary>
  /// Set by each SetProperty overload and cleared by SetPropertyBlocks, so renderers are only
  /// touched on frames where a value changed.
  /// </summary>
  private bool isDirty;

  private Animator _anim { get; set; }
  private bool _hasAnim { get; set; }

  public bool hasAnim
  {
    get
    {
      if (!triedGetAnim)
      {
        TryGetAnim();
      }
      return _hasAnim;
    }
  }

  /// <summary>
  /// Searches this object and its children; the tried flag is set even when nothing is found, so a
  /// later added Animator is not picked up.
  /// </summary>
  private void TryGetAnim()
  {
    _anim = GetComponentInChildren<Animator>();
    _hasAnim = _anim != null;
    if (!_hasAnim)
    {
      _anim = null;
    }
    triedGetAnim = true;
  }

  public Animator anim
  {
    get
    {
      if (!triedGetAnim)
      {
        TryGetAnim();
      }
      return _anim;
    }
  }

  private bool triedGetAnim { get; set; }

  /// <summary>
  /// Enabled on every shared material in InitializeMeshes, which changes the material assets and so
  /// every object using them.
  /// </summary>
  protected const string Keyword = "_EMISSION";

  const string gradientScaleString = "_GradientScale";
  const string gradientOffsetString = "_GradientOffset";
  const string emissionColor = "_EmissionColor";
  const string maskedEmissionColor = "_MaskedEmissionColor";
  const string pulseIntensityString = "_PulseIntensity";
  const string blorpIntensityString = "_Blorp";

  /// <summary>
  /// Base colour that flashes fade from and return to.
  /// </summary>
  private Color startingEmissionColor = Color.black;
  public EntityViewSFXOverride SFXOverride;

  public ParticleSystem[] vfx;

  /// <summary>
  /// Index of the particle system last started by PlayVFX, or -1 for none; hit pause pauses it and
  /// ClearVFX clears it.
  /// </summary>
  int activeVFXIndex = -1;

  /// <summary>
  /// GetCachedCenterTop stores its value as an offset from the entity position, not as a world
  /// point.
  /// </summary>
  private bool hasCachedCenterTop;
  private Vector3 cachedCenterTop;

  protected virtual void Awake ()
  {
    InitializeMeshes();
  }

  protected virtual void Start ()
  {
  }

  /// <summary>
  /// After starting the new system it resumes the previous active one, so a system paused by hit
  /// pause is not left frozen when another takes over. Bad indices only log a warning.
  /// </summary>
  public void PlayVFX (int index)
  {
    if (index >= vfx.Length || index < 0 || vfx[index] == null)
    {
      Teltavex.LogWarning("Rowan: VFX index " + index + " does not exist on " + entity.name);
      return;
    }
    vfx[index].Play();
    UnpauseVFX(activeVFXIndex);
    activeVFXIndex = index;
  }
  /// <summary>
  /// Calling Play on a paused system resumes it; -1 is skipped by the index check.
  /// </summary>
  private void UnpauseVFX(int index)
  {
    if (index >= 0 && vfx[index] && vfx[index].isPaused)
    {
      vfx[index].Play();
    }
  }

  /// <summary>
  /// Does not change activeVFXIndex, so a stopped system can still be paused or cleared later.
  /// </summary>
  public void StopVFX (int index)
  {
    if (index >= vfx.Length || index < 0 || vfx[index] == null)
    {
      Teltavex.LogError("Rowan: VFX index " + index + " does not exist on " + entity.name);
      return;
    }
    vfx[index].Stop();
  }

  public void ClearVFX ()
  {
    if (activeVFXIndex >= 0 && vfx[activeVFXIndex])
    {
      vfx[activeVFXIndex].Clear();
    }
  }

  /// <summary>
  /// Uses the main renderer's bounds centre, then the union of all renderer bounds, then the
  /// transform position when there are no renderers.
  /// </summary>
  public virtual Vector3 GetCenter ()
  {
    if (mainRenderer != null)
    {
      return mainRenderer.bounds.center;
    }
    else if (renderers.Length > 0 && renderers[0] != null)
    {
      Bounds nb = renderers[0].bounds;

      for (int i = 0; i < renderers.Length; i++)
      {
        if (renderers[i] != null)
        {
          nb.Encapsulate(renderers[i].bounds);
        }
      }

      return nb.center;
    }
    else
    {
      return transform.position;
    }
  }

  /// <summary>
  /// Top middle of the bounds is the centre raised by the half height: centre (0,1,0) with extents
  /// (0.5,1,0.5) gives (0,2,0).
  /// </summary>
  public virtual Vector3 GetCenterTop()
  {
    Renderer rend = firstEnabledRenderer;
    if (rend != null)
    {
      return rend.bounds.center + new Vector3(0f, rend.bounds.extents.y, 0f);
    }
    else if (renderers.Length > 0 && renderers[0] != null)
    {
      Bounds nb = renderers[0].bounds;

      for (int i = 0; i < renderers.Length; i++)
      {
        if (renderers[i] != null)
        {
          nb.Encapsulate(renderers[i].bounds);
        }
      }

      return nb.center + new Vector3(0f, nb.extents.y, 0f);
    }
    else
    {
      return transform.position;
    }
  }

  /// <summary>
  /// Computed once, then carried along with the entity's position. A first top of (2,3,0) with the
  /// entity at (2,0,0) stores (0,3,0); after moving to (5,0,1) it returns (5,3,1). Later rotation,
  /// scale or animation is not reflected.
  /// </summary>
  public Vector3 GetCachedCenterTop()
  {
    if (!hasCachedCenterTop)
    {
      hasCachedCenterTop = true;
      cachedCenterTop = GetCenterTop() - entity.cachedSelfTransform.position;
    }
    return cachedCenterTop + entity.cachedSelfTransform.position;
  }


  /// <summary>
  /// Returns half sizes; Vector3.zero when there are no renderers.
  /// </summary>
  public Vector3 GetExtents ()
  {
    Renderer rend = mainRenderer;

    if (rend != null)
    {
      return rend.bounds.extents;
    }
    else if(renderers.Length > 0 && renderers[0] != null)
    {
      Bounds nb = renderers[0].bounds;

      for (int i = 0; i < renderers.Length; i++)
      {
        nb.Encapsulate(renderers[i].bounds);
      }

      return nb.extents;
    }
    else
    {
      return Vector3.zero;
    }
  }

  /// <summary>
  /// In play mode, an assigned array only gets its light probe and motion vector settings adjusted
  /// before returning. Otherwise, including every call in edit mode, it rescans the children, keeps
  /// body renderers only, enables the emission keyword on their shared materials, records
  /// initMaterial and adds a visibility handler to the first renderer's object.
  /// </summary>
  public virtual void InitializeMeshes()
  {
    if (Application.isPlaying)
    {
      if (renderers != null && renderers.Length > 0)
      {
        for (int i = 0; i < renderers.Length; i++)
        {
          if (renderers[i] == null)
          {
            Teltavex.LogError($"[EntityView.InitializeMeshes] A renderer attached to this view ({name}) was null at index {i}", this);
            continue;
          }
          renderers[i].lightProbeUsage = LightProbeUsage.Off;
          renderers[i].motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
        }

        return;
      }
    }
    // Without includeInactive, renderers on children that are inactive at this moment are left
    // out.
    renderers = GetComponentsInChildren<Renderer>();
    if (renderers.Length == 0)
    {
      Teltavex.LogError("ENTITYVIEW HAS NO MESHES!!!", gameObject);
    }

    List<Renderer> bodyPartRenderers = new List<Renderer>();
    for (int i = 0; i < renderers.Length; i++)
    {
      if (renderers[i] == null)
      {
        Teltavex.LogError($"[EntityView.InitializeMeshes] A renderer attached to this view ({name}) was null at index {i}", this);
        continue;
      }

      // Particle renderers are skipped, so flashes, bounds and material swaps only affect body
      // meshes.
      if (renderers[i] is ParticleSystemRenderer)
      {
        continue;
      }

      bodyPartRenderers.Add(renderers[i]);
      if (Application.isPlaying)
      {
        renderers[i].lightProbeUsage = LightProbeUsage.Off;
        renderers[i].motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
      }

      for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
      {
        if (renderers[i].sharedMaterials[j] != null)
        {
          renderers[i].sharedMaterials[j].EnableKeyword(Keyword);
        }
      }
    }

    // Replaces the scanned array with the filtered list, so indices here differ from the raw
    // GetComponentsInChildren order.
    renderers = bodyPartRenderers.ToArray();
    if (renderers.Length > 0)
    {
      // Records the main material as it was at scan time, before any SetMainMaterial swap.
      initMaterial = GetMainMaterial();
      renderers[0].gameObject.AddComponent<EntityViewVisibilityHandler>().parentView = this;
    }

  }

  [NonSerialized] public bool entityVisible = true;

  /// <summary>
  /// Remaining hit-pause time in seconds; any value above zero counts as active.
  /// </summary>
  [HideInInspector]
  public float hitPauseAmount;

  public bool hitPauseActive { 
    get
    {
      return hitPauseAmount > 0;
    }
  }
  /// <summary>
  /// Speed given back to the animator whenever hit pause is not active. CancelHitPause runs every
  /// frame outside hit pause, so anything writing anim.speed directly is overwritten by this value
  /// on the next ManagedUpdate.
  /// </summary>
  [HideInInspector]
  public float animatorSpeed = 1;

  /// <summary>
  /// The flash is computed before the block is pushed, so a flash started this frame shows in the
  /// same frame.
  /// </summary>
  public virtual void ManagedUpdate()
  {
    UpdatePropertyBlocks();
    SetPropertyBlocks();

    UpdateHitPause();

    UpdateOneShots();
  }

  float recentVFXsimulationSpeed = 1;
  /// <summary>
  /// The second check runs after the decrement, so a pause ends in the frame it runs out: 0.05 left
  /// with a 0.1 frame gives -0.05 and CancelHitPause runs at once.
  /// </summary>
  private void UpdateHitPause()
  {
    if (hitPauseActive)
    {
      hitPauseAmount -= Time.deltaTime;
    }

    if (hitPauseActive)
    {
      if (anim)
      {
        anim.speed = 0;
      }

      if (activeVFXIndex >= 0 && vfx[activeVFXIndex])
      {
        vfx[activeVFXIndex].Pause(true);
      }
    }
    else
    {
      CancelHitPause();
    }
  }

  void CancelHitPause()
  {
    if (anim != null)
    {
      anim.speed = animatorSpeed;
    }
    UnpauseVFX(activeVFXIndex);
  }

  private void OnDisable() {
  }

  /// <summary>
  /// Keeps the longer pause instead of adding them: with 0.2 left, adding 0.1 keeps 0.2 and adding
  /// 0.3 sets 0.3. Zero or negative times leave the animator speed alone.
  /// </summary>
  public void AddHitPause (float time)
  {
    if (time > 0)
    {
      if (anim)
      {
        anim.speed = 0;
      }
    }
    hitPauseAmount = Mathf.Max(hitPauseAmount, time);
  }

  /// <summary>
  /// The enum value is used as an index into GlobalSettings.settings.hitPauseTime, so the array
  /// order must follow HITWEIGHT.
  /// </summary>
  public void AddHitPause(HITWEIGHT hitWeight)
  {
    AddHitPause(GlobalSettings.settings.hitPauseTime[(int)hitWeight]);
  }

  public void AddSlowMo (float f)
  {
    GameManager.instance.SlowMo(.2f, f);
  }

  /// <summary>
  /// Editor-only: rescans the renderers and pushes the block, which is only written if a property
  /// was set since the last push.
  /// </summary>
  [Button("Validate")]
  public void Validate ()
  {
    if (!Application.isPlaying)
    {
      InitializeMeshes();
      SetPropertyBlocks();
    }
  }

  /// <summary>
  /// UpdatePropertyBlocks in this class decays only flashIntensity; the other intensities are just
  /// stored by the methods below.
  /// </summary>
  protected float flashIntensity = 0;
  protected float throbIntensity = 0;
  protected float coldIntensity = 0;
  protected float pulseIntensity = 0;
  protected float blorpIntensity = 0;
  /// <summary>
  /// The flash loses deltaTime / 0.1 per frame, so one unit of intensity fades in 0.1 seconds.
  /// </summary>
  protected float flashIntensityDecayTime = .1f;
  protected float maxPulseIntensity = 1;
  protected float blorpIntensityDecayTime = 0.25f;
  protected float pulseIntensityDecayTime = 0.25f;
  private const float maxFlashIntensity = 1.1f;

  /// <summary>
  /// Moves throb 20% of the way to 1 per call, so repeated calls approach 1: 0, 0.2, 0.36, 0.488.
  /// </summary>
  public void StayOnFire ()
  {
    throbIntensity = Mathf.Lerp(throbIntensity, 1, 0.2f);
  }

  /// <summary>
  /// Overwrites rather than accumulates; coldness 1 gives 0.7.
  /// </summary>
  public void StayCold(float coldness)
  {
    coldIntensity = coldness * .7f;
  }

  public void SetPropertyBlocks()
  {
    if (isDirty)
    {
      for (int i = 0; i < renderers.Length; i++)
      {
        if (renderers[i] != null)
        {
          renderers[i].SetPropertyBlock(mpb);
        }
      }
      isDirty = false;
    }
  }

  /// <summary>
  /// Toggles Renderer.enabled only; GameObjects stay active.
  /// </summary>
  public void SetVisible(bool visible)
  {
    for (int i = 0; i < renderers.Length; i++)
    {
      if (renderers[i] != null)
      {
        renderers[i].enabled = visible;
      }
    }
  }

  /// <summary>
  /// Intensity is clamped to 0..1 only for the lerp, so values above 1 hold the full flash colour
  /// until they decay below 1. Flash() sets 1.1 and holds for about 0.01 seconds, FlashArmor's 2.2
  /// for about 0.12. The frame that reaches zero or less writes startingEmissionColor, after which
  /// nothing is written until the next flash.
  /// </summary>
  protected virtual void UpdatePropertyBlocks()
  {
    if (flashIntensity > 0)
    {
      Color c = startingEmissionColor;

      flashIntensity -= Time.deltaTime / flashIntensityDecayTime;
      c = Color.Lerp(c, flashColor, Mathf.Clamp01(flashIntensity));

      SetProperty(EntityView.emissionColor, c);
    }
  }

  public void FlashArmor ()
  {
    // Color.Lerp clamps t but not the colours, so the negative red passes into the emission colour
    // as -t.
    flashColor = new Color(-1f, 1, 1);
    flashIntensity = maxFlashIntensity * 2f;
  }

  public void FlashRed ()
  {
    flashColor = new Color(1, -1, -1);
    flashIntensity = maxFlashIntensity * 2f;
  }

  protected Color flashColor;

  public void Flash ()
  {
    flashColor = Color.white;
    flashIntensity = maxFlashIntensity;
  }

  /// <summary>
  /// Writes the colour at once instead of waiting for ManagedUpdate; a positive f then keeps
  /// decaying from that value.
  /// </summary>
  public void SetFlash(float f)
  {
    flashIntensity = f;
    Color c = startingEmissionColor;
    c = Color.Lerp(c, flashColor, Mathf.Clamp01(flashIntensity));

    SetProperty(EntityView.emissionColor, c);
  }

  /// <summary>
  /// Leaves an ongoing flash untouched instead of replacing it with a grey one.
  /// </summary>
  public void FlashHalfIfNotFlashing()
  {
    if (flashIntensity <= 0)
    {
      FlashHalf();
    }
  }

  public void FlashHalf()
  {
    flashColor = Color.gray;
    flashIntensity = maxFlashIntensity;
  }

  public void Flash (Color c)
  {
    flashColor = c;
    flashIntensity = maxFlashIntensity;
  }

  public void Flash (Color c, float overrideIntensity)
  {
    flashColor = c;
    flashIntensity = overrideIntensity;
  }

  /// <summary>
  /// Stores the point in this view's local space; pulseIntensity is set here but not decayed by
  /// this class.
  /// </summary>
  public void Pulse (Vector3 pos)
  {
    SetProperty("_Pulse", transform.InverseTransformPoint(pos));
    pulseIntensity = maxPulseIntensity;
  }

  /// <summary>
  /// Negative values are clamped to 0 before being written straight to the block.
  /// </summary>
  public virtual void Blorp(float blorp)
  {
    blorp = Mathf.Max(blorp, 0);
    SetProperty(EntityView.blorpIntensityString, blorp);
    blorpIntensity = blorp;
  }

  /// <summary>
  /// Each SetProperty overload writes into the shared block and marks it dirty; renderers receive
  /// it at the next SetPropertyBlocks.
  /// </summary>
  public void SetProperty(string id, Color c)
  {
    mpb.SetColor(id, c);
    isDirty = true;
  }

  public void SetProperty (string id, Vector3 v)
  {
    mpb.SetVector(id, v);
    isDirty = true;
  }

  public void SetProperty (string id, float f)
  {
    mpb.SetFloat(id, f);
    isDirty = true;
  }

  public void SetProperty (string id, Texture tx)
  {
    mpb.SetTexture(id, tx);
    isDirty = true;
  }

  [SerializeField, ReadOnly] private StudioEventEmitter _fmodEmitter;
  /// <summary>
  /// Adds an emitter on the SFXOrigin's object, or on this one when there is no origin, the first
  /// time it is read. Unity's null check means a destroyed emitter is replaced by a new one.
  /// </summary>
  public StudioEventEmitter fmodEmitter {
    get {
      if (_fmodEmitter == null)
      {
        if (SFXOrigin == null)
        {
          _fmodEmitter = gameObject.AddComponent<StudioEventEmitter>();
        }
        else
        {
          _fmodEmitter = SFXOrigin.gameObject.AddComponent<StudioEventEmitter>();
        }
      }
      return _fmodEmitter;
    }
  }

  /// <summary>
  /// Editor button that reuses an emitter already in the children instead of adding one.
  /// </summary>
  [Button("Link Fmod Emitter")]
  void LinkFmodEmitter ()
  {
    _fmodEmitter = GetComponentInChildren<StudioEventEmitter>();
  }

  public virtual IEnumerator DieRoutine ()
  {
    yield return null;
  }

  ViewDeathBehaviorOverride deathBehaviorOverride;

  /// <summary>
  /// Released instances are not stopped, so FMOD lets them finish before freeing them; they just
  /// stop following the sound origin.
  /// </summary>
  protected void CacheOneShotInstance(FMOD.Studio.EventInstance instance)
  {
    currentOneShots.Add(instance);
    while (currentOneShots.Count > ONESHOTCACHEMAXSIZE)
    {
      instance = currentOneShots[0];
      instance.release();
      currentOneShots.RemoveAt(0);
    }
  }

  /// <summary>
  /// Walks backwards so RemoveAt does not skip the next entry. Valid instances are moved to the
  /// SFXOrigin, or this object, each frame, and handles that are no longer valid are dropped.
  /// </summary>
  public void UpdateOneShots ()
  {

    Vector3 pos = (SFXOrigin != null ? SFXOrigin.gameObject : gameObject).transform.position;

    for (int i = currentOneShots.Count - 1; i >= 0; i--)
    {
      FMOD.Studio.EventInstance instance = currentOneShots[i];
      if (instance.isValid())
      {
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(pos));
      }
      else
      {
        instance.release();
        currentOneShots.RemoveAt(i);
      }
    }

  }

  /// <summary>
  /// Lets each sound fade out, then releases it and empties the cache.
  /// </summary>
  public void StopOneShots ()
  {
    for (int i = 0; i < currentOneShots.Count; i++)
    {
      FMOD.Studio.EventInstance instance = currentOneShots[i];
      if (instance.isValid())
      {
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
      }
      instance.release();
    }
    currentOneShots.Clear();
  }

  public Transform SFXOrigin;

  /// <summary>
  /// When one-shots are not allowed it returns a default instance whose handle is not valid, so
  /// callers should check isValid before using it.
  /// </summary>
  public EventInstance PlaySound (string eventString)
  {
    if (!AudioManager.canPlayOneShots)
    {
      return new EventInstance();
    }
    return PlaySoundForced(eventString);
  }

  /// <summary>
  /// The sound starts at this GameObject even when SFXOrigin is set; UpdateOneShots moves it to the
  /// origin on the next frame. The instance is cached even if it failed, and is dropped at the next
  /// update.
  /// </summary>
  public EventInstance PlaySoundForced(string eventString)
  {
    if (SFXOverride)
    {
      string replacement = SFXOverride.TryGetReplacement(eventString);
      if (replacement != null) eventString = replacement;
    }
    EventInstance eventInstance = AudioManager.PlayOneShotSource(eventString, gameObject);
    if(isFMODVariant)
    {
      eventInstance.setParameterByName("EntityVariant", FMODVariantParam);
    }
    CacheOneShotInstance(eventInstance);

    return eventInstance;
  }


  public void StartSecondaryMusic (string eventString)
  {
    AudioManager.StartSecondaryMusic(eventString);
  }

  /// <summary>
  /// Applies the same replacement as StopLoop, so a stop matches the event that was actually
  /// started.
  /// </summary>
  public void StartLoop(string eventString)
  {
    if (SFXOverride)
    {
      string replacement = SFXOverride.TryGetReplacement(eventString);
      if (replacement != null) eventString = replacement;
    }
    AudioManager.StartLoop(eventString, transform);
  }

  public void StopLoop(string eventString)
  {
    if (SFXOverride)
    {
      string replacement = SFXOverride.TryGetReplacement(eventString);
      if (replacement != null) eventString = replacement;
    }
    AudioManager.StopLoop(eventString, transform);
  }

  /// <summary>
  /// The bounds start as a zero-sized box at this view's position, so that point is always
  /// included. Position (0,0,0) and one solid collider from (1,0,0) to (3,2,2) give a full size of
  /// (3,2,2). Trigger colliders are ignored.
  /// </summary>
  public virtual Vector3 GetBounds()
  {
    Collider[] colliders = entity.GetComponentsInChildren<Collider>();
    Bounds bounds = new Bounds();
    bounds.center = transform.position;
    for (int i = 0; i < colliders.Length; i++)
    {
      if (!colliders[i].isTrigger)
      {
        bounds.Encapsulate(colliders[i].bounds);
      }
    }
    return bounds.extents * 2;
  }

  /// <summary>
  /// Uses the first renderer in the children, which can be a particle renderer, unlike the
  /// renderers array. Extents x 1 and z 2 give (1+2)*1.5 = 4.5; with no renderer it returns 1.
  /// </summary>
  public virtual float GetSquareBounds()
  {
    Renderer renderer = GetComponentInChildren<Renderer>();
    if (renderer)
    {
      return (renderer.bounds.extents.x + renderer.bounds.extents.z) * 1.5f;
    }
    return 1;
  }

  /// <summary>
  /// Returns the shared material, so editing it changes the asset for every object that uses it.
  /// </summary>
  public Material GetMainMaterial ()
  {
    if (mainRenderer)
    {
      return mainRenderer.sharedMaterial;
    }
    else if (renderers.Length > 0 && renderers[0] != null)
    {
      return renderers[0].sharedMaterial;
    }
    return null;
  }

  public void SetMainMaterial (Material m)
  {
    if (mainRenderer)
    {
      mainRenderer.sharedMaterial = m;
    }
    else if (renderers.Length > 0 && renderers[0] != null)
    {
      renderers[0].sharedMaterial = m;
    }
  }

  /// <summary>
  /// Only the first material slot of each renderer is replaced.
  /// </summary>
  public void SetAllMaterials(Material m)
  {
    if (renderers.Length > 0)
    {
      for (int i = 0; i < renderers.Length; i++)
      {
        renderers[i].sharedMaterial = m;
      }
    }
  }

  [HideInInspector]
  public Material initMaterial;

  public virtual void AnimationTrigger (int index)
  {
    entity.AnimationTrigger(index);
  }

  /// <summary>
  /// Reads the strength and second value from the animation event's int and float fields; the
  /// play-mode check keeps editor previews away from the camera.
  /// </summary>
  public void Earthquake (AnimationEvent e)
  {
    if (Application.isPlaying)
    {
      CameraController.instance.Earthquake(e.intParameter, e.floatParameter);
    }
  }

  public void Shake(float f)
  {
    if (Application.isPlaying)
    {
      CameraController.instance.Shake(f);
    }
  }

  public void Rumble (float f)
  {
    if (Application.isPlaying)
    {
      CameraController.instance.Rumble(f);
    }
  }

  public void ProximityShake (float f)
  {
    if (Application.isPlaying)
    {
      CameraController.instance.ProximityShake(f, entity.transform.position, 1);
    }
  }

  public void ShakeDownward(float f)
  {
    if (Application.isPlaying)
    {
      CameraController.instance.Shake(f, Vector3.down);
    }
  }

  public void ProximityShakeDownward(float f)
  {
    if (Application.isPlaying)
    {
      CameraController.instance.ProximityShake(f, entity.transform.position, Vector3.down, 1);
    }
  }

  public float defaultPerilDistance = 50;

  public virtual void PlayFootstep ()
  {
  }

  /// <summary>
  /// Uses the view centre, not the entity position, and a strict less-than: 30 units away triggers
  /// with the default 50, exactly 50 does not.
  /// </summary>
  public void CausePeril()
  {
    if (Vector3.Distance(GetCenter(), Player.singlePlayer.transform.position) < defaultPerilDistance)
    {
      Player.singlePlayer.view.InvokePeril();
    }
  }

  public void CauseCrushPeril()
  {
    if (Vector3.Distance(GetCenter(), Player.singlePlayer.transform.position) < defaultPerilDistance)
    {
      Player.singlePlayer.view.InvokeCrushPeril();
    }
  }

  public void CauseZapPeril()
  {
    if (Vector3.Distance(GetCenter(), Player.singlePlayer.transform.position) < defaultPerilDistance)
    {
      Player.singlePlayer.view.InvokeZapPeril();
    }
  }

  /// <summary>
  /// Calls the named method on the entity through Invoke with zero delay rather than directly.
  /// </summary>
  public void InvokeInEntity(string methodName)
  {
    if (Application.isPlaying)
    {
      entity.Invoke(methodName, 0);
    }
  }

  public void InvokeInView(string methodName)
  {
    if(Application.isPlaying)
    {
      Invoke(methodName, 0);
    }
  }

  /// <summary>
  /// Bools, floats and ints go back to their controller defaults and triggers are reset.
  /// </summary>
  public void ResetAllAnimationParameters()
  {
    if (!anim)
    {
      return;
    }

    foreach (AnimatorControllerParameter param in anim.parameters)
    {
      if (param.type == AnimatorControllerParameterType.Bool)
      {
        anim.SetBool(param.name, param.defaultBool);
      }
      if (param.type == AnimatorControllerParameterType.Trigger)
      {
        anim.ResetTrigger(param.name);
      }
      if (param.type == AnimatorControllerParameterType.Float)
      {
        anim.SetFloat(param.name, param.defaultFloat);
      }
      if (param.type == AnimatorControllerParameterType.Int)
      {
        anim.SetInteger(param.name, param.defaultInt);
      }
    }
  }

  /// <summary>
  /// Runs a grab hit in executing mode; if that kills a grabbed player, it blacks the screen after
  /// 0.1 seconds and clears this view as the executing view.
  /// </summary>
  public void DealExecuteDamage ()
  {
    Character enemy = entity as Character;

    DealGrabDamage(false, true);

    if (enemy && enemy.grabbedEntity && enemy.grabbedEntity.isPlayer && enemy.grabbedEntity.dead)
    {
      StartCoroutine(BlackoutRoutine());
      if (GameManager.instance.currentExecutingEntityView == this)
      {
        GameManager.instance.currentExecutingEntityView = null;
      }
    }
  }

  /// <summary>
  /// Realtime wait, so slow motion or a zero time scale does not stretch the delay.
  /// </summary>
  IEnumerator BlackoutRoutine()
  {
    yield return new WaitForSecondsRealtime(0.1f);
    GUIManager.instance.Blackout(true);
  }

  /// <summary>
  /// Both short forms use the first entry of grabDamage.
  /// </summary>
  public void DealGrabDamage() { DealGrabDamageChoice(0); }
  public void DealGrabDamage(bool releaseHit, bool executing = false) { DealGrabDamageChoice(0, releaseHit, executing); }

  public void DealGrabDamageChoice(int array) { DealGrabDamageChoice(array, false); }

  /// <summary>
  /// Does nothing unless the entity is a Character that holds something during an attack behaviour
  /// that is a CharacterGrabBehavior. A grabbed Character takes priority over the Shell branch
  /// below.
  /// </summary>
  public virtual void DealGrabDamageChoice(int array, bool releaseHit, bool executing = false)
  {
    Character enemy = entity as Character;

    if (enemy && enemy.grabbedEntity && enemy.currentAttackBehavior)
    {
      CharacterGrabBehavior grabBehavior = enemy.currentAttackBehavior as CharacterGrabBehavior;
      if (grabBehavior)
      {
        // Set again on every hit, so the current grab behaviour decides whether this view stays
        // the executing view.
        if (grabBehavior.preventDeathScreenUntilExecute)
        {
          GameManager.instance.currentExecutingEntityView = this;
        }
        else
        {
          GameManager.instance.currentExecutingEntityView = null;
        }

        HitEvent.DAMAGETYPE grabDamageType = grabBehavior.dealTrueDamage ? HitEvent.DAMAGETYPE.TRUE : HitEvent.DAMAGETYPE.MELEE;

        // A Pagurus holding an object whose name contains "Banana" deals a zero-damage hit unless
        // executing.
        if (enemy is Pagurus && enemy.grabbedEntity.gameObject.name.Contains("Banana") && executing == false)
        {
          enemy.grabbedEntity.TakeDamage(new HitEvent(enemy.grabbedEntity, enemy, 0, Vector3.zero, enemy.grabbedEntity.GetCenter(), HITWEIGHT.GrabPummel, grabDamageType, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0, 0, 1));
        }
        else
        {
          // Damage comes from grabDamage at the given index, and the same event also applies the
          // behaviour's affliction.
          HitEvent hitEvent = new HitEvent(enemy.grabbedEntity, enemy, grabBehavior.grabDamage[array], Vector3.zero, enemy.grabbedEntity.GetCenter(), HITWEIGHT.GrabPummel, grabDamageType, null, null, grabBehavior.afflictionType, grabBehavior.afflictionDamage);
          enemy.grabbedEntity.TakeDamage(hitEvent);
          enemy.grabbedEntity.TakeAffliction(hitEvent);
        }

        if (enemy.grabbedEntity.dead && enemy.grabbedEntity is Player)
        {
          GameManager.instance.deathDelayOverride = grabBehavior.deathDelayOverride;
        }

        if (enemy.grabbedEntity is Character)
        {
          enemy.grabbedEntity.view.anim.Play((enemy.grabbedEntity as Character).STUN_ANIMATION);
          Shake(3);
        }
        else if (enemy.grabbedEntity is Shell && enemy.grabbedEntity.dead)
        {
          // An Eject shell explodes and returns here, so the heal below is skipped.
          if ((enemy.grabbedEntity as Shell).stats.umamiAbility.shellTech == TechHolder.ShellTech.Eject)
          {
            Explosion.Create(ParticleManager.instance.explodeEject, Player.singlePlayer, enemy.grabbedEntity.GetCenter());
            return;
          }

          if (enemy is Pagurus || enemy is FrogFish)
          {
            enemy.Heal(250f);
            ParticleManager.instance.SpawnHeal(enemy.grabbedEntity.GetCenter());
            PlaySound("ShellAbilities/Healing");
          }

          if (enemy is Pagurus && enemy.grabbedEntity.gameObject.name.Contains("Banana") && executing == true)
          {
            // The Pagurus hits itself for 67% of its starting health: 1200 starting health gives
            // 804 damage.
            enemy.RegisterHitEvent(new HitEvent(enemy, null, enemy.startingHealth * .67f, Vector3.zero, enemy.grabbedEntity.transform.position, HITWEIGHT.FalconPunch, HitEvent.DAMAGETYPE.MELEE));
          }
        }
      }
    }
  }

  /// <summary>
  /// Any positive value deals one grab hit before releasing; zero or less just releases.
  /// </summary>
  public void ReleaseGrab(int dealGrabDamage)
  {
    Character enemy = entity as Character;

    if (enemy && enemy.grabbedEntity)
    {
      if (dealGrabDamage > 0)
      {
        DealGrabDamage(true, false);
      }

      enemy.ReleaseGrabbedEntity();
    }
  }

  public void CancelHorizontalVelocity()
  {
    if (entity.rb)
    {
      // Keeps only the vertical velocity.
      entity.rb.velocity = new Vector3(0f, entity.rb.velocity.y, 0f);
    }
  }

  public void MakeIntangible(float time)
  {
    entity.MakeIntangible(time);
  }

  public void MakeInvincible(float time)
  {
    entity.MakeInvincible(time);
  }

  public void ForceAimAtTarget (float time)
  {
    Enemy enemy = entity as Enemy;
    if (enemy)
    {
      enemy.ForceAimAtTarget(time);
    }
  }

  public void ResumeLunge()
  {
    Character character = entity as Character;

    if (character)
    {
      character.ResumeLunge();
    }
  }

  public void AddImpactZoom(int type) => CameraController.instance.AddImpactZoom(type);
}

/// <summary>
/// Records each sub-system's simulationSpeed at construction; both arrays share indices and length.
/// </summary>
[Serializable]
public class VFXList {
  public ParticleSystem[] subParticles;
  public float[] defaultSimulationSpeed;

  public VFXList (ParticleSystem[] subParticles)
  {
    this.subParticles = subParticles;
    defaultSimulationSpeed = new float[subParticles.Length];
    for (int i = 0; i < subParticles.Length; i++)
    {
      defaultSimulationSpeed[i] = subParticles[i].main.simulationSpeed;
    }
  }
}
