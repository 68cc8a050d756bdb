/*
 * Plays boss voice lines in response to fight events. Those events are: entering an AI state, the
 * player being hit by a given hitbox, the player dying, animation triggers, and direct calls. Each
 * BossBanterEntry pairs a dialogue index with its triggers and conditions. CanPlay gates each
 * entry against the current dialogue, cooldowns and fight history, and PlayBanter starts the line
 * through DialogueManager. The component keeps the last played entry and its time, and these drive
 * the interrupt and cooldown checks for every entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class BossBanter : MonoBehaviour
{
	[Serializable]
	public class BossBanterEntry
	{
		public enum BossBanterInterruptBehavior
		{
			QUEUE,
			OVERRIDE,
			IGNORE
		}

		public string name;

		public string dialogueIndex;

		/// <summary>
		/// QUEUE and OVERRIDE both pass the priority check in CanPlay. Only OVERRIDE asks
		/// DialogueManager to cut off the current line, and IGNORE skips the entry while any voice
		/// line is playing.
		/// </summary>
		public BossBanterInterruptBehavior interruptBehavior;

		[ShowIf("willInterrupt")]
		public int interruptPriority;

		public AIState playOnAIStateEntered;

		[ShowIf("hasAIStateAttached")]
		public float playAfterTimeInState;

		public AIState requirePreviousState;

		public AIState ignoreIfStatePlayed;

		public int playOnAnimationTrigger = -1;

		public Hitbox playOnHitboxSuccess;

		public bool playOnBossKilled;

		public bool playOnPlayerKilled;

		public bool ignoreIfGrabSuccess;

		public float requiredFightTime;

		public float cooldownTime;

		public bool canRepeat;

		[HideInInspector]
		public bool played;

		private bool willInterrupt => interruptBehavior == BossBanterInterruptBehavior.OVERRIDE;

		private bool hasAIStateAttached => playOnAIStateEntered != null;

		/// <summary>
		/// Checks run in order and the first failing one rejects the entry. Example: with
		/// cooldownTime 10 and the last banter at time 50, any time before 60 fails.
		/// </summary>
		public bool CanPlay(Enemy e, BossBanter banterParent, BossBanterEntry currentBanter = null)
		{
			if (played && !canRepeat)
			{
				return false;
			}
			if (interruptBehavior == BossBanterInterruptBehavior.IGNORE && DialogueManager.instance.playingVO)
			{
				return false;
			}
			// Blocks the line for 1.5 seconds after the enemy's last grab.
			if (ignoreIfGrabSuccess && e.lastGrabbed + 1.5f > Time.time)
			{
				return false;
			}
			// While a line plays, an entry passes only if its priority is at least the current
			// entry's.
			if (DialogueManager.instance.playingVO && !banterParent.CompareInterruptPriority(this, currentBanter))
			{
				return false;
			}
			if (requiredFightTime > 0f && requiredFightTime > e.timeSpentTeltavex)
			{
				return false;
			}
			// The cooldown is measured from the last banter of any entry, not of this one.
			if (cooldownTime > 0f && banterParent.lastPlayedBanter + cooldownTime > Time.time)
			{
				return false;
			}
			if ((bool)requirePreviousState && !requirePreviousState.playedState)
			{
				return false;
			}
			if ((bool)ignoreIfStatePlayed && ignoreIfStatePlayed.playedState)
			{
				return false;
			}
			return true;
		}
	}

	[ValidateInput("noKillBanter", "playOnBossKilled is deprecated: enable Boss.overrideDeathBehavior instead!")]
	public List<BossBanterEntry> entries;

	private Enemy enemy;

	private BossBanterEntry currentBanter;

	private float lastPlayedBanter;

	/// <summary>
	/// Validation for the list: it becomes false as soon as any entry uses playOnBossKilled, which
	/// shows the inspector warning.
	/// </summary>
	public bool noKillBanter
	{
		get
		{
			for (int i = 0; i < entries.Count; i++)
			{
				if (entries[i].playOnBossKilled)
				{
					return false;
				}
			}
			return true;
		}
	}

	private void Awake()
	{
		enemy = GetComponent<Enemy>();
	}

	private void OnEnable()
	{
		GameManager.events.OnStateEntered += TestStateEntered;
		GameManager.events.OnPlayerDied += TestPlayerDied;
		GameManager.events.OnEntityHit += TestHitbox;
	}

	private void OnDisable()
	{
		GameManager.events.OnStateEntered -= TestStateEntered;
		GameManager.events.OnPlayerDied -= TestPlayerDied;
		GameManager.events.OnEntityHit -= TestHitbox;
	}

	private void TestHitbox(HitEvent e)
	{
		// Hitbox and player-death banter only plays while `enemy.teltavex` is set. State-entered
		// banter does not check it.
		if (!enemy.teltavex)
		{
			return;
		}
		for (int i = 0; i < entries.Count; i++)
		{
			BossBanterEntry bossBanterEntry = entries[i];
			// Only the first matching playable entry fires for a hit.
			if ((bool)bossBanterEntry.playOnHitboxSuccess && e.target == Player.singlePlayer && e.hitbox == bossBanterEntry.playOnHitboxSuccess && bossBanterEntry.CanPlay(enemy, this, currentBanter))
			{
				PlayBanter(bossBanterEntry);
				break;
			}
		}
	}

	private void TestStateEntered(AIState state)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			BossBanterEntry bossBanterEntry = entries[i];
			if ((bool)bossBanterEntry.playOnAIStateEntered && state == bossBanterEntry.playOnAIStateEntered)
			{
				// Every matching entry gets its own delayed check, so several can be pending at
				// once.
				StartCoroutine(PlayAfterTimeInStateRoutine(bossBanterEntry));
			}
		}
	}

	private void TestBossDied(HitEvent killEvent)
	{
		if (!enemy.teltavex)
		{
			return;
		}
		if (killEvent.target != enemy)
		{
			return;
		}
		for (int i = 0; i < entries.Count; i++)
		{
			BossBanterEntry bossBanterEntry = entries[i];
			if (bossBanterEntry.playOnBossKilled && bossBanterEntry.CanPlay(enemy, this, currentBanter))
			{
				PlayBanter(bossBanterEntry);
				break;
			}
		}
	}

	private void TestPlayerDied()
	{
		if (!enemy.teltavex)
		{
			return;
		}
		for (int i = 0; i < entries.Count; i++)
		{
			BossBanterEntry bossBanterEntry = entries[i];
			if (bossBanterEntry.playOnPlayerKilled && bossBanterEntry.CanPlay(enemy, this, currentBanter))
			{
				PlayBanter(bossBanterEntry);
				break;
			}
		}
	}

	public void TryPlayBanter(int index)
	{
		BossBanterEntry banterEntry = GetBanterEntry(index);
		if (banterEntry != null && banterEntry.CanPlay(enemy, this, currentBanter))
		{
			PlayBanter(banterEntry);
		}
	}

	public void TryPlayBanter(BossBanterEntry entry)
	{
		if (entry != null && entry.CanPlay(enemy, this, currentBanter))
		{
			PlayBanter(entry);
		}
	}

	private BossBanterEntry GetBanterEntry(int index)
	{
		// An index past the end gives null, which TryPlayBanter treats as nothing to play.
		if (index < entries.Count)
		{
			return entries[index];
		}
		return null;
	}

	public void PlayBanter(BossBanterEntry entry)
	{
		// The entry is marked played even with an empty dialogue index. In that case the cooldown
		// time and current entry stay unchanged.
		entry.played = true;
		if (!string.IsNullOrEmpty(entry.dialogueIndex))
		{
			bool interrupt = entry.interruptBehavior == BossBanterEntry.BossBanterInterruptBehavior.OVERRIDE && CompareInterruptPriority(entry, currentBanter);
			DialogueManager.instance.StartFightBanter(entry.dialogueIndex, interrupt);
			lastPlayedBanter = Time.time;
			currentBanter = entry;
		}
	}

	public bool CompareInterruptPriority(BossBanterEntry newEntry, BossBanterEntry currentEntry)
	{
		if (currentEntry == null)
		{
			return true;
		}
		// Ties win, so an entry can interrupt another of equal priority.
		return newEntry.interruptPriority >= currentEntry.interruptPriority;
	}

	public void TryPlayOnAnimationTrigger(int index)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			// Unlike the event handlers, this loop does not stop at the first match. Each entry
			// that is played becomes `currentBanter` for the checks that follow.
			if (entries[i].playOnAnimationTrigger == index && entries[i].CanPlay(enemy, this, currentBanter))
			{
				PlayBanter(entries[i]);
			}
		}
	}

	private IEnumerator PlayAfterTimeInStateRoutine(BossBanterEntry entry)
	{
		float t = entry.playAfterTimeInState;
		yield return new WaitForSeconds(t);
		// The line is dropped if the boss has already left the state when the delay ends.
		if (entry.playOnAIStateEntered.IsActiveState())
		{
			TryPlayBanter(entry);
		}
	}
}
