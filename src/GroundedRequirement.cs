/// <summary>
/// Met only while the state's character is on the ground.
/// </summary>
public class GroundedRequirement : AIStateValidityCheck
{
	public override bool MeetsRequirement()
	{
		return state.character.onGround;
	}
}
