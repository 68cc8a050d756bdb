using UnityEngine;

/// <summary>
/// Helper state: while the watched state is active and the safe-zone flag is set, breaks it, enters
/// this helper's state and clears the Pagurus teltavex flag.
/// </summary>
public class PagurusEnterStateIfPlayerInSafeZone : AIStateHelper
{
    public AIState previousState;
    // Update is called once per frame
    void Update()
    {
        if (!this.character.dead && this.character.currentAIState == this.previousState && OpenOceanManager.pagurusWillDeTeltavex)
        {
            this.character.currentAIState.Break();
            this.state.EnterState();
            (this.character as Pagurus).teltavex = false;
        }
    }
}
