// a boss object makes visuals like the health bar
// all boss specific stuff should go here
// base enemy stuff goes in the enemy script
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using FMOD.Studio;

using NaughtyAttributes;

using PelbeLia;

/// <summary>
/// Requires an Enemy on the same GameObject; the boss listens to GameManager events about that one
/// enemy and adds fight start, music, fog walls, health bar, shared camera distance and death
/// sequencing on top of it.
/// </summary>
[RequireComponent(typeof(Enemy))]
public class Boss : MonoBehaviour
{
    /// <summary>
    /// Filled in the editor by OnValidate; Awake dereferences it with no null check, so it must be
    /// set before play.
    /// </summary>
    [ReadOnly] [SerializeField] protected Enemy enemy;
    public bool spawnHealthBarAutomatically = true;
    public bool showDefeatText = true;
    public bool skipCutscene;

    public bool stopAreaMusic;

    [BoxGroup("Boss")] public string musicEvent;
    [BoxGroup("Boss"), Localized] public string bossName;
    [BoxGroup("Boss")] public RespawnSpawnPoint spawnPoint;
    [BoxGroup("Boss")] public float delayBeforeVisuals;
    /// <summary>
    /// Set by the first teltavex event for this enemy and cleared after three calm seconds in
    /// TestDeTeltavex; while it is false the boss regenerates health.
    /// </summary>
    [ReadOnly, SerializeField] protected bool bossAggroed;

    [BoxGroup("Boss")] public bool skipHealingPlayerOnDeath;
    [BoxGroup("Boss")] public bool dontStopMusicOnDeath;
    public List<GameObject> enableOnKill = new List<GameObject>();

    // --------------------------------
    #region Walls 
    // --------------------------------
    [BoxGroup("Fog Wall")] public Transform fogWall;
    [BoxGroup("Fog Wall")] public Transform preExistingFogwall;
    [BoxGroup("Fog Wall")] public bool maintainFogWallOnEnd;
    /// <summary>
    /// Set by ActivateFogWall and not cleared anywhere in this class, so fogWall is switched on at
    /// most once per Boss instance.
    /// </summary>
    [SerializeField, ReadOnly] protected bool spawnedFogWall;
    // --------------------------------
    #endregion
    // --------------------------------
    

    public static float currentExtraDistance;
    /// <summary>
    /// Shared by all bosses: the list holds every boss in an active fight, and currentExtraDistance
    /// is kept at the largest extraCameraDistance among them, e.g. bosses with 2 and 5 give 5.
    /// </summary>
    public static List<Boss> currentActiveBosses = new List<Boss>();


    [BoxGroup("Teltavex")] public bool canDeTeltavex;
    [BoxGroup("Teltavex")] public bool enableChaseTimeout;
    public float extraCameraDistance;
    public bool enableFogWallInDemo;
    /// <summary>
    /// Seconds counted while aggroed without enemy teltavex; any frame that breaks the streak
    /// resets it to zero.
    /// </summary>
    private float deTeltavexTick;



    // CUTSCENE STUFF
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public bool blockPlayerInteractDuringDeath = true;
    /// <summary>
    /// In this class the flag only shows or hides the fields below in the inspector and, with
    /// defeat text on, skips the 3-second wait in DieVisualsRoutine; DieVisuallyRoutine reads those
    /// fields whether or not it is set.
    /// </summary>
    [BoxGroup("Death Behavior")] public bool overrideDeathBehavior;
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public CutsceneContent deathCutscene;
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public bool vanishBeforeDeathCutscene;
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public float delayBeforeDeathVO = 2.0f;
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public string deathVOIndex;

    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public float delayBeforePollutionScoured = 6f;


    [BoxGroup("Death Behavior")] [ShowIf("showPreChatterDrops")] public float delayBeforeDrops = 8f;
    
    [BoxGroup("Death Behavior")] [ShowIf("showPostChatterDrops")] public float delayBeforePostChatterDrops;

    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public float delayBeforePostDeathChatter = 3f;
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public string postDeathChatterIndex;
    
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public float delayBeforeEnablingInteract;
    [BoxGroup("Death Behavior")] [ShowIf("overrideDeathBehavior")] public bool spawnDropsAfterChatter;

