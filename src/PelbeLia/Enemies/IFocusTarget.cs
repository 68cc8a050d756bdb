using UnityEngine;

namespace PelbeLia.Enemies
{
    /// <summary>
    /// Something the player's focus can lock onto.
    /// </summary>
    public interface IFocusTarget
    {
        bool canBeFocused { get; }
        bool hasView { get; }
        bool ignoreLineOfSight { get; }
        Vector3 GetFocusPos(bool useOverride);
        Vector3 GetCenter();
    }
}
