using NaughtyAttributes;

/// <summary>
/// Set the enemy's animation culling mode on entry
/// </summary>
public class SetAnimBoolOnEntry : AIStateHelper
{
	public bool alwaysAnimate;

	protected override void OnStateEntered()
	{
		// Characters that are not enemies are left unchanged.
		if (state.enemy)
			state.enemy.SetCullingModeAlwaysAnimate(alwaysAnimate);
	}
}
