/*
 * Moves the respawn point after the player dies, once the NemmaSavedKril progress flag of the
 * active save is unlocked. While enabled, on each OnPlayerDied event it takes the first level
 * manager, replaces that manager's first world point with thresholdWorldPoint and makes
 * thresholdGate its start gate.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class UnfathomSpawnPoint : MonoBehaviour {
    private LevelManager levelManager;

    [FormerlySerializedAs("thresholdSpawnPoint")] public WorldPoint thresholdWorldPoint;
    public LoadingZone thresholdGate;

    private void OnEnable() {
        GameManager.events.OnPlayerDied += SetSpawnPoints;
    }

    private void OnDisable() {
        GameManager.events.OnPlayerDied -= SetSpawnPoints;
    }

    private void SetSpawnPoints() {
        // Any exception, such as one from indexing an empty levelManagers collection, is logged
        // instead of propagating to whatever raised the event.
        try {
            levelManager = LevelDirector.instance.levelManagers[0];

            if (GameManager.instance.activeCrabfile.progressData[ProgressData.TheUnfathomProgress.NemmaSavedKril].unlocked) {
                levelManager.worldPoints[0] = thresholdWorldPoint;
                levelManager.SetStartGate(thresholdGate);
            }
        }
        catch (System.Exception e) {
            Debug.LogError(e);
        }
    }

}
