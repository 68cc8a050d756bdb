/*
 * Keeps one ally in the world while the passenger is in a shell. Update spawns the ally at the
 * player and moves it into the player's scene, and it destroys the ally when the shell is gone or
 * on removal.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PassengerAllyBehavior : PassengerBehaviour
{
    public Entity allyPrefab;
    private Entity currentAlly;

    /// <summary>
    /// Checked every frame, so a destroyed ally is respawned while the shell remains.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (shell && !currentAlly)
        {
            SpawnAlly();
        }
        else if (!shell && currentAlly)
        {
            TryDestroyAlly();
        }
    }

    private void SpawnAlly()
    {
        currentAlly = Instantiate(allyPrefab, Player.singlePlayer.GetCenter(), Quaternion.identity);

        // Move the spawned ally to the player's scene
        SceneManager.MoveGameObjectToScene(currentAlly.gameObject, Player.singlePlayer.gameObject.scene);
    }

    private void TryDestroyAlly()
    {
        if (currentAlly)
        {
            Destroy(currentAlly.gameObject);
        }
        currentAlly = null;
    }

    protected override void OnRemovedFromShell()
    {
        TryDestroyAlly();
    }
}
