/// <summary>
/// Passes only when the state's character is a Consortium whose playerAtop differs from
/// requireNotAtopActually, caching the successful cast.
/// </summary>
public class AtopConsortiumRequirement : AIStateValidityCheck
{
    public bool requireNotAtopActually;

    Consortium consortium;

    public override bool MeetsRequirement()
    {
        if (consortium == null)
            consortium = state.character as Consortium;

        if (!consortium)
            return false;

        return consortium.playerAtop != requireNotAtopActually;
    }
}
