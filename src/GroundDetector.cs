/*
 * Detects ground and liquid contact for characters, batching the ground raycasts of all enabled
 * detectors into one job per call. GroundDetectAllChars must run first: it calls UpdateRaycasts on
 * every detector whose character prioritizes ground raycasts plus a rotating window of up to five
 * others, each doing an immediate sphere overlap and queueing a downward RaycastCommand, then
 * schedules the batch. FinalizeGroundDetectAllChars completes that job and lets each queued
 * detector read its hit, update ground height, normal and object, and send platform entry and exit
 * messages. The static lists and native arrays are shared by all detectors.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using PelbeLia;
using NaughtyAttributes;
using Unity.Collections;
using ReadOnlyAttribute = NaughtyAttributes.ReadOnlyAttribute;
using UnityEngine.Jobs;

public class GroundDetector : MonoBehaviour
{
    public bool isMainGroundDetector = true;

    /// <summary>
    /// Holds every enabled detector; OnEnable and OnDisable keep it in step.
    /// </summary>
    public static List<GroundDetector> allGroundDetectors = new List<GroundDetector>();
    /// <summary>
    /// Rebuilt each GroundDetectAllChars call from detectors whose character does not prioritize
    /// ground raycasts.
    /// </summary>
    public static List<GroundDetector> nonImportantGroundDetectors = new List<GroundDetector>();
    /// <summary>
    /// Start of the rotating window into nonImportantGroundDetectors, advanced by N each call.
    /// </summary>
    static int index = 0;

    private Character c;
    private Character character
    {
        get
        {
            // Unity's null check re-fetches the parent Character if the cached one was destroyed.
            if(!c)
            {
                c = GetComponentInParent<Character>();
            }
            return c;
        }
    }
    public bool debugPrints;

    public float radius;
    public Vector3 offset;
    public bool testGround = true;
    public bool testWater = true;

    /// <summary>
    /// Single slot, so the overlap records at most one ground collider, and that collider is what
    /// FinishRaycasts takes as groundObject.
    /// </summary>
    [SerializeField, ReadOnly] 
    private Collider[] terrainSphereResult = new Collider[1];

    public bool touchingGround
    {
        get 
        {
            return overlap;
        }
    }

    [ReadOnly]
    public Vector3 groundNormal;
    [ReadOnly]
    public float groundHeight;
    /// <summary>
    /// True only when the overlap found ground on both this and the previous UpdateRaycasts, which
    /// filters out one-call contacts.
    /// </summary>
    [SerializeField, ReadOnly]
    private bool overlap;

    private Collider[] waterColliders = new Collider[5];

    public bool runIgnoreSelfMethod;
    public string groundTag;

    public bool hasGroundObject
    {
        get
        {
            return this.groundObject != null;
        }
    }

    public Terrain terrainInGroundObject
    {
        get
        {
            return this.terrainInGroundObjectBackingField;
        }
        set
        {
            if (value == null)
            {
                this.terrainInGroundObjectBackingField = null;
                return;
            }
            this.terrainInGroundObjectBackingField = value;
        }
    }

    private Terrain terrainInGroundObjectBackingField {get;set;}
    
    public bool touchingWater 
    { 
        get 
        { 
            return currentLiquidColliders.Count > 0;
        } 
    }

    private Transform cachedSelfTransform {get;set;}
    private bool lookedForCachedSelfTransform {get;set;}

    void SetCachedSelfTransform()
    {
        if(!lookedForCachedSelfTransform)
        {
            this.cachedSelfTransform = base.transform;
            this.lookedForCachedSelfTransform = true;
        }
    }

    public GameObject groundObject;
    public int groundLayer;

    bool isPlayer {get{return c.isPlayer;}}

    RaycastHit hitInfo;

    bool _overlapCurrent;

    void Awake()
    {
        c = GetComponentInParent<Character>();
        if(!c)
        {
            Destroy(this);
            return;
        }
        if(this.isMainGroundDetector)
        {
            // With several detectors on one character, the last main detector to wake becomes
            // character.groundDetector; the same holds for testWater and waterDetector.
            c.groundDetector = this;
        }
        if(this.testWater)
        {
            c.waterDetector = this;
        }
    }

    void OnEnable()
    {
        if(!allGroundDetectors.Contains(this))
        {
            allGroundDetectors.Add(this);
        }
    }
    void OnDisable()
    {
        if(allGroundDetectors.Contains(this))
        {
            allGroundDetectors.Remove(this);
        }
    }

    void OnDrawGizmosSelected()
    {
        if(touchingGround)
        {
            Gizmos.color = Color.red;
        }
        else
        {
            Gizmos.color = Color.green;
        }
        Gizmos.DrawWireSphere(transform.position + offset, radius);
    }

    
    /// <summary>
    /// Size of the rotating window: how many non-prioritized detectors get raycasts per call.
    /// </summary>
    const int N = 5;
    /// <summary>
    /// Count of commands queued this call, reset to zero at the start of GroundDetectAllChars.
    /// </summary>
    static int groundCastIndex;
    static NativeArray<RaycastHit> groundCastHits;
    static NativeArray<RaycastCommand> groundCasts;
    static Unity.Jobs.JobHandle raycastJobHandle;

    private static void ReallocNativeArrays()
    {
        // Doubles capacity, copying the commands queued so far; the hit array is recreated at the
        // new length since no results exist yet. Example: 64 slots become 128 when a 65th detector
        // queues.
        NativeArray<RaycastCommand> bigArray = new NativeArray<RaycastCommand>(GroundDetector.groundCasts.Length * 2, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        for (int i = 0; i < GroundDetector.groundCastIndex; i++)
        {
            bigArray[i] = GroundDetector.groundCasts[i];
        }
        GroundDetector.groundCasts.Dispose();
        GroundDetector.groundCasts = bigArray;

        GroundDetector.groundCastHits.Dispose();
        GroundDetector.groundCastHits = new NativeArray<RaycastHit>(GroundDetector.groundCasts.Length, Allocator.Persistent, NativeArrayOptions.ClearMemory);
    }
    static bool arraysInitialized = false;
    private static List<GroundDetector> queuedGroundDetectors = new List<GroundDetector>(64);
    public static void GroundDetectAllChars()        
    {
        // Both arrays start at 64 slots and persist across calls, growing through
        // ReallocNativeArrays.
        if(!arraysInitialized)
        {
            GroundDetector.groundCastHits = new NativeArray<RaycastHit>(64, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            GroundDetector.groundCasts = new NativeArray<RaycastCommand>(64, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            arraysInitialized = true;
        }
        nonImportantGroundDetectors.Clear();
        queuedGroundDetectors.Clear();
        groundCastIndex = 0;
        for (int i = 0; i < GroundDetector.allGroundDetectors.Count; i++)
        {
            if(allGroundDetectors[i].c.prioritizeGroundRaycast)
            {
                GroundDetector.allGroundDetectors[i].UpdateRaycasts();
            }
            else
            {
                nonImportantGroundDetectors.Add(allGroundDetectors[i]);
            }
        }

        if(nonImportantGroundDetectors.Count > 0)
        {
            // Wraps to the start once the window has passed the end. Example: with 12 such
            // detectors, calls cover 0-4, 5-9, then 10-11, then wrap back to 0-4.
            if(index >= nonImportantGroundDetectors.Count) index = 0;
            for (int i = Mathf.Min(index, nonImportantGroundDetectors.Count); i < Mathf.Min(index + N, nonImportantGroundDetectors.Count); i++)
            {
                nonImportantGroundDetectors[i].UpdateRaycasts();
            }
            index += N;
        }

        if (GroundDetector.groundCastIndex != 0)
        {
            // Batch size 1 with a default dependency; the handle is completed only in
            // FinalizeGroundDetectAllChars.
            GroundDetector.raycastJobHandle = RaycastCommand.ScheduleBatch(GroundDetector.groundCasts, GroundDetector.groundCastHits, 1, new Unity.Jobs.JobHandle());
        }
    }
    
    public static void FinalizeGroundDetectAllChars()
    {
        // When nothing was queued no job was scheduled, so there is nothing to complete or finish.
        if (GroundDetector.groundCastIndex != 0)        
        {
            GroundDetector.raycastJobHandle.Complete();
            foreach (GroundDetector groundDetector in queuedGroundDetectors)
            {
                groundDetector.FinishRaycasts();
            }
        }
    }   

    int detectorCastIndex = -1;

    /// <summary>
    /// Fetched once from the character and cached; used to drop the character's own collider from
    /// the overlap.
    /// </summary>
    Collider[] parentColliders
    {
        get
        {
            if(_pc == null)
            {
                _pc = (character).GetComponentsInChildren<Collider>();
            }
            return _pc;
        }
    }

    Collider[] _pc;

    GameObject previousGroundObject;

    public bool playerVerticalPositionFailsafe;
    [ShowIf("playerVerticalPositionFailsafe")]
    public Transform highPoint;
    [ShowIf("playerVerticalPositionFailsafe")]
    public Transform lowPoint;
    Vector3 playerVerticalPositionFailsafeDistance;
    RaycastHit failSafeHit;

    public virtual void UpdateRaycasts()
    {
        SetCachedSelfTransform();
        Vector3 pos = this.cachedSelfTransform.position;


        if (testGround)
        {
            // When enabled, casts from highPoint toward lowPoint against environment layers and,
            // if it hits a moving platform, moves the character's transform to the hit point
            // before the overlap runs.
            if(playerVerticalPositionFailsafe)
            {
                var fdiff = lowPoint.position - highPoint.position;
                if(Physics.Raycast(highPoint.position, fdiff, out failSafeHit, fdiff.magnitude, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
                {
                    if(MovingPlatform.ObjectIsPlatform(failSafeHit.collider.gameObject))
                    {
                        var prev = character.cachedSelfTransform.position;
                        Debug.LogError("Raising kril by " + Vector3.Distance(prev, failSafeHit.point));
                        character.cachedSelfTransform.position = failSafeHit.point;
                    }
                }
            }
            
            // Overlap uses groundLayers and ignores triggers; with one result slot numHits is 0 or
            // 1.
            int numHits = Physics.OverlapSphereNonAlloc(pos + offset, this.radius, this.terrainSphereResult, GlobalSettings.settings.groundLayers, QueryTriggerInteraction.Ignore);

            // A self collider in the first overlap slot is cleared and no longer counted.
            if (runIgnoreSelfMethod)
            {
                if(terrainSphereResult[0] != null && parentColliders.Contains(terrainSphereResult[0]))
                {
                    terrainSphereResult[0] = null;
                    numHits--;
                }
            }
            
            
            bool overlapNew = numHits > 0;

            // Example: ground found this call but not the previous one leaves overlap false until
            // the next call also finds it.
            if (overlapNew && _overlapCurrent)
            {
                overlap = true;
            }
            else
            {
                overlap = false;
            }
            if (debugPrints)
            {
                if (!overlap)
                {
                    Teltavex.LogError("overlapNew: " + overlapNew + " overlapOld: " + _overlapCurrent + " raycast Result: " + ((terrainSphereResult[0] != null) ? terrainSphereResult[0].gameObject.name : "NULL") + " " + Time.fixedTime);
                }
            }
            _overlapCurrent = overlapNew;

            // Reserves the next batch slot, growing the shared arrays first if it is past the end.
            detectorCastIndex = groundCastIndex;
            if (detectorCastIndex >= GroundDetector.groundCasts.Length)
            {
                GroundDetector.ReallocNativeArrays();
            }
            groundCastIndex++;
            // Queued detectors are the ones FinalizeGroundDetectAllChars finishes; detectors
            // without testGround never read a hit.
            queuedGroundDetectors.Add(this);

            // Casts straight down from 2 units above the detector for up to 100 units, keeping one
            // hit.
            groundCasts[detectorCastIndex] = new RaycastCommand(pos + Vector3.up * 2, -Vector3.up, 100, GlobalSettings.settings.groundLayers, 1);
        }

        // Water is tested only for the player character, directly rather than through the batch.
        if (testWater && isPlayer)
        {
            // Cleared first because the non-alloc overlap leaves old entries past its hit count,
            // and TestWater scans the whole array.
            System.Array.Clear(this.waterColliders, 0, this.waterColliders.Length);
            Physics.OverlapSphereNonAlloc(pos + offset, this.radius, this.waterColliders, GlobalSettings.settings.waterLayers, QueryTriggerInteraction.Ignore);
            TestWater(waterColliders);
        }
    }

    public void ResetTag()
    {
        this.groundTag = "";
        this.groundNormal = Vector3.up;
    }

    public void FinishRaycasts()
    {
        // Must run after the batch job completes; detectorCastIndex is the slot reserved in
        // UpdateRaycasts.
        this.hitInfo = groundCastHits[detectorCastIndex];
        bool hit = hitInfo.collider != null;
        bool groundFound = false;

        // With no hit, groundHeight falls to -99999 so groundDistance becomes very large.
        groundHeight = hit ? hitInfo.point.y : -99999;
        if (touchingGround)
        {
            if(hit)
            {
                groundNormal = hitInfo.normal;
            }
            
            // The sphere overlap's collider takes precedence over the raycast's collider.
            if (terrainSphereResult.Length > 0 && terrainSphereResult[0] != null)
            {
                groundObject = terrainSphereResult[0].gameObject;
                groundFound = true;
            }
            else if(hit)
            {
                groundObject = hitInfo.collider.gameObject;
                groundFound = true;
            }
        }
        else
        {
            // Not touching ground clears the object and terrain even if the downward ray hit
            // something, while groundHeight still follows the ray.
            groundObject = null;
            terrainInGroundObject = null;
            groundFound = false;
        }
        

        // Messages fire only on a change of object, exit for the old one then entry for the new;
        // tag, layer and terrain refresh only when a new object was found.
        if (groundObject != previousGroundObject)
        {
            
            if (groundFound)
            {
                this.groundTag = groundObject.tag;
                this.groundLayer = groundObject.layer;
                terrainInGroundObject = groundObject.GetComponent<Terrain>();
            }
            if (previousGroundObject)
            {
                MovingPlatform.TrySendPlatformExitMessage(previousGroundObject, character);
            }
            if (this.hasGroundObject)
            {
                MovingPlatform.TrySendPlatformEntryMessage(groundObject, character);
            }
        }
        previousGroundObject = groundObject;
    }

    void TestWater(Collider[] colliders)
    {
        newLiquidColliders.Clear();
        // Collects every ILiquidCollider on the overlapped colliders into newLiquidColliders.
        for(int i = colliders.Length - 1; i >= 0; i--)
        {
            if(colliders[i])
            {
                var lc = colliders[i].GetComponent<ILiquidCollider>();
                if(lc != null)
                {
                    newLiquidColliders.Add(lc);
                }
            }
        }

        // Drops entries that are null or no longer overlapped, sending exit only to the non-null
        // ones; backwards so RemoveAt is safe.
        for(int i = currentLiquidColliders.Count - 1; i >= 0; i--)
        {
            var li = currentLiquidColliders[i];
            var nullChecker = li == null;
            if(nullChecker || !newLiquidColliders.Contains(li))
            {
                if(!nullChecker)
                    li.OnEntityExit(character);
                currentLiquidColliders.RemoveAt(i);
            }
        }

        // Adds newly overlapped liquids and sends them entry once; a liquid already tracked gets
        // no repeat message.
        for(int i = newLiquidColliders.Count - 1; i >= 0; i--)
        {
            var ali = newLiquidColliders[i];
            if(!currentLiquidColliders.Contains(ali))
            {
                currentLiquidColliders.Add(ali);
                ali.OnEntityEnter(character);
            }
        }
    }
    private List<ILiquidCollider> currentLiquidColliders = new List<ILiquidCollider>();
    private List<ILiquidCollider> newLiquidColliders = new List<ILiquidCollider>();

    public bool onMovingPlatform
    {
        get
        {
            return this.hasGroundObject && (this.groundObject.tag == "MovingPlatform" || MovingPlatform.ObjectIsPlatform(groundObject));
        }
    }

    public float groundDistance 
    {
        get
        {
            // Measured from the single player's height, not this detector's character, so on other
            // characters it gives the player's height above this detector's ground.
            return Player.singlePlayer.transform.position.y - groundHeight;
        }
    }
}
