using UnityEngine;

public class FrogFishHiddenRequirement : AIStateValidityCheck
{
    private FrogFish frogFish;
    public bool requireHidden;

    public override bool MeetsRequirement()
    {
        // The cast is cached; enemies that are not a FrogFish are tried again each call and always
        // pass.
        if (!frogFish)
            frogFish = state.enemy as FrogFish;

        //if there is no frogfish, there is no requirement
        if (!frogFish)
            return true;

        return (frogFish.hidden == requireHidden);
    }
}
