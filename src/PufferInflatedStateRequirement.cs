/*
 * Passes only when a pufferfish is assigned and its inflation matches needsToBeInflated.
 */
using UnityEngine;

public class PufferInflatedStateRequirement : AIStateValidityCheck
{
	public Pufferfish pufferfish;
	public bool needsToBeInflated;

	public override bool MeetsRequirement() {
		return pufferfish && pufferfish.inflated == needsToBeInflated;
	}
}
