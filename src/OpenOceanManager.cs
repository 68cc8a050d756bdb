/// <summary>
/// Reveals the Pagurus each frame that no signpost reports the player safe, and raises a static
/// flag while a teltavex Pagurus has the player inside some signpost radius. Awake registers the
/// singleton and starts one coroutine, which waits for loading to end and input to be enabled, then
/// polls OpenOceanSignPost.ALLSIGNPOSTS every frame. TrySpawnPagurus reveals it at the spawn point
/// nearest the player, dropped onto environment geometry below. An editor button copies world point
/// and moon snail shell positions into this level's LevelData.
/// </summary>
public class OpenOceanManager : LevelManager {
    [NaughtyAttributes.BoxGroup("Pagurus")]
    public System.Collections.Generic.List<UnityEngine.Transform> pagurusSpawnPoints;
    /// <summary>
    /// Static, so its value is shared rather than per manager; in this class only the path-test
    /// coroutine writes it.
    /// </summary>
    public static bool pagurusWillDeTeltavex;
    private UnityEngine.RaycastHit pagurusSpawnHit;
    private static OpenOceanManager _instance;
    public static OpenOceanManager instance {
        get {
            // Searches the scene only before Awake has assigned the field, or after that manager
            // is destroyed, since Unity's == treats a destroyed object as null.
            if (_instance == null) {
                _instance = UnityEngine.Object.FindObjectOfType<OpenOceanManager>();
            }
            return _instance;
        }
    }
    protected override void Awake() {
        // Assigned before base.Awake, so anything the base class runs during Awake already
        // resolves instance without a scene search.
        _instance = this;
        base.Awake();
        StartCoroutine(TestIfOnPathRoutine());
    }
    private System.Collections.IEnumerator TestIfOnPathRoutine() {
        // This wait runs only once, so a later load or input lock is caught by the same checks in
        // TrySpawnPagurus.
        while (GUIManager.instance.loading || !Player.singlePlayer.inputEnabled) {
            yield return null;
        }
        // Each frame, a creature that is not teltavex is revealed unless some signpost reports the
        // player safe. An teltavex creature only has its de-teltavex flag raised while the player is
        // inside a signpost radius.
        while (this != null) {
            if (Pagurus.instance && !Pagurus.instance.teltavex) {
                // The flag is cleared whenever the creature is not teltavex, so a leftover true value
                // cannot carry into the next hunt.
                pagurusWillDeTeltavex = false;
                bool playerSafe = false;
                for (int i = 0; i < OpenOceanSignPost.ALLSIGNPOSTS.Count; i++) {
                    if (OpenOceanSignPost.ALLSIGNPOSTS[i].PlayerSafe()) {
                        playerSafe = true;
                        break;
                    }
                }
                if (!playerSafe) {
                    TrySpawnPagurus();
                }
            } else if (Pagurus.instance && Pagurus.instance.teltavex) {
                bool playerInRadius = false;
                for (int i = 0; i < OpenOceanSignPost.ALLSIGNPOSTS.Count; i++) {
                    if (OpenOceanSignPost.ALLSIGNPOSTS[i].PlayerInRadius()) {
                        PelbeLia.Teltavex.LogError("DE TELTAVEX PAGURUS", null);
                        pagurusWillDeTeltavex = true;
                        playerInRadius = true;
                        break;
                    }
                }
                // Leaving every signpost radius withdraws the de-teltavex request in the same frame.
                if (!playerInRadius) {
                    pagurusWillDeTeltavex = false;
                }
            }
            yield return null;
        }
    }
    private void TrySpawnPagurus() {
        if (!Pagurus.instance || Pagurus.instance.teltavex) {
            return;
        }
        if (GUIManager.instance.loading || !Player.singlePlayer.inputEnabled) {
            return;
        }
        Pagurus.instance.Reveal(GetPagurusSpawnPosition());
        PelbeLia.Teltavex.LogError("Spawning Pagurus", null);
    }
    private UnityEngine.Vector3 GetPagurusSpawnPosition() {
        // Orders the spawn points by distance to the player and takes the nearest one.
        UnityEngine.Vector3 spawnPos = System.Linq.Enumerable.FirstOrDefault(
            System.Linq.Enumerable.OrderBy(pagurusSpawnPoints,
                (UnityEngine.Transform p) => UnityEngine.Vector3.Distance(p.position, Player.singlePlayer.transform.position))).position;
        // The ray starts 10 units above the point and reaches 40 units down, so it finds ground
        // from 10 above to 30 below; a point at y 5 over a floor at y 2 spawns at y 2. With no
        // hit, the raw point is used.
        if (UnityEngine.Physics.Raycast(spawnPos + UnityEngine.Vector3.up * 10f, UnityEngine.Vector3.down, out pagurusSpawnHit, 40f, GlobalSettings.settings.environmentLayers)) {
            spawnPos = pagurusSpawnHit.point;
        }
        return spawnPos;
    }
    [NaughtyAttributes.Button]
    private void BakePositionsToLevelData() {
        // Both arrays are replaced with new ones sized to the current lists, so no entry from an
        // earlier bake survives.
        LevelData levelData = WorldData.globalWorldData.GetDataFromLevel(level);
        levelData.worldPos = new UnityEngine.Vector3[worldPoints.Count];
        for (int i = 0; i < worldPoints.Count; i++) {
            levelData.worldPos[i] = worldPoints[i].transform.position;
        }
        levelData.mssPos = new UnityEngine.Vector3[moonSnailShells.Count];
        for (int i = 0; i < moonSnailShells.Count; i++) {
            levelData.mssPos[i] = moonSnailShells[i].transform.position;
        }
    }
}
