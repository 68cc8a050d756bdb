/*
 * Fork unlock item whose pickup animation and destruction are left to a player view coroutine,
 * plus a component with an empty UnlockFork method.
 */
using UnityEngine;

public class ForkItem : UnlockItem
{
    public override void Unlocked()
    {
        print("Fork Unlocked");
        // The coroutine runs on the game manager, so it is not tied to this object's lifetime.
        GameManager.instance.StartCoroutine(Player.singlePlayer.view.ObtainForkRoutine(true, transform.position));
    }

    protected override void PlayPickupAnimation()
    {
        //Animation and destruction in Player/PlayerView
    }

    protected override void Destroy()
    {
        Destroy(gameObject);
    }
}

public class ForkMethodHolder : MonoBehaviour
{
    public void UnlockFork()
    {
    }
}
