/*
 * Health pickup that refuses collection when the player already carries the maximum. In that case
 * it bounces away and shows a "cannot carry" notification. Otherwise it plays the heart pickup
 * animation and continues through the base Item interaction. ObtainItem adds a drink.
 */
using UnityEngine;

public class HealthyEgg : Item
{
    public override void Interact()
    {

        if (!obtained)
        {
            if (Player.singlePlayer.healthyEggCount >= Player.singlePlayer.maxHealthyEggCount)
            {
                // The bounce applies only while upward speed is at most 3, so repeated presses do
                // not stack it. It sets y to 10 and adds ten times the player's look vector.
                if(rb.velocity.y <= 3)
                    rb.velocity = new Vector3(rb.velocity.x, 10, rb.velocity.z) + Player.singlePlayer.lookVector * 10f;
                // The notification is skipped if it is already playing, is next in the queue, or
                // was the most recent one shown. This keeps it from repeating.
                if (!(GUIManager.instance.HUD.itemNotification.anim.GetCurrentAnimatorStateInfo(0).IsName("Play") && GUIManager.instance.HUD.itemNotification.smallName.index == "Notif_CannotCarryPods") && !(GUIManager.instance.HUD.itemNotification.queuedNotifs.Count > 0 && GUIManager.instance.HUD.itemNotification.queuedNotifs.Peek().name == "Notif_CannotCarryPods"))
                {
                    if (GUIManager.instance.HUD.itemNotification.mostRecentData.name != LocalizedText.GetText("Notif_CannotCarryPods"))
                        GUIManager.instance.HUD.itemNotification.Play(LocalizedText.GetText("Notif_CannotCarryPods"));
                }
                return;
            }

            PlayPickupAnimation();
        }

        base.Interact();
    }

    protected override void PlayPickupAnimation()
    {
        Player.singlePlayer.anim.CrossFade("PickupHeart", 0.25f, 1, 0);
    }

    public override void ObtainItem()
    {
        // The item is marked obtained even when the count is full and no drink is added.
        obtained = true;
        if (Player.singlePlayer.healthyEggCount >= Player.singlePlayer.maxHealthyEggCount)
        {
            print("NOPE");
            return;
        }

        Player.singlePlayer.AddDrink();
    }
}
