/*
 * Keeps a scene-wide list of Enemy components, reached through a singleton that is found lazily.
 * Inspector buttons gather every Enemy in the scene, clear the list, or kill them all.
 * CacheStartingTransforms fills two lists that run parallel to enemies, so it belongs after the
 * list is filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    [NonSerialized]
    private static EnemyManager _instance;

    [SerializeField]
    public List<Enemy> enemies;
    
    [SerializeField]
    public List<Vector3> enemyPositions;
    
    [SerializeField]
    public List<Quaternion> enemyRotations;
    /// <summary>
    /// Searches the scene on first read and reuses the result; returns null while no EnemyManager
    /// exists.
    /// </summary>
    public static EnemyManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<EnemyManager>();
            }
            return _instance;
        }
    }

    void Awake() {
        
    }

    public void CacheStartingTransforms() {
        // Cleared first so index i in both lists matches enemies[i].
        enemyPositions.Clear();
        enemyRotations.Clear();
        for (int i = 0; i < enemies.Count; i++) {
            enemyPositions.Add(enemies[i].transform.position);
            enemyRotations.Add(enemies[i].transform.rotation);
        }
    }
    
    public void ResetAllEnemies() {
        KillAllEnemies();
        for (int i = 0; i < enemies.Count - 1; i++) {
        }
    }
    
    [Button()]
    public void KillAllEnemies() {
        StartCoroutine(KillAllSlowly());
    }

    [Button]
    public void CollectEnemies() {
        // Clearing first stops a repeated collect from adding each enemy twice.
        ClearEnemies();
        var foundEnemies = FindObjectsOfType(typeof(Enemy));
        foreach (var e in foundEnemies) {
            enemies.Add((Enemy)e);
        }
    }

    [Button]
    public void ClearEnemies() {
        enemies.Clear();
    }
    
    /// <summary>
    /// Kills one enemy every 0.1 s and then clears the list; with 5 enemies that takes about 0.6 s.
    /// Null entries are skipped without a wait, and inactive enemies are switched on before
    /// ForceDeath is called.
    /// </summary>
    IEnumerator KillAllSlowly() {
        foreach (Enemy e in enemies) {
            if (e == null) {
                continue;
            }
            e.gameObject.SetActive(true);
            e.ForceDeath();
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.1f);
        enemies.Clear();
    }
}
