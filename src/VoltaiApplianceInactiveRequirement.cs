/// <summary>
/// Passes when Voltai has an appliance plugged in but the appliance nearest its left plug is
/// inactive.
/// </summary>
public class VoltaiApplianceInactiveRequirement : AIStateValidityCheck
{
	public Voltai voltai;

	public override bool MeetsRequirement()
	{
		if (!VoltaiAppliance.GetClosestAppliance(voltai.plugTransformL.position).active && voltai.pluggedAppliance)
			return true;
		return false;
	}
}
