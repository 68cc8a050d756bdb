/*
 * Runs a crab boss that throws its gun as a shell, can answer the player's drinking with a quick
 * shot, and spawns ink clouds that block focus. Animation events drive it through
 * AnimationTrigger. Throwing clears hasGun until trigger 2 restores it, and gun loss also resets
 * the drink reaction so it can fire again. Targeting, damage and spearing all need the
 * meshRenderer object to be active.
 */
using UnityEngine;

public class Inkerton : Crab
{
    public override bool canBeDamaged => base.canBeDamaged && meshRenderer.activeSelf;

    public override bool canBeFocused => base.canBeDamaged && meshRenderer.activeSelf;

    public override bool currentlySpearable => base.currentlySpearable && meshRenderer.activeSelf;
    public float shellThrowForce = 50;
    public Transform spawnShellTransform;
    public Shell shellToSpawn;
    public bool hasGun = true;
    public AIState quickShoot;
    public Hitbox quickShootHitbox;
    public BossBanter banter;
    public float focusBlockerLifeTime = 5;
    private bool readingDrink = false;
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void Start() {
        base.Start();
        view.anim.SetBool("HasGun", hasGun);
    }

    protected override void UpdateEntity() {
        base.UpdateEntity();
        // readingDrink makes each drink be judged once per gun; it is cleared only in SpawnShell.
        // Half the time the current state is broken off for a heavy quick shot.
        if (Player.singlePlayer.drinking && !readingDrink && quickShoot.gameObject.activeInHierarchy && hasGun) {
            readingDrink = true;
            if (Random.value > 0.5f) {
                currentAIState.Break();
                quickShoot.EnterState();
                quickShootHitbox.hitWeight = HITWEIGHT.Heavy;

            }
        }
    }

    protected override void OnDestroy() {
        AchievementThrower.SetValue("BossDefeated_Inkerton", 1);
        base.OnDestroy();
    }

    public void FishingParry() {
        GUIManager.instance.fishingUI.Autofail();
        banter.PlayBanter(banter.entries[1]);
    }

    /// <summary>
    /// Indices come from animation events: 0 throws the shell, 1 spawns the ink cloud, 2 gives the
    /// gun back and 3 destroys the boss.
    /// </summary>
    public override void AnimationTrigger(int index) {
        if (index == 0) {
            SpawnShell();
        }
        if (index == 1) {
            SpawnInkCloud();
        }
        if (index == 2) {
            hasGun = true;
            view.anim.SetBool("HasGun", true);
        }
        if (index == 3) {
            Destroy(gameObject);
        }
    }

    private void SpawnShell() {
        hasGun = false;
        view.anim.SetBool("HasGun", false);
        // The shell is created under this transform and then unparented, so it moves freely. It is
        // thrown along the negative up axis of the spawn point.
        Shell shell = Instantiate(shellToSpawn, transform);
        shell.transform.SetParent(null);
        shell.transform.position = spawnShellTransform.transform.position;
        shell.transform.rotation = spawnShellTransform.transform.rotation;
        shell.rb.velocity = -spawnShellTransform.up * shellThrowForce;
        // The thrown shell takes the current material first. A new index is then picked for the
        // boss's own second material slot, so the next shell matches what the boss wears.
        shell.view.mainRenderer.material = partyPooperMaterials[materialIndex];
        readingDrink = false;
        quickShootHitbox.hitWeight = HITWEIGHT.Default;
        materialIndex = Random.Range(0, partyPooperMaterials.Length - 1); 
        // Renderer.materials returns an array, so slot 1 is changed in that array and the whole
        // array is assigned back.
        Material[] mats = view.mainRenderer.materials;
        mats[1] = partyPooperMaterials[materialIndex];
        view.mainRenderer.materials = mats;


    }
    private int materialIndex;
    public GameObject meshRenderer;
    public Material[] partyPooperMaterials;

    public Transform focusBlockSpawnPoint;
    public GameObject focusBlocker;
    public void SpawnInkCloud() {
        // The cloud is destroyed after focusBlockerLifeTime seconds, 5 by default.
        Destroy(Instantiate(focusBlocker, focusBlockSpawnPoint.transform.position, Quaternion.identity), focusBlockerLifeTime);
    }

}