    [BoxGroup("Boss")] public bool hasAchievement = true;

    /// <summary>
    /// seenChoice is unlocked in the current save's progress data when the fight starts; choice is
    /// unlocked later by SaveProgress.
    /// </summary>
    [BoxGroup("Save Data")] public ProgressReaderBase.ChoiceEnum seenChoice;
    [BoxGroup("Save Data")] public ProgressReaderBase.ChoiceEnum choice;

    /// <summary>
    /// Editor-time hook that caches the required Enemy so the field is ready when Awake runs.
    /// </summary>
    void OnValidate()
    {
        if (enemy == null)
        {
            enemy = GetComponent<Enemy>();
        }
    }
    
    public Enemy GetEnemy()
    {
        return enemy;
    }


    void Awake()
    {
        // Gives the Enemy a back reference to this boss.
        enemy.bossScript = this;

        GameManager.ListOfCullablesDirty = true;
        // bosses shouldn't ever cull, ever
        // change the default animator culling mode
        enemy.defaultAnimatorCullingMode = AnimatorCullingMode.AlwaysAnimate;

        // Each subscription here has a matching removal in OnDestroy; a handler added without its
        // removal leaves GameManager.events calling into a destroyed boss.
        GameManager.events.OnEntityKilled += TestEnemyDied;
        GameManager.events.OnEntityDiedVisually += TestEnemyDiedVisually;

        GameManager.events.OnEnemyAggroed += TestTeltavexTriggered;
        GameManager.events.OnEntityDestroyedFromSave += TestEnemyDestroyed;
    }
    void OnDestroy()
    {
        // this one is done first in case something goes wrong after the event fires
        DisableFogWall();

        GameManager.events.OnEntityKilled                   -= TestEnemyDied;
        GameManager.events.OnEnemyAggroed                   -= TestTeltavexTriggered;
        GameManager.events.OnEntityDiedVisually             -= TestEnemyDiedVisually;
        GameManager.events.OnEntityDestroyedFromSave        -= TestEnemyDestroyed;

        // Taking this boss out of the shared list recomputes the camera distance and music even
        // when it is destroyed mid-fight.
        RemoveActiveBoss();

        spawnPoint?.SetPointActive(false);
    }

    void Update()
    {
        TestDeTeltavex(); 
    }

    void TestEnemyDiedVisually(Entity e)
    {
        if (e == enemy)
        {
            // Started on the GameManager rather than this component so the coroutine keeps running
            // if the boss object is disabled or destroyed.
            GameManager.instance.StartCoroutine(DieVisualsRoutine());
        }
    }

    void TestEnemyDestroyed(Entity e)
    {
        // Runs from the destroyed-from-save event and is also called directly by TestEnemyDied, so
        // enableOnKill objects are activated on either path; null entries are logged and skipped.
        if (e == enemy)
        {
            Teltavex.LogError(name + " enabling objects on kill.");
            for (int i = 0; i < enableOnKill.Count; i++)
            {
                if (enableOnKill[i])
                {
                    Teltavex.LogError("Boss enabling: " + enableOnKill[i].name);
                    enableOnKill[i].SetActive(true);
                }
                else
                {
                    Teltavex.LogError("Object to enable was null.");
                }
            }
        }
    }


    void TestEnemyDied(HitEvent killEvent)
    {
        if (killEvent.target == enemy)
        {
            // Save caching and analytics sit in a try block so an exception there is only printed
            // and cannot stop the teardown below.
            try
            {
                SaveData.CacheBossSave(bossName);
                // The shell name falls back to the literal string "null" when no shell is
                // equipped.
                Dictionary<string, object> props = new Dictionary<string, object>()
                {
                    { "shellEquippedBossKilled", Player.singlePlayer.HasEquippedShell ? Player.singlePlayer.equippedShell.stats.displayName : "null" },
                    { "playerHealthBossKilled", Player.singlePlayer.health },
                    { "bossNameKilled", bossName }
                };
                GameManager.TrackEvent("bossKilled", props);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }

            RemoveActiveBoss();
            // DieRoutine also runs on the GameManager, so its three-second wait outlives the boss
            // object.
            GameManager.instance.StartCoroutine(DieRoutine());

            TestEnemyDestroyed(enemy);
        }
    }

