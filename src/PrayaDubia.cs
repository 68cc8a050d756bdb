/*
 * Boss crab with two modes chosen by phaseTwo. Outside phase two, animation events call
 * AnimationTrigger to launch slashwaves, homing medusa bombs and orbital lasers, or to spawn
 * minion waves; after a wave the boss is raised and cannot be focused until Lower. In phase two, a
 * coroutine waits for teltavex, then loops through moving, crystal lines and laser volleys while
 * TickDownHealth drains health on a timer. Projectiles and minions sit under projectileHolder, an
 * unparented object destroyed on disable or death. Die clears minions, crystals and the arena
 * renderers, then plays the death cutscene.
 */
using DG.Tweening;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PrayaDubia : Crab
{ 
    [BoxGroup("PrayaDubiaPhaseTwo")]
    public bool phaseTwo;
    [BoxGroup("PrayaDubiaPhaseTwo")]
    public CutsceneContent deathCutscene;
    [BoxGroup("PrayaDubiaPhaseTwo")]
    public CrystalSummon crystalSummon;

    [BoxGroup("PrayaDubia")]
    public ProjectileEntity slashwave;
    [BoxGroup("PrayaDubia")]
    public float slashwaveSpeed = 20f;
	[BoxGroup("PrayaDubia")]
    public Transform slashwaveSpawnPointL;
    [BoxGroup("PrayaDubia")]
    public Transform slashwaveSpawnPointR;
    [BoxGroup("PrayaDubia")]
    public Transform slashwaveSpawnPointVertical;
    [BoxGroup("PrayaDubia")]
    public Vector2 velocityRange;
    [BoxGroup("PrayaDubia")]
    public ProjectileEntity medusabomb;
    [BoxGroup("PrayaDubia")]
    public ProjectileEntity orbitalLaser;
    [BoxGroup("PrayaDubia")]
    public float orbitalLaserSpawnRadius = 35f;
	[BoxGroup("PrayaDubia")]
	public float medusaBombAngleVariance = 70f;
	[BoxGroup("PrayaDubia")]
	public float medusabombSpeed = 25f;
    [BoxGroup("PrayaDubia")]
    public Transform medusabombSpawnTF;
    [BoxGroup("PrayaDubia")]
    public int enemiesToSpawn = 6;
    [BoxGroup("PrayaDubia")]
    public int extraSpawnPerRound = 2;
    [BoxGroup("PrayaDubia")]
    public int maxSpawns = 10;
    [BoxGroup("PrayaDubia")]
    public bool raised;

	[BoxGroup("PrayaDubiaPhaseTwo")]
    public float moveToRandomLocationRadius = 50f;
    [BoxGroup("PrayaDubiaPhaseTwo")]
    public float totalPhaseTwoTime = 70f;
    [BoxGroup("PrayaDubiaPhaseTwo")]
    public float phaseTwoSpeedUpPercent = 0.4f;

    /// <summary>
    /// Being raised also blocks focusing, on top of the usual checks.
    /// </summary>
    public override bool canBeFocused { get { return gameObject.activeInHierarchy && !dead && focusEnabled && !raised; } }
	public GameObject projectileHolder;
	private Vector3 initialPos;
    private Vector3 previousRandomCircleVector = Vector3.zero;
    private Vector3 repeatVelocity;
    /// <summary>
    /// The live crystal cap is twice this value; see SummonCrystal.
    /// </summary>
    int crystalsToSpawn = 13;
    Queue<CrystalSummon> crystals = new Queue<CrystalSummon>();
    public float rangoonSpawnRadius = 50f;
    [BoxGroup("PrayaDubia")]
    public List<Enemy> enemies = new List<Enemy>();
    public Enemy zombieRangoon;
	public Enemy shellZombieRangoon;
	public Enemy zombieArm;
    /// <summary>
    /// Grows by extraSpawnPerRound after every wave.
    /// </summary>
    private int addToSpawned;
    RaycastHit hitInfo;
    public Renderer[] EnviroPrayaRenderers;

    protected override void Awake()
    {
        base.Awake();
        // Home point for Raise, random moves and minion spawns.
        initialPos = transform.position;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (phaseTwo)
        {
            StartCoroutine(PhaseTwo());
        }

		// Made as a child, then detached so it stays put while the boss moves; destroying it
		// clears everything parented under it.
		projectileHolder = Instantiate(new GameObject(), transform);
		projectileHolder.transform.SetParent(null);
	}
    protected override void OnDisable()
    {
        base.OnDisable();
        if (projectileHolder)
        {
            Destroy(projectileHolder);
        }
    }

    public override void Teltavex()
    {
        // Spawns the first wave only on the first teltavex.
        if (!teltavex) SpawnEnemies();
        base.Teltavex();
    }

	public IEnumerator PhaseTwo()
	{
		// Phase two idles until teltavex and starts the health drain 3 seconds later.
		while (!teltavex)
		{
			yield return null;
		}


		yield return new WaitForSeconds(3f);

		StartCoroutine(TickDownHealth());

		// Each cycle has 13 s of waits: 3 s after the move, after the crystal line and after each
		// of the first two lasers, then 0.5 s after the third and fourth lasers, five lasers in
		// all. Death is checked after every wait.
		while (!dead)
		{
			MoveToRandomLocation();

			yield return new WaitForSeconds(3f);

			if (dead)
			{
				yield break;
			}

			// Int Random.Range excludes its top value, so the crystal line is yawed between -20
			// and 39 degrees off the direction to the player.
			Quaternion q = Quaternion.Euler(0, UnityEngine.Random.Range(-20, 40), 0);
			Vector3 dir = q * (Player.singlePlayer.transform.position - transform.position).ZeroY().normalized;

            StartCoroutine(SummonCrystalLines(dir));

			yield return new WaitForSeconds(3f);

            if (dead)
            {
                yield break;
            }

            SpawnOrbitalLaser();

            yield return new WaitForSeconds(3f);

            if (dead)
            {
                yield break;
            }

            SpawnOrbitalLaser();

            yield return new WaitForSeconds(3f);

            if (dead)
            {
                yield break;
            }

            SpawnOrbitalLaser();

            yield return new WaitForSeconds(0.5f);

            if (dead)
            {
                yield break;
            }

            SpawnOrbitalLaser();

            yield return new WaitForSeconds(0.5f);

            if (dead)
            {
                yield break;
            }

            SpawnOrbitalLaser();


        }


        yield return null;
	}

	public IEnumerator TickDownHealth()
	{
		//How long should the fight take after the "transformation", 
		//and how long should the first 30% last at the slower speed?
		float defaultTickTime = 1f;
		float fastTickTime = 0.5f;

		// Example: totalPhaseTwoTime 70 and phaseTwoSpeedUpPercent 0.4 give 42 + 56 = 98 ticks, so
		// each tick deals startingHealth / 98.
		float defaultTicksToAdd = totalPhaseTwoTime * (1f - phaseTwoSpeedUpPercent) / defaultTickTime;
		float fastTicksToAdd = totalPhaseTwoTime * (phaseTwoSpeedUpPercent) / fastTickTime;

		//create a damageAmount by totaling up the times, and scaling max health by that
		//so that I maintain control over the fight timing
		float dmg = startingHealth / (defaultTicksToAdd + fastTicksToAdd);

		//first tick after a second, because it didn't hit at 100% health:P
		yield return new WaitForSeconds(defaultTickTime);

		// Ticks stop once the boss or the player dies; the gap halves once healthRatio is at or
		// below phaseTwoSpeedUpPercent.
		while (!dead && !Player.singlePlayer.dead)
		{
			HitEvent e = new HitEvent(this, null, dmg, Vector3.zero, transform.position, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE, null, null);
			RegisterHitEvent(e);

			if (this.healthRatio > phaseTwoSpeedUpPercent)
			{
				yield return new WaitForSeconds(defaultTickTime);
			}
			else
			{
				yield return new WaitForSeconds(fastTickTime);
			}
		}

	}

	protected override void UpdateEntity()
	{
		base.UpdateEntity();
	}

    /// <summary>
    /// Animation event dispatch: 0, 1 and 2 fire the left, right and vertical slashwaves, 3 spawns
    /// a minion wave, 4 fires a medusa bomb and 5 an orbital laser. The left wave reuses the
    /// velocity saved by the last right or vertical one.
    /// </summary>
    public override void AnimationTrigger(int index)
    {
        if (index == 0)
        {
            SpawnSlashwave(slashwaveSpawnPointL, true);
            return;
        }

        if (index == 1)
        {
            SpawnSlashwave(slashwaveSpawnPointR);
            return;
        }

        if (index == 2)
        {
            SpawnSlashwave(slashwaveSpawnPointVertical);
            return;
        }

        if (index == 3)
        {
            SpawnEnemies();
            return;
        }

        if (index == 4)
        {
            SpawnMedusaBomb();
            return;
        }

        if (index == 5)
        {
            SpawnOrbitalLaser();
        }
    }

    public void SpawnEnemies()
    {
        PelbeLia.Teltavex.LogError("SPAWNING ENEMIES");

        // In phase two the call logs but spawns no minions.
        if (phaseTwo)
        {
            return;
        }

        StartCoroutine(SpawnEnemies(enemiesToSpawn));
    }

    public void Raise()
    {
        // Tweens the rigidbody back to the start point over 3 s.
        rb.DOMove(initialPos, 3f).SetEase(Ease.InCubic);
    }

    public void MoveToRandomLocation()
    {
        // Normalizing puts the point on the circle's edge, exactly moveToRandomLocationRadius from
        // initialPos.
        Vector2 randomCircleVector = UnityEngine.Random.insideUnitCircle.normalized * moveToRandomLocationRadius;

        if (previousRandomCircleVector != Vector3.zero)
        {
            // A point in the same half of the circle as the last one is mirrored, so consecutive
            // moves alternate sides. The Vector2 is widened to a Vector3 with z 0 for the Dot and
            // for storage.
            if(Vector3.Dot(randomCircleVector, previousRandomCircleVector) > 0)
            {
                //enforce a flat direction makes sense
                randomCircleVector = -randomCircleVector;
            }
        }
        previousRandomCircleVector = randomCircleVector;
        // Drops a ray from 20 units above the point to find the ground; on a miss the boss stays
        // where it is.
        if (Physics.Raycast(
            initialPos + new Vector3(randomCircleVector.x, 0f, randomCircleVector.y) + Vector3.up * 20f, 
            -Vector3.up, out hitInfo, 200f, GlobalSettings.settings.environmentLayers.value))
        {
            rb.DOMove(hitInfo.point, 5f).SetEase(Ease.InCubic);
        }
        
    }

    public void Lower()
    {
        // Ends the raised state set after a minion wave and restarts the AI.
        raised = false;
		view.anim.SetFloat("Raised", 0);
		BreakAI();
    }

	public void SpawnMedusaBomb()
	{
		Vector3 distance = (Player.singlePlayer.GetCenter() - GetCenter()).normalized;
		Vector3 velocity = distance * medusabombSpeed;

		// Adds a random yaw of up to ±medusaBombAngleVariance degrees (70 by default) about world
		// up.
		velocity = Quaternion.AngleAxis(UnityEngine.Random.Range(-medusaBombAngleVariance, medusaBombAngleVariance), Vector3.up) * velocity;

		ProjectileEntity bomb = ProjectileEntity.Create(medusabomb, this, medusabombSpawnTF.position, medusabombSpawnTF.rotation, velocity);
		bomb.homingTarget = Player.singlePlayer;
		bomb.transform.parent = projectileHolder.transform;
	}

	public void SpawnOrbitalLaser()
	{
		// Starts from a random point on a circle of orbitalLaserSpawnRadius around the player.
		var spawnVec = UnityEngine.Random.insideUnitCircle.normalized * orbitalLaserSpawnRadius;
		Vector3 spawnLocation = new Vector3(spawnVec.x, 0, spawnVec.y);

		// The prediction is the look vector plus up to 10 units along horizontal velocity.
		// Example: at 8 units/s, 8 × 0.2 = 1.6 is clamped to 1, giving 10 units along the
		// movement.
		Vector3 tryToPredictVector = Player.singlePlayer.lookVector + 
			(Vector3.ClampMagnitude(Player.singlePlayer.velocity.ZeroY() * 0.2f, 1f) * 10f);

        // An offset pointing clearly away from the prediction is mirrored to the player's front
        // side.
        if (Vector3.Dot(spawnLocation, tryToPredictVector) < -0.25f)
        {
			spawnLocation = -spawnLocation;
        }

		// The height is taken from the boss, 25 units above it, not from the player.
		Vector3 spawnPosition = new Vector3(
				Player.singlePlayer.transform.position.x + spawnLocation.x,
                transform.position.y + 25f,
                Player.singlePlayer.transform.position.z + spawnLocation.z);

        spawnPosition = spawnPosition + tryToPredictVector;

        var heading = Player.singlePlayer.GetCenter() - spawnPosition;
		// A horizontal unit vector toward the player is passed as the launch velocity.
		var moveHeading = heading.ZeroY().normalized * 1f;

		ProjectileEntity laser = ProjectileEntity.Create(orbitalLaser, null, spawnPosition, Quaternion.identity, moveHeading);
		laser.transform.parent = projectileHolder.transform;
        laser.homingTarget = Player.singlePlayer;
        laser.transform.up = Vector3.up;
		laser.view.PlaySound("Enemy/PrayaDubia/PD_Laser");
    }

    public IEnumerator SummonCrystalLines(Vector3 forward)
    {
        float currentDist = 3f;

        // Places thirteen crystals 6 units apart, from 3 to 75 units out, 0.1 s apart. Forward
        // turns by a further sqrt(3a) degrees at each step, about 1.7° at a = 1 and 6° at a = 12,
        // so the line curves. A missed ground ray puts that crystal at the boss.
        for(int a = 0; a < 13; a++)
        {
			forward = Quaternion.Euler(0, Mathf.Sqrt(a * 3f), 0) * forward;
			if (Physics.Raycast(transform.position + forward * currentDist + Vector3.up * 25f, 
				Vector3.down, out hitInfo, 100f, GlobalSettings.settings.groundLayers, QueryTriggerInteraction.Ignore))
			{

				SummonCrystal(hitInfo.point);
			}
			else
			{
				SummonCrystal(transform.position);
			}
			currentDist += 6f;

			yield return new WaitForSeconds(0.1f);
		}
        
    }

    public void SummonCrystal(Vector3 position)
    {
        if (crystalSummon)
        {
            CrystalSummon newCrystal = Instantiate(crystalSummon, position, Quaternion.Euler(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.value * 360f, UnityEngine.Random.Range(-10f, 10f)));
            // Moves the crystal into the boss's scene; an unparented Instantiate puts it in the
            // active scene.
            SceneManager.MoveGameObjectToScene(newCrystal.gameObject, gameObject.scene);
            crystals.Enqueue(newCrystal);
            // Keeps at most 26 crystals, twice crystalsToSpawn; adding the 27th shatters the
            // oldest.
            if (crystals.Count > crystalsToSpawn * 2)
            {
                crystals.Dequeue().ShatterCrystal();
            }
            newCrystal.Initialize(this);
            newCrystal.transform.localScale *= UnityEngine.Random.Range(0.75f, 1.25f);
        }
    }

    public void SpawnSlashwave(Transform tf, bool repeat = false, float angle = 0)
    {
		// Aims at a point 2 units above the player's center.
		Vector3 distance = (Player.singlePlayer.GetCenter() + Vector3.up * 2 - GetCenter()).normalized;
        Vector3 velocity = distance * slashwaveSpeed;

        // With repeat the last stored velocity is reused; otherwise this velocity is stored for
        // the next repeat.
        if (repeat)
        {
            velocity = repeatVelocity;
        }
        else
        {
			repeatVelocity = velocity;
		}

		// Spawned 1 unit below the spawn point, facing along the velocity with tf.up as up.
		ProjectileEntity slash = ProjectileEntity.Create(slashwave, this, tf.transform.position - Vector3.up, Quaternion.LookRotation(velocity, tf.up), velocity);

		// Keeps the yaw and pitch from the look rotation but copies the spawn point's local roll,
		// which sets the wave's tilt.
		slash.transform.eulerAngles = new Vector3(slash.transform.eulerAngles.x, slash.transform.eulerAngles.y, tf.localEulerAngles.z);
		slash.view.PlaySound("Enemy/PrayaDubia/PD_Attack_Umami");
    }

    public bool AllEnemiesDead()
    {
        for(int a = 0; a < enemies.Count; a++)
        {
            // Destroyed entries are skipped, and an empty list counts as all dead.
            if (!enemies[a]) continue;
            if (!enemies[a].dead) 
            {
                return false;
            }
        }

        return true;
    }

    public void KillAllSpawnedEnemies()
    {
        for (int a = 0; a < enemies.Count; a++)
        {
            if (!enemies[a]) continue;
            if (!enemies[a].dead)
            {
                enemies[a].TakeDamage(1000);
            }
        }
    }

    public void DestroyAllSpawnedCrystals()
    {

        int safety = 0;
        while(crystals.Count > 0 || safety > 500)
        {
            safety++;
            CrystalSummon crystal = crystals.Dequeue();
            if (crystal)
            {
                Destroy(crystal.gameObject);
            }
        }
        
    }

    IEnumerator SpawnEnemies(int enemiesToSpawn)
    {
        // The list holds only the current wave, so AllEnemiesDead and KillAllSpawnedEnemies see
        // just that wave.
        enemies = new List<Enemy>();
        // Example with the defaults 6, +2 and a cap of 10: waves of 6, 8, 10, 10. Indices 0, 4 and
        // 8 are shell minions, so a wave of 6 has 2 of them.
        for (int a = 0; a < Mathf.Clamp(enemiesToSpawn + addToSpawned, 0, maxSpawns); a++)
        {
            Enemy spawnEnemy = a % 4 == 0 ? shellZombieRangoon : zombieRangoon;
            Spawn(spawnEnemy);
            yield return new WaitForSeconds(0.1f);
        }

        // Below half health, each wave adds one arm.
        if (healthRatio < 0.5f)
        {
			for (int a = 0; a < 1; a++)
			{
				Enemy spawnEnemy = zombieArm;
				Spawn(spawnEnemy);
				yield return new WaitForSeconds(0.1f);
			}
		}

        // Once the wave is placed, the boss is raised and cannot be focused until Lower.
        addToSpawned += extraSpawnPerRound;
        raised = true;
        BreakAI();
		view.anim.SetFloat("Raised", 1);
	}

    void Spawn(Enemy enemy)
    {
        view.PlaySound("Enemy/PrayaDubia/PD_Goons");
        Vector2 randomCircleVector = UnityEngine.Random.insideUnitCircle * rangoonSpawnRadius;
        // Casts down from 100 units above a random point within rangoonSpawnRadius of initialPos;
        // a miss skips this minion, so a wave can come up short.
        if (Physics.Raycast(
            initialPos + Vector3.up * 100f + new Vector3(randomCircleVector.x, 0f, randomCircleVector.y), 
            -Vector3.up, out hitInfo, 200f, GlobalSettings.settings.environmentLayers.value))
        {
            Enemy newRangoon = Instantiate(enemy, projectileHolder.transform);
            newRangoon.transform.position = hitInfo.point;
            newRangoon.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.value * 360f, 0f);
            enemies.Add(newRangoon);
        }
        else
        {
            PelbeLia.Teltavex.LogError("We didn't spawn a crab..");
        }
    }

    public override void Die(HitEvent killEvent)
    {
        if (phaseTwo)
        {
            DestroyAllSpawnedCrystals();
            CrabFile.current.progressData[ProgressData.TheBleachedCityProgress.PrayaDubiaPhase2Killed].unlocked = true;
            AchievementThrower.CheckBossAchievements();
        }
        KillAllSpawnedEnemies();
        DestroyEverything();
        Player.singlePlayer.ForceKinematic(true);
        if (deathCutscene)
        {
            deathCutscene.ForcePlay();

            // In phase two with a cutscene, the base death runs and the object is deactivated
            // rather than destroyed.
            if (phaseTwo)
            {
                base.Die(killEvent);
                gameObject.SetActive(false);
            }
        }
        GameManager.events.TriggerEntityKilled(killEvent);
        killedEventRaised = true;
        // Only outside phase two is the boss object destroyed.
        if (!phaseTwo)
        {
            Destroy(gameObject);
        }
    }

    public override IEnumerator SpawnDropsRoutine(float delayOverride = -1)
    {
        while (CameraController.instance.inCutscene)
        {
            yield return null;
        }
        // Runs on GameManager so the drops keep coming after this object is deactivated or
        // destroyed, either of which would stop its own coroutines.
        GameManager.instance.StartCoroutine(base.SpawnDropsRoutine(delayOverride));
    }

    public void DestroyEverything()
    {
        Destroy(projectileHolder);
        try
        {
            for (int a = 0; a < EnviroPrayaRenderers.Length; a++)
            {
                foreach (Material g in EnviroPrayaRenderers[a].materials)
                {
                    // Renderer.materials returns per-renderer copies; each copy fades its _Opacity
                    // to 0 over 3 s.
                    g.DOFloat(0, "_Opacity", 3f);
                }
            }
        }
        catch
        {
            throw new Exception("Robin: enviroprayarenderers didnt work :(");
        }
        // Invoke calls the method by name after the 3 s fade, so renaming DestroyEnviroRenderers
        // breaks the call without a compile error.
        Invoke("DestroyEnviroRenderers", 3f);
    }

    void DestroyEnviroRenderers()
    {
        for (int a = 0; a < EnviroPrayaRenderers.Length; a++)
        {
            // Removes only the renderer components; their GameObjects stay.
            Destroy(EnviroPrayaRenderers[a]);
        }
    }

}
