using System;

/// <summary>
/// Self Repair: a share of shell damage can be won back by dealing damage, until the recoverable
/// amount decays after a wait.
/// </summary>
[Serializable]
public struct SelfRepairStats
{
	public float decayPerSec;
	public float decayTimer;
	public float chipDamageRatio;
	public float damageToRepairRatio;
	public float damagingAddToDecayTimer;

	/// <summary>
	/// Parameters are positional in field order.
	/// </summary>
	public SelfRepairStats(float decayPerSec, float decayTimer, float chipDamageRatio, float damageToRepairRatio, float damagingAddToDecayTimer)
	{
		this.decayPerSec = decayPerSec;
		this.decayTimer = decayTimer;
		this.chipDamageRatio = chipDamageRatio;
		this.damageToRepairRatio = damageToRepairRatio;
		this.damagingAddToDecayTimer = damagingAddToDecayTimer;
	}
}
