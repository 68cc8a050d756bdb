/*
 * Store list whose capsule spawning override has an empty body.
 */
using UnityEngine;

public class UmamiTechniqueStoreList : AutoPopulatedList
{
    public ShopButtonFlag itemCapsule;
    protected override void SpawnCapsules()
    {
    }

}
