/*
 * Shopkeeper NPC whose chat bubble image is 4 while hasQuest is set, else bubbleImageOverride
 * unless it is -1, else 1.
 */
using NaughtyAttributes;
using UnityEngine;
using Ink.Runtime;

public class NPC_Shopkeeper : NPC
{
    [BoxGroup("Shopkeeper")]
    public int bubbleImageOverride = -1;
    public override bool isShopkeep => true;

    public override int chatBubbleImageOverride
    {
        get
        {
            if (hasQuest) return 4;

            if (bubbleImageOverride != -1) return bubbleImageOverride;

            return 1;
        }
    }
}
