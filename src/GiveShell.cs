/*
 * Give destroys the player's currently equipped shell, if any, before swapping in the assigned
 * one.
 */
using UnityEngine;

public class GiveShell : MonoBehaviour
{
    public Shell shell;

    public void Give()
    {
        if (Player.singlePlayer.HasEquippedShell)
        {
            Destroy(Player.singlePlayer.equippedShell.gameObject);
        }

        Player.singlePlayer.SwapShell(shell);
    }
}
