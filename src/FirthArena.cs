/*
 * Registers the scene's arena as a static instance and points Firth.phase2Instance at its assigned
 * Firth; Firth reads the arena's center and teleport points.
 */
using UnityEngine;

public class FirthArena : MonoBehaviour
{
    public Firth firth2;
    public static FirthArena instance;
    public Transform firthArenaCenter;
    public Transform[] teleportLocations;
    private void Awake()
    {
        instance = this;
        Firth.phase2Instance = firth2;
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < teleportLocations.Length; i++)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(teleportLocations[i].position, 2);
        }
    }
}
