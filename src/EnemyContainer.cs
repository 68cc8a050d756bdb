using System.Collections.Generic;
using UnityEngine;

//This is meant to be used as a callback to fill the global enemy count with spawn time enemies

public class EnemyContainer : MonoBehaviour
{
    public List<Enemy> enemies = new List<Enemy>();
    /// <summary>
    /// Copies this container's enemies into the global enemy list when the scene loads.
    /// </summary>
    private void Awake()
    {
        //Prevents load errors
        if (!EnemyManager.instance) { return; }
        foreach (Enemy enemy in enemies)
        {
            EnemyManager.instance.enemies.Add(enemy);
        }
    }
}
