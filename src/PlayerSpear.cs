/*
 * Picks the spear's fork mesh and material from the current save's SpentRelic count, and releases
 * the owning player's reference to it when it is destroyed.
 */
using UnityEngine;

public class PlayerSpear : MonoBehaviour
{
    public Transform endLoop;
    public GameObject trail;
    public Collider coll;
    public Rotate rotator;
    public MeshFilter forkMF;
    public MeshRenderer forkMR;
    public Player player;

    public void Start()
    {
        // The SpentRelic amount indexes both forkMeshes and forkMats, so both arrays need an entry
        // at that index.
        forkMF.sharedMesh = Player.singlePlayer.view.forkMeshes[CrabFile.current.inventoryData["SpentRelic"].amount];
        forkMR.sharedMaterial = Player.singlePlayer.view.forkMats[CrabFile.current.inventoryData["SpentRelic"].amount];
    }

    void OnDestroy()
    {
        // Only the player's current spear triggers DestroySpear, so destroying an older spear
        // leaves the newer one untouched.
        if (player.currentSpear == this)
        {
            player.DestroySpear();
        }
    }
}
