/*
 * Lazily found scene singleton, plus a static count of umami drops summed over enemies whose
 * GameObjects are active. Three such enemies dropping 2, 0 and 5 give 7.
 */
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;

// ReSharper disable once CheckNamespace
public class AreaManager : MonoBehaviour
{

    private static AreaManager _instance;
    public static AreaManager instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<AreaManager>();
            return _instance;
        }
    }

    private void Start()
    {
        
    }

    public static int CountUmami()
    {
        int count = 0;
        var enemies = FindObjectsOfType<Enemy>();
        foreach (var enemy in enemies)
        {
            if (enemy.gameObject.activeInHierarchy)
                count += enemy.umamiDrops;
        }
        return count;
    }
}
