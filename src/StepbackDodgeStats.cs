using System;

/// <summary>
/// Dodge values used in place of the weight-based ones for a Skedaddle step-back dodge.
/// </summary>
[Serializable]
public struct StepbackDodgeStats
{
	public float initDodgeSpeed;
	public float dodgeForceTime;
	public float dodgeInputLockTime;
	public int dodgeInvincibilityFrames;
	public float ebbAndFlowProcWindow;

	/// <summary>
	/// Parameters are positional in field order.
	/// </summary>
	public StepbackDodgeStats(float initDodgeSpeed, float dodgeForceTime, float dodgeInputLockTime, int dodgeInvincibilityFrames, float ebbAndFlowProcWindow)
	{
		this.initDodgeSpeed = initDodgeSpeed;
		this.dodgeForceTime = dodgeForceTime;
		this.dodgeInputLockTime = dodgeInputLockTime;
		this.dodgeInvincibilityFrames = dodgeInvincibilityFrames;
		this.ebbAndFlowProcWindow = ebbAndFlowProcWindow;
	}
}
