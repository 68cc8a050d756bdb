/*
 * Central hub for game-wide notifications: producers call a raiser method (mostly named
 * Trigger..., plus a few like CheckProgress or Reload), and every handler attached to the matching
 * event runs synchronously in subscription order. The one instance registers itself in the static
 * instance field during Awake, so producers and subscribers reach it through that field and need
 * it to have woken first. Almost every raiser skips an event with no handlers and wraps the call
 * in a try/catch that hands the exception to Teltavex.LogError; since a multicast delegate stops
 * at the first throwing handler, later subscribers miss that raise but the caller carries on.
 * Audio events can also be raised after a delay through a coroutine on this component.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using PelbeLia;

public class EventManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake and never cleared here; if a second EventManager wakes, it replaces the first
	/// as the one all callers reach.
	/// </summary>
	public static EventManager instance;

	/// <summary>
	/// Delegate types for the events below; several, such as CrabDel, take no arguments and are
	/// shared by unrelated events, so handlers cannot tell those events apart by signature.
	/// </summary>
	public delegate void AIStateDel(AIState state);
	public delegate void AirPocketDel(bool inAirPocket);
	public delegate void AreaZoneDel(AreaZone zone);
	public delegate void AudioTeltavexEventTriggered(AudioTeltavexEvent audioEvent);
	public delegate void BumperDel(Bumper bumper, Entity bumpee);
	public delegate void CrabDel();
	public delegate void CutsceneDel(CutsceneContent content);
	public delegate void EnemyDel(Enemy e);
	public delegate void EntityDamaged(HitEvent hit);
	public delegate void EntityDel(Entity e);
	public delegate void EntityFished(Entity e);
	public delegate void EntityHealed(Entity target, float amount);
	public delegate void HitEventDel(HitEvent e);
	public delegate void InventoryUpdated(InventoryData inv);
	public delegate void ItemPickedUp(Item item);
	public delegate void LanguageChangedDel();
	public delegate void LevelChanged(Level choice);
	public delegate void MSSDel(MoonSnailShell shell);
	public delegate void OptionsChanged(string index);
	public delegate void PlatformChangedDel();
	public delegate void PlayerUmamiRegen(Entity target, float amount);
	public delegate void ProgressCheck(ProgressData progressData);
	public delegate void ShellAbilityDel(TechHolder.ShellTech shellTech);
	public delegate void ShellEquippedDel(Shell shell);
	public delegate void StateTransition(AIState previousState, AIState nextState);
	public delegate void TutorialPromptCompleted(TutorialCollection.Tutorials tutorial);
	public delegate void UmamiRegenDel(UmamiRegenEvent e);
	public delegate void UnlockCheck(UnlockableData unlockData);
	public delegate void WindowDel(MenuWindow window);

	/// <summary>
	/// These two are public Action fields, not events, so any code can invoke or reassign them
	/// directly; assigning with = instead of += drops every earlier subscriber.
	/// </summary>
	public Action OnPlayerDied;
	public Action OnPlayerRespawned;

	/// <summary>
	/// Registering in Awake puts instance in place before any Start in the scene runs, but code in
	/// another object's Awake may find it still unset, since Awake order between objects is not
	/// fixed.
	/// </summary>
	public void Awake()
	{
		instance = this;
	}

	//Death (Crab/Hooman)
	public void PlayerDied()
	{
		// A throwing handler's exception is caught and discarded without logging, unlike the event
		// raisers below, and the remaining handlers are skipped for this call.
		try{if (OnPlayerDied != null) OnPlayerDied();}catch (Exception e){}
	}
	public void PlayerRespawned()
	{
		try{if (OnPlayerRespawned != null) OnPlayerRespawned();}catch (Exception e){}
	}

	//Hit Stuffs
	public event HitEventDel OnHitCreated; //Happens whenever a hitbox is created. Happens after the hit itself is determined.
	public void TriggerHitCreated(HitEvent e)
	{
		if (OnHitCreated != null)
		{
			// Subscribing or unsubscribing from inside a handler does not change who is called
			// during this raise, because the invoked delegate is immutable; the change applies
			// from the next raise. The same holds for every raiser in this class.
			try{OnHitCreated(e);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event HitEventDel OnEntityHit;
	/// <summary>
	/// OnHitCreated, OnEntityHit and OnEntityKilled all carry a HitEvent, so one handler method can
	/// subscribe to any of them.
	/// </summary>
	public void TriggerEntityHit(HitEvent e)
	{
		if (OnEntityHit != null)
		{
			try{OnEntityHit(e);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event HitEventDel OnEntityKilled;
	public void TriggerEntityKilled(HitEvent e)
	{
		if (OnEntityKilled != null)
		{
			try{OnEntityKilled(e);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event EntityDel OnEntityDiedVisually;  //Triggers at the time the entity actually should 'disappear'. Mostly used in the case of player respawning, when triggered by an environmental object.
	public void TriggerEntityDiedVisually(Entity e)
	{
		if (OnEntityDiedVisually != null)
		{
			try{OnEntityDiedVisually(e);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event EntityDel OnEntityDestroyedFromSave;  //Specifically for entities destroyed by save object states
	public void TriggerEntityDestroyedFromSave(Entity e)
	{
		if (OnEntityDestroyedFromSave != null)
		{
			try{OnEntityDestroyedFromSave(e);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	//Teltavex
	public event EnemyDel OnEnemyAggroed;
	public void TriggerEnemyAggroed(Enemy e)
	{
		if (OnEnemyAggroed != null)
		{
			try{OnEnemyAggroed(e);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event UmamiRegenDel OnUmamiRegen;
	/// <summary>
	/// Every handler and the caller share one UmamiRegenEvent, so a change one handler makes to its
	/// public multiplier is seen by later handlers and by the caller's regenValue reads.
	/// </summary>
	public void TriggerUmamiRegen(UmamiRegenEvent e)
	{
		if (OnUmamiRegen != null)
		{
			try{OnUmamiRegen(e);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event CrabDel OnDialogueStarted;
	public void TriggerDialogueStarted()
	{
		if (OnDialogueStarted != null)
		{
			try{OnDialogueStarted();} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event CrabDel OnDialogueEnded;
	public void TriggerDialogueEnded()
	{
		if (OnDialogueEnded != null)
		{
			try{OnDialogueEnded();} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	//Cutscenes
	public event CutsceneDel OnCutsceneStarted;
	public void TriggerCutsceneStarted(CutsceneContent content)
	{
		if (OnCutsceneStarted != null)
		{
			try{OnCutsceneStarted(content);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event CutsceneDel OnCutsceneEnded;
	public void TriggerCutsceneEnded(CutsceneContent content)
	{
		if (OnCutsceneEnded != null)
		{
			try{OnCutsceneEnded(content);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event CrabDel OnCutsceneSkipped;
	public void TriggerCutsceneSkipped()
	{
		if (OnCutsceneSkipped != null)
		{
			try{OnCutsceneSkipped();} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event CrabDel OnPlayerChargeAttacked;
	public void TriggerPlayerChargeAttacked()
	{
		if (OnPlayerChargeAttacked != null)
		{
			try{OnPlayerChargeAttacked();} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event CutsceneDel OnCutsceneDialogueProgressed;
	public void TriggerCutsceneDialogueProgressed(CutsceneContent content)
	{
		if (OnCutsceneDialogueProgressed != null)
		{
			try{OnCutsceneDialogueProgressed(content);} catch (Exception ex) {Teltavex.LogError(ex);}
		}
	}

	public event ShellAbilityDel OnShellAbilityUsed;
	public void TriggerShellAbilityUsed(TechHolder.ShellTech shellTech)
	{
		if(OnShellAbilityUsed != null)
		{
			try { OnShellAbilityUsed(shellTech); } catch (Exception ex) {Teltavex.LogError(ex); }
		}
	}

	public event CrabDel OnUmamiTechniqueUsed;
	public void TriggerUmamiTechniqueUsed()
	{
		if(OnUmamiTechniqueUsed != null)
		{
			try { OnUmamiTechniqueUsed(); } catch (Exception ex) {Teltavex.LogError(ex); }
		}
	}

	public event EnemyDel OnEnemyAttacked;
	public void TriggerEnemyAttacked(Enemy e)
	{
		if(OnEnemyAttacked != null)
		{
			try { OnEnemyAttacked(e); } catch (Exception ex) {Teltavex.LogError(ex); }
		}
	}

	public event AIStateDel OnStateEntered;
	public void TriggerStateEntered(AIState state)
	{
		if(OnStateEntered != null)
		{
			try { OnStateEntered(state); } catch (Exception ex) {Teltavex.LogError(ex); }
		}
	}

	public event AIStateDel OnStateExited;
	public void TriggerStateExited(AIState state)
	{
		if(OnStateExited != null)
		{
			try { OnStateExited(state); } catch (Exception ex) {Teltavex.LogError(ex); }
		}
	}
	public event ShellEquippedDel OnShellEquipped;
	public void TriggerShellEquipped(Shell shell)
	{
		if (OnShellEquipped != null)
		{
			try { OnShellEquipped(shell); } catch (Exception ex) { Teltavex.LogError(ex); }
		}
	}

	public event CrabDel OnDialogueAdvanced;
	public void TriggerDialogueAdvanced()
	{
		if (OnDialogueAdvanced != null)
		{
			try { OnDialogueAdvanced(); } catch (Exception ex) { Teltavex.LogError(ex); }
		}
	}

	public event AirPocketDel OnAirPocket;
	public void TriggerAirPocket(bool inAirPocket)
	{
		if(OnAirPocket != null)
		{
			try { OnAirPocket(inAirPocket); } catch (Exception ex){ Teltavex.LogError(ex); }
		}
	}

	public event ProgressCheck OnProgressCheck;
	public void CheckProgress()
	{
		// Order matters: the current file validates its progress and the dialogue system's flags
		// are refreshed before any listener runs, so listeners always run after both steps.
		if (CrabFile.current)
			CrabFile.current.ProgressCheckValidate();

		// Only DialogueManager is null-checked; GameManager.instance and its activeCrabfile are
		// dereferenced outside any try here, so they must be set whenever a DialogueManager
		// exists.
		if (DialogueManager.instance != null)
			DialogueManager.instance.UpdateInkProgressFlags(GameManager.instance.activeCrabfile.progressData);

		if (OnProgressCheck != null)
		{
			try
			{
				string debugText = "";
				foreach (Delegate d in this.OnProgressCheck.GetInvocationList())
				{
					if (d == null) continue;
					debugText += d.Method.Name + "\n";
				}

				// The data comes from GameManager.instance.activeCrabfile, not CrabFile.current,
				// which the first step used; inside the try, a missing GameManager is logged
				// rather than thrown.
				OnProgressCheck(GameManager.instance.activeCrabfile.progressData);
			}
			catch (Exception e) { Teltavex.LogError(e);}
		}
	}

	public event UnlockCheck OnUnlockCheck;
	public void CheckUnlocks()
	{
		if (OnUnlockCheck != null)
		{
			// CrabFile.current is read inside the try, so if no file is current the resulting
			// exception is logged and no handler runs.
			try { OnUnlockCheck(CrabFile.current.unlocks); } catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	public event CrabDel OnSceneLoadingStart;
	public void SceneLoadStart()
	{
		if(OnSceneLoadingStart != null){try{ OnSceneLoadingStart();}catch(Exception e){ Teltavex.LogError(e); }}
	}

	public event CrabDel OnSceneLoadingComplete;
	public void SceneLoadingIsComplete()
	{
		if(OnSceneLoadingComplete != null){try{ OnSceneLoadingComplete();}catch(Exception e){ Teltavex.LogError(e); }}
	}

	//triggered when everything is actually loaded INTO the level
	public event CrabDel OnLevelLoadingComplete;
	/// <summary>
	/// Nothing in this class ties this to SceneLoadingIsComplete; each is raised only by its own
	/// caller.
	/// </summary>
	public void LevelLoadingIsComplete()
	{
		if(OnLevelLoadingComplete != null)
		{
			try
			{
				OnLevelLoadingComplete();
			}
			
			catch(Exception e){ Teltavex.LogError(e); }
		}
	}

	public event CrabDel OnReload;
	public void Reload()
	{
		if(OnReload != null){try{ OnReload();}catch(Exception e){ Teltavex.LogError(e); }}
	}

	public event CrabDel OnPlayerJumped;
	public void TriggerPlayerJumped()
	{
		if(OnPlayerJumped != null){try{ OnPlayerJumped();}catch(Exception e){ Teltavex.LogError(e); }}
	}

	public event CrabDel OnReturnToTitle;
	public void TriggerReturnToTitle()
	{
		// Without braces the if governs the whole try/catch, so this behaves like the braced
		// raisers: nothing runs when no handler is attached. TriggerAreaMusicStopped and
		// TriggerAreaMusicStarted are written the same way.
		if(OnReturnToTitle != null)
		try
		{
			OnReturnToTitle();
		}
		catch (Exception e){Teltavex.LogError(e);}
	}

	public event MSSDel OnEnteredMoonShell;
	/// <summary>
	/// Entering and exiting pass the same shell type through two separate events; a listener that
	/// tracks being inside needs both.
	/// </summary>
	public void TriggerEnteredMoonShell(MoonSnailShell shell)
	{
		if(OnEnteredMoonShell != null){try{ OnEnteredMoonShell(shell);}catch(Exception e){ Teltavex.LogError(e); }}
	}

	public event MSSDel OnExitedMoonShell;
	public void TriggerExitedMoonShell(MoonSnailShell shell)
	{
		if(OnExitedMoonShell != null){try{ OnExitedMoonShell(shell);}catch(Exception e){ Teltavex.LogError(e); }}
	}

	public event EntityFished OnEntityFished;
	public void TriggerEntityFished(Entity e)
	{
		if(OnEntityFished != null)
		{
			try{ OnEntityFished(e);}
			catch(Exception ex){ Teltavex.LogError(ex); }
		}
	}

	public event LanguageChangedDel OnLanguageChanged;
	public void LanguageChanged()
	{
		if(OnLanguageChanged != null)
		{
			try{OnLanguageChanged(); }
			catch(Exception ex){ Teltavex.LogError(ex); }
		}
	}

	public event PlatformChangedDel OnPlatformChanged;
	public void PlatformChanged()
	{
		if(OnPlatformChanged != null)
		{
			try{OnPlatformChanged(); }
			catch(Exception ex){ Teltavex.LogError(ex); }
		}
	}

	public event CrabDel OnAreaMusicStopped;
	public void TriggerAreaMusicStopped()
	{
		if(OnAreaMusicStopped != null)
		try
		{
			OnAreaMusicStopped();
		}
		catch (Exception e){ Teltavex.LogError(e);}
	}
	public event CrabDel OnAreaMusicStarted;
	public void TriggerAreaMusicStarted()
	{
		if(OnAreaMusicStarted != null)
		try
		{
			OnAreaMusicStarted();
		}
		catch (Exception e){ Teltavex.LogError(e);}
	}

	//music specific event
	public event AreaZoneDel OnAreaZoneEntered;
	public void TriggerAreaZoneEntered(AreaZone zone)
	{
		if(OnAreaZoneEntered != null)
		{
			try
			{
				OnAreaZoneEntered(zone);
			}
			catch (Exception e){ Teltavex.LogError(e);}
		}
	}

	public event InventoryUpdated OnInventoryUpdated;
	public void TriggerInventoryUpdated(InventoryData inv)
	{
		if(OnInventoryUpdated != null)
		{
			try{OnInventoryUpdated(inv);} catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	public event StateTransition OnStateTransition;
	/// <summary>
	/// Both states arrive in one call; OnStateExited and OnStateEntered are separate events and are
	/// not raised from here.
	/// </summary>
	public void TriggerStateTransition(AIState previousState, AIState nextState)
	{
		if(OnStateTransition != null)
		{
			try{OnStateTransition(previousState, nextState);} catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	public event LevelChanged OnLevelChanged;
	public void TriggerLevelChanged(Level choice)
	{
		if(OnLevelChanged != null)
		{
			try{OnLevelChanged(choice);} catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	public event CrabDel OnShelleport;
	public void TriggerShelleport()
	{
		if(OnShelleport != null)
		{
			try{OnShelleport();} catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	public event WindowDel OnWindowOpened;
	public void TriggerWindowOpened(MenuWindow window)
	{
		if(OnWindowOpened != null)
		{
			try{OnWindowOpened(window);} catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	public event WindowDel OnWindowClosed;
	public void TriggerWindowClosed(MenuWindow window)
	{
		if(OnWindowClosed != null)
		{
			try{OnWindowClosed(window);} catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	public event TutorialPromptCompleted OnTutorialPromptCompleted;
	public void TriggerTutorialPromptCompleted(TutorialCollection.Tutorials tutorial)
	{
		if(OnTutorialPromptCompleted != null)
		{
			try{OnTutorialPromptCompleted(tutorial);} catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	//Audio Teltavex Stuffs
	public event AudioTeltavexEventTriggered OnAudioTeltavexEventTriggered;
	/// <summary>
	/// Listeners run first, then the debug check; DebugSettings.settings is read on every call,
	/// even with no listener attached, and a handler's exception does not stop that step.
	/// </summary>
	public void TriggerAudioTeltavexEvent(AudioTeltavexEvent audioEvent)
	{
		if(OnAudioTeltavexEventTriggered != null)
		{
			try{OnAudioTeltavexEventTriggered(audioEvent);} catch (Exception e) { Teltavex.LogError(e); }
		}
		if(DebugSettings.settings.debugAudioTeltavexEvents)
			DrawAudioTeltavexEventGizmo(audioEvent);
	}

	/// <summary>
	/// Returns at once; the event fires after delay seconds on a coroutine owned by this component.
	/// With trackPosition, the position is re-read from the source when the event fires, so a
	/// source that moved during the delay is heard where it now is.
	/// </summary>
	public void TriggerAudioTeltavexEventDelayed(AudioTeltavexEvent audioEvent, float delay, bool trackPosition = false)
	{
		StartCoroutine(TriggerAudioTeltavexEventDelayedRoutine(audioEvent, delay, trackPosition));
	}

	IEnumerator TriggerAudioTeltavexEventDelayedRoutine(AudioTeltavexEvent audioEvent, float delay, bool trackPosition)
	{
		// WaitForSeconds runs on scaled time, so the delay stretches or pauses with
		// Time.timeScale; if this component's object is disabled or destroyed first, the coroutine
		// stops and the event is never raised.
		yield return new WaitForSeconds(delay);
		// With no source, or one that tests false, the position given at construction is kept; the
		// rewrite changes the shared event object, which any other holder also sees.
		if(trackPosition && audioEvent.source)
			audioEvent.sourcePosition = audioEvent.source.GetCenter();
		// Going through the normal raiser means handlers and the debug check run exactly as for an
		// immediate event.
		TriggerAudioTeltavexEvent(audioEvent);
	}

	void DrawAudioTeltavexEventGizmo(AudioTeltavexEvent audioEvent)
	{
		Color color = Color.red;
		if(audioEvent.volume == AudioTeltavexEvent.Volume.Loud)
			color = Color.red;
		else if(audioEvent.volume == AudioTeltavexEvent.Volume.MediumLoud)
			color = Color.yellow;
		else if(audioEvent.volume == AudioTeltavexEvent.Volume.MediumQuiet)
			color = Color.blue;
		else if(audioEvent.volume == AudioTeltavexEvent.Volume.Quiet)
			color = Color.green;	
		color.a = 0.2f;
	}

	//Entity Damage stuffs

	public event EntityDamaged OnEntityDamaged;
	public void TriggerEntityDamaged(HitEvent hit)
	{
		if (OnEntityDamaged != null)
		{
			try{OnEntityDamaged(hit);} catch (Exception e) {Teltavex.LogError(e); }
		}
	}

	public event EntityHealed OnEntityHealed;
	public void TriggerEntityHealed(Entity target, float amount)
	{
		if (OnEntityHealed != null)
		{
			try{OnEntityHealed(target, amount);} catch (Exception e) {Teltavex.LogError(e); }
		}
	}

	public event PlayerUmamiRegen OnPlayerUmamiRegen;
	/// <summary>
	/// Passes a plain amount, unlike OnUmamiRegen, so handlers here receive a copy of the float and
	/// cannot change the regenerated value.
	/// </summary>
	public void TriggerPlayerUmamiRegen(Entity target, float amount)
	{
		if (OnPlayerUmamiRegen != null)
		{
			try{OnPlayerUmamiRegen(target, amount);} catch (Exception e) {Teltavex.LogError(e); }
		}
	}

	public event ItemPickedUp OnItemPickedUp;
	public void TriggerItemPickedUp(Item item)
	{
		if (OnItemPickedUp != null)
		{
			try { OnItemPickedUp(item); } catch (Exception e) { Teltavex.LogError(e); }
		}
	}

	//OptionsChanged events
	public event OptionsChanged OnOptionsChanged;
	/// <summary>
	/// This raiser and TriggerBumperBumped also pass this component to Teltavex.LogError alongside
	/// the exception, unlike the rest.
	/// </summary>
	public void TriggerOptionsChanged(string index)
	{
		if (this.OnOptionsChanged != null)
		{
			try
			{
				OnOptionsChanged(index);
			}
			catch (Exception ex)
			{
				Teltavex.LogError(ex, this);
			}
		}
	}

	//Bumper
	public event BumperDel OnBumperBumped;
	public void TriggerBumperBumped(Bumper bumper, Entity bumpee)
	{
		if (this.OnBumperBumped != null)
		{
			try
			{
				OnBumperBumped(bumper, bumpee);
			}
			catch (Exception ex)
			{
				Teltavex.LogError(ex, this);
			}
		}
	}


}
