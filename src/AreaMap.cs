/*
 * Draws a rotating UI map of the current level, built either from live play (player, corpse,
 * vision cone) or from saved location data. A refresh runs SetAreaMapData first, which picks the
 * active data set and loads its sprite. It then runs SetMapFromActive or SetMapFromData, which
 * place icons through Triangulate and record mapCenter, and finally rotates the background around
 * that centre. Triangulate converts world X/Z into map coordinates by matching the level's world
 * bounds to the data set's corner markers, and can pan the background so a chosen icon sits in the
 * middle. Enabled instances register in the static areaMaps list so the static refresh methods can
 * reach them, and map sprites are loaded from Resources and cached one at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using UnityEngine.UI;
using UnityEngine.Serialization;
using PelbeLia;

public class AreaMap : MonoBehaviour
{
    /// <summary>
    /// When true, the map is redrawn only through the static refresh calls; when false, enabling it
    /// immediately draws the live state.
    /// </summary>
    [FormerlySerializedAs("mapFromData")] public bool mapFromCrabfile = false;
    /// <summary>
    /// Index into areaMapDataSets. SetAreaMapData sets it, and every placement step reads it
    /// through activeDataSet, so it must be refreshed before icons are positioned.
    /// </summary>
    private int activeDataSetIndex = 0;
    [BoxGroup("Area Map")] public AreaMapDataSet[] areaMapDataSets;
    [BoxGroup("Area Map")] public RectTransform mapOverlay;

    [BoxGroup("Area Map")] public RectTransform playerIcon;

    [BoxGroup("Area Map")] public MapBossIcon pagurusIcon;
    [BoxGroup("Area Map")] public RectTransform visionCone;

    [BoxGroup("Area Map")] public RectTransform corpseIcon;

    [BoxGroup("Area Map")] public RectTransform compass;

    /// <summary>
    /// World direction that points up on the rotated map: the map's Z rotation is negated and
    /// applied about world Y to forward. Example: a map rotated 90 degrees gives Euler(0, -90, 0) *
    /// forward = (-1, 0, 0).
    /// </summary>
    private Vector3 trueNorthVector
    {
        get
        {
            Quaternion rot = Quaternion.Euler(0, -activeDataSet.mapTransform.localEulerAngles.z, 0);
            Vector3 forward = rot * Vector3.forward;
            return forward;
        }
    }

    [BoxGroup("Area Map")] public RectTransform fogOfWar;

    [BoxGroup("MSS")] public Transform mssTransform;
    /// <summary>
    /// Filled from the level's MSS positions in SetupMSS; entries past the level's count keep their
    /// old values and are not read.
    /// </summary>
    [BoxGroup("MSS")] public Vector3[] mssPositions = new Vector3[10];
    [BoxGroup("MSS")] public RectTransform[] mssIcons;

    [BoxGroup("New Carcinia")]
    public Image upperCrust;

    [BoxGroup("New Carcinia")]
    public Image lowerCrust;

    [BoxGroup("New Carcinia")]
    public string upperCrustSpriteResourceLocation;

    [BoxGroup("New Carcinia")]
    public string lowerCrustSpriteResourceLocation;

    [BoxGroup("Bleached City")]
    public Image bleachedCityMap;

    [BoxGroup("Bleached City")]
    public Image blackHaze;

    /// <summary>
    /// World position the map was last centred on: the live player, the death point or the spawn.
    /// </summary>
    private Vector3 centralLocation = Vector3.zero;
    private Vector3 corpseLocation = Vector3.zero;
    /// <summary>
    /// World-space position of the centred icon. It is the pivot for rotating the background and
    /// the MSS icons.
    /// </summary>
    private Vector3 mapCenter = Vector3.zero;

    private AreaMapDataSet activeDataSet
    {
        get { return areaMapDataSets[activeDataSetIndex]; }
    }

    /// <summary>
    /// Redraws, from the given saved location, every registered map whose mapFromCrabfile is set;
    /// other maps are skipped.
    /// </summary>
    public static void RefreshDataMap(PlayerLocationData location)
    {
        for (int i = 0; i < areaMaps.Count; i++)
        {
            if (areaMaps[i].mapFromCrabfile)
                areaMaps[i].RefreshMapWithFile(location);
        }
    }

    /// <summary>
    /// Uses the same filter, but each map reads the live game state through RefreshMapActive.
    /// </summary>
    public static void RefreshDataMapAsActive()
    {
        for (int i = 0; i < areaMaps.Count; i++)
        {
            if (areaMaps[i].mapFromCrabfile)
                areaMaps[i].RefreshMapActive();
        }
    }

    /// <summary>
    /// When a level has fewer MSS positions than there are icons, the surplus icons are hidden. A
    /// remaining icon is visible only if the inventory holds the matching item, but it is
    /// positioned either way.
    /// </summary>
    public void SetupMSS(PlayerLocationData location, Vector2 worldBottomLeft, Vector2 worldTopRight, Vector2 mapBottomLeft,
        Vector2 mapTopRight)
    {
        LevelData levelData = WorldData.globalWorldData.GetDataFromLevel(location.currentLevel);
        int mssAmount = levelData.mssPos.Length;
        for (int i = 0; i < mssIcons.Length; i++)
        {
            if (i >= mssAmount)
            {
                mssIcons[i].gameObject.SetActive(false);
            }
            else
            {
                mssPositions[i] = levelData.mssPos[i];
                mssIcons[i].gameObject.SetActive(CrabFile.current.inventoryData.HasItem(TeleportPanel.GetMss(location.currentLevel, i)));

                Triangulate(mssIcons[i], mssPositions[i], worldBottomLeft, worldTopRight, mapBottomLeft, mapTopRight);
                mssIcons[i].transform.localRotation = Quaternion.identity;
                // Orbits the icon around mapCenter by the map's negative Z rotation, then clears
                // its rotation so the icon moves with the map but stays upright.
                mssIcons[i].transform
                    .RotateAround(mapCenter, transform.forward, -activeDataSet.mapTransform.localEulerAngles.z);
                mssIcons[i].transform.localRotation = Quaternion.identity;

            }
        }
    }

    /// <summary>
    /// Fog of war is shown only in TheUnfathom, and there only when no LightController exists or
    /// its zone is not SBC. The loop skips data sets without a background and shows only the
    /// background whose level matches. It keeps the last matching index; with no match,
    /// activeDataSetIndex keeps its previous value and a warning is logged.
    /// </summary>
    public void SetAreaMapData(PlayerLocationData location)
    {

        // Set the Fogofmap
        fogOfWar.gameObject.SetActive(location.currentLevel == Level.TheUnfathom && (!LightController.instance || LightController.instance.currReverbZone != DepthFogPPSSettings.ReverbZone.SBC));

        // Becomes true only when a matching entry has an Image whose loaded sprite is non-null.
        bool foundAMap = false;
        for (int i = 0; i < areaMapDataSets.Length; i++) {
            if (!areaMapDataSets[i].bgTransform) continue;
            areaMapDataSets[i].bgTransform.gameObject.SetActive(location.currentLevel == areaMapDataSets[i].level);

            if (location.currentLevel == areaMapDataSets[i].level) {
                activeDataSetIndex = i;

                // The sprite goes on the mapTransform's Image; LoadSpriteForMap may return a
                // cached sprite or null.
                Image currentMapImage = areaMapDataSets[i].mapTransform.GetComponent<Image>();
                if (currentMapImage)
                {
                    currentMapImage.sprite = LoadSpriteForMap(location.currentLevel);
                    if(currentMapImage.sprite == null)
                    {
                        Teltavex.LogWarning("[AreaMap.SetAreaMapData] Map sprite was null. Not necessarily an error.");
                    }
                    else
                    {
                        foundAMap = true;
                    }
                }
                else
                {
                    Teltavex.LogWarning("[AreaMap.SetAreaMapData] Image for component not found");
                }
            }
        }

        if(!foundAMap)
        {
            Teltavex.LogWarning("[AreaMap.SetAreaMapData] Reached the end of SetAreaMapData, suggesting no map image was set.");
        }
    }

    public void SetMapDisplay()
    {

    }

    /// <summary>
    /// Live redraw from the current save's location data.
    /// </summary>
    public void RefreshMapActive()
    {
        RefreshMapWithFile(CrabFile.current.locationData, true);
    }

    /// <summary>
    /// SetAreaMapData must run first because it selects the data set that the placement methods
    /// read. Placement then sets mapCenter, which the final rotation below uses.
    /// </summary>
    public void RefreshMapWithFile(PlayerLocationData location, bool activePlay = false)
    {
        SetAreaMapData(location);
        if (activePlay)
            SetMapFromActive();
        else
            SetMapFromData(location);

        // All layer switching below is skipped when there is no LightController, which leaves
        // blackHaze and the crust images as they were.
        if (LightController.instance) {
        blackHaze.gameObject.SetActive(false);
        if (location.currentLevel == Level.NewCarcinia)
        {
            // The lower layer is chosen only in live play inside the NCLower zone, so saved-data
            // views always show the upper crust.
            var wantsLower = LightController.instance.currReverbZone == DepthFogPPSSettings.ReverbZone.NCLower & activePlay;

            upperCrust.gameObject.SetActive(!wantsLower);
            lowerCrust.gameObject.SetActive(wantsLower);
            
            // Runs after SetupMSS, so it overrides those icons' visibility: the upper layer hides
            // icon 3, and the lower layer hides icons 0 to 2.
            if(upperCrust.gameObject.activeSelf)
            {
                mssIcons[3].gameObject.SetActive(false);
                upperCrust.sprite = LoadMapForNewCarcinia(true);
            }

            if (lowerCrust.gameObject.activeSelf)
            {
                mssIcons[0].gameObject.SetActive(false);
                mssIcons[1].gameObject.SetActive(false);
                mssIcons[2].gameObject.SetActive(false);
                lowerCrust.sprite = LoadMapForNewCarcinia(false);
            }
        }
        else if(location.currentLevel == Level.TheBleachedCity)
        {
            // In live play inside the SBC zone, the city map is swapped for the black haze.
            var wantsHaze = LightController.instance.currReverbZone == DepthFogPPSSettings.ReverbZone.SBC & activePlay;

            blackHaze.gameObject.SetActive(wantsHaze);
            bleachedCityMap.gameObject.SetActive(!wantsHaze);
        }
        else if (location.currentLevel == Level.TrashIsland)
        {
             // TrashIsland only toggles the haze, using the NCLower zone test.
             var wantsHaze = LightController.instance.currReverbZone == DepthFogPPSSettings.ReverbZone.NCLower & activePlay;

            blackHaze.gameObject.SetActive(wantsHaze);
        }
        }

        // Rotation is reset before rotating around mapCenter so that repeated refreshes do not add
        // up angles; Vector3.forward is the normal of the UI plane.
        activeDataSet.bgTransform.localEulerAngles = Vector3.zero;
        activeDataSet.bgTransform.RotateAround(mapCenter, Vector3.forward, -activeDataSet.mapTransform.localEulerAngles.z);
    }

    private RectTransform parentRectTransform;

    private void Awake()
    {
        // Triangulate's clamping measures against this parent, so the map needs a parent with a
        // RectTransform.
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Holds enabled maps only: OnEnable adds an instance without duplicates, and OnDisable removes
    /// it.
    /// </summary>
    public static List<AreaMap> areaMaps = new List<AreaMap>();

    private void OnEnable()
    {
        if (!areaMaps.Contains(this))
        {
            areaMaps.Add(this);
        }

        // Maps that follow live state draw as soon as they are enabled; saved-data maps wait for
        // RefreshDataMap.
        if (!mapFromCrabfile)
        {
            RefreshMapActive();
        }
    }

    private void OnDisable()
    {
        if (areaMaps.Contains(this))
        {
            areaMaps.Remove(this);
        }
    }

    /// <summary>
    /// The boss icon shows only in TheOpenOcean while Pagurus is teltavex. When it is not teltavex, an
    /// icon reporting IsKilled is left in its current state.
    /// </summary>
    private void SetPagurus(Vector3 transformedBottomLeft, Vector3 transformedTopRight)
    {
        if (CrabFile.current.locationData.currentLevel == Level.TheOpenOcean)
        {
            if (Pagurus.instance && Pagurus.instance.teltavex)
            {
                // Placed with the same bounds as the player but without recentring the map.
                Triangulate(pagurusIcon.GetComponent<RectTransform>(), Pagurus.instance.transform.position,
                    transformedBottomLeft, transformedTopRight, activeDataSet.areaMapBottomLeft.anchoredPosition,
                    activeDataSet.areaMapTopRight.anchoredPosition);
                pagurusIcon.gameObject.SetActive(true);
            }
            else if (!pagurusIcon.IsKilled())
            {
                pagurusIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            pagurusIcon.gameObject.SetActive(false);
        }
    }
 
    /// <summary>
    /// Static, so it outlives any single map instance. A value of exactly Vector3.zero is read as
    /// no recorded death position, which sends the map to the saved spawn fallback.
    /// </summary>
    public static Vector3 playedKilledPosition = new Vector3(0, 0, 0);
 
    private void SetMapFromActive()
    {
        // Both the player icon and the vision cone follow whether the player exists and is alive;
        // the corpse icon starts hidden and is re-enabled below when needed.
        bool playerIsAlive = Player.singlePlayer && !Player.singlePlayer.dead;
        playerIcon.gameObject.SetActive(playerIsAlive);
        visionCone.gameObject.SetActive(playerIsAlive);
        corpseIcon.gameObject.SetActive(false);
        if (playerIsAlive)
        {
            centralLocation = Player.singlePlayer.transform.position;
            // Without a LevelDirector or its level data, only the icon visibility above is applied
            // and mapCenter keeps its old value.
            if (LevelDirector.instance && LevelDirector.instance.currentLevelData)
            {
                Vector2 transformedBottomLeft = LevelDirector.instance.currentLevelData.treasureMapBottomLeft;
                Vector2 transformedTopRight = LevelDirector.instance.currentLevelData.treasureMapTopRight;
                // isPlayer is passed only here, because that branch reads the live player's look
                // vector.
                Triangulate(playerIcon, centralLocation, transformedBottomLeft, transformedTopRight,
                    activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition,
                    true, true);
                SetupMSS(CrabFile.current.locationData, transformedBottomLeft, transformedTopRight,
                    activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition);
                mapCenter = playerIcon.transform.position;
                // An existing corpse is placed without recentring, so the map stays centred on the
                // player.
                if (PlayerCorpse.currentCorpse)
                {
                    corpseIcon.gameObject.SetActive(true);
                    Triangulate(corpseIcon, PlayerCorpse.currentCorpse.transform.position, transformedBottomLeft,
                        transformedTopRight, activeDataSet.areaMapBottomLeft.anchoredPosition,
                        activeDataSet.areaMapTopRight.anchoredPosition);
                }

                SetPagurus(transformedBottomLeft, transformedTopRight);
            }
        }
        else   // if its not alive save the position, you can treat it the same

        {
            Vector2 transformedBottomLeft;
            Vector2 transformedTopRight;

            // After a death, the map centres on the recorded kill position and shows the corpse
            // icon there.
            if (playedKilledPosition != Vector3.zero)
            {
                transformedBottomLeft = LevelDirector.instance.currentLevelData.treasureMapBottomLeft;
                transformedTopRight = LevelDirector.instance.currentLevelData.treasureMapTopRight;

                corpseIcon.gameObject.SetActive(true);
                centralLocation = playedKilledPosition;
                Triangulate(corpseIcon, centralLocation, transformedBottomLeft, transformedTopRight,
                    activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition,
                    false, true);
                SetupMSS(CrabFile.current.locationData, transformedBottomLeft, transformedTopRight,
                    activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition);
                mapCenter = corpseIcon.transform.position;

                SetPagurus(transformedBottomLeft, transformedTopRight);

            }
            else
            {

                // With no kill position, the bounds come from the world data and the map centres
                // on the save's spawn position, while the player icon remains hidden.
                LevelData levelData = WorldData.globalWorldData.GetDataFromLevel(CrabFile.current.locationData.currentLevel);
                transformedBottomLeft = levelData.treasureMapBottomLeft;
                transformedTopRight = levelData.treasureMapTopRight;

                centralLocation = CrabFile.current.locationData.spawnPos;
                Triangulate(playerIcon, centralLocation, transformedBottomLeft, transformedTopRight,
                    activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition,
                    false, true);
                SetupMSS(CrabFile.current.locationData, transformedBottomLeft, transformedTopRight,
                    activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition);
                mapCenter = playerIcon.transform.position;

                SetPagurus(transformedBottomLeft, transformedTopRight);

            }
        }
    }

    private void SetMapFromData(PlayerLocationData location)
    {
        // Saved-data views show the player icon but never the vision cone. The corpse icon's
        // visibility follows hasCorpse, but the icon is not positioned here.
        playerIcon.gameObject.SetActive(true);
        visionCone.gameObject.SetActive(false);
        corpseIcon.gameObject.SetActive(location.hasCorpse);

        LevelData levelData = WorldData.globalWorldData.GetDataFromLevel(location.currentLevel);
        Vector2 transformedBottomLeft = levelData.treasureMapBottomLeft;
        Vector2 transformedTopRight = levelData.treasureMapTopRight;

        // Picks the centre from spawnIn. MSS and WorldPoint index the level's arrays with the
        // saved index, while AnyPos and Zone use spawnPos directly; any other value leaves
        // centralLocation unchanged.
        switch (location.spawnIn)
        {
            case PlayerLocationData.SpawnIn.MSS:
                centralLocation = levelData.mssPos[location.mssIndex];
                break;
            case PlayerLocationData.SpawnIn.WorldPoint:
                centralLocation = levelData.worldPos[location.worldIndex];
                break;
            case PlayerLocationData.SpawnIn.AnyPos:
                centralLocation = location.spawnPos;
                break;
            case PlayerLocationData.SpawnIn.Zone:
                centralLocation = location.spawnPos;
                break;
        }
        Triangulate(playerIcon, centralLocation, transformedBottomLeft, transformedTopRight,
            activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition,
            false, true);
        // mapCenter is read after Triangulate so that it reflects the icon's new position.
        mapCenter = playerIcon.transform.position;

        SetupMSS(location, transformedBottomLeft, transformedTopRight,
            activeDataSet.areaMapBottomLeft.anchoredPosition, activeDataSet.areaMapTopRight.anchoredPosition);

        SetPagurus(transformedBottomLeft, transformedTopRight);
    }

    /// <summary>
    /// World X maps to map X and world Z maps to map Y, each through an unclamped ratio, so
    /// positions outside the bounds land outside the map rectangle. Example: world x bounds of
    /// -100..100 and a position of 50 give 0.75, and map x bounds of -200..200 then give 100.
    /// </summary>
    private void Triangulate(RectTransform icon, Vector3 worldPosition, Vector2 worldBottomLeft, Vector2 worldTopRight,
        Vector2 mapBottomLeft, Vector2 mapTopRight, bool isPlayer = false, bool centered = false)
    {
        float xPercent = InverseLerpUnclamped(worldBottomLeft.x, worldTopRight.x, worldPosition.x);
        float yPercent = InverseLerpUnclamped(worldBottomLeft.y, worldTopRight.y, worldPosition.z);
        Vector2 rawIconPosition = new Vector2(Mathf.LerpUnclamped(mapBottomLeft.x, mapTopRight.x, xPercent),
            Mathf.LerpUnclamped(mapBottomLeft.y, mapTopRight.y, yPercent));
        // This object's own RectTransform; the clamping below moves it, and every child icon moves
        // with it.
        RectTransform mapTransform = GetComponent<RectTransform>();

        icon.anchoredPosition = rawIconPosition;
        // Saved so the compass can be put back after the map is translated.
        Vector3 tempCompassPos = compass.transform.position;

        if (isPlayer)
        {
            // The icon's Z rotation is the signed angle around Y from the flattened look vector to
            // true north; the vision cone does the same with the camera's forward.
            icon.localEulerAngles = new Vector3(0, 0,
                Vector3.SignedAngle(Util.ZeroY(Player.singlePlayer.lookVector), Util.ZeroY(trueNorthVector), Vector3.up));
            visionCone.anchoredPosition = playerIcon.anchoredPosition;
            visionCone.localEulerAngles = new Vector3(0, 0,
                Vector3.SignedAngle(Util.ZeroY(CameraController.instance.cam.transform.forward), Util.ZeroY(trueNorthVector),
                    Vector3.up));
        }

        if (centered)
        {
            // Pans the background opposite to the icon, scaled by its X scale, so the icon lands
            // at the centre; the overlay and fog follow. Example: a raw position of (100, -40)
            // with scale 2 gives (-200, 80).
            activeDataSet.bgTransform.anchoredPosition = -rawIconPosition * activeDataSet.bgTransform.localScale.x;
            mapOverlay.anchoredPosition = activeDataSet.bgTransform.anchoredPosition;
            fogOfWar.anchoredPosition = icon.anchoredPosition;
            // Rotation is cleared while measuring so the world corners are axis-aligned, and it is
            // restored afterwards.
            Vector3 tempEulers = activeDataSet.bgTransform.localEulerAngles;
            activeDataSet.bgTransform.localEulerAngles = Vector3.zero;

            Vector3[] parentCorners = new Vector3[4];
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order, so index 0 is bottom-left and index 2 is top-right.
            parentRectTransform.GetWorldCorners(parentCorners);
            float rightMax = parentCorners[2].y;
            float leftMax = parentCorners[0].y;
            float topMax = parentCorners[0].x;
            float bottomMax = parentCorners[2].x;

            Vector3[] areaMapCorners = new Vector3[4];
            activeDataSet.bgTransform.GetWorldCorners(areaMapCorners);

            //adjusting y cords
            float topRight = areaMapCorners[2].y;
            float topLeft = areaMapCorners[0].y;
            float bottomLeft = areaMapCorners[0].x;
            float bottomRight = areaMapCorners[2].x;

            //clamp
            if (topRight < rightMax)
            {
                // If the background's top edge is below the parent's, the whole map moves up by
                // the gap; otherwise, if its bottom edge is above the parent's, the map moves down
                // by that gap.
                mapTransform.Translate(Vector3.up * (rightMax - topRight));
            }
            else if (topLeft > leftMax)
            {
                mapTransform.Translate(Vector3.up * (leftMax - topLeft));
            }
            // The same check on the X axis: a right edge left of the parent's shifts the map
            // right, and otherwise a left edge right of the parent's shifts it left.
            if (bottomRight < bottomMax)
            {
                mapTransform.Translate(Vector3.right * (bottomMax - bottomRight));
            }
            else if (bottomLeft > topMax)
            {
                mapTransform.Translate(Vector3.right * (topMax - bottomLeft));
            }

            activeDataSet.bgTransform.localEulerAngles = tempEulers;
        }

        compass.transform.position = tempCompassPos;
    }

    private Vector2 TransformByTrueNorth(Vector2 original)
    {
        return original;
    }

    /// <summary>
    /// Single-slot caches: one general level sprite and one New Carcinia layer sprite are kept
    /// loaded at a time, each with the level or layer it belongs to.
    /// </summary>
    private Sprite currentlyLoadedSpriteGeneralMap { get; set; } = null;
    private Sprite currentlyLoadedSpriteCarcinia { get; set; } = null;
    private Level? currentlyLoadedSpriteForLevel { get; set; } = null;
    private bool? newCarciniaMapLoadType { get; set; } = null;

    /// <summary>
    /// The upper and lower layers share one slot, so switching layers unloads the previous sprite
    /// before loading the other. The requested layer is recorded before loading, so a failed load
    /// keeps returning null for that layer, without retrying, until the other layer is asked for.
    /// </summary>
    private Sprite LoadMapForNewCarcinia(bool isUpper)
    {
        // If they asked for the same thing that we already have...
        if (newCarciniaMapLoadType != null && newCarciniaMapLoadType == isUpper)
        {
            // Return the same pointer if we already have what they're asking.
            if (currentlyLoadedSpriteCarcinia != null)
            {
                return currentlyLoadedSpriteCarcinia;
            }
            // We haven't loaded anything yet, or loaded something that was invalid.
            else
            {
                return null;
            }
        }

        // At this point in execution we will be loading a different sprite
        // If we have anything loaded, unload it.
        if (currentlyLoadedSpriteCarcinia != null)
        {
            Resources.UnloadAsset(currentlyLoadedSpriteCarcinia);
            currentlyLoadedSpriteCarcinia = null;
            newCarciniaMapLoadType = null;
        }

        // Hang onto what it is we're about to load this time so that next time around we can early out.
        newCarciniaMapLoadType = isUpper;

        // Load the new map image
        currentlyLoadedSpriteCarcinia = Resources.Load<Sprite>(isUpper ? upperCrustSpriteResourceLocation : lowerCrustSpriteResourceLocation);

        // Return that new map image.
        return currentlyLoadedSpriteCarcinia;
    }

    /// <summary>
    /// Returns the cached sprite when the same level is asked for again. The level is recorded
    /// before the lookup, so a missing resource path or a failed load keeps returning null without
    /// a new warning. Only a level with no data set clears the record, so the next call searches
    /// again.
    /// </summary>
    private Sprite LoadSpriteForMap(Level toLoad)
    {
        // If they asked for the same thing that we already have...
        if (currentlyLoadedSpriteForLevel != null && currentlyLoadedSpriteForLevel == toLoad)
        {
            // Return the same pointer if we already have what they're asking.
            if (currentlyLoadedSpriteGeneralMap != null)
            {
                return currentlyLoadedSpriteGeneralMap;
            }
            // We haven't loaded anything yet, or loaded something that was invalid.
            else
            {
                return null;
            }
        }

        // At this point in execution we will be loading a different sprite
        // If we have anything loaded, unload it.
        if (currentlyLoadedSpriteGeneralMap != null)
        {
            Resources.UnloadAsset(currentlyLoadedSpriteGeneralMap);
            currentlyLoadedSpriteGeneralMap = null;
            currentlyLoadedSpriteForLevel = null;
        }

        // Hang onto what it is we're about to load this time so that next time around we can early out.
        currentlyLoadedSpriteForLevel = toLoad;

        // Find which entry in our large list is for that level, then load it.
        for(int i=0; i < areaMapDataSets.Length; ++i)
        {
            AreaMapDataSet set = areaMapDataSets[i];
            if(set.level == toLoad)
            {
                if(string.IsNullOrWhiteSpace(set.resourcesPathToSprite))
                {
                    Teltavex.LogWarning($"[AreaMap.LoadSpriteForMap] The AreaMap for {toLoad} does not have a resource path. If you want to add it, put it under Assets/Art/UI/oading Images/TreasureMaps/Resources, then update the AreaMap prefab to point at its filename.", this);
                    return null;
                }

                currentlyLoadedSpriteGeneralMap = Resources.Load<Sprite>(set.resourcesPathToSprite);
                return currentlyLoadedSpriteGeneralMap;
            }
        }

        Teltavex.LogError($"[AreaMap.LoadSpriteForMap] Unable to find an AreaMapDataSet for {toLoad}", this);
        currentlyLoadedSpriteGeneralMap = null;
        currentlyLoadedSpriteForLevel = null;
        return null;
    }

    /// <summary>
    /// The inverse of LerpUnclamped, without clamping to 0..1. Example: a = -100, b = 100 and value
    /// = 150 give 1.25. If a equals b, the float division yields infinity or NaN instead of
    /// throwing.
    /// </summary>
    public static float InverseLerpUnclamped(float a, float b, float value)
    {
        return (value - a) / (b - a);
    }
}

/// <summary>
/// Per-level binding serialized in the inspector. It holds the level it serves, its sprite path
/// under Resources, the background and map transforms, and two corner markers whose anchored
/// positions give the map-space bounds used by Triangulate.
/// </summary>
[System.Serializable]
public class AreaMapDataSet
{
    [BoxGroup("Area Map")]
    public Level level;

    [BoxGroup("Area Map")]
    public string resourcesPathToSprite;

    /// <summary>
    /// Shown only for the current level; it is panned and rotated to centre the map.
    /// </summary>
    [BoxGroup("Area Map")] public RectTransform bgTransform;

    /// <summary>
    /// Holds the map Image. Its Z rotation defines true north and sets the rotation applied to the
    /// background and MSS icons.
    /// </summary>
    [BoxGroup("Area Map")] public RectTransform mapTransform;

    [BoxGroup("Area Map")] public RectTransform areaMapBottomLeft;

    [BoxGroup("Area Map")] public RectTransform areaMapTopRight;
}
