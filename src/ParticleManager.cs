/// <summary>
/// Spawns visual effects, mostly by reusing pooled instances keyed by their prefab. The Spawn
/// wrappers call SpawnFromPool, which reactivates an inactive instance from that prefab's list or
/// creates one through AddToPool and Spawn. Pooled instances persist across scene loads under
/// particlePoolParent, and ReturnToPool deactivates one so the next request can reuse it. Start
/// pre-creates one inactive instance of common effects. Death smoke, bullet lines, status popups
/// and electrocution effects are instantiated directly and never enter the pool.
/// </summary>
public class ParticleManager : UnityEngine.MonoBehaviour {
    public static ParticleManager instance;
    /// <summary>
    /// Parent of every instance created through Spawn or taken from the pool.
    /// </summary>
    public UnityEngine.Transform particlePoolParent;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject bloodBurst;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject bloodBurstBig;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject playerBloodBurst;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject blockSparks;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject parrySparks;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject poiseBreakSparks;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject startClimbFX;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject shellBreakSparks;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject umamiCrystalSeep;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject umamiCrystalCollect;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject deathSmoke;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject breadClips;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject shellGlow;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject spearHit;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject spearWhiff;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject bump;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject corpseGet;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject heal;
    public StatusPopup statusPopup;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject electrocute;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject questionMarks;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject fearFX;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject bigSandBurst;
    [NaughtyAttributes.BoxGroup("Pooled Particles")]
    public UnityEngine.GameObject gunkSplash;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodeEelectrocute;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodeEject;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodeBubbly;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodeFreeze;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodeShellshock;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodeDing;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodePartytime;
    [NaughtyAttributes.Foldout("Pooled Explosions")]
    public UnityEngine.GameObject explodeShellBreak;
    [NaughtyAttributes.BoxGroup("Item Rarities")]
    public UnityEngine.ParticleSystem[] rarityParticles;
    public UnityEngine.LineRenderer bulletLine;
    /// <summary>
    /// Maps each prefab to every instance made from it; an instance counts as free while it is
    /// inactive, so reuse needs the exact same prefab reference.
    /// </summary>
    private System.Collections.Generic.Dictionary<UnityEngine.GameObject, System.Collections.Generic.List<PooledObject>> particlePool = new System.Collections.Generic.Dictionary<UnityEngine.GameObject, System.Collections.Generic.List<PooledObject>>();
    private void Awake() {
        instance = this;
    }
    public void Start() {
        // Each effect is spawned and then deactivated, leaving one free instance in its pool so
        // that the first real use reuses it instead of instantiating.
        SpawnSparks(UnityEngine.Vector3.zero, UnityEngine.Vector3.forward, 1f).SetActive(false);
        SpawnShellBreakSparks(UnityEngine.Vector3.zero).SetActive(false);
        SpawnParrySparks(UnityEngine.Vector3.zero).SetActive(false);
        SpawnPoiseBreakSparks(UnityEngine.Vector3.zero).SetActive(false);
        SpawnStartClimb(UnityEngine.Vector3.zero, UnityEngine.Vector3.forward).SetActive(false);
        SpawnSpearHit(UnityEngine.Vector3.zero).SetActive(false);
        SpawnSpearWhiff(UnityEngine.Vector3.zero).SetActive(false);
        SpawnSpearWhiff(UnityEngine.Vector3.zero).SetActive(false);
        SpawnUmamiCrystalCollect(UnityEngine.Vector3.zero).SetActive(false);
        SpawnUmamiCrystalSeep(UnityEngine.Vector3.zero).SetActive(false);
        SpawnHitEnemy(UnityEngine.Vector3.zero, UnityEngine.Vector3.forward, 1f).SetActive(false);
        SpawnHitPlayer(UnityEngine.Vector3.zero, 1f).SetActive(false);
        Explosion.CreateDisabled(instance.explodeShellBreak);
    }
    public UnityEngine.GameObject SpawnSparks(UnityEngine.Vector3 pos, UnityEngine.Vector3 forward, float scale = 1f) {
        UnityEngine.GameObject sparks = SpawnFromPool(blockSparks, pos);
        // Tilts the spray upward: a forward of (1,0,0) becomes (1,0.5,0), about 27 degrees above
        // horizontal once normalized.
        sparks.transform.forward = forward + UnityEngine.Vector3.up * 0.5f;
        // Scale is assigned outright because a reused instance keeps whatever scale it had last
        // time.
        sparks.transform.localScale = UnityEngine.Vector3.one * scale;
        return sparks;
    }
    public UnityEngine.GameObject SpawnStartClimb(UnityEngine.Vector3 pos, UnityEngine.Vector3 forward) {
        UnityEngine.GameObject climbFX = SpawnFromPool(startClimbFX, pos);
        // Adding a full up vector aims the effect halfway between forward and straight up, 45
        // degrees for a horizontal forward.
        climbFX.transform.forward = forward + UnityEngine.Vector3.up;
        return climbFX;
    }
    public UnityEngine.GameObject SpawnSpearHit(UnityEngine.Vector3 pos) {
        return SpawnFromPool(spearHit, pos);
    }
    public UnityEngine.GameObject SpawnSpearWhiff(UnityEngine.Vector3 pos) {
        return SpawnFromPool(spearWhiff, pos);
    }
    public UnityEngine.GameObject SpawnShellBreakSparks(UnityEngine.Vector3 pos) {
        return SpawnFromPool(shellBreakSparks, pos);
    }
    public UnityEngine.GameObject SpawnUmamiCrystalCollect(UnityEngine.Vector3 pos) {
        return SpawnFromPool(umamiCrystalCollect, pos);
    }
    public UnityEngine.GameObject SpawnUmamiCrystalSeep(UnityEngine.Vector3 pos) {
        return SpawnFromPool(umamiCrystalSeep, pos);
    }
    public UnityEngine.GameObject SpawnHeal(UnityEngine.Vector3 pos) {
        return SpawnFromPool(heal, pos);
    }
    public UnityEngine.GameObject SpawnClips(UnityEngine.Vector3 pos, int clipsToDrop) {
        UnityEngine.GameObject clips = SpawnFromPool(breadClips, pos);
        // Emits on top of the pooled system, clamped so 0 still emits 1 and 250 emits 100.
        clips.GetComponent<UnityEngine.ParticleSystem>().Emit(UnityEngine.Mathf.Clamp(clipsToDrop, 1, 100));
        return clips;
    }
    /// <summary>
    /// An iterator, so nothing runs until a caller starts it as a coroutine; the smoke is parented
    /// to the given transform and is not pooled.
    /// </summary>
    public System.Collections.IEnumerator SpawnDeathSmoke(UnityEngine.Renderer smr, UnityEngine.Transform parent) {
        UnityEngine.GameObject smoke = UnityEngine.Object.Instantiate(deathSmoke, parent);
        UnityEngine.ParticleSystem smokeParticles = smoke.GetComponent<UnityEngine.ParticleSystem>();
        UnityEngine.ParticleSystem.ShapeModule shape = smokeParticles.shape;
        // Only a SkinnedMeshRenderer is assigned to the shape; any other renderer leaves the
        // prefab's shape settings unchanged.
        if (smr is UnityEngine.SkinnedMeshRenderer skinned) {
            shape.skinnedMeshRenderer = skinned;
        }
        // Play is issued one frame after instantiation and shape setup.
        yield return null;
        smokeParticles.Play();
    }
    public UnityEngine.GameObject SpawnBump(UnityEngine.Vector3 pos) {
        return SpawnFromPool(bump, pos);
    }
    public UnityEngine.GameObject SpawnHitEnemy(UnityEngine.Vector3 pos, UnityEngine.Vector3 fwd, float scale = 1f) {
        UnityEngine.GameObject blood = null;
        // The big burst is used only above 1.5, so a scale of exactly 1.5 still uses the small
        // prefab.
        if (scale > 1.5f) {
            // fwd is passed as the up direction; with forward true it only takes effect when no
            // CameraController exists, otherwise the burst faces along the camera.
            blood = SpawnFromPool(bloodBurstBig, pos, fwd, true);
        } else {
            blood = SpawnFromPool(bloodBurst, pos, fwd, true);
        }
        blood.transform.localScale = UnityEngine.Vector3.one * scale;
        return blood;
    }
    public UnityEngine.GameObject SpawnHitPlayer(UnityEngine.Vector3 pos, float scale = 1f) {
        UnityEngine.GameObject blood = SpawnFromPool(playerBloodBurst, pos, UnityEngine.Vector3.up, true);
        blood.transform.localScale = UnityEngine.Vector3.one * scale;
        return blood;
    }
    public UnityEngine.GameObject SpawnSmallHitPlayer(UnityEngine.Vector3 pos) {
        UnityEngine.GameObject blood = SpawnHitPlayer(pos, 1f);
        // SpawnHitPlayer has just set the scale to 1, so halving gives 0.5 even on a reused
        // instance.
        blood.transform.localScale *= 0.5f;
        return blood;
    }
    public UnityEngine.GameObject SpawnParrySparks(UnityEngine.Vector3 pos) {
        return SpawnFromPool(parrySparks, pos);
    }
    public UnityEngine.GameObject SpawnPoiseBreakSparks(UnityEngine.Vector3 pos) {
        return SpawnFromPool(poiseBreakSparks, pos);
    }
    public UnityEngine.GameObject Spawn(UnityEngine.GameObject go, UnityEngine.Vector3 pos) {
        return Spawn(go, pos, UnityEngine.Vector3.up, false);
    }
    public UnityEngine.GameObject Spawn(UnityEngine.GameObject go, UnityEngine.Vector3 pos, UnityEngine.Vector3 up, bool forward = false) {
        UnityEngine.GameObject spawned = UnityEngine.Object.Instantiate(go, pos, UnityEngine.Quaternion.identity);
        // Called while the object is still a scene root, since Unity's DontDestroyOnLoad applies
        // to root GameObjects; worldPositionStays then keeps pos when it is parented.
        UnityEngine.Object.DontDestroyOnLoad(spawned);
        spawned.transform.SetParent(particlePoolParent, true);
        spawned.name = go.name + " Pooled";
        if (forward && CameraController.instance) {
            // Facing the camera's forward overrides the up argument; without a CameraController
            // the up argument is used instead.
            spawned.transform.rotation = UnityEngine.Quaternion.LookRotation(CameraController.instance.cam.transform.forward, UnityEngine.Vector3.up);
        } else {
            spawned.transform.up = up;
        }
        return spawned;
    }
    public UnityEngine.GameObject SpawnFromPool(UnityEngine.GameObject go, UnityEngine.Vector3 pos, UnityEngine.Vector3 up, bool forward = false) {
        System.Collections.Generic.List<PooledObject> pooled;
        if (particlePool.TryGetValue(go, out pooled) && pooled.Count > 0) {
            PooledObject available = null;
            // Walks backwards so RemoveAt on a destroyed entry does not shift entries still to be
            // visited; the first inactive entry from the end is taken.
            for (int i = pooled.Count - 1; i >= 0; i--) {
                if (pooled[i] == null) {
                    pooled.RemoveAt(i);
                } else if (!pooled[i].isActiveAndEnabled) {
                    available = pooled[i];
                    break;
                }
            }
            if (available == null) {
                // Reached when every entry is active or the list was emptied by removing destroyed
                // entries.
                return AddToPool(go, pos, up, forward);
            }
            UnityEngine.Object.DontDestroyOnLoad(available.gameObject);
            available.gameObject.SetActive(true);
            available.transform.SetParent(particlePoolParent, true);
            available.transform.position = pos;
            // Unlike Spawn, reuse sets only position and rotation, so scale and any other state
            // stay as the last user left them.
            if (forward && CameraController.instance) {
                available.transform.rotation = UnityEngine.Quaternion.LookRotation(CameraController.instance.cam.transform.forward, UnityEngine.Vector3.up);
            } else {
                available.transform.up = up;
            }
            return available.gameObject;
        }
        return AddToPool(go, pos, up, forward);
    }
    private UnityEngine.GameObject AddToPool(UnityEngine.GameObject go, UnityEngine.Vector3 pos, UnityEngine.Vector3 up, bool forward = false) {
        UnityEngine.GameObject spawned = Spawn(go, pos, up, forward);
        // The component records the source prefab on the instance; its isActiveAndEnabled is what
        // SpawnFromPool checks for availability.
        PooledObject pooledObject = spawned.AddComponent<PooledObject>();
        pooledObject.pooledObjectPrefab = go;
        UnityEngine.Object.DontDestroyOnLoad(spawned);
        if (!particlePool.ContainsKey(go)) {
            particlePool.Add(go, new System.Collections.Generic.List<PooledObject>());
        }
        particlePool[go].Add(pooledObject);
        // The count is read after adding, so the third instance of a prefab gets the suffix 3
        // after " Pooled".
        spawned.name = spawned.name + " " + particlePool[go].Count.ToString();
        return spawned;
    }
    public UnityEngine.GameObject SpawnFromPool(UnityEngine.GameObject go, UnityEngine.Vector3 pos) {
        return SpawnFromPool(go, pos, UnityEngine.Vector3.up, false);
    }
    public void ReturnToPool(UnityEngine.GameObject go) {
        // Deactivating is what makes the object free for SpawnFromPool again.
        go.SetActive(false);
        // Unparented first so the object is a root when DontDestroyOnLoad is called, then placed
        // back under the static instance's pool parent.
        go.transform.parent = null;
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.transform.parent = instance.particlePoolParent;
    }
    public void SpawnBulletLine(UnityEngine.Vector3 startPos, UnityEngine.Vector3 endPos) {
        // Not pooled; each line is a new instance that BulletLineRoutine destroys.
        UnityEngine.LineRenderer line = UnityEngine.Object.Instantiate(bulletLine);
        line.SetPositions(new UnityEngine.Vector3[] { startPos, endPos });
        StartCoroutine(BulletLineRoutine(line));
    }
    private System.Collections.IEnumerator BulletLineRoutine(UnityEngine.LineRenderer lr) {
        UnityEngine.Color startColor = UnityEngine.Color.yellow;
        // Subtracting an alpha of 1 gives fully transparent yellow, so the line fades out without
        // changing hue.
        UnityEngine.Color endColor = UnityEngine.Color.yellow - new UnityEngine.Color(0f, 0f, 0f, 1f);
        float t = 0f;
        while (t < 1f) {
            // t rises at twice real time, so the fade takes about half a second, roughly 30 frames
            // at 60 fps; Color.Lerp clamps t at 1 on the last step.
            t += UnityEngine.Time.deltaTime * 2f;
            lr.startColor = UnityEngine.Color.Lerp(startColor, endColor, t);
            lr.endColor = UnityEngine.Color.Lerp(startColor, endColor, t);
            yield return null;
        }
        UnityEngine.Object.Destroy(lr.gameObject);
    }
    public void SpawnStatusPopup(string index, UnityEngine.Vector3 position) {
        // Each call creates a new popup at the position and passes the index string to SetIndex on
        // its text member.
        UnityEngine.Object.Instantiate(statusPopup, position, UnityEngine.Quaternion.identity).text.SetIndex(index);
    }
    public UnityEngine.ParticleSystem Electrocute(Character c) {
        // Parented to the character so it follows it; the caller gets the ParticleSystem and this
        // class never returns or destroys it.
        UnityEngine.GameObject effect = UnityEngine.Object.Instantiate(electrocute, c.transform);
        if (c is Enemy enemy) {
            effect.transform.position = enemy.GetFocusPos(false);
        } else {
            effect.transform.position = c.GetCenter();
        }
        return effect.GetComponent<UnityEngine.ParticleSystem>();
    }
}
