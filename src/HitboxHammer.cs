/*
 * A player's hammer hitbox that adds the equipped shell hammer's defStat to its damage (20 + 5
 * gives 25). The Player cast of entity is cached once it gives a non-null result.
 */
using UnityEngine;

public class HitboxHammer : Hitbox
{
    Player _p;
    protected Player player
    {
        get
        {
            if (_p == null && entity != null)
                _p = entity as Player;
            return _p;
        }
    }

    public override float damageData
    {
        get
        {
            if (player != null && player.equippedShellHammer)
                return damage + player.equippedShellHammer.stats.defStat;
            return damage;
        }
        set { damage = value; }
    }
}