    void Start()
    {
        // A boss that aggroed before Start keeps whatever state ActivateFogWall gave the wall.
        if (fogWall && !bossAggroed)
        {
            // Before teltavex the fog wall is shown only in demo mode, and only when
            // enableFogWallInDemo is set.
            fogWall.gameObject.SetActive(DebugSettings.settings.debugBuildSettings.demoModeActive && enableFogWallInDemo);
        }
    }
    protected virtual void TestTeltavexTriggered(Enemy e)
    {
        // The bossAggroed guard keeps repeated teltavex events from re-running the fight start until
        // a de-teltavex clears it.
        if (e == enemy && !bossAggroed)
        {
            ActivateFogWall();

            bossAggroed = true;
           

            // Marks seenChoice as reached in the current save.
            CrabFile.current.progressData[ProgressReaderBase.ParseChoice(seenChoice)].unlocked = true;
            spawnPoint?.SetPointActive(true);

            AddActiveBoss();

            try
            {
                Dictionary<string, object> props = new Dictionary<string, object>()
                {
                    { "shellEquippedBossStarted", Player.singlePlayer.HasEquippedShell ? Player.singlePlayer.equippedShell.stats.displayName : "null" },
                    { "bossNameStarted", bossName }
                };
                GameManager.TrackEvent("bossFightStarted", props);
            }
            catch (System.Exception e2)
            {
                System.Console.WriteLine(e2);
            }

            // Invoke finds StartVisuals by name, so renaming that method breaks this call without
            // a compile error.
            Invoke("StartVisuals", delayBeforeVisuals);
        }
    }

    public void StartMusic()
    {
        if (stopAreaMusic)
        {
            AudioManager.StopAreaMusic();
        }
        AudioManager.StartSecondaryMusic(musicEvent);
    }
    public void StartVisuals()
    {
        if (spawnHealthBarAutomatically)
        {
            TrySpawnHealthBar();
        }
        // StartVisuals runs again on every new aggro; the check inside TrySpawnHealthBar keeps a
        // second bar from appearing while one exists.
        StartMusic();
    }

    void AddActiveBoss()
    {
        // The guard keeps duplicates out of the list; the loop only raises currentExtraDistance,
        // so adding a boss never lowers the camera distance.
        if (!currentActiveBosses.Contains(this))
        {
            currentActiveBosses.Add(this);
            foreach (Boss b in currentActiveBosses)
            {
                currentExtraDistance = Mathf.Max(currentExtraDistance, b.extraCameraDistance);
            }
        }
    }

    void RemoveActiveBoss()
    {
        if (currentActiveBosses.Contains(this))
        {
            currentActiveBosses.Remove(this);
            // With bosses left, the maximum is rebuilt from zero, e.g. removing the 5 from {2, 5}
            // drops it to 2; with none left the distance is zeroed and secondary music stops
            // unless dontStopMusicOnDeath is set.
            if (currentActiveBosses.Count > 0)
            {
                currentExtraDistance = 0f;
                foreach (Boss b in currentActiveBosses)
                {
                    currentExtraDistance = Mathf.Max(currentExtraDistance, b.extraCameraDistance);
                }
            }
            else
            {
                currentExtraDistance = 0f;
                if (!dontStopMusicOnDeath)
                {
                    AudioManager.StopSecondaryMusic();
                }
            }
        }
    }

    protected virtual void ActivateFogWall()
    {
        if (fogWall && !spawnedFogWall)
        {
            spawnedFogWall = true;
            fogWall.gameObject.SetActive(true);
        }
    }

