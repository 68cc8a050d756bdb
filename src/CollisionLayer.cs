/// <summary>
/// Values are Unity layer indices, to compare with GameObject.layer.
/// </summary>
public enum CollisionLayer
{
    Player = 8,
}
