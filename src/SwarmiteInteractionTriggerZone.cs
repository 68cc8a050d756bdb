/*
 * Runs a swarmite ambush when the player enters the zone. The routine spawns swarmites on a
 * shrinking interval until the player dies. It then plays a scripted recovery: music stops, the
 * screen blacks out, a dialogue plays, a black-fade load warps the player to the wake-up spot, and
 * a second dialogue plays. A final load calls SecondWakeUp to revive the player. Kill events keep
 * the swarmites list free of dead entries, so the spawn cap counts only living ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using FMODUnity;
using DG.Tweening;

public class SwarmiteInteractionTriggerZone : TriggerZone
{
	public List<Transform> swarmiteSpawnSpots;

	public float initialTimeBetweenSpawns;
	public float minTimeBetweenSpawns;
	public float timeBetweenSpawnsDecreaseRate;
	public int maxSwarmites;

	public Swarmite swarmitePrefab;

	public Transform krilWakeUpSpot;
	public Transform krilWakeUpContent;

	public CutsceneContent nemmaSaviorCutscene;

	List<Swarmite> swarmites = new List<Swarmite>();

	/// <summary>
	/// Static, so one running routine blocks every zone of this type until the owning zone is
	/// destroyed.
	/// </summary>
	static bool playingInteraction;

	void OnEnable() 
	{ 
		GameManager.events.OnEntityKilled += RefreshSwarmiteList; 
	}

	void OnDisable()
	{ 
		GameManager.events.OnEntityKilled -= RefreshSwarmiteList; 
	}

	void RefreshSwarmiteList(HitEvent ev)
	{
		// Walking backwards keeps the indices valid while RemoveAt shifts later entries.
		for (int i = swarmites.Count - 1; i >= 0; i--)
		{
			if (swarmites[i] == null || swarmites[i].dead)
				swarmites.RemoveAt(i);
		}
	}

	public override void EnterZone()
	{
		StartCoroutine(SwarmiteInteractionRoutine());
	}


	void OnDestroy()
	{
		playingInteraction = false;
	}

	public IEnumerator SwarmiteInteractionRoutine()
	{
		if(playingInteraction)			 
			yield break;

		Player.singlePlayer.depressed = true;
		playingInteraction = true;

		float t = 0;

		float timeBetweenSpawns = initialTimeBetweenSpawns;

		// The first swarmite spawns at once, before any interval has passed.
		StartCoroutine(SpawnSwarmite());

		while (!Player.singlePlayer.dead)
		{
			t += Time.deltaTime;

			if (t > timeBetweenSpawns)
			{
				if (swarmites.Count < maxSwarmites)
					StartCoroutine(SpawnSwarmite());

				// The decrease scales with the time actually waited. For example, an initial 5, a
				// rate of 0.1 and t of about 5.02 give 4.498. The interval never drops below
				// minTimeBetweenSpawns.
				timeBetweenSpawns = Mathf.Max(timeBetweenSpawns - (timeBetweenSpawnsDecreaseRate * t), minTimeBetweenSpawns);
				t = 0;
			}

			yield return null;
		}

		// Stop any music that is playing in case the intro stops it's 
		// own. 
		// Regardless if something else is playing at the time, we are 
		// overriding it anyway. 
		AudioManager.StopAllMusic(FMOD.Studio.STOP_MODE.ALLOWFADEOUT); 

		// Realtime waits keep this sequence running even if timeScale changes.
		yield return new WaitForSecondsRealtime(4);

		GUIManager.instance.Blackout(true);
		yield return new WaitForSecondsRealtime(4);

		// Begin the intro.
		DialogueManager.instance.StartChatter("Nemma_Deep_Savior", null);
		yield return new WaitForSecondsRealtime(1);

		DestroySwarmites();
		yield return new WaitForSecondsRealtime(0.1f);

		// Wait till the chatter finishes.
		yield return new WaitUntil( delegate{ return !DialogueManager.instance.playingScene; } );
		yield return new WaitForSecondsRealtime(0.1f);

		// Show Black Screen
		GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, WarpKrilToEncampment(), false, null);
		yield return new WaitForSecondsRealtime(0.1f);

		// Waits until the GUI reports that loading is done before starting the second wake-up
		// dialogue.
		yield return new WaitUntil (delegate{return !GUIManager.instance.IsLoading();});
		yield return new WaitForSecondsRealtime(0.1f);

		// Second Wake Up
		DialogueManager.instance.StartChatter("Deep_KrilWakeup");
		yield return new WaitForSecondsRealtime(0.1f);

		yield return new WaitUntil( delegate{ return !DialogueManager.instance.playingScene; } );
		yield return new WaitForSecondsRealtime(0.1f);

		GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, SecondWakeUp, false); // SecondWakeUp

	}

	IEnumerator ForceKrilToEncampmentSpot()
	{
		// Pins the player to the wake-up spot and its facing for one second, then for as long as a
		// dialogue scene plays.
		for (float i = 0; i < 1; i += Time.deltaTime)
		{
			Player.singlePlayer.transform.position = krilWakeUpSpot.transform.position;
			Player.singlePlayer.SnapLook(krilWakeUpSpot.transform.forward);
			yield return null;
		}

		while (DialogueManager.instance.playingScene)
		{
			Player.singlePlayer.transform.position = krilWakeUpSpot.transform.position;
			Player.singlePlayer.SnapLook(krilWakeUpSpot.transform.forward);
			yield return null;
		}
	}

	IEnumerator WarpKrilToEncampment()
	{
		DestroySwarmites();
		yield return new WaitForSecondsRealtime(5);

		// Move Krill back
		krilWakeUpContent.gameObject.SetActive(true);
		LevelDirector.SetPlayerPosition(krilWakeUpSpot.transform.position, Vector3.zero);
		Player.singlePlayer.SnapLook(krilWakeUpSpot.transform.forward);

		Player.singlePlayer.ForceKinematic(true);
	}

	void DestroySwarmites()
	{
		// Entries are not removed here. Destroyed swarmites compare equal to null afterwards, so
		// they are skipped here and pruned on later kill events.
		for (int i = swarmites.Count - 1; i >= 0; i--)
		{
			Swarmite s = swarmites[i];

			if (s != null)
			{
				s.StartCoroutine(s.Detatch());
				Destroy(s.gameObject);
			}
		}
	}

	void SecondWakeUp()
	{
		GUIManager.instance.Blackout(false);
		CameraController.instance.StopCutscene(0, Ease.InOutCubic, false, false);

		krilWakeUpContent.gameObject.SetActive(false);

		//Unlock Nemma's Close Call
		CrabFile.current.progressData[ProgressData.TheUnfathomProgress.NemmaSavedKril].unlocked = true;
		// CheckProgress runs after the flag is set, so it sees the unlock.
		GameManager.events.CheckProgress(); // Update it's placement

		Player.singlePlayer.StartCoroutine(Player.singlePlayer.BackFromTheDead());
	}

	IEnumerator SpawnSwarmite()
	{
		// Spawns at the front spot and detaches while keeping the world position. It then rotates
		// that spot to the back, so consecutive spawns cycle through all the spots.
		Swarmite newSwarmite = Instantiate(swarmitePrefab, swarmiteSpawnSpots[0].position, Quaternion.identity, swarmiteSpawnSpots[0]);
		newSwarmite.transform.SetParent(null, true);

		swarmites.Add(newSwarmite);

		swarmiteSpawnSpots.Add(swarmiteSpawnSpots[0]);
		swarmiteSpawnSpots.RemoveAt(0);
		// Teltavex waits two frames after Instantiate, giving the new swarmite's own setup time to
		// run first.
		yield return null;
		yield return null;
		newSwarmite.Teltavex();
	}
}
