/*
 * Holds everything about one hit from a source entity's hitbox against a target's hurtbox, and
 * derives final damage, poise damage, parry, crush and shield-block results from that data each
 * time they are read. The constructors that take a target set the fields, stamp the creation time
 * and frame, and then raise the hit-created game event, so listeners receive a fully filled hit.
 * The copy constructor carries most fields over but takes a fresh timestamp and raises no event.
 * Damage is not stored; the damage getter recomputes it from the base value, modifiers, hurtbox
 * multipliers and cap.
 */
using System;
using PelbeLia;
using UnityEngine;

//a class that contains all needed data about a hit
[System.Serializable]
public class HitEvent
{
	//hit contents
	public bool hitValid { get; private set; }
	public Vector3 knockback { get; set; }
	/// <summary>
	/// A value of -1 means no override; GetPoiseDamage returns any other value as is.
	/// </summary>
	public int poiseDamageOverride = -1;
	public Vector3 contactPoint { get; private set; }
	//source
	private Entity _source;
	//what was hit
	public Entity target { get; private set; }
	/// <summary>
	/// Returns the stored entity's sourceEntity rather than the entity itself, and null when
	/// nothing usable is stored.
	/// </summary>
	public Entity source {
		get
		{
			if (!_source)
			return null;
			return _source.sourceEntity;
		}
		private set => _source = value;
	}

	//the hit's weight
	public HITWEIGHT hitWeight { get; set; }
	//Type of hit
	public DAMAGETYPE damageType { get; private set; }

	//what got hit
	public Hurtbox hurtbox { get; private set; }
	//Hitbox belonging to the source
	public StaticHitbox hitbox { get; private set; }

	//the type of affliction given
	public AFFLICTIONTYPE afflictionType { get; private set; }
	/// <summary>
	/// Upper bound of the final clamp in damage; SetDamageCap replaces it.
	/// </summary>
	private float damageCap = 999999;
	public float afflictionDamage { get; private set; }
	public float damageMultiplier = 1.0f;
	public float afflictionMulti;
	public float extraPoise = 0f;
	public float poiseMulti;
	public float timeCreated = 0;
	public int frameCreated = 0;
	public void SetDamageCap(float damage) => damageCap = damage;

	public HitboxTag hitboxTag = HitboxTag.NoTag;

	private float _dm = 0;
	//stowaway player status
	public float stowawayDamageMultiplierMod
	{
		get => _dm;
		set => _dm = value;
	}
	public float statDamageMultiplierMod;
	public float baseDamageAdditive;
	public float baseDamage { get; private set; }
	//total damage (baseDamage * playerDamageMultiplier * hurtboxWeakness)
	public float damage
	{
		// Flat-damage hurtboxes skip every modifier and the cap. Otherwise, for example, base 10,
		// additive 2, stowaway 0.5 and stat 1 give 12 × 1.5 = 18. A melee hit on a hurtbox with
		// physical 1.5 and general 1.2 sums the offsets: 1 + 0.5 + 0.2 = 1.7, not 1.5 × 1.2. That
		// gives 30.6, then × damageMultiplier, then a clamp to [0, damageCap].
		get
		{
             //if the hurtbox is flat-damage only, dont do any other
             if (hurtbox && hurtbox.flatDamage)
             {
                //heavy hammer weaknesses deal quad damage
                 if(hitbox && hitbox.hitboxTag.HasFlag(HitboxTag.Hammer))
                 {
                    return hurtbox.damageValue * 4;
                 }
                 else
                 {
                    return hurtbox.damageValue;
                 }
             }


             float newDamage = baseDamage;
			newDamage += baseDamageAdditive;
			//stowaway
			newDamage *= 1 + stowawayDamageMultiplierMod;

			// The full constructor sets this to 1. The target-only constructor leaves it at 0, so
			// damage is 0 until it is set.
			newDamage *= statDamageMultiplierMod;

			//damage resistance and weakness
			float multiplier = 1f;
			if (hurtbox)
			{
				if (damageType == DAMAGETYPE.MELEE)
				{
					multiplier += hurtbox.physicalDamageMultiplier - 1;
					// Melee against an umami ghost zeroes damage, whatever the multipliers are.
					if (target.isUmamiGhost)
					{
						newDamage = 0f;
					}
				}
				else if (damageType == DAMAGETYPE.UMAMI)
				{
					multiplier += hurtbox.umamiDamageMultiplier - 1;
					if (target.isUmamiGhost)
					{
						// The ghost bonus is added to the summed multiplier, not multiplied in.
						multiplier += GlobalSettings.settings.ghostUmamiDamageMultiplier;
					}
				}
				multiplier += hurtbox.damageMultiplier - 1;
			}
			newDamage *= multiplier;

			newDamage *= damageMultiplier;

			// Negative multipliers can't yield negative damage.
			newDamage = Mathf.Clamp(newDamage, 0, damageCap);

			return newDamage;
		}
	}
	//-----------------------------------------------

