/// <summary>
/// Met when the state's enemy is a HermitMimic whose currentShell equals hasShell; the cast is
/// cached once it succeeds.
/// </summary>
public class HermitCrabHasShellRequirement : AIStateValidityCheck
{
    public bool hasShell;
    private HermitMimic mimic;

    public override bool MeetsRequirement()
    {
        if (mimic == null)
            mimic = state.enemy as HermitMimic;

        if (!mimic)
            return false;

        return mimic.currentShell == hasShell;
    }
}
