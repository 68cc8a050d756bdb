/*
 * Debug overlay drawn with IMGUI that lists the player's velocity readings, grounded and climbing
 * state, and the focus distance while focusing. An inspector button sends the player a test hit
 * carrying a chosen knockback.
 */
using UnityEngine;
using NaughtyAttributes;
public class Gym : MonoBehaviour
{
    private void OnGUI()
    {
        string xzVelocity = "XZ Velocity: " + Player.singlePlayer.velocity.ZeroY().magnitude.ToString();
        // MinMaxRect takes xMin, yMin, xMax, yMax. Rows start at y 10 and step down 30 px, each
        // 190 px wide, so the second row spans y 40 to 130.
        GUI.Label(Rect.MinMaxRect(10, 10, 200, 100), xzVelocity);

        string totalVelocity = "Total Velocity: " + Player.singlePlayer.velocity.magnitude.ToString();
        GUI.Label(Rect.MinMaxRect(10, 40, 200, 130), totalVelocity);

        string velosityX = "X: " + Player.singlePlayer.velocity.x.ToString();
        GUI.Label(Rect.MinMaxRect(10, 70, 200, 160), velosityX);

        string velosityY = "Y: " + Player.singlePlayer.velocity.y.ToString();
        GUI.Label(Rect.MinMaxRect(10, 100, 200, 190), velosityY);

        string velosityZ = "Z: " + Player.singlePlayer.velocity.z.ToString();
        GUI.Label(Rect.MinMaxRect(10, 130, 200, 220), velosityZ);

        string grounded = "Grounded: " + Player.singlePlayer.onGround.ToString();
        GUI.Label(Rect.MinMaxRect(10, 160, 200, 250), grounded);

        string climbing = "Climbing : " + Player.singlePlayer.climbing.ToString();
        GUI.Label(Rect.MinMaxRect(10, 190, 200, 280), climbing);

        // Both checks are needed before calling GetCenter on the focused enemy.
        if (Player.singlePlayer.focusing && Player.singlePlayer.focusedEnemy)
        {
            string focusDist = "Focus distance : " + (Player.singlePlayer.focusedEnemy.GetCenter() - Player.singlePlayer.GetCenter()).ZeroY().magnitude.ToString();
            GUI.Label(Rect.MinMaxRect(10, 220, 200, 310), focusDist);
        }
    }

    public Vector3 knockbackToTest;
    [Button("TestKnockback")]
    public void TestKnockback()
    {
        // TransformVector maps knockbackToTest from the view's local space to world space,
        // applying the view's rotation and scale, so (0, 0, 1) points along the view's forward.
        HitEvent ht = new HitEvent(Player.singlePlayer, null, 0, Player.singlePlayer.view.transform.TransformVector(knockbackToTest), Player.singlePlayer.GetCenter(), HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE);
        Player.singlePlayer.RegisterHitEvent(ht);
    }

}