    void TestDeTeltavex()
    {
        // De-teltavex needs 3 seconds in a row without enemy teltavex; any teltavex frame resets the timer.
        if (bossAggroed && !enemy.teltavex)
        {
            deTeltavexTick += Time.deltaTime;
            // At a steady 0.02-second frame time this is 150 calm frames in a row.
            if (deTeltavexTick >= 3f)
            {
                bossAggroed = false;
                // bossAggroed is cleared first so the next teltavex event can start the fight
                // again.
                DeTeltavex();
            }
        }
        else
        {
            deTeltavexTick = 0f;
        }

        // While calm the boss heals 10 per second, e.g. 100 missing health returns in 10 seconds.
        // This also runs before the first teltavex.
        if (!bossAggroed && enemy.health < enemy.startingHealth)
        {
            enemy.Heal(10f * Time.deltaTime, false);
        }
    }

    public void TrySpawnHealthBar()
    {
        // Spawns only when the enemy has no bar; DeTeltavex destroys the bar, so a renewed fight
        // gets a fresh one.
        if (!enemy.ehb)
        {
            enemy.ehb = GUIManager.instance.HUD.SpawnBossHealthBar(enemy);
        }
    }

    public void DeTeltavex()
    {
        Teltavex.LogError("DE TELTAVEX");

        if (enemy.ehb)
        {
            Destroy(enemy.ehb.gameObject);
        }
        spawnPoint?.SetPointActive(false);

        // The shared distance is zeroed here; RemoveActiveBoss then rebuilds it from any other
        // listed bosses when this boss was in the list.
        currentExtraDistance = 0f;
        RemoveActiveBoss();
    }

    protected virtual IEnumerator DieRoutine()
    {
        if (!skipHealingPlayerOnDeath)
        {
            Player.singlePlayer.OnBossKilled();
        }

        if (!dontStopMusicOnDeath)
        {
            AudioManager.StopSecondaryMusic();
            // Music stays paused until DieVisualsRoutine unpauses it, seven to ten seconds after
            // the died-visually event.
            AudioManager.SetMusicPaused(true);
        }

        spawnPoint?.SetPointActive(false);

        // Three seconds after the kill fogWall drops unless maintainFogWallOnEnd is set;
        // preExistingFogwall is hidden either way.
        yield return new WaitForSeconds(3f);
        DisableFogWall();
    }

    public void DisableFogWall()
    {
        if (fogWall && !maintainFogWallOnEnd)
        {
            fogWall.gameObject.SetActive(false);
        }
        if (preExistingFogwall)
        {
            preExistingFogwall.gameObject.SetActive(false);
        }
    }

    protected virtual IEnumerator DieVisualsRoutine()
    {
        // With defeat text and no death override the banner shows after 3 s and music resumes
        // after 10 s; with the override the banner is immediate and music resumes after 7 s;
        // without defeat text only the 7 s wait runs.
        if (showDefeatText)
        {
            if (!overrideDeathBehavior)
            {
                yield return new WaitForSeconds(3f);
            }
            GUIManager.instance.BossDefeated();
        }
        yield return new WaitForSeconds(7f);
        AudioManager.SetMusicPaused(false);
    }
    // --------------------------------
    #region Death Stuff
    // --------------------------------
    public bool showPreChatterDrops => overrideDeathBehavior && !spawnDropsAfterChatter;
    /// <summary>
    /// These two drive the ShowIf attributes on delayBeforeDrops and delayBeforePostChatterDrops:
    /// with overrideDeathBehavior set exactly one of those delays is shown, otherwise neither.
    /// </summary>
    public bool showPostChatterDrops => overrideDeathBehavior && spawnDropsAfterChatter;
    // --------------------------------
    #endregion
    // --------------------------------


