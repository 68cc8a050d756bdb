/*
 * Stores a shell away while the effect runs: applying hides the shell and parks it under the
 * GameManager, and removal moves it back into the game scene above and beside the player and shows
 * it again. It reuses the juggernaut particle prefab.
 */
using UnityEngine;

public class PocketShell : StatusEffect {
    Player player;

    public Shell shell;

    public PocketShell(Shell s, float totalDecayTime = -1f) : base() {
        this.decayOverTime = (totalDecayTime != -1f);
        this.totalDecayTime = totalDecayTime;
        this.decayTime = totalDecayTime;
        this.shell = s;
    }
    public override void OnApplied(Entity target) {
        target.statusEffects.pocketShell = true;
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.juggernautParticlePrefab);
        Transform t = shell.transform;
        shell.gameObject.SetActive(false);
        // Parented to the GameManager object so the hidden shell leaves its previous parent while
        // stored.
        t.parent = GameManager.instance.transform;
        t.localPosition = Vector3.zero;
    }

    public override void UpdateEffect(Entity target) {
        if (player == null) {
            player = target as Player;
        }

        // Looks up the pocket shell technique entry in the current file's inventory data every
        // frame.
        CrabFile.current.inventoryData["Technique_PocketShell"].LookupItem();
    }

    public override void OnRemoved(Entity target) {
        target.statusEffects.pocketShell = false;
        Transform t = shell.transform;
        t.SetParent(null);
        LevelDirector.instance.MoveObjectToGameScene(shell.gameObject);
        // Uses the target as player when no update has set it yet. The shell
        // reappears 3 up and 2 across.
        if (player == null) {
            player = target as Player;
        }
        Vector3 v = player.rb.position;
        v.y += 3;
        v.x += 2;
        t.position = v;
        shell.gameObject.SetActive(true);
        // Flags the effect as destroyed once the shell has been returned.
        Destroy();
    }
}
