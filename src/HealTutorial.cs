/*
 * Shows the heal tutorial prompt once. While the took-damage progress flag is unset, it listens
 * for hits; the first time the player is hit below 60% health, it shows the prompt, sets the flag
 * and unsubscribes.
 */
using UnityEngine;

public class HealTutorial : MonoBehaviour
{
    /// <summary>
    /// Records whether the handler is subscribed, so it is removed only once.
    /// </summary>
    bool eventEnabled;

    void OnEnable()
    {
        if(!CrabFile.current.progressData[ProgressData.ShallowsProgress.TookDamage].unlocked)
        {
            eventEnabled = true;
            GameManager.events.OnEntityHit += TryDisplayHeal;
        }
    }

    void OnDisable()
    {
        if(eventEnabled)
        {
            eventEnabled = false;
            GameManager.events.OnEntityHit -= TryDisplayHeal;
        }
    }

    void TryDisplayHeal(HitEvent e)
    {
        if (e.target.isPlayer && Player.singlePlayer.healthRatio < 0.6f)
        {
            GUIManager.instance.HUD.SpawnTutorialSidePrompt(TutorialCollection.Tutorials.Heal);
            CrabFile.current.progressData[ProgressData.ShallowsProgress.TookDamage].unlocked = true;
            eventEnabled = false;
            GameManager.events.OnEntityHit -= TryDisplayHeal;
        }
    }
}
