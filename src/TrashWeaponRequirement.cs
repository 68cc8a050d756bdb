/*
 * The AI state check passes when firth's trash weapon state equals trashWeaponRequired, on or off.
 */
using UnityEngine;

public class TrashWeaponRequirement : AIStateValidityCheck
{
    public Firth firth;
    public bool trashWeaponRequired;

    public override bool MeetsRequirement()
    {
        return (firth.trashWeaponActive == trashWeaponRequired);
    }
}