    public IEnumerator DieVisuallyRoutine()
    {
        // Records whether the enemy was hidden for the cutscene; when it was, every later call on
        // enemy.view is skipped because coroutines cannot start on an inactive object.
        bool enemyVanished = false;
        if (!enemy.hasView)
        {
            // Without a view the whole sequence is skipped, including the died-visually event
            // below.
            yield break;
        }

        // Interact is blocked only when this flag is set, but the unblock near the end depends
        // only on its own delay.
        if (blockPlayerInteractDuringDeath)
        {
            Player.singlePlayer.interactBlocked = true;
        }
        if (deathCutscene)
        {
            if (vanishBeforeDeathCutscene)
            {
                enemyVanished = true;
                enemy.gameObject.SetActive(false);
                enemy.view.gameObject.SetActive(false);
            }

            // play death cutscene here
            // this function already optionally waits for npc input
            DialogueManager.instance.PlayCutscene(deathCutscene);
            // After starting the cutscene the routine waits one frame, then until DialogueManager
            // reports no scene playing.
            yield return null;
            while (DialogueManager.instance.playingScene)
            { yield return null; }
        }
        
        // DIE

        if (!enemyVanished)
        {
            enemy.view.StartCoroutine(enemy.view.DieRoutine());
        }

        // Example with no cutscene and the default delays: the VO starts after 2 s and the
        // died-visually event fires 6 s later, 8 s in.
        if (!string.IsNullOrEmpty(deathVOIndex))
        {
            yield return new WaitForSeconds(delayBeforeDeathVO);
            
            // VO
            DialogueManager.instance.StartFightBanter(deathVOIndex);
            
        }

        yield return new WaitForSeconds(delayBeforePollutionScoured);

        // This event reaches this boss's own TestEnemyDiedVisually, which starts the defeat banner
        // and music unpause in DieVisualsRoutine.
        GameManager.events.TriggerEntityDiedVisually(enemy);

        if (!enemyVanished)
        {
            enemy.view.StartCoroutine(enemy.view.DecayRoutine());
        }
        
        if (!spawnDropsAfterChatter)
        {
            // Yielding the drop routine holds this sequence until it finishes, before any
            // post-death chatter.
            yield return enemy.SpawnDropsRoutine(delayBeforeDrops);
        }

        // NPC thank you!
        if (!string.IsNullOrEmpty(postDeathChatterIndex))
        {
            yield return new WaitForSeconds(delayBeforePostDeathChatter);
            DialogueManager.instance.StartChatter(postDeathChatterIndex);

            yield return null;
            while (DialogueManager.instance.playingScene)
            { yield return null; }

        }

        if (spawnDropsAfterChatter)
        {
            // Here the drops run in parallel on the GameManager, and this routine waits the same
            // delay instead of waiting for the drops to finish.
            GameManager.instance.StartCoroutine(enemy.SpawnDropsRoutine(delayBeforePostChatterDrops));
            yield return new WaitForSeconds(delayBeforePostChatterDrops);
        }

        // --------------------------------
        #region Unblock Player Stuff
        // --------------------------------
        if (delayBeforeEnablingInteract >= 0)
        {
            // A negative delayBeforeEnablingInteract skips this step, leaving interactBlocked as
            // it was.
            yield return new WaitForSeconds(delayBeforeEnablingInteract);
            Player.singlePlayer.interactBlocked = false;
        }
        // --------------------------------
        #endregion
        // --------------------------------




        if (!enemyVanished)
        {
            // Holds the routine for the view's dieDelay so a caller yielding on it also waits out
            // the death animation.
            yield return new WaitForSeconds(enemy.view.dieDelay);
        }

    }

    // --------------------------------
    #region Save Routines
    // --------------------------------
    public IEnumerator SaveProgress()
    {
        // Marks choice as reached, then checks boss achievements when hasAchievement is set; an
        // achievement failure is logged and does not stop the progress check.
        CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked = true;

        if (hasAchievement)
        {
            try
            {
                AchievementThrower.CheckBossAchievements();
            }
            catch (System.Exception e)
            {
                Teltavex.LogError("SET BOSS Failed: " + e);
            }
        }

        GameManager.events.CheckProgress();
        yield return null;
    }
    // --------------------------------
    #endregion
    // --------------------------------
    
}
