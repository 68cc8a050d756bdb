using UnityEngine;

//AI State Validity Requirement that checks whether the Praya Dubia is raised as required,
//or, when raised and dead crabs are required, whether all its enemies are dead
public class PrayaDubiaRaisedRequirement : AIStateValidityCheck
{
	public PrayaDubia prayaDubia;
	public bool requireRaised;
	public bool requireDeadCrabs;

	public override bool MeetsRequirement()
	{
		// When raised and dead crabs are required, requireRaised is ignored and only the enemies'
		// deaths decide.
		if (prayaDubia.raised == true && requireDeadCrabs == true)
        {
			return prayaDubia.AllEnemiesDead();
        }
		else
        {
			return prayaDubia.raised == requireRaised;
		}
	}
}
