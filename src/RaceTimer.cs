/*
 * Runs a countdown race: after a one-second pause it shows 3, 2, 1 and GO one second apart,
 * releases and pushes every contestant, then updates an on-screen clock each frame until
 * raceFinished is set. The finish-line trigger records each arriving rigidbody with the current
 * time, in arrival order. The player's arrival ends the race and colours the clock by whether the
 * first recorded finisher was the player.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaceTimer : MonoBehaviour
{
	public Animator anim;
	public Animator finishLine;
	public TextMeshProUGUI countdownText;
	public TextMeshProUGUI timerText;
	public RaceSnail[] contestants;



	private List<RaceTime> raceTimes = new List<RaceTime>();
	private float time;
	public bool raceFinished;


	void Start ()
	{
		timerText.enabled = false;
		StartRace();
	}

	void StartRace ()
	{
		// Stopping running coroutines first keeps a restarted countdown from running alongside an
		// earlier one.
		StopAllCoroutines();
		StartCoroutine(InitRoutine());
	}

	IEnumerator InitRoutine ()
	{
		yield return new WaitForSeconds(1);
		
		anim.Play("Count", 0, 0);
		countdownText.text = "3";

		yield return new WaitForSeconds(1);

		anim.Play("Count", 0, 0);
		countdownText.text = "2";

		yield return new WaitForSeconds(1);
		
		anim.Play("Count", 0, 0);
		countdownText.text = "1";

		yield return new WaitForSeconds(1);

		anim.Play("Count", 0, 0);
		countdownText.text = "GO!!";

		for (int i = 0; i < contestants.Length; i ++)
		{
			// Clearing isKinematic lets physics move each contestant, then a one-off push along
			// its own forward axis starts it rolling.
			contestants[i].rb.isKinematic = false;
			contestants[i].rb.AddForce(contestants[i].transform.forward * contestants[i].startingForce);
			contestants[i].anim.SetBool("Rolling", true);
		}

		timerText.enabled = true;
		time = 0;
		while (!raceFinished)
		{
			if (raceFinished)
				break;
			// Time accumulates frame deltas from GO, and OnTriggerEnter stamps this same value on
			// each finisher.
			time += Time.deltaTime;
			timerText.text = GetTimeString(time);
			yield return null;
		}
	}

	string GetTimeString (float time)
	{
		// Example: 65.5 seconds gives 50 centiseconds, minutesInSeconds 60 through integer
		// division, and seconds 5, so the text reads 1:05.50.
		int centiseconds = (int) ((time - Mathf.Floor(time)) % 1f * 100);
		string centisecondsString = centiseconds.ToString();
		if (centisecondsString.Length == 1)
			centisecondsString = "0" + centisecondsString;
		float minutesInSeconds = Mathf.FloorToInt(time) / 60 * 60;
		float seconds = Mathf.Floor(time) - minutesInSeconds;
		if (seconds < 10)
			return (minutesInSeconds / 60).ToString() + ":0" + seconds.ToString() + "." + centisecondsString;
		else
			return (minutesInSeconds / 60).ToString() + ":" + seconds.ToString() + "." + centisecondsString;
	}

	void FinishRace ()
	{
		raceFinished = true;
		// Entry 0 is the earliest crossing the trigger logged, so green means the player arrived
		// first.
		if (raceTimes[0].character.CompareTag("Player"))
			timerText.color = Color.green;
		else
			timerText.color = Color.red;
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.attachedRigidbody)
		{
			finishLine.SetTrigger("Win");
			// Any rigidbody entering the trigger is logged, not only the contestants.
			raceTimes.Add(new RaceTime(time, other.attachedRigidbody));
		}
		if (other.CompareTag("Player"))
			FinishRace();
	}
}

public class RaceTime
{
	public float time;
	public Rigidbody character;

	public RaceTime (float time, Rigidbody character)
	{
		this.time = time;
		this.character = character;
	}
}
