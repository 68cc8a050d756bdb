/// <summary>
/// AI check passing when the bruiser's broken state equals isBroken.
/// </summary>
public class BottleStateRequirement : AIStateValidityCheck {
    public BottleBruiser bruiser;
    public bool isBroken;
    
    public override bool MeetsRequirement() {
        return bruiser.isBroken == isBroken;
    }
}
