/*
 * Calls the player's InvokePeril once each time the character enters the watched state; played
 * re-arms when the character leaves it.
 */
using UnityEngine;

public class PlayPerilOnEntry : AIStateHelper
{
    bool played;
    void Update()
    {
        if(this.character.currentAIState == this.state && !played)
        {
            played = true;
            Player.singlePlayer.view.InvokePeril();
            
        }
        else if (this.character.currentAIState != this.state)
        {
            played = false;
        }
    }
}
