/*
 * Holds the data for one notification; the constructor defaults to an amount of 1, no icon and an
 * empty description, with isStowaway and isBig false.
 */
using UnityEngine;

public struct NotificationData
{
    public string name;
    public string desc;
    public bool isStowaway;
    public Sprite iconSprite;
    public bool isBig;
    public int amount;

    public NotificationData(string name, bool isStowaway = false, Sprite iconSprite = null, string desc = "", int amount = 1)
    {
        this.name = name;
        this.isStowaway = isStowaway;
        this.iconSprite = iconSprite;
        this.desc = desc;
        isBig = false;
        this.amount = amount;
    }
}