	public void Invalidate()
	{
		hitValid = false;
	}

	public string hitEventID
	{
		get
		{
			return "(" + (source ? source.gameObject.name : "null Source") + " | " + (hitbox ? hitbox.gameObject.name : "null Hitbox")+ ") -> " + (target ? target.gameObject.name : "null Target") + " ";
		}
	}
	public bool parryable
	{
		get
		{
			if (!hitbox)
				return false;
			if (hitbox.ignoreParry)
				return false;
			return true;
		}
	}
	public bool crushing
    {
		get
        {
			if (!hitbox)
				return false;
			return hitbox.isCrushing;
        }
    }
	public int bonusShellDamage
    {
		get
        {
			if (!hitbox)
				return 0;
			return hitbox.bonusShellDamage;
        }
    }

	/// <summary>
	/// True only when the resolved source entity is a Player.
	/// </summary>
	public bool createdByPlayer =>
		source &&
		source as Player;

	public bool blockedByShield
	{
		get
		{
			if (hurtbox && hurtbox.blocksAttacks)
			{
				ShieldBox shield = hurtbox as ShieldBox;
				// A hurtbox that blocks attacks but is not a ShieldBox never blocks. A shield
				// blocks only when the hit's weight compares below its break weight.
				if (shield && hitWeight < shield.hitWeightToBreak)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Does not copy poiseDamageOverride, damageMultiplier, baseDamageAdditive, damageCap or
	/// hitValid, so those fall back to their field defaults. The source assigned here is already
	/// resolved, so the copy's getter resolves again from that entity.
	/// </summary>
	public HitEvent(HitEvent other)
    {
		target = other.target;
		source = other.source;
		knockback = other.knockback;
		contactPoint = other.contactPoint;
		hitWeight = other.hitWeight;
		damageType = other.damageType;
		hurtbox = other.hurtbox;
		hitbox = other.hitbox;
		afflictionType = other.afflictionType;
		afflictionDamage = other.afflictionDamage;
		afflictionMulti = other.afflictionMulti;
		extraPoise = other.extraPoise;
		poiseMulti = other.poiseMulti;
        timeCreated = Time.time;
		frameCreated = Time.frameCount;
		hitboxTag = other.hitboxTag;
		stowawayDamageMultiplierMod = other.stowawayDamageMultiplierMod;
		statDamageMultiplierMod = other.statDamageMultiplierMod;
		baseDamage = other.baseDamage;
    }
	public HitEvent(Entity target)
    {
		this.target = target;
		timeCreated = Time.time;
		frameCreated = Time.frameCount;
		stowawayDamageMultiplierMod = 0;
		afflictionMulti = 1f;
		hitboxTag = HitboxTag.NoTag;
		ProcessCreationEvents();
		ProcessMultipliers();
    }
	public HitEvent(Entity target, Entity source, float damage, Vector3 knockback, Vector3 contactPoint, HITWEIGHT hitWeight = HITWEIGHT.Phantom, DAMAGETYPE damageType = DAMAGETYPE.MELEE, Hurtbox hurtbox = null, StaticHitbox hitbox = null, AFFLICTIONTYPE afflictionType = AFFLICTIONTYPE.NONE, float afflictionDamage = 0f, float extraPoise = 0, float poiseMulti = 1f, HitboxTag overrideTag = HitboxTag.NoTag)
    {
		this.target = target;
		this.source = source;
		this.knockback = knockback;
		this.contactPoint = contactPoint;
		this.hitWeight = hitWeight;
		this.damageType = damageType;
		this.hurtbox = hurtbox;
		this.hitbox = hitbox;
		this.afflictionType = afflictionType;
		this.afflictionDamage = afflictionDamage;
		this.extraPoise = extraPoise;
		this.poiseMulti = poiseMulti;
		timeCreated = Time.time;
		frameCreated = Time.frameCount;
		// A hitbox's own tag wins; overrideTag is used only when there is no hitbox.
		hitboxTag = (hitbox != null) ? hitbox.hitboxTag : overrideTag;
		baseDamage = damage;
		stowawayDamageMultiplierMod = 0f;
		statDamageMultiplierMod = 1f;

		// Runs after every field is assigned, so hit-created handlers see the complete hit.
		ProcessCreationEvents();
		ProcessMultipliers();
	}

	/// <summary>
	/// Builds a colour-tagged, multi-line dump of the raw inputs; it prints baseDamage, not the
	/// computed damage.
	/// </summary>
	public static string DebugHitEvent(HitEvent e)
    {
		string retString = e.hitEventID + " | " + "Hit Event Printed |" + Teltavex.colorEnd + "\n";
		retString += Teltavex.colorStart + (ColorUtility.ToHtmlStringRGB(Color.white)) + "> ";
		retString += (e.target ? e.target.name : "  null\n");
		retString += (e.source ? e.source.name : " null\n");
		retString += (e.baseDamage.ToString() + "\n");
		retString += (e.knockback.ToString() + "\n");
		retString += (e.contactPoint.ToString() + "\n");
		retString += (e.hitWeight.ToString() + "\n");
		retString += (e.damageType.ToString() + "\n");
		retString += (e.hurtbox ? e.hurtbox.name : " null\n");
		retString += (e.hitbox ? e.hitbox.name : " null\n");
		retString += (e.afflictionType.ToString() + "\n");
		retString += (e.afflictionDamage.ToString() + "\n");
		retString += (e.extraPoise.ToString() + "\n");
		retString += (e.poiseMulti.ToString() + "\n");
		retString += (e.timeCreated.ToString() + "\n");
		retString += (e.hitboxTag.ToString() + "\n");
		retString += (e.stowawayDamageMultiplierMod.ToString() + "\n");
		retString += (e.statDamageMultiplierMod.ToString() + "\n");
		return retString;
	}

	void ProcessCreationEvents()
	{
		GameManager.events.TriggerHitCreated(this);
	}
	void ProcessMultipliers()
	{
	}
	public int GetRelativeHitWeight() => GetRelativeHitWeight(hitWeight);
	/// <summary>
	/// Maps weights to a comparable scale. MultiHit (150) and GrabPummel (160) rank between Phantom
	/// (100) and Default (200), and unlisted weights give 0.
	/// </summary>
	public static int GetRelativeHitWeight(HITWEIGHT weight)
	{
		switch (weight)
		{
			case HITWEIGHT.Phantom:
				return 100;
			case HITWEIGHT.Default:
				return 200;
			case HITWEIGHT.Heavy:
				return 300;
			case HITWEIGHT.UltraHeavy:
				return 400;
			case HITWEIGHT.FalconPunch:
				return 500;
			case HITWEIGHT.MultiHit:
				return 150;
			case HITWEIGHT.GrabPummel:
				return 160;
			default:
				return 0;
		}
	}

	public bool isWeakPoint
	{
		get
		{
			if (hurtbox != null)
			{
				if (hurtbox.isWeakPoint)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Priority: an explicit override, then the global parry value for PARRY hits, then the
	/// hitbox's own poise damage, and 0 when there is no hitbox.
	/// </summary>
	public float GetPoiseDamage()
	{
		if (poiseDamageOverride != -1)
			return poiseDamageOverride;
		if (damageType == DAMAGETYPE.PARRY)
			return GlobalSettings.settings.defaultPoiseDamageParry;
		if (hitbox)
			return hitbox.GetPoiseDamage();
		return 0f;
	}

	public enum AFFLICTIONTYPE {NONE, FEAR, GUNK, VENOM, HYPNOSIS, SCOUR, BLEACH}
	public enum DAMAGETYPE { MELEE, PARRY, TRUE, UMAMI, RANGED, DETECTION }
}
