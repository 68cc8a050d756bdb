using UnityEngine;

public class BarbedHookItem : Item
{
    public override void ObtainItem()
    {
        base.ObtainItem();

        // amount comes from the item base; hooks are added on top of the base pickup behaviour.
        Player.singlePlayer.AddBarbedHooks(amount);
    }

    protected override int GetRarity()
    {
        return 0;
    }
}
