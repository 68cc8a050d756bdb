/*
 * Keeps one plug Shell at a spawn point for as long as the progress entry picked by choice is
 * still locked. It spawns a plug on enable. It spawns again when the player enters this trigger
 * after the plug has strayed far. When respawnAutomatically is on, it also spawns every frame the
 * plug is gone.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlugSpawner : MonoBehaviour
{
    public Transform spawnPoint;
    public Shell plug;
    public ProgressReaderBase.ChoiceEnum choice;
    public Shell currentPlug;
    private bool shellBroke = false;

    public bool respawnAutomatically = false;
    public bool setNonKinematic = false;

    private bool isSocketed = false;

    private void OnEnable()
    {
        Spawn();
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        // Unity's destroyed-object check makes this true once the plug has been destroyed, so a
        // replacement appears on the next frame.
        if (respawnAutomatically && !currentPlug)
        {
            Spawn();
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Respawn();
        }
    }

    private void Respawn()
    {

        if (currentPlug)
        {
            // Only a plug more than 125 units from the spawn point is replaced; a nearby plug is
            // left where it is.
            if(Vector3.Distance(spawnPoint.position, currentPlug.GetCenter()) > 125)
            {
                Destroy(currentPlug.gameObject);
                Spawn();
            }
        }
        else Spawn();
    }

    [Button]
    private void Spawn()
    {

        //If progress has been unlocked, then plug is destroyed when shell is picked up
        if (!CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked)
        {
            currentPlug = Instantiate(plug.gameObject, spawnPoint.position, spawnPoint.rotation).GetComponent<Shell>();
            // Instantiate places the copy in the active scene, so it is moved into this spawner's
            // scene.
            SceneManager.MoveGameObjectToScene(currentPlug.gameObject, gameObject.scene);
            if (setNonKinematic) currentPlug.rb.isKinematic = false;
        }
    }

}
