/*
 * Instantiates objectToSpawn at this object's position and rotation, from the inspector button or,
 * when spawnViaKeyCode is set, on a key press; subclasses override Spawn.
 */
using NaughtyAttributes;
using UnityEngine;

public class SpawnAThing : MonoBehaviour
{
    public GameObject objectToSpawn;
    public bool spawnViaKeyCode;
    public KeyCode keyCode;

    private void Update()
    {
        if (spawnViaKeyCode)
        {
            if (Input.GetKeyDown(keyCode))
            {
                Spawn();
            }
        }
    }

    [Button("Spawn")]
    protected virtual void Spawn()
    {
        GameObject newGO = Instantiate(objectToSpawn, transform.position, transform.rotation);
    }
}
