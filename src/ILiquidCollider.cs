/// <summary>
/// Contract for objects that are told when an Entity enters or leaves them.
/// </summary>
public interface ILiquidCollider
{
    void OnEntityEnter(Entity e);
    void OnEntityExit(Entity e);
}
