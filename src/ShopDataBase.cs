/*
 * Base shop asset; subclasses override HasAffordableItem, which otherwise returns false.
 */
using UnityEngine;

public class ShopDataBase : ScriptableObject
{
    public Sprite warpNotificationIcon;

    public virtual bool UpdateAndCheckAffordability()
    {
        return HasAffordableItem();
    }

    public virtual bool HasAffordableItem()
    {
        return false;
    }
}
