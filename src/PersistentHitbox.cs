/// <summary>
/// Lets the hitbox hit any entity except the one it belongs to.
/// </summary>
public class PersistentHitbox : Hitbox
{
    public override bool CanHit(Entity otherEntity)
    {
        return otherEntity != entity;
    }
}
