/*
 * Spawns a group of enemies described by an EncounterData asset as children of this object and
 * tracks them through a simple combat state. StartEncounter spawns the enemies, marks each one and
 * subscribes DeathListener to its death event. Each death removes that enemy from spawnedEnemies,
 * and the last one moves the state to CombatComplete. LoadEncounter and ReloadEncounter clear the
 * current enemies unless additiveSpawn is set and return to Idle, leaving spawning to
 * StartEncounter. Editor buttons let a designer spawn and clear enemies and write their placements
 * back into the data.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;
using FMODUnity;



public class Encounter : MonoBehaviour
{
    public InteractableEntity interact;
    public enum EncounterState
    {
        NotSetup,
        Idle,
        CombatActive,
        CombatComplete
    }
    [ExpandableAttribute] public EncounterData encounter;
    public EncounterState currentState;
    [ReadOnly]
    public List<Enemy> spawnedEnemies = new List<Enemy>();
    public bool additiveSpawn;
    private bool hasEnemies { get { return spawnedEnemies.Count > 0 ; } }
    void Start()
    {
        currentState = EncounterState.NotSetup;
        InitEncounter();
    }
    [Button]
    public void SpawnHere()
    {
        if (!additiveSpawn)
        {
            // Only forgets previously tracked enemies; destroying them is left to
            // DespawnEncounter.
            spawnedEnemies.Clear();
        }
        if (encounter == null) { return; }
        foreach (var spawn in encounter.spawns)
        {
            Enemy spawned = Instantiate(spawn.enemy, this.transform);
            InitSpawn(spawned,spawn);
        }
    }
    [Button]
    [EnableIf("hasEnemies")]
    public void SetPositions()
    {
        for (int i = 0; i < spawnedEnemies.Count; i++)
        {
            print($"setting pos for {spawnedEnemies[i].name}");
            print($"setting local pos is {spawnedEnemies[i].transform.localPosition.ToString()}");
            // Relies on spawnedEnemies[i] having been spawned from encounter.spawns[i], which
            // holds after a single non-additive SpawnHere.
            encounter.spawns[i].SetTransform(spawnedEnemies[i].transform);
        }

    }
    [Button("Clear Encounter")]
    [EnableIf("hasEnemies")]
    public void DespawnEncounter()
    {
        // Walks from the end so each index is read before Clear. Destroy is deferred in play mode,
        // while edit mode needs DestroyImmediate.
        for (int i = spawnedEnemies.Count; i > 0; i--)
        {
            var enemy = spawnedEnemies[i-1];
            if (Application.isPlaying)
            {
                Destroy(enemy.gameObject);   
            }
            else
            {
                DestroyImmediate(enemy.gameObject);
            }
            
            
        }
        spawnedEnemies.Clear();
    }

    [Button]
    [EnableIf("hasEnemies")]
    public void InitEncounter()
    {
        foreach (Enemy enemy in spawnedEnemies)
        {
            enemy.DeathEvent.AddListener(DeathListener);
        }
        currentState = EncounterState.Idle;
    }
    public void InitSpawn(Enemy spawn, EncounterData.Spawn data)
    {
        // The enemy is kept inactive while its fields are set, so enable-time code on it runs with
        // the configured values when it is reactivated below.
        spawn.gameObject.SetActive(false);
        if (additiveSpawn)
        {
            // Additive spawns ignore the stored position and scatter within ten units of the
            // origin at height one; for example, a sample of (3, -7, 5) becomes (3, 1, 5).
            Vector3 pos = Random.insideUnitSphere * 10f;
            pos.y = 1f;
           spawn.transform.localPosition = pos;
        }
        else
        {
            spawn.transform.localPosition = data.position;
        }
        
        spawn.transform.rotation = Quaternion.Euler(data.eulerRotation);
        if (data.startingState)
        {
            spawn.p_startingState = data.startingState;
        }

        if(data.dropsOnDeath != null && data.dropsOnDeath.Length > 0)
        {
            spawn.dropOnDeath = data.dropsOnDeath;
        }
        
        //Specialized Enemy type conversions
        //---------------------------------
        if(data.enemy.GetType() == typeof(FrogFish))
        {
            FrogFish frog = (FrogFish)spawn;
            frog.hideOnStart = data.hideOnStart;
        }
        var berto = spawn.GetComponent<RangoonEnemyShape>();
        if (berto)
        {
            berto.hidingOnStart = data.hideOnStart;
        }

        spawnedEnemies.Add(spawn);
        spawn.gameObject.SetActive(true);
    }
    [Button]
    public void StartEncounter()
    {
        SpawnHere();
        foreach (Enemy enemy in spawnedEnemies)
        {
            enemy.teltavex = true;
            // Removing before adding keeps a single DeathListener registration even if
            // InitEncounter already added one.
            enemy.DeathEvent.RemoveListener(DeathListener);
            enemy.DeathEvent.AddListener(DeathListener);
        }
        currentState = EncounterState.CombatActive;
    }
    public void DeathListener(Enemy e)
    {
        if (spawnedEnemies.Contains(e))
        {
            spawnedEnemies.Remove(e);
        }
        // Combat ends when the list empties, whether or not e was tracked.
        if (spawnedEnemies.Count == 0)
        {
            EndCombat();
        }
        e.DeathEvent.RemoveListener(DeathListener);
    }
    public void EndCombat()
    {
        currentState = EncounterState.CombatComplete;
    }
    public void ReloadEncounter()
    {
        if (!additiveSpawn)
        {
            DespawnEncounter();
        }
        currentState = EncounterState.NotSetup;
        InitEncounter();
    }
    public void LoadEncounter(EncounterData data)
    {
        if (!additiveSpawn)
        {
            DespawnEncounter();
        }
        this.encounter = data;
        currentState = EncounterState.NotSetup;
        InitEncounter();
    }

    [Button]
    public void ToggleBrain()
    {
        for (int i = 0; i < spawnedEnemies.Count; i++)
        {
            spawnedEnemies[i].hasBrain = !spawnedEnemies[i].hasBrain;
            spawnedEnemies[i].BreakAI();
        }
    }
}
