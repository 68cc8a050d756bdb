/*
 * Describes one noise in the world: how loud it is, which entity made it, where it happened, what
 * kind of sound it is, and a suspicion rate carried along for listeners. Loudness is a fixed enum
 * step that maps to a hearing radius read from global settings, either through an event instance
 * or straight from a volume value. Every property but the position is set only in the constructor;
 * the position stays writable so that a delayed trigger can move it to where the source is when
 * the sound goes off.
 */
using UnityEngine;

public class AudioTeltavexEvent
{
	//MediumQuiet - default
	//Loud - sprint

	public enum Volume {Silent = 0, Quiet = 10, MediumQuiet = 20, MediumLoud = 30, Loud = 40}
	public Volume volume {get; private set;}
	public Entity source {get; private set;}
	public Vector3 sourcePosition {get;  set;}
	public enum Type {PlayerSound, EnemyShout, EnemyAlert}
	public Type eventType {get; private set;}
	public float suspicionRate {get; private set;}

	public AudioTeltavexEvent (Volume volume, Entity source, Vector3 sourcePosition, Type eventType, float suspicionRate = 0f)
	{
		this.volume = volume;
		this.source = source;
		this.sourcePosition = sourcePosition;
		this.eventType = eventType;
		this.suspicionRate = suspicionRate;
		// A source under the stealth status effect is muted whatever volume was asked for, so its
		// defaultRadius becomes 0; a null source keeps the requested volume.
		if(source != null && source.statusEffects.stealth)
			this.volume = Volume.Silent;
	}

	/// <summary>
	/// Silent is hard-coded to 0 and the other named steps come from GlobalSettings; the default
	/// branch only runs for an int cast to Volume that is none of the five values, and gives the
	/// MediumQuiet radius.
	/// </summary>
	public float defaultRadius{
		get
		{
			switch(volume)
			{
				case AudioTeltavexEvent.Volume.Silent: return 0;
				case AudioTeltavexEvent.Volume.Quiet: return GlobalSettings.settings.defaultAudioTeltavexRadiusQuiet;
				case AudioTeltavexEvent.Volume.MediumQuiet: return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumQuiet;
				case AudioTeltavexEvent.Volume.MediumLoud: return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumLoud;
				case AudioTeltavexEvent.Volume.Loud: return GlobalSettings.settings.defaultAudioTeltavexRadiusLoud;
				default: return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumQuiet;
			}
		}
	}

	/// <summary>
	/// Same mapping as defaultRadius, for callers holding a volume but no event object; a change to
	/// one table needs the same change in the other.
	/// </summary>
	public static float GetDefaultSoundRadius(AudioTeltavexEvent.Volume volume)
	{
		switch(volume)
			{
				case AudioTeltavexEvent.Volume.Silent: return 0;
				case AudioTeltavexEvent.Volume.Quiet: return GlobalSettings.settings.defaultAudioTeltavexRadiusQuiet;
				case AudioTeltavexEvent.Volume.MediumQuiet: return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumQuiet;
				case AudioTeltavexEvent.Volume.MediumLoud: return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumLoud;
				case AudioTeltavexEvent.Volume.Loud: return GlobalSettings.settings.defaultAudioTeltavexRadiusLoud;
				default: return GlobalSettings.settings.defaultAudioTeltavexRadiusMediumQuiet;
			}
	}
}
