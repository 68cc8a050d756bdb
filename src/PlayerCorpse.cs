/*
 * Keeps one corpse object in the world holding the player's dropped shell, bread clips and
 * stowaway names. currentCorpse points at the live instance, and the four-argument Init destroys
 * any earlier one before spawning. The parameterless Init reads the saved corpse values from
 * CrabFile.current, records them as CorpseData in the location data, then spawns through the
 * four-argument overload. Interact hands everything back to the player, destroys the corpse,
 * clears the saved corpse data and autosaves.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLia;

public class PlayerCorpse : InteractableEntity {
    public static PlayerCorpse currentCorpse;
    /// <summary>
    /// Three slots, one per equipped stowaway slot. They all start empty and are passed to
    /// RegainStowaways on pickup.
    /// </summary>
    public string[] stowaways = { InventoryData.EmptyStowawayName, InventoryData.EmptyStowawayName, InventoryData.EmptyStowawayName };
    /// <summary>
    /// Only these layers count as ground for SnapToSurface.
    /// </summary>
    private string[] layersForSurface = new string[] { "Default", "Terrain", "Environment" };

    [System.Serializable]
    public struct CorpseData {
        public Vector3 location;
        public string shellName;
        public int shellHealth;
        public int breadclips;
        public Level currentLevel;
        public CorpseData(Vector3 loc, string shell, int hp, int bread, Level cL) {
            location = loc;
            shellName = shell;
            shellHealth = hp;
            breadclips = bread;
            currentLevel = cL;
        }
    }
    [NaughtyAttributes.ReadOnly] public Shell currentShell;
    [NaughtyAttributes.ReadOnly] public int breadClips;
    public override SpearTech.SPEARHITTYPE spearableType => SpearTech.SPEARHITTYPE.ITEM;
    /// <summary>
    /// Can only be speared while the component is enabled.
    /// </summary>
    public override bool currentlySpearable => enabled;

    public void AddToSpearTargetableList() {
        ALL_SPEAR_TARGETABLES.Add(this);
    }
    public void RemoveFromSpearTargetableList() {
        ALL_SPEAR_TARGETABLES.Remove(this);
    }

    public static void Init() {
        Vector3 loc = CrabFile.current.GetVector3("corpseLocation");
        string shell = "";
        int hp = 0;
        // The saved shell name is only used once either progress flag is unlocked. Otherwise shell
        // stays "" and Init spawns no shell, though health is still read.
        if (CrabFile.current.progressData[ProgressData.ShallowsProgress.GotStringQuest].unlocked || CrabFile.current.progressData[ProgressData.ShallowsProgress.NephroDefeated].unlocked)
            shell = CrabFile.current.GetString("corpseShellName");
        hp = CrabFile.current.GetInt("corpseShellHealth");
        int bread = CrabFile.current.GetInt("corpseBreadClips");
        CorpseData f = new CorpseData(loc, shell, hp, bread, CrabFile.current.locationData.currentLevel);
        CrabFile.current.locationData.AssignCorpseData(f);
        Init(loc, shell, hp, bread);
    }


    /// <summary>
    /// Returns a fresh three-slot array holding at most one equipped stowaway, in its original
    /// slot. It is all empty when nothing is equipped.
    /// </summary>
    public static string[] AssignRandomStowaway() {
        RandomStowaway ran = PickAStowaway(CrabFile.current.inventoryData.equippedStowaways);
        string[] newStow = new string[] { InventoryData.EmptyStowawayName, InventoryData.EmptyStowawayName, InventoryData.EmptyStowawayName };
        if (ran.slot >= 0 && ran.stowawayName != InventoryData.EmptyStowawayName) {
            newStow[ran.slot] = ran.stowawayName;
        }

        return newStow;
    }

    /// <summary>
    /// Needs at least three entries. For {A, empty, C} the candidates are [0, 2]; Random.Range(0,
    /// 2) on ints gives 0 or 1, so slot 0 or 2 is picked with equal chance. With no passengers it
    /// returns slot -1 and a null name, which AssignRandomStowaway's slot check rejects.
    /// </summary>
    public static RandomStowaway PickAStowaway(string[] pass) {
        List<int> passengers = new List<int>();
        for (int i = 0; i < 3; i++) {
            if (pass[i] != InventoryData.EmptyStowawayName) {
                passengers.Add(i);
            }
        }
        if (passengers.Count == 0) {
            return new RandomStowaway(-1, null);
        }
        int chosenPos = Random.Range(0, passengers.Count);

        return new RandomStowaway(passengers[chosenPos], pass[passengers[chosenPos]]);
    }

    public struct RandomStowaway {
        public string stowawayName;
        public int slot;
        public RandomStowaway(int s, string incStow) {
            slot = s;
            stowawayName = incStow;
        }
    }


    public static void Init(Vector3 location, string shellName, int shellHealth, int breadClips) {
        if (currentCorpse) Destroy(currentCorpse.gameObject);
        currentCorpse = Instantiate(GlobalSettings.settings.playerCorpse);
        currentCorpse.transform.position = location;
        currentCorpse.breadClips = breadClips;

        if (!string.IsNullOrEmpty(shellName)) {
            // The shell name is resolved through the inventory item to its collectable's shell
            // prefab.
            Shell shell = (CrabFile.current.inventoryData[shellName].LookupItem() as ShellCollectable).GetShellPrefab();
            if (shell) {
                Shell thisShell = Instantiate(shell);
                thisShell.transform.SetParent(currentCorpse.transform);
                // Integer Random.Range, so the yaw is a whole degree from 0 to 359.
                thisShell.transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
                thisShell.transform.localPosition = Vector3.zero;
                // The shell is made kinematic and has interaction blocked while it sits on the
                // corpse. Interact unparents it before handing it to the player.
                thisShell.rb.isKinematic = true;
                thisShell.SetHealth(shellHealth);
                currentCorpse.currentShell = thisShell;
                currentCorpse.currentShell.blockInteraction = true;
            }
        }
        currentCorpse.SnapToSurface();
    }

    /// <summary>
    /// Same shell setup as the four-argument overload, built from a CorpseData. Surface snapping
    /// comes from OnEnable and Start.
    /// </summary>
    public static void Init(CorpseData data) {
        currentCorpse = Instantiate(GlobalSettings.settings.playerCorpse);
        currentCorpse.transform.position = data.location;
        currentCorpse.breadClips = data.breadclips;

        if (!string.IsNullOrEmpty(data.shellName)) {
            Shell shell = (CrabFile.current.inventoryData[data.shellName].LookupItem() as ShellCollectable).GetShellPrefab();
            if (shell) {
                Shell thisShell = Instantiate(shell);
                thisShell.transform.SetParent(currentCorpse.transform);
                thisShell.transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
                thisShell.transform.localPosition = Vector3.zero;
                thisShell.rb.isKinematic = true;
                thisShell.SetHealth(data.shellHealth);
                currentCorpse.currentShell = thisShell;
                currentCorpse.currentShell.blockInteraction = true;
            }
        }
    }
    protected override void OnEnable() {
        SnapToSurface();
        base.OnEnable();
    }
    protected override void Start() {
        SnapToSurface();
        base.Start();
    }
    [NaughtyAttributes.Button]
    public void SnapToSurface() {
        // The ray starts one unit above along local up and casts up to 40 units down along local
        // down. On a hit the corpse rests 0.25 units above the ground; on a miss it stays where it
        // is.
        if (Physics.Raycast(transform.position + transform.up, transform.TransformDirection(-Vector3.up), out RaycastHit hit, 40, LayerMask.GetMask(layersForSurface))) {
            transform.position = hit.point + (transform.up * .25f);
        }
    }
    public override void Interact() {
        ParticleManager.instance.SpawnFromPool(ParticleManager.instance.corpseGet, transform.position);
        AudioManager.PlayOneShot("UI/Corpse_Retrieved");
        PassengerManager.instance.RegainStowaways(stowaways);
        if (currentShell) {
            // Unparented while keeping its world pose, so destroying the corpse below does not
            // take the shell with it.
            currentShell.transform.SetParent(null, true);
            Player.singlePlayer.SwapShell(currentShell, true);
        }
        // One particle per five clips, rounded: 23 clips give 4.6, so 5 particles. The wallet
        // still receives the full 23.
        ParticleManager.instance.SpawnClips(transform.position, Mathf.RoundToInt(breadClips / 5f));
        CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, breadClips);
        GUIManager.instance.PlayStuffRecovered();
        // Unity defers Destroy to the end of the frame, so the data clear and autosave below still
        // run.
        Destroy(gameObject);
        CrabFile.current.locationData.ClearCorpseData();
        GameManager.instance.AutoSave(false);
    }

    public void Vanish() {
        Teltavex.LogError("CORPSE VANISHING");
    }
}
