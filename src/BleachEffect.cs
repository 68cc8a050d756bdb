/*
 * Shows a bleached popup on any target. When the target is the player, it also becomes the
 * player's currentBleach and switches the costume and umami HUD to their bleached state. It decays
 * after the configured bleach time.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class BleachEffect : StatusEffect
{
    Player player;

    public BleachEffect() : base(-1f)
    {
        decayTime = GlobalSettings.settings.statusEffects.bleachStatusTime;
        totalDecayTime = decayTime;
        decayOverTime = true;
    }

    public override void OnApplied(Entity target)
    {
        if (target is Player)
        {
            Player.singlePlayer.currentBleach = this;
            Player.singlePlayer.view.costumehelper.UpdateCostumeBleached();
            GUIManager.instance.HUD.umamiBar.MultiBleach(true);
            GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
        }

        ParticleManager.instance.SpawnStatusPopup("STATUS_BLEACHED", target.GetCenter());
    }

    public override void OnRemoved(Entity target)
    {
        // Only remove bleach if it's self
        if (Player.singlePlayer.currentBleach == this)
        {
            Player.singlePlayer.currentBleach = null;
            Player.singlePlayer.view.costumehelper.UpdateCostume();
            GUIManager.instance.HUD.umamiBar.MultiBleach(false);
            GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
        }
    }

    public override void UpdateEffect(Entity target)
    {

    }
}
