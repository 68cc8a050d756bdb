using System;

[Serializable]
public struct DamageBuffOnHitStats
{
	public int damageBuff;
	public int maxStacks;
	public int duration;

	/// <summary>
	/// Parameters are positional in field order.
	/// </summary>
	public DamageBuffOnHitStats(int damageBuff, int maxStacks, int duration)
	{
		this.damageBuff = damageBuff;
		this.maxStacks = maxStacks;
		this.duration = duration;
	}
}
