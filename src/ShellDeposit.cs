/*
 * A socket that takes the player's shell or shell hammer of one matching type and sets a progress
 * flag. Interact plays the plugging cutscene, then 0.8 s later consumes the shell, marks the
 * deposit plugged and unlocks the flag. On enable and on each progress check, TestPlugged sets the
 * fake shell and the animator's Unlocked state from that flag.
 */
using System.Collections;
using PelbeLia;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

public class ShellDeposit : InteractableEntity
{
	[BoxGroup("Set Up")]
	public GameObject fakeShell;

	[BoxGroup("Set Up")]
	public ShellStats shellType;

	[ReadOnly]
	public bool pluggedIn;

	public Animator anim;

	[BoxGroup("Set Up")]
	public ProgressReaderBase.ChoiceEnum choice;

	public Transform playerPluggingSpot;

	public Transform cutsceneCameraTransform;

	public float cameraWaitTime = 2f;

	/// <summary>
	/// Closed once plugged in; otherwise open only while the regular shell or hammer shell stats
	/// equal shellType, the same test as CheckPlayerShell.
	/// </summary>
	public override bool interactable
	{
		get
		{
			if (pluggedIn)
			{
				return false;
			}
			if (Player.singlePlayer.HasEquippedShell && Player.singlePlayer.equippedShell.stats.Equals(shellType))
			{
				return true;
			}
			if ((bool)Player.singlePlayer.equippedShellHammer && Player.singlePlayer.equippedShellHammer.stats.Equals(shellType))
			{
				return true;
			}
			return false;
		}
	}

	protected override void OnEnable()
	{
		TestPlugged();
		GameManager.events.OnProgressCheck += TestPlugged;
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		GameManager.events.OnProgressCheck -= TestPlugged;
		base.OnDisable();
	}

	public override void Interact()
	{
		if (CheckPlayerShell())
		{
			StartPluggingAnimation();
			// Invoke takes method names as strings, so renaming these methods stops the calls.
			Invoke("InsertShell", 0.8f);
			Invoke("PluggedIn", 0.8f);
			Invoke("Activate", 0.8f);
		}
	}

	public bool CheckPlayerShell()
	{
		if (Player.singlePlayer.HasEquippedShell && Player.singlePlayer.equippedShell.stats.Equals(shellType))
		{
			return true;
		}
		if ((bool)Player.singlePlayer.equippedShellHammer && Player.singlePlayer.equippedShellHammer.stats.Equals(shellType))
		{
			return true;
		}
		return false;
	}

	public void StartPluggingAnimation()
	{
		Player.singlePlayer.anim.Play("PluginShell");
		CameraController.instance.StartCutscene(cutsceneCameraTransform, 0.6f);
		// The player is locked at the plug spot's x and z but keeps its own height, facing the
		// spot's forward.
		CameraController.instance.LockPlayer(new Vector3(playerPluggingSpot.position.x, Player.singlePlayer.transform.position.y, playerPluggingSpot.position.z), playerPluggingSpot.forward);
	}

	public void InsertShell()
	{
		StartCoroutine(InsertShellRoutine());
	}

	private IEnumerator InsertShellRoutine()
	{
		CameraController.instance.Shake(3f);
		// The regular shell is checked first, so only one of the two is consumed even if both
		// match.
		if (Player.singlePlayer.HasEquippedShell && Player.singlePlayer.equippedShell.stats.Equals(shellType))
		{
			Player.singlePlayer.RemoveAndDestroyShell();
		}
		else if ((bool)Player.singlePlayer.equippedShellHammer && Player.singlePlayer.equippedShellHammer.stats.Equals(shellType))
		{
			Player.singlePlayer.RemoveAndDestroyHammerShell();
		}
		AudioManager.PlayOneShot("Environment/Facilities_Lock_Full", base.transform.position);
		yield return new WaitForSeconds(cameraWaitTime);
		CameraController.instance.StopCutscene();
		CameraController.instance.UnlockPlayer();
		// After unlocking, the player is forced kinematic for one frame, then ForceKinematic runs
		// with its default on the next frame.
		yield return null;
		Player.singlePlayer.ForceKinematic(active: true);
		yield return null;
		Player.singlePlayer.ForceKinematic();
	}

	[Button(null, EButtonEnableMode.Always)]
	public void TestActivate()
	{
		PluggedIn();
		Activate();
	}

	public void PluggedIn()
	{
		pluggedIn = true;
	}

	public void TestPlugged(ProgressData data = null)
	{
		Teltavex.LogError("TEST PLUG");
		bool unlocked = CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked;
		fakeShell.SetActive(unlocked);
		anim.SetBool("Unlocked", unlocked);
	}

	private void Activate()
	{
		CrabFile.current.progressData[ProgressReaderBase.ParseChoice(choice)].unlocked = true;
		GameManager.events.CheckProgress();
	}
}
