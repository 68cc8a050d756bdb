public class AnotherChance : StatusEffect
{
    public Shell equippedShell;
    UnityEngine.Transform eyes;
    
    public AnotherChance() : base(-1f)
    {
        decayOverTime = false;
    }

    public override void OnApplied(Entity target)
    {
        // Flag is checked every update; clearing it elsewhere ends the effect.
        target.statusEffects.anotherChance = true;
        equippedShell = Player.singlePlayer.equippedShell;
        ParticleManager.instance.SpawnFromPool(ParticleManager.instance.corpseGet, target.transform.position);
        
        target.view.PlaySound("ShellAbilities/Another_Chance");
        eyes = equippedShell.transform.Find("Eyes");
        if(eyes)
            eyes.gameObject.SetActive(true);
    }

    /// <summary>
    /// Effect ends as soon as the shell tracked at apply time is no longer the equipped one.
    /// </summary>
    public override void UpdateEffect(Entity target)
    {
        //AnotherChance should fade away if the shell is removed or changed, and shouldn't activate without another shell equipped.
        if(!Player.singlePlayer.HasEquippedShell || equippedShell != Player.singlePlayer.equippedShell || !target.statusEffects.anotherChance)
            Destroy();
    }

    /// <summary>
    /// If the same shell is still equipped when removed, it is destroyed by heavy damage; otherwise
    /// only its eyes are hidden.
    /// </summary>
    public override void OnRemoved(Entity target)
    {
        //If the player removes their own shell and stays dead, they lose their shell out of their "own will."
        if(Player.singlePlayer.HasEquippedShell && equippedShell == Player.singlePlayer.equippedShell)
            Player.singlePlayer.equippedShell.TakeDamage(1000);
        else if (equippedShell)
        {
            if (eyes)
                eyes.gameObject.SetActive(false);
            equippedShell = null;
        }
        target.statusEffects.anotherChance = false;
    }
}
